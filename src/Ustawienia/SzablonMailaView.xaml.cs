/*
 * Drives the email-template settings tab. It loads the subject and HTML body from the active
 * profile's Szablon settings into two editors and lets tag text blocks be inserted into them. On
 * save it writes them back before UIManager.Zapisz persists everything. Loads, edits and All
 * Inclusive changes all go through OdswiezPodglad, which coalesces requests into one
 * background-priority render of the body through EksportService.GenerujBody. EksportService's
 * OnStart/OnKoniec events, subscribed on Loaded and removed on Unloaded, disable editing while an
 * export runs. The custom-field tag list is rebuilt asynchronously and a generation counter lets
 * an outdated rebuild stop after its licence check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using zensatia.UI_UserSettings;

namespace zensatia.Ustawienia
{
    /// <summary>
    /// „Szablon maila": edycja tytułu oraz treści HTML wiadomości z oknem podglądu.
    /// Znaczniki można wstawiać do tytułu i do treści; podgląd pokazuje treść ze stopką reklamową
    /// albo bez niej (All Inclusive). Wstawianie szablonów i zapis są zablokowane, dopóki trwa eksport dokumentów.
    /// </summary>
    public partial class SzablonMailaView : UserControl
    {
        /// <summary>
        /// Object read from the active profile in WczytajUstawienia; ZapiszUstawieniaDoModelu
        /// writes the editor text into it, so edits reach it only on save.
        /// </summary>
        private SzablonSettings _settings;
        /// <summary>
        /// False while WczytajUstawienia fills the editors and before the first load;
        /// RenderujPodglad and the footer checkbox handler do nothing until it is true.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Set once the form has been filled from the model. It stops a re-attached tab from
        /// overwriting edits, gates ZapiszStopkeDoModelu, and holds back the custom-field refresh
        /// in OdswiezStanAllIn.
        /// </summary>
        private bool _ustawieniaWczytane;
        // Numer "pokolenia" zapamiętany na początku odczytu metadanych — wynik odczytu używa się
        // tylko wtedy, gdy pokolenie nie uległo zmianie w międzyczasie.
        private int _pokoleniePolWlasnych;
        // Debounce przeliczania podglądu (szybkie pisanie nie przeładowuje co chwilę WebBrowsera).
        private bool _renderZaplanowany;

        public SzablonMailaView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs each time the control enters the visual tree, so subscriptions and the export lock
        /// are renewed on every attach while the form itself is filled only on the first.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Subskrypcje zdejmowane w zdarzeniu Unloaded.
            EksportService.OnStart += EksportService_StanZmieniony;
            EksportService.OnKoniec += EksportService_StanZmieniony;
            // Applies the current export state at once, because an export that started while the
            // tab was detached raised no event this control could see.
            UstawBlokadeWysylki();
            OdswiezStanAllIn();
            // Ponowne podpięcie karty nie nadpisuje treści wczytanej wcześniej (np. przez PrzeladujZProfilu()).
            // Przy pierwszym załadowaniu — zawsze wczytaj.
            if (_ustawieniaWczytane) return;
            WczytajUstawienia();
            _ustawieniaWczytane = true;
            // Not awaited: the custom-field list fills in later on the UI thread, after the
            // licence check where one is needed.
            OdswiezPolaWlasneAsync();
        }

        /// <summary>
        /// Removing the handlers keeps EksportService's events from holding a reference to this
        /// control and updating its controls after it has left the tree.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            EksportService.OnStart -= EksportService_StanZmieniony;
            EksportService.OnKoniec -= EksportService_StanZmieniony;
        }

        private void EksportService_StanZmieniony()
        {
            // Dispatcher.Invoke runs the lock update on the UI thread whatever thread raises the
            // event, and blocks the raiser until the controls are updated.
            Dispatcher.Invoke(UstawBlokadeWysylki);
        }

        /// <summary>
        /// Dopóki eksport dokumentów działa, nie wolno zmieniać szablonu maila ani ustawień stopki —
        /// blokuje gotowe szablony, tytuł, treść, stopkę i przycisk zapisu.
        /// </summary>
        private void UstawBlokadeWysylki()
        {
            // Read once so the banner and all five panels agree; the tag list wrapPolaWlasne is
            // not touched here and keeps its own All Inclusive state.
            bool zablokowana = EksportService.Pracuje;
            borderTrwaWysylka.Visibility = zablokowana ? Visibility.Visible : Visibility.Collapsed;
            stackGotoweSzablony.IsEnabled = !zablokowana;
            groupBoxTytul.IsEnabled = !zablokowana;
            gridTresc.IsEnabled = !zablokowana;
            groupBoxStopka.IsEnabled = !zablokowana;
            buttonZapisz.IsEnabled = !zablokowana;
        }

        /// <summary>
        /// Odświeża widok po wczytaniu profilu użytkownika — bez tego formularz nadal pokazywałby
        /// treść sprzed wczytania (a potem nadpisałby ją przy „Zapisz”).
        /// </summary>
        public void PrzeladujZProfilu()
        {
            // Reloads unconditionally, unlike the Loaded path, and marks the form as loaded so a
            // later Loaded event does not read the model again.
            WczytajUstawienia();
            _ustawieniaWczytane = true;
            UstawBlokadeWysylki();
            // Because _ustawieniaWczytane is now true, this call also rebuilds the custom-field
            // list and schedules a preview.
            OdswiezStanAllIn();
        }

        /// <summary>Odświeża listę pól własnych po otwarciu połączenia ze Sferą.</summary>
        public void OdswiezDaneZeSfery()
        {
            // The returned task is discarded; query errors are caught inside the method and shown
            // as text in the panel.
            OdswiezPolaWlasneAsync();
        }

        private async Task OdswiezPolaWlasneAsync()
        {
            // Each call takes a new number. Suppose calls 3 and 4 start quickly one after the
            // other: call 3 sees 4 after its licence check and returns, so only call 4 sets the
            // enabled state and reason text.
            int mojePokolenie = ++_pokoleniePolWlasnych;
            // The panel is cleared and disabled up front so stale tags cannot be clicked while the
            // new list is prepared.
            wrapPolaWlasne.Children.Clear();
            wrapPolaWlasne.IsEnabled = false;

            List<PoleWlasneDok> pola = new List<PoleWlasneDok>();
            string blad = null;
            if (SferaService.Uruchomiona)
            {
                // Podczas eksportu używamy definicji odczytanych przez EksportService (DefinicjePolWlasnych)
                // zamiast ponownego zapytania do bazy.
                if (EksportService.Pracuje)
                {
                    // A null definitions list from EksportService falls back to the empty list,
                    // which leads to the no-fields message below.
                    pola = EksportService.DefinicjePolWlasnych ?? pola;
                }
                else
                {
                    // A failing query leaves pola empty and keeps the message in blad for the info
                    // text below.
                    try { pola = ZapytaniaSqlService.PobierzPolaWlasneDokumentow(); }
                    catch (Exception ex) { blad = ex.Message; }
                }
            }

            // Message priority is no connection, then read error, then empty list; the empty
            // string of the last branch hides the text block in the next statement.
            if (!SferaService.Uruchomiona)
                textBlockPolaWlasneInfo.Text = "Uruchom połączenie z Subiektem GT (ekran START), żeby zobaczyć listę pól własnych.";
            else if (blad != null)
                textBlockPolaWlasneInfo.Text = "Nie udało się odczytać pól własnych z Subiekta GT: " + blad;
            else if (pola.Count == 0)
                textBlockPolaWlasneInfo.Text = "W Subiekcie GT nie zdefiniowano pól własnych dla faktur sprzedaży ani paragonów imiennych (Parametry → Pola własne; wymaga rozszerzenia PLUS).";
            else
                textBlockPolaWlasneInfo.Text = "";
            textBlockPolaWlasneInfo.Visibility = string.IsNullOrEmpty(textBlockPolaWlasneInfo.Text) ? Visibility.Collapsed : Visibility.Visible;

            // Bez duplikatów znaczników (porównanie bez rozróżniania wielkości liter).
            HashSet<string> wstawione = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (PoleWlasneDok pole in pola)
            {
                // HashSet.Add returns false for a tag already seen, so of two fields whose tags
                // differ only in letter case, only the first gets a text block.
                if (!wstawione.Add(pole.Znacznik)) continue;
                TextBlock znacznik = new TextBlock
                {
                    Text = pole.Znacznik,
                    ToolTip = pole.Etykieta,
                    Cursor = Cursors.Hand,
                    Margin = new Thickness(0, 0, 12, 0),
                    Foreground = (Brush)FindResource(SystemColors.HotTrackBrushKey)
                };
                // Custom-field tags use the body handler, so they are inserted into the body
                // editor at the caret or over the selection, never into the subject.
                znacznik.MouseLeftButtonUp += ZnacznikBody_Click;
                wrapPolaWlasne.Children.Add(znacznik);
            }
            // Definicje pól własnych zapamiętane w EksportService na potrzeby eksportu.
            if (!EksportService.Pracuje) EksportService.DefinicjePolWlasnych = pola;

            // Pola własne wymagają pakietu All Inclusive.
            bool maAllIn = UstawieniaGlobalne.AllInclusive;
            // Stays null when All Inclusive is already active or when the check throws;
            // OpisBrakuAllInclusive treats null as a failed check.
            StatusLicencji status = null;
            if (!maAllIn)
            {
                // Świeże sprawdzenie pakietu (krótki timeout) — do opisu powodu blokady.
                string nip = (UIManager.Ustawienia.Aktywny.Licencja_NIP ?? "").Trim();
                try
                {
                    // Task.Run moves the check to a thread-pool thread so the UI thread is free
                    // while it waits; any exception is swallowed and leaves status null.
                    status = await Task.Run(() => UstawieniaGlobalne.SprawdzAllIn(nip, 1, 3000, false));
                }
                catch {}
                // Only this path awaits, so only here can a newer call have cleared and rebuilt
                // the list meanwhile; in that case this older run exits without overwriting the
                // newer state.
                if (mojePokolenie != _pokoleniePolWlasnych) return;
            }
            // Without All Inclusive the tags stay visible but cannot be clicked, and the panel
            // below explains the reason.
            wrapPolaWlasne.IsEnabled = maAllIn;
            panelAllInclusivePW.Visibility = maAllIn ? Visibility.Collapsed : Visibility.Visible;
            if (!maAllIn)
                textBlockPolaWlasnePowod.Text = OpisBrakuAllInclusive(status);
            OdswiezPodglad();
        }

        /// <summary>Opis powodu, dla którego pola własne są niedostępne (brak pakietu All Inclusive).</summary>
        private static string OpisBrakuAllInclusive(StatusLicencji status)
        {
            // Null covers a check that threw as well as one never made; status?. makes the detail
            // lookup yield null, so status.BladPobraniaOpis is never read on a null status.
            if (status == null || status.BladPobrania)
                return "Nie udało się sprawdzić licencji All Inclusive (brak połączenia, firewall/proxy lub serwer licencji chwilowo niedostępny). " +
                       "Jeśli posiadasz aktywny pakiet, sprawdź status licencji na ekranie START i spróbuj ponownie." +
                       (string.IsNullOrEmpty(status?.BladPobraniaOpis) ? "" : " Szczegóły: " + status.BladPobraniaOpis);
            // Checked before blocked and expired. A valid package reaching this method means the
            // global AllInclusive flag was still false when OdswiezPolaWlasneAsync asked for a
            // reason.
            if (status.Wazna)
                return "Pakiet All Inclusive dla tego NIP jest aktywny, ale licencja podstawowa nie została sprawdzona (brak klucza albo tryb demo). " +
                       "Uzupełnij klucz i kliknij „Sprawdź licencję” na ekranie START.";
            if (status.Zablokowana)
                return "Licencja All Inclusive jest zablokowana" + (string.IsNullOrEmpty(status.Powod) ? "." : " — " + status.Powod + ".");
            // WaznaDo, when present, is printed in yyyy-MM-dd form inside parentheses; without it
            // the sentence simply ends with a period.
            if (status.Wygasla)
                return "Licencja All Inclusive wygasła" + (status.WaznaDo.HasValue ? " (ważna do " + status.WaznaDo.Value.ToString("yyyy-MM-dd") + ")." : ".") +
                       " Odnów pakiet, aby używać pól własnych w szablonie.";
            // Fallback when the check itself succeeded but reported none of valid, blocked or
            // expired.
            return "Nie odnaleziono licencji All Inclusive dla NIP podanego w profilu. " +
                   "Standardowe znaczniki działają w licencji podstawowej — pola własne dokumentu wymagają pakietu All Inclusive.";
        }

        private void LinkAllInclusivePW_Click(object sender, RoutedEventArgs e)
        {
            FunkcjeUI.OtworzAdres(UstawieniaGlobalne.LinkAllInclusive);
        }

        /// <summary>Włączenie/wyłączenie All Inclusive odświeża stan stopki, pól własnych i podglądu.</summary>
        public void OdswiezStanAllIn()
        {
            // The null check makes a call made before the named controls exist return without
            // effect.
            if (checkBoxWylaczStopke == null) return;
            // Without All Inclusive the checkbox is disabled but keeps its checked value;
            // RenderujPodglad passes that value to EksportService.CzyPominacStopke, which decides
            // whether it takes effect.
            checkBoxWylaczStopke.IsEnabled = UstawieniaGlobalne.AllInclusive;
            // Lista pól własnych odświeżana dopiero po wczytaniu ustawień.
            if (wrapPolaWlasne != null && _ustawieniaWczytane)
                OdswiezPolaWlasneAsync();
            // Scheduled even when the custom-field refresh is skipped, so the footer variant in
            // the preview follows the package state.
            OdswiezPodglad();
        }

        /// <summary>Zapisuje stan opcji „wyłącz stopkę” do modelu ustawień.</summary>
        public void ZapiszStopkeDoModelu()
        {
            // Bez wczytanych ustawień formularz nie odpowiada modelowi — nic nie zapisujemy.
            if (!_ustawieniaWczytane) return;
            // A null IsChecked is stored as false.
            UIManager.Ustawienia.Aktywny.WylaczStopke = checkBoxWylaczStopke.IsChecked ?? false;
        }

        private void checkBoxWylaczStopke_Click(object sender, RoutedEventArgs e)
        {
            // Before the first WczytajUstawienia finishes, a click is neither checked against the
            // package nor previewed.
            if (!_isLoaded) return;
            // Wyłączenie stopki wymaga pakietu All Inclusive.
            if (checkBoxWylaczStopke.IsChecked == true && !UstawieniaGlobalne.AllInclusive)
            {
                // Reverting before the message box means a later save through ZapiszStopkeDoModelu
                // stores false.
                checkBoxWylaczStopke.IsChecked = false;
                MessageBox.Show(
                    "Wyłączenie stopki reklamowej wymaga aktywnego pakietu All Inclusive.\n\n" +
                    "Szczegóły pakietu: " + UstawieniaGlobalne.LinkAllInclusive,
                    "Wymagany pakiet All Inclusive", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            OdswiezPodglad();
        }

        /// <summary>
        /// Odczyt formularza z modelu ustawień (przy pierwszym załadowaniu i po wczytaniu profilu).
        /// </summary>
        private void WczytajUstawienia()
        {
            // Podczas wypełniania pól podgląd nie jest renderowany (RenderujPodglad sprawdza _isLoaded).
            _isLoaded = false;
            try
            {
                // Kept so ZapiszUstawieniaDoModelu writes back into this same object.
                _settings = UIManager.Ustawienia.Aktywny.Szablon;

                // A blank or whitespace subject falls back to the default of a fresh
                // SzablonSettings, so a successful load never leaves the editor empty; the body
                // follows the same rule.
                if (!string.IsNullOrWhiteSpace(_settings.MailSzablonTytul))
                    textBoxSzablonMailTytul.Text = _settings.MailSzablonTytul;
                else
                    textBoxSzablonMailTytul.Text = new SzablonSettings().MailSzablonTytul;

                if (!string.IsNullOrWhiteSpace(_settings.MailSzablonTresc))
                    textBoxSzablonMailTresc.Text = _settings.MailSzablonTresc;
                else
                    textBoxSzablonMailTresc.Text = new SzablonSettings().MailSzablonTresc;

                // Setting IsChecked in code does not raise Click, so the package check in
                // checkBoxWylaczStopke_Click is not applied to the loaded value.
                checkBoxWylaczStopke.IsChecked = UIManager.Ustawienia.Aktywny.WylaczStopke;
            }
            catch (Exception ex)
            {
                // On failure the fields keep whatever was set before the exception, and loading
                // still completes below.
                MessageBox.Show("Błąd podczas wczytywania ustawień:\n\n" + ex.Message, "Błąd wczytywania ustawień", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Set outside the try so a load error does not leave the preview and the checkbox
            // handler disabled.
            _isLoaded = true;
            // Ctrl+Z w polu treści nie powinno cofać do stanu sprzed wczytania.
            try { textBoxSzablonMailTresc.Document.UndoStack.ClearAll(); } catch {}
            // The text changes above may already have queued a render. If so, this call returns at
            // once, and the queued render runs after _isLoaded is true because it waits for the
            // dispatcher.
            OdswiezPodglad();
        }

        private void ZnacznikTytul_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                TextBlock tb = sender as TextBlock;
                // Subject tags are always appended at the end of the subject regardless of the
                // caret; a sender that is not a TextBlock makes tb null and the exception is
                // swallowed.
                textBoxSzablonMailTytul.Text += tb.Text;
            }
            catch (Exception)
            {
            }
        }

        private void ZnacznikBody_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // CaretOffset is a character index into the document: with the caret right after
                // "Hello" at offset 5, the tag is inserted between "Hello" and the rest of the
                // text.
                TextBlock tb = sender as TextBlock;
                // Z zaznaczonym tekstem znacznik zastępuje zaznaczenie, w przeciwnym razie trafia w miejsce kursora.
                if (textBoxSzablonMailTresc.SelectionLength > 0)
                    textBoxSzablonMailTresc.SelectedText = tb.Text;
                else
                    textBoxSzablonMailTresc.Document.Insert(textBoxSzablonMailTresc.CaretOffset, tb.Text);

                // Focus goes back to the editor so typing can continue after clicking a tag.
                textBoxSzablonMailTresc.Focus();
            }
            catch (Exception)
            {
            }
        }

        private void textBoxSzablonMailTresc_TextChanged(object sender, EventArgs e)
        {
            // Every keystroke comes here; OdswiezPodglad collapses a burst of them into one
            // render.
            OdswiezPodglad();
        }

        // Render podglądu zaplanowany asynchronicznie (debounce): przy szybkim pisaniu
        // nie przeładowujemy WebBrowsera — czeka na bezczynność wątku UI.
        private void OdswiezPodglad()
        {
            // While a render is queued, further requests are dropped, so ten edits made before the
            // dispatcher gets to the queued work cause one render of the latest text.
            if (_renderZaplanowany) return;
            _renderZaplanowany = true;
            // Background priority runs after input and layout work, so the render happens when the
            // UI thread has nothing more urgent to do.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                // Cleared before rendering so changes made during or after this render queue a
                // fresh one.
                _renderZaplanowany = false;
                RenderujPodglad();
            }));
        }

        private void RenderujPodglad()
        {
            try
            {
                if (!_isLoaded) return;
                if (webBrowserPodglad == null || textBoxSzablonMailTresc == null) return;
                // Podgląd zgodny z tym, co zostanie wysłane: ze stopką albo bez niej (All Inclusive).
                // Etykieta nad podglądem pokazuje, w jakim wariancie powstanie treść maila.
                bool czyStopka = !EksportService.CzyPominacStopke(checkBoxWylaczStopke.IsChecked ?? false);
                UstawNaglowekPodgladu(czyStopka);
                string tresc = textBoxSzablonMailTresc.Text;
                if (string.IsNullOrWhiteSpace(tresc))
                {
                    // A blank body shows an empty page and GenerujBody is not called.
                    webBrowserPodglad.NavigateToString("<html><body></body></html>");
                    return;
                }
                // The body is rendered against a test document from UtworzTestowyPreDokument in
                // place of a real one; the last argument is passed as null.
                string html = EksportService.GenerujBody(tresc, EksportService.UtworzTestowyPreDokument(), czyStopka, null);
                webBrowserPodglad.NavigateToString(WstrzyknijMetaHtml(html));
            }
            catch
            {
                // Przy błędzie podgląd pozostaje bez zmian.
            }
        }

        private void UstawNaglowekPodgladu(bool dolaczStopke)
        {
            if (textBlockNaglowekPodgladu == null) return;
            textBlockNaglowekPodgladu.Text = dolaczStopke
                ? "Podgląd treści wiadomości (ze stopką reklamową):"
                : "Podgląd treści wiadomości (bez stopki — All Inclusive):";
        }

        // WebBrowser renderuje w trybie zgodności z IE7 — nowoczesny HTML/CSS
        // wymaga meta X-UA-Compatible, żeby podgląd wyglądał jak u odbiorcy.
        private static string WstrzyknijMetaHtml(string html)
        {
            // Any occurrence of X-UA-Compatible, anywhere in the HTML, skips injection so no
            // second meta tag is added.
            if (html.Contains("X-UA-Compatible")) return html;
            string meta = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />\n" +
                          "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\" />";
            // The match is exact and case-sensitive: HTML whose head tag is written as <HEAD> or
            // carries attributes gets the meta tags prepended at the very start.
            if (!html.Contains("<head>")) return meta + "\n" + html;
            // Replace affects every exact "<head>" occurrence, inserting the meta tags right after
            // each one.
            return html.Replace("<head>", "<head>\n" + meta + "\n");
        }

        private void BtnZapisz_Click(object sender, RoutedEventArgs e)
        {
            // Every missing field is collected so one message lists both problems; when
            // PokazBrakiUstawien reports true, the save is abandoned.
            List<string> brakujace = new List<string>();
            if (string.IsNullOrWhiteSpace(textBoxSzablonMailTytul.Text))
                brakujace.Add("Wpisz tytuł maila.");
            if (string.IsNullOrWhiteSpace(textBoxSzablonMailTresc.Text))
                brakujace.Add("Wpisz treść maila albo wczytaj gotowy szablon przyciskiem u góry.");
            if (FunkcjeUI.PokazBrakiUstawien(brakujace)) return;

            try
            {
                // The footer flag and the template go into the model before UIManager.Zapisz
                // persists it; an exception in either step is caught below and shown as a message.
                ZapiszUstawieniaDoModelu();
                UIManager.Zapisz();

                MessageBox.Show("Ustawienia zostały zapisane pomyślnie.", "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Błąd zapisu: " + ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ZapiszUstawieniaDoModelu()
        {
            // ZapiszStopkeDoModelu does nothing until settings have been loaded, while the subject
            // and body below are written regardless.
            ZapiszStopkeDoModelu();
            // Gdy model szablonu nie był jeszcze pobrany, zapis trafia do aktywnego profilu.
            if (_settings == null)
                _settings = UIManager.Ustawienia.Aktywny.Szablon;
            _settings.MailSzablonTytul = textBoxSzablonMailTytul.Text;
            _settings.MailSzablonTresc = textBoxSzablonMailTresc.Text;
        }

        #region Wczytywanie gotowych szablonów
        private void BtnSzablonKlasyczny_Click(object sender, RoutedEventArgs e)
        {
            // Each preset asks for confirmation first; any answer other than Yes leaves both
            // editors unchanged.
            var res = MessageBox.Show("Czy na pewno chcesz nadpisać obecny szablon i wczytać szablon \"Klasyczny\"?\n\nObecnie wprowadzona treść zostanie bezpowrotnie utracona.", "Potwierdzenie wczytania", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res != MessageBoxResult.Yes)
                return;

            // Setting Text replaces the whole subject and body at once, with no merging of the
            // current content.
            textBoxSzablonMailTytul.Text = "Wystawiliśmy dokument sprzedaży - <<NumerDokumentu>>";
            textBoxSzablonMailTresc.Text = @"<div style=""font-family: 'Segoe UI', Roboto, Helvetica, Arial, sans-serif; font-size: 14px; color: #333333; line-height: 1.6;"">
Szanowni Państwo!<br><br>
Dziękujemy za zakup, w załączniku przesyłamy dokument sprzedaży numer: <strong><<NumerDokumentu>></strong>.<br><br>
Adres dostawy:<br>
<strong><<AdresDostawy>></strong><br><br>
Dodatkowe informacje:<br>
<em><<Uwagi>></em><br><br>
Zapraszamy ponownie!
</div>";
        }

        /// <summary>
        /// Same confirm-then-replace flow as the Klasyczny preset, with a table layout that also
        /// uses the value and order tags.
        /// </summary>
        private void BtnSzablonBiznesowy_Click(object sender, RoutedEventArgs e)
        {
            var res = MessageBox.Show("Czy na pewno chcesz nadpisać obecny szablon i wczytać szablon \"Biznesowy\"?\n\nObecnie wprowadzona treść zostanie bezpowrotnie utracona.", "Potwierdzenie wczytania", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res != MessageBoxResult.Yes)
                return;

            textBoxSzablonMailTytul.Text = "Faktura <<NumerDokumentu>> z podziękowaniem za współpracę";
            textBoxSzablonMailTresc.Text = @"<div style=""font-family: 'Segoe UI', Tahoma, Geneva, Verdana, sans-serif; color: #444; max-width: 650px; border: 1px solid #e0e0e0; border-top: 4px solid #0D5D95; border-radius: 4px; padding: 20px; box-shadow: 0 2px 5px rgba(0,0,0,0.05);"">
    <h2 style=""color: #0D5D95; margin-top: 0;"">Dokument sprzedaży <<NumerDokumentu>></h2>
    <p>Szanowni Państwo,<br />
    z przyjemnością informujemy, że zamówienie zostało zrealizowane. W załączniku do niniejszej wiadomości znajduje się dokument sprzedaży.</p>
    
    <table style=""width: 100%; border-collapse: collapse; margin: 20px 0;"">
        <tr>
            <td style=""padding: 10px; border-bottom: 1px solid #eee; width: 40%; color: #666;"">Numer dokumentu:</td>
            <td style=""padding: 10px; border-bottom: 1px solid #eee; font-weight: bold;""><<NumerDokumentu>></td>
        </tr>
        <tr>
            <td style=""padding: 10px; border-bottom: 1px solid #eee; color: #666;"">Wartość:</td>
            <td style=""padding: 10px; border-bottom: 1px solid #eee; font-weight: bold;""><<WartoscDokumentu>></td>
        </tr>
        <tr>
            <td style=""padding: 10px; border-bottom: 1px solid #eee; color: #666;"">Powiązane zamówienie:</td>
            <td style=""padding: 10px; border-bottom: 1px solid #eee;""><<NumerRealizowanegoZK>></td>
        </tr>
    </table>

    <h4 style=""color: #555; margin-bottom: 5px;"">Adres dostawy:</h4>
    <div style=""background: #f9f9f9; padding: 10px; border-radius: 3px; font-size: 13px;"">
        <<AdresDostawy>>
    </div>

    <p style=""color: #666; font-size: 13px; margin-top: 20px;""><em><<Uwagi>></em></p>

    <p style=""margin-top: 30px; font-size: 14px;"">Dziękujemy za zaufanie i zapraszamy do ponownych zakupów.</p>
</div>";
        }

        /// <summary>
        /// Same confirm-then-replace flow, using a centred card layout with a coloured header and
        /// footer.
        /// </summary>
        private void BtnSzablonNowoczesny_Click(object sender, RoutedEventArgs e)
        {
            var res = MessageBox.Show("Czy na pewno chcesz nadpisać obecny szablon i wczytać szablon \"Nowoczesny\"?\n\nObecnie wprowadzona treść zostanie bezpowrotnie utracona.", "Potwierdzenie wczytania", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res != MessageBoxResult.Yes)
                return;

            textBoxSzablonMailTytul.Text = "Zrealizowaliśmy Twoje zamówienie! (Dokument: <<NumerDokumentu>>)";
            textBoxSzablonMailTresc.Text = @"<div style=""font-family: 'Helvetica Neue', Helvetica, Arial, sans-serif; background-color: #f4f7f6; padding: 30px; border-radius: 8px;"">
    <div style=""max-width: 600px; margin: 0 auto; background-color: #ffffff; border-radius: 8px; overflow: hidden; box-shadow: 0 4px 15px rgba(0,0,0,0.1);"">
        <div style=""background-color: #2e8b57; padding: 30px; text-align: center; color: white;"">
            <h1 style=""margin: 0; font-size: 24px; font-weight: 300;"">Dziękujemy za zamówienie!</h1>
        </div>
        
        <div style=""padding: 30px;"">
            <p style=""font-size: 16px; color: #333333; line-height: 1.5;"">Szanowni Państwo,<br />
            <span style=""color: #555555;"">zamówienie zostało pomyślnie zrealizowane. W załączniku do tej wiadomości znajduje się wygenerowany dokument sprzedaży.</span></p>
            
            <div style=""margin: 25px 0; border-left: 4px solid #2e8b57; background-color: #f9fdfa; padding: 15px;"">
                <p style=""margin: 0 0 10px 0; font-size: 14px; color: #888;""><strong>Szczegóły dokumentu:</strong></p>
                <p style=""margin: 5px 0; color: #222;"">Numer: <strong><<NumerDokumentu>></strong></p>
                <p style=""margin: 5px 0; color: #222;"">Wartość: <strong><<WartoscDokumentu>></strong></p>
                <p style=""margin: 5px 0; color: #222;"">Z zamówienia: <strong><<NumerRealizowanegoZK>></strong></p>
            </div>
            
            <div style=""margin-top: 20px;"">
                <p style=""font-size: 14px; color: #777; margin-bottom: 5px;"">Adres wysyłki / dostawy:</p>
                <p style=""margin: 0; font-size: 14px; color: #333;""><<AdresDostawy>></p>
            </div>
            
            <p style=""font-size: 14px; color: #666; font-style: italic; margin-top: 25px;"">
                <<Uwagi>>
            </p>
        </div>
        
        <div style=""background-color: #f9f9f9; border-top: 1px solid #eeeeee; padding: 20px; text-align: center;"">
            <p style=""margin: 0; font-size: 12px; color: #999999;"">Do zobaczenia wkrótce!</p>
        </div>
    </div>
</div>";
        }
        #endregion
    }
}
