/*
 * Keeps one shared in-memory copy of the warehouse settings row, the LagerEinrichtung record with
 * key 1. The copy is created on first use and loaded from the database then, again after an edit
 * lock is granted, and on Reload. Load reads the scalar settings and resolves disposition kinds
 * and calculation schemes. It also fills the price list name and ID arrays from preisliste and
 * resolves the default storage place, with a fallback. QueryEditmode takes the row lock through
 * DataRowLocker and reloads, Save writes all values and price list names in one transaction, and
 * LeaveEditmode releases the lock.
 */
using System;
using System.Collections;
using Tools;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using WaWi.Artikel.Auswertung;
using WaWi.Artikel.Auswertung.AbcAnalyse;
using WaWi.Artikel.Auswertung.DispositionsAbcAnalyse;
using WaWi.Artikel.Kalkulation;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.ZephirEinrichtung;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Lagerverwaltung
{
    /// <summary>
    /// Deleted, IsNew and ID are fixed values, and Delete always throws, so this type describes
    /// exactly one settings row that is never new and cannot be removed.
    /// </summary>
    public class LagerEinrichtung : IDatensatz, ILockableDatensatz
    {
        /// <summary>
        /// Shared instance handed out by GetEinrichtung; it is only assigned while still null, so
        /// every later call returns this same object with whatever values it currently holds.
        /// </summary>
        static LagerEinrichtung einrichtung;

        DbConnection dbConn;

        WindowsControlLibrary.Benutzerverwaltung.User user;

        /// <summary>
        /// Public fields like this one are written directly by callers; neither they nor the
        /// property setters touch the modified flag, which only SetModified raises.
        /// </summary>
        public LagerPlatz Standardlager;
        Dispositionsart vorDisposTypA;
        Dispositionsart vorDisposTypB;
        Dispositionsart vorDisposTypC;
        DataRowLocker rowVersionInfo;
        Kalkulationsschema produktionsschema;
        Kalkulationsschema verkaufsschema;

        bool modified;
        public AuswertungsArt ArtikelUmsatzAbcAuswertungsArt;
        public BerechnungsArt ArtikelUmsatzAbcBerechnungsArt;
        decimal gemeinkostenZuschlag;
        decimal gewinnUndRisikoZuschlag;
        decimal lohnkostensatz;
        public bool InvLoeschFlag;
        public int InvLoeschJahre;
        public bool Lagerplatzprüfung;
        public decimal ArtikelUmsatzAbcUntergrenzeA;
        public decimal ArtikelUmsatzAbcUntergrenzeB;
        public bool MLFührung;
        // Vorkalkulation
        decimal vorKzahlA;
        decimal vorKzahlB1;
        decimal vorKzahlB2;
        decimal vorKzahlC;
        int defaultStücklistenPreislistenID;
        int zweitWährungID;
        public bool schemataVorhanden;

        public string[] Preislisten;

        DatabaseLibrary.JSON.ZJson[] zjsonPreislisten;

        int[] preislistenIDs;

        /// <summary>
        /// Private, so instances come only from GetEinrichtung. Without a current user the object
        /// stays unloaded: dbConn and rowVersionInfo remain null and every field keeps its default,
        /// and GetEinrichtung caches that instance too.
        /// </summary>
        LagerEinrichtung()
        {
            user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
                return;
            dbConn = user.Datenbankverbindung;
            rowVersionInfo = CreateRowVersionInfo();
            Load();
        }

        public Dispositionsart VorDisposTypA
        {
            get
            {
                return vorDisposTypA;
            }
            set
            {
                vorDisposTypA = value;
            }
        }
        public Dispositionsart VorDisposTypB
        {
            get
            {
                return vorDisposTypB;
            }
            set
            {
                vorDisposTypB = value;
            }
        }
        public Dispositionsart VorDisposTypC
        {
            get
            {
                return vorDisposTypC;
            }
            set
            {
                vorDisposTypC = value;
            }
        }

        public Kalkulationsschema Produktionsschema
        {
            get
            {
                return produktionsschema;
            }
            set
            {
                produktionsschema = value;
            }
        }

        public Kalkulationsschema Verkaufsschema
        {
            get
            {
                return verkaufsschema;
            }
            set
            {
                verkaufsschema = value;
            }
        }

        public bool Deleted
        {
            get
            {
                return false;
            }
        }
        
        public bool Editiermodus
        {
            get
            {
                return rowVersionInfo.Editiermodus;
            }
        }

        public bool IsNew
        {
            get
            {
                return false;
            }
        }

        public bool Modified
        {
            get
            {
                return modified;
            }
        }

        public decimal GemeinkostenZuschlag
        {
            get
            {
                return gemeinkostenZuschlag;
            }
            set
            {
                gemeinkostenZuschlag = value;
            }
        }

        public decimal GewinnUndRisikoZuschlag
        {
            get
            {
                return gewinnUndRisikoZuschlag;
            }
            set
            {
                gewinnUndRisikoZuschlag = value;
            }
        }

        public decimal Lohnkostensatz
        {
            get
            {
                return lohnkostensatz;
            }
            set
            {
                lohnkostensatz = value;
            }
        }

        public decimal VorKzahlA
        {
            get
            {
                return vorKzahlA;
            }
            set
            {
                vorKzahlA = value;
            }
        }

        /// <summary>
        /// Computed on each read from vorKzahlA and ZephirEinrichtung's WährungsangabenNKS, not
        /// from the vorKzahlB1 field, giving the value one smallest currency step below A. With
        /// WährungsangabenNKS = 2 and vorKzahlA = 80 the step is 1/10^2 = 0.01, so the result is
        /// 79.99.
        /// </summary>
        public decimal VorKzahlB1
        {
            get
            {
                return vorKzahlA - (decimal)(1.0 / Math.Pow(10.0, WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().WährungsangabenNKS));
            }
        }

        /// <summary>
        /// Mirror of VorKzahlB1 on the lower side: one currency step above vorKzahlC. With
        /// WährungsangabenNKS = 2 and vorKzahlC = 20, the result is 20.01. B therefore spans the
        /// gap between the C and A boundaries.
        /// </summary>
        public decimal VorKzahlB2
        {
            get
            {
                return vorKzahlC + (decimal)(1.0 / Math.Pow(10.0, WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().WährungsangabenNKS));
            }
        }

        public decimal VorKzahlC
        {
            get
            {
                return vorKzahlC;
            }
            set
            {
                vorKzahlC = value;
            }
        }

        public int DefaultStücklistenPreislistenID
        {
            get
            {
                return defaultStücklistenPreislistenID;
            }
            set
            {
                defaultStücklistenPreislistenID = value;
            }
        }

        /// <summary>
        /// The constant 1 is the key used by the locker, by the select in Load and by the update in
        /// Save.
        /// </summary>
        public int ID
        {
            get
            {
                return 1;
            }
        }

        public int ZweitWaehrungID
        {
            get
            {
                return zweitWährungID;
            }
            set
            {
                zweitWährungID = value;
            }
        }

        /// <summary>
        /// The locker is bound to table LagerEinrichtung, key column LagerEinrichtungID and the
        /// fixed ID, so edit mode covers exactly this one settings row.
        /// </summary>
        DataRowLocker CreateRowVersionInfo()
        {
            return new DataRowLocker(user, "LagerEinrichtung", "LagerEinrichtungID", ID);
        }

        /// <summary>
        /// Always throws ZephirIllegalOperationException, because the settings row cannot be
        /// removed through this class.
        /// </summary>
        public void Delete()
        {
            throw new ZephirIllegalOperationException();
        }

        public void LeaveEditmode()
        {
            rowVersionInfo.LeaveEditmode();
        }

        void Load()
        {
            int standardlagerID;
            // The key is inlined into the SQL text, so the parameter array is empty.
            using (IDataReaderEx reader = dbConn.getResultReaderEx("select * from LagerEinrichtung where LagerEinrichtungID=" + ID, 
				new Parameter[] { }))
			{
                // A missing settings row aborts loading with a translated ApplicationException;
                // since Load runs in the constructor, GetEinrichtung then throws and caches
                // nothing.
                if (!reader.Read())
                    throw new ApplicationException(Sprachtools.Translate("Der Datensatz der Einkaufeinrichtung konnte nicht gefunden werden"));

                InvLoeschJahre = reader.GetInt32("InventurLoeschen");
                InvLoeschFlag = reader.GetBoolean("bInvLoeschFlag");
                Lagerplatzprüfung = reader.GetBoolean("bLagerplatzPruefung");
                // A NULL StandardlagerID becomes 0 here and is resolved to a storage place only
                // after the reader is closed.
                standardlagerID = reader.GetNullsafeInt("StandardlagerID", 0);
                MLFührung = reader.GetBoolean("bMLFuehren");
                DefaultStücklistenPreislistenID = reader.GetInt32("DefaultStuecklistenPreislistenID");
                zweitWährungID = reader.GetInt32("ZweitWaehrungID");
                // Only two boundaries are stored: A and B1 both come from fpObergrenzeA, and B2
                // and C from fpUntergrenzeC. Save writes back only these two columns.
                vorKzahlA = reader.GetDecimal("fpObergrenzeA");
                vorKzahlB1 = reader.GetDecimal("fpObergrenzeA");
                vorKzahlB2 = reader.GetDecimal("fpUntergrenzeC");
                vorKzahlC = reader.GetDecimal("fpUntergrenzeC");
                vorDisposTypA = Dispositionsart.GetByID(reader.GetInt32("eDispositionsTypA"));
                vorDisposTypB = Dispositionsart.GetByID(reader.GetInt32("eDispositionsTypB"));
                vorDisposTypC = Dispositionsart.GetByID(reader.GetInt32("eDispositionsTypC"));
                ArtikelUmsatzAbcUntergrenzeA = reader.GetDecimal("ArtikelUmsatzAbcUntergrenzeA");
                ArtikelUmsatzAbcUntergrenzeB = reader.GetDecimal("ArtikelUmsatzAbcUntergrenzeB");
                // The stored integers are cast straight to the enums, so a value with no named
                // member is kept as a plain numeric enum value.
                ArtikelUmsatzAbcAuswertungsArt = (AuswertungsArt)reader.GetInt32("ArtikelUmsatzAbcAuswertungsArt");
                ArtikelUmsatzAbcBerechnungsArt = (BerechnungsArt)reader.GetInt32("ArtikelUmsatzAbcBerechnungsArt");
                GemeinkostenZuschlag = reader.GetDecimal("fpGemeinkostenZuschlag");
                GewinnUndRisikoZuschlag = reader.GetDecimal("fpGewinnUndRisikoZuschlag");
                lohnkostensatz = reader.GetNullsafeDecimal("fpLohnkostensatz");

                dbConn.EnableExceptions();
                // If resolving either scheme throws, schemataVorhanden becomes false and both
                // schemes are null. Save then uses the branch that omits the scheme columns and
                // ZweitWaehrungID, so their stored values are left as they are.
                try
                {
                    this.schemataVorhanden = true;
                    KalkulationsschemenCollection k = new KalkulationsschemenCollection();
                    verkaufsschema = k.GetByID(reader.GetNullsafeInt("KalkulationsschemaVerkauf", 0));
                    produktionsschema = k.GetByID(reader.GetNullsafeInt("KalkulationsschemaProduktion", 0));
                }
                catch
                {
                    this.schemataVorhanden = false;
                    verkaufsschema = null;
                    produktionsschema = null;
                }
            }
            // Each price list name is wrapped in a ZJson built with the current user's IsoCode,
            // and Preislisten holds the text GetString returns. The wrappers are kept so Save can
            // put edited text back with SetString and store the resulting JSON.
            IsoCode preislisteCode = User.Current.IsoCode;
            // Names and IDs come from two queries with the same ORDER BY PreislisteID, so index i
            // in Preislisten, zjsonPreislisten and preislistenIDs refers to the same row. All
            // three arrays are sized from the name query's count.
            IList pl = dbConn.getSingleColumn_Raw("SELECT aBez FROM preisliste ORDER BY PreislisteID");
            IList plIDs = dbConn.getSingleColumn_Raw("SELECT PreislisteID FROM preisliste ORDER BY PreislisteID");
            Preislisten = new string[pl.Count];
            zjsonPreislisten = new DatabaseLibrary.JSON.ZJson[pl.Count];
            preislistenIDs = new int[pl.Count];
            for (int i = 0; i < Preislisten.Length; i++)
            {
                preislistenIDs[i] = Convert.ToInt32(plIDs[i]);
                zjsonPreislisten[i] = new DatabaseLibrary.JSON.ZJson(preislisteCode, pl[i].ToString());
                Preislisten[i] = zjsonPreislisten[i].GetString();
            }
            // If GetLagerPlatz throws, for example for ID 0 or a vanished place, the default place
            // is taken from GetStandardLagerDefaultPlatz_DB. Reading the two lock flags also
            // throws when the lookup returned null, which leads to the same fallback.
            try
            {
                Standardlager = LagerManager.GetLagerPlatz(standardlagerID);
                bool gesperrt = Standardlager.LagerBereichSperre || Standardlager.LagerSperre;
            }
            catch
            {
                Standardlager = LagerManager.GetStandardLagerDefaultPlatz_DB();
            }

        }

        /// <summary>
        /// Returns true only when the locker grants edit mode. The settings are then reloaded, so
        /// edits start from the database state and any unsaved in-memory changes are replaced.
        /// Returns false when the locker declines without throwing.
        /// </summary>
        public bool QueryEditmode()
        {
            try
            {
                if (rowVersionInfo.QueryEditmode())
				{
                    Load();
                    return true;
                }
                return false;
            }
            catch (EditmodeFailedException ex)
            {
                // A lock held elsewhere becomes an ApplicationException whose translated text
                // names the holder by full name.
                throw new ApplicationException(Sprachtools.Translate("Die Einrichtung kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird", ex.User.VollName));
            }
        }

        /// <summary>
        /// Only clears the flag; edited values stay in the fields until Reload or a granted
        /// QueryEditmode reloads them.
        /// </summary>
        public void Discard()
        {
            modified = false;
        }

        public void Reload()
        {
            Load();
        }

        /// <summary>
        /// Every update below runs in one transaction. A failure anywhere, including a null
        /// Standardlager when its ID is read, rolls back all of them and leaves modified unchanged.
        /// </summary>
        public void Save()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                // The two branches differ only in the scheme columns and ZweitWaehrungID, which
                // are written only when the schemes were resolved successfully in Load.
                if (schemataVorhanden)
                {
                    dbConn.UpdateValues("LagerEinrichtung",
                                        "LagerEinrichtungID=" + ID,
                                        new Parameter("InventurLoeschen", InvLoeschJahre),
                                        new Parameter("bInvLoeschFlag", InvLoeschFlag),
                                        new Parameter("bLagerplatzPruefung", Lagerplatzprüfung),
                                        new Parameter("StandardlagerID", Standardlager.ID),
                                        new Parameter("bMLFuehren", MLFührung),
                                        new Parameter("DefaultStuecklistenPreislistenID", DefaultStücklistenPreislistenID),
                                        new Parameter("ZweitWaehrungID", zweitWährungID),
                                        new Parameter("fpObergrenzeA", vorKzahlA),
                                        new Parameter("fpUntergrenzeC", vorKzahlC),
                                        new Parameter("eDispositionsTypA", vorDisposTypA),
                                        new Parameter("eDispositionsTypB", vorDisposTypB),
                                        new Parameter("eDispositionsTypC", vorDisposTypC),
                                        new Parameter("ArtikelUmsatzAbcUntergrenzeA", ArtikelUmsatzAbcUntergrenzeA),
                                        new Parameter("ArtikelUmsatzAbcUntergrenzeB", ArtikelUmsatzAbcUntergrenzeB),
                                        new Parameter("ArtikelUmsatzAbcAuswertungsArt", ArtikelUmsatzAbcAuswertungsArt),
                                        new Parameter("ArtikelUmsatzAbcBerechnungsArt", ArtikelUmsatzAbcBerechnungsArt),
                                        new Parameter("fpGemeinkostenZuschlag", gemeinkostenZuschlag),
                                        new Parameter("fpGewinnUndRisikoZuschlag", gewinnUndRisikoZuschlag),
                                        new Parameter("KalkulationsschemaVerkauf", (verkaufsschema == null ? null : verkaufsschema.ID)),
                                        new Parameter("KalkulationsschemaProduktion", (produktionsschema == null ? null : produktionsschema.ID)),
                                        new Parameter("fpLohnkostensatz", lohnkostensatz)
                                        );
                }
                else
                {
                    dbConn.UpdateValues("LagerEinrichtung",
                                        "LagerEinrichtungID=" + ID,
                                        new Parameter("InventurLoeschen", InvLoeschJahre),
                                        new Parameter("bInvLoeschFlag", InvLoeschFlag),
                                        new Parameter("bLagerplatzPruefung", Lagerplatzprüfung),
                                        new Parameter("StandardlagerID", Standardlager.ID),
                                        new Parameter("bMLFuehren", MLFührung),
                                        new Parameter("DefaultStuecklistenPreislistenID", DefaultStücklistenPreislistenID),
                                        new Parameter("fpObergrenzeA", vorKzahlA),
                                        new Parameter("fpUntergrenzeC", vorKzahlC),
                                        new Parameter("eDispositionsTypA", vorDisposTypA),
                                        new Parameter("eDispositionsTypB", vorDisposTypB),
                                        new Parameter("eDispositionsTypC", vorDisposTypC),
                                        new Parameter("ArtikelUmsatzAbcUntergrenzeA", ArtikelUmsatzAbcUntergrenzeA),
                                        new Parameter("ArtikelUmsatzAbcUntergrenzeB", ArtikelUmsatzAbcUntergrenzeB),
                                        new Parameter("ArtikelUmsatzAbcAuswertungsArt", ArtikelUmsatzAbcAuswertungsArt),
                                        new Parameter("ArtikelUmsatzAbcBerechnungsArt", ArtikelUmsatzAbcBerechnungsArt),
                                        new Parameter("fpGemeinkostenZuschlag", gemeinkostenZuschlag),
                                        new Parameter("fpGewinnUndRisikoZuschlag", gewinnUndRisikoZuschlag),
                                        new Parameter("fpLohnkostensatz", lohnkostensatz)
                                        );
                }
                // Each row is addressed by the PreislisteID that Load read for the same array
                // index, with both queries ordered by PreislisteID.
                for (int i = 0; i < Preislisten.Length; i++)
                {
                    // The edited text goes back into the same ZJson object Load created, and its
                    // JSON property supplies the stored value for aBez.
                    zjsonPreislisten[i].SetString(Preislisten[i]);
                    dbConn.UpdateValues("preisliste",
                                        "PreislisteID=" + preislistenIDs[i],
                                        new Parameter("aBez", zjsonPreislisten[i].JSON)
                                        );
                }
                // Keeps the B fields equal to the stored boundaries, as Load sets them from the
                // same two columns.
                vorKzahlB1 = vorKzahlA;
                vorKzahlB2 = vorKzahlC;

                // Called before the commit, so if it throws, the catch also rolls back the
                // settings and price list updates.
                rowVersionInfo.Modify();
                dbConn.Commit_OBSOLETE();
                modified = false;
            }
            catch (Exception ex)
            {
                // Rolls back and passes the exception on; the caller sees the failure and the
                // object keeps its unsaved values.
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }

        /// <summary>
        /// Callers must call this themselves, since no setter in this class marks the object as
        /// changed.
        /// </summary>
        public void SetModified()
        {
            modified = true;
        }

        /// <summary>
        /// Creates and loads the instance on the first call and returns the cached one afterwards;
        /// an exception thrown in the constructor leaves the cache empty, so the next call tries
        /// again.
        /// </summary>
        public static LagerEinrichtung GetEinrichtung()
        {
            if (einrichtung == null)
            {
                einrichtung = new LagerEinrichtung();
            }
            return einrichtung;
        }
    }
}
