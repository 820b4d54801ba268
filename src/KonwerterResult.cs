/*
 * A small data holder that carries a spreadsheet result.
 */
using OfficeOpenXml;

namespace zensatia
{
	public class KonwerterResult
	{
		public ExcelPackage Excel { get; set; }

		public int Rows { get; set; }

		public int Columns { get; set; }
	}
}
