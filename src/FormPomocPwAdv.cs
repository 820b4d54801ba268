/*
 * Okno pomocy do opcji pomijania wcześniej wysłanych dokumentów: czego ta opcja wymaga w Subiekcie GT
 * (rozszerzenia InsERT PLUS i pola własnego typu Data, w którym program zapisuje datę wysyłki).
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace zensatia
{
	/// <summary>
	/// A read-only help dialog; its one button is both AcceptButton and CancelButton, so Enter,
	/// Escape and a click all close it with OK.
	/// </summary>
	public class FormPomocPwAdv : Form
	{
		private IContainer components;

		private Label label1;

		private TextBox textBoxPomoc;

		private Button buttonZamknij;

		public FormPomocPwAdv()
		{
			InitializeComponent();
		}

		private void buttonZamknij_Click(object sender, EventArgs e)
		{
			// Set explicitly so the dialog result is OK whatever way this button is triggered.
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
			textBoxPomoc = new TextBox();
			buttonZamknij = new Button();
			SuspendLayout();
			label1.Dock = DockStyle.Top;
			label1.Font = new Font("Calibri", 18f, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
			label1.ForeColor = Color.DarkBlue;
			label1.Location = new Point(0, 0);
			label1.Name = "label1";
			label1.Size = new Size(484, 46);
			label1.TabIndex = 0;
			label1.Text = "POMIJANIE WYSŁANYCH DOKUMENTÓW";
			label1.TextAlign = ContentAlignment.MiddleCenter;
			textBoxPomoc.BackColor = Color.White;
			textBoxPomoc.BorderStyle = BorderStyle.None;
			textBoxPomoc.Font = new Font("Calibri", 11.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
			textBoxPomoc.Location = new Point(12, 52);
			textBoxPomoc.Multiline = true;
			textBoxPomoc.Name = "textBoxPomoc";
			textBoxPomoc.ReadOnly = true;
			textBoxPomoc.ScrollBars = ScrollBars.Vertical;
			textBoxPomoc.Size = new Size(460, 290);
			textBoxPomoc.TabIndex = 1;
			textBoxPomoc.TabStop = false;
			textBoxPomoc.Text = "Po zaznaczeniu opcji \"Pomijaj wcześniej wysłane\" program po każdej udanej wysyłce zapisuje w dokumencie datę wysyłki, a przy następnych wysyłkach pomija dokumenty, które mają już wpisaną tę datę (w logach pojawia się wtedy ostrzeżenie \"Dokument wcześniej wysyłany\").\r\n\r\n" +
				"Do działania tej opcji potrzebne są:\r\n\r\n" +
				"1. Którekolwiek rozszerzenie InsERT PLUS do Subiekta GT (niebieski, czerwony lub zielony PLUS). Bez rozszerzenia nie można zaznaczyć tej opcji.\r\n\r\n" +
				"2. Pole własne o nazwie \"A_DataWysylki\", typu \"Data\", dodane w Subiekcie GT do każdego wysyłanego typu dokumentu (czyli np. Faktura sprzedaży, Paragon imienny). Jeżeli typ dokumentu nie ma takiego pola, program nie zapisze daty wysyłki i zgłosi to w logach.";
			buttonZamknij.BackColor = Color.DarkGreen;
			buttonZamknij.DialogResult = DialogResult.OK;
			buttonZamknij.FlatAppearance.BorderSize = 0;
			buttonZamknij.FlatStyle = FlatStyle.Flat;
			buttonZamknij.Font = new Font("Calibri", 14.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
			buttonZamknij.ForeColor = Color.White;
			buttonZamknij.Location = new Point(180, 352);
			buttonZamknij.Name = "buttonZamknij";
			buttonZamknij.Size = new Size(124, 38);
			buttonZamknij.TabIndex = 2;
			buttonZamknij.Text = "Zamknij";
			buttonZamknij.UseVisualStyleBackColor = false;
			buttonZamknij.Click += buttonZamknij_Click;
			AcceptButton = buttonZamknij;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.White;
			CancelButton = buttonZamknij;
			ClientSize = new Size(484, 402);
			Controls.Add(buttonZamknij);
			Controls.Add(textBoxPomoc);
			Controls.Add(label1);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			Name = "FormPomocPwAdv";
			StartPosition = FormStartPosition.CenterParent;
			Text = "Pomoc - pomijanie wcześniej wysłanych dokumentów";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
