using System;
using System.Threading;

namespace zensatia
{
    /// <summary>
    /// Jedna instancja okienkowa programu na użytkownika Windows. Pierwsze uruchomienie zajmuje
    /// nazwany mutex i nasłuchuje na nazwanym zdarzeniu; kolejne uruchomienie ustawia to zdarzenie,
    /// żeby działająca instancja pokazała swoje okno, i samo się kończy.
    /// (Bez typów WPF — klasę używają też testy pod Mono.)
    /// </summary>
    public static class JednaInstancjaOkna
    {
        private static readonly string NazwaMutexu = "zensatia_JednaInstancja_" + Environment.UserName;
        private static readonly string NazwaZdarzenia = "zensatia_PokazOkno_" + Environment.UserName;

        // Trzymane do końca procesu — zwolnienie mutexu oznaczałoby wolne miejsce dla drugiej instancji.
        private static Mutex _mutex;
        private static EventWaitHandle _zdarzenie;

        /// <summary>
        /// Zajmuje mutex instancji okienkowej. False, gdy zajmuje go już inne uruchomienie.
        /// </summary>
        public static bool Zajmij()
        {
            bool utworzony;
            var mutex = new Mutex(true, NazwaMutexu, out utworzony);
            if (!utworzony)
            {
                mutex.Dispose();
                return false;
            }
            _mutex = mutex;
            return true;
        }

        /// <summary>
        /// Prosi działającą instancję o pokazanie okna. False, gdy nikt jeszcze nie nasłuchuje
        /// (np. poprzednia instancja dopiero startuje).
        /// </summary>
        public static bool PokazIstniejace()
        {
            EventWaitHandle zdarzenie;
            if (!EventWaitHandle.TryOpenExisting(NazwaZdarzenia, out zdarzenie))
                return false;
            using (zdarzenie)
                return zdarzenie.Set();
        }

        /// <summary>
        /// Nasłuchuje próśb kolejnych uruchomień. Akcja wykonuje się w kontekście wątku, który
        /// wywołał Nasluchuj (w programie: wątek okna), a bez takiego kontekstu — w wątku nasłuchu.
        /// </summary>
        public static void Nasluchuj(Action akcja)
        {
            bool utworzone;
            _zdarzenie = new EventWaitHandle(false, EventResetMode.AutoReset, NazwaZdarzenia, out utworzone);
            SynchronizationContext kontekst = SynchronizationContext.Current;

            var watek = new Thread(() =>
            {
                while (true)
                {
                    _zdarzenie.WaitOne();
                    try
                    {
                        if (kontekst != null)
                            kontekst.Post(_ => akcja(), null);
                        else
                            akcja();
                    }
                    catch (Exception) { /* nieudane pokazanie okna nie kończy nasłuchu */ }
                }
            });
            watek.IsBackground = true;
            watek.Name = "JednaInstancjaOkna";
            watek.Start();
        }
    }
}
