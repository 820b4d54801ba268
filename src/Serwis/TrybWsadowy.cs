/*
 * Runs one unattended batch pass for a named profile and turns its outcome into a process exit
 * code. The main flow goes in a fixed order: load settings and the profile, check the per-profile
 * send lock, check the license, start the Sfera session, compare the entity's NIP with the
 * license, load warehouse and category lists, then drive EksportService until its end event. Two
 * timer-driven watchdogs, one for the Sfera start and one per document, share state with the main
 * flow through Interlocked-guarded ints and volatile flags. They can kill ERP processes started by
 * this run or end the process with Environment.Exit. A run closes with a log line and an optional
 * HTML email report; critical failures also write a per-profile error file.
 */
using zensatia.Okna;
using zensatia.Serwis;
using zensatia.UI_UserSettings;
using ApiNexoDodatki;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace zensatia.Serwis
{
    /// <summary>
    /// One instance serves one run: _start is fixed at construction, and _profil, the process
    /// snapshot and the watchdog flags are filled during UruchomAsync. Only the Sfera-start state
    /// and its return flag are reset, in UruchomSfereIZwalidujNip.
    /// </summary>
    public class TrybWsadowy
    {
        /// <summary>
        /// Exit codes: 0 when sending finished and the buffer logged no errors; 1 when sending
        /// finished but errors were logged; 2 on a critical failure or a watchdog abort; 3 when the
        /// run was skipped because a send for the profile was already active.
        /// </summary>
        public const int KOD_OK = 0;
        public const int KOD_BLEDY_WYSYLKI = 1;
        public const int KOD_BLAD_KRYTYCZNY = 2;
        public const int KOD_JUZ_DZIALA = 3;

        public const string AKCJA_WYSYLKA = "wysylka";
        /// <summary>
        /// Seconds the Sfera start may take before its watchdog fires. KomunikatZawieszonegoStartu
        /// divides it by 60 with integer division, so 300 is shown as "5 min".
        /// </summary>
        public const int LIMIT_STARTU_SFERY_SEKUND = 300;
        private const string PODPOWIEDZ_ZAWIESZONY_START = "Najczęstsza przyczyna: Subiekt GT pokazał przy starcie okno wymagające odpowiedzi (np. pytanie o niewysłane dokumenty do KSeF, komunikat wersji próbnej albo o aktualizacji), a w trybie wsadowym nie ma kto go zamknąć. Uruchom Subiekta GT ręcznie na tym podmiocie i operatorze, zamknij pokazane komunikaty (przy pytaniu o KSeF wyślij albo usuń niewysłane dokumenty), a potem uruchom wsad ponownie.";

        /// <summary>
        /// Three-state handshake between the main thread and the start watchdog. Whichever
        /// CompareExchange first moves the state away from STAN_START_TRWA owns the outcome; the
        /// other side backs off.
        /// </summary>
        private const int STAN_START_TRWA = 0;
        private const int STAN_START_ZAKONCZONY = 1;
        private const int STAN_START_PRZEJETY_PRZEZ_STRAZNIKA = 2;
        private int _stanStartuSfery = STAN_START_TRWA;
        /// <summary>
        /// Set once SferaService.Uruchom has returned or thrown. It is volatile because the start
        /// watchdog polls it from a timer thread.
        /// </summary>
        private volatile bool _startSferyWrocil;
        /// <summary>
        /// Set when a watchdog has decided to end the process itself. The main thread then blocks
        /// instead of writing a second report, and each watchdog's finally block calls
        /// Environment.Exit when it sees the flag.
        /// </summary>
        private volatile bool _straznikKonczyProces;

        /// <summary>
        /// Read only through Wartosc. A null dictionary from the caller is replaced by an empty
        /// case-insensitive one; a non-null dictionary keeps whatever key comparer the caller gave
        /// it.
        /// </summary>
        private readonly Dictionary<string, string> _args;
        private readonly string _nazwaProfilu;
        private readonly string _akcja;
        private readonly DateTime _start = DateTime.Now;
        /// <summary>
        /// Holds this run's log for the email body. Its BylyBledy decides between exit codes 1 and
        /// 0 and picks the report subject.
        /// </summary>
        private readonly BuforLog _bufor = new BuforLog();
        /// <summary>
        /// Log file for this profile; it is attached to the report. Lines written after the report
        /// body is built go here directly.
        /// </summary>
        private readonly PlikLog _plikLog;
        private readonly ILog _log;
        private readonly IPowiadomienia _powiadomienia;

        private Profil _profil;

        /// <summary>
        /// Marks a run skipped because of the send lock. It switches the report subject to
        /// [POMINIĘTO] and the body to the skip banner, ahead of any error banner.
        /// </summary>
        private bool _pominietoJuzDziala;

        /// <summary>
        /// Default per-document time limit. A positive -limit-dokumentu argument overrides it (see
        /// LimitDokumentuSekund).
        /// </summary>
        public const int LIMIT_DOKUMENTU_SEKUND = 900;
        /// <summary>
        /// Snapshot taken when Sfera starts: the session, the ERP PIDs already running and the
        /// start time. The document watchdog reuses it so it only kills processes this run started.
        /// </summary>
        private int _sesja;
        private HashSet<int> _subiektyPrzed = new HashSet<int>();
        private DateTime _startSfery;
        /// <summary>
        /// 0/1 flag claimed with CompareExchange, so the document watchdog acts once even though
        /// its timer keeps ticking.
        /// </summary>
        private int _straznikDokumentuZadzialal;

        /// <summary>
        /// Only trims and normalises arguments: the action is lowercased and defaults to "wysylka".
        /// Validation waits until WczytajUstawieniaIProfil, so bad arguments are logged, reported
        /// and give exit code 2 instead of throwing here.
        /// </summary>
        public TrybWsadowy(Dictionary<string, string> args)
        {
            _args = args ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _nazwaProfilu = (Wartosc("-profil")).Trim();
            string akcja = (Wartosc("-akcja")).Trim().ToLowerInvariant();
            _akcja = string.IsNullOrEmpty(akcja) ? AKCJA_WYSYLKA : akcja;

            // File logging is set up before any check, so even a missing -profil lands in a file.
            // The prefix falls back to "bez_profilu" for an empty name.
            _plikLog = new PlikLog(UstawieniaGlobalne.SciezkaLogow, PrefiksLogu(_nazwaProfilu));
            _log = new ZlozonyLog(_plikLog, _bufor);
            _powiadomienia = new CichePowiadomienia(_log);
        }

        /// <summary>
        /// Switches that alone do not mean batch mode; CzyTrybWsadowy skips them when it looks for
        /// a dash or slash switch.
        /// </summary>
        public static readonly string[] PrzelacznikiOkienkowe = { "-hidden", "-tray" };

        /// <summary>
        /// True when any argument starts with '-' or '/' and is not -hidden or -tray, compared
        /// case-insensitively. For example, {"-tray"} gives false, {"-TRAY","-profil","X"} gives
        /// true, and {"X"} gives false.
        /// </summary>
        public static bool CzyTrybWsadowy(string[] args)
        {
            if (args == null) return false;
            return args.Any(a => (a.StartsWith("-") || a.StartsWith("/")) &&
                                 !PrzelacznikiOkienkowe.Contains(a, StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Exceptions from any step inside the try become exit code 2, with a notification and an
        /// error file. Sfera is then shut down, the closing line is logged and the report is sent.
        /// The result is whatever code the flow reached: 0–3.
        /// </summary>
        public async Task<int> UruchomAsync()
        {
            int kod = KOD_OK;
            Exception bladKrytyczny = null;

            DaneProgramu dane = UstawieniaGlobalne.Pobierz_DaneDodatku();
            _log.Loguj("=== " + dane.Nazwa + " " + UstawieniaGlobalne.Wersja + " — tryb wsadowy ===", ERodzajInfo.Naglowek);
            _log.Loguj("Profil: „" + _nazwaProfilu + "”, akcja: „" + _akcja + "”.");

            try
            {
                WczytajUstawieniaIProfil();
                // The lock is checked before the license and the Sfera start, so an overlapping
                // scheduled run exits quickly without logging in to the ERP.
                if (!CzyWysylkaWolna())
                {
                    _pominietoJuzDziala = true;
                    kod = KOD_JUZ_DZIALA;
                    _log.Loguj("Pominięto uruchomienie — wsad dla profilu \"" + _nazwaProfilu + "\" już działa (żeby te same dokumenty nie poszły dwa razy). Jeśli to się powtarza, sprawdź, czy poprzedni przebieg nie zawiesił się i czy zadania w Harmonogramie nie nachodzą na siebie.", ERodzajInfo.Blad);
                }
                else
                {
                    SprawdzBramkeLicencji();
                    UruchomSfereIZwalidujNip();
                    ZaladujSlownikiSfery();
                    // WyslijAsync can itself return 3 when the lock is taken between this check
                    // and the export start.
                    kod = await WyslijAsync();
                }
            }
            catch (Exception ex)
            {
                // BladKrytycznyWsadu from the checks and any unexpected exception are handled the
                // same way; only the message differs in the report.
                bladKrytyczny = ex;
                kod = KOD_BLAD_KRYTYCZNY;
                _powiadomienia.Blad(ex.Message, "BŁĄD KRYTYCZNY");
                ZapiszPlikBleduKrytycznego(ex);
            }
            finally
            {
                // Runs on every outcome, including the skip path where Sfera was never started.
                // Its errors are swallowed so they cannot replace the exit code already chosen.
                try { SferaService.Zakoncz(); } catch { }
            }

            // The "hh" format gives only the hours part of the TimeSpan, so whole days are not
            // shown. This line is logged before the report so it appears in the emailed buffer.
            _log.Loguj("Zakończono tryb wsadowy (kod wyjścia " + kod + ", czas " + (DateTime.Now - _start).ToString(@"hh\:mm\:ss") + ").", ERodzajInfo.Naglowek);
            WyslijRaport(bladKrytyczny, kod);
            return kod;
        }

        /// <summary>
        /// Checks run in order: argument presence and the action, settings load, profile lookup,
        /// connection fields, then password decryption. The first failure throws
        /// BladKrytycznyWsadu.
        /// </summary>
        private void WczytajUstawieniaIProfil()
        {
            if (string.IsNullOrWhiteSpace(_nazwaProfilu))
                throw new BladKrytycznyWsadu("Brak wymaganego parametru -profil \"<nazwa profilu>\".");
            if (_akcja != AKCJA_WYSYLKA)
                throw new BladKrytycznyWsadu("Nieznana akcja wsadowa: \"" + _akcja + "\". Dostępne: \"" + AKCJA_WYSYLKA + "\".");

            // A settings load failure becomes critical, with the inner exception kept as the
            // cause.
            try { UIManager.Wczytaj(); }
            catch (Exception wyjatek)
            {
                throw new BladKrytycznyWsadu("Nie udało się wczytać ustawień programu — plik konfiguracji może być uszkodzony. Uruchom program w trybie okienkowym i sprawdź ustawienia. Szczegóły: " + wyjatek.Message, wyjatek);
            }
            // A load warning is not fatal; it only reaches the log.
            if (!string.IsNullOrEmpty(UIManager.OstatnieOstrzezenieWczytania))
                _log.Loguj(UIManager.OstatnieOstrzezenieWczytania, ERodzajInfo.Ostrzezenie);

            // Case-insensitive match, and the first match wins. If Profile is null, _profil stays
            // null and the error lists "(brak)".
            _profil = UIManager.Ustawienia.Profile?.FirstOrDefault(x => string.Equals(x.NazwaProfilu, _nazwaProfilu, StringComparison.OrdinalIgnoreCase));
            if (_profil == null)
            {
                List<string> dostepne = (UIManager.Ustawienia.Profile ?? new List<Profil>()).Select(x => "\"" + x.NazwaProfilu + "\"").ToList();
                throw new BladKrytycznyWsadu("Nie znaleziono profilu \"" + _nazwaProfilu + "\". Dostępne profile: " + (dostepne.Count > 0 ? string.Join(", ", dostepne) : "(brak)") + ".");
            }

            // Uses the profile's stored spelling, not the casing given in the argument.
            UIManager.Ustawienia.AktywnyProfilNazwa = _profil.NazwaProfilu;
            _log.Loguj("Wczytano profil \"" + _profil.NazwaProfilu + "\" (serwer: " + _profil.MSSQL_Adres + ", podmiot: " + _profil.ERP_Podmiot + ", operator: " + _profil.ERP_Operator + ").");

            SprawdzKonfiguracjePolaczenia();
            SprawdzDostepDoHasel();
        }

        /// <summary>
        /// Collects every missing field before throwing, so one message names them all. A saved
        /// operator password is also required, because nobody can type it in batch mode.
        /// </summary>
        private void SprawdzKonfiguracjePolaczenia()
        {
            List<string> braki = new List<string>();
            if (string.IsNullOrWhiteSpace(_profil.MSSQL_Adres)) braki.Add("adres serwera SQL");
            if (string.IsNullOrWhiteSpace(_profil.ERP_Podmiot)) braki.Add("podmiot Subiekta GT");
            if (string.IsNullOrWhiteSpace(_profil.ERP_Operator)) braki.Add("operator Subiekta GT");
            if (braki.Count > 0)
                throw new BladKrytycznyWsadu("Profil \"" + _profil.NazwaProfilu + "\" nie ma kompletu danych połączenia (brakuje: " + string.Join(", ", braki) +
                    "). Otwórz program, na ekranie startowym przetestuj połączenie z serwerem SQL, wskaż podmiot i operatora, a następnie zapisz profil.");
            if (!_profil.ERP_ZapisujHaslo)
                throw new BladKrytycznyWsadu("Profil \"" + _profil.NazwaProfilu + "\" nie ma zapisanego hasła operatora Subiekta GT (opcja „Zapamiętaj hasło” na ekranie startowym). W trybie wsadowym nie ma kto wpisać hasła.");
        }

        /// <summary>
        /// The SQL password is checked only when MSSQL_Autentykacja is false. The SMTP password is
        /// checked only when Email is set. All unreadable passwords are listed together in one
        /// error.
        /// </summary>
        private void SprawdzDostepDoHasel()
        {
            List<string> nieodszyfrowane = new List<string>();
            if (!_profil.MSSQL_Autentykacja && !SzyfrowanieHasla.CzyMoznaOdszyfrowac(_profil.MSSQL_PasswordEnc)) nieodszyfrowane.Add("hasło użytkownika SQL");
            if (!SzyfrowanieHasla.CzyMoznaOdszyfrowac(_profil.ERP_HasloEnc)) nieodszyfrowane.Add("hasło operatora Subiekta GT");
            if (_profil.Email != null && !SzyfrowanieHasla.CzyMoznaOdszyfrowac(_profil.Email.MailHasloEnc)) nieodszyfrowane.Add("hasło konta SMTP");
            if (nieodszyfrowane.Count == 0) return;

            throw new BladKrytycznyWsadu("Nie udało się odczytać haseł zapisanych w profilu (" + string.Join(", ", nieodszyfrowane) + "). Hasła są szyfrowane na konto Windows, które je zapisało, a wsad działa teraz na koncie \"" + Environment.UserName + "\". " +
                "Sprawdź w Harmonogramie Windows, czy zadanie jest uruchamiane na TYM SAMYM koncie, na którym skonfigurowano profil, i czy w zakładce „Ogólne” nie zaznaczono opcji „Nie przechowuj hasła…” — przy niej Windows startuje zadanie bez dostępu do haseł. Zalecane ustawienie: „Uruchom niezależnie od tego, czy użytkownik jest zalogowany” z podanym hasłem konta.");
        }

        /// <summary>
        /// Fails when the refreshed state is demo or the All Inclusive status is not valid. A null
        /// AllIn is treated as a fresh StatusLicencji. The reason is chosen in order: download
        /// error, blocked, expired, otherwise not found for the NIP.
        /// </summary>
        private void SprawdzBramkeLicencji()
        {
            StanLicencji stan = UstawieniaGlobalne.OdswiezStanLicencji(_profil.Licencja_NIP, _profil.Licencja_Klucz);
            if (UstawieniaGlobalne.Demo)
                throw new BladKrytycznyWsadu("Tryb wsadowy wymaga aktywnej licencji — program działałby w trybie demo. " + UstawieniaGlobalne.OpisPowoduDemo());
            string nip = (_profil.Licencja_NIP ?? "").Trim();
            StatusLicencji allIn = stan.AllIn ?? new StatusLicencji();
            if (!allIn.Wazna)
            {
                string powod;
                if (allIn.BladPobrania)
                    powod = "nie udało się pobrać danych licencji All Inclusive (problem z połączeniem, firewall/proxy lub serwer licencji chwilowo niedostępny) — jeżeli posiadasz aktywny pakiet, sprawdź status licencji w oknie programu" + (string.IsNullOrEmpty(allIn.BladPobraniaOpis) ? "" : ". Szczegóły: " + allIn.BladPobraniaOpis);
                else if (allIn.Zablokowana)
                    powod = "licencja All Inclusive jest zablokowana" + (string.IsNullOrEmpty(allIn.Powod) ? "" : " — " + allIn.Powod);
                else if (allIn.Wygasla)
                    powod = "licencja All Inclusive wygasła" + (allIn.WaznaDo.HasValue ? " (ważna do " + allIn.WaznaDo.Value.ToString("yyyy-MM-dd") + ")" : "");
                else
                    powod = "nie odnaleziono licencji All Inclusive dla NIP " + nip + ". Szczegóły pakietu: " + UstawieniaGlobalne.LinkAllInclusive;
                throw new BladKrytycznyWsadu("Tryb wsadowy (uruchamianie z Harmonogramu Windows) wymaga aktywnej licencji All Inclusive — " + powod + ".");
            }
            _log.Loguj("Licencja podstawowa oraz All Inclusive — aktywne.", ERodzajInfo.Sukces);
        }

        private void UruchomSfereIZwalidujNip()
        {
            _log.Loguj("Uruchamianie Sfery Subiekta GT (to może chwilę potrwać)...");
            // Chained assignments keep locals for the start-watchdog closure and fields for the
            // later document watchdog.
            int sesja = _sesja = Process.GetCurrentProcess().SessionId;
            // PIDs of ERP processes already running in this session before the start;
            // ZamknijWlasnegoSubiekta never kills these.
            HashSet<int> subiektyPrzed = _subiektyPrzed = new HashSet<int>(ProcesySubiekta(sesja).Select(p => p.Id));
            DateTime startSfery = _startSfery = DateTime.Now;
            _stanStartuSfery = STAN_START_TRWA;
            _startSferyWrocil = false;

            // One-shot timer firing after LIMIT_STARTU_SFERY_SEKUND. Disposing it at the end of
            // the using block stops later firings, but a callback already queued can still run.
            // The state CompareExchange covers that case.
            using (new Timer(_ => StraznikStartuSfery(sesja, subiektyPrzed, startSfery), null,
                   TimeSpan.FromSeconds(LIMIT_STARTU_SFERY_SEKUND), Timeout.InfiniteTimeSpan))
            {
                Exception bladStartu = null;
                // wygral is true only if the main thread moved the state from TRWA to ZAKONCZONY
                // before the watchdog claimed it.
                bool wygral;
                try { SferaService.Uruchom(false, _profil.MSSQL_Adres, _profil.ERP_Podmiot, _profil.MSSQL_Autentykacja, _profil.MSSQL_User, _profil.MSSQL_Password, _profil.ERP_Operator, _profil.ERP_Haslo); }
                catch (Exception ex) { bladStartu = ex; }
                finally { wygral = Interlocked.CompareExchange(ref _stanStartuSfery, STAN_START_ZAKONCZONY, STAN_START_TRWA) == STAN_START_TRWA; _startSferyWrocil = true; }

                // The watchdog won and has already logged. If it is ending the process, this
                // thread blocks forever so it cannot report a second time before Environment.Exit.
                // Otherwise the start returned within the watchdog's 30-second grace and a
                // critical error is thrown here, carrying the start error if there was one.
                if (!wygral)
                {
                    if (_straznikKonczyProces) Thread.Sleep(Timeout.Infinite);
                    throw new BladKrytycznyWsadu(KomunikatZawieszonegoStartu() + " i został przerwany." + (bladStartu != null ? (" (Subiekt: " + bladStartu.Message.Trim() + ")") : ""), bladStartu);
                }
                // A start failure inside the time limit gets a description that may add the
                // Sfera-license hint.
                if (bladStartu != null)
                    throw new BladKrytycznyWsadu(OpisBleduStartuSfery(bladStartu.Message), bladStartu);
            }
            _log.Loguj("Sfera uruchomiona, operator \"" + _profil.ERP_Operator + "\" zalogowany.", ERodzajInfo.Sukces);

            // NIP is compared after login because the entity's NIP is read through the Sfera
            // session. Failing to send the start log to the license server only gives a warning.
            string nip = (_profil.Licencja_NIP ?? "").Trim();
            string nipPodmiotu = SferaService.PobierzNipPodmiotu();
            if (!UstawieniaGlobalne.NipZgodny(nip, nipPodmiotu))
                throw new BladKrytycznyWsadu("Niezgodność numerów NIP — uruchomienie zablokowane. Licencja przypisana jest do NIP: " + nip + ", a wybrany w profilu podmiot Subiekta GT ma NIP: " + (string.IsNullOrEmpty(nipPodmiotu) ? "(nie odczytano)" : nipPodmiotu) + ". Popraw profil tak, by podmiot zgadzał się z zakupioną licencją.");
            _log.Loguj("NIP podmiotu (" + nipPodmiotu + ") zgodny z NIP licencji.");

            if (LogSerwera.WyslijLogUruchomienia(nip, nipPodmiotu, _profil.ERP_Podmiot))
                _log.Loguj("Wysłano log uruchomienia do serwera licencji.");
            else
                _log.Loguj("Nie udało się wysłać logu uruchomienia do serwera licencji (bez wpływu na wysyłkę).", ERodzajInfo.Ostrzezenie);
        }

        /// <summary>
        /// Appends the license hint only when BrakSferyWindow.CzyBladLicencjiSfery recognises the
        /// message.
        /// </summary>
        private static string OpisBleduStartuSfery(string komunikatSubiekta)
        {
            string opis = "Nie udało się uruchomić Sfery Subiekta GT: " + komunikatSubiekta;
            if (BrakSferyWindow.CzyBladLicencjiSfery(komunikatSubiekta))
                opis += " Sfera dla Subiekta GT to licencja firmy InsERT wymagana do pracy tego programu — sprawdź jej stan w Subiekcie GT: Pomoc → InfoSfera (tam też aktywacja 15-dniowej wersji próbnej); odnowienie zamów u InsERT albo w zenrilor.pl.";
            return opis;
        }

        /// <summary>
        /// Runs on a timer thread once the start limit passes. If it claims the state, it logs the
        /// hint, kills this run's ERP processes, then polls once a second for up to 30 s for
        /// Uruchom to return. If it returns, the main thread reports. If not, this method writes
        /// the error file, the closing line and the report itself, and the finally block exits with
        /// code 2.
        /// </summary>
        private void StraznikStartuSfery(int sesja, HashSet<int> subiektyPrzed, DateTime startSfery)
        {
            try
            {
                // The main thread already finished the start, so the watchdog does nothing.
                if (Interlocked.CompareExchange(ref _stanStartuSfery, STAN_START_PRZEJETY_PRZEZ_STRAZNIKA, STAN_START_TRWA) != STAN_START_TRWA) return;

                _log.Loguj(KomunikatZawieszonegoStartu() + ". " + PODPOWIEDZ_ZAWIESZONY_START, ERodzajInfo.Blad);
                ZamknijWlasnegoSubiekta(sesja, subiektyPrzed, startSfery);

                // Killing the process can make the blocked Uruchom call return with an error; the
                // loop gives it up to 30 one-second sleeps to do so.
                for (int i = 0; i < 30 && !_startSferyWrocil; i++) Thread.Sleep(1000);
                if (_startSferyWrocil) return;

                // Set before reporting, so a late return on the main thread blocks instead of
                // sending a duplicate report.
                _straznikKonczyProces = true;
                BladKrytycznyWsadu blad = new BladKrytycznyWsadu(KomunikatZawieszonegoStartu() + ". " + PODPOWIEDZ_ZAWIESZONY_START);
                _powiadomienia.Blad(blad.Message, "BŁĄD KRYTYCZNY");
                ZapiszPlikBleduKrytycznego(blad);
                _log.Loguj("Zakończono tryb wsadowy (kod wyjścia " + KOD_BLAD_KRYTYCZNY + ", czas " + (DateTime.Now - _start).ToString(@"hh\:mm\:ss") + ").", ERodzajInfo.Naglowek);
                WyslijRaport(blad, KOD_BLAD_KRYTYCZNY);
            }
            catch (Exception ex)
            {
                try { _log.Loguj("Strażnik startu Sfery: " + ex.GetType().Name + ": " + ex.Message, ERodzajInfo.Blad); } catch { }
                // If the watchdog itself fails while the start is still hanging, the process is
                // still ended, to avoid waiting forever.
                if (!_startSferyWrocil) _straznikKonczyProces = true;
            }
            finally
            {
                if (_straznikKonczyProces) Environment.Exit(KOD_BLAD_KRYTYCZNY);
            }
        }

        /// <summary>
        /// Kills only ERP processes that look like this run's. A process must not be in the
        /// pre-start snapshot, must have started no earlier than 5 s before startSfery, and must
        /// have an empty window title, the generic title, or a title beginning with the entity name
        /// plus " na serwerze ". For example, with a start at 10:00:00, a process started at
        /// 09:59:57 qualifies and one started at 09:59:50 is skipped.
        /// </summary>
        private int ZamknijWlasnegoSubiekta(int sesja, HashSet<int> subiektyPrzed, DateTime startSfery)
        {
            int zamkniete = 0;
            foreach (Process proces in ProcesySubiekta(sesja))
            {
                try
                {
                    if (subiektyPrzed.Contains(proces.Id)) continue;
                    if (proces.StartTime < startSfery.AddSeconds(-5))
                        continue;

                    string tytul = (proces.MainWindowTitle ?? "").Trim();
                    bool uTegoProfilu = tytul.Length == 0
                                        || tytul.Equals("Subiekt GT", StringComparison.OrdinalIgnoreCase)
                                        || tytul.StartsWith(_profil.ERP_Podmiot + " na serwerze ", StringComparison.OrdinalIgnoreCase);
                    if (!uTegoProfilu) continue;

                    _log.Loguj("Zamykam zawieszony proces Subiekta GT (PID " + proces.Id + ", okno „" + tytul + "”).", ERodzajInfo.Ostrzezenie);
                    proces.Kill();
                    zamkniete++;
                }
                catch (Exception exZamykania)
                {
                    _log.Loguj("Nie udało się zamknąć procesu Subiekta GT (PID " + proces.Id + "): " + exZamykania.Message, ERodzajInfo.Ostrzezenie);
                }
            }
            // Zero kills triggers advice to end a hung process by hand, because it still occupies
            // a license seat.
            if (zamkniete == 0)
                _log.Loguj("Nie znaleziono procesu Subiekta GT uruchomionego przez ten przebieg — jeśli w Menedżerze zadań został zawieszony Subiekt, zakończ go ręcznie (zajmuje stanowisko licencji).", ERodzajInfo.Ostrzezenie);
            return zamkniete;
        }

        /// <summary>
        /// Reads -limit-dokumentu and accepts only a positive integer. "120" gives 120, while "0",
        /// "-5", "abc" or a missing value give 900.
        /// </summary>
        private int LimitDokumentuSekund()
        {
            string raw = Wartosc("-limit-dokumentu").Trim();
            int sekundy;
            if (raw.Length > 0 && int.TryParse(raw, out sekundy) && sekundy > 0)
                return sekundy;
            return LIMIT_DOKUMENTU_SEKUND;
        }

        /// <summary>
        /// Called on each timer tick while the export runs. It acts only if the end event has not
        /// fired, a document is in progress, that document's time has reached the limit, and it is
        /// the first time acting. It then marks the export, stops it, kills this run's ERP
        /// processes, and waits up to 60 s for the end event. If the event arrives, WyslijAsync
        /// returns 2 through the flag; otherwise this method reports and the process exits with
        /// code 2.
        /// </summary>
        private void StraznikDokumentu(TaskCompletionSource<bool> koniec, int limitSekund)
        {
            try
            {
                if (koniec.Task.IsCompleted) return;
                TimeSpan? czas = EksportService.CzasBiezacegoDokumentu;
                if (!czas.HasValue) return;
                if (czas.Value.TotalSeconds < limitSekund) return;
                if (Interlocked.CompareExchange(ref _straznikDokumentuZadzialal, 1, 0) != 0) return;

                string numer = EksportService.NumerBiezacegoDokumentu;
                _log.Loguj("Dokument " + numer + " jest przetwarzany od " + ((int)czas.Value.TotalSeconds) + " s — przekroczono limit " + limitSekund + " s na jeden dokument. " +
                           "Najczęstsza przyczyna: Subiekt GT albo sterownik drukarki (PDF) pokazał okno wymagające odpowiedzi, a w trybie wsadowym nie ma kto go zamknąć. " +
                           "Przerywam przebieg; dokumenty, które nie zostały wysłane, pójdą w następnym uruchomieniu. Uruchom Subiekta GT ręcznie na tym podmiocie, wydrukuj ten dokument do PDF i zamknij pokazane komunikaty.", ERodzajInfo.Blad);

                // Set before Zatrzymaj, so WyslijAsync sees the abort once the end event releases
                // it.
                EksportService.PrzerwanoPrzezStraznikaDokumentu = true;
                EksportService.Zatrzymaj();
                ZamknijWlasnegoSubiekta(_sesja, _subiektyPrzed, _startSfery);
                // Blocks the timer thread for up to 60 s. The timer's other ticks return early
                // because _straznikDokumentuZadzialal is already 1.
                if (koniec.Task.Wait(TimeSpan.FromSeconds(60)))
                    return;
                _straznikKonczyProces = true;
                BladKrytycznyWsadu blad = new BladKrytycznyWsadu("Przebieg przerwany przez strażnika dokumentu: " + numer + " przetwarzany dłużej niż " + limitSekund + " s, a pętla wysyłki nie zakończyła się po zamknięciu Subiekta. Dokumenty niewysłane pójdą w następnym uruchomieniu.");
                _powiadomienia.Blad(blad.Message, "BŁĄD KRYTYCZNY");
                ZapiszPlikBleduKrytycznego(blad);
                _log.Loguj("Zakończono tryb wsadowy (kod wyjścia " + KOD_BLAD_KRYTYCZNY + ", czas " + (DateTime.Now - _start).ToString(@"hh\:mm\:ss") + ").", ERodzajInfo.Naglowek);
                WyslijRaport(blad, KOD_BLAD_KRYTYCZNY);
            }
            catch (Exception ex)
            {
                // Unexpected errors are only logged; the process is ended only if the flag was
                // already set before the failure.
                try { _log.Loguj("Strażnik dokumentu: " + ex.GetType().Name + ": " + ex.Message, ERodzajInfo.Blad); } catch { }
            }
            finally
            {
                if (_straznikKonczyProces) Environment.Exit(KOD_BLAD_KRYTYCZNY);
            }
        }

        private static string KomunikatZawieszonegoStartu()
        {
            return "Nie udało się uruchomić Sfery Subiekta GT — start nie zakończył się w ciągu " + LIMIT_STARTU_SFERY_SEKUND / 60 + " min";
        }

        /// <summary>
        /// Returns ERP processes named "Subiekt" in the given session and disposes the others. A
        /// process whose session cannot be read is skipped. If enumeration fails, the error is
        /// logged and the list gathered so far, possibly empty, is returned.
        /// </summary>
        private List<Process> ProcesySubiekta(int sesja)
        {
            List<Process> procesy = new List<Process>();
            try
            {
                foreach (Process proces in Process.GetProcessesByName("Subiekt"))
                {
                    try
                    {
                        if (proces.SessionId == sesja) procesy.Add(proces);
                        else proces.Dispose();
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception ex)
            {
                try { _log.Loguj("Nie udało się odczytać listy procesów Subiekta GT: " + ex.Message, ERodzajInfo.Ostrzezenie); } catch { }
            }
            return procesy;
        }

        /// <summary>
        /// Both lists must load. The message explains that without them the run would select no
        /// documents, so the run stops as critical.
        /// </summary>
        private void ZaladujSlownikiSfery()
        {
            try
            {
                ZapytaniaSqlService.PobierzMagazyny(false);
                ZapytaniaSqlService.Pobierzkategorie();
            }
            catch (Exception ex)
            {
                throw new BladKrytycznyWsadu("Nie udało się wczytać listy magazynów/kategorii ze Sfery Subiekta GT: " + ex.Message + ". Bez tego wsad nie wybrałby żadnych dokumentów do wysyłki.", ex);
            }
            _log.Loguj("Wczytano słowniki ze Sfery (magazyny: " + ZapytaniaSqlService.Magazyny.Count + ", kategorie: " + ZapytaniaSqlService.Kategorie.Count + ").");
        }

        /// <summary>
        /// Attaches handlers to EksportService's static events, sets its flags, and starts the
        /// export. If the start fails, the cause is read from flags in order: lock (code 3), demo
        /// license (critical), else profile validation (critical). Otherwise it awaits the end
        /// event under the document watchdog and maps the flags and buffered errors to a code.
        /// </summary>
        private async Task<int> WyslijAsync()
        {
            // RunContinuationsAsynchronously keeps the rest of this method from running inline on
            // whatever thread raises OnKoniec.
            TaskCompletionSource<bool> koniec = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            Action<WiadomoscLoga> naLog = w =>
            {
                if (w != null && !string.IsNullOrEmpty(w.Wiadomosc))
                    _log.Loguj(w.Wiadomosc, w.RodzajInfo);
            };
            // TrySetResult ignores repeated end events instead of throwing.
            Action naKoniec = () => koniec.TrySetResult(true);

            EksportService.OnLog += naLog;
            EksportService.OnKoniec += naKoniec;
            // Resets the static flags this method reads after a failed start, so values from
            // earlier runs in the process cannot mislead it.
            EksportService.PrzerwijGdyDemo = true;
            EksportService.PrzerwanoBrakLicencji = false;
            EksportService.PrzerwanoBlokada = false;

            try
            {
                _log.Loguj("Rozpoczynanie wysyłki dokumentów...");
                if (!EksportService.Uruchom(true))
                {
                    if (EksportService.PrzerwanoBlokada)
                    {
                        _pominietoJuzDziala = true;
                        _log.Loguj("Pominięto uruchomienie — wysyłka dla profilu \"" + _nazwaProfilu + "\" ruszyła w międzyczasie z innego miejsca (okno programu albo drugie zadanie). Nic nie wysłano, żeby te same dokumenty nie poszły dwa razy.", ERodzajInfo.Blad);
                        return KOD_JUZ_DZIALA;
                    }
                    if (EksportService.PrzerwanoBrakLicencji)
                        throw new BladKrytycznyWsadu("Nie wysłano nic — stan licencji sprawdzony tuż przed wysyłką wskazał tryb demo. " + UstawieniaGlobalne.OpisPowoduDemo());
                    throw new BladKrytycznyWsadu("Wysyłka nie wystartowała — ustawienia profilu \"" + _profil.NazwaProfilu + "\" nie przeszły walidacji (szczegóły powyżej w logu). Najczęstsza przyczyna to brak wybranego typu dokumentu lub magazynu w ustawieniach profilu.");
                }

                int limitDok = LimitDokumentuSekund();
                // Tick period is the limit capped at 30 s and at least 1 s. A limit of 900 gives
                // 30 s ticks, and a limit of 10 gives 10 s ticks. A document can therefore overrun
                // the limit by up to one period before the watchdog notices.
                int okres = Math.Max(1, Math.Min(30, limitDok));
                using (new Timer(_ => StraznikDokumentu(koniec, limitDok), null, TimeSpan.FromSeconds(okres), TimeSpan.FromSeconds(okres)))
                    await koniec.Task;

                // Watchdog aborts give code 2 even though no exception reached UruchomAsync.
                if (EksportService.PrzerwanoPrzezStraznikaDokumentu) return KOD_BLAD_KRYTYCZNY;
                if (EksportService.PrzerwanoPrzezWatchdog) return KOD_BLAD_KRYTYCZNY;

                return _bufor.BylyBledy ? KOD_BLEDY_WYSYLKI : KOD_OK;
            }
            finally
            {
                // Static events outlive this instance; removing the handlers stops later exports
                // from logging into this run or completing its task.
                EksportService.OnLog -= naLog;
                EksportService.OnKoniec -= naKoniec;
                EksportService.PrzerwijGdyDemo = false;
            }
        }

        /// <summary>
        /// A failure to read the lock is treated as critical rather than as free, so an unreadable
        /// lock never leads to a second send.
        /// </summary>
        private bool CzyWysylkaWolna()
        {
            try { return BlokadaWysylki.CzyWolna(_nazwaProfilu); }
            catch (Exception ex)
            {
                throw new BladKrytycznyWsadu("Nie udało się sprawdzić blokady wysyłki dla profilu \"" + _nazwaProfilu + "\": " + ex.Message + ". Przerwano, żeby nie zdublować wysyłki.", ex);
            }
        }

        /// <summary>
        /// Sends the HTML report only after passing these gates in order: a profile with report
        /// settings exists, reporting is enabled, an admin address is set, and the "errors only"
        /// mode is not suppressing a clean run. The subject prefix follows the same priority as the
        /// body: skip, critical, errors, OK. Send success or failure goes only to the log file,
        /// because the body has already been built.
        /// </summary>
        private void WyslijRaport(Exception bladKrytyczny, int kod)
        {
            Profil profilRaportu = ProfilDoRaportu();
            if (profilRaportu == null)
            {
                _log.Loguj("Nie ma jak wysłać raportu — nie wczytano profilu z kontem SMTP.", ERodzajInfo.Ostrzezenie);
                return;
            }
            if (!profilRaportu.Logi_WysylajRaport)
            {
                _log.Loguj("Wysyłka raportu z trybu wsadowego jest wyłączona w profilu — pomijam (log zapisany w pliku).");
                return;
            }
            string adres = (profilRaportu.Logi_AdresAdmina ?? "").Trim();
            if (string.IsNullOrWhiteSpace(adres))
            {
                _log.Loguj("Wysyłka raportu włączona, ale nie podano adresu administratora — pomijam.", ERodzajInfo.Ostrzezenie);
                return;
            }

            // Errors count when a critical exception exists or the buffer logged an error.
            bool bylyBledy = bladKrytyczny != null || _bufor.BylyBledy;
            if (profilRaportu.Logi_Tryb == ETrybRaportu.TylkoBledy && !bylyBledy)
            {
                _log.Loguj("Bez błędów, a raport ustawiony na „tylko błędy” — nie wysyłam.");
                return;
            }

            try
            {
                string temat = (_pominietoJuzDziala ? "[POMINIĘTO] " : (bladKrytyczny != null ? "[BŁĄD KRYTYCZNY] " : (bylyBledy ? "[BŁĘDY] " : "[OK] "))) + "Wysyłanie dokumentów — profil \"" + _nazwaProfilu + "\"";
                List<string> zalaczniki = new List<string>();
                // The log file is attached only if it exists; a failing existence check just
                // leaves it out.
                try { if (File.Exists(_plikLog.SciezkaPliku)) zalaczniki.Add(_plikLog.SciezkaPliku); } catch { }

                MailSender.SendMail(adres, temat, TrescRaportu(bladKrytyczny, bylyBledy), zalaczniki, null);
                _plikLog.Loguj("Wysłano raport z trybu wsadowego na adres: " + adres + ".", ERodzajInfo.Zwykly);
            }
            catch (Exception ex)
            {
                _plikLog.Loguj("Nie udało się wysłać raportu na adres " + adres + ": " + ex.Message, ERodzajInfo.Blad);
            }
        }

        /// <summary>
        /// Falls back to the active profile only when _profil failed to load and the active profile
        /// has reporting enabled and an admin address. Any error gives null, which skips the
        /// report.
        /// </summary>
        private Profil ProfilDoRaportu()
        {
            if (_profil != null) return _profil;
            try
            {
                Profil aktywny = UIManager.Ustawienia?.Aktywny;
                if (aktywny != null && aktywny.Logi_WysylajRaport && !string.IsNullOrWhiteSpace(aktywny.Logi_AdresAdmina))
                {
                    _log.Loguj("Raport wysyłany kontem profilu aktywnego (\"" + aktywny.NazwaProfilu + "\"), bo profilu \"" + _nazwaProfilu + "\" nie udało się wczytać.");
                    return aktywny;
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Builds the email body as inline-styled HTML: a summary table, then at most one banner
        /// (skip, critical, or errors, in that priority), then the escaped buffered log. Every
        /// dynamic value passes through Esc.
        /// </summary>
        private string TrescRaportu(Exception bladKrytyczny, bool bylyBledy)
        {
            Func<string, string, string> linia = (etykieta, wartosc) => "<tr><td style=\"padding:2px 12px 2px 0; color:#666;\">" + Esc(etykieta) + "</td><td style=\"padding:2px 0;\"><b>" + Esc(wartosc) + "</b></td></tr>";
            StringBuilder sb = new StringBuilder();
            sb.Append("<div style=\"font-family:Segoe UI,Arial,sans-serif; font-size:14px; color:#333;\">");
            sb.Append("<p style=\"font-size:16px; margin:0 0 12px 0;\"><b>Automatyczne wysyłanie dokumentów</b> — raport z uruchomienia w tle</p>");
            sb.Append("<table style=\"border-collapse:collapse; font-size:13px;\">");
            sb.Append(linia("Profil:", _nazwaProfilu));
            sb.Append(linia("Akcja:", _akcja));
            sb.Append(linia("Podmiot GT:", _profil != null ? _profil.ERP_Podmiot : "(nie wczytano)"));
            sb.Append(linia("Uruchomiono:", _start.ToString("yyyy-MM-dd HH:mm:ss")));
            sb.Append(linia("Zakończono:", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            sb.Append(linia("Komputer:", Environment.MachineName));
            sb.Append("</table>");

            if (_pominietoJuzDziala)
            {
                sb.Append("<div style=\"margin:16px 0; padding:12px; background:#fff5f5; border-left:4px solid #d30505;\">");
                sb.Append("<b style=\"color:#d30505;\">Ten przebieg został POMINIĘTY — nic nie wysłano.</b><br>");
                sb.Append("Wsad dla tego profilu już działał, więc kolejne uruchomienie zostało wstrzymane, aby te same dokumenty nie poszły dwa razy. Jeśli powtarza się to codziennie, sprawdź, czy poprzedni przebieg nie zawiesił się oraz czy zadania w Harmonogramie nie nachodzą na siebie.");
                sb.Append("</div>");
            }
            else if (bladKrytyczny != null)
            {
                sb.Append("<div style=\"margin:16px 0; padding:12px; background:#fff5f5; border-left:4px solid #d30505;\">");
                sb.Append("<b style=\"color:#d30505;\">Zaplanowane zadanie NIE zostało wykonane.</b><br>");
                sb.Append(Esc(bladKrytyczny.Message));
                sb.Append("</div>");
            }
            else if (bylyBledy)
            {
                sb.Append("<div style=\"margin:16px 0; padding:12px; background:#fffcf5; border-left:4px solid #f68a00;\">");
                sb.Append("Operacja zakończona, ale wystąpiły błędy — szczegóły w logu poniżej.");
                sb.Append("</div>");
            }

            sb.Append("<p style=\"margin:16px 0 4px 0; color:#666;\">Log z tego uruchomienia (pełny log w załączniku):</p>");
            sb.Append("<pre style=\"font-family:Consolas,monospace; font-size:12px; background:#f8f8f8; border:1px solid #eee; padding:10px; white-space:pre-wrap;\">");
            // The buffer as it stands now, so it includes the closing line logged just before the
            // report.
            sb.Append(Esc(_bufor.Tekst()));
            sb.Append("</pre>");
            sb.Append("<p style=\"color:#888; font-size:11px; margin-top:16px;\">Wiadomość wygenerowana automatycznie przez dodatek Automatyczne wysyłanie dokumentów (ZENRILOR) " + Esc(UstawieniaGlobalne.Wersja) + ".</p>");
            sb.Append("</div>");
            return sb.ToString();
        }

        /// <summary>
        /// Writes the message and stack trace into the settings folder, in a file named from the
        /// safe profile name and its hash. WriteAllText replaces the previous file for the same
        /// profile, and any write failure is ignored.
        /// </summary>
        private void ZapiszPlikBleduKrytycznego(Exception ex)
        {
            try
            {
                string sciezka = Path.Combine(UstawieniaGlobalne.FolderUstawienUI, "blad_krytyczny_" + BezpiecznaNazwa(_nazwaProfilu, 40) + "_" + SkrotProfilu(_nazwaProfilu) + ".log");
                string tresc = "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "] Profil: \"" + _nazwaProfilu + "\", akcja: \"" + _akcja + "\"" + Environment.NewLine +
                               ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace;
                File.WriteAllText(sciezka, tresc, Encoding.UTF8);
            }
            catch { }
        }

        /// <summary>
        /// A missing key and a null value both give "", so callers can call Trim without a null
        /// check.
        /// </summary>
        private string Wartosc(string klucz)
        {
            string wartosc;
            return _args.TryGetValue(klucz, out wartosc) ? (wartosc ?? "") : "";
        }

        /// <summary>
        /// Replaces '&amp;' first so the entities added afterwards are not escaped again. Quotes
        /// are left alone because the values go only into element content.
        /// </summary>
        private static string Esc(string s)
        {
            return (s ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        /// <summary>
        /// Trims the name and turns invalid file-name characters and spaces into '_', then cuts it
        /// to maksDlugosc. For example, "Sklep A" becomes "Sklep_A". A null or blank name gives
        /// "bez_profilu".
        /// </summary>
        public static string BezpiecznaNazwa(string nazwa, int maksDlugosc = 200)
        {
            if (string.IsNullOrWhiteSpace(nazwa)) return "bez_profilu";
            char[] zabronione = Path.GetInvalidFileNameChars();
            string czysta = new string(nazwa.Trim().Select(c => zabronione.Contains(c) || c == ' ' ? '_' : c).ToArray());
            return czysta.Length <= maksDlugosc ? czysta : czysta.Substring(0, maksDlugosc);
        }

        /// <summary>
        /// Hashes the trimmed, lowercased name with SHA-256 and keeps the first 4 bytes as 8
        /// uppercase hex digits. Names that sanitise or truncate to the same string still get
        /// different suffixes, while names differing only in case share one.
        /// </summary>
        public static string SkrotProfilu(string nazwaProfilu)
        {
            string znormalizowana = (nazwaProfilu ?? "").Trim().ToLowerInvariant();
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(znormalizowana));
                return BitConverter.ToString(hash, 0, 4).Replace("-", "");
            }
        }

        /// <summary>
        /// Log prefix in the form "wsad_" plus the safe name (at most 40 characters), "_", and the
        /// 8-digit hash. The error file in ZapiszPlikBleduKrytycznego uses the same name and hash
        /// parts.
        /// </summary>
        public static string PrefiksLogu(string nazwaProfilu)
        {
            return "wsad_" + BezpiecznaNazwa(nazwaProfilu, 40) + "_" + SkrotProfilu(nazwaProfilu);
        }

        /// <summary>
        /// Location of the running assembly, or "" if it cannot be read.
        /// </summary>
        public static string SciezkaExe()
        {
            try { return System.Reflection.Assembly.GetExecutingAssembly().Location ?? ""; }
            catch { return ""; }
        }

        /// <summary>
        /// Produces the same -profil switch the constructor reads, with the name in double quotes.
        /// </summary>
        public static string ArgumentyWsadu(string nazwaProfilu)
        {
            return "-profil \"" + nazwaProfilu + "\"";
        }

        /// <summary>
        /// Full command line: the quoted assembly path followed by the batch arguments.
        /// </summary>
        public static string PolecenieWsadu(string nazwaProfilu)
        {
            return "\"" + SciezkaExe() + "\" " + ArgumentyWsadu(nazwaProfilu);
        }
    }
}
