/*
 * Static helpers clean file names and parse dates, turning bad input into underscores or null.
 */
using System;
using System.IO;
using System.Linq;

namespace zensatia
{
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
}
