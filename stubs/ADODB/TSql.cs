/*
 * STAND-IN for the ADODB COM library (Microsoft ActiveX Data Objects), over SQLite.
 * The few rewrites that let the T-SQL of the project's queries run on SQLite unchanged in the callers.
 * No general T-SQL translation: SQLite already takes [name] quoting; what differs is rewritten here.
 * Dates are stored as text 'yyyy-MM-dd HH:mm:ss' (as Microsoft.Data.Sqlite writes a DateTime), so
 * they compare as text.
 */
using System.Text.RegularExpressions;

namespace ADODB
{
    internal static class TSql
    {
        // '20261218 23:59:59' (niezależny od języka zapis daty SQL Servera) -> '2026-12-18 23:59:59'
        private static readonly Regex DataBezKresek = new Regex(@"'(\d{4})(\d{2})(\d{2})( \d{2}:\d{2}:\d{2})'");

        // sys.columns WHERE object_id = OBJECT_ID('tabela') -> kolumny pliku: pragma_table_info('tabela')
        private static readonly Regex KolumnyTabeli = new Regex(
            @"sys\.columns\s+WHERE\s+object_id\s*=\s*OBJECT_ID\s*\(\s*'(?:dbo\.)?(\w+)'\s*\)", RegexOptions.IgnoreCase);

        internal static string NaSQLite(string sql)
        {
            sql = KolumnyTabeli.Replace(sql, "pragma_table_info('$1') WHERE 1 = 1");
            return DataBezKresek.Replace(sql, "'$1-$2-$3$4'");
        }
    }
}
