using System;

namespace DatabaseLibrary
{
    /// <summary>
    /// Ein Datensatz mit demselben eindeutigen Schlüssel existiert bereits (MySQL-Fehler 1062).
    /// </summary>
    public class ZephirDuplicateEntryException : ApplicationException
    {
        public ZephirDuplicateEntryException(string Message) : base(Message)
        {
        }

        public ZephirDuplicateEntryException(string Message, Exception InnerException) : base(Message, InnerException)
        {
        }
    }
}
