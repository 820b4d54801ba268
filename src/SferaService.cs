/*
 * Keeps one process-wide ZenleZa.Subiekt instance in static fields for the rest of the program.
 * Uruchom starts it either automatically or from explicit server, database, authentication and
 * operator arguments, hides its window, stores its ADODB connection in SubConn and sets
 * CzyMaPlusa. The manager properties and document helpers all go through Sub, so a successful
 * Uruchom has to come before any of them, while Sub is still null. Arguments from the last
 * successful parameterized start are kept privately, so UruchomPonownie can call Zakoncz and then
 * Uruchom again with them.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;

namespace zensatia
{
    public static class SferaService
    {
        // Sub
        private static ZenleZa.GT gt = new ZenleZa.GT();
        /// <summary>
        /// Null until the first successful Uruchom and set back to null by Zakoncz; every manager
        /// property and document helper below needs it set.
        /// </summary>
        public static ZenleZa.Subiekt Sub;
        /// <summary>
        /// Replaced by Sub.Baza.Polaczenie on each successful Uruchom and on OdswiezPolaczenie; the
        /// two adr__Ewid queries open their recordsets on it.
        /// </summary>
        public static ADODB.Connection SubConn = new ADODB.Connection();
        /// <summary>
        /// Set true only as the last step of a successful Uruchom; set false by a failed start and
        /// by Zakoncz.
        /// </summary>
        public static bool Uruchomiona = false;
        /// <summary>
        /// Taken from SprawdzCzyMaPlusa at each start and reset to false by Zakoncz.
        /// </summary>
        public static bool CzyMaPlusa = false;

        // Parametry ostatniego udanego uruchomienia z parametrami — do ponownego połączenia ze Sferą.
        private static string _serwer, _baza, _sqlUser, _sqlPass, _operator, _operatorHaslo;
        private static bool _autentykacjaWindows;
        /// <summary>
        /// Becomes true after the first successful start with autoUruchom false and is never
        /// cleared here, so UruchomPonownie still works after Zakoncz.
        /// </summary>
        private static bool _maParametry;

        // Licznik przebiegów na instancji Subiekta, zerowany przy każdym uruchomieniu Sfery.
        public static int PrzebiegowNaInstancji = 0;

        // Uruchom Sferę
        public static void Uruchom(bool autoUruchom, string serwer, string baza,
                                   bool autentykacjaWindows, string sqlUser, string sqlPass,
                                   string operator_, string operatorHaslo)
        {
            // Any failure below, including one inside SprawdzCzyMaPlusa, lands in the catch, which
            // marks the instance as not running and tries to close it.
            try
            {
                gt.Produkt = ZenleZa.ProduktEnum.gtaProduktSubiekt;
                // Both paths pass these same two values to gt.Uruchom.
                int winInsertMode = 0;
                int logout = 6;
                // With autoUruchom true none of the connection arguments are read or stored.
                // Properties set on the shared gt by an earlier parameterized start stay set.
                if (autoUruchom)
                {
                    Sub = (ZenleZa.Subiekt)gt.Uruchom(winInsertMode, logout);
                }
                else
                {
                    // Tryb z parametrami: serwer + baza + autentykacja + opcjonalny operator.
                    gt.Baza = baza;
                    gt.Serwer = serwer;

                    // Windows authentication sets no SQL user or password; mixed mode passes
                    // sqlUser and sqlPass as given.
                    if (autentykacjaWindows)
                    {
                        gt.Autentykacja = ZenleZa.AutentykacjaEnum.gtaAutentykacjaWindows;
                    }
                    else
                    {
                        gt.Autentykacja = ZenleZa.AutentykacjaEnum.gtaAutentykacjaMieszana;
                        gt.Uzytkownik = sqlUser;
                        gt.UzytkownikHaslo = sqlPass;
                    }

                    // The Dodatki object is created through COM from a fixed class id on every
                    // parameterized start, even with no operator, so failing to create it fails
                    // the whole start.
                    ZenleZa.Dodatki dodatki = (ZenleZa.Dodatki)System.Activator.CreateInstance(
                        System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(
                            new System.Guid("E75FAF1E-827E-4971-A436-7921540C40DE")));

                    // A null or empty operator leaves gt.Operator and gt.OperatorHaslo as they
                    // were. Otherwise the password goes through Szyfruj before assignment, while
                    // _operatorHaslo keeps the unencrypted text, so UruchomPonownie encrypts it
                    // again.
                    if (!string.IsNullOrEmpty(operator_))
                    {
                        // Hasło operatora szyfrowane przez Dodatki.Szyfruj.
                        gt.Operator = operator_;
                        gt.OperatorHaslo = dodatki.Szyfruj(operatorHaslo);
                    }

                    Sub = (ZenleZa.Subiekt)gt.Uruchom(winInsertMode, logout);
                }
                #region wyciszenie Subiekta
                Sub.Okno.Widoczne = false;
                #endregion
                // The adr__Ewid queries use this connection, so it has to be taken again from each
                // new instance.
                SubConn = Sub.Baza.Polaczenie;

                CzyMaPlusa = SprawdzCzyMaPlusa();

                Uruchomiona = true;
                PrzebiegowNaInstancji = 0;

                // Zapamiętanie parametrów połączenia do ponownego uruchomienia.
                if (!autoUruchom)
                {
                    // Stored only once the whole start has succeeded, so a failed parameterized
                    // start leaves the previous set for UruchomPonownie.
                    _serwer = serwer;
                    _baza = baza;
                    _autentykacjaWindows = autentykacjaWindows;
                    _sqlUser = sqlUser;
                    _sqlPass = sqlPass;
                    _operator = operator_;
                    _operatorHaslo = operatorHaslo;
                    _maParametry = true;
                }
            }
            catch (System.Exception ex)
            {
                Uruchomiona = false;
                // If gt.Uruchom itself threw, Sub still refers to whatever instance was set before
                // this call, and that one is closed here; a null Sub or a failing Zakoncz is
                // swallowed.
                try
                {
                    Sub.Zakoncz();
                }
                catch (System.Exception)
                {
                }
                // The caught exception is replaced by one whose message is built by
                // BledySfery.OpiszStartSfery, with no inner exception, so callers see only that
                // text.
                throw new Exception("Komunikat zwrócony przez Subiekta:\n\n" + BledySfery.OpiszStartSfery(ex));
            }
        }
        #region managery obiektow
        /// <summary>
        /// Each property reads the current Sub on every access, so a manager obtained before a
        /// restart still belongs to the old instance.
        /// </summary>
        public static ZenleZa.KontrahenciManager KontrahenciManager
        {
            get { return Sub.KontrahenciManager; }
        }
        public static ZenleZa.SuDokumentyManager SuDokumentyManager
        {
            get { return Sub.SuDokumentyManager; }
        }
        public static ZenleZa.TowaryManager TowaryManager
        {
            get { return Sub.TowaryManager; }
        }
        #endregion

        // Odśwież połączenie
        public static void OdswiezPolaczenie()
        {
            // Re-reads the connection from the current Sub without restarting it.
            SubConn = Sub.Baza.Polaczenie;
        }

        // Wczytaj dokument na podstawie jego unikalnego Id, typ rzutowania dla SuDokument musi być dynamic
        public static ZenleZa.SuDokument WczytajDokument(int id)
        {
            return Sub.SuDokumentyManager.Wczytaj(id);
        }

        // Pole własne dokumentu
        public static object PoleWlasne(ZenleZa.SuDokument dok, string nazwa)
        {
            return dok[nazwa];
        }

        // Drukuj PDF - wg wzorca lub domyślnie
        public static void DrukujPdf(ZenleZa.SuDokument dok, int? wzorzecId, string sciezka)
        {
            // A null wzorzecId prints with DrukujDoPliku; any value, negative ones included, goes
            // to DrukujDoPlikuWgWzorca.
            if (wzorzecId.HasValue)
            {
                // Drukuj z wzorca
                dok.DrukujDoPlikuWgWzorca(wzorzecId.Value, sciezka, ZenleZa.TypPlikuEnum.gtaTypPlikuPDF);
            }
            else
            {
                // Domyślny wydruk Subiekta PDF
                dok.DrukujDoPliku(sciezka, ZenleZa.TypPlikuEnum.gtaTypPlikuPDF);
            }
        }

        // Ustaw pole własne
        public static void UstawPoleWlasne(ZenleZa.SuDokument dok, string nazwa, string wartosc)
        {
            // Goes through Sub rather than through the document itself, so Sub must be running.
            Sub.UstawPoleWlasne(dok, nazwa, wartosc);
        }

        // Zamknij dokument
        public static void ZamknijDokument(ZenleZa.SuDokument dok)
        {
            dok.Zamknij();
        }


        // Wybierz dokumenty z listy dokumentów Subiekta
        public static List<int> WybierzDokumentyZListy(int magazynId)
        {
            // Sets Sub.MagazynId before the list is opened; the value stays on Sub after this call
            // returns.
            Sub.MagazynId = magazynId;

            // wybór dokumentu
            ZenleZa.SuDokumentyLista listaSD = Sub.SuDokumentyManager.Wybierz();
            // The period filter is set twice: first to the seven-day option, then
            // FiltrOkresUstawDowolnyMiesiac is called with DateTime.Now.
            listaSD.FiltrTypOpcje = ZenleZa.FiltrSuDokumentOpcjeEnum.gtaFiltrSuDokumentOpcjeWszystkie;
            listaSD.FiltrOkres = ZenleZa.FiltrOkresEnum.gtaFiltrOkres7dni;
            listaSD.FiltrOkresUstawDowolnyMiesiac(DateTime.Now);
            listaSD.MultiSelekcja = true;
            listaSD.Wyswietl();

            List<int> documents = new List<int>();
            // ZaznaczoneId is called once for the count and once to iterate; with nothing selected
            // the returned list is empty, never null.
            if (listaSD.ZaznaczoneId().LiczbaElementow > 0)
            {
                foreach (object id in listaSD.ZaznaczoneId())
                {
                    // Each id arrives as object; Convert.ToInt32 throws on a value that cannot be
                    // converted.
                    documents.Add(Convert.ToInt32(id));
                }
            }

            return documents;
        }

        /// <summary>
        /// When Sub is null or closing fails, the exception is swallowed and the static state is
        /// reset anyway.
        /// </summary>
        public static void Zakoncz()
        {
            try
            {
                Sub.Zakoncz();
            }
            catch (System.Exception)
            {
            }
            // The saved connection arguments are kept, so UruchomPonownie can still use them.
            Sub = null;
            Uruchomiona = false;
            CzyMaPlusa = false;
        }

        /// Ponowne połączenie ze Sferą z parametrami ostatniego uruchomienia z parametrami.
        /// Gdy takiego nie było, rzuca wyjątek.
        public static void UruchomPonownie()
        {
            // Only the parameterized path records arguments, so a session that has only ever been
            // started with autoUruchom cannot be restarted here.
            if (!_maParametry)
                throw new System.InvalidOperationException(
                    "Brak parametrów poprzedniego połączenia ze Sferą — uruchom Sferę na ekranie START.");
            // The current instance is closed first; if the next Uruchom fails, Sub stays null and
            // Uruchomiona false.
            Zakoncz();
            Uruchom(false,
                    _serwer, _baza, _autentykacjaWindows, _sqlUser, _sqlPass,
                    _operator, _operatorHaslo);
        }

        // Sprawdź czy wykupiono plusa
        public static bool SprawdzCzyMaPlusa()
        {
            // Licence entries are indexed from 1 to LiczbaLicencji inclusive; the first Produkt
            // that, lower-cased, contains any of the three words returns true. With two entries
            // where only the second matches, id 1 is checked and id 2 returns true; with no
            // entries the result is false.
            for (int id = 1; id <= Sub.DanePodmiotu.LiczbaLicencji; id++)
            {
                if (Sub.DanePodmiotu[id].Produkt.ToLower().Contains("niebieski")) { return true; }
                if (Sub.DanePodmiotu[id].Produkt.ToLower().Contains("czerwony")) { return true; }
                if (Sub.DanePodmiotu[id].Produkt.ToLower().Contains("zielony")) { return true; }
            }
            return false;
        }

        // Pobierz nazwę podmiotu
        public static string PobierzNazwePodmiotu()
        {
            // Empty string when the query returns no rows; with several rows only the first row's
            // adr_Nazwa is taken, because the loop breaks after one read.
            string nazwa = "";
            ADODB.Recordset _Subiekt = new ADODB.Recordset();
            string _query = "SELECT adr_Nazwa, adr_NIP FROM adr__Ewid WHERE adr_TypAdresu = 8";
            _Subiekt.CursorLocation = ADODB.CursorLocationEnum.adUseClient;
            _Subiekt.Open((_query), SubConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
            while (!_Subiekt.EOF)
            {
                nazwa = _Subiekt.Fields["adr_Nazwa"].Value.ToString();
                break;
            }
            _Subiekt.Close();
            return nazwa;
        }

        // Pobierz NIP podmiotu — z danych podmiotu, a gdy pusty, z adr__Ewid.
        public static string PobierzNipPodmiotu()
        {
            string nip = "";
            try
            {
                // Any exception here, for example from a null Sub, is swallowed and leads to the
                // database fallback.
                if (Sub != null && Sub.DanePodmiotu.NIP != null)
                {
                    nip = Sub.DanePodmiotu.NIP;
                }
            }
            catch { }
            // A blank or whitespace NIP also triggers the query. Its errors are swallowed too, so
            // the method returns a string instead of throwing.
            if (string.IsNullOrWhiteSpace(nip))
            {
                try
                {
                    ADODB.Recordset _Subiekt = new ADODB.Recordset();
                    string _query = "SELECT adr_Nazwa, adr_NIP FROM adr__Ewid WHERE adr_TypAdresu = 8";
                    _Subiekt.CursorLocation = ADODB.CursorLocationEnum.adUseClient;
                    _Subiekt.Open((_query), SubConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
                    while (!_Subiekt.EOF)
                    {
                        nip = _Subiekt.Fields["adr_NIP"].Value.ToString();
                        break;
                    }
                    _Subiekt.Close();
                }
                catch { }
            }
            // Guarantees callers an empty string rather than null.
            return nip ?? "";
        }

    }
}
