/*
 * Plain data holders for licence checks: StatusLicencji carries the flags, expiry, reason and
 * download error of one check, and StanLicencji pairs two such results.
 */
using System;

namespace zensatia
{
    public class StatusLicencji
    {
        public bool Wazna;
        public bool Znaleziona;
        public bool Zablokowana;
        public bool KluczPasuje;
        public bool Wygasla;
        public DateTime? WaznaDo;
        public bool Bezterminowa;
        public string Powod;

        public bool BladPobrania;
        public string BladPobraniaOpis;
    }

    public class StanLicencji
    {
        public StatusLicencji Podstawowa;
        public StatusLicencji AllIn;
    }
}
