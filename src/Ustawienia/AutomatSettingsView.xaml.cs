/*
 * Lets the user edit the active profile's automatic sending: an on/off switch with an interval in
 * minutes, plus two filter checkboxes. While the view is loaded it listens to
 * AutomatService.OnOdliczanie to show a countdown, and it unsubscribes on Unloaded. Save validates
 * the minutes, copies the controls into the Automat settings object and persists it through
 * UIManager.Zapisz. It then starts or stops AutomatService with the saved interval. The "skip
 * earlier exported" checkbox is unticked at once whenever SferaService.CzyMaPlusa is false.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using zensatia.Okna;

namespace zensatia.Ustawienia
{
    public partial class AutomatSettingsView : UserControl
    {
        // Górny pułap liczby minut przyjmowanej przy zapisie.
        private const int MAKS_MINUT = 35_791_394;

        /// <summary>
        /// Taken from the active profile at load time; ZapiszUstawieniaDoModelu writes into it, and
        /// BtnZapisz_Click reads the interval back from it for AutomatService.Start.
        /// </summary>
        private UI_UserSettings.AutomatSettings _settings;
        /// <summary>
        /// False while WczytajUstawienia sets IsChecked, so the Checked handler does not show its
        /// warning during loading.
        /// </summary>
        private bool _isLoaded = false;
        /// <summary>
        /// Keeps a repeated Loaded event from reloading values over unsaved edits;
        /// PrzeladujZProfilu forces a reload.
        /// </summary>
        private bool _ustawieniaWczytane = false;

        public AutomatSettingsView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribes before the early return, so the countdown resumes every time the view is
            // shown again; the matching removal in Unloaded keeps the static event from holding on
            // to a view that is no longer displayed.
            AutomatService.OnOdliczanie += AutomatService_OnOdliczanie;

            if (_ustawieniaWczytane)
                return;

            WczytajUstawienia();
            _ustawieniaWczytane = true;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            AutomatService.OnOdliczanie -= AutomatService_OnOdliczanie;
        }

        private void AutomatService_OnOdliczanie(string pozostalo)
        {
            // Zdarzenie przychodzi z timera, a kontrolki WPF można zmieniać tylko
            // z wątku okna.
            this.Dispatcher.Invoke(() =>
            {
                // When the service is no longer active the label is hidden, so a countdown from
                // before Stop does not stay on screen.
                if (AutomatService.Aktywny)
                {
                    txtOdliczanieUstawienia.Visibility = Visibility.Visible;
                    txtOdliczanieUstawienia.Text = $"Czas do następnej automatycznej wysyłki: {pozostalo}";
                }
                else
                {
                    txtOdliczanieUstawienia.Visibility = Visibility.Collapsed;
                }
            });
        }

        public void PrzeladujZProfilu()
        {
            WczytajUstawienia();
            _ustawieniaWczytane = true;
        }

        private void WczytajUstawienia()
        {
            _isLoaded = false;
            try
            {
                _settings = UI_UserSettings.UIManager.Ustawienia.Aktywny.Automat;

                checkBoxTimer.IsChecked = _settings.UruchamiajEksportAutomatycznie;

                // Nieprawidłowa liczba minut wyłącza automatyczną wysyłkę.
                if (_settings.UruchamiajEksportAutomatycznie_Minuty < 1)
                    checkBoxTimer.IsChecked = false;
                // A stored interval below 1 appears as 1 with the switch off, e.g. a stored 0
                // shows "1" and unticked, and saving then stores 1.
                textBoxMinuty.Text = OgraniczDoZakresu(_settings.UruchamiajEksportAutomatycznie_Minuty, 1, 99999999).ToString();

                checkBoxTylkoKhZeZgoda.IsChecked = _settings.WysylajTylkoDoKhZeZgoda;
                checkBoxPomijajWczesniejWyeksportowane.IsChecked = _settings.PomijajWczesniejWyeksportowane;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Błąd podczas wczytywania ustawień Automatu: {ex.Message}",
                    "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            _isLoaded = true;
        }

        private void checkBoxPomijajWczesniejWyeksportowane_Checked(object sender, RoutedEventArgs e)
        {
            if (!_isLoaded)
                return;

            // IsChecked set from code also raises Checked, which is why the _isLoaded guard above
            // comes first.
            if (!SferaService.CzyMaPlusa)
            {
                // Setting false raises Unchecked, not Checked, so this handler does not run again.
                checkBoxPomijajWczesniejWyeksportowane.IsChecked = false;

                MessageBox.Show("Aby skorzystać z tej funkcji należy posiadać którekolwiek rozszerzenie InsERT: niebieski/czerwony/zielony PLUS." +
                    "\n\nNastępnie konieczne jest dodanie pola własnego o nazwie \"A_DataWysylki\", typu \"Data\"" +
                    " — OSOBNO do każdego wysyłanego typu dokumentu: Faktura VAT sprzedaży, Paragon imienny, a jeśli są wysyłane — także Faktura detaliczna i Faktura zaliczkowa (Subiekt GT trzyma pola własne osobno dla każdego typu dokumentu).\n\nBez tego pola program NIE blokuje wysyłki: dokumenty są wysyłane przy każdym uruchomieniu, a o to, co już poszło, dbasz sam (np. wybierając dokumenty ręcznie).",
                    "Musisz dokupić rozszerzenie InsERT PLUS", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void labelPomijajExpInfo_Click(object sender, MouseButtonEventArgs e)
        {
            // With Owner set, the help dialog stays above the window that hosts this view;
            // ShowDialog blocks until it is closed.
            var okno = new PomocPwAdvWindow
            {
                Owner = Window.GetWindow(this)
            };
            okno.ShowDialog();
        }

        /// <summary>
        /// The minutes are checked only when automatic sending is ticked; with it off, any text in
        /// the field is accepted.
        /// </summary>
        private void BtnZapisz_Click(object sender, RoutedEventArgs e)
        {
            // Przy włączonej automatycznej wysyłce liczba minut musi być poprawna.
            if (checkBoxTimer.IsChecked.GetValueOrDefault() && FunkcjeUI.CzyLiczbaWZakresie(textBoxMinuty.Text, 1, MAKS_MINUT) == false)
            {
                // The limit in the message is grouped in the Polish style with spaces between
                // thousands, so it reads as 35 791 394.
                FunkcjeUI.PokazBrakiUstawien(new System.Collections.Generic.List<string>
                {
                    $"Wpisz, co ile minut uruchamiać wysyłkę (liczba całkowita od 1 do {MAKS_MINUT.ToString("N0", CultureInfo.GetCultureInfo("pl-PL"))}).",
                });
                return;
            }

            try
            {
                ZapiszUstawieniaDoModelu();
                // Start or Stop below runs only after the profile is persisted; if Zapisz throws,
                // the automat keeps its previous state.
                UI_UserSettings.UIManager.Zapisz();

                // Od razu uruchamiamy albo zatrzymujemy automat zgodnie z nowymi ustawieniami.
                if (_settings.UruchamiajEksportAutomatycznie)
                    AutomatService.Start(_settings.UruchamiajEksportAutomatycznie_Minuty);
                else
                    AutomatService.Stop();

                MessageBox.Show("Ustawienia Automatu zostały zapisane pomyślnie.",
                    "Zapisano", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Błąd podczas zapisywania ustawień Automatu: " + ex.Message,
                    "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ZapiszUstawieniaDoModelu()
        {
            if (_settings == null)
                _settings = UI_UserSettings.UIManager.Ustawienia.Aktywny.Automat;

            _settings.UruchamiajEksportAutomatycznie = checkBoxTimer.IsChecked.GetValueOrDefault();

            int minuty;
            // Text that does not parse, which is possible while the switch is off, leaves the
            // stored interval unchanged; a parsed value is clamped, so "0" is stored as 1.
            if (int.TryParse(textBoxMinuty.Text, out minuty))
                _settings.UruchamiajEksportAutomatycznie_Minuty = OgraniczDoZakresu(minuty, 1, 99999999);

            _settings.PomijajWczesniejWyeksportowane = checkBoxPomijajWczesniejWyeksportowane.IsChecked.GetValueOrDefault();
            _settings.WysylajTylkoDoKhZeZgoda = checkBoxTylkoKhZeZgoda.IsChecked.GetValueOrDefault();
        }

        /// <summary>
        /// Clamps into [min, max]; every caller passes min ≤ max.
        /// </summary>
        private static int OgraniczDoZakresu(int wartosc, int min, int max)
        {
            if (wartosc < min) return min;
            if (wartosc > max) return max;
            return wartosc;
        }

        private void TylkoCyfry_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            // Blocks any typed chunk with a non-digit, so the minutes field accepts no sign or
            // separator from the keyboard.
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
