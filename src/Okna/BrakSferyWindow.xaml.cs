/*
 * Shows a dialog saying that the required integration module is missing or its licence has lapsed.
 * It can also show the engine's own error message. A caller can first test a message with the
 * static check, then build the window and pass the message in, and only the message's last line is
 * shown under a fixed prefix. The three hyperlinks go through one helper that hands the address to
 * the shell and reports any failure in a message box. OK just closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace zensatia.Okna
{
    /// <summary>
    /// Okno informujące o braku wymaganego Sfera dla Subiekta GT ze skróconym komunikatem z silnika.
    /// </summary>
    public partial class BrakSferyWindow : Window
    {
        public BrakSferyWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Wstawia skrócony komunikat z Subiekta (tylko ostatnią linię).
        /// </summary>
        public void PokazKomunikatSubiekta(string komunikat)
        {
            // Null, empty or whitespace-only input leaves the reason line blank, as the XAML
            // defines it.
            if (string.IsNullOrWhiteSpace(komunikat)) return;
            string tekst = komunikat.Trim();
            // Trace: "Error\nLicence expired  " is trimmed to "Error\nLicence expired", the last
            // '\n' is at index 5, and the text becomes "Licence expired". Input with no newline is
            // kept whole.
            int ostatniNowyWiersz = tekst.LastIndexOf('\n');
            if (ostatniNowyWiersz >= 0) tekst = tekst.Substring(ostatniNowyWiersz + 1).Trim();
            if (tekst.Length == 0) return;
            textBlockPowod.Text = "Subiekt GT: " + tekst;
        }

        /// <summary>
        /// Sprawdza, czy komunikat dotyczy licencji Sfery (brak lub wygaśnięcie).
        /// </summary>
        public static bool CzyBladLicencjiSfery(string komunikat)
        {
            if (string.IsNullOrEmpty(komunikat)) return false;
            // Both conditions must hold: the module-name fragment, and at least one of the two
            // licence-related fragments, each found anywhere in the text regardless of case.
            bool mowaOSferze = komunikat.IndexOf("Sfer", StringComparison.OrdinalIgnoreCase) >= 0;
            bool mowaOLicencji = komunikat.IndexOf("licencj", StringComparison.OrdinalIgnoreCase) >= 0
                                 || komunikat.IndexOf("wygas", StringComparison.OrdinalIgnoreCase) >= 0;
            return mowaOSferze && mowaOLicencji;
        }
        private void linkSfera_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Otworz("https://www.insert.com.pl/programy_dla_firm/sprzedaz/sfera_dla_subiekta_gt/opis.html");
            // Marking the event handled stops it routing further, so this handler alone opens the
            // address.
            e.Handled = true;
        }

        private void linkLegitSoft_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Otworz("https://legitsoft.pl/pl/rozszerzenia-funkcjonalne/80--sfera-dla-subiekta-gt-dodatek-do-systemu-sprzedazy-licencja-na-pierwsze-stanowisko-.html");
            e.Handled = true;
        }

        private void linkSferaFilmik_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Otworz("https://www.youtube.com/watch?v=CWBVb37cvqM");
            e.Handled = true;
        }
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Open the given URI in the user's default browser.
        /// </summary>
        private static void Otworz(string url)
        {
            try
            {
                // With UseShellExecute the shell resolves the address to its registered default
                // handler, usually the browser, instead of starting it as a program.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url)
                {
                    UseShellExecute = true,
                });
            }
            catch (Exception ex)
            {
                // Any failure to launch is shown to the user and not rethrown, so a link click
                // cannot end the dialog with an exception.
                MessageBox.Show("Nie udało się otworzyć strony:\n\n" + ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
