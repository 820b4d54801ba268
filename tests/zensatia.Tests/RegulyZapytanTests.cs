// Wybór dokumentów do wysyłki (ZapytaniaSqlService.getDoksDoEksportu): okresy, typy i magazyny,
// kategorie, filtr KSeF (z kolumnami KSeF; bez kolumn i "tylko zarejestrowane" sprawdza SferaTests).
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using zensatia.UI_UserSettings;

namespace zensatia.Tests
{
    public class RegulyZapytanTests
    {
        // Wiersz dok__Dokument: FS z magazynu MAG i dzisiejszą datą, chyba że podano inaczej.
        static string D(int id, int typ = 2, int podtyp = 0, DateTime? data = null, int mag = 1, int status = 0, string kat = "NULL",
                        string platnik = "1", int ksef = 0, int tryb = 0, string numer = "NULL") =>
            $"({id}, {typ}, {podtyp}, {mag}, {status}, {kat}, {platnik}, '{(data ?? DateTime.Now):yyyy-MM-dd HH:mm:ss}', {ksef}, {tryb}, {numer})";

        /// <summary>
        /// Each call builds a new subject holding only the given documents and restarts Sfera on
        /// it, so two calls in one test do not see each other's rows.
        /// </summary>
        static List<int> Wybrane(DokumentySettings ustawienia, params string[] dokumenty)
        {
            string podmiot = PodmiotTestowy.Utworz("INSERT INTO sl_Magazyn VALUES (2, 'ABC', 'Drugi', 0); INSERT INTO sl_Kategoria VALUES (1, 'Sklep'), (2, 'Allegro');" +
                "INSERT INTO dok__Dokument (dok_Id, dok_Typ, dok_Podtyp, dok_MagId, dok_Status, dok_KatId, dok_PlatnikId, dok_DataWyst, dok_StatusKSeF, dok_TrybObslugiKSeF, dok_NumerKSeF) VALUES " +
                string.Join(", ", dokumenty) + ";");
            PodmiotTestowy.UruchomSfere(podmiot);
            try
            {
                ZapytaniaSqlService.PobierzMagazyny();
                ZapytaniaSqlService.Pobierzkategorie();
                // Dropping the cached KSeF column check makes the query probe this subject's
                // columns afresh. SferaTests shows the result changes once the columns are
                // removed.
                ZapytaniaSqlService.ZapomnijSprawdzenieKolumnKSeF();
                // This mutates the caller's settings object: when no magazyn is chosen, MAG is
                // added so the query does not fail with the no-warehouse error.
                if (ustawienia.EksportujMagazyny.Count == 0) ustawienia.EksportujMagazyny.Add("MAG");
                // The ids are sorted, so the comparison does not depend on the order the query
                // returns them.
                return ZapytaniaSqlService.getDoksDoEksportu(ustawienia).OrderBy(i => i).ToList();
            }
            finally { SferaService.Zakoncz(); }
        }

        [Theory]
        [InlineData("Dzisiaj")]
        [InlineData("Wczoraj")]
        [InlineData("BiezacyMiesiac")]
        [InlineData("PoprzedniMiesiac")]
        [InlineData("ZOstatnichDni")]
        public void Okres_WgUstawienia(string okres)
        {
            // The dates sit on period edges, in order: today 10:00, yesterday 23:54, three days
            // ago, four days ago at noon, the first of last month, one minute before this month,
            // and the first of this month.
            DateTime dzis = DateTime.Today, poprzedni = dzis.AddMonths(-1);
            var daty = new[] { dzis.AddHours(10), dzis.AddDays(-1).AddHours(23.9), dzis.AddDays(-3), dzis.AddDays(-4).AddHours(12),
                new DateTime(poprzedni.Year, poprzedni.Month, 1), new DateTime(dzis.Year, dzis.Month, 1).AddMinutes(-1), new DateTime(dzis.Year, dzis.Month, 1) };
            // Dzisiaj is switched off so only the period chosen by the case applies. "Last days"
            // uses 3 days without today, giving the window [today−3, today).
            var u = new DokumentySettings { EksportOkres_Dzisiaj = false, EksportOkres_ZOstatnichDni_Ilosc = 3, EksportOkres_ZOstatnichDni_PomijajDzisiaj = true };
            Func<DateTime, bool> czy;
            switch (okres)
            {
                case "Dzisiaj": u.EksportOkres_Dzisiaj = true; czy = d => d.Date == dzis; break;
                case "Wczoraj": u.EksportOkres_Wczoraj = true; czy = d => d.Date == dzis.AddDays(-1); break;
                case "BiezacyMiesiac": u.EksportOkres_BiezacyMiesiac = true; czy = d => d.Month == dzis.Month && d.Year == dzis.Year; break;
                case "PoprzedniMiesiac": u.EksportOkres_PoprzedniMiesiac = true; czy = d => d.Month == poprzedni.Month && d.Year == poprzedni.Year; break;
                default: u.EksportOkres_ZOstatnichDni = true; czy = d => d.Date >= dzis.AddDays(-3) && d.Date < dzis; break;
            }

            // Expected ids are the 1-based positions of the matching dates. For "Wczoraj" this is
            // usually only id 2. If today is the 1st, id 6 (one minute before this month) is also
            // yesterday and is expected too.
            var oczekiwane = Enumerable.Range(0, daty.Length).Where(i => czy(daty[i])).Select(i => i + 1);
            Assert.Equal(oczekiwane, Wybrane(u, daty.Select((d, i) => D(i + 1, data: d)).ToArray()));
        }

        [Fact]
        public void TypyMagazynyStatus_TylkoWybraneIZatwierdzone()
        {
            // 1 is a plain FS in MAG; 2 is in ABC; 3 has status 2; 4 is typ 21 podtyp 0; 5 is a
            // PAi; 6 is typ 6; 7 is typ 14; and 8 is typ 14 without a payer.
            string[] dokumenty = { D(1), D(2, mag: 2), D(3, status: 2), D(4, typ: 21), D(5, typ: 21, podtyp: 2), D(6, typ: 6), D(7, typ: 14), D(8, typ: 14, platnik: "NULL") };
            var wszystkie = new DokumentySettings { WysylajKfs = true, WysylajZw = true, EksportujMagazyny = { "MAG", "XYZ" } };
            // The unknown "XYZ" raises no error while MAG exists. Ids 2 (ABC not chosen), 3
            // (status 2), 4 (typ 21 podtyp 0) and 8 (no payer) drop out.
            Assert.Equal(new[] { 1, 5, 6, 7 }, Wybrane(wszystkie, dokumenty));
            var fs = new DokumentySettings { WysylajPai = false, EksportujMagazyny = { "MAG", "ABC" } };
            // With WysylajPai off and KFS/ZW left at their defaults, 5, 6 and 7 drop out, while
            // ABC now lets id 2 in.
            Assert.Equal(new[] { 1, 2 }, Wybrane(fs, dokumenty));
        }

        /// <summary>
        /// Empty or "(wszystkie)" means no category filter. "Brak" matches a document with no
        /// category, and case is ignored ("brak"). An unknown name is ignored as long as one chosen
        /// name exists.
        /// </summary>
        [Theory]
        [InlineData("", new[] { 1, 2, 3 })]
        [InlineData("(wszystkie)|Sklep", new[] { 1, 2, 3 })]
        [InlineData("Brak", new[] { 3 })]
        [InlineData("Sklep", new[] { 1 })]
        [InlineData("Sklep|brak", new[] { 1, 3 })]
        [InlineData("Nieznana|Sklep", new[] { 1 })]
        public void Kategorie_WgNazw(string kategorie, int[] oczekiwane)
        {
            var u = new DokumentySettings();
            u.EksportujKategorie.AddRange(kategorie.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
            Assert.Equal(oczekiwane, Wybrane(u, D(1, kat: "1"), D(2, kat: "2"), D(3)));
        }

        [Fact]
        public void Kategorie_ZadnaNieIstnieje_Blad()
        {
            var u = new DokumentySettings { EksportujKategorie = { "Nieznana", "Inna" } };
            var ex = Assert.ThrowsAny<Exception>(() => Wybrane(u, D(1)));
            // The message lists every chosen name, in settings order, joined with ", ".
            Assert.StartsWith("Żadna z kategorii zaznaczonych w ustawieniach (Nieznana, Inna) nie istnieje", ex.Message);
        }

        [Fact]
        public void Magazyny_ZadenNieIstnieje_Blad()
        {
            var u = new DokumentySettings { EksportujMagazyny = { "XYZ" } };
            var ex = Assert.ThrowsAny<Exception>(() => Wybrane(u, D(1)));
            Assert.StartsWith("Nie wybrano magazynu albo żaden z magazynów zaznaczonych w ustawieniach nie istnieje", ex.Message);
        }

        [Theory]
        [InlineData(EFiltrKSeF.Wszystkie, new[] { 1, 2, 3, 4, 5, 6, 7 })]
        [InlineData(EFiltrKSeF.TylkoWystawioneDoKSeF, new[] { 1, 2, 3, 4, 6 })]
        [InlineData(EFiltrKSeF.TylkoBezKSeF, new[] { 5, 6, 7 })]
        public void FiltrKSeF_TylkoFakturyIKorekty(EFiltrKSeF filtr, int[] oczekiwane)
        {
            // Ids 1–4 each carry one KSeF mark: status 5, status 3, tryb 1 and a KSeF number. Id 5
            // has none. PAi 6 passes every filter. KFS 7 has no mark and appears only without KSeF
            // filtering or with TylkoBezKSeF.
            var u = new DokumentySettings { WysylajKfs = true, FiltrKSeF = filtr };
            Assert.Equal(oczekiwane, Wybrane(u, D(1, ksef: 5), D(2, ksef: 3), D(3, tryb: 1), D(4, numer: "'KSEF-1'"), D(5), D(6, typ: 21, podtyp: 2, ksef: 5), D(7, typ: 6)));
        }
    }
}
