/*
 * Database reads and window handling for the Wizrad form, working against a ZenleZa.Subiekt
 * instance. The constructor starts the instance, hides it and stores its connection in the static
 * subConn, which every query helper here reads. Form1_Load then checks the NIP, fills the
 * warehouse, category and FS and PAI template lists, and loads the saved settings. The change
 * handlers save settings through UI_ZapiszUstawienia unless UI_Ladowanie is true. DodajLog colours
 * log entries and flushes them through Logger, and the close and minimize handlers keep the
 * program running in the tray.
 */
using ADODB;
using erpLinker_EDI_XML;
using ZenleZa;
using MimeKit;
using MimeKit.Cryptography;
using MimeKit.Text;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Settings = zensatia.Properties.Settings;

namespace zensatia
{
    public partial class Wizrad : Form
    {
        /// <summary>
        /// Rebuilds magazyny from sl_Magazyn, main warehouses first and then by symbol, so symbols
        /// B (main), A and C give B, A, C. The optional 'Wszystkie' entry with Id -1 is added after
        /// sorting, so it always comes last.
        /// </summary>
        public void PobierzMagazyny(bool dodajWyborWszystkie = false)
        {
            magazyny = new List<Magazyn>();
            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanieSQL;
            zapytanieSQL = "SELECT mag_Id, mag_Symbol, mag_Glowny FROM sl_Magazyn";

            rs.CursorLocation = ADODB.CursorLocationEnum.adUseClient;
            rs.Open(zapytanieSQL, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

            while (!rs.EOF)
            {
                // The direct casts need mag_Id to be an int and mag_Glowny a non-null bool, or
                // they throw.
                magazyny.Add(new Magazyn()
                {
                    Symbol = rs.Fields["mag_Symbol"].Value.ToString(),
                    Id = (int)rs.Fields["mag_Id"].Value,
                    Glowny = (bool)rs.Fields["mag_Glowny"].Value
                });
                rs.MoveNext();
            }

            rs.Close();

            magazyny = magazyny.OrderByDescending(x => x.Glowny).ThenBy(x => x.Symbol).ToList();

            if (dodajWyborWszystkie)
            {
                magazyny.Add(new Magazyn()
                {
                    Glowny = false,
                    Id = -1,
                    Symbol = "Wszystkie"
                });
            }
        }

        /// <summary>
        /// Same pattern for sl_Kategoria: sorted by name, then a 'Brak' entry with Id -1 is
        /// inserted at index 0, so it always stays first.
        /// </summary>
        private void Pobierzkategorie(bool dodajWyborWszystkie = false)
        {
            kategorie = new List<KategoriaDokumentu>();
            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanieSQL;
            zapytanieSQL = "SELECT kat_Id, kat_Nazwa FROM sl_Kategoria";

            rs.CursorLocation = ADODB.CursorLocationEnum.adUseClient;
            rs.Open(zapytanieSQL, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

            while (!rs.EOF)
            {
                kategorie.Add(new KategoriaDokumentu(
                    (int)rs.Fields["kat_Id"].Value,
                    rs.Fields["kat_Nazwa"].Value.ToString()));
                rs.MoveNext();
            }

            rs.Close();
            kategorie = kategorie.OrderBy(k => k.Nazwa).ToList();
            kategorie.Insert(0, new KategoriaDokumentu(-1, "Brak"));
        }

        /// <summary>
        /// Returns visible templates of the given type with file type 0, in the order the query
        /// sorts them by name. typ is written into the SQL as a number and copied to each entry.
        /// </summary>
        public List<WzorzecInfo> PobierzWzorce(int typ)
        {
            List<WzorzecInfo> listaWzorcow = new List<WzorzecInfo>();
            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanieSQL;
            zapytanieSQL = "SELECT wzw_Id, wzw_Nazwa FROM wy_Wzorzec WHERE wzw_Typ=" + typ + " AND wzw_Widoczny=1 and wzw_TypPliku=0 ORDER BY wzw_Nazwa";

            rs.CursorLocation = ADODB.CursorLocationEnum.adUseClient;
            rs.Open(zapytanieSQL, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

            while (!rs.EOF)
            {
                listaWzorcow.Add(new WzorzecInfo()
                {
                    Nazwa = rs.Fields["wzw_Nazwa"].Value.ToString(),
                    Id = (int)rs.Fields["wzw_Id"].Value,
                    Typ = typ
                });
                rs.MoveNext();
            }

            rs.Close();
            magazyny = magazyny.OrderByDescending(x => x.Glowny).ThenBy(x => x.Symbol).ToList();
            // The Id -1 'Domyślny' entry is inserted at index 0, so the combo boxes always list it
            // first.
            listaWzorcow.Insert(0, new WzorzecInfo()
            {
                Typ = typ,
                Id = -1,
                Nazwa = "Domyślny"
            });

            return listaWzorcow;
        }

        /// <summary>
        /// First row's adr_Nazwa, or an empty string when no row matches.
        /// </summary>
        private string getNazwaPodmiotu()
        {

            string nazwa = "";
            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanieSQL;

            zapytanieSQL = "SELECT adr_Nazwa, adr_NIP FROM adr__Ewid WHERE adr_TypAdresu = 8";

            rs.CursorLocation = ADODB.CursorLocationEnum.adUseClient;
            rs.Open(zapytanieSQL, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

            while (!rs.EOF)
            {
                nazwa = rs.Fields["adr_Nazwa"].Value.ToString();
                break;
            }
            rs.Close();
            return nazwa;
        }

        /// <summary>
        /// Contractor symbol for the given kh_Id, or an empty string when no row matches.
        /// </summary>
        private string getSymbolKh(int id)
        {
            string nazwa = "";
            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanieSQL;

            zapytanieSQL = "SELECT kh_Symbol FROM kh__Kontrahent WHERE kh_Id = " + id;

            rs.CursorLocation = ADODB.CursorLocationEnum.adUseClient;
            rs.Open(zapytanieSQL, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

            while (!rs.EOF)
            {
                nazwa = rs.Fields["kh_Symbol"].Value.ToString();
                break;
            }
            rs.Close();
            return nazwa;
        }

        /// <summary>
        /// False when no row matches; a DBNull value makes the cast throw, which
        /// CzyZgodnaNaWysylkeEFaktury wraps.
        /// </summary>
        private bool getZgodaEmail(int id)
        {
            bool zgoda = false;
            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanieSQL;

            zapytanieSQL = "SELECT kh_EFakturyZgoda FROM kh__Kontrahent WHERE kh_Id = " + id;

            rs.CursorLocation = ADODB.CursorLocationEnum.adUseClient;
            rs.Open(zapytanieSQL, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

            while (!rs.EOF)
            {
                zgoda = (bool)rs.Fields["kh_EFakturyZgoda"].Value;
                break;
            }
            rs.Close();
            return zgoda;
        }

        /// <summary>
        /// The 'as DateTime?' cast turns DBNull into null instead of throwing, and finally closes
        /// the recordset even when reading fails.
        /// </summary>
        private DateTime? getZgodaEmailOd(int id)
        {
            DateTime? data = null;
            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanieSQL;

            zapytanieSQL = "SELECT kh_EFakturyData FROM kh__Kontrahent WHERE kh_Id = " + id;

            rs.CursorLocation = ADODB.CursorLocationEnum.adUseClient;
            rs.Open(zapytanieSQL, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

            try
            {
                while (!rs.EOF)
                {
                    data = rs.Fields["kh_EFakturyData"].Value as DateTime?;
                    break;
                }
            }
            finally
            {
                rs.Close();
            }
            return data;
        }

        /// <summary>
        /// Consent counts when kh_EFakturyZgoda is true and the consent date is either missing or
        /// not later than today; a consent dated tomorrow gives false until that day.
        /// </summary>
        private bool CzyZgodnaNaWysylkeEFaktury(int idKh)
        {
            try
            {
                if(getZgodaEmail(idKh))
                {
                    var data = getZgodaEmailOd(idKh);
                    if (data == null)
                        return true;
                    // Today at midnight: a consent dated today at 00:00 passes, but one with a
                    // later time today compares as later and gives false.
                    DateTime currentDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                    if (currentDate >= data)
                        return true;
                }
            }
            catch(Exception ex)
            {
                // Only the message of the caught exception is kept; the new exception has no inner
                // one.
                throw new Exception("Błąd podczas pobierania informacji o zgodzie na e-fakturę: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Same query as getNazwaPodmiotu but returns adr_NIP, or an empty string when no row
        /// matches.
        /// </summary>
        private string getNipPodmiotu()
        {

            string nip = "";
            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanieSQL;

            zapytanieSQL = "SELECT adr_Nazwa, adr_NIP FROM adr__Ewid WHERE adr_TypAdresu = 8";

            rs.CursorLocation = ADODB.CursorLocationEnum.adUseClient;
            rs.Open(zapytanieSQL, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

            while (!rs.EOF)
            {
                nip = rs.Fields["adr_NIP"].Value.ToString();
                break;
            }
            rs.Close();
            return nip;
        }
        /// <summary>
        /// Reads one attribute value for a document id. Single quotes in nazwa are doubled for the
        /// SQL literal, and a null name becomes empty. Returns null, not an empty string, when
        /// nothing matches.
        /// </summary>
        private string getAtrybutDok(int idDok, string nazwa)
        {
            string wartosc = null;
            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanieSQL;

            zapytanieSQL = "SELECT gta_Wartosc FROM gt_Atrybut WHERE gta_IdObiektuGt=-4 AND gta_Nazwa='" + (nazwa ?? "").Replace("'", "''") + "' AND gta_IdObiektu= " + idDok;

            rs.CursorLocation = ADODB.CursorLocationEnum.adUseClient;
            rs.Open(zapytanieSQL, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

            while (!rs.EOF)
            {
                wartosc = rs.Fields["gta_Wartosc"].Value.ToString();
                break;
            }
            rs.Close();
            return wartosc;
        }

        private ZenleZa.GT gt = new ZenleZa.GT();
        /// <summary>
        /// Replaced by the constructor argument; Form1_Load strips dashes from it before
        /// CzyPoprawnyNIP.
        /// </summary>
        private string nip = "demo";

        public List<Magazyn> magazyny = new List<Magazyn>();
        public List<WybranyMagazyn> wybraneMagazyny = new List<WybranyMagazyn>();
        public List<WybranyTypDok> wybraneTypyDok = new List<WybranyTypDok>();
        public List<KategoriaDokumentu> kategorie = new List<KategoriaDokumentu>();
        public List<WybranaKategoria> wybraneKategorie = new List<WybranaKategoria>();

        public List<WzorzecInfo> listaWzorcowFs = new List<WzorzecInfo>();
        public List<WzorzecInfo> listaWzorcowPai = new List<WzorzecInfo>();

        List<int> dokIds = new List<int>();
        Random rdm = new Random();
        /// <summary>
        /// While true, every change handler skips UI_ZapiszUstawienia, so values put into controls
        /// during loading are not written back.
        /// </summary>
        bool UI_Ladowanie = true;

        /// <summary>
        /// Fills AddressData from the first matching row. House and flat numbers are joined only
        /// when a flat number is present: 12 and 3 give 12/3, 12 and blank give 12. ClearData runs
        /// on the result whether or not a row was found.
        /// </summary>
        private AddressData getDanePodmiotu()
        {
            AddressData dane = new AddressData();
            ADODB.Recordset rs = new ADODB.Recordset();
            string zapytanieSQL;

            zapytanieSQL = "SELECT adr_NazwaPelna, adr_Ulica, adr_NrDomu, adr_NrLokalu, adr_Kod, adr_Miejscowosc, adr_NIP FROM adr__Ewid WHERE adr_TypAdresu=8";

            rs.CursorLocation = ADODB.CursorLocationEnum.adUseClient;
            rs.Open(zapytanieSQL, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

            while (!rs.EOF)
            {
                dane.City = rs.Fields["adr_Miejscowosc"].Value.ToString();
                dane.CompanyName = rs.Fields["adr_NazwaPelna"].Value.ToString();
                dane.PostCode = rs.Fields["adr_Kod"].Value.ToString();
                dane.Street = rs.Fields["adr_Ulica"].Value.ToString();
                string nrDomu = rs.Fields["adr_NrDomu"].Value.ToString();
                string nrLokalu = rs.Fields["adr_NrLokalu"].Value.ToString();
                dane.StreetNumber = string.IsNullOrWhiteSpace(nrLokalu) ? nrDomu : nrDomu + "/" + nrLokalu;
                dane.TaxID = rs.Fields["adr_NIP"].Value.ToString();
                dane.City = rs.Fields["adr_Miejscowosc"].Value.ToString();
                break;
            }
            rs.Close();
            dane.ClearData();
            return dane;
        }

        /// <summary>
        /// Starts with the UstawieniaUI defaults; CzyWzorzecFs and CzyWzorzecPai compare template
        /// names against it.
        /// </summary>
        UstawieniaUI uiSettings = new UstawieniaUI();
        PolaczenieFTP polaczenieFTP = new PolaczenieFTP();
        List<int> idDokWybranychRecznie = new List<int>();

        /// <summary>
        /// The instance is started inside the constructor, so a failure throws out of construction
        /// and the form is never created.
        /// </summary>
        public Wizrad(bool demo, string nip)
        {
            InitializeComponent();

            labelWersja.Text = "Wersja: " + UstawieniaGlobalne.Wersja;

            this.demo = demo;
            this.nip = nip;

            // The label turns green when InfoOWersji[0] equals the running version, and red with
            // that version appended when it is higher. A lower one changes nothing, and a string
            // that Version cannot parse is ignored by the empty catch.
            if (UstawieniaGlobalne.InfoOWersji != null && UstawieniaGlobalne.InfoOWersji[0] != null)
            {
                try
                {
                    Version wersjaKomp = new Version(UstawieniaGlobalne.Wersja);
                    Version wersjaAkt = new Version(UstawieniaGlobalne.InfoOWersji[0]);
                    if (wersjaAkt == wersjaKomp)
                    {
                        labelWersja.LinkColor = Color.DarkGreen;
                    }
                    else if (wersjaKomp < wersjaAkt)
                    {
                        labelWersja.LinkColor = Color.DarkRed;
                        labelWersja.Text += " (jest już " + UstawieniaGlobalne.InfoOWersji[0] + ")";
                    }
                }
                catch
                {

                }
            }

            try
            {
                gt.Produkt = ProduktEnum.gtaProduktSubiekt;
                int dopasujOperatora = 0;
                int tryb = 2;
                // Settings.Default.autoUruchom picks the path; both pass the same two values to
                // gt.Uruchom.
                if (Settings.Default.autoUruchom)
                {
                    sub = (ZenleZa.Subiekt)gt.Uruchom(dopasujOperatora, tryb);
                }
                else
                {
                    gt.Baza = Settings.Default.db;
                    gt.Serwer = Settings.Default.server;
                    if (Settings.Default.autentykacja)
                    {
                        gt.Autentykacja = AutentykacjaEnum.gtaAutentykacjaWindows;
                    }
                    else
                    {
                        gt.Autentykacja = AutentykacjaEnum.gtaAutentykacjaMieszana;
                        gt.Uzytkownik = Settings.Default.user;
                        gt.UzytkownikHaslo = Settings.Default.pass;
                    }
                    Dodatki InsertSzyfr = new Dodatki();

                    // With no InsUser set no operator is assigned; otherwise InsHaslo goes through
                    // Szyfruj before assignment.
                    if (!string.IsNullOrEmpty(Settings.Default.InsUser))
                    {
                        gt.Operator = Settings.Default.InsUser;
                        gt.OperatorHaslo = InsertSzyfr.Szyfruj(Settings.Default.InsHaslo);
                    }

                    sub = (ZenleZa.Subiekt)gt.Uruchom(dopasujOperatora, tryb);
                }

                sub.Okno.Widoczne = false;
                // subConn is static, so this connection is shared by every Wizrad instance and
                // every query helper.
                subConn = sub.Baza.Polaczenie;

                // Failures reading these names are ignored so they cannot stop start-up.
                try
                {
                    this.Text = this.Text + " - " + sub.PodmiotNazwa + " [" + sub.Wersja + "], " + sub.OperatorNazwa;
                }
                catch (Exception exc)
                {
                }

                CzyMaPlusa = SprawdzCzyMaPlusa();
                // WyslijLog is async void and is not awaited; the constructor returns while it is
                // still waiting on its first Task.Run.
                WyslijLog();
            }
            catch (Exception exc)
            {
                // sub may be null if the failure came before it was assigned; that error is
                // swallowed too. Only exc.Message is passed on.
                try
                {
                    sub.Zakoncz();
                }
                catch (Exception err)
                {
                }
                throw new Exception("Komunikat zwrócony przez Subiekta:\n\n" + exc.Message);
            }
        }

        /// <summary>
        /// In full mode the NIP, dashes removed, must pass CzyPoprawnyNIP, or the process ends with
        /// Environment.Exit(0) before anything is loaded. Each load step has its own try, so one
        /// failure still lets the others and UI_WczytajUstawienia run.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            if (demo)
            {
                MessageBox.Show("Program działa w wersji demo. \n\nTo znaczy, że wyeksportowanych zostanie do 3 dokumentów. \nJeśli chcesz skorzystać z pełnej funkcjonalności musisz zakupić licencję.", "Wersja demo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                linkLabelKup.Visible = true;
            }
            else
            {
                nip = nip.Replace("-", string.Empty);
                if (!CzyPoprawnyNIP(nip))
                {
                    MessageBox.Show("Podany NIP nie odpowiada numerowi NIP wybranego podmiotu w Subiekcie GT. Sprawdź poprawność numeru NIP. \n\nAby skorzystaj z wersji demonstracyjnej wpisz \"demo\" w pola NIP i Klucz.", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Environment.Exit(0);
                }
                linkLabelKup.Visible = false;
            }

            try
            {
                PobierzMagazyny(false);
            }
            catch (Exception exc)
            {
                MessageBox.Show("Błąd ładowania magazynów:\n\n" + exc.Message);
            }

            try
            {
                Pobierzkategorie(false);
            }
            catch (Exception exc)
            {
                MessageBox.Show("Błąd ładowania magazynów:\n\n" + exc.Message);
            }

            try
            {
                listaWzorcowFs = PobierzWzorce(ZapytaniaSqlService.WZORZEC_TYP_FS);
                // DataSource is cleared first so the combo box binds again to the new list
                // instance.
                comboBoxWysylajFsWzorzec.DataSource = null;
                comboBoxWysylajFsWzorzec.DataSource = listaWzorcowFs;
                comboBoxWysylajFsWzorzec.DisplayMember = "Nazwa";
            }
            catch (Exception exc)
            {
                MessageBox.Show("Błąd ładowania wzorcó FS:\n\n" + exc.Message);
            }
            try
            {
                listaWzorcowPai = PobierzWzorce(ZapytaniaSqlService.WZORZEC_TYP_PAI);
                comboBoxWysylajPaiWzorzec.DataSource = null;
                comboBoxWysylajPaiWzorzec.DataSource = listaWzorcowPai;
                comboBoxWysylajPaiWzorzec.DisplayMember = "Nazwa";
            }
            catch (Exception exc)
            {
                MessageBox.Show("Błąd ładowania wzorcó FS:\n\n" + exc.Message);
            }

            // DodajLog reads Columns[0] without a check, so it needs this column to exist before
            // anything is logged.
            listViewLogi.Columns.Add(new ColumnHeader() { Width = listViewLogi.Width - 15 });

            UI_WczytajUstawienia();
        }

        /// <summary>
        /// The IP is the public one from ApiZenrilor.GetPublicIP, or the first local IPv4 address
        /// if that call fails, or 'nie pobrano' when none is found. It is sent with the host name
        /// and company name, and errors in the send step are swallowed.
        /// </summary>
        private async void WyslijLog()
        {
            string ip = "nie pobrano";
            try
            {
                string pubIp = await Task.Run(() => ApiZenrilor.GetPublicIP());
                ip = pubIp;
            }
            catch
            {
                System.Net.IPAddress ip2 = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList
                .Where(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                .FirstOrDefault();
                if (ip2 != null)
                {
                    ip = ip2.ToString();
                }
            }
            try
            {
                System.Net.IPHostEntry host = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
                string podmiot = "";
                // Falls back to the database name only when PodmiotNazwa is null, not when it is
                // empty.
                if (sub.PodmiotNazwa != null)
                {
                    podmiot = sub.PodmiotNazwa;
                }
                else
                {
                    podmiot = getNazwaPodmiotu();
                }
                try
                {
                    string nipPodmiotu = sub.DanePodmiotu.NIP;
                    // When the formatted NIP of the open company differs from the formatted
                    // this.nip, that company NIP is appended in brackets to the reported name.
                    if(ApiZenrilor.FormatujNip(nipPodmiotu) != ApiZenrilor.FormatujNip(this.nip))
                    {
                        podmiot += "(" + nipPodmiotu + ")";
                    }
                }
                catch
                {

                }
                await Task.Run(() => ApiZenrilor.WyslijLog(UstawieniaGlobalne.Pobierz_DaneDodatku().Symbol, this.nip, UstawieniaGlobalne.Wersja, ip, host.HostName, podmiot));
            }
            catch { }

        }

        /// <summary>
        /// Builds a 'time: [TAG] text' line coloured by kind; errors also show a tray balloon while
        /// the window is minimized. zapiszOdRazuPlik writes the whole list, new line included,
        /// right away.
        /// </summary>
        public void DodajLog(WiadomoscLoga log, bool zapiszOdRazuPlik = false)
        {
            ListViewItem logi = new ListViewItem();
            string line = DateTime.Now.ToString() + ": ";
            // Any other ERodzajInfo value gets default colours and a line holding only the
            // timestamp.
            switch (log.RodzajInfo)
            {
                case ERodzajInfo.Blad:
                    logi.BackColor = Color.DarkRed;
                    logi.ForeColor = Color.White;
                    line += "[BŁĄD] " + log.Wiadomosc;
                    try
                    {
                        if (Zminimalizowano)
                        {
                            notifyIcon1.ShowBalloonTip(1000, "Błąd wysyłki maili", log.Wiadomosc, ToolTipIcon.Error);
                        }
                    }
                    catch (Exception exc) { }
                    break;
                case ERodzajInfo.Ostrzezenie:
                    logi.BackColor = Color.DarkOrange;
                    logi.ForeColor = Color.White;
                    line += "[OSTRZEŻENIE] " + log.Wiadomosc;
                    break;
                case ERodzajInfo.Sukces:
                    logi.BackColor = Color.DarkGreen;
                    logi.ForeColor = Color.White;
                    line += log.Wiadomosc;
                    break;
                case ERodzajInfo.Naglowek:
                    logi.BackColor = Color.Transparent;
                    logi.ForeColor = Color.Black;
                    logi.Font = new Font(listViewLogi.Font, FontStyle.Bold);
                    line += log.Wiadomosc;
                    break;
            }

            logi.Text = line;

            // Above 500 items the list is saved and the oldest item dropped before adding, so it
            // stays at 501: at 501 items, save, drop to 500, add back to 501.
            if (listViewLogi.Items.Count > 500)
            {
                // The returned task is not awaited, so removing and adding go on without waiting
                // for the save.
                Logger.Zapisz(listViewLogi.Items).ConfigureAwait(false);
                listViewLogi.Items.RemoveAt(0);
            }

            listViewLogi.Items.Add(logi).EnsureVisible();
            listViewLogi.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
            if (zapiszOdRazuPlik)
            {
                Logger.Zapisz(listViewLogi.Items).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// false disables the settings groups and makes the button read 'Zatrzymaj'; true enables
        /// them and puts back the start caption.
        /// </summary>
        private void ZmienStanUI(bool stan)
        {
            groupBoxTypyDok.Enabled = stan;
            groupBoxMagazyny.Enabled = stan;
            groupBoxOkres.Enabled = stan;
            groupBoxKategorie.Enabled = stan;
            groupBoxMail.Enabled = stan;
            groupBoxDokFs.Enabled = stan;
            groupBoxDokPai.Enabled = stan;
            groupBoxSzablonTytul.Enabled = stan;
            tabControl2.Enabled = stan;

            if (stan)
            {
                buttonEksportuj.Text = "WYŚLIJ AUTOMATYCZNIE";
            }
            else
            {
                buttonEksportuj.Text = "Zatrzymaj";
            }
        }

        /// <summary>
        /// Replaces every character in Path.GetInvalidFileNameChars with '_', so 'FS/1:2' becomes
        /// 'FS_1_2'.
        /// </summary>
        static string CleanFileName(string fileName)
        {
            return Path.GetInvalidFileNameChars().Aggregate(fileName, (current, c) => current.Replace(c.ToString(), "_"));
        }

        /// <summary>
        /// The MemoryStream stays open, as Image.FromStream needs for as long as the image is used.
        /// </summary>
        public static Image ByteToImage(byte[] blob)
        {
            MemoryStream mStream = new MemoryStream(blob);
            Image image = Image.FromStream(mStream);
            return image;
        }

        /// <summary>
        /// When ZakonczonoPowrotZNotify is false the window is in the tray: this close is cancelled
        /// and the flag reset. Otherwise a minimized window cancels the close. A visible one asks
        /// about running in the tray; Yes hides it, No closes the Subiekt instance and lets the
        /// form close.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (ZakonczonoPowrotZNotify)
            {
                if (Zminimalizowano)
                {
                    e.Cancel = true;
                }
                if (!Zminimalizowano)
                {
                    if (MessageBox.Show("Czy chcesz, aby program został schowany do paska i działał w tle?", "Czy chcesz, aby program dział w tle?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        e.Cancel = true;
                        MinimalizujDoPaska();
                    }
                }
                if (!Zminimalizowano)
                {
                    try
                    {
                        sub.Zakoncz();
                    }
                    catch { }
                }
            }
            else
            {
                e.Cancel = true;
                ZakonczonoPowrotZNotify = true;
            }
        }
        /// <summary>
        /// Setting Zminimalizowano makes DodajLog show error balloons. Clearing
        /// ZakonczonoPowrotZNotify makes the next close request be cancelled once.
        /// </summary>
        private void MinimalizujDoPaska()
        {
            Zminimalizowano = true;
            this.ShowInTaskbar = false;
            this.WindowState = FormWindowState.Minimized;
            notifyIcon1.Visible = true;
            notifyIcon1.BalloonTipTitle = "Automatyczne wysyłanie dokumentów dla SGT";
            notifyIcon1.BalloonTipText = "Pracuje teraz w tle";
            notifyIcon1.ShowBalloonTip(3000);
            ZakonczonoPowrotZNotify = false;

        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.producent.example");
        }

        private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("mailto:info@producent.example?subject=W sprawie programu Subiekt GT - Automatyczne wysyłanie dokumentów");
        }

        private void linkLabelKup_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(UstawieniaGlobalne.LinkKup);
        }

        private void labelWersja_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(UstawieniaGlobalne.LinkPobierz);
        }

        private void labelWyslijSugestie_Click(object sender, EventArgs e)
        {
            // The form is shown modally and disposed once it closes.
            var form = new ZglosSugestieForm(nip, UstawieniaGlobalne.Pobierz_DaneDodatku(), "");
            form.ShowDialog();
            form.Dispose();
        }

        private void labelZglosBlad_Click(object sender, EventArgs e)
        {
            var form = new ZglosBladForm(nip, UstawieniaGlobalne.Pobierz_DaneDodatku(), "");
            form.ShowDialog();
            form.Dispose();
        }

        /// <summary>
        /// After saving, at least one format per document type is kept: unticking the last of PDF,
        /// XML and Excel for PAI or FS ticks PDF again.
        /// </summary>
        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!UI_Ladowanie)
            {
                UI_ZapiszUstawienia();

                if (!checkBoxWysylajPaiPdf.Checked && !checkBoxWysylajPaiXml.Checked && !checkBoxWysylajPaiExcel.Checked)
                {
                    checkBoxWysylajPaiPdf.Checked = true;
                }
                if (!checkBoxWysylajFsPdf.Checked && !checkBoxWysylajFsXml.Checked && !checkBoxWysylajFsExcel.Checked)
                {
                    checkBoxWysylajFsPdf.Checked = true;
                }
            }
        }

        /// <summary>
        /// Turning the timer on or off also restarts the countdown from zero.
        /// </summary>
        private void checkBoxTimer_CheckedChanged(object sender, EventArgs e)
        {
            if (!UI_Ladowanie)
            {
                UI_ZapiszUstawienia();
                timer1.Enabled = checkBoxTimer.Checked;
                SekundUplynelo = 0;
            }
        }

        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!UI_Ladowanie)
            {
                UI_ZapiszUstawienia();
            }
        }

        private void Wizrad_Resize(object sender, EventArgs e)
        {
            if (listViewLogi.Columns.Count > 0)
            {
                listViewLogi.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
            }


            if (WindowState == FormWindowState.Minimized)
            {
                MinimalizujDoPaska();
            }
        }

        /// <summary>
        /// Counts ticks in SekundUplynelo; at the interval times 60 it calls buttonEksportuj_Click
        /// with null arguments and resets. With interval 5 the run fires on tick 300, and the label
        /// then shows 00g:05m:00s.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            SekundUplynelo++;

            int interwal = (int)numericUpDownAutoImport.Value;
            if (SekundUplynelo >= interwal * 60)
            {
                buttonEksportuj_Click(null, null);
                SekundUplynelo = 0;
            }

            TimeSpan time = TimeSpan.FromSeconds((interwal * 60) - SekundUplynelo);
            string str = string.Format("{0:D2}g:{1:D2}m:{2:D2}s", time.Hours, time.Minutes, time.Seconds);
            labelPozostaloCzasu.Text = str;
        }

        /// <summary>
        /// Saving is skipped while loading, but enabling the date pickers and the day counter runs
        /// every time, so the controls match the selected option after loading too.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (!UI_Ladowanie)
            {
                UI_ZapiszUstawienia();
            }

            dateTimePickerOkresOd.Enabled = radioButtonOkresOdDo.Checked;
            dateTimePickerOkresDo.Enabled = radioButtonOkresOdDo.Checked;
            numericUpDownDni.Enabled = radioButtonOkresIleDni.Checked;
        }

        private void dataGrid_ValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (!UI_Ladowanie)
            {
                UI_ZapiszUstawienia();
            }
        }

        private void labelErpLinker_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("https://erplinker.pl");
        }

        private void panel7_Paint(object sender, PaintEventArgs e)
        {
            ControlPaint.DrawBorder(e.Graphics, panel7.ClientRectangle, Color.FromArgb(35, 60, 97), ButtonBorderStyle.Solid);
        }

        /// <summary>
        /// Assigning cleaned text that differs raises TextChanged again, so this handler runs once
        /// more and finds nothing left to replace before saving.
        /// </summary>
        private void textBox_TextChanged_UsunSpecjalne(object sender, EventArgs e)
        {
            if (!UI_Ladowanie)
            {
                try
                {
                    (sender as TextBox).Text = CleanFileName((sender as TextBox).Text);
                }
                catch (Exception exc) { }

                UI_ZapiszUstawienia();
            }
        }

        private void dateTimePickerOkres_ValueChanged(object sender, EventArgs e)
        {
            if (!UI_Ladowanie)
            {
                UI_ZapiszUstawienia();
            }
        }

        private void buttonWyczysc_Click(object sender, EventArgs e)
        {
            // The list is saved through Logger, without waiting, before it is cleared.
            Logger.Zapisz(listViewLogi.Items).ConfigureAwait(false);
            try
            {
                listViewLogi.Items.Clear();
            }
            catch { }
        }
    }
}
