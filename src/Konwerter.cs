/*
 * Holds the shared state for a conversion component. The constructor stores the supplied
 * background worker, UI settings, ADODB connection, the three managers and mojaFirma. It then
 * fills the formyPlatnosci, stawkiVat, panstwa, magazyny and kategorieDokumentow lists by calling
 * the matching Pobierz methods.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using erpLinker_EDI_XML;
using ZenleZa;

namespace zensatia
{
    public partial class Konwerter
    {
        private BackgroundWorker worker;
        private UstawieniaUI uiSettings;
        KontrahenciManager khManager;
        SuDokumentyManager dokManager;
        TowaryManager twManager;

        /// <summary>
        /// Defaults to true, but the constructor always overwrites it with czyDemo.
        /// </summary>
        private bool demo = true;

        /// <summary>
        /// These empty lists are only starting values; the constructor replaces each one with the
        /// result of its Pobierz call.
        /// </summary>
        List<Panstwo> panstwa = new List<Panstwo>();
        List<StawkaVAT> stawkiVat = new List<StawkaVAT>();
        AddressData mojaFirma = new AddressData();
        ADODB.Connection subConn = new ADODB.Connection();
        List<KategoriaDokumentu> kategorieDokumentow = new List<KategoriaDokumentu>();
        List<Magazyn> magazyny = new List<Magazyn>();
        List<FormaPlatnosci> formyPlatnosci = new List<FormaPlatnosci>();

        public Konwerter(bool czyDemo, BackgroundWorker bgWorker, UstawieniaUI uiSettings, ADODB.Connection subConn, KontrahenciManager khManager, SuDokumentyManager dokManager, TowaryManager twManager, AddressData mojaFirma)
        {
            demo = czyDemo;
            worker = bgWorker;
            this.uiSettings = uiSettings;
            this.subConn = subConn;
            this.khManager = khManager;
            this.dokManager = dokManager;
            this.twManager = twManager;
            this.mojaFirma = mojaFirma;

            // Runs after every injected field is assigned, so these calls see the supplied
            // connection and managers rather than the field defaults.
            formyPlatnosci = PobierzFormyPlatnosci();
            stawkiVat = PobierzStawkiVAT();
            panstwa = PobierzPanstwa();
            magazyny = PobierzMagazyny();
            kategorieDokumentow = PobierzKategorieDokumentow();
        }
    }
}
