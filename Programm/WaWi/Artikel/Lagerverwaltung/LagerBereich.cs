/*
 * Models one storage area inside a Lager, stored as a row of the lagerbereich table, together with
 * its bins (LagerPlatz), measurements, type and flags. The constructors either insert a new row,
 * which also creates and saves a default bin, or load an existing row by ID. Both paths add the
 * area to its Lager's LagerBereiche list and register it with LagerManager. Save writes all bins
 * first and then the area's own columns in one transaction; Delete removes every bin and then the
 * row; Reject deletes only an area that has not been saved yet. Static helpers find areas by
 * number or by full name, copy an area with its bins into another Lager, or load or create an area
 * by its description.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Daten;
using VerweisManager = Daten.VerweisManager;
using Daten.Mgmt.Projekt;
using WaWi.Artikel.Artikelstamm;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary.Base;
using Daten.Mgmt.Personal;
using DatabaseLibrary.Misc;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Lagerverwaltung
{
    public class LagerBereich : IDatabaseRow
    {  
        /// <summary>
        /// Used only by the static factories, which set the fields themselves; this constructor
        /// neither inserts, loads nor registers anything.
        /// </summary>
        private LagerBereich()
        {
        }

        private User user;
        private DbConnection dbConn;

        /// <summary>
        /// Starting description for newly inserted areas; Load overwrites it from aBez.
        /// </summary>
        private string bezeichnung = Sprachtools.Translate("Neuer Lagerbereich");

        /// <summary>
        /// Load builds each dimension from a decimal value column plus a unit ID column, and Save
        /// and kopieren write both parts back through WertParameter and EinheitParameter.
        /// </summary>
        public WertEinheit Breite, Höhe, Länge;

        private Lager lager;
        /// <summary>
        /// Load fills this list directly; otherwise it stays null until the Lagerplätze getter
        /// loads it on first access.
        /// </summary>
        private List<LagerPlatz> lagerPlätze;
        private LagerPlatz defaultLagerPlatz;

        private LagerTyp lagerTyp;
        public LagerTyp LagerTyp
        {
            get { return lagerTyp; }
            set
            {
                lagerTyp = value;
            }
        }

        public bool BereichSperre = false;
        public bool Archiviert = false;

        /// <summary>
        /// Marks the area that Insert numbers "0"; it is set only at construction, load or copy,
        /// and the naming properties treat such an area as the Lager itself.
        /// </summary>
        private bool isDefault;
        
        /// <summary>
        /// True after Insert or kopieren until Save succeeds; Reject uses it to decide whether the
        /// area must be deleted again.
        /// </summary>
        private bool isnew = false;
        
        public LagerPlatz DefaultLagerPlatz
        {
            get { return defaultLagerPlatz;
            }
            set { defaultLagerPlatz = value;
            }
        }

        #region Properties
        public Lager Lager
        {
            get { return lager; }
        }

        public decimal Tragkraft;
        

        public List<LagerPlatz> Lagerplätze
        {
            get
            {
                // Loaded lazily; Delete resets the field to null after a rollback so the next
                // access reads the database again.
                if (lagerPlätze == null)
                    lagerPlätze = LagerPlatz.Laden(this);

                return lagerPlätze;
            }
        }

        /// <summary>
        /// 0 means no area leader: Load maps a NULL column to 0, and Save passes the value through
        /// DbConnection.NullsafeInt.
        /// </summary>
        public int BereichsleiterID = 0;

        public bool IsDefault
        {
            get
            {
                return isDefault;
            }
        }

        [ZephirNonSerialisable]
        public bool IsNew
        {
            get
            {
                return isnew;
            }
        }

        public bool IstVirtuell
        {
            get
            {
                // Only the Lieferantenbeistelllager type counts as virtual; every other type,
                // including the other Hilfslager types, does not.
                return lagerTyp == LagerTyp.Lieferantenbeistelllager;
            }
        }


        private int lagerBereichID;
        public int ID
        {
            get
            {
                return lagerBereichID;
            }
        }


        public string Bemerkung;

        public string Bezeichnung
        {
            get
            {
                // A default area has no description of its own. For a Hilfslager Lager the stored
                // text goes through Sprachtools.TranslateVar before it is returned; otherwise it
                // is returned unchanged.
                if (!isDefault)
                    if (!Lager.IstHilfslagerOrt)
                        return bezeichnung;
                    else
                        return Sprachtools.TranslateVar(bezeichnung);
                else
                    return "";
            }
            // Assignments to a default area are replaced by an empty string, so it never stores a
            // description.
            set { bezeichnung = (isDefault ? "" : value); }
        }
        public string FullName
        {
            get
            {
                // Example: a Lager named "Halle" with an area "Regal" gives "Halle" + Separator +
                // "Regal", while its default area gives just "Halle". GetLagerBereichFN splits
                // names built this way.
                if (!isDefault)
                    return Lager.Bezeichnung + Lager.Separator + Bezeichnung;
                else
                    return Lager.Bezeichnung;
            }
        }


        private string nummer;
        public string FullNumber
        {
            get
            {
                // Example: Lager number "3" and area number "2" give "3" + Separator + "2"; for
                // the default area only "3" is returned and its own "0" is hidden.
                string res = Lager.Nummer;
                if (!isDefault) res += Lager.Separator + Nummer;
                return res;
            }
        }

        public string Nummer
        {
            get
            {
                return nummer;
            }
            set
            {
                nummer = value;
            }
        }

        #endregion

        #region Konstruktoren
        internal LagerBereich(Lager Lager)
            : this(Lager, false)
        {
        }

        /// <summary>
        /// The Lager must already have its ID and connection, because Insert writes the row at
        /// once. The type set here reaches the database only on a later Save, since Insert writes
        /// just LagerOrtID, bDefault and aNummer.
        /// </summary>
        internal LagerBereich(Lager Lager, bool IsDefault)
        {
            user = Lager.User;
            lager = Lager;
            isDefault = IsDefault;
            dbConn = lager.dbConn;
            LagerTyp = LagerTyp.Normal;
            Insert();
        }

        internal LagerBereich(Lager Lager, int LagerBereichID)
        {
            // Lager may be null: the current connection is used then, and Load creates the Lager
            // from the row's LagerOrtID.
            dbConn = (Lager == null ? DbConnection.Current : Lager.dbConn);
            lager = Lager;
            lagerBereichID = LagerBereichID;
            Load();

            // Load has already added the area to its Lager's list; this call registers it with
            // LagerManager under the loaded ID.
            AddToManager(lagerBereichID);
        }


        #endregion

        #region Private Methoden
        /// <summary>
        /// Called only once the ID is known, after a load or after the insert has been committed.
        /// </summary>
        private void AddToManager(int ID)
        {
            lagerBereichID = ID;
            LagerManager.AddLagerBereich(this);
        }            

        public bool CheckNummer(string Nummer)
        {
            // True when another area of the same Lager already uses this number. The own ID is
            // excluded, so keeping the current number is not reported as a clash.
            return dbConn.getScalar(string.Format(@"SELECT LagerbereichID FROM lagerbereich WHERE LagerbereichID<>{0} AND LagerOrtID={1} AND aNummer={2}", lagerBereichID, lager.ID, DbTools.ValueToDBValue(Nummer))) != null;
        }

        public void Delete()
        {
            try
            {
                // Any area whose type is not Normal is refused before a transaction is started.
                if (IstHilfslager(this))
                    throw new ZephirIllegalOperationException(Sprachtools.Translate("Die Hilfslagerbereiche/-orte dürfen nicht gelöscht werden."));

                dbConn.BeginTransaction_OBSOLETE();
                try
                {
                // Always deletes the first bin, so the loop ends only because each Delete shrinks
                // Lagerplätze.
                while (Lagerplätze.Count > 0)
                    Lagerplätze[0].Delete();

                dbConn.nonquery("DELETE FROM lagerbereich WHERE LagerBereichID=" + lagerBereichID);
                dbConn.Commit_OBSOLETE();
                }
                catch (Exception)
                {
                    dbConn.Rollback_OBSOLETE();
                    lagerPlätze = null;
                    throw;
                }
                // The area leaves its Lager's list only after the commit has succeeded.
                lager.LagerBereiche.Remove(this);
            }
            catch (ZephirConstraintException ex)
            {
                // A constraint violation means the row is still referenced; it is reported and
                // then replaced by a message saying the area still holds objects.
                VerweisManager.SendException(ex, null, null, null, null, null, false, MessageOutput.InException);
                throw new ApplicationException(Sprachtools.Translate("Der Lagerbereich kann nicht gelöscht werden, da er noch Objekte beinhaltet!"));
            }
        }

        private void Insert()
        {
            isnew = true;
            lager.LagerBereiche.Add(this);

            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                if (isDefault)
                    nummer = "0";
                else
                    nummer = dbConn.gettext("SELECT IFNULL(MAX(CAST(aNummer AS SIGNED)),0)+1 FROM lagerbereich WHERE LagerOrtID=" + lager.LagerID);

                lagerBereichID = dbConn.InsertValues_ID("lagerbereich", 
                    new Parameter("LagerOrtID", lager.LagerID),
                    new Parameter("bDefault", isDefault),
                    new Parameter("aNummer", nummer)
                    );
                
                // Every inserted area gets its own default bin, saved in the same transaction as
                // the area row.
                defaultLagerPlatz = new LagerPlatz(this, true);
                defaultLagerPlatz.Save();

                dbConn.Commit_OBSOLETE();
                // Registration happens only after the commit, so a failed insert is never
                // registered with LagerManager.
                AddToManager(lagerBereichID);
            }
            catch (Exception)
            {
                dbConn.Rollback_OBSOLETE();
                throw;
            }
        }

        public List<LagerPlatz> LagerplätzeFürArtikel(Variante Artikel)
        {
            List<LagerPlatz> erg = new List<LagerPlatz>();

            // Reads the field and not the property, so the bin list must already be loaded (as
            // Load does). Bins with no article or with the given variant qualify when they have a
            // description, and a default bin among them becomes defaultLagerPlatz.
            foreach (LagerPlatz lp in lagerPlätze)
                if ((lp.Artikel == null || lp.Artikel.VariantenID == Artikel.VariantenID)
                    && !string.IsNullOrEmpty(lp.Bezeichnung))
                {
                    erg.Add(lp);
                    if (lp.IsDefault)
                        defaultLagerPlatz = lp;
                }

            return erg;
        }

        private void Load()
        {
            try
            {
                int OrtID;

                using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT * FROM lagerbereich WHERE LagerBereichID=" + lagerBereichID))
                {
                    if (!dr.Read()) throw new ApplicationException(Sprachtools.Translate("Der angegebene Lagerbereich wurde nicht gefunden"));
                    bezeichnung = dr.GetString("aBez");
                    Bemerkung = dr.GetString("aBemerkung");
                    nummer = dr.GetString("aNummer");
                    OrtID = dr.GetInt32("LagerOrtID");
                    BereichsleiterID = dr.GetNullsafeInt("BereichsleiterID", 0);
                    Höhe = new WertEinheit(dr.GetDecimal("fphoehe"), EinheitenTabelle.GetEinheitByID(dr.GetNullsafeInt("hoeheWE", 0)));
                    Länge = new WertEinheit(dr.GetDecimal("fplaenge"), EinheitenTabelle.GetEinheitByID(dr.GetNullsafeInt("laengeWE", 0)));
                    Breite = new WertEinheit(dr.GetDecimal("fpbreite"), EinheitenTabelle.GetEinheitByID(dr.GetNullsafeInt("breiteWE", 0)));
                    Tragkraft = dr.GetDecimal("tragkraft");
                    isDefault = dr.GetBoolean("bDefault");
                    lagerTyp = LagerTyp.GetByID(dr.GetInt32("eTyp"));
                    BereichSperre = dr.GetBoolean("bBereichSperre");
                    Archiviert = dr.GetBoolean("bArchiv");
                }

                // A Lager is created only when none was passed in, and this area is handed to it.
                if (Lager == null) lager = new Lager(OrtID, this);
                Lager.LagerBereiche.Add(this);
                lagerPlätze = LagerPlatz.Laden(this);
            }
            catch (Exception)
            {
                // Every failure, including a missing row, surfaces as the same generic message;
                // the original exception is not kept.
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden des Lagerbereichs"));
            }
        }

		public void Reject()
		{
			// Areas that have already been saved are left untouched.
			if(isnew) Delete();
		}

        public void Save()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                try
                {
                    // Bins are saved before the area row in the same transaction, so a failing bin
                    // rolls back the whole save.
                    foreach (LagerPlatz lp in Lagerplätze) lp.Save();
                }
                catch (ZephirDuplicateEntryException dupErr)
                {
                    // A duplicate bin number is rethrown with a clearer message, keeping the
                    // original as the inner exception; the outer catch still rolls back.
                    throw new ZephirDuplicateEntryException("Die Lagerplatznummer ist schon vergeben\r(" + dupErr.Message + ")", dupErr);
                }
                dbConn.UpdateValues("lagerBereich", "LagerbereichID=" + lagerBereichID,
                    new Parameter("aNummer", Nummer), 
                    new Parameter("aBez", bezeichnung),
                    new Parameter("aBemerkung", (Bemerkung == null ? "" : Bemerkung)),                    
                    new Parameter("BereichsleiterID", DbConnection.NullsafeInt(BereichsleiterID)),

                    new WertParameter("fpLaenge", Länge),
                    new WertParameter("fpBreite", Breite),
                    new WertParameter("fpHoehe", Höhe),
                    new EinheitParameter("LaengeWE", Länge),
                    new EinheitParameter("BreiteWE", Breite),
                    new EinheitParameter("HoeheWE", Höhe),


                    new Parameter("tragkraft", Tragkraft),
                    new Parameter("eTyp", lagerTyp),
                    new Parameter("bBereichsperre", BereichSperre),
                    new Parameter("bArchiv", Archiviert)
                    );
                // Cleared before the commit, so after a successful Save, Reject no longer deletes
                // the area.
                isnew = false;
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception)
            {
                dbConn.Rollback_OBSOLETE();
                throw;
            }
        }
        #endregion

        #region Publische Methoden
        public override string ToString()
        {
            return FullName;
        }


        public static LagerBereich GetLagerBereich(User User, string Lagernummer, string Bereichsnummer)
        {
            try
            {
                int LageBereichID;
                // An empty area number selects the default area of the Lager with that number. If
                // no row is found or int.Parse fails, the outer catch turns it into "Lager not
                // found".
                if (Bereichsnummer == "")
                    LageBereichID = int.Parse(User.Datenbankverbindung.gettext("SELECT lb.LagerBereichID FROM lagerort lo,lagerbereich lb WHERE lo.aNummer='" + DbTools.Escape(Lagernummer) + "' AND lo.LagerOrtID=lb.LagerOrtID AND lb.bDefault=1"));
                else
                    LageBereichID = int.Parse(User.Datenbankverbindung.gettext("SELECT lb.LagerBereichID FROM lagerort lo,lagerbereich lb WHERE lo.aNummer='" + DbTools.Escape(Lagernummer) + "' AND lo.LagerOrtID=lb.LagerOrtID AND lb.aNummer='" + DbTools.Escape(Bereichsnummer) + "'"));
                // The instance comes from LagerManager, not from a new load.
                return LagerManager.GetLagerBereich(LageBereichID);
            }
            catch(Exception)
            {
                throw new ApplicationException(Sprachtools.Translate("Das Lager konnte nicht gefunden werden"));
            }
        }

        public static LagerBereich GetLagerBereichFN(User User, string Fullname)
        {
            try
            {
                // The reverse of FullName. Example: "Halle • Regal" splits into "Halle " and "
                // Regal", which are trimmed and matched against lagerort.aBez and
                // lagerbereich.aBez; "Halle" alone selects that Lager's default area.
                string[] parts = Fullname.Split(new char[] { '•' }, StringSplitOptions.RemoveEmptyEntries); //der separator ist kein normaler ' - ' dash sondern " • "
                object LageBereichID;

                if (parts.Length < 2 || parts[1].Trim().Equals(""))
                    LageBereichID = User.Datenbankverbindung.getScalar("SELECT lb.LagerBereichID FROM lagerort lo JOIN lagerbereich lb" +
                                                     " ON lo.LagerOrtID=lb.LagerOrtID AND lb.bDefault=1 WHERE lo.aBez='" + DbTools.Escape(parts[0].Trim()) + "'");
                else
                    LageBereichID = User.Datenbankverbindung.getScalar("SELECT lb.LagerBereichID FROM lagerort lo JOIN" +
                                                    " lagerbereich lb ON lo.LagerOrtID=lb.LagerOrtID WHERE lo.aBez='" + DbTools.Escape(parts[0].Trim()) + "' AND lb.aBez='" + DbTools.Escape(parts[1].Trim()) + "'");

                return LagerManager.GetLagerBereich(Convert.ToInt32(LageBereichID));
            }
            catch (Exception)
            {
                // Unlike GetLagerBereich, any failure here returns null instead of throwing.
                return null;
            }
        }

        public static bool IstHilfslager(LagerBereich Lagerbereich)
        {
            // Every type other than Normal counts as a Hilfslager; null gives false.
            return Lagerbereich != null && Lagerbereich.LagerTyp != LagerTyp.Normal;
        }
        
        public static bool IstVerwendbaresHilfslager(LagerBereich Lagerbereich)
        {
            // Only the two Beistelllager types count as usable; null gives false.
            return Lagerbereich != null && (Lagerbereich.LagerTyp == LagerTyp.Kundenbeistelllager || Lagerbereich.LagerTyp == LagerTyp.Lieferantenbeistelllager);
        }

        public static LagerBereich kopieren(LagerBereich Alterbereich, Lager Lagerneu, bool Lagerkopieren)
        {
            LagerBereich NeuerLagerbereich = new LagerBereich();
            // Uses the current connection, not the connection of the target Lager.
            NeuerLagerbereich.dbConn = DbConnection.Current;

            try
            {
                NeuerLagerbereich.dbConn.BeginTransaction_OBSOLETE();
                NeuerLagerbereich.lager = Lagerneu;
                NeuerLagerbereich.isDefault = Alterbereich.isDefault;
                
                // When a whole Lager is copied, the old number is kept; otherwise the next free
                // number in the target Lager is computed as in Insert.
                if (Lagerkopieren)
                    NeuerLagerbereich.nummer = Alterbereich.nummer;
                else
                    NeuerLagerbereich.Nummer = NeuerLagerbereich.dbConn.gettext("SELECT IFNULL(MAX(CAST(aNummer AS SIGNED)),0)+1 FROM lagerbereich WHERE LagerOrtID=" + Lagerneu.LagerID);
                
                NeuerLagerbereich.bezeichnung = Alterbereich.bezeichnung;
                NeuerLagerbereich.Bemerkung = Alterbereich.Bemerkung;
                NeuerLagerbereich.BereichsleiterID = Alterbereich.BereichsleiterID;

                NeuerLagerbereich.Länge = Alterbereich.Länge;
                NeuerLagerbereich.Breite = Alterbereich.Breite;
                NeuerLagerbereich.Höhe = Alterbereich.Höhe;

                NeuerLagerbereich.Tragkraft = Alterbereich.Tragkraft;
                NeuerLagerbereich.lagerTyp = Alterbereich.lagerTyp;
                NeuerLagerbereich.BereichSperre = Alterbereich.BereichSperre;
                NeuerLagerbereich.Archiviert = Alterbereich.Archiviert;

                // Unlike Insert, all columns are written in one statement and no default bin is
                // created; the bins are copied afterwards.
                NeuerLagerbereich.lagerBereichID = NeuerLagerbereich.dbConn.InsertValues_ID("lagerBereich",
                    new Parameter("LagerOrtID", Lagerneu.LagerID),
                    new Parameter("bDefault", NeuerLagerbereich.IsDefault),
                    new Parameter("aNummer", NeuerLagerbereich.Nummer),
                    new Parameter("aBez", NeuerLagerbereich.bezeichnung),
                    new Parameter("aBemerkung", NeuerLagerbereich.Bemerkung),
                    new Parameter("BereichsleiterID", DbConnection.NullsafeInt(NeuerLagerbereich.BereichsleiterID)),

                    new WertParameter("fpLaenge", NeuerLagerbereich.Länge),
                    new WertParameter("fpBreite", NeuerLagerbereich.Breite),
                    new WertParameter("fpHoehe", NeuerLagerbereich.Höhe),
                    new EinheitParameter("LaengeWE", NeuerLagerbereich.Länge),
                    new EinheitParameter("BreiteWE", NeuerLagerbereich.Breite),
                    new EinheitParameter("HoeheWE", NeuerLagerbereich.Höhe),

                    new Parameter("tragkraft", NeuerLagerbereich.Tragkraft),
                    new Parameter("eTyp", NeuerLagerbereich.lagerTyp),
                    new Parameter("bBereichsperre", NeuerLagerbereich.BereichSperre),
                    new Parameter("bArchiv", NeuerLagerbereich.Archiviert)
                    );
                NeuerLagerbereich.dbConn.Commit_OBSOLETE();
                // Marked new, so a later Reject deletes the copy unless Save has run.
                NeuerLagerbereich.isnew = true;
                LagerManager.AddLagerBereich(NeuerLagerbereich);

                foreach (LagerPlatz alterPlatz in Alterbereich.Lagerplätze)
                {
                    // Each bin is copied into the new area and added to its bin list.
                    LagerPlatz l = LagerPlatz.Kopieren(alterPlatz, Lagerneu, NeuerLagerbereich, false);
                    NeuerLagerbereich.Lagerplätze.Add(l);
                }
                return NeuerLagerbereich;
            }
            catch(Exception)
            {
                NeuerLagerbereich.dbConn.Rollback_OBSOLETE();
                throw;
            }
        }

        public static LagerBereich LadeOderErstelleLagerbereich(User User, Lager Lager, string Bezeichung)
        {
            LagerBereich erg = new LagerBereich();
            // The lookup uses the user's connection, while any new area uses the Lager's
            // connection.
            DbConnection dbc = User.Datenbankverbindung;
            erg.user = Lager.User;
            erg.isDefault = false;
            erg.dbConn = Lager.dbConn;
            erg.LagerTyp = LagerTyp.Normal;
            // The area is matched by exact description within this Lager only.
            using( IDataReaderEx dr = dbc.getResultReaderEx("SELECT * FROM lagerbereich WHERE aBez='" + DbTools.Escape(Bezeichung) + "' AND LagerOrtID =" + Lager.ID))
	    {
            	// An existing row is loaded through the ID constructor. Otherwise the insert
            	// constructor creates the area, the description is set and Save persists it. The
            	// object prepared above is replaced in both cases.
            	if (dr.Read())
                	erg = new LagerBereich(Lager, dr.GetInt32("LagerBereichID"));
            	else
            	{
                	erg = new LagerBereich(Lager, false);
                	erg.bezeichnung = Bezeichung;
                	erg.Save();
            		}
	    }
	   return erg;
        }
        #endregion
   }
}
