/*
 * About panel. When loaded, it shows the current version and shows the purchase banner only in
 * demo mode. The version link turns dark red when the version in InfoOWersji[0] is numerically
 * newer, and dark green otherwise. Each hyperlink handler opens its target through Otworz and then
 * marks the navigation handled so the Hyperlink does not navigate on its own. The bug-report and
 * suggestion links instead open a modal ZgloszenieWindow owned by
 * UstawieniaGlobalne.MainWindowRef.
 */
using zensatia;
using zensatia.Okna;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;

namespace zensatia.OProgramie
{
    public partial class OProgramie : UserControl
    {
        public OProgramie()
        {
            InitializeComponent();
            // The refresh runs on Loaded rather than in the constructor, so it repeats every time
            // the control is loaded into the visual tree.
            Loaded += OProgramie_Loaded;
        }

        private void OProgramie_Loaded(object sender, RoutedEventArgs e)
        {
            OdswiezWersje();
            // Banner „Kup license” widoczny tylko w demie
            labelKup.Visibility = UstawieniaGlobalne.Demo ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Odświeża wyświetlaną wersję i kolor podpowiedzi aktualizacji (zielony = aktualna,
        /// czerwony = dostępna nowsza).
        /// </summary>
        public void OdswiezWersje()
        {
            // The text is rebuilt from scratch on each call, so repeated refreshes never stack the
            // " (jest już …)" suffix that is appended below.
            runWersja.Text = "Wersja: " + UstawieniaGlobalne.Wersja;
            // Green is the default. It stays when no version info exists, when either string fails
            // to parse, or when the available version is equal or older.
            linkWersja.Foreground = Brushes.DarkGreen;
            // Porównujemy wersje liczbowo — „2.0.100” jest NOWSZE niż „2.0.99",
            // choć jako tekst sortuje się odwrotnie.
            if (UstawieniaGlobalne.InfoOWersji != null && UstawieniaGlobalne.InfoOWersji[0] != null)
            {
                try
                {
                    // For example, current "2.0.99" against available "2.0.100" parses to 2.0.99 <
                    // 2.0.100, so the link turns red. A single-component string such as "2" fails
                    // Version.TryParse and falls through to green.
                    if (Version.TryParse(UstawieniaGlobalne.Wersja, out Version biezaca)
                        && Version.TryParse(UstawieniaGlobalne.InfoOWersji[0], out Version dostepna)
                        && dostepna > biezaca)
                    {
                        linkWersja.Foreground = Brushes.DarkRed;
                        runWersja.Text += " (jest już " + UstawieniaGlobalne.InfoOWersji[0] + ")";
                    }
                    else
                    {
                        linkWersja.Foreground = Brushes.DarkGreen;
                    }
                }
                catch { /* nieudane porównanie wersji nie jest krytyczne */ }
            }
        }

        private void Strona_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Otworz("https://www.producent.example");
            // Without this, the Hyperlink would also try to navigate to its own NavigateUri.
            e.Handled = true;
        }

        private void Email_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Otworz("mailto:kontakt@producent.example?subject=W sprawie programu Subiekt GT - Automatyczne wysyłanie dokumentów");
            e.Handled = true;
        }

        private void Wersja_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Otworz(UstawieniaGlobalne.LinkPobierz);
            e.Handled = true;
        }

        private void Kup_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Otworz(UstawieniaGlobalne.LinkKup);
            e.Handled = true;
        }

        private void KatalogLogow_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Otwiera katalog, w którym zapisywane są logi dodatku.
            try
            {
                // Any exception from this call or from reading Logs.Path is caught below with a
                // log-specific message. Failures inside Otworz are reported by Otworz itself.
                Logs.SprawdzFolderLogow();
                Otworz(Logs.Path);
            }
            catch (Exception Ex)
            {
                MessageBox.Show("Nie udało się otworzyć katalogu logów:\n\n" + Ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            e.Handled = true;
        }

        private void ZglosBlad_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // ShowDialog blocks until the window closes. Setting Owner keeps the dialog above the
            // main window.
            new ZgloszenieWindow(ERodzajZgloszenia.Blad,
                                 UstawieniaGlobalne.Nip,
                                 UstawieniaGlobalne.Pobierz_DaneDodatku())
            { Owner = UstawieniaGlobalne.MainWindowRef }
            .ShowDialog();
            e.Handled = true;
        }

        private void WyslijSugestie_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            new ZgloszenieWindow(ERodzajZgloszenia.Sugestia,
                                 UstawieniaGlobalne.Nip,
                                 UstawieniaGlobalne.Pobierz_DaneDodatku())
            { Owner = UstawieniaGlobalne.MainWindowRef }
            .ShowDialog();
            e.Handled = true;
        }

        /// <summary>
        /// Otwiera adres lub ścieżkę w domyślnym programie systemu; błąd pokazuje komunikatem.
        /// </summary>
        private static void Otworz(string sciezka)
        {
            try
            {
                // UseShellExecute is required so that web addresses, mailto links and folder paths
                // open in their default handler instead of being started as executables.
                Process.Start(new ProcessStartInfo(sciezka) { UseShellExecute = true });
            }
            catch (Exception Ex)
            {
                // Every failure ends here as a message box, so callers never receive an exception
                // from Otworz.
                MessageBox.Show("Nie udało się otworzyć:\n\n" + Ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
