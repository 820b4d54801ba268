/*
 * Konwerter helpers that turn ERP data into the converter's pre-entities and lookup lists.
 * Customers come either from the mojaFirma data (own company) or from a contractor card loaded by
 * id through khManager. Delivery addresses are read from the address-history table. The dictionary
 * lists (categories, warehouses, countries, payment forms, VAT rates) are read with read-only
 * ADODB recordsets over subConn. Country names are resolved through ZnajdzPanstwo, which searches
 * the panstwa field. Every country lookup therefore yields an empty name until that list has been
 * filled. A small routine also duplicates one worksheet row downwards.
 */
using ADODB;
using erpLinker_EDI_XML;
using ZenleZa;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.Linq;
using zenrilor.PreEncjeERP;

namespace zensatia
{
    public partial class Konwerter
    {
        /// <summary>
        /// Builds the own-company customer. Symbol is filled with the tax ID, the same value as
        /// NIP.
        /// </summary>
        private PreKlient PobierzKh_MojaFirma()
        {
            PreKlient kh = new PreKlient()
            {
                Nazwa = mojaFirma.CompanyName,
                NIP = mojaFirma.TaxID,
                Symbol = mojaFirma.TaxID,
                Email = mojaFirma.Email,
                Telefon = mojaFirma.Phone
            };


            var ulica = mojaFirma.Street;
            // A DBNull house number becomes an empty string, and Trim drops the joining space.
            // Example: street "Polna" with no number gives "Polna", not "Polna ".
            var nrdomu = DBNull.Value.Equals(mojaFirma.StreetNumber) ? "" : mojaFirma.StreetNumber;
            ulica = (ulica + " " + nrdomu).Trim();

            kh.AdresGlowny = new PreAdres()
            {
                Kod = mojaFirma.PostCode,
                Miasto = mojaFirma.City,
                Ulica = ulica,
                Panstwo = mojaFirma.Country,
                Telefon = mojaFirma.Phone,

            };

            return kh;
        }

        /// <summary>
        /// Loads the contractor card, copies person or company fields, and builds one street line
        /// from street, house and flat number. Load errors are rethrown to the caller. The card is
        /// closed in finally whether or not loading succeeded.
        /// </summary>
        private PreKlient PobierzKh_PreKlient(int idKh)
        {

            PreKlient kh = new PreKlient();
            kh.AdresGlowny = new PreAdres();
            Kontrahent gtKh = null;

            try
            {


                gtKh = khManager.Wczytaj(idKh);

                kh.Symbol = gtKh.Symbol;
                // A person gets first and last name and type Osoba, and the address name is the
                // joined full name. A company gets name, full name and NIP, and the address name
                // is the short name.
                if (gtKh.Osoba)
                {
                    kh.OsobaImie = gtKh.OsobaImie;
                    kh.OsobaNazwisko = gtKh.OsobaNazwisko;
                    kh.Typ = EPreKlientTyp.Osoba;
                    kh.AdresGlowny.Nazwa = (kh.OsobaImie + " " + kh.OsobaNazwisko).Trim();

                }
                else
                {
                    kh.Nazwa = gtKh.Nazwa;
                    kh.NazwaPelna = gtKh.NazwaPelna;
                    kh.NIP = gtKh.NIP;

                    kh.AdresGlowny.Nazwa = kh.Nazwa;
                }

                string ulica = gtKh.Ulica;
                string nrdomu = DBNull.Value.Equals(gtKh.NrDomu) ? "" : gtKh.NrDomu;
                string nrlokalu = DBNull.Value.Equals(gtKh.NrLokalu) ? "" : gtKh.NrLokalu;

                // The flat number is appended after a slash only when present. Example: street
                // "Lipowa", house "12", flat "3" gives "Lipowa 12/3". With no flat it gives
                // "Lipowa 12".
                var nrdomulokal = string.IsNullOrWhiteSpace(nrlokalu) ? nrdomu : nrdomu + "/" + nrlokalu;
                ulica = (ulica + " " + nrdomulokal).Trim();
                kh.AdresGlowny.Ulica = ulica;
                kh.AdresGlowny.Kod = gtKh.KodPocztowy;
                kh.AdresGlowny.Miasto = gtKh.Miejscowosc;
                // A DBNull country id leaves the country empty. Any other id is resolved to a
                // name, or to "" when not found in panstwa.
                kh.AdresGlowny.Panstwo = DBNull.Value.Equals(gtKh.Panstwo) ? "" : ZnajdzPanstwo(gtKh.Panstwo);
                // Reading Email has its own try, so a failure there leaves Email unset instead of
                // aborting the whole customer.
                try
                {

                    kh.Email = gtKh.Email;
                }
                catch { }
            }

            catch (Exception)
            { throw; }
            finally { try { gtKh.Zamknij(); } catch { } }

            return kh;
        }

        /// <summary>
        /// Linear search of the cached country list. An unknown id returns "" rather than null.
        /// </summary>
        private string ZnajdzPanstwo(int id)
        {

            var panstwo = panstwa.FirstOrDefault(x => x.ID == id);
            if (panstwo != null) return panstwo.Nazwa;

            return "";
        }

        /// <summary>
        /// Reads all document categories with their id and name, then sorts them by name.
        /// </summary>
        private List<KategoriaDokumentu> PobierzKategorieDokumentow()
        {
            List<KategoriaDokumentu> kategorie = new List<KategoriaDokumentu>();

            Recordset RS = new Recordset();
            string SQLstring = "SELECT kat_Id, kat_Nazwa FROM sl_Kategoria";
            RS.CursorLocation = CursorLocationEnum.adUseClient;
            // Client-side, forward-only, read-only cursor. The whole result is read once and then
            // closed. A NULL in kat_Id makes the int cast throw, and the exception goes to the
            // caller.
            RS.Open(SQLstring, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);


            while (!RS.EOF)
            {
                int id = (int)RS.Fields["kat_Id"].Value;
                string nazwa = RS.Fields["kat_Nazwa"].Value.ToString();
                KategoriaDokumentu kategoria = new KategoriaDokumentu(id, nazwa);
                kategorie.Add(kategoria);
                RS.MoveNext();
            }
            RS.Close();

            kategorie = kategorie.OrderBy(k => k.Nazwa).ToList();
            // The "Brak" entry with id -1 is inserted after sorting, so it always sits at index 0,
            // whatever its name would sort to.
            kategorie.Insert(0, new KategoriaDokumentu(-1, "Brak"));

            return kategorie;
        }

        /// <summary>
        /// Warehouses are returned in the order the database yields them, with no sorting and no
        /// placeholder entry.
        /// </summary>
        private List<Magazyn> PobierzMagazyny()
        {
            List<Magazyn> magazyny = new List<Magazyn>();

            Recordset RS = new Recordset();
            string SQLstring = "SELECT mag_Id, mag_Symbol FROM sl_Magazyn";
            RS.CursorLocation = CursorLocationEnum.adUseClient;
            RS.Open(SQLstring, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);


            while (!RS.EOF)
            {
                string symbol = RS.Fields["mag_Symbol"].Value.ToString();
                int id = (int)RS.Fields["mag_Id"].Value;
                Magazyn magazyn = new Magazyn(symbol, id);
                magazyny.Add(magazyn);
                RS.MoveNext();
            }
            RS.Close();

            return magazyny;
        }

        /// <summary>
        /// Loads every country with its EU code and membership flag. A NULL EU code becomes ""
        /// through ToString, while a NULL id or membership flag makes the cast throw.
        /// </summary>
        private List<Panstwo> PobierzPanstwa()
        {
            List<Panstwo> panstwa = new List<Panstwo>();

            Recordset RS = new Recordset();
            string SQLstring = "SELECT pa_Id, pa_Nazwa, pa_KodPanstwaUE, pa_CzlonekUE FROM sl_Panstwo";
            RS.CursorLocation = CursorLocationEnum.adUseClient;
            RS.Open(SQLstring, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);


            while (!RS.EOF)
            {

                Panstwo panstwo = new Panstwo();
                panstwo.ID = (int)RS.Fields["pa_Id"].Value;
                panstwo.Nazwa = RS.Fields["pa_Nazwa"].Value.ToString();
                panstwo.KodUE = RS.Fields["pa_KodPanstwaUE"].Value.ToString();
                panstwo.CzlonekEU = (bool)RS.Fields["pa_CzlonekUE"].Value;

                panstwa.Add(panstwo);
                RS.MoveNext();
            }
            RS.Close();

            return panstwa;
        }

        /// <summary>
        /// Database payment forms come first, then three fixed entries. All three fixed entries
        /// have ID 0 and term 0, so only their name or type tells them apart.
        /// </summary>
        private List<FormaPlatnosci> PobierzFormyPlatnosci()
        {
            List<FormaPlatnosci> fp = new List<FormaPlatnosci>();

            Recordset RS = new Recordset();
            string SQLstring = "SELECT fp_Id, fp_Nazwa, fp_Termin, fp_Typ FROM sl_FormaPlatnosci";
            RS.CursorLocation = CursorLocationEnum.adUseClient;
            RS.Open(SQLstring, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);


            while (!RS.EOF)
            {
                int id = (int)RS.Fields["fp_Id"].Value;
                string nazwa = RS.Fields["fp_Nazwa"].Value.ToString();
                int termin = (int)RS.Fields["fp_Termin"].Value;
                int typ = (int)RS.Fields["fp_Typ"].Value;

                FormaPlatnosci forma = new FormaPlatnosci(id, nazwa, termin, typ);
                fp.Add(forma);
                RS.MoveNext();
            }
            RS.Close();

            //przelew i gotówka mają inne id'ki niż normalne formy płatności, musimy je dodać ręcznie
            fp.Add(new FormaPlatnosci(0, "Przelew", 0, 98));
            fp.Add(new FormaPlatnosci(0, "Gotówka", 0, 99));
            fp.Add(new FormaPlatnosci(0, "Kredyt kupiecki", 0, 0));
            return fp;
        }

        /// <summary>
        /// Only rows flagged vat_CzyWidoczna=1 are read, so hidden VAT rates never appear in this
        /// list.
        /// </summary>
        private List<StawkaVAT> PobierzStawkiVAT()
        {
            List<StawkaVAT> stawki = new List<StawkaVAT>();
            Recordset RS = new Recordset();

            string SQLstring = "SELECT vat_Id, vat_Nazwa, vat_Stawka, vat_Symbol FROM sl_StawkaVAT WHERE vat_CzyWidoczna=1";
            RS.CursorLocation = CursorLocationEnum.adUseClient;
            RS.Open(SQLstring, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);

            while (!RS.EOF)
            {
                int id = (int)RS.Fields["vat_Id"].Value;
                string nazwa = RS.Fields["vat_Nazwa"].Value.ToString();
                decimal stawka = (decimal)RS.Fields["vat_Stawka"].Value;
                string symbol = RS.Fields["vat_Symbol"].Value.ToString();
                StawkaVAT vat = new StawkaVAT(id, nazwa, stawka, symbol);
                stawki.Add(vat);
                RS.MoveNext();
            }
            RS.Close();

            return stawki;
        }

        /// <summary>
        /// Copies cell values of columns 1..kolKoniec from rowZrodlowy into each row below it, up
        /// to rowOstatni. Example: source row 5, last row 7, kolKoniec 3 fills six cells in rows 6
        /// and 7. If rowOstatni is not above rowZrodlowy, nothing is copied. Only values are
        /// copied, not styles.
        /// </summary>
        private void KopiujWierszDaneDokumentu(ExcelWorksheet sheet, int kolKoniec, int rowZrodlowy, int rowOstatni)
        {
            for (int row = rowZrodlowy + 1; row <= rowOstatni; row++)
            {
                for (int col = 1; col <= kolKoniec; col++)
                {
                    sheet.Cells[row, col].Value = sheet.Cells[rowZrodlowy, col].Value;
                }
            }
        }
        /// <summary>
        /// Reads one address-history row into AddressData. An id of zero or less returns an empty
        /// object without any query.
        /// </summary>
        private AddressData PobierzAdresDostawy(int idAdrh)
        {
            AddressData adres = new AddressData();

            if (idAdrh > 0)
            {

                Recordset RS = new Recordset();
                string SQLstring = "SELECT adrh_Nazwa, adrh_Telefon, adrh_Ulica, adrh_NrDomu, adrh_NrLokalu, adrh_Kod, adrh_Miejscowosc, adrh_IdPanstwo, adrh_NIP FROM adr_Historia WHERE adrh_Id = " + idAdrh.ToString();
                RS.CursorLocation = CursorLocationEnum.adUseClient;
                RS.Open(SQLstring, subConn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);

                // The loop body runs at most once, because both exits break. Only the first
                // matching row is used.
                while (!RS.EOF)
                {
                    adres.CompanyName = RS.Fields["adrh_Nazwa"].Value?.ToString();
                    adres.Street = RS.Fields["adrh_Ulica"].Value?.ToString();
                    var nrdomu = RS.Fields["adrh_NrDomu"].Value?.ToString();
                    var nrlokalu = RS.Fields["adrh_NrLokalu"].Value?.ToString();
                    // House and flat are joined as in PobierzKh_PreKlient but kept in
                    // StreetNumber, separate from Street. Example: "7" and "2" give "7/2".
                    adres.StreetNumber = string.IsNullOrWhiteSpace(nrlokalu) ? nrdomu : nrdomu + "/" + nrlokalu;
                    adres.PostCode = RS.Fields["adrh_Kod"].Value?.ToString();
                    adres.City = RS.Fields["adrh_Miejscowosc"].Value?.ToString();
                    adres.TaxID = RS.Fields["adrh_NIP"].Value?.ToString();
                    adres.Phone = RS.Fields["adrh_Telefon"].Value?.ToString();

                    // A value that is not an int, such as a database NULL, gives null. The loop
                    // then breaks with Country left unset.
                    int? idPanstwo = RS.Fields["adrh_IdPanstwo"].Value as int?;
                    if (idPanstwo == null) break;

                    adres.Country = ZnajdzPanstwo(idPanstwo.Value);

                    break;
                }
                RS.Close();

            }

            return adres;
        }

    }
}
