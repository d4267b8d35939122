/*
 * Sends mail through a running Outlook via its COM object model. The first constructor creates the
 * Outlook Application and MAPI namespace as statics that every instance shares, while each
 * instance owns one mail item. AddRecip and Attach fill that item, and Send submits it. Logon
 * replaces the item and Logoff clears it. Send turns base64 data-URI images in the HTML body into
 * embedded attachments referenced by cid, then deletes the temporary image files. Failure messages
 * go into a static field read through Error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Daten;
using Daten._Datentypen;
using MapiSupport.Mapi;
using Microsoft.Office.Interop.Outlook;
using WindowsControlLibrary.Mandanten;
using Application = Microsoft.Office.Interop.Outlook.Application;
using Attachment = Microsoft.Office.Interop.Outlook.Attachment;
using Exception = System.Exception;
using OlAttachmentType = Microsoft.Office.Interop.Outlook.OlAttachmentType;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace WindowsControlLibrary.SmtpMail
{
    public class OutlookMAPI : I_MAPI
    {


        /// <summary>
        /// The count is raised before Outlook is contacted; the finalizer uses it to log off only
        /// when it returns to zero. The ??= assignments reuse an existing Application and
        /// namespace, so only the mail item is new per instance.
        /// </summary>
        public OutlookMAPI()
        {
            Interlocked.Increment(ref instanceCount);
            try
            {
                app ??= new Application();
                nspc ??= app.GetNamespace("MAPI");
                mailItem = app.CreateItem(OlItemType.olMailItem) as _MailItem;
            }
            catch (COMException exc)
            {
                // A COMException, for example when Outlook cannot be started, is wrapped in an
                // ApplicationException with a translated message and kept as its inner exception.
                throw new ApplicationException(
                    WindowsControlLibrary.Globalization.Sprachtools.Translate(
                        "Es konnte keine Verbindung mit Microsoft® Office Outlook® hergestellt werden.)" +
                        "\r\r" + "Ursache: COM-Exception" + "\r" + "({0}", exc.Message), exc);
            }
        }

        /// <summary>
        /// The finalizer logs off the shared static namespace only when the last instance goes away.
        /// </summary>
        ~OutlookMAPI()
        {
            try
            {
                if (Interlocked.Decrement(ref instanceCount) == 0)
                    nspc?.Logoff();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Outlook Exc: " + ex.Message, "~OutlookMAPI");
            }
        }



        private bool _AsHtml = true;

        public bool AsHtml { get => _AsHtml;
            set => _AsHtml = value;
        }

        /// <summary>
        /// Clearing the shared statics makes the throwaway instance's constructor create a new
        /// Application and namespace, which all instances then use; this instance keeps its current
        /// mail item.
        /// </summary>
        public void Restart()
        {
            app = null;
            nspc = null;

            _ = new OutlookMAPI();
        }

		/// <summary>
		/// Returns false without a mail item or on any failure; the failure's message is stored in
		/// the shared error field.
		/// </summary>
		public bool AddRecip(string Name, string Addr, MAPIBase.RcpType Type)
		{
			try
			{
                if (mailItem == null)
                    return false;

                // An Originator picks the sending account instead of adding a recipient. The
                // address comparison ignores case, and when no account matches, the address
                // becomes the on-behalf-of sender.
                if ( Type == MAPIBase.RcpType.Originator && app != null )
                {
                    bool found = false;

                    foreach ( Account  acct  in app.Session.Accounts )
                    {
                        if ( String.Equals(acct.SmtpAddress, Addr, StringComparison.OrdinalIgnoreCase) )
                        {
                            this.mailItem.SendUsingAccount = acct;
                            found = true;
                            break;
                        }
                    }

                    if ( ! found )
                    {
                        this.mailItem.SentOnBehalfOfName = Addr;
                    }
                    return true;
                }

                Outlook.Recipients objRecipients = mailItem.Recipients;
				Outlook.Recipient  objRecip      = objRecipients
				    .Add(Name + " <" + Addr + ">");

				// Any type other than TO, CC or BCC throws here, including Originator when no
				// Application exists, and ends in the catch below with a false result.
				objRecip.Type = Type switch
				{
				    MAPIBase.RcpType.TO => (int)OlMailRecipientType.olTo,
				    MAPIBase.RcpType.CC => (int)OlMailRecipientType.olCC,
				    MAPIBase.RcpType.BCC => (int)OlMailRecipientType.olBCC,
				    _ => throw new Exception("Recipient-Typ konnte nicht festgestellt werden"),
				};

				return true;
			}
			catch (Exception exc)
			{
				Daten.VerweisManager.SendeAusnahme(exc);
				OutlookMAPI.error = exc.Message;
			}

			return false;
		}

		public void Attach(string FilePath)
		{
		    try
		    {
		        mailItem?.Attachments.Add(FilePath, 
		            Type: OlAttachmentType.olByValue,
		            Missing.Value, Missing.Value);
		    }
		    catch (Exception exc)
		    {
		        Daten.VerweisManager.SendeAusnahme(exc);
		    }
		}

		/// <summary>
		/// Logs on without a dialog in a new session, then creates a new mail item, so recipients
		/// and attachments added before Logon are dropped.
		/// </summary>
		public bool Logon(string UserProfile, string Password, IntPtr hwnd)
		{
			if ( null == app )
				return false;
			if ( null == nspc )
				return false;

		    try
		    {
		        error = "";
		        nspc.Logon(UserProfile, Password, false, true);

		        mailItem = app.CreateItem(OlItemType.olMailItem) as _MailItem;
		       
		        return true;
		    }
		    catch (Exception exc)
		    {
		        Daten.VerweisManager.SendeAusnahme(exc);
		        error = exc.Message;
		    }

			return false;
		}

		/// <summary>
		/// With the mail item set to null, later AddRecip and Send calls return false until the
		/// next Logon.
		/// </summary>
		public bool Logoff()
		{
			try
			{
				nspc?.Logoff();
				mailItem = null;
				return true;
			}
			catch (Exception exc)
			{
				Daten.VerweisManager.SendeAusnahme(exc);
			}
			return false;
		}

        public bool Send(string Subject, string Body, int Priority)
        {
            error = "";

            try
            {
                // The cast uses System.Net.Mail.MailPriority, where 0 is Normal, 1 Low and 2 High.
                // Any other value, such as 3, reaches the throwing default arm below, so Send
                // returns false with the error set.
                MailPriority prio = (MailPriority)Priority;

                if ( mailItem == null )
                    return false;

                // This must run before the body is assigned, because it rewrites data-URI sources
                // in Body to cid references that match the attachments created next.
                var images = ExtrahiereBilderUndKorrigiereHTML(ref Body);
                var tempFiles = AttachHtmlImages(mailItem, images);

                mailItem.Subject = Subject;
                if (AsHtml)
                {
                    mailItem.BodyFormat = OlBodyFormat.olFormatHTML;
                    mailItem.HTMLBody = Body;
                }
                else
                {
                    mailItem.BodyFormat = OlBodyFormat.olFormatPlain;
                    // For plain text, tags are stripped and entities are decoded, so "&amp;"
                    // becomes "&".
                    mailItem.Body = HttpUtility.HtmlDecode(Regex.Replace(Body, @"<(.|n)*?>", string.Empty));
                }
                mailItem.Importance = prio switch
                {
                    MailPriority.High => OlImportance.olImportanceHigh,
                    MailPriority.Normal => OlImportance.olImportanceNormal,
                    MailPriority.Low => OlImportance.olImportanceLow,
                    _ => throw new Exception("Sollte niemals auftreten"),
                };
                
                // An SmtpException is reported with a translated note and not rethrown, so cleanup
                // and image disposal still run and the method returns true.
                try
                {
                    mailItem.Send();
                }
                catch (SmtpException e)
                {
                    e.SendeAusnahme(
                        Nachricht: WindowsControlLibrary.Globalization.Sprachtools.Translate("Der E-Mail-Versand wurde abgebrochen, da der E-Mail-Server nicht antwortet."));
                }

                try
                {
                    // Only files that still exist are deleted. A failure here is reported but
                    // leaves the true result unchanged, because the message was already sent.
                    foreach (string file in tempFiles.Where(file => File.Exists(file)))
                    {
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }
                    }
                }
                catch (Exception exc)
                {
                    exc.SendeAusnahme(Nachricht:
                        WindowsControlLibrary.Globalization.Sprachtools.Translate(
                            "Beim Löschen von temporären Dateien ist ein Fehler aufgetreten. Ihre E-Mail wurde trotzdem ordnungsgemäß versendet."));

                }

                foreach (HtmlImage img in images)
                {
                    img.Image.Dispose();
                }

                return true;
            }
            catch (Exception exc)
            {
                Daten.VerweisManager.SendeAusnahme(exc);
                error = exc.Message;
            }

            return false;
        }

        /// <summary>
        /// Writes each image to the temp folder as ContentID plus extension, then adds it as an
        /// embedded attachment and tags it. The returned paths let Send delete the files
        /// afterwards.
        /// </summary>
        private List<string> AttachHtmlImages(_MailItem mailItem, List<HtmlImage> images)
        {
            List<string> tempFiles = new List<string>();

            foreach (var image in images)
            {
                string file = Path.GetTempPath() + image.ContentID + "." + image.ImageExtension;

                image.Image.Save(file, ImageFormat.MemoryBmp);
                tempFiles.Add(file);

                var content = mailItem.Attachments.Add(file, OlAttachmentType.olEmbeddeditem,  0, Type.Missing);

                // ContentType zuweisen
                Microsoft.Office.Interop.Outlook.PropertyAccessor pa;
                pa = content.PropertyAccessor;
                
                // The two property tags receive the image's MIME string and its content ID; the
                // content ID is what a cid reference in the HTML body points to.
                pa.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x370E001F", image.MimeImageString);
                pa.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001F", image.ContentID);
            }

            return tempFiles;
        }

        /// <summary>
        /// Replaces one data-URI image per pass until none matches. For example,
        /// src="data:image/png;base64,..." becomes alt="image0" src="cid:image0" and yields an
        /// HtmlImage named image0 with extension png, and the next image becomes image1. The
        /// replacement text no longer fits the pattern, which ends the loop.
        /// </summary>
        List<HtmlImage> ExtrahiereBilderUndKorrigiereHTML(ref string html)
        {
            int imgNr = 0;
            var lstImages = new List<HtmlImage>();
            Regex regex = new Regex("src\\=\"data\\:image/(\\w+);base64,(.*?)\"");

            while (regex.IsMatch(html))
            {
                var match = regex.Match(html);

                if (match.Groups.Count >= 3)
                {
                    var pictext = match.Groups[2].Value; // inline image data
                    var imgExt = match.Groups[1].Value; // image type
                    var imgname = "image" + imgNr;

                    html = regex.Replace(html, "alt=\"" + imgname + "\" src=\"cid:" + imgname + "\"", 1);

                    // Restore image
                    MemoryStream ms = new MemoryStream(Convert.FromBase64String(pictext));
                    ms.Seek(0, SeekOrigin.Begin);
                    // The stream is left open because Image.FromStream needs it for the lifetime
                    // of the image.
                    System.Drawing.Image img = System.Drawing.Image.FromStream(ms);
                    lstImages.Add(new HtmlImage(imgname, img, imgExt));

                    imgNr++;
                }
            }
            return lstImages;
        }



        public void Reset()
        {

        }

		public string Error()
		{
			return error;
		}

        public bool SendDocuments(string Files)
        {
            return false;
        }



        /// <summary>
        /// Static, so Error returns the last message set by any instance; Logon and Send clear it
        /// at their start.
        /// </summary>
        private static string error = "";

        private _MailItem mailItem = null;
        private static Application app = null;
        private static NameSpace nspc = null;
        private static int instanceCount = 0;
    }

}
