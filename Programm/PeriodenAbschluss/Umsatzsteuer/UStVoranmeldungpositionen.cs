/*
 * Holds one line item of an advance VAT return: line, column, key figure, amount and label. The
 * item is tied to its return through UStVAID and written through the current database connection.
 * Both constructors take the current user and connection and mark the item as new and modified.
 * Save inserts a row and keeps the generated key, and Delete removes the row with that key.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System;
using WindowsControlLibrary.Benutzerverwaltung;

namespace PeriodenAbschluss.Umsatzsteuer
{
    public class UStVoranmeldungpositionen : IDatensatz, IDatabaseRow
    {
        private DbConnection dbConn;
        private User user;
        public decimal Betrag;
        private bool deleted;
        private bool isNew;
        public int Kennzahl;
        private bool modified;
        private int options;
        private int UStPosID;
        private string ustVAPositionID;
        public int UStSpalte;
        public int UStVAID;
        public int UStZeile;
        public string Bezeichnung;

        public UStVoranmeldungpositionen(int UStID)
        {
            this.user = User.Current;
            this.dbConn = DbConnection.Current;
            this.UStVAID = UStID;
            this.isNew = true;
            this.modified = true;
        }

        /// <summary>
        /// Option is kept only in memory and read back through Options. Bezeichnung is set by
        /// neither constructor and must be assigned before Save if a label is wanted.
        /// </summary>
        public UStVoranmeldungpositionen(int UStID, int Zeile, int Spalte, decimal Betrag, int Kennzahl, int Option)
        {
            this.user = User.Current;
            this.dbConn = DbConnection.Current;
            this.UStVAID = UStID;
            this.UStZeile = Zeile;
            this.UStSpalte = Spalte;
            this.Betrag = Betrag;
            this.Kennzahl = Kennzahl;
            this.options = Option;
            this.isNew = true;
            this.modified = true;
        }

        public bool Deleted
        {
            get
            {
                return this.deleted;
            }
            set
            {
                this.deleted = value;
            }
        }

        public bool IsNew
        {
            get
            {
                return this.isNew;
            }
            set
            {
                this.isNew = value;
            }
        }

        public bool Modified
        {
            get
            {
                return this.modified;
            }
            set
            {
                this.modified = value;
            }
        }

        public int ID
        {
            get
            {
                return this.UStPosID;
            }
        }

        public int Options
        {
            get
            {
                return this.options;
            }
        }

        public string UstVAPositionID
        {
            get
            {
                return this.ustVAPositionID;
            }
            set
            {
                this.ustVAPositionID = value;
            }
        }

        /// <summary>
        /// Removes the row whose ID is the key stored by Save; before any Save that key is still
        /// the int default 0. An ApplicationException from the connection is caught and leaves
        /// Deleted false, so callers learn of a failure only by checking Deleted.
        /// </summary>
        public void Delete()
        {
            try
            {
                this.dbConn.nonquery("Delete  from ustvapositionen  where ID=" + this.UStPosID.ToString());
                this.deleted = true;
            }
            catch (ApplicationException)
            {
                this.deleted = false;
            }
        }

        /// <summary>
        /// For an item still marked new, clears IsNew before calling Delete. Modified is cleared in
        /// every case, and an item that is not new keeps its database row.
        /// </summary>
        public void Discard()
        {
            if (this.isNew)
            {
                this.isNew = false;
                this.Delete();
            }
            this.modified = false;
        }

        /// <summary>
        /// Always inserts and never updates, storing the key returned by InsertValues_ID in
        /// UStPosID, which ID and Delete then use. Options is not written, and IsNew and Modified
        /// stay as they were, so calling Save twice inserts two rows.
        /// </summary>
        public void Save()
        {
            this.UStPosID = this.dbConn.InsertValues_ID("ustvapositionen", new Parameter("UStVAID", this.UStVAID), new Parameter("aBezeichnung", this.Bezeichnung), new Parameter("fpBetrag", this.Betrag), new Parameter("Kennzahl", this.Kennzahl), new Parameter("UStZeile", this.UStZeile), new Parameter("UStSpalte", this.UStSpalte));
        }

        public void SetModified()
        {
            this.modified = true;
        }
    }
}
