/*
 * Stores, loads, updates and deletes selection presets for stock bookings in the
 * lagerbuchungselektion table. Each row holds the base class's selection kind, linkage and Von/Bis
 * range, plus a source and a target location, area and place ID. A preset is either built empty
 * for a user or loaded by ID, which reads the row and then resolves display names. SaveVorgabe
 * inserts a new row and records its generated key, while Update rewrites the row keyed by
 * ZuordnungsID. Lookup and deletion go by name, and NamePruefen tells whether a name is still
 * unused.
 */
using DatabaseLibrary;
using System;
using System.Text;
using WaWi.Artikel.Inventur;
using WaWi.Artikel.Lagerverwaltung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace Daten.Wawi.Artikel.Inventur
{
    public class LagerbuchungSelektion : SelektionsVorgabe
    {

        #region Membervariablen
        /// <summary>
        /// The six IDs start at 0 and are filled from the row by Load. The name strings start as
        /// null; ErmittleLagernamen fills the location and area names.
        /// </summary>
        public int ausgangsLagerOrtID = 0;
        public int ausgangsLOBereichID = 0;
        public int ausgangsLOPlatzID = 0;
        public int zielLagerOrtID = 0;
        public int zielLOBereichID = 0;
        public int zielLOPlatzID = 0;

        public string ausgangsLagerOrt = default;
        public string ausgangsLOBereich = default;
        public string ausgangsLOPlatz = default;
        public string zielLagerOrt = default;
        public string zielLOBereich = default;
        public string zielLOPlatz = default;
        #endregion Membervariablen


        public LagerbuchungSelektion(User User) : base(User) { }
        /// <summary>
        /// Runs the user-only constructor first, then reads the row with the given ID. A missing
        /// row or a read failure throws an ApplicationException out of the constructor.
        /// </summary>
        public LagerbuchungSelektion(User User, int ID) : this(User)
        {
            Load(user, ID);
        }
        /// <summary>
        /// Builds a LagerBereich from a Lager created by location ID plus the area ID, once for the
        /// source and once for the target, and copies both designations into the string fields. The
        /// IDs must therefore be set before the call, which Load ensures.
        /// </summary>
        private void ErmittleLagernamen()
        {
            LagerBereich bereich = new LagerBereich(new Lager(ausgangsLagerOrtID), ausgangsLOBereichID);
            ausgangsLagerOrt = bereich.Lager.Bezeichnung;
            ausgangsLOBereich = bereich.Bezeichnung;
            bereich = new LagerBereich(new Lager(zielLagerOrtID), zielLOBereichID);
            zielLagerOrt = bereich.Lager.Bezeichnung;
            zielLOBereich = bereich.Bezeichnung;
        }
        /// <summary>
        /// Appends the key of every row whose aName equals Name to SelektVorgabeList, which is not
        /// cleared first. Several keys are added if the name occurs in several rows, and none if it
        /// does not occur.
        /// </summary>
        public void ErmittleSelektVorgabe(string Name)
        {
            using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT LagerbuchungselektionID FROM lagerbuchungselektion WHERE aName=" + DbTools.ValueToDBValue(Name)))
            {
                while (dr.Read())
                {
                    SelektVorgabeList.Add(dr.GetInt32("LagerbuchungselektionID"));
                }
            }
        }

        /// <summary>
        /// Rebinds user and dbConn to the given user, so later SaveVorgabe and Update calls use
        /// that connection.
        /// </summary>
        public void Load(User User, int ID)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
            try
            {
                using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT * FROM lagerbuchungselektion WHERE LagerbuchungselektionID=" + ID.ToString()))
                {
                    if (!dr.Read())
                    {
                        throw new ApplicationException(Sprachtools.Translate("Fehler beim Lesen der Daten aus Selectionsvorgaben aufgetreten."));
                    }

                    vorgArt = GenericEnumWrapper<SelektionsArt>.GetByID(dr.GetInt32("eArt"));
                    VonID = dr.GetDecimal("fpVon");
                    BisID = dr.GetDecimal("fpBis");
                    // A plain cast accepts any stored integer, even one that is no defined member
                    // of the enum, unlike eArt, which goes through GenericEnumWrapper.
                    vorgVerknuepfung = (SeleketionsVerknüpfung)dr.GetInt32("eVerknuepfung");
                    ausgangsLagerOrtID = dr.GetInt32("AusgangsLagerOrtID");
                    ausgangsLOBereichID = dr.GetInt32("AusgangsLOBereichID");
                    ausgangsLOPlatzID = dr.GetInt32("AusgangsLOPlatzID");
                    zielLagerOrtID = dr.GetInt32("ZiellagerOrtID");
                    zielLOBereichID = dr.GetInt32("ZielLOBereichID");
                    zielLOPlatzID = dr.GetInt32("ZielLOPlatzID");
                }
            }
            catch (Exception)
            {
                // Any failure in the try block ends up here, including the missing-row exception
                // above, and is replaced by this message. The original exception is not attached
                // as the inner exception.
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Daten aus Selectionsvorgaben aufgetreten."));
            }
            // Runs after the reader is disposed and outside the try block, so exceptions from the
            // name lookups reach the caller unwrapped.
            ErmittleNamenVonBis();
            ErmittleLagernamen();
        }

        public void SaveVorgabe()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                long tempID = 0;

                // Inserts a new row, including aName, and returns its generated long key, which is
                // narrowed to int for selektionsvorgabeID.
                tempID = dbConn.InsertValues_ID("lagerbuchungselektion", new Parameter[] {
                   new Parameter("eArt", (int)vorgArt),
                   new Parameter("aName", Name),
                   new Parameter("fpVon", VonID),
                   new Parameter("fpBis", BisID),
                   new Parameter("eVerknuepfung", (int)vorgVerknuepfung),
                   new Parameter("AusgangsLagerOrtID", ausgangsLagerOrtID),
                   new Parameter("AusgangsLOBereichID", ausgangsLOBereichID),
                   new Parameter("AusgangsLOPlatzID", ausgangsLOPlatzID),
                   new Parameter("ZiellagerOrtID", zielLagerOrtID),
                   new Parameter("ZielLOBereichID", zielLOBereichID),
                   new Parameter("ZielLOPlatzID", zielLOPlatzID)
                });
                selektionsvorgabeID = (int)tempID;
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }
        public void Update()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                // The row is chosen by ZuordnungsID. aName is not written, so the stored name
                // stays as it was.
                dbConn.UpdateValues("lagerbuchungselektion", "LagerbuchungselektionID=" + ZuordnungsID.ToString(), new Parameter[] {
                       new Parameter("eArt", (int)vorgArt),
                       new Parameter("eVerknuepfung", (int)vorgVerknuepfung),
                       new Parameter("AusgangsLagerOrtID", ausgangsLagerOrtID),
                       new Parameter("AusgangsLOBereichID", ausgangsLOBereichID),
                       new Parameter("AusgangsLOPlatzID", ausgangsLOPlatzID),
                       new Parameter("ZiellagerOrtID", zielLagerOrtID),
                       new Parameter("ZielLOBereichID", zielLOBereichID),
                       new Parameter("ZielLOPlatzID", zielLOPlatzID),
                       new Parameter("fpVon", VonID),
                       new Parameter("fpBis", BisID)
                    });
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }

        /// <summary>
        /// Deletes every row carrying that name in one transaction. Because the method is static,
        /// it takes the connection from the given user.
        /// </summary>
        public static void LöschenVorgabe(User User, string Name)
        {
            DbConnection dbConn = User.Datenbankverbindung;
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                dbConn.nonquery("DELETE FROM lagerbuchungselektion WHERE aName=" + DbTools.ValueToDBValue(Name));
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }

        /// <summary>
        /// Diese Funktion überprüft, ob der übergebene Name noch von keiner
        /// Selektionsvorgabe verwendet wird.
        /// </summary>
        /// <param name="Name">Name der Selektionsvorgabe</param>
        /// <returns>true, wenn der Name noch frei ist</returns>
        public static bool NamePruefen(User User, string Name)
        {
            // Reads every stored name and compares each with ==, which is ordinal and
            // case-sensitive, so "Lager" and "lager" differ. Returns false at the first match, and
            // true when nothing matches or the table is empty.
            using (IDataReaderEx dr = User.Datenbankverbindung.getResultReaderEx("SELECT aName FROM lagerbuchungselektion"))
            {
                while (dr.Read())
                {
                    if (dr.GetString("aName") == Name)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
