/*
 * Turns a list of document IDs into one erpLinker EDI XML document set. Each ID is loaded through
 * dokManager, mapped to an EDocument with dates, payment, seller, buyer, delivery address, totals
 * and items, and appended; any exception in that mapping is logged through worker, and the
 * document is left out while the loop goes on. Lookups use the class's shared formyPlatnosci,
 * stawkiVat and mojaFirma, and the demo flag limits the export. With worker null nothing is logged
 * and cancellation is never seen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace zensatia
{
    public partial class Konwerter
    {
        public erpLinker_EDI_XML.ErpLinkerDocuments Pobierz_Wiele_ErpLinkerXML(List<int> ids)
        {
            erpLinker_EDI_XML.ErpLinkerDocuments dokumentxml = new erpLinker_EDI_XML.ErpLinkerDocuments { };
            // Declared outside the loop so finally can close it; if Wczytaj throws, suDok still
            // holds the previous document, and Zamknij is called on that one again inside its try.
            ZenleZa.SuDokument suDok = null;
            ZenleZa.SuPozycje suPoz = null;
            ZenleZa.SuPozycja poz = null;

            worker?.ReportProgress(0, new WiadomoscLoga("Przygotowywanie pliku erpLinker EDI XML", ERodzajInfo.Sukces));

            for (int d = 0; d < ids.Count; d++)
            {
                // Cancellation stops before the next document; those already built are still
                // returned.
                if (worker?.CancellationPending ?? false) break;
                // Log label used until the document loads, e.g. "ID=17".
                string numer = "ID=" + ids[d];
                // Percent done after this document, truncated: with 3 IDs it gives 33, 66 and 100.
                int nr = Decimal.ToInt32((Decimal.Divide(d + 1, ids.Count)) * 100);
                try
                {
                    suDok = dokManager.Wczytaj(ids[d]);
                    numer = suDok.NumerPelny;

                    // Demo exports only d = 0, 1 and 2; later documents are loaded, logged as
                    // skipped and closed, but not added.
                    if (demo && d > 2)
                    {
                        worker?.ReportProgress(nr, new WiadomoscLoga("DEMO - Pominięto eksport dokumentu [" + numer + "]", ERodzajInfo.Sukces));
                    }
                    else
                    {
                        worker?.ReportProgress(nr, new WiadomoscLoga("Eksport dokumentu [" + numer + "]", ERodzajInfo.Sukces));
                        var tDocument = TypyDokumentow.ZnajdzTyp(suDok.Typ);

                        erpLinker_EDI_XML.EDocument dokument = new erpLinker_EDI_XML.EDocument();

                        // Dates are tried in order, so a successful later read wins:
                        // DataWystawienia over DataSprzedazy, DataZakonczeniaDostawy over
                        // DataMagazynowa; a read that throws keeps the earlier value.
                        try { dokument.CreationDateField = suDok.DataSprzedazy; } catch (Exception) { }
                        try { dokument.CreationDateField = suDok.DataWystawienia; } catch (Exception) { }
                        try { dokument.DeliveryDateField = suDok.DataMagazynowa; } catch { }
                        try { dokument.DeliveryDateField = suDok.DataZakonczeniaDostawy; } catch { }

                        dokument.Currency = suDok.WalutaSymbol;
                        dokument.Description = suDok.Uwagi;
                        dokument.Number = suDok.Numer;
                        dokument.NumberExternal = suDok.NumerOryginalny;
                        dokument.NumberFull = suDok.NumerPelny;

                        dokument.Type = TypyDokumentow.ZnajdzTyp_erpLinker(suDok.Typ);

                        if (tDocument.MaPlatnosc())
                        {
                            // Any exception here is swallowed, leaving PaymentTypeName unset with
                            // no log entry.
                            try
                            {
                                // The first positive amount in the order card, credit,
                                // installments, transfer picks the name: card 0 and credit 50
                                // gives the credit form's name; an ID missing from formyPlatnosci
                                // keeps "Gotówka".
                                string pPlatnosci = "Gotówka";
                                if ((System.DBNull.Value.Equals(suDok.PlatnoscKartaKwota) == false) && (suDok.PlatnoscKartaKwota > 0))
                                {
                                    FormaPlatnosci pp = formyPlatnosci.FirstOrDefault(x => x.ID == suDok.PlatnoscKartaId);
                                    if (pp != null) pPlatnosci = pp.Nazwa;
                                }
                                else if ((System.DBNull.Value.Equals(suDok.PlatnoscKredytKwota) == false) && (suDok.PlatnoscKredytKwota > 0))
                                {
                                    FormaPlatnosci pp = formyPlatnosci.FirstOrDefault(x => x.ID == suDok.PlatnoscKredytId);
                                    if (pp != null) pPlatnosci = pp.Nazwa;
                                }
                                else if ((System.DBNull.Value.Equals(suDok.PlatnoscRatyKwota) == false) && (suDok.PlatnoscRatyKwota > 0))
                                {
                                    FormaPlatnosci pp = formyPlatnosci.FirstOrDefault(x => x.ID == suDok.PlatnoscRatyId);
                                    if (pp != null) pPlatnosci = pp.Nazwa;
                                }
                                else if ((System.DBNull.Value.Equals(suDok.PlatnoscPrzelewKwota) == false) && (suDok.PlatnoscPrzelewKwota > 0))
                                {
                                    pPlatnosci = "Przelew";
                                }

                                dokument.PaymentTypeName = pPlatnosci;
                            }
                            catch
                            {

                            }

                            // Taken whenever the credit term isn't DBNull, even when the credit
                            // amount is zero.
                            if (System.DBNull.Value.Equals(suDok.PlatnoscKredytTermin) == false)
                            {
                                try { dokument.PaymentDueDateField = suDok.PlatnoscKredytTermin; } catch { }
                            }
                        }

                        try
                        {
                            // Starts empty, so for Brak, or Sprzedajacy without KontrahentId,
                            // Seller carries no data.
                            AddressDataExt sprzedawca = new AddressDataExt();
                            if ((tDocument.KhNaDokumencie == EKhNaDokumencie.Sprzedajacy) && (System.DBNull.Value.Equals(suDok.KontrahentId) == false))
                            {
                                sprzedawca = PobierzKh(suDok.KontrahentId);
                            }
                            else if (tDocument.KhNaDokumencie == EKhNaDokumencie.Kupujacy)
                            {
                                // The own company takes the role opposite the contractor.
                                sprzedawca = new AddressDataExt(mojaFirma);
                            }
                            dokument.Seller = sprzedawca.GetAsAddressData();
                        }
                        catch (Exception ex)
                        {
                            // The wrapped message reaches the outer catch, which logs it and
                            // leaves the document out.
                            throw new Exception("Błąd podczas wczytywania danych sprzedawcy z Subiekta: " + ex.Message);
                        }

                        try
                        {
                            AddressDataExt nabywca = new AddressDataExt();
                            if ((tDocument.KhNaDokumencie == EKhNaDokumencie.Kupujacy) && (System.DBNull.Value.Equals(suDok.KontrahentId) == false))
                            {
                                nabywca = PobierzKh(suDok.KontrahentId);
                            }
                            else if (tDocument.KhNaDokumencie == EKhNaDokumencie.Sprzedajacy)
                            {
                                nabywca = new AddressDataExt(mojaFirma);
                            }
                            dokument.Buyer = nabywca.GetAsAddressData();
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Błąd podczas wczytywania danych kupującego z Subiekta: " + ex.Message);
                        }

                        try
                        {
                            // Default when no delivery address applies: an empty AddressData
                            // rather than null.
                            erpLinker_EDI_XML.AddressData adrDostawy = new erpLinker_EDI_XML.AddressData();

                            if (!System.DBNull.Value.Equals(suDok.AdresDostawyId))
                            {
                                // The lookup uses the document's Identyfikator, not
                                // AdresDostawyId; a result of 0 or less keeps the empty address.
                                var adrDostId = PobierzIdhAdresuDostawy(suDok.Identyfikator);
                                if (adrDostId > 0)
                                {
                                    adrDostawy = PobierzAdresDostawy(adrDostId);
                                }
                            }

                            dokument.DeliveryAddress = adrDostawy;
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Błąd podczas wczytywania danych dostawy z Subiekta: " + ex.Message);
                        }

                        // Totals are copied from the document, not summed from the exported items.
                        dokument.Summary.Subtotal = suDok.WartoscNetto;
                        dokument.Summary.Tax = suDok.WartoscVat;
                        dokument.Summary.TotalWithTax = suDok.WartoscBrutto;

                        suPoz = suDok.Pozycje;
                        // Items are indexed from 1 to Liczba inclusive.
                        for (int p = 1; p <= suPoz.Liczba; p++)
                        {
                            // Breaking here still adds the document with the items built so far;
                            // the outer loop then stops at its own check.
                            if (worker?.CancellationPending ?? false) break;

                            poz = suPoz[p];
                            // Starts as the index so an error before Lp and TowarSymbol are read
                            // still names the item.
                            string sPoz = p.ToString();

                            try
                            {
                                sPoz = poz.Lp + ". " + poz.TowarSymbol;

                                erpLinker_EDI_XML.DocumentItem ePoz = new erpLinker_EDI_XML.DocumentItem
                                {
                                    Amount = poz.WartoscNettoPoRabacie,
                                    AmountWithTax = poz.WartoscBruttoPoRabacie,
                                    Name = poz.TowarNazwa,
                                    Quantity = poz.IloscJm,
                                    SKU = poz.TowarSymbol,
                                    PKWiU = poz.TowarPKWiU,
                                    UnitOfMeasure = poz.Jm,
                                    UnitPrice = poz.CenaNettoPrzedRabatem,
                                    UnitPriceAfterDiscount = poz.CenaNettoPoRabacie
                                };
                                // Optional fields: a read that throws leaves them unset and logs
                                // nothing.
                                try { ePoz.CodeCN = poz.TowarKodCN; } catch { }
                                try { ePoz.Description = poz.Opis; } catch { }

                                try
                                {
                                    // A DBNull VatId gives no tax code; an ID missing from
                                    // stawkiVat is logged as an error, but the item is still
                                    // exported without a code.
                                    if (System.DBNull.Value.Equals(poz.VatId))
                                    {
                                        ePoz.TaxCode = null;
                                    }
                                    else
                                    {
                                        StawkaVAT stawkaVAT = stawkiVat.FirstOrDefault(x => x.ID == poz.VatId);
                                        if (stawkaVAT != null)
                                            ePoz.TaxCode = stawkaVAT.Symbol;
                                        else throw new Exception("Nie znaleziono stawi VAT o ID=" + poz.VatId);
                                    }
                                }
                                catch(Exception ex)
                                {
                                    worker?.ReportProgress(0, new WiadomoscLoga("Błąd podczas pobierania symbolu stawki VAT: " + ex.Message, ERodzajInfo.Blad));
                                }

                                try {
                                    // The barcode is fetched only for items linked to a product; a
                                    // failure is logged and the item goes on without EAN.
                                    if (System.DBNull.Value.Equals(poz.TowarId) == false)
                                    {
                                        ePoz.EAN = PobierzPodstawowyKodKreskowy(poz.TowarId);
                                    }
                                } catch (Exception ex){
                                    worker?.ReportProgress(0, new WiadomoscLoga("Błąd podczas odczytywania kodu kreskowego kartoteki: " + ex.Message, ERodzajInfo.Blad));
                                }

                                // Compared as text: "1", "4" and "8" map to Commodity, "2" and
                                // "16" to Service; any other value, or null, leaves Type at its
                                // default.
                                string pozRodzaj = poz.TowarRodzaj?.ToString();
                                if (pozRodzaj == "1") ePoz.Type = erpLinker_EDI_XML.EDocumentItemType.Commodity;
                                else if (pozRodzaj == "2") ePoz.Type = erpLinker_EDI_XML.EDocumentItemType.Service;
                                else if (pozRodzaj == "4") ePoz.Type = erpLinker_EDI_XML.EDocumentItemType.Commodity;
                                else if (pozRodzaj == "8") ePoz.Type = erpLinker_EDI_XML.EDocumentItemType.Commodity;
                                else if (pozRodzaj == "16") ePoz.Type = erpLinker_EDI_XML.EDocumentItemType.Service;

                                dokument.Items.Add(ePoz);
                            }
                            catch (Exception ex)
                            {
                                // Any other item failure drops the whole document, since the
                                // exception skips the Add below and reaches the outer catch.
                                throw new Exception("Błąd podczas eksportu pozycji [" + sPoz + "]:" + ex.Message);
                            }
                        }

                        // Reached only when no exception escaped the header and item mapping.
                        dokumentxml.Documents.Add(dokument);
                    }
                }
                catch (Exception e)
                {
                    // Logged at this document's percent; finally still closes the document before
                    // continue moves on.
                    worker?.ReportProgress(nr, new WiadomoscLoga("Błąd podczas eksportu [" + numer + "]: " + e.Message, ERodzajInfo.Blad));
                    continue;
                }
                finally
                {
                    try
                    {
                        // Runs for every ID, including skipped demo documents; close failures are
                        // ignored.
                        suDok.Zamknij();
                    }
                    catch (Exception)
                    {

                    }
                }
            }

            // May hold fewer documents than ids: demo-skipped, failed and cancelled ones are
            // absent.
            return dokumentxml;
        }
    }

    
}
