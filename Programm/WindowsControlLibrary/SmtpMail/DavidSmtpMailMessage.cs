/*
 * Holds the sender, recipients, subject, HTML content, attachments and priority that Send turns
 * into a David mail item. The lists have private setters, so callers fill them with Add rather
 * than replacing them.
 */
using Daten;
using Interop.DvApi32;
using System.Collections.Generic;
using System.Net.Mail;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.ZephirEinrichtung;


namespace WindowsControlLibrary.SmtpMail
{
    public partial class DavidSmtpMailMessage
    {
        /// <summary>
        /// Fetched when the object is created; Send logs on to its TobitServer.
        /// </summary>
        ZephirEinrichtung.ZephirEinrichtung einrichtung = ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung();

        /// <summary>
        /// Every string starts empty and every list empty, so Send can loop over them without null
        /// checks.
        /// </summary>
        public DavidSmtpMailMessage()
        {
            Sender = string.Empty;
            Recipients = new List<(string address, string displayname)>();
            CC = new List<(string address, string displayname)>();
            BCC = new List<(string address, string displayname)>();
            Subject = string.Empty;
            Attachments = new List<string>();
            Content = string.Empty;
            SenderName = string.Empty;
        }

        public string Sender { get; set; }

        public List<(string address, string displayname)> Recipients { get; private set; }

        public List<(string address, string displayname)> CC { get; private set; }

        public List<(string address, string displayname)> BCC { get; private set; }

        public string Subject { get; set; }

        public List<string> Attachments { get; private set; }

        public string Content { get; set; }

        /// <summary>
        /// Never set here, so it stays MailPriority.Normal unless assigned; Send throws for any
        /// value outside Low, Normal and High.
        /// </summary>
        public MailPriority Priority { get; set; }

        public string SenderName { get; set; }


    }
}
