using System;

namespace MapiSupport.Mapi
{
    /// <summary>
    /// Dateien für MAPISendDocuments, mit Separator getrennt (Befehl SNDD). Wird binär serialisiert über die Pipe an den 64-Bit-MAPI-Proxy geschickt.
    /// </summary>
    [Serializable]
    public struct STCT_DOCUMENTS
    {
        public string Files;
        public char Separator;
    }
}
