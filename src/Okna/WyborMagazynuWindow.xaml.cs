/*
 * Lets the user pick one warehouse from a list the caller supplies, with the first entry
 * preselected. After the dialog returns true, the caller reads wybrany.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace zensatia.Okna
{
    /// <summary>
    /// Interaction logic for WyborMagazynuWindow.xaml
    /// </summary>
    public partial class WyborMagazynuWindow : Window
    {
        List<Magazyn> magazyny;
        public Magazyn wybrany;
        public WyborMagazynuWindow(List<Magazyn> magazyny)
        {
            InitializeComponent();
            this.magazyny = magazyny;
            comboBoxMagazyny.ItemsSource = magazyny;
            // A null or empty list leaves nothing selected, so OK then stores null in wybrany.
            if (magazyny != null && magazyny.Count > 0)
            {
                comboBoxMagazyny.SelectedIndex = 0;
            }
        }

        private void buttonAnuluj_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // The "as" cast yields null, not an exception, when nothing or a non-Magazyn item is
            // selected.
            wybrany = comboBoxMagazyny.SelectedItem as Magazyn;
            DialogResult = true;
            Close();
        }
    }
}
