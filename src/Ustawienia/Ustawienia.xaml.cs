using System.Windows.Controls;

namespace zensatia.Ustawienia
{
    public partial class Ustawienia : UserControl
    {
        public Ustawienia()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Odświeża dane ze Sfery w zakładkach dokumentów i szablonu maila.
        /// </summary>
        public void OdswiezDaneZeSfery()
        {
            Ustawienia_DokumentySettingsView?.OdswiezDaneZeSfery();
            Ustawienia_SzablonMailaView?.OdswiezDaneZeSfery();
        }

        /// <summary>Odświeża baner Sfery w zakładce dokumentów.</summary>
        public void OdswiezBanerSfery()
        {
            Ustawienia_DokumentySettingsView?.OdswiezBanerSfery();
        }

        /// <summary>
        /// Ponownie wczytuje ustawienia z aktywnego profilu we wszystkich zakładkach.
        /// </summary>
        public void PrzeladujZProfilu()
        {
            Ustawienia_DokumentySettingsView?.PrzeladujZProfilu();
            Ustawienia_SzablonMailaView?.PrzeladujZProfilu();
            Ustawienia_KontoPocztoweView?.PrzeladujZProfilu();
            Ustawienia_AntySpamSettingsView?.PrzeladujZProfilu();
            Ustawienia_AutomatSettingsView?.PrzeladujZProfilu();
            Ustawienia_PracaWTleView?.PrzeladujZProfilu();
        }

        /// <summary>Odświeża stan definicji All-In w szablonie maila.</summary>
        public void OdswiezStanAllIn()
        {
            Ustawienia_SzablonMailaView?.OdswiezStanAllIn();
        }

        /// <summary>
        /// Odświeża komunikat polecenia pracy w tle.
        /// </summary>
        public void OdswiezPolecenieWsadu()
        {
            Ustawienia_PracaWTleView?.OdswiezPolecenieWsadu();
        }

        /// <summary>
        /// Przenosi opcje pracy w tle i stopkę e-maila z formularzy do modelu ustawień.
        /// </summary>
        public void ZapiszPrzeniesioneDoModelu()
        {
            Ustawienia_PracaWTleView?.ZapiszDoModelu();
            Ustawienia_SzablonMailaView?.ZapiszStopkeDoModelu();
        }
    }
}
