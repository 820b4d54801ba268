// Konto FTP z SSL (PolaczenieFTP): lista plików i pobieranie zaczynają od AUTH TLS, zanim pójdzie
// użytkownik i hasło. Serwer testu na 127.0.0.1 wita klienta, zapisuje jego pierwsze polecenie i odmawia.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace zensatia.Tests
{
    public class PolaczenieFTPTests
    {
        /// <summary>
        /// The helper runs a one-shot fake server, drives the client against it and returns the
        /// first line the client sent after the greeting.
        /// </summary>
        static string PierwszePolecenie(Action<PolaczenieFTP> klient)
        {
            var serwer = new TcpListener(IPAddress.Loopback, 0);
            serwer.Start();
            try
            {
                string polecenie = null;
                var watek = new Thread(() =>
                {
                    // Exactly one connection is accepted. After the 220 greeting one line is read
                    // and answered with 530, so the client fails quickly whatever it sent.
                    using (var k = serwer.AcceptTcpClient())
                    using (var s = k.GetStream())
                    {
                        var w = new StreamWriter(s) { AutoFlush = true, NewLine = "\r\n" };
                        w.WriteLine("220 Serwer testowy");
                        polecenie = new StreamReader(s).ReadLine();
                        w.WriteLine("530 Odmowa");
                    }
                });
                watek.Start();
                // The address is given as "host:port" so the client reaches the random port. The
                // final true marks the account as using SSL.
                var ftp = new PolaczenieFTP("127.0.0.1:" + ((IPEndPoint)serwer.LocalEndpoint).Port, "jan", "tajne", true);
                // The 530 refusal must make the client throw. A call that returned normally would
                // fail the test.
                Assert.ThrowsAny<Exception>(() => klient(ftp));
                // A server thread still blocked after 5 s fails the test instead of returning a
                // null command.
                Assert.True(watek.Join(5000));
                return polecenie;
            }
            finally { serwer.Stop(); }
        }

        [Fact]
        public void KontoZSsl_ListaIPobieraniePlikuZaczynajaOdAuthTls()
        {
            Assert.Equal("AUTH TLS", PierwszePolecenie(f => f.PobierzListePlikow()));
            Assert.Equal("AUTH TLS", PierwszePolecenie(f => f.PobierzPlik("faktury.csv")));
        }
    }
}
