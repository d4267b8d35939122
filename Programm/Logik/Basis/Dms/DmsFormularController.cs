using System;
using Daten.Basis.Dms;
using Daten.Dokumentenverwaltung;
using Logik.Basis.Dms.ecoDMS;
using System.Threading.Tasks;
using System.IO;
using System.Diagnostics;
using Daten;
using System.Windows.Forms;
using Localize = WindowsControlLibrary.Globalization.Sprachtools;
using System.Linq;
using WindowsControlLibrary.Benutzerverwaltung;
using System.Collections.Generic;

namespace Logik.Basis.Dms
{
    /// <summary>
    /// Kleine Hilfsmethoden für die Dokumentenverwaltung
    /// </summary>
    public class DmsFormularController : IDmsFormularController
    {
        /// <summary>
        /// Verweis zum DmsClient dessen Templateordner gelesen werden soll
        /// </summary>
        private Logik.Basis.Dms.ecoDMS.EcoDmsClient dmsClient;

        /// <summary>
        /// Eltetnform zum einhängen des Disposed Events
        /// </summary>
        private Form elter;

        /// <summary>
        /// Liste mit Files die gelöscht werden sollen wenn sie nicht mehr verwendet werden
        /// </summary>
        private List<string> löschlisteemail = new List<string>();

        /// <summary>
        /// Konstruktor
        /// </summary>
        public DmsFormularController(Logik.Basis.Dms.ecoDMS.EcoDmsClient Client, Form Elter)
        {
            dmsClient = Client;
            elter = Elter;
         

            if (elter != null)
                elter.Disposed += (s,e) => { foreach (var d in löschlisteemail) LöscheTemporäreDatei(d, true); };
        }

        /// <summary>
        /// Wandelt den Dateimanen um zur Anzeige, Datei Download und temporäre speicherorte
        /// </summary>
        public string DateinamenUmwandlen(string Dateiname, Byte[] ByteArray, bool Download)
        {
            string dateiname = Dateiname;

            //Backslash und Slash raus falls vorhanden weil solche dateien ansonsten nicht angezeigt werden
            if (!Download)
            {
                // Slashes are replaced only when the name is not a target path. With Download set,
                // the value is a full path chosen in the dialog, and its separators must stay.
                dateiname = dateiname.Replace("\\", "_");
                dateiname = dateiname.Replace("/", "_");
            }

            //Prüft ob es sich um ein PDF Dokument handelt welches ohne kommendes .pdf gespeichert wurde.

            if (ByteArray != null && EnthältArrayPDF(ByteArray))
            {
                // The replacements are plain substring matches, so an extension inside the name is
                // also rewritten. ".tiff" is handled before ".tif", so "a.tiff" becomes
                // "a.tiff.pdf". The ".tif" rule then turns it into "a.tif.pdf.pdf", because ".tif"
                // also matches inside ".tiff".
                dateiname = dateiname.Replace(".png", ".png.pdf");
                dateiname = dateiname.Replace(".jpeg", ".jpeg.pdf");
                dateiname = dateiname.Replace(".jpg", ".jpg.pdf");
                dateiname = dateiname.Replace(".tiff", ".tiff.pdf");
                dateiname = dateiname.Replace(".tif", ".tif.pdf");

            }

            return dateiname;
        }


        /// <summary>
        /// DokumentenAnzeige zum Anzeigen von Dokumenten
        /// </summary>
        /// <param name="Dateiname">Dateipfad zur Datei</param>
        /// <param name="Löschen">Zeigt an ob eine Temporär angelegte Datei gelöscht werden soll.</param>
        public void DokAnzeigeProzessStarten(string Dateiname, bool Löschen = true)
        {
            var p = new Process();
            p.StartInfo.FileName = Dateiname;
            p.EnableRaisingEvents = true;
            // Exited is raised only because EnableRaisingEvents is set before Start. The handler
            // runs on a thread-pool thread. Exceptions in it are swallowed, so a file that is
            // locked or already gone is simply left as it is.
            p.Exited += (s, e1) =>
            {
                try {
                    p.WaitForExit();

                    if (p.HasExited)
                    {
                        //Email muss eine Weile länger geöffnet sein weil im Outlook eine änderung an der Datei vorgenommen wird per SMTP nach dem Schließen.
                        //Prozess ist erst beendet wenn Outlook auch beendet wurde.
                        //Löschen von Email wird deshalb bei Schließen von Formular gemacht.
                        if (Dateiname.Contains(".eml") || Dateiname.Contains(".email"))
                        {
                            // The Löschen flag is checked here, at queue time, so a path that is
                            // not to be deleted never enters the list. The Disposed handler can
                            // then pass true for every queued entry.
                            if (Löschen && !löschlisteemail.Contains(Dateiname))
                                löschlisteemail.Add(Dateiname);
                        }
                        else
                            LöscheTemporäreDatei(Dateiname, Löschen);
                    }
                        
                  } catch { }
                };

            // Start uses the shell's default program for the file type. That only works while
            // UseShellExecute keeps its .NET Framework default of true.
            p.Start();
        }

        /// <summary>
        /// Dokument speichern unter.
        /// </summary>
        public async Task DownloadDokument(DokDokument Dok)
        {
            if (Dok == null)
                return;

            if (dmsClient == null)
                return;

            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.CreatePrompt = false;
                dialog.OverwritePrompt = true;
                dialog.Filter = Localize.Translate("Alle Dateien") + " (*.*)|*.*";
                dialog.FileName = DateinamenUmwandlen(Dok.Dateiname, null, false);
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                if (dialog.ShowDialog() != DialogResult.OK)
                    return;

                // The name returned by the dialog is passed through DateinamenUmwandlen again
                // after download. This can append ".pdf" to the chosen name when the content is
                // PDF.
                await DownloadDokument(Dok, dialog.FileName);
            }
        }

        /// <summary>
        /// Laden und speichern unter.
        /// </summary>
        public async Task DownloadDokument(DokDokument Dok, string DateiOrt)
        {
            if (Dok == null)
                return;

            if (dmsClient == null)
                return;

            try
            {
                //Prüfen ob Datei existiert. Wenn ja dann per Dialog ob überschrieben werden soll
                if (File.Exists(DateiOrt))
                {
                    var antwort = Daten.VerweisManager.SendMessage(Localize.Translate("Die Datei {0} existiert bereits. Möchten Sie die Datei überschreiben?"), Localize.S_Warnung, MessageType.Warning, MessageOptions.YesNoCancel);

                    if (antwort == MessageOption.Cancel)
                        return;
                    else if (antwort == MessageOption.No)
                    {
                        using (SaveFileDialog dialog = new SaveFileDialog())
                        {
                            dialog.CreatePrompt = false;
                            dialog.OverwritePrompt = true;
                            dialog.Filter = Localize.Translate("Alle Dateien") + " (*.*)|*.*";
                            dialog.FileName = Dok.Dateiname;
                            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                            if (dialog.ShowDialog() != DialogResult.OK)
                                return;

                            // A new name chosen here is not checked again for an existing file.
                            // Only OverwritePrompt on the dialog covers that case.
                            DateiOrt = dialog.FileName;
                        }
                    }
                }


                var dokData = await dmsClient.DownloadDokumentAsync(new DmsDocumentIdentifier<int>(Dok.DmsID));

                // The extension is fixed up from the downloaded bytes, so a PDF stored as an image
                // still opens as a PDF.
                DateiOrt = DateinamenUmwandlen(DateiOrt, dokData, true);

                File.WriteAllBytes(DateiOrt, dokData);
            }

            catch (Exception ex)
            {
                // A missing document or missing permission can only be recognised by this exact
                // server message text. Any other error is reported as an exception.
                if (ex.Message.Contains("Error 404 de.applord.ecodms.ecodmsjavaclient.exception.EcoDMSException: Warning: User does not have required permission to see document"))
                {
                    Daten.VerweisManager.SendMessage(Localize.Translate("Die Datei wurde gelöscht oder die Rechte fehlen."), Localize.S_Warnung, MessageType.Warning);
                }
                else
                    Daten.VerweisManager.SendException(ex);
            }
        }

        public async Task DruckeDokument(DokDokument Dok)
        {
            if (Dok == null)
                return;

            if (dmsClient == null)
                return;

            new ZephirProgressDialog(elter, ProgressDialogTyp.Balken, Localize.Translate("Datei wird heruntergeladen")).Run( async () =>
            {
                try
                {
                    //Datei herunterladen und kurz als temporäre Datei speichern und zum Anzeigen übergeben
                    byte[] dokData = await dmsClient.DownloadDokumentAsync(new DmsDocumentIdentifier<int>(Dok.DmsID));
                    string tmpDateiPfad = SpeichereTemporäreDatei(Dok, dokData);

                    //Neuen Prozess starten und die Datei nun mit Standardprogramm öffnen
                    var p = new Process();
                    p.EnableRaisingEvents = true;
                    p.StartInfo = new ProcessStartInfo()
                    {
                        Verb = "Print",
                        WindowStyle = ProcessWindowStyle.Normal,
                        FileName = tmpDateiPfad,
                    };

                    p.Exited += (s, e1) =>
                    {
                        try
                        {
                            p.WaitForExit();
                            if (p.HasExited)
                            {
                                //Email muss eine Weile länger geöffnet sein weil im Outlook eine änderung an der Datei vorgenommen wird per SMTP nach dem Schließen.
                                //Prozess ist erst beendet wenn Outlook auch beendet wurde.
                                //Löschen von Email wird deshalb bei Schließen von Formular gemacht.
                                if (tmpDateiPfad.Contains(".eml") || tmpDateiPfad.Contains(".email"))
                                {
                                    // Printed files are always deleted or queued, because this
                                    // path has no Löschen flag.
                                    if (!löschlisteemail.Contains(tmpDateiPfad))
                                        löschlisteemail.Add(tmpDateiPfad);
                                }
                                else
                                    LöscheTemporäreDatei(tmpDateiPfad, true);
                            }

                        }
                        catch { }
                    };

                 p.Start();
                }
                catch (Exception ex)
                {
                    // Inside the progress dialog the server error is read from InnerException, not
                    // from the exception itself as in DownloadDokument. If there is no inner
                    // exception, the full error is reported.
                    if (ex.InnerException != null && ex.InnerException.Message.Contains("Error 404 de.applord.ecodms.ecodmsjavaclient.exception.EcoDMSException: Warning: User does not have required permission to see document"))
                    {
                        Daten.VerweisManager.SendMessage(Localize.Translate("Die Datei wurde gelöscht oder die Rechte fehlen."), Localize.S_Warnung, MessageType.Warning);
                    }
                    else
                        Daten.VerweisManager.SendException(ex);
                }
            });
        }



        /// <summary>
        /// Prüft ob die übergebenen Daten einen PDF Header enthalten
        /// </summary>
        public bool EnthältArrayPDF(Byte[] Bytes)
        {
            int size = 4;

            if(Bytes == null || Bytes.Length < size)
                return false;


            // Only the first 1024 bytes are searched, and a match may start anywhere in them, not
            // just at offset 0. Subtracting size-1 keeps Bytes[i + 3] in range. With 10 bytes the
            // loop checks i = 0..6, and with 5000 bytes it checks i = 0..1020.
            int arrayLength = Math.Min(Bytes.Length, 1024) - (size-1);
            for(int i = 0; i < arrayLength; i++)
            {
                // These four bytes are the ASCII characters "%PDF".
                if (Bytes[i] == 0x25 && Bytes[i + 1] == 0x50 && Bytes[i + 2] == 0x44 && Bytes[i + 3] == 0x46)
                   return true;
            }

            return false;
        }

        /// <summary>
        /// Löscht die Temporäre Datei wenn durch diese Prozess angelegt.
        /// </summary>
        public void LöscheTemporäreDatei(string Dateipfad, bool Löschen)
        {
            if (Löschen && File.Exists(Dateipfad))
            {
                var fi = new FileInfo(Dateipfad);
                // The read-only flag is cleared first, because File.Delete fails on read-only
                // files.
                fi.IsReadOnly = false;

                File.Delete(Dateipfad);
            }
        }

        /// <summary>
        /// Speichert eine temporäre Datei.
        /// </summary>
        private string SpeichereTemporäreDatei(DokDokument Dok, byte[] DokDaten)
        {
            string userpath;

            string Dateiendung = DateinamenUmwandlen(Dok.Dateiname, DokDaten, false);

            // The timestamp has a resolution of one second, so it cannot tell apart two calls made
            // in the same second. The TickCount and user ID added below keep the names apart.
            Dateiendung = DateTime.Now.ToString("yyyyMMdd_HHmmss_")+Dateiendung;

            // The temp folder is created on demand, so the first download works on a fresh
            // machine.
            if (!Directory.Exists(dmsClient.TempVerzeichnispfad))
                Directory.CreateDirectory(dmsClient.TempVerzeichnispfad);

            //Damit mehrere Nutzer ein dokument downloaden können benötigen wir einen eigenen Dateinamen basierend auf Zeitstempel zum speichern
            userpath = Path.Combine(dmsClient.TempVerzeichnispfad, string.Format("ZephirDokument_{0}_{1}_{2}", Environment.TickCount, User.Current.ID, Dateiendung));

            // FileMode.Create overwrites a file that already has the same name and does not fail
            // on it.
            using (var fs = new FileStream(userpath, FileMode.Create, FileAccess.ReadWrite))
            {
                fs.Write(DokDaten, 0, DokDaten.Length);
            }

            return userpath;
        }


        /// <summary>
        /// Anzeigen eines Dokumentes / Herunterladen und anzeigen
        /// </summary>
        public async Task ZeigeDokument(DokDokument Dok)
        {
            if (dmsClient == null)
                return;

            if (Dok == null)
                return;

            new ZephirProgressDialog(elter, ProgressDialogTyp.Balken, Localize.Translate("Datei wird heruntergeladen")).Run(async () =>
                {
                    try
                    {
                        //Datei herunterladen und kurz als temporäre Datei speichern und zum Anzeigen übergeben
                        byte[] dokData = await dmsClient.DownloadDokumentAsync(new DmsDocumentIdentifier<int>(Dok.DmsID));
                        string tmpDateiPfad = SpeichereTemporäreDatei(Dok, dokData);

                        DokAnzeigeProzessStarten(tmpDateiPfad, true);
                    }
                    catch (Exception ex)
                    {
                        if (ex.InnerException != null && ex.InnerException.Message.Contains("Error 404 de.applord.ecodms.ecodmsjavaclient.exception.EcoDMSException: Warning: User does not have required permission to see document"))
                        {
                            Daten.VerweisManager.SendMessage(Localize.Translate("Die Datei wurde gelöscht oder die Rechte fehlen."), Localize.S_Warnung, MessageType.Warning);
                        }
                        else
                            Daten.VerweisManager.SendException(ex);
                    }
                });
        }
    }
}
