// ZAŚLEPKA (STAND-IN) za Sferę Subiekta GT, nie jej odtworzenie: GT uruchamia "Subiekta" na pliku
// podmiotu SQLite (<ZENSATIA_FOLDER_BAZ>/<Baza>.sqlite), sprawdza operatora i hasło z tabeli pd_Uzytkownik.
// Tryb automatyczny (bez GT.Baza) bierze podmiot ze zmiennej ZENSATIA_PODMIOT. Błędy startu to COMException
// z kodami HRESULT, które nazywa BledySfery.
// Dodatki odpowiada na CLSID, przez który program tworzy je w SferaService.cs (COM, po regasm /codebase zensatia.exe);
// to jedyny typ programu widoczny dla COM.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Data.Sqlite;

[assembly: ComVisible(false)]

namespace ZenleZa
{
    public class GT
    {
        internal const int BAZA_NIE_ISTNIEJE = unchecked((int)0x80041328);
        internal const int BRAK_WYBRANEGO_UZYTKOWNIKA = unchecked((int)0x8004132B);

        public ProduktEnum Produkt { get; set; }
        public string Serwer { get; set; }
        public string Baza { get; set; }
        public AutentykacjaEnum Autentykacja { get; set; }
        public string Uzytkownik { get; set; }
        public string UzytkownikHaslo { get; set; }
        public string Operator { get; set; }
        public string OperatorHaslo { get; set; }

        public object Uruchom(int dopasujOperatora, int tryb)
        {
            string nazwa = string.IsNullOrEmpty(Baza) ? Environment.GetEnvironmentVariable("ZENSATIA_PODMIOT") : Baza;
            string plik = Podmiot.Plik(nazwa);
            if (string.IsNullOrEmpty(nazwa) || !File.Exists(plik))
                throw new COMException("Podmiot „" + nazwa + "” nie istnieje.", BAZA_NIE_ISTNIEJE);

            var polaczenie = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = plik, Mode = SqliteOpenMode.ReadWrite, Pooling = false }.ToString());
            polaczenie.Open();
            try
            {
                // Bez wskazanego operatora: pierwszy operator podmiotu (jak zapamiętany w Subiekcie).
                var cmd = polaczenie.CreateCommand();
                cmd.CommandText = string.IsNullOrEmpty(Operator)
                    ? "SELECT uz_Identyfikator, uz_Imie, uz_Nazwisko FROM pd_Uzytkownik ORDER BY uz_Id LIMIT 1"
                    : "SELECT uz_Identyfikator, uz_Imie, uz_Nazwisko FROM pd_Uzytkownik WHERE uz_Identyfikator = $op AND IFNULL(uz_Haslo, '') = $haslo";
                cmd.Parameters.AddWithValue("$op", Operator ?? "");
                cmd.Parameters.AddWithValue("$haslo", OperatorHaslo ?? "");
                string operatorNazwa;
                using (var r = cmd.ExecuteReader())
                {
                    if (!r.Read())
                        throw new COMException("Nie wybrano użytkownika (operatora) albo hasło jest błędne.", BRAK_WYBRANEGO_UZYTKOWNIKA);
                    operatorNazwa = ((r.IsDBNull(1) ? "" : r.GetString(1)) + " " + (r.IsDBNull(2) ? "" : r.GetString(2))).Trim();
                    if (operatorNazwa.Length == 0) operatorNazwa = r.GetString(0);
                }
                return new SubiektGt(polaczenie, plik, nazwa, operatorNazwa);
            }
            catch
            {
                polaczenie.Dispose();
                throw;
            }
        }
    }

    [ComVisible(true)]
    [Guid("E75FAF1E-827E-4971-A436-7921540C40DE")]
    public class Dodatki
    {
        // Hasło operatora w postaci, w jakiej zaślepka trzyma je w pd_Uzytkownik.uz_Haslo: SHA-256 szesnastkowo.
        public string Szyfruj(string haslo)
        {
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(haslo ?? ""))).Replace("-", "");
        }
    }

    // Pliki podmiotów zaślepki: folder ze zmiennej ZENSATIA_FOLDER_BAZ, podmiot = <nazwa>.sqlite.
    public static class Podmiot
    {
        public static string Plik(string nazwa)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("ZENSATIA_FOLDER_BAZ") ?? "", (nazwa ?? "") + ".sqlite");
        }

        // Zakłada pusty podmiot ze schema.sql (kopiowanego obok programu do Sfera/) i zwraca ścieżkę jego pliku.
        public static string Utworz(string nazwa)
        {
            string schemat = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sfera", "schema.sql");
            string plik = Plik(nazwa);
            using (var polaczenie = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = plik, Pooling = false }.ToString()))
            {
                polaczenie.Open();
                var cmd = polaczenie.CreateCommand();
                cmd.CommandText = File.ReadAllText(schemat);
                cmd.ExecuteNonQuery();
            }
            return plik;
        }
    }
}
