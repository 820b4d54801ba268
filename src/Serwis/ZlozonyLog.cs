namespace zensatia.Serwis
{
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
