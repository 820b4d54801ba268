/*
 * Copies the older version's ui.xml settings into the active profile, once, on the first run of
 * the program. It proceeds only when UIManager reports a first run and the file exists, then
 * deserializes UstawieniaUI and copies its values section by section into Dokumenty, Email,
 * Szablon, AntySpam and Automat of the active profile. A Polish text report is built alongside and
 * left in Wersja1_RaportImportu for the user to read. The return value tells the caller whether
 * the changed profile needs saving; a read failure writes an error report but returns false.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using zensatia.UI_UserSettings;

namespace zensatia
{
    /// <summary>
    /// Jednorazowe przeniesienie ustawień starszego okna (plik ui.xml, klasa UstawieniaUI) do
    /// aktywnego profilu przy pierwszym uruchomieniu programu (brak Ustawienia.xml).
    /// (Bez typów WPF — klasę używają też testy pod Mono.)
    /// </summary>
    public static class PrzejscieZWersji1
    {
        /// <summary>
        /// Importuje ui.xml do aktywnego profilu i zapisuje krótki raport w
        /// UstawieniaAplikacji.Wersja1_RaportImportu. True, gdy coś przeniesiono (wtedy wywołujący
        /// zapisuje ustawienia).
        /// </summary>
        public static bool ImportujPrzyPierwszymStarcie()
        {
            // Both early exits leave the profile and Wersja1_RaportImportu untouched.
            if (!UIManager.PierwszeUruchomienie)
                return false;
            if (!File.Exists(UstawieniaGlobalne.SciezkaUstawienUI))
                return false;

            UstawieniaUI ui;
            try
            {
                // The file is only read, never changed or removed, so doing this once depends
                // entirely on the PierwszeUruchomienie flag.
                using (var fs = new FileStream(UstawieniaGlobalne.SciezkaUstawienUI, FileMode.Open, FileAccess.Read, FileShare.Read))
                    ui = (UstawieniaUI)new XmlSerializer(typeof(UstawieniaUI)).Deserialize(fs);
            }
            catch (Exception ex)
            {
                // Uszkodzony ui.xml nie blokuje startu — program rusza z ustawieniami domyślnymi.
                UIManager.Ustawienia.Wersja1_RaportImportu = "Nie udało się odczytać ustawień poprzedniej wersji programu (" +
                    UstawieniaGlobalne.SciezkaUstawienUI + "): " + (ex.InnerException ?? ex).Message +
                    "\n\nProfil ma ustawienia domyślne — uzupełnij je ręcznie.";
                // The profile is not changed on this path; only the error report is set.
                return false;
            }
            // A null result also leaves the profile and the report unchanged.
            if (ui == null)
                return false;

            Profil p = UIManager.Ustawienia.Aktywny;
            var raport = new StringBuilder();
            raport.AppendLine("Przeniesiono ustawienia z poprzedniej wersji programu (" + UstawieniaGlobalne.SciezkaUstawienUI +
                              ") do profilu „" + p.NazwaProfilu + "”:");

            // Dokumenty
            var d = p.Dokumenty;
            // Flags, numbers and dates are copied unconditionally and overwrite profile defaults;
            // pattern texts are copied only when non-blank, so a blank value keeps the profile's
            // default.
            d.WysylajFs = ui.WysylajFs;
            d.WysylajFsPdf = ui.WysylajFsPdf;
            d.WysylajFsXml = ui.WysylajFsXml;
            d.WysylajFsExcel = ui.WysylajFsExcel;
            if (!string.IsNullOrWhiteSpace(ui.WysylajFsWzorzec)) d.WysylajFsWzorzec = ui.WysylajFsWzorzec;
            d.WysylajPai = ui.WysylajPai;
            d.WysylajPaiPdf = ui.WysylajPaiPdf;
            d.WysylajPaiXml = ui.WysylajPaiXml;
            d.WysylajPaiExcel = ui.WysylajPaiExcel;
            if (!string.IsNullOrWhiteSpace(ui.WysylajPaiWzorzec)) d.WysylajPaiWzorzec = ui.WysylajPaiWzorzec;
            d.WysylajKfs = ui.WysylajKfs;
            if (!string.IsNullOrWhiteSpace(ui.WysylajKfsWzorzec)) d.WysylajKfsWzorzec = ui.WysylajKfsWzorzec;
            d.WysylajZw = ui.WysylajZw;
            if (!string.IsNullOrWhiteSpace(ui.WysylajZwWzorzec)) d.WysylajZwWzorzec = ui.WysylajZwWzorzec;
            // Lists are copied only when present; the report line below reads Count on both, so it
            // relies on the profile's own lists being non-null when ui.xml has none.
            if (ui.EksportujMagazyny != null) d.EksportujMagazyny = ui.EksportujMagazyny;
            if (ui.EksportujKategorie != null) d.EksportujKategorie = ui.EksportujKategorie;
            d.EksportOkres_Dzisiaj = ui.EksportOkres_Dzisiaj;
            d.EksportOkres_Wczoraj = ui.EksportOkres_Wczoraj;
            d.EksportOkres_ZOstatnichDni = ui.EksportOkres_ZOstatnichDni;
            d.EksportOkres_ZOstatnichDni_Ilosc = ui.EksportOkres_ZOstatnichDni_Ilosc;
            d.EksportOkres_ZOstatnichDni_PomijajDzisiaj = ui.EksportOkres_ZOstatnichDni_PomijajDzisiaj;
            d.EksportOkres_BiezacyMiesiac = ui.EksportOkres_BiezacyMiesiac;
            d.EksportOkres_PoprzedniMiesiac = ui.EksportOkres_PoprzedniMiesiac;
            d.EksportOkres_WybranyOkres = ui.EksportOkres_WybranyOkres;
            d.EksportOkres_WybranyOkresOd = ui.EksportOkres_WybranyOkresOd;
            d.EksportOkres_WybranyOkresDo = ui.EksportOkres_WybranyOkresDo;
            raport.AppendLine("- dokumenty: FS " + (d.WysylajFs ? "tak" : "nie") + ", PAi " + (d.WysylajPai ? "tak" : "nie") +
                              ", magazyny: " + d.EksportujMagazyny.Count + ", kategorie: " + d.EksportujKategorie.Count);

            // Konto pocztowe
            var e = p.Email;
            // Mail settings are copied as they are, empty values included, so blank fields in
            // ui.xml replace the profile's values.
            e.MailAdres = ui.MailAdres;
            e.MailKopiaDo = ui.MailKopiaDo;
            e.MailSerwer = ui.MailSerwer;
            e.MailUzytkownik = ui.MailUzytkownik;
            e.MailHaslo = ui.MailHaslo;
            e.MailPort = ui.MailPort;
            e.MailSSL = ui.MailSSL;
            e.MailWysylajKopie = ui.MailWysylajKopie;
            raport.AppendLine("- konto pocztowe: " + e.MailAdres + " (serwer " + e.MailSerwer + ":" + e.MailPort + ")");

            // Szablon maila — pusty w ui.xml zostawia domyślny, jak w starszym oknie
            if (!string.IsNullOrWhiteSpace(ui.MailSzablonTytul)) p.Szablon.MailSzablonTytul = ui.MailSzablonTytul;
            if (!string.IsNullOrWhiteSpace(ui.MailSzablonTresc)) p.Szablon.MailSzablonTresc = ui.MailSzablonTresc;
            raport.AppendLine("- szablon maila: „" + p.Szablon.MailSzablonTytul + "”");

            // Antyspam
            var a = p.AntySpam;
            a.AntySpamPauzaCo1Mail = ui.AntySpamPauzaCo1Mail;
            a.AntySpamPauzaCo1Mail_Od = ui.AntySpamPauzaCo1Mail_Od;
            a.AntySpamPauzaCo1Mail_Do = ui.AntySpamPauzaCo1Mail_Do;
            a.AntySpamPauzaCoZadanyCzas = ui.AntySpamPauzaCoZadanyCzas;
            a.AntySpamPauzaCoZadanyCzas_PoWyslaniu = ui.AntySpamPauzaCoZadanyCzas_PoWyslaniu;
            a.AntySpamPauzaCoZadanyCzas_CzasPrzerwy = ui.AntySpamPauzaCoZadanyCzas_CzasPrzerwy;
            raport.AppendLine("- antyspam");

            // Automat
            var au = p.Automat;
            au.UruchamiajEksportAutomatycznie = ui.UruchamiajEksportAutomatycznie;
            au.UruchamiajEksportAutomatycznie_Minuty = ui.UruchamiajEksportAutomatycznie_Minuty;
            au.WysylajTylkoDoKhZeZgoda = ui.WysylajTylkoDoKhZeZgoda;
            au.PomijajWczesniejWyeksportowane = ui.PomijajWczesniejWyeksportowane;
            // Example: enabled with 15 minutes gives "- automat: wysyłka co 15 min".
            raport.AppendLine("- automat: " + (au.UruchamiajEksportAutomatycznie
                ? "wysyłka co " + au.UruchamiajEksportAutomatycznie_Minuty + " min" : "wyłączony"));

            raport.AppendLine();
            raport.Append("Licencji (NIP i klucz) ani połączenia z Subiektem GT poprzednia wersja nie zapisywała — uzupełnij je na ekranie START.");
            // The report is set only here and on the read-failure path.
            UIManager.Ustawienia.Wersja1_RaportImportu = raport.ToString();
            return true;
        }
    }
}
