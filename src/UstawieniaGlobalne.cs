/*
 * Keeps global settings and licence state in static fields and checks licences against the licence
 * server. OdswiezStanLicencji is the main entry. Under BlokadaOdswiezania it stores the given NIP
 * and key and gets the basic licence from SprawdzLicencje and the package licence from
 * SprawdzAllIn. It then picks one PowodDemo reason and derives Demo and AllInclusive from it.
 * OpisPowoduDemo turns that reason and the last stored status into a message, while
 * CzyWaznaLicencja separately compares the server key with the stored PodanyKlucz.
 */
using ApiNexoDodatki;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using erpLinker_EDI_XML;
using System.Windows.Forms;

namespace zensatia {
    public static class UstawieniaGlobalne {

        // Stałe
        public static string Wersja = "1.2.0";


        public static readonly string LinkPobierz = "https://www.dodatki-erp.example/moduly/gt/automatyczne_wysylanie_dokumentow.html#pobieranie";
        public static readonly string LinkKup = "https://www.dodatki-erp.example/moduly/gt/automatyczne_wysylanie_dokumentow.html#kup";
        public static readonly string LinkAllInclusive = "https://www.dodatki-erp.example/moduly/gt/automatyczne_wysylanie_dokumentow.html#all-inclusive";

        /// <summary>
        /// The settings file and log folder paths below are built on this subfolder of the user's
        /// roaming application data folder.
        /// </summary>
        public static readonly string FolderUstawienUI = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Artoit\SGT_WYSYLKA_DOKUMENTOW";
        public static readonly string SciezkaUstawienUI = FolderUstawienUI + @"\ui.xml";
        public static readonly string SciezkaLogow = FolderUstawienUI + @"\logi";

        // Licencje
        static DaneProgramu DaneDodatku = new DaneProgramu();
        /// <summary>
        /// OdswiezStanLicencji sets this after trimming, and CzyWaznaLicencja compares against it,
        /// so a refresh must come first.
        /// </summary>
        public static string PodanyKlucz = "";
        public static string[] InfoOWersji;

        // Stan licencji programu, wyliczany w OdswiezStanLicencji
        public static string Nip = "";
        /// <summary>
        /// Demo starts true and PowodDemo starts at BrakKluczaLubNip, so the program counts as
        /// unlicensed until OdswiezStanLicencji runs.
        /// </summary>
        public static bool Demo = true;
        public static bool AllInclusive = false;
        public static EPowodDemo PowodDemo { get; private set; } = EPowodDemo.BrakKluczaLubNip;
        /// <summary>
        /// Held while OdswiezStanLicencji makes its server calls and writes Nip, PodanyKlucz,
        /// NipPodmiotu, OstatniStan, PowodDemo, Demo and AllInclusive. A second refresh therefore
        /// waits for the first to finish.
        /// </summary>
        public static readonly object BlokadaOdswiezania = new object();
        /// <summary>
        /// Looked up with a null key, so its KluczPasuje is always true.
        /// </summary>
        static readonly string SymbolAllInclusive = "allInclusive_GT";
        /// <summary>
        /// OpisPowoduDemo reads this for the error text, block reason or expiry date; it is null
        /// before the first refresh.
        /// </summary>
        static StanLicencji OstatniStan;
        /// <summary>
        /// Empty means OdswiezStanLicencji skips the NIP comparison.
        /// </summary>
        static string NipPodmiotu = "";

        // Klient serwera producenta (licencje, log uruchomienia, zgłoszenia)
        public class ApiZenrilor : erpLinker_EDI_XML.ApiZenrilor { }

        // Główne okno programu (WPF). Właściwość, nie pole: klasa ładuje się też bez WPF (starsze okno, testy)
        public static MainWindow MainWindowRef {
            // Null when no WPF application is running or its main window is not a MainWindow.
            get { return System.Windows.Application.Current?.MainWindow as MainWindow; }
        }

        public static DaneProgramu Pobierz_DaneDodatku() {
            // Wersja is copied again on every call, so a changed Wersja appears on the next call.
            DaneDodatku.Symbol = "wysylanieDok_GT";
            DaneDodatku.Wersja = Wersja;
            DaneDodatku.Nazwa = "Subiekt GT - Wysyłanie dokumentów";

            return DaneDodatku;
        }


        public static bool CzyWaznaLicencja(string nip) {
            bool zwroc = false;

            try {
                // Only the exact lower-case text demo is skipped here, while OdswiezStanLicencji
                // ignores case.
                if (nip != "demo") {
                    var dane = Pobierz_DaneDodatku();

                    if (dane != null) {
                        Licencja licenc = null;

                        // Makes up to five attempts, with a 5 second pause only after an
                        // exception, so a null reply is retried at once.
                        for (int i = 0; i < 5; i++) {
                            try {
                                licenc = ApiZenrilor.PobierzLicencje(nip, dane.Symbol);
                                if (licenc != null)
                                    break;
                            } catch (Exception) {
                                Thread.Sleep(5000);
                            }
                        }

                        // True only if the server key is non-empty and equals PodanyKlucz, WaznaDo
                        // is not before the server's DataDzis (the same day counts), and only an
                        // explicit true marks it blocked.
                        if (licenc.Klucz != null && licenc.Klucz != "" && licenc.Klucz == PodanyKlucz && licenc.WaznaDo >= licenc.DataDzis) {
                            if (licenc.Zablokowana != true) {
                                zwroc = true;
                            } else {
                                zwroc = false;
                            }
                        }
                    }
                }
            } catch {

            }

            // Any exception inside the outer try, including one while reading the reply, leaves
            // false.
            return zwroc;
        }


        public static StanLicencji OdswiezStanLicencji(string nip, string klucz, string nipPodmiotu = null) {
            // Null and blank inputs both become empty, so they take the demo branch.
            nip = (nip ?? "").Trim();
            klucz = (klucz ?? "").Trim();
            StanLicencji stan = new StanLicencji();

            lock (BlokadaOdswiezania) {
                Nip = nip;
                PodanyKlucz = klucz;
                NipPodmiotu = (nipPodmiotu ?? "").Trim();

                // Here demo matches in any letter case, and no server call is made.
                if (nip == "" || klucz == "" || nip.ToLower() == "demo") {
                    stan.Podstawowa = new StatusLicencji();
                    stan.AllIn = new StatusLicencji();
                    PowodDemo = EPowodDemo.BrakKluczaLubNip;
                } else {
                    // Each check makes 3 attempts with a 10 s limit; worst case is 3 × 10 s plus
                    // two 1 s pauses, 32 s, so a refresh can hold the lock about 64 s.
                    stan.Podstawowa = SprawdzLicencje(nip, Pobierz_DaneDodatku().Symbol, klucz, 3, 10000);
                    // Runs even when the basic licence fails; it then has no effect, because
                    // AllInclusive needs Demo false.
                    stan.AllIn = SprawdzAllIn(nip, 3, 10000, false);

                    // The first matching reason wins, in this order: download error, not found,
                    // wrong key, blocked, expired, NIP mismatch. Example: a licence that is both
                    // blocked and expired reports Zablokowana.
                    if (stan.Podstawowa.BladPobrania) {
                        PowodDemo = EPowodDemo.BladPobrania;
                    } else if (!stan.Podstawowa.Znaleziona) {
                        PowodDemo = EPowodDemo.BrakLicencji;
                    } else if (!stan.Podstawowa.KluczPasuje) {
                        PowodDemo = EPowodDemo.BlednyKlucz;
                    } else if (stan.Podstawowa.Zablokowana) {
                        PowodDemo = EPowodDemo.Zablokowana;
                    } else if (stan.Podstawowa.Wygasla) {
                        PowodDemo = EPowodDemo.Wygasla;
                    } else if (NipPodmiotu != "" && !NipZgodny(nip, NipPodmiotu)) {
                        PowodDemo = EPowodDemo.NiezgodnyNip;
                    } else {
                        PowodDemo = EPowodDemo.Licencjonowany;
                    }
                }

                OstatniStan = stan;
                Demo = PowodDemo != EPowodDemo.Licencjonowany;
                AllInclusive = !Demo && stan.AllIn.Wazna;
            }

            return stan;
        }

        // Licencja pakietu All Inclusive (bez klucza, wg NIP); ustawStan - czy przepisać wynik do AllInclusive
        public static StatusLicencji SprawdzAllIn(string nip, int proby, int timeoutMs, bool ustawStan) {
            // Passes a null key, so the package is valid when it is found, not blocked and not
            // expired, whatever key the user gave.
            StatusLicencji status = SprawdzLicencje((nip ?? "").Trim(), SymbolAllInclusive, null, proby, timeoutMs);

            // Reads the current Demo, so call this with ustawStan true only after a refresh;
            // before one, Demo is true and AllInclusive becomes false.
            if (ustawStan) {
                AllInclusive = !Demo && status.Wazna;
            }

            return status;
        }

        // Odpowiedź serwera licencji dla symbolu dodatku; klucz null - bez sprawdzania klucza
        static StatusLicencji SprawdzLicencje(string nip, string symbol, string klucz, int proby, int timeoutMs) {
            StatusLicencji status = new StatusLicencji();
            // An empty or demo NIP returns the status as newly constructed, with no server call.
            if (nip == "" || nip.ToLower() == "demo")
                return status;

            Licencja licenc = null;
            Exception blad = null;

            // Math.Max gives at least one attempt even when proby is zero or negative.
            for (int i = 0; i < Math.Max(1, proby); i++) {
                try {
                    // Running on a pool thread lets Wait bound the call by timeoutMs; a timeout is
                    // handled like any other failure, and 10000 ms reads as 10 s in the message.
                    Task<Licencja> zapytanie = Task.Run(() => ApiZenrilor.PobierzLicencje(nip, symbol));
                    if (!zapytanie.Wait(timeoutMs))
                        throw new TimeoutException("Serwer licencji nie odpowiedział w ciągu " + timeoutMs / 1000.0 + " s.");
                    licenc = zapytanie.Result;
                    // Clears errors from earlier attempts, so a later success counts as a clean
                    // reply.
                    blad = null;
                    break;
                } catch (Exception ex) {
                    // An exception from the task arrives wrapped, and GetBaseException keeps the
                    // inner cause so its message is the one shown.
                    blad = ex is AggregateException ? ex.GetBaseException() : ex;
                    // There is no pause after the last attempt; with 3 attempts, the pauses come
                    // after the first and second.
                    if (i < proby - 1)
                        Thread.Sleep(1000);
                }
            }

            // If every attempt failed, the last error is kept. A successful null reply leaves
            // Znaleziona unset, which OdswiezStanLicencji reports as BrakLicencji.
            if (blad != null) {
                status.BladPobrania = true;
                status.BladPobraniaOpis = blad.Message;
            } else if (licenc != null) {
                status.Znaleziona = true;
                status.WaznaDo = licenc.WaznaDo;
                status.Zablokowana = licenc.Zablokowana == true;
                status.Powod = licenc.PowodBlokady;
                // The comparison is strict, so a licence whose WaznaDo equals DataDzis is still
                // valid.
                status.Wygasla = licenc.WaznaDo < licenc.DataDzis;
                // A null klucz skips the key test; otherwise the server key must be non-empty and
                // equal, so an empty server key never matches.
                status.KluczPasuje = klucz == null || (!string.IsNullOrEmpty(licenc.Klucz) && licenc.Klucz == klucz);
                status.Wazna = status.KluczPasuje && !status.Zablokowana && !status.Wygasla;
            }

            return status;
        }

        public static string OpisPowoduDemo() {
            // With no refresh yet, an empty status stands in, and the detail parts of the messages
            // are left out.
            StatusLicencji podstawowa = OstatniStan?.Podstawowa ?? new StatusLicencji();

            switch (PowodDemo) {
                case EPowodDemo.Licencjonowany:
                    return "Licencja dla NIP " + Nip + " jest aktywna.";
                case EPowodDemo.BrakKluczaLubNip:
                    return "Nie podano numeru NIP lub klucza licencji.";
                case EPowodDemo.BladPobrania:
                    return "Nie udało się pobrać danych licencji z serwera (brak połączenia, firewall/proxy lub serwer licencji chwilowo niedostępny)" +
                           (string.IsNullOrEmpty(podstawowa.BladPobraniaOpis) ? "." : ". Szczegóły: " + podstawowa.BladPobraniaOpis);
                case EPowodDemo.BlednyKlucz:
                    return "Podany klucz nie pasuje do licencji przypisanej do NIP " + Nip + ".";
                case EPowodDemo.Zablokowana:
                    return "Licencja dla NIP " + Nip + " jest zablokowana" + (string.IsNullOrEmpty(podstawowa.Powod) ? "." : " — " + podstawowa.Powod + ".");
                case EPowodDemo.Wygasla:
                    return "Licencja dla NIP " + Nip + " wygasła" + (podstawowa.WaznaDo.HasValue ? " (ważna do " + podstawowa.WaznaDo.Value.ToString("yyyy-MM-dd") + ")." : ".");
                case EPowodDemo.BrakLicencji:
                    return "Nie odnaleziono licencji dla NIP " + Nip + ".";
                case EPowodDemo.NiezgodnyNip:
                    return "NIP podmiotu Subiekta GT (" + NipPodmiotu + ") jest inny niż NIP licencji (" + Nip + ").";
                default:
                    // Any reason without a case gives empty text.
                    return "";
            }
        }

        public static bool NipZgodny(string nip1, string nip2) {
            // Both NIPs go through FormatujNip; if the first one formats to empty the result is
            // false, so two empty NIPs do not match.
            string n1 = ApiZenrilor.FormatujNip(nip1);

            return n1 != "" && n1 == ApiZenrilor.FormatujNip(nip2);
        }
    }
}
