/*
 * Lets the user edit the active profile's outgoing mail account: sender address, SMTP server,
 * user, password, port, SSL and an optional copy address. Load copies the Email settings object
 * into the controls. Save and the test mail both refuse to run while EksportService.Pracuje is
 * true. Both then check the fields with SprawdzUstawienia, write them into the settings object and
 * persist through UIManager.Zapisz. The test then reloads EksportService settings and sends a mail
 * built from a sample pre-document to the address typed in the copy field.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace zensatia.Ustawienia
{
    public partial class KontoPocztoweView : UserControl
    {
        /// <summary>
        /// Taken from the active profile at load time; both BtnZapisz_Click and BtnMailTest_Click
        /// write into it through ZapiszUstawieniaDoModelu.
        /// </summary>
        private UI_UserSettings.EmailSettings _settings;
        /// <summary>
        /// False while WczytajUstawienia fills the fields, so the sanitising TextChanged handler
        /// leaves loaded values as they are.
        /// </summary>
        private bool _isLoaded = false;
        /// <summary>
        /// Keeps a repeated Loaded event from overwriting unsaved edits; PrzeladujZProfilu reloads
        /// unconditionally.
        /// </summary>
        private bool _ustawieniaWczytane = false;

        public KontoPocztoweView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_ustawieniaWczytane)
                return;

            WczytajUstawienia();
            _ustawieniaWczytane = true;
        }

        public void PrzeladujZProfilu()
        {
            WczytajUstawienia();
            _ustawieniaWczytane = true;
        }

        private void WczytajUstawienia()
        {
            _isLoaded = false;
            try
            {
                _settings = UI_UserSettings.UIManager.Ustawienia.Aktywny.Email;

                textBoxMailAdres.Text = _settings.MailAdres;
                textBoxMailSerwer.Text = _settings.MailSerwer;
                textBoxMailUzytkownik.Text = _settings.MailUzytkownik;
                passwordBoxMailHaslo.Password = _settings.MailHaslo;
                // The stored port is shown as is, without clamping.
                textBoxMailPort.Text = _settings.MailPort.ToString();
                checkBoxMailSsl.IsChecked = _settings.MailSSL;

                checkBoxMailWysylajNaAdres.IsChecked = _settings.MailWysylajKopie;
                textBoxMailOdbiorca.Text = _settings.MailKopiaDo;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Błąd podczas wczytywania ustawień maila:\n\n{ex.Message}",
                    "Błąd wczytywania ustawień maili", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Set even after a failed load, so the TextChanged handler starts cleaning whatever
            // text the fields hold.
            _isLoaded = true;
        }

        /// <summary>
        /// Assigning Text raises TextChanged again whenever the cleaned text differs, so the
        /// handler runs a second time on the cleaned value; an exception, such as a sender that is
        /// not a TextBox, is swallowed.
        /// </summary>
        private void TextBox_UsunSpecjalne_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_isLoaded)
                return;

            try
            {
                // Usuwa znaki specjalne z wpisywanego tekstu.
                (sender as TextBox).Text = Funkcje.CzyscDlaNazwyPliku((sender as TextBox).Text);
            }
            catch (Exception) { }
        }

        private void BtnMailTest_Click(object sender, RoutedEventArgs e)
        {
            // Mail testowy korzysta z tych samych ustawień co wysyłka, więc w trakcie wysyłki
            // zmiana ustawień trafiłaby w trwający eksport.
            if (OstrzezGdyWysylka("Mail testowy korzysta z tych samych ustawień co wysyłka, więc wysłanie go teraz zmieniłoby ustawienia trwającego eksportu."))
                return;

            try
            {
                // The test recipient is read from the same field that holds the copy address; when
                // it is blank, nothing is validated or saved.
                if (!string.IsNullOrWhiteSpace(textBoxMailOdbiorca.Text))
                {
                    // Te same wymogi co przy zapisie.
                    if (FunkcjeUI.PokazBrakiUstawien(SprawdzUstawienia()))
                        return;

                    // Unlike a plain save, pressing the test button also persists every field of
                    // the form before anything is sent.
                    ZapiszUstawieniaDoModelu();
                    UI_UserSettings.UIManager.Zapisz();
                    // Reloads the export service's settings so the topic and body built below come
                    // from the values just saved.
                    EksportService.WczytajUstawienia();

                    // Testowy mail zbudowany z przykładowego predokumentu, tak jak przy prawdziwej wysyłce.
                    zenrilor.PreEncjeERP.PreDokument preTestowy = EksportService.UtworzTestowyPreDokument();
                    string temat = EksportService.GenerujTopic(preTestowy);
                    string tresc = EksportService.GenerujBody(preTestowy);

                    // The test mail goes to the copy field's address with no attachments; the
                    // message that follows means only that SendMail returned without throwing.
                    MailSender.SendMail(textBoxMailOdbiorca.Text, $"Mail testowy - {temat}", tresc, null, null);
                    MessageBox.Show($"Wygląda na to, że mail został wysłany poprawnie", "Sprawdź pocztę");
                }
                else
                {
                    MessageBox.Show("Wpisz mail odbiorcy, na którego ma zostać wysłany testowy e-mail");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Wystąpił błąd:\n\n{ex.Message}");
            }
        }

        /// <summary>
        /// Jeśli trwa wysyłka, ostrzega użytkownika i zwraca true — zmiana ustawień w trakcie
        /// serii dotknęłaby pozostałych wiadomości.
        /// </summary>
        private static bool OstrzezGdyWysylka(string skutek)
        {
            // Returns false at once when no export is running, so the calling handler goes on with
            // its work.
            if (EksportService.Pracuje == false)
                return false;

            MessageBox.Show(
                "Trwa wysyłka dokumentów — poczekaj na jej zakończenie.\n\n" + skutek,
                "Trwa wysyłka",
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
            // True tells the caller to stop; the message includes the caller's own explanation of
            // the effect.
            return true;
        }

        private void BtnZapisz_Click(object sender, RoutedEventArgs e)
        {
            // Zapis w trakcie wysyłki zmieniłby ustawienia dla pozostałych dokumentów serii.
            if (OstrzezGdyWysylka("Wysyłka czyta ustawienia konta pocztowego przy każdej wiadomości, więc zapis teraz zmieniłby serwer lub konto dla pozostałych dokumentów."))
                return;

            // Najpierw wypisz wszystko, co jest niepoprawne — zapis zastępuje ustawienia
            // wartościami z pól.
            if (FunkcjeUI.PokazBrakiUstawien(SprawdzUstawienia()))
                return;

            try
            {
                // Runs only when no export is running and SprawdzUstawienia found no problems;
                // otherwise the model is not touched.
                ZapiszUstawieniaDoModelu();
                UI_UserSettings.UIManager.Zapisz();

                MessageBox.Show("Ustawienia zostały zapisane pomyślnie.",
                    "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Błąd zapisu: {ex.Message}",
                    "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Zwraca listę braków w ustawieniach, które trzeba poprawić przed zapisem.
        /// </summary>
        private System.Collections.Generic.List<string> SprawdzUstawienia()
        {
            var uwagi = new System.Collections.Generic.List<string>();

            // Exactly one address is required: an empty field and a field with two addresses both
            // fail.
            if (FunkcjeUI.PoliczAdresyEmail(textBoxMailAdres.Text) != 1)
                uwagi.Add("Wpisz jeden poprawny adres e-mail nadawcy w polu „Mail”.");

            if (string.IsNullOrWhiteSpace(textBoxMailSerwer.Text))
                uwagi.Add("Wpisz adres serwera poczty wychodzącej (SMTP) w polu „Serwer”.");

            // Empty text, or a number outside 0–65535, fails this check.
            if (FunkcjeUI.CzyLiczbaWZakresie(textBoxMailPort.Text, 0, 65535) == false)
                uwagi.Add("Wpisz numer portu serwera w polu „Port” (najczęściej 587 albo 465).");

            // The copy address is checked only when copying is ticked, and it needs at least one
            // address, so a list of several passes.
            if (checkBoxMailWysylajNaAdres.IsChecked.GetValueOrDefault()
                && FunkcjeUI.PoliczAdresyEmail(textBoxMailOdbiorca.Text) == 0)
                uwagi.Add("Wpisz poprawny adres, na który ma iść kopia, albo odznacz „Wysyłaj kopię na”.");

            return uwagi;
        }

        private void ZapiszUstawieniaDoModelu()
        {
            if (_settings == null)
                _settings = UI_UserSettings.UIManager.Ustawienia.Aktywny.Email;

            _settings.MailAdres = textBoxMailAdres.Text;
            _settings.MailSerwer = textBoxMailSerwer.Text;
            _settings.MailUzytkownik = textBoxMailUzytkownik.Text;
            _settings.MailHaslo = passwordBoxMailHaslo.Password;

            int port;
            // Text that does not parse leaves the stored port unchanged; a parsed number is
            // bounded below before it is stored.
            bool udalo = int.TryParse(textBoxMailPort.Text, out port);


            if (udalo)
            {
                if (port < 0)
                    port = 0;
                if (port > 9999999)
                    port = 9999999;

                _settings.MailPort = port;
            }

            _settings.MailSSL = checkBoxMailSsl.IsChecked.GetValueOrDefault();
            _settings.MailWysylajKopie = checkBoxMailWysylajNaAdres.IsChecked.GetValueOrDefault();
            // The copy address is stored even when copying is off, so it is still there if the box
            // is ticked again later.
            _settings.MailKopiaDo = textBoxMailOdbiorca.Text;
        }

        private void TylkoCyfry_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Blocks typed chunks containing non-digits, so the port field cannot take a sign or
            // separator from the keyboard.
            Regex regex = new Regex("[^0-9]+"); 
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
