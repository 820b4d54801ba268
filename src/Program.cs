/*
 * Starts the WinForms app: a serial dialog runs first, and only if it closes with OK is the main
 * wizard built from its demo flag and NIP and then run.
 */
using System;
using System.Windows.Forms;

namespace zensatia
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            bool demo = false;
            string nip = null;
            using (FormSerial fS = new FormSerial()) { if (fS.ShowDialog() != DialogResult.OK) { nip = "demo"; return; } demo = fS.demo; nip = fS.nip; }

            Wizrad wizrad = new Wizrad(demo, nip);

            // The wizard is run only when its constructor left bladSubiekta false; otherwise the
            // program ends.
            if (!wizrad.bladSubiekta)
            {
                Application.Run(wizrad);
            }
        }
    }
}
