using System;

namespace DatabaseLibrary
{
    /// <summary>
    /// Der gesuchte Datensatz ist in der Datenbank nicht vorhanden.
    /// </summary>
    public class ZephirRecordNotFoundException : ApplicationException
    {
        public ZephirRecordNotFoundException() : base("Der Datensatz wurde in der Datenbank nicht gefunden.")
        {
        }

        public ZephirRecordNotFoundException(string Message) : base(Message)
        {
        }

        public ZephirRecordNotFoundException(string Message, Exception InnerException) : base(Message, InnerException)
        {
        }
    }
}
