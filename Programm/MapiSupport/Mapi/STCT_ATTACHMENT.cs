using System;

namespace MapiSupport.Mapi
{
    /// <summary>
    /// Eine anzuhängende Datei mit vollem Pfad (Befehl AATM). Wird binär serialisiert über die Pipe an den 64-Bit-MAPI-Proxy geschickt.
    /// </summary>
    [Serializable]
    public struct STCT_ATTACHMENT
    {
        public string Filename;
    }
}
