// Starsze okno (WinForms): praca w tle wysyłki (Wizrad.backgroundWorker1_DoWork) na prawdziwym
// BackgroundWorkerze. Okno nie jest budowane (bez X): obiekt powstaje bez konstruktora, a pola, które
// ustawiają konstruktor i Form1_Load, test ustawia tak jak one (refleksja w pola prywatne).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Serialization;
using MimeKit;
using Xunit;
using zensatia.UI_UserSettings;

namespace zensatia.Tests
{
    /// <summary>
    /// Sets up a test ERP entity from SQL, a local SMTP server and a ui.xml file, then runs the old
    /// window's send loop and collects the mails and progress logs. The two facts seed different
    /// documents and client consent, then check which documents were mailed, which attachments each
    /// carried, which got a ship date in pw_Dane, and which skip or error messages were logged.
    /// WyslijWTle changes the static UIManager.Wczytano flag and the ui.xml file, and restores both
    /// in its finally block, even when the run fails.
    /// </summary>
    public class WersjaStarszaTests
    {
        /// <summary>
        /// Sets a field on Wizrad by name, whether public or private, instance or static. A
        /// misspelled name makes GetField return null, so the call fails instead of doing nothing.
        /// </summary>
        static void Ustaw(object o, string pole, object wartosc) =>
            typeof(Wizrad).GetField(pole, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).SetValue(o, wartosc);

        // Praca w tle starszego okna na podmiocie testowym z podanymi wierszami; zmien ustawia ui.xml przed startem.
        // Zwraca tematy wysłanych maili z nazwami ich załączników i logi przebiegu (raporty postępu mogą jeszcze dochodzić).
        static (Dictionary<string, string[]> maile, List<string> logi) WyslijWTle(string podmiot, Action<UstawieniaUI> zmien = null)
        {
            var wczytano = typeof(UIManager).GetProperty("Wczytano");
            object poprzednio = wczytano.GetValue(null);
            object sub = PodmiotTestowy.Uruchom(podmiot);
            using (var smtp = new SmtpTestowy())
            {
                // All three outputs are on, documents already exported are skipped, and both
                // anti-spam pauses are off so the run does not wait between mails. The SMTP
                // settings point at the local test server.
                var ui = new UstawieniaUI { WysylajFsXml = true, WysylajFsExcel = true, WysylajPaiXml = true, PomijajWczesniejWyeksportowane = true,
                    AntySpamPauzaCo1Mail = false, AntySpamPauzaCoZadanyCzas = false, MailSerwer = "localhost", MailPort = smtp.Port,
                    MailAdres = "faktury@firma.test", MailUzytkownik = "faktury@firma.test", MailHaslo = "haslo", MailSzablonTytul = "Dokument <<NumerDokumentu>>" };
                ui.EksportujMagazyny.Add("MAG");
                // zmien runs after the defaults, so a test can override any of them.
                zmien?.Invoke(ui);
                // Starsze okno nie wczytuje ustawień programu: MailSender bierze konto z ui.xml.
                wczytano.SetValue(null, false);
                Directory.CreateDirectory(UstawieniaGlobalne.FolderUstawienUI);
                // File.Create replaces any existing ui.xml.
                using (var fs = File.Create(UstawieniaGlobalne.SciezkaUstawienUI))
                    new XmlSerializer(typeof(UstawieniaUI)).Serialize(fs, ui);

                // GetUninitializedObject skips every constructor, so no controls exist, and each
                // field the send code reads must be set by hand below.
                var okno = (Wizrad)FormatterServices.GetUninitializedObject(typeof(Wizrad));
                // Stops the garbage collector from running the finalizer of a form whose
                // constructor never ran.
                GC.SuppressFinalize(okno);
                // Progress reporting must be on, because logs arrive through ReportProgress, which
                // throws InvalidOperationException when WorkerReportsProgress is false.
                var bw = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
                // subConn is the connection reached from the entity through Baza and then
                // Polaczenie. The demo flag is set together with nip "demo".
                foreach (var p in new Dictionary<string, object> { { "sub", sub }, { "subConn", PodmiotTestowy.Wolaj(PodmiotTestowy.Wolaj(sub, "Baza"), "Polaczenie") },
                    { "demo", true }, { "nip", "demo" }, { "uiSettings", ui }, { "rdm", new Random() }, { "dokIds", new List<int>() },
                    { "idDokWybranychRecznie", new List<int>() }, { "magazyny", new List<Magazyn>() }, { "backgroundWorker1", bw } })
                    Ustaw(okno, p.Key, p.Value);
                // CzyMaPlusa is set from the window's own check, after the fields it can read have
                // been filled.
                Ustaw(okno, "CzyMaPlusa", okno.SprawdzCzyMaPlusa());
                okno.PobierzMagazyny(false);
                // Pobierzkategorie is private, so it is called through reflection.
                typeof(Wizrad).GetMethod("Pobierzkategorie", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(okno, new object[] { false });
                // Print-template lists for FS and PAi are loaded before the start, because the
                // background work takes its templates from these two fields.
                okno.listaWzorcowFs = okno.PobierzWzorce(101);
                okno.listaWzorcowPai = okno.PobierzWzorce(104);

                var logi = new List<string>();
                var koniec = new ManualResetEventSlim();
                // ProgressChanged can run on a pool thread here, so the list is locked. Only
                // messages of type WiadomoscLoga are kept.
                bw.ProgressChanged += (s, e) => { if (e.UserState is WiadomoscLoga l) lock (logi) logi.Add(l.Wiadomosc); };
                // The private handler is bound to this object instance, so it works with the
                // fields set above.
                bw.DoWork += (DoWorkEventHandler)Delegate.CreateDelegate(typeof(DoWorkEventHandler), okno, "backgroundWorker1_DoWork");
                bw.RunWorkerCompleted += (s, e) => koniec.Set();
                try
                {
                    bw.RunWorkerAsync();
                    // The test fails if the work has not completed within 60 seconds.
                    Assert.True(koniec.Wait(60000));
                }
                finally
                {
                    wczytano.SetValue(null, poprzednio);
                    File.Delete(UstawieniaGlobalne.SciezkaUstawienUI);
                    PodmiotTestowy.Wolaj(sub, "Zakoncz");
                }

                Assert.All(smtp.Wiadomosci, w => Assert.Equal(new[] { "klient@odbiorca.test" }, w.Adresaci));
                // ToDictionary keys on the subject, so a document mailed twice would throw.
                // Attachment names are sorted so the comparisons do not depend on order.
                var maile = smtp.Wiadomosci.Select(w => MimeMessage.Load(new MemoryStream(w.Dane))).ToDictionary(m => m.Subject,
                    m => m.Attachments.OfType<MimePart>().Select(a => a.FileName).OrderBy(x => x).ToArray());
                return (maile, logi);
            }
        }

        [Fact]
        public void WysylkaWTle_FsIPai_DemoTrzyDokumenty_PomijaWyslane()
        {
            string dzis = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // FS 1 already has a ship date in pw_Dane, so it counts as sent earlier. FS 2 and PAi
            // 1 should be mailed, and FS 3 should be skipped by the demo limit.
            string podmiot = PodmiotTestowy.Utworz($@"
INSERT INTO pd_Licencja VALUES (1, 'Subiekt GT Niebieski');
INSERT INTO dok__Dokument (dok_Id, dok_Typ, dok_Podtyp, dok_NrPelny, dok_MagId, dok_PlatnikId, dok_DataWyst, dok_WartBrutto, dok_PlatPrzelew) VALUES
  (1, 2, 0, 'FS 1/2026', 1, 1, '{dzis}', 123, 123), (2, 2, 0, 'FS 2/2026', 1, 1, '{dzis}', 123, 123),
  (3, 21, 2, 'PAi 1/2026', 1, 1, '{dzis}', 123, 0), (4, 2, 0, 'FS 3/2026', 1, 1, '{dzis}', 123, 123);
INSERT INTO dok_Pozycja (ob_Id, ob_DokId, ob_Lp, ob_TowId, ob_Ilosc, ob_VatId, ob_VatProcent, ob_CenaNetto, ob_WartNetto, ob_WartBrutto) VALUES
  (1, 2, 1, 1, 1, 1, 23, 100, 100, 123), (2, 3, 1, 1, 1, 1, 23, 100, 100, 123);
INSERT INTO pw_Pole VALUES (1, -2, 'A_DataWysylki', 'pwd_Data01', 1, NULL, NULL), (2, -16, 'A_DataWysylki', 'pwd_Data01', 1, NULL, NULL);
INSERT INTO pw_Dane (pwd_Id, pwd_IdObiektu, pwd_TypObiektu, pwd_Data01) VALUES (1, 1, -2, '2026-01-02 10:00:00');");

            var (maile, logi) = WyslijWTle(podmiot);

            Assert.Equal(new[] { "Dokument FS 2/2026", "Dokument PAi 1/2026" }, maile.Keys.OrderBy(x => x));
            // The FS gets PDF, Excel and XML attachments, with "/" in the number replaced by "_".
            Assert.Equal(new[] { "FS 2_2026.pdf", "FS 2_2026.xlsx", "FS 2_2026.xml" }, maile["Dokument FS 2/2026"]);
            // The PAi gets no Excel file.
            Assert.Equal(new[] { "PAi 1_2026.pdf", "PAi 1_2026.xml" }, maile["Dokument PAi 1/2026"]);
            // Data wysyłki zapisana (Subiekt z PLUS-em) tylko przy wysłanych.
            Assert.Equal(2L, PodmiotTestowy.Wartosc(podmiot, "SELECT COUNT(*) FROM pw_Dane WHERE pwd_IdObiektu IN (2, 3) AND pwd_Data01 IS NOT NULL"));
            // FS 3 was not sent, so no ship-date row is written for it.
            Assert.Equal(0L, PodmiotTestowy.Wartosc(podmiot, "SELECT COUNT(*) FROM pw_Dane WHERE pwd_IdObiektu = 4"));
            // Progress reports can arrive after completion, so the test polls for up to 5 seconds
            // and prints the collected log if it fails.
            Assert.True(SpinWait.SpinUntil(() => { lock (logi) return logi.Contains("Wersja testowa - dokument [FS 3/2026] pominięty")
                && logi.Contains("Nie wysłano FS 1/2026: Dokument wcześniej wysyłany."); }, 5000), string.Join("\n", logi));
        }

        [Fact]
        public void WysylkaWTle_ZgodaBezDatyWysyla_BladWydrukuPdfNieWysylaDokumentu()
        {
            string dzis = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // The client has consent but no date from which it applies, and no pw_Dane rows exist
            // yet.
            string podmiot = PodmiotTestowy.Utworz($@"
UPDATE kh__Kontrahent SET kh_EFakturyZgoda = 1, kh_EFakturyData = NULL WHERE kh_Id = 1;
INSERT INTO pd_Licencja VALUES (1, 'Subiekt GT Niebieski');
INSERT INTO dok__Dokument (dok_Id, dok_Typ, dok_Podtyp, dok_NrPelny, dok_MagId, dok_PlatnikId, dok_DataWyst, dok_WartBrutto, dok_PlatPrzelew) VALUES
  (1, 2, 0, 'FS 1/2026', 1, 1, '{dzis}', 123, 123), (2, 21, 2, 'PAi 1/2026', 1, 1, '{dzis}', 123, 0);
INSERT INTO pw_Pole VALUES (1, -2, 'A_DataWysylki', 'pwd_Data01', 1, NULL, NULL), (2, -16, 'A_DataWysylki', 'pwd_Data01', 1, NULL, NULL);");

            // Sending is limited to clients with consent, and the PAi requires a PDF from the
            // template "Nieznany", which cannot be produced.
            var (maile, logi) = WyslijWTle(podmiot, ui => { ui.WysylajTylkoDoKhZeZgoda = true; ui.WysylajPaiPdf = true; ui.WysylajPaiWzorzec = "Nieznany"; });

            // Zgoda na e-fakturę bez daty od kiedy: FS idzie do kontrahenta.
            Assert.Equal(new[] { "Dokument FS 1/2026" }, maile.Keys);
            // Brak wzorca wydruku PAi: bez PDF dokument nie idzie i nie jest oznaczony jako wysłany.
            Assert.Equal(0L, PodmiotTestowy.Wartosc(podmiot, "SELECT COUNT(*) FROM pw_Dane WHERE pwd_IdObiektu = 2"));
            // The PAi failure is reported with this message prefix rather than stopping the FS.
            Assert.True(SpinWait.SpinUntil(() => { lock (logi) return logi.Exists(l => l.StartsWith("Błąd wysyłki PAi 1/2026: Nie wysłano PAi 1/2026 — nie udało się wygenerować pliku PDF")); }, 5000),
                string.Join("\n", logi));
        }
    }
}
