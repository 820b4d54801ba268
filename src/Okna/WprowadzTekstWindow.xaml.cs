/*
 * Asks one question and returns the typed text. The caller passes the prompt and a default answer,
 * shows the window as a dialog, and reads Odpowiedz only when the result is true.
 */
using System.Windows;
using System.Windows.Controls;

namespace zensatia.Okna
{
    public partial class WprowadzTekstWindow : Window
    {
        public string Odpowiedz { get; private set; }

        public WprowadzTekstWindow(string pytanie, string domyslnaOdpowiedz = "")
        {
            InitializeComponent();
            labelPytanie.Text = pytanie;
            textBoxOdpowiedz.Text = domyslnaOdpowiedz;
            textBoxOdpowiedz.Focus();
            textBoxOdpowiedz.SelectAll();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // Odpowiedz is set only here, so after Anuluj it stays null.
            Odpowiedz = textBoxOdpowiedz.Text;
            this.DialogResult = true;
        }

        private void BtnAnuluj_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
