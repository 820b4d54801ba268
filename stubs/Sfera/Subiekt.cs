// ZAŚLEPKA (STAND-IN) za uruchomionego przez Sferę Subiekta GT, nie jego odtworzenie: obiekt Subiekt,
// połączenie z bazą, dane podmiotu z licencjami (pd_Licencja) i managery obiektów, wszystko czytane
// z pliku podmiotu SQLite (Microsoft.Data.Sqlite, zapytania z parametrami).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Data.Sqlite;

namespace ZenleZa
{
    public class SubiektGt : Subiekt
    {
        internal readonly SqliteConnection Sql;
        private readonly string plik;
        private readonly string podmiot;
        private BazaGt baza;
        private readonly OknoGt okno = new OknoGt();

        internal SubiektGt(SqliteConnection sql, string plik, string podmiot, string operatorNazwa)
        {
            Sql = sql;
            this.plik = plik;
            this.podmiot = podmiot;
            OperatorNazwa = operatorNazwa;
        }

        public Baza Baza => baza ?? (baza = new BazaGt(plik));
        public string PodmiotNazwa => Dane.Wiersz(Sql, "SELECT adr_Nazwa FROM adr__Ewid WHERE adr_TypAdresu = 8")?["adr_Nazwa"] as string ?? podmiot;
        public string OperatorNazwa { get; }
        public Okno Okno => okno;
        /// <summary>
        /// This stub returns fixed text here, not the version number that Sfera reports.
        /// </summary>
        public string Wersja => "zaślepka Sfery";
        public object MagazynId { get; set; } = DBNull.Value;
        public DanePodmiotu DanePodmiotu => new DanePodmiotuGt(this);
        public SuDokumentyManager SuDokumentyManager => new SuDokumentyManagerGt(this);
        public KontrahenciManager KontrahenciManager => new KontrahenciManagerGt(this);
        public TowaryManager TowaryManager => new TowaryManagerGt(this);

        public bool Zakoncz()
        {
            baza?.Zamknij();
            Sql.Dispose();
            return true;
        }

        // Pola własne zaślepka obsługuje tylko na dokumentach (tylko tak woła je program).
        public void UstawPoleWlasne(object pObj, string bstrNazwaPole, object vtWartoscPole)
        {
            ((SuDokumentGt)pObj)[bstrNazwaPole] = vtWartoscPole;
        }
    }

    public class BazaGt : Baza
    {
        private readonly string plik;
        private ADODB.ConnectionClass polaczenie;

        internal BazaGt(string plik)
        {
            this.plik = plik;
        }

        public ADODB.Connection Polaczenie
        {
            get
            {
                if (polaczenie == null)
                {
                    var c = new ADODB.ConnectionClass();
                    c.Open("Data Source=" + plik, "", "", -1);
                    polaczenie = c;
                }
                return polaczenie;
            }
        }

        internal void Zamknij()
        {
            try { polaczenie?.Close(); } catch (COMException) { }
            polaczenie = null;
        }
    }

    public class OknoGt : Okno
    {
        // Zaślepka nie ma okna; pamięta tylko ustawienie.
        public bool Widoczne { get; set; } = true;
    }

    public class DanePodmiotuGt : DanePodmiotu
    {
        private readonly SubiektGt sub;

        internal DanePodmiotuGt(SubiektGt sub)
        {
            this.sub = sub;
        }

        public string NIP => Dane.Wiersz(sub.Sql, "SELECT adr_NIP FROM adr__Ewid WHERE adr_TypAdresu = 8")?["adr_NIP"] as string;
        public int LiczbaLicencji => Convert.ToInt32(Dane.Wiersz(sub.Sql, "SELECT COUNT(*) AS n FROM pd_Licencja")["n"]);

        // Licencje numerowane od 1, w kolejności lic_Id.
        public LicenseInfo this[int Index]
        {
            get
            {
                var w = Dane.Wiersz(sub.Sql, "SELECT lic_Produkt FROM pd_Licencja ORDER BY lic_Id LIMIT 1 OFFSET @p0", Index - 1);
                if (Index < 1 || w == null) throw new COMException("Nie ma licencji o numerze " + Index + ".", Dane.E_INVALIDARG);
                return new LicencjaGt((string)w["lic_Produkt"]);
            }
        }
    }

    public class LicencjaGt : LicenseInfo
    {
        internal LicencjaGt(string produkt)
        {
            Produkt = produkt;
        }

        public string Produkt { get; }
    }

    public class SuDokumentyManagerGt : SuDokumentyManager
    {
        private readonly SubiektGt sub;

        internal SuDokumentyManagerGt(SubiektGt sub)
        {
            this.sub = sub;
        }

        public SuDokumentyLista Wybierz() => new SuDokumentyListaGt(sub);
        public object Wczytaj(object Id) => new SuDokumentGt(sub, Convert.ToInt32(Id));
    }

    public class KontrahenciManagerGt : KontrahenciManager
    {
        private readonly SubiektGt sub;

        internal KontrahenciManagerGt(SubiektGt sub)
        {
            this.sub = sub;
        }

        public object Wczytaj(object Id) => new KontrahentGt(sub, Convert.ToInt32(Id));
    }

    public class TowaryManagerGt : TowaryManager
    {
        private readonly SubiektGt sub;

        internal TowaryManagerGt(SubiektGt sub)
        {
            this.sub = sub;
        }

        public object Wczytaj(object Id) => new TowarGt(sub, Convert.ToInt32(Id));
    }

    // Odczyt i zapis pliku podmiotu dla zaślepki; parametry @p0, @p1, ...
    internal static class Dane
    {
        internal const int E_FAIL = unchecked((int)0x80004005);
        internal const int E_INVALIDARG = unchecked((int)0x80070057);

        private static SqliteCommand Polecenie(SqliteConnection sql, string zapytanie, object[] parametry)
        {
            var cmd = sql.CreateCommand();
            cmd.CommandText = zapytanie;
            for (int i = 0; i < parametry.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, parametry[i] ?? DBNull.Value);
            return cmd;
        }

        internal static int Wykonaj(SqliteConnection sql, string zapytanie, params object[] parametry)
        {
            using (var cmd = Polecenie(sql, zapytanie, parametry))
                return cmd.ExecuteNonQuery();
        }

        internal static Dictionary<string, object> Wiersz(SqliteConnection sql, string zapytanie, params object[] parametry)
        {
            var wiersze = Wiersze(sql, zapytanie, parametry);
            return wiersze.Count > 0 ? wiersze[0] : null;
        }

        // Wartości w typach, jakie VARIANT Sfery niesie z SQL Servera (wg zadeklarowanego typu kolumny); NULL -> DBNull.
        internal static List<Dictionary<string, object>> Wiersze(SqliteConnection sql, string zapytanie, params object[] parametry)
        {
            var wynik = new List<Dictionary<string, object>>();
            using (var cmd = Polecenie(sql, zapytanie, parametry))
            using (var r = cmd.ExecuteReader())
            {
                while (r.Read())
                {
                    var w = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < r.FieldCount; i++)
                    {
                        string typ = (r.GetDataTypeName(i) ?? "").ToLowerInvariant();
                        if (r.IsDBNull(i)) w[r.GetName(i)] = DBNull.Value;
                        else if (typ.StartsWith("int")) w[r.GetName(i)] = r.GetInt32(i);
                        else if (typ.StartsWith("bit")) w[r.GetName(i)] = r.GetBoolean(i);
                        else if (typ.StartsWith("money") || typ.StartsWith("decimal")) w[r.GetName(i)] = r.GetDecimal(i);
                        else if (typ.StartsWith("datetime")) w[r.GetName(i)] = r.GetDateTime(i);
                        else w[r.GetName(i)] = r.GetValue(i);
                    }
                    wynik.Add(w);
                }
            }
            return wynik;
        }
    }
}
