// Wysyłka dokumentu (Konwerter → Zapisywacz → MailSender) i tryb wsadowy do bramki licencji.
// Folder ustawień programu kieruje do katalogu tymczasowego inicjalizator modułu (StartTests.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using MimeKit;
using OfficeOpenXml;
using Xunit;
using zenrilor.PreEncjeERP;
using zensatia.Serwis;
using zensatia.UI_UserSettings;

namespace zensatia.Tests
{
    /// <summary>
    /// Sends a document end to end: a test ERP entity from PodmiotTestowy, a converter that builds
    /// the PreDokument and the Excel sheet, Zapisywacz writing the files, SferaService printing the
    /// PDF and MailSender delivering to a local SMTP server. The test then decodes every attachment
    /// and checks its content. Also checks that a failed copy address does not stop the main mail,
    /// and that batch mode stops at the licence gate and mails a report to the admin. The Sfera
    /// collection keeps these tests from running in parallel with other tests in that collection.
    /// </summary>
    [Collection("Sfera")]
    public class WysylkaTests
    {
        // Podmiot zaślepki Sfery (PodmiotTestowy) z jedną FS z dzisiaj.
        static string UtworzPodmiot()
        {
            string nazwa = PodmiotTestowy.Utworz();
            PodmiotTestowy.Sql(nazwa, "UPDATE tw__Towar SET tw_PodstKodKresk = '5901234123457', tw_Szerokosc = 10, tw_Wysokosc = 20, tw_Glebokosc = 30 WHERE tw_Id = 1;" + $@"
INSERT INTO dok__Dokument (dok_Id, dok_Typ, dok_NrPelny, dok_Nr, dok_MagId, dok_PlatnikId, dok_DataWyst, dok_DataMag, dok_Uwagi, dok_WartNetto, dok_WartVat, dok_WartBrutto, dok_KwDoZaplaty, dok_Waluta, dok_PlatPrzelew)
  VALUES (1, 2, 'FS 7/2026', 7, 1, 1, '{DateTime.Now:yyyy-MM-dd HH:mm:ss}', '{DateTime.Now:yyyy-MM-dd HH:mm:ss}', 'Uwagi testowe', 100, 23, 123, 123, 'PLN', 123);
INSERT INTO dok_Pozycja (ob_Id, ob_DokId, ob_Lp, ob_TowId, ob_Ilosc, ob_Jm, ob_VatId, ob_VatProcent, ob_CenaNetto, ob_CenaBrutto, ob_WartNetto, ob_WartBrutto, ob_WartNettoPrzedRabatem, ob_WartBruttoPrzedRabatem)
  VALUES (1, 1, 1, 1, 2, 'szt.', 1, 23, 50, 61.5, 100, 123, 100, 123);");
            return nazwa;
        }

        // Konto pocztowe profilu wskazuje serwer SMTP testu.
        internal static void UstawKonto(Profil p, SmtpTestowy smtp)
        {
            // The server is reached without SSL because the test server is plain. The method is
            // internal so other test classes can use the same account.
            p.Email.MailSerwer = "localhost";
            p.Email.MailPort = smtp.Port;
            p.Email.MailSSL = false;
            p.Email.MailAdres = "faktury@firma.test";
            p.Email.MailUzytkownik = "faktury@firma.test";
            p.Email.MailHaslo = "haslo";
        }

        [Fact]
        public void JedenDokumentIdzieJednymMailemZZalacznikami()
        {
            using (var smtp = new SmtpTestowy())
            {
                UIManager.Wczytaj();
                UstawKonto(UIManager.Ustawienia.Aktywny, smtp);
                // Called after the account change so that EksportService works from the current
                // profile.
                EksportService.WczytajUstawienia();

                object sub = PodmiotTestowy.Uruchom(UtworzPodmiot());
                var konwerter = PodmiotTestowy.Konwerter(sub);
                var zapisywacz = new Zapisywacz(null, new UstawieniaUI());
                // Loads document 1 through the entity's document manager; the number read from it
                // names all three files.
                object sd = PodmiotTestowy.Wolaj(PodmiotTestowy.Wolaj(sub, "SuDokumentyManager"), "Wczytaj", 1);
                string numer = (string)PodmiotTestowy.Wolaj(sd, "NumerPelny");

                var dok = (PreDokument)PodmiotTestowy.Wolaj(konwerter, "Pobierz_Jeden_PreDokumentXML", sd);
                var pliki = new List<string>
                {
                    zapisywacz.Zapisz_Dysk_PojedynczyExcel(((KonwerterResult)PodmiotTestowy.Wolaj(konwerter, "Pobierz_Jeden_Excel", sd)).Excel, numer),
                    zapisywacz.Zapisz_Dysk_PreDocument(dok),
                    zapisywacz.Zapisz_Dysk_PojedynczyPdf_Path(numer)
                };
                // The PDF slot (pliki[2]) is only a path until DrukujPdf, called by reflection,
                // prints into it.
                typeof(SferaService).GetMethod("DrukujPdf").Invoke(null, new[] { sd, null, pliki[2] });
                // The recipient is the client e-mail from the converted document.
                MailSender.SendMail(dok.Klient.Email, EksportService.GenerujTopic(dok), EksportService.GenerujBody(dok), pliki);
                PodmiotTestowy.Wolaj(sub, "Zakoncz");
                // The entity is closed and the files deleted before the checks, because the test
                // server already holds the mail as bytes.
                pliki.ForEach(File.Delete);

                var w = Assert.Single(smtp.Wiadomosci);
                Assert.Equal(new[] { "klient@odbiorca.test" }, w.Adresaci);
                var mail = MimeMessage.Load(new MemoryStream(w.Dane));
                Assert.Contains("FS 7/2026", mail.Subject);
                Assert.Contains("FS 7/2026", mail.HtmlBody);
                Assert.Contains("Odbiorca", mail.HtmlBody);
                // No marker may be left unreplaced in the body.
                Assert.DoesNotContain("<<", mail.HtmlBody);

                // Each attachment is decoded into memory and rewound to 0 so the readers below
                // start at the beginning.
                var zal = mail.Attachments.OfType<MimePart>().ToDictionary(a => a.FileName, a => { var m = new MemoryStream(); a.Content.DecodeTo(m); m.Position = 0; return m; });
                Assert.Equal(new[] { "FS 7_2026.pdf", "FS 7_2026.xlsx", "FS 7_2026.xml" }, zal.Keys.OrderBy(x => x));
                Assert.StartsWith("%PDF", new StreamReader(zal["FS 7_2026.pdf"]).ReadLine());
                var xml = (PreDokument)new XmlSerializer(typeof(PreDokument)).Deserialize(zal["FS 7_2026.xml"]);
                Assert.Equal("FS 7/2026", xml.NumerPelny);
                Assert.Equal("klient@odbiorca.test", xml.Klient.Email);
                var tw = xml.Produkty[0].Towar;
                // Length comes from tw_Glebokosc (30), width from tw_Szerokosc (10) and height
                // from tw_Wysokosc (20).
                Assert.Equal(new[] { 30m, 10m, 20m }, new[] { tw.Dlugosc, tw.Szerokosc, tw.Wysokosc });
                using (var excel = new ExcelPackage(zal["FS 7_2026.xlsx"]))
                {
                    var arkusz = excel.Workbook.Worksheets[1];
                    // The search covers the sheet's whole used range.
                    Assert.Contains(arkusz.Cells[arkusz.Dimension.Address], k => "FS 7/2026".Equals(k.Value));
                    Assert.Contains(arkusz.Cells[arkusz.Dimension.Address], k => "TW1".Equals(k.Value));
                    // Bez terminu płatności kolejne wartości zostają pod swoimi nagłówkami.
                    Assert.Equal(new object[] { "Uwagi", "Uwagi testowe" }, new[] { arkusz.Cells[1, 9].Value, arkusz.Cells[2, 9].Value });
                }
            }
        }

        [Fact]
        public void NieudanaKopiaNiePrzerywaWysylki()
        {
            using (var smtp = new SmtpTestowy())
            {
                UIManager.Wczytaj();
                UstawKonto(UIManager.Ustawienia.Aktywny, smtp);

                // The fifth argument is a copy address, and the test server rejects it.
                MailSender.SendMail("klient@odbiorca.test", "Temat", "<p>Treść</p>", null, "odrzuc@firma.test");

                Assert.Equal(new[] { "klient@odbiorca.test" }, Assert.Single(smtp.Wiadomosci).Adresaci);
                // The copy's failure is kept in OstatniBladKopii while the main mail is still
                // delivered to its single recipient.
                Assert.Contains("adres odrzucony", MailSender.OstatniBladKopii);
            }
        }

        [Fact]
        public async Task TrybWsadowyKonczySieNaBramceLicencjiIRaportujeAdminowi()
        {
            using (var smtp = new SmtpTestowy())
            {
                const string nazwa = "Wsad testowy";
                UIManager.Wczytaj();
                // The profile carries a licence NIP and key, and turns on the report to the admin
                // address.
                var p = new Profil { NazwaProfilu = nazwa, ERP_Podmiot = "Firma", ERP_Operator = "Szef", ERP_ZapisujHaslo = true,
                                     Licencja_NIP = "1234563218", Licencja_Klucz = "KLUCZ-TESTOWY", Logi_WysylajRaport = true, Logi_AdresAdmina = "admin@firma.test" };
                p.ERP_Haslo = "tajne";
                UstawKonto(p, smtp);
                // An earlier run could have left a profile with this name, so it is removed before
                // adding, to avoid duplicates.
                UIManager.Ustawienia.Profile.RemoveAll(x => x.NazwaProfilu == nazwa);
                UIManager.Ustawienia.Profile.Add(p);
                UIManager.Zapisz();

                int kod = await new TrybWsadowy(new Dictionary<string, string> { { "-profil", nazwa } }).UruchomAsync();

                Assert.Equal(TrybWsadowy.KOD_BLAD_KRYTYCZNY, kod);
                string log = File.ReadAllText(Path.Combine(UstawieniaGlobalne.SciezkaLogow, TrybWsadowy.PrefiksLogu(nazwa) + "_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt"));
                Assert.Contains("wymaga aktywnej licencji", log);
                // Besides the critical code returned, the log must state the licence requirement,
                // the exit code and that the report was sent.
                Assert.Contains("kod wyjścia 2", log);
                Assert.Contains("Wysłano raport z trybu wsadowego na adres: admin@firma.test.", log);
                // The only mail is the report to the admin, with a "[BŁĄD KRYTYCZNY]" subject and
                // a .txt attachment.
                var w = Assert.Single(smtp.Wiadomosci);
                Assert.Equal(new[] { "admin@firma.test" }, w.Adresaci);
                var mail = MimeMessage.Load(new MemoryStream(w.Dane));
                Assert.StartsWith("[BŁĄD KRYTYCZNY]", mail.Subject);
                Assert.Contains(mail.Attachments, a => a.ContentDisposition.FileName.EndsWith(".txt"));
            }
        }
    }
}
