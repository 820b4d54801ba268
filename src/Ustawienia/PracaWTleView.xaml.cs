/*
 * A WPF user control that shows the batch command line for the active profile and edits three
 * report fields of that profile: the send flag, the administrator address and the report mode. On
 * its first Loaded event it copies the profile into the controls. On every Loaded event it
 * rebuilds the command text. ZapiszDoModelu copies the controls back into
 * UIManager.Ustawienia.Aktywny, but only after the profile has been read at least once.
 * BtnZapisz_Click checks the address, copies the controls into the profile, persists it through
 * UIManager.Zapisz and rebuilds the command. The shortcut wizard also copies the controls into the
 * profile first, so it sees unsaved edits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using zensatia.Serwis;
using zensatia.Okna;
using zensatia.UI_UserSettings;

namespace zensatia.Ustawienia
{
    /// <summary>
    /// Praca w tle (profilowe): polecenie wsadowe do Harmonogramu Windows,
    /// raport po wysyłce z adresem administratora i trybem (wszystkie/błędy).
    /// Adres admina i tryb zapisywane w profilu.
    /// </summary>
    public partial class PracaWTleView : UserControl
    {
        bool _isLoaded = false;
        /// <summary>
        /// Set by the first read of the profile and never cleared. Later Loaded events skip the
        /// read, and ZapiszDoModelu writes nothing until this is true.
        /// </summary>
        bool _ustawieniaWczytane = false;

        public PracaWTleView()
        {
            InitializeComponent();
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every Loaded, before the one-time guard, so the command always uses the
            // active profile's current name.
            OdswiezPolecenieWsadu();

            if (_ustawieniaWczytane) return;

            WczytajUstawienia();
            _ustawieniaWczytane = true;
        }

        /// <summary>
        /// Reads the active profile into the controls whatever the flag says. It then marks the
        /// settings as read, so a later Loaded does not read them again and ZapiszDoModelu is
        /// allowed to write.
        /// </summary>
        public void PrzeladujZProfilu()
        {
            WczytajUstawienia();
            _ustawieniaWczytane = true;
        }

        public void OdswiezPolecenieWsadu()
        {
            try
            {
                // Any exception while building the command is swallowed, and the box keeps its
                // previous text.
                textBoxPolecenieWsadu.Text = TrybWsadowy.PolecenieWsadu(UIManager.Ustawienia.Aktywny.NazwaProfilu);
            }
            catch { }
        }

        void BtnKreatorSkrotu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The controls are copied into the active profile first, so the wizard, which gets
                // the whole profile list, sees unsaved edits.
                ZapiszDoModelu();
                var kreator = new KreatorSkrotuWindow(UIManager.Ustawienia.Profile);
                kreator.Owner = Window.GetWindow(this);
                kreator.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Nie udało się otworzyć kreatora: " + ex.Message, "Błąd",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void ZapiszDoModelu()
        {
            // Without this guard, a call before the first read would overwrite the profile with
            // the controls' blank initial values.
            if (!_ustawieniaWczytane) return;

            var profil = UIManager.Ustawienia.Aktywny;
            profil.Logi_WysylajRaport = checkBoxWysylajRaport.IsChecked == true;
            profil.Logi_AdresAdmina = textBoxAdresAdmina.Text;
            // Index 1 maps to Wszystkie, and any other index, including -1 when nothing is
            // selected, maps to TylkoBledy. This is the inverse of the mapping in
            // WczytajUstawienia, so the two must change together.
            profil.Logi_Tryb = comboBoxTrybRaportu.SelectedIndex == 1 ? ETrybRaportu.Wszystkie : ETrybRaportu.TylkoBledy;
        }

        void WczytajUstawienia()
        {
            _isLoaded = false;
            try
            {
                var profil = UIManager.Ustawienia.Aktywny;

                checkBoxWysylajRaport.IsChecked = profil.Logi_WysylajRaport;
                textBoxAdresAdmina.Text = profil.Logi_AdresAdmina;
                // Wszystkie selects index 1 and every other mode selects index 0, mirroring
                // ZapiszDoModelu.
                comboBoxTrybRaportu.SelectedIndex = profil.Logi_Tryb == ETrybRaportu.Wszystkie ? 1 : 0;

                // Brings the enabled state of the address and mode controls in line with the
                // checkbox value just loaded.
                UstawStanKontrolekRaportu();
                OdswiezPolecenieWsadu();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Błąd podczas wczytywania ustawień pracy w tle: " + ex.Message, "Błąd",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }

            _isLoaded = true;
        }

        void BtnKopiujPolecenie_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Clipboard.SetText(textBoxPolecenieWsadu.Text);
                // Stays empty unless the warning below applies; its length later picks the Warning
                // or Information icon.
                string ost = "";
                var a = UIManager.Ustawienia.Aktywny.Automat;
                // Warns only when Automat settings exist and PomijajWczesniejWyeksportowane is
                // off. A null Automat gives no warning.
                if (a != null && !a.PomijajWczesniejWyeksportowane)
                {
                    ost = "\n\nUWAGA: w tym profilu wyłączono opcję „Pomijaj wcześniej wysłane” (Ustawienia → Automat). " +
                          "Każde uruchomienie z Harmonogramu wyśle WSZYSTKIE dokumenty z wybranego okresu — " +
                          "także te, które kontrahenci już dostali. Włącz tę opcję przed założeniem zadania.";
                }
                MessageBox.Show("Polecenie zostało skopiowane do schowka.\n\n" +
                    "W Harmonogramie Windows utwórz zadanie, w akcji „Uruchom program” wklej ścieżkę do pliku exe, " +
                    "a resztę (parametr -profil wraz z nazwą) wpisz w polu „Dodaj argumenty”.\n\n" +
                    "Zadanie musi działać na tym samym koncie Windows, na którym zapisano profil, " +
                    "z opcją „Uruchom niezależnie od tego, czy użytkownik jest zalogowany”." + ost,
                    "Skopiowano", MessageBoxButton.OK, ost.Length > 0 ? MessageBoxImage.Warning : MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Nie udało się skopiować do schowka: " + ex.Message);
            }
        }

        void checkBoxWysylajRaport_Zmieniono(object sender, RoutedEventArgs e)
        {
            UstawStanKontrolekRaportu();
        }

        void UstawStanKontrolekRaportu()
        {
            // Returns quietly when any named control is still null, as it can be if a change event
            // fires while InitializeComponent is still building the control.
            if (checkBoxWysylajRaport == null || textBoxAdresAdmina == null || comboBoxTrybRaportu == null)
                return;

            bool wysylaj = checkBoxWysylajRaport.IsChecked == true;
            textBoxAdresAdmina.IsEnabled = wysylaj;
            comboBoxTrybRaportu.IsEnabled = wysylaj;
        }

        void BtnZapisz_Click(object sender, RoutedEventArgs e)
        {
            // Refuses to save when reporting is on and PoliczAdresyEmail counts zero addresses in
            // the text. With reporting off, the address is not checked at all.
            if (checkBoxWysylajRaport.IsChecked == true && FunkcjeUI.PoliczAdresyEmail(textBoxAdresAdmina.Text) == 0)
            {
                FunkcjeUI.PokazBrakiUstawien(new System.Collections.Generic.List<string>
                { "Wpisz poprawny adres administratora albo odznacz wysyłanie raportu." });
                return;
            }

            try
            {
                // The order matters: controls go into the profile, the profile is persisted, then
                // the command text is rebuilt from the saved profile.
                ZapiszDoModelu();
                UIManager.Zapisz();
                OdswiezPolecenieWsadu();

                MessageBox.Show("Ustawienia pracy w tle zostały zapisane pomyślnie.",
                    "Zapisano", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Błąd podczas zapisywania ustawień pracy w tle: " + ex.Message,
                    "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
