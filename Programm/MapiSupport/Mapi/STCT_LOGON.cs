using System;

namespace MapiSupport.Mapi
{
    /// <summary>
    /// Anmeldedaten des Mailprofils (Befehl LGON). Wird binär serialisiert über die Pipe an den 64-Bit-MAPI-Proxy geschickt.
    /// </summary>
    [Serializable]
    public struct STCT_LOGON
    {
        public string UserProfile;
        public string Password;
        public IntPtr Hwnd;
    }
}
