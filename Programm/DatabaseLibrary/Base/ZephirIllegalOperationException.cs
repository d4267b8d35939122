using System;

namespace DatabaseLibrary.Base
{
    /// <summary>
    /// Eine Aktion ist im aktuellen Zustand nicht erlaubt (z. B. Speichern ohne Editiermodus,
    /// inkonsistente Summen); die Nachricht ist für den Benutzer bestimmt.
    /// </summary>
    [Serializable]
    public class ZephirIllegalOperationException : Exception
    {
        public ZephirIllegalOperationException() { }

        public ZephirIllegalOperationException(string Nachricht) : base(Nachricht) { }

        public ZephirIllegalOperationException(string Nachricht, Exception Innere) : base(Nachricht, Innere) { }
    }
}
