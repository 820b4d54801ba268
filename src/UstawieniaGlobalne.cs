using ApiNexoDodatki;
using System;
using System.Threading;
using System.Xml.Serialization;
using erpLinker_EDI_XML;
using System.Windows.Forms;

namespace zensatia {
    public static class UstawieniaGlobalne {

        // Stałe
        public static string Wersja = "1.2.0";


        public static readonly string LinkPobierz = "https://www.dodatki-erp.example/moduly/gt/automatyczne_wysylanie_dokumentow.html#pobieranie";
        public static readonly string LinkKup = "https://www.dodatki-erp.example/moduly/gt/automatyczne_wysylanie_dokumentow.html#kup";

        public static readonly string FolderUstawienUI = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Artoit\SGT_WYSYLKA_DOKUMENTOW";
        public static readonly string SciezkaUstawienUI = FolderUstawienUI + @"\ui.xml";
        public static readonly string SciezkaLogow = FolderUstawienUI + @"\logi";

        // Licencje
        static DaneProgramu DaneDodatku = new DaneProgramu();
        public static string PodanyKlucz = "";
        public static string[] InfoOWersji;

        public static DaneProgramu Pobierz_DaneDodatku() {
            DaneDodatku.Symbol = "wysylanieDok_GT";
            DaneDodatku.Wersja = Wersja;
            DaneDodatku.Nazwa = "Subiekt GT - Wysyłanie dokumentów";

            return DaneDodatku;
        }


        public static bool CzyWaznaLicencja(string nip) {
            bool zwroc = false;

            try {
                if (nip != "demo") {
                    var dane = Pobierz_DaneDodatku();

                    if (dane != null) {
                        Licencja licenc = null;

                        for (int i = 0; i < 5; i++) {
                            try {
                                licenc = ApiZenrilor.PobierzLicencje(nip, dane.Symbol);
                                if (licenc != null)
                                    break;
                            } catch (Exception) {
                                Thread.Sleep(5000);
                            }
                        }

                        if (licenc.Klucz != null && licenc.Klucz != "" && licenc.Klucz == PodanyKlucz && licenc.WaznaDo >= licenc.DataDzis) {
                            if (licenc.Zablokowana != true) {
                                zwroc = true;
                            } else {
                                zwroc = false;
                            }
                        }
                    }
                }
            } catch {

            }

            return zwroc;
        }
    }
}
