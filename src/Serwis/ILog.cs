/*
 * Logging contract: a message plus its kind, which defaults to ERodzajInfo.Zwykly.
 */
namespace zensatia.Serwis
{
    public interface ILog
    {
        void Loguj(string wiadomosc, ERodzajInfo rodzaj = ERodzajInfo.Zwykly);
    }
}
