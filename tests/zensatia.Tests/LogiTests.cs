// Logi trybu bezobsługowego: plik na dzień, bufor raportu z limitem, log złożony i ciche powiadomienia;
// log wysyłki zapisany od razu do pliku.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;
using zensatia.Serwis;

namespace zensatia.Tests
{
    public class LogiTests
    {
        /// <summary>
        /// Every call throws, which shows that one failing log does not stop the others.
        /// </summary>
        class Zepsuty : ILog
        {
            public void Loguj(string wiadomosc, ERodzajInfo rodzaj = ERodzajInfo.Zwykly) => throw new IOException("dysk pełny");
        }

        [Fact]
        public void PlikLog_PlikNaDzienLiniaZCzasemIEtykieta()
        {
            // A fresh folder per run, so the file holds only this test's two lines.
            string katalog = Path.Combine(Path.GetTempPath(), "zensatia_logi_" + Guid.NewGuid().ToString("N"));
            var log = new PlikLog(katalog, "proba");
            log.Loguj("Pierwsza", ERodzajInfo.Blad);
            log.Loguj("Druga");

            // One file per day, named with the prefix and the date. Each line is the time in
            // brackets, then the label: Blad gives [BŁĄD], the default gives [INFO].
            Assert.Equal(Path.Combine(katalog, "proba_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt"), log.SciezkaPliku);
            string[] linie = File.ReadAllLines(log.SciezkaPliku);
            Assert.Equal(2, linie.Length);
            Assert.Matches(@"^\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\] \[BŁĄD\] Pierwsza$", linie[0]);
            Assert.EndsWith("] [INFO] Druga", linie[1]);
        }

        /// <summary>
        /// Sukces adds no prefix, Ostrzezenie adds "UWAGA:" and Blad adds "BŁĄD:". BylyBledy turns
        /// true only on Blad.
        /// </summary>
        [Fact]
        public void BuforLog_PrefiksyBledowILimitLinii()
        {
            var bufor = new BuforLog();
            bufor.Loguj("zwykła", ERodzajInfo.Sukces);
            bufor.Loguj("uwaga", ERodzajInfo.Ostrzezenie);
            Assert.False(bufor.BylyBledy);
            bufor.Loguj("awaria", ERodzajInfo.Blad);
            Assert.True(bufor.BylyBledy);
            // The buffer receives 3 + 2000 = 2003 entries. Only the first 2000 are kept, and one
            // closing note counts the 3 it skipped, giving 2001 lines.
            for (int i = 0; i < 2000; i++) bufor.Loguj("linia " + i);

            string[] linie = bufor.Tekst().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal(2001, linie.Length);
            Assert.EndsWith("] zwykła", linie[0]);
            Assert.EndsWith("] UWAGA: uwaga", linie[1]);
            Assert.EndsWith("] BŁĄD: awaria", linie[2]);
            Assert.Equal("... (pominięto 3 kolejnych linii — pełny log w załączniku)", linie.Last());
        }

        [Fact]
        public void ZlozonyLogICichePowiadomienia_BladJednegoLoguNiePrzerywa()
        {
            var bufor = new BuforLog();
            // The composite log holds a throwing log, a null and the buffer, and the buffer still
            // gets every entry. Passing false makes each question answer NO.
            var pow = new CichePowiadomienia(new ZlozonyLog(new Zepsuty(), null, bufor), false);

            Assert.False(pow.Pytanie("Usunąć?"));
            pow.Blad("Awaria", "BŁĄD KRYTYCZNY");

            Assert.True(bufor.BylyBledy);
            Assert.Contains("] Pytanie: Usunąć? → [auto: NIE]", bufor.Tekst());
            Assert.Contains("] BŁĄD: BŁĄD KRYTYCZNY: Awaria", bufor.Tekst());
            // Given only a null log, a question answers yes and does not throw.
            Assert.True(new CichePowiadomienia(null).Pytanie("Dalej?"));
        }

        [Fact]
        public void LogWysylki_ZapisOdRazuDoPlikuObejmujeTenWpis()
        {
            string wpis = "Brak połączenia z Subiektem GT " + Guid.NewGuid().ToString("N");
            // Calls the private static DodajLog with an error entry and true. The GUID makes the
            // entry unique among older log files.
            typeof(EksportService).GetMethod("DodajLog", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { new WiadomoscLoga(wpis, ERodzajInfo.Blad), true });

            // A log file may be locked while it is being written. Reading it then yields "" so
            // SpinUntil retries for up to 5 seconds.
            Func<string, string> czytaj = f => { try { return File.ReadAllText(f); } catch (IOException) { return ""; } };
            Assert.True(SpinWait.SpinUntil(() => Directory.Exists(Logs.Path)
                && Directory.GetFiles(Logs.Path, "logi*.txt").Any(f => czytaj(f).Contains("[BŁĄD] " + wpis)), 5000));
        }
    }
}
