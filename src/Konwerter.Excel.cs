/*
 * Exports one trade document into a single-sheet Excel package. Every position gets its own row,
 * and the document-level data fills the leading columns of that row. The header row is written
 * first. Row 2 then receives type, dates, numbers, payment, seller, buyer, delivery address and
 * totals, and the position loop fills the trailing columns. For each later row, the loop hands
 * KopiujWierszDaneDokumentu row 2 as the source for the leading columns. Lookups rely on fields
 * shared across the partial class: worker for logging and cancellation, and formyPlatnosci,
 * stawkiVat and mojaFirma. The package goes back unsaved in a KonwerterResult, together with the
 * final column and row cursors.
 */
using ApiNexoDodatki;
using erpLinker_EDI_XML;
using ZenleZa;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Linq;

namespace zensatia
{
    public partial class Konwerter
    {
        #region "Wysyłanie dokumentów jeden Excel..."

        /// <summary>
        /// The open ExcelPackage is returned to the caller. Failures reading the document, seller,
        /// buyer or delivery data are rethrown as a plain Exception whose message is a section
        /// prefix plus the original message. Barcode and VAT lookup failures are only logged, and
        /// the export goes on.
        /// </summary>
        public KonwerterResult Pobierz_Jeden_Excel(SuDokument suDok)
        {
            worker?.ReportProgress(0, new WiadomoscLoga("Eksport dokumentu do 1 Excel [" + suDok.NumerPelny + "]", ERodzajInfo.Sukces));
            OfficeOpenXml.ExcelPackage excelPackage = new OfficeOpenXml.ExcelPackage();
            excelPackage.Workbook.Worksheets.Add("Arkusz 1");
            OfficeOpenXml.ExcelWorksheet excelWorksheet = excelPackage.Workbook.Worksheets[1];
            excelWorksheet.Name = "Arkusz 1";
            // wiersz and kolumna form the write cursor, and each kolumna++ inside an indexer moves
            // to the next cell. The order of these header lines therefore fixes the column layout,
            // and the data row below must be written in exactly the same order.
            int wiersz = 1;
            int kolumna = 1;
            //Nagłówki dodatkowe - nagłówki dokumentu handlowego
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Typ";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Data wystawienia";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Data magazynowa";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Numer";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Numer zewnętrzny";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Waluta";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Płatność";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Termin płatności";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Uwagi";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "JPK";

            // Columns 11 to 20 hold the seller block, filled field by field in the same order in
            // the seller region below.
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Sprzedawca-Symbol";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Sprzedawca-Nazwa";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Sprzedawca-NIP";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Sprzedawca-Ulica";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Sprzedawca-Ulica 2";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Sprzedawca-Kod pocztowy";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Sprzedawca-Miejscowość";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Sprzedawca-Państwo";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Sprzedawca-Email";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Sprzedawca-Telefon";

            // Columns 21 to 30 hold the buyer block, with the same ten fields as the seller.
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Kupujący-Symbol";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Kupujący-Nazwa";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Kupujący-NIP";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Kupujący-Ulica";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Kupujący-Ulica 2";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Kupujący-Kod pocztowy";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Kupujący-Miejscowość";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Kupujący-Państwo";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Kupujący-Email";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Kupujący-Telefon";

            // Columns 31 to 39 hold the delivery address: nine fields, without a Symbol column.
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Dostawa-Nazwa";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Dostawa-NIP";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Dostawa-Ulica";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Dostawa-Ulica 2";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Dostawa-Kod pocztowy";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Dostawa-Miejscowość";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Dostawa-Państwo";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Dostawa-Email";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Dostawa-Telefon";

            // Columns 40 to 43 hold the document totals and the export time; column 43 is the last
            // document-level column.
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Wartość netto";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Wartość VAT";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Wartość brutto";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Data eksportu";

            //Pozycje z dokumentu handlowego
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Symbol";
            // Position columns run from 44 (Symbol) to 55 (Wartość brutto), twelve in all.
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Kod kreskowy";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Nazwa";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Opis kartoteki";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Opis pozycji";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Ilość";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Jm";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Stawka VAT";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Cena netto";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Cena brutto";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Wartość netto";
            excelWorksheet.Cells[wiersz, kolumna++].Value = "Wartość brutto";
            // After the header row, wiersz is 2: the row that carries the document data and also
            // the first position.
            wiersz++;

            kolumna = 1;
            #region "pobranie danych dokumentu z programu Subiekt"
            // When ZnajdzTyp returns null, the first cell falls back to "--". The seller and buyer
            // regions below read KhNaDokumencie without a null check, so a null type surfaces
            // there as the seller error.
            TypyDokumentow typyDokumentow = TypyDokumentow.ZnajdzTyp(suDok.Typ);
            try
            {
                excelWorksheet.Cells[wiersz, kolumna++].Value = (typyDokumentow?.Typ)?.ToString() ?? "--";
                // Each pair of date lines shares one column. The first line writes without
                // advancing; the second overwrites the same cell and advances. Column 2 therefore
                // holds DataWystawienia and keeps DataSprzedazy only when the second read throws.
                // Because kolumna++ sits in the indexer, it runs before ToString, so the cursor
                // moves on even if the value fails.
                try { excelWorksheet.Cells[wiersz, kolumna].Value = suDok.DataSprzedazy.ToString("yyyy-MM-dd"); } catch { }
                try { excelWorksheet.Cells[wiersz, kolumna++].Value = suDok.DataWystawienia.ToString("yyyy-MM-dd"); } catch { }
                try { excelWorksheet.Cells[wiersz, kolumna].Value = suDok.DataMagazynowa.ToString("yyyy-MM-dd"); } catch { }
                try { excelWorksheet.Cells[wiersz, kolumna++].Value = suDok.DataZakonczeniaDostawy.ToString("yyyy-MM-dd"); } catch { }
                excelWorksheet.Cells[wiersz, kolumna++].Value = suDok.NumerPelny;
                excelWorksheet.Cells[wiersz, kolumna++].Value = suDok.NumerOryginalny;
                excelWorksheet.Cells[wiersz, kolumna++].Value = suDok.WalutaSymbol;
                try
                {
                    // The payment name comes from the first positive amount, checked in the order
                    // card, credit, installments, transfer. Card, credit and installments use the
                    // name of the formyPlatnosci entry matching their ID, and keep "Gotówka" if no
                    // entry matches. Example: card 0 and credit 200 with PlatnoscKredytId 5 gives
                    // the name of form 5.
                    string platnosc = "Gotówka";
                    if (System.DBNull.Value.Equals(suDok.PlatnoscKartaKwota) == false && suDok.PlatnoscKartaKwota > 0)
                    {
                        FormaPlatnosci formaPlatnosci = formyPlatnosci.FirstOrDefault(x => x.ID == suDok.PlatnoscKartaId);
                        if (formaPlatnosci != null)
                        {
                            platnosc = formaPlatnosci.Nazwa;
                        }
                    }
                    else if (System.DBNull.Value.Equals(suDok.PlatnoscKredytKwota) == false && suDok.PlatnoscKredytKwota > 0)
                    {
                        FormaPlatnosci formaPlatnosci = formyPlatnosci.FirstOrDefault(x => x.ID == suDok.PlatnoscKredytId);
                        if (formaPlatnosci != null)
                        {
                            platnosc = formaPlatnosci.Nazwa;
                        }
                    }
                    else if (System.DBNull.Value.Equals(suDok.PlatnoscRatyKwota) == false && suDok.PlatnoscRatyKwota > 0)
                    {
                        FormaPlatnosci formaPlatnosci = formyPlatnosci.FirstOrDefault(x => x.ID == suDok.PlatnoscRatyId);
                        if (formaPlatnosci != null)
                        {
                            platnosc = formaPlatnosci.Nazwa;
                        }
                    }
                    else if (System.DBNull.Value.Equals(suDok.PlatnoscPrzelewKwota) == false && suDok.PlatnoscPrzelewKwota > 0)
                    {
                        platnosc = "Przelew";
                    }
                    // The payment cell is column 7. It is written, and the cursor advanced, only
                    // when the selection above runs without throwing.
                    excelWorksheet.Cells[wiersz, kolumna++].Value = platnosc;
                }
                catch { }
                // Column 8 is either filled with the credit due date or skipped by hand, so Uwagi
                // lands in column 9 in both cases.
                if (System.DBNull.Value.Equals(suDok.PlatnoscKredytTermin) == false)
                {
                    try { excelWorksheet.Cells[wiersz, kolumna++].Value = suDok.PlatnoscKredytTermin.ToString(); } catch { }
                }
                else
                {
                    kolumna++;
                }
                excelWorksheet.Cells[wiersz, kolumna++].Value = suDok.Uwagi;
                // Column 10 (JPK) is written as an empty string.
                excelWorksheet.Cells[wiersz, kolumna++].Value = "";
            }
            catch (Exception ex)
            {
                throw new Exception("Błąd podczas wczytywania danych dokumentu z Subiekta: " + ex.Message);
            }
            #endregion
            #region "Dane sprzedawcy"
            try
            {
                // The seller columns are always written. When neither branch below applies, or
                // KontrahentId is DBNull, the default-constructed AddressDataExt is written as it
                // stands.
                AddressDataExt ex = new AddressDataExt();
                // KhNaDokumencie tells which side the document's contractor is on. For
                // Sprzedajacy, the contractor fills these seller columns and mojaFirma fills the
                // buyer columns; for Kupujacy the roles swap. Any other value leaves both blocks
                // at their defaults.
                if (typyDokumentow.KhNaDokumencie == EKhNaDokumencie.Sprzedajacy)
                {
                    if (System.DBNull.Value.Equals(suDok.KontrahentId) == false)
                    {
                        ex = PobierzKh(suDok.KontrahentId);
                    }
                }
                else if (typyDokumentow.KhNaDokumencie == EKhNaDokumencie.Kupujacy)
                {
                    ex = new AddressDataExt(mojaFirma);
                }
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.Symbol;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.CompanyName;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.TaxID;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.Street;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.StreetNumber;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.PostCode;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.City;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.Country;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.Email;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.Phone;
            }
            catch (Exception ex) { throw new Exception("Błąd podczas wczytywania danych sprzedawcy z Subiekta: " + ex.Message); }
            #endregion
            #region "Dane kupującego"
            try
            {
                // This is the mirror of the seller block: the contractor goes here for Kupujacy,
                // and mojaFirma for Sprzedajacy.
                AddressDataExt ex = new AddressDataExt();
                if (typyDokumentow.KhNaDokumencie == EKhNaDokumencie.Kupujacy)
                {
                    if (System.DBNull.Value.Equals(suDok.KontrahentId) == false)
                    {
                        ex = PobierzKh(suDok.KontrahentId);
                    }
                }
                else if (typyDokumentow.KhNaDokumencie == EKhNaDokumencie.Sprzedajacy)
                {
                    ex = new AddressDataExt(mojaFirma);
                }
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.Symbol;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.CompanyName;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.TaxID;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.Street;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.StreetNumber;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.PostCode;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.City;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.Country;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.Email;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.Phone;
            }
            catch (Exception ex) { throw new Exception("Błąd podczas wczytywania danych kupującego z Subiekta: " + ex.Message); }
            #endregion
            #region "Dane do wysyłki"
            try
            {
                // A delivery address is used only when AdresDostawyId is set and
                // PobierzIdhAdresuDostawy returns a positive id for the document's Identyfikator.
                // Otherwise the default AddressData fills columns 31 to 39. StreetNumber goes into
                // the Ulica 2 column.
                AddressData ex = new AddressData();
                if (System.DBNull.Value.Equals(suDok.AdresDostawyId) == false)
                {
                    int id = PobierzIdhAdresuDostawy(suDok.Identyfikator);
                    if (id > 0)
                    {
                        ex = PobierzAdresDostawy(id);
                    }
                }
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.CompanyName;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.TaxID;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.Street;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.StreetNumber;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.PostCode;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.City;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.Country;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.Email;
                excelWorksheet.Cells[wiersz, kolumna++].Value = ex.Phone;
            }
            catch (Exception ex) { throw new Exception("Błąd podczas wczytywania danych dostawy z Subiekta: " + ex.Message); }
            #endregion
            excelWorksheet.Cells[wiersz, kolumna++].Value = suDok.WartoscNetto;
            excelWorksheet.Cells[wiersz, kolumna++].Value = suDok.WartoscVat;
            excelWorksheet.Cells[wiersz, kolumna++].Value = suDok.WartoscBrutto;
            // The export time is formatted with DateTime.ToString(), so its format follows the
            // current culture.
            excelWorksheet.Cells[wiersz, kolumna++].Value = DateTime.Now.ToString();

            SuPozycje pozycje = suDok.Pozycje;
            SuPozycja poz = null;
            // kolHeader records the first position column (44) and wierszNaglowka the document row
            // (2). Each pass resets kolumna to 44 and writes the position into the current row.
            int kolHeader = kolumna;
            int wierszNaglowka = wiersz;
            // SuPozycje is indexed from 1 to Liczba inclusive. A cancellation request breaks out
            // of the loop, and the rows written so far are still returned.
            for (int i = 1; i <= pozycje.Liczba; i++)
            {
                if (worker?.CancellationPending ?? false)
                    break;

                kolumna = kolHeader;
                // The first position shares row 2 with the document data. From the second position
                // on, the helper receives column 43 as the last document column and row 2 as the
                // source, together with the current row.
                if (wiersz > wierszNaglowka)
                {
                    KopiujWierszDaneDokumentu(excelWorksheet, kolHeader - 1, wierszNaglowka, wiersz);
                }
                poz = pozycje[i];
                excelWorksheet.Cells[wiersz, kolumna++].Value = poz.TowarSymbol;
                // A DBNull TowarId writes an empty barcode. A lookup failure is logged, and the
                // finally still advances kolumna, so the remaining position columns stay aligned.
                try
                {
                    if (System.DBNull.Value.Equals(poz.TowarId) == false)
                    {
                        excelWorksheet.Cells[wiersz, kolumna].Value = PobierzPodstawowyKodKreskowy(poz.TowarId);
                    }
                    else
                    {
                        excelWorksheet.Cells[wiersz, kolumna].Value = "";
                    }
                }
                catch (Exception ex)
                {
                    worker?.ReportProgress(0, new WiadomoscLoga("Błąd podczas odczytywania kodu kreskowego kartoteki \"" + poz.TowarSymbol + "\": " + ex.Message, ERodzajInfo.Blad));
                }
                finally
                {
                    kolumna++;
                }
                excelWorksheet.Cells[wiersz, kolumna++].Value = poz.TowarNazwa;
                excelWorksheet.Cells[wiersz, kolumna++].Value = poz.TowarOpis;
                excelWorksheet.Cells[wiersz, kolumna++].Value = poz.Opis;
                excelWorksheet.Cells[wiersz, kolumna++].Value = poz.IloscJm;
                excelWorksheet.Cells[wiersz, kolumna++].Value = poz.Jm;
                try
                {
                    // A VAT ID with no match in stawkiVat is thrown only to reach the same logging
                    // path. The cell stays unset, and the finally still advances the cursor.
                    if (System.DBNull.Value.Equals(poz.VatId) == true)
                    {
                        excelWorksheet.Cells[wiersz, kolumna].Value = "";
                    }
                    else
                    {
                        var vat = stawkiVat.FirstOrDefault(x => x.ID == poz.VatId);
                        if (vat != null)
                        {
                            excelWorksheet.Cells[wiersz, kolumna].Value = vat.Symbol;
                        }
                        else throw new Exception("Nie znaleziono stawi VAT o ID=" + poz.VatId);
                    }
                }
                catch (Exception ex)
                {
                    worker?.ReportProgress(0, new WiadomoscLoga("Błąd podczas pobierania symbolu stawki VAT pozycji \"" + poz.TowarSymbol + "\": " + ex.Message, ERodzajInfo.Blad));
                }
                finally
                {
                    kolumna++;
                }
                excelWorksheet.Cells[wiersz, kolumna++].Value = poz.CenaNettoPoRabacie;
                excelWorksheet.Cells[wiersz, kolumna++].Value = poz.CenaBruttoPoRabacie;
                excelWorksheet.Cells[wiersz, kolumna++].Value = poz.WartoscNettoPoRabacie;
                excelWorksheet.Cells[wiersz, kolumna++].Value = poz.WartoscBruttoPoRabacie;

                wiersz++;
            }

            // Columns and Rows point one past the last written cell. With three positions, rows 2
            // to 4 are filled, so Rows is 5 and Columns is 56. With no positions, the cursors stay
            // at Rows 2 and Columns 44.
            return new KonwerterResult()
            {
                Excel = excelPackage,
                Columns = kolumna,
                Rows = wiersz,
            };
        }
        #endregion

    }
}
