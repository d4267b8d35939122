using System;

namespace DatabaseLibrary
{
    /// <summary>
    /// Die Transaktion wurde wegen einer Verklemmung abgebrochen (MySQL-Fehler 1213).
    /// </summary>
    public class ZephirDeadLockException : ApplicationException
    {
        public ZephirDeadLockException(string Message) : base(Message)
        {
        }

        public ZephirDeadLockException(string Message, Exception InnerException) : base(Message, InnerException)
        {
        }
    }
}
