/*
 * STAND-IN for the maker's add-on library (namespace ApiNexoDodatki), not served by any registry.
 * The add-on's data (DaneProgramu) and a licence as the maker's server answers it (Licencja).
 * The server client itself is erpLinker_EDI_XML.ApiZenrilor (ApiZenrilor.cs).
 */
using System;

namespace ApiNexoDodatki
{
    public class DaneProgramu
    {
        public string Symbol { get; set; }
        public string Wersja { get; set; }
        public string Nazwa { get; set; }
    }

    public class Licencja
    {
        public string Klucz { get; set; }
        public DateTime WaznaDo { get; set; }
        // Dzisiejsza data wg serwera licencji
        public DateTime DataDzis { get; set; }
        public bool? Zablokowana { get; set; }
        public string PowodBlokady { get; set; }
    }
}
