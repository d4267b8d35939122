using System;

namespace DatabaseLibrary
{
    /// <summary>
    /// Ein Datensatz mit demselben eindeutigen Schlüssel existiert bereits (MySQL-Fehler 1062).
    /// </summary>
    public class ZephirDuplicateEntryException : ApplicationException
    {
        /// <summary>Ohne Text: der Aufrufer wertet nur den Typ aus.</summary>
        public ZephirDuplicateEntryException()
        {
        }

        public ZephirDuplicateEntryException(string Message) : base(Message)
        {
        }

        public ZephirDuplicateEntryException(string Message, Exception InnerException) : base(Message, InnerException)
        {
        }
    }
}
