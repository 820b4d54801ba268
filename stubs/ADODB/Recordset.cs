/*
 * STAND-IN for the ADODB COM library (Microsoft ActiveX Data Objects), over SQLite.
 * Recordset.Open runs the query (T-SQL as Subiekt GT's SQL Server takes it, see TSql.cs) on the
 * company's SQLite file and reads all rows at once, as a client-side cursor does. Field.Value is typed
 * from the declared column type as ADO gives it: int -> Int32, bit -> Boolean, money/decimal -> Decimal,
 * datetime -> DateTime, varchar -> String, NULL -> DBNull.Value.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace ADODB
{
    public class Recordset
    {
        private List<string> nazwy;     // nazwy kolumn wyniku; null, gdy Recordset jest zamknięty
        private List<object[]> wiersze;
        private int biezacy;

        public Recordset()
        {
            Fields = new Fields(this);
        }

        /// <summary>
        /// This stub stores the value but never reads it, and Open always fetches every row. In ADO
        /// the location chooses between a server-side and a client-side cursor.
        /// </summary>
        public CursorLocationEnum CursorLocation { get; set; } = CursorLocationEnum.adUseServer;

        public Fields Fields { get; }

        public bool EOF
        {
            get
            {
                SprawdzOtwarty();
                return biezacy >= wiersze.Count;
            }
        }

        /// <summary>
        /// This stub ignores CursorType, LockType and Options. It accepts only a SQL string with a
        /// Connection object and rejects anything else with error 3001, while ADO also takes a
        /// connection string as ActiveConnection and a Command as Source.
        /// </summary>
        public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType = CursorTypeEnum.adOpenUnspecified,
            LockTypeEnum LockType = LockTypeEnum.adLockUnspecified, int Options = -1)
        {
            if (nazwy != null) throw Bledy.Ado(3705, "Operation is not allowed when the object is open.");
            Connection polaczenie = ActiveConnection as Connection;
            if (!(Source is string sql) || polaczenie == null)
                throw Bledy.Ado(3001, "Arguments are of the wrong type, are out of acceptable range, or are in conflict with one another.");
            if (polaczenie.Sqlite == null) throw Bledy.Ado(3704, "Operation is not allowed when the object is closed.");

            var kolumny = new List<string>();
            var dane = new List<object[]>();
            try
            {
                using (SqliteCommand polecenie = polaczenie.Sqlite.CreateCommand())
                {
                    polecenie.CommandText = TSql.NaSQLite(sql);
                    using (SqliteDataReader czytnik = polecenie.ExecuteReader())
                    {
                        for (int i = 0; i < czytnik.FieldCount; i++) kolumny.Add(czytnik.GetName(i));
                        while (czytnik.Read())
                        {
                            var wiersz = new object[czytnik.FieldCount];
                            for (int i = 0; i < wiersz.Length; i++) wiersz[i] = Wartosc(czytnik, i);
                            dane.Add(wiersz);
                        }
                    }
                }
            }
            catch (SqliteException ex)
            {
                throw Bledy.Dostawca(ex);
            }

            nazwy = kolumny;
            wiersze = dane;
            biezacy = 0;
        }

        public void MoveNext()
        {
            if (EOF) throw Bledy.Ado(3021, "Either BOF or EOF is True, or the current record has been deleted. Requested operation requires a current record.");
            biezacy++;
        }

        public void Close()
        {
            SprawdzOtwarty();
            nazwy = null;
            wiersze = null;
        }

        internal int IndeksKolumny(object indeks)
        {
            SprawdzOtwarty();
            int i = indeks is string nazwa
                ? nazwy.FindIndex(n => string.Equals(n, nazwa, StringComparison.OrdinalIgnoreCase))
                : (indeks is int || indeks is short || indeks is long ? Convert.ToInt32(indeks) : -1);
            if (i < 0 || i >= nazwy.Count)
                throw Bledy.Ado(3265, "Item cannot be found in the collection corresponding to the requested name or ordinal.");
            return i;
        }

        internal object Wartosc(int i)
        {
            if (EOF) throw Bledy.Ado(3021, "Either BOF or EOF is True, or the current record has been deleted. Requested operation requires a current record.");
            return wiersze[biezacy][i];
        }

        private void SprawdzOtwarty()
        {
            if (nazwy == null) throw Bledy.Ado(3704, "Operation is not allowed when the object is closed.");
        }

        // Typ .NET według zadeklarowanego typu kolumny (jak ADO dla SQL Servera); wyrażenie bez
        // zadeklarowanego typu (np. COUNT(*)) według typu wartości w SQLite.
        private static object Wartosc(SqliteDataReader czytnik, int i)
        {
            if (czytnik.IsDBNull(i)) return DBNull.Value;
            string typ = czytnik.GetDataTypeName(i);
            if (typ.IndexOf('(') >= 0) typ = typ.Substring(0, typ.IndexOf('('));
            switch (typ.Trim().ToLowerInvariant())
            {
                case "int":
                case "integer":
                    long liczba = czytnik.GetInt64(i);
                    return liczba >= int.MinValue && liczba <= int.MaxValue ? (object)(int)liczba : liczba;
                case "bigint":
                    return czytnik.GetInt64(i);
                case "smallint":
                    return czytnik.GetInt16(i);
                case "tinyint":
                    return czytnik.GetByte(i);
                case "bit":
                    return czytnik.GetBoolean(i);
                case "money":
                case "smallmoney":
                case "decimal":
                case "numeric":
                    return czytnik.GetDecimal(i);
                case "float":
                case "real":
                    return czytnik.GetDouble(i);
                case "datetime":
                case "smalldatetime":
                case "datetime2":
                case "date":
                    return czytnik.GetDateTime(i);
                case "blob":
                case "binary":
                case "varbinary":
                case "image":
                    return czytnik.GetFieldValue<byte[]>(i);
                default:
                    return czytnik.GetString(i);
            }
        }
    }

    public class RecordsetClass : Recordset
    {
    }

    public class Fields
    {
        private readonly Recordset recordset;

        internal Fields(Recordset recordset)
        {
            this.recordset = recordset;
        }

        // Jak w ADO: pole po nazwie (bez względu na wielkość liter) albo po numerze od 0.
        public Field this[object Index] => new Field(recordset, recordset.IndeksKolumny(Index));
    }

    public class Field
    {
        private readonly Recordset recordset;
        private readonly int indeks;

        internal Field(Recordset recordset, int indeks)
        {
            this.recordset = recordset;
            this.indeks = indeks;
        }

        /// <summary>
        /// Read-only in this stub, whereas in ADO Field.Value can also be assigned.
        /// </summary>
        public object Value => recordset.Wartosc(indeks);
    }
}
