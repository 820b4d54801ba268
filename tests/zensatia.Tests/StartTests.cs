// Start programu: jedna instancja okienkowa i jednorazowy import ui.xml starszego okna.
// Ustawienia programu leżą w folderze ApplicationData (pod Mono: $XDG_CONFIG_HOME); inicjalizator
// modułu kieruje go do pustego katalogu tymczasowego, zanim którykolwiek test dotknie UstawieniaGlobalne.
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using zensatia.UI_UserSettings;
using Xunit;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// C# recognises the attribute by its full name, so declaring it here lets Ustaw run when the
    /// module loads even where the framework does not supply the type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace zensatia.Tests
{
    internal static class FolderUstawienTestow
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Ustaw()
        {
            // A new GUID folder per run keeps settings left by earlier runs out of sight.
            string folder = Path.Combine(Path.GetTempPath(), "zensatia_testy_" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        }
    }

    // Ta sama kolekcja co WysylkaTests: oba zapisują ten sam plik Ustawienia.xml.
    [Collection("Sfera")]
    public class StartTests
    {
        [Fact]
        public void JednaInstancja_DrugieUruchomienie_PokazujeOknoPierwszego()
        {
            // The first claim succeeds. A second claim in the same process fails, so the slot
            // stays taken for the rest of the run.
            Assert.True(JednaInstancjaOkna.Zajmij());
            Assert.False(JednaInstancjaOkna.Zajmij());

            var pokazano = new ManualResetEventSlim();
            // The listener is registered before PokazIstniejace is called. The callback may run on
            // another thread, so the test waits up to 5 s for the event.
            JednaInstancjaOkna.Nasluchuj(() => pokazano.Set());
            Assert.True(JednaInstancjaOkna.PokazIstniejace());
            Assert.True(pokazano.Wait(5000));
        }

        [Fact]
        public void Import_PierwszyStart_PrzenosiUiXml_DrugiStartNic()
        {
            PrzygotujPierwszyStart();
            // Every value differs from its default, so each mapping into the profile can be
            // checked after import.
            var ui = new UstawieniaUI { WysylajFs = false, WysylajPaiXml = true, MailSerwer = "smtp.test.local",
                MailHaslo = "tajne", MailPort = 2525, MailSzablonTytul = "Dokument <<NumerDokumentu>>",
                AntySpamPauzaCo1Mail_Od = 7, UruchamiajEksportAutomatycznie = true, UruchamiajEksportAutomatycznie_Minuty = 15 };
            ui.EksportujMagazyny.Add("MAG2");
            // The old settings are written where the import looks for them,
            // UstawieniaGlobalne.SciezkaUstawienUI.
            using (var fs = File.Create(UstawieniaGlobalne.SciezkaUstawienUI))
                new XmlSerializer(typeof(UstawieniaUI)).Serialize(fs, ui);

            UIManager.Wczytaj();
            // The first import reports true. Zapisz stores that it happened, so the next Wczytaj
            // sees the import as done.
            Assert.True(PrzejscieZWersji1.ImportujPrzyPierwszymStarcie());
            UIManager.Zapisz();

            UIManager.Wczytaj();
            Assert.False(PrzejscieZWersji1.ImportujPrzyPierwszymStarcie());
            Profil p = UIManager.Ustawienia.Aktywny;
            Assert.False(p.Dokumenty.WysylajFs);
            Assert.True(p.Dokumenty.WysylajPaiXml);
            Assert.Equal(new[] { "MAG2" }, p.Dokumenty.EksportujMagazyny);
            Assert.Equal("smtp.test.local", p.Email.MailSerwer);
            Assert.Equal(2525, p.Email.MailPort);
            Assert.Equal("tajne", p.Email.MailHaslo);
            // The password is readable in MailHaslo but kept encrypted in MailHasloEnc, so the two
            // must differ.
            Assert.NotEqual("tajne", p.Email.MailHasloEnc);
            Assert.Equal("Dokument <<NumerDokumentu>>", p.Szablon.MailSzablonTytul);
            Assert.Equal(7, p.AntySpam.AntySpamPauzaCo1Mail_Od);
            Assert.True(p.Automat.UruchamiajEksportAutomatycznie);
            // The report sums up the automat setting using the minute count 15 from the imported
            // settings.
            Assert.Contains("automat: wysyłka co 15 min", UIManager.Ustawienia.Wersja1_RaportImportu);
            Assert.False(UIManager.Ustawienia.Wersja1_NiePokazujOkna);
        }

        [Fact]
        public void Import_UszkodzonyUiXml_NicNiePrzenosiRaportMowiODlaczego()
        {
            PrzygotujPierwszyStart();
            // The truncated XML makes deserialisation fail.
            File.WriteAllText(UstawieniaGlobalne.SciezkaUstawienUI, "<UstawieniaUI><WysylajFs>nie wiem");

            UIManager.Wczytaj();
            Assert.False(PrzejscieZWersji1.ImportujPrzyPierwszymStarcie());
            // Nothing is carried over, so WysylajFs keeps its default of true.
            Assert.True(UIManager.Ustawienia.Aktywny.Dokumenty.WysylajFs);
            Assert.StartsWith("Nie udało się odczytać ustawień poprzedniej wersji", UIManager.Ustawienia.Wersja1_RaportImportu);
        }

        // Pierwsze uruchomienie: brak Ustawienia.xml i jego kopii.
        private static void PrzygotujPierwszyStart()
        {
            Directory.CreateDirectory(UstawieniaGlobalne.FolderUstawienUI);
            // The .bak copy is removed too, so it cannot be picked up in place of the missing
            // Ustawienia.xml.
            foreach (string plik in new[] { UIManager.SciezkaPliku, UIManager.SciezkaPliku + ".bak" })
                if (File.Exists(plik)) File.Delete(plik);
        }
    }
}
