using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DatabaseLibrary;
using Tools;
using WindowsControlLibrary.Globalization;

namespace Daten
{
    /// <summary>
    /// Verweise der Daten-Schicht auf die Oberfläche: Nachrichten, Dialoge und Fortschrittsanzeigen.
    /// Die Anwendung setzt beim Start eine Instanz (Forms, Dienst oder Konsole), die entscheidet,
    /// wie eine Nachricht ausgegeben wird.
    /// </summary>
    public abstract partial class VerweisManager
    {
        /// <summary>
        /// Die Instanz der laufenden Anwendung.
        /// </summary>
        public static VerweisManager Instanz { get; set; }

        /// <summary>
        /// Konstruktor; setzt das Paket der laufenden Anwendung.
        /// </summary>
        public VerweisManager(ZephirPaket AktuellesZephirPaket)
        {
            CurrentAnwendung.ZephirPaket = AktuellesZephirPaket;
        }

        #region Nachrichten

        /// <summary>
        /// Gibt eine Nachricht aus, wie es die Anwendung für die Ausgabe vorsieht.
        /// </summary>
        protected abstract MessageOption SendeNachricht(ZephirMessage Nachricht, MessageOutput Ausgabe);

        /// <summary>
        /// Gibt eine fertige Nachricht über diese Instanz aus.
        /// </summary>
        public MessageOption SendNachricht(ZephirMessage Nachricht, MessageOutput Ausgabe = MessageOutput.MessageBox)
            => SendeNachricht(Nachricht, Ausgabe);

        /// <summary>Wie tief <see cref="Sende"/> im aktuellen Thread verschachtelt ist.</summary>
        [ThreadStatic]
        static int sendeTiefe;

        /// <summary>
        /// Gibt die Nachricht über die aktuelle <see cref="Instanz"/> aus; ohne Instanz (vor dem
        /// Start) nur in den Trace. Eine Nachricht, die beim Ausgeben einer Nachricht entsteht
        /// (z. B. der Fehler eines Protokolls), geht noch an die Instanz, eine weitere aus ihr heraus
        /// nur in den Trace: sonst ruft sich eine scheiternde Ausgabe endlos selbst auf.
        /// </summary>
        static MessageOption Sende(ZephirMessage Nachricht, MessageOutput Ausgabe)
        {
            var instanz = Instanz;
            if (instanz == null || sendeTiefe > 1)
            {
                Trace.WriteLine(Nachricht.ToString(false));
                return MessageOption.None;
            }
            sendeTiefe++;
            try
            {
                return instanz.SendeNachricht(Nachricht, Ausgabe);
            }
            finally
            {
                sendeTiefe--;
            }
        }

        /// <summary>
        /// Zeigt eine Nachricht an und liefert die gewählte Schaltfläche.
        /// </summary>
        /// <param name="LogNachricht">Zusätzlicher Text nur für Log und Bug-Report.</param>
        public static MessageOption SendeNachricht(string Nachricht, string Überschrift = null, MessageType MessageType = null,
            MessageOptions Optionen = null, string LogNachricht = null, MessageOutput Output = MessageOutput.MessageBox)
            => Sende(new ZephirMessage(Nachricht, Überschrift, null, LogNachricht, MessageType, Optionen), Output);

        /// <summary>
        /// Englische Form von <see cref="SendeNachricht(string, string, MessageType, MessageOptions, string, MessageOutput)"/>.
        /// </summary>
        public static MessageOption SendMessage(string Message, string Caption = null, MessageType Type = null,
            MessageOptions logOption = null, string anhaengText = null, MessageOutput output = MessageOutput.MessageBox)
            => SendeNachricht(Message, Caption, Type, logOption, anhaengText, output);

        /// <summary>
        /// Gibt eine Ausnahme aus. Ohne eigenen Text wird die Meldung der Ausnahme angezeigt.
        /// </summary>
        /// <param name="Zusatzinfo">Zusätzlicher Text nur für Log und Bug-Report (z. B. das SQL).</param>
        /// <param name="ign">Ein Fehler geht als Bug-Report-Dialog an den Support; mit false
        /// nur als einfache Meldung.</param>
        public static MessageOption SendeAusnahme(Exception Ex, string Nachricht = null, string Überschrift = null, MessageType MessageType = null,
            MessageOptions Optionen = null, string Zusatzinfo = null, bool ign = true, MessageOutput output = MessageOutput.MessageBox)
        {
            MessageType typ = MessageType ?? MessageType.Error;

            if (ign && output == MessageOutput.MessageBox && typ == MessageType.Error)
                output = MessageOutput.BugReport;

            return Sende(new ZephirMessage(Nachricht ?? Ex?.Message, Überschrift, Ex, Zusatzinfo, typ, Optionen), output);
        }

        /// <summary>
        /// Englische Form von <see cref="SendeAusnahme"/>.
        /// </summary>
        public static MessageOption SendException(Exception Ex, string Nachricht = null, string Caption = null, MessageType MessageType = null,
            MessageOptions Options = null, string Zusatzinfo = null, bool showToSupport = true, MessageOutput output = MessageOutput.MessageBox)
            => SendeAusnahme(Ex, Nachricht, Caption, MessageType, Options, Zusatzinfo, showToSupport, output);

        /// <summary>
        /// Zeigt eine Nachricht mit den Schaltflächen und dem Symbol einer MessageBox an.
        /// </summary>
        public static DialogResult SendeNachricht_OBSOLETE(string Text, string Überschrift = null, MessageBoxButtons Schaltflächen = MessageBoxButtons.OK,
            MessageBoxIcon Symbol = MessageBoxIcon.None, MessageBoxDefaultButton Standard = MessageBoxDefaultButton.Button1)
            => Sende(new ZephirMessage(Text, Überschrift, null, null, Symbol.ZuNachrichtTyp(), MessageOptions.Von(Schaltflächen, Standard)),
                     MessageOutput.MessageBox).ZuDialogErgebnis();

        /// <summary>
        /// Englische Form von <see cref="SendeNachricht_OBSOLETE"/>.
        /// </summary>
        public static DialogResult SendMessage_OBSOLETE(string Text, string Caption = null, MessageBoxButtons Buttons = MessageBoxButtons.OK,
            MessageBoxIcon Icon = MessageBoxIcon.None, MessageBoxDefaultButton DefaultButton = MessageBoxDefaultButton.Button1)
            => SendeNachricht_OBSOLETE(Text, Caption, Buttons, Icon, DefaultButton);

        #endregion

        #region Anwendung

        /// <summary>Der Synchronisationskontext des GUI-Threads (null ohne Oberfläche).</summary>
        public abstract SynchronizationContext HauptSynchronisationsInhalt { get; }

        /// <summary>Formulare werden ohne Druckdialog gedruckt.</summary>
        public abstract bool Schnelldruck { get; set; }

        /// <summary>Beim Schnelldruck wird keine Vorschau gezeigt.</summary>
        public abstract bool SchnelldruckVorschauDeaktiv { get; }

        /// <summary>Führt die Funktion im GUI-Thread aus, falls nötig.</summary>
        public abstract void InvokeIfRequired(Delegate Funktion, bool SuspendProgressManager = false);

        /// <summary>Informationen über die Anwendung (z. B. offene Fenster) für den Bug-Report.</summary>
        public abstract string LadeBugReporterAnwendungsinformationen();

        /// <summary>Zählt das Öffnen (Tag 'O') und Schließen (Tag 'D') eines Objekts für das Leistungsprotokoll.</summary>
        public abstract void PerfLogger(object Obj, char Tag);

        /// <summary>Führt die Aktion aus, sobald die Semaphore frei ist; der Text wird solange angezeigt.</summary>
        public abstract void StarteMitSemaphore(SemaphoreSlim Semaphore, Action Aktion, string Text = null);

        #endregion

        #region Fortschritt

        /// <summary>Führt die Arbeit mit einer Fortschrittsanzeige aus.</summary>
        public abstract void StarteProgressManager(Action<IProgressDialog> TueArbeit, ProgressDialogTyp ProgressDialogTyp);

        public abstract void StartProgressbar_OBSOLETE(Form Elter, string Titel);

        public abstract Form SuspendProgressbar_OBSOLETE();

        public abstract void ResumeProgressbar_OBSOLETE(Form Elter);

        public abstract void ResumeProgressbar_OBSOLETE(Form Elter, string Titel);

        public abstract void DisposeProgressbar_OBSOLETE();

        #endregion

        #region Dialoge

        /// <summary>Fragt eine Datei ab; null bei Abbruch.</summary>
        public abstract string ShowDateiDialog(string Titel, string StandardExt, string Filter, string DateiName, string InitialOrdner);

        /// <summary>Fragt ab, ob beim Kopieren der Dokumente die Dateien und die Vorlagen mitkopiert werden.</summary>
        public abstract MessageResult<(bool dateienVerzeichnisseKopieren, bool vorlagenVerzeichnisKopieren)> ShowDokKopierDialog();

        public abstract MessageOption ShowKeineFreieSpracheDialog(string Überschrift, string Nachricht);

        public abstract MessageOption ShowMandantenEintragAbfrageForm(string Text);

        /// <summary>Eine Nachricht mit dem Kästchen "nicht mehr anzeigen"; der Wert ist dessen Zustand.</summary>
        public abstract MessageResult<bool> ShowNichtMehrAnzeigenDialog(string AnzeigeNachricht, string AnzeigeÜberschrift, string NichtNochmalAnzeigeText,
            MessageOptions NachrichtenOptionen, bool NichtNochmalStandard = false, bool GroßesFenster = false, Point? ButtonLocation = null);

        public abstract string ShowPasswortEingabeDialog(string Überschrift);

        /// <summary>
        /// Zeigt einen Verbindungsfehler und lässt die freigegebenen Verbindungsdaten ändern; true,
        /// wenn neu verbunden werden soll.
        /// </summary>
        public abstract bool ShowVerbindungsFehlerDialog(Exception Ex, string Bemerkung, ref string Server, ref uint Port, ref string User,
            ref string Passwort, ref string Datenbank, bool ServerPortEditieren = false, bool DatenbankEditieren = false, bool UserPasswortEditieren = false);

        #endregion
    }
}
