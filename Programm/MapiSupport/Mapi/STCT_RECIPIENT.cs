using System;

namespace MapiSupport.Mapi
{
    /// <summary>
    /// Ein Empfänger oder der Absender (Befehl ARCP). Wird binär serialisiert über die Pipe an den 64-Bit-MAPI-Proxy geschickt.
    /// </summary>
    [Serializable]
    public struct STCT_RECIPIENT
    {
        public string Name;
        public string Addr;
        public MAPIBase.RcpType Type;
    }
}
