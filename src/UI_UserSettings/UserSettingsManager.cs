/*
 * Loads and saves the application settings as XML in UstawieniaGlobalne.FolderUstawienUI. The
 * settings are a UstawieniaAplikacji holding named profiles plus window options. Wczytaj reads the
 * file with retries, restores it from the .bak copy when only that exists, or starts from defaults
 * when neither exists. Zapisz writes a temporary file and swaps it in, keeping the previous
 * version as .bak. The private flag _znanaZawartoscPliku ties the two: Zapisz writes nothing
 * unless the last Wczytaj finished, so call Wczytaj first. Passwords are serialized only in their
 * encrypted fields.
 */
using zensatia.Serwis;
using System;
using System.IO;
using System.Xml.Serialization;

namespace zensatia.UI_UserSettings
{
    public static class UIManager
    {
        public static string SciezkaPliku => LocalPath;

        public static void Zapisz()
        {
            // The flag is false before any Wczytaj and after a Wczytaj that threw. In that case
            // nothing is written and only a log line records the skip.
            if (!_znanaZawartoscPliku)
            {
                Loguj("Pominięto zapis ustawień: nie udało się wcześniej wczytać pliku, " +
                      "więc zapis nadpisałby istniejącą konfigurację pustymi danymi. " +
                      "Zamknij program i sprawdź plik: " + LocalPath);
                return;
            }

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(UstawieniaAplikacji));

            if (!Directory.Exists(Path.GetDirectoryName(LocalPath)))
                Directory.CreateDirectory(Path.GetDirectoryName(LocalPath));

            // The temporary file sits next to the target, on the same volume, so File.Replace and
            // File.Move can swap it in.
            string tmp = LocalPath + ".tmp";
            string bak = LocalPath + ".bak";
            // There are up to five attempts. An IOException on attempts 1–4 waits 100 ms; on the
            // fifth, the error is logged, the temporary file is removed and the method returns
            // without throwing. Exceptions other than IOException propagate.
            for (int i = 1; ; i++)
            {
                try
                {
                    // FileMode.Create truncates a temporary file left by an earlier failed run,
                    // and FileShare.None blocks other access while writing.
                    using (var fs = new FileStream(tmp, FileMode.Create, FileAccess.Write, FileShare.None))
                        xmlSerializer.Serialize(fs, Ustawienia);

                    // File.Replace puts the new file in place and moves the previous one to .bak,
                    // overwriting the older backup; the true argument ignores metadata merge
                    // errors. The very first save uses Move, so a .bak appears only from the
                    // second save on.
                    if (File.Exists(LocalPath))
                        File.Replace(tmp, LocalPath, bak, true);
                    else
                        File.Move(tmp, LocalPath);
                    return;
                }
                catch (IOException) when (i < 5) { System.Threading.Thread.Sleep(100); }
                catch (IOException ex)
                {
                    Loguj("Nie udało się zapisać ustawień (plik zajęty): " + ex.Message);
                    try { if (File.Exists(tmp)) File.Delete(tmp); } catch { }
                    return;
                }
            }
        }

        // Diagnostyka wczytywania.
        public static string OstatnieOstrzezenieWczytania { get; private set; }
        /// <summary>
        /// Set only when neither the settings file nor its .bak exists, that is, when defaults were
        /// created.
        /// </summary>
        public static bool PierwszeUruchomienie { get; private set; }
        // Czy plik ustawień został w tym procesie wczytany (MailSender bierze wtedy konto z profilu).
        public static bool Wczytano { get; private set; }

        // Ponowienie odczytu przy chwilowym zajęciu pliku + przywrócenie z .bak.
        // Przy braku pliku odczyt jest ponawiany, a potem plik jest przywracany
        // z kopii zapasowej (.bak powstaje przy każdym zapisie);
        // gdy brak i jej — czysty domyślny config (pierwsze uruchomienie).
        public static void Wczytaj()
        {
            // The state is reset first, so a call that throws leaves Zapisz blocked and no stale
            // warning behind.
            _znanaZawartoscPliku = false;
            OstatnieOstrzezenieWczytania = null;
            PierwszeUruchomienie = false;

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(UstawieniaAplikacji));
            string bak = LocalPath + ".bak";
            bool przywroconoZBak = false;

            // The counter i is shared by both paths. An IOException while reading is retried up to
            // nine times, 150 ms apart. The tenth, or any other exception such as malformed XML
            // from the serializer, propagates with _znanaZawartoscPliku still false.
            for (int i = 1; ; i++)
            {
                if (!File.Exists(LocalPath))
                {
                    if (!File.Exists(bak))
                    {
                        // Fresh defaults count as known content, so the first Zapisz may create
                        // the file.
                        Ustawienia = new UstawieniaAplikacji();
                        _znanaZawartoscPliku = true;
                        PierwszeUruchomienie = true;
                        break;
                    }
                    // With only the .bak present, the method waits up to nine times 150 ms for the
                    // main file to reappear before restoring it.
                    if (i < 10) { System.Threading.Thread.Sleep(150); continue; }
                    // The main file vanished again after one restore, so the method gives up
                    // instead of restoring in a loop.
                    if (przywroconoZBak)
                        throw new FileNotFoundException(
                            "Plik ustawień znika mimo przywrócenia z kopii zapasowej (" + bak +
                            "). Zamknij inne uruchomione kopie programu i sprawdź, czy antywirus " +
                            "lub synchronizacja nie usuwa tego pliku.", LocalPath);
                    // Because overwrite is false, the copy fails if the file has reappeared
                    // meanwhile; any copy failure is rethrown as FileNotFoundException.
                    try { File.Copy(bak, LocalPath, false); }
                    catch (Exception z)
                    {
                        throw new FileNotFoundException(
                            "Plik ustawień nie istnieje, a nie udało się przywrócić go z kopii " +
                            "zapasowej (" + bak + "): " + z.Message + ". Przywróć plik z kopii " +
                            "ręcznie albo zamknij inne uruchomione kopie programu i spróbuj ponownie.",
                            LocalPath);
                    }
                    // By this point i is at least 10, so the read of the restored file gets no
                    // further IOException retries.
                    przywroconoZBak = true;
                    OstatnieOstrzezenieWczytania =
                        "Plik ustawień " + LocalPath + " nie istniał — przywrócono go z kopii " +
                        "zapasowej (" + bak + "). Sprawdź w programie, czy profile i ustawienia " +
                        "są aktualne.";
                    Loguj(OstatnieOstrzezenieWczytania, ERodzajInfo.Ostrzezenie);
                    continue; // ponów odczyt już z przywróconym plikiem
                }

                try
                {
                    // FileShare.Read lets other readers open the file at the same time but blocks
                    // writers during deserialization.
                    using (var fs = new FileStream(LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                        Ustawienia = (UstawieniaAplikacji)xmlSerializer.Deserialize(fs);
                    // Profiles read from older XML may lack sections; UzupelnijBraki fills them
                    // before anything uses them.
                    if (Ustawienia.Profile != null)
                        foreach (var p in Ustawienia.Profile)
                            p.UzupelnijBraki();
                    _znanaZawartoscPliku = true;
                    break;
                }
                catch (IOException) when (i < 10) { System.Threading.Thread.Sleep(150); }
            }
            // Reached only when the loop exits normally; an exception leaves Wczytano unchanged.
            Wczytano = true;
        }

        /// <summary>
        /// Errors are the default kind here. Each call builds a new PlikLog that writes to the
        /// daily "ustawienia" file in SciezkaLogow.
        /// </summary>
        private static void Loguj(string wiadomosc, ERodzajInfo rodzaj = ERodzajInfo.Blad)
        {
            // Diagnostyka nie może nigdy przerwać zapisu/odczytu ustawień.
            try { new Serwis.PlikLog(UstawieniaGlobalne.SciezkaLogow, "ustawienia").Loguj(wiadomosc, rodzaj); }
            catch { /* diagnostyka nie może przerwać zapisu/odczytu ustawień */ }
        }

        // Plik ustawień w folderze UstawieniaGlobalne.FolderUstawienUI.
        private static string LocalPath = System.IO.Path.Combine(UstawieniaGlobalne.FolderUstawienUI, "Ustawienia.xml");
        /// <summary>
        /// Wczytaj replaces this object as a whole, so references taken earlier keep pointing at
        /// the old settings.
        /// </summary>
        public static UstawieniaAplikacji Ustawienia = new UstawieniaAplikacji();

        // Czy Ustawienia reprezentują zawartość zapisaną na dysku. False tylko,
        // gdy plik istniał, ale nie udało się go wczytać — wtedy Zapisz() odmawia
        // nadpisania (chroni poprawną konfigurację przed utratą po chwilowym
        // zajęciu pliku). Brak pliku (pierwsze uruchomienie) = true.
        private static bool _znanaZawartoscPliku = false;
    }

    /// <summary>
    /// Root object of the settings XML; every public read/write property not marked XmlIgnore is
    /// saved.
    /// </summary>
    public class UstawieniaAplikacji
    {
        // Lista profili połączeń i nazwa aktywnego profilu.
        public System.Collections.Generic.List<Profil> Profile { get; set; }
        public string AktywnyProfilNazwa { get; set; }

        // Aktywny profil; bezpieczeństwo starych pustych instalacji / brakującego znacznika
        [XmlIgnore]
        public Profil Aktywny
        {
            // The getter repairs the data as it reads it. A null or empty list gets one "Domyślny"
            // profile, and an unknown name is replaced. For example, profiles "A" and "B" with
            // AktywnyProfilNazwa "C" return "A" and set the name to "A". The match here is
            // case-sensitive.
            get
            {
                if (Profile == null) Profile = new System.Collections.Generic.List<Profil>();
                if (Profile.Count == 0) Profile.Add(new Profil { NazwaProfilu = "Domyślny" });
                var p = System.Linq.Enumerable.FirstOrDefault(Profile, x => x.NazwaProfilu == AktywnyProfilNazwa);
                if (p == null) { p = Profile[0]; AktywnyProfilNazwa = p.NazwaProfilu; }
                return p;
            }
        }

        /// <summary>
        /// The window position, size and maximized state are stored once for the whole application,
        /// not per profile.
        /// </summary>
        public double Window_posY { get; set; }
        public double Window_posX { get; set; }
        public double Window_width { get; set; }
        public double Window_height { get; set; }
        public bool Window_StateMaxim { get; set; }

        // Opcje okna głównego — wspólne dla wszystkich profili.
        public bool Wersja1_NiePokazujOkna { get; set; }
        public string Wersja1_RaportImportu { get; set; }

        /// <summary>
        /// XmlSerializer runs this constructor before reading, so elements missing from the XML
        /// keep these values.
        /// </summary>
        public UstawieniaAplikacji()
        {
            Profile = new System.Collections.Generic.List<Profil>();
            AktywnyProfilNazwa = "Domyślny";
        }

        // Czy istnieje profil o podanej nazwie (bez rozróżniania wielkości liter).
        public bool CzyIstniejeProfil(string nazwa)
        {
            // The name comparison here is ordinal and ignores case, unlike the exact match in
            // Aktywny; "domyślny" counts as "Domyślny".
            if (Profile == null) return false;
            return System.Linq.Enumerable.Any(Profile,
                x => string.Equals(x.NazwaProfilu, nazwa, System.StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// One named set of SQL, ERP, licence, mail and export options; the active one is chosen by
    /// name in UstawieniaAplikacji.
    /// </summary>
    public class Profil
    {
        public string NazwaProfilu { get; set; }

        // Połączenie z bazą SQL
        public string MSSQL_Adres { get; set; }
        public bool MSSQL_Autentykacja { get; set; }
        public string MSSQL_User { get; set; }

        // Hasło SQL — w XML przechowywane zaszyfrowane w MSSQL_PasswordEnc;
        // odczyt rozszyfrowuje, zapis szyfruje.
        [XmlIgnore]
        public string MSSQL_Password
        {
            // Every read decrypts MSSQL_PasswordEnc and every write re-encrypts into it; only the
            // encrypted field is serialized.
            get { return Serwis.SzyfrowanieHasla.Odszyfruj(MSSQL_PasswordEnc); }
            set { MSSQL_PasswordEnc = Serwis.SzyfrowanieHasla.Zaszyfruj(value); }
        }
        public string MSSQL_PasswordEnc { get; set; }
        public bool MSSQL_SkonfigurowanoPolaczenie { get; set; }

        // Logowanie do ERP
        public string ERP_Podmiot { get; set; }
        public string ERP_Operator { get; set; }

        // Hasło ERP — jak powyżej (odczyt rozszyfrowany z ERP_HasloEnc, zapis
        // szyfruje).
        [XmlIgnore]
        public string ERP_Haslo
        {
            get { return Serwis.SzyfrowanieHasla.Odszyfruj(ERP_HasloEnc); }
            set { ERP_HasloEnc = Serwis.SzyfrowanieHasla.Zaszyfruj(value); }
        }
        public string ERP_HasloEnc { get; set; }
        public bool ERP_ZapisujHaslo { get; set; }

        // Dane licencji
        public string Licencja_NIP { get; set; }
        public string Licencja_Klucz { get; set; }

        // Zakładki: Dokumenty / E-Mail / Szablon / AntySpam / Automat
        public DokumentySettings Dokumenty { get; set; }
        public EmailSettings Email { get; set; }
        public SzablonSettings Szablon { get; set; }
        public AntySpamSettings AntySpam { get; set; }
        public AutomatSettings Automat { get; set; }

        // Wyłączenie stopki wiadomości
        public bool WylaczStopke { get; set; }

        // Raport logów do administratora
        public bool Logi_WysylajRaport { get; set; }
        public string Logi_AdresAdmina { get; set; }
        public ETrybRaportu Logi_Tryb { get; set; }

        // Domyślne wartości nowego profilu.
        public Profil()
        {
            NazwaProfilu = "Domyślny";

            // Defaults for a new profile; the password fields start as empty encrypted strings.
            MSSQL_Adres = @"(local)\INSERTGT"; MSSQL_Autentykacja = true; MSSQL_User = "sa";
            MSSQL_PasswordEnc = ""; MSSQL_SkonfigurowanoPolaczenie = false;
            ERP_Podmiot = ""; ERP_Operator = ""; ERP_HasloEnc = ""; ERP_ZapisujHaslo = false;
            Licencja_NIP = "demo"; Licencja_Klucz = "demo";
            Dokumenty = new DokumentySettings();
            Email = new EmailSettings();
            Szablon = new SzablonSettings();
            AntySpam = new AntySpamSettings();
            Automat = new AutomatSettings();
            WylaczStopke = false;

            // Raport logów
            Logi_WysylajRaport = false;
            Logi_AdresAdmina = "";
            Logi_Tryb = ETrybRaportu.TylkoBledy;
        }

        // Uzupełnia brakujące sekcje profilu (np. po wczytaniu starszego pliku XML).
        public void UzupelnijBraki()
        {
            // A blank or whitespace-only name falls back to "Domyślny"; null sections and export
            // lists are replaced with defaults, and existing values are left alone.
            if (string.IsNullOrWhiteSpace(NazwaProfilu)) NazwaProfilu = "Domyślny";
            if (Dokumenty == null) Dokumenty = new DokumentySettings();
            if (Email == null) Email = new EmailSettings();
            if (Szablon == null) Szablon = new SzablonSettings();
            if (AntySpam == null) AntySpam = new AntySpamSettings();
            if (Automat == null) Automat = new AutomatSettings();
            if (Dokumenty.EksportujMagazyny == null) Dokumenty.EksportujMagazyny = new System.Collections.Generic.List<string>();
            if (Dokumenty.EksportujKategorie == null) Dokumenty.EksportujKategorie = new System.Collections.Generic.List<string>();
        }

        // Kopia profilu — serializacja, bez wspólnych referencji.
        public Profil Klonuj()
        {
            // Makes a deep copy by an XML round trip, so only serialized members are copied. The
            // passwords come along through their encrypted fields.
            var ser = new XmlSerializer(typeof(Profil));
            using (var ms = new MemoryStream())
            {
                ser.Serialize(ms, this);
                ms.Position = 0;
                return (Profil)ser.Deserialize(ms);
            }
        }

        /// <summary>
        /// The text form of a profile is its name.
        /// </summary>
        public override string ToString() => NazwaProfilu;
    }

    public class DokumentySettings
    {
        // Wysyłaj dokumenty z rejestru FS
        public bool WysylajFs { get; set; }
        public string WysylajFsWzorzec { get; set; }
        public bool WysylajFsPdf { get; set; }
        public bool WysylajFsXml { get; set; }
        public bool WysylajFsExcel { get; set; }
        // Filtr KSeF — w XML zapisywany jako nazwa wartości enuma.
        [XmlIgnore]
        public EFiltrKSeF FiltrKSeF { get; set; }
        /// <summary>
        /// The enum is stored under the element name FiltrKSeF as its member name. Parsing ignores
        /// case, and anything unparsable or undefined falls back to default(EFiltrKSeF). For
        /// example, "wszystkie" gives Wszystkie, while "99" parses as a number but fails IsDefined.
        /// </summary>
        [XmlElement("FiltrKSeF")]
        public string FiltrKSeFXml
        {
            get { return FiltrKSeF.ToString(); }
            set
            {
                EFiltrKSeF v;
                FiltrKSeF = Enum.TryParse(value, true, out v) && Enum.IsDefined(typeof(EFiltrKSeF), v) ? v : default(EFiltrKSeF);
            }
        }

        // Wysyłaj dokumenty z rejestru PAI
        public bool WysylajPai { get; set; }
        public string WysylajPaiWzorzec { get; set; }
        public bool WysylajPaiPdf { get; set; }
        public bool WysylajPaiXml { get; set; }
        public bool WysylajPaiExcel { get; set; }

        // KFS / ZW
        public bool WysylajKfs { get; set; }
        public string WysylajKfsWzorzec { get; set; }
        public bool WysylajZw { get; set; }
        public string WysylajZwWzorzec { get; set; }

        /// <summary>
        /// Lists of names that limit the export; UzupelnijBraki replaces them with empty lists when
        /// the XML leaves them null.
        /// </summary>
        public System.Collections.Generic.List<string> EksportujMagazyny { get; set; }
        public System.Collections.Generic.List<string> EksportujKategorie { get; set; }

        // Okres wysyłki
        public bool EksportOkres_Dzisiaj { get; set; }
        public bool EksportOkres_Wczoraj { get; set; }
        public bool EksportOkres_ZOstatnichDni { get; set; }
        /// <summary>
        /// Number of days back used with EksportOkres_ZOstatnichDni; the default is 1.
        /// </summary>
        public int EksportOkres_ZOstatnichDni_Ilosc { get; set; }
        public bool EksportOkres_ZOstatnichDni_PomijajDzisiaj { get; set; }
        public bool EksportOkres_BiezacyMiesiac { get; set; }
        public bool EksportOkres_PoprzedniMiesiac { get; set; }
        public bool EksportOkres_WybranyOkres { get; set; }
        public DateTime EksportOkres_WybranyOkresOd { get; set; }
        public DateTime EksportOkres_WybranyOkresDo { get; set; }

        // Wartości domyślne.
        public DokumentySettings()
        {
            WysylajFs = true;
            WysylajFsWzorzec = "Domyślny";
            WysylajFsPdf = true;
            WysylajFsXml = true;
            WysylajFsExcel = true;
            FiltrKSeF = EFiltrKSeF.Wszystkie;
            WysylajPai = true;
            WysylajPaiWzorzec = "Domyślny";
            WysylajPaiPdf = true;
            WysylajPaiXml = false;
            WysylajPaiExcel = false;
            WysylajKfs = false;
            WysylajKfsWzorzec = "Domyślny";
            WysylajZw = false;
            WysylajZwWzorzec = "Domyślny";
            EksportujMagazyny = new System.Collections.Generic.List<string>();
            EksportujKategorie = new System.Collections.Generic.List<string>();
            EksportOkres_Dzisiaj = true;
            EksportOkres_ZOstatnichDni_Ilosc = 1;
            EksportOkres_ZOstatnichDni_PomijajDzisiaj = false;
            // The default custom range is the seven days before the object is built. Values read
            // from the XML replace it.
            EksportOkres_WybranyOkresOd = DateTime.Now.AddDays(-7);
            EksportOkres_WybranyOkresDo = DateTime.Now;
        }
    }

    public class EmailSettings
    {
        public string MailAdres { get; set; }
        public string MailKopiaDo { get; set; }
        public string MailSerwer { get; set; }
        public string MailUzytkownik { get; set; }

        // Hasło SMTP — jak przy SQL/ERP: odczyt rozszyfrowuje MailHasloEnc,
        // zapis szyfruje.
        [XmlIgnore]
        public string MailHaslo
        {
            get { return Serwis.SzyfrowanieHasla.Odszyfruj(MailHasloEnc); }
            set { MailHasloEnc = Serwis.SzyfrowanieHasla.Zaszyfruj(value); }
        }
        /// <summary>
        /// Only this encrypted form of the SMTP password is written to the XML; MailHaslo decrypts
        /// it on each read.
        /// </summary>
        public string MailHasloEnc { get; set; }
        public int MailPort { get; set; }
        public bool MailSSL { get; set; }
        public bool MailWysylajKopie { get; set; }

        // Przykładowe wartości nowego profilu, bez hasła.
        public EmailSettings()
        {
            MailAdres = "klient@mojadomena.pl";
            MailKopiaDo = "klient@jegodomena.pl";
            MailSerwer = "smtp.mojadomena.pl";
            MailUzytkownik = "kontakt@mojadomena.pl";
            MailHasloEnc = "";
            // New profiles default to port 587 with MailSSL off and no copy sent.
            MailPort = 587;
            MailSSL = false;
            MailWysylajKopie = false;
        }
    }

    public class SzablonSettings
    {
        public string MailSzablonTytul { get; set; }
        public string MailSzablonTresc { get; set; }

        // Domyślny tytuł i treść wiadomości (HTML ze znacznikami <<...>>).
        public SzablonSettings()
        {
            // The placeholders in double angle brackets are kept literally in the stored title and
            // body.
            MailSzablonTytul = "Faktura <<NumerDokumentu>> z podziękowaniem za współpracę";
            MailSzablonTresc = "<div style=\"font-family: 'Segoe UI', Tahoma, Geneva, Verdana, sans-serif; color: #444; max-width: 650px; border: 1px solid #e0e0e0; border-top: 4px solid #0D5D95; border-radius: 4px; padding: 20px; box-shadow: 0 2px 5px rgba(0,0,0,0.05);\">\r\n    <h2 style=\"color: #0D5D95; margin-top: 0;\">Dokument sprzedaży <<NumerDokumentu>></h2>\r\n    <p>Szanowni Państwo,<br />\r\n    z przyjemnością informujemy, że zamówienie zostało zrealizowane. W załączniku do niniejszej wiadomości znajduje się dokument sprzedaży.</p>\r\n    \r\n    <table style=\"width: 100%; border-collapse: collapse; margin: 20px 0;\">\r\n        <tr>\r\n            <td style=\"padding: 10px; border-bottom: 1px solid #eee; width: 40%; color: #666;\">Numer dokumentu:</td>\r\n            <td style=\"padding: 10px; border-bottom: 1px solid #eee; font-weight: bold;\"><<NumerDokumentu>></td>\r\n        </tr>\r\n        <tr>\r\n            <td style=\"padding: 10px; border-bottom: 1px solid #eee; color: #666;\">Wartość:</td>\r\n            <td style=\"padding: 10px; border-bottom: 1px solid #eee; font-weight: bold;\"><<WartoscDokumentu>></td>\r\n        </tr>\r\n        <tr>\r\n            <td style=\"padding: 10px; border-bottom: 1px solid #eee; color: #666;\">Powiązane zamówienie:</td>\r\n            <td style=\"padding: 10px; border-bottom: 1px solid #eee;\"><<NumerRealizowanegoZK>></td>\r\n        </tr>\r\n    </table>\r\n\r\n    <h4 style=\"color: #555; margin-bottom: 5px;\">Adres dostawy:</h4>\r\n    <div style=\"background: #f9f9f9; padding: 10px; border-radius: 3px; font-size: 13px;\">\r\n        <<AdresDostawy>>\r\n    </div>\r\n\r\n    <p style=\"color: #666; font-size: 13px; margin-top: 20px;\"><em><<Uwagi>></em></p>\r\n\r\n    <p style=\"margin-top: 30px; font-size: 14px;\">Dziękujemy za zaufanie i zapraszamy do ponownych zakupów.</p>\r\n</div>";
        }
    }

    // Pauzy między wysyłanymi wiadomościami.
    public class AntySpamSettings
    {
        public bool AntySpamPauzaCo1Mail { get; set; }
        /// <summary>
        /// Bounds of the pause after each message, used when AntySpamPauzaCo1Mail is on; the
        /// defaults are 1 and 30.
        /// </summary>
        public int AntySpamPauzaCo1Mail_Od { get; set; }
        public int AntySpamPauzaCo1Mail_Do { get; set; }
        public bool AntySpamPauzaCoZadanyCzas { get; set; }
        /// <summary>
        /// Number of messages after which a longer break is taken (default 20); the break length
        /// defaults to 300.
        /// </summary>
        public int AntySpamPauzaCoZadanyCzas_PoWyslaniu { get; set; }
        public int AntySpamPauzaCoZadanyCzas_CzasPrzerwy { get; set; }

        public AntySpamSettings()
        {
            AntySpamPauzaCo1Mail = true;
            AntySpamPauzaCo1Mail_Od = 1;
            AntySpamPauzaCo1Mail_Do = 30;
            AntySpamPauzaCoZadanyCzas = true;
            AntySpamPauzaCoZadanyCzas_PoWyslaniu = 20;
            AntySpamPauzaCoZadanyCzas_CzasPrzerwy = 300;
        }
    }

    // Automatyczne uruchamianie wysyłki.
    public class AutomatSettings
    {
        // Uruchamiaj eksport automatycznie co UruchamiajEksportAutomatycznie_Minuty
        public bool UruchamiajEksportAutomatycznie { get; set; }
        /// <summary>
        /// Minutes between automatic exports; the default is 60.
        /// </summary>
        public int UruchamiajEksportAutomatycznie_Minuty { get; set; }
        // Pomijaj dokumenty wysłane wcześniej
        public bool PomijajWczesniejWyeksportowane { get; set; }

        // Wysyłaj tylko do kontrahentów ze zgodą
        public bool WysylajTylkoDoKhZeZgoda { get; set; }

        public AutomatSettings()
        {
            UruchamiajEksportAutomatycznie = false;
            UruchamiajEksportAutomatycznie_Minuty = 60;
            WysylajTylkoDoKhZeZgoda = false;
            // New profiles skip documents exported earlier and send regardless of recipient
            // consent.
            PomijajWczesniejWyeksportowane = true;
        }
    }
}
