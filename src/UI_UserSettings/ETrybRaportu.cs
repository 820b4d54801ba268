/*
 * Defines two codes, Wszystkie = 0 and TylkoBledy = 1, with no logic.
 */
namespace zensatia.UI_UserSettings
{
    public enum ETrybRaportu
    {
        Wszystkie = 0,
        TylkoBledy = 1,
    }
}
