/*
 * Holds the wizard's shared static state and two predicates that match a template by exact name
 * against the configured settings. A modal dialog lists warehouses by symbol and hands the choice
 * back through a public field together with the dialog result. Static helpers clean file names and
 * parse dates, turning bad input into underscores or null. Small data holders carry users,
 * document categories and spreadsheet results. An address type copies EDI address data, keeps the
 * tax ID as its symbol, and converts back to EDI data or to a system address.
 */
using ADODB;
using ApiNexoDodatki;
using zenrilor;
using zenrilor.PreEncjeERP;
using ZenleZa;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace zensatia
{
	public partial class Wizrad : Form
	{
		/// <summary>
		/// A single connection object is created once and shared by every Wizrad instance.
		/// </summary>
		private static ADODB.Connection subConn = new ADODB.ConnectionClass();

		private static bool Zminimalizowano = false;

		private static bool ZakonczonoPowrotZNotify = true;

		private static string opisPrac = "";

		private static int SekundUplynelo = 0;

		private static bool Zatrzymano = false;

		private bool CzyWzorzecFs(WzorzecInfo x)
		{
			// Matches by exact, case-sensitive equality with the configured template name.
			return x.Nazwa == uiSettings.WysylajFsWzorzec;
		}

		private bool CzyWzorzecPai(WzorzecInfo x)
		{
			return x.Nazwa == uiSettings.WysylajPaiWzorzec;
		}
	}
	public class FormWyborMagazynu : Form
	{
		private List<Magazyn> magazyny;

		public Magazyn wybrany;

		private IContainer components;

		private Label label1;

		public ComboBox comboBoxMagazyny;

		private Button buttonOK;

		private Button buttonAnuluj;

		public FormWyborMagazynu(List<Magazyn> magazyny)
		{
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
	public static class Funkcje
	{
		public static string CzyscDlaNazwyPliku(string filename)
		{
			// Every invalid character becomes one underscore, so "a:b/c" gives "a_b_c". Input that
			// is null throws.
			return string.Join("_", filename.Split(Path.GetInvalidFileNameChars()));
		}

		public static bool ZawieraNiepoprawneZnakiPliku(string nazwaPliku)
		{
			char[] illegalChars = Path.GetInvalidFileNameChars();
			// Returns true as soon as any character is in the invalid set.
			if (nazwaPliku.Any((char x) => illegalChars.Contains(x)))
			{
				return true;
			}
			return false;
		}

		public static DateTime? PobierzDate(string input)
		{
			DateTime? result;
			if (!string.IsNullOrWhiteSpace(input))
			{
				try
				{
					// Parsing uses the current culture, and any failure returns null instead of
					// throwing.
					result = DateTime.Parse(input);
				}
				catch
				{
					result = null;
				}
			}
			else
			{
				result = null;
			}
			return result;
		}
	}
	public class InsUzytkownik
	{
		public int Id { get; set; }

		public string Login { get; set; }

		public string Imie { get; set; }

		public string Nazwisko { get; set; }

		/// <summary>
		/// Surname comes first: Nazwisko "B" and Imie "A" give "B A".
		/// </summary>
		public string Nazwa => Nazwisko + " " + Imie;

		public string Haslo { get; set; }
	}
	public class KategoriaDokumentu
	{
		public int ID { get; set; }

		public string Nazwa { get; set; }

		// Pozycja „(wszystkie)” listy kategorii (ZapytaniaSqlService.Pobierzkategorie)
		public bool CzyWszystkie => ID == -2;

		public KategoriaDokumentu()
		{
			// An ID of -1 marks that no category is chosen.
			ID = -1;
			Nazwa = "";
		}

		public KategoriaDokumentu(int id, string nazwa)
		{
			ID = id;
			Nazwa = nazwa;
		}
	}
	public class KonwerterResult
	{
		public ExcelPackage Excel { get; set; }

		public int Rows { get; set; }

		public int Columns { get; set; }
	}
	public class AddressDataExt : erpLinker_EDI_XML.AddressData
	{
		public string Symbol { get; set; }

		public AddressDataExt()
		{
		}

		public AddressDataExt(erpLinker_EDI_XML.AddressData addressData)
		{
			base.City = addressData.City;
			base.CompanyName = addressData.CompanyName;
			base.Country = addressData.Country;
			base.Email = addressData.Email;
			base.FirstName = addressData.FirstName;
			base.LastName = addressData.LastName;
			base.Phone = addressData.Phone;
			base.PostCode = addressData.PostCode;
			base.Region = addressData.Region;
			base.Street = addressData.Street;
			base.StreetNumber = addressData.StreetNumber;
			// The tax ID also serves as the symbol.
			Symbol = addressData.TaxID;
			base.TaxID = addressData.TaxID;
		}

		public erpLinker_EDI_XML.AddressData GetAsAddressData()
		{
			// Symbol is not part of the copy, so it is lost.
			return new erpLinker_EDI_XML.AddressData
			{
				City = base.City,
				CompanyName = base.CompanyName,
				Country = base.Country,
				Email = base.Email,
				FirstName = base.FirstName,
				LastName = base.LastName,
				Phone = base.Phone,
				PostCode = base.PostCode,
				Region = base.Region,
				Street = base.Street,
				StreetNumber = base.StreetNumber,
				TaxID = base.TaxID
			};
		}

		public PreAdres GetAsPreAdres()
		{
			PreAdres preAdres = new PreAdres
			{
				Kod = base.PostCode,
				Miasto = base.City,
				Panstwo = base.Country,
				Telefon = base.Phone,
				Ulica = base.Street
			};
			if (!string.IsNullOrWhiteSpace(base.CompanyName))
			{
				preAdres.Nazwa = base.CompanyName;
			}
			else
			{
				// With FirstName "A" and LastName null, the result is "A".
				preAdres.Nazwa = (base.FirstName + " " + base.LastName)?.Trim();
			}
			if (!string.IsNullOrWhiteSpace(base.StreetNumber))
			{
				// The number is joined with a space. When Street is null, the result is " 12".
				preAdres.Ulica = preAdres.Ulica + " " + base.StreetNumber;
			}
			return preAdres;
		}
	}
}
