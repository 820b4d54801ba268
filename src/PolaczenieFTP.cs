/*
 * Wraps one FTP account for listing, downloading and uploading files with FtpWebRequest and
 * WebClient. The settings are public properties so the class can be XML-serialized, while the
 * result of the connection check is kept out of serialization. Downloads go under a fixed folder
 * in the user's temp directory, with an import subfolder for import batches, and every target path
 * is checked to stay inside that folder. WyczyscTemp removes that whole folder afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Xml.Serialization;

namespace zensatia
{
    public class PolaczenieFTP
    {
        /// <summary>
        /// Name of the temp subfolder shared by every download, upload and cleanup method.
        /// </summary>
        private static string FolderTemp = "ZENRILOR_SGT_EXP_DOK";

        public string FTP_Serwer { get; set; }
        public string FTP_Uzytkownik { get; set; }
        public string FTP_Haslo { get; set; }
        public string FTP_Plik { get; set; }
        public bool FTP_SSL { get; set; }

        /// <summary>
        /// Runtime result of SprawdzPolaczenie, left out of XML so a saved configuration never
        /// stores a connected state.
        /// </summary>
        [XmlIgnore]
        public bool Polaczono { get; private set; }

        public PolaczenieFTP()
        {
        }

        /// <summary>
        /// WebClient whose FTP requests take the account's SSL setting, as the listing request does.
        /// </summary>
        private class KlientFTP : WebClient
        {
            private readonly bool ssl;

            public KlientFTP(bool ssl)
            {
                this.ssl = ssl;
            }

            protected override WebRequest GetWebRequest(Uri adres)
            {
                WebRequest zadanie = base.GetWebRequest(adres);
                if (zadanie is FtpWebRequest ftp)
                {
                    ftp.EnableSsl = ssl;
                }
                return zadanie;
            }
        }

        public PolaczenieFTP(string serwer, string uzytkownik, string haslo, bool ssl = false, string nazwaPliku = "")
        {
            FTP_Serwer = serwer;
            FTP_Uzytkownik = uzytkownik;
            FTP_Haslo = haslo;
            FTP_Plik = nazwaPliku;
            FTP_SSL = ssl;
            Polaczono = false;
            if (FTP_Serwer.StartsWith("ftp://") == false)
            {
                FTP_Serwer = "ftp://" + FTP_Serwer;
            }
        }

        public bool SprawdzPolaczenie()
        {
            // Reset first, so a failed check leaves Polaczono false: GetResponse throws on a
            // refused login or an unreachable server, and that exception reaches the caller.
            Polaczono = false;
            if (FTP_Serwer != "")
            {
                // Listing the root directory serves as the test; the listing itself is not read.
                FtpWebRequest sprawdz = (FtpWebRequest)WebRequest.Create(FTP_Serwer + "/");
                sprawdz.Method = WebRequestMethods.Ftp.ListDirectory;
                sprawdz.Credentials = new NetworkCredential(FTP_Uzytkownik, FTP_Haslo);
                sprawdz.AuthenticationLevel = System.Net.Security.AuthenticationLevel.None;
                sprawdz.ImpersonationLevel = TokenImpersonationLevel.Identification;
                sprawdz.EnableSsl = this.FTP_SSL;
                using (FtpWebResponse odpowiedz = (FtpWebResponse)sprawdz.GetResponse())
                {
                    odpowiedz.Close();
                }
                Polaczono = true;
                return true;
            }
            else
            {
                throw new Exception("Podany adres serwera jest pusty");
            }
        }

        public List<string> PobierzListePlikow()
        {
            if (FTP_Serwer != "")
            {
                List<string> lista_plikow = new List<string>();
                FtpWebRequest sprawdz = (FtpWebRequest)WebRequest.Create(FTP_Serwer + "/");
                sprawdz.Method = WebRequestMethods.Ftp.ListDirectory;
                sprawdz.Credentials = new NetworkCredential(FTP_Uzytkownik, FTP_Haslo);
                sprawdz.AuthenticationLevel = System.Net.Security.AuthenticationLevel.None;
                sprawdz.ImpersonationLevel = TokenImpersonationLevel.Identification;
                sprawdz.EnableSsl = this.FTP_SSL;

                using (FtpWebResponse odpowiedz = (FtpWebResponse)sprawdz.GetResponse())
                using (Stream respStream = odpowiedz.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(respStream))
                {
                    string line = streamReader.ReadLine();
                    while (line != null)
                    {
                        // Entries of two characters or fewer, such as . and .., and names for
                        // which Funkcje.ZawieraNiepoprawneZnakiPliku returns true are dropped.
                        if (line.Length > 2 && !Funkcje.ZawieraNiepoprawneZnakiPliku(line))
                        {
                            lista_plikow.Add(line);
                        }
                        line = streamReader.ReadLine();
                    }
                    odpowiedz.Close();
                }
                return lista_plikow;
            }
            else
            {
                throw new Exception("Podany adres serwera jest pusty");
            }
        }

        public string PobierzPlik(string nazwaPliku)
        {
            var ext = Path.GetExtension(nazwaPliku);
            // The extension decides: only .xls, .xlsx, .xml, .csv and .txt, in any letter case,
            // are downloaded; any other extension, or none, reaches the throw below.
            if (!String.IsNullOrWhiteSpace(ext))
            {
                if (ext.ToLower() == ".xls" || ext.ToLower() == ".xlsx" || ext.ToLower() == ".xml" || ext.ToLower() == ".csv" || ext.ToLower() == ".txt")
                {
                    using (WebClient request = new KlientFTP(FTP_SSL))
                    {
                        request.Credentials = new NetworkCredential(FTP_Uzytkownik, FTP_Haslo);
                        // The whole file is held in memory before it is written.
                        byte[] fileData = request.DownloadData(FTP_Serwer + "/" + nazwaPliku);
                        System.IO.Directory.CreateDirectory(Path.GetTempPath() + FolderTemp);
                        // File.Create overwrites a temp copy of the same name left by an earlier
                        // download.
                        string temp = SciezkaWKatalogu(Path.GetTempPath() + FolderTemp, nazwaPliku);
                        using (FileStream file = File.Create(temp))
                        {
                            file.Write(fileData, 0, fileData.Length);
                            file.Close();
                            return temp;
                        }
                    }
                }
            }

            throw new Exception("Nieobsługiwany format pliku. Należy wskazać plik z rozszerzeniem typu: xls/xlsx/csv/xml/txt");
        }

        /// <summary>
        /// With a name, downloads that one file without PobierzPlik's extension check; with null,
        /// downloads every name PobierzListePlikow returns. Returns the local paths under the
        /// import subfolder in list order, and an empty listing gives an empty list.
        /// </summary>
        public List<string> PrzygotujPlikiDlaImportu(string nazwaPliku = null)
        {
            List<string> lista_plikow = new List<string>();
            //jeżeli podana została nazwa pliku do pobrania
            if (nazwaPliku != null)
            {
                using (WebClient request = new KlientFTP(FTP_SSL))
                {
                    request.Credentials = new NetworkCredential(FTP_Uzytkownik, FTP_Haslo);
                    byte[] fileData = request.DownloadData(FTP_Serwer + "/" + nazwaPliku);
                    System.IO.Directory.CreateDirectory(Path.GetTempPath() + FolderTemp + "\\import");
                    string temp = SciezkaWKatalogu(Path.GetTempPath() + FolderTemp + "\\import", nazwaPliku);
                    using (FileStream file = File.Create(temp))
                    {
                        file.Write(fileData, 0, fileData.Length);
                        file.Close();
                        lista_plikow.Add(temp);
                        return lista_plikow;
                    }
                }
            }
            //lub pobierz wszystkie pliki z folder FTP
            else
            {
                var lista = PobierzListePlikow();

                foreach (var f in lista)
                {
                    using (WebClient request = new KlientFTP(FTP_SSL))
                    {
                        request.Credentials = new NetworkCredential(FTP_Uzytkownik, FTP_Haslo);
                        // One failed download throws and stops the loop; files saved before it
                        // stay in the temp folder.
                        byte[] fileData = request.DownloadData(FTP_Serwer + "/" + f);
                        System.IO.Directory.CreateDirectory(Path.GetTempPath() + FolderTemp + "\\import");
                        string temp = SciezkaWKatalogu(Path.GetTempPath() + FolderTemp + "\\import", f);
                        using (FileStream file = File.Create(temp))
                        {
                            file.Write(fileData, 0, fileData.Length);
                            file.Close();
                            lista_plikow.Add(temp);
                        }
                    }
                }
            }
            return lista_plikow;
        }

        public void WyslijPlik(string path, string nazwaPliku)
        {
            using (WebClient request = new KlientFTP(FTP_SSL))
            {
                request.Credentials = new NetworkCredential(FTP_Uzytkownik, FTP_Haslo);
                // The remote name goes into the URL and the local path is the source of the
                // upload.
                request.UploadFile(FTP_Serwer + "/" + nazwaPliku, path);
                System.IO.Directory.CreateDirectory(Path.GetTempPath() + FolderTemp);
            }
        }

        /// <summary>
        /// Resolves a server-supplied name inside katalog and throws if the result leaves it. For
        /// example, katalog C:\T\D with a.csv gives C:\T\D\a.csv, while ..\a.csv resolves to
        /// C:\T\a.csv, fails the prefix test and throws.
        /// </summary>
        private static string SciezkaWKatalogu(string katalog, string nazwaPliku)
        {
            string baza = Path.GetFullPath(katalog);
            // The trailing separator makes the prefix test exact, so a sibling such as C:\T\D2
            // cannot pass as inside C:\T\D.
            if (!baza.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baza += Path.DirectorySeparatorChar;
            }
            string pelna = Path.GetFullPath(Path.Combine(baza, nazwaPliku));
            if (!pelna.StartsWith(baza, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("Niepoprawna nazwa pliku: " + nazwaPliku);
            }
            return pelna;
        }

        public string PobierzKatalogTemp()
        {
            return Path.GetTempPath() + FolderTemp + "\\";
        }

        public void WyczyscTemp()
        {
            try
            {
                // The recursive delete removes the import subfolder too; errors such as a file
                // still being open are ignored.
                Directory.Delete(Path.GetTempPath() + FolderTemp + "\\", true);
            }
            catch (Exception)
            {
            }
        }
    }
}
