/*
 * A modal dialog lists warehouses by symbol and hands the choice back through a public field
 * together with the dialog result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace zensatia
{
	public class FormWyborMagazynu : Form
	{
		private List<Magazyn> magazyny;

		/// <summary>
		/// Filled only by the OK handler; read it only after ShowDialog returns OK, since after
		/// Anuluj it keeps whatever value it had.
		/// </summary>
		public Magazyn wybrany;

		private IContainer components;

		private Label label1;

		/// <summary>
		/// DropDownList style lets the user pick only a listed warehouse, never type one.
		/// </summary>
		public ComboBox comboBoxMagazyny;

		private Button buttonOK;

		private Button buttonAnuluj;

		public FormWyborMagazynu(List<Magazyn> magazyny)
		{
			// Controls are created first, so the combo box exists before the list is bound.
			InitializeComponent();
			this.magazyny = magazyny;
			// The list is bound directly, so SelectedItem is a Magazyn, and the combo box shows
			// each item's Symbol.
			comboBoxMagazyny.DataSource = magazyny;
			comboBoxMagazyny.DisplayMember = "Symbol";
		}

		private void buttonAnuluj_Click(object sender, EventArgs e)
		{
			// Cancel and Escape both end with Abort, not Cancel, and leave wybrany unset.
			base.DialogResult = DialogResult.Abort;
			Close();
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// The as-cast yields null when nothing is selected, for example when the list is
			// empty.
			wybrany = comboBoxMagazyny.SelectedItem as Magazyn;
			// OK is returned even when wybrany is null, so the caller has to check both.
			base.DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Releases designer components, then the base form disposes its controls.
		/// </summary>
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
			comboBoxMagazyny = new ComboBox();
			buttonOK = new Button();
			buttonAnuluj = new Button();
			SuspendLayout();
			label1.Dock = DockStyle.Top;
			label1.Font = new Font("Calibri", 18f, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
			label1.ForeColor = Color.DarkBlue;
			label1.Location = new Point(0, 0);
			label1.Name = "label1";
			label1.Size = new Size(379, 46);
			label1.TabIndex = 2;
			label1.Text = "WYBIERZ MAGAZYN";
			label1.TextAlign = ContentAlignment.MiddleCenter;
			comboBoxMagazyny.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxMagazyny.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
			comboBoxMagazyny.FormattingEnabled = true;
			comboBoxMagazyny.Location = new Point(68, 49);
			comboBoxMagazyny.Name = "comboBoxMagazyny";
			comboBoxMagazyny.Size = new Size(254, 27);
			comboBoxMagazyny.TabIndex = 3;
			buttonOK.BackColor = Color.DarkGreen;
			buttonOK.FlatAppearance.BorderSize = 0;
			buttonOK.FlatStyle = FlatStyle.Flat;
			buttonOK.Font = new Font("Calibri", 14.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
			buttonOK.ForeColor = Color.White;
			buttonOK.Location = new Point(68, 82);
			buttonOK.Name = "buttonOK";
			buttonOK.Size = new Size(124, 38);
			buttonOK.TabIndex = 4;
			buttonOK.Text = "OK";
			buttonOK.UseVisualStyleBackColor = false;
			buttonOK.Click += buttonOK_Click;
			buttonAnuluj.BackColor = Color.DarkRed;
			buttonAnuluj.DialogResult = DialogResult.Cancel;
			buttonAnuluj.FlatAppearance.BorderSize = 0;
			buttonAnuluj.FlatStyle = FlatStyle.Flat;
			buttonAnuluj.Font = new Font("Calibri", 14.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
			buttonAnuluj.ForeColor = Color.White;
			buttonAnuluj.Location = new Point(198, 82);
			buttonAnuluj.Name = "buttonAnuluj";
			buttonAnuluj.Size = new Size(124, 38);
			buttonAnuluj.TabIndex = 5;
			buttonAnuluj.Text = "Anuluj";
			buttonAnuluj.UseVisualStyleBackColor = false;
			buttonAnuluj.Click += buttonAnuluj_Click;
			AcceptButton = buttonOK;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = buttonAnuluj;
			ClientSize = new Size(379, 146);
			Controls.Add(buttonAnuluj);
			Controls.Add(buttonOK);
			Controls.Add(comboBoxMagazyny);
			Controls.Add(label1);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			Name = "FormWyborMagazynu";
			StartPosition = FormStartPosition.CenterParent;
			Text = "Wybierz magazyn Subiekta";
			ResumeLayout(false);
		}
	}
}
