/*
 * Keeps one unit conversion record of table einheitenumrechnung: purchase and sales unit with
 * their modes, the quantities on each side, a factor and a flag for the factor's direction. The
 * constructor with an ID loads the row at once; the one without marks the object as new and starts
 * an empty description in the current user's language. Save inserts first when the object is new
 * and then updates the same row with the same values. Delete, Insert and Save each run in their
 * own transaction, roll back on any exception and throw a translated ApplicationException instead;
 * LadeIDList returns every stored ID.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using System.Data;
using WindowsControlLibrary.SpecialControls.Einheiten;
using DatabaseLibrary.JSON;

namespace WaWi.Artikel.Artikelstamm
{
    public class Einheitenumrechnung
    {
        private User user;
        private DbConnection dbConn = null;
        /// <summary>
        /// Multilingual description kept as JSON; it is set only by the ID-less constructor or by
        /// Load, and Bez works through it.
        /// </summary>
        private ZJson zjBez;

        // Properties
        public Int32 EinheitenumrechnungsID = 0;
        public WaWiEinheit EinheitEK = WaWiEinheit.StückEinheit;
        public WaWiEinheit EinheitVK = WaWiEinheit.StückEinheit;
        /// <summary>
        /// Stored as fpFaktor exactly as entered; how it is applied depends on bFaktorLagerZuEk.
        /// </summary>
        public decimal faktorEkZuLager = 1;
        /// <summary>
        /// Stored in column bFaktorVkZuEk; when true, the stored factor is used inverted for
        /// calculation.
        /// </summary>
        public Boolean bFaktorLagerZuEk = false;
        public decimal MengeEK = 1;
        public decimal MengeVK = 1;
        /// <summary>
        /// True only for objects built without an ID, until Save's insert succeeds.
        /// </summary>
        private Boolean isnew = false;

        //------------------------------
        // Constructor / Destructor
        //------------------------------
        public Einheitenumrechnung(User User, Int32 ID)
        {
            this.user = User;
            this.dbConn = User.Datenbankverbindung;
            this.EinheitenumrechnungsID = ID;
            // Throws an ApplicationException when no row has this ID, so a constructed object
            // always holds loaded data.
            this.Load();
        }

        public Einheitenumrechnung(User User)
        {
            this.user = User;
            this.dbConn = User.Datenbankverbindung;
            // The language comes from User.Current, not from the User passed in.
            this.zjBez = new ZJson(User.Current.IsoCode);
            // Insert
            this.isnew = true;
        }

        /// <summary>
        /// Write-only; the value is read back through FaktorEkZuLagerZurAnzeige or
        /// FaktorEkZuLagerZurBerechnung.
        /// </summary>
        public Decimal FaktorEkZuLager
        {
            set { this.faktorEkZuLager = value; }
        }


        public decimal FaktorEkZuLagerZurAnzeige
        {
            get
            {
                return this.faktorEkZuLager;
            }
        }

        /// <summary>
        /// Example: stored factor 4 gives 4 when the flag is false and 1/4 = 0.25 when it is true;
        /// a stored 0 with the flag set throws DivideByZeroException.
        /// </summary>
        public decimal FaktorEkZuLagerZurBerechnung
        {
            get
            {
                if (this.bFaktorLagerZuEk == true)
                {
                    return Decimal.One / this.faktorEkZuLager;
                }
                else
                {
                    return this.faktorEkZuLager;
                }
            }
        }
        public string Bez
        {
            get { return this.zjBez.GetString(); }
            set { this.zjBez.SetString(value); }
        }
        
        
        //------------------------------
        // Public Methoden
        //------------------------------

        /// <summary>
        /// Löscht die gezeigte Einheitenumrechnung.
        /// </summary>
        public void Delete()
        {
            try
            {
                this.dbConn.BeginTransaction_OBSOLETE();
                this.dbConn.nonquery("DELETE FROM einheitenumrechnung WHERE EinheitenumrechnungID="
                    + this.EinheitenumrechnungsID,null);
                this.dbConn.Commit_OBSOLETE();
            }
            catch (Exception)
            {
                this.dbConn.Rollback_OBSOLETE();
                Exception ex1 = new ApplicationException(
                    Sprachtools.Translate("Fehler beim Löschen der Einheitenumrechnung #{0} aufgetreten.",
                    this.EinheitenumrechnungsID));
                throw ex1;
            }
        } // des Delete()-Methode


        /// <summary>
        /// Inserts this
        /// </summary>
        private void Insert()
        {
            try
            {
                this.dbConn.BeginTransaction_OBSOLETE();
                // The new ID is taken inside the transaction, just before the row is written, and
                // is kept in EinheitenumrechnungsID for the following update.
                this.EinheitenumrechnungsID = this.dbConn.NextAvailableID("einheitenumrechnung", "EinheitenumrechnungID");

                // The raw entered factor is stored, not the calculation factor, so the direction
                // flag must be stored with it.
                this.dbConn.InsertValues("einheitenumrechnung", new Parameter[]{
                        new Parameter("EinheitenumrechnungID", this.EinheitenumrechnungsID), 
                        new Parameter("aBezeichnung", this.zjBez.JSON), 
                        new Parameter("fpMengeEK", this.MengeEK), 
                        new Parameter("fpMengeVK", this.MengeVK), 
                        new Parameter("bFaktorVkZuEk", this.bFaktorLagerZuEk), 
                       new Parameter("fpFaktor", this.FaktorEkZuLagerZurAnzeige),
                        new Parameter("eEkEinheitModus", this.EinheitEK.Modus), 
                        new Parameter("eVkEinheitModus", this.EinheitVK.Modus), 
                        new Parameter("VkEinheitID", this.EinheitVK.ID), 
                        new Parameter("EkEinheitID", this.EinheitEK.ID)
                });
                this.dbConn.Commit_OBSOLETE();
            }
            catch (Exception)
            {
                this.dbConn.Rollback_OBSOLETE();
                Exception ex1 = new ApplicationException(
                    Sprachtools.Translate("Fehler beim Einfügen in die Tabelle Einheitenumrechnung aufgetreten."));
                throw ex1;
            }
        }
        
        
        /// <summary>
        /// Methode lädt die Daten aus der Datenbank
        /// </summary>
        public void Load()
        {
            try
            {
                using (IDataReaderEx dr = this.dbConn.getResultReaderEx("SELECT * FROM einheitenumrechnung WHERE EinheitenumrechnungID=" + this.EinheitenumrechnungsID,null))
                {
                    // A missing row is thrown inside the try, so it reaches the caller with the
                    // same message as any other load failure.
                    if (dr.Read() == false)
                    {
                        throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Einheitenumrechnung #{0} aufgetreten.", this.EinheitenumrechnungsID));
                    }
                    this.zjBez = new ZJson(User.Current.IsoCode,dr.GetString("aBezeichnung"));
                    this.MengeEK = dr.GetDecimal("fpMengeEK");
                    this.MengeVK = dr.GetDecimal("fpMengeVK");
                    // Goes through the property setter, which writes the same field.
                    this.FaktorEkZuLager = dr.GetDecimal("fpFaktor");
                    this.bFaktorLagerZuEk = dr.GetBoolean("bFaktorVkZuEk");
                    // Units are resolved by ID through EinheitenTabelle and combined with the mode
                    // stored as an integer.
                    this.EinheitEK = new WaWiEinheit(EinheitenTabelle.LadeEinheitDurchID(dr.GetInt32("EkEinheitID")), (WaWiEinheitModus)dr.GetInt32("eEkEinheitModus"));
                    this.EinheitVK = new WaWiEinheit(EinheitenTabelle.LadeEinheitDurchID(dr.GetInt32("VkEinheitID")), (WaWiEinheitModus)dr.GetInt32("eVkEinheitModus"));
                }
            }
            catch (Exception)
            {
                Exception ex1 = new ApplicationException(
                    Sprachtools.Translate("Fehler beim Laden der Einheitenumrechnung #{0} aufgetreten.",
                    this.EinheitenumrechnungsID));
                throw ex1;
            }
        }

        /// <summary>
        /// Methode speichert diese Einheitenumrechnung.
        /// </summary>
        public void Save()
        {
            try
            {
                // A new object is inserted in Insert's own transaction and then updated in a
                // second one, so its values are written twice; an insert failure also surfaces
                // with the update message.
                if (this.isnew)
                {
                    this.Insert();
                    // Cleared only after a successful insert, so a repeated Save after an insert
                    // failure tries the insert again.
                    this.isnew = false;
                }

                this.dbConn.BeginTransaction_OBSOLETE();
                dbConn.UpdateValues("einheitenumrechnung", "EinheitenumrechnungID=" + this.EinheitenumrechnungsID, new Parameter[]{
                new Parameter("aBezeichnung", this.zjBez.JSON), 
                new Parameter("fpMengeEK", this.MengeEK), 
                new Parameter("fpMengeVK", this.MengeVK), 
                new Parameter("bFaktorVkZuEk", this.bFaktorLagerZuEk), 
                new Parameter("fpFaktor", this.FaktorEkZuLagerZurAnzeige), 
                new Parameter("eEkEinheitModus", this.EinheitEK.Modus), 
                new Parameter("eVkEinheitModus", this.EinheitVK.Modus), 
                new Parameter("EkEinheitID", this.EinheitEK.ID), 
                new Parameter("VkEinheitID", this.EinheitVK.ID)
                 });
                this.dbConn.Commit_OBSOLETE();
            }
            catch (Exception)
            {
                this.dbConn.Rollback_OBSOLETE();
                Exception ex1 = new ApplicationException(
                    Sprachtools.Translate("Fehler beim Update der Einheitenumrechnung #{0} aufgetreten.",
                    this.EinheitenumrechnungsID));
                throw ex1;
            }
        } // des Save()-Methode
        
        
        //------------------------------
        // Statische Methoden
        //------------------------------
        
        /// <summary>
        /// Statische Methode lädt eine IDList der Einheitenumrechnung
        /// </summary>
        public static IList LadeIDList(User User)
        {
            // Uses the given user's connection; an empty table yields an empty list, and the IDs
            // are added as boxed Int32 values.
            DbConnection dbConn = User.Datenbankverbindung;
            IList list = new ArrayList();

            try
            {
                using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT EinheitenumrechnungID FROM einheitenumrechnung",null))
                {
                    while (dr.Read())
                    {
                        Int32 intID = dr.GetInt32("EinheitenumrechnungID");
                        list.Add(intID);
                    }
                }
            }
            catch (Exception)
            {
                Exception ex1 = new ApplicationException(
                    Sprachtools.Translate("Fehler beim Laden der Einheitenumrechnung-ID's aufgetreten."));
                throw ex1;
            }
            return list;
        }

    }
}
