/*
 * Zgłoszenie błędu albo sugestia do producenta (zakładka „O programie”): adres e-mail nadawcy i treść
 * trafiają na serwer producenta razem z danymi programu i NIP-em licencji.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using ApiNexoDodatki;
using erpLinker_EDI_XML;

namespace zensatia.Okna
{
    public partial class ZgloszenieWindow : Window
    {
        /// <summary>
        /// The submission kind chosen by the caller decides the window texts and, later, the label
        /// sent with the message ("Błąd" for Blad, otherwise "Sugestia").
        /// </summary>
        private readonly ERodzajZgloszenia _rodzaj;
        private readonly string _nip;
        private readonly DaneProgramu _program;

        public ZgloszenieWindow(ERodzajZgloszenia rodzaj, string nip, DaneProgramu program)
        {
            InitializeComponent();
            _rodzaj = rodzaj;
            // A null NIP is stored as an empty string, so the value passed to WyslijZgloszenie is
            // never null.
            _nip = nip ?? "";
            _program = program;

            if (rodzaj == ERodzajZgloszenia.Blad)
            {
                Title = "Zgłoś błąd";
                textBlockNaglowek.Text = "ZGŁOŚ BŁĄD";
                textBlockOpis.Text = "Opisz, co się stało i w jakiej sytuacji (co kliknięto, jaki komunikat się pokazał). " +
                                     "Pomocne są też logi z zakładki „Wysyłka” (przycisk kopiowania logów).";
            }
            else
            {
                Title = "Wyślij sugestię";
                textBlockNaglowek.Text = "WYŚLIJ SUGESTIĘ";
                textBlockOpis.Text = "Napisz, czego brakuje w programie albo co można w nim usprawnić.";
            }
            textBoxEmail.Focus();
        }

        private async void BtnWyslij_Click(object sender, RoutedEventArgs e)
        {
            string email = (textBoxEmail.Text ?? "").Trim();
            string tresc = (textBoxTresc.Text ?? "").Trim();

            // Exactly one address must be found: an empty field (count 0) or a field holding
            // several addresses is rejected before anything is sent.
            if (FunkcjeUI.PoliczAdresyEmail(email) != 1)
            {
                MessageBox.Show("Podaj jeden poprawny adres e-mail, na który możemy odpowiedzieć.", "Uzupełnij zgłoszenie",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (tresc.Length == 0)
            {
                MessageBox.Show("Wpisz treść zgłoszenia.", "Uzupełnij zgłoszenie", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The button stays disabled while the send runs, so a second click cannot start a
            // second submission; it is re-enabled only on failure, because success closes the
            // window.
            buttonWyslij.IsEnabled = false;
            try
            {
                string rodzaj = _rodzaj == ERodzajZgloszenia.Blad ? "Błąd" : "Sugestia";
                // Task.Run keeps the blocking send off the UI thread; await resumes on the UI
                // thread, where the message box and DialogResult are then set.
                await Task.Run(() => ApiZenrilor.WyslijZgloszenie(_program, _nip, rodzaj, email, tresc));

                MessageBox.Show("Dziękujemy, zgłoszenie zostało wysłane.", "Wysłano", MessageBoxButton.OK, MessageBoxImage.Information);
                // Setting DialogResult on a window opened with ShowDialog closes it and returns
                // true to the caller.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                buttonWyslij.IsEnabled = true;
                MessageBox.Show("Nie udało się wysłać zgłoszenia:\n\n" + ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BtnAnuluj_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
