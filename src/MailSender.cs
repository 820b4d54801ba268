/*
 * Sends one HTML e-mail over SMTP with MailKit, with optional file attachments and an optional
 * second send to a copy address. Every call to SendMail reloads the server, login, port, sender
 * and SSL flag from the active profile (or, in the older window, the UI settings XML) into static
 * properties, then builds a multipart/mixed message, connects, authenticates and sends. Errors from
 * sending are collected, the connection is closed, and only then is the error rethrown, so callers
 * see a plain Exception carrying the message text (BladTimeoutSmtp when the server did not answer
 * in time); a failed copy only sets OstatniBladKopii.
 */
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;

namespace zensatia
{
    public static class MailSender
    {
        /// <summary>
        /// Static state filled by LoadConfig and read only inside SendMail; each call overwrites
        /// it.
        /// </summary>
        private static string Serwer { get; set; }
        private static string User { get; set; }
        private static string Pass { get; set; }
        private static int Port { get; set; }
        private static string Adres { get; set; }
        private static bool SSL { get; set; }

        /// <summary>
        /// Błąd wysyłki kopii w ostatnim SendMail (null gdy kopia poszła albo jej nie było); wiadomość
        /// do odbiorcy została wtedy wysłana.
        /// </summary>
        public static string OstatniBladKopii { get; private set; }

        /// <summary>
        /// Takes the active profile's account once UIManager has loaded its settings in this process,
        /// else deserializes the whole UstawieniaUI file; a missing file or bad XML throws here, and
        /// SendMail wraps that in its own message.
        /// </summary>
        private static void LoadConfig()
        {
            if (UI_UserSettings.UIManager.Wczytano)
            {
                UI_UserSettings.EmailSettings email = UI_UserSettings.UIManager.Ustawienia.Aktywny.Email ?? new UI_UserSettings.EmailSettings();
                Serwer = email.MailSerwer;
                Adres = email.MailAdres;
                User = email.MailUzytkownik;
                Pass = email.MailHaslo;
                Port = email.MailPort;
                SSL = email.MailSSL;
                return;
            }
            XmlSerializer xml = new XmlSerializer(typeof(UstawieniaUI));
            using (FileStream fs = new FileStream(UstawieniaGlobalne.SciezkaUstawienUI, FileMode.Open))
            {
                UstawieniaUI ustawieniaUI = (UstawieniaUI)xml.Deserialize(fs);

                Serwer = ustawieniaUI.MailSerwer;
                Adres = ustawieniaUI.MailAdres;
                User = ustawieniaUI.MailUzytkownik;
                Pass = ustawieniaUI.MailHaslo;
                Port = ustawieniaUI.MailPort;
                SSL = ustawieniaUI.MailSSL;
            }
        }
        //Funkcja wysyłająca maila na wskazany adres
        //email_copy_to - jeżeli zostanie podany email to w momencie wysyłki do klienta mail z załącznikiem plikiem zostanie przesłany również na wskazany adres
        public static void SendMail(string email, string topic, string body, List<string> files = null, string email_copy_to = null)
        {
            OstatniBladKopii = null;
            //LoadConfig sprawdza czy ustawienia zostały dobrze wczytane
            try
            {
                // Settings are read before any message work, so a settings error stops the call
                // before any file is opened or any connection is made.
                LoadConfig();
            }
            catch (Exception ex)
            {
                throw new Exception("Wystąpił błąd podczas pobierania ustawień konfiguracji maila: " + ex.Message);
            }

            MimeMessage message = null;
            try
            {
                //Split sprawdza czy istnieje więcej odbiorców transmisji maila
                List<string> emails = RozdzielAdresy(email);
                if (emails.Count == 0)
                {
                    throw new Exception("Nie wskazano żadnego maila odbiorcy");
                }

                message = new MimeMessage();
                // The sender's display name and address are both the configured address.
                message.From.Add(new MailboxAddress(Adres, Adres));
                foreach (string adresOdbiorcy in emails)
                {
                    if (!string.IsNullOrWhiteSpace(adresOdbiorcy))
                        message.To.Add(new MailboxAddress(adresOdbiorcy.Replace(" ", ""), adresOdbiorcy.Replace(" ", "")));
                }

                message.Subject = topic;
                //textpart czyli załączniki
                var attachment = new Multipart("mixed");
                // Only .xlsx, .pdf, .csv and .xml files are attached, matched on the ending in any
                // letter case; other paths in the list are skipped without error.
                if (files != null)
                {
                    foreach (string plik in files)
                    {
                        if (plik.ToLower().EndsWith(".xlsx"))
                        {
                            // Each attachment opens a read stream on the file and is sent as
                            // Base64 under its bare file name.
                            var attach = new MimePart("application", "vnd.ms-excel")
                            {
                                Content = new MimeContent(File.OpenRead(plik), ContentEncoding.Default),
                                ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                                ContentTransferEncoding = ContentEncoding.Base64,
                                FileName = System.IO.Path.GetFileName(plik)
                            };
                            attachment.Add(attach);
                        }
                        if (plik.ToLower().EndsWith(".pdf"))
                        {
                            var attach = new MimePart("application", "pdf")
                            {
                                Content = new MimeContent(File.OpenRead(plik), ContentEncoding.Default),
                                ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                                ContentTransferEncoding = ContentEncoding.Base64,
                                FileName = System.IO.Path.GetFileName(plik)
                            };
                            attachment.Add(attach);
                        }
                        if (plik.ToLower().EndsWith(".csv"))
                        {
                            var attach = new MimePart("text", "csv")
                            {
                                Content = new MimeContent(File.OpenRead(plik), ContentEncoding.Default),
                                ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                                ContentTransferEncoding = ContentEncoding.Base64,
                                FileName = System.IO.Path.GetFileName(plik)
                            };
                            attachment.Add(attach);
                        }
                        // Plik logu (raport trybu wsadowego: "pełny log w załączniku")
                        if (plik.ToLower().EndsWith(".txt"))
                        {
                            var attach = new MimePart("text", "plain")
                            {
                                Content = new MimeContent(File.OpenRead(plik), ContentEncoding.Default),
                                ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                                ContentTransferEncoding = ContentEncoding.Base64,
                                FileName = System.IO.Path.GetFileName(plik)
                            };
                            attachment.Add(attach);
                        }
                        if (plik.ToLower().EndsWith(".xml"))
                        {
                            var attach = new MimePart("application", "xml")
                            {
                                Content = new MimeContent(File.OpenRead(plik), ContentEncoding.Default),
                                ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                                ContentTransferEncoding = ContentEncoding.Base64,
                                FileName = System.IO.Path.GetFileName(plik)
                            };
                            attachment.Add(attach);
                        }
                    }
                }

                TextPart html = new TextPart("html")
                {
                    Text = body
                };

                // The HTML body is added after the attachments, so it is the last part of the
                // mixed multipart.
                attachment.Add(html);

                message.Body = attachment;

                // Holds the text of a failure in the authenticate and send block, so the client
                // can disconnect before the error is rethrown.
                string wiadomoscZwroconaBlad = "";
                Exception bladTimeout = null;
                using (SmtpClient client = new SmtpClient())
                {
                    // With SSL off, MailKit's boolean Connect overload may still upgrade through
                    // STARTTLS; this callback then accepts the server certificate only when it has
                    // no policy errors.
                    if (SSL == false)
                        client.ServerCertificateValidationCallback = (s, c, h, e) => e == System.Net.Security.SslPolicyErrors.None;
                    // The timeout is in milliseconds: 30000 is 30 seconds per operation.
                    client.Timeout = 30000;

                    // Connect sits outside the inner try, so a connection failure skips Disconnect
                    // and goes straight to the outer catch.
                    client.Connect(Serwer, Port, SSL);
                    //connect and send mail

                    try
                    {
                        client.Authenticate(User, Pass);



                        client.Send(message);

                        try
                        {
                            if (!string.IsNullOrWhiteSpace(email_copy_to))
                            {
                                // The copy is message itself, not a new one: clearing To changes
                                // message, and the copy carries the same subject, body and
                                // attachments.
                                message.To.Clear();
                                foreach (string adresKopii in RozdzielAdresy(email_copy_to))
                                    message.To.Add(new MailboxAddress(adresKopii, adresKopii));
                                client.Send(message);
                            }

                        }
                        catch (Exception ex2)
                        {
                            // The main mail has already gone at this point; the copy's error does
                            // not fail the send, it is kept in OstatniBladKopii for the caller.
                            OstatniBladKopii = "Błąd podczas wysyłki kopii maila: " + ex2.Message;
                        }
                    }
                    catch (Exception ex)
                    {
                        wiadomoscZwroconaBlad = ex.Message;
                        if (CzyTimeout(ex))
                            bladTimeout = ex;
                    }

                    try
                    {
                        // A Disconnect failure is ignored so that it cannot hide the send error.
                        client.Disconnect(true); //disconnect with SMTP client
                    }
                    catch
                    {

                    }

                    //jeżeli występuje błąd to by nie zamykało to wysłanie maila
                    if (bladTimeout != null)
                        throw new BladTimeoutSmtp("Serwer poczty nie odpowiedział w ciągu " + client.Timeout / 1000 + " s: " + wiadomoscZwroconaBlad, bladTimeout);
                    if (!string.IsNullOrWhiteSpace(wiadomoscZwroconaBlad))
                    {
                        throw new Exception(wiadomoscZwroconaBlad);
                    }
                }

            }
            catch (Exception ex)
            {
                // Every failure reaches the caller as an exception; the method returns normally
                // only after the main send, and the copy send if one was asked for, succeeded.
                if (!(ex is BladTimeoutSmtp) && CzyTimeout(ex))
                    throw new BladTimeoutSmtp("Serwer poczty nie odpowiedział w wyznaczonym czasie: " + ex.Message, ex);
                throw ex;
            }
            finally
            {
                // Zamyka strumienie załączników, żeby pliki (log, pliki tymczasowe) były od razu wolne.
                if (message != null)
                    message.Dispose();
            }
        }

        /// <summary>
        /// Rozdziela pole z adresami (przecinek albo średnik) na listę adresów bez spacji, z pominięciem pustych.
        /// </summary>
        public static List<string> RozdzielAdresy(string adresy)
        {
            List<string> lista = new List<string>();
            foreach (string adres in (adresy ?? "").Split(',', ';'))
            {
                if (!string.IsNullOrWhiteSpace(adres))
                    lista.Add(adres.Replace(" ", ""));
            }
            return lista;
        }

        // Czy błąd (lub jego przyczyna) to brak odpowiedzi serwera w czasie
        private static bool CzyTimeout(Exception ex)
        {
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (e is TimeoutException)
                    return true;
                // Upływ ReadTimeout gniazda: TimedOut (Windows) albo WouldBlock (Mono)
                if (e is System.Net.Sockets.SocketException se && (se.SocketErrorCode == System.Net.Sockets.SocketError.TimedOut
                    || se.SocketErrorCode == System.Net.Sockets.SocketError.WouldBlock))
                    return true;
            }
            return false;
        }
    }
}
