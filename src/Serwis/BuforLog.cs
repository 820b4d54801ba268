/*
 * Collects log lines in memory; Loguj and Tekst share one lock over the line list, the skip
 * counter and the error flag. Only the first 2000 lines are kept, later ones are counted, and
 * Tekst appends a note with that count.
 */
using System;

namespace zensatia.Serwis
{
    /// <summary>
    /// Log zbierany w pamięci. Limit linii — żeby długi log nie rósł w RAM bez ograniczeń;
    /// linie ponad limit są tylko liczone.
    /// </summary>
    public class BuforLog : ILog
    {
        private const int MAKS_LINII = 2000;
        private readonly System.Collections.Generic.List<string> _linie = new System.Collections.Generic.List<string>();
        private readonly object _lock = new object();
        private int _pominietych;

        public bool BylyBledy { get; private set; }

        public void Loguj(string wiadomosc, ERodzajInfo rodzaj = ERodzajInfo.Zwykly)
        {
            lock (_lock)
            {
                // The error flag is set before the limit check, so errors past the limit still
                // register.
                if (rodzaj == ERodzajInfo.Blad) BylyBledy = true;
                if (_linie.Count >= MAKS_LINII) { _pominietych++; return; }
                string prefiks = rodzaj == ERodzajInfo.Blad ? "BŁĄD: " : rodzaj == ERodzajInfo.Ostrzezenie ? "UWAGA: " : "";
                // Example line: "[14:05:09] BŁĄD: message".
                _linie.Add(string.Format("[{0:HH:mm:ss}] {1}{2}", DateTime.Now, prefiks, wiadomosc));
            }
        }

        public string Tekst()
        {
            lock (_lock)
            {
                string wynik = string.Join(Environment.NewLine, _linie);
                if (_pominietych > 0) wynik += Environment.NewLine + "... (pominięto " + _pominietych + " kolejnych linii — pełny log w załączniku)";
                return wynik;
            }
        }
    }
}
