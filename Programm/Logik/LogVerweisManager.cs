/*
 * VerweisManager for runs without a user interface. Dialog and progress methods return fixed
 * defaults, do nothing, or throw NotImplementedException. Delegates are invoked directly on the
 * calling thread. Messages go through SendeNachricht. Pop-up outputs are logged and turned into a
 * bug report sent at most once every 12 hours, and PopUpBeendeDienst then ends the process. All
 * other outputs go to the console, or to the database log with the Windows event log as fallback.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Misc;
using Tools;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BugReporterDialoge;
using WindowsControlLibrary.Benutzerverwaltung;

namespace Logik
{
    /// <summary>
    /// Wird verwendet, um Nachrichten, default auf die Konsole zu schreiben
    /// </summary>
    public class LogVerweisManager : VerweisManager
    {
        /// <summary>
        /// When true, messages that are not pop-ups go to the console instead of the database log.
        /// </summary>
        bool standardNachrichtZurConsole;
        /// <summary>
        /// Time of the last bug report that was sent successfully. MinValue lets the first report
        /// through.
        /// </summary>
        DateTime letzterBugReport = DateTime.MinValue;

        public LogVerweisManager(ZephirPaket AktuellesZephirPaket, bool StandardNachrichtZurConsole = false) : base(AktuellesZephirPaket)
        {
            standardNachrichtZurConsole = StandardNachrichtZurConsole;
        }

        /// <inheritdoc/>
        public override bool ShowHandbücherecoDMS(bool ErlaubeAbbrechen, bool IstAdminConsole)
        {
            // This dialog has no equivalent here and throws if called.
            throw new NotImplementedException();
        }

        /// <inheritdoc/>
        public override bool ShowNewsDialog(Version AktuelleHauptversion, bool ErlaubeAbbrechen, bool IstAdminConsole)
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc/>
        public override string LadeBugReporterAnwendungsinformationen()
        {
            // An empty string adds no application details to bug reports.
            return string.Empty;
        }

        /// <inheritdoc/>
        public override bool Schnelldruck
        {
            // Quick print is always reported as off, and the setter ignores any value.
            get => false;
            set { }
        }

        /// <inheritdoc/>
        public override void PerfLogger(object Obj, char Tag)
        {
        }

        /// <inheritdoc/>
        public override void DisposeProgressbar_OBSOLETE()
        {
        }

        /// <inheritdoc/>
        public override void InvokeIfRequired(Delegate Funktion, bool SuspendProgressManager = false)
            => Funktion.DynamicInvoke();

        /// <inheritdoc/>
        public override void ResumeProgressbar_OBSOLETE(Form Elter)
        {
        }

        /// <inheritdoc/>
        public override void ResumeProgressbar_OBSOLETE(Form Elter, string Titel)
        {
        }

        /// <inheritdoc/>
        public override bool SchnelldruckVorschauDeaktiv => false;

        /// <inheritdoc/>
        public override SynchronizationContext HauptSynchronisationsInhalt => null;

        /// <inheritdoc/>
        protected override MessageOption SendeNachricht(ZephirMessage Message, MessageOutput Output)
        {
            // Pop-up outputs cannot be shown without a user interface, so they are logged and
            // reported instead.
            if (Output == MessageOutput.PopUp || Output == MessageOutput.PopUpBeendeDienst)
            {
                // Both calls use MessageOutput.Log, so the message is recorded before any attempt
                // to report it.
                SendeNachricht($"Message für Output {Output.ToString()} wird gesendet...", Output: MessageOutput.Log);
                SendNachricht(Message, MessageOutput.Log);

                // The short description uses the exception message if there is one, otherwise the
                // heading. Only PopUpBeendeDienst adds " (Dienst beendet)"; in the other case null
                // is appended, which adds nothing.
                var bugReport = new BugReporter(ReportTyp.Server, Message)
                {
                    KurzBeschreibung = (Message.LogException?.Message ?? Message.AnzeigeÜberschrift)
                                       + (Output == MessageOutput.PopUpBeendeDienst ? " (Dienst beendet)" : null)
                };

                try
                {
                    // Throttle: within 12 hours of the last sent report, this exception skips
                    // sending and the catch logs it. Example: a report at 08:00 blocks further
                    // reports until 20:00.
                    if (DateTime.Now - letzterBugReport < TimeSpan.FromHours(12))
                        throw new Exception($"Ein Bug-Report wurde bereits in den letzten 12 h gesendet.");

                    // When a user is logged in, their external mail client is switched to Outlook
                    // before the report is sent.
                    if (User.Current != null && User.ExternerEMailClient != EmailClients.MicrosoftOutlook)
                        User.ExternerEMailClient = EmailClients.MicrosoftOutlook;

                    BugSender.Senden(bugReport, false);

                    // Set only after a successful send, so a failed send does not start the
                    // 12-hour wait.
                    letzterBugReport = DateTime.Now;
                }
                catch (Exception ex)
                {
                    // Failures, including the throttle, are logged together with the full report
                    // body, so its content is kept.
                    VerweisManager.SendeAusnahme(ex, $"Senden des Bug-Reports fehlgeschlagen: {ex.Message}", 
                     Zusatzinfo: $"Report:" + Environment.NewLine + $"{bugReport.GetBody()}");
                }

                // The process ends with exit code 1 after the report step, whether or not sending
                // succeeded.
                if(Output == MessageOutput.PopUpBeendeDienst)
                {
                    SendeNachricht($"Environment wird beendet...", Output: MessageOutput.Log);

                    System.Environment.Exit(1);   
                    
                    SendeNachricht($"Environment.Exit wurde ausgeführt", Output: MessageOutput.Log);
                    throw new Exception("Environment.Exit wurde ausgeführt aufgrund: " + Message.AnzeigeNachricht);                    
                }
            }
            else
            {
                // Console output is chosen in the constructor. Without it, messages go to the
                // database log.
                if (standardNachrichtZurConsole)
                {
                    // Information messages print only their display text. All other types print
                    // the longer ToString(false) form.
                    if (new EnumWrapper(Message.Typ) == MessageType.Information)
                        Console.WriteLine(Message.AnzeigeNachricht);
                    else
                        Console.WriteLine(Message.ToString(false));
                }
                else if (!DatabaseLibrary.Misc.LogHelper.FügeHinzuDatenbankLog(Message))
                {
                    // When writing to the database log reports failure, the message goes to the
                    // Windows event log instead.
                    DatabaseLibrary.Misc.LogHelper.FügeHinzuWindowsEvent(Message);
                }
            }
            // Always returns OK, because no user is present to choose an answer.
            return MessageOption.OK;
        }

        /// <inheritdoc/>
        public override string ShowDateiDialog(string Titel, string StandardExt, string Filter, string DateiName, string InitialOrdner)
            => throw new NotImplementedException();

        /// <inheritdoc/>
        public override MessageResult<(bool dateienVerzeichnisseKopieren, bool vorlagenVerzeichnisKopieren)> ShowDokKopierDialog()
            => new MessageResult<(bool dateienVerzeichnisseKopieren, bool vorlagenVerzeichnisKopieren)>(MessageOption.OK, (false, false));

        /// <inheritdoc/>
        public override MessageOption ShowKeineFreieSpracheDialog(string Überschrift, string Nachricht) => MessageOption.OK;

        /// <inheritdoc/>
        public override MessageOption ShowMandantenEintragAbfrageForm(string Text) => throw new NotImplementedException();

        /// <inheritdoc/>
        public override bool ShowNeuerMandantDialog(
            string Titel, SyneLin.MandantenEintrag MeVorlage, out SyneLin.MandantenEintrag MeNeu, 
            out string ZephirPasswort, bool ErlaubeDefZumImport, bool NurSchreiben = false) => throw new NotImplementedException();

        /// <inheritdoc/>
        public override MessageResult<bool> ShowNichtMehrAnzeigenDialog(
            string AnzeigeNachricht, string AnzeigeÜberschrift, string NichtNochmalAnzeigeText, 
            MessageOptions NachrichtenOptionen, bool NichtNochmalStandard, bool GroßesFenster, 
            Point? ButtonLocation) 
            => new MessageResult<bool>(SendNachricht(new ZephirMessage(AnzeigeNachricht, AnzeigeÜberschrift, null, null, MessageType.Information, NachrichtenOptionen)), false);

        /// <inheritdoc/>
        public override string ShowPasswortEingabeDialog(string Überschrift) => 
            throw new NotImplementedException($"Passwort invalid. Falls dieser Fehler über die Konsolenanwendung von {ZephirPaket.Admin} auftritt,"
            + $" muss zuerst {ZephirPaket.Admin} über die Forms-Anwendung gestartet werden um dort das Passwort zu hinterlegen.");

        /// <inheritdoc/>
        public override MessageResult<int?> ShowSprachwahlDialog(string Nachricht, ZephirDataTable ZDTSprache, 
            WindowsControlLibrary.Globalization.Sprache Sprache,
            WindowsControlLibrary.Globalization.IsoCode ISOCode)
            => new MessageResult<int?>(MessageOption.OK, null);

        /// <inheritdoc/>
        public override bool ShowVerbindungsFehlerDialog(
            Exception Ex, string Bemerkung, ref string Server, ref uint Port, ref string User, ref string Passwort, 
            ref string Datenbank, bool ServerPortEditiert, bool DatenbanktEditiert, bool UserPasswortEditiert) =>
            throw new NotImplementedException($"Verbindungsdaten für '{Datenbank}@{Server}:{Port}' invalid. Falls dieser Fehler über die Konsolenanwendung von"
                                              + $" {ZephirPaket.Admin} auftritt, muss zuerst {ZephirPaket.Admin} über die Forms-Anwendung gestartet werden und dem Mandanten die Verbindungsdaten hinterlegt werden.");

        /// <inheritdoc/>
        public override void StarteMitSemaphore(SemaphoreSlim Semaphore, Action Aktion, string Text = null)
        {
            try
            {
                // Blocks without a time limit until the semaphore is free, then runs the action on
                // the calling thread. Text is not shown.
                Semaphore.Wait();
                Aktion();
            }
            finally
            {
                // The semaphore is released even when the action throws.
                Semaphore.Release();
            }
        }

        /// <inheritdoc/>
        public override void StartProgressbar_OBSOLETE(Form Elter, string Titel)
        {
        }

        /// <inheritdoc/>
        public override void StarteProgressManager(Action<IProgressDialog> TueArbeit, ProgressDialogTyp ProgressDialogTyp)
            => TueArbeit(ProgressDialogNone.Instanz);

        /// <inheritdoc/>
        public override Form SuspendProgressbar_OBSOLETE() => null;
    }
}
