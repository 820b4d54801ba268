/*
 * Ustawienia starszego okna (Wizrad), zapisywane przez XmlSerializer do pliku ui.xml
 * (UstawieniaGlobalne.SciezkaUstawienUI): wysyłane dokumenty, okres, magazyny i kategorie, konto
 * pocztowe, szablon wiadomości, antyspam i automat. Program (WPF) buduje z profilu taki sam obiekt
 * dla wysyłki (EksportService.WczytajUstawienia). Konstruktor daje wartości pierwszego uruchomienia.
 */
using System;
using System.Collections.Generic;

namespace zensatia
{
    /// <summary>
    /// Every property has a public getter and setter, and the class has a parameterless
    /// constructor, as XmlSerializer needs; properties absent from a saved file keep the
    /// constructor's values.
    /// </summary>
    public class UstawieniaUI
    {
        // Automat
        public bool UruchamiajEksportAutomatycznie { get; set; }
        /// <summary>
        /// Default 60 is set by the constructor.
        /// </summary>
        public int UruchamiajEksportAutomatycznie_Minuty { get; set; }
        public bool PomijajWczesniejWyeksportowane { get; set; }
        public bool WysylajTylkoDoKhZeZgoda { get; set; }

        // Faktury sprzedaży
        public bool WysylajFs { get; set; }
        /// <summary>
        /// Template names are stored as text and compared by exact name, defaulting to Domyślny.
        /// </summary>
        public string WysylajFsWzorzec { get; set; }
        public bool WysylajFsPdf { get; set; }
        public bool WysylajFsXml { get; set; }
        public bool WysylajFsExcel { get; set; }

        // Paragony imienne
        public bool WysylajPai { get; set; }
        public string WysylajPaiWzorzec { get; set; }
        public bool WysylajPaiPdf { get; set; }
        public bool WysylajPaiXml { get; set; }
        public bool WysylajPaiExcel { get; set; }

        // Korekty faktur i zwroty
        public bool WysylajKfs { get; set; }
        public string WysylajKfsWzorzec { get; set; }
        public bool WysylajZw { get; set; }
        public string WysylajZwWzorzec { get; set; }

        // Symbole magazynów i nazwy kategorii
        public List<string> EksportujMagazyny { get; set; }
        public List<string> EksportujKategorie { get; set; }

        // Okres wysyłki
        public bool EksportOkres_Dzisiaj { get; set; }
        public bool EksportOkres_Wczoraj { get; set; }
        public bool EksportOkres_ZOstatnichDni { get; set; }
        /// <summary>
        /// Defaults to 1.
        /// </summary>
        public int EksportOkres_ZOstatnichDni_Ilosc { get; set; }
        public bool EksportOkres_ZOstatnichDni_PomijajDzisiaj { get; set; }
        public bool EksportOkres_BiezacyMiesiac { get; set; }
        public bool EksportOkres_PoprzedniMiesiac { get; set; }
        public bool EksportOkres_WybranyOkres { get; set; }
        /// <summary>
        /// The custom range is computed at construction and keeps the time of day: built at 10:00
        /// on day 15, it runs from 10:00 on day 8 to 10:00 on day 15.
        /// </summary>
        public DateTime EksportOkres_WybranyOkresOd { get; set; }
        public DateTime EksportOkres_WybranyOkresDo { get; set; }

        // Konto pocztowe
        public string MailAdres { get; set; }
        public string MailKopiaDo { get; set; }
        public string MailSerwer { get; set; }
        public string MailUzytkownik { get; set; }
        /// <summary>
        /// MailHaslo starts empty, so nothing is set there until the user enters it.
        /// </summary>
        public string MailHaslo { get; set; }
        /// <summary>
        /// Defaults to 587 with MailSSL false.
        /// </summary>
        public int MailPort { get; set; }
        public bool MailSSL { get; set; }
        public bool MailWysylajKopie { get; set; }

        // Szablon wiadomości
        public string MailSzablonTytul { get; set; }
        public string MailSzablonTresc { get; set; }

        // Antyspam
        public bool AntySpamPauzaCo1Mail { get; set; }
        public int AntySpamPauzaCo1Mail_Od { get; set; }
        public int AntySpamPauzaCo1Mail_Do { get; set; }
        public bool AntySpamPauzaCoZadanyCzas { get; set; }
        public int AntySpamPauzaCoZadanyCzas_PoWyslaniu { get; set; }
        public int AntySpamPauzaCoZadanyCzas_CzasPrzerwy { get; set; }

        /// <summary>
        /// First-run values: FS and PAI sending on with PDF only, corrections and returns off,
        /// automatic run off, and earlier exported documents skipped.
        /// </summary>
        public UstawieniaUI()
        {
            UruchamiajEksportAutomatycznie = false;
            UruchamiajEksportAutomatycznie_Minuty = 60;
            PomijajWczesniejWyeksportowane = true;
            WysylajTylkoDoKhZeZgoda = false;

            WysylajFs = true;
            WysylajFsWzorzec = "Domyślny";
            WysylajFsPdf = true;
            WysylajFsXml = false;
            WysylajFsExcel = false;
            WysylajPai = true;
            WysylajPaiWzorzec = "Domyślny";
            WysylajPaiPdf = true;
            WysylajPaiXml = false;
            WysylajPaiExcel = false;
            WysylajKfs = false;
            WysylajKfsWzorzec = "Domyślny";
            WysylajZw = false;
            WysylajZwWzorzec = "Domyślny";

            EksportujMagazyny = new List<string>();
            EksportujKategorie = new List<string>();

            EksportOkres_Dzisiaj = true;
            EksportOkres_ZOstatnichDni_Ilosc = 1;
            EksportOkres_WybranyOkresOd = DateTime.Now.AddDays(-7);
            EksportOkres_WybranyOkresDo = DateTime.Now;

            MailAdres = "kontakt@mojadomena.pl";
            MailKopiaDo = "faktury@mojadomena.pl";
            MailSerwer = "smtp.mojadomena.pl";
            MailUzytkownik = "kontakt@mojadomena.pl";
            MailHaslo = "";
            MailPort = 587;
            MailSSL = false;
            MailWysylajKopie = false;

            MailSzablonTytul = "Wystawiliśmy dokument sprzedaży - <<NumerDokumentu>>";
            // Lines are separated with \n only, not \r\n.
            MailSzablonTresc = "Dzień dobry,\n\nw załączniku przesyłamy dokument sprzedaży <<NumerDokumentu>> na kwotę <<WartoscDokumentu>> zł.\n\nAdres dostawy:\n<<AdresDostawy>>\n<<Uwagi>>\n\nPozdrawiamy";

            AntySpamPauzaCo1Mail = true;
            AntySpamPauzaCo1Mail_Od = 5;
            AntySpamPauzaCo1Mail_Do = 5;
            AntySpamPauzaCoZadanyCzas = true;
            AntySpamPauzaCoZadanyCzas_PoWyslaniu = 20;
            AntySpamPauzaCoZadanyCzas_CzasPrzerwy = 300;
        }
    }
}
