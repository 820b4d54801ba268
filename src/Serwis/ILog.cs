using System;

namespace zensatia.Serwis
{
    /// <summary>
    /// Adapter: akcja (np. wpis w oknie) jako ILog; wyjątki akcji są pomijane.
    /// </summary>
    public class AkcjaLog : ILog
    {
        private readonly Action<string, ERodzajInfo> _akcja;
        public AkcjaLog(Action<string, ERodzajInfo> akcja) { _akcja = akcja; }
        public void Loguj(string wiadomosc, ERodzajInfo rodzaj = ERodzajInfo.Zwykly)
        {
            try { _akcja?.Invoke(wiadomosc, rodzaj); } catch { }
        }
    }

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
                if (rodzaj == ERodzajInfo.Blad) BylyBledy = true;
                if (_linie.Count >= MAKS_LINII) { _pominietych++; return; }
                string prefiks = rodzaj == ERodzajInfo.Blad ? "BŁĄD: " : rodzaj == ERodzajInfo.Ostrzezenie ? "UWAGA: " : "";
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

    /// <summary>
    /// Przekazuje wpis do kilku logów po kolei. Błąd jednego nie przerywa pozostałych.
    /// </summary>
    public class ZlozonyLog : ILog
    {
        private readonly ILog[] _loggery;
        public ZlozonyLog(params ILog[] loggery) { _loggery = loggery ?? new ILog[0]; }
        public void Loguj(string wiadomosc, ERodzajInfo rodzaj = ERodzajInfo.Zwykly)
        {
            foreach (var l in _loggery)
                try { if (l != null) l.Loguj(wiadomosc, rodzaj); } catch { }
        }
    }
}
