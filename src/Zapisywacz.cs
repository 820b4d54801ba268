/*
 * Zapisuje na dysk pliki jednego dokumentu, które idą jako załączniki wiadomości: arkusz Excel,
 * XML dokumentu (PreDokument przez XmlSerializer) i ścieżkę, pod którą Sfera drukuje PDF. Pliki
 * trafiają do folderu tymczasowego tego procesu i mają nazwę numeru dokumentu oczyszczoną
 * z niedozwolonych znaków; wołający usuwa je po wysyłce. Postęp idzie przez BackgroundWorker.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using OfficeOpenXml;
using zenrilor.PreEncjeERP;

namespace zensatia
{
    public class Zapisywacz
    {
        private BackgroundWorker worker;
        private UstawieniaUI uiSettings;

        // Osobny folder na proces: okno i zadanie w tle nie nadpiszą sobie plików o tym samym numerze
        private readonly string folder = Path.Combine(Path.GetTempPath(), "SGT_WYSYLKA_DOKUMENTOW", System.Diagnostics.Process.GetCurrentProcess().Id.ToString());

        public Zapisywacz(BackgroundWorker bgWorker, UstawieniaUI uiSettings)
        {
            worker = bgWorker;
            this.uiSettings = uiSettings;
        }

        public string Zapisz_Dysk_PojedynczyExcel(ExcelPackage excel, string numer)
        {
            string sciezka = SciezkaPliku(numer, ".xlsx");
            try
            {
                worker?.ReportProgress(0, new WiadomoscLoga("Zapisywanie pliku Excel [" + Path.GetFileName(sciezka) + "] na dysku", ERodzajInfo.Sukces));
                excel.SaveAs(new FileInfo(sciezka));
                worker?.ReportProgress(0, new WiadomoscLoga("Zapisano plik [" + Path.GetFileName(sciezka) + "] na dysku", ERodzajInfo.Sukces));
            }
            catch (Exception ex)
            {
                throw new Exception("Błąd podczas zapisywania pliku [" + Path.GetFileName(sciezka) + "] na dysku: " + ex.Message);
            }
            return sciezka;
        }

        public string Zapisz_Dysk_PreDocument(PreDokument dokument)
        {
            string sciezka = SciezkaPliku(dokument.NumerPelny, ".xml");
            try
            {
                worker?.ReportProgress(0, new WiadomoscLoga("Zapisywanie pliku XML [" + Path.GetFileName(sciezka) + "] na dysku", ERodzajInfo.Sukces));
                XmlSerializer serializer = new XmlSerializer(typeof(PreDokument));
                using (StreamWriter writer = new StreamWriter(sciezka, false, new UTF8Encoding(false)))
                {
                    serializer.Serialize(writer, dokument);
                }
                worker?.ReportProgress(0, new WiadomoscLoga("Zapisano plik [" + Path.GetFileName(sciezka) + "] na dysku", ERodzajInfo.Sukces));
            }
            catch (Exception ex)
            {
                throw new Exception("Błąd podczas zapisywania pliku [" + Path.GetFileName(sciezka) + "] na dysku: " + (ex.InnerException ?? ex).Message);
            }
            return sciezka;
        }

        // Sam PDF drukuje Sfera pod zwróconą ścieżką
        public string Zapisz_Dysk_PojedynczyPdf_Path(string numer)
        {
            string sciezka = SciezkaPliku(numer, ".pdf");
            if (File.Exists(sciezka))
                File.Delete(sciezka);
            return sciezka;
        }

        private string SciezkaPliku(string numer, string rozszerzenie)
        {
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, Funkcje.CzyscDlaNazwyPliku(numer) + rozszerzenie);
        }
    }
}
