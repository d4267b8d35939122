using System;

namespace MapiSupport.Mapi
{
    /// <summary>
    /// Betreff, Text und Priorität der zu sendenden Mail (Befehl SNDM). Wird binär serialisiert über die Pipe an den 64-Bit-MAPI-Proxy geschickt.
    /// </summary>
    [Serializable]
    public struct STCT_MESSAGE
    {
        public int Priority;
        public string Subject;
        public string Body;
    }
}
