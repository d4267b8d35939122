/*
 * Collects the sender, recipients, attachments, subject and body of one mail and sends it through
 * the client chosen for the current user: a DavidSmtpMailMessage, a ZephirSmtpMailMessage or an
 * I_MAPI instance. SendMessage first extracts and checks the addresses. When asked, it adds the
 * sender or an archive address as a blind copy. It then loops, sending one mail per batch of at
 * most 50 CC and 50 BCC addresses, while the main recipients and the attachments go into every
 * batch. Every constructor fills the static table that maps file extensions to MIME types, which
 * the SMTP path uses for attachments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using System.Text;
using System.Windows.Forms;
using DatabaseLibrary.Base;
using Daten;
using Microsoft.Win32;
using MapiSupport.Mapi;
using WindowsControlLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SmtpMail;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace MapiSupport.SmtpMail
{
    /// <summary>
    /// Traditional ZEPHIR supports different email-client software packages.
    /// So, we need our own (abstract) way of creating and sending mails.
    /// </summary>
    public class ZephirMailMessage
    {
        #region Properties

        /// <summary>
        /// Main recipients. Unlike CC and BCC, they are not split into batches, so every mail that
        /// SendMessage sends contains all of them.
        /// </summary>
        public List<EMailAdresse> Empfänger { get; set; } = new List<EMailAdresse>();
        public List<EMailAdresse> CC { get; set; } = new List<EMailAdresse>();
        public List<EMailAdresse> BCC { get; set; } = new List<EMailAdresse>();
        /// <summary>
        /// Each attachment can hold several files. AnhängeDateinamen flattens them into one
        /// dictionary keyed by file path.
        /// </summary>
        public List<MailAttachment> Anhänge { get; set; } = new List<MailAttachment>();
        public bool AsHtml { get; set; } = true;
        public string Betreff { get; set; } = string.Empty;
        /// <summary>
        /// SendMessage reads this backing field directly, so it always matches the Priority
        /// property.
        /// </summary>
        private MailPriority priority;
        public IKontaktObjekt Kontaktobj { get; set; }
        public MailPriority Priority
        {
            get => priority;
            set => priority = value;
        }

        /// <summary>
        /// Builds a new dictionary on every read, so changes made to the result are lost. If two
        /// attachments hold the same file key, Add throws ArgumentException.
        /// </summary>
        public Dictionary<string, IEcoDmsDokument> AnhängeDateinamen
        { get
            {
                var Result =
                    new Dictionary<string, IEcoDmsDokument>();
                foreach (var item in Anhänge)
                {
                    foreach (var file in item.Dateien)
                    {
                        Result.Add(file.Key, file.Value);
                    }
                }

                return Result;
            }
        }
        public bool ausBelegGeöffnet { get; set; }
        public string Fax { get; set; } = "";
        /// <summary>
        /// When true, SendMessage adds the first sender address to the BCC list.
        /// </summary>
        public bool KopieAnAbsender { get; set; }
        public int AdressID { get; set; }
        public int EmpfID { get; set; }
        public int PostbuchID { get; set; }
        public int TeilnehmerIndex { get; set; }
        /// <summary>
        /// When not empty, SendMessage adds this address to the BCC list as an entry without a
        /// name.
        /// </summary>
        public string ArchivC { get; set; }
        public string Nachricht { get; set; }
        public string Prolog { get; set; } = string.Empty;

        #endregion
        #region methods

        /// <summary>
        /// Copies each error-free address into Zu as an (address, name) pair. For each faulty one
        /// it appends the Error text and a carriage return to Fehler, so a caller can test Fehler
        /// for emptiness after several calls. A null or empty list adds nothing.
        /// </summary>
        private void AddAddressesTo(List<AdressObjekt> Addressen, List<(string Adresse, string Name)> Zu, ref string Fehler)
        {

            if (Addressen?.Count > 0)
            {
                foreach (AdressObjekt obj in Addressen)
                {
                    if (obj.Error == null)
                        Zu.Add((obj.Adresse, obj.Name));
                    else
                        Fehler = Fehler + obj.Error + "\r";
                }
            }
        }

        /// <summary>
        /// Follows the same rule as the overload above, but keeps only the address string.
        /// </summary>
        private void AddAddressesTo(List<AdressObjekt> Addressen, List<string> Zu, ref string Fehler)
        {

            if (Addressen?.Count > 0)
            {
                foreach (AdressObjekt obj in Addressen)
                {
                    if (obj.Error == null)
                        Zu.Add(obj.Adresse);
                    else
                        Fehler = Fehler + obj.Error + "\r";
                }
            }
        }

        /// <summary>
        /// Unlike the overloads above, this one also rejects an empty address. Such an entry with
        /// no Error appends only "\r", which still makes Fehler non-empty. The name is passed to
        /// MailAddress only when present.
        /// </summary>
        private void AddAddressesTo(List<AdressObjekt> Addressen, MailAddressCollection Zu, ref string Fehler)
        {
            if (Addressen?.Count > 0)
            {
                foreach (AdressObjekt obj in Addressen)
                {
                    if (obj.Error == null && !string.IsNullOrEmpty(obj.Adresse))
                    {
                        MailAddress send = string.IsNullOrEmpty(obj.Name) ? new MailAddress(obj.Adresse) : new MailAddress(obj.Adresse, obj.Name);
                        Zu.Add(send);
                    }
                    else
                        Fehler = Fehler + obj.Error + "\r";
                }
            }
        }

        /// <summary>
        /// Joins the file keys with ';'. For example, files a.pdf and b.pdf give "a.pdf;b.pdf".
        /// </summary>
        public string AnhängeAsString()
        {
            return string.Join(";", this.AnhängeDateinamen.Keys);
        }

        /// <summary>
        /// Removes and returns up to Anzahl items from the front of Quelle, so repeated calls walk
        /// through the list in batches. For example, 120 items with Anzahl 50 give 50, then 50,
        /// then 20, and Quelle ends up empty. Null or empty input returns a new empty list.
        /// </summary>
        private List<T> ErstelleListeMitItems<T>(List<T> Quelle, int Anzahl)
        {
            if (Quelle == null)
                return new List<T>();
            if (Quelle.Count == 0)
                return new List<T>();
            var Ergebnis = new List<T>(Quelle.Take(Anzahl));
            // Removing exactly Ergebnis.Count items keeps the source in step with what was taken,
            // even when fewer than Anzahl remained.
            Quelle.RemoveRange(0, Ergebnis.Count);
            return Ergebnis;
        }

        /// <summary>
        /// Lists the CC addresses first, then BCC, then the main recipients, using each address's
        /// ToString. Items within a group are joined with "; " and groups with ";". For example, no
        /// CC, BCC [b] and Empfänger [a] give "b;a". The final TrimEnd drops the trailing ';' left
        /// when Empfänger is empty.
        /// </summary>
        public string GetVolleEmpfängerListeAsString()
        {
            string result = string.Empty;
            if (this.CC.Count > 0)
                result += string.Join("; ", this.CC);
            if (this.BCC.Count > 0)
            {
                result += result.Length > 0 ? ";" : "";
                result += string.Join("; ", this.BCC);
            }

            result += result.Length > 0 ? ";" : "";
            result += string.Join("; ", this.Empfänger);
            return result.Trim().TrimEnd(';');
        }


        #endregion
        #region Contenttypes

        /// <summary>
        /// Replaces the static table on every construction, and all instances share the latest
        /// copy. Keys include the leading dot, as Path.GetExtension returns it. The default
        /// comparer is case-sensitive, so ".PDF" misses the table and falls through to the registry
        /// lookup.
        /// </summary>
        private void LoadContentTypes()
        {
            dictContent = new Dictionary<string, string>(24){
                {".bmp", "image/bmp"},
                {".doc", "application/msword"},
                {".exe", "application/x-msdownload"},
                {".dll", "application/x-msdownload"},
                {".gif", "image/gif"},
                {".htm", "text/html"},
                {".html", "text/html"},
                {".jpg", "image/jpeg"},
                {".jpeg", "image/jpeg"},
                {".mp3", "audio/mpeg"},
                {".pdf", "application/pdf"},
                {".png", "image/png"},
                {".ppt", "application/vnd.ms-powerpoint"},
                {".rar", "application/x-rar-compressed"},
                {".rpt", "application/x-rpt"},
                {".sql", "text/plain"},
                {".ttx", "text/plain"},
                {".txt", "text/plain"},
                {".xbr", "text/xml"},
                {".xls", "application/vnd.ms-excel" },
                {".xml", "text/xml"},
                {".xsd", "text/xml"},
                {".zip", "application/zip"}
            };
        }

        /// <summary>
        /// Every constructor calls LoadContentTypes, so this table is filled once any instance
        /// exists.
        /// </summary>
        private static Dictionary<string, string> dictContent;

        #endregion
        #region Constructors

        /// <summary>
        /// Takes the sender from the current user and falls back to a translated placeholder name.
        /// If building the address throws, the exception is swallowed and Absender stays null.
        /// </summary>
        public ZephirMailMessage()
        {
            string mail = User.Current?.EMail;
            string name = User.Current?.VollName?.Trim() ?? Translate("Unbekannt");
            try
            {
                Absender = new EMailAdresse(name, mail);
            }
            catch { }
            this.LoadContentTypes();
        }

        /// <summary>
        /// Creates new recipient lists so the copy's lists can be changed separately, but the
        /// EMailAdresse entries themselves are shared. Anhänge, AsHtml, Priority, Fax, Prolog and
        /// Kontaktobj are not copied and keep their defaults.
        /// </summary>
        public ZephirMailMessage(ZephirMailMessage kopie)
        {
            Betreff = kopie.Betreff;
            Nachricht = kopie.Nachricht;
            Absender = kopie.Absender;
            KopieAnAbsender = kopie.KopieAnAbsender;
            AdressID = kopie.AdressID;
            EmpfID = kopie.EmpfID;
            PostbuchID = kopie.PostbuchID;
            TeilnehmerIndex = kopie.TeilnehmerIndex;
            ArchivC = kopie.ArchivC;
            Empfänger = new List<EMailAdresse>(kopie.Empfänger);
            CC = new List<EMailAdresse>(kopie.CC);
            BCC = new List<EMailAdresse>(kopie.BCC);
            LoadContentTypes();
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one lets exceptions from EMailAdresse
        /// propagate.
        /// </summary>
        public ZephirMailMessage(string Adresse)
        {
            string name = User.Current?.VollName?.Trim() ?? Translate("Unbekannt");
            Absender = new EMailAdresse(name, Adresse);
            LoadContentTypes();
        }

        public ZephirMailMessage(EMailAdresse Absender)
        {
            this.Absender = Absender;
            LoadContentTypes();
        }

        /// <summary>
        /// Uses the untranslated name "unknown" when Name is null.
        /// </summary>
        public ZephirMailMessage(string Adresse, string Name)
        {
            string name = Name ?? "unknown";
            Absender = new EMailAdresse(name, Adresse);
            LoadContentTypes();
        }

        /// <summary>
        /// Version for sending Calendar-entries per Email.
        /// </summary>
        /// <param name="AbsenderAdresse"></param>
        /// <param name="EmpfängerList"></param>
        /// <param name="Betreff"></param>
        /// <param name="EventStart"></param>
        /// <param name="EventEnde"></param>
        /// <param name="Nachricht"></param>
        public ZephirMailMessage(string AbsenderAdresse, List<EMailAdresse> EmpfängerList, string Betreff, string EventStart, string EventEnde = "",
            string Nachricht = "")  
        {
            Absender = new EMailAdresse(AbsenderAdresse);
            // Stores the caller's list itself, not a copy, so later changes show up in both
            // places.
            Empfänger = EmpfängerList;
            this.Betreff = Betreff;
            Priority = MailPriority.Normal;
            // Builds a body such as "Start: 09:00 Ende: 10:00". When the RTF converts to text that
            // is not blank, a newline and that text follow. With no end time, the body starts with
            // just "Start: 09:00".
            this.Nachricht = "Start: " + EventStart + (string.IsNullOrEmpty(EventEnde) ? string.Empty : " Ende: ") + EventEnde +
                             (string.IsNullOrWhiteSpace(RichTextConverter.ConvertRtfToText(Nachricht)) ? "" : "\n" + RichTextConverter.ConvertRtfToText(Nachricht));
            LoadContentTypes();
        }

        public EMailAdresse Absender { get; set; }

        #endregion
        #region Version 1.0

        /// <summary>
        /// This subroutine generates an email with the data the user applied
        /// </summary>
        /// <param name="GebeAusnahmeAus">set to true when using webservices</param>
        /// <returns></returns>
        public bool SendMessage(bool GebeAusnahmeAus)
        {
            // Collects the Error text of every faulty address across all the AddAddressesTo calls.
            // Any non-empty value stops the send.
            string FehlerAdressen = "";
            bool result = false;

            var AbsenderListe = EmailHelper.ExtractAddresses(Absender.Address);
            var EmpfänderListe = EmailHelper.ExtractAddresses(Empfänger);
            Trace.WriteLine("Empfängermails: " + string.Join(" | ", EmpfänderListe.Select(o => o.Adresse)));
            // Empty addresses are removed from CC and BCC, but not from the main recipients.
            var CCListe = EmailHelper.RemoveEmptyAdresses(EmailHelper.ExtractAddresses(CC));
            var BCCListe = EmailHelper.RemoveEmptyAdresses(EmailHelper.ExtractAddresses(BCC));
            // If BCC is null, it becomes a copy of the whole sender list. Otherwise only the first
            // sender address is appended.
            if (KopieAnAbsender)
                if (AbsenderListe?.Count > 0)
                {
                    if (BCCListe == null)
                    {
                        BCCListe = new List<AdressObjekt>(AbsenderListe);
                    }
                    else
                    {
                        BCCListe.Add(AbsenderListe[0]);
                    }
                }
            if (!string.IsNullOrEmpty(ArchivC))
            {
                if (BCCListe == null)
                {
                    BCCListe = new List<AdressObjekt>();
                }
                AdressObjekt obj = new AdressObjekt
                {
                    Adresse = ArchivC
                };

                BCCListe.Add(obj);
            }
            // Fetched from the factory on the first MAPI pass and reused by later passes of the
            // loop.
            I_MAPI MAPI = null;
            bool loop = true;

            do
            {
                // Each pass removes the next 50 CC and 50 BCC addresses from their lists, so
                // CCListe and BCCListe shrink. For example, 70 CC and 10 BCC give one mail with 50
                // CC and 10 BCC, then a second mail with 20 CC and no BCC.
                List<AdressObjekt> SubCCListe = ErstelleListeMitItems(CCListe, 50);
                List<AdressObjekt> SubBCCListe = ErstelleListeMitItems(BCCListe, 50);

                if (User.ExternerEMailClient == EmailClients.TobitDavid)
                {
                    // The sender is the first extracted address, so this index needs AbsenderListe
                    // to hold at least one entry.
                    DavidSmtpMailMessage OutlookMail = new DavidSmtpMailMessage
                    {
                        Sender = AbsenderListe[0].Adresse,
                        Content = Nachricht

                    };

                    AddAddressesTo(EmpfänderListe, OutlookMail.Recipients, ref FehlerAdressen);
                    AddAddressesTo(SubCCListe, OutlookMail.CC, ref FehlerAdressen);
                    AddAddressesTo(SubBCCListe, OutlookMail.BCC, ref FehlerAdressen);
                    // A faulty address either shows a message or throws, depending on
                    // GebeAusnahmeAus, and either way ends the whole send. Mails from earlier
                    // batches have already gone out.
                    if (FehlerAdressen != "")
                    {
                        if (!GebeAusnahmeAus)
                            VerweisManager.SendeNachricht(
                                Translate("Fehlerhafte Adresse(n):" +
                                                                "\r{0}", FehlerAdressen), Translate("E-Mail versenden"), MessageType.Error, MessageOptions.Ok);
                        else
                            throw new Exception(
                                Translate("Fehlerhafte Adresse(n):" +
                                                                "\r{0}", FehlerAdressen));
                        return false;
                    }

                    OutlookMail.Subject = Betreff;
                    OutlookMail.Priority = priority;
                    // A missing file throws only when GebeAusnahmeAus is true. Otherwise the user
                    // sees a message and the mail is still sent without that file.
                    foreach (var anhang in AnhängeDateinamen)
                    {
                        if (File.Exists(anhang.Key))
                            OutlookMail.Attachments.Add(anhang.Key);
                        else
                        {
                            if (GebeAusnahmeAus)
                                throw new ZephirIllegalOperationException(Translate("Die Datei '{0}' konnte nicht gefunden werden.",
                                    anhang.Key));
                            VerweisManager.SendeNachricht(
                                Translate("Die Datei '{0}' konnte nicht gefunden werden.",
                                    anhang.Key), Translate("E-Mail versenden"), MessageType.Error, MessageOptions.Ok);
                        }
                    }

                    result = OutlookMail.Send();
                }
                else if (User.ExternerEMailClient == EmailClients.SMTP)
                {
                    // From is parsed again from Absender rather than taken from AbsenderListe. The
                    // body is always sent as HTML, whatever AsHtml says.
                    ZephirSmtpMailMessage ZEPHIRMail = new ZephirSmtpMailMessage
                    {
                        From = new MailAddress(EmailHelper.ExtractAddresses(Absender.Address)[0].Adresse),
                        IsBodyHtml = true,
                        //send a Html mail
                        HTML = Nachricht
                    };
                    AddAddressesTo(EmpfänderListe, ZEPHIRMail.To, ref FehlerAdressen);
                    AddAddressesTo(SubCCListe, ZEPHIRMail.CC, ref FehlerAdressen);
                    AddAddressesTo(SubBCCListe, ZEPHIRMail.Bcc, ref FehlerAdressen);
                    if (FehlerAdressen != "")
                    {
                        if (!GebeAusnahmeAus)
                            VerweisManager.SendeNachricht(
                                Translate("Fehlerhafte Adresse(n):" +
                                                                "\r{0}", FehlerAdressen), Translate("E-Mail versenden"), MessageType.Error, MessageOptions.Ok);
                        else
                            throw new Exception(
                                Translate("Fehlerhafte Adresse(n):" +
                                                                "\r{0}", FehlerAdressen));
                        return false;
                    }

                    ZEPHIRMail.Subject = Betreff;
                    ZEPHIRMail.Priority = priority;
                    foreach (var anhang in AnhängeDateinamen)
                    {
                        if (File.Exists(anhang.Key))
                        {
                            Attachment dateianhang = new Attachment(anhang.Key);

                            // Finds the MIME type in three steps: the built-in table, then the
                            // "Content Type" value of the extension's key under HKEY_CLASSES_ROOT,
                            // then application/octet-stream. Registry errors are swallowed. A
                            // failed table lookup leaves ext null and a missing registry value
                            // leaves it empty, and both lead to the fallback.
                            string extkey = Path.GetExtension(anhang.Key);
                            if (!dictContent.TryGetValue(extkey, out string ext))
                            {
                                try
                                {
                                    using var registryKey = Registry.ClassesRoot.OpenSubKey(extkey);
                                    if (registryKey != null)
                                    {
                                        ext = registryKey.GetValue("Content Type", "").ToString().Trim();
                                    }
                                }
                                catch { }
                            }
                            var mimetype = new ContentType("application/octet-stream");
                            dateianhang.ContentType = string.IsNullOrEmpty(ext) ? mimetype : new ContentType(ext);
                            ZEPHIRMail.Attachments.Add(dateianhang);
                        }
                        else
                        {
                            if (GebeAusnahmeAus)
                                throw new ZephirIllegalOperationException(Translate("Die Datei '{0}' konnte nicht gefunden werden.",
                                                              anhang.Key));
                            VerweisManager.SendeNachricht(
                                Translate("Die Datei '{0}' konnte nicht gefunden werden.",
                                    anhang.Key), Translate("E-Mail versenden"), MessageType.Error, MessageOptions.Ok);
                        }
                    }

                    result = ZEPHIRMail.Send();
                }
                else
                {
                    // Any client setting other than the two above goes through MAPI, including
                    // EmailClients.Extern.
                    if (MAPI == null)
                    {
                        MAPI = MAPIFactory.Instance;
                    }
                    try
                    {
                        // Logs on with the user's stored SMTP user name and password, passing
                        // IntPtr.Zero as the third argument. A null factory instance skips the
                        // logon step.
                        if (MAPI != null &&
                            !MAPI.Logon(User.Current.SMTP_Username, User.Current.SMTP_Password, IntPtr.Zero))
                        {
                            // When the error text contains this code and the instance is an
                            // OutlookMAPI, the instance is restarted. The current attempt is still
                            // reported as failed.
                            if (MAPI.Error().Contains("0x800706BA"))
                            {
                                if (MAPI is OutlookMAPI MAPIHelper)
                                {
                                    MAPIHelper.Restart();
                                }
                            }

                            if (!GebeAusnahmeAus)
                            {
                                VerweisManager.SendeNachricht(
                                    Translate("Die Anmeldung am externen E-Mail-Programm ist fehlgeschlagen.\rBitte überprüfen sie ihre Zugangsdaten.\r\r[ MAPISendMail: {0} ]", MAPI.Error()), Translate("E-Mail versenden"), MessageType.Error, MessageOptions.Ok);
                            }
                            else
                                throw new Exception(
                                    Translate("Die Anmeldung am externen E-Mail-Programm ist fehlgeschlagen.\rBitte überprüfen sie ihre Zugangsdaten.\r\r[ MAPISendMail: {0} ]", MAPI.Error()));
                            return false;
                        }
                        OutlookMAPI OMAPI;
                        // In Extern mode all attachment paths go to SendDocuments as one
                        // ';'-joined string. A missing file here always throws, whatever
                        // GebeAusnahmeAus says. After success, the code still goes on to add
                        // recipients and call Send below.
                        if (User.ExternerEMailClient == EmailClients.Extern)
                        {
                            StringBuilder dateien = new StringBuilder();
                            foreach (var anhang in AnhängeDateinamen)
                            {
                                if (File.Exists(anhang.Key))
                                    dateien.Append(anhang.Key).Append(';');
                                else
                                {
                                    throw new ZephirIllegalOperationException(Translate("Die Datei '{0}' konnte nicht gefunden werden.",
                                        anhang.Key));
                                }
                            }
                            // Removes the trailing ';', so "a.pdf;b.pdf;" becomes "a.pdf;b.pdf".
                            if (dateien.Length > 0)
                                dateien.Length -= 1;

                            if (MAPI != null && !MAPI.SendDocuments(dateien.ToString()))
                            {
                                if (!GebeAusnahmeAus)
                                {
                                    VerweisManager.SendeNachricht(
                                        Translate("Beim Versand ist ein Fehler aufgetreten.\r[ MAPISendMail: {0} ]", MAPI.Error()), Translate("E-Mail versenden"), MessageType.Error, MessageOptions.Ok);
                                }
                                else
                                    throw new Exception(
                                        Translate("Beim Versand ist ein Fehler aufgetreten.\r[ MAPISendMail: {0} ]", MAPI.Error()));
                                return false;

                            }
                            result = true;
                        }
                        // The sender is registered as Originator before any recipient. A sender
                        // address with an Error is skipped without any message.
                        if (AbsenderListe?.Count > 0)
                        {
                            var abs = AbsenderListe[0];
                            if (abs.Error == null)
                                MAPI.AddRecip(abs.Name, abs.Adresse, MAPIBase.RcpType.Originator);

                        }
#pragma warning disable IDE0019 // Muster bei Variablenzuweisung verwenden
                        // Only an OutlookMAPI receives the AsHtml setting.
                        OMAPI = MAPI as OutlookMAPI;
#pragma warning restore IDE0019 // Muster bei Variablenzuweisung verwenden
                        if (OMAPI != null)
                        {
                            OMAPI.AsHtml = AsHtml;
                        }
                        // Error-free addresses are added right away while faulty ones are
                        // collected. The check after all three lists decides whether Send is
                        // called at all.
                        if (EmpfänderListe != null)
                            foreach (AdressObjekt Empfh in EmpfänderListe)
                            {
                                if (Empfh.Error == null)
                                    MAPI.AddRecip(Empfh.Name, Empfh.Adresse, MAPIBase.RcpType.TO);
                                else
                                    FehlerAdressen = FehlerAdressen + Empfh.Error + "\r";
                            }

                        if (SubCCListe != null)
                            foreach (AdressObjekt CCh in SubCCListe)
                            {
                                if (CCh.Error == null)
                                    MAPI.AddRecip(CCh.Name, CCh.Adresse, MAPIBase.RcpType.CC);
                                else
                                    FehlerAdressen = FehlerAdressen + CCh.Error + "\r";
                            }

                        if (SubBCCListe != null)
                            foreach (AdressObjekt BCCh in SubBCCListe)
                            {
                                if (BCCh.Error == null)
                                    MAPI.AddRecip(BCCh.Name, BCCh.Adresse, MAPIBase.RcpType.BCC);
                                else
                                    FehlerAdressen = FehlerAdressen + BCCh.Error + "\r";
                            }

                        if (FehlerAdressen != "")
                        {
                            if (!GebeAusnahmeAus)
                            {

                                VerweisManager.SendeNachricht(
                                    Translate("Fehlerhafte Adresse(n):" +
                                              "\r{0}", FehlerAdressen));
                            }
                            else
                                throw new Exception(
                                    Translate("Fehlerhafte Adresse(n):" +
                                              "\r{0}", FehlerAdressen));
                            return false;
                        }

                        // On the MAPI path a missing attachment file always throws.
                        foreach (var anhang in AnhängeDateinamen)
                        {
                            if (File.Exists(anhang.Key))
                                MAPI.Attach(anhang.Key);
                            else
                            {
                                throw new ZephirIllegalOperationException(Translate("Die Datei '{0}' konnte nicht gefunden werden.",
                                   anhang.Key));
                            }
                        }

                        // Priority is passed as its integer enum value.
                        if (MAPI.Send(Betreff, Nachricht, (int)priority))
                            result = true;
                        else
                        {
                            if (!GebeAusnahmeAus)
                            {
                                VerweisManager.SendeNachricht(
                                    Translate("Beim Versand ist ein Fehler aufgetreten.\r[ MAPISendMail: {0} ]", MAPI.Error()), Translate("E-Mail versenden"), MessageType.Error, MessageOptions.Ok);
                            }
                            else
                                throw new Exception(
                                    Translate("Beim Versand ist ein Fehler aufgetreten.\r[ MAPISendMail: {0} ]", MAPI.Error()));

                            return false;
                        }
                    }
                    finally
                    {
                        // Runs after every pass, including early returns and exceptions, so each
                        // batch starts with a reset MAPI instance.
                        MAPI?.Reset();
                    }

                }


                // Stops after a failed send. Repeats while CC addresses remain, and otherwise only
                // while BCC addresses remain. loop is never set to false, so only these breaks and
                // the returns end the loop. If both lists were null from the start, exactly one
                // pass is made.
                if (!result)
                    break;
                if (CCListe != null && CCListe.Count != 0)
                    continue;
                if (BCCListe == null || BCCListe.Count == 0)
                    break;


            } while (loop);

            (MAPI as SimpleMAPI_NP_Client)?.Disconnect();
            
            // Because a failed pass breaks out of the loop, true means the last pass succeeded and
            // every earlier pass did too.
            return result;
        }

        /// <summary>
        /// This subroutine generates an email with the attached object
        /// <para>Use this subroutine when you want to add just one Email-Attachment</para>
        /// </summary>
        /// <param name="Anhang">(Filename, filepath)</param>
        public void SetEinzelnenAnhang(Dictionary<string, IEcoDmsDokument> Anhang)
        {
            // Replaces any earlier attachments with one MailAttachment holding every file in the
            // dictionary.
            Anhänge = new List<MailAttachment>();
            Anhänge.Add(new MailAttachment(Anhang));
        }

        #endregion
    }
}
