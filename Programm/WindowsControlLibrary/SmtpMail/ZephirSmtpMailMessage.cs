using System;
using System.Net;
using System.Net.Mail;
using System.Text;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Mandanten;

namespace WindowsControlLibrary.SmtpMail
{
    /// <summary>
    /// E-Mail, die ZEPHIR selbst per SMTP über den Postausgangsserver des Mandanten versendet
    /// (Mandant.SMTP_Server/SMTP_Port); angemeldet wird mit den SMTP-Zugangsdaten des Benutzers,
    /// sofern der Mandant eine Anmeldung verlangt.
    /// </summary>
    public class ZephirSmtpMailMessage : MailMessage
    {
        /// <summary>
        /// HTML-Text der Nachricht.
        /// </summary>
        public string HTML
        {
            get => Body;
            set
            {
                Body = value;
                IsBodyHtml = true;
            }
        }

        /// <summary>
        /// Sendet die Nachricht; ein Fehler wird gemeldet und ergibt false.
        /// </summary>
        public bool Send()
        {
            try
            {
                Mandant mandant = Mandant.Current;
                using (SmtpClient client = new SmtpClient(mandant.SMTP_Server, mandant.SMTP_Port))
                {
                    client.DeliveryMethod = SmtpDeliveryMethod.Network;
                    string benutzer = User.Current?.SMTP_Username;
                    if (mandant.SMTP_Auth > AuthenticationType.Anonymous && !string.IsNullOrEmpty(benutzer))
                        client.Credentials = new NetworkCredential(benutzer, User.Current.SMTP_Password);

                    SubjectEncoding = Encoding.UTF8;
                    BodyEncoding = Encoding.UTF8;
                    client.Send(this);
                }
                return true;
            }
            catch (Exception exc)
            {
                Daten.VerweisManager.SendeAusnahme(exc);
                return false;
            }
        }
    }
}
