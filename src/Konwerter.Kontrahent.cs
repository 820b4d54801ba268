/*
 * Loads a contractor through khManager and converts it into an AddressDataExt for the export code,
 * then tries to close the loaded object whether or not the conversion succeeded.
 */
using System;
using System.Windows.Forms;
using System.Data.Odbc;
using ZenleZa;
using ADODB;

namespace zensatia
{
    public partial class Konwerter
    {

        /// <summary>
        /// Private persons get first and last name, with CompanyName built from both and no TaxID;
        /// companies get the full name and NIP. Load failures propagate unchanged. The finally
        /// closes kh and ignores any failure of that call, including the null case when Wczytaj
        /// threw before kh was assigned.
        /// </summary>
        private AddressDataExt PobierzKh(int idKh)
        {
            AddressDataExt addressData = new AddressDataExt();
            ZenleZa.Kontrahent kh = null;

            try
            {
                kh = khManager.Wczytaj(idKh);
                addressData.Symbol = kh.Symbol;

                if (kh.Osoba)
                {
                    addressData.FirstName = kh.OsobaImie;
                    addressData.LastName = kh.OsobaNazwisko;
                    addressData.CompanyName = kh.OsobaImie + " " + kh.OsobaNazwisko;
                }
                else
                {
                    addressData.CompanyName = kh.NazwaPelna;
                    addressData.TaxID = kh.NIP;
                }

                addressData.Street = kh.Ulica;
                string nrDomu = DBNull.Value.Equals(kh.NrDomu) == false ? kh.NrDomu : "";
                string nrLokalu = DBNull.Value.Equals(kh.NrLokalu) == false ? kh.NrLokalu : "";
                // Example: house 12 and unit 4 give "12/4"; with no unit, only "12" is kept.
                addressData.StreetNumber = string.IsNullOrWhiteSpace(nrLokalu) ? nrDomu : $"{nrDomu}/{nrLokalu}";
                addressData.PostCode = kh.KodPocztowy;
                addressData.City = kh.Miejscowosc;
                addressData.Country = DBNull.Value.Equals(kh.Panstwo) ? "" : ZnajdzPanstwo(kh.Panstwo);
                try { addressData.Email = kh.Email; } catch { }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                try
                {
                    kh.Zamknij();
                }
                catch { };
            }
            addressData.ClearData();
            return addressData;
        }
    }
}
