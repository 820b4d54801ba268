/*
 * Holds the wizard's shared static state and two predicates that match a template by exact name
 * against the configured settings.
 */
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
}
