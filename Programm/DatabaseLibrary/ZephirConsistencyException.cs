using System;

namespace DatabaseLibrary
{
    /// <summary>
    /// Die Daten in der Datenbank sind nicht stimmig (z.B. ein Geschäftspartner mit unbekanntem Typ) oder ließen sich
    /// nicht zu einem Objekt zusammensetzen.
    /// </summary>
    public class ZephirConsistencyException : ApplicationException
    {
        public ZephirConsistencyException() : base("Die Daten in der Datenbank sind nicht konsistent.")
        {
        }

        public ZephirConsistencyException(string Message) : base(Message)
        {
        }
    }
}
