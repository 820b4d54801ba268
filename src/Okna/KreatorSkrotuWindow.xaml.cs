/*
 * Builds, for a chosen profile, the command that runs the program unattended, and offers four ways
 * to use it: copy it to the clipboard, save a .lnk shortcut, save a .bat file, or register a daily
 * Windows Task Scheduler task. The constructor fills the profile list and preselects the active
 * profile, and OdswiezPolecenie then regenerates the command text, the default file and task
 * names, and a warning about awkward characters. When the window loads, and on each profile
 * change, a licence check runs on a worker thread and enables or disables all four action buttons
 * together. Each action first passes confirmation dialogs before anything is written. The shortcut
 * and the task are created through late-bound COM objects obtained by ProgID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using zensatia.Serwis;
using zensatia.UI_UserSettings;

namespace zensatia.Okna
{
    public partial class KreatorSkrotuWindow : Window
    {
        /// <summary>
        /// Never null after the constructor. The same list instance is bound as the combo box
        /// ItemsSource.
        /// </summary>
        private readonly List<Profil> _profile;
        /// <summary>
        /// Set only at the end of the constructor. Until then, the profile selection and checkbox
        /// handlers and OdswiezPolecenie return immediately, so events raised while the window is
        /// being built do not act on half-set controls.
        /// </summary>
        private bool _oknoZainicjowane = false;
        /// <summary>
        /// Result of the latest licence check. It becomes true only when a check returns a status
        /// with Wazna == true; a failed check or an exception leaves it false.
        /// </summary>
        private bool _maAllInclusive = false;

        /// <summary>
        /// Task Scheduler 2.0 COM enumeration values, used because UtworzZadanie calls the
        /// scheduler through dynamic objects without interop types: daily trigger, exec action,
        /// create-or-update registration, password and interactive-token logon, least-privilege run
        /// level, and ignore-new-instance policy.
        /// </summary>
        private const int TASK_TRIGGER_DAILY = 2;
        private const int TASK_ACTION_EXEC = 0;
        private const int TASK_CREATE_OR_UPDATE = 6;
        private const int TASK_LOGON_PASSWORD = 1;
        private const int TASK_LOGON_INTERACTIVE = 3;
        private const int TASK_RUNLEVEL_LUA = 0;
        private const int TASK_INSTANCES_IGNORE_NEW = 2;

        public KreatorSkrotuWindow(List<Profil> profile)
        {
            InitializeComponent();

            // A null argument becomes an empty list, so the FindIndex and Count calls below need
            // no null checks.
            _profile = profile ?? new List<Profil>();
            comboProfil.ItemsSource = _profile;

            // Domyślnie aktywny profil z ustawień programu (najczęściej o to właśnie chodzi)
            int idxAktywny = _profile.FindIndex(p => string.Equals(p.NazwaProfilu,
                UIManager.Ustawienia.AktywnyProfilNazwa, StringComparison.OrdinalIgnoreCase));
            // With no profiles nothing is selected, and OdswiezPolecenie shows a prompt instead of
            // a command. If the active profile name is not found, the first profile is used.
            // Example: for profiles "A" and "B" with the active name "b", the case-insensitive
            // match gives index 1.
            if (_profile.Count > 0)
                comboProfil.SelectedIndex = idxAktywny >= 0 ? idxAktywny : 0;

            txtKontoWindows.Text = Environment.UserDomainName + "\\" + Environment.UserName;

            // The SelectionChanged event raised by setting SelectedIndex above was ignored while
            // this flag was false. The explicit refresh below therefore produces the first command
            // and the default names.
            _oknoZainicjowane = true;
            OdswiezPolecenie();
            // Bramka jest asynchroniczna — okno najpierw się pokazuje, kafelki się wyszarzają, gdy przyjdzie odpowiedź
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is async void because it is an event handler. The licence check starts
            // here, not in the constructor, so the window appears before the answer arrives.
            await OdswiezBramkeAllInclusiveAsync();
        }

        // Pobranie/odczyt licencji robimy poza wątkiem UI
        private async System.Threading.Tasks.Task OdswiezBramkeAllInclusiveAsync()
        {
            // The tax number comes from the currently selected profile. With no selection, or with
            // no number set, an empty string is passed.
            string nip = (comboProfil.SelectedItem as Profil)?.Licencja_NIP?.Trim() ?? "";
            StatusLicencji status = null;
            try
            {
                // Task.Run keeps the blocking check off the UI thread. The await resumes on the UI
                // thread, so the control updates below run on the dispatcher. The arguments 1,
                // 3000 and false are passed as they stand.
                status = await System.Threading.Tasks.Task.Run(() =>
                    UstawieniaGlobalne.SprawdzAllIn(nip, 1, 3000, false));
            }
            catch { /* wyjątek nie zmienia wniosku „brak licencji” */ }

            // Only an explicit Wazna == true unlocks the actions. A null status, which is what the
            // catch leaves behind, counts as no licence.
            _maAllInclusive = status?.Wazna == true;

            // All four action buttons follow this one flag, and their click handlers do not check
            // it again.
            btnKopiuj.IsEnabled = _maAllInclusive;
            btnUtworzSkrot.IsEnabled = _maAllInclusive;
            btnUtworzBat.IsEnabled = _maAllInclusive;
            btnUtworzZadanie.IsEnabled = _maAllInclusive;

            // The explanation panel is shown only while the actions are locked, and its text is
            // refreshed only in that case.
            panelAllInclusive.Visibility = _maAllInclusive ? Visibility.Collapsed : Visibility.Visible;
            if (!_maAllInclusive)
                txtAllInclusivePowod.Text = OpisBrakuAllInclusive(status);
        }

        /// <summary>
        /// Chooses the message in priority order: a failed or missing check first, then a blocked
        /// licence, then an expired one, and otherwise a profile with no licence at all.
        /// </summary>
        private static string OpisBrakuAllInclusive(StatusLicencji status)
        {
            // A null status, for example after an exception in the check, takes this branch. The
            // null-conditional on BladPobraniaOpis then just omits the details suffix.
            if (status == null || status.BladPobrania)
                return "Nie udało się sprawdzić licencji All Inclusive (brak połączenia, firewall/proxy lub serwer licencji chwilowo niedostępny). " +
                       "Jeśli posiadasz aktywny pakiet, sprawdź status licencji na ekranie startowym programu i otwórz kreator ponownie." +
                       (string.IsNullOrEmpty(status?.BladPobraniaOpis) ? "" : " Szczegóły: " + status.BladPobraniaOpis);
            if (status.Zablokowana)
                return "Licencja All Inclusive dla wybranego profilu jest zablokowana" +
                       (string.IsNullOrEmpty(status.Powod) ? "." : " — " + status.Powod + ".");
            // The expiry date is shown as yyyy-MM-dd when it is known; otherwise the sentence
            // simply ends with a full stop.
            if (status.Wygasla)
                return "Licencja All Inclusive dla wybranego profilu wygasła" +
                       (status.WaznaDo.HasValue ? " (ważna do " + status.WaznaDo.Value.ToString("yyyy-MM-dd") + ")." : ".");
            return "Wybrany profil nie ma licencji All Inclusive. Uruchamianie z Harmonogramu Windows (a więc i ten kreator) wymaga tego pakietu. " +
                   "Wysyłka z okna programu działa bez niego.";
        }

        private void LinkAllInclusive_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // UseShellExecute = true makes the shell open the link in the default browser.
                // Without it, Process.Start would try to run the link text as an executable.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(UstawieniaGlobalne.LinkAllInclusive)
                {
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show("Nie udało się otworzyć strony: " + ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async void ComboProfil_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Ignores the change raised while the constructor sets SelectedIndex.
            if (!_oknoZainicjowane) return;
            // The command and names update at once. The buttons keep the previous profile's
            // licence state until the awaited check completes.
            OdswiezPolecenie();
            await OdswiezBramkeAllInclusiveAsync();
        }

        /// <summary>
        /// Every call overwrites the file and task names, so a user's edits to them are lost when
        /// the profile changes.
        /// </summary>
        private void OdswiezPolecenie()
        {
            if (!_oknoZainicjowane) return;

            Profil profil = comboProfil.SelectedItem as Profil;
            if (profil == null)
            {
                txtPolecenie.Text = "Wybierz profil, aby wygenerować polecenie.";
                return;
            }

            // This text is what the copy action copies and what the .bat file embeds verbatim. The
            // shortcut and the task instead build their arguments from the profile name through
            // ArgumentyWsadu.
            txtPolecenie.Text = TrybWsadowy.PolecenieWsadu(profil.NazwaProfilu);

            // Runs on every refresh, so a warning for one profile is cleared when a profile
            // without problem characters is selected.
            OstrzezOZnakachWNazwieProfilu(profil.NazwaProfilu);

            // Domyślna nazwa pliku/zadania wynikająca z profilu — użytkownik może zmienić
            txtNazwaPliku.Text = "WysylanieDokumentow_" + TrybWsadowy.BezpiecznaNazwa(profil.NazwaProfilu, 40);
            // The file name above is passed through BezpiecznaNazwa with a limit of 40, while the
            // task name uses the raw profile name.
            txtNazwaZadania.Text = "Wysylanie dokumentow - " + profil.NazwaProfilu;
        }

        // Nazwa profilu trafia do polecenia w cudzysłowie i w nazwie pliku; znaki, które tam nie przechodzą cicho,
        // bez tego ostrzeżenia zobaczyłyby dopiero braki wysyłek bez żadnego śladu w raporcie.
        private void OstrzezOZnakachWNazwieProfilu(string nazwaProfilu)
        {
            // A null name is treated as empty and produces no warnings.
            string nazwa = nazwaProfilu ?? "";
            var problemy = new List<string>();

            if (nazwa.Contains("\""))
                problemy.Add("cudzysłów (\")");
            if (nazwa.Contains("%"))
                problemy.Add("znak procenta (%) — w pliku .bat zostanie potraktowany jak zmienna");
            // Trailing whitespace is trimmed first, so a name such as "Firma\ " is still flagged.
            if (nazwa.TrimEnd().EndsWith("\\"))
                problemy.Add("ukośnik odwrotny (\\) na końcu — rozbija cudzysłów w poleceniu");

            // The warning is hidden when there are no problems, so a warning left over from the
            // previous profile disappears.
            if (problemy.Count == 0)
            {
                txtOstrzezenieNazwa.Visibility = Visibility.Collapsed;
                return;
            }

            txtOstrzezenieNazwa.Visibility = Visibility.Visible;
            // Problems are joined with " oraz ", so two problems give "A oraz B".
            txtOstrzezenieNazwa.Text = "Uwaga: nazwa profilu zawiera " + string.Join(" oraz ", problemy) +
                                       ". Uruchomienie może się nie powieść — rozważ zmianę nazwy profilu.";
        }

        /// <summary>
        /// Returns true without asking when no profile is selected, or when the report is enabled
        /// and an administrator address is set. Otherwise it asks, and only an explicit Yes
        /// continues.
        /// </summary>
        private bool PotwierdzBrakRaportu()
        {
            Profil profil = comboProfil.SelectedItem as Profil;
            if (profil == null) return true;

            bool brakAdresu = string.IsNullOrWhiteSpace(profil.Logi_AdresAdmina);
            if (profil.Logi_WysylajRaport && !brakAdresu) return true;

            // If the report is disabled, that reason is shown even when the address is also
            // missing.
            string powod = !profil.Logi_WysylajRaport
                ? "w profilu wyłączono wysyłkę raportu z uruchomień w tle"
                : "w profilu włączono raport, ale nie podano adresu administratora";

            // MessageBoxResult.No is the default button, so pressing Enter cancels the action.
            return MessageBox.Show(
                "Uwaga: " + powod + " (Ustawienia → zakładka „Praca w tle” → „Raport z pracy w tle”).\n\n" +
                "Uruchomienie z Harmonogramu działa bez okna, więc jeśli dokumenty nie pójdą — " +
                "bo wygasła licencja, serwer SQL nie odpowiada albo zmieniono hasło operatora Subiekta GT — " +
                "nikt nie dostanie o tym wiadomości. Zostanie tylko kod wyjścia w Harmonogramie i plik logu na dysku.\n\n" +
                "Zalecane: włącz raport i podaj adres administratora przed utworzeniem zadania.\n\n" +
                "Kontynuować mimo to?",
                "Brak powiadomień o błędach", MessageBoxButton.YesNo,
                MessageBoxImage.Exclamation, MessageBoxResult.No) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Same pattern as PotwierdzBrakRaportu: it asks only in the risky case, and only Yes lets
        /// the caller continue.
        /// </summary>
        private bool PotwierdzWylaczonePomijanie()
        {
            Profil profil = comboProfil.SelectedItem as Profil;
            if (profil == null) return true;

            // Brak obiektu Automat traktujemy jak włączone pomijanie
            if (profil.Automat?.PomijajWczesniejWyeksportowane != false) return true;

            // Reached only when the option is explicitly false. A null Automat or a true value
            // returned above.
            return MessageBox.Show(
                "Uwaga: w profilu „" + profil.NazwaProfilu + "” wyłączono opcję „Pomijaj wcześniej wysłane” (Ustawienia → zakładka „Automat”).\n\n" +
                "Przy wyłączonej opcji każde uruchomienie z Harmonogramu wysyła WSZYSTKIE dokumenty z wybranego okresu — także te, które kontrahenci już dostali. " +
                "Przy codziennym zadaniu i okresie dłuższym niż jeden dzień te same faktury będą wychodzić wielokrotnie, a raport z pracy w tle zakończy się „[OK]”.\n\n" +
                "Zalecane: włącz tę opcję przed utworzeniem zadania (wymaga rozszerzenia InsERT PLUS i pola własnego \"A_DataWysylki\" na wysyłanych typach dokumentów).\n\n" +
                "Kontynuować mimo to?",
                "Wyłączone pomijanie wysłanych dokumentów", MessageBoxButton.YesNo,
                MessageBoxImage.Exclamation, MessageBoxResult.No) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Copying asks only about skipping, not about the report, because nothing is scheduled
        /// here.
        /// </summary>
        private void BtnKopiuj_Click(object sender, RoutedEventArgs e)
        {
            if (!PotwierdzWylaczonePomijanie()) return;

            try
            {
                // Clipboard.SetText can throw, for example when another process holds the
                // clipboard open, so the call sits inside the try.
                Clipboard.SetText(txtPolecenie.Text);
                MessageBox.Show("Polecenie skopiowano do schowka.", "Skopiowano", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Błąd schowka: " + ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Splitting on the invalid characters and joining with "_" turns each invalid character
        /// into an underscore. Example: "a/b:c" becomes "a_b_c". An empty or whitespace-only box
        /// falls back to "WysylanieDokumentow".
        /// </summary>
        private string BezpiecznaNazwaPliku()
        {
            string nazwa = string.IsNullOrWhiteSpace(txtNazwaPliku.Text) ? "WysylanieDokumentow" : txtNazwaPliku.Text;
            return string.Join("_", nazwa.Split(Path.GetInvalidFileNameChars()));
        }

        // Skrót uruchamia aplikację w trybie automatycznym za pomocą tej samej składni parametrów co Harmonogram — dzięki temu gotowy skrót też da się wskazać w zadaniu.
        private void BtnUtworzSkrot_Click(object sender, RoutedEventArgs e)
        {
            // Both confirmations come before the save dialog. Declining either one ends the action
            // with nothing written.
            if (!PotwierdzBrakRaportu()) return;
            if (!PotwierdzWylaczonePomijanie()) return;

            try
            {
                // The program path is checked before the save dialog opens, so the user is not
                // asked for a location that cannot be used.
                string sciezkaExe = TrybWsadowy.SciezkaExe();
                if (string.IsNullOrEmpty(sciezkaExe))
                {
                    MessageBox.Show("Nie udało się ustalić ścieżki programu.", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var sfd = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "Skrót (*.lnk)|*.lnk",
                    FileName = BezpiecznaNazwaPliku() + ".lnk",
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                };
                // ShowDialog returns bool?, and cancelling or closing the dialog gives false or
                // null.
                if (sfd.ShowDialog() != true) return;

                // Tworzenie skrótu przez WScript.Shell (COM, ProgID)
                Type typShell = Type.GetTypeFromProgID("WScript.Shell");
                // GetTypeFromProgID returns null when the ProgID is not registered, instead of
                // throwing.
                if (typShell == null)
                {
                    MessageBox.Show("Nie można utworzyć skrótu: brak dostępu do WScript.Shell w systemie.", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // A missing profile does not stop the shortcut; the arguments then use an empty
                // name and the description shows "(brak)".
                Profil profil = comboProfil.SelectedItem as Profil;
                // The calls are late-bound through dynamic, so a failing COM call surfaces as an
                // exception in the catch below.
                dynamic shell = Activator.CreateInstance(typShell);
                dynamic link = shell.CreateShortcut(sfd.FileName);
                link.TargetPath = sciezkaExe;
                link.Arguments = TrybWsadowy.ArgumentyWsadu(profil?.NazwaProfilu ?? "");
                link.Description = "Automatyczne wysyłanie dokumentów — profil: " + (profil?.NazwaProfilu ?? "(brak)");
                // ",0" selects the first icon embedded in the program file.
                link.IconLocation = sciezkaExe + ",0";
                // The .lnk file is written only here; an exception on any earlier line leaves no
                // file behind.
                link.Save();

                MessageBox.Show("Skrót został utworzony.\n\nZapisano w: " + sfd.FileName,
                    "Utworzono skrót", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Nie udało się utworzyć skrótu: " + ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BtnUtworzBat_Click(object sender, RoutedEventArgs e)
        {
            if (!PotwierdzBrakRaportu()) return;
            if (!PotwierdzWylaczonePomijanie()) return;

            try
            {
                var sfd = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "Plik wsadowy (*.bat)|*.bat",
                    FileName = BezpiecznaNazwaPliku() + ".bat",
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                };
                if (sfd.ShowDialog() != true) return;

                var sb = new StringBuilder();
                // "chcp 65001" switches the console to UTF-8, matching the UTF-8 encoding of the
                // file written below, so non-ASCII characters in the command line are read
                // correctly.
                sb.AppendLine("@echo off");
                sb.AppendLine("chcp 65001 >nul");
                sb.AppendLine("echo Uruchamiam wysylke dokumentow...");
                sb.AppendLine(txtPolecenie.Text);
                // ERRORLEVEL is saved right after the command, so "exit /b" returns the program's
                // own exit code to the caller, such as Task Scheduler.
                sb.AppendLine("set KOD=%ERRORLEVEL%");
                sb.AppendLine("echo.");
                sb.AppendLine("echo Operacja zakonczona (kod wyjscia: %KOD%).");
                sb.AppendLine("exit /b %KOD%");

                // UTF8Encoding(false) writes no byte-order mark. A mark would sit before "@echo
                // off", and cmd would fail to run the first line.
                File.WriteAllText(sfd.FileName, sb.ToString(), new UTF8Encoding(false));

                MessageBox.Show("Plik wsadowy .bat został utworzony.\n\nZapisano w: " + sfd.FileName +
                                "\n\nTen plik można wskazać w Harmonogramie Zadań Windows — poprawnie przekazuje argumenty i kod wyjścia. " +
                                "Pamiętaj o ustawieniach zadania opisanych na dole kreatora.",
                    "Utworzono plik wsadowy", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Nie udało się utworzyć pliku .bat: " + ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The password box is enabled only for a task that runs without a logged-on user, because
        /// that is the only case where a password is sent.
        /// </summary>
        private void CbNiezaleznieOdZalogowania_Zmieniono(object sender, RoutedEventArgs e)
        {
            if (!_oknoZainicjowane) return;
            bool bezZalogowanego = cbNiezaleznieOdZalogowania.IsChecked == true;
            passKontoWindows.IsEnabled = bezZalogowanego;
            txtInfoSesja.Text = bezZalogowanego
                ? "Zadanie zadziała bez zalogowanego użytkownika. Log na dysku, raport mailem i kod wyjścia działają zawsze."
                : "Zadanie uruchomi się TYLKO wtedy, gdy to konto jest zalogowane — na serwerze bez zalogowanego użytkownika dokumenty nie pójdą.";
        }

        /// <summary>
        /// Checks run in this order: profile, time, task name, account, password, account match,
        /// then the two confirmations. Any failure returns before the scheduler is touched.
        /// </summary>
        private void BtnUtworzZadanie_Click(object sender, RoutedEventArgs e)
        {
            Profil profil = comboProfil.SelectedItem as Profil;
            if (profil == null)
            {
                MessageBox.Show("Wybierz profil.", "Uwaga", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Example: "8:05" gives 8 and 5 and passes, while "24:00" or "0800" fail with the
            // format message.
            if (!SprawdzGodzine(txtGodzina.Text, out int godz, out int min))
            {
                MessageBox.Show("Podaj godzinę w formacie HH:mm, np. 08:00.", "Uwaga", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            string nazwaZadania = (txtNazwaZadania.Text ?? "").Trim();
            if (string.IsNullOrWhiteSpace(nazwaZadania))
            {
                MessageBox.Show("Podaj nazwę zadania.", "Uwaga", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            string konto = (txtKontoWindows.Text ?? "").Trim();
            if (string.IsNullOrWhiteSpace(konto))
            {
                MessageBox.Show("Podaj konto Windows, na którym ma działać zadanie.", "Uwaga", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            bool bezZalogowanego = cbNiezaleznieOdZalogowania.IsChecked == true;
            // The password is read only when it is needed and is null otherwise, which matches the
            // null that UtworzZadanie passes for interactive logon.
            string haslo = bezZalogowanego ? passKontoWindows.Password : null;
            if (bezZalogowanego && string.IsNullOrEmpty(haslo))
            {
                MessageBox.Show(
                    "Aby zadanie działało bez zalogowanego użytkownika, Windows wymaga hasła tego konta.\n\n" +
                    "Hasło trafi prosto do Harmonogramu — program go nie zapisuje.",
                    "Potrzebne hasło", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Hasła w profilu są szyfrowane na konto Windows, które je zapisało — uruchomienie zadania na innym koncie kończy się błędem deszyfrowania i dokumenty nie wychodzą
            if (!KontoZgodneZBiezacym(konto))
            {
                var odp = MessageBox.Show(
                    "Profil skonfigurowano na koncie „" + Environment.UserDomainName + "\\" + Environment.UserName +
                    "”, a zadanie ma działać na „" + konto + "”.\n\n" +
                    "Hasła w profilu (SQL, operator Subiekta GT, SMTP) są szyfrowane na konto Windows, które je zapisało — " +
                    "z innego konta program ich nie odczyta i wysyłka zakończy się błędem.\n\n" +
                    "Utworzyć zadanie mimo to?",
                    "Inne konto niż bieżące", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                // Any answer other than Yes, including closing the dialog, abandons task creation.
                if (odp != MessageBoxResult.Yes) return;
            }

            if (!PotwierdzBrakRaportu()) return;
            if (!PotwierdzWylaczonePomijanie()) return;

            try
            {
                UtworzZadanie(nazwaZadania, profil, godz, min, konto, haslo, bezZalogowanego);

                // The password box is cleared only after success. After a failure it stays filled
                // so the user can retry.
                passKontoWindows.Clear();
                MessageBox.Show(
                    "Zadanie „" + nazwaZadania + "” zostało utworzone w Harmonogramie Zadań Windows.\n\n" +
                    "Uruchamianie: codziennie o " + godz.ToString("00") + ":" + min.ToString("00") +
                    "\nKonto: " + konto + "\nProfil: „" + profil.NazwaProfilu + "”\n\n" +
                    "Sprawdź je w Harmonogramie Zadań (taskschd.msc). Pierwsze uruchomienie warto wywołać ręcznie przyciskiem „Uruchom”, " +
                    "żeby potwierdzić, że wszystko działa.",
                    "Zadanie utworzone", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (UnauthorizedAccessException)
            {
                // This branch covers an access-denied error from the scheduler, which COM interop
                // surfaces as UnauthorizedAccessException.
                MessageBox.Show("Brak uprawnień do utworzenia zadania w Harmonogramie. Uruchom program jako administrator albo poproś administratora o założenie zadania na podstawie pliku .bat z tego kreatora.",
                    "Brak uprawnień", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Nie udało się utworzyć zadania: " + ex.Message +
                                "\n\nNajczęstsza przyczyna to nieprawidłowe hasło konta Windows albo konto bez prawa „Logowanie w trybie wsadowym”. " +
                                "Alternatywa: zapisz plik .bat i dodaj zadanie ręcznie.",
                    "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Tworzy zadanie w Harmonogramie Windows przez COM (Schedule.Service, ProgID) — bez PowerShella.
        private void UtworzZadanie(string nazwaZadania, Profil profil, int godz, int min,
                                   string konto, string haslo, bool niezaleznieOdZalogowania)
        {
            // This method throws instead of showing a message, so its caller's catch blocks report
            // every failure in one place.
            Type typScheduler = Type.GetTypeFromProgID("Schedule.Service");
            if (typScheduler == null)
                throw new InvalidOperationException("Brak dostępu do usługi Harmonogramu Zadań (Schedule.Service) w tym systemie.");

            dynamic harmonogram = Activator.CreateInstance(typScheduler);
            // Connect with no arguments attaches to the local machine as the current user. It must
            // come before GetFolder and NewTask.
            harmonogram.Connect();

            // "\\" is the root folder of the scheduler library, so the task appears at the top
            // level.
            dynamic folder = harmonogram.GetFolder("\\");
            // The flags argument of NewTask must be 0.
            dynamic definicja = harmonogram.NewTask(0);

            definicja.RegistrationInfo.Description = "Automatyczne wysyłanie dokumentów (ZENRILOR) — profil „" + profil.NazwaProfilu + "”. " +
                                                     "Zadanie utworzone przez kreator w programie.";
            definicja.RegistrationInfo.Author = "ZENRILOR — Automatyczne wysyłanie dokumentów";

            // Zwykły poziom uprawnień, bez podnoszenia
            definicja.Principal.RunLevel = TASK_RUNLEVEL_LUA;
            definicja.Settings.Enabled = true;
            definicja.Settings.StartWhenAvailable = true;       // nadrobi uruchomienie, którego zabrakło, gdy komputer był wyłączony
            definicja.Settings.DisallowStartIfOnBatteries = false;
            definicja.Settings.StopIfGoingOnBatteries = false;
            // "PT4H" is an ISO 8601 duration of four hours, after which the scheduler stops the
            // run.
            definicja.Settings.ExecutionTimeLimit = "PT4H";     // maks. czas działania (ISO 8601)
            // If the previous run is still active when the trigger fires, the new run is skipped
            // instead of starting alongside it.
            definicja.Settings.MultipleInstances = TASK_INSTANCES_IGNORE_NEW; // nie uruchamiaj równolegle drugiej instancji

            // Trigger codzienny, bez daty końcowej
            dynamic wyzwalacz = definicja.Triggers.Create(TASK_TRIGGER_DAILY);
            // Today's date at the chosen time. Example: 8 and 5 give today at 08:05:00.
            DateTime start = DateTime.Today.AddHours(godz).AddMinutes(min);
            // The string carries no time-zone offset, so the scheduler reads it as local time.
            wyzwalacz.StartBoundary = start.ToString("yyyy-MM-ddTHH:mm:ss");
            wyzwalacz.DaysInterval = 1;
            wyzwalacz.Enabled = true;

            dynamic akcja = definicja.Actions.Create(TASK_ACTION_EXEC);
            string sciezkaExe = TrybWsadowy.SciezkaExe();
            akcja.Path = sciezkaExe;
            akcja.Arguments = TrybWsadowy.ArgumentyWsadu(profil.NazwaProfilu);
            // The working directory is set to the program's folder, with "" used if
            // GetDirectoryName returns null.
            akcja.WorkingDirectory = Path.GetDirectoryName(sciezkaExe) ?? "";

            // TASK_CREATE_OR_UPDATE replaces an existing task with the same name. With interactive
            // logon no password is passed, and the task runs only while that user is logged on.
            // The final null means no security descriptor is given.
            folder.RegisterTaskDefinition(nazwaZadania, definicja, TASK_CREATE_OR_UPDATE,
                                          konto,
                                          niezaleznieOdZalogowania ? haslo : null,
                                          niezaleznieOdZalogowania ? TASK_LOGON_PASSWORD : TASK_LOGON_INTERACTIVE,
                                          null);
        }

        /// <summary>
        /// Requires exactly one colon. int.TryParse allows surrounding whitespace, so " 8 : 05" is
        /// accepted. Example: "12:60" fails the range check. The out values are reset first, and
        /// the caller ignores them whenever the result is false.
        /// </summary>
        private static bool SprawdzGodzine(string tekst, out int godz, out int min)
        {
            godz = 0;
            min = 0;
            string[] czesci = (tekst ?? "").Trim().Split(':');
            if (czesci.Length != 2) return false;
            if (!int.TryParse(czesci[0], out godz) || !int.TryParse(czesci[1], out min)) return false;
            return godz >= 0 && godz <= 23 && min >= 0 && min <= 59;
        }

        /// <summary>
        /// Accepts three case-insensitive forms of the current account: the bare name, DOMAIN\name
        /// and .\name. Any other form, such as user@domain, is treated as a different account and
        /// triggers the warning.
        /// </summary>
        private static bool KontoZgodneZBiezacym(string konto)
        {
            string nazwa = Environment.UserName;
            string pelne = Environment.UserDomainName + "\\" + Environment.UserName;
            return konto.Equals(nazwa, StringComparison.OrdinalIgnoreCase) ||
                   konto.Equals(pelne, StringComparison.OrdinalIgnoreCase) ||
                   konto.Equals(".\\" + nazwa, StringComparison.OrdinalIgnoreCase);
        }
    }
}
