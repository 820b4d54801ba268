// Szablon maila programu: znaczniki, pola własne dokumentu <<PW:…>> i reguła stopki.
using System;
using System.Collections.Generic;
using Xunit;
using zenrilor.PreEncjeERP;
using zensatia.UI_UserSettings;

namespace zensatia.Tests
{
    /// <summary>
    /// Checks how the mail template turns a document into a subject and an HTML body, and when the
    /// advertising footer is added. Markers are filled from document and client fields, values are
    /// HTML-encoded, and newlines become "&lt;br /&gt;". The tests change shared static state
    /// (UstawieniaGlobalne.Nip and the active profile in UIManager) before calling the generators.
    /// </summary>
    public class SzablonMailaTests
    {
        [Fact]
        public void TematITresc_ZnacznikiKodowaneAdresZKlientaStopkaNaKoncu()
        {
            // With this NIP, CzyPominacStopke(true) is false (first row of the theory below), so
            // the footer is still expected even though WylaczStopke is set.
            UstawieniaGlobalne.Nip = "7792433421";
            UIManager.Wczytaj();
            Profil p = UIManager.Ustawienia.Aktywny;
            // The document has no custom field named Kurier, so the trailing <<PW:Kurier>>
            // produces nothing in the expected subject.
            p.Szablon.MailSzablonTytul = "Faktura <<NumerDokumentu>> na <<WartoscDokumentu>> (<<NumerRealizowanegoZK>>)<<PW:Kurier>>";
            // The spaced form "<<PW: Kurier >>" also comes out empty, leaving just "Pole: "
            // followed by the "<br />" from the final newline.
            p.Szablon.MailSzablonTresc = "Dzień dobry\n<<Uwagi>>\n<<AdresDostawy>>\nPole: <<PW: Kurier >>";
            p.WylaczStopke = true; // bez All Inclusive nie wyłącza stopki
            // Called after editing the profile so that GenerujTopic and GenerujBody work from the
            // template set above.
            EksportService.WczytajUstawienia();
            var dok = new PreDokument { NumerPelny = "FS 1/2026", NumerZewnetrzny = "ZK 5", WartoscPoRabacieBrutto = 1234.5m, Uwagi = "a<b\nc",
                Klient = new PreKlient { AdresGlowny = new PreAdres { Nazwa = "Jan & syn", Ulica = "Dluga 5", Kod = "30-001", Miasto = "Krakow" } } };

            // The expected value is built with the same "N2" call, so the assertion holds in any
            // current culture.
            Assert.Equal("Faktura FS 1/2026 na " + 1234.5m.ToString("N2") + " (ZK 5)", EksportService.GenerujTopic(dok));
            // Trace: "a<b\nc" becomes "a&lt;b<br />c" and "Jan & syn" becomes "Jan &amp; syn". The
            // address expands to name, street, "30-001 Krakow" and an empty "Telefon: ", then ends
            // with its own "<br />" before the template newline adds another. The footer comes
            // last.
            Assert.Equal("Dzień dobry<br />a&lt;b<br />c<br />Jan &amp; syn<br />Dluga 5<br />30-001 Krakow<br />Telefon: <br /><br />Pole: <br />"
                + EksportService.StopkaReklamowaHtml(), EksportService.GenerujBody(dok));
        }

        [Theory]
        [InlineData("7792433421", true, false)] // wyłączenie stopki działa tylko z All Inclusive, a serwer licencji odmawia
        [InlineData("573-289-65 01", false, true)]
        public void Stopka_PominietaDlaWybranegoNipBezAllInclusive(string nip, bool wylacz, bool pominieta)
        {
            // The finally block resets the NIP to "" so later tests do not inherit it.
            UstawieniaGlobalne.Nip = nip;
            // The second row has the switch off and its footer is still skipped, while the first
            // row has the switch on and keeps its footer.
            try { Assert.Equal(pominieta, EksportService.CzyPominacStopke(wylacz)); }
            finally { UstawieniaGlobalne.Nip = ""; }
        }

        [Fact]
        public void Stopka_PrzedBodyAlboPoZnaczniku()
        {
            // The client is empty and the bodies below contain no markers, so only footer
            // placement is tested.
            var dok = new PreDokument { Klient = new PreKlient() };
            string stopka = EksportService.StopkaReklamowaHtml();
            // When the body is a full HTML document, the footer goes in right before "</body>"
            // rather than after "</html>".
            Assert.Equal("<html><body><p>x</p>" + stopka + "</body></html>", EksportService.GenerujBody("<html><body><p>x</p></body></html>", dok, true, null));
            // Without a closing body tag the footer is appended to the end of the text.
            Assert.Equal("<p>x</p>" + stopka, EksportService.GenerujBody("<p>x</p>", dok, true, null));
            // When the third argument is false, the body is returned unchanged.
            Assert.Equal("<p>x</p>", EksportService.GenerujBody("<p>x</p>", dok, false, null));
        }
    }
}
