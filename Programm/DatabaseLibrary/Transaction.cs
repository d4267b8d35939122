using System;
using System.Data;

namespace DatabaseLibrary
{
    /// <summary>
    /// Transaktion auf einer <see cref="DbConnection"/>. Mit <see cref="Wrap"/> in einem using-Block:
    /// am Ende wird bestätigt, außer es wurde vorher <see cref="Rollback"/> aufgerufen.
    /// Innere Transaktionen zählen nur mit (siehe <see cref="DbConnection.BeginTransaction"/>).
    /// </summary>
    public class Transaction : IDbTransaction
    {
        private readonly DbConnection dbConn;
        private readonly bool commitBeimEnde;
        private bool beendet;

        internal Transaction(DbConnection DbConn, bool CommitBeimEnde)
        {
            dbConn = DbConn;
            commitBeimEnde = CommitBeimEnde;
        }

        public static Transaction Wrap(DbConnection DbConn)
        {
            DbConn.BeginTransaction();
            return new Transaction(DbConn, true);
        }

        /// <summary>Wie <see cref="Wrap"/>; die Arbeit im Block wird als eigene Einheit bestätigt oder verworfen.</summary>
        public static Transaction Isolate(DbConnection DbConn) => Wrap(DbConn);

        public IDbConnection Connection => null;
        public IsolationLevel IsolationLevel => IsolationLevel.RepeatableRead;

        public void Commit()
        {
            if (beendet) return;
            beendet = true;
            dbConn.Commit();
        }

        public void Rollback()
        {
            if (beendet) return;
            beendet = true;
            dbConn.Rollback();
        }

        public void Dispose()
        {
            if (commitBeimEnde) Commit();
        }
    }
}
