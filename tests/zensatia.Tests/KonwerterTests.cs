// Konwerter (dokument Subiekta → PreDokument): wybór adresu dostawy, rodzaj płatności, symbol stawki VAT,
// błąd wczytania kontrahenta.
using System;
using System.Linq;
using Xunit;
using zenrilor.PreEncjeERP;

namespace zensatia.Tests
{
    public class KonwerterTests
    {
        /// <summary>
        /// Seed data added to the test company. Payment forms 5 and 6 are named forms. VAT rate 2
        /// has flag 1 and rate 3 has flag 0. Contractor 2 has an address of type 1 and one of type
        /// 11. Documents 1 to 5 each put their amount in only one payment column. Document 1 holds
        /// four items with VAT ids 1, 2, 3 and none.
        /// </summary>
        const string Dane = @"
INSERT INTO sl_FormaPlatnosci VALUES (5, 'Karta Visa', 0, 2), (6, 'Raty w banku', 30, 3);
INSERT INTO sl_StawkaVAT VALUES (2, 'Zwolniona', 0, 'zw', 1), (3, 'Ukryta', 8, '8', 0);
INSERT INTO kh__Kontrahent (kh_Id, kh_Symbol, kh_EMail) VALUES (2, 'DOST', 'dost@odbiorca.test');
INSERT INTO adr__Ewid (adr_Id, adr_IdObiektu, adr_TypAdresu, adr_Nazwa, adr_Ulica, adr_NrDomu, adr_NrLokalu, adr_Kod, adr_Miejscowosc, adr_IdPanstwo)
  VALUES (3, 2, 1, 'Drugi', 'Główna', '1', NULL, '00-950', 'Warszawa', 1), (4, 2, 11, NULL, 'Magazynowa', '7', '2', '90-001', 'Łódź', 1);
INSERT INTO adr_Historia VALUES (1, NULL, 'Odbiór', NULL, '500600700', 'Portowa', '3', NULL, '81-001', 'Gdynia', 1, NULL);
INSERT INTO dok__Dokument (dok_Id, dok_Typ, dok_NrPelny, dok_PlatnikId, dok_AdresDostawyAdreshId, dok_PlatGotowka, dok_PlatPrzelew, dok_PlatKarta, dok_PlatKartaId,
  dok_PlatKredyt, dok_PlatKredytId, dok_PlatTermin, dok_PlatRaty, dok_PlatRatyId) VALUES
  (1, 2, 'FS 1', 1, 1, 10, 0, 0, NULL, 0, NULL, NULL, 0, NULL), (2, 2, 'FS 2', 2, NULL, 0, 10, 0, NULL, 0, NULL, NULL, 0, NULL),
  (3, 2, 'FS 3', 1, NULL, 0, 0, 10, 5, 0, NULL, NULL, 0, NULL), (4, 2, 'FS 4', 1, NULL, 0, 0, 0, NULL, 10, NULL, '2026-02-01 00:00:00', 0, NULL),
  (5, 2, 'FS 5', 1, NULL, 0, 0, 0, NULL, 0, NULL, NULL, 10, 6);
INSERT INTO dok_Pozycja (ob_Id, ob_DokId, ob_Lp, ob_TowId, ob_Ilosc, ob_VatId, ob_VatProcent) VALUES
  (1, 1, 1, 1, 1, 1, 23), (2, 1, 2, 1, 1, 2, 0), (3, 1, 3, 1, 1, 3, 8), (4, 1, 4, 1, 1, NULL, 5);";

        /// <summary>
        /// Starts the seeded company, loads documents 1 to 5 through SuDokumentyManager.Wczytaj and
        /// converts each, so index i holds document i+1. The finally block always ends the company,
        /// even when a call throws.
        /// </summary>
        static PreDokument[] Dokumenty()
        {
            object sub = PodmiotTestowy.Uruchom(PodmiotTestowy.Utworz(Dane));
            try
            {
                Konwerter konwerter = PodmiotTestowy.Konwerter(sub);
                object manager = PodmiotTestowy.Wolaj(sub, "SuDokumentyManager");
                return Enumerable.Range(1, 5).Select(id => (PreDokument)PodmiotTestowy.Wolaj(konwerter, "Pobierz_Jeden_PreDokumentXML",
                    PodmiotTestowy.Wolaj(manager, "Wczytaj", id))).ToArray();
            }
            finally { PodmiotTestowy.Wolaj(sub, "Zakoncz"); }
        }

        /// <summary>
        /// Document 1 takes its own history address, phone included. Document 2 has none and takes
        /// payer 2's type-11 address, with the street built as "Magazynowa 7/2" and country id 1
        /// shown as Polska. Document 3 reuses payer 1's main address object itself.
        /// </summary>
        [Fact]
        public void AdresDostawy_ZDokumentuZKontrahentaAlboGlowny()
        {
            var d = Dokumenty();
            Assert.Equal(new[] { "Odbiór", "Portowa 3", "81-001", "Gdynia", "500600700" }, new[] { d[0].AdresDostawy.Nazwa, d[0].AdresDostawy.Ulica, d[0].AdresDostawy.Kod, d[0].AdresDostawy.Miasto, d[0].AdresDostawy.Telefon });
            Assert.Equal(new[] { "Magazynowa 7/2", "90-001", "Łódź", "Polska" }, new[] { d[1].AdresDostawy.Ulica, d[1].AdresDostawy.Kod, d[1].AdresDostawy.Miasto, d[1].AdresDostawy.Panstwo });
            Assert.Equal("Główna 1", d[1].Klient.AdresGlowny.Ulica);
            Assert.Same(d[2].Klient.AdresGlowny, d[2].AdresDostawy);
            Assert.Equal("Kraków", d[2].AdresDostawy.Miasto);
        }

        /// <summary>
        /// The name follows the single non-zero amount. Cash gives Gotówka and transfer gives
        /// Przelew. Card with form 5 and instalments with form 6 take the form's name. Credit with
        /// no form id gives Kredyt kupiecki. The due date is copied only where one is set (document
        /// 4).
        /// </summary>
        [Fact]
        public void RodzajPlatnosci_WgKwotIFormy()
        {
            var d = Dokumenty();
            Assert.Equal(new[] { "Gotówka", "Przelew", "Karta Visa", "Kredyt kupiecki", "Raty w banku" }, d.Select(x => x.RodzajPlatnosci));
            Assert.Equal(new DateTime(2026, 2, 1), d[3].TerminPlatnosci);
        }

        [Fact]
        public void StawkaVat_SymbolZeSlownikaWidocznych()
        {
            // The 5% item has no VAT id, so both Vat and the symbol are null. Rate 3 keeps its
            // percent 8 but gets no symbol, because its flag is 0.
            var p = Dokumenty()[0].Produkty;
            Assert.Equal(new[] { "23", "zw", null, null }, p.Select(x => x.VatSymbol));
            Assert.Equal(new decimal?[] { 23, 0, 8, null }, p.Select(x => x.Vat));
        }

        /// <summary>
        /// Payer 99 does not exist, so both conversions throw. GetBaseException unwraps the
        /// reflection wrapper down to the innermost error. Each message names its own role for the
        /// same missing contractor.
        /// </summary>
        [Fact]
        public void BladWczytaniaKontrahenta_PrzerywaDokumentXmlIExcel()
        {
            object sub = PodmiotTestowy.Uruchom(PodmiotTestowy.Utworz("INSERT INTO dok__Dokument (dok_Id, dok_Typ, dok_NrPelny, dok_PlatnikId) VALUES (1, 2, 'FS 1', 99);"));
            try
            {
                Konwerter konwerter = PodmiotTestowy.Konwerter(sub);
                object sd = PodmiotTestowy.Wolaj(PodmiotTestowy.Wolaj(sub, "SuDokumentyManager"), "Wczytaj", 1);
                var xml = Assert.ThrowsAny<Exception>(() => PodmiotTestowy.Wolaj(konwerter, "Pobierz_Jeden_PreDokumentXML", sd)).GetBaseException();
                var excel = Assert.ThrowsAny<Exception>(() => PodmiotTestowy.Wolaj(konwerter, "Pobierz_Jeden_Excel", sd)).GetBaseException();
                Assert.Equal("Błąd podczas wczytywania danych sprzedawcy z Subiekta: Nie znaleziono obiektu: kontrahent o Id=99.", xml.Message);
                Assert.Equal("Błąd podczas wczytywania danych kupującego z Subiekta: Nie znaleziono obiektu: kontrahent o Id=99.", excel.Message);
            }
            finally { PodmiotTestowy.Wolaj(sub, "Zakoncz"); }
        }
    }
}
