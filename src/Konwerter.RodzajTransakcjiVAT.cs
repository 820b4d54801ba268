/*
 * Translates a nullable integer code into an ERodzajTransakcjiVAT value, returning null when the
 * code is absent or is not one of the listed codes.
 */
using zenrilor.PreEncjeERP;

namespace zensatia
{
    public partial class Konwerter
    {
        /// <summary>
        /// Returns null in two separate cases, so a caller cannot tell a missing code from an
        /// unrecognised one.
        /// </summary>
        private ERodzajTransakcjiVAT? PobierzRodzajTransakcjiVAT(int? rodzaj)
        {
            if (!rodzaj.HasValue)
            {
                return null;
            }
            // The accepted codes are not contiguous. For example, 6 maps to ProceduraMarzy, while
            // 5 is unlisted and returns null, as do 9 to 11 and 13 to 18.
            switch (rodzaj.Value)
            {
                case 0:
                    return ERodzajTransakcjiVAT.Krajowa;
                case 1:
                    return ERodzajTransakcjiVAT.DostawaWewnatrzwspolnotowa;
                case 2:
                    return ERodzajTransakcjiVAT.EksportTowarow;
                case 3:
                    return ERodzajTransakcjiVAT.ImportTowarow;
                case 4:
                    return ERodzajTransakcjiVAT.NabycieWewnatrzwspolnotowe;
                case 6:
                    return ERodzajTransakcjiVAT.ProceduraMarzy;
                case 7:
                    return ERodzajTransakcjiVAT.DostawaTrojstronna;
                case 8:
                    return ERodzajTransakcjiVAT.NabycieTrojstronne;
                case 12:
                    return ERodzajTransakcjiVAT.ImportUslug;
                case 19:
                    return ERodzajTransakcjiVAT.ProceduraOSS;
                case 20:
                    return ERodzajTransakcjiVAT.ProceduraIOSS;
                case 21:
                    return ERodzajTransakcjiVAT.OdwrotneObciazenie;
                case 22:
                    return ERodzajTransakcjiVAT.SprzedazPozaTerytoriumKraju;
                case 23:
                    return ERodzajTransakcjiVAT.OdwrotneObciazenieNabywca;
                // Any other value, including negative numbers and anything above 23, yields null
                // rather than an exception.
                default:
                    return null;
            }
        }
    }
}
