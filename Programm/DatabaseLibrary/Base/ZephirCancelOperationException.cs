using System;

namespace DatabaseLibrary.Base
{
    /// <summary>
    /// Eine Aktion wurde abgebrochen und ihre Änderungen zurückgenommen (z. B. Rollback beim Löschen);
    /// die Nachricht ist für den Benutzer bestimmt.
    /// </summary>
    [Serializable]
    public class ZephirCancelOperationException : Exception
    {
        public ZephirCancelOperationException() { }

        public ZephirCancelOperationException(string Nachricht) : base(Nachricht) { }

        public ZephirCancelOperationException(string Nachricht, Exception Innere) : base(Nachricht, Innere) { }
    }
}
