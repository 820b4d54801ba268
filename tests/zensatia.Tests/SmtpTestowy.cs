// Pomocnik testów: mały serwer SMTP na 127.0.0.1 (EHLO, AUTH PLAIN/LOGIN, MAIL/RCPT/DATA, QUIT),
// zbiera surowe wiadomości i adresatów; adresy zaczynające się od "odrzuc" odrzuca.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace zensatia.Tests
{
    public sealed class SmtpTestowy : IDisposable
    {
        public sealed class Wiadomosc
        {
            public List<string> Adresaci = new List<string>();
            public byte[] Dane;
        }

        /// <summary>
        /// Port 0 gets a free port from the OS, and Port reads it back after Start.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Handler threads add to this list under lock. Tests read it after SendMail has returned.
        /// </summary>
        public readonly List<Wiadomosc> Wiadomosci = new List<Wiadomosc>();
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public SmtpTestowy()
        {
            _listener.Start();
            // Each accepted connection gets its own background thread. Stop makes AcceptTcpClient
            // throw, and the empty catch ends the loop quietly.
            new Thread(() =>
            {
                try { while (true) { var k = _listener.AcceptTcpClient(); new Thread(() => Obsluz(k)) { IsBackground = true }.Start(); } }
                catch { }
            }) { IsBackground = true }.Start();
        }

        private void Obsluz(TcpClient klient)
        {
            using (klient)
            using (var s = klient.GetStream())
            {
                var r = new StreamReader(s, Encoding.UTF8);
                // UTF8Encoding(false) writes no BOM, so the 220 greeting is the first byte the
                // client sees.
                var w = new StreamWriter(s, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                w.WriteLine("220 localhost SMTP testowy");
                var biezaca = new Wiadomosc();
                string linia;
                while ((linia = r.ReadLine()) != null)
                {
                    // Commands are matched in upper case, but the original line is kept for the
                    // address text.
                    string kom = linia.ToUpperInvariant();
                    if (kom.StartsWith("EHLO")) { w.WriteLine("250-localhost"); w.WriteLine("250-AUTH PLAIN LOGIN"); w.WriteLine("250 8BITMIME"); }
                    else if (kom.StartsWith("HELO")) w.WriteLine("250 localhost");
                    else if (kom.StartsWith("AUTH PLAIN")) { if (linia.Trim().Length <= 10) { w.WriteLine("334 "); r.ReadLine(); } w.WriteLine("235 OK"); }
                    else if (kom.StartsWith("AUTH LOGIN")) { w.WriteLine("334 VXNlcm5hbWU6"); r.ReadLine(); w.WriteLine("334 UGFzc3dvcmQ6"); r.ReadLine(); w.WriteLine("235 OK"); }
                    else if (kom.StartsWith("MAIL FROM")) { biezaca = new Wiadomosc(); w.WriteLine("250 OK"); }
                    else if (kom.StartsWith("RCPT TO:<ODRZUC")) w.WriteLine("550 adres odrzucony");
                    else if (kom.StartsWith("RCPT TO")) { biezaca.Adresaci.Add(linia.Substring(linia.IndexOf('<') + 1).TrimEnd('>', ' ')); w.WriteLine("250 OK"); }
                    else if (kom == "DATA")
                    {
                        w.WriteLine("354 dalej");
                        var sb = new StringBuilder();
                        // Reading stops at a lone ".". A leading doubled dot loses one dot to undo
                        // SMTP dot-stuffing, and lines are rejoined with CRLF.
                        while ((linia = r.ReadLine()) != null && linia != ".")
                            sb.Append(linia.StartsWith("..") ? linia.Substring(1) : linia).Append("\r\n");
                        biezaca.Dane = Encoding.UTF8.GetBytes(sb.ToString());
                        lock (Wiadomosci) Wiadomosci.Add(biezaca);
                        w.WriteLine("250 OK");
                    }
                    else if (kom == "QUIT") { w.WriteLine("221 koniec"); return; }
                    else w.WriteLine("250 OK");
                }
            }
        }

        /// <summary>
        /// Stopping the listener ends the accept loop. Connections still open run on background
        /// threads and do not keep the process alive.
        /// </summary>
        public void Dispose() { _listener.Stop(); }
    }
}
