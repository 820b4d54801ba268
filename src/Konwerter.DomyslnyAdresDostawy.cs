/*
 * Reads a contractor's default delivery address into an AddressDataExt. It returns null when every
 * address part is blank or when the contractor can't be loaded; a failure after the address is
 * created returns the fields set so far. The contractor object is closed on every path where it
 * was loaded.
 */
using System.Windows.Forms;
using System;
using System.Net.Mail;
using MailKit.Net.Imap;
using MailKit.Search;
using MailKit;
using ZenleZa;

namespace zensatia
{
    public partial class Konwerter
    {
        AddressDataExt PobierzDomyslnyAdresDostawy(int idKh)
        {
            AddressDataExt adres = null;
            Kontrahent kh = null;

            try
            {
                kh = khManager.Wczytaj(idKh);

                // DBNull becomes an empty string; only these five parts decide whether an address
                // exists, and country and email are ignored for that test.
                string ulica = DBNull.Value.Equals(kh.AdrDostUlica) == false ? kh.AdrDostUlica : "";
                string nrDomu = DBNull.Value.Equals(kh.AdrDostNrDomu) == false ? kh.AdrDostNrDomu : "";
                string nrLokalu = DBNull.Value.Equals(kh.AdrDostNrLokalu) == false ? kh.AdrDostNrLokalu : "";
                string miejscowosc = DBNull.Value.Equals(kh.AdrDostMiejscowosc) == false ? kh.AdrDostMiejscowosc : "";
                string kodPocztowy = DBNull.Value.Equals(kh.AdrDostKodPocztowy) == false ? kh.AdrDostKodPocztowy : "";

                if(string.IsNullOrWhiteSpace(ulica) &&
                   string.IsNullOrWhiteSpace(nrDomu) &&
                   string.IsNullOrWhiteSpace(nrLokalu) &&
                   string.IsNullOrWhiteSpace(miejscowosc) && 
                   string.IsNullOrWhiteSpace(kodPocztowy))
                    return null;

                adres = new AddressDataExt();
                adres.Street = ulica;
                // House "12" and flat "3" give "12/3"; with a blank flat the result is just "12".
                adres.StreetNumber = string.IsNullOrWhiteSpace(nrLokalu) ? (nrDomu) : (nrDomu + "/" + nrLokalu);
                adres.City = miejscowosc;
                adres.PostCode = kodPocztowy;
                adres.Country = DBNull.Value.Equals(kh.AdrDostPanstwo) ? "" : ZnajdzPanstwo(kh.AdrDostPanstwo);

                try
                {
                    adres.Email = kh.Email;
                }
                catch (Exception) { }
            }
            catch (Exception) { }
            finally
            {
                // When Wczytaj threw, kh is null and the exception from this call is swallowed.
                try { kh.Zamknij(); } catch { }
            }

            adres?.ClearData();
            return adres;
        }
    }
}
