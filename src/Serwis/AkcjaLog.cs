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
}
