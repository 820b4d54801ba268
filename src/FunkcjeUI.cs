/*
 * Small WPF helpers for the settings and main windows. They open a path or link through the shell,
 * show a list of missing settings, check integer fields and count e-mail addresses, and flush
 * pending rendering. Failures to open are shown in a message box rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace zensatia
{
    public static class FunkcjeUI
    {
        // Otwiera adres w domyślnym programie systemu.
        public static void OtworzAdres(string adres)
        {
            // With UseShellExecute set, the shell picks the program for a link or document instead
            // of treating adres as an executable to run.
            try { System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(adres) { UseShellExecute = true }); }
            catch (System.Exception ex)
            {
                MessageBox.Show("Nie udało się otworzyć:\n" + adres + "\n\n" + ex.Message,
                    "Błąd", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // Zwraca true gdy były braki (komunikat pokazany).
        public static bool PokazBrakiUstawien(List<string> braki)
        {
            if (braki == null || braki.Count == 0)
                return false;
            // For braki ["A", "B"], the message lists the items as "• A" and "• B" on separate
            // lines.
            MessageBox.Show("Ustawienia NIE zostały zapisane. Popraw:\n\n• " + string.Join("\n• ", braki),
                "Uzupełnij ustawienia", MessageBoxButton.OK, MessageBoxImage.Warning);
            return true;
        }

        // Czy tekst jest liczbą całkowitą z zakresu min–max.
        public static bool CzyLiczbaWZakresie(string tekst, int min, int max)
            => int.TryParse(tekst, NumberStyles.Integer, CultureInfo.InvariantCulture, out int wartosc)
               && wartosc >= min && wartosc <= max;

        // Ile adresów e-mail jest w polu; 0 gdy co najmniej
        // jeden nie przypomina adresu.
        public static int PoliczAdresyEmail(string tekst)
        {
            var lista = MailSender.RozdzielAdresy(tekst);
            // Each address must have its first '@' neither at the start nor at the end: "a@b"
            // passes, while "@b" and "a@" make the whole result 0. An empty list also returns 0.
            bool wszystkiePoprawne = lista.All(a => a.IndexOf('@') > 0 && a.IndexOf('@') < a.Length - 1);
            return wszystkiePoprawne ? lista.Count : 0;
        }

        public static void Refresh(this System.Windows.UIElement uiElement)
        {
            Action EmptyDelegate = delegate () { };
            // A synchronous Invoke at Render priority returns only after queued work of higher
            // priority, such as layout and rendering, has run. UI changes made just before
            // therefore appear even while the caller keeps the UI thread busy.
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
            // A second empty item is queued on the application dispatcher without waiting for it.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, EmptyDelegate);
        }
    }
}
