/*
 * Defines the closed set of session commands as LogonCmd instances with keys 10 to 16 and
 * four-letter codes. The private constructor keeps the set closed, and the keys stay below the 20
 * to 24 used by IpcStatus.
 */
namespace Daten.Basis.IPC
{
    /// <summary>Kommandos der Sitzungsebene (Begrüßung, Quittung, Status, Abmeldung), unabhängig vom Fachprotokoll.</summary>
    [Logon_CommandIPC, Logon_StatusIPC, StatusIPC]
    public class LogonCmd : KVP
    {
        private LogonCmd(int Key, string Value) : base(Key, Value) { }

        public static readonly LogonCmd Hello = new LogonCmd(10, "HELO");
        public static readonly LogonCmd Acknowledgment = new LogonCmd(11, "ACKN");
        public static readonly LogonCmd Failed = new LogonCmd(12, "FAIL");
        public static readonly LogonCmd Status = new LogonCmd(13, "STAT");
        public static readonly LogonCmd NOOP = new LogonCmd(14, "NOOP");
        public static readonly LogonCmd Logoff = new LogonCmd(15, "LOFF");
        public static readonly LogonCmd Exit = new LogonCmd(16, "EXIT");
    }
}
