/*
 * Reports a start of the add-in to a server through UstawieniaGlobalne.ApiZenrilor. It sends the
 * add-in symbol, licence NIP, version, an IP address, the host name and the database name. It
 * returns true only when that send call completes without an exception.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace zensatia.Serwis
{
    /// <summary>
    /// Log uruchomienia dodatku wysyłany na serwer.
    /// </summary>
    public static class LogSerwera
    {
        public static bool WyslijLogUruchomienia(string nipLicencji, string nipPodmiotu, string bazaPodmiotu)
        {
            string ip = "nie pobrano";
            try
            {
                // The public IP comes from the API first. If that throws, the first local IPv4
                // address is used instead, and if that also fails the text "nie pobrano" is kept.
                ip = UstawieniaGlobalne.ApiZenrilor.GetPublicIP();
            }
            catch
            {
                try
                {
                    var adres = Dns.GetHostEntry(Dns.GetHostName()).AddressList
                        .Where(a => a.AddressFamily == AddressFamily.InterNetwork)
                        .FirstOrDefault();
                    if (adres != null)
                        ip = adres.ToString();
                }
                catch { }
            }

            try
            {
                string host = Dns.GetHostEntry(Dns.GetHostName()).HostName;
                string baza = bazaPodmiotu ?? "";
                // The entity NIP is appended in parentheses only when it is given and NipZgodny
                // says it does not match the licence NIP. For example, base "X" with a differing
                // NIP becomes "X(nip)".
                if (!string.IsNullOrEmpty(nipPodmiotu) && !UstawieniaGlobalne.NipZgodny(nipLicencji, nipPodmiotu))
                    baza = baza + "(" + nipPodmiotu + ")";
                UstawieniaGlobalne.ApiZenrilor.WyslijLog(UstawieniaGlobalne.Pobierz_DaneDodatku().Symbol, nipLicencji ?? "", UstawieniaGlobalne.Wersja, ip, host, baza);
                return true;
            }
            catch
            {
                // A failure anywhere in this block, including the host-name lookup, yields false
                // instead of an exception.
                return false;
            }
        }
    }
}
