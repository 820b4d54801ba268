// Opis błędu startu Sfery: podpowiedź wg kodu HRESULT (szukanego też w wyjątkach wewnętrznych).
// Kod 0x8004132B (operator/hasło) sprawdza SferaTests na prawdziwym starcie zaślepki.
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace zensatia.Tests
{
    public class BledySferyTests
    {
        /// <summary>
        /// Looks up the public static method of the given name on type zensatia.BledySfery, which
        /// lives in the same assembly as SferaService, and calls it with the exception. The result
        /// is cast to string.
        /// </summary>
        static string Wolaj(string metoda, Exception ex) =>
            (string)typeof(SferaService).Assembly.GetType("zensatia.BledySfery").GetMethod(metoda).Invoke(null, new object[] { ex });

        /// <summary>
        /// Each row gives an HRESULT, a fragment of the expected hint (null means no hint at all),
        /// and whether the text must end by pointing to the connection screen.
        /// </summary>
        [Theory]
        [InlineData(0x80041327u, "wykonaj konwersję bazy", false)]
        [InlineData(0x80041328u, "nie ma podmiotu o tej nazwie", true)]
        [InlineData(0x80041329u, "Serwer SQL odrzucił logowanie", true)]
        [InlineData(0x80004005u, null, false)]
        public void OpiszStartSfery_PodpowiedzWgKodu(uint kod, string podpowiedz, bool gdziePoprawic)
        {
            // The COMException sits as the inner exception, so the code must be found below the
            // outer message. The unchecked cast is needed because codes above 0x7FFFFFFF are
            // negative as int.
            var ex = new Exception("Komunikat zwrócony przez Subiekta", new COMException("Błąd Sfery", unchecked((int)kod)));
            string opis = Wolaj("OpiszStartSfery", ex);

            Assert.StartsWith(Wolaj("Opisz", ex), opis);
            if (podpowiedz == null) Assert.Equal(Wolaj("Opisz", ex), opis);
            else Assert.Contains(podpowiedz, opis);
            Assert.Equal(gdziePoprawic, opis.EndsWith("Sprawdź dane na ekranie START → „2. Połączenie z Subiektem GT”."));
        }
    }
}
