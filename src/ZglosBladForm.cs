/*
 * Zgłoszenie błędu do producenta ze starszej wersji programu (Wizrad, „ZGŁOŚ BŁĄD”): adres e-mail
 * nadawcy i treść trafiają na serwer producenta razem z danymi programu i NIP-em licencji. To samo
 * okno służy sugestiom (ZglosSugestieForm).
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using ApiNexoDodatki;
using erpLinker_EDI_XML;
using zensatia.Okna;

namespace zensatia
{
	/// <summary>
	/// Dialog that validates a reply address and a text, then sends both with the program data and
	/// NIP through ApiZenrilor.WyslijZgloszenie. The kind chosen at construction sets the titles
	/// and the label sent with the report.
	/// </summary>
	public class ZglosBladForm : Form
	{
		private ERodzajZgloszenia rodzaj;

		private string nip;

		private DaneProgramu program;

		private IContainer components;

		private Label label1;

		private Label labelOpis;

		private Label labelEmail;

		public TextBox textBoxEmail;

		private Label labelTresc;

		public TextBox textBoxTresc;

		private Button buttonWyslij;

		private Button buttonAnuluj;

		public ZglosBladForm(string nip, DaneProgramu program, string tresc)
			: this(nip, program, tresc, ERodzajZgloszenia.Blad)
		{
		}

		/// <summary>
		/// Protected so that a subclass can pick the kind, and any kind other than Blad gets the
		/// suggestion texts. A null nip or text becomes an empty string, so later code needs no
		/// null checks.
		/// </summary>
		protected ZglosBladForm(string nip, DaneProgramu program, string tresc, ERodzajZgloszenia rodzaj)
		{
			InitializeComponent();
			this.nip = nip ?? "";
			this.program = program;
			this.rodzaj = rodzaj;
			textBoxTresc.Text = tresc ?? "";
			if (rodzaj == ERodzajZgloszenia.Blad)
			{
				Text = "Zgłoś błąd";
				label1.Text = "ZGŁOŚ BŁĄD";
				labelOpis.Text = "Opisz, co się stało i w jakiej sytuacji (co kliknięto, jaki komunikat się pokazał). Pomocne są też logi (przycisk \"Kopiuj logi\").";
			}
			else
			{
				Text = "Wyślij sugestię";
				label1.Text = "WYŚLIJ SUGESTIĘ";
				labelOpis.Text = "Napisz, czego brakuje w programie albo co można w nim usprawnić.";
			}
		}

		private async void buttonWyslij_Click(object sender, EventArgs e)
		{
			string email = textBoxEmail.Text.Trim();
			string tresc = textBoxTresc.Text.Trim();
			// Exactly one address is accepted. Zero addresses or several both stop here, before
			// anything is sent.
			if (FunkcjeUI.PoliczAdresyEmail(email) != 1)
			{
				MessageBox.Show("Podaj jeden poprawny adres e-mail, na który możemy odpowiedzieć.", "Uzupełnij zgłoszenie", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			if (tresc.Length == 0)
			{
				MessageBox.Show("Wpisz treść zgłoszenia.", "Uzupełnij zgłoszenie", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			// Disabled during the send so that a second click cannot submit twice. It is enabled
			// again only on failure, because success closes the form.
			buttonWyslij.Enabled = false;
			try
			{
				string nazwaRodzaju = rodzaj == ERodzajZgloszenia.Blad ? "Błąd" : "Sugestia";
				// Task.Run keeps the network call off the UI thread. After the await the code
				// resumes on the UI thread, so MessageBox and Close run there.
				await Task.Run(() => ApiZenrilor.WyslijZgloszenie(program, nip, nazwaRodzaju, email, tresc));
				MessageBox.Show("Dziękujemy, zgłoszenie zostało wysłane.", "Wysłano", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				base.DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				buttonWyslij.Enabled = true;
				MessageBox.Show("Nie udało się wysłać zgłoszenia:\n\n" + ex.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void buttonAnuluj_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// buttonAnuluj is also the CancelButton, so Escape closes the form with
		/// DialogResult.Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			label1 = new Label();
			labelOpis = new Label();
			labelEmail = new Label();
			textBoxEmail = new TextBox();
			labelTresc = new Label();
			textBoxTresc = new TextBox();
			buttonWyslij = new Button();
			buttonAnuluj = new Button();
			SuspendLayout();
			label1.Dock = DockStyle.Top;
			label1.Font = new Font("Calibri", 18f, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
			label1.ForeColor = Color.DarkBlue;
			label1.Location = new Point(0, 0);
			label1.Name = "label1";
			label1.Size = new Size(464, 46);
			label1.TabIndex = 0;
			label1.TextAlign = ContentAlignment.MiddleCenter;
			labelOpis.Font = new Font("Calibri", 9.75f, FontStyle.Italic, GraphicsUnit.Point, (byte)238);
			labelOpis.Location = new Point(12, 46);
			labelOpis.Name = "labelOpis";
			labelOpis.Size = new Size(440, 34);
			labelOpis.TabIndex = 1;
			labelEmail.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
			labelEmail.Location = new Point(12, 84);
			labelEmail.Name = "labelEmail";
			labelEmail.Size = new Size(440, 20);
			labelEmail.TabIndex = 2;
			labelEmail.Text = "Twój adres e-mail:";
			textBoxEmail.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
			textBoxEmail.Location = new Point(12, 106);
			textBoxEmail.Name = "textBoxEmail";
			textBoxEmail.Size = new Size(440, 27);
			textBoxEmail.TabIndex = 3;
			labelTresc.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
			labelTresc.Location = new Point(12, 140);
			labelTresc.Name = "labelTresc";
			labelTresc.Size = new Size(440, 20);
			labelTresc.TabIndex = 4;
			labelTresc.Text = "Treść:";
			textBoxTresc.Font = new Font("Calibri", 11.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
			textBoxTresc.Location = new Point(12, 162);
			textBoxTresc.Multiline = true;
			textBoxTresc.Name = "textBoxTresc";
			textBoxTresc.ScrollBars = ScrollBars.Vertical;
			textBoxTresc.Size = new Size(440, 180);
			textBoxTresc.TabIndex = 5;
			buttonWyslij.BackColor = Color.DarkGreen;
			buttonWyslij.FlatAppearance.BorderSize = 0;
			buttonWyslij.FlatStyle = FlatStyle.Flat;
			buttonWyslij.Font = new Font("Calibri", 14.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
			buttonWyslij.ForeColor = Color.White;
			buttonWyslij.Location = new Point(108, 352);
			buttonWyslij.Name = "buttonWyslij";
			buttonWyslij.Size = new Size(124, 38);
			buttonWyslij.TabIndex = 6;
			buttonWyslij.Text = "Wyślij";
			buttonWyslij.UseVisualStyleBackColor = false;
			buttonWyslij.Click += buttonWyslij_Click;
			buttonAnuluj.BackColor = Color.DarkRed;
			buttonAnuluj.DialogResult = DialogResult.Cancel;
			buttonAnuluj.FlatAppearance.BorderSize = 0;
			buttonAnuluj.FlatStyle = FlatStyle.Flat;
			buttonAnuluj.Font = new Font("Calibri", 14.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
			buttonAnuluj.ForeColor = Color.White;
			buttonAnuluj.Location = new Point(238, 352);
			buttonAnuluj.Name = "buttonAnuluj";
			buttonAnuluj.Size = new Size(124, 38);
			buttonAnuluj.TabIndex = 7;
			buttonAnuluj.Text = "Anuluj";
			buttonAnuluj.UseVisualStyleBackColor = false;
			buttonAnuluj.Click += buttonAnuluj_Click;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = buttonAnuluj;
			ClientSize = new Size(464, 402);
			Controls.Add(buttonAnuluj);
			Controls.Add(buttonWyslij);
			Controls.Add(textBoxTresc);
			Controls.Add(labelTresc);
			Controls.Add(textBoxEmail);
			Controls.Add(labelEmail);
			Controls.Add(labelOpis);
			Controls.Add(label1);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			Name = "ZglosBladForm";
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
