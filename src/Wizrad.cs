/*
 * Lets the user send or export documents from the Subiekt database through a background worker,
 * started either from documents picked by hand or as a run over the configured selection. Both
 * click handlers follow the same path. They save the form's settings into uiSettings, check them,
 * clear the log list and copy the database connection into subConn. They then fill
 * idDokWybranychRecznie and start backgroundWorker1 while ZmienStanUI(false) locks the controls.
 * When a handler is called with a null sender, problems go to the log through DodajLog instead of
 * a message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ADODB;
using ZenleZa;
using MailKit.Net.Smtp;
using MimeKit;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace zensatia
{
	public partial class Wizrad : Form
	{
		/// <summary>
		/// Subiekt session used to reach the database connection and the document manager, and to
		/// set the active warehouse (MagazynId) before documents are listed.
		/// </summary>
		private Subiekt sub;

		/// <summary>
		/// Set by buttonEksportuj_Click from the licence check: true when the licence for nip is
		/// not valid, false when it is.
		/// </summary>
		private bool demo = false;

		public bool bladSubiekta = false;

		private int GlobalnyLicznikMaili = 0;

		private bool CzyMaPlusa = false;

		private IContainer components;

		private GroupBox groupBox2;

		private ProgressBar progressBar1;

		/// <summary>
		/// Runs the export; both handlers test IsBusy first, and buttonEksportuj_Click also uses it
		/// to request cancellation.
		/// </summary>
		private BackgroundWorker backgroundWorker1;

		private System.Windows.Forms.Label statusLabel;

		private GroupBox groupBox1;

		private System.Windows.Forms.Panel panel1;

		private System.Windows.Forms.Panel panelWyslij;

		private System.Windows.Forms.Label labelZglosBlad;

		private System.Windows.Forms.Label label20;

		private System.Windows.Forms.Label labelWyslijSugestie;

		private LinkLabel labelWersja;

		/// <summary>
		/// Shown when the licence check fails and demo mode is switched on, hidden again when the
		/// licence is valid.
		/// </summary>
		private LinkLabel linkLabelKup;

		private System.Windows.Forms.Label label7;

		private System.Windows.Forms.Label label3;

		private LinkLabel linkLabel2;

		private LinkLabel linkLabel1;

		private PictureBox pictureBox1;

		private System.Windows.Forms.Panel panel2;

		private System.Windows.Forms.Panel panel3;

		private System.Windows.Forms.Label label2;

		/// <summary>
		/// Cleared at the start of every accepted run, so it only holds entries from the current
		/// run.
		/// </summary>
		private ListView listViewLogi;

		private System.Windows.Forms.Timer timer1;

		private System.Windows.Forms.Button buttonKopiuj;

		private System.Windows.Forms.Button buttonWyczysc;

		private NotifyIcon notifyIcon1;

		private TabControl tabControl1;

		private TabPage tabPage1;

		private System.Windows.Forms.Button buttonEksportujRecznie;

		private System.Windows.Forms.Panel panel7;

		private System.Windows.Forms.Label labelErpLinker;

		private PictureBox pictureBoxErpLinker;

		private GroupBox groupBox4;

		private System.Windows.Forms.Label labelPomijajExpInfo;

		private System.Windows.Forms.CheckBox checkBoxPomijajWczesniejWyeksportowane;

		private GroupBox groupBox3;

		private System.Windows.Forms.Label labelPozostaloCzasu;

		private System.Windows.Forms.Label label5;

		private System.Windows.Forms.Label label11;

		private System.Windows.Forms.Label label10;

		private NumericUpDown numericUpDownAutoImport;

		private System.Windows.Forms.CheckBox checkBoxTimer;

		private System.Windows.Forms.Button buttonEksportuj;

		private TabPage tabPage4;

		private SplitContainer splitContainer1;

		private GroupBox groupBoxMagazyny;

		private DataGridView dataGridViewMagazyny;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;

		private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn2;

		private GroupBox groupBoxKategorie;

		private DataGridView dataGridViewKategorie;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;

		private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn3;

		private GroupBox groupBoxOkres;

		private DateTimePicker dateTimePickerOkresDo;

		private System.Windows.Forms.Label label17;

		private DateTimePicker dateTimePickerOkresOd;

		private System.Windows.Forms.Label label13;

		private RadioButton radioButtonOkresOdDo;

		private RadioButton radioButtonOkresPoprzedniMiesiac;

		private RadioButton radioButtonOkresBiezacyMiesiac;

		private RadioButton radioButtonOkresDzisiaj;

		private NumericUpDown numericUpDownDni;

		private System.Windows.Forms.Label label16;

		private RadioButton radioButtonOkresIleDni;

		private GroupBox groupBoxTypyDok;

		private TabPage tabPage5;

		private GroupBox groupBoxMail;

		private System.Windows.Forms.CheckBox checkBoxMailWysylajNaAdres;

		private System.Windows.Forms.TextBox textBoxMailAdres;

		private System.Windows.Forms.Label label24;

		private System.Windows.Forms.TextBox textBoxMailOdbiorca;

		private NumericUpDown numericMailPort;

		private System.Windows.Forms.Label label23;

		private System.Windows.Forms.Button buttonMailTest;

		private System.Windows.Forms.CheckBox checkBoxMailSsl;

		private System.Windows.Forms.Label label18;

		private System.Windows.Forms.TextBox textBoxMailHaslo;

		private System.Windows.Forms.Label label19;

		private System.Windows.Forms.TextBox textBoxMailUzytkownik;

		private System.Windows.Forms.Label label21;

		private System.Windows.Forms.TextBox textBoxMailSerwer;

		private System.Windows.Forms.Label label22;

		private System.Windows.Forms.CheckBox checkBoxTylkoKhZeZgoda;

		private GroupBox groupBoxDokPai;

		private System.Windows.Forms.CheckBox checkBoxWysylajPaiExcel;

		private System.Windows.Forms.CheckBox checkBoxWysylajPaiXml;

		private System.Windows.Forms.Label label1;

		private System.Windows.Forms.CheckBox checkBoxWysylajPaiPdf;

		private System.Windows.Forms.Label label6;

		private System.Windows.Forms.CheckBox checkBoxWysylajPai;

		private System.Windows.Forms.ComboBox comboBoxWysylajPaiWzorzec;

		private GroupBox groupBoxDokFs;

		private System.Windows.Forms.CheckBox checkBoxWysylajFsExcel;

		private System.Windows.Forms.CheckBox checkBoxWysylajFsXml;

		private System.Windows.Forms.Label label25;

		private System.Windows.Forms.CheckBox checkBoxWysylajFsPdf;

		private System.Windows.Forms.Label label4;

		private System.Windows.Forms.CheckBox checkBoxWysylajFs;

		private System.Windows.Forms.ComboBox comboBoxWysylajFsWzorzec;

		private TabPage tabPage2;

		private RichTextBox richTextBoxSzablonMainTresc;

		private System.Windows.Forms.Label labelZnacznikBody2;

		private System.Windows.Forms.Label labelZnacznikBody1;

		private System.Windows.Forms.Label label26;

		private GroupBox groupBoxSzablonTytul;

		private System.Windows.Forms.Label labelZnacznikTytul2;

		private System.Windows.Forms.Label labelZnacznikTytul1;

		private System.Windows.Forms.Label label8;

		private System.Windows.Forms.TextBox textBoxSzablonMailTytul;

		private System.Windows.Forms.Label labelZnacznikBody4;

		private System.Windows.Forms.Label labelZnacznikBody3;

		private System.Windows.Forms.Label labelZnacznikTytul3;

		private System.Windows.Forms.Label labelKatalogLogow;

		private GroupBox groupBoxAntySpam;

		private System.Windows.Forms.Label label32;

		private NumericUpDown numericUpDownAntySpamPauzaCzasPrzerwy;

		private System.Windows.Forms.Label label31;

		private System.Windows.Forms.Label label30;

		private System.Windows.Forms.Label label29;

		private NumericUpDown numericUpDownAntySpamPauzaPoWyslaniu;

		private System.Windows.Forms.Label label28;

		private System.Windows.Forms.CheckBox checkBoxAntySpamPauza;

		private System.Windows.Forms.Label label27;

		private System.Windows.Forms.Label label14;

		private NumericUpDown numericUpDownAntySpamPauzaCo1MailDo;

		private System.Windows.Forms.Label label15;

		private System.Windows.Forms.Label label12;

		private NumericUpDown numericUpDownAnytSpamPauzaCo1MailOd;

		private System.Windows.Forms.Label label9;

		private System.Windows.Forms.CheckBox checkBoxAntySpamCo1Mail;

		private System.Windows.Forms.Label labelZnacznikBody5;

		private System.Windows.Forms.Label labelZnacznikTytul5;

		private RadioButton radioButtonOkresWczoraj;

		private System.Windows.Forms.CheckBox checkBoxOkresPomijajDzienDzisiejszy;

		private TabControl tabControl2;

		private TabPage tabPage3;

		private TabPage tabPage6;

		private WebBrowser webBrowser1;

		/// <summary>
		/// Starts a run over documents the user picks by hand: a warehouse dialog first, then
		/// Subiekt's own document list with multi-selection. A second run is refused while the
		/// worker is busy, whereas the other handler cancels instead.
		/// </summary>
		private void buttonEksportujRecznie_Click(object sender, EventArgs e)
		{
			if (backgroundWorker1.IsBusy)
			{
				MessageBox.Show("Aktualny eksport jeszcze się nie zakończył, należy zaczekać do jego zakończenia", "Eksport nadal trwa", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			try
			{
				// Must come before the checks below, which read uiSettings rather than the
				// controls.
				UI_ZapiszUstawienia();
				bool ustawieniaPoprawne = true;
				// At least one of the FS or PAI document types has to be selected; the warehouse
				// is not checked here because the dialog below supplies it.
				if (!uiSettings.WysylajFs && !uiSettings.WysylajPai)
				{
					ustawieniaPoprawne = false;
					if (sender != null)
					{
						MessageBox.Show("Przejdź do zakładki \"Wybrane dokumenty\" i wybierz przynamniej jeden typ dokumentu, który ma być wysyłany.", "Nie wybrano żadnego typu dokumentu", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
					else
					{
						DodajLog(new WiadomoscLoga("Nie wybrano żadnego typu dokumentu do wysyłki", ERodzajInfo.Blad), zapiszOdRazuPlik: false);
					}
				}
				if (ustawieniaPoprawne)
				{
					listViewLogi.Items.Clear();
					// The connection is captured on the UI thread before the worker is started.
					subConn = sub.Baza.Polaczenie;
					Magazyn magazyn = null;
					// A failure while choosing the warehouse is reported, leaves magazyn null, and
					// so ends the method without starting anything.
					try
					{
						using (FormWyborMagazynu formWyborMagazynu = new FormWyborMagazynu(magazyny))
						{
							// Any result other than OK leaves magazyn null; the method then
							// returns without a message.
							if (formWyborMagazynu.ShowDialog() == DialogResult.OK)
							{
								magazyn = formWyborMagazynu.wybrany;
							}
						}
					}
					catch (Exception ex)
					{
						MessageBox.Show("Błąd podczas wybierania magazynu:\n\n" + ex.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					if (magazyn != null)
					{
						// The chosen warehouse is set on the session first so the document list
						// below is opened for that warehouse.
						sub.MagazynId = magazyn.Id;
						SuDokumentyLista suDokumentyLista = sub.SuDokumentyManager.Wybierz();
						// The list shows all document types; its period filter is set to seven
						// days and then to the month containing the current date, and several
						// documents may be marked.
						suDokumentyLista.FiltrTypOpcje = FiltrSuDokumentOpcjeEnum.gtaFiltrSuDokumentOpcjeWszystkie;
						suDokumentyLista.FiltrOkres = FiltrOkresEnum.gtaFiltrOkres7dni;
						suDokumentyLista.FiltrOkresUstawDowolnyMiesiac(DateTime.Now);
						suDokumentyLista.MultiSelekcja = true;
						// The form is minimized while the Subiekt list is shown and restored
						// afterwards; the notify and minimize flags are reset so the restore is
						// not treated as a return from the tray.
						base.WindowState = FormWindowState.Minimized;
						suDokumentyLista.Wyswietl();
						ZakonczonoPowrotZNotify = false;
						Zminimalizowano = false;
						base.WindowState = FormWindowState.Normal;
						// ZaznaczoneId is read once for the count and again for the loop; each
						// element is converted with Convert.ToInt32, so a boxed 42 becomes 42 in
						// the list.
						if (suDokumentyLista.ZaznaczoneId().LiczbaElementow > 0)
						{
							idDokWybranychRecznie = new List<int>();
							foreach (object item in suDokumentyLista.ZaznaczoneId())
							{
								idDokWybranychRecznie.Add(Convert.ToInt32(item));
							}
							// Only a non-empty selection starts the worker; with none marked the
							// user only gets a message.
							backgroundWorker1.RunWorkerAsync();
							ZmienStanUI(false);
						}
						else
						{
							MessageBox.Show("Nie wybrano żadnego dokumentu do wysyłki", "Nie wybrano dokumentów");
						}
					}
				}
			}
			catch (Exception ex2)
			{
				// Any other failure is shown in a dialog for a click, or written to the log (not
				// flushed to file at once) when sender is null.
				if (sender != null)
				{
					MessageBox.Show(ex2.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				else
				{
					DodajLog(new WiadomoscLoga("Błąd: " + ex2.Message, ERodzajInfo.Blad), zapiszOdRazuPlik: false);
				}
			}
		}

		/// <summary>
		/// Starts a run over the configured selection, or, if a run is already going, asks the
		/// worker to stop. BackgroundWorker cancellation is cooperative, so CancelAsync only raises
		/// CancellationPending, and Zatrzymano records that the user stopped the run.
		/// </summary>
		private void buttonEksportuj_Click(object sender, EventArgs e)
		{
			if (backgroundWorker1.IsBusy)
			{
				backgroundWorker1.CancelAsync();
				Zatrzymano = true;
				return;
			}
			try
			{
				UI_ZapiszUstawienia();
				bool ustawieniaPoprawne = true;
				// The two checks are independent: with no document type and no warehouse selected,
				// a click shows both messages in turn and nothing is started.
				if (!uiSettings.WysylajFs && !uiSettings.WysylajPai)
				{
					ustawieniaPoprawne = false;
					if (sender != null)
					{
						MessageBox.Show("Przejdź do zakładki \"Wybrane dokumenty\" i wybierz przynamniej jeden typ dokumentu, który ma być wysyłany.", "Nie wybrano żadnego typu dokumentu", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
					else
					{
						// Unlike the manual handler, log entries here ask for the log file to be
						// written straight away.
						DodajLog(new WiadomoscLoga("Nie wybrano żadnego typu dokumentu do wysyłki", ERodzajInfo.Blad), zapiszOdRazuPlik: true);
					}
				}
				// This run takes its warehouses from uiSettings.EksportujMagazyny, so an empty
				// list blocks it.
				if (uiSettings.EksportujMagazyny.Count == 0)
				{
					ustawieniaPoprawne = false;
					if (sender != null)
					{
						MessageBox.Show("Przejdź do zakładki \"Wybrane dokumenty\" i wybierz magazyn, z którego mają być wysyłane dokumenty.", "Nie wybrano magazynu", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
					else
					{
						DodajLog(new WiadomoscLoga("Nie wybrano żadnego magazynu z którego mają być wysyłane dokumenty", ERodzajInfo.Blad), zapiszOdRazuPlik: true);
					}
				}
				if (ustawieniaPoprawne)
				{
					listViewLogi.Items.Clear();
					subConn = sub.Baza.Polaczenie;
					DodajLog(new WiadomoscLoga("Sprawdzanie statusu licencji", ERodzajInfo.Sukces), zapiszOdRazuPlik: true);
					// The licence is checked on every run. A failure does not stop the run; it
					// switches to demo mode, shows the buy link and warns the user (or logs when
					// sender is null). A valid licence clears demo mode again.
					if (!UstawieniaGlobalne.CzyWaznaLicencja(nip))
					{
						demo = true;
						linkLabelKup.Visible = true;
						if (sender != null)
						{
							MessageBox.Show("Nie udało się pobrać danych licencji. Być może w trakcie działania programu licencja właśnie wygasła lub nastąpił problem z połączeniem internetowym / serwerem licencji.\n\nProgram przechodzi w tryb demo. Jeżeli posiadasz aktywną licencję, uruchom program ponownie i sprawdź status licencji.", "Błąd pobrania licencji", MessageBoxButtons.OK, MessageBoxIcon.Hand);
						}
						else
						{
							DodajLog(new WiadomoscLoga("Błąd pobierania licencji. Program przechodzi w tryb demonstracyjny.", ERodzajInfo.Blad), zapiszOdRazuPlik: true);
						}
					}
					else
					{
						demo = false;
						linkLabelKup.Visible = false;
					}
					// An empty list replaces any ids left over from an earlier manual run.
					idDokWybranychRecznie = new List<int>();
					// Here the controls are locked before the worker starts, the reverse of the
					// order used in the manual handler.
					ZmienStanUI(stan: false);
					backgroundWorker1.RunWorkerAsync();
				}
			}
			catch (Exception ex)
			{
				// Errors from validation, the licence call or starting the worker land here and
				// are shown or logged, depending on sender.
				if (sender != null)
				{
					MessageBox.Show(ex.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				else
				{
					DodajLog(new WiadomoscLoga("Błąd: " + ex.Message, ERodzajInfo.Blad), zapiszOdRazuPlik: true);
				}
			}
		}
	}
}
