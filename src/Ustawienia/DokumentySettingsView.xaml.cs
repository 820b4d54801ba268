/*
 * WPF settings page for exporting and sending documents. It fills lookup lists (warehouses,
 * document categories and print templates for four document kinds) through ZapytaniaSqlService
 * while the Subiekt connection is running, then applies the active profile's DokumentySettings to
 * the controls. On save it validates the controls, writes them back into that same settings object
 * and persists it with UIManager.Zapisz. Lists must be loaded before WczytajUstawienia runs,
 * because stored template names, warehouse symbols and category names are matched against those
 * lists. The flags _isLoaded and _aktualizacjaKategorii keep change handlers from reacting to
 * assignments the code itself makes.
 */
#nullable enable
using zensatia.UI_UserSettings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace zensatia.Ustawienia
{
    public partial class DokumentySettingsView : UserControl
    {
        /// <summary>
        /// Upper bound for the "last N days" count. It is used to clamp the value when loading and
        /// saving, and as the limit when validating.
        /// </summary>
        private const int MAKS_DNI_OKRESU = 99999;
        /// <summary>
        /// Reference to the Dokumenty section of the active profile, which ZapiszUstawieniaDoModelu
        /// edits in place. It is null until the first WczytajUstawienia or save.
        /// </summary>
        private DokumentySettings? _settings;
        /// <summary>
        /// False while WczytajUstawienia assigns controls, so the format-checkbox and category
        /// handlers ignore those programmatic changes.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// True only when both warehouses and categories loaded without an exception; template load
        /// failures show a message but do not change it. Save and validation use it to decide
        /// whether the warehouse and category lists mean anything.
        /// </summary>
        private bool _slownikiZaladowane;
        /// <summary>
        /// Set while the category handler changes other items, so the PropertyChanged events it
        /// raises itself return immediately.
        /// </summary>
        private bool _aktualizacjaKategorii;
        /// <summary>
        /// Records that the controls already show the stored settings. The Loaded handler checks it
        /// so returning to the page does not overwrite edits the user has not saved.
        /// </summary>
        private bool _ustawieniaWczytane;

        public DokumentySettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every Loaded event, not only the first one.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Lists are loaded once per successful load, and only while the connection runs; a
            // failed or skipped load is tried again on the next Loaded.
            if (!_slownikiZaladowane && SferaService.Uruchomiona)
            {
                ZaladujSlowniki();
                _ustawieniaWczytane = false; //ustawienia trzeba nałożyć na świeżo wczytane słowniki
            }
            // The banner is refreshed every time because the connection state may have changed
            // since the page was last shown.
            OdswiezBanerSfery();

            // Settings are applied only once, unless fresh lists were just loaded above.
            if (_ustawieniaWczytane)
                return;

            WczytajUstawienia();
            _ustawieniaWczytane = true;
        }

        /// <summary>
        /// Odświeża słowniki i kontrolki w bieżącej instancji strony, po nawiązaniu połączenia z Subiektem.
        /// </summary>
        public void OdswiezDaneZeSfery()
        {
            // Without a connection the page keeps its current lists and control values.
            if (!SferaService.Uruchomiona)
            {
                return;
            }

            // Unlike the Loaded handler, this reloads the lists and reapplies the stored settings
            // unconditionally, which discards unsaved edits on the page.
            ZaladujSlowniki();
            WczytajUstawienia();
            _ustawieniaWczytane = true;
        }

        /// <summary>
        /// Pasek z informacją i przyciskiem „Przejdź do Start” pokazuje się tylko, gdy strona działa bez połączenia z Subiektem.
        /// </summary>
        public void OdswiezBanerSfery()
        {
            // The banner is hidden only when the connection runs and the lists loaded. Either
            // condition alone leaves it visible.
            if (SferaService.Uruchomiona && _slownikiZaladowane)
            {
                borderBrakSfery.Visibility = Visibility.Collapsed;
                return;
            }

            // The title tells the two cases apart: connected but the lists failed, or not
            // connected at all.
            textBlockBrakSferyTytul.Text = SferaService.Uruchomiona
                ? "Nie udało się wczytać list z Subiekta GT — listy magazynów i kategorii są puste."
                : "Brak połączenia z Subiektem GT — listy wzorców wydruku, magazynów i kategorii są puste.";

            borderBrakSfery.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Does nothing when the hosting window is not a MainWindow.
        /// </summary>
        private void hyperlinkPrzejdzDoStart_Click(object sender, RoutedEventArgs e)
        {
            (Window.GetWindow(this) as MainWindow)?.PokazPolaczenieZSubiektem();
        }

        /// <summary>
        /// Each list is fetched in its own try block, so one failure still lets the remaining lists
        /// load.
        /// </summary>
        private void ZaladujSlowniki()
        {
            bool wszystkieZaladowane = true;

            try
            {
                // PobierzMagazyny fills ZapytaniaSqlService.Magazyny, and the field then takes
                // that list.
                ZapytaniaSqlService.PobierzMagazyny(false);
                _magazyny = ZapytaniaSqlService.Magazyny;
            }
            catch (Exception ex)
            {
                wszystkieZaladowane = false;
                MessageBox.Show("Błąd ładowania magazynów:\n\n" + ex.Message);
            }

            try
            {
                ZapytaniaSqlService.Pobierzkategorie();
                _kategorie = ZapytaniaSqlService.Kategorie;
            }
            catch (Exception ex)
            {
                wszystkieZaladowane = false;
                MessageBox.Show("Błąd ładowania kategorii dokumentów:\n\n" + ex.Message);
            }

            try
            {
                _listaWzorcowFs = ZapytaniaSqlService.PobierzWzorce(ZapytaniaSqlService.WZORZEC_TYP_FS);
                // Clearing ItemsSource first makes the combo rebind even when the same list
                // instance is returned again.
                comboBoxWysylajFsWzorzec.ItemsSource = null;
                comboBoxWysylajFsWzorzec.ItemsSource = _listaWzorcowFs;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Błąd ładowania wzorcó FS:\n\n" + ex.Message);
            }

            try
            {
                _listaWzorcowPai = ZapytaniaSqlService.PobierzWzorce(ZapytaniaSqlService.WZORZEC_TYP_PAI);
                comboBoxWysylajPaiWzorzec.ItemsSource = null;
                comboBoxWysylajPaiWzorzec.ItemsSource = _listaWzorcowPai;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Błąd ładowania wzorcó FS:\n\n" + ex.Message);
            }


            try
            {
                _listaWzorcowKfs = ZapytaniaSqlService.PobierzWzorce(ZapytaniaSqlService.WZORZEC_TYP_KFS);
                comboBoxWysylajKfsWzorzec.ItemsSource = null;
                comboBoxWysylajKfsWzorzec.ItemsSource = _listaWzorcowKfs;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Błąd ładowania wzorców korekt faktur:\n\n" + ex.Message);
            }

            try
            {
                _listaWzorcowZw = ZapytaniaSqlService.PobierzWzorce(ZapytaniaSqlService.WZORZEC_TYP_ZW);
                comboBoxWysylajZwWzorzec.ItemsSource = null;
                comboBoxWysylajZwWzorzec.ItemsSource = _listaWzorcowZw;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Błąd ładowania wzorców zwrotów detalicznych:\n\n" + ex.Message);
            }

            // Only warehouse and category failures clear this flag.
            _slownikiZaladowane = wszystkieZaladowane;
        }

        /// <summary>
        /// Called on a profile switch. It empties every list and combo and then applies the new
        /// profile's settings. With empty lists, no template, warehouse or category can be matched,
        /// and because _slownikiZaladowane is false, a save will not overwrite the stored warehouse
        /// and category lists. The next Loaded event with a running connection reloads the lists
        /// and reapplies the settings.
        /// </summary>
        public void PrzeladujZProfilu()
        {
            _slownikiZaladowane = false;
            _magazyny = new List<Magazyn>();
            _kategorie = new List<KategoriaDokumentu>();
            _listaWzorcowFs = new List<WzorzecInfo>();
            _listaWzorcowPai = new List<WzorzecInfo>();
            _listaWzorcowKfs = new List<WzorzecInfo>();
            _listaWzorcowZw = new List<WzorzecInfo>();
            comboBoxWysylajFsWzorzec.ItemsSource = null;
            comboBoxWysylajPaiWzorzec.ItemsSource = null;
            comboBoxWysylajKfsWzorzec.ItemsSource = null;
            comboBoxWysylajZwWzorzec.ItemsSource = null;
            WczytajUstawienia();
            _ustawieniaWczytane = true;
        }

        private void WczytajUstawienia()
        {
            // Keeps handlers quiet until every control holds its stored value; it is set back to
            // true after the catch as well.
            _isLoaded = false;

            try
            {
                _settings = UIManager.Ustawienia.Aktywny.Dokumenty;
                checkBoxWysylajFs.IsChecked = _settings.WysylajFs;
                checkBoxWysylajFsPdf.IsChecked = _settings.WysylajFsPdf;
                checkBoxWysylajFsXml.IsChecked = _settings.WysylajFsXml;
                checkBoxWysylajFsExcel.IsChecked = _settings.WysylajFsExcel;
                // The stored enum value becomes a combo index. A value outside the item range
                // selects index 0: for example, 7 with fewer items gives 0.
                int filtrOdczytany = (int)_settings.FiltrKSeF;
                comboBoxFiltrKSeF.SelectedIndex = filtrOdczytany >= 0 && filtrOdczytany < comboBoxFiltrKSeF.Items.Count
                    ? filtrOdczytany
                    : 0;
                // Called directly because SelectionChanged is not raised when the index does not
                // actually change.
                UstawOpisFiltraKSeF();
                checkBoxWysylajPai.IsChecked = _settings.WysylajPai;
                checkBoxWysylajPaiPdf.IsChecked = _settings.WysylajPaiPdf;
                checkBoxWysylajPaiXml.IsChecked = _settings.WysylajPaiXml;
                checkBoxWysylajPaiExcel.IsChecked = _settings.WysylajPaiExcel;
                // The template is matched by name. A blank name, or a name missing from the loaded
                // list, leaves the combo's current selection as it is.
                if (!string.IsNullOrWhiteSpace(_settings.WysylajFsWzorzec))
                {
                    var wzorzec = _listaWzorcowFs.FirstOrDefault(x => x.Nazwa == _settings.WysylajFsWzorzec);
                    if (wzorzec != null)
                        comboBoxWysylajFsWzorzec.SelectedItem = wzorzec;
                }

                if (!string.IsNullOrWhiteSpace(_settings.WysylajPaiWzorzec))
                {
                    var wzorzec = _listaWzorcowPai.FirstOrDefault(x => x.Nazwa == _settings.WysylajPaiWzorzec);
                    if (wzorzec != null)
                        comboBoxWysylajPaiWzorzec.SelectedItem = wzorzec;
                }

                checkBoxWysylajKfs.IsChecked = _settings.WysylajKfs;
                checkBoxWysylajZw.IsChecked = _settings.WysylajZw;
                if (!string.IsNullOrWhiteSpace(_settings.WysylajKfsWzorzec))
                {
                    var wzorzec = _listaWzorcowKfs.FirstOrDefault(x => x.Nazwa == _settings.WysylajKfsWzorzec);
                    if (wzorzec != null)
                        comboBoxWysylajKfsWzorzec.SelectedItem = wzorzec;
                }

                if (!string.IsNullOrWhiteSpace(_settings.WysylajZwWzorzec))
                {
                    var wzorzec = _listaWzorcowZw.FirstOrDefault(x => x.Nazwa == _settings.WysylajZwWzorzec);
                    if (wzorzec != null)
                        comboBoxWysylajZwWzorzec.SelectedItem = wzorzec;
                }

                // Both builders dereference _settings, so they must run after it is assigned
                // above.
                ZbudujListeMagazynow();
                ZbudujListeKategorii();

                radioButtonOkresDzisiaj.IsChecked = _settings.EksportOkres_Dzisiaj;
                radioButtonOkresWczoraj.IsChecked = _settings.EksportOkres_Wczoraj;
                radioButtonOkresIleDni.IsChecked = _settings.EksportOkres_ZOstatnichDni;
                // Clamped for display: a stored 0 shows "1", and 150000 shows "99999".
                textBoxOkresDni.Text = OgraniczDoZakresu(_settings.EksportOkres_ZOstatnichDni_Ilosc, 1, MAKS_DNI_OKRESU).ToString();
                checkBoxOkresPomijajDzienDzisiejszy.IsChecked = _settings.EksportOkres_ZOstatnichDni_PomijajDzisiaj;
                radioButtonOkresBiezacyMiesiac.IsChecked = _settings.EksportOkres_BiezacyMiesiac;
                radioButtonOkresPoprzedniMiesiac.IsChecked = _settings.EksportOkres_PoprzedniMiesiac;
                radioButtonOkresOdDo.IsChecked = _settings.EksportOkres_WybranyOkres;
                datePickerOkresOd.SelectedDate = _settings.EksportOkres_WybranyOkresOd;
                datePickerOkresDo.SelectedDate = _settings.EksportOkres_WybranyOkresDo;

                // Applies the enabled state of the date pickers and the days box once all radio
                // buttons are set.
                UstawStanKontrolekOkresu();
            }
            catch (Exception ex)
            {
                // An exception stops the assignments partway, so later controls keep their
                // previous values.
                MessageBox.Show("Błąd podczas wczytywania ustawień:\n\n" + ex.Message,
                    "Błąd wczytywania ustawień",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }

            _isLoaded = true;
        }

        /// <summary>
        /// Wraps each loaded warehouse in a fresh selectable item. It ticks those whose Symbol
        /// appears in the stored list; stored symbols with no loaded match are ignored, and a null
        /// list counts as empty.
        /// </summary>
        private void ZbudujListeMagazynow()
        {
            _wybraneMagazyny = new ObservableCollection<WybranyMagazyn>(
                _magazyny.Select(x => new WybranyMagazyn { Magazyn = x })
            );

            foreach (string wybrany in _settings!.EksportujMagazyny ?? new List<string>())
            {
                var pozycja = _wybraneMagazyny.FirstOrDefault(x => x.Magazyn.Symbol == wybrany);
                if (pozycja != null)
                    pozycja.Wybrany = true;
            }

            dataGridMagazyny.ItemsSource = _wybraneMagazyny;
        }

        private void ZbudujListeKategorii()
        {
            // Unsubscribes the old items before they are replaced, so discarded objects no longer
            // call the handler.
            foreach (var stara in _wybraneKategorie)
            {
                stara.PropertyChanged -= WybranaKategoria_PropertyChanged;
            }

            _wybraneKategorie = new ObservableCollection<WybranaKategoria>(
                _kategorie.Select(x => new WybranaKategoria { Kategoria = x })
            );

            // With no stored categories, the entries flagged CzyWszystkie are selected as the
            // default.
            if ((_settings!.EksportujKategorie ?? new List<string>()).Count == 0)
            {
                foreach (var kategoria in _wybraneKategorie)
                {
                    kategoria.Wybrany = kategoria.Kategoria.CzyWszystkie;
                }
            }
            else
            {
                foreach (string wybrana in _settings.EksportujKategorie)
                {
                    var pozycja = _wybraneKategorie.FirstOrDefault(x => x.Kategoria.Nazwa == wybrana);
                    if (pozycja != null)
                        pozycja.Wybrany = true;
                }

                // If none of the stored names exist among the loaded categories, the same
                // CzyWszystkie default is applied.
                if (_wybraneKategorie.All(x => !x.Wybrany))
                {
                    foreach (var kategoria in _wybraneKategorie)
                    {
                        kategoria.Wybrany = kategoria.Kategoria.CzyWszystkie;
                    }
                }
            }

            // Subscribing only after the initial selection keeps that setup from running the
            // exclusivity logic.
            foreach (var kategoria in _wybraneKategorie)
            {
                kategoria.PropertyChanged += WybranaKategoria_PropertyChanged;
            }

            dataGridKategorie.ItemsSource = _wybraneKategorie;
        }

        /// <summary>
        /// Keeps the CzyWszystkie entries and the specific categories mutually exclusive, and keeps
        /// at least one entry ticked. Ticking a specific category clears every CzyWszystkie entry
        /// but leaves other specific ones ticked; ticking a CzyWszystkie entry clears all specific
        /// ones. Unticking the last ticked item re-ticks the first CzyWszystkie entry; if no such
        /// entry exists, nothing is re-ticked.
        /// </summary>
        private void WybranaKategoria_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!_isLoaded || _aktualizacjaKategorii)
                return;

            if (e.PropertyName != nameof(WybranaKategoria.Wybrany))
                return;

            var zmieniona = sender as WybranaKategoria;

            // Setting Wybrany on other items raises this handler again, so the flag makes those
            // nested calls return at once.
            _aktualizacjaKategorii = true;
            try
            {
                if (zmieniona != null && zmieniona.Wybrany)
                {
                    foreach (var kategoria in _wybraneKategorie)
                    {
                        if (kategoria.Kategoria.CzyWszystkie != zmieniona.Kategoria.CzyWszystkie)
                            kategoria.Wybrany = false;
                    }
                }

                if (_wybraneKategorie.All(x => !x.Wybrany))
                {
                    var domyslna = _wybraneKategorie.FirstOrDefault(x => x.Kategoria.CzyWszystkie);
                    if (domyslna != null)
                        domyslna.Wybrany = true;
                }
            }
            finally
            {
                _aktualizacjaKategorii = false;
            }
        }

        /// <summary>
        /// Keeps at least one invoice output format. For example, unticking XML while PDF and Excel
        /// are off ticks PDF again.
        /// </summary>
        private void checkBoxFormatFs_Changed(object sender, RoutedEventArgs e)
        {
            if (!_isLoaded)
                return;

            if (checkBoxWysylajFsPdf.IsChecked != true && checkBoxWysylajFsXml.IsChecked != true && checkBoxWysylajFsExcel.IsChecked != true)
            {
                checkBoxWysylajFsPdf.IsChecked = true;
            }
        }
        /// <summary>
        /// Same rule for the PAI formats: clearing the last one ticks PDF.
        /// </summary>
        private void checkBoxFormatPai_Changed(object sender, RoutedEventArgs e)
        {
            if (!_isLoaded)
                return;

            if (checkBoxWysylajPaiPdf.IsChecked != true && checkBoxWysylajPaiXml.IsChecked != true && checkBoxWysylajPaiExcel.IsChecked != true)
            {
                checkBoxWysylajPaiPdf.IsChecked = true;
            }
        }

        private void radioButtonOkres_Checked(object sender, RoutedEventArgs e)
        {
            UstawStanKontrolekOkresu();
        }

        /// <summary>
        /// The date pickers are enabled only for the custom range, and the days box only for the
        /// "last N days" option.
        /// </summary>
        private void UstawStanKontrolekOkresu()
        {
            var ostatnieDni = radioButtonOkresIleDni.IsChecked == true;
            var wybranyOkres = radioButtonOkresOdDo.IsChecked == true;

            datePickerOkresOd.IsEnabled = wybranyOkres;
            datePickerOkresDo.IsEnabled = wybranyOkres;
            textBoxOkresDni.IsEnabled = ostatnieDni;
        }

        private void BtnZapisz_Click(object sender, RoutedEventArgs e)
        {
            // Validates before touching the model. When PokazBrakiUstawien returns true, nothing
            // is written or saved.
            var braki = SprawdzUstawienia();
            if (FunkcjeUI.PokazBrakiUstawien(braki))
                return;

            try
            {
                // The controls are copied into the shared settings object first, and only then is
                // it persisted.
                ZapiszUstawieniaDoModelu();
                UIManager.Zapisz();
                MessageBox.Show("Ustawienia zostały zapisane pomyślnie.",
                    "Sukces",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Błąd zapisu: " + ex.Message,
                    "Błąd",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Sprawdza wszystkie ustawienia wymagane przy zapisie (eksport/wysyłanie dokumentów) — tekst każdego braku
        /// trafia do zbiorczego komunikatu „Brak ustawień" z kompletnym spisem zaleceń.
        /// </summary>
        private List<string> SprawdzUstawienia()
        {
            // Collects every problem instead of stopping at the first, so a single message can
            // list them all.
            var braki = new List<string>();

            if (checkBoxWysylajFs.IsChecked != true
                && checkBoxWysylajPai.IsChecked != true
                && checkBoxWysylajKfs.IsChecked != true
                && checkBoxWysylajZw.IsChecked != true)
            {
                braki.Add("Zaznacz co najmniej jeden typ dokumentu do wysyłki.");
            }

            // listy magazynów i kategorii pochodzą tylko z bazy Subiekta GT — bez połączenia są puste,
            // więc nie da się nimi warunkować
            if (_slownikiZaladowane && !_wybraneMagazyny.Any(x => x.Wybrany))
            {
                braki.Add("Zaznacz co najmniej jeden magazyn w sekcji „Z magazynów”.");
            }

            // The period check appends its own messages to the same list.
            SprawdzOkres(braki);

            return braki;
        }

        private void SprawdzOkres(List<string> braki)
        {
            // With no period option chosen, one message is added and the remaining period checks
            // are skipped.
            if (new[] { radioButtonOkresDzisiaj, radioButtonOkresWczoraj, radioButtonOkresIleDni,
                        radioButtonOkresBiezacyMiesiac, radioButtonOkresPoprzedniMiesiac, radioButtonOkresOdDo }
                .Any(x => x.IsChecked == true) == false)
            {
                braki.Add("Wybierz okres w sekcji „Z okresu”.");
                return;
            }

            // The day count is validated only when the "last N days" option is chosen; otherwise
            // the box's text is ignored.
            if (radioButtonOkresIleDni.IsChecked == true &&
                !FunkcjeUI.CzyLiczbaWZakresie(textBoxOkresDni.Text, 1, MAKS_DNI_OKRESU))
            {
                braki.Add($"Wpisz liczbę dni od 1 do {MAKS_DNI_OKRESU} w polu „Z ostatnich … dni”.");
            }

            // The dates are checked only for the custom range.
            if (radioButtonOkresOdDo.IsChecked != true)
                return;

            var od = datePickerOkresOd.SelectedDate;
            var doo = datePickerOkresDo.SelectedDate;

            if (od == null)
                braki.Add("Wpisz albo wybierz z kalendarza datę „od”.");

            if (doo == null)
                braki.Add("Wpisz albo wybierz z kalendarza datę „do”.");

            // Only the date parts are compared, so "from" 14:00 and "to" 09:00 on the same day
            // still pass.
            if (od != null && doo != null && od.Value.Date > doo.Value.Date)
                braki.Add("Data „od” jest późniejsza niż data „do” — w takim zakresie nie będzie żadnego dokumentu.");
        }

        /// <summary>
        /// Keeps the description under the combo in step with the selected filter.
        /// </summary>
        private void comboBoxFiltrKSeF_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UstawOpisFiltraKSeF();
        }

        private void borderPomocFiltrKSeF_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            new Okna.PomocFiltrKSeFWindow { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        /// <summary>
        /// Aktualizuje opis pod wyborem „Dotyczy wysyłania do KSeF" — czego dokładnie dotyczy zaznaczony wariant filtra.
        /// </summary>
        private void UstawOpisFiltraKSeF()
        {
            // SelectionChanged can fire while the XAML is still loading, before these named
            // elements are assigned.
            if (textBlockFiltrKSeFOpis == null || comboBoxFiltrKSeF == null)
                return;

            // Indexes 1 to 3 have their own descriptions; 0, -1 and any other index fall through
            // to the "status ignored" text.
            switch (comboBoxFiltrKSeF.SelectedIndex)
            {
                case 1:
                    textBlockFiltrKSeFOpis.Text = "Wysyłane będą tylko faktury, które KSeF przyjął i zarejestrował (status „zarejestrowana w KSeF”). Filtr dotyczy faktur sprzedaży i ich korekt; paragony imienne i zwroty detaliczne są wysyłane niezależnie od KSeF.";
                    break;
                case 2:
                    textBlockFiltrKSeFOpis.Text = "Wysyłane będą faktury wysłane do KSeF — zarejestrowane, w trakcie wysyłania lub przetwarzania, a także wystawione w trybie offline. Faktury dopiero przygotowane do wysyłki (status „do wysłania”), odrzucone lub z błędem NIE będą wysyłane, chyba że wystawiono je w trybie offline; faktury poza KSeF zostaną pominięte. Filtr dotyczy faktur sprzedaży i ich korekt; paragony imienne i zwroty detaliczne są wysyłane niezależnie od KSeF.";
                    break;
                case 3:
                    textBlockFiltrKSeFOpis.Text = "Wysyłane będą tylko faktury poza KSeF (status „brak”, np. dla konsumentów). Faktury przeznaczone do KSeF — także jeszcze niewysłane, odrzucone lub z błędem — zostaną pominięte. Filtr dotyczy faktur sprzedaży i ich korekt; paragony imienne i zwroty detaliczne są wysyłane niezależnie od KSeF.";
                    break;
                default:
                    textBlockFiltrKSeFOpis.Text = "Status KSeF nie ma znaczenia — tak jak dotąd. Filtr dotyczy faktur sprzedaży i ich korekt; paragony imienne i zwroty detaliczne są wysyłane niezależnie od KSeF.";
                    break;
            }
        }

        private void ZapiszUstawieniaDoModelu()
        {
            // Covers a save before any successful load by taking the active profile's section
            // directly.
            if (_settings == null)
                _settings = UIManager.Ustawienia.Aktywny.Dokumenty;

            _settings.WysylajFs = checkBoxWysylajFs.IsChecked == true;
            _settings.WysylajFsPdf = checkBoxWysylajFsPdf.IsChecked == true;
            _settings.WysylajFsXml = checkBoxWysylajFsXml.IsChecked == true;
            _settings.WysylajFsExcel = checkBoxWysylajFsExcel.IsChecked == true;
            // A negative index, meaning nothing is selected, is stored as filter 0.
            _settings.FiltrKSeF = (EFiltrKSeF)(comboBoxFiltrKSeF.SelectedIndex > 0 ? comboBoxFiltrKSeF.SelectedIndex : 0);
            _settings.WysylajPai = checkBoxWysylajPai.IsChecked == true;
            _settings.WysylajPaiPdf = checkBoxWysylajPaiPdf.IsChecked == true;
            _settings.WysylajPaiXml = checkBoxWysylajPaiXml.IsChecked == true;
            _settings.WysylajPaiExcel = checkBoxWysylajPaiExcel.IsChecked == true;

            // A template name is overwritten only when its combo has a selection. After a profile
            // reload with empty lists, the stored names survive a save.
            if (comboBoxWysylajFsWzorzec.SelectedItem is WzorzecInfo wzorzecFs)
                _settings.WysylajFsWzorzec = wzorzecFs.Nazwa;
            if (comboBoxWysylajPaiWzorzec.SelectedItem is WzorzecInfo wzorzecPai)
                _settings.WysylajPaiWzorzec = wzorzecPai.Nazwa;

            _settings.WysylajKfs = checkBoxWysylajKfs.IsChecked == true;
            _settings.WysylajZw = checkBoxWysylajZw.IsChecked == true;
            if (comboBoxWysylajKfsWzorzec.SelectedItem is WzorzecInfo wzorzecKfs)
                _settings.WysylajKfsWzorzec = wzorzecKfs.Nazwa;
            if (comboBoxWysylajZwWzorzec.SelectedItem is WzorzecInfo wzorzecZw)
                _settings.WysylajZwWzorzec = wzorzecZw.Nazwa;


            // Without loaded lists, the grids are empty, so the stored warehouse and category
            // lists are kept instead of being replaced with empty ones.
            if (_slownikiZaladowane)
            {
                _settings.EksportujMagazyny = _wybraneMagazyny
                    .Where(x => x.Wybrany)
                    .Select(x => x.Magazyn.Symbol)
                    .ToList();

                _settings.EksportujKategorie = _wybraneKategorie
                    .Where(x => x.Wybrany)
                    .Select(x => x.Kategoria.Nazwa)
                    .ToList();
            }

            _settings.EksportOkres_Dzisiaj = radioButtonOkresDzisiaj.IsChecked == true;
            _settings.EksportOkres_Wczoraj = radioButtonOkresWczoraj.IsChecked == true;
            _settings.EksportOkres_ZOstatnichDni = radioButtonOkresIleDni.IsChecked == true;

            // Text that does not parse, such as an empty box, leaves the stored count unchanged; a
            // parsed value is clamped to 1..99999.
            if (int.TryParse(textBoxOkresDni.Text, out int ileDni))
                _settings.EksportOkres_ZOstatnichDni_Ilosc = OgraniczDoZakresu(ileDni, 1, MAKS_DNI_OKRESU);

            _settings.EksportOkres_ZOstatnichDni_PomijajDzisiaj = checkBoxOkresPomijajDzienDzisiejszy.IsChecked == true;

            _settings.EksportOkres_BiezacyMiesiac = radioButtonOkresBiezacyMiesiac.IsChecked == true;
            _settings.EksportOkres_PoprzedniMiesiac = radioButtonOkresPoprzedniMiesiac.IsChecked == true;
            _settings.EksportOkres_WybranyOkres = radioButtonOkresOdDo.IsChecked == true;

            // A cleared date picker keeps the previously stored date.
            if (datePickerOkresOd.SelectedDate.HasValue)
                _settings.EksportOkres_WybranyOkresOd = datePickerOkresOd.SelectedDate.Value;

            if (datePickerOkresDo.SelectedDate.HasValue)
                _settings.EksportOkres_WybranyOkresDo = datePickerOkresDo.SelectedDate.Value;
        }

        /// <summary>
        /// Clamps to [min, max]. For example, with 1 and 99999, 0 becomes 1 and 120000 becomes
        /// 99999.
        /// </summary>
        private static int OgraniczDoZakresu(int wartosc, int min, int max)
        {
            if (wartosc < min) return min;
            if (wartosc > max) return max;
            return wartosc;
        }

        /// <summary>
        /// Marks typed text as handled, which rejects it, whenever it contains any character
        /// outside 0 to 9.
        /// </summary>
        private void TylkoCyfry_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        /// <summary>
        /// The lookup lists are replaced wholesale by ZaladujSlowniki and PrzeladujZProfilu. They
        /// start empty so WczytajUstawienia and the list builders can run before any load.
        /// </summary>
        private List<Magazyn> _magazyny = new List<Magazyn>();
        private List<KategoriaDokumentu> _kategorie = new List<KategoriaDokumentu>();
        private List<WzorzecInfo> _listaWzorcowFs = new();
        private List<WzorzecInfo> _listaWzorcowPai = new();
        private List<WzorzecInfo> _listaWzorcowKfs = new();
        private List<WzorzecInfo> _listaWzorcowZw = new();
        /// <summary>
        /// Selectable wrappers bound to the warehouse and category grids. Their Wybrany values are
        /// read back on validation and on save.
        /// </summary>
        private ObservableCollection<WybranyMagazyn> _wybraneMagazyny = new ObservableCollection<WybranyMagazyn>();
        private ObservableCollection<WybranaKategoria> _wybraneKategorie = new ObservableCollection<WybranaKategoria>();
    }
}
