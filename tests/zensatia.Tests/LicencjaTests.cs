// Licencja: serwer zastępczy producenta nie ma żadnej licencji, więc program zostaje w trybie demo.
using System.Diagnostics;
using Xunit;

namespace zensatia.Tests
{
    public class LicencjaTests
    {
        [Fact]
        public void CzyWaznaLicencja_ZmyslonyNip_OdmowaOdRazu()
        {
            UstawieniaGlobalne.PodanyKlucz = "ABCD-EFGH-1234";
            Stopwatch czas = Stopwatch.StartNew();

            Assert.False(UstawieniaGlobalne.CzyWaznaLicencja("7792433421"));
            Assert.True(czas.ElapsedMilliseconds < 3000, "Sprawdzanie trwało " + czas.ElapsedMilliseconds + " ms");
        }

        [Fact]
        public void OdswiezStanLicencji_BrakLicencjiNaSerwerze_DemoZPowodem()
        {
            // blokada: inne testy nie zmienią stanu licencji między odświeżeniem a sprawdzeniem
            lock (UstawieniaGlobalne.BlokadaOdswiezania)
            {
                // A key and a NIP in several spellings still give BrakLicencji, because the server
                // has no licence. Nothing is found, nothing failed to download and AllIn is not
                // valid.
                StanLicencji stan = UstawieniaGlobalne.OdswiezStanLicencji("779-243-34-21", "ABCD-EFGH-1234", "PL 7792433421");

                Assert.True(UstawieniaGlobalne.Demo);
                Assert.False(UstawieniaGlobalne.AllInclusive);
                Assert.Equal(EPowodDemo.BrakLicencji, UstawieniaGlobalne.PowodDemo);
                Assert.False(stan.Podstawowa.Znaleziona || stan.Podstawowa.BladPobrania || stan.AllIn.Wazna);
                Assert.Contains("Nie odnaleziono licencji", UstawieniaGlobalne.OpisPowoduDemo());

                // A "demo" pair, or an empty key, gives BrakKluczaLubNip instead of BrakLicencji.
                UstawieniaGlobalne.OdswiezStanLicencji("demo", "demo");
                Assert.True(UstawieniaGlobalne.Demo);
                Assert.Equal(EPowodDemo.BrakKluczaLubNip, UstawieniaGlobalne.PowodDemo);
                UstawieniaGlobalne.OdswiezStanLicencji("7792433421", "");
                Assert.Equal(EPowodDemo.BrakKluczaLubNip, UstawieniaGlobalne.PowodDemo);
            }
        }
    }
}
