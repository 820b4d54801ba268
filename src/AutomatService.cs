/*
 * Counts seconds on a one-second WPF dispatcher timer and starts an export once the configured
 * number of minutes has passed. Each tick reports a formatted countdown through OnOdliczanie.
 * While EksportService.Pracuje is true, counting pauses and TRWA_WYSYLKA is reported instead. The
 * count returns to zero after each export this class starts and whenever EksportService raises
 * OnKoniec. Calling Start while already running only changes the interval and does not restart the
 * timer.
 */
using System;
using System.Windows.Threading;
using static zensatia.UstawieniaGlobalne;
using static zensatia.Logs;

namespace zensatia
{
    public static class AutomatService
    {
        public const string TRWA_WYSYLKA = "trwa wysyłka — odliczanie ruszy po jej zakończeniu";

        public static event Action<string> OnOdliczanie;

        static DispatcherTimer timer1;
        static int SekundUplynelo;
        static int PoIluMinut;
        public static bool Aktywny { get; private set; }

        static AutomatService()
        {
            SekundUplynelo = 0;
            PoIluMinut = 60;
            // Any finished export, including one started outside this class, restarts the
            // countdown from zero.
            EksportService.OnKoniec += () => SekundUplynelo = 0;
        }
        public static void Start(int minuty)
        {
            // The interval is stored before the Aktywny check, so a repeat call while running
            // takes the new minutes and keeps the seconds already counted.
            PoIluMinut = minuty;
            if (Aktywny)
                return;

            if (timer1 == null)
            {
                // The timer is created once and reused, so the Tick handler is attached only once
                // however often Start and Stop alternate.
                timer1 = new DispatcherTimer();
                timer1.Interval = TimeSpan.FromSeconds(1);
                timer1.Tick += timer1_Tick;
            }
            timer1.Start();
            Aktywny = true;
        }

        public static void Stop()
        {
            if (timer1 != null)
                timer1.Stop();
            Aktywny = false;
        }

        private static void timer1_Tick(object sender, EventArgs e)
        {
            if (EksportService.Pracuje)
            {
                OnOdliczanie?.Invoke(TRWA_WYSYLKA);
                return;
            }

            SekundUplynelo++;

            // With PoIluMinut = 60, the export starts on the 3600th counted tick, and the count
            // then goes back to 0.
            if (SekundUplynelo >= (PoIluMinut * 60))
            {
                EksportService.Uruchom(true, null);
                SekundUplynelo = 0;
            }

            // The remaining time is the interval minus the counted seconds. For example, 60
            // minutes with 3599 seconds counted gives "00g:00m:01s", and right after a reset it
            // gives the full "01g:00m:00s".
            TimeSpan ts = TimeSpan.FromSeconds(60 * PoIluMinut - SekundUplynelo);
            string text = string.Format("{0:D2}g:{1:D2}m:{2:D2}s",
                ts.Hours, ts.Minutes, ts.Seconds);

            OnOdliczanie?.Invoke(text);
        }
    }
}
