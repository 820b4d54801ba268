/*
 * Builds and runs read-only SQL queries over the ADODB connection taken from SferaService. These
 * queries select documents for export, load dictionaries (warehouses, categories, print templates)
 * and read company, contractor, attribute and custom field data. PobierzMagazyny and
 * Pobierzkategorie must fill the static lists Magazyny and Kategorie before getDoksDoEksportu
 * runs, because it maps the warehouse symbols and category names stored in the settings to ids
 * through those lists. Custom field data moves in two steps: PobierzPolaWlasneDokumentow loads the
 * field definitions and filters them, then PobierzWartosciPolWlasnych reads one pw_Dane row per
 * document and formats each value by its type, resolving dictionary fields through
 * NazwaZeSlownika. The result of the KSeF column check stays cached in a static field until
 * ZapomnijSprawdzenieKolumnKSeF clears it.
 */
using ADODB;
using zensatia;
using erpLinker_EDI_XML;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace zensatia
{
    /// <summary>
    /// All state is static and shared by every caller. The loaders assign a fresh list to each
    /// field instead of clearing the old one, so a reference taken earlier keeps the old contents.
    /// </summary>
    public static class ZapytaniaSqlService
    {
        /// <summary>
        /// Template type codes passed to PobierzWzorce as wzw_Typ; ZaladujWzorce uses one code per
        /// template list.
        /// </summary>
        public const int WZORZEC_TYP_FS = 101;
        public const int WZORZEC_TYP_PAI = 104;
        public const int WZORZEC_TYP_KFS = 107;
        public const int WZORZEC_TYP_ZW = 105;

        /// <summary>
        /// getDoksDoEksportu resolves warehouse symbols only through this list, so while it is
        /// empty every export throws the "no warehouse" exception.
        /// </summary>
        public static List<Magazyn> Magazyny = new List<Magazyn>();
        /// <summary>
        /// After Pobierzkategorie the list starts with two pseudo entries with negative ids;
        /// getDoksDoEksportu treats only entries with ID &gt; 0 as real categories.
        /// </summary>
        public static List<KategoriaDokumentu> Kategorie = new List<KategoriaDokumentu>();
        /// <summary>
        /// Each template list starts with the "Domyślny" entry with Id -1, which PobierzWzorce
        /// inserts.
        /// </summary>
        public static List<WzorzecInfo> ListaWzorcowFs = new List<WzorzecInfo>();
        public static List<WzorzecInfo> ListaWzorcowPai = new List<WzorzecInfo>();
        public static List<WzorzecInfo> ListaWzorcowKfs = new List<WzorzecInfo>();
        public static List<WzorzecInfo> ListaWzorcowZw = new List<WzorzecInfo>();

        // Cache sprawdzenia obecności kolumn KSeF w dok__Dokument — żeby nie
        // odpytywać sys.columns przy każdym filtrze.
        private static bool? _bazaMaKolumnyKSeF;

        /// <summary>
        /// The connection is read from SferaService on every access, so a replaced SubConn is used
        /// from the next query on.
        /// </summary>
        private static ADODB.Connection subConn => SferaService.SubConn;


        /// <summary>
        /// Returns the dok_Id of each document that matches the settings. The WHERE clause joins
        /// type, warehouse, period and status conditions with AND, then adds the optional KSeF and
        /// category conditions. Returns an empty list when no document type is selected, and throws
        /// when no selected warehouse, or no selected category, maps to an id.
        /// </summary>
        public static List<int> getDoksDoEksportu(UI_UserSettings.DokumentySettings uiSettings)
        {
            List<int> listaDokSql = new List<int>();

            List<string> rodzajDok = new List<string>();

            // Each selected type adds one alternative, and all alternatives are ORed in
            // warunekTyp, so selecting FS and ZW yields "(dok_Typ = … OR (dok_Typ = … AND
            // dok_PlatnikId IS NOT NULL))".
            if (uiSettings.WysylajFs) rodzajDok.Add($"dok_Typ = {TypyDokumentow.FS.Typ_GT}");
            // PAi counts only with dok_Podtyp 2, and ZW only when a payer is set; both conditions
            // are parenthesised because they sit inside the OR list.
            if (uiSettings.WysylajPai) rodzajDok.Add($"(dok_Typ = {TypyDokumentow.PAi.Typ_GT} AND dok_Podtyp = 2)");
            if (uiSettings.WysylajKfs) rodzajDok.Add($"dok_Typ = {TypyDokumentow.FSk.Typ_GT}");
            if (uiSettings.WysylajZw) rodzajDok.Add($"(dok_Typ = {TypyDokumentow.ZW.Typ_GT} AND dok_PlatnikId IS NOT NULL)");
            if (rodzajDok.Count == 0) return listaDokSql; //żaden typ nie jest wysyłany — nie ma czego szukać
            
            string warunekTyp = "(" + string.Join(" OR ", rodzajDok) + ")";

            string magazyny = "";
            // Symbols that are not in Magazyny are skipped without notice. For symbols with ids 1
            // and 3 the text becomes "1,3,", and the next line trims the trailing comma.
            foreach (var mag in uiSettings.EksportujMagazyny)
            {
                var idMag = Magazyny.FirstOrDefault(x => x.Symbol == mag);
                if (idMag != null) magazyny += $"{idMag.Id},";
            }
            if (magazyny.EndsWith(",")) magazyny = magazyny.Substring(0, magazyny.Length - 1);
            // An empty list would produce "IN ()", which is invalid SQL, so the export stops here
            // with a message instead.
            if (magazyny == "")
                throw new Exception("Nie wybrano magazynu albo żaden z magazynów zaznaczonych w ustawieniach nie istnieje w tym podmiocie Subiekta GT — nic nie wysłano. " +
                    "Popraw wybór magazynów w zakładce „Wybrane dokumenty”.");

            // Only the first period flag that is set counts, checked in the order below.
            string warunekOkresu = "";
            if (uiSettings.EksportOkres_Dzisiaj)
            {
                // Both ends are today; WarunekOkresu widens them to the full day.
                warunekOkresu = WarunekOkresu(DateTime.Now, DateTime.Now);
            }
            else if (uiSettings.EksportOkres_Wczoraj)
            {
                DateTime wczoraj = DateTime.Now.AddDays(-1);
                warunekOkresu = WarunekOkresu(wczoraj, wczoraj);
            }
            else if (uiSettings.EksportOkres_BiezacyMiesiac)
            {
                // For any month this spans day 1 to DaysInMonth, so a leap-year February ends on
                // the 29th.
                DateTime pierwszy = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                DateTime ostatni = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month));
                warunekOkresu = WarunekOkresu(pierwszy, ostatni);
            }
            else if (uiSettings.EksportOkres_PoprzedniMiesiac)
            {
                // AddMonths(-1) from January lands in December of the previous year, which is why
                // year and month both come from poprzedni and not from Now.
                DateTime poprzedni = DateTime.Now.AddMonths(-1);
                DateTime pierwszy = new DateTime(poprzedni.Year, poprzedni.Month, 1);
                DateTime ostatni = new DateTime(poprzedni.Year, poprzedni.Month, DateTime.DaysInMonth(poprzedni.Year, poprzedni.Month));
                warunekOkresu = WarunekOkresu(pierwszy, ostatni);
            }
            else if (uiSettings.EksportOkres_ZOstatnichDni)
            {
                // With Ilosc 7 on the 10th, od is the 3rd, and do_ is the 9th when PomijajDzisiaj
                // is set or the 10th otherwise; both ends become whole days.
                DateTime od = DateTime.Now.AddDays(-uiSettings.EksportOkres_ZOstatnichDni_Ilosc);
                DateTime do_ = uiSettings.EksportOkres_ZOstatnichDni_PomijajDzisiaj ? DateTime.Now.AddDays(-1) : DateTime.Now;
                warunekOkresu = WarunekOkresu(od, do_);
            }
            else if (uiSettings.EksportOkres_WybranyOkres)
            {
                DateTime od = uiSettings.EksportOkres_WybranyOkresOd;
                DateTime do_ = uiSettings.EksportOkres_WybranyOkresDo;
                warunekOkresu = WarunekOkresu(od, do_);
            }

            string warunekKat = "";

            // Kategorie z ustawień są zapisane jako nazwy — w innym podmiocie GT mogą nie istnieć.
            // Nieznane nazwy pomijamy, a gdy żadna zaznaczona kategoria nie pasuje — przerywamy eksport.
            bool wszystkieKategorie = uiSettings.EksportujKategorie.Count == 0;
            // Set by the "Brak" entry; adds documents with no category (dok_KatId NULL) to the
            // selection.
            bool kategoriaBrak = false;
            var kategorieNieznane = new List<string>();
            foreach (var kat in uiSettings.EksportujKategorie)
            {
                // These two names match the pseudo entries that Pobierzkategorie inserts and are
                // compared case-insensitively. Real category names are matched with exact case
                // below.
                if (string.Equals(kat, "(wszystkie)", StringComparison.OrdinalIgnoreCase))
                    wszystkieKategorie = true;
                else if (string.Equals(kat, "Brak", StringComparison.OrdinalIgnoreCase))
                    kategoriaBrak = true;
                else
                {
                    // ID > 0 keeps the pseudo entries from being taken as real category ids.
                    var katInfo = Kategorie.FirstOrDefault(x => x.Nazwa == kat && x.ID > 0);
                    if (katInfo != null)
                    {
                        warunekKat += $"{katInfo.ID},";
                    }
                    else
                        kategorieNieznane.Add(kat);
                }
            }
            if (warunekKat.EndsWith(",")) warunekKat = warunekKat.Substring(0, warunekKat.Length - 1);

            // The export stops only when nothing usable remains. As long as one known category or
            // "Brak" is selected, unknown names are dropped.
            if (!wszystkieKategorie && !kategoriaBrak && string.IsNullOrWhiteSpace(warunekKat))
                throw new Exception(
                    "Żadna z kategorii zaznaczonych w ustawieniach (" + string.Join(", ", kategorieNieznane) +
                    ") nie istnieje w tym podmiocie Subiekta GT — nic nie wysłano. " +
                    "Popraw wybór kategorii w zakładce „Wybrane dokumenty”.");

            // Rows with dok_Status 2 are excluded whatever the settings say.
            string sql = $@"SELECT dok_Id, dok_NrPelny
        FROM dok__Dokument
        WHERE {warunekTyp} AND dok_MagId IN ({magazyny}) AND ({warunekOkresu}) AND dok_Status <> 2";

            // Domyślnie (wszystkie dokumenty) brak filtra KSeF.
            // Pozostałe wartości filtrują tylko faktury (FS/KFS) i nie ruszają PAi/ZW.
            string warunekKSeF = WarunekKSeF(uiSettings.FiltrKSeF);
            // The KSeF condition is added only when all three KSeF columns exist. On a database
            // without them the filter is skipped and the query still runs.
            if (warunekKSeF != null && CzyBazaMaKolumnyKSeF())
            {
                // The NOT IN branch lets every document that is not FS or FSk through unchanged.
                // warunekKSeF is parenthesised because it can contain OR.
                sql += $" AND (dok_Typ NOT IN ({TypyDokumentow.FS.Typ_GT}, {TypyDokumentow.FSk.Typ_GT}) OR ({warunekKSeF}))";
            }

            // Jeżeli użytkownik NIE odznaczył (wszystkie), dodajemy warunek na konkretne kategorie
            if (!wszystkieKategorie)
            {
                // With category ids 4 and 7 plus "Brak", this adds "(dok_KatId IN (4,7) OR
                // dok_KatId is NULL)".
                if (!string.IsNullOrWhiteSpace(warunekKat))
                {
                    if (kategoriaBrak)
                        sql += $" AND (dok_KatId IN ({warunekKat}) OR dok_KatId is NULL)";
                    else
                        sql += $" AND dok_KatId IN ({warunekKat}) ";
                }
                else if (kategoriaBrak)
                { // Sama opcja "Brak"
                    sql += $" AND dok_KatId IS NULL";
                }
            }

            // Client-side, forward-only, read-only cursor; each row's dok_Id is cast directly to
            // int.
            var rs = new Recordset();
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            rs.Open(sql, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);
            while (rs.EOF == false)
            {
                listaDokSql.Add((int)rs.Fields["dok_Id"].Value);
                rs.MoveNext();
            }

            rs.Close();
            return listaDokSql;
        }

        /// <summary>
        /// Builds an inclusive range from 00:00:00 on od to 23:59:59 on do_, ignoring their time
        /// parts. The invariant "yyyyMMdd" format keeps the literal the same under any UI culture.
        /// </summary>
        private static string WarunekOkresu(DateTime od, DateTime do_)
        {
            CultureInfo invariant = CultureInfo.InvariantCulture;
            return $" dok_DataWyst >= '{od.ToString("yyyyMMdd", invariant)} 00:00:00' AND dok_DataWyst <= '{do_.ToString("yyyyMMdd", invariant)} 23:59:59'";
        }

        /// <summary>
        /// Maps the setting to a SQL condition on the KSeF columns. The default case returns null,
        /// which getDoksDoEksportu reads as "no KSeF filter". The three filters are: status 5 only;
        /// status 3–5, a non-zero mode or a number present; and none of those set at all.
        /// </summary>
        public static string WarunekKSeF(UI_UserSettings.EFiltrKSeF filtr)
        {
            switch (filtr)
            {
                case UI_UserSettings.EFiltrKSeF.TylkoZarejestrowaneWKSeF:
                    return "dok_StatusKSeF = 5";
                case UI_UserSettings.EFiltrKSeF.TylkoWystawioneDoKSeF:
                    return "dok_StatusKSeF IN (3, 4, 5) OR dok_TrybObslugiKSeF <> 0 OR dok_NumerKSeF IS NOT NULL";
                case UI_UserSettings.EFiltrKSeF.TylkoBezKSeF:
                    return "dok_StatusKSeF = 0 AND dok_TrybObslugiKSeF = 0 AND dok_NumerKSeF IS NULL";
                default:
                    return null;
            }
        }

        /// <summary>
        /// After this call, the next CzyBazaMaKolumnyKSeF queries sys.columns again instead of
        /// returning the cached answer.
        /// </summary>
        public static void ZapomnijSprawdzenieKolumnKSeF() => _bazaMaKolumnyKSeF = null;

        /// <summary>
        /// True only when all three KSeF column names are found on dok__Dokument; a count of 2
        /// gives false. The answer is cached after the first query.
        /// </summary>
        public static bool CzyBazaMaKolumnyKSeF()
        {
            if (_bazaMaKolumnyKSeF.HasValue) return _bazaMaKolumnyKSeF.Value;

            var rs = new Recordset();
            string sql = "SELECT COUNT(*) AS n FROM sys.columns WHERE object_id = OBJECT_ID('dok__Dokument') AND name IN ('dok_StatusKSeF', 'dok_TrybObslugiKSeF', 'dok_NumerKSeF')";
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            rs.Open(sql, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);
            int licznik = 0;
            if (!rs.EOF) licznik = Convert.ToInt32(rs.Fields["n"].Value);
            rs.Close();

            _bazaMaKolumnyKSeF = licznik == 3;
            return _bazaMaKolumnyKSeF.Value;
        }

        /// <summary>
        /// Compares the given NIP with the company's NIP after removing dashes and spaces, so
        /// "123-456-78-90" equals "1234567890". Returns false when Sub is null, on mismatch, or on
        /// any exception; a null nip throws inside the try block and also yields false.
        /// </summary>
        public static bool CzyPoprawnyNIP(string nip)
        {
            if (SferaService.Sub != null)
            {
                try
                {
                    string nipPodmiotu = "";
                    // DanePodmiotu.NIP is used when it is not null; otherwise getNipPodmiotu reads
                    // adr_NIP from adr__Ewid.
                    if (SferaService.Sub.DanePodmiotu.NIP != null)
                        nipPodmiotu = SferaService.Sub.DanePodmiotu.NIP;
                    else
                        nipPodmiotu = getNipPodmiotu();

                    nipPodmiotu = nipPodmiotu.Replace("-", "").Replace(" ", "");
                    nip = nip.Replace("-", "").Replace(" ", "");

                    // The literal "demo" is accepted after stripping and is compared
                    // case-sensitively.
                    if (nipPodmiotu.Equals(nip) || nip.Equals("demo")) return true;
                    else return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds Magazyny with main warehouses first, then the rest ordered by symbol. The
        /// optional "Wszystkie" entry with Id -1 is appended after sorting, so it always comes
        /// last.
        /// </summary>
        public static void PobierzMagazyny(bool dodajWyborWszystkie = false)
        {
            Magazyny = new List<Magazyn>();

            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanie = "SELECT mag_Id, mag_Symbol, mag_Glowny FROM sl_Magazyn";
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            rs.Open(zapytanie, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);
            while (rs.EOF == false)
            {
                // The direct casts expect mag_Id and mag_Glowny to be non-NULL.
                Magazyny.Add(new Magazyn
                {
                    Symbol = rs.Fields["mag_Symbol"].Value.ToString(),
                    Id = (int)rs.Fields["mag_Id"].Value,
                    Glowny = (bool)rs.Fields["mag_Glowny"].Value
                });
                rs.MoveNext();
            }
            rs.Close();

            Magazyny = Magazyny.OrderByDescending(x => x.Glowny).ThenBy(x => x.Symbol).ToList();


            if (dodajWyborWszystkie)
                Magazyny.Add(new Magazyn { Glowny = false, Id = -1, Symbol = "Wszystkie" });
        }

        /// <summary>
        /// Categories are sorted by name, then "Brak" (-1) and "(wszystkie)" (-2) are both inserted
        /// at index 0. The second insert pushes "Brak" to index 1, so "(wszystkie)" ends up first.
        /// </summary>
        public static void Pobierzkategorie()
        {
            Kategorie = new List<KategoriaDokumentu>();


            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanie = "SELECT kat_Id, kat_Nazwa FROM sl_Kategoria";
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            rs.Open(zapytanie, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);
            while (rs.EOF == false)
            {
                Kategorie.Add(new KategoriaDokumentu((int)rs.Fields["kat_Id"].Value, rs.Fields["kat_Nazwa"].Value.ToString()));
                rs.MoveNext();
            }
            rs.Close();


            Kategorie = Kategorie.OrderBy(k => k.Nazwa).ToList();
            Kategorie.Insert(0, new KategoriaDokumentu(-1, "Brak"));
            Kategorie.Insert(0, new KategoriaDokumentu(-2, "(wszystkie)"));
        }


        /// <summary>
        /// Returns the visible templates of the given type with wzw_TypPliku 0, ordered by name,
        /// with "Domyślny" (Id -1) placed in front.
        /// </summary>
        public static List<WzorzecInfo> PobierzWzorce(int typ)
        {
            List<WzorzecInfo> wzorce = new List<WzorzecInfo>();

            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanie = $"SELECT wzw_Id, wzw_Nazwa FROM wy_Wzorzec WHERE wzw_Typ={typ} AND wzw_Widoczny=1 and wzw_TypPliku=0 ORDER BY wzw_Nazwa";
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            rs.Open(zapytanie, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);
            while (rs.EOF == false)
            {
                wzorce.Add(new WzorzecInfo { Nazwa = rs.Fields["wzw_Nazwa"].Value.ToString(), Id = (int)rs.Fields["wzw_Id"].Value, Typ = typ });
                rs.MoveNext();
            }
            rs.Close();

            Magazyny = Magazyny.OrderByDescending(x => x.Glowny).ThenBy(x => x.Symbol).ToList();

            wzorce.Insert(0, new WzorzecInfo { Typ = typ, Id = -1, Nazwa = "Domyślny" });
            return wzorce;
        }

        /// <summary>
        /// Replaces all four template lists, one query per type, in this order.
        /// </summary>
        public static void ZaladujWzorce()
        {
            ListaWzorcowFs = PobierzWzorce(ZapytaniaSqlService.WZORZEC_TYP_FS);
            ListaWzorcowPai = PobierzWzorce(ZapytaniaSqlService.WZORZEC_TYP_PAI);
            ListaWzorcowKfs = PobierzWzorce(ZapytaniaSqlService.WZORZEC_TYP_KFS);
            ListaWzorcowZw = PobierzWzorce(ZapytaniaSqlService.WZORZEC_TYP_ZW);
        }

        /// <summary>
        /// Returns adr_Nazwa of the first row with adr_TypAdresu 8, or "" when there is none. The
        /// break limits the loop to one row, and without ORDER BY the row chosen among several is
        /// up to the server.
        /// </summary>
        public static string getNazwaPodmiotu()
        {
            string nazwa = "";

            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanie = "SELECT adr_Nazwa, adr_NIP FROM adr__Ewid WHERE adr_TypAdresu = 8";
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            rs.Open(zapytanie, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);
            while (rs.EOF == false)
            {
                nazwa = rs.Fields["adr_Nazwa"].Value.ToString();
                break;
            }
            rs.Close();

            return nazwa;
        }

        /// <summary>
        /// Returns kh_Symbol of the contractor, or "" when the id does not exist.
        /// </summary>
        public static string getSymbolKh(int id)
        {
            string nazwa = "";

            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanie = $"SELECT kh_Symbol FROM kh__Kontrahent WHERE kh_Id = {id}";
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            rs.Open(zapytanie, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);
            while (rs.EOF == false)
            {
                nazwa = rs.Fields["kh_Symbol"].Value.ToString();
                break;
            }
            rs.Close();

            return nazwa;
        }

        /// <summary>
        /// Returns false for an unknown contractor; the cast expects kh_EFakturyZgoda to be
        /// non-NULL.
        /// </summary>
        public static bool getZgodaEmail(int id)
        {
            bool zgoda = false;

            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanie = $"SELECT kh_EFakturyZgoda FROM kh__Kontrahent WHERE kh_Id = {id}";
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            rs.Open(zapytanie, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);
            while (rs.EOF == false)
            {
                zgoda = (bool)rs.Fields["kh_EFakturyZgoda"].Value;
                break;
            }
            rs.Close();

            return zgoda;
        }

        /// <summary>
        /// Returns null both for an unknown contractor and for a NULL date, so callers cannot tell
        /// these cases apart.
        /// </summary>
        public static DateTime? getZgodaEmailOd(int id)
        {
            DateTime? zgoda = null;

            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanie = $"SELECT kh_EFakturyData FROM kh__Kontrahent WHERE kh_Id = {id}";
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            rs.Open(zapytanie, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);
            while (rs.EOF == false)
            {
                object wartosc = rs.Fields["kh_EFakturyData"].Value;
                zgoda = wartosc is DBNull ? null : (DateTime?)wartosc;
                break;
            }
            rs.Close();

            return zgoda;
        }

        /// <summary>
        /// True when the consent flag is set and the consent date is either empty or not later than
        /// today's midnight. A date of tomorrow gives false, and so does a date later today that
        /// carries a time part. Errors are rethrown with a Polish prefix added to the message.
        /// </summary>
        public static bool CzyZgodnaNaWysylkeEFaktury(int idKh)
        {
            try
            {
                if (ZapytaniaSqlService.getZgodaEmail(idKh) == true)
                {
                    System.DateTime? zgodaOd = ZapytaniaSqlService.getZgodaEmailOd(idKh);
                    if (zgodaOd == null) return true;
                    // Time is dropped from Now so that consent dated today at midnight already
                    // counts.
                    System.DateTime teraz = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                    if (teraz >= zgodaOd)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                throw new Exception("Błąd podczas pobierania informacji o zgodzie na e-fakturę: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the same query as getNazwaPodmiotu but returns adr_NIP from the first row, or ""
        /// when there is none.
        /// </summary>
        public static string getNipPodmiotu()
        {
            string poleWlasne = "";

            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanie = "SELECT adr_Nazwa, adr_NIP FROM adr__Ewid WHERE adr_TypAdresu = 8";
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            rs.Open(zapytanie, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);
            while (rs.EOF == false)
            {
                poleWlasne = rs.Fields["adr_NIP"].Value.ToString();
                break;
            }
            rs.Close();

            return poleWlasne;
        }

        /// <summary>
        /// Unlike the other getters, this returns null when no attribute row exists. Quotes in
        /// nazwa are doubled and a null name is searched as "".
        /// </summary>
        public static string getAtrybutDok(int idDok, string nazwa)
        {
            string wartosc = null;

            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanie = "SELECT gta_Wartosc FROM gt_Atrybut WHERE gta_IdObiektuGt=-4 AND gta_Nazwa='" + (nazwa ?? "").Replace("'", "''") + "' AND gta_IdObiektu= " + idDok.ToString();
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            rs.Open(zapytanie, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);
            while (rs.EOF == false)
            {
                wartosc = rs.Fields["gta_Wartosc"].Value.ToString();
                break;
            }
            rs.Close();

            return wartosc;
        }

        /// <summary>
        /// Fills the AddressData from the first company address row. StreetNumber is "12" without a
        /// flat number and "12/3" with one. ClearData runs even when no row was found.
        /// </summary>
        public static AddressData getDanePodmiotu()
        {
            AddressData adrP = new AddressData();

            //pobranie danych podmiotu
            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanie = "SELECT adr_NazwaPelna, adr_Ulica, adr_NrDomu, adr_NrLokalu, adr_Kod, adr_Miejscowosc, adr_NIP FROM adr__Ewid WHERE adr_TypAdresu=8";
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            rs.Open(zapytanie, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);
            while (rs.EOF == false)
            {
                adrP.City = rs.Fields["adr_Miejscowosc"].Value.ToString();
                adrP.CompanyName = rs.Fields["adr_NazwaPelna"].Value.ToString();
                adrP.PostCode = rs.Fields["adr_Kod"].Value.ToString();
                adrP.Street = rs.Fields["adr_Ulica"].Value.ToString();
                string numerDomu = rs.Fields["adr_NrDomu"].Value.ToString();
                string numerLokalu = rs.Fields["adr_NrLokalu"].Value.ToString();
                adrP.StreetNumber = string.IsNullOrWhiteSpace(numerLokalu) ? numerDomu : numerDomu + "/" + numerLokalu;
                adrP.TaxID = rs.Fields["adr_NIP"].Value.ToString();
                adrP.City = rs.Fields["adr_Miejscowosc"].Value.ToString();
                break;
            }
            rs.Close();
            adrP.ClearData();

            return adrP;
        }

        // Zdefiniowane pola własne (pw_Pole) dla typów obiektów wysyłanych z dokumentem.
        public static List<PoleWlasneDok> PobierzPolaWlasneDokumentow()
        {
            // Reads the definitions for the object types in TypyObiektowWysylane ordered by name,
            // keeps those that pass the checks below, then groups them by each type's position in
            // that array.
            var lista = new List<PoleWlasneDok>();
            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanie = $@"SELECT pwp_Id, pwp_TypObiektu, pwp_Nazwa, pwp_Pole, pwp_Typ, pwp_IdSlownika, pwp_Select
                FROM pw_Pole
                WHERE pwp_TypObiektu IN ({string.Join(",", PoleWlasneDok.TypyObiektowWysylane)})
                ORDER BY pwp_Nazwa";
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            rs.Open(zapytanie, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);
            while (rs.EOF == false)
            {
                var pole = new PoleWlasneDok
                {
                    Id = (int)rs.Fields["pwp_Id"].Value,
                    TypObiektu = (int)rs.Fields["pwp_TypObiektu"].Value,
                    Nazwa = (rs.Fields["pwp_Nazwa"].Value ?? "").ToString().Trim(),
                    Pole = (rs.Fields["pwp_Pole"].Value ?? "").ToString().Trim(),
                    Typ = (int)rs.Fields["pwp_Typ"].Value,
                    IdSlownika = rs.Fields["pwp_IdSlownika"].Value is DBNull ? 0 : Convert.ToInt32(rs.Fields["pwp_IdSlownika"].Value),
                    Select = rs.Fields["pwp_Select"].Value is DBNull ? "" : rs.Fields["pwp_Select"].Value.ToString()
                };
                // Odrzucamy pola bez nazwy lub z nazwą zawierającą '<' albo '>'; kolumna trafia
                // wprost do zapytania SQL, więc dodatkowo sprawdzamy jej format.
                if (pole.Nazwa.Length > 0 && pole.Nazwa.IndexOfAny(new[] { '<', '>' }) < 0 && CzyPoprawnaKolumnaPwDane(pole.Pole))
                    lista.Add(pole);
                rs.MoveNext();
            }
            rs.Close();
            // OrderBy is stable, so within one object type the name order from the query is kept.
            return lista.OrderBy(p => Array.IndexOf(PoleWlasneDok.TypyObiektowWysylane, p.TypObiektu)).ToList();
        }

        /// <summary>
        /// Accepts only "pwd_" plus one of six kinds plus exactly two digits, ignoring case, so
        /// "pwd_Tekst01" passes and "pwd_Tekst1" or "pwd_Tekst01;x" fail.
        /// </summary>
        private static bool CzyPoprawnaKolumnaPwDane(string pole)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(pole ?? "", @"^pwd_(Data|Liczba|Tekst|Kwota|Fk|Flaga)[0-9]{2}$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        // Kolumny pw_Dane przechowuja identyfikator obiektu (pwd_IdObiektu i pwd_TypObiektu wspolnie),
        // wiec tutaj typ obiektu jest wyprowadzany z dok_Typ/dok_Podtyp dokumentu.
        public static int TypObiektuPolWlasnychDokumentu(int dokId)
        {
            // For an unknown dokId, 0 and 0 are passed to TypObiektuZTypuDokumentu.
            int typ = 0, podtyp = 0;
            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanie = $"SELECT dok_Typ, dok_Podtyp FROM dok__Dokument WHERE dok_Id = {dokId}";
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            rs.Open(zapytanie, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);
            if (!rs.EOF)
            {
                typ = Convert.ToInt32(rs.Fields["dok_Typ"].Value);
                podtyp = Convert.ToInt32(rs.Fields["dok_Podtyp"].Value);
            }
            rs.Close();
            return PoleWlasneDok.TypObiektuZTypuDokumentu(typ, podtyp);
        }

        // Wszystkie wymagane pola wlasne dokumentu odczytane jednym zapytaniem (tylko kolumny z definicji).
        public static Dictionary<string, string> PobierzWartosciPolWlasnych(int dokId, List<PoleWlasneDok> definicje)
        {
            // Keys are field names compared case-insensitively. Every definition for the
            // document's object type first gets "", so callers see all names even when no pw_Dane
            // row exists or a value is NULL.
            var wartosci = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int typObiektu = TypObiektuPolWlasnychDokumentu(dokId);
            var wymagane = (definicje ?? new List<PoleWlasneDok>()).Where(d => d.TypObiektu == typObiektu).ToList();
            foreach (var d in wymagane)
                if (!wartosci.ContainsKey(d.Nazwa)) wartosci[d.Nazwa] = "";
            if (wymagane.Count == 0) return wartosci;

            // Distinct keeps a column that two definitions share from being selected twice. The
            // column names come straight from the definitions, which PobierzPolaWlasneDokumentow
            // has already checked against the pwd_ pattern.
            var kolumny = wymagane.Select(d => d.Pole).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanie = $"SELECT {string.Join(", ", kolumny)} FROM pw_Dane WHERE pwd_IdObiektu = {dokId} AND pwd_TypObiektu = {typObiektu}";
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            rs.Open(zapytanie, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);
            // Only the first pw_Dane row for the object is read.
            if (!rs.EOF)
            {
                foreach (var d in wymagane)
                {
                    object raw = rs.Fields[d.Pole].Value;
                    if (raw == null || raw is DBNull) continue;
                    switch (d.Typ)
                    {
                        case PoleWlasneDok.TYP_DATA:
                            // ToShortDateString and "N2" use the current culture, so 1234.5
                            // becomes "1 234,50" under pl-PL and "1,234.50" under en-US.
                            wartosci[d.Nazwa] = Convert.ToDateTime(raw).ToShortDateString(); break;
                        case PoleWlasneDok.TYP_LICZBA:
                            wartosci[d.Nazwa] = Convert.ToInt64(raw).ToString(); break;
                        case PoleWlasneDok.TYP_KWOTA:
                            wartosci[d.Nazwa] = Convert.ToDecimal(raw).ToString("N2"); break;
                        case PoleWlasneDok.TYP_FLAGA:
                            // Flags are rendered as "Tak" or "Nie".
                            wartosci[d.Nazwa] = Convert.ToBoolean(raw) ? "Tak" : "Nie"; break;
                        case PoleWlasneDok.TYP_SLOWNIK:
                            wartosci[d.Nazwa] = NazwaZeSlownika(d, Convert.ToInt32(raw)); break;
                        case PoleWlasneDok.TYP_SQL:
                            // Fields of the SQL type always come out empty here.
                            wartosci[d.Nazwa] = "";
                            break;
                        default:
                            wartosci[d.Nazwa] = raw.ToString(); break;
                    }
                }
            }
            rs.Close();
            return wartosci;
        }

        /// <summary>
        /// Parses pwp_Select into key column, name column, table and an optional numeric WHERE
        /// pair, then queries that table with bracketed identifiers. "SELECT id, nazwa FROM tab
        /// WHERE typ = 3" with item 17 becomes "SELECT [nazwa] FROM [tab] WHERE [id] = 17 AND [typ]
        /// = 3". When the pattern does not match, the name is looked up in sl_Wlasny.
        /// </summary>
        private static string NazwaZeSlownika(PoleWlasneDok d, int idPozycji)
        {
            var m = WzorzecSelectSlownika.Match(d.Select ?? "");
            if (!m.Success) return NazwaZeSlownikaWlasnego(d.IdSlownika, idPozycji);
            string kolumnaKlucza = m.Groups[1].Value;
            string kolumnaNazwy = m.Groups[2].Value;
            string tabela = m.Groups[3].Value;
            string zapytanie = $"SELECT [{kolumnaNazwy}] FROM [{tabela}] WHERE [{kolumnaKlucza}] = {idPozycji}";
            if (m.Groups[4].Success)
                zapytanie += $" AND [{m.Groups[4].Value}] = {m.Groups[5].Value}";
            string wynik = "";
            ADODB.Recordset rs = new ADODB.Recordset();
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            rs.Open(zapytanie, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);
            // Only the first column of the first row is used; no row or a NULL gives "".
            if (!rs.EOF && !(rs.Fields[0].Value is DBNull))
                wynik = (rs.Fields[0].Value ?? "").ToString();
            rs.Close();
            return wynik;
        }

        /// <summary>
        /// Matches on both the item id and the dictionary id, so an item from another dictionary
        /// with the same sw_Id is not returned; no match gives "".
        /// </summary>
        private static string NazwaZeSlownikaWlasnego(int idSlownika, int swId)
        {
            string wynik = "";
            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanie = $"SELECT sw_Nazwa FROM sl_Wlasny WHERE sw_Id = {swId} AND sw_SlownikId = {idSlownika}";
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            rs.Open(zapytanie, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);
            if (!rs.EOF && !(rs.Fields["sw_Nazwa"].Value is DBNull))
                wynik = rs.Fields["sw_Nazwa"].Value.ToString();
            rs.Close();
            return wynik;
        }

        // Akceptuje wyłącznie ujednolicony wzorzec pwp_Select dla słownika wewnętrznego:
        // SELECT <klucz>, <nazwa> FROM <tabela> [WHERE <kolumna> = <liczba>]
        // Gdy wzorzec nie pasuje, nazwa jest szukana w słowniku własnym (sl_Wlasny).
        private static readonly Regex WzorzecSelectSlownika = new Regex(
            @"^\s*SELECT\s+(\w+)\s*,\s*(\w+)\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s*=\s*(\d+))?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    }
}
