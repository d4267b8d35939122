using System;

namespace DatabaseLibrary
{
    /// <summary>
    /// Eine Fremdschlüssel-Bedingung wurde verletzt (MySQL-Fehler 1451/1452).
    /// </summary>
    public class ZephirConstraintException : ApplicationException
    {
        public ZephirConstraintException(string Message) : base(Message)
        {
        }

        public ZephirConstraintException(string Message, Exception InnerException) : base(Message, InnerException)
        {
        }
    }
}
