/*
 * Loads and stores one row of the Wartungsdaten table. For each of inspection, test run (Prüflauf)
 * and maintenance, the row holds a last date, a last-until date, a next date, and intervals by
 * quantity and by weeks, plus three text fields. The int constructor reads the row keyed by
 * WartungID into the public fields. Callers then change fields and call Save, which writes every
 * field back to the same row inside a transaction. Both constructors take the database connection
 * from the current user.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace PPS.Ressourcen.Maschinen
{
    public class Wartung
    {
        #region members
        private readonly User user;
        /// <summary>
        /// Taken from the current user at construction, so Load and Save both run against that
        /// user's database.
        /// </summary>
        private readonly DbConnection dbConn;

        /// <summary>
        /// The public fields mirror table columns one to one, and Load and Save map the same column
        /// names, so a new field needs an entry in both.
        /// </summary>
        public ZephirDate NächsteInspektion;
        public ZephirDate LetzteInspektion;
        public ZephirDate LetzteInspektionBis;
        public ZephirDate NächsterPrüflauf;
        public ZephirDate LetzterPrüflauf;
        public ZephirDate LetzterPrüflaufBis;
        public ZephirDate NächsteWartung;
        public ZephirDate LetzteWartung;
        public ZephirDate LetzteWartungBis;
        public decimal PrüflaufNachMenge;
        public decimal InspektionNachMenge;
        public decimal WartungNachMenge;
        public int PrüflaufNachWochen;
        public int InspektionNachWochen;
        public int WartungNachWochen;
        public string PrüflaufBeanstandung;
        public string InspektionBeanstandung;
        public string Wartungstext;

        #endregion

        #region constructors
        /// <summary>
        /// Leaves ID at its default of 0 and loads nothing, so Save on such an instance updates
        /// rows where WartungID = 0.
        /// </summary>
        public Wartung() {

            this.user = User.Current;
            this.dbConn = user.Datenbankverbindung;

        }

        public Wartung(int id) { 
        
            this.user = User.Current;
            this.dbConn = user.Datenbankverbindung;
            // ID is set before Load so that a later Save targets the row that was read; ID has no
            // setter, so only a constructor fixes it.
            this.ID = id;
            this.Load(id);
        }
        #endregion

        #region methods        
        private void Load(int id)
        {
            // Only the first row is read; any further rows in the result are not looked at.
            using (var sqlString = this.dbConn.getResultReaderEx("Select * from Wartungsdaten where WartungID=" + id, new Parameter[] {}))
            {
                var reader = sqlString;

                // An unknown id ends construction with ZephirRecordNotFoundException, so no
                // half-filled object is returned.
                if(reader.Read() == false) {
                    throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die Daten wurde nicht gefunden."));
                }

                LetzteInspektion = reader.GetZephirDate("datelastInspektion");
                LetzteInspektionBis = reader.GetZephirDate("datelastInspektionBis");
                NächsteInspektion = reader.GetZephirDate("dateNextInspektion");
                LetzterPrüflauf = reader.GetZephirDate("datelastPrueflauf"); 
                LetzterPrüflaufBis = reader.GetZephirDate("datelastPrueflaufBis"); 
                NächsterPrüflauf = reader.GetZephirDate("dateNextPrueflauf");
                LetzteWartung = reader.GetZephirDate("datelastWartung");
                LetzteWartungBis = reader.GetZephirDate("datelastWartungBis");
                NächsteWartung = reader.GetZephirDate("dateNextWartung");
                // Quantity intervals are read as decimal and week intervals as int, and Save
                // writes them back with the same types.
                InspektionNachMenge = reader.GetDecimal("fpInspektNachMenge");
                InspektionNachWochen = reader.GetInt32("fpInspektNachWochen"); 
                PrüflaufNachMenge = reader.GetDecimal("fpPruefNachMenge");  
                PrüflaufNachWochen = reader.GetInt32("fpPruefNachWochen");  
                WartungNachMenge = reader.GetDecimal("fpWartNachMenge"); 
                WartungNachWochen = reader.GetInt32("fpWartNachWochen");  
                Wartungstext = reader.GetString("aWartungText");
                InspektionBeanstandung = reader.GetString("ABEANSTANDUNGINSPEKTION");
                PrüflaufBeanstandung = reader.GetString("ABEANSTANDUNGPRUEFLAUF");
            }
        }
        public void Save() {

            try {

                // Begin, update and commit form one unit; an exception in UpdateValues or Commit
                // leads to the rollback below.
                this.dbConn.BeginTransaction_OBSOLETE();

                this.dbConn.UpdateValues("Wartungsdaten", "WartungID = " + ID, new Parameter[] {
                         new Parameter("datelastInspektion", LetzteInspektion)
                        ,new Parameter("datelastInspektionBis", LetzteInspektionBis)
                        ,new Parameter("dateNextInspektion", NächsteInspektion)                               
                        ,new Parameter("datelastPrueflauf", LetzterPrüflauf)
                        ,new Parameter("datelastPrueflaufBis", LetzterPrüflaufBis)
                        ,new Parameter("dateNextPrueflauf", NächsterPrüflauf)                               
                        ,new Parameter("datelastWartung", LetzteWartung)
                        ,new Parameter("datelastWartungBis", LetzteWartungBis)
                        ,new Parameter("dateNextWartung", NächsteWartung)    
                        ,new Parameter("fpInspektNachMenge", InspektionNachMenge)
                        ,new Parameter("fpInspektNachWochen", InspektionNachWochen)
                        ,new Parameter("fpPruefNachMenge", PrüflaufNachMenge)
                        ,new Parameter("fpPruefNachWochen", PrüflaufNachWochen)
                        ,new Parameter("fpWartNachMenge", WartungNachMenge)
                        ,new Parameter("fpWartNachWochen", WartungNachWochen)                           
                        ,new Parameter("aWartungText", this.Wartungstext)                                                             
                        ,new Parameter("ABEANSTANDUNGINSPEKTION", this.InspektionBeanstandung)
                        ,new Parameter("ABEANSTANDUNGPRUEFLAUF", this.PrüflaufBeanstandung)});

                this.dbConn.Commit_OBSOLETE();

            }catch(System.Exception ex) {
                this.dbConn.Rollback_OBSOLETE();
                // Rethrown as ApplicationException carrying only the message, so callers see
                // neither the original exception type nor its stack trace.
                throw new ApplicationException(ex.Message);
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// Key of the Wartungsdaten row; read-only after construction and 0 after the parameterless
        /// constructor.
        /// </summary>
        public int ID { get; }

        #endregion
    }
}
