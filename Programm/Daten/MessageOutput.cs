using System;

namespace Daten
{
    /// <summary>
    /// Wohin eine Nachricht ausgegeben wird; mehrere Ausgaben lassen sich mit | verbinden. Was
    /// eine Ausgabe bewirkt, entscheidet der aktuelle <see cref="VerweisManager"/> (Fenster,
    /// Konsole oder Log).
    /// </summary>
    [Flags]
    public enum MessageOutput
    {
        /// <summary>Eine MessageBox (die Vorgabe).</summary>
        MessageBox = 1,
        /// <summary>Nur ins Log.</summary>
        Log = 2,
        /// <summary>Der Protokoll-Dialog.</summary>
        Protokoll = 4,
        /// <summary>Ein Benachrichtigungs-Popup, ohne zu warten.</summary>
        SofortVersenden = 8,
        /// <summary>Der Bug-Report-Dialog.</summary>
        BugReport = 16,
        /// <summary>Der Bug-Report-Dialog, der sofort sendet.</summary>
        SofortBugReport = 32,
        /// <summary>Im Dienst: Log und Bug-Report.</summary>
        PopUp = 64,
        /// <summary>Im Dienst: wie <see cref="PopUp"/>, danach wird der Dienst beendet.</summary>
        PopUpBeendeDienst = 128,

        // andere Schreibweisen, die im Code vorkommen
        Messagebox = MessageBox, MsgBox = MessageBox, MessageBoxEx = MessageBox, MessageBoxHinweis = MessageBox,
        MessageDialog = MessageBox, MsgDialog = MessageBox, Dialog = MessageBox, Window = MessageBox, TextWindow = MessageBox,
        ResultWindow = MessageBox, FlowDocument = MessageBox, Forms = MessageBox, Graphical = MessageBox, ToUser = MessageBox,
        Userinfo = MessageBox, FehlerAnzeige = MessageBox, Direkt = MessageBox, Default = MessageBox,
        FileLog = Log, LogFile = Log, LogEntryFile = Log, LogOnly = Log, LogFull = Log, ServiceLog = Log, SysLog = Log,
        InternalErrorLog = Log, Trace = Log, Tracer = Log, FileOrTrace = Log, Konsole = Log, Console = Log, Debugger = Log,
        DebugOutput = Log, Statusbar = Log, Cursor = Log, ProgramInternalNotContext = Log, InException = Log,
        Protocol = Protokoll,
        MessagePopup = SofortVersenden, Notification = SofortVersenden, Benachrichtigung = SofortVersenden,
        Report = BugReport, Mail = SofortBugReport, EMail = SofortBugReport, Distribution = SofortBugReport,
        Both = MessageBox | Log,
    }
}
