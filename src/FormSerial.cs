/*
 * Okno licencji starszej wersji programu: NIP i klucz. Wpisanie "demo" w oba pola uruchamia wersję
 * demonstracyjną; inne dane są sprawdzane na serwerze licencji, a gdy licencji nie ma, program
 * również działa jako demo. Anulowanie kończy program (Program.cs).
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace zensatia
{
	public class FormSerial : Form
	{
		/// <summary>
		/// Set on OK: true for the demo entry or when CzyWaznaLicencja returns false.
		/// </summary>
		public bool demo;

		/// <summary>
		/// The trimmed NIP as entered, or "demo" for the demo entry.
		/// </summary>
		public string nip;

		private IContainer components;

		private Label label1;

		private Label labelNip;

		public TextBox textBoxNip;

		private Label labelKlucz;

		public TextBox textBoxKlucz;

		private Label labelInfo;

		private Button buttonOK;

		private Button buttonAnuluj;

		public FormSerial()
		{
			InitializeComponent();
		}

		private void buttonAnuluj_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			Close();
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			string podanyNip = textBoxNip.Text.Trim();
			string podanyKlucz = textBoxKlucz.Text.Trim();
			// Both trimmed fields must equal "demo" exactly: " demo " qualifies, while "Demo" goes
			// to the license check.
			if (podanyNip == "demo" && podanyKlucz == "demo")
			{
				demo = true;
				nip = "demo";
			}
			else
			{
				nip = podanyNip;
				// The key is stored in UstawieniaGlobalne before the check runs; the check itself
				// is given only the NIP.
				UstawieniaGlobalne.PodanyKlucz = podanyKlucz;
				Cursor = Cursors.WaitCursor;
				try
				{
					demo = !UstawieniaGlobalne.CzyWaznaLicencja(nip);
				}
				finally
				{
					// Restored even if the check throws; the exception then leaves the handler
					// with the dialog still open.
					Cursor = Cursors.Default;
				}
				if (demo)
				{
					MessageBox.Show("Nie znaleziono ważnej licencji dla podanego numeru NIP i klucza.\n\nProgram zostanie uruchomiony w wersji demo.", "Brak licencji", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
			// Both the demo and the licensed path end with OK; only Anuluj gives Cancel.
			base.DialogResult = DialogResult.OK;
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

		private void InitializeComponent()
		{
			label1 = new Label();
			labelNip = new Label();
			textBoxNip = new TextBox();
			labelKlucz = new Label();
			textBoxKlucz = new TextBox();
			labelInfo = new Label();
			buttonOK = new Button();
			buttonAnuluj = new Button();
			SuspendLayout();
			label1.Dock = DockStyle.Top;
			label1.Font = new Font("Calibri", 18f, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
			label1.ForeColor = Color.DarkBlue;
			label1.Location = new Point(0, 0);
			label1.Name = "label1";
			label1.Size = new Size(379, 46);
			label1.TabIndex = 0;
			label1.Text = "PODAJ DANE LICENCJI";
			label1.TextAlign = ContentAlignment.MiddleCenter;
			labelNip.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
			labelNip.Location = new Point(12, 52);
			labelNip.Name = "labelNip";
			labelNip.Size = new Size(56, 27);
			labelNip.TabIndex = 1;
			labelNip.Text = "NIP:";
			labelNip.TextAlign = ContentAlignment.MiddleRight;
			textBoxNip.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
			textBoxNip.Location = new Point(68, 52);
			textBoxNip.Name = "textBoxNip";
			textBoxNip.Size = new Size(254, 27);
			textBoxNip.TabIndex = 2;
			labelKlucz.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
			labelKlucz.Location = new Point(12, 85);
			labelKlucz.Name = "labelKlucz";
			labelKlucz.Size = new Size(56, 27);
			labelKlucz.TabIndex = 3;
			labelKlucz.Text = "Klucz:";
			labelKlucz.TextAlign = ContentAlignment.MiddleRight;
			textBoxKlucz.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
			textBoxKlucz.Location = new Point(68, 85);
			textBoxKlucz.Name = "textBoxKlucz";
			textBoxKlucz.Size = new Size(254, 27);
			textBoxKlucz.TabIndex = 4;
			labelInfo.Font = new Font("Calibri", 9.75f, FontStyle.Italic, GraphicsUnit.Point, (byte)238);
			labelInfo.Location = new Point(12, 118);
			labelInfo.Name = "labelInfo";
			labelInfo.Size = new Size(355, 34);
			labelInfo.TabIndex = 5;
			labelInfo.Text = "Aby skorzystać z wersji demonstracyjnej wpisz \"demo\" w pola NIP i Klucz.";
			labelInfo.TextAlign = ContentAlignment.MiddleCenter;
			buttonOK.BackColor = Color.DarkGreen;
			buttonOK.FlatAppearance.BorderSize = 0;
			buttonOK.FlatStyle = FlatStyle.Flat;
			buttonOK.Font = new Font("Calibri", 14.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
			buttonOK.ForeColor = Color.White;
			buttonOK.Location = new Point(68, 158);
			buttonOK.Name = "buttonOK";
			buttonOK.Size = new Size(124, 38);
			buttonOK.TabIndex = 6;
			buttonOK.Text = "OK";
			buttonOK.UseVisualStyleBackColor = false;
			buttonOK.Click += buttonOK_Click;
			buttonAnuluj.BackColor = Color.DarkRed;
			buttonAnuluj.DialogResult = DialogResult.Cancel;
			buttonAnuluj.FlatAppearance.BorderSize = 0;
			buttonAnuluj.FlatStyle = FlatStyle.Flat;
			buttonAnuluj.Font = new Font("Calibri", 14.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
			buttonAnuluj.ForeColor = Color.White;
			buttonAnuluj.Location = new Point(198, 158);
			buttonAnuluj.Name = "buttonAnuluj";
			buttonAnuluj.Size = new Size(124, 38);
			buttonAnuluj.TabIndex = 7;
			buttonAnuluj.Text = "Anuluj";
			buttonAnuluj.UseVisualStyleBackColor = false;
			buttonAnuluj.Click += buttonAnuluj_Click;
			AcceptButton = buttonOK;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = buttonAnuluj;
			ClientSize = new Size(379, 214);
			Controls.Add(buttonAnuluj);
			Controls.Add(buttonOK);
			Controls.Add(labelInfo);
			Controls.Add(textBoxKlucz);
			Controls.Add(labelKlucz);
			Controls.Add(textBoxNip);
			Controls.Add(labelNip);
			Controls.Add(label1);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			Name = "FormSerial";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Automatyczne wysyłanie dokumentów z Subiekta GT - licencja";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
