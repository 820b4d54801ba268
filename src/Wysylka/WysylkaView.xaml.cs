/*
 * A WPF user control for sending documents. It shows a log list, a progress bar, status and
 * countdown text, and two warning banners. The constructor subscribes to static events of
 * EksportService and AutomatService, and each handler moves its work onto the UI thread with
 * Dispatcher.Invoke. The main button starts an automatic run or stops a running one. The manual
 * path checks that no run is active, that Sfera is working and that at least one document type is
 * selected. It then asks for a warehouse and for documents, and starts EksportService with the
 * chosen document ids. Every log entry passes through DodajLog, which stamps it and caps the list.
 */
using zensatia.Okna;
using zensatia.UI_UserSettings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace zensatia.Wysylka
{
    public partial class WysylkaView : UserControl
    {
        /// <summary>
        /// Bound to listViewLogi. Entries are stored already prefixed with a timestamp and a tag,
        /// and DodajLog keeps the count at no more than 501.
        /// </summary>
        public ObservableCollection<WiadomoscLoga> Logi { get; private set; }
        public WysylkaView()
        {
            InitializeComponent();
            Logi = new ObservableCollection<WiadomoscLoga>();
            listViewLogi.ItemsSource = Logi;

            // These events can be raised off the UI thread, which is why every handler below goes
            // through Dispatcher.Invoke.
            EksportService.OnLog += EksportService_OnLog;
            EksportService.OnPostep += EksportService_OnPostep;
            EksportService.OnStatus += EksportService_OnStatus;
            EksportService.OnStart += EksportService_OnStart;
            EksportService.OnKoniec += EksportService_OnKoniec;
            EksportService.OnCzyscLogi += EksportService_OnCzyscLogi;
            AutomatService.OnOdliczanie += AutomatService_OnOdliczanie;
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            OdswiezBanerSfery();
        }

        /// <summary>Baner zachęty do Sfery: widoczny, gdy Sfera nie jest uruchomiona.</summary>
        public void OdswiezBanerSfery()
        {
            borderBrakSfery.Visibility = SferaService.Uruchomiona
                ? Visibility.Collapsed : Visibility.Visible;
            // The field banner is refreshed together with the Sfera banner, because it depends on
            // whether Sfera is running.
            OdswiezBanerPolaWysylki();
        }

        /// <summary>Baner ostrzegawczy, gdy wysyłane typy dokumentów nie mają pola własnego
        /// potrzebnego do wysyłki.</summary>
        void OdswiezBanerPolaWysylki()
        {
            // While SferaService.Uruchomiona is false, no check is made and the banner is simply
            // hidden.
            if (!SferaService.Uruchomiona)
            {
                borderBrakPolaWysylki.Visibility = Visibility.Collapsed;
                return;
            }
            try
            {
                var d = UIManager.Ustawienia.Aktywny.Dokumenty;
                // Passes the fetched custom-field list and the four WysylajX flags of the active
                // profile. The result, brak, lists the object names that lack the required field.
                var brak = PoleWlasneDok.NazwyObiektowBezZnacznika(
                    ZapytaniaSqlService.PobierzPolaWlasneDokumentow(), d.WysylajFs, d.WysylajPai, d.WysylajKfs, d.WysylajZw);
                // The text is built even when brak is empty; the banner is then hidden below.
                textBlockBrakPolaLista.Text = "Brak pola dla: " + string.Join(", ", brak) + ".";
                // The extra line is shown only when CzyMaPlusa is false.
                textBlockBrakPolaPlus.Visibility = SferaService.CzyMaPlusa
                    ? Visibility.Collapsed : Visibility.Visible;
                borderBrakPolaWysylki.Visibility = brak.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                // On any failure the banner is hidden and a warning goes into the log through
                // EksportService.DodajLogZewnetrzny instead of a dialog.
                borderBrakPolaWysylki.Visibility = Visibility.Collapsed;
                EksportService.DodajLogZewnetrzny(new WiadomoscLoga(
                    "Nie udało się sprawdzić pól własnych dokumentów (baner w zakładce Wysyłka): " + BledySfery.Opisz(ex),
                    ERodzajInfo.Ostrzezenie));
            }
        }

        void hyperlinkPrzejdzDoStart_Click(object sender, RoutedEventArgs e)
        {
            (Window.GetWindow(this) as MainWindow)?.PokazPolaczenieZSubiektem();
        }

        void EksportService_OnLog(WiadomoscLoga log)
        {
            // Invoke blocks the raising thread until the UI has handled the entry. A null log or
            // an empty message is dropped.
            this.Dispatcher.Invoke(() =>
            {
                if (log != null && !String.IsNullOrEmpty(log.Wiadomosc))
                {
                    // False means the entry is not written to the file on its own; files are
                    // written in bulk by ZapiszLogiDoPliku.
                    DodajLog(log, false);
                }
            });
        }

        void EksportService_OnPostep(int postep)
        {
            this.Dispatcher.Invoke(() =>
            {
                // Values outside 0 to 100 are ignored, and the bar keeps its last valid value.
                if (postep >= 0 && postep <= 100)
                {
                    progressBar1.Value = postep;
                }
            });
        }

        void EksportService_OnStatus(string status)
        {
            this.Dispatcher.Invoke(() =>
            {
                textBlockStatus.Text = status ?? "";
            });
        }

        void EksportService_OnStart()
        {
            this.Dispatcher.Invoke(() =>
            {
                // False puts the button into its running state, labelled Zatrzymaj.
                ZmienStanUI(false);
            });
        }
        void EksportService_OnCzyscLogi()
        {
            this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // Any exception while clearing is swallowed.
                        Logi.Clear();
                    }
                    catch { }
                });
        }
        void EksportService_OnKoniec()
        {
            this.Dispatcher.Invoke(() =>
            {
                ZmienStanUI(true);
            });
        }

        void AutomatService_OnOdliczanie(string pozostalo)
        {
            this.Dispatcher.Invoke(() =>
            {
                textBlockOdliczanie.Text = pozostalo;
            });
        }

        public void DodajLog(WiadomoscLoga log, bool zapiszOdRazuPlik = false)
        {
            // DateTime.Now.ToString() uses the current culture's date and time format.
            string prefix = DateTime.Now.ToString() + ": ";

            switch (log.RodzajInfo)
            {
                // Only errors also raise a tray balloon through MainWindowRef. A failure there is
                // ignored, so the entry is still added.
                case ERodzajInfo.Blad:
                    prefix += "[BŁĄD] " + log.Wiadomosc;

                    // Wyskakujący balon w zasobniku — tylko dla błędów, żeby
                    // nie zasypywać użytkownika informacjami.
                    try
                    {
                        if (UstawieniaGlobalne.MainWindowRef != null)
                            UstawieniaGlobalne.MainWindowRef.PokazBalonBledu(log.Wiadomosc);
                    }
                    catch (Exception) { }
                    break;

                case ERodzajInfo.Ostrzezenie:
                    prefix += "[OSTRZEŻENIE] " + log.Wiadomosc;
                    break;

                case ERodzajInfo.Sukces:
                    prefix += log.Wiadomosc;
                    break;

                // Sukces, Naglowek and any other kind get no tag. The kind is still kept on the
                // new entry below.
                case ERodzajInfo.Naglowek:
                    prefix += log.Wiadomosc;
                    break;

                default:
                    prefix += log.Wiadomosc;
                    break;
            }

            // Removes one oldest entry only when more than 500 exist. For example, at 500 entries
            // nothing is removed and the add makes 501; at 501 one is removed and the add gives
            // 501 again.
            if (Logi.Count > 500)
            {
                Logi.RemoveAt(0);
            }

            // A new object holds the prefixed text, so the caller's log object keeps its raw
            // message.
            var w = new WiadomoscLoga(prefix, log.RodzajInfo);
            Logi.Add(w);

            // Writes all current entries to file only on request; the OnLog handler passes false.
            if (zapiszOdRazuPlik)
            {
                ZapiszLogiDoPliku();
            }

            try
            {
                // Scrolling failures are ignored; the entry has already been added.
                listViewLogi.ScrollIntoView(w);
            }
            catch { }
        }

        void ZapiszLogiDoPliku()
        {
#pragma warning disable 4014
            // Starts the write without awaiting it. The array of texts is built before the call,
            // so clearing Logi straight afterwards does not change what gets written.
            Logs.Zapisz(Logi.Select(x => x.Wiadomosc).ToArray()).ConfigureAwait(false);
#pragma warning restore 4014
        }

        void buttonWyczysc_Click(object sender, RoutedEventArgs e)
        {
            // The entries are saved first so that the cleared ones still reach the log file.
            ZapiszLogiDoPliku();
            
            try
            {
                Logi.Clear();
            }
            catch { }
        }

        void buttonKopiuj_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                foreach (var item in Logi)
                {

                    // Each entry goes on its own line, including a trailing newline after the
                    // last.
                    sb.Append(item.Wiadomosc + Environment.NewLine);
                }

                Clipboard.SetText(sb.ToString());
            }
            catch (Exception ex)
            {
                MessageBox.Show("Błąd kopiowania logów:\n\n" + ex.Message);
            }
        }

        // Otwiera folder z plikami logów w Eksploratorze.
        void KatalogLogow_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Logs.SprawdzFolderLogow();
                // UseShellExecute lets the shell open the Logs.Path folder instead of trying to
                // run it as a program.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = Logs.Path,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show("Nie udało się otworzyć katalogu logów:\n\n" + ex.Message,
                    "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Marks the event handled whether or not the folder opened.
            e.Handled = true;
        }

        void ZmienStanUI(bool stan)
        {
            // Only the button label changes; false means a run is in progress.
            if (!stan)
            {
                buttonEksportuj.Content = "Zatrzymaj";
            }
            else
            {
                buttonEksportuj.Content = "WYŚLIJ AUTOMATYCZNIE";
            }
        }

        void buttonEksportuj_Click(object sender, RoutedEventArgs e)
        {
            // One button serves both actions: it stops a running export, or else starts an
            // automatic one with a null list, unlike the manual path, which passes the chosen
            // document ids.
            if (EksportService.Pracuje)
            {
                EksportService.Zatrzymaj();
            }
            else
            {
                EksportService.Uruchom(false, null);
            }
        }

        void buttonEksportujRecznie_Click(object sender, RoutedEventArgs e)
        {
            // A manual send is refused while any run is still active.
            if (EksportService.Pracuje)
            {
                MessageBox.Show("Aktualny eksport jeszcze się nie zakończył, należy zaczekać do jego zakończenia", "Eksport nadal trwa", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                // When the Sfera check fails, this method just returns and shows nothing of its
                // own.
                if (!EksportService.SprawdzCzySferaDziala(false))
                {
                    return;
                }

                DokumentySettings filtrAktywnyProfil = UIManager.Ustawienia.Aktywny.Dokumenty;

                // A null document setting is replaced with a fresh DokumentySettings so the flag
                // checks below can run.
                if (filtrAktywnyProfil == null)
                {
                    filtrAktywnyProfil = new DokumentySettings();
                }

                bool mozliwe = true;

                // With all four document types off, only the warning is shown and nothing else
                // happens.
                if (!filtrAktywnyProfil.WysylajFs && !filtrAktywnyProfil.WysylajPai && !filtrAktywnyProfil.WysylajKfs && !filtrAktywnyProfil.WysylajZw)
                {
                    mozliwe = false;
                    
                    MessageBox.Show("Przejdź do zakładki \"Wybrane dokumenty\" i wybierz przynamniej jeden typ dokumentu, który ma być wysyłany.", "Nie wybrano żadnego typu dokumentu", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                if (mozliwe)
                {
                    // The log is cleared without being saved to file, unlike the clear button.
                    Logi.Clear();

                    // Pobieranie listy magazynów
                    Magazyn wybranyMagazyn = null;

                    try
                    {
                        // Fills ZapytaniaSqlService.Magazyny, which is then passed to the
                        // selection window.
                        ZapytaniaSqlService.PobierzMagazyny(false);

                        WyborMagazynuWindow okno = new WyborMagazynuWindow(ZapytaniaSqlService.Magazyny);
                        okno.Owner = UstawieniaGlobalne.MainWindowRef;
                        bool? wybranoMagazyn = okno.ShowDialog();

                        // Only an explicit true result takes the choice. A cancelled or closed
                        // dialog leaves wybranyMagazyn null, and the flow ends silently.
                        if (wybranoMagazyn == true)
                        {
                            wybranyMagazyn = okno.wybrany;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is shown and not rethrown; wybranyMagazyn stays null, so
                        // nothing more happens.
                        MessageBox.Show("Błąd podczas wybierania magazynu:\n\n" + ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    // Wybranie dokumentów do wysyłki
                    if (wybranyMagazyn != null)
                    {
                        // Na czas wyboru dokumentów główne okno jest minimalizowane,
                        // a po wyborze przywracane.
                        MainWindow mw = UstawieniaGlobalne.MainWindowRef;
                        if (mw != null) mw.WindowState = WindowState.Minimized;

                        // Waits for the user to pick documents from the chosen warehouse and
                        // returns their ids.
                        List<int> lista = SferaService.WybierzDokumentyZListy(wybranyMagazyn.Id);

                        if (mw != null) mw.PokazZTla();

                        if (lista.Count > 0)
                        {
                            // Switches the button to its running state before the run starts.
                            ZmienStanUI(false);

                            EksportService.Uruchom(false, lista);
                        }
                        else
                        {
                            MessageBox.Show("Nie wybrano żadnego dokumentu do wysyłki", "Nie wybrano dokumentów");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure on this path is turned into text by BledySfery.Opisz and shown
                // in a dialog.
                MessageBox.Show(BledySfery.Opisz(ex), "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        void ErpLinker_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Opens the fixed web address in the default browser through the shell.
                Process.Start(new ProcessStartInfo { FileName = "https://erplinker.pl", UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show("Nie udało się otworzyć strony:\n\n" + ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
