/*
 * Implements ILog by appending timestamped, labelled lines to a daily text file. The file name is
 * fixed when the object is built, so one instance keeps using the same file after midnight. Writes
 * go through one lock shared by every instance. A write retries briefly on IOException and
 * otherwise gives up silently.
 */
using System;
using System.IO;
using System.Text;

namespace zensatia.Serwis
{
    /// <summary>
    /// Log do pliku tekstowego. Plik na dzień: {prefiks} + "_yyyy-MM-dd.txt".
    /// </summary>
    public class PlikLog : ILog
    {
        private readonly string _sciezkaPliku;

        public PlikLog(string katalogLogow, string prefiks = "log")
        {
            // A failure to create the folder is ignored here; the later append then fails and is
            // swallowed in Loguj.
            try { Directory.CreateDirectory(katalogLogow); } catch { }
            // With prefiks "ustawienia", the file is "ustawienia_yyyy-MM-dd.txt" inside
            // katalogLogow, dated at construction.
            _sciezkaPliku = Path.Combine(katalogLogow, string.Format("{0}_{1:yyyy-MM-dd}.txt", prefiks, DateTime.Now));
        }

        public string SciezkaPliku => _sciezkaPliku;

        public void Loguj(string wiadomosc, ERodzajInfo rodzaj = ERodzajInfo.Zwykly)
        {
            // A Sukces message "done" becomes "[yyyy-MM-dd HH:mm:ss] [OK] done". The time is taken
            // before waiting for the lock.
            string linia = string.Format("[{0:yyyy-MM-dd HH:mm:ss}] [{1}] {2}", DateTime.Now, Etykieta(rodzaj), wiadomosc);
            lock (_lock)
            {
                // There are at most three attempts. An IOException on attempts 1 and 2 waits 30 ms
                // and retries; on attempt 3, or for any other exception, the line is dropped.
                for (int probaLogu = 1; probaLogu <= 3; probaLogu++)
                {
                    try
                    {
                        File.AppendAllText(_sciezkaPliku, linia + Environment.NewLine, Encoding.UTF8);
                        return;
                    }
                    catch (IOException) when (probaLogu < 3)
                    {
                        System.Threading.Thread.Sleep(30);
                    }
                    catch
                    {
                        // Diagnostyka nie może uciąć pracy UI gdy plik/antywirus/blokada
                        // chwilowo nie jest dostępna.
                        return;
                    }
                }
            }
        }

        private static string Etykieta(ERodzajInfo r)
        {
            switch (r)
            {
                case ERodzajInfo.Blad: return "BŁĄD";
                case ERodzajInfo.Ostrzezenie: return "OSTRZ";
                case ERodzajInfo.Sukces: return "OK";
                case ERodzajInfo.Naglowek: return "----";
                default: return "INFO";
            }
        }

        /// <summary>
        /// The lock is static, so writes from all instances in the process, even to different
        /// files, run one at a time.
        /// </summary>
        private static readonly object _lock = new object();
    }
}
