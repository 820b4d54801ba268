// Pomocnik testów: podmiot zaślepki Sfery (plik SQLite ze schema.sql) z firmą, operatorem Szef/tajne,
// magazynem MAG (Id 1), stawką 23% (Id 1) i kontrahentem 1 z e-mailem; dokumenty dokłada test.
// Testy dzielą stan statyczny programu (Sfera, ustawienia, licencja): idą po kolei.
using System;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace zensatia.Tests
{
    /// <summary>
    /// Every subject created here lives in one folder per test run. The SQL helpers open their own
    /// connection on the subject's file for each call.
    /// </summary>
    internal static class PodmiotTestowy
    {
        static readonly string Katalog = Path.Combine(Path.GetTempPath(), "zensatia_podmioty_" + Guid.NewGuid().ToString("N"));

        public static string Utworz(string wiersze = "")
        {
            Directory.CreateDirectory(Katalog);
            // The variable is set again on every call because SferaTests points
            // ZENSATIA_FOLDER_BAZ at its own folder. Without this, a later subject would be
            // created elsewhere.
            Environment.SetEnvironmentVariable("ZENSATIA_FOLDER_BAZ", Katalog);
            // A random name gives every call a fresh, empty subject, so documents from one test
            // never leak into another.
            string nazwa = "p_" + Guid.NewGuid().ToString("N");
            ZenleZa.Podmiot.Utworz(nazwa);
            Sql(nazwa, $@"INSERT INTO pd_Uzytkownik VALUES (1, 'Szef', 'Jan', 'Nowak', '{new ZenleZa.Dodatki().Szyfruj("tajne")}');
INSERT INTO sl_Panstwo VALUES (1, 'Polska', 'PL', 1);
INSERT INTO sl_Magazyn VALUES (1, 'MAG', 'Główny', 1);
INSERT INTO sl_StawkaVAT VALUES (1, 'Podstawowa', 23, '23', 1);
INSERT INTO adr__Ewid (adr_Id, adr_IdObiektu, adr_TypAdresu, adr_Nazwa, adr_NazwaPelna, adr_Ulica, adr_NrDomu, adr_Kod, adr_Miejscowosc, adr_IdPanstwo, adr_NIP)
  VALUES (1, NULL, 8, 'Firma', 'Firma Testowa Sp. z o.o.', 'Prosta', '1', '00-001', 'Warszawa', 1, '1234563218'),
         (2, 1, 1, 'Odbiorca', 'Odbiorca S.A.', 'Długa', '5', '30-001', 'Kraków', 1, '9876543210');
INSERT INTO kh__Kontrahent (kh_Id, kh_Symbol, kh_EMail) VALUES (1, 'ODB', 'klient@odbiorca.test');
INSERT INTO tw__Towar (tw_Id, tw_Symbol, tw_Nazwa, tw_JednMiary, tw_IdVatSp) VALUES (1, 'TW1', 'Towar testowy', 'szt.', 1);
" + wiersze);
            return nazwa;
        }

        /// <summary>
        /// The whole script goes through one CommandText, which Microsoft.Data.Sqlite runs
        /// statement by statement. Pooling=False closes the file handle on dispose, so no pooled
        /// connection keeps the file open between steps.
        /// </summary>
        public static void Sql(string nazwa, string zapytanie)
        {
            using (var c = new SqliteConnection("Data Source=" + ZenleZa.Podmiot.Plik(nazwa) + ";Pooling=False"))
            {
                c.Open();
                var cmd = c.CreateCommand();
                cmd.CommandText = zapytanie;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first row, or null when the query yields
        /// no rows.
        /// </summary>
        public static object Wartosc(string nazwa, string zapytanie)
        {
            using (var c = new SqliteConnection("Data Source=" + ZenleZa.Podmiot.Plik(nazwa) + ";Pooling=False"))
            {
                c.Open();
                var cmd = c.CreateCommand();
                cmd.CommandText = zapytanie;
                return cmd.ExecuteScalar();
            }
        }

        // Sfera programu (SferaService) w trybie automatycznym na podanym podmiocie.
        public static void UruchomSfere(string nazwa)
        {
            // Any Sfera still running from an earlier test is ended before the subject is
            // switched.
            SferaService.Zakoncz();
            Environment.SetEnvironmentVariable("ZENSATIA_PODMIOT", nazwa);
            SferaService.Uruchom(true, null, null, false, null, null, null, null);
        }

        // Subiekt zaślepki uruchomiony wprost (operator Szef).
        public static object Uruchom(string nazwa)
        {
            return new ZenleZa.GT { Baza = nazwa, Operator = "Szef", OperatorHaslo = new ZenleZa.Dodatki().Szyfruj("tajne") }.Uruchom(0, 2);
        }

        // Typy Sfery są osadzonymi typami COM programu: test sięga do nich przez refleksję.
        public static object Wolaj(object o, string czlonek, params object[] arg)
        {
            // The runtime type is searched first, then each of its interfaces, and the first match
            // wins. Within one type a property beats a method. Arguments are used only for
            // methods; a property is read without them.
            foreach (Type t in new[] { o.GetType() }.Concat(o.GetType().GetInterfaces()))
            {
                var w = t.GetProperty(czlonek);
                if (w != null) return w.GetValue(o);
                var m = t.GetMethod(czlonek);
                if (m != null) return m.Invoke(o, arg);
            }
            // The exception is raised only when neither any property nor any method of that name
            // exists on the type or its interfaces.
            throw new MissingMemberException(o.GetType().Name, czlonek);
        }

        // Konwerter programu nad uruchomionym Subiektem zaślepki.
        public static Konwerter Konwerter(object sub, UstawieniaUI ui = null)
        {
            // Passing true to CreateInstance lets it reach a non-public constructor. Arguments go
            // in constructor order: settings, the connection from sub.Baza.Polaczenie, the three
            // managers and a new AddressData. A null `ui` becomes a default UstawieniaUI.
            return (Konwerter)Activator.CreateInstance(typeof(Konwerter), true, null, ui ?? new UstawieniaUI(), Wolaj(Wolaj(sub, "Baza"), "Polaczenie"),
                Wolaj(sub, "KontrahenciManager"), Wolaj(sub, "SuDokumentyManager"), Wolaj(sub, "TowaryManager"), new erpLinker_EDI_XML.AddressData());
        }
    }
}
