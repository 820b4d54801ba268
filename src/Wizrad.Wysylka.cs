/*
 * Mails sales documents one at a time on a BackgroundWorker thread. It takes either the manually
 * chosen ids or the ids returned by getDoksDoEksportu, loads each document and decides whether to
 * skip it. It then writes Excel, XML and PDF attachments as the per-type settings ask, sends them
 * through WyslijPliki_1Dok and, when allowed, stamps the send date into a custom field. Log lines
 * and percentages reach the UI only through ReportProgress. Errors are caught per document so the
 * batch continues, and each iteration's finally block closes the document and deletes its
 * temporary files.
 */
using zenrilor;
using zenrilor.PreEncjeERP;
using zensatia;
using ZenleZa;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using FormsTimer = System.Windows.Forms.Timer;

namespace zensatia
{
    public partial class Wizrad : Form
    {
		private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
		{
			Zatrzymano = false;
			this.dokIds = new List<int>();
			this.backgroundWorker1.ReportProgress(0, new WiadomoscLoga("=== Rozpoczeto ===", ERodzajInfo.Naglowek));
			// A non-empty manual selection replaces the query entirely, so settings-based
			// selection is not consulted.
			if (this.idDokWybranychRecznie != null && this.idDokWybranychRecznie.Count > 0)
			{
				this.dokIds = this.idDokWybranychRecznie;
			}
			else
			{
				try
				{
					// If the query throws, dokIds keeps the empty list created above, so the count
					// logged is 0 and the method returns before processing anything.
					this.dokIds = this.getDoksDoEksportu();
				}
				catch (Exception ex)
				{
					this.backgroundWorker1.ReportProgress(0, new WiadomoscLoga("Błąd podczas pobierania dokumentów: " + ex.Message, ERodzajInfo.Blad));
				}
			}
			this.backgroundWorker1.ReportProgress(0, new WiadomoscLoga("Ilość dokumentów do wysyłki: " + this.dokIds.Count.ToString(), ERodzajInfo.Sukces));
			SuDokumentyManager sudokumentyManager = this.sub.SuDokumentyManager;
			SuDokument su = null;
			if (this.dokIds.Count <= 0)
			{
				return;
			}
			// The saver and converter are built once per run and shared by every document in the
			// loop.
			Zapisywacz zap = new Zapisywacz(this.backgroundWorker1, this.uiSettings);
			Konwerter kon = new Konwerter(this.demo, this.backgroundWorker1, this.uiSettings, subConn, this.sub.KontrahenciManager, this.sub.SuDokumentyManager, this.sub.TowaryManager, this.getDanePodmiotu());
			// The same custom date field serves as the skip marker when reading and as the send
			// stamp after a successful send.
			string polenazwa = "A_DataWysylki";
			// Counts successful sends since the last long anti-spam pause.
			int w = 0;
			for (int i = 0; i < this.dokIds.Count; i++)
			{
				if (this.backgroundWorker1.CancellationPending)
				{
					break;
				}
				bool send = false;
				List<string> tempFiles = new List<string>();
				KonwerterResult kres = null;
				// Fallback label for log messages, so a failure inside Wczytaj is still reported
				// as, for example, "ID: 42".
				string numerDokumentu = "ID: " + this.dokIds[i].ToString();
				ETypDokumentu_HandloMag? typDok = null;
				try
				{
					su = (SuDokument)sudokumentyManager.Wczytaj(this.dokIds[i]);
					numerDokumentu = su.NumerPelny;
					typDok = TypyDokumentow.ZnajdzTyp(su.Typ).Typ;
					DateTime? zapisDataWysylki = null;
					if (this.uiSettings.PomijajWczesniejWyeksportowane)
					{
						try
						{
							// This read only probes for the field so its absence can be logged;
							// processing continues either way.
							object obj = su[polenazwa];
						}
						catch (Exception)
						{
							this.backgroundWorker1.ReportProgress(0, new WiadomoscLoga("Zaznaczono opcje pomijania wcześniej wysłanych dokumentów, ale ten typ dokumentu nie posiada pola własnego o nazwie \"" + polenazwa + "\". Należy dodać takie pole własne typu Data w Subiekcie", ERodzajInfo.Blad));
						}
					}
					try
					{
						// Any failure to read or parse the field leaves zapisDataWysylki null,
						// which is treated as never sent.
						zapisDataWysylki = Funkcje.PobierzDate(su[polenazwa]?.ToString());
					}
					catch (Exception)
					{
					}
					bool wyslij = !zapisDataWysylki.HasValue;
					// In demo mode only indexes 0, 1 and 2 pass, and only while the counter is at
					// most 9. The counter rises in finally for every document that reaches it,
					// whether it was sent, skipped or failed.
					if ((this.demo && i > 2) || (this.demo && GlobalnyLicznikMaili > 9))
					{
						this.backgroundWorker1.ReportProgress(0, new WiadomoscLoga("Wersja testowa - dokument [" + su.NumerPelny + "] pominięty", ERodzajInfo.Sukces));
					}
					else if (wyslij || !this.uiSettings.PomijajWczesniejWyeksportowane)
					{
						PreDokument predok;
						if (this.uiSettings.WysylajTylkoDoKhZeZgoda)
						{
							// Consent is checked only for FS documents. The thrown exception lands
							// in the outer catch, which logs it and moves to the next document.
							if (typDok == TypyDokumentow.FS.Typ && this.CzyZgodnaNaWysylkeEFaktury(su.KontrahentId) == false)
							{
								string kontraId = "o ID=" + su.KontrahentId.ToString();
								try
								{
									// The symbol lookup is best effort, and the "o ID=" text
									// remains on failure.
									kontraId = this.getSymbolKh(su.KontrahentId);
								}
								catch (Exception)
								{
								}
								throw new Exception("Kontrahent " + kontraId + " nie wyraził zgody na e-fakturę");
							}
						}
						// predok supplies the recipient address checked next and is also the
						// source of the XML attachment.
						predok = kon.Pobierz_Jeden_PreDokumentXML(su);
						if (string.IsNullOrWhiteSpace(predok.Klient.Email))
						{
							throw new Exception("Kontrahent nie posiada adresu e-mail");
						}
						// PA and PAi share the Pai settings, including the Excel, XML and PDF
						// flags and the template.
						if ((typDok == ETypDokumentu_HandloMag.FS && this.uiSettings.WysylajFsExcel) || (typDok == ETypDokumentu_HandloMag.PA && this.uiSettings.WysylajPaiExcel) || (typDok == ETypDokumentu_HandloMag.PAi && this.uiSettings.WysylajPaiExcel))
						{
							if (this.backgroundWorker1.CancellationPending)
							{
								// Breaking here still runs finally, so the files already written
								// are removed and send stays false.
								break;
							}
							kres = kon.Pobierz_Jeden_Excel(su);
							string filen = zap.Zapisz_Dysk_PojedynczyExcel(kres.Excel, su.NumerPelny);
							this.DodajPlikDoListy(tempFiles, filen);
						}
						if ((typDok == ETypDokumentu_HandloMag.FS && this.uiSettings.WysylajFsXml) || (typDok == ETypDokumentu_HandloMag.PA && this.uiSettings.WysylajPaiXml) || (typDok == ETypDokumentu_HandloMag.PAi && this.uiSettings.WysylajPaiXml))
						{
							if (this.backgroundWorker1.CancellationPending)
							{
								break;
							}
							string filenXml = zap.Zapisz_Dysk_PreDocument(predok);
							this.DodajPlikDoListy(tempFiles, filenXml);
						}
						if ((typDok == ETypDokumentu_HandloMag.FS && this.uiSettings.WysylajFsPdf) || (typDok == ETypDokumentu_HandloMag.PA && this.uiSettings.WysylajPaiPdf) || (typDok == ETypDokumentu_HandloMag.PAi && this.uiSettings.WysylajPaiPdf))
						{
							if (this.backgroundWorker1.CancellationPending)
							{
								break;
							}
							string filepdf = zap.Zapisz_Dysk_PojedynczyPdf_Path(numerDokumentu);
							string filename = Path.GetFileName(filepdf);
							try
							{
								this.backgroundWorker1?.ReportProgress(0, new WiadomoscLoga("Rozpoczęto zapisywanie pliku PDF na dysku", ERodzajInfo.Sukces));
								if (typDok == ETypDokumentu_HandloMag.FS)
								{
									// "Domyślny" selects the default print. Any other value must
									// match a name in the loaded template list, or the document
									// fails.
									if (this.uiSettings.WysylajFsWzorzec != "Domyślny")
									{
										WzorzecInfo wzo = this.listaWzorcowFs.FirstOrDefault((WzorzecInfo x) => x.Nazwa == this.uiSettings.WysylajFsWzorzec);
										if (wzo != null)
										{
											su.DrukujDoPlikuWgWzorca(wzo.Id, filepdf, TypPlikuEnum.gtaTypPlikuPDF);
										}
										else
										{
											throw new Exception("Nie znaleziono wzorca wydruku o nazwie \"" + this.uiSettings.WysylajFsWzorzec);
										}
									}
									else
									{
										su.DrukujDoPliku(filepdf, TypPlikuEnum.gtaTypPlikuPDF);
									}
								}
								else
								{
									if (typDok == ETypDokumentu_HandloMag.PAi || typDok == ETypDokumentu_HandloMag.PA)
									{
										if (this.uiSettings.WysylajPaiWzorzec != "Domyślny")
										{
											WzorzecInfo wzo = this.listaWzorcowPai.FirstOrDefault((WzorzecInfo x) => x.Nazwa == this.uiSettings.WysylajPaiWzorzec);
											if (wzo != null)
											{
												su.DrukujDoPlikuWgWzorca(wzo.Id, filepdf, TypPlikuEnum.gtaTypPlikuPDF);
											}
											else
											{
												throw new Exception("Nie znaleziono wzorca wydruku o nazwie \"" + this.uiSettings.WysylajPaiWzorzec);
											}
										}
										else
										{
											su.DrukujDoPliku(filepdf, TypPlikuEnum.gtaTypPlikuPDF);
										}
									}
								}
								this.DodajPlikDoListy(tempFiles, filepdf);
								this.backgroundWorker1?.ReportProgress(0, new WiadomoscLoga("Zapisano plik [" + filename + "] na dysku", ERodzajInfo.Sukces));
							}
							catch (Exception ex2)
							{
								this.backgroundWorker1.ReportProgress(0, new WiadomoscLoga("Błąd podczas zapisywania pliku [" + filename + "] na dysku: " + ex2.Message, ERodzajInfo.Blad));
								// The underlying message is logged just above. This summary then
								// reaches the outer catch and is logged again, and the document is
								// not sent.
								throw new Exception("Nie wysłano " + numerDokumentu + " — nie udało się wygenerować pliku PDF (szczegóły powyżej).");
							}
						}
						// The result drives the date stamp, the counter w and the per-mail pause.
						send = this.WyslijPliki_1Dok(predok, tempFiles);
						try
						{
							// Stamping needs CzyMaPlusa. A failure here is only logged and does
							// not undo the send.
							if (this.CzyMaPlusa && send)
							{
								this.sub.UstawPoleWlasne(su, polenazwa, DateTime.Now.ToString());
							}
						}
						catch (Exception ex3)
						{
							string msg3 = ex3.Message;
							// This specific COM error text is replaced by a hint that the document
							// type lacks the custom field.
							if (msg3.Contains("W wyniku wywołania składnika modelu COM został zwrócony błąd HRESULT E_FAIL"))
							{
								msg3 = "Ten typ dokumentów nie posiada w Subiekcie pola własnego o nazwie " + polenazwa + ", dlatego nie można zapisać informacji o wysyłce.";
							}
							this.backgroundWorker1.ReportProgress(0, new WiadomoscLoga("Nie udało się zapisać daty ostatniej wysyłki dokumentu " + numerDokumentu + ": " + msg3, ERodzajInfo.Blad));
						}
					}
					else
					{
						this.backgroundWorker1.ReportProgress(0, new WiadomoscLoga("Nie wysłano " + numerDokumentu + ": Dokument wcześniej wysyłany.", ERodzajInfo.Ostrzezenie));
					}
				}
				catch (Exception ex4)
				{
					this.backgroundWorker1.ReportProgress(0, new WiadomoscLoga("Błąd wysyłki " + numerDokumentu + ": " + ex4.Message, ERodzajInfo.Blad));
				}
				finally
				{
					// For example, the second of four documents gives 2/4 = 0.5 and reports 50.
					decimal d = decimal.Divide(i + 1, this.dokIds.Count);
					this.backgroundWorker1.ReportProgress(decimal.ToInt32(d * 100m));
					try
					{
						if (kres != null)
						{
							kres.Excel.Dispose();
						}
					}
					catch (Exception)
					{
					}
					try
					{
						su.Zamknij();
					}
					catch (Exception)
					{
					}
					GlobalnyLicznikMaili++;
					// Temporary attachments are deleted after every attempt, whether or not the
					// mail went out.
					this.UsunTemp(tempFiles);
				}
				if (send)
				{
					w++;
				}
				if (this.uiSettings.AntySpamPauzaCo1Mail && send)
				{
					// Random.Next excludes its upper bound, so the +1 makes Do inclusive: Od=3 and
					// Do=5 give 3, 4 or 5 seconds. Cancellation is not checked while sleeping.
					Thread.Sleep(this.rdm.Next(this.uiSettings.AntySpamPauzaCo1Mail_Od, this.uiSettings.AntySpamPauzaCo1Mail_Do + 1) * 1000);
				}
				// With PoWyslaniu at 20, the 20th successful send triggers a CzasPrzerwy-second
				// pause, and counting restarts from zero. A value of 0 or less satisfies the check
				// after every document, including failed ones.
				if (this.uiSettings.AntySpamPauzaCoZadanyCzas && w >= this.uiSettings.AntySpamPauzaCoZadanyCzas_PoWyslaniu)
				{
					this.backgroundWorker1.ReportProgress(0, new WiadomoscLoga("Przerwa po osiągnięciu " + this.uiSettings.AntySpamPauzaCoZadanyCzas_PoWyslaniu.ToString(), ERodzajInfo.Ostrzezenie));
					Thread.Sleep(this.uiSettings.AntySpamPauzaCoZadanyCzas_CzasPrzerwy * 1000);
					w = 0;
				}
			}
		}
	}
}
