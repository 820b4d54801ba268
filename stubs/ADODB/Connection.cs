/*
 * STAND-IN for the ADODB COM library (Microsoft ActiveX Data Objects), over SQLite.
 * Subiekt GT keeps a company in an MS SQL database; here a company is one SQLite file, and
 * Connection opens it: ConnectionString "Data Source=<plik .sqlite>". Recordset runs the queries.
 * Plain classes instead of COM interfaces, so that both `new Connection()` and `new ConnectionClass()` compile.
 */
using System.Runtime.InteropServices;
using Microsoft.Data.Sqlite;

namespace ADODB
{
    public class Connection
    {
        // Otwarte połączenie z plikiem podmiotu; null, gdy Connection jest zamknięte.
        internal SqliteConnection Sqlite;

        public string ConnectionString { get; set; } = "";

        public void Open(string ConnectionString = "", string UserID = "", string Password = "", int Options = -1)
        {
            if (Sqlite != null) throw Bledy.Ado(3705, "Operation is not allowed when the object is open.");
            if (!string.IsNullOrEmpty(ConnectionString)) this.ConnectionString = ConnectionString;

            // Bez puli połączeń: po Close plik podmiotu nie zostaje otwarty w tle.
            var budowniczy = new SqliteConnectionStringBuilder(this.ConnectionString) { Pooling = false };
            var polaczenie = new SqliteConnection(budowniczy.ToString());
            try
            {
                polaczenie.Open();
            }
            catch (SqliteException ex)
            {
                polaczenie.Dispose();
                throw Bledy.Dostawca(ex);
            }
            Sqlite = polaczenie;
        }

        public void Close()
        {
            if (Sqlite == null) throw Bledy.Ado(3704, "Operation is not allowed when the object is closed.");
            Sqlite.Dispose();
            Sqlite = null;
        }
    }

    public class ConnectionClass : Connection
    {
    }

    // Błędy w postaci, w jakiej zgłasza je ADO: COMException z HRESULT-em ADO albo dostawcy danych.
    internal static class Bledy
    {
        internal static COMException Ado(int numer, string opis)
        {
            return new COMException(opis, unchecked((int)0x800A0000) | numer);
        }

        internal static COMException Dostawca(SqliteException ex)
        {
            return new COMException(ex.Message, unchecked((int)0x80040E14));
        }
    }
}
