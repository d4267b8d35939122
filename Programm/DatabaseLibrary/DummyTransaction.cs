using System.Data;

namespace DatabaseLibrary
{
    /// <summary>
    /// Platzhalter für eine noch nicht begonnene Transaktion: Commit und Rollback tun nichts. So darf der
    /// catch-Zweig Rollback aufrufen, auch wenn der Fehler vor BeginTransaction auftrat.
    /// </summary>
    public sealed class DummyTransaction : IDbTransaction
    {
        public static readonly IDbTransaction Instance = new DummyTransaction();

        private DummyTransaction() { }

        public IDbConnection Connection => null;

        public IsolationLevel IsolationLevel => IsolationLevel.Unspecified;

        public void Commit() { }

        public void Rollback() { }

        public void Dispose() { }
    }
}
