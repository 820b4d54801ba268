/*
 * Defines two named codes, Blad = 0 and Sugestia = 1, with no logic.
 */
namespace zensatia.Okna
{
    public enum ERodzajZgloszenia
    {
        Blad = 0,
        Sugestia = 1,
    }
}
