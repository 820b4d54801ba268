using System.Windows;

namespace zensatia.Serwis
{
    /// <summary>
    /// Wydaje powiadomienia jako prawdziwe okna MessageBox (tryb z interfejsem).
    /// </summary>
    public class OknoPowiadomienia : IPowiadomienia
    {
        public void Informacja(string tresc, string tytul = "Informacja")
        {
            MessageBox.Show(tresc, tytul, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void Ostrzezenie(string tresc, string tytul = "Ostrzeżenie")
        {
            MessageBox.Show(tresc, tytul, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public void Blad(string tresc, string tytul = "Błąd")
        {
            MessageBox.Show(tresc, tytul, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public bool Pytanie(string tresc, string tytul = "Pytanie")
        {
            MessageBoxResult wynik = MessageBox.Show(
                tresc,
                tytul,
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            return wynik == MessageBoxResult.Yes;
        }
    }

    /// <summary>
    /// Powiadomienia BEZ okien - używane w trybie bezobsługowym.
    /// Informacje/ostrzeżenia/błędy wpadają tylko do dziennika operacji, a pytanie
    /// od razu zwraca domyślną wartość odpowiedzi.
    /// </summary>
    public class CichePowiadomienia : IPowiadomienia
    {
        private readonly ILog _log;
        private readonly bool _domyslnaOdpowiedzPytania;

        /// <param name="log">dziennik operacji (może być null - wtedy komunikaty są pomijane)</param>
        /// <param name="domyslnaOdpowiedzPytania">
        /// odpowiedź na każde pytanie: domyślnie TAK.
        /// </param>
        public CichePowiadomienia(ILog log, bool domyslnaOdpowiedzPytania = true)
        {
            _log = log;
            _domyslnaOdpowiedzPytania = domyslnaOdpowiedzPytania;
        }

        public void Informacja(string tresc, string tytul = "Informacja")
        {
            if (_log != null)
            {
                _log.Loguj(tytul + ": " + tresc, ERodzajInfo.Zwykly);
            }
        }

        public void Ostrzezenie(string tresc, string tytul = "Ostrzeżenie")
        {
            if (_log != null)
            {
                _log.Loguj(tytul + ": " + tresc, ERodzajInfo.Ostrzezenie);
            }
        }

        public void Blad(string tresc, string tytul = "Błąd")
        {
            if (_log != null)
            {
                _log.Loguj(tytul + ": " + tresc, ERodzajInfo.Blad);
            }
        }

        public bool Pytanie(string tresc, string tytul = "Pytanie")
        {
            if (_log != null)
            {
                _log.Loguj(tytul + ": " + tresc + " → [auto: " + (_domyslnaOdpowiedzPytania ? "TAK" : "NIE") + "]", ERodzajInfo.Zwykly);
            }

            return _domyslnaOdpowiedzPytania;
        }
    }
}
