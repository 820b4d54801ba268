/*
 * Lets the user edit the active profile's anti-spam pauses: a pause after each mail, with an "od"
 * and a "do" value between 0 and 300, and a break after a set number of sent mails.
 * WczytajUstawienia copies the profile's AntySpam object into the controls and clamps each number
 * into its range. _isLoaded is false while it runs, so the focus handler ignores the filling. Save
 * validates the fields, aligns the od/do pair, writes parsed and clamped values back into the same
 * settings object, and persists through UIManager.Zapisz.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace zensatia.Ustawienia
{
    public partial class AntySpamSettingsView : UserControl
    {
        /// <summary>
        /// Taken from UI_UserSettings.UIManager.Ustawienia.Aktywny at load time;
        /// ZapiszUstawieniaDoModelu writes the field values into it before UIManager.Zapisz is
        /// called.
        /// </summary>
        private UI_UserSettings.AntySpamSettings _settings;
        /// <summary>
        /// False while WczytajUstawienia fills the controls, so PauzaCo1Mail_LostFocus returns
        /// early during loading.
        /// </summary>
        private bool _isLoaded = false;
        /// <summary>
        /// Loaded can fire again each time the control re-enters the visual tree; this flag keeps
        /// such a repeat from overwriting unsaved edits with stored values.
        /// </summary>
        private bool _ustawieniaWczytane = false;

        public AntySpamSettingsView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_ustawieniaWczytane)
                return;

            WczytajUstawienia();
            _ustawieniaWczytane = true;
        }

        /// <summary>
        /// Re-reads the active profile unconditionally and discards unsaved edits in the fields; it
        /// also sets the flag, so a later Loaded event does not read a second time.
        /// </summary>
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
                _settings = UI_UserSettings.UIManager.Ustawienia.Aktywny.AntySpam;

                checkBoxAntySpamCo1Mail.IsChecked = _settings.AntySpamPauzaCo1Mail;
                // Out-of-range stored values are shown clamped, e.g. a stored 500 appears as 300;
                // the stored value itself changes only on save.
                textBoxPauzaCo1MailOd.Text = OgraniczDoZakresu(_settings.AntySpamPauzaCo1Mail_Od, 0, 300).ToString();
                textBoxPauzaCo1MailDo.Text = OgraniczDoZakresu(_settings.AntySpamPauzaCo1Mail_Do, 0, 300).ToString();
                checkBoxAntySpamPauza.IsChecked = _settings.AntySpamPauzaCoZadanyCzas;
                textBoxPauzaPoWyslaniu.Text = OgraniczDoZakresu(_settings.AntySpamPauzaCoZadanyCzas_PoWyslaniu, 1, 1000).ToString();
                textBoxPauzaCzasPrzerwy.Text = OgraniczDoZakresu(_settings.AntySpamPauzaCoZadanyCzas_CzasPrzerwy, 0, 10000).ToString();

                // Makes the displayed pair satisfy od ≤ do, e.g. stored od=40 and do=10 appear as
                // 10 and 10.
                WyrownajPauzeOdDo();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Błąd podczas wczytywania ustawień antyspamowych: {ex.Message}",
                    "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Set even after a failed load, so the handlers work on whatever the fields held when
            // the exception hit.
            _isLoaded = true;
        }

        private void PauzaCo1Mail_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!_isLoaded)
                return;

            // Runs when either box loses focus, so a corrected pair shows as soon as the user
            // leaves the field.
            WyrownajPauzeOdDo();
        }

        /// <summary>
        /// Pilnuje, żeby wartość "od" nie przekraczała wartości "do".
        /// </summary>
        private void WyrownajPauzeOdDo()
        {
            // Any exception is swallowed and the fields keep their current text, e.g. when
            // _settings is still null after a failed load.
            try
            {
                // An empty or unparsable field falls back to the value in the settings object, not
                // to zero, e.g. an empty od with stored 5 becomes 5.
                int od = PobierzLiczbe(textBoxPauzaCo1MailOd.Text, _settings.AntySpamPauzaCo1Mail_Od);
                int @do = PobierzLiczbe(textBoxPauzaCo1MailDo.Text, _settings.AntySpamPauzaCo1Mail_Do);

                od = OgraniczDoZakresu(od, 0, 300);
                @do = OgraniczDoZakresu(@do, 0, 300);

                // Only od moves and do is kept: od=120 and do=30 give od=30.
                if (od > @do)
                    od = @do;

                textBoxPauzaCo1MailOd.Text = od.ToString();
                textBoxPauzaCo1MailDo.Text = @do.ToString();
            }
            catch (Exception) { }
        }

        private void BtnZapisz_Click(object sender, RoutedEventArgs e)
        {
            // Najpierw wypisz wszystko, co jest niepoprawne.
            if (FunkcjeUI.PokazBrakiUstawien(SprawdzUstawienia()))
                return;

            try
            {
                // Aligns the pair again before copying it to the model, so the saved values
                // satisfy od ≤ do even if the last edit never triggered LostFocus.
                WyrownajPauzeOdDo();

                ZapiszUstawieniaDoModelu();
                // Runs after the model is updated; if saving throws, the settings object already
                // holds the new values.
                UI_UserSettings.UIManager.Zapisz();

                MessageBox.Show("Ustawienia zostały zapisane pomyślnie.",
                    "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Błąd zapisu: {ex.Message}",
                    "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Zwraca listę braków w ustawieniach pauzy co zadaną liczbę maili.
        /// </summary>
        private System.Collections.Generic.List<string> SprawdzUstawienia()
        {
            var uwagi = new System.Collections.Generic.List<string>();

            // With the periodic break turned off, its two fields are not checked, so invalid text
            // there does not block saving; the model copy then keeps the stored values. The od/do
            // fields are never listed here and rely on the parse fallback and clamping instead.
            if (checkBoxAntySpamPauza.IsChecked.GetValueOrDefault() == false)
                return uwagi;

            if (FunkcjeUI.CzyLiczbaWZakresie(textBoxPauzaPoWyslaniu.Text, 1, 1000) == false)
                uwagi.Add("„Po wysłaniu … maili”: wpisz liczbę od 1 do 1000.");

            if (FunkcjeUI.CzyLiczbaWZakresie(textBoxPauzaCzasPrzerwy.Text, 0, 10000) == false)
                uwagi.Add("„zrób … sek. przerwy”: wpisz liczbę od 0 do 10000.");

            return uwagi;
        }

        private void ZapiszUstawieniaDoModelu()
        {
            if (_settings == null)
                _settings = UI_UserSettings.UIManager.Ustawienia.Aktywny.AntySpam;

            _settings.AntySpamPauzaCo1Mail = checkBoxAntySpamCo1Mail.IsChecked.GetValueOrDefault();
            // Each number is parsed with the stored value as fallback and then clamped, e.g. "999"
            // is stored as 300.
            _settings.AntySpamPauzaCo1Mail_Od = OgraniczDoZakresu(PobierzLiczbe(textBoxPauzaCo1MailOd.Text, _settings.AntySpamPauzaCo1Mail_Od), 0, 300);
            _settings.AntySpamPauzaCo1Mail_Do = OgraniczDoZakresu(PobierzLiczbe(textBoxPauzaCo1MailDo.Text, _settings.AntySpamPauzaCo1Mail_Do), 0, 300);
            _settings.AntySpamPauzaCoZadanyCzas = checkBoxAntySpamPauza.IsChecked.GetValueOrDefault();
            _settings.AntySpamPauzaCoZadanyCzas_PoWyslaniu = OgraniczDoZakresu(PobierzLiczbe(textBoxPauzaPoWyslaniu.Text, _settings.AntySpamPauzaCoZadanyCzas_PoWyslaniu), 1, 1000);
            _settings.AntySpamPauzaCoZadanyCzas_CzasPrzerwy = OgraniczDoZakresu(PobierzLiczbe(textBoxPauzaCzasPrzerwy.Text, _settings.AntySpamPauzaCoZadanyCzas_CzasPrzerwy), 0, 10000);
        }

        private static int PobierzLiczbe(string tekst, int wartoscZapasowa)
        {
            int liczba;
            // The fallback is returned for empty text, for non-digits and for numbers too large
            // for int, such as "99999999999".
            return int.TryParse(tekst, out liczba) ? liczba : wartoscZapasowa;
        }

        /// <summary>
        /// Clamps into [min, max]; callers always pass min ≤ max.
        /// </summary>
        private static int OgraniczDoZakresu(int wartosc, int min, int max)
        {
            if (wartosc < min) return min;
            if (wartosc > max) return max;
            return wartosc;
        }

        private void TylkoCyfry_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Rejects any typed chunk that contains a non-digit, so minus signs and separators
            // cannot be typed; text that arrives by other means is covered by the parse fallbacks
            // and clamping.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
