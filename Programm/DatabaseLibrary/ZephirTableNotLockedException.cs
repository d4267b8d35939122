using System;

namespace DatabaseLibrary
{
    /// <summary>
    /// Eine Tabelle wurde ohne LOCK TABLES benutzt, während andere gesperrt sind (MySQL-Fehler 1100).
    /// </summary>
    public class ZephirTableNotLockedException : ApplicationException
    {
        public ZephirTableNotLockedException(string Message) : base(Message)
        {
        }

        public ZephirTableNotLockedException(string Message, Exception InnerException) : base(Message, InnerException)
        {
        }
    }
}
