// MailSender: rodzaje załączników wg rozszerzenia, kilku adresatów, błędy przed i przy połączeniu.
// Przekroczenia czasu (BladTimeoutSmtp) nie da się sprawdzić szybko: limit 30 s jest wpisany w kod.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MimeKit;
using Xunit;
using zensatia.UI_UserSettings;

namespace zensatia.Tests
{
    public class MailSenderTests
    {
        [Fact]
        public void Zalaczniki_WgRozszerzenia_InnePominieteTrescNaKoncu()
        {
            // A fresh GUID-named folder keeps the attachment files of each run apart.
            string katalog = Path.Combine(Path.GetTempPath(), "zensatia_zal_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(katalog);
            var pliki = new[] { "a.XLSX", "b.pdf", "c.csv", "d.txt", "e.xml", "f.doc" }.Select(n => Path.Combine(katalog, n)).ToList();
            pliki.ForEach(p => File.WriteAllText(p, "treść " + Path.GetFileName(p)));
            using (var smtp = new SmtpTestowy())
            {
                UIManager.Wczytaj();
                WysylkaTests.UstawKonto(UIManager.Ustawienia.Aktywny, smtp);

                // The recipient string mixes ';' and ',' and ends with a trailing comma, yet
                // exactly two addresses are expected, so SendMail must split on both separators
                // and drop empty pieces.
                MailSender.SendMail("jeden@odbiorca.test; dwa@odbiorca.test,", "Temat", "<p>Treść</p>", pliki);

                var w = Assert.Single(smtp.Wiadomosci);
                Assert.Equal(new[] { "jeden@odbiorca.test", "dwa@odbiorca.test" }, w.Adresaci);
                // The raw DATA bytes collected by SmtpTestowy are parsed again with MimeKit. The
                // cast assumes the message body is a multipart, which holds whenever attachments
                // are present.
                var czesci = ((Multipart)MimeMessage.Load(new MemoryStream(w.Dane)).Body).OfType<MimePart>().ToList();
                Assert.Equal(new[] { "application/vnd.ms-excel a.XLSX", "application/pdf b.pdf", "text/csv c.csv", "text/plain d.txt", "application/xml e.xml", "text/html " },
                    czesci.Select(c => c.ContentType.MimeType + " " + c.FileName));
                var tresc = new MemoryStream();
                czesci[3].Content.DecodeTo(tresc);
                Assert.Equal("treść d.txt", System.Text.Encoding.UTF8.GetString(tresc.ToArray()));
            }
        }

        [Fact]
        public void Bledy_BrakAdresataIOdmowaPolaczeniaToNieTimeout()
        {
            // The OS assigns a free port through port 0. The listener is stopped at once, so
            // nothing listens there and connecting to it is refused rather than left hanging.
            var wolny = new TcpListener(IPAddress.Loopback, 0);
            wolny.Start();
            int port = ((IPEndPoint)wolny.LocalEndpoint).Port;
            wolny.Stop();
            UIManager.Wczytaj();
            UIManager.Ustawienia.Aktywny.Email.MailSerwer = "localhost";
            UIManager.Ustawienia.Aktywny.Email.MailPort = port;

            // " ; " splits into no address at all, and the error is expected before any connection
            // is tried.
            Assert.Equal("Nie wskazano żadnego maila odbiorcy", Assert.ThrowsAny<Exception>(() => MailSender.SendMail(" ; ", "T", "B")).Message);
            var ex = Assert.ThrowsAny<Exception>(() => MailSender.SendMail("klient@odbiorca.test", "T", "B"));
            // A refused connection must end as some other exception type, so BladTimeoutSmtp is
            // reserved for real waiting.
            Assert.IsNotType<BladTimeoutSmtp>(ex);
        }
    }
}
