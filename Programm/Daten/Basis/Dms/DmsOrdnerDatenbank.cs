/*
 * Represents one row of the ecodmsordner table, linking a DmsOrdner through ZephirordnerID to an
 * archive folder ID and a key. Rows read by DmsOrdnerListe use the parameterless constructor and
 * count as stored. The two-argument constructor marks a new row, which Save inserts and then
 * updates on later calls. The connection is taken from DbConnection.Current when the object is
 * created, and DMSOrdner resolves the folder object lazily.
 */
using System;

using DatabaseLibrary;

namespace Daten.Basis.Dms
{
    public class DmsOrdnerDatenbank
    {
        private DmsOrdner? dmsOrdner;
        private bool isNew;
        private bool modified;
        private int id = 0;
        private int zephirordnerID = 0;
        private string? bezeichnung;
        private string? ecoOrdnerID;
        private string? schlüssel;

        /// <summary>
        /// Captured at construction, so a later change of DbConnection.Current does not affect Save
        /// or Delete on this object.
        /// </summary>
        private DbConnection dbConn = DbConnection.Current;

        public DmsOrdnerDatenbank()
        {
            isNew = false;
        }

        public DmsOrdnerDatenbank(string Bezeichnung, int ID)
        {
            isNew = true;
            this.zephirordnerID = ID;
            this.bezeichnung = Bezeichnung;
        }

        public DmsOrdner DMSOrdner
        {
            get
            {
                // The lookup result is cached only when it is non-null, so a null result is
                // retried on each access. Changing ZephirordnerID after a successful lookup does
                // not refresh the cached folder.
                if (dmsOrdner == null)
                {
                    dmsOrdner = DmsOrdner.LadeDmsOrdner(ZephirordnerID);
                }
                return dmsOrdner;
            }
        }

        public bool IsNew
        {
            get
            {
                return this.isNew;
            }
        }
        public bool Modified
        {
            get
            {
                return this.modified;
            }
        }

        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public int ZephirordnerID
        {
            get
            {
                return zephirordnerID;
            }
            set
            {
                zephirordnerID = value;
            }
        }

        public string Bezeichnung
        {
            get
            {
                return bezeichnung;
            }
            set
            {
                bezeichnung = value;
            }
        }
        public string EcoOrdnerID
        {
            get
            {
                return ecoOrdnerID;
            }
            set
            {
                ecoOrdnerID = value;
            }
        }

        public string Schlüssel
        {
            get
            {
                return schlüssel;
            }
            set
            {
                schlüssel = value;
            }
        }

        public void Delete()
        {
            // Deletes by ID only, and the entry stays in DmsOrdnerListe's cached list. An object
            // that was never saved still has ID 0.
            this.dbConn.DeleteRow("ecodmsordner", "ID =" + this.ID.ToString());
        }

        public void Discard()
        {
        }

        /// <summary>
        /// An insert writes only name and folder ID; an update writes only key and archive folder
        /// ID. isNew is reset after a committed insert, so a second Save updates the row.
        /// </summary>
        public void Save()
        {
            try
            {
                this.dbConn.BeginTransaction_OBSOLETE();
                if (isNew)
                {
                    // Stores the database-generated ID so that Delete and later updates address
                    // this row.
                    this.ID = this.dbConn.InsertValues_ID("ecodmsordner",
                        new Parameter("aBezeichnung", this.bezeichnung),
                        new Parameter("ezephirordnerID", this.zephirordnerID));
                }
                else
                {
                    this.dbConn.UpdateValues("ecodmsordner", "ID =" + this.ID.ToString(),
                        new Parameter("aSchluessel", this.schlüssel),
                        new Parameter("ecoordnerID", this.ecoOrdnerID));
                }
                this.dbConn.Commit_OBSOLETE();
                isNew = false;

            }
            catch (Exception ex)
            {
                // The rollback comes before the rethrow, and the original exception is kept as the
                // inner exception. isNew stays true, so calling Save again attempts the insert
                // once more.
                this.dbConn.Rollback_OBSOLETE();
                throw new Exception("Fehler beim Speichern des Ordners", ex);
            }
        }

        public void SetModified()
        {
        }
    }
}
