/*
 * Reads a product card by id through twManager and maps it to a PreTowar. Barcode, price, VAT
 * symbol and dimensions are each read in their own try. A failure in one of them is reported
 * through worker as an error message, or ignored silently for dimensions, and the rest is still
 * filled in. If loading the card itself fails, the error is reported and whatever was built so far
 * is returned, which is null when Wczytaj threw. The card is closed in finally, and close errors
 * are swallowed.
 */
using zenrilor.PreEncjeERP;
using ZenleZa;
using System;
using System.Linq;

namespace zensatia
{
    public partial class Konwerter
    {
        PreTowar PobierzTw( int idTw )
        {
            PreTowar zwrot = null;
            ZenleZa.Towar tw = null;
            try
            {
                tw = twManager.Wczytaj( idTw );
                zwrot = new PreTowar()
                {
                    AdresWWW = tw.WWW,
                    CenaKartotekowaNetto = tw.CenaKartotekowa,
                    JM = tw.SprzedazJm,
                    Nazwa = tw.Nazwa,
                    Opis = tw.Opis,
                    PKWiU = tw.PKWiU,
                    Symbol = tw.Symbol,
                    SymbolDostawcy = tw.SymbolUDostawcy,
                    Uwagi = tw.Uwagi
                };

                // The kind is matched on its text form. Only "1", "2", "4" and "8" set Rodzaj; any
                // other value leaves the PreTowar default.
                switch( tw.Rodzaj.ToString() )
                {
                    case "1":
                        zwrot.Rodzaj = PreTowar.ERodzajTowaru.Towar;
                        break;
                    case "2":
                        zwrot.Rodzaj = PreTowar.ERodzajTowaru.Usługa;
                        break;
                    case "4":
                        zwrot.Rodzaj = PreTowar.ERodzajTowaru.Paczka;
                        break;
                    case "8":
                        zwrot.Rodzaj = PreTowar.ERodzajTowaru.Opakowanie;
                        break;
                }

                try
                {
                    zwrot.KodKreskowy = PobierzPodstawowyKodKreskowy( idTw );
                }
                catch( Exception ex )
                {
                    worker?.ReportProgress( 0, new WiadomoscLoga( "Błąd podczas odczytywania kodu kreskowego kartoteki [" + tw?.Symbol + "]: " + ex.Message, ERodzajInfo.Blad ) );
                }

                try
                {
                    // Only the price entry at index 1 is used. A missing entry or a different type
                    // leaves both prices unset without an error.
                    var cen = tw.Ceny[ 1 ] as TwCena;
                    if( cen != null )
                    {
                        zwrot.CenaBrutto = cen.Brutto;
                        zwrot.CenaNetto = cen.Netto;
                    }
                }
                catch( Exception ex )
                {
                    worker?.ReportProgress( 0, new WiadomoscLoga( "Błąd podczas odczytywania ceny kartoteki [" + tw?.Symbol + "]: " + ex.Message, ERodzajInfo.Blad ) );
                }

                try
                {
                    // The VAT rate is looked up by the card's sales VAT id in stawkiVat. A missing
                    // id is turned into an exception, so it is logged like any other VAT read
                    // failure.
                    var vat = stawkiVat.FirstOrDefault( x => x.ID == tw.SprzedazVatId );

                    if( vat != null ) zwrot.Vat = vat.Symbol;
                    else throw new Exception( "Nie znaleziono stawki VAT o ID=" + tw.SprzedazVatId );
                }
                catch( Exception ex )
                {
                    worker?.ReportProgress( 0, new WiadomoscLoga( "Błąd podczas odczytywania stawki VAT kartoteki [" + tw?.Symbol + "]: " + ex.Message, ERodzajInfo.Blad ) );
                }
                try
                {
                    // Depth (Glebokosc) is stored as length, and net mass as weight. Failures here
                    // are dropped with no log entry.
                    zwrot.Dlugosc = tw.Glebokosc;
                    zwrot.Szerokosc = tw.Szerokosc;
                    zwrot.Wysokosc = tw.Wysokosc; ;
                    zwrot.Waga = tw.MasaNetto;
                }
                catch( Exception )
                {
                    
                }

                return zwrot;
            }
            catch( Exception ex )
            {
                worker?.ReportProgress( 0, new WiadomoscLoga( "Błąd podczas wczytywania kartoteki o ID=" + idTw + ": " + ex.Message, ERodzajInfo.Blad ) );
                // Returns the partially filled object if the failure came after construction, or
                // null if the load itself failed.
                return zwrot;
            }
            finally
            {
                try
                {
                    // When tw is still null this throws, and the empty catch absorbs it.
                    tw.Zamknij();
                }
                catch
                {
                }
            }
        }
    }
}
