// Ustawienia programu: profile w Ustawienia.xml (zapis z kopią .bak, przywrócenie z .bak, odmowa
// nadpisania po nieudanym odczycie), filtr KSeF zapisany nazwą i hasła szyfrowane na konto użytkownika.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Xunit;
using zensatia.Serwis;
using zensatia.UI_UserSettings;

namespace zensatia.Tests
{
    /// <summary>
    /// Checks that settings survive a save and load: a .bak copy is kept, the main file is rebuilt
    /// from it when missing, and passwords are never stored in plain text. After a failed read, a
    /// save leaves the damaged file untouched. Also checks that the KSeF filter is read and written
    /// by name, and that password encryption round-trips only for data it can decrypt. The tests
    /// share the settings file and the static UIManager state, so each one deletes the files first
    /// and leaves UIManager in a loaded state.
    /// </summary>
    public class UstawieniaTests
    {
        /// <summary>
        /// The backup path is the settings file path with ".bak" added.
        /// </summary>
        static readonly string Bak = UIManager.SciezkaPliku + ".bak";

        /// <summary>
        /// Both files are removed so that Wczytaj starts from nothing and any .bak found later
        /// comes from the current test.
        /// </summary>
        static void UsunPliki()
        {
            foreach (string plik in new[] { UIManager.SciezkaPliku, Bak })
                if (File.Exists(plik)) File.Delete(plik);
        }

        [Fact]
        public void ZapiszIWczytaj_ProfileZHaslami_PrzywrocenieZKopiiBak()
        {
            UsunPliki();
            UIManager.Wczytaj();
            var b = new Profil { NazwaProfilu = "B", ERP_Podmiot = "Firma" };
            b.ERP_Haslo = "tajne";
            UIManager.Ustawienia.Profile = new List<Profil> { new Profil { NazwaProfilu = "A" }, b };
            UIManager.Ustawienia.AktywnyProfilNazwa = "B";
            UIManager.Zapisz();
            // The test relies on this second save to have a .bak file afterwards.
            UIManager.Zapisz();
            Assert.True(File.Exists(Bak));
            // The password "tajne" must not appear in plain text in the saved file.
            Assert.DoesNotContain("tajne", File.ReadAllText(UIManager.SciezkaPliku));

            File.Delete(UIManager.SciezkaPliku);
            // With the main file gone, Wczytaj rebuilds it from the .bak copy and records a
            // warning about doing so.
            UIManager.Wczytaj();

            Assert.Contains("przywrócono go z kopii", UIManager.OstatnieOstrzezenieWczytania);
            Assert.True(File.Exists(UIManager.SciezkaPliku));
            Assert.Equal(new[] { "A", "B" }, UIManager.Ustawienia.Profile.Select(x => x.NazwaProfilu));
            Assert.Equal("B", UIManager.Ustawienia.Aktywny.NazwaProfilu);
            Assert.Equal("Firma", UIManager.Ustawienia.Aktywny.ERP_Podmiot);
            // The password decrypts for the same user after the restore.
            Assert.Equal("tajne", UIManager.Ustawienia.Aktywny.ERP_Haslo);
        }

        [Fact]
        public void NieudanyOdczyt_ZapisNieNadpisujePliku()
        {
            // Truncated XML, so deserialization fails.
            const string zepsuty = "<UstawieniaAplikacji><Profile>zepsute";
            UsunPliki();
            Directory.CreateDirectory(Path.GetDirectoryName(UIManager.SciezkaPliku));
            File.WriteAllText(UIManager.SciezkaPliku, zepsuty);
            try
            {
                // Wczytaj throws InvalidOperationException, which is how XmlSerializer reports
                // malformed input.
                Assert.ThrowsAny<InvalidOperationException>(() => UIManager.Wczytaj());
                // After the failed read, this save must be skipped; otherwise defaults would
                // overwrite the user's damaged but recoverable file.
                UIManager.Zapisz();

                Assert.Equal(zepsuty, File.ReadAllText(UIManager.SciezkaPliku));
                string log = Path.Combine(UstawieniaGlobalne.SciezkaLogow, "ustawienia_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
                // The skipped save is reported in the dated "ustawienia_" log.
                Assert.Contains("Pominięto zapis ustawień", File.ReadAllText(log));
            }
            finally
            {
                // Cleanup followed by a fresh Wczytaj leaves UIManager with valid settings for the
                // tests that follow.
                UsunPliki();
                UIManager.Wczytaj();
            }
        }

        /// <summary>
        /// Names match without regard to case ("tylkowystawionedoksef"). A bare number such as "9"
        /// and unknown text both fall back to Wszystkie.
        /// </summary>
        [Theory]
        [InlineData("TylkoBezKSeF", EFiltrKSeF.TylkoBezKSeF)]
        [InlineData("tylkowystawionedoksef", EFiltrKSeF.TylkoWystawioneDoKSeF)]
        [InlineData("9", EFiltrKSeF.Wszystkie)]
        [InlineData("coś innego", EFiltrKSeF.Wszystkie)]
        public void FiltrKSeF_ZapisanyNazwa_NieznanyToWszystkie(string wXml, EFiltrKSeF oczekiwany)
        {
            var ser = new XmlSerializer(typeof(DokumentySettings));
            var d = (DokumentySettings)ser.Deserialize(new StringReader("<DokumentySettings><FiltrKSeF>" + wXml + "</FiltrKSeF></DokumentySettings>"));
            Assert.Equal(oczekiwany, d.FiltrKSeF);

            var w = new StringWriter();
            ser.Serialize(w, d);
            // On writing, the enum is stored by its name, so a value read as "9" is written back
            // as "Wszystkie".
            Assert.Contains("<FiltrKSeF>" + oczekiwany + "</FiltrKSeF>", w.ToString());
        }

        [Fact]
        public void SzyfrowanieHasla_TenSamUzytkownikOdczytujeObcegoNie()
        {
            // The Polish letters in "hasło ąę" must survive the round trip, and the encrypted text
            // must not contain the plain word.
            string zaszyfrowane = SzyfrowanieHasla.Zaszyfruj("hasło ąę");
            Assert.NotEqual("", zaszyfrowane);
            Assert.DoesNotContain("hasło", zaszyfrowane);
            Assert.Equal("hasło ąę", SzyfrowanieHasla.Odszyfruj(zaszyfrowane));
            Assert.True(SzyfrowanieHasla.CzyMoznaOdszyfrowac(zaszyfrowane));

            // An empty password stays empty and still counts as decryptable.
            Assert.Equal("", SzyfrowanieHasla.Zaszyfruj(""));
            Assert.True(SzyfrowanieHasla.CzyMoznaOdszyfrowac(""));
            string obce = Convert.ToBase64String(new byte[64]);
            // Base64 data that does not decrypt gives "" from Odszyfruj rather than an exception,
            // and CzyMoznaOdszyfrowac returns false for it; it also returns false for text that is
            // not Base64.
            Assert.Equal("", SzyfrowanieHasla.Odszyfruj(obce));
            Assert.False(SzyfrowanieHasla.CzyMoznaOdszyfrowac(obce));
            Assert.False(SzyfrowanieHasla.CzyMoznaOdszyfrowac("to nie Base64!"));
        }
    }
}
