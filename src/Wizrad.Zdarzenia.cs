/*
 * Event handlers for the same form. They copy the log list to the clipboard, keep at least one
 * category selected and save settings when controls change. They also send a test mail and render
 * an HTML preview from one built-in sample document. Change handlers that save check UI_Ladowanie
 * first, so filling controls during loading does not write settings back. Convenience handlers
 * swallow their exceptions, while the test mail and the preview show errors in a message box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace zensatia
{
    public partial class Wizrad : Form
    {
        private void buttonKopiuj_Click(object sender, EventArgs e)
        {
            try
            {
                // Clipboard.SetText rejects an empty string, so with no log entries this ends in
                // the error message box.
                Clipboard.SetText(KopiujLogi());
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Błąd kopiowania logów:\n\n{ex.Message}");
            }
        }
        /// <summary>
        /// Only the first column of each row is copied, one row per line. An empty list returns an
        /// empty string.
        /// </summary>
        private string KopiujLogi()
        {
            string logs = "";

            foreach (ListViewItem i in listViewLogi.Items)
            {
                logs += $"{i.SubItems[0].Text}{Environment.NewLine}";
            }

            return logs;
        }

        private void dataGridViewKategorie_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // If the user clears the last checked category, all of them are re-selected.
                // Setting DataSource to null first forces the grid to rebind to the same list
                // instance and show the change.
                if (wybraneKategorie.All(x => !x.Wybrany))
                {
                    wybraneKategorie.ForEach(x => x.Wybrany = true);

                    dataGridViewKategorie.DataSource = null;
                    dataGridViewKategorie.DataSource = wybraneKategorie;
                }
            }
            catch (Exception)
            { }
        }

        private void buttonMailTest_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(textBoxMailOdbiorca.Text))
                {
                    // The current form values are stored before the sample message is built and
                    // sent.
                    UI_ZapiszUstawienia();

                    var preDok = UtworzTestowyPreDokument();

                    var topic = GenerujTopic(preDok);
                    var body = GenerujBody(preDok);

                    // The test goes only to the typed address, with "Mail testowy - " prefixed to
                    // the generated subject.
                    MailSender.SendMail(textBoxMailOdbiorca.Text, $"Mail testowy - {topic}", body, null, null);

                    MessageBox.Show("Wygląda na to, że mail został wysłany poprawnie", "Sprawdź pocztę");
                }
                else
                {
                    MessageBox.Show("Wpisz mail odbiorcy, na którego ma zostać wysłany testowy e-mail");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Wystąpił błąd:\n\n" + ex.Message);
            }
        }
        /// <summary>
        /// The sample figures are consistent: 5 units at 200 net is 1000, and 23% VAT gives 246
        /// gross per unit and 1230 in total. Templates therefore show matching sums whichever value
        /// fields they use.
        /// </summary>
        private zenrilor.PreEncjeERP.PreDokument UtworzTestowyPreDokument()
        {
            var preDok = new zenrilor.PreEncjeERP.PreDokument();

            preDok.NumerPelny = "TEST 123/2023";
            preDok.Klient = new zenrilor.PreEncjeERP.PreKlient()
            {
                Nazwa = "Jan Testowy",
                Email = "test@test.example",
                Telefon = "777 888 099",
                AdresGlowny = new zenrilor.PreEncjeERP.PreAdres()
                {
                    Nazwa = "Jan Testowy",
                    Ulica = "ulicowo 12/123",
                    Kod = "00-123",
                    Miasto = "Warszawa",
                    Panstwo = "Polska",
                }
            };

            preDok.AdresDostawy = new zenrilor.PreEncjeERP.PreAdres()
            {
                Nazwa = "Super firma JT",
                Ulica = "Aleja Dostaw 125",
                Kod = "46-220",
                Miasto = "Byczyna",
                Panstwo = "Polska",
                Telefon = "123 44 55 77",
            };

            preDok.WartoscBrutto = 1230;
            preDok.WartoscNetto = 1000;
            preDok.WartoscPoRabacieBrutto = 1230;
            preDok.WartoscPoRabacieNetto = 1000;
            preDok.Uwagi = "Treść uwag do dokumentu";

            preDok.Produkty = new List<zenrilor.PreEncjeERP.PrePozycja>();
            preDok.Produkty.Add(new zenrilor.PreEncjeERP.PrePozycja()
            {
                Towar = new zenrilor.PreEncjeERP.PreTowar()
                {
                    Symbol = "TOWAR ABC",
                    Nazwa = "Super towar ABC-0123"
                },
                Ilosc = 5,
                JM = "kpl.",
                VatSymbol = "23",
                CenaBruttoPoRabacie = 246,
                CenaBruttoPrzedRabatem = 246,
                CenaNettoPoRabacie = 200,
                CenaNettoPrzedRabatem = 200,
                WartoscCalejPozycjiNetto = 1000,
                WartoscCalejPozycjiNettoZRabatem = 1000,
                WartoscCalejPozycjiBrutto = 1230,
                WartoscCalejPozycjiBruttoZRabatem = 1230,
            });

            return preDok;
        }



        private void checkBoxMailWysylajNaAdres_CheckedChanged(object sender, EventArgs e)
        {
            if (!UI_Ladowanie)
            {
                UI_ZapiszUstawienia();
            }
        }

        /// <summary>
        /// Without CzyMaPlusa, checking the box is undone and the unchecked state is saved. Setting
        /// Checked to false fires this handler again, but it then finds the box unchecked and does
        /// nothing.
        /// </summary>
        private void checkBoxPomijajWczesniejWyeksportowane_CheckedChanged(object sender, EventArgs e)
        {
            if (!UI_Ladowanie)
            {
                if (CzyMaPlusa)
                {
                    UI_ZapiszUstawienia();
                }
                else
                {
                    if (checkBoxPomijajWczesniejWyeksportowane.Checked)
                    {
                        checkBoxPomijajWczesniejWyeksportowane.Checked = false;

                        UI_ZapiszUstawienia();

                        MessageBox.Show("Aby skorzystać z tej funkcji należy posiadać którekolwiek rozszerzenie InsERT: niebieski/czerwony/zielony PLUS.\n\nNastępnie konieczne jest dodanie pola własnego o nazwie \"A_DataWysylki\", typu \"Data\" do eksportowanego typu dokumentu (czyli np. Faktura sprzedaży, Zamówienie od klienta itd.).", "Musisz dokupić rozszerzenie InsERT PLUS", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
        }

        private void labelPomijajExpInfo_Click(object sender, EventArgs e)
        {
            using (var frm = new FormPomocPwAdv())
            {
                frm.ShowDialog();
            }
        }

        /// <summary>
        /// Restores the window from the tray icon and resets the minimised and return flags.
        /// </summary>
        private void notifyIcon1_MouseClick(object sender, MouseEventArgs e)
        {
            ZakonczonoPowrotZNotify = false;

            this.ShowInTaskbar = true;
            this.WindowState = FormWindowState.Normal;
            this.notifyIcon1.Visible = false;

            Zminimalizowano = false;
        }

        private void Wizrad_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        private void dataGridViewMagazyny_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Commits the checkbox change at once, so the bound object updates without the user
            // leaving the cell.
            dataGridViewMagazyny.CommitEdit(DataGridViewDataErrorContexts.CurrentCellChange);
        }

        private void dataGridViewKategorie_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            dataGridViewKategorie.CommitEdit(DataGridViewDataErrorContexts.CurrentCellChange);
        }

        private void textBoxSzablonMail_TextChanged(object sender, EventArgs e)
        {
            if (!UI_Ladowanie)
            {
                UI_ZapiszUstawienia();
            }
        }

        private void numericMailPort_ValueChanged(object sender, EventArgs e)
        {
            if (!UI_Ladowanie)
            {
                UI_ZapiszUstawienia();
            }
        }

        private void labelZnacznikTytul_Click(object sender, EventArgs e)
        {
            try
            {
                Label selLabel = sender as Label;
                // Subject markers are appended to the end of the title. Body markers, below,
                // replace the current selection at the caret.
                textBoxSzablonMailTytul.Text += selLabel.Text;
            }
            catch (Exception)
            { }
        }

        private void labelZnacznikBody_Click(object sender, EventArgs e)
        {
            try
            {
                Label selLabel = sender as Label;
                richTextBoxSzablonMainTresc.SelectedText = selLabel.Text;
            }
            catch (Exception)
            { }
        }

        private void labelKatalogLogow_Click(object sender, EventArgs e)
        {
            try
            {
                Logger.SprawdzFolderLogow();
                // Ensures the log folder exists before asking the shell to open it.
                System.Diagnostics.Process.Start(Logger.Path);
            }
            catch (Exception)
            { }
        }

        private void numericUpDownAnytSpam_ValueChanged(object sender, EventArgs e)
        {
            if (!UI_Ladowanie)
            {
                try
                {
                    // Keeps Od no greater than Do, because the worker uses them as the random
                    // pause range. For example, Od=8 and Do=5 becomes Od=5.
                    if (numericUpDownAnytSpamPauzaCo1MailOd.Value > numericUpDownAntySpamPauzaCo1MailDo.Value)
                    {
                        numericUpDownAnytSpamPauzaCo1MailOd.Value = numericUpDownAntySpamPauzaCo1MailDo.Value;
                    }
                }
                catch (Exception)
                { }

                UI_ZapiszUstawienia();
            }
        }



        private void tabControl2_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Tab index 1 holds the preview. The first render sets DocumentText, and later renders
            // rewrite the already loaded document in place.
            if (tabControl2.SelectedIndex == 1)
            {
                try
                {
                    var preDok = UtworzTestowyPreDokument();

                    if (webBrowser1.Document == null)
                        webBrowser1.DocumentText = GenerujBody(preDok);
                    else
                        webBrowser1.Document.OpenNew(true).Write(GenerujBody(preDok));
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Błąd podczas generowania podglądu szablonu w HTML:\n\n" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Disposes the designer container when called from Dispose() and then lets the base form
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
