/*
 * Represents one sales territory row in the verkaufsgebiete table, together with its image. The
 * constructor without an ID or number inserts an empty row at once, numbered by LaufnummerAlpha
 * inside a transaction, so the record exists before anyone edits it. The other two constructors
 * load an existing row by key or by number. Save writes the editable fields, the number and the
 * image in one transaction, and Delete removes the row. Discard deletes a row that is still new,
 * which undoes that early insert. IsNew and Modified track this life cycle for the caller.
 */
using System;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WaWi.Geschäftspartner.VerkaufsgebieteModul
{
    public class Verkaufsgebiete : IDatensatz
    {
        #region Attribute
        public DbConnection dbConn;
        public User user;

        private bool isnew;
        private bool deleted;
        public bool modified;

        public int verkaufsgebietID;
        public string Bezeichnung;
        public string Beschreibung;

        private string verkaufsgebietsnummer;
        /// <summary>
        /// Set only by the creating constructor, so only a newly created territory passes its
        /// number back through it in Save.
        /// </summary>
        private LaufnummerAlpha lfdnr;

        private VerkaufsgebieteImage image;
        #endregion

        #region Properties
        public int ID
        {
            get { return verkaufsgebietID; }
        }

        public string Nummer
        {
            get { return verkaufsgebietsnummer; }
            set { verkaufsgebietsnummer = value; }
        }

        public byte[] ImageData
        {
            get { return image.ImageData; }
            set { image.ImageData = value; }
        }

        public bool IsNew
        {
            get { return isnew; }
            set { isnew = value; }
        }

        public bool Deleted
        {
            get { return deleted; }
        }

        public bool Modified
        {
            get { return modified; }
            set { modified = value; }
        }
        #endregion

        #region Konstruktoren/Destruktoren
        public Verkaufsgebiete(User user)
        {
            this.user = user;

            dbConn = user.Datenbankverbindung;
            try
            {
                // The commit comes only after the insert and the image object are created; any
                // exception rolls back and is rethrown.
                dbConn.BeginTransaction_OBSOLETE();

                lfdnr = new LaufnummerAlpha(NummerTyp.Verkaufsgebiete, "verkaufsgebiete", "Nummer");
                lfdnr.SetAllowAlpha("Verkaufsgebiete", false);

                // leeren Datensatz anlegen
                verkaufsgebietID = dbConn.InsertValues_ID("verkaufsgebiete",
                        new Parameter("aBezeichnung", ""),
                        new Parameter("Nummer", lfdnr.Nummer)
                    );
                // Keeps the number that was just written, so Nummer matches the row.
                verkaufsgebietsnummer = lfdnr.Nummer;

                // Needs the generated ID, so it must come after the insert.
                image = new VerkaufsgebieteImage(ID);

                dbConn.Commit_OBSOLETE();

                // Set only after the commit. A new object counts as modified, so the caller must
                // either save or discard it.
                isnew = true;
                modified = true;
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }

        }

        public Verkaufsgebiete(User user, int VerkaufsgebietID)
        {
            this.user = user;
            dbConn = user.Datenbankverbindung;

            verkaufsgebietID = VerkaufsgebietID;

            try
            {
                using (IDataReaderEx reader = dbConn.getResultReaderEx("select * from Verkaufsgebiete where verkaufsgebietID =" + verkaufsgebietID.ToString()))
                {
                    if (!reader.Read())
                        throw new ZephirRecordNotFoundException(Sprachtools.Translate("Der Datensatz \"{0}\" konnte nicht gefunden werden", verkaufsgebietsnummer));
                    Bezeichnung = reader.GetString("aBezeichnung");
                    Beschreibung = reader.GetString("aBeschreibung");
                    verkaufsgebietsnummer = reader.GetString("nummer");
                }

                image = new VerkaufsgebieteImage(ID);
            }
            catch(Exception ex)
            {
                // Every failure, the not-found case included, is rethrown as
                // ZephirConsistencyException, so callers of this constructor see only that type.
                throw new ZephirConsistencyException (Sprachtools.Translate("Fehler beim Laden des Verkaufsgebietes #{0}\" aufgetreten", verkaufsgebietsnummer));
            }
        }

        public Verkaufsgebiete(User user, String nummer)
        {
            this.user = user;
            dbConn = user.Datenbankverbindung;

            verkaufsgebietsnummer = nummer;

            try
            {
                // Looks up the row by number through a bound parameter; the key read from it then
                // identifies the image.
                using (IDataReaderEx reader = dbConn.getResultReaderEx("select * from Verkaufsgebiete where nummer = @nummer", new Parameter("@nummer", verkaufsgebietsnummer)))
                {
                    if (!reader.Read())
                        throw new ZephirRecordNotFoundException(Sprachtools.Translate("Der Datensatz \"{0}\" konnte nicht gefunden werden", verkaufsgebietsnummer));
                    Bezeichnung = reader.GetString("aBezeichnung");
                    Beschreibung = reader.GetString("aBeschreibung");
                    verkaufsgebietID = reader.GetInt32("verkaufsgebietID");
                }

                image = new VerkaufsgebieteImage(ID);
            }
            catch (Exception ex)
            {
                throw new ZephirConsistencyException(Sprachtools.Translate("Fehler beim Laden des Verkaufsgebietes #{0}\" aufgetreten", verkaufsgebietsnummer));
            }
        }
        #endregion

        #region Methoden

        public void SetModified()
        {
            modified = true;
        }

        public void Save()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                    // The row is addressed by the key fixed at construction. The number is written
                    // as well, so a changed Nummer is stored here.
                    dbConn.UpdateValues("verkaufsgebiete", "verkaufsgebietID = " + this.verkaufsgebietID.ToString(),
                        new Parameter("aBeschreibung", Beschreibung),
                        new Parameter("nummer", verkaufsgebietsnummer),
                        new Parameter("aBezeichnung", Bezeichnung)
                    );

                if (lfdnr != null) lfdnr.Save(verkaufsgebietsnummer);
                // The image is saved inside the same transaction as the row.
                image.Save();

                dbConn.Commit_OBSOLETE();

                // The flags are cleared only after the commit; on failure they keep their values.
                modified = false;
                isnew = false;
            }
            catch (ZephirDuplicateEntryException dex)
            {
                // A duplicate number becomes a translated message after the rollback; other
                // exceptions are rethrown unchanged.
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Verkaufsgebietnummer schon vergeben!"));
            }
            catch (Exception)
            {
                dbConn.Rollback_OBSOLETE();
                throw;
            }
        }

        public void Delete()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                    dbConn.nonquery("delete from verkaufsgebiete where verkaufsgebietID = " + this.verkaufsgebietID.ToString());

                dbConn.Commit_OBSOLETE();

                deleted = true;
                modified = false;
            }
            catch (Exception ex)
            {
                // Every exception, whatever its cause, is turned into the translated message that
                // the territory is still in use, after the rollback.
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Das Verkaufsgebiet kann nicht gelöscht werden da es noch verwendet wird."));
            }
        }

        public void Discard()
        {
            // A new object already has a row from the creating constructor, so discarding it
            // deletes that row. An existing record stays as stored, and only the flag is cleared.
            if (isnew) Delete();
            modified = false;
        }

        #endregion
    }
}
