using zensatia.Serwis;
using zensatia.UI_UserSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace zensatia
{
    public partial class App : Application
    {
        public static bool StartHidden = false;
        private static MainWindow _mainW;
        private static bool _pokazPoStarcie = false; // drugie uruchomienie przyszło zanim okno istnieje

        private async void Application_Startup(object sender, StartupEventArgs e)
        {
            // PRZED wszystkim (nawet przed sprawdzaniem jednej instancji): tryb
            // wsadowy (-tryb_wsadowy) ma ruszyć nawet gdy instancja okienkowa leci.
            var argsDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < e.Args.Length; i++)
            {
                var k = e.Args[i];
                if (k.StartsWith("-"))
                {
                    string v = null;
                    if (i + 1 < e.Args.Length && !e.Args[i + 1].StartsWith("-"))
                    { v = e.Args[i + 1]; i++; }
                    argsDict[k] = v ?? string.Empty;
                }
            }

            if (TrybWsadowy.CzyTrybWsadowy(e.Args))
            {
                await UruchomTrybWsadowy(argsDict);
                return; // Environment.Exit wewnątrz
            }

            if (e.Args.Any(a => TrybWsadowy.PrzelacznikiOkienkowe.Contains(a, StringComparer.OrdinalIgnoreCase)))
                StartHidden = true;

            // Jedna instancja okienkowa; przelaczniki -tryb_wsadowy / -profil sa w tym samym exe.
            if (!JednaInstancjaOkna.Zajmij())
            {
                // Drugie uruchomienie: sprobuj przywrocic juz dzialajace okno z tray-a
                // (kilka prob, bo poprzednie okno moze jeszcze startowac).
                if (!StartHidden)
                {
                    for (int i = 0; i < 15 && !JednaInstancjaOkna.PokazIstniejace(); i++)
                        System.Threading.Thread.Sleep(200);
                }
                this.Shutdown();
                return;
            }
            JednaInstancjaOkna.Nasluchuj(() =>
            {
                if (_mainW != null) PokazIstniejaceOkno();
                else _pokazPoStarcie = true;
            });

            // Wczytanie ustawien.
            try
            {
                UIManager.Wczytaj();
                // Ostrzeżenie po przywróceniu kopii zapasowej pokazujemy tylko
                // w starcie okienkowym (nie w starcie ukrytym).
                if (!StartHidden && !string.IsNullOrEmpty(UIManager.OstatnieOstrzezenieWczytania))
                    MessageBox.Show(UIManager.OstatnieOstrzezenieWczytania, "Ustawienia przywrócone z kopii zapasowej",
                        MessageBoxButton.OK, MessageBoxImage.Warning);

                // Jednorazowy import ustawien z zensatia1 (jesli to pierwsze
                // uruchomienie wersji 2) - import przez UIManager, zeby trafil do pliku.
                // W starcie ukrytym (tray) importu nie robimy.
                if (!StartHidden && PrzejscieZWersji1.ImportujPrzyPierwszymStarcie())
                    UIManager.Zapisz();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Nie udało się wczytać ustawień programu — plik konfiguracji może być uszkodzony." +
                    "\n\nProgram uruchomi się z ustawieniami domyślnymi, ale ZAPIS ustawień będzie zablokowany, " +
                    "żeby nie nadpisać istniejącej konfiguracji pustymi danymi." +
                    "\n\nPlik: " + UIManager.SciezkaPliku + "\n\nSzczegóły: " + ex.Message,
                    "Błąd wczytywania ustawień", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            LoadingWindow lw = null;
            if (!StartHidden)
            {
                lw = new LoadingWindow();
                lw.textBlockWersja.Text = $"Wersja: {UstawieniaGlobalne.Wersja}";
                lw.Show();
            }

            var mainW = new MainWindow();

            if (lw != null)
                lw.Close();

            Current.MainWindow = mainW;

            if (StartHidden)
            {
                mainW.WindowState = WindowState.Minimized;
                mainW.ShowInTaskbar = false;
            }

            mainW.Show();
            _mainW = mainW;
            if (_pokazPoStarcie) PokazIstniejaceOkno(); // drugie uruchomienie przyszło w trakcie startu
        }

        private static void PokazIstniejaceOkno()
        {
            try { _mainW.PokazZTla(); _mainW.Activate(); } catch (Exception) { }
        }

        private async Task UruchomTrybWsadowy(Dictionary<string, string> argsDict)
        {
            var nazwaProfilu = argsDict.TryGetValue("-profil", out var p) ? p : "";

            // Bez okien aplikacja nie może zamknąć się sama w trakcie pracy wsadowej.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            int kod = 2;
            try
            {
                var runner = new TrybWsadowy(argsDict);
                kod = await runner.UruchomAsync();
            }
            catch (Exception ex)
            {
                ZalogujWsad(nazwaProfilu, "Nieobsłużony błąd trybu wsadowego: " + ex.Message, ERodzajInfo.Blad);
            }

            // Zakończenie procesu z kodem wyjścia trybu wsadowego.
            Environment.Exit(kod);
        }

        private static void ZalogujWsad(string nazwaProfilu, string wiadomosc, ERodzajInfo rodzaj)
        {
            // Błąd zapisu logu nie zmienia kodu wyjścia trybu wsadowego.
            try { new PlikLog(UstawieniaGlobalne.SciezkaLogow, TrybWsadowy.PrefiksLogu(nazwaProfilu)).Loguj(wiadomosc, rodzaj); }
            catch { }
        }
    }
}
