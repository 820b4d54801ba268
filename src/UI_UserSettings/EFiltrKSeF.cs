/*
 * Defines four named codes numbered 0 to 3 in order; it holds no logic.
 */
namespace zensatia.UI_UserSettings
{
    public enum EFiltrKSeF
    {
        Wszystkie = 0,
        TylkoZarejestrowaneWKSeF = 1,
        TylkoWystawioneDoKSeF = 2,
        TylkoBezKSeF = 3,
    }
}
