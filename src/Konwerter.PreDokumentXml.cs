/*
 * Converts one trade document into a PreDokument for XML export. It fills header fields, payment,
 * client and delivery address, VAT transaction kind and totals, then every position with its VAT
 * rate and product. Most optional header fields are read in their own try blocks, whose failures
 * are ignored. Failures in the client, delivery address, VAT transaction kind or any position
 * abort the export with a prefixed message. It shares formyPlatnosci, stawkiVat,
 * kategorieDokumentow and worker with the other Konwerter parts, and relies on
 * PobierzKh_PreKlient, PobierzTw and the delivery address helpers for nested data.
 */
using zenrilor.PreEncjeERP;
using erpLinker_EDI_XML;
using ZenleZa;
using Microsoft.Win32;
using System;
using System.Data.Odbc;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Runtime.Versioning;
using System.Security.Policy;

namespace zensatia
{
    public partial class Konwerter
    {
        /// <summary>
        /// Returns the filled PreDokument. When the worker requests cancellation, it returns a
        /// document holding only the positions read so far.
        /// </summary>
        public PreDokument Pobierz_Jeden_PreDokumentXML(SuDokument suDok)
        {
            try
            {
                worker?.ReportProgress(0, new WiadomoscLoga($"Eksport dokumentu 1 XML [{suDok.NumerPelny}]", ERodzajInfo.Sukces));
                PreDokument dokument = new PreDokument();
                TypyDokumentow typyDokumentow = TypyDokumentow.ZnajdzTyp(suDok.Typ);
                #region Pobieranie danych dokumentu
                try
                {
                    // DataUtworzenia is written twice: DataWystawienia overwrites DataSprzedazy,
                    // so the sale date remains only when reading the issue date throws.
                    // DataDostawy below follows the same pattern, with DataZakonczeniaDostawy
                    // taking precedence over DataMagazynowa.
                    dokument.DataUtworzenia = suDok.DataSprzedazy;
                }
                catch (Exception) { }
                try
                {
                    dokument.DataUtworzenia = suDok.DataWystawienia;
                }
                catch (Exception) { }
                try
                {
                    dokument.DataDostawy = suDok.DataMagazynowa;
                }
                catch (Exception) { }
                try
                {
                    dokument.DataDostawy = suDok.DataZakonczeniaDostawy;
                }
                catch (Exception) { }
                try
                {
                    // Symbol and rate share one try block, so a failure reading the symbol also
                    // leaves WalutaKurs unset.
                    dokument.Waluta = suDok.WalutaSymbol;
                    dokument.WalutaKurs = suDok.WalutaKurs;
                }
                catch (Exception) { }
                try
                {
                    dokument.Podtytul = suDok.Podtytul;
                }
                catch (Exception) { }
                try
                {
                    dokument.PodzielonaPlatnosc = suDok.PodzielonaPlatnosc;
                }
                catch (Exception) {}
                try
                {
                    dokument.MetodaKasowa = suDok.MetodaKasowa;
                }
                catch (Exception) { }
                try
                {
                    dokument.LiczonyOdNetto = suDok.LiczonyOdCenNetto;
                }
                catch (Exception) { }
                try
                {
                    // The category name is looked up in kategorieDokumentow by KategoriaId; with
                    // no match, Kategoria keeps its previous value.
                    var kategoria = kategorieDokumentow.Where(k => k.ID == suDok.KategoriaId).FirstOrDefault();
                    if (kategoria != null)
                        dokument.Kategoria = kategoria.Nazwa;
                }
                catch (Exception) { }
                dokument.Uwagi = suDok.Uwagi;
                dokument.Numer = suDok.Numer;
                try
                {
                    dokument.NumerZewnetrzny = suDok.DoDokumentuNumerPelny;
                }
                catch (Exception) { }
                dokument.NumerPelny = suDok.NumerPelny;
                // Value on the nullable result throws for a type without a PreEncje mapping. That
                // exception is not caught locally and leaves through the outer catch.
                dokument.TypDokumentu = TypyDokumentow.ZnajdzTyp_PreEncje(suDok.Typ).Value;
                // idPlatnosci stays -1 unless a card, credit or installment branch is chosen; a
                // positive value then selects a named entry from formyPlatnosci.
                int idPlatnosci = -1;
                // Payment fields are filled only for document types whose MaPlatnosc returns true.
                if (typyDokumentow.MaPlatnosc())
                {
                    try
                    {
                        // The checks run in the order cash, transfer, card, credit, installments,
                        // and the first match wins. Cash and transfer set fixed names and leave
                        // idPlatnosci at -1.
                        if (!DBNull.Value.Equals(suDok.PlatnoscGotowkaKwota) && suDok.PlatnoscGotowkaKwota > 0)
                        {
                            dokument.RodzajPlatnosci = "Gotówka";
                        }
                        else if (!DBNull.Value.Equals(suDok.PlatnoscPrzelewKwota) && suDok.PlatnoscPrzelewKwota > 0)
                        {
                            dokument.RodzajPlatnosci = "Przelew";
                        }
                        else if (!DBNull.Value.Equals(suDok.PlatnoscKartaId) && suDok.PlatnoscKartaKwota > 0)
                        {
                            idPlatnosci = suDok.PlatnoscKartaId;
                        }
                        else if (!DBNull.Value.Equals(suDok.PlatnoscKredytId) && suDok.PlatnoscKredytKwota > 0)
                        {
                            idPlatnosci = suDok.PlatnoscKredytId;
                        }
                        else if (!DBNull.Value.Equals(suDok.PlatnoscRatyId) && suDok.PlatnoscRatyKwota > 0)
                        {
                            idPlatnosci = suDok.PlatnoscRatyId;
                        }
                        // Example: a card amount of 50 with PlatnoscKartaId 3 looks up form 3 with
                        // First, which throws when no entry has that ID. The outer catch then
                        // swallows the exception, leaving RodzajPlatnosci and TerminPlatnosci
                        // unset.
                        if (idPlatnosci > 0)
                        {
                            var platnosc = formyPlatnosci.Where(f => f.ID == idPlatnosci).First();
                            dokument.RodzajPlatnosci = platnosc.Nazwa;
                            dokument.TerminPlatnosci = suDok.PlatnoscKredytTermin;
                        }
                        else
                        {
                            try
                            {
                                // This branch is reached for cash, transfer, no payment, or a
                                // chosen ID that is not positive. The due date is copied
                                // regardless. The fallback checks test amounts only, so a document
                                // with both cash and card amounts ends up as "Karta", replacing
                                // "Gotówka".
                                dokument.TerminPlatnosci = suDok.PlatnoscKredytTermin;
                                if (!DBNull.Value.Equals(suDok.PlatnoscKartaKwota) && suDok.PlatnoscKartaKwota > 0)
                                {
                                    dokument.RodzajPlatnosci = "Karta";
                                }
                                else if (!DBNull.Value.Equals(suDok.PlatnoscKredytKwota) && suDok.PlatnoscKredytKwota > 0)
                                {
                                    dokument.RodzajPlatnosci = "Kredyt kupiecki";
                                }
                                else if (!DBNull.Value.Equals(suDok.PlatnoscRatyKwota) && suDok.PlatnoscRatyKwota > 0)
                                {
                                    dokument.RodzajPlatnosci = "Raty";
                                }
                            }
                            catch (Exception) { }
                        }
                    }
                    catch (Exception) { }
                }
                #endregion
                #region Dane sprzedawcy i adresu dostawy
                try
                {
                    if (DBNull.Value.Equals(suDok.KontrahentId) == false)
                    {
                        // Klient is filled only when KontrahentId is set. Without a contractor,
                        // Klient and AdresDostawy keep their defaults.
                        dokument.Klient = PobierzKh_PreKlient(suDok.KontrahentId);
                        // Adres dostawy początkowo taki sam jak adres sprzedawcy
                        dokument.AdresDostawy = dokument.Klient.AdresGlowny;
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("Błąd podczas wczytywania danych sprzedawcy z Subiekta: " + e.Message);
                }
                try
                {
                    // A document-specific delivery address takes precedence: it is resolved
                    // through PobierzIdhAdresuDostawy and converted with GetAsPreAdres, and a
                    // non-positive id keeps the client's main address. Only when AdresDostawyId is
                    // unset or not positive is the contractor's default delivery address tried; a
                    // null or empty result again keeps the main address.
                    if (!DBNull.Value.Equals(suDok.AdresDostawyId) && suDok.AdresDostawyId > 0)
                    {
                        int idhAdresuDostawy = PobierzIdhAdresuDostawy(suDok.Identyfikator);
                        if (idhAdresuDostawy > 0)
                        {
                            var adres = new AddressDataExt(PobierzAdresDostawy(idhAdresuDostawy));
                            dokument.AdresDostawy = adres.GetAsPreAdres();
                        }
                    }
                    else
                    {
                        AddressData adresDostawy = PobierzDomyslnyAdresDostawy(suDok.KontrahentId);
                        if (adresDostawy != null)
                            if (!adresDostawy.IsEmpty())
                            {
                                var adres = new AddressDataExt(adresDostawy);
                                dokument.AdresDostawy = adres.GetAsPreAdres();
                            }
                    }

                }
                catch (Exception e)
                {
                    throw new Exception("Błąd podczas wczytywania danych dostawy z Subiekta: " + e.Message);
                }
                #endregion
                #region Wartości dokuymentu i pozycji
                try
                {
                    // The VAT transaction kind is required: a failure aborts the export, unlike
                    // the transaction code below, whose failure is ignored.
                    dokument.RodzajTransakcjiVAT = PobierzRodzajTransakcjiVAT(suDok.TransakcjaRodzajOperacjiVat);
                }
                catch (Exception e)
                {
                    throw new Exception("Błąd podczas wczytywania rodzaju transakcji VAT: " + e.Message);
                }
                try
                {
                    // TransakcjaKod is nullable, and null is passed through as null.
                    dokument.KodRodzajuTransakcji = suDok.TransakcjaKod == null ? (int?)null : suDok.TransakcjaKod.Value;
                }
                catch (Exception) { }
                dokument.WartoscPoRabacieBrutto = suDok.WartoscBrutto;
                dokument.WartoscPoRabacieNetto = suDok.WartoscNetto;
                // The amount already paid is the gross value minus the amount still due; for
                // example, 123.00 - 23.00 gives 100.00.
                dokument.WartoscWplacona = suDok.WartoscBrutto - suDok.KwotaDoZaplaty;
                #endregion

                #region Pozycje dokumentu
                SuPozycje pozycje = suDok.Pozycje;
                SuPozycja pozycja = null;

                for (int i = 1; i <= pozycje.Liczba; i++)
                {
                    if (worker?.CancellationPending ?? false)
                        break;
                    pozycja = pozycje[i];
                    // lp labels the position in the error message. It starts as the loop index and
                    // becomes "Lp. Symbol", such as "3. ABC", once those fields are read, so a
                    // failure is reported with the most specific label reached.
                    string lp = i.ToString();
                    try
                    {
                        lp = pozycja.Lp.ToString() + ". " + pozycja.TowarSymbol;
                        // Vat starts as the position's VatProcent. It is replaced by the rate's
                        // Stawka below when VatId resolves. An unknown VatId keeps VatProcent and
                        // only logs an error, while a DBNull VatId clears both Vat and VatSymbol.
                        PrePozycja pr = new PrePozycja()
                        {
                            CenaBruttoPoRabacie = pozycja.CenaBruttoPoRabacie,
                            CenaBruttoPrzedRabatem = pozycja.CenaBruttoPrzedRabatem,
                            CenaNettoPoRabacie = pozycja.CenaNettoPoRabacie,
                            CenaNettoPrzedRabatem = pozycja.CenaNettoPrzedRabatem,
                            Ilosc = pozycja.IloscJm,
                            JM = pozycja.Jm,
                            RabatProcent = pozycja.RabatProcent,
                            Vat = pozycja.VatProcent,
                            WartoscCalejPozycjiBrutto = pozycja.WartoscBruttoPrzedRabatem,
                            WartoscCalejPozycjiBruttoZRabatem = pozycja.WartoscBruttoPoRabacie,
                            WartoscCalejPozycjiNetto = pozycja.WartoscNettoPrzedRabatem,
                            WartoscCalejPozycjiNettoZRabatem = pozycja.WartoscNettoPoRabacie
                        };
                        try
                        {
                            if (DBNull.Value.Equals(pozycja.VatId))
                            {
                                pr.Vat = null;
                                pr.VatSymbol = null;
                            }
                            else
                            {
                                var vat = stawkiVat.FirstOrDefault(x => x.ID == pozycja.VatId);
                                if (vat != null)
                                {
                                    pr.VatSymbol = vat.Symbol;
                                    pr.Vat = vat.Stawka;
                                }
                                else
                                {
                                    throw new Exception("Nie znaleziono stawki VAT o ID=" + pozycja.VatId);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            worker?.ReportProgress(0, new WiadomoscLoga("Błąd podczas pobierania symbolu stawki VAT: " + ex.Message, ERodzajInfo.Blad));
                        }
                        try
                        {
                            pr.KodDostawy = pozycja.KodDostawy;
                        }
                        catch (Exception)
                        {
                        }
                        try
                        {
                            pr.OpisPozycji = pozycja.Opis;
                        }
                        catch (Exception)
                        {
                        }
                        // Positions with a TowarId load their product through PobierzTw. Positions
                        // without one get an empty PreTowar that carries only the position's name,
                        // if that name is not DBNull.
                        if (DBNull.Value.Equals(pozycja.TowarId) == false)
                        {
                            pr.Towar = PobierzTw(pozycja.TowarId);
                        }
                        else
                        {
                            pr.Towar = new PreTowar();
                            if (DBNull.Value.Equals(pozycja.TowarNazwa) == false)
                            {
                                pr.Towar.Nazwa = pozycja.TowarNazwa;
                            }
                        }
                        // A position is added only after all its fields are set. Any failure above
                        // that is not caught locally skips the Add and aborts the whole export
                        // through the catch below.
                        dokument.Produkty.Add(pr);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Błąd podczas eksportu pozycji [" + lp + "]:" + e.Message);
                    }
                }
                #endregion
                return dokument;
            }
            catch (Exception ex)
            {
               // Every exception escaping the body passes through here to the caller.
               throw ex;
            }
        }
    }
}
