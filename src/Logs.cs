/*
 * Writes a batch of lines to a new timestamped text file in the log folder, creating the folder
 * when needed. Each call produces a separate file. Any exception during folder creation or writing
 * is swallowed, so the returned task never faults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;

namespace zensatia
{
    public static class Logs
    {
        /// <summary>
        /// The path is read once, when the class is first used.
        /// </summary>
        public static readonly string Path = UstawieniaGlobalne.SciezkaLogow;
        private static int numerZapisu; //kolejny numer w nazwie pliku: dwa zapisy w tej samej sekundzie nie nadpisują się

        public static async Task Zapisz(IEnumerable<string> linie)
        {
            await Zapisz(linie, "logi");
        }

        private static async Task Zapisz(IEnumerable<string> linie, string nazwaPliku)
        {
            try
            {
                SprawdzFolderLogow();

                // The lines are materialized on the calling thread before the background write, so
                // a lazy sequence is not enumerated on the worker thread.
                var a = linie.ToArray();
                await Task.Run(() => File.WriteAllLines(Path + @"\" + nazwaPliku + PobierzPrzyrostekNazwyPliku(), a));
            }
            catch (Exception)
            {
            }
        }
        public static void SprawdzFolderLogow()
        {
            if (!Directory.Exists(Path))
                Directory.CreateDirectory(Path);
        }

        private static string PobierzPrzyrostekNazwyPliku()
        {
            var a = DateTime.Now;
            // The name suffix has the form yyyyMMdd_HHmmss_N.txt. N comes from an interlocked
            // counter, so concurrent calls within one process get distinct numbers even within the
            // same second.
            return a.Year.ToString() + a.ToString("MM") + a.ToString("dd") + "_" + a.ToString("HH") + a.ToString("mm") + a.ToString("ss") + "_" + System.Threading.Interlocked.Increment(ref numerZapisu) + ".txt";
        }
    }
}
