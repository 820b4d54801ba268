/*
 * Loads and saves the wizard's interface settings as XML, builds the SQL query that selects
 * documents for export, and composes and sends one e-mail per document from a background worker.
 * UI_WczytajUstawienia replaces uiSettings with the deserialized file and pushes its values into
 * the controls. UI_ZapiszUstawienia copies the controls back into uiSettings and rewrites the
 * file. getDoksDoEksportu, GenerujTopic, GenerujBody and WyslijPliki_1Dok all read uiSettings, so
 * settings must be loaded before an export runs. Worker code reports WiadomoscLoga objects through
 * ReportProgress, which the progress handler appends to the log, and the completion handler
 * re-enables the UI and saves the log.
 */
namespace zensatia
{
    using zenrilor.PreEncjeERP;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    /// <summary>
    /// Wizard klasa.
    /// </summary>
    public partial class Wizrad : Form
    {
        /// <summary>
        /// BackgroundWorker raises this on the thread that started the work, which is why controls
        /// can be touched here. The status text always comes from the shared opisPrac field, not
        /// from the event arguments.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.statusLabel.Text = opisPrac;
            // ProgressBar.Value throws when it is set outside Minimum..Maximum, and this guard
            // assumes the default 0 to 100 range. Calls that report 0 only to carry a log message,
            // such as those in WyslijPliki_1Dok, also reset the bar to 0.
            if (e.ProgressPercentage >= 0 && e.ProgressPercentage <= 100)
            {
                this.progressBar1.Value = e.ProgressPercentage;
            }

            // Only WiadomoscLoga payloads with non-empty text reach the log. Any other UserState
            // type, and any empty message, is dropped silently.
            if (e.UserState != null)
            {
                WiadomoscLoga wiadomosc = e.UserState as WiadomoscLoga;
                if (wiadomosc != null && string.IsNullOrEmpty(wiadomosc.Wiadomosc) == false)
                {
                    this.DodajLog(wiadomosc, false);
                }
            }
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The UI is unlocked before the closing entries are written. A stop adds its warning
            // before the header, so "=== Zakończono ===" is always the last log line.
            this.ZmienStanUI(true);
            if (Zatrzymano == true)
            {
                this.DodajLog(new WiadomoscLoga("Operację zatrzymano", ERodzajInfo.Ostrzezenie), false);
            }

            this.DodajLog(new WiadomoscLoga("=== Zakończono ===", ERodzajInfo.Naglowek), false);
            // The task returned by Logger.Zapisz is not awaited, so the handler returns before the
            // log items are saved.
            Logger.Zapisz(this.listViewLogi.Items).ConfigureAwait(false);
        }

        private void DodajPlikDoListy(List<string> list, string path)
        {
            // Duplicates are detected case-insensitively, so "C:\A.pdf" followed by "c:\a.pdf"
            // leaves only the first. Null and whitespace paths are never added.
            if (string.IsNullOrWhiteSpace(path) == false && list.Any(x => x.ToLower() == path.ToLower()) == false)
            {
                list.Add(path);
            }
        }

        /// <summary>
        /// Each path is deleted on its own. An exception for one file is caught and ignored, so the
        /// remaining files are still attempted.
        /// </summary>
        private void UsunTemp(List<string> list)
        {
            foreach (string plik in list)
            {
                try
                {
                    File.Delete(plik);
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Returns true only when the list is non-empty and SendMail returns without throwing. An
        /// empty list returns false and logs nothing. A copy recipient is passed only when
        /// MailWysylajKopie is set and MailKopiaDo is not blank; otherwise null is passed. Results
        /// are reported with percentage 0 through the worker, and the null-conditional call skips
        /// reporting when there is no worker.
        /// </summary>
        private bool WyslijPliki_1Dok(PreDokument dok, List<string> files)
        {
            if (files.Count > 0)
            {
                string copyTo = null;
                if (this.uiSettings.MailWysylajKopie == true && string.IsNullOrWhiteSpace(this.uiSettings.MailKopiaDo) == false)
                {
                    copyTo = this.uiSettings.MailKopiaDo;
                }

                try
                {
                    // The subject and body are built inside the try block, so an exception from
                    // template substitution is logged as a mail error and returns false, just as a
                    // send failure does.
                    string topic = this.GenerujTopic(dok);
                    string body = this.GenerujBody(dok);
                    MailSender.SendMail(dok.Klient.Email, topic, body, files, copyTo);

                    this.backgroundWorker1?.ReportProgress(0, new WiadomoscLoga("Wysłano maila z załącznikami", ERodzajInfo.Sukces));

                    return true;
                }
                catch (Exception ex)
                {
                    this.backgroundWorker1?.ReportProgress(0, new WiadomoscLoga("Błąd podczas próby wysyłki maila: " + ex.Message, ERodzajInfo.Blad));

                    return false;
                }
            }

            return false;
        }

        private string GenerujTopic(PreDokument dok)
        {
            // Placeholders are replaced literally and case-sensitively; <<AdresDostawy>> is not
            // handled in the subject. The amount uses "N2" in the current culture, so 1234.5
            // becomes "1 234,50" under a Polish culture and "1,234.50" under en-US. String.Replace
            // with a null replacement removes the placeholder, so a document without Uwagi simply
            // loses the tag.
            string tmp = this.uiSettings.MailSzablonTytul.Replace("<<NumerDokumentu>>", dok.NumerPelny)
                .Replace("<<WartoscDokumentu>>", dok.WartoscPoRabacieBrutto.ToString("N2"))
                .Replace("<<NumerRealizowanegoZK>>", dok.NumerZewnetrzny)
                .Replace("<<Uwagi>>", dok.Uwagi);

            return tmp;
        }

        private string GenerujBody(PreDokument dok)
        {
            string tmp = this.uiSettings.MailSzablonTresc;
            // The check runs on a lower-cased copy, so <BR> also counts as a break tag. A template
            // with no break tags is treated as plain text and every "\n" becomes "<br />": "Dzień
            // dobry\nW załączniku" becomes "Dzień dobry<br />W załączniku". A template that
            // already contains a break tag keeps its newlines unchanged.
            string tmp2 = tmp.ToLower();
            if (tmp2.Contains("<br>") == false && tmp2.Contains("<br/>") == false && tmp2.Contains("<br />") == false)
            {
                tmp = tmp.Replace("\n", "<br />");
            }

            // Substitution runs after the newline conversion, so newlines inside substituted
            // values such as Uwagi are not turned into <br />. The address text brings its own <br
            // /> tags.
            tmp = tmp.Replace("<<NumerDokumentu>>", dok.NumerPelny);
            tmp = tmp.Replace("<<WartoscDokumentu>>", dok.WartoscPoRabacieBrutto.ToString("N2"));
            tmp = tmp.Replace("<<NumerRealizowanegoZK>>", dok.NumerZewnetrzny);
            // The delivery address is used when the document has one; otherwise the client's main
            // address is used.
            if (dok.AdresDostawy != null)
            {
                tmp = tmp.Replace("<<AdresDostawy>>", this.SformatowanyPreAdres(dok.AdresDostawy));
            }
            else
            {
                tmp = tmp.Replace("<<AdresDostawy>>", this.SformatowanyPreAdres(dok.Klient.AdresGlowny));
            }

            tmp = tmp.Replace("<<Uwagi>>", dok.Uwagi);

            // The HTML footer is appended to every body except when CzyNipBezStopki matches the
            // current NIP.
            if (this.CzyNipBezStopki() == false)
            {
                tmp += "\r\n"
                    + "<span style=\"font-family: 'Roboto', Calibri, sans-serif;\">\r\n"
                    + "<small><br />===================<br /></small>\r\n"
                    + "<small>Wiadomość wysłana z Automatycznego Rozsyłacza Dokumentów od rozsylacz.example</small>\r\n"
                    + "</span>";
            }

            return tmp;
        }

        /// <summary>
        /// Builds HTML lines for name, street, postcode with city, an optional country, and phone.
        /// Each line ends with &lt;br /&gt;, so a full address with country gives five lines plus a
        /// trailing break. A null address yields an empty string, which removes the placeholder
        /// from the body.
        /// </summary>
        private string SformatowanyPreAdres(PreAdres adres)
        {
            if (adres != null)
            {
                string tmp = adres.Nazwa + "<br />" + adres.Ulica + "<br />" + adres.Kod + " " + adres.Miasto;
                if (string.IsNullOrWhiteSpace(adres.Panstwo) == false)
                {
                    tmp += "<br />" + adres.Panstwo;
                }

                tmp += "<br />Telefon: " + adres.Telefon + "<br />";

                return tmp;
            }

            return string.Empty;
        }

        /// <summary>
        /// Wyłącza stopkę kodu każdego wysyłanego maila w przypadku wybranych nipów klientów.
        /// </summary>
        private bool CzyNipBezStopki()
        {
            // The nip field is lower-cased and stripped of spaces and hyphens, so "123-456 78-90"
            // becomes "1234567890". It is then tested with Contains, so a longer string that
            // includes one of the two listed numbers also matches.
            string tmp = this.nip.ToLower()?.Replace(" ", string.Empty).Replace("-", string.Empty);
            if (tmp.Contains("5732896501") || tmp.Contains("4120219048"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void UI_WczytajUstawienia()
        {
            // UI_Ladowanie stays true while the controls are filled from code. It is cleared at
            // the end even after an error, because both blocks below catch their exceptions.
            this.UI_Ladowanie = true;
            try
            {
                // Wykrywanie i ew. tworzenie pustego pliku ustawień interfejsu
                try
                {
                    // A missing folder is created. A missing file is written from the current
                    // uiSettings object and then read back below. A failure here is rethrown with
                    // a Polish prefix and caught by the outer handler, which skips all remaining
                    // non-mail controls.
                    if (Directory.Exists(UstawieniaGlobalne.FolderUstawienUI) == false)
                    {
                        Directory.CreateDirectory(UstawieniaGlobalne.FolderUstawienUI);
                    }

                    // Sprawdzenie czy plik istnieje
                    if (File.Exists(UstawieniaGlobalne.SciezkaUstawienUI) == false)
                    {
                        // Tworzenie konfiguracji:
                        XmlSerializer serializer = new XmlSerializer(typeof(UstawieniaUI));
                        using (FileStream stream = new FileStream(UstawieniaGlobalne.SciezkaUstawienUI, FileMode.Create))
                        {
                            serializer.Serialize(stream, this.uiSettings);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Błąd podczas tworzenia pliku ustawień interfejsu: " + ex.Message);
                }

                // The folder exists again here in the normal case, because it was created above.
                // The file is opened with FileMode.Open, so it must exist at this point.
                if (Directory.Exists(UstawieniaGlobalne.FolderUstawienUI))
                {
                    XmlSerializer deserializer = new XmlSerializer(typeof(UstawieniaUI));
                    using (FileStream stream = new FileStream(UstawieniaGlobalne.SciezkaUstawienUI, FileMode.Open))
                    {
                        // uiSettings is replaced by the file's contents, and every control below
                        // is set from this new object.
                        this.uiSettings = (UstawieniaUI)deserializer.Deserialize(stream);

                        this.checkBoxTimer.Checked = this.uiSettings.UruchamiajEksportAutomatycznie;
                        // A minute count below 1 forces the auto-run checkbox off and leaves the
                        // numeric control unchanged. A value outside the control's
                        // Minimum..Maximum throws and ends the whole load block at this point.
                        if (this.uiSettings.UruchamiajEksportAutomatycznie_Minuty < 1)
                        {
                            this.checkBoxTimer.Checked = false;
                        }
                        else
                        {
                            this.numericUpDownAutoImport.Value = this.uiSettings.UruchamiajEksportAutomatycznie_Minuty;
                        }

                        this.checkBoxTylkoKhZeZgoda.Checked = this.uiSettings.WysylajTylkoDoKhZeZgoda;
                        this.checkBoxPomijajWczesniejWyeksportowane.Checked = this.uiSettings.PomijajWczesniejWyeksportowane;

                        this.checkBoxWysylajFs.Checked = this.uiSettings.WysylajFs;
                        this.checkBoxWysylajFsPdf.Checked = this.uiSettings.WysylajFsPdf;
                        this.checkBoxWysylajFsXml.Checked = this.uiSettings.WysylajFsXml;
                        this.checkBoxWysylajFsExcel.Checked = this.uiSettings.WysylajFsExcel;
                        if (string.IsNullOrWhiteSpace(this.uiSettings.WysylajFsWzorzec) == false)
                        {
                            // Templates are matched by exact name. A saved name that is not in the
                            // list leaves the combo box selection as it was.
                            var wzorzec = this.listaWzorcowFs.FirstOrDefault(x => x.Nazwa == this.uiSettings.WysylajFsWzorzec);
                            if (wzorzec != null)
                            {
                                this.comboBoxWysylajFsWzorzec.SelectedItem = wzorzec;
                            }
                        }

                        this.checkBoxWysylajPai.Checked = this.uiSettings.WysylajPai;
                        this.checkBoxWysylajPaiPdf.Checked = this.uiSettings.WysylajPaiPdf;
                        this.checkBoxWysylajPaiXml.Checked = this.uiSettings.WysylajPaiXml;
                        this.checkBoxWysylajPaiExcel.Checked = this.uiSettings.WysylajPaiExcel;
                        if (string.IsNullOrWhiteSpace(this.uiSettings.WysylajPaiWzorzec) == false)
                        {
                            var wzorzec = this.listaWzorcowPai.FirstOrDefault(x => x.Nazwa == this.uiSettings.WysylajPaiWzorzec);
                            if (wzorzec != null)
                            {
                                this.comboBoxWysylajPaiWzorzec.SelectedItem = wzorzec;
                            }
                        }

                        // GT / Magazyny
                        this.wybraneMagazyny = this.magazyny.Select(x => new WybranyMagazyn { Magazyn = x }).ToList();
                        // wybraneMagazyny is rebuilt from all known warehouses with none selected.
                        // Each saved symbol then marks the matching warehouse, and symbols with no
                        // match are ignored.
                        foreach (var wybrany in this.uiSettings.EksportujMagazyny)
                        {
                            WybranyMagazyn tmp = this.wybraneMagazyny.FirstOrDefault(x => x.Magazyn.Symbol == wybrany);
                            if (tmp != null)
                            {
                                tmp.Wybrany = true;
                            }
                        }

                        // Columns are bound by index to designer-made columns, so the grid needs
                        // at least two columns. Setting DataSource to null first forces the grid
                        // to rebind to the new list object.
                        this.dataGridViewMagazyny.AutoGenerateColumns = false;
                        this.dataGridViewMagazyny.DataSource = null;
                        this.dataGridViewMagazyny.DataSource = this.wybraneMagazyny;

                        this.dataGridViewMagazyny.Columns[0].DataPropertyName = "Nazwa";
                        this.dataGridViewMagazyny.Columns[1].DataPropertyName = "Wybrany";

                        // GT / Kategorie
                        this.wybraneKategorie = this.kategorie.Select(x => new WybranaKategoria { Kategoria = x }).ToList();
                        // An empty saved category list means every category is selected, which is
                        // also the state on a first run.
                        if (this.uiSettings.EksportujKategorie.Count == 0)
                        {
                            foreach (WybranaKategoria wybrana in this.wybraneKategorie)
                            {
                                wybrana.Wybrany = true;
                            }
                        }
                        else
                        {
                            foreach (string wybrana in this.uiSettings.EksportujKategorie)
                            {
                                WybranaKategoria tmp = this.wybraneKategorie.FirstOrDefault(x => x.Kategoria.Nazwa == wybrana);
                                if (tmp != null)
                                {
                                    tmp.Wybrany = true;
                                }
                            }
                        }

                        this.dataGridViewKategorie.AutoGenerateColumns = false;
                        this.dataGridViewKategorie.DataSource = null;
                        // Same rebinding steps as the warehouse grid: automatic columns off, then
                        // a reset to null, then the new list.
                        this.dataGridViewKategorie.DataSource = this.wybraneKategorie;

                        this.dataGridViewKategorie.Columns[0].DataPropertyName = "Nazwa";
                        this.dataGridViewKategorie.Columns[1].DataPropertyName = "Wybrany";

                        // GT / Okres
                        this.radioButtonOkresDzisiaj.Checked = this.uiSettings.EksportOkres_Dzisiaj;
                        // Each radio button is set from its own saved flag. getDoksDoEksportu
                        // later uses only the first true flag in its own fixed order.
                        this.radioButtonOkresWczoraj.Checked = this.uiSettings.EksportOkres_Wczoraj;
                        this.radioButtonOkresIleDni.Checked = this.uiSettings.EksportOkres_ZOstatnichDni;
                        // An out-of-range day count would throw from NumericUpDown. Catching it
                        // here leaves the control at its previous value instead of aborting the
                        // rest of the load.
                        try
                        {
                            this.numericUpDownDni.Value = this.uiSettings.EksportOkres_ZOstatnichDni_Ilosc;
                        }
                        catch (Exception ex)
                        {
                        }

                        this.checkBoxOkresPomijajDzienDzisiejszy.Checked = this.uiSettings.EksportOkres_ZOstatnichDni_PomijajDzisiaj;
                        this.radioButtonOkresBiezacyMiesiac.Checked = this.uiSettings.EksportOkres_BiezacyMiesiac;
                        this.radioButtonOkresPoprzedniMiesiac.Checked = this.uiSettings.EksportOkres_PoprzedniMiesiac;
                        this.radioButtonOkresOdDo.Checked = this.uiSettings.EksportOkres_WybranyOkres;
                        this.dateTimePickerOkresOd.Value = this.uiSettings.EksportOkres_WybranyOkresOd;
                        this.dateTimePickerOkresDo.Value = this.uiSettings.EksportOkres_WybranyOkresDo;

                        // Blank saved templates do not overwrite the text boxes, so the boxes keep
                        // whatever text they already hold.
                        if (string.IsNullOrWhiteSpace(this.uiSettings.MailSzablonTytul) == false)
                        {
                            this.textBoxSzablonMailTytul.Text = this.uiSettings.MailSzablonTytul;
                        }

                        if (string.IsNullOrWhiteSpace(this.uiSettings.MailSzablonTresc) == false)
                        {
                            this.richTextBoxSzablonMainTresc.Text = this.uiSettings.MailSzablonTresc;
                        }

                        this.checkBoxAntySpamCo1Mail.Checked = this.uiSettings.AntySpamPauzaCo1Mail;
                        // These numeric values are assigned without their own guard. An
                        // out-of-range value ends the main block and skips to the message box.
                        this.numericUpDownAnytSpamPauzaCo1MailOd.Value = this.uiSettings.AntySpamPauzaCo1Mail_Od;
                        this.numericUpDownAntySpamPauzaCo1MailDo.Value = this.uiSettings.AntySpamPauzaCo1Mail_Do;
                        this.checkBoxAntySpamPauza.Checked = this.uiSettings.AntySpamPauzaCoZadanyCzas;
                        this.numericUpDownAntySpamPauzaPoWyslaniu.Value = this.uiSettings.AntySpamPauzaCoZadanyCzas_PoWyslaniu;
                        this.numericUpDownAntySpamPauzaCzasPrzerwy.Value = this.uiSettings.AntySpamPauzaCoZadanyCzas_CzasPrzerwy;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Błąd podczas wczytywania ustawień:\n\n" + ex.Message, "Błąd wczytywania ustawień", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

            // Mail settings load in a separate try, so they are applied even when the main block
            // failed. In that case they come from whatever object uiSettings held before the
            // failed load.
            try
            {
                // Ustawienia maila
                this.textBoxMailSerwer.Text = this.uiSettings.MailSerwer;
                this.textBoxMailUzytkownik.Text = this.uiSettings.MailUzytkownik;
                this.textBoxMailHaslo.Text = this.uiSettings.MailHaslo;
                this.numericMailPort.Value = this.uiSettings.MailPort;
                this.checkBoxMailSsl.Checked = this.uiSettings.MailSSL;
                this.textBoxMailOdbiorca.Text = this.uiSettings.MailKopiaDo;
                this.textBoxMailAdres.Text = this.uiSettings.MailAdres;
                this.checkBoxMailWysylajNaAdres.Checked = this.uiSettings.MailWysylajKopie;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Błąd podczas wczytywania ustawień maila:\n\n" + ex.Message, "Błąd wczytywania ustawień maili", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

            this.UI_Ladowanie = false;
        }

        /// <summary>
        /// Copies every control into uiSettings and rewrites the file with FileMode.Create, which
        /// truncates an existing file. Any exception shows a message box, and the file is not
        /// written. The mail fields have their own try, so a failure there shows a message and
        /// saving continues.
        /// </summary>
        private void UI_ZapiszUstawienia()
        {
            try
            {
                this.uiSettings.UruchamiajEksportAutomatycznie = this.checkBoxTimer.Checked;
                this.uiSettings.UruchamiajEksportAutomatycznie_Minuty = (int)this.numericUpDownAutoImport.Value;

                this.uiSettings.WysylajTylkoDoKhZeZgoda = this.checkBoxTylkoKhZeZgoda.Checked;
                this.uiSettings.PomijajWczesniejWyeksportowane = this.checkBoxPomijajWczesniejWyeksportowane.Checked;

                this.uiSettings.WysylajFs = this.checkBoxWysylajFs.Checked;
                this.uiSettings.WysylajFsPdf = this.checkBoxWysylajFsPdf.Checked;
                this.uiSettings.WysylajFsXml = this.checkBoxWysylajFsXml.Checked;
                this.uiSettings.WysylajFsExcel = this.checkBoxWysylajFsExcel.Checked;
                // The selected template is stored by name, or as null when nothing is selected. On
                // load it is matched back by that name.
                this.uiSettings.WysylajFsWzorzec = (this.comboBoxWysylajFsWzorzec.SelectedItem as WzorzecInfo)?.Nazwa;

                this.uiSettings.WysylajPai = this.checkBoxWysylajPai.Checked;
                this.uiSettings.WysylajPaiPdf = this.checkBoxWysylajPaiPdf.Checked;
                this.uiSettings.WysylajPaiXml = this.checkBoxWysylajPaiXml.Checked;
                this.uiSettings.WysylajPaiExcel = this.checkBoxWysylajPaiExcel.Checked;
                this.uiSettings.WysylajPaiWzorzec = (this.comboBoxWysylajPaiWzorzec.SelectedItem as WzorzecInfo)?.Nazwa;

                // GT
                this.uiSettings.EksportujMagazyny = this.wybraneMagazyny.Where(x => x.Wybrany == true).Select(x => x.Magazyn.Symbol).ToList();

                if (this.wybraneKategorie.Count == 0)
                {
                    this.wybraneKategorie.ForEach(x => x.Wybrany = true);
                }

                // Categories are stored by name. Saving with none selected writes an empty list,
                // which the loader reads back as "all selected".
                this.uiSettings.EksportujKategorie = this.wybraneKategorie.Where(x => x.Wybrany == true).Select(x => x.Kategoria.Nazwa).ToList();

                this.uiSettings.EksportOkres_Dzisiaj = this.radioButtonOkresDzisiaj.Checked;
                this.uiSettings.EksportOkres_Wczoraj = this.radioButtonOkresWczoraj.Checked;
                this.uiSettings.EksportOkres_ZOstatnichDni = this.radioButtonOkresIleDni.Checked;
                this.uiSettings.EksportOkres_ZOstatnichDni_Ilosc = (int)this.numericUpDownDni.Value;
                this.uiSettings.EksportOkres_ZOstatnichDni_PomijajDzisiaj = this.checkBoxOkresPomijajDzienDzisiejszy.Checked;
                this.uiSettings.EksportOkres_BiezacyMiesiac = this.radioButtonOkresBiezacyMiesiac.Checked;
                this.uiSettings.EksportOkres_PoprzedniMiesiac = this.radioButtonOkresPoprzedniMiesiac.Checked;
                this.uiSettings.EksportOkres_WybranyOkres = this.radioButtonOkresOdDo.Checked;
                this.uiSettings.EksportOkres_WybranyOkresOd = this.dateTimePickerOkresOd.Value;
                this.uiSettings.EksportOkres_WybranyOkresDo = this.dateTimePickerOkresDo.Value;

                this.uiSettings.MailSzablonTytul = this.textBoxSzablonMailTytul.Text;
                this.uiSettings.MailSzablonTresc = this.richTextBoxSzablonMainTresc.Text;

                try
                {
                    this.uiSettings.MailSerwer = this.textBoxMailSerwer.Text;
                    this.uiSettings.MailAdres = this.textBoxMailAdres.Text;
                    this.uiSettings.MailUzytkownik = this.textBoxMailUzytkownik.Text;
                    this.uiSettings.MailHaslo = this.textBoxMailHaslo.Text;
                    this.uiSettings.MailPort = (int)this.numericMailPort.Value;
                    this.uiSettings.MailSSL = this.checkBoxMailSsl.Checked;
                    this.uiSettings.MailKopiaDo = this.textBoxMailOdbiorca.Text;
                    this.uiSettings.MailWysylajKopie = this.checkBoxMailWysylajNaAdres.Checked;
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Błąd podczas wczytywania ustawień maila:\n\n" + ex.Message, "Błąd wczytywania ustawień maili", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }

                this.uiSettings.AntySpamPauzaCo1Mail = this.checkBoxAntySpamCo1Mail.Checked;
                this.uiSettings.AntySpamPauzaCo1Mail_Od = (int)this.numericUpDownAnytSpamPauzaCo1MailOd.Value;
                this.uiSettings.AntySpamPauzaCo1Mail_Do = (int)this.numericUpDownAntySpamPauzaCo1MailDo.Value;
                this.uiSettings.AntySpamPauzaCoZadanyCzas = this.checkBoxAntySpamPauza.Checked;
                this.uiSettings.AntySpamPauzaCoZadanyCzas_PoWyslaniu = (int)this.numericUpDownAntySpamPauzaPoWyslaniu.Value;
                this.uiSettings.AntySpamPauzaCoZadanyCzas_CzasPrzerwy = (int)this.numericUpDownAntySpamPauzaCzasPrzerwy.Value;

                // CreateDirectory does nothing when the folder already exists, so it can run
                // before every save.
                Directory.CreateDirectory(UstawieniaGlobalne.FolderUstawienUI);
                XmlSerializer serializer = new XmlSerializer(typeof(UstawieniaUI));
                using (FileStream stream = new FileStream(UstawieniaGlobalne.SciezkaUstawienUI, FileMode.Create))
                {
                    serializer.Serialize(stream, this.uiSettings);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Błąd podczas zapisywania ustawień:\n\n" + ex.Message, "Błąd zapisywania ustawień", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds one SELECT over dok__Dokument from comma-separated lists of document types and
        /// warehouse ids, a date-range condition, and an optional category filter. It reads the
        /// rows through a client-side, forward-only, read-only ADODB recordset on subConn. The
        /// result is the dok_Id values in the order the recordset returns them.
        /// </summary>
        private List<int> getDoksDoEksportu()
        {
            List<int> dokIds = new List<int>();

            string typyDokumentow = string.Empty;
            // With both FS and PAi enabled, the list is "<FS type>,<PAi type>," before the
            // trailing comma is trimmed below.
            if (this.uiSettings.WysylajFs)
            {
                typyDokumentow += TypyDokumentow.FS.Typ_GT + ",";
            }

            if (this.uiSettings.WysylajPai)
            {
                typyDokumentow += TypyDokumentow.PAi.Typ_GT + ",";
            }

            if (typyDokumentow.EndsWith(","))
            {
                typyDokumentow = typyDokumentow.Substring(0, typyDokumentow.Length - 1);
            }

            string magazyny = string.Empty;
            // Saved symbols are mapped to warehouse Ids, and unknown symbols are skipped. Two
            // matches give "3,7," before trimming, which yields "3,7".
            foreach (string mag in this.uiSettings.EksportujMagazyny)
            {
                var tmp = this.magazyny.FirstOrDefault(x => x.Symbol == mag);
                if (tmp != null)
                {
                    magazyny += tmp.Id + ",";
                }
            }

            if (magazyny.EndsWith(","))
            {
                magazyny = magazyny.Substring(0, magazyny.Length - 1);
            }

            string warunekOkres = string.Empty;
            // Only the first true flag is used, in this order: today, yesterday, current month,
            // previous month, last N days, chosen range. Each branch gives an inclusive range from
            // 00:00:00 on the start day to 23:59:59 on the end day. The "yyyy-MM-dd" format uses
            // literal hyphens, so the current culture does not change it.
            if (this.uiSettings.EksportOkres_Dzisiaj == true)
            {
                warunekOkres = " dok_DataWyst >='" + DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:00' AND dok_DataWyst <= '" + DateTime.Now.ToString("yyyy-MM-dd") + " 23:59:59'";
            }
            else if (this.uiSettings.EksportOkres_Wczoraj == true)
            {
                warunekOkres = " dok_DataWyst >='" + DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + " 00:00:00' AND dok_DataWyst <= '" + DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + " 23:59:59'";
            }
            else if (this.uiSettings.EksportOkres_BiezacyMiesiac == true)
            {
                DateTime first = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                // DaysInMonth gives the last day, for example 28 for February in a non-leap year
                // or 30 for April.
                DateTime last = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month));
                warunekOkres = " dok_DataWyst >= '" + first.ToString("yyyy-MM-dd") + " 00:00:00' AND dok_DataWyst <= '" + last.ToString("yyyy-MM-dd") + " 23:59:59'";
            }
            else if (this.uiSettings.EksportOkres_PoprzedniMiesiac == true)
            {
                // AddMonths clamps the day, so the 31st steps back to the previous month's last
                // day. Only the year and month are used afterwards.
                DateTime tmp = DateTime.Now.AddMonths(-1);
                DateTime first = new DateTime(tmp.Year, tmp.Month, 1);
                DateTime last = new DateTime(tmp.Year, tmp.Month, DateTime.DaysInMonth(tmp.Year, tmp.Month));
                warunekOkres = " dok_DataWyst >= '" + first.ToString("yyyy-MM-dd") + " 00:00:00' AND dok_DataWyst <= '" + last.ToString("yyyy-MM-dd") + " 23:59:59'";
            }
            else if (this.uiSettings.EksportOkres_ZOstatnichDni == true)
            {
                // With N = 3 on the 10th, the range runs from the 7th to the 10th, or to the 9th
                // when today is skipped. That is N + 1 calendar days when today is included.
                DateTime poczatek = DateTime.Now.AddDays(-(this.uiSettings.EksportOkres_ZOstatnichDni_Ilosc));
                DateTime koniec = this.uiSettings.EksportOkres_ZOstatnichDni_PomijajDzisiaj == true ? DateTime.Now.AddDays(-1) : DateTime.Now;
                warunekOkres = " dok_DataWyst >= '" + poczatek.ToString("yyyy-MM-dd") + " 00:00:00' AND dok_DataWyst <= '" + koniec.ToString("yyyy-MM-dd") + " 23:59:59'";
            }
            else if (this.uiSettings.EksportOkres_WybranyOkres == true)
            {
                DateTime poczatek = this.uiSettings.EksportOkres_WybranyOkresOd;
                DateTime koniec = this.uiSettings.EksportOkres_WybranyOkresDo;
                warunekOkres = "  dok_DataWyst >= '" + poczatek.ToString("yyyy-MM-dd") + " 00:00:00' AND dok_DataWyst <= '" + koniec.ToString("yyyy-MM-dd") + " 23:59:59'";
            }

            string kategorie = string.Empty;
            bool dodatkoweBrakKategorii = false;
            // Names map to categories. A positive ID goes into the IN list, and a negative ID
            // instead adds "category is NULL" as an alternative. Unknown names are ignored. When
            // tmp is null, tmp?.ID < 0 evaluates to false.
            foreach (string kat in this.uiSettings.EksportujKategorie)
            {
                var tmp = this.kategorie.FirstOrDefault(x => x.Nazwa == kat);
                if (tmp != null && tmp.ID > 0)
                {
                    kategorie += tmp.ID + ",";
                }

                if (tmp?.ID < 0)
                {
                    dodatkoweBrakKategorii = true;
                }
            }

            if (kategorie.EndsWith(","))
            {
                kategorie = kategorie.Substring(0, kategorie.Length - 1);
            }

            string sqlDokIds = "SELECT dok_Id, dok_NrPelny \r\n" +
                                "        FROM dok__Dokument \r\n" +
                                "        WHERE dok_Typ IN (" + typyDokumentow + ") AND dok_MagId IN (" + magazyny + ") AND (" + warunekOkres + ")";

            // The category filter is added only when at least one positive ID was collected. If
            // the only selected entry has a negative ID, no category condition is added at all.
            if (string.IsNullOrWhiteSpace(kategorie) == false)
            {
                if (dodatkoweBrakKategorii == true)
                {
                    sqlDokIds += " AND (dok_KatId IN (" + kategorie + ") OR dok_KatId is NULL)";
                }
                else
                {
                    sqlDokIds += " AND dok_KatId IN (" + kategorie + ") ";
                }
            }

            ADODB.Recordset rsDokIds = new ADODB.Recordset();
            rsDokIds.CursorLocation = ADODB.CursorLocationEnum.adUseClient;

            rsDokIds.Open(sqlDokIds, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
            // Rows are read one by one until EOF, and each dok_Id is cast to int. The recordset is
            // closed after the loop.
            while (rsDokIds.EOF == false)
            {
                dokIds.Add((int)rsDokIds.Fields["dok_Id"].Value);
                rsDokIds.MoveNext();
            }

            rsDokIds.Close();

            return dokIds;
        }

        /// <summary>
        /// Licences are indexed from 1 to LiczbaLicencji inclusive. The method returns true at the
        /// first product name that contains any of three fixed words, compared case-insensitively
        /// through ToLower. If no licence matches, the result is false.
        /// </summary>
        public bool SprawdzCzyMaPlusa()
        {
            for (int a = 1; a <= this.sub.DanePodmiotu.LiczbaLicencji; a++)
            {
                string prod = this.sub.DanePodmiotu[a].Produkt;
                if (prod.ToLower().Contains("niebieski") == true)
                {
                    return true;
                }

                if (prod.ToLower().Contains("czerwony") == true)
                {
                    return true;
                }

                if (prod.ToLower().Contains("zielony") == true)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false when sub is null or when any step throws. The subject's NIP comes from
        /// DanePodmiotu.NIP, or from getNipPodmiotu when that is null. Both values lose hyphens and
        /// spaces before an exact, case-sensitive comparison, so "123-456-78-90" matches
        /// "1234567890". The literal "demo" is also accepted, but "DEMO" is not.
        /// </summary>
        public bool CzyPoprawnyNIP(string nip)
        {
            if (this.sub != null)
            {
                try
                {
                    string konfNip = string.Empty;
                    if (this.sub.DanePodmiotu.NIP != null)
                    {
                        konfNip = this.sub.DanePodmiotu.NIP;
                    }
                    else
                    {
                        konfNip = this.getNipPodmiotu();
                    }

                    konfNip = konfNip.Replace("-", string.Empty).Replace(" ", string.Empty);
                    nip = nip.Replace("-", string.Empty).Replace(" ", string.Empty);

                    if (konfNip.Equals(nip) || nip.Equals("demo"))
                    {
                        return true; // pozytywną weryfikację mamy gdy numery będą takie same
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
