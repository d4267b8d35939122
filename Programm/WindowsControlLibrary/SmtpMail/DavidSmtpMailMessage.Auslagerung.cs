using Daten;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Web;
using Interop.DvApi32;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.ZephirEinrichtung;


namespace WindowsControlLibrary.SmtpMail

{
    public partial class DavidSmtpMailMessage
    {
        public bool Send()
        {

            try
            {
                // Tobit David initialisieren
                DavidAPIClass david = new DavidAPIClass();
                david.LoginOptions = DvLoginOptions.DvLogonLocal;
                // Logs on locally to the configured server without credentials.
                Account account = david.Logon(einrichtung.TobitServer, "", "", "", "", "NOAUTH");
                Archive outbox = account.GetSpecialArchive(DvArchiveTypes.DvOutbox);

                //Mail Objekt erstellen
                MailItem mailItem = outbox.NewItem(DvItemTypes.DvMailItem) as MailItem;
                //SenderAdresse als Absender verwenden
                if (!string.IsNullOrEmpty(Sender))
                {
                    AddressItem addressItem = (AddressItem)outbox.NewItem(DvItemTypes.DvAddressItem);
                    addressItem.EMail = Sender;
                    if (!string.IsNullOrEmpty(SenderName)) addressItem.DisplayName = SenderName;
                    // Only the address is used; the item itself is never sent.
                    mailItem.Options.Sender = addressItem.Address;
                }

                // Now assign the To list
                AddAdressesTo(Recipients, mailItem.Recipients);

                // Now assign the CC list
                AddAdressesTo(CC, mailItem.CC);

                // Now assign the BCC list
                AddAdressesTo(BCC, mailItem.BCC);

                // Set the subject and some other attributes
                mailItem.Subject = Subject;

                // Enthält die HTML Nachricht Bilder, die als potentieller Anhang mitgesichert werden müssen
                string newContent = Content;
                // Must run before the HTML body is set, because it rewrites newContent so the body
                // refers to cid names.
                List<(Image image, string filename)> inlineImages = ExtrahiereUndErsetzeBilder(ref newContent);

                // Bilder in inlineImages werden an die Mail angehängt, dies geschieht hier, bevor der Rest HTML-Code hinzugefügt wird, da ansonsten cid und contentLocation verschränkt werden können
                List<string> imagePaths = AttachInlineHTMLimages(inlineImages, ref mailItem);

                // Add attachments

                foreach (string attachment in Attachments)
                {
                    // A null second argument attaches the file without a content id.
                    mailItem.Attachments.Add(attachment, null);
                }

                // Add the data in the right format for both text and html
                mailItem.BodyText.HTMLText = newContent;
                // The plain-text body strips every tag non-greedily, across newlines too, then
                // decodes entities such as &amp; back to characters.
                mailItem.BodyText.PlainText = HttpUtility.HtmlDecode(Regex.Replace(newContent, "<(.|\n)*?>", ""));
                mailItem.Options.OptimizedDelivery = true;
                mailItem.Options.UserHold = false;

                // Any value outside Low, Normal or High throws and is reported through the general
                // catch.
                mailItem.Options.Priority = Priority switch
                {
                    MailPriority.Low => DvMessagePriority.DvPriorityLow,
                    MailPriority.Normal => DvMessagePriority.DvPriorityNormal,
                    MailPriority.High => DvMessagePriority.DvPriorityHigh,
                    _ => throw new Exception(Sprachtools.Translate("Dieser Fehler sollte niemals auftreten")),
                };

                mailItem.Send(Type.Missing, Type.Missing);

                // Temp images are deleted only after Send; if an exception occurs first, they stay
                // in the temp folder.
                DeleteTmpFiles(imagePaths);
                account.Logoff();

                return true;
            }
            catch (COMException exc)
            {
                // Expects, "Die aktuelle Anwendung unterstützt kein Verwaltungsobjekt mit diesem Namen."
                Daten.VerweisManager.SendeAusnahme(exc, Sprachtools.Translate("Fehler bei der Initialisierung der erforderlichen David-Komponente. Bitte überprüfen Sie, ob sich auf Ihrem Computer \"Tobit David\" befindet."));
                return false;
            }
            catch (Exception exc)
            {
                Daten.VerweisManager.SendeAusnahme(exc);
                return false;
            }
        }

        //Inlineimages müssen an die mail attached werden (auch in outlook), um relevant zu sein.
        public List<string> AttachInlineHTMLimages(List<(Image image, string filename)> inlineImages, ref MailItem mailItem)
        {
            List<string> imagePaths = new();
            foreach ((Image image, string filename) in inlineImages)
            {
                //pictures unter es dateipfad speichern
                string filePath = Path.GetTempPath() + filename + ".jpg";
                image.Save(filePath);

              
               // The content id must match the cid:imageN written into the HTML, or the client
               // shows no image.
               mailItem.Attachments.Add(filePath, "cid:" + filename);

                imagePaths.Add(filePath);

            }
            return imagePaths;



        }


        private void AddAdressesTo(List<(string address, string displayname)> source, Addresses destination)
        {
            foreach ((string address, string displayname) in source)
            {
                // Entries with an empty address or a null display name are skipped silently.
                if (!string.IsNullOrEmpty(address) && displayname is not null)
                    //Wenn von Ipc gesendet wird, kann für Ipc die Displayname als Singleton.None vorliegen,
                    //die AddressItem.Add-Methode von David lässt ohne DisplayName aber keine dazwischen liegenden leeren Strings zu.
                    destination.Add(address, displayname, "");
            }
        }

        //Wir speichern diese Bilder unter der contentlocation für html bilder; Sie brauchen allerdings zusätzlich ein <img src= cid. sonst wird das bild nicht angezeigt
        private List<(Image image, string filename)> ExtrahiereUndErsetzeBilder(ref string HTML)
        {
            Regex r = new Regex(@"src=""data:image/.*?""");

            int filenameAppendix = 0;
            List<(Image image, string filename)> imageFilenamePairs = new();
            while (r.IsMatch(HTML))
            {

                string filename = $"image{filenameAppendix}";

                // Takes the part after the first comma of the data URI, the base64 payload; a URI
                // without a comma throws here.
                string base64value = r.Match(HTML).Value.Replace("src=\"", "").Replace("\"", "").Split(',')[1];


                // Only the first match is replaced, so the loop ends once every data URI has
                // become cid:imageN; replacing all at once would give every image the same name.
                HTML = r.Replace(HTML, $"alt=\"{filename}\" src=\"cid:{filename}\"", 1);

                MemoryStream memoryStream = new(Convert.FromBase64String(base64value));
                memoryStream.Position = 0;

                Image image = Image.FromStream(memoryStream);
                imageFilenamePairs.Add((image, filename));

                filenameAppendix++;
            }
            return imageFilenamePairs;


        }

        private void DeleteTmpFiles(List<string> imagePaths)
        {
            imagePaths.AsParallel().Where(path => File.Exists(path)).ForAll(path =>
            {
                File.Delete(path);
            });
        }

        
    }
}
