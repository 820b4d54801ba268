/*
 * STAND-IN for the client of the maker's server (licences, launch log, bug reports and suggestions),
 * and for that server itself.
 * - PobierzLicencje always refuses: the stand-in server holds no licences, finds none and answers at once.
 * - GetPublicIP answers this machine's own outward address (an address of its own network interface).
 * - WyslijLog and WyslijZgloszenie write what they receive to the server's folder, named by the
 *   environment variable ZENSATIA_FOLDER_SERWERA (default: the folder "zensatia_serwer" under the temp dir).
 * Lives in namespace erpLinker_EDI_XML: the one maker's namespace imported both by Wizrad.4.cs and by
 * UstawieniaGlobalne.cs, which call it by the type's name. All members are static; the class is open
 * so that UstawieniaGlobalne can expose it as its member UstawieniaGlobalne.ApiZenrilor (Serwis/LogSerwera.cs).
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using ApiNexoDodatki;

namespace erpLinker_EDI_XML
{
    public class ApiZenrilor
    {
        public const string ZmiennaFolderuSerwera = "ZENSATIA_FOLDER_SERWERA";

        private static readonly object blokadaZapisu = new object();

        protected ApiZenrilor() { }

        // Folder serwera zastępczego
        public static string FolderSerwera()
        {
            string folder = Environment.GetEnvironmentVariable(ZmiennaFolderuSerwera);
            if (string.IsNullOrWhiteSpace(folder))
                folder = Path.Combine(Path.GetTempPath(), "zensatia_serwer");
            Directory.CreateDirectory(folder);
            return folder;
        }

        // Licencja dodatku o podanym symbolu dla NIP-u; null gdy serwer jej nie ma.
        // Serwer zastępczy nie ma żadnych licencji: odpowiada od razu, że nie znalazł.
        public static Licencja PobierzLicencje(string nip, string symbol)
        {
            return null;
        }

        // Adres tego komputera, z którym wychodzi do sieci (adres jego karty sieciowej, najlepiej tej z bramą)
        public static string GetPublicIP()
        {
            var adresy = NetworkInterface.GetAllNetworkInterfaces()
                .Where(k => k.OperationalStatus != OperationalStatus.Down && k.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(k => k.GetIPProperties())
                .OrderByDescending(p => p.GatewayAddresses.Count > 0)
                .SelectMany(p => p.UnicastAddresses)
                .Select(a => a.Address)
                .Where(a => a.AddressFamily == AddressFamily.InterNetwork);

            var adres = adresy.FirstOrDefault();
            if (adres == null)
                throw new InvalidOperationException("Nie znaleziono adresu sieciowego tego komputera.");
            return adres.ToString();
        }

        // NIP w postaci do porównań: same cyfry (bez prefiksu kraju, spacji i myślników)
        public static string FormatujNip(string nip)
        {
            return new string((nip ?? "").Where(char.IsDigit).ToArray());
        }

        // Log uruchomienia dodatku
        public static void WyslijLog(string symbol, string nip, string wersja, string ip, string host, string baza)
        {
            string linia = string.Join("\t", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), symbol, nip, wersja, ip, host, baza);
            lock (blokadaZapisu)
            {
                File.AppendAllText(Path.Combine(FolderSerwera(), "logi_uruchomien.txt"), linia + Environment.NewLine, Encoding.UTF8);
            }
        }

        // Zgłoszenie błędu lub sugestia od użytkownika; rodzaj np. "Błąd" albo "Sugestia"
        public static void WyslijZgloszenie(DaneProgramu program, string nip, string rodzaj, string email, string tresc)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Rodzaj: " + rodzaj);
            sb.AppendLine("Data: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            sb.AppendLine("Program: " + program?.Nazwa + " (" + program?.Symbol + ") " + program?.Wersja);
            sb.AppendLine("NIP: " + nip);
            sb.AppendLine("E-mail: " + email);
            sb.AppendLine();
            sb.AppendLine(tresc);

            lock (blokadaZapisu)
            {
                string folder = Path.Combine(FolderSerwera(), "zgloszenia");
                Directory.CreateDirectory(folder);
                string nazwa = DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + "_" + string.Join("_", (rodzaj ?? "").Split(Path.GetInvalidFileNameChars())) + ".txt";
                File.WriteAllText(Path.Combine(folder, nazwa), sb.ToString(), Encoding.UTF8);
            }
        }
    }
}
