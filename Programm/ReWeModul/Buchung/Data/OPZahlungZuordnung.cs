/*
 * Links one payment position to one open item together with the amount paid and the discount
 * taken. A new link is inserted at once with values copied from the open item. An existing link is
 * loaded by ID, and Save later writes back only the two amounts. A modified flag tracks unsaved
 * edits; Save and Discard both clear it.
 */
using System;
using System.Data;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Base;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;
using FiBuModul.Base;

namespace ReWeModul.Buchung.Data
{
    /// <summary>
    /// Einzelne Zuordnung zur Zahlung.
    /// </summary>
    public class OPZahlungZuordnung : IDatensatz, IDatabaseRow
    {
        #region internal Variablen
        /// <summary>
        /// All database work goes through this user's connection, taken once in each constructor.
        /// </summary>
        public User user;
        private DbConnection dbConn;
        /// <summary>
        /// The public fields ZahlungsArt, DatumBeleg, BLZ, KtoNr and MandantenName are not touched
        /// by either constructor, by Save or by Delete.
        /// </summary>
        public ZahlungsArt ZahlungsArt;
        public DateTime DatumBeleg;
        /// <summary>
        /// Set by SetModified or the Modified setter, and cleared by Save and Discard.
        /// </summary>
        private bool modified;
        public decimal SkontoAbzug;
        public decimal ZahlungsBetrag;
        public int BLZ;
        public int KtoNr;
        private int opID; 
        /// <summary>
        /// The row's own key; ID returns it, and Save and Delete use it in their WHERE clause.
        /// </summary>
        private int opZahlungID;
        public string MandantenName;
        #endregion
        #region Konstruktoren
        /// <summary>
        /// Lädt die angegebene Zuordnung (OPZahlungZuordnungID)
        /// </summary>
        public OPZahlungZuordnung(User User, int ID)
        {
            this.user = User;
            this.dbConn = user.Datenbankverbindung;
            this.opZahlungID = ID;

            // The row is looked up by its own key; only opID and the two amounts are read from it.
            using (IDataReaderEx reader = dbConn.getResultReaderEx(
                " SELECT * FROM opzahlungzuordnung WHERE OPZahlungID=" + opZahlungID.ToString()))
            {
                if (!reader.Read())
                {
                    // The message is passed through Sprachtools.Translate before being thrown.
                    throw new ApplicationException(Sprachtools.Translate("Der Datensatz konnte nicht gefunden werden."));
                }

                opID = reader.GetInt32("opID");
                SkontoAbzug = reader.GetDecimal("fpSkontoabzug");
                ZahlungsBetrag = reader.GetDecimal("fpZahlungsBetrag");

                // Closes the reader explicitly; the using block then disposes it on exit.
                reader.Close();
            }
        }

        /// <summary>
        /// Lege eine neue Zuordung an.
        /// </summary>
        /// <param name="User">Benutzer</param>
        /// <param name="AktZahlungsposition">Zahlungsposition</param>
        /// <param name="OP">Offene Position</param>
        public OPZahlungZuordnung(User User, Zahlungsposition AktZahlungsposition, OffenePosten OP)
        {
            this.user = User;
            this.dbConn = this.user.Datenbankverbindung;

            // The amounts are copied from the open item at creation time; later changes to OP do
            // not reach this object.
            ZahlungsBetrag = OP.ZahlungsBetrag;
            SkontoAbzug = OP.SkontoAbzug;
            this.opID = OP.ID;

            // The insert happens inside the constructor, so creating the object already writes the
            // row, and its new ID becomes the key.
            this.opZahlungID = dbConn.InsertValues_ID("OPZahlungZuordnung",
                new Parameter("ZahlungspositionID", AktZahlungsposition.ID),
                new Parameter("OPID", OP.ID),
                new Parameter("fpZahlungsBetrag", this.ZahlungsBetrag),
                new Parameter("fpSkontoabzug", this.SkontoAbzug)
                );
        }
        #endregion
        #region IDatensatz Members
        public bool IsNew
        {
            // Always false, because both constructors leave a row in the database.
            get { return false; }
        }
        public bool Modified
        {
            get
            {
                return modified;
            }
            set
            {
                modified = value;
            }
        }
        #endregion
        #region IDatabaseRow Member
        public int ID { get { return this.opZahlungID; } }
        public int OPID { get { return this.opID; } }
        public void Delete() 
        {
            // Deletes by the row's own key. The modified flag and field values stay as they were.
            dbConn.nonquery("DELETE FROM opzahlungzuordnung WHERE opZahlungID=" + this.ID);
        }
        /// <summary>
        /// Only clears the flag; the field values are not reloaded, so edits stay in memory.
        /// </summary>
        public void Discard() { this.modified = false; }
        /// <summary>
        /// Writes only the two amounts; the payment position and the open item link stay as
        /// inserted.
        /// </summary>
        public void Save()
        {
            dbConn.UpdateValues("OPZahlungZuordnung",
                "OPZahlungID =" + this.ID, 
                new Parameter("fpZahlungsBetrag", ZahlungsBetrag), 
                new Parameter("fpSkontoabzug", SkontoAbzug));
            // The flag is cleared after the update call, so unsaved state is reported until the
            // write returns.
            this.modified = false;
        }        
        /// <summary>
        /// Callers must mark edits with SetModified or the Modified setter; changing the public
        /// fields does not set the flag.
        /// </summary>
        public void SetModified() { this.modified = true; }
        #endregion
    }
}
