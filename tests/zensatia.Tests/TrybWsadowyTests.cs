// Tryb wsadowy bez profilu, blokada wysyłki profilu i nazwy plików liczone z nazwy profilu.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xunit;
using zensatia.Serwis;
using zensatia.UI_UserSettings;

namespace zensatia.Tests
{
    /// <summary>
    /// Checks batch mode when the profile is missing or unknown: it returns the critical exit code
    /// and writes the reason both to the dated batch log and to an error file in the settings
    /// folder. Also checks the per-profile send lock that makes a second batch run exit at once,
    /// and the helpers that build file names from a profile name. Each test first saves its own
    /// profile list to the settings file, and the batch run then looks the profile up by name
    /// there.
    /// </summary>
    public class TrybWsadowyTests
    {
        /// <summary>
        /// Wczytaj runs first so the other settings come from the file; the profile list is then
        /// replaced entirely, so profiles left by earlier tests are gone.
        /// </summary>
        static void ZapiszProfil(Profil p)
        {
            UIManager.Wczytaj();
            UIManager.Ustawienia.Profile = new List<Profil> { p };
            UIManager.Zapisz();
        }

        /// <summary>
        /// A null profile leaves out the -profil key altogether, which is the missing-parameter
        /// case.
        /// </summary>
        static async Task<int> Wsad(string profil)
        {
            var args = new Dictionary<string, string>();
            if (profil != null) args["-profil"] = profil;
            return await new TrybWsadowy(args).UruchomAsync();
        }

        [Theory]
        [InlineData(null, "Brak wymaganego parametru -profil")]
        [InlineData("Nie ma takiego", "Nie znaleziono profilu \"Nie ma takiego\". Dostępne profile: \"Istniejący\".")]
        public async Task BrakProfilu_KodKrytycznyLogIPlikBledu(string profil, string powod)
        {
            // The expected message lists the available profiles, so exactly one profile named
            // "Istniejący" is saved.
            ZapiszProfil(new Profil { NazwaProfilu = "Istniejący" });

            Assert.Equal(TrybWsadowy.KOD_BLAD_KRYTYCZNY, await Wsad(profil));

            // The log name is PrefiksLogu(profil) plus today's date, and it is built the same way
            // for a null profile.
            string log = Path.Combine(UstawieniaGlobalne.SciezkaLogow, TrybWsadowy.PrefiksLogu(profil) + "_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            Assert.Contains(powod, File.ReadAllText(log));
            // The error file name joins BezpiecznaNazwa cut to 40 characters with the 8-character
            // hash, so profiles with the same safe name still get separate files.
            string blad = Path.Combine(UstawieniaGlobalne.FolderUstawienUI, "blad_krytyczny_" + TrybWsadowy.BezpiecznaNazwa(profil, 40) + "_" + TrybWsadowy.SkrotProfilu(profil) + ".log");
            Assert.Contains(powod, File.ReadAllText(blad));
        }

        [Fact]
        public async Task Blokada_JednaNaProfil_WsadPomijaZajetyProfil()
        {
            const string nazwa = "Sklep Główny";
            ZapiszProfil(new Profil { NazwaProfilu = nazwa, ERP_Podmiot = "Firma", ERP_Operator = "Szef", ERP_ZapisujHaslo = true });
            using (var blokada = BlokadaWysylki.Zajmij(nazwa))
            {
                Assert.NotNull(blokada);
                // Lock names ignore case and surrounding spaces, so "  sklep GŁÓWNY " is the same
                // profile and Zajmij returns null.
                Assert.Null(BlokadaWysylki.Zajmij("  sklep GŁÓWNY "));
                Assert.False(BlokadaWysylki.CzyWolna(nazwa));
                Assert.True(BlokadaWysylki.CzyWolna("Sklep Drugi"));

                // A batch run on a locked profile returns KOD_JUZ_DZIALA instead of waiting for
                // the lock.
                Assert.Equal(TrybWsadowy.KOD_JUZ_DZIALA, await Wsad(nazwa));
            }
            Assert.False(File.Exists(BlokadaWysylki.SciezkaBlokady(nazwa)));
            Assert.True(BlokadaWysylki.CzyWolna(nazwa));
        }

        [Fact]
        public void NazwyPlikow_BezpieczneISkrotBezWielkosciLiter()
        {
            // A name made only of whitespace becomes "bez_profilu".
            Assert.Equal("bez_profilu", TrybWsadowy.BezpiecznaNazwa("  "));
            // The name is trimmed, and the slash and inner space each become "_".
            Assert.Equal("Sklep_A_B", TrybWsadowy.BezpiecznaNazwa(" Sklep A/B "));
            // The second argument caps the length: "Sklep" with 3 gives "Skl".
            Assert.Equal("Skl", TrybWsadowy.BezpiecznaNazwa("Sklep", 3));

            Assert.Matches("^[0-9A-F]{8}$", TrybWsadowy.SkrotProfilu("Sklep"));
            // The hash ignores case and surrounding spaces.
            Assert.Equal(TrybWsadowy.SkrotProfilu("Sklep"), TrybWsadowy.SkrotProfilu(" SKLEP "));
            Assert.NotEqual(TrybWsadowy.SkrotProfilu("Sklep"), TrybWsadowy.SkrotProfilu("Sklep 2"));

            // Profile różniące się tylko znakami zamienianymi na "_" mają osobne logi.
            Assert.StartsWith("wsad_A_B_", TrybWsadowy.PrefiksLogu("A/B"));
            // "A/B" and "A B" share the safe name "A_B", and only the hash in the prefix keeps
            // them apart.
            Assert.NotEqual(TrybWsadowy.PrefiksLogu("A/B"), TrybWsadowy.PrefiksLogu("A B"));
        }
    }
}
