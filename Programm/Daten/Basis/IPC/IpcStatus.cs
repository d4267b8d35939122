/*
 * Defines the fixed IpcStatus instances for block-wise data transfer, each pairing a numeric key
 * with a four-letter code; the private constructor allows no other instances.
 */
namespace Daten.Basis.IPC
{
    /// <summary>Kennungen der Datenübertragung in Blöcken (Listen von Datensätzen) und der Datenantwort.</summary>
    [StatusIPC]
    public class IpcStatus : KVP
    {
        private IpcStatus(int Key, string Value) : base(Key, Value) { }

        public static readonly IpcStatus SendData = new IpcStatus(20, "SDAT");
        public static readonly IpcStatus SendDataFragment = new IpcStatus(21, "SDFR");
        public static readonly IpcStatus SendDataLastFrgmnt = new IpcStatus(22, "SDLF");
        public static readonly IpcStatus ReadData_Ready = new IpcStatus(23, "RDRY");
        public static readonly IpcStatus E_Data = new IpcStatus(24, "EDAT");
    }
}
