// Sfera (zaślepka Subiekta GT) i zapytania programu na własnym pliku podmiotu zrobionym ze schema.sql.
using System;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Xunit;

namespace zensatia.Tests
{
    [Collection("Sfera")]
    public class SferaTests : IDisposable
    {
        private readonly string plik;

        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder and a
        /// fresh "Firma" subject.
        /// </summary>
        public SferaTests()
        {
            string folder = Path.Combine(Path.GetTempPath(), "zensatia_sfera_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("ZENSATIA_FOLDER_BAZ", folder);
            Environment.SetEnvironmentVariable("ZENSATIA_PODMIOT", "Firma");
            plik = ZenleZa.Podmiot.Utworz("Firma");
            // MAG (id 2) is the main magazyn and ABC (id 1) is not. Ids 10–15 test the March 2025
            // period, the magazyn, status 2 and KSeF status. Deleting licence 2 ("Niebieski")
            // later turns CzyMaPlusa off.
            Sql($@"INSERT INTO pd_Uzytkownik VALUES (1, 'Szef', NULL, 'Szef', '{new ZenleZa.Dodatki().Szyfruj("tajne")}');
                INSERT INTO pd_Licencja VALUES (1, 'Subiekt GT'), (2, 'Subiekt GT Niebieski');
                INSERT INTO adr__Ewid (adr_Id, adr_TypAdresu, adr_Nazwa, adr_NIP) VALUES (1, 8, 'Firma', '5260250274');
                INSERT INTO sl_Magazyn VALUES (1, 'ABC', 'Drugi', 0), (2, 'MAG', 'Główny', 1);
                INSERT INTO sl_Kategoria VALUES (1, 'Sklep'), (2, 'Allegro');
                INSERT INTO wy_Wzorzec VALUES (1, 'Faktura A', 101, 1, 0), (2, 'Ukryty', 101, 0, 0), (3, 'Paragon', 104, 1, 0);
                INSERT INTO dok__Dokument (dok_Id, dok_Typ, dok_Podtyp, dok_NrPelny, dok_MagId, dok_Status, dok_DataWyst, dok_StatusKSeF) VALUES
                    (10, 2, 0, 'FS 1/2025', 2, 0, '2025-03-03 10:00:00', 5), (11, 2, 0, 'FS 2/2025', 2, 0, '2025-03-31 18:00:00', 0),
                    (12, 2, 0, 'FS 3/2025', 1, 0, '2025-03-03 10:00:00', 5), (13, 2, 0, 'FS 4/2025', 2, 2, '2025-03-03 10:00:00', 5),
                    (14, 21, 2, 'PAi 1/2025', 2, 0, '2025-03-04 10:00:00', 0), (15, 2, 0, 'FS 5/2025', 2, 0, '2025-04-01 00:00:00', 5);
                INSERT INTO pw_Pole VALUES (1, -2, 'A_DataWysylki', 'pwd_Data01', 1, NULL, NULL), (2, -16, 'Kurier', 'pwd_Tekst01', 3, NULL, NULL),
                    (3, -2, 'Zle<b>', 'pwd_Tekst02', 3, NULL, NULL), (4, 5, 'Inne', 'pwd_Tekst03', 3, NULL, NULL);
                INSERT INTO pw_Dane (pwd_Id, pwd_IdObiektu, pwd_TypObiektu, pwd_Data01) VALUES (1, 10, -2, '2025-03-05 12:00:00');");
        }

        /// <summary>
        /// Sfera is ended after every test, whether it passed or failed, so the next test starts it
        /// on its own subject.
        /// </summary>
        public void Dispose() => SferaService.Zakoncz();

        private void Sql(string zapytanie)
        {
            // Pooling=False releases the file when the connection closes, before Sfera is started
            // again on it.
            using (var c = new SqliteConnection("Data Source=" + plik + ";Pooling=False"))
            {
                c.Open();
                var cmd = c.CreateCommand();
                cmd.CommandText = zapytanie;
                cmd.ExecuteNonQuery();
            }
        }

        [Fact]
        public void Uruchom_Automatycznie_PlusWgLicencjiPodmiotu()
        {
            SferaService.Uruchom(true, null, null, false, null, null, null, null);
            Assert.True(SferaService.Uruchomiona);
            Assert.True(SferaService.CzyMaPlusa);
            Assert.Equal("Firma", SferaService.PobierzNazwePodmiotu());

            // Sfera is ended before the licence row is removed and then started again, and the
            // start reads the licence anew.
            SferaService.Zakoncz();
            Sql("DELETE FROM pd_Licencja WHERE lic_Id = 2");
            SferaService.Uruchom(true, null, null, false, null, null, null, null);
            Assert.False(SferaService.CzyMaPlusa);
        }

        [Fact]
        public void BledneHasloOperatora_OpisBrakuOperatora()
        {
            // The password is encrypted like the stored one but differs, so the login itself
            // fails.
            var gt = new ZenleZa.GT { Baza = "Firma", Operator = "Szef", OperatorHaslo = new ZenleZa.Dodatki().Szyfruj("zle") };
            var ex = Assert.ThrowsAny<Exception>(() => gt.Uruchom(0, 2));
            // BledySfery is found by full name in the program's assembly and invoked as a static
            // method (null target).
            var opisz = typeof(SferaService).Assembly.GetType("zensatia.BledySfery").GetMethod("OpiszStartSfery");
            Assert.Contains("nie zalogował operatora", (string)opisz.Invoke(null, new object[] { ex }));
        }

        [Fact]
        public void Slowniki_MagazynyKategorieWzorce()
        {
            SferaService.Uruchom(true, null, null, false, null, null, null, null);
            ZapytaniaSqlService.PobierzMagazyny();
            // MAG comes first although its id is higher, so the main magazyn leads the list.
            Assert.Equal(new[] { "MAG", "ABC" }, ZapytaniaSqlService.Magazyny.Select(m => m.Symbol));
            ZapytaniaSqlService.Pobierzkategorie();
            // Two fixed entries come first, then categories by name: Allegro before Sklep despite
            // their ids.
            Assert.Equal(new[] { "(wszystkie)", "Brak", "Allegro", "Sklep" }, ZapytaniaSqlService.Kategorie.Select(k => k.Nazwa));
            ZapytaniaSqlService.ZaladujWzorce();
            // Template 2 is hidden by its fourth column being 0 and is left out. Each list opens
            // with a default entry with id −1, followed by the templates of kind 101 for FS or 104
            // for PAi.
            Assert.Equal(new[] { "Domyślny", "Faktura A" }, ZapytaniaSqlService.ListaWzorcowFs.Select(w => w.Nazwa));
            Assert.Equal(new[] { -1, 3 }, ZapytaniaSqlService.ListaWzorcowPai.Select(w => w.Id));
        }

        [Fact]
        public void DokumentyDoEksportu_ZKolumnamiKSeFIBez()
        {
            SferaService.Uruchom(true, null, null, false, null, null, null, null);
            ZapytaniaSqlService.PobierzMagazyny();
            // Within March 2025, 15 (1 April 00:00) is outside the period, 12 is in ABC and 13 has
            // status 2.
            var ustawienia = new UI_UserSettings.DokumentySettings
            {
                EksportujMagazyny = { "MAG" },
                EksportOkres_Dzisiaj = false,
                EksportOkres_WybranyOkres = true,
                EksportOkres_WybranyOkresOd = new DateTime(2025, 3, 1),
                EksportOkres_WybranyOkresDo = new DateTime(2025, 3, 31),
                FiltrKSeF = UI_UserSettings.EFiltrKSeF.TylkoZarejestrowaneWKSeF
            };
            ZapytaniaSqlService.ZapomnijSprawdzenieKolumnKSeF();
            // With the KSeF columns present, 10 (status 5) passes and 11 (status 0) does not. PAi
            // 14 passes regardless.
            Assert.Equal(new[] { 10, 14 }, ZapytaniaSqlService.getDoksDoEksportu(ustawienia).OrderBy(i => i));

            SferaService.Zakoncz();
            // Sfera is ended first so no open handle blocks the schema change. SQLite's DROP
            // COLUMN removes all three KSeF columns.
            Sql("ALTER TABLE dok__Dokument DROP COLUMN dok_StatusKSeF; ALTER TABLE dok__Dokument DROP COLUMN dok_TrybObslugiKSeF; ALTER TABLE dok__Dokument DROP COLUMN dok_NumerKSeF;");
            SferaService.Uruchom(true, null, null, false, null, null, null, null);
            ZapytaniaSqlService.ZapomnijSprawdzenieKolumnKSeF();
            // Without the columns the "registered only" filter cannot be applied, so 11 comes
            // back.
            Assert.Equal(new[] { 10, 11, 14 }, ZapytaniaSqlService.getDoksDoEksportu(ustawienia).OrderBy(i => i));
        }

        [Fact]
        public void PolaWlasne_DefinicjeIWartosciDokumentu()
        {
            SferaService.Uruchom(true, null, null, false, null, null, null, null);
            var pola = ZapytaniaSqlService.PobierzPolaWlasneDokumentow();
            // "Zle<b>" and "Inne" (object type 5) do not appear in the list, even though both are
            // defined.
            Assert.Equal(new[] { "A_DataWysylki", "Kurier" }, pola.Select(p => p.Nazwa));
            // The date is shown with ToShortDateString of the current culture, so the expected
            // value is formatted the same way.
            Assert.Equal(new DateTime(2025, 3, 5).ToShortDateString(), ZapytaniaSqlService.PobierzWartosciPolWlasnych(10, pola)["A_DataWysylki"]);
            // Document 14 has no pw_Dane row, so a defined field comes back as an empty string
            // rather than missing.
            Assert.Equal("", ZapytaniaSqlService.PobierzWartosciPolWlasnych(14, pola)["Kurier"]);
        }
    }
}
