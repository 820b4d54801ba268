/*
 * Main window of the application, holding the START screen (profile, licence, Subiekt GT
 * connection) and a tray icon. The constructor restores the saved placement, creates the tray
 * icon, subscribes to the lost-Sfera event and fills START from the active profile. Only then does
 * it mark the window as initialised, so combo-box events raised during setup are ignored. Loading,
 * and every later profile switch, auto-connects when a password is saved, starts or stops the
 * automatic-export timer and re-checks the licence. Profile switching and reconnecting are refused
 * while EksportService reports work in progress. Closing saves placement and settings, then stops
 * the timer, ends Sfera and disposes the tray icon.
 */
using zensatia.Okna;
using zensatia.Serwis;
using zensatia.UI_UserSettings;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace zensatia
{
    /// <summary>
    /// Okno główne: ekran START (profil, licencja, połączenie z Subiektem GT), Wysyłka, Ustawienia,
    /// O programie oraz ikona w zasobniku.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created in the constructor, then hidden and disposed in Window_Closed. A click on the
        /// icon or on its balloon both bring the window back.
        /// </summary>
        private readonly System.Windows.Forms.NotifyIcon _ikonaZasobnika;
        /// <summary>
        /// Blocks ComboBoxProfil_SelectionChanged while the combo box is being filled
        /// programmatically. It is set true at the end of the constructor and cleared temporarily
        /// by OdswiezListeProfili.
        /// </summary>
        private bool _oknoZainicjowane = false;
        /// <summary>
        /// Whether the window was maximized before its last minimize. OnStateChanged keeps it
        /// current. PokazZTla uses it to restore, and ZapiszPolozenieOkna uses it to save the
        /// maximized flag when the app is closed from the tray.
        /// </summary>
        private bool _zmaksymalizowanePrzedZasobnikiem = false;

        /// <summary>
        /// Read through on every use, so after a profile switch it already returns the new profile.
        /// </summary>
        private static Profil Aktywny => UIManager.Ustawienia.Aktywny;

        public MainWindow()
        {
            InitializeComponent();

            PrzywrocPolozenieOkna();

            _ikonaZasobnika = new System.Windows.Forms.NotifyIcon
            {
                Icon = System.Drawing.SystemIcons.Application,
                Text = "Automatyczne wysyłanie dokumentów dla SGT",
                Visible = true
            };
            _ikonaZasobnika.MouseClick += (s, e) => PokazZTla();
            _ikonaZasobnika.BalloonTipClicked += (s, e) => PokazZTla();

            // The handler is removed again in Window_Closed.
            EksportService.OnSferaUtracona += EksportService_OnSferaUtracona;

            OdswiezListeProfili();
            WczytajStartZProfilu();
            PokazStanLicencji(false);
            PokazStanPolaczenia();
            // Set last, so that selecting the active profile in the combo box during construction
            // does not trigger PrzelaczProfil.
            _oknoZainicjowane = true;
        }

        #region Okno, zasobnik

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Start z -hidden / -tray: App ustawia okno zminimalizowane — chowamy je do zasobnika.
            if (WindowState == WindowState.Minimized)
                DoZasobnika();

            PokazRaportImportuWersji1();

            // Po wyrenderowaniu okna: połączenie z Subiektem (gdy profil ma je skonfigurowane i hasło
            // zapamiętane — po starcie w tle nikt nie naciśnie przycisku) i timer Automatu.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Auto-connect needs a saved operator password, because WczytajStartZProfilu
                // leaves the password box empty otherwise and UruchomSfere reads the box.
                Profil p = Aktywny;
                if (p.MSSQL_SkonfigurowanoPolaczenie && p.ERP_ZapisujHaslo)
                    UruchomSfere(true);

                UruchomAutomatZProfilu();
                SprawdzLicencjeBezBledow();
            }), DispatcherPriority.ApplicationIdle);
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Zminimalizowane okno chowa się do zasobnika.
            if (WindowState == WindowState.Minimized && IsVisible)
                DoZasobnika();
        }

        /// <summary>
        /// Placement is saved before UIManager.Zapisz so that the same save call persists it.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ZapiszPolozenieOkna();
            try
            {
                MainWindow_Ustawienia.ZapiszPrzeniesioneDoModelu();
            }
            catch (Exception) { /* zapis reszty ustawień ważniejszy niż formularz */ }
            UIManager.Zapisz();
        }

        /// <summary>
        /// Order of shutdown: stop listening for lost Sfera, stop the timer, end Sfera only if
        /// running, then remove and dispose the tray icon.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            EksportService.OnSferaUtracona -= EksportService_OnSferaUtracona;
            AutomatService.Stop();
            if (SferaService.Uruchomiona)
                SferaService.Zakoncz();

            _ikonaZasobnika.Visible = false;
            _ikonaZasobnika.Dispose();
        }

        /// <summary>
        /// The window state stays Minimized while hidden, which PokazZTla checks when restoring.
        /// </summary>
        private void DoZasobnika()
        {
            ShowInTaskbar = false;
            Hide();
        }

        /// <summary>
        /// Przywraca okno z zasobnika (lub z paska zadań) i ustawia je na wierzchu.
        /// </summary>
        public void PokazZTla()
        {
            // Tray callbacks and other threads may call this. Invoke runs it synchronously on the
            // window's thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(PokazZTla));
                return;
            }

            Show();
            ShowInTaskbar = true;
            if (WindowState == WindowState.Minimized)
                WindowState = _zmaksymalizowanePrzedZasobnikiem ? WindowState.Maximized : WindowState.Normal;
            Activate();
        }

        /// <summary>
        /// Dymek błędu nad ikoną w zasobniku.
        /// </summary>
        public void PokazBalonBledu(string wiadomosc)
        {
            if (string.IsNullOrEmpty(wiadomosc)) return;
            // Tekst dymka w Windows ma limit 255 znaków.
            string tekst = wiadomosc.Length > 250 ? wiadomosc.Substring(0, 250) + "…" : wiadomosc;
            _ikonaZasobnika.ShowBalloonTip(5000, "Błąd wysyłki maili", tekst, System.Windows.Forms.ToolTipIcon.Error);
        }

        /// <summary>
        /// Przechodzi na ekran START do sekcji „2. Połączenie z Subiektem GT”.
        /// </summary>
        public void PokazPolaczenieZSubiektem()
        {
            PokazZTla();
            tabControlGlowny.SelectedItem = tabItemStart;
            // Deferred to Loaded priority so the START tab is laid out after the tab switch before
            // scrolling to the group and focusing the button.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                groupBoxPolaczenie.BringIntoView();
                buttonUruchomSfere.Focus();
            }), DispatcherPriority.Loaded);
        }

        private void PrzywrocPolozenieOkna()
        {
            var u = UIManager.Ustawienia;
            // A non-positive size means nothing has been saved yet, so the XAML default placement
            // is kept.
            if (u.Window_width <= 0 || u.Window_height <= 0)
                return;

            // Okno musi choć częściowo trafić na pulpit (np. po odłączeniu drugiego monitora).
            var pulpit = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop,
                                  SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
            var okno = new Rect(u.Window_posX, u.Window_posY, u.Window_width, u.Window_height);
            // Example: a window saved at x=2500 on a monitor that is now gone, with a virtual
            // screen 0–1920 wide, does not intersect, so the default placement is used.
            if (!pulpit.IntersectsWith(okno))
                return;

            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = u.Window_posX;
            Top = u.Window_posY;
            Width = u.Window_width;
            Height = u.Window_height;
            if (u.Window_StateMaxim)
            {
                WindowState = WindowState.Maximized;
                // Seeding the flag makes a later restore from the tray come back maximized.
                _zmaksymalizowanePrzedZasobnikiem = true;
            }
        }

        private void ZapiszPolozenieOkna()
        {
            var u = UIManager.Ustawienia;
            // While maximized or minimized, Left, Top and the actual size describe that state, so
            // RestoreBounds supplies the normal-size rectangle instead. Rectangles without a
            // positive size are not saved, and the previous values stay.
            Rect r = WindowState == WindowState.Normal ? new Rect(Left, Top, ActualWidth, ActualHeight) : RestoreBounds;
            if (r.Width > 0 && r.Height > 0)
            {
                u.Window_posX = r.Left;
                u.Window_posY = r.Top;
                u.Window_width = r.Width;
                u.Window_height = r.Height;
            }
            u.Window_StateMaxim = WindowState == WindowState.Maximized ||
                                  (WindowState == WindowState.Minimized && _zmaksymalizowanePrzedZasobnikiem);
        }

        /// <summary>
        /// Minimizing never changes the flag, so it keeps the state from before the minimize.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            if (WindowState != WindowState.Minimized)
                _zmaksymalizowanePrzedZasobnikiem = WindowState == WindowState.Maximized;
            base.OnStateChanged(e);
        }

        /// <summary>
        /// Raport importu ustawień poprzedniej wersji — pokazywany raz (po pokazaniu ustawiamy
        /// Wersja1_NiePokazujOkna).
        /// </summary>
        private void PokazRaportImportuWersji1()
        {
            var u = UIManager.Ustawienia;
            // A hidden start skips the dialog without setting the flag, so the report appears on
            // the next visible start.
            if (App.StartHidden || u.Wersja1_NiePokazujOkna || string.IsNullOrEmpty(u.Wersja1_RaportImportu))
                return;

            MessageBox.Show(this, u.Wersja1_RaportImportu, "Ustawienia z poprzedniej wersji programu",
                MessageBoxButton.OK, MessageBoxImage.Information);
            u.Wersja1_NiePokazujOkna = true;
            UIManager.Zapisz();
        }

        private void UruchomAutomatZProfilu()
        {
            var a = Aktywny.Automat;
            // An interval below one minute counts as off. Stop also ends a timer left running by
            // the previous profile.
            if (a.UruchamiajEksportAutomatycznie && a.UruchamiajEksportAutomatycznie_Minuty >= 1)
                AutomatService.Start(a.UruchamiajEksportAutomatycznie_Minuty);
            else
                AutomatService.Stop();
        }

        #endregion

        #region START — profile

        private void OdswiezListeProfili()
        {
            bool poprzednio = _oknoZainicjowane;
            _oknoZainicjowane = false;
            // Clearing ItemsSource first forces a rebuild even when the same collection instance
            // is assigned again, for example after a profile was added. The flag is restored to
            // its prior value rather than set to true, so this is harmless during construction.
            comboBoxProfil.ItemsSource = null;
            comboBoxProfil.ItemsSource = UIManager.Ustawienia.Profile;
            comboBoxProfil.SelectedItem = Aktywny;
            _oknoZainicjowane = poprzednio;
        }

        private void ComboBoxProfil_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_oknoZainicjowane) return;
            var wybrany = comboBoxProfil.SelectedItem as Profil;
            // Selecting the already active profile, as happens after a refresh, does nothing.
            if (wybrany == null || wybrany == Aktywny) return;
            PrzelaczProfil(wybrany);
        }

        private void PrzelaczProfil(Profil profil)
        {
            if (EksportService.Pracuje)
            {
                MessageBox.Show("Trwa wysyłka — profil można zmienić po jej zakończeniu.",
                    "Wysyłka trwa", MessageBoxButton.OK, MessageBoxImage.Warning);
                // The refresh moves the combo box back to the still-active profile.
                OdswiezListeProfili();
                return;
            }

            // Połączenie dotyczy podmiotu poprzedniego profilu — nowy łączy się od nowa.
            if (SferaService.Uruchomiona)
                SferaService.Zakoncz();

            // The new active profile is persisted first, then every view is reloaded from it.
            // Auto-connect, timer and licence check follow, as at startup.
            UIManager.Ustawienia.AktywnyProfilNazwa = profil.NazwaProfilu;
            UIManager.Zapisz();

            WczytajStartZProfilu();
            PokazStanLicencji(false);
            PokazStanPolaczenia();
            MainWindow_Ustawienia.PrzeladujZProfilu();
            MainWindow_Ustawienia.OdswiezPolecenieWsadu();
            OdswiezBanery();

            // Jak przy starcie: profil z zapamiętanym hasłem łączy się sam.
            if (profil.MSSQL_SkonfigurowanoPolaczenie && profil.ERP_ZapisujHaslo)
                UruchomSfere(true);
            UruchomAutomatZProfilu();
            SprawdzLicencjeBezBledow();
        }

        // Stan licencji na START i w globalnych Demo/Nip dotyczy aktywnego profilu.
        private async void SprawdzLicencjeBezBledow()
        {
            try { await SprawdzLicencje(); }
            catch (Exception) { }
        }

        private void BtnNowyProfil_Click(object sender, RoutedEventArgs e)
        {
            Profil zrodlo = Aktywny;
            var okno = new WprowadzTekstWindow("Nazwa nowego profilu (kopia ustawień profilu „" + zrodlo.NazwaProfilu + "”):",
                                               zrodlo.NazwaProfilu + " - kopia")
            { Owner = this };
            if (okno.ShowDialog() != true)
                return;

            // The name is trimmed. An empty name or one that already exists is rejected before
            // anything is added.
            string nazwa = (okno.Odpowiedz ?? "").Trim();
            if (nazwa.Length == 0)
            {
                MessageBox.Show("Nazwa profilu nie może być pusta.", "Nowy profil", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (UIManager.Ustawienia.CzyIstniejeProfil(nazwa))
            {
                MessageBox.Show("Profil o nazwie „" + nazwa + "” już istnieje. Podaj inną nazwę.", "Nowy profil",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The new profile is a copy of the active one under the new name. It is added to the
            // list, made active, and then the combo box is refreshed so it lists the new entry.
            Profil nowy = zrodlo.Klonuj();
            nowy.NazwaProfilu = nazwa;
            UIManager.Ustawienia.Profile.Add(nowy);
            PrzelaczProfil(nowy);
            OdswiezListeProfili();
        }

        private void WczytajStartZProfilu()
        {
            Profil p = Aktywny;

            textBoxLicencjaNip.Text = p.Licencja_NIP;
            textBoxLicencjaKlucz.Text = p.Licencja_Klucz;

            textBoxSerwer.Text = p.MSSQL_Adres;
            radioButtonAutentykacjaWindows.IsChecked = p.MSSQL_Autentykacja;
            radioButtonAutentykacjaSql.IsChecked = !p.MSSQL_Autentykacja;
            textBoxSqlUzytkownik.Text = p.MSSQL_User;
            passwordBoxSqlHaslo.Password = p.MSSQL_Password;
            textBoxPodmiot.Text = p.ERP_Podmiot;
            textBoxOperator.Text = p.ERP_Operator;
            passwordBoxOperatorHaslo.Password = p.ERP_ZapisujHaslo ? p.ERP_Haslo : "";
            checkBoxZapisujHaslo.IsChecked = p.ERP_ZapisujHaslo;
            OdswiezPolaAutentykacji();
        }

        #endregion

        #region START — 1. Licencja

        private async void BtnSprawdzLicencje_Click(object sender, RoutedEventArgs e)
        {
            Profil p = Aktywny;
            // Written into the profile first, because SprawdzLicencje reads NIP and key from the
            // active profile.
            p.Licencja_NIP = (textBoxLicencjaNip.Text ?? "").Trim();
            p.Licencja_Klucz = (textBoxLicencjaKlucz.Text ?? "").Trim();
            UIManager.Zapisz();

            await SprawdzLicencje();
        }

        /// <summary>
        /// Odświeża stan licencji aktywnego profilu (z NIP-em podłączonego podmiotu, gdy jest
        /// połączenie) i pokazuje go na ekranie START.
        /// </summary>
        private async Task SprawdzLicencje()
        {
            Profil p = Aktywny;
            // Values are captured on the UI thread before the background call. A failed NIP read
            // of the connected company leaves it empty.
            string nip = p.Licencja_NIP, klucz = p.Licencja_Klucz;
            string nipPodmiotu = "";
            if (SferaService.Uruchomiona)
            {
                try { nipPodmiotu = SferaService.PobierzNipPodmiotu(); }
                catch { }
            }

            buttonSprawdzLicencje.IsEnabled = false;
            textBlockStanLicencji.Foreground = Brushes.Black;
            textBlockStanLicencji.Text = "Sprawdzanie licencji...";
            try
            {
                // The refresh runs off the UI thread while the button is disabled. The finally
                // re-enables the button even after an error.
                await Task.Run(() => UstawieniaGlobalne.OdswiezStanLicencji(nip, klucz, nipPodmiotu));
                PokazStanLicencji(true);
            }
            catch (Exception ex)
            {
                textBlockStanLicencji.Foreground = Brushes.DarkRed;
                textBlockStanLicencji.Text = "Nie udało się sprawdzić licencji: " + ex.Message;
            }
            finally
            {
                buttonSprawdzLicencje.IsEnabled = true;
            }

            // Runs after both success and failure.
            MainWindow_Ustawienia.OdswiezStanAllIn();
        }

        private void PokazStanLicencji(bool sprawdzono)
        {
            // Not checked yet: the global Demo/NIP state may still belong to the previous profile,
            // so it is not shown.
            if (!sprawdzono)
            {
                textBlockStanLicencji.Foreground = Brushes.Black;
                textBlockStanLicencji.Text = "Licencja nie była jeszcze sprawdzana — kliknij „Sprawdź licencję”.";
                return;
            }
            if (UstawieniaGlobalne.Demo)
            {
                textBlockStanLicencji.Foreground = Brushes.DarkRed;
                textBlockStanLicencji.Text = "Tryb demo (do 3 dokumentów w jednej wysyłce). " + UstawieniaGlobalne.OpisPowoduDemo();
            }
            else
            {
                textBlockStanLicencji.Foreground = Brushes.DarkGreen;
                textBlockStanLicencji.Text = UstawieniaGlobalne.OpisPowoduDemo();
            }
        }

        #endregion

        #region START — 2. Połączenie z Subiektem GT

        private void RadioAutentykacja_Checked(object sender, RoutedEventArgs e)
        {
            OdswiezPolaAutentykacji();
        }

        private void OdswiezPolaAutentykacji()
        {
            // The null check covers the Checked event raised while InitializeComponent is still
            // building the controls.
            if (panelUzytkownikSql != null)
                panelUzytkownikSql.IsEnabled = radioButtonAutentykacjaSql.IsChecked == true;
        }

        private void BtnUruchomSfere_Click(object sender, RoutedEventArgs e)
        {
            UruchomSfere(false);
        }

        /// <summary>
        /// Uruchamia Sferę z danymi z ekranu START. Przy starcie programu (automatycznie) błędy
        /// trafiają do logów wysyłki (i dymka w zasobniku) zamiast okien.
        /// </summary>
        private void UruchomSfere(bool automatycznie)
        {
            // A running export refuses the call. Only a manual click shows a message; the
            // automatic call returns silently.
            if (EksportService.Pracuje)
            {
                if (!automatycznie)
                    MessageBox.Show("Trwa wysyłka — połączenie z Subiektem GT można zmienić po jej zakończeniu.",
                        "Wysyłka trwa", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // All inputs come from the START controls, not the profile. For automatic calls those
            // controls were filled from the profile beforehand.
            string serwer = (textBoxSerwer.Text ?? "").Trim();
            bool autentykacjaWindows = radioButtonAutentykacjaWindows.IsChecked == true;
            string sqlUzytkownik = (textBoxSqlUzytkownik.Text ?? "").Trim();
            string sqlHaslo = passwordBoxSqlHaslo.Password;
            string podmiot = (textBoxPodmiot.Text ?? "").Trim();
            string operator_ = (textBoxOperator.Text ?? "").Trim();
            string operatorHaslo = passwordBoxOperatorHaslo.Password;
            bool zapisujHaslo = checkBoxZapisujHaslo.IsChecked == true;

            buttonUruchomSfere.IsEnabled = false;
            textBlockStanPolaczenia.Foreground = Brushes.Black;
            textBlockStanPolaczenia.Text = "Uruchamianie Sfery Subiekta GT (to może chwilę potrwać)...";
            // Uruchom runs on the UI thread and blocks it until it returns; the wait cursor marks
            // that time.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // Nowe połączenie zastępuje poprzednie (np. inny podmiot).
                if (SferaService.Uruchomiona)
                    SferaService.Zakoncz();

                SferaService.Uruchom(false, serwer, podmiot, autentykacjaWindows, sqlUzytkownik, sqlHaslo, operator_, operatorHaslo);
            }
            catch (Exception ex)
            {
                // On failure the profile is left unchanged, so the last working settings stay
                // saved. An automatic attempt only logs the error. A manual one opens
                // BrakSferyWindow for Sfera licence errors, or a message box otherwise.
                Mouse.OverrideCursor = null;
                buttonUruchomSfere.IsEnabled = true;
                PokazStanPolaczenia();
                OdswiezBanery();

                if (automatycznie)
                {
                    EksportService.DodajLogZewnetrzny(new WiadomoscLoga(
                        "Nie udało się połączyć z Subiektem GT przy starcie programu: " + ex.Message, ERodzajInfo.Blad));
                }
                else if (BrakSferyWindow.CzyBladLicencjiSfery(ex.Message))
                {
                    var okno = new BrakSferyWindow { Owner = this };
                    okno.PokazKomunikatSubiekta(ex.Message);
                    okno.ShowDialog();
                }
                else
                {
                    MessageBox.Show(ex.Message, "Nie udało się uruchomić Sfery", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return;
            }
            Mouse.OverrideCursor = null;
            buttonUruchomSfere.IsEnabled = true;

            // Udane połączenie — dane trafiają do profilu (hasło operatora tylko na życzenie).
            Profil p = Aktywny;
            p.MSSQL_Adres = serwer;
            p.MSSQL_Autentykacja = autentykacjaWindows;
            p.MSSQL_User = sqlUzytkownik;
            p.MSSQL_Password = sqlHaslo;
            p.ERP_Podmiot = podmiot;
            p.ERP_Operator = operator_;
            p.ERP_ZapisujHaslo = zapisujHaslo;
            p.ERP_Haslo = zapisujHaslo ? operatorHaslo : "";
            p.MSSQL_SkonfigurowanoPolaczenie = true;
            UIManager.Zapisz();

            string nipPodmiotu = "";
            try { nipPodmiotu = SferaService.PobierzNipPodmiotu(); }
            catch { }
            string nipLicencji = p.Licencja_NIP;
            // The startup log is sent on a background task that is not awaited. Its arguments are
            // captured first, and a missing NIP is sent as "".
            Task.Run(() => LogSerwera.WyslijLogUruchomienia(nipLicencji, nipPodmiotu, podmiot));

            PokazStanPolaczenia();
            MainWindow_Ustawienia.OdswiezDaneZeSfery();
            OdswiezBanery();
        }

        private void OdswiezBanery()
        {
            MainWindow_Ustawienia.OdswiezBanerSfery();
            MainWindow_WysylkaView.OdswiezBanerSfery();
        }

        private void PokazStanPolaczenia()
        {
            if (SferaService.Uruchomiona)
            {
                string nazwa = "";
                // If the name cannot be read, the status still says connected, only without the
                // company name.
                try { nazwa = SferaService.PobierzNazwePodmiotu(); }
                catch { }
                textBlockStanPolaczenia.Foreground = Brushes.DarkGreen;
                textBlockStanPolaczenia.Text = "Połączono z Subiektem GT" + (string.IsNullOrEmpty(nazwa) ? "" : " — " + nazwa) + ".";
            }
            else
            {
                textBlockStanPolaczenia.Foreground = Brushes.DarkRed;
                textBlockStanPolaczenia.Text = "Brak połączenia z Subiektem GT.";
            }
        }

        private void EksportService_OnSferaUtracona()
        {
            // BeginInvoke queues the refresh on the window's dispatcher, so the handler works
            // whichever thread raises the event.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                PokazStanPolaczenia();
                OdswiezBanery();
            }));
        }

        #endregion
    }
}
