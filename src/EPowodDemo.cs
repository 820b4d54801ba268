/*
 * Defines eight named codes numbered 0 to 7 in order; it holds no logic.
 */
namespace zensatia
{
    public enum EPowodDemo
    {
        Licencjonowany = 0,
        BrakKluczaLubNip = 1,
        BladPobrania = 2,
        BlednyKlucz = 3,
        Zablokowana = 4,
        Wygasla = 5,
        BrakLicencji = 6,
        NiezgodnyNip = 7,
    }
}
