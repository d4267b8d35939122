using System;

namespace DatabaseLibrary
{
    /// <summary>
    /// Eine Fremdschlüssel-Bedingung wurde verletzt (MySQL-Fehler 1451/1452).
    /// </summary>
    public class ZephirConstraintException : ApplicationException
    {
        /// <summary>Ohne Text: der Aufrufer wertet nur den Typ aus.</summary>
        public ZephirConstraintException()
        {
        }

        public ZephirConstraintException(string Message) : base(Message)
        {
        }

        public ZephirConstraintException(string Message, Exception InnerException) : base(Message, InnerException)
        {
        }
    }
}
