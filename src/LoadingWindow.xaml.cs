using System.Windows;

namespace zensatia
{
    /// <summary>
    /// Okno ładowania pokazywane w czasie tworzenia okna głównego (tekst wersji ustawia App).
    /// </summary>
    public partial class LoadingWindow : Window
    {
        public LoadingWindow()
        {
            InitializeComponent();
        }
    }
}
