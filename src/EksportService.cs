/*
 * Runs one background pass that emails sales documents to their contractors. Uruchom checks the
 * Sfera connection, then Eksportuj or EksportujRecznie validates the active profile's settings,
 * refreshes the licence, takes a per-profile lock and starts the BackgroundWorker. DoWork picks
 * the document ids and loads each document. It writes the chosen Excel, XML and PDF files, mails
 * them, stamps the send date into a custom field and deletes the files; log lines and progress go
 * through ReportProgress to ProgressChanged and out through the static events. All state is static
 * and shared between the caller's thread and the worker, so WczytajUstawienia must fill uiSettings
 * before RunWorkerAsync. The lock is released in RunWorkerCompleted, or at once if the start
 * fails.
 */
using zenrilor;
using zenrilor.PreEncjeERP;
using zensatia.UI_UserSettings;
using ApiNexoDodatki;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;

namespace zensatia
{
    /// <summary>
    /// Static, with one shared worker, so at most one pass runs at a time in the process; every
    /// start path goes through Uruchom.
    /// </summary>
    public static class EksportService
    {
        /// <summary>
        /// Ustawiaj przed wywołaniem Uruchom - gdy true, eksport przerwie się jeżeli program nie będzie miał pełnej licencji
        /// </summary>
        public static bool PrzerwijGdyDemo = false;
        /// <summary>
        /// True gdy ostatnie Uruchom nie wystartowało bo program nie ma pełnej licencji (dla trybu cichego)
        /// </summary>
        public static bool PrzerwanoBrakLicencji = false;
        /// <summary>
        /// True gdy ostatnie Uruchom nie wystartowało bo inna wysyłka dla tego profilu trwa już teraz
        /// (blokada pliku). Wołający NIE powinien wtedy przesuwać zaplanowanego czasu startu.
        /// </summary>
        public static bool PrzerwanoBlokada = false;
        /// <summary>
        /// Handle returned by Serwis.BlokadaWysylki.Zajmij. It stays set from ZajmijBlokade until
        /// ZwolnijBlokade disposes it, and it is null whenever no pass holds the profile lock.
        /// </summary>
        private static Serwis.BlokadaWysylki blokadaWysylki;
        /// <summary>
        /// The one worker behind every pass; its flags and handlers are set once in the static
        /// constructor, and Pracuje reports its IsBusy state.
        /// </summary>
        private static readonly BackgroundWorker backgroundWorker1 = new BackgroundWorker();
        /// <summary>
        /// Ids processed by the current pass. DoWork replaces the list at its start, so a failed
        /// query leaves it empty, and RunWorkerCompleted checks its Count to decide whether to
        /// publish the pass duration.
        /// </summary>
        private static List<int> dokIds = new List<int>();
        /// <summary>
        /// Incremented in the finally block for every document handled, sent or not, and only ever
        /// incremented here, so the demo limit (skip once it exceeds 9) holds across passes for the
        /// life of the process.
        /// </summary>
        private static int GlobalnyLicznikMaili = 0;
        /// <summary>
        /// Source of the random per-mail anti-spam pause length.
        /// </summary>
        private static Random rdm = new Random();
        /// <summary>
        /// Manual selection for the next pass. EksportujRecznie fills it with a copy of the
        /// caller's ids and Eksportuj sets it to an empty list; DoWork treats null or empty as
        /// "query the documents by the profile filters".
        /// </summary>
        private static List<int> idDokWybranychRecznie = new List<int>();
        /// <summary>
        /// Set by Zatrzymaj, by Eksportuj when called during a pass, and by the mail watchdog;
        /// DoWork clears it at the start, and RunWorkerCompleted uses it to choose between the
        /// "Zatrzymano" and "Zakończono" texts.
        /// </summary>
        private static bool Zatrzymano = false;

        /// <summary>
        /// OnLog is raised by DodajLog for every message; the other events map worker progress,
        /// status text and start and end of a pass for the window.
        /// </summary>
        public static event Action<WiadomoscLoga> OnLog;
        public static event Action<int> OnPostep;
        public static event Action<string> OnStatus;
        public static event Action OnKoniec;
        public static event Action OnStart;

        public static event Action OnCzyscLogi;

        /// <summary>Wywoływane gdy przed przebiegiem nie udało się ponownie połączyć ze Sferą Subiekta GT.</summary>
        public static event Action OnSferaUtracona;

        /// <summary>
        /// The null-conditional always sees the readonly field initialised, so this is simply the
        /// worker's IsBusy.
        /// </summary>
        public static bool Pracuje => backgroundWorker1?.IsBusy ?? false;

        /// <summary>True gdy bieżący przebieg wysyłki został przerwany awaryjnie (serwer poczty nie odpowiadał kilka razy pod rząd)</summary>
        public static bool PrzerwanoPrzezWatchdog { get; private set; } = false;

        /// <summary>
        /// Ile razy z rzędu wysyłka maila zakończyła się timeoutem (brak łączności z serwerem SMTP).
        /// Po osiągnięciu LIMIT_BLEDOW_MAILA_POD_RZAD przebieg jest przerywany. Resetowany przy każdym udanym mailu.
        /// </summary>
        private const int LIMIT_BLEDOW_MAILA_POD_RZAD = 10;
        /// <summary>
        /// Raised by WyslijPliki_1Dok on each BladTimeoutSmtp, set back to 0 after a sent mail or
        /// any other mail error, and reset at the start of the document loop. Example: nine
        /// timeouts and then a success leave it at 0, while ten timeouts in a row reach the limit
        /// and the loop breaks.
        /// </summary>
        private static int bledyMailaPodRzad = 0;

        /// <summary>Numer bieżącego dokumentu (przed wczytaniem dokumentu — jego ID).</summary>
        private static volatile string _numerBiezacegoDok = "";

        /// <summary>Start przetwarzania bieżącego dokumentu jako ticks DateTime. 0 = poza dokumentem.</summary>
        private static long _startBiezacegoDokTicks;

        /// <summary>Czas od wczytania bieżącego dokumentu — null gdy wysyłka stoi poza dokumentem.</summary>
        public static TimeSpan? CzasBiezacegoDokumentu
        {
            // Read from other threads while the worker writes the ticks, which is why both sides
            // go through Interlocked on the 64-bit value.
            get
            {
                // 0 is the "outside any document" marker written at the start of a pass and in
                // each document's finally block.
                long start = Interlocked.Read(ref _startBiezacegoDokTicks);
                if (start == 0)
                    return null;

                // The stored value is DateTime.Now.Ticks, so rebuilding a local DateTime and
                // subtracting it from Now gives the elapsed time; for example, ticks stored 42
                // seconds ago yield about 00:00:42.
                return DateTime.Now - new DateTime(start);
            }
        }

        /// <summary>Numer bieżącego dokumentu.</summary>
        public static string NumerBiezacegoDokumentu => _numerBiezacegoDok ?? "";

        /// <summary>True gdy przebieg przerwał strażnik czasu dokumentu.</summary>
        public static volatile bool PrzerwanoPrzezStraznikaDokumentu = false;

        /// <summary>
        /// Buffered log lines with timestamps. DodajLog flushes them to Logs.Zapisz once 500 lines
        /// are held, CzyscLogi clears them at the start of a pass, and RunWorkerCompleted saves the
        /// rest.
        /// </summary>
        private static List<string> linieLogow = new List<string>();

        /// <summary>Czy produkt ma Subiekt GT PLUS — alias do <see cref="SferaService.CzyMaPlusa"/>.</summary>
        private static bool CzyMaPlusa => SferaService.CzyMaPlusa;

        /// <summary>Alias do <see cref="UstawieniaGlobalne.Nip"/>.</summary>
        private static string nip => UstawieniaGlobalne.Nip;
        /// <summary>Listy wzorców alias do <see cref="ZapytaniaSqlService.ListaWzorcowFs"/> i <see cref="ZapytaniaSqlService.ListaWzorcowPai"/>.</summary>
        private static List<WzorzecInfo> listaWzorcowFs => ZapytaniaSqlService.ListaWzorcowFs;
        /// <summary>
        /// Read at PDF time to turn a template name from the profile into a template id.
        /// </summary>
        private static List<WzorzecInfo> listaWzorcowPai => ZapytaniaSqlService.ListaWzorcowPai;
        /// <summary>Listy wzorców KFs (faktura korygująca) i ZW (zwrot towaru) — alias do <see cref="ZapytaniaSqlService.ListaWzorcowKfs"/> i <see cref="ZapytaniaSqlService.ListaWzorcowZw"/>.</summary>
        private static List<WzorzecInfo> listaWzorcowKfs => ZapytaniaSqlService.ListaWzorcowKfs;
        /// <summary>
        /// Used for both FSk and ZW documents together with the matching Kfs or Zw template name
        /// from the profile.
        /// </summary>
        private static List<WzorzecInfo> listaWzorcowZw => ZapytaniaSqlService.ListaWzorcowZw;
        /// <summary>Stan demo — alias do <see cref="UstawieniaGlobalne.Demo"/>.</summary>
        private static bool demo { get => UstawieniaGlobalne.Demo; set => UstawieniaGlobalne.Demo = value; }
        /// <summary>
        /// Replaced wholesale by WczytajUstawienia before every start; until then it holds default
        /// values.
        /// </summary>
        private static UstawieniaUI uiSettings = new UstawieniaUI();
        /// <summary>
        /// Points at the active profile's Dokumenty section after WczytajUstawienia and feeds
        /// getDoksDoEksportu and the KSeF filter check.
        /// </summary>
        private static UI_UserSettings.DokumentySettings dokumentySettings = new DokumentySettings();
        /// <summary>
        /// Set at the start of DoWork and used for the remaining-time estimate and for the duration
        /// shown when the pass ends.
        /// </summary>
        private static DateTime _startPrzebiegu;

        /// <summary>Definicje pól własnych dokumentów (znaczniki &lt;&lt;PW:…&gt;&gt; w szablonie maila).</summary>
        public static List<PoleWlasneDok> DefinicjePolWlasnych = new List<PoleWlasneDok>();
        /// <summary>Wartości pól własnych bieżącego dokumentu; null poza wysyłaniem dokumentu.</summary>
        private static Dictionary<string, string> _polaWlasneBiezacegoDok;
        /// <summary>
        /// Makes the "no All Inclusive" warning in PodstawPolaWlasne appear at most once per pass;
        /// DoWork resets it.
        /// </summary>
        private static bool _ostrzezonoPolaWlasneBezAllIn;
        /// <summary>
        /// Matches tags such as "&lt;&lt;PW:Opiekun&gt;&gt;", case-insensitive and with optional
        /// spaces around PW, the colon and the name. Group 1 lazily captures the name without angle
        /// brackets or the trailing spaces, so "&lt;&lt; pw : Opiekun &gt;&gt;" yields "Opiekun".
        /// </summary>
        private static readonly Regex _tagPolaWlasnego = new Regex(@"<<\s*PW\s*:\s*([^<>]*?)\s*>>", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Runs once before the class is first used, so the handlers are attached exactly once and
        /// never duplicated.
        /// </summary>
        static EksportService()
        {
            // Without these two flags, ReportProgress and CancelAsync on a BackgroundWorker throw
            // InvalidOperationException.
            backgroundWorker1.WorkerReportsProgress = true;
            backgroundWorker1.WorkerSupportsCancellation = true;
            backgroundWorker1.DoWork += backgroundWorker1_DoWork;
            backgroundWorker1.ProgressChanged += backgroundWorker1_ProgressChanged;
            backgroundWorker1.RunWorkerCompleted += backgroundWorker1_RunWorkerCompleted;
        }

        /// <summary>
        /// Sprawdza czy wysyłka nie jest już włączona, jeżeli jest to wysłanie anulowane, jeżeli nie rozpoczynamy
        /// </summary>
        /// <param name="trybCichy">Jeżeli true nie używa okna</param>
        /// <param name="idDokWybranychRecznie">Jeżeli podane eksportuje tylko te dokumenty</param>
        /// <returns></returns>
        public static bool Uruchom(bool trybCichy, List<int> idDokWybranychRecznie = null)
        {
            //eksport wymaga działającej Sfery
            if (!backgroundWorker1.IsBusy)
            {
                // The Sfera check runs only when idle. While a pass runs, the call falls through:
                // Eksportuj then cancels the running pass and EksportujRecznie refuses with a
                // message.
                if (!SprawdzCzySferaDziala(trybCichy))
                    return false;
            }

            // Any non-null list, even an empty one, takes the manual path, which then only reports
            // that no document was chosen.
            if(idDokWybranychRecznie != null)
                return EksportujRecznie(trybCichy, idDokWybranychRecznie);
            else
                return Eksportuj(trybCichy);
        }

        /// <summary>
        /// Weryfikuje czy Sfera Subiekta GT działa (wymagane do wysyłki).
        /// </summary>
        /// <param name="trybCichy">Gdy false pokazuje okno, gdy true zapisuje log.</param>
        public static bool SprawdzCzySferaDziala(bool trybCichy)
        {
            // A running Sfera ends the check at once; otherwise the same instruction is shown in a
            // window or, in silent mode, logged and saved to file immediately.
            if (SferaService.Uruchomiona)
                return true;

            if (!trybCichy)
            {
                MessageBox.Show("Brak połączenia z Subiektem GT — najpierw uruchom Sferę (ekran START → „2. Połączenie z Subiektem GT” → „Uruchom sferę”).",
                    "Brak połączenia z Subiektem GT", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                DodajLog(new WiadomoscLoga("Brak połączenia z Subiektem GT — najpierw uruchom Sferę (ekran START → „2. Połączenie z Subiektem GT” → „Uruchom sferę”).", ERodzajInfo.Blad), true);
            }
            return false;
        }

        /// <summary>
        /// Każdy kolejny przebieg na tej samej instancji Sfery zaczyna się od ponownego połączenia ze Sferą
        /// </summary>
        private static void PrzygotujSfereDoPrzebiegu()
        {
            // The first pass on a Sfera instance only counts itself; later passes reconnect first.
            // Example: counter 0 means no reconnect and becomes 1, then the next pass sees 1 and
            // calls UruchomPonownie.
            if (SferaService.PrzebiegowNaInstancji > 0)
            {
                DodajLog(new WiadomoscLoga("Ponowne połączenie ze Sferą Subiekta GT przed wysyłką (nowa instancja na każdy przebieg).", ERodzajInfo.Zwykly));
                try
                {
                    SferaService.UruchomPonownie();
                }
                catch (Exception ex)
                {
                    // Subscribers hear about the lost connection before the wrapped exception
                    // reaches the caller's catch, which shows or logs its message.
                    OnSferaUtracona?.Invoke();
                    throw new Exception("Nie udało się ponownie połączyć ze Sferą Subiekta GT przed wysyłką — wysyłka nie ruszyła. Uruchom Sferę na ekranie START.\n\n" + ex.Message, ex);
                }
            }
            // Reached only when no reconnect was needed or the reconnect succeeded.
            SferaService.PrzebiegowNaInstancji++;
        }

        /// <summary>
        /// Zatrzymuje trwającą wysyłkę
        /// </summary>
        public static void Zatrzymaj()
        {
            // CancelAsync only raises CancellationPending; the loop checks it before each document
            // and before each file format, so a mail already being sent still finishes.
            if (backgroundWorker1.IsBusy)
            {
                backgroundWorker1.CancelAsync();
                Zatrzymano = true;
            }
        }

        /// <summary>
        /// Rozpoczyna eksport zgodnie ze wszystkimi ustawieniami na SferaService
        /// </summary>
        /// <param name="trybCichy">Informuje czy ma wyświetlać okna</param>
        /// <returns></returns>
        private static bool EksportujRecznie(bool trybCichy, List<int> idDokWybrane)
        {
            // The manual path refuses while a pass runs, unlike Eksportuj, which cancels the
            // running pass.
            if (backgroundWorker1.IsBusy)
            {
                if (!trybCichy)
                    MessageBox.Show("Aktualny eksport jeszcze się nie zakończył, należy zaczekać do jego zakończenia", "Eksport nadal trwa", MessageBoxButton.OK, MessageBoxImage.Stop);

                return false;
            }

            try
            {
                // Settings are reloaded from the active profile on every start, so DoWork sees the
                // profile as it is at this moment.
                WczytajUstawienia();

                bool mozliwe = true;

                // The manual path checks only that some document type is enabled; it does not
                // check stores or file formats.
                if (!uiSettings.WysylajFs && !uiSettings.WysylajPai && !uiSettings.WysylajKfs && !uiSettings.WysylajZw)
                {
                    mozliwe = false;
                    if (!trybCichy)
                        MessageBox.Show("Przejdź do zakładki \"Wybrane dokumenty\" i wybierz przynamniej jeden typ dokumentu, który ma być wysyłany.", "Nie wybrano żadnego typu dokumentu", MessageBoxButton.OK, MessageBoxImage.Warning);
                    else
                        DodajLog(new WiadomoscLoga("Nie wybrano żadnego typu dokumentu do wysyłki", ERodzajInfo.Blad));
                }

                if (mozliwe)
                {
                    // The previous pass's log buffer is dropped and the window is told to clear
                    // its list before anything new is logged.
                    CzyscLogi();

                    SferaService.OdswiezPolaczenie();

                    if (idDokWybrane.Count > 0)
                    {
                        // The licence refresh, Sfera reconnect, lock and worker start all happen
                        // inside one lock on UstawieniaGlobalne.BlokadaOdswiezania, so other code
                        // taking that lock cannot run between these steps.
                        lock (UstawieniaGlobalne.BlokadaOdswiezania)
                        {
                            // The licence is checked first, so a stop for missing licence leaves
                            // no reconnect made and no lock to release.
                            if (!PrzeliczLicencjePrzedWysylka(trybCichy))
                                return false;

                            PrzygotujSfereDoPrzebiegu();

                            // The lock is taken last before starting, so every earlier exit leaves
                            // nothing held; on failure ZajmijBlokade has already told the user and
                            // returned the UI to idle.
                            if (!ZajmijBlokade(zensatia.UI_UserSettings.UIManager.Ustawienia.Aktywny.NazwaProfilu, trybCichy))
                                return false;

                            //wymagane gdy wysyłaj tylko zaznaczone
                            idDokWybranychRecznie = new List<int>();
                            // Copying into a new list keeps the pass independent of later changes
                            // the caller makes to its own list.
                            foreach (int doc in idDokWybrane)
                            {
                                idDokWybranychRecznie.Add(doc);
                            }

                            try
                            {
                                // If the start throws, the lock is released and the exception goes
                                // on to the outer catch, which shows or logs it.
                                backgroundWorker1.RunWorkerAsync(); //rozpoczynamy eksport danych
                            }
                            catch
                            {
                                ZwolnijBlokade(); //nie ruszyło — nie blokujemy następnego przebiegu
                                throw;
                            }
                            // Here OnStart is raised only after the worker has started, whereas
                            // Eksportuj raises it just before starting.
                            ZmienStanUI(false);
                            return true;
                        }
                    }
                    else if (!trybCichy)
                    {
                        MessageBox.Show("Nie wybrano żadnego dokumentu do wysyłki", "Nie wybrano dokumentów");
                    }
                    else
                    {
                        DodajLog(new WiadomoscLoga("Nie wybrano żadnego dokumentu do wysyłki", ERodzajInfo.Blad));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during preparation ends the start: a window outside silent mode, a
                // log line otherwise, then false.
                if (!trybCichy)
                    MessageBox.Show(ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
                else
                    DodajLog(new WiadomoscLoga($"Błąd: {ex.Message}", ERodzajInfo.Blad));
            }
            // Reached for every path that did not start the worker.
            return false;
        }

        /// <summary>
        /// Odświeża stan licencji przed wysyłką. Zwraca false gdy przebieg ma zostać przerwany
        /// (brak licencji przy ustawionym <see cref="PrzerwijGdyDemo"/>).
        /// </summary>
        private static bool PrzeliczLicencjePrzedWysylka(bool trybCichy)
        {
            // Written to file at once so the licence check is on disk even if the run stops right
            // here.
            DodajLog(new WiadomoscLoga("Sprawdzanie statusu licencji", ERodzajInfo.Sukces), true);
            string nipPodmiotu = "";
            // The company NIP from Sfera stays empty when it cannot be read; the refresh gets it
            // next to the profile's licence NIP and key.
            try { nipPodmiotu = SferaService.PobierzNipPodmiotu(); }
            catch { }
            Profil profil = zensatia.UI_UserSettings.UIManager.Ustawienia.Aktywny;
            UstawieniaGlobalne.OdswiezStanLicencji(
                profil.Licencja_NIP,
                profil.Licencja_Klucz,
                nipPodmiotu);

            // demo reflects the state just refreshed above, not the value from before this call.
            if (demo)
            {
                // In silent runs set up to stop on demo, the flag tells the caller why nothing
                // started, and ZmienStanUI(true) raises OnKoniec so the UI returns to idle.
                if (PrzerwijGdyDemo)
                {
                    PrzerwanoBrakLicencji = true;
                    DodajLog(new WiadomoscLoga($"Przerwano — brak aktywnej licencji. {UstawieniaGlobalne.OpisPowoduDemo()}", ERodzajInfo.Blad), true);
                    ZmienStanUI(true);
                    return false;
                }
                // Without the stop flag the pass still starts in demo mode, and DoWork then limits
                // how many documents are handled.
                string powod = UstawieniaGlobalne.OpisPowoduDemo();
                if (!trybCichy)
                    MessageBox.Show(
                        $"{powod}\n\nProgram przechodzi w tryb demo. Jeżeli posiadasz aktywną licencję, uruchom program ponownie i sprawdź status licencji.",
                        "Brak aktywnej licencji", MessageBoxButton.OK, MessageBoxImage.Error);
                else
                    DodajLog(new WiadomoscLoga($"Program przechodzi w tryb demonstracyjny. {powod}", ERodzajInfo.Blad), true);
            }
            return true;
        }

        /// <summary>
        /// Filtr statusu KSeF używa kolumn KSeF*, których nie ma we wszystkich wersjach Subiekta GT:
        /// wykrywamy raz przed przebiegiem, a gdy kolumn nie ma — informujemy, że filtr KSeF jest pomijany.
        /// </summary>
        private static void SprawdzKolumnyKSeF(bool trybCichy)
        {
            // The cached detection is forgotten so every pass checks the current database again.
            ZapytaniaSqlService.ZapomnijSprawdzenieKolumnKSeF();
            // When WarunekKSeF yields null for the profile's FiltrKSeF there is no KSeF condition
            // to verify, so nothing is checked or reported.
            if (ZapytaniaSqlService.WarunekKSeF(dokumentySettings.FiltrKSeF) == null)
                return;

            bool maKolumny;
            try
            {
                // A failed detection ends the check silently; the warning is given only when the
                // database is shown to lack the columns.
                maKolumny = ZapytaniaSqlService.CzyBazaMaKolumnyKSeF();
            }
            catch
            {
                return;
            }

            if (maKolumny)
                return;

            const string komunikat = "Ta wersja Subiekta GT nie ma obsługi KSeF — filtr statusu KSeF został pominięty, wysyłane są wszystkie faktury z wybranego zakresu.";

            DodajLog(new WiadomoscLoga(komunikat, ERodzajInfo.Ostrzezenie), true);
            if (!trybCichy)
                MessageBox.Show(komunikat, "Filtr KSeF pominięty", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Rozpoczyna eksport zgodnie ze wszystkimi ustawieniami na SferaService - wszystkie
        /// </summary>
        /// <param name="trybCichy">Informuje czy ma wyświetlać okna</param>
        /// <returns></returns>
        private static bool Eksportuj(bool trybCichy)
        {
            // A call during a running pass stops that pass and starts nothing; Uruchom in that
            // state therefore acts as a stop.
            if (backgroundWorker1.IsBusy)
            {
                backgroundWorker1.CancelAsync();
                Zatrzymano = true;
                return false;
            }

            try
            {
                WczytajUstawienia();

                bool mozliwe = true;

                if (!uiSettings.WysylajFs && !uiSettings.WysylajPai && !uiSettings.WysylajKfs && !uiSettings.WysylajZw)
                {
                    mozliwe = false;
                    if (!trybCichy)
                        MessageBox.Show("Przejdź do zakładki \"Wybrane dokumenty\" i wybierz przynamniej jeden typ dokumentu, który ma być wysyłany.", "Nie wybrano żadnego typu dokumentu", MessageBoxButton.OK, MessageBoxImage.Warning);
                    else
                        DodajLog(new WiadomoscLoga("Nie wybrano żadnego typu dokumentu do wysyłki", ERodzajInfo.Blad), true);
                }

                // At least one store is required only for the full pass, because the query selects
                // documents by store; manual ids skip this check.
                if (uiSettings.EksportujMagazyny.Count == 0)
                {
                    mozliwe = false;
                    if (!trybCichy)
                        MessageBox.Show("Przejdź do zakładki \"Wybrane dokumenty\" i wybierz magazyn, z którego mają być wysyłane dokumenty.", "Nie wybrano magazynu", MessageBoxButton.OK, MessageBoxImage.Warning);
                    else
                        DodajLog(new WiadomoscLoga("Nie wybrano żadnego magazynu z którego mają być wysyłane dokumenty", ERodzajInfo.Blad), true);
                }

                //włączony typ FS/PAi bez żadnego formatu pliku nie zostanie wysłany
                bool fsBezFormatu = uiSettings.WysylajFs && !uiSettings.WysylajFsPdf && !uiSettings.WysylajFsXml && !uiSettings.WysylajFsExcel;
                // Example: WysylajFs true with PDF, XML and Excel all off gives fsBezFormatu true
                // and fsWyslij false, so FS counts as not sendable.
                bool paiBezFormatu = uiSettings.WysylajPai && !uiSettings.WysylajPaiPdf && !uiSettings.WysylajPaiXml && !uiSettings.WysylajPaiExcel;
                bool fsWyslij = uiSettings.WysylajFs && !fsBezFormatu;
                bool paiWyslij = uiSettings.WysylajPai && !paiBezFormatu;

                // FSk and ZW need no format flag because they are always sent as PDF. The start is
                // blocked only when nothing can be sent at all; otherwise each format-less FS or
                // PAi setting only draws a warning.
                if (!fsWyslij && !paiWyslij && !uiSettings.WysylajKfs && !uiSettings.WysylajZw)
                {
                    mozliwe = false;
                    string tres = "Żaden włączony typ dokumentu nie ma wybranego formatu pliku (PDF, XML ani Excel) — nie ma czego wysłać. Zaznacz przynajmniej jeden format w zakładce \"Wybrane dokumenty\".";
                    if (!trybCichy)
                        MessageBox.Show(tres, "Nie wybrano formatu", MessageBoxButton.OK, MessageBoxImage.Warning);
                    else
                        DodajLog(new WiadomoscLoga(tres, ERodzajInfo.Blad), true);
                }
                else
                {
                    if (fsBezFormatu)
                    {
                        string tres = "Dla faktur sprzedaży (FS) nie wybrano żadnego formatu pliku (PDF/XML/Excel) — faktury FS nie zostaną wysłane.";
                        if (!trybCichy)
                            MessageBox.Show(tres, "Uwaga — brak formatu dla FS", MessageBoxButton.OK, MessageBoxImage.Warning);
                        else
                            DodajLog(new WiadomoscLoga(tres, ERodzajInfo.Ostrzezenie), true);
                    }
                    if (paiBezFormatu)
                    {
                        string tres = "Dla paragonów imiennych (PAi) nie wybrano żadnego formatu pliku (PDF/XML/Excel) — paragony nie zostaną wysłane.";
                        if (!trybCichy)
                            MessageBox.Show(tres, "Uwaga — brak formatu dla PAi", MessageBoxButton.OK, MessageBoxImage.Warning);
                        else
                            DodajLog(new WiadomoscLoga(tres, ERodzajInfo.Ostrzezenie), true);
                    }
                }

                // All checks above run before deciding, so the user sees every problem, not just
                // the first.
                if (mozliwe)
                {
                    CzyscLogi();

                    SferaService.OdswiezPolaczenie();

                    lock (UstawieniaGlobalne.BlokadaOdswiezania)
                    {
                        // Same order as the manual path: licence first, then the KSeF check,
                        // reconnect and lock.
                        if (!PrzeliczLicencjePrzedWysylka(trybCichy))
                            return false;

                        // The KSeF check is only needed here, because the manual path bypasses the
                        // filtered query.
                        SprawdzKolumnyKSeF(trybCichy);

                        PrzygotujSfereDoPrzebiegu();

                        if (!ZajmijBlokade(zensatia.UI_UserSettings.UIManager.Ustawienia.Aktywny.NazwaProfilu, trybCichy))
                            return false;

                        // An empty list tells DoWork to pick documents with the profile query
                        // instead of a manual selection.
                        idDokWybranychRecznie = new List<int>();

                        // The UI is switched to the running state before the worker starts.
                        ZmienStanUI(false);

                        try { backgroundWorker1.RunWorkerAsync(); } //rozpoczynamy eksport danych
                        catch
                        {
                            ZwolnijBlokade(); //nie ruszyło — nie blokujemy następnego przebiegu
                            throw;
                        }
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                if (!trybCichy)
                    MessageBox.Show(ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
                else
                    DodajLog(new WiadomoscLoga($"Błąd: {ex.Message}", ERodzajInfo.Blad), true);
            }
            return false;
        }

        /// <summary>
        /// Obsługa wykonywania
        /// </summary>
        private static void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // Per-pass flags and the current-document timer start clean, so state from the last
            // pass cannot leak into this one.
            Zatrzymano = false;
            PrzerwanoPrzezWatchdog = false;
            PrzerwanoPrzezStraznikaDokumentu = false;
            Interlocked.Exchange(ref _startBiezacegoDokTicks, 0);
            _startPrzebiegu = DateTime.Now;

            // Starts empty, so when the query below fails the pass logs zero documents and ends.
            dokIds = new List<int>();

            // ReportProgress with a WiadomoscLoga lands in ProgressChanged, which sets the bar to
            // 0 and logs the header.
            backgroundWorker1.ReportProgress(0, new WiadomoscLoga("=== Rozpoczeto ===", ERodzajInfo.Naglowek));

            //ostrzeżenie dotyczy tylko wysyłki wszystkich dokumentów z wybranego okresu
            if (idDokWybranychRecznie == null || idDokWybranychRecznie.Count == 0)
            {
                // Warned only for query-based passes with "skip already sent" off, since every
                // such run resends the whole period.
                if (!uiSettings.PomijajWczesniejWyeksportowane)
                    backgroundWorker1.ReportProgress(0, new WiadomoscLoga(
                        "Opcja „Pomijaj wcześniej wysłane” jest wyłączona (Ustawienia → Automat) — dokumenty z wybranego okresu są wysyłane przy KAŻDYM uruchomieniu, także te, które już poszły do kontrahentów. " +
                        "Jeśli to nie jest zamierzone, włącz tę opcję (wymaga rozszerzenia PLUS i pola własnego \"A_DataWysylki\").", ERodzajInfo.Ostrzezenie));
            }

            // Cleared so no values from the previous pass's last document can fill this pass's
            // tags.
            _ostrzezonoPolaWlasneBezAllIn = false;
            _polaWlasneBiezacegoDok = null;
            ZenleZa.SuDokument sd;

            //definicje pól własnych dokumentów — potrzebne tylko gdy szablon maila używa znaczników <<PW:{nazwa}>>
            if (SzablonUzywaPolWlasnych() && UstawieniaGlobalne.AllInclusive)
            {
                // Definitions are loaded only when a template uses <<PW:…>> tags and All Inclusive
                // is active; a failure leaves an empty list, which later makes every tag resolve
                // to an empty string.
                try
                {
                    DefinicjePolWlasnych = ZapytaniaSqlService.PobierzPolaWlasneDokumentow();
                }
                catch (Exception exError)
                {
                    DefinicjePolWlasnych = new List<PoleWlasneDok>();
                    backgroundWorker1.ReportProgress(0, new WiadomoscLoga($"Nie udało się wczytać definicji pól własnych dokumentów: {BledySfery.Opisz(exError)}. " +
                        "Znaczniki <<PW:…>> w szablonie zostaną zastąpione pustym tekstem.", ERodzajInfo.Ostrzezenie));
                }
            }

            //nazwane wzorce wydruku wymagają wczytanej listy wzorców
            if (uiSettings.WysylajFsWzorzec != "Domyślny" || uiSettings.WysylajPaiWzorzec != "Domyślny"
                || uiSettings.WysylajKfsWzorzec != "Domyślny" || uiSettings.WysylajZwWzorzec != "Domyślny")
            {
                // Loaded only when some type uses a named print template. If loading fails, the
                // lookup at PDF time may find no match, and that document then fails with the
                // not-found message.
                try
                {
                    ZapytaniaSqlService.ZaladujWzorce();
                }
                catch (Exception exWzorce)
                {
                    backgroundWorker1.ReportProgress(0, new WiadomoscLoga($"Nie udało się wczytać listy wzorców wydruku: {BledySfery.Opisz(exWzorce)}. Dokumenty z nazwanym wzorcem nie zostaną wysłane — sprawdź ustawienia profilu.", ERodzajInfo.Ostrzezenie));
                }
            }

            // A manual selection is used as given, in the caller's order and without the period or
            // store filters.
            if (idDokWybranychRecznie?.Count > 0)
            {
                dokIds = idDokWybranychRecznie;
            }
            else
            {
                try
                {
                    // Query errors are logged and leave dokIds empty, which ends the pass after
                    // the count line.
                    dokIds = ZapytaniaSqlService.getDoksDoEksportu(dokumentySettings);
                }
                catch (Exception exDoki)
                {
                    backgroundWorker1.ReportProgress(0, new WiadomoscLoga($"Błąd podczas pobierania dokumentów: {BledySfery.Opisz(exDoki)}", ERodzajInfo.Blad));
                }
            }

            backgroundWorker1.ReportProgress(0, new WiadomoscLoga($"Ilość dokumentów do wysyłki: {dokIds.Count}", ERodzajInfo.Sukces));

            // sd holds the current Sfera document so the finally block can close it.
            sd = null;

            if (dokIds.Count > 0)
            {
                // The writer and converter are created once per pass and reused for every
                // document.
                Zapisywacz zapisywacz = new Zapisywacz(backgroundWorker1, uiSettings);
                Konwerter konwerter = new Konwerter(demo, backgroundWorker1, uiSettings, SferaService.SubConn, SferaService.KontrahenciManager, SferaService.SuDokumentyManager, SferaService.TowaryManager, ZapytaniaSqlService.getDanePodmiotu());
                // Name of the date custom field that records when a document was sent.
                string pole = PoleWlasneDok.POLE_ZNACZNIKA_WYSYLKI;
                // Sent mails since the last batch pause; only successful mails increase it.
                int wyslanychOdPrzerwy = 0;
                // Warning keys already used in this pass, so the missing-field warning appears
                // once per object type.
                HashSet<int> ostrzezoneTypy = new HashSet<int>();
                // Each pass starts with a clean timeout run.
                bledyMailaPodRzad = 0;

                for (int i = 0; i < dokIds.Count; i++)
                {
                    //przerwanie w trybie ręcznym
                    if (backgroundWorker1.CancellationPending)
                    {
                        // Stops before the next document; RunWorkerCompleted then reports
                        // "Zatrzymano", because Zatrzymaj set the flag when it cancelled.
                        break;
                    }

                    // Percent is truncated, not rounded: i = 3 of 8 gives 3/8 × 100 = 37.5, and
                    // decimal.ToInt32 yields 37. The status text travels as UserState and reaches
                    // OnStatus.
                    backgroundWorker1.ReportProgress(
                        decimal.ToInt32((decimal)i / dokIds.Count * 100),
                        TekstPostepu(i, dokIds.Count, _startPrzebiegu));

                    List<string> files = new List<string>();

                    KonwerterResult result = null;
                    // Fallback label used in logs when the document cannot be loaded; replaced by
                    // the full number once it is.
                    string numerDokumentu = $"ID: {dokIds[i]}";
                    ETypDokumentu_HandloMag? typDokumentu = null;

                    _numerBiezacegoDok = numerDokumentu;
                    // Starts the per-document timer read by CzasBiezacegoDokumentu; the finally
                    // block sets it back to 0.
                    Interlocked.Exchange(ref _startBiezacegoDokTicks, DateTime.Now.Ticks);
                    bool wyslanoMail = false;
                    bool bladPdf = false;

                    try
                    {
                        // An opened document must be closed, which the finally block does even
                        // when a later step fails.
                        sd = SferaService.WczytajDokument(dokIds[i]);
                        numerDokumentu = sd.NumerPelny;
                        _numerBiezacegoDok = numerDokumentu;

                        // The type decides which formats and which print template apply.
                        typDokumentu = TypyDokumentow.ZnajdzTyp(sd.Typ).Typ;

                        DateTime? dataWyslania = null;
                        // This read is only a probe. Its exception means the document has no such
                        // field, so the user is warned that the send cannot be recorded; sending
                        // itself is not blocked.
                        if (uiSettings.PomijajWczesniejWyeksportowane)
                        {   //bez pola własnego z datą wysyłki program nie zapamięta wysyłki — ostrzegamy raz na typ dokumentu
                            try { SferaService.PoleWlasne(sd, pole); }
                            catch (Exception)
                            {
                                // klucz is the custom-field object type, or 100000 + sd.Typ when
                                // that lookup fails or returns 0. Example: sd.Typ 2 with a failed
                                // lookup gives key 100002.
                                int typObiektu = 0;
                                try { typObiektu = ZapytaniaSqlService.TypObiektuPolWlasnychDokumentu(dokIds[i]); }
                                catch (Exception) { }
                                int klucz = (typObiektu != 0) ? typObiektu : 100000 + sd.Typ;
                                // HashSet.Add returns false for a key already present, so only the
                                // first document of each key writes the warning.
                                if (ostrzezoneTypy.Add(klucz))
                                {
                                    string nazwa = PoleWlasneDok.NazwaObiektuSubiekta(typObiektu) ?? $"dokument {numerDokumentu}";
                                    backgroundWorker1.ReportProgress(0, new WiadomoscLoga(
                                        $"Dokumenty typu „{nazwa}” (np. {numerDokumentu}) nie mają pola własnego typu Data o nazwie \"{pole}\" — zostaną wysłane (wysyłka nie jest blokowana), ale program nie ma gdzie zapamiętać wysyłki, więc przy KAŻDYM kolejnym uruchomieniu pójdą ponownie. " +
                                        $"Dodaj to pole w Subiekcie GT: Parametry → Pola własne → obiekt „{nazwa}” (wymaga rozszerzenia PLUS) albo pilnuj wysyłek ręcznie.", ERodzajInfo.Blad));
                                }
                            }
                        }

                        try
                        {
                            // A missing field or an empty or unparsable value leaves dataWyslania
                            // null, and the document counts as never sent.
                            dataWyslania = Funkcje.PobierzDate(SferaService.PoleWlasne(sd, pole)?.ToString());
                        }
                        catch (Exception) { /* brak pola własnego — dokument traktujemy jak nigdy nie wysyłany */ }
                        // true when no send date is recorded.
                        bool doPojdzie = !dataWyslania.HasValue;

                        // In demo only documents at positions 0, 1 and 2 of this pass go out, and
                        // none once GlobalnyLicznikMaili has passed 9. Example: after ten
                        // documents handled in earlier passes, every later document is skipped.
                        if ((demo && i > 2) || (demo && GlobalnyLicznikMaili > 9))
                        {
                            backgroundWorker1.ReportProgress(0, new WiadomoscLoga("Wersja testowa - dokument [" + sd.NumerPelny + "] pominięty", ERodzajInfo.Sukces));
                        }
                        else if (doPojdzie || !uiSettings.PomijajWczesniejWyeksportowane)
                        {
                            // Reached when the document was never sent or skipping is off. The
                            // consent rule applies only to FS and FSk and skips a document only
                            // when the check returns false.
                            if (uiSettings.WysylajTylkoDoKhZeZgoda
                                && (typDokumentu == TypyDokumentow.FS.Typ || typDokumentu == TypyDokumentow.FSk.Typ)
                                && ZapytaniaSqlService.CzyZgodnaNaWysylkeEFaktury(sd.KontrahentId) == false)
                            {
                                string symbolKh = "o ID=" + sd.KontrahentId.ToString();
                                try { symbolKh = ZapytaniaSqlService.getSymbolKh(sd.KontrahentId); }
                                catch (Exception) { }
                                backgroundWorker1.ReportProgress(0, new WiadomoscLoga(
                                    $"Pominięto {numerDokumentu} — kontrahent {symbolKh} nie wyraził zgody na e-fakturę.", ERodzajInfo.Ostrzezenie));
                                // continue inside try still runs the finally block, which closes
                                // the document, advances the bar and deletes files; wyslanoMail
                                // stays false, so no anti-spam pause follows.
                                continue;
                            }

                            //wczytuje dany dokument do PreDokument — wymagane zarówno do maila jak i każdego z formatów
                            PreDokument dok = konwerter.Pobierz_Jeden_PreDokumentXML(sd);

                            // A contractor without an e-mail fails the document before any file is
                            // written; the outer catch logs it and the loop goes on.
                            if (string.IsNullOrWhiteSpace(dok.Klient.Email))
                                throw new Exception("Kontrahent nie posiada adresu e-mail");

                            //pola własne dokumentu (jeżeli szablon używa <<PW:…>>) — ładowane raz per dokument dla tematu i treści
                            _polaWlasneBiezacegoDok = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                            // Each document starts with an empty, case-insensitive dictionary,
                            // filled only when a template uses tags, All Inclusive is active and
                            // definitions exist.
                            if (SzablonUzywaPolWlasnych() && UstawieniaGlobalne.AllInclusive && DefinicjePolWlasnych.Count > 0)
                            {
                                try
                                {
                                    _polaWlasneBiezacegoDok = ZapytaniaSqlService.PobierzWartosciPolWlasnych(dokIds[i], DefinicjePolWlasnych);
                                }
                                catch (Exception ex)
                                {   //wiadomość poleci z pustymi wartościami w miejscu znaczników PW
                                    _polaWlasneBiezacegoDok = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                                    backgroundWorker1.ReportProgress(0, new WiadomoscLoga($"Nie udało się odczytać pól własnych dokumentu {numerDokumentu}: {ex.Message}. Znaczniki <<PW:…>> w tej wiadomości będą puste.", ERodzajInfo.Ostrzezenie));
                                }
                            }

                            // FS uses the Fs flags, PA and PAi use the Pai flags, and FSk and ZW
                            // always get a PDF only. Example: a ZW gives Excel false, XML false,
                            // PDF true; any other type gets no files, so WyslijPliki_1Dok returns
                            // false without sending.
                            bool chceExcel = (typDokumentu == ETypDokumentu_HandloMag.FS && uiSettings.WysylajFsExcel) || ((typDokumentu == ETypDokumentu_HandloMag.PA || typDokumentu == ETypDokumentu_HandloMag.PAi) && uiSettings.WysylajPaiExcel);
                            bool chceXml = (typDokumentu == ETypDokumentu_HandloMag.FS && uiSettings.WysylajFsXml) || ((typDokumentu == ETypDokumentu_HandloMag.PA || typDokumentu == ETypDokumentu_HandloMag.PAi) && uiSettings.WysylajPaiXml);
                            bool chcePdf = (typDokumentu == ETypDokumentu_HandloMag.FS && uiSettings.WysylajFsPdf) || ((typDokumentu == ETypDokumentu_HandloMag.PA || typDokumentu == ETypDokumentu_HandloMag.PAi) && uiSettings.WysylajPaiPdf)
                                || typDokumentu == ETypDokumentu_HandloMag.FSk || typDokumentu == ETypDokumentu_HandloMag.ZW;

                            if(chceExcel)
                            {
                                // break inside try still runs the finally block before the loop
                                // ends.
                                if (backgroundWorker1.CancellationPending)
                                    break;
                                result = konwerter.Pobierz_Jeden_Excel(sd);
                                // The Excel object is kept in result so the finally block can
                                // dispose it.
                                string plikExcel = zapisywacz.Zapisz_Dysk_PojedynczyExcel(result.Excel, sd.NumerPelny);

                                DodajPlikDoListy(files, plikExcel);
                            }

                            if (chceXml)
                            {
                                if(backgroundWorker1.CancellationPending)
                                    break;
                                // The XML is written from the PreDokument already built for the
                                // mail.
                                string plikXml = zapisywacz.Zapisz_Dysk_PreDocument(dok);

                                DodajPlikDoListy(files, plikXml);
                            }

                            if(chcePdf)
                            {
                                if(backgroundWorker1.CancellationPending)
                                    break;
                                // The PDF path is derived from the full document number; the file
                                // itself is produced by Sfera printing below.
                                string sciezkaPDF = zapisywacz.Zapisz_Dysk_PojedynczyPdf_Path(numerDokumentu);
                                var nazwaPliku = Path.GetFileName(sciezkaPDF);
                                try
                                {
                                    backgroundWorker1?.ReportProgress(0, new WiadomoscLoga("Rozpoczęto zapisywanie pliku PDF na dysku", ERodzajInfo.Sukces));

                                    // "Domyślny" means Sfera's default print; any other name must
                                    // match a loaded template exactly, otherwise the document
                                    // fails.
                                    if (typDokumentu == ETypDokumentu_HandloMag.FS)
                                    {
                                        if (uiSettings.WysylajFsWzorzec != "Domyślny")
                                        {
                                            WzorzecInfo wzorzec = listaWzorcowFs.FirstOrDefault(x => x.Nazwa == uiSettings.WysylajFsWzorzec);
                                            if (wzorzec != null)
                                                SferaService.DrukujPdf(sd, wzorzec.Id, sciezkaPDF);
                                            else
                                                throw new Exception($"Nie znaleziono wzorca wydruku o nazwie \"{uiSettings.WysylajFsWzorzec}");
                                        }
                                        else
                                        {
                                            SferaService.DrukujPdf(sd, null, sciezkaPDF);
                                        }
                                    }
                                    else if (typDokumentu == ETypDokumentu_HandloMag.PAi || typDokumentu == ETypDokumentu_HandloMag.PA)
                                    {
                                        if (uiSettings.WysylajPaiWzorzec != "Domyślny")
                                        {
                                            WzorzecInfo wzorzec = listaWzorcowPai.FirstOrDefault(x => x.Nazwa == uiSettings.WysylajPaiWzorzec);
                                            if (wzorzec != null)
                                                SferaService.DrukujPdf(sd, wzorzec.Id, sciezkaPDF);
                                            else
                                                throw new Exception($"Nie znaleziono wzorca wydruku o nazwie \"{uiSettings.WysylajPaiWzorzec}");
                                        }
                                        else
                                        {
                                            SferaService.DrukujPdf(sd, null, sciezkaPDF);
                                        }
                                    }
                                    else if (typDokumentu == ETypDokumentu_HandloMag.FSk || typDokumentu == ETypDokumentu_HandloMag.ZW)
                                    {
                                        //FSk (faktura korygująca) / ZW (zwrot towaru)
                                        string nazwaWzorca = typDokumentu == ETypDokumentu_HandloMag.FSk ? uiSettings.WysylajKfsWzorzec : uiSettings.WysylajZwWzorzec;
                                        // Unlike FS and PAi, a blank template name also selects
                                        // the default print for FSk and ZW.
                                        List<WzorzecInfo> listaWzorcow = typDokumentu == ETypDokumentu_HandloMag.FSk ? listaWzorcowKfs : listaWzorcowZw;
                                        if (!string.IsNullOrWhiteSpace(nazwaWzorca) && nazwaWzorca != "Domyślny")
                                        {
                                            WzorzecInfo wzorzec = listaWzorcow.FirstOrDefault(x => x.Nazwa == nazwaWzorca);
                                            if (wzorzec != null)
                                                SferaService.DrukujPdf(sd, wzorzec.Id, sciezkaPDF);
                                            else
                                                throw new Exception($"Nie znaleziono wzorca wydruku o nazwie \"{nazwaWzorca}");
                                        }
                                        else
                                        {
                                            SferaService.DrukujPdf(sd, null, sciezkaPDF);
                                        }
                                    }

                                    // The PDF joins the attachments only after printing succeeded.
                                    DodajPlikDoListy(files, sciezkaPDF);

                                    backgroundWorker1?.ReportProgress(0, new WiadomoscLoga($"Zapisano plik [{nazwaPliku}] na dysku", ERodzajInfo.Sukces));
                                }
                                catch (Exception exception)
                                {
                                    // Sets bladPdf so that a document without its PDF is failed as
                                    // a whole after the format steps, with no send and no date
                                    // stamp, and so goes again in the next pass.
                                    bladPdf = true;
                                    backgroundWorker1.ReportProgress(0, new WiadomoscLoga($"Błąd podczas zapisywania pliku [{nazwaPliku}] na dysku: {BledySfery.Opisz(exception)}", ERodzajInfo.Blad));
                                }
                            }

                            //bez PDFa dokument nie jest wysyłany i pójdzie w następnym przebiegu
                            if (bladPdf)
                                throw new Exception($"Nie wysłano {numerDokumentu} — nie udało się wygenerować pliku PDF (szczegóły powyżej).");

                            // Returns true only when the mail went out; it also updates the
                            // timeout counter checked next.
                            wyslanoMail = WyslijPliki_1Dok(dok, files);
                            //wielokrotne timeouty pod rząd (serwer poczty nie odpowiada) przerywają przebieg
                            if (bledyMailaPodRzad >= LIMIT_BLEDOW_MAILA_POD_RZAD)
                            {
                                // Checked after every document. The break leaves the loop after
                                // this document's finally block, and both flags mark the pass as
                                // stopped by the watchdog; documents not yet reached keep no send
                                // date.
                                backgroundWorker1.ReportProgress(0, new WiadomoscLoga($"Przerwano wysyłkę — serwer poczty nie odpowiedział {bledyMailaPodRzad} razy pod rząd. Najczęstsza przyczyna to niedostępny serwer poczty, błędny adres serwera albo zablokowany port. Dokumenty, które nie zostały wysłane, NIE zostały oznaczone jako wysłane — po usunięciu przyczyny kolejny przebieg zajmie się nimi normalnie.", ERodzajInfo.Blad));
                                Zatrzymano = true;
                                PrzerwanoPrzezWatchdog = true;
                                break;
                            }

                            try
                            {
                                // The date is stamped only with PLUS and only after a successful
                                // mail, so a failed mail leaves the document eligible for the next
                                // pass.
                                if (CzyMaPlusa & wyslanoMail)
                                {
                                    SferaService.UstawPoleWlasne(sd, pole, DateTime.Now.ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                string szczegol = BledySfery.Opisz(ex);
                                // Replaces the COM E_FAIL text with a message saying that this
                                // document type has no such custom field.
                                if (szczegol.Contains("W wyniku wywołania składnika modelu COM został zwrócony błąd HRESULT E_FAIL"))
                                {
                                    szczegol = $"Ten typ dokumentów nie posiada w Subiekcie pola własnego o nazwie {pole}, dlatego nie można zapisać informacji o wysyłce.";
                                }
                                // An error level is used when skipping is on, because the document
                                // will then be resent next time; otherwise it is only a warning.
                                ERodzajInfo levelUwaga = uiSettings.PomijajWczesniejWyeksportowane ? ERodzajInfo.Blad : ERodzajInfo.Ostrzezenie;
                                backgroundWorker1.ReportProgress(0, new WiadomoscLoga($"Nie udało się zapisać daty ostatniej wysyłki dokumentu {numerDokumentu}: {szczegol}" +
                                    (uiSettings.PomijajWczesniejWyeksportowane ? " Wiadomość została wysłana, ale przy następnym uruchomieniu dokument pójdzie DRUGI RAZ, jeśli pole nie zostanie dodane." : " Wiadomość została wysłana."), levelUwaga));
                            }
                        }
                        else
                        {
                            // Reached only when skipping is on and a send date exists.
                            backgroundWorker1.ReportProgress(0, new WiadomoscLoga($"Nie wysłano {numerDokumentu}: Dokument wcześniej wysyłany.", ERodzajInfo.Ostrzezenie));
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any failure for one document is logged with a Sfera-aware description,
                        // and the loop continues with the next document.
                        backgroundWorker1.ReportProgress(0, new WiadomoscLoga($"Błąd wysyłki {numerDokumentu}: {BledySfery.Opisz(exception)}", ERodzajInfo.Blad));
                    }
                    finally
                    {
                        // Advances the bar after each document whatever the outcome. Example: i =
                        // 7 of 8 gives 8/8 = 100.
                        decimal ilosc = (decimal)(i + 1) / dokIds.Count;
                        backgroundWorker1.ReportProgress(decimal.ToInt32(ilosc * 100));

                        // Disposing the Excel object lets UsunTemp delete its file.
                        try { result?.Excel?.Dispose(); } catch (Exception) { }         //wymagane by usunąć plik z dysku

                        // Errors while closing are ignored so the cleanup below still runs.
                        try { SferaService.ZamknijDokument(sd); } catch (Exception) { }

                        // Counts handled documents, not mails, including skipped and failed ones.
                        GlobalnyLicznikMaili++;
                        // Attachments are deleted after every document, whether sent or not;
                        // undeletable files are left behind silently.
                        UsunTemp(files);
                        _polaWlasneBiezacegoDok = null;
                        Interlocked.Exchange(ref _startBiezacegoDokTicks, 0);
                    }

                    if (wyslanoMail)
                    {
                        // Only sent mails move the batch counter towards its pause.
                        wyslanychOdPrzerwy++;
                    }

                    //antyspam: losowa przerwa po każdym wysłanym mailu
                    if (uiSettings.AntySpamPauzaCo1Mail & wyslanoMail)
                    {
                        // Random.Next excludes the upper bound, so the +1 makes Do inclusive.
                        // Example: Od 2 and Do 5 give a pause of 2 to 5 whole seconds.
                        Thread.Sleep(rdm.Next(uiSettings.AntySpamPauzaCo1Mail_Od, uiSettings.AntySpamPauzaCo1Mail_Do + 1) * 1000);
                    }

                    // Example: with PoWyslaniu 20, the 20th sent mail triggers a pause of
                    // CzasPrzerwy seconds and the counter starts again from 0.
                    if (uiSettings.AntySpamPauzaCoZadanyCzas & wyslanoMail && wyslanychOdPrzerwy >= uiSettings.AntySpamPauzaCoZadanyCzas_PoWyslaniu)
                    {
                        backgroundWorker1.ReportProgress(0, new WiadomoscLoga($"Przerwa po osiągnięciu {uiSettings.AntySpamPauzaCoZadanyCzas_PoWyslaniu}", ERodzajInfo.Ostrzezenie));
                        Thread.Sleep(uiSettings.AntySpamPauzaCoZadanyCzas_CzasPrzerwy * 1000);
                        wyslanychOdPrzerwy = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Tekst postępu: numer dokumentu z liczby wszystkich i szacowany pozostały czas.
        /// </summary>
        internal static string TekstPostepu(int wykonane, int razem, DateTime start)
        {
            // The displayed position is one-based; with nothing done yet there is no rate to
            // estimate, so no time is shown.
            string tekst = $"Dokument {wykonane + 1} z {razem}";
            if (wykonane <= 0)
                return tekst;
            // Average seconds per finished document times the documents left. Example: 4 of 10
            // done after 80 s gives 20 s × 6 = 120 s, shown as "Dokument 5 z 10 — pozostało ok. 2
            // min 0 s".
            double sekNaDok = (DateTime.Now - start).TotalSeconds / wykonane;
            return $"{tekst} — pozostało ok. {FormatujCzas(TimeSpan.FromSeconds(sekNaDok * (razem - wykonane)))}";
        }

        /// <summary>
        /// Formatuje czas do postaci "X godz. Y min", "X min Y s" lub "X s".
        /// </summary>
        internal static string FormatujCzas(TimeSpan t)
        {
            // Hours come from TotalHours, so 26 h 5 min shows as "26 godz. 5 min" and 1 h 30 min
            // as "1 godz. 30 min".
            if (t.TotalHours >= 1)
                return $"{(int)t.TotalHours} godz. {t.Minutes} min";
            // Example: 90 s gives "1 min 30 s".
            if (t.TotalMinutes >= 1)
                return $"{t.Minutes} min {t.Seconds} s";
            // Below one minute at least 1 s is shown, so 0.4 s becomes "1 s".
            return $"{Math.Max(1, t.Seconds)} s";
        }

        /// <summary>
        /// Postęp wykonania
        /// </summary>
        private static void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Only values 0 to 100 reach OnPostep; the reports carrying messages always send 0.
            if (e.ProgressPercentage >= 0 && e.ProgressPercentage <= 100)
                OnPostep?.Invoke(e.ProgressPercentage);

            // A string state is status text for OnStatus, a WiadomoscLoga is a log entry, and
            // messages with empty text are dropped.
            if (e.UserState is string)
            {
                OnStatus?.Invoke(e.UserState as string);
            }

            if (e.UserState != null)
            {
                WiadomoscLoga result = e.UserState as WiadomoscLoga;
                if (result != null && !string.IsNullOrEmpty(result.Wiadomosc))
                {
                    DodajLog(result);
                }
            }
        }

        /// <summary>
        /// Zajmuje per-profil blokadę wysyłki. False gdy blokady nie udało się zająć
        /// (inne uruchomienie wysyła już dokumenty tego profilu).
        /// </summary>
        private static bool ZajmijBlokade(string nazwaProfilu, bool trybCichy)
        {
            // Cleared on every attempt so the flag only describes the latest start.
            PrzerwanoBlokada = false;
            try
            {
                // A null result and an exception both leave the field null, and both are handled
                // below as "pass already running".
                blokadaWysylki = Serwis.BlokadaWysylki.Zajmij(nazwaProfilu);
            }
            catch (Exception ex)
            {
                blokadaWysylki = null;
                DodajLog(new WiadomoscLoga($"Nie udało się założyć blokady wysyłki: {ex.Message}", ERodzajInfo.Blad), true);
            }

            if (blokadaWysylki != null) return true;

            PrzerwanoBlokada = true;
            string komunikat = $"Wysyłka dla profilu \"{nazwaProfilu}\" już trwa — to uruchomienie zostało pominięte, żeby te same dokumenty nie poszły dwa razy. " +
                               "Może działać w tle zadanie z Harmonogramu Windows albo druga kopia programu.";
            if (!trybCichy)
                MessageBox.Show(komunikat, "Wysyłka już trwa", MessageBoxButton.OK, MessageBoxImage.Warning);
            else
                DodajLog(new WiadomoscLoga(komunikat, ERodzajInfo.Blad), true);

            // The UI returns to idle, because no pass will start.
            ZmienStanUI(true);
            return false;
        }

        /// <summary>
        /// Zwalnia blokadę wysyłki — wołane po zakończeniu przebiegu (a także w catch,
        /// gdy RunWorkerAsync nie ruszyło, żeby nie zostawić blokady do końca procesu).
        /// </summary>
        private static void ZwolnijBlokade()
        {
            // Disposing releases the profile lock; errors are ignored and the field is nulled, so
            // a second call does nothing.
            try { blokadaWysylki?.Dispose(); }
            catch { }
            blokadaWysylki = null;
        }

        /// <summary>
        /// Zakończenie wykonania
        /// </summary>
        private static void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Error is set when DoWork threw past its own catches.
            if (e != null && e.Error != null)
                DodajLog(new WiadomoscLoga($"Przebieg przerwany nieobsłużonym błędem: {e.Error.Message}", ERodzajInfo.Blad));
            ZmienStanUI(true);

            // Duration status is published only when the pass had documents.
            if(dokIds.Count > 0)
                OnStatus?.Invoke((Zatrzymano ? "Zatrzymano" : "Zakończono") + $" — czas przebiegu {FormatujCzas(DateTime.Now - _startPrzebiegu)}");

            if (Zatrzymano)
                DodajLog(new WiadomoscLoga("Operację zatrzymano", ERodzajInfo.Ostrzezenie));
            DodajLog(new WiadomoscLoga("=== Zakończono ===", ERodzajInfo.Naglowek));
            // The remaining buffered lines go to the log file; ToList hands over a copy of the
            // buffer.
            Logs.Zapisz(linieLogow.ToList()).ConfigureAwait(false);

            //koniec przebiegu — możemy puścić następny (patrz ZajmijBlokade)
            ZwolnijBlokade();
        }




        /// <summary>
        /// Dodaje nazwę pliku do listy
        /// </summary>
        private static void DodajPlikDoListy(List<string> list, string path)
        {
            // Duplicates are found case-insensitively, so "C:\A.pdf" and "c:\a.pdf" count once;
            // empty or blank paths are skipped.
            if (!string.IsNullOrWhiteSpace(path))
            {
                bool jest = false;
                foreach (var item in list)
                {
                    if (item.ToLower() == path.ToLower())
                    {
                        jest = true;
                        break;
                    }
                }

                if (!jest)
                    list.Add(path);
            }
        }

        /// <summary>
        /// Usuwa pliki podane w liście
        /// </summary>
        /// <param name="list"></param>
        private static void UsunTemp(List<string> list)
        {
            // Each delete is attempted separately, so one locked file does not stop the others.
            foreach (var plik in list)
            {
                try
                {
                    File.Delete(plik);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Wysyła maila z załącznikami
        /// </summary>
        private static bool WyslijPliki_1Dok(PreDokument dok, List<string> files)
        {
            // An empty list sends nothing and returns false without touching the timeout counter.
            if(files.Count > 0)
            {
                //bez któregokolwiek załącznika wiadomość nie jest wysyłana
                var brakują = files.Where(f => !File.Exists(f)).ToList();
                // Every attachment must exist on disk; the names of missing files go into the
                // exception, which DoWork logs as the document's error.
                if (brakują.Count > 0)
                    throw new Exception("brak pliku załącznika na dysku: " + string.Join(", ", brakują.Select(Path.GetFileName)) + " — wiadomość nie została wysłana, dokument pójdzie w następnym przebiegu.");

                string kopiaDo = null;
                // The copy goes out only when copying is enabled and an address is set.
                if (uiSettings.MailWysylajKopie && !string.IsNullOrWhiteSpace(uiSettings.MailKopiaDo))
                    kopiaDo = uiSettings.MailKopiaDo;

                try
                {
                    // Subject and body are built from the profile templates and the current
                    // document's custom-field values.
                    string temat = GenerujTopic(dok);
                    string body = GenerujBody(dok);
                    MailSender.SendMail(dok.Klient.Email, temat, body, files, kopiaDo);
                    // A successful send ends any run of timeouts.
                    bledyMailaPodRzad = 0;

                    backgroundWorker1?.ReportProgress(0, new WiadomoscLoga($"Wysłano maila z załącznikami", ERodzajInfo.Sukces));
                    //oryginał (do kontrahenta) poszedł — zgłaszamy tylko błąd kopii
                    if (!string.IsNullOrEmpty(MailSender.OstatniBladKopii))
                        backgroundWorker1?.ReportProgress(0, new WiadomoscLoga($"Nie udało się wysłać kopii na adres \"{kopiaDo}\": {MailSender.OstatniBladKopii}. Oryginał do kontrahenta został wysłany.", ERodzajInfo.Ostrzezenie));
                    return true;
                }
                catch (BladTimeoutSmtp bladTimeout)
                {
                    // Only BladTimeoutSmtp feeds the watchdog count shown as "n z 10".
                    bledyMailaPodRzad++;
                    backgroundWorker1?.ReportProgress(0, new WiadomoscLoga($"Błąd podczas próby wysyłki maila: {bladTimeout.Message} — timeout {bledyMailaPodRzad} z {LIMIT_BLEDOW_MAILA_POD_RZAD} pod rząd.", ERodzajInfo.Blad));
                    return false;
                }
                catch (Exception error)
                {
                    // Any other error ends the run of timeouts.
                    bledyMailaPodRzad = 0; //inny błąd niż brak odpowiedzi serwera przerywa serię timeoutów
                    backgroundWorker1?.ReportProgress(0, new WiadomoscLoga($"Błąd podczas próby wysyłki maila: {error.Message}", ERodzajInfo.Blad));
                    return false;
                }
            }
            // Reached only when there were no attachments.
            return false;
        }

        /// <summary>
        /// Generuje temat maila z szablonu
        /// </summary>
        public static string GenerujTopic(PreDokument dok)
        {
            // Subject tags are replaced as plain text without HTML encoding; the value uses "N2"
            // (two decimals with group separators in the current culture), and <<PW:…>> tags are
            // filled in text mode last.
            return PodstawPolaWlasne((uiSettings.MailSzablonTytul ?? "")
                .Replace("<<NumerDokumentu>>", dok.NumerPelny ?? "")
                .Replace("<<WartoscDokumentu>>", dok.WartoscPoRabacieBrutto.ToString("N2"))
                .Replace("<<NumerRealizowanegoZK>>", dok.NumerZewnetrzny ?? "")
                .Replace("<<Uwagi>>", dok.Uwagi ?? ""), _polaWlasneBiezacegoDok, false);
        }

        /// <summary>
        /// Czy temat lub treść szablonu maila używa znaczników pól własnych dokumentów
        /// </summary>
        private static bool SzablonUzywaPolWlasnych() =>
            _tagPolaWlasnego.IsMatch(uiSettings.MailSzablonTytul ?? "") || _tagPolaWlasnego.IsMatch(uiSettings.MailSzablonTresc ?? "");

        /// <summary>
        /// Podstawia wartości pól własnych w miejsce znaczników &lt;&lt;PW:nazwa&gt;&gt;.
        /// Bez pakietu All Inclusive znaczniki są usuwane; gdy <paramref name="wartosci"/> jest null (podgląd), zostaje nazwa pola.
        /// </summary>
        public static string PodstawPolaWlasne(string tekst, IDictionary<string, string> wartosci, bool html)
        {
            // Text without tags returns unchanged, and null becomes an empty string.
            if (string.IsNullOrEmpty(tekst) || !_tagPolaWlasnego.IsMatch(tekst))
                return tekst ?? "";

            // Without All Inclusive every tag is removed; the warning is given once, only during a
            // running pass and not for previews with null values.
            if (!UstawieniaGlobalne.AllInclusive)
            {
                //ostrzeżenie raz na przebieg wysyłki
                if (wartosci != null && !_ostrzezonoPolaWlasneBezAllIn && backgroundWorker1 != null && backgroundWorker1.IsBusy)
                {
                    _ostrzezonoPolaWlasneBezAllIn = true;
                    backgroundWorker1.ReportProgress(0, new WiadomoscLoga("Szablon zawiera pola własne dokumentu (<<PW:…>>), ale pakiet All Inclusive nie jest aktywny — pominięto. Szczegóły pakietu: " + UstawieniaGlobalne.LinkAllInclusive, ERodzajInfo.Ostrzezenie));
                }
                return _tagPolaWlasnego.Replace(tekst, "");
            }

            // Example: "Opiekun: <<PW:Opiekun>>" gives "Opiekun: «Opiekun»" in preview (null
            // values), the stored value when present, or an empty string when the name is missing
            // or its value is null. In HTML mode both are HTML-encoded.
            return _tagPolaWlasnego.Replace(tekst, m =>
            {
                string nazwa = m.Groups[1].Value.Trim();
                if (wartosci == null)
                    return html ? System.Net.WebUtility.HtmlEncode("«" + nazwa + "»") : "«" + nazwa + "»"; //podgląd — widać nazwę pola w miejscu znacznika
                if (!wartosci.TryGetValue(nazwa, out string wartość) || wartość == null)
                    return "";
                return html ? System.Net.WebUtility.HtmlEncode(wartość) : wartość;
            });
        }

        /// <summary>
        /// Generuje treść maila (HTML) z podanego szablonu
        /// </summary>
        public static string GenerujBody(string szablonTresc, PreDokument dok, bool dolaczStopke, IDictionary<string, string> polaWlasne)
        {
            // A null template is treated as empty, giving an empty body plus the footer when
            // requested.
            var szablon = szablonTresc ?? "";

            // Plain-text templates without any <br> get their line breaks turned into <br />. This
            // happens before tag substitution, so replaced values are not affected. Example:
            // "Dzień dobry\nW załączniku" becomes "Dzień dobry<br />W załączniku".
            if (!szablon.ToLower().Contains("<br>") && !szablon.ToLower().Contains("<br/>") && !szablon.ToLower().Contains("<br />"))
                szablon = szablon.Replace("\n", "<br />");

            szablon = szablon.Replace("<<NumerDokumentu>>", KodujHtml(dok.NumerPelny));
            szablon = szablon.Replace("<<WartoscDokumentu>>", KodujHtml(dok.WartoscPoRabacieBrutto.ToString("N2")));
            szablon = szablon.Replace("<<NumerRealizowanegoZK>>", KodujHtml(dok.NumerZewnetrzny));
            // The delivery address is used when present, otherwise the contractor's main address.
            if (dok.AdresDostawy != null)
                szablon = szablon.Replace("<<AdresDostawy>>", SformatowanyPreAdres(dok.AdresDostawy));
            else
                szablon = szablon.Replace("<<AdresDostawy>>", SformatowanyPreAdres(dok.Klient.AdresGlowny));
            // Notes are encoded first, then CRLF and LF become <br />, so line breaks survive in
            // HTML even in templates that already use <br>.
            szablon = szablon.Replace("<<Uwagi>>", KodujHtml(dok.Uwagi).Replace("\r\n", "\n").Replace("\n", "<br />"));
            // Custom-field values are HTML-encoded, because the body is HTML.
            szablon = PodstawPolaWlasne(szablon, polaWlasne, true);

            if (dolaczStopke)
                szablon = DoklejStopke(szablon);

            return szablon;
        }

        /// <summary>
        /// Stopka reklamowa z nazwą dodatku doklejana do treści maila
        /// </summary>
        public static string StopkaReklamowaHtml()
        {
            DaneProgramu daneProgramu = UstawieniaGlobalne.Pobierz_DaneDodatku();
            // The program name is HTML-encoded, and null becomes empty.
            return "<div style=\"margin-top:24px; padding-top:12px; border-top:1px solid #e0e0e0; font-family:'Segoe UI',Roboto,'Helvetica Neue',Arial,sans-serif; font-size:11px; color:#9a9a9a; text-align:center;\">" +
                   $"Wiadomość wysłana automatycznie z programu &middot; <b>{System.Net.WebUtility.HtmlEncode(daneProgramu.Nazwa ?? "")}</b> &middot; zenrilor.pl</div>";
        }

        /// <summary>
        /// Dokleja stopkę reklamową przed &lt;/body&gt; lub na końcu treści. Dla pustej treści zwraca samą stopkę.
        /// </summary>
        private static string DoklejStopke(string trescHtml)
        {
            var stopka = StopkaReklamowaHtml();
            if (string.IsNullOrEmpty(trescHtml))
                return stopka;
            // The footer goes right before the last </body>. Without one it is appended directly
            // when the text ends with a tag, otherwise after an extra <br />. Example:
            // "Dziękujemy" becomes "Dziękujemy<br />" plus the footer.
            int idx = trescHtml.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
            if (idx >= 0)
                return trescHtml.Insert(idx, stopka);
            return trescHtml.TrimEnd().EndsWith(">") ? trescHtml + stopka : trescHtml + "<br />" + stopka;
        }

        /// <summary>
        /// Generuje treść maila z szablonu aktywnego profilu i pól własnych bieżącego dokumentu
        /// </summary>
        public static string GenerujBody(PreDokument dok)
        {
            // The footer is added unless CzyNipBezStopki says to omit it.
            return GenerujBody(uiSettings.MailSzablonTresc, dok, !CzyNipBezStopki(), _polaWlasneBiezacegoDok);
        }

        /// <summary>
        /// Koduje tekst do HTML (null jako pusty tekst)
        /// </summary>
        private static string KodujHtml(string wartosc)
        {
            return System.Net.WebUtility.HtmlEncode(wartosc ?? "");
        }

        /// <summary>
        /// Formatuje adres do HTML
        /// </summary>
        private static string SformatowanyPreAdres(PreAdres adres)
        {
            if (adres != null)
            {
                // Produces name, street, postcode with city, optional country and phone, joined
                // with <br /> and each part HTML-encoded. A null address gives an empty string.
                string html = KodujHtml(adres.Nazwa) + "<br />" + KodujHtml(adres.Ulica) + "<br />" + KodujHtml(adres.Kod) + " " + KodujHtml(adres.Miasto);
                if (!string.IsNullOrWhiteSpace(adres.Panstwo))
                    html += "<br />" + KodujHtml(adres.Panstwo);
                html += "<br />Telefon: " + KodujHtml(adres.Telefon) + "<br />";
                return html;
            }
            return "";
        }

        /// <summary>
        /// Sprawdza czy w aktywnym profilu stopka reklamowa ma zostać pominięta
        /// </summary>
        private static bool CzyNipBezStopki()
        {
            bool wylaczStopke = false;
            // If the active profile cannot be read, the footer switch counts as off.
            try { wylaczStopke = zensatia.UI_UserSettings.UIManager.Ustawienia.Aktywny.WylaczStopke; } catch { }
            return CzyPominacStopke(wylaczStopke);
        }

        /// <summary>
        /// Czy pominąć stopkę reklamową: wyłączona w profilu przy aktywnym All Inclusive albo podmiot o wybranym NIP.
        /// </summary>
        public static bool CzyPominacStopke(bool wylaczStopke)
        {
            // The profile switch alone works only together with All Inclusive.
            if (wylaczStopke && UstawieniaGlobalne.AllInclusive)
                return true;
            // The NIP is lower-cased with spaces and hyphens removed before being compared with
            // two fixed numbers; a match with either also omits the footer.
            string nazwadosubiektu = nip.ToLower()?.Replace(" ", "").Replace("-", "");
            if (nazwadosubiektu.Contains("5732896501") || nazwadosubiektu.Contains("4120219048"))
                return true;
            return false;
        }

        /// <summary>
        /// Tworzy przykładowy dokument do podglądu szablonu maila
        /// </summary>
        public static PreDokument UtworzTestowyPreDokument()
        {
            // Fixed sample values with a delivery address, notes and one item, so every template
            // tag has something to show in a preview.
            PreDokument dok = new PreDokument();
            dok.NumerPelny = "TEST 123/2023";
            dok.NumerZewnetrzny = "ZK 45/2023";
            dok.Klient = new PreKlient()
            {
                Nazwa = "Jan Testowy",
                Email = "test@test.pl",
                Telefon = "777 888 099",
                AdresGlowny = new PreAdres()
                {
                    Nazwa = "Jan Testowy",
                    Ulica = "ulicowo 12/123",
                    Kod = "00-123",
                    Miasto = "Warszawa",
                    Panstwo = "Polska",
                }
            };
            dok.AdresDostawy = new PreAdres()
            {
                Nazwa = "Super firma JT",
                Ulica = "Aleja Dostaw 125",
                Kod = "46-220",
                Miasto = "Byczyna",
                Panstwo = "Polska",
                Telefon = "123 44 55 77"
            };
            dok.WartoscBrutto = 1230;
            dok.WartoscNetto = 1000;
            dok.WartoscPoRabacieBrutto = 1230;
            dok.WartoscPoRabacieNetto = 1000;
            dok.Uwagi = "Treść uwag do dokumentu";

            dok.Produkty = new List<PrePozycja>();
            dok.Produkty.Add(new PrePozycja()
            {
                Towar = new PreTowar()
                {
                    Symbol = "TOWAR ABC",
                    Nazwa = "Super towar ABC-0123",
                },
                Ilosc = 5,
                JM = "kpl.",
                VatSymbol = "23",
                CenaBruttoPoRabacie = 246,
                CenaBruttoPrzedRabatem = 246,
                CenaNettoPoRabacie = 200,
                CenaNettoPrzedRabatem = 200,
                WartoscCalejPozycjiNetto = 1000,
                WartoscCalejPozycjiNettoZRabatem = 1000,
                WartoscCalejPozycjiBrutto = 1230,
                WartoscCalejPozycjiBruttoZRabatem = 1230
            });
            return dok;
        }

        #region Ustawienia

        /// <summary>
        /// Wczytuje dane wg danych klienta
        /// </summary>
        public static void WczytajUstawienia()
        {
            // Missing profile sections are replaced by default objects, so the copying below never
            // reads from null.
            Profil aktywny = UIManager.Ustawienia.Aktywny;
            DokumentySettings eksport1 = aktywny.Dokumenty ?? new DokumentySettings();
            SzablonSettings tresc1 = aktywny.Szablon ?? new SzablonSettings();
            EmailSettings mail1 = aktywny.Email ?? new EmailSettings();
            AntySpamSettings spam1 = aktywny.AntySpam ?? new AntySpamSettings();
            AutomatSettings auto1 = aktywny.Automat ?? new AutomatSettings();

            // A new snapshot object is built, so the running pass keeps the values it started with
            // even if this is called again.
            uiSettings = new UstawieniaUI()
            {
                //automat
                UruchamiajEksportAutomatycznie = auto1.UruchamiajEksportAutomatycznie,
                UruchamiajEksportAutomatycznie_Minuty = auto1.UruchamiajEksportAutomatycznie_Minuty,
                PomijajWczesniejWyeksportowane = auto1.PomijajWczesniejWyeksportowane,
                WysylajTylkoDoKhZeZgoda = auto1.WysylajTylkoDoKhZeZgoda,
                //eksportujemy
                WysylajFs = eksport1.WysylajFs,
                WysylajFsWzorzec = eksport1.WysylajFsWzorzec,
                WysylajFsPdf = eksport1.WysylajFsPdf,
                WysylajFsXml = eksport1.WysylajFsXml,
                WysylajFsExcel = eksport1.WysylajFsExcel,
                WysylajPai = eksport1.WysylajPai,
                WysylajPaiWzorzec = eksport1.WysylajPaiWzorzec,
                WysylajPaiPdf = eksport1.WysylajPaiPdf,
                WysylajPaiXml = eksport1.WysylajPaiXml,
                WysylajPaiExcel = eksport1.WysylajPaiExcel,
                WysylajKfs = eksport1.WysylajKfs,
                WysylajKfsWzorzec = eksport1.WysylajKfsWzorzec,
                WysylajZw = eksport1.WysylajZw,
                WysylajZwWzorzec = eksport1.WysylajZwWzorzec,
                EksportujMagazyny = eksport1.EksportujMagazyny ?? new List<string>(),
                EksportujKategorie = eksport1.EksportujKategorie ?? new List<string>(),
                //okresySprzedazy
                EksportOkres_Dzisiaj = eksport1.EksportOkres_Dzisiaj,
                EksportOkres_Wczoraj = eksport1.EksportOkres_Wczoraj,
                EksportOkres_ZOstatnichDni = eksport1.EksportOkres_ZOstatnichDni,
                EksportOkres_ZOstatnichDni_Ilosc = eksport1.EksportOkres_ZOstatnichDni_Ilosc,
                EksportOkres_ZOstatnichDni_PomijajDzisiaj = eksport1.EksportOkres_ZOstatnichDni_PomijajDzisiaj,
                EksportOkres_BiezacyMiesiac = eksport1.EksportOkres_BiezacyMiesiac,
                EksportOkres_PoprzedniMiesiac = eksport1.EksportOkres_PoprzedniMiesiac,
                EksportOkres_WybranyOkres = eksport1.EksportOkres_WybranyOkres,
                EksportOkres_WybranyOkresOd = eksport1.EksportOkres_WybranyOkresOd,
                EksportOkres_WybranyOkresDo = eksport1.EksportOkres_WybranyOkresDo,
                //mail
                MailAdres = mail1.MailAdres,
                MailKopiaDo = mail1.MailKopiaDo,
                MailSerwer = mail1.MailSerwer,
                MailUzytkownik = mail1.MailUzytkownik,
                MailHaslo = mail1.MailHaslo,
                MailPort = mail1.MailPort,
                MailSSL = mail1.MailSSL,
                MailWysylajKopie = mail1.MailWysylajKopie,
                //szablon
                MailSzablonTytul = tresc1.MailSzablonTytul,
                MailSzablonTresc = tresc1.MailSzablonTresc,
                //antySpam
                AntySpamPauzaCo1Mail = spam1.AntySpamPauzaCo1Mail,
                AntySpamPauzaCo1Mail_Od = spam1.AntySpamPauzaCo1Mail_Od,
                AntySpamPauzaCo1Mail_Do = spam1.AntySpamPauzaCo1Mail_Do,
                AntySpamPauzaCoZadanyCzas = spam1.AntySpamPauzaCoZadanyCzas,
                AntySpamPauzaCoZadanyCzas_PoWyslaniu = spam1.AntySpamPauzaCoZadanyCzas_PoWyslaniu,
                AntySpamPauzaCoZadanyCzas_CzasPrzerwy = spam1.AntySpamPauzaCoZadanyCzas_CzasPrzerwy
            };

            // Kept as a reference to the profile's section object and used by the document query
            // and the KSeF filter.
            dokumentySettings = eksport1;
        }

        /// <summary>
        /// Dodaje log z innej klasy
        /// </summary>
        public static void DodajLogZewnetrzny(WiadomoscLoga log)
        {
            // null entries are ignored.
            if (log != null)
                DodajLog(log);
        }

        /// <summary>
        /// Czyści historię logów
        /// </summary>
        private static void CzyscLogi()
        {
            // Both the buffer and the window list are cleared.
            linieLogow.Clear();
            OnCzyscLogi?.Invoke();
        }

        /// <summary>
        /// Na wywołanie zmienia widzialność elementów w oknie
        /// </summary>
        /// <param name="stan">Stan zmieniony - false gdy bw rozpoczął działanie, true gdy zakończył</param>
        private static void ZmienStanUI(bool stan)
        {
            // true means the pass ended (OnKoniec), false means it started (OnStart).
            if (stan)
                OnKoniec?.Invoke();
            else
                OnStart?.Invoke();
        }

        /// <summary>
        /// Dodaje log do listy linii logów i powiadamia okno; co 500 linii zapisuje je do pliku.
        /// </summary>
        private static void DodajLog(WiadomoscLoga log, bool zapiszOdRazuPlik = false)
        {
            // Each line gets a local timestamp; only errors and warnings get a label.
            string czasZLogiem = DateTime.Now.ToString() + ": ";

            switch (log.RodzajInfo)
            {
                case ERodzajInfo.Blad:
                    czasZLogiem += "[BŁĄD] " + log.Wiadomosc;
                    break;
                case ERodzajInfo.Ostrzezenie:
                    czasZLogiem += "[OSTRZEŻENIE] " + log.Wiadomosc;
                    break;
                case ERodzajInfo.Sukces:
                    czasZLogiem += "" + log.Wiadomosc;
                    break;
                case ERodzajInfo.Naglowek:
                    czasZLogiem += "" + log.Wiadomosc;
                    break;
                default:
                    czasZLogiem += "" + log.Wiadomosc;
                    break;
            }

            // The check comes before adding, so with 500 lines already held, those 500 go to
            // Logs.Zapisz as a copy, the buffer empties, and the new line starts the next batch.
            int ileLinijekBuforowac = 500;
            if (linieLogow.Count >= ileLinijekBuforowac)
            {
                Logs.Zapisz(linieLogow.ToList()).ConfigureAwait(false);
                linieLogow.Clear();
            }

            linieLogow.Add(czasZLogiem);

            // An immediate save sends the whole current buffer without clearing it.
            if (zapiszOdRazuPlik)
                Logs.Zapisz(linieLogow.ToList()).ConfigureAwait(false);
            // Subscribers get the original message object, not the timestamped line.
            OnLog?.Invoke(log);
        }
        #endregion

    }
}
