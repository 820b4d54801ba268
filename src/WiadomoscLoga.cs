/*
 * Jedna wiadomość logu: tekst i rodzaj (błąd, ostrzeżenie, sukces, nagłówek). Przekazywana przez
 * BackgroundWorker.ReportProgress do okna i do plików logów obu programów.
 */
namespace zensatia
{
    public class WiadomoscLoga
    {
        public string Wiadomosc { get; set; }
        public ERodzajInfo RodzajInfo { get; set; }

        public WiadomoscLoga(string wiadomosc, ERodzajInfo rodzaj)
        {
            Wiadomosc = wiadomosc;
            RodzajInfo = rodzaj;
        }
    }
}
