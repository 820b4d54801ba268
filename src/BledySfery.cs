/*
 * Turns exceptions raised while starting Sfera into messages for the user. Opisz gets the base
 * text from the GTHResultTlumacz translator for the Subiekt product, and OpiszStartSfery adds a
 * hint chosen by the COM HRESULT found in the exception chain. Three of the four hints also point
 * to the connection settings screen.
 */
namespace zensatia
{
    /// <summary>Opis błędów zwracanych przez Sferę przy uruchamianiu.</summary>
    internal static class BledySfery
    {
        private const string Produkt = "Subiekt";
        private const uint BRAK_WYBRANEGO_UZYTKOWNIKA = 0x8004132B;
        private const uint NIE_MOZNA_POLACZYC_Z_SERWEREM = 0x80041329;
        private const uint BAZA_NIE_ISTNIEJE = 0x80041328;
        private const uint BAZA_STARSZA_OD_PROGRAMU = 0x80041327;
        private const string GDZIE_POPRAWIC = " Sprawdź dane na ekranie START → „2. Połączenie z Subiektem GT”.";

        public static string Opisz(System.Exception ex)
        {
            return GTHResultTlumacz.SferaGTTlumaczBledow.ZnajdzBlad(ex, Produkt);
        }

        public static string OpiszStartSfery(System.Exception ex)
        {
            string opis = Opisz(ex);
            // KodHResult returns 0 when the chain has no COMException, so no case matches and only
            // the base text is returned.
            uint kod = KodHResult(ex);
            switch (kod)
            {
                case BAZA_STARSZA_OD_PROGRAMU:
                    return opis + " Uruchom Subiekta GT na tym podmiocie i wykonaj konwersję bazy, potem ponów wysyłkę.";
                case BAZA_NIE_ISTNIEJE:
                    return opis + " Na wskazanym serwerze nie ma podmiotu o tej nazwie albo nie da się go otworzyć." + GDZIE_POPRAWIC;
                case NIE_MOZNA_POLACZYC_Z_SERWEREM:
                    return opis + " Serwer SQL odrzucił logowanie — sprawdź adres serwera, użytkownika i hasło SQL (albo autentykację Windows)." + GDZIE_POPRAWIC;
                case BRAK_WYBRANEGO_UZYTKOWNIKA:
                    return opis + " Subiekt GT nie zalogował operatora: nie ma takiego operatora w tym podmiocie, operator jest nieaktywny albo hasło jest błędne (także gdy hasło nie zostało wpisane)." + GDZIE_POPRAWIC;
                default:
                    return opis;
            }
        }

        private static uint KodHResult(System.Exception ex)
        {
            // Walks from the outer exception inward and stops at the first COMException, so a COM
            // error wrapped in another exception still gives its code.
            for (System.Exception biezacy = ex; biezacy != null; biezacy = biezacy.InnerException)
            {
                var com = biezacy as System.Runtime.InteropServices.COMException;
                // ErrorCode is a signed int, and the uint cast keeps its bits so it can match the
                // hex constants above.
                if (com != null)
                    return (uint)com.ErrorCode;
            }
            return 0;
        }
    }
}
