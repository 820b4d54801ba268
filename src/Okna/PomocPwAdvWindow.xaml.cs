/*
 * Pomoc do opcji „Pomijaj dokumenty wcześniej wyeksportowane” (zakładka Automat): czego ta opcja
 * wymaga w Subiekcie GT — rozszerzenia InsERT PLUS i pola własnego typu Data „A_DataWysylki”.
 */
using System.Windows;

namespace zensatia.Okna
{
    public partial class PomocPwAdvWindow : Window
    {
        public PomocPwAdvWindow()
        {
            InitializeComponent();
        }

        private void buttonZamknij_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
