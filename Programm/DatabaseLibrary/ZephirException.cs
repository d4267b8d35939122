using System;

namespace DatabaseLibrary
{
    /// <summary>
    /// Fehler der Datenbank (oder des Programms in ihrem Umfeld). Mit der Fehlernummer des
    /// Servers ist <see cref="dbException"/> die Art des Fehlers.
    /// </summary>
    [Serializable]
    public class ZephirException : Exception
    {
        public ZephirException(string Nachricht) : base(Nachricht) { }

        public ZephirException(string Nachricht, Exception Innere) : base(Nachricht, Innere) { }

        public ZephirException(string Nachricht, int NativeError, Exception Innere = null) : base(Nachricht, Innere)
        {
            nativeError = NativeError;
        }

        /// <summary>Die Fehlernummer des Datenbankservers (0 ohne).</summary>
        public int nativeError { get; }

        public DB_EXCEPTIONS dbException
        {
            get
            {
                switch (nativeError)
                {
                    case 0: return DB_EXCEPTIONS.NONE;
                    case 1044:
                    case 1045:
                    case 1227: return DB_EXCEPTIONS.ACCESS_DENIED;
                    case 1141:
                    case 1147:
                    case 1269:
                    case 1396: return DB_EXCEPTIONS.UNKNOWN_GRANT;
                    case 1142:
                    case 1143: return DB_EXCEPTIONS.NoRights;
                    default: return DB_EXCEPTIONS.UNKNOWN;
                }
            }
        }
    }
}
