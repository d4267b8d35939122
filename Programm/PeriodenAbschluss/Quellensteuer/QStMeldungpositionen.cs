/*
 * Holds one row of the qstmeldungpositionen table in public fields and tracks its new, modified
 * and deleted state through the IDatensatz and IDatabaseRow members. Both constructors take the
 * current user and database connection and mark the item as new and modified. Save inserts the
 * item, Delete removes the stored row by QStPosID, and Discard drops an item that was never saved.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System;
using WindowsControlLibrary.Benutzerverwaltung;
namespace PeriodenAbschluss.Quellensteuer
{
    public class QStMeldungpositionen : IDatensatz, IDatabaseRow
    {
        private DbConnection dbConn;
        private User user;
        private bool deleted;
        private bool isNew;
        private bool modified;
        public decimal Betrag;
        public int Kennzahl;
        private int options;
        /// <summary>
        /// Database ID of the row. It stays 0 until Save stores the ID returned by the insert, and
        /// it is the value the ID property reports.
        /// </summary>
        public int QStPosID;
        public int QStSpalte;
        /// <summary>
        /// Written as QStMeldungID, so each saved row is tied to the parent record given to the
        /// constructor.
        /// </summary>
        public int QStID;
        public int QStZeile;
        public string Bezeichnung;
        private string qstPositionID;

        /// <summary>
        /// Position, amount, Kennzahl and Bezeichnung keep their defaults here, so the caller sets
        /// them before Save.
        /// </summary>
        public QStMeldungpositionen(int QStID)
        {
            user = User.Current;
            dbConn = DbConnection.Current;
            this.QStID = QStID;
            isNew = true;
            modified = true;
        }

        public QStMeldungpositionen(int QStID, int Zeile, int Spalte, decimal Betrag, int Kennzahl, int Option)
        {
            user = User.Current;
            dbConn = DbConnection.Current;
            this.QStID = QStID;
            QStZeile = Zeile;
            QStSpalte = Spalte;
            this.Betrag = Betrag;
            this.Kennzahl = Kennzahl;
            options = Option;
            isNew = true;
            modified = true;
        }

        public bool Deleted
        {
            get { return deleted; }
            set { deleted = value; }
        }
        public bool IsNew
        {
            get { return isNew; }
            set { isNew = value; }
        }
        public bool Modified
        {
            get { return modified; }
            set { modified = value; }
        }
        public int ID
        {
            get { return QStPosID; }
        }
        public string QstPositionID { get => qstPositionID; set => qstPositionID = value; }

        public void Delete()
        {
            try
            {
                // The ID is concatenated into the statement, which is why an empty parameter array
                // is passed.
                dbConn.nonquery("DELETE FROM qstmeldungpositionen WHERE ID=" + QStPosID.ToString(), new Parameter[0]);
                deleted = true;
            }
            catch (ApplicationException)
            {
                // Only an ApplicationException is caught here, and it marks the item as not
                // deleted. Any other exception propagates and leaves deleted unchanged.
                deleted = false;
            }
        }

        public void Discard()
        {
            if (isNew)
            {
                // isNew is cleared before Delete, so a later Save returns at once instead of
                // inserting the item.
                isNew = false;
                Delete();
            }
            // modified is cleared whether or not the item was new.
            modified = false;
        }

        public void Save()
        {
            // A new item is inserted once and QStPosID takes the generated ID; isNew and modified
            // are then reset, so a later Save adds no further row. options
            // and QstPositionID are not written.
            if (!isNew)
                return;
            QStPosID = dbConn.InsertValues_ID("qstmeldungpositionen", new Parameter[]
                                    {
                                        new Parameter("QStMeldungID", QStID),
                    new Parameter("aBezeichnung", Bezeichnung),
                    new Parameter("fpBetrag", Betrag),
                    new Parameter("Kennzahl", Kennzahl),
                    new Parameter("QStZeile", QStZeile),
                    new Parameter("QStSpalte", QStSpalte)
                                    });
            isNew = false;
            modified = false;
        }

        public void SetModified()
        {
            // Only the flag changes, because Save checks isNew alone and never writes updates for
            // items that already exist.
            modified = true;
        }
    }
}
