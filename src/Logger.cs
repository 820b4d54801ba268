/*
 * Writes the text of every ListView row to a new timestamped text file in the log folder, creating
 * that folder first if it is missing.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace zensatia
{
    public static class Logger
    {
        /// <summary>
        /// Read once, when the class is first used, so a later change to the global setting does
        /// not move the log folder.
        /// </summary>
        public static readonly string Path = UstawieniaGlobalne.SciezkaLogow;

        public static async Task Zapisz(ListView.ListViewItemCollection items)
        {
            await Zapisz(items, "logi");
        }

        private static async Task Zapisz(ListView.ListViewItemCollection items, string nazwaPliku)
        {
            // Any failure while creating the folder or writing the file is swallowed, so callers
            // never see an error from saving.
            try
            {
                SprawdzFolderLogow();
                // Rows are copied to strings on the calling thread, before the background write,
                // so the ListView is not read from another thread.
                string[] lines = items.OfType<ListViewItem>().Select(x => x.Text).ToArray();
                await Task.Run(() =>
                {
                    // The name is the base name, then the local time as yyyyMMdd_HHmmss, then
                    // .txt, so two saves in the same second write to one file.
                    File.WriteAllLines(Path + "\\" + nazwaPliku + PobierzPrzyrostekNazwyPliku(), lines);
                });
            }
            catch (Exception)
            {

            }
        }

        public static void SprawdzFolderLogow()
        {
            if (!Directory.Exists(Path))
            {
                Directory.CreateDirectory(Path);
            }
        }

        private static string PobierzPrzyrostekNazwyPliku()
        {
            DateTime time = DateTime.Now;
            return time.Year.ToString() +
                time.ToString("MM") +
                time.ToString("dd") +
                "_" +
                time.ToString("HH") +
                time.ToString("mm") +
                time.ToString("ss") +
                ".txt";

        }
    }
}
