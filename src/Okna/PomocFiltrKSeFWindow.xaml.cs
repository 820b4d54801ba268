/*
 * Pomoc do wyboru „Dotyczy wysyłania do KSeF” (zakładka Dokumenty): co wybiera każdy wariant filtra
 * statusu KSeF i co się dzieje, gdy Subiekt GT nie zapisuje statusu KSeF.
 */
using System.Windows;

namespace zensatia.Okna
{
    public partial class PomocFiltrKSeFWindow : Window
    {
        public PomocFiltrKSeFWindow()
        {
            InitializeComponent();
        }

        private void buttonZamknij_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
