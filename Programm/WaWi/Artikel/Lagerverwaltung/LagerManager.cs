/*
 * Keeps static caches of storage sites (Lager), storage areas (LagerBereich) and storage places
 * (LagerPlatz), and answers lookups by ID, name or storage type from them. On a cache miss a
 * lookup asks the database for the owning site's ID and constructs a Lager for it, then reads the
 * dictionary again, so results depend on that constructor filling dictLagerbereiche and
 * dictLagerplätze. The default place for each LagerTyp is resolved once and kept in
 * defaultLagerplatz. Two places can be created in the database when missing. A maintenance routine
 * splits serial-numbered stock objects (LEOs) whose quantity exceeds 1 into several objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using Zdaten= DatabaseLibrary;
using DbConnection = DatabaseLibrary.DbConnection;

using Daten;
using VerweisManager = Daten.VerweisManager;


using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using Tools.Basis;
using ParamFiBu = DatabaseLibrary.Parameter;
using Daten.Basis.Dms;
using WaWi.Artikel.Lagerverwaltung;

namespace WaWi.Artikel.Lagerverwaltung
{
    /// <summary>
    /// Pairs a LagerEinzelobjekt with an integer Score; the public field leo and the read-only
    /// property LEO return the same reference.
    /// </summary>
    public class LEO_Score
    {
        public LagerEinzelobjekt leo;
        public int Score;
        public LEO_Score(LagerEinzelobjekt LEO) { leo = LEO; }
        public LagerEinzelobjekt LEO { get { return leo; } }
    }
    /// <summary>
    /// Named list type for LagerEinzelobjekt; both constructors just pass through to List&lt;T&gt;.
    /// </summary>
    public class LEOList : System.Collections.Generic.List<LagerEinzelobjekt>
    {
        public LEOList()
            : base() { }
        public LEOList(int Capacity)
            : base(Capacity) { }
    }
    /// <summary>
    /// Named list type for LEO_Score; an initial capacity only presizes the list and does not limit
    /// it.
    /// </summary>
    public class LEOList_Score : System.Collections.Generic.List<LEO_Score>
    {
        public LEOList_Score() : base() { }
        public LEOList_Score(int Capacity): base(Capacity) { }
    }
    public sealed class LagerManager
    {
        #region Methoden
        /// <summary>
        /// The private constructor blocks instantiation, so callers use the static members.
        /// </summary>
        private LagerManager() { }
        #region Add
        public static void AddLagerBereich(LagerBereich LagerBereich)
        {
            // The indexer overwrites any area already registered under the same ID instead of
            // throwing.
            dictLagerbereiche[LagerBereich.ID] = LagerBereich;
        }
        public static void AddLagerPlatz(LagerPlatz LagerPlatz)
        {
            // A place with an existing ID replaces the old entry.
            dictLagerplätze[LagerPlatz.ID] = LagerPlatz;
            string Full = LagerPlatz.FullName;
            // The name index keeps the first ID registered for a full name, so a later place with
            // the same FullName is not indexed by name.
            if (!dictLagerPlatzName.ContainsKey(Full))
                dictLagerPlatzName.Add(Full, LagerPlatz.ID);
        }
        #endregion
        /// <summary>
        /// One cached default place per LagerTyp, filled on first request by the Get...DefaultPlatz
        /// wrappers and reused afterwards.
        /// </summary>
        private static Dictionary<LagerTyp, LagerPlatz> defaultLagerplatz = new Dictionary<LagerTyp, LagerPlatz>();
        /// <summary>
        /// Reads the default place of an area of the given type from the database and returns the
        /// cached object. If the row is missing or the object cannot be loaded, the types
        /// ManuelleLagerwahl and Kundenkonsignationslager get an area and place created in site 1,
        /// followed by a recursive lookup. All other types end in ZephirRecordNotFoundException.
        /// </summary>
        public static LagerPlatz Get_LagerDefaultPlatz(LagerTyp LagerTyp)
        {
            DbConnection DB = DbConnection.Current;
            // The descending sort with LIMIT 1 picks the highest LagerplatzID when several default
            // places exist for this type.
            string Sql = "SELECT " + DB.Functions.SQL_Cache.ExpressionString + " p.LagerortID,p.LagerplatzID FROM lagerplatz p JOIN lagerbereich b USING (LagerbereichID) WHERE p.bDefault=1 AND b.eTyp=" + LagerTyp.ID.ToString() + " ORDER BY LagerplatzID DESC LIMIT 1";
            IDataReaderEx R = DB.getResultReaderEx(Sql);
            if (R.Read())
            {
                LagerPlatz P;
                //besten Lagerplatz holen
                if (dictLagerplätze.TryGetValue(R.GetInt32("LagerplatzID"), out P)) return P;
                // Building the Lager for this site is expected to register its places; the
                // following lookup only succeeds if it did.
                new Lager(R.GetInt32("LagerortID"));//Triggert das erstmalige Anlegen dieser Lagerplätze
                if (dictLagerplätze.TryGetValue(R.GetInt32("LagerplatzID"), out P)) return P;
            }
            //Anlegen
            if (LagerTyp == LagerTyp.ManuelleLagerwahl || LagerTyp == LagerTyp.Kundenkonsignationslager)
            {
                // The inserts run in an isolated transaction so the area and its place are written
                // together or rolled back together.
                using (Transaction T = Transaction.Isolate(DB))
                    try
                    {
                        // Makes database errors raise exceptions so they reach the catch block;
                        // the finally block switches this off again on every exit path.
                        DB.EnableExceptionsPermanent = true;
                        string aNummer, Nummer;
                        // Nummern der Tabellen lesen
                        aNummer = DB.gettext("SELECT MAX(aNummer+0)+1 FROM Lagerbereich WHERE lagerortid = 1");
                        Nummer = DB.gettext("SELECT MAX(Nummer+0)+1 FROM Lagerplatz WHERE lagerortid = 1");
                        // Einfuegen der Default-Lagerbereiche
                        if (LagerTyp == LagerTyp.Kundenkonsignationslager)
                        {
                            // Writes fixed IDs 200 for both the area and the place, with eTyp 5 on
                            // the area and bDefault=1 on the place, so the lookup query can find
                            // it.
                            DB.nonquery("INSERT INTO lagerbereich (aBez,LagerBereichID,LagerOrtID, aNummer, bdefault,etyp) VALUES('Kundenkonsignationslager', 200, 1, '" + (string.IsNullOrEmpty(aNummer) == true ? "6" : aNummer) + "', 0, 5)");
                            DB.nonquery("INSERT INTO lagerplatz (LagerplatzID,LagerbereichID,lagerortid,Nummer, bdefault)VALUES(200,200,1," + (string.IsNullOrEmpty(Nummer) == true ? "6" : Nummer) + ",1)");
                            // The recursive call now finds the inserted row and loads the place
                            // through the normal path.
                            return Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                        }
                        if (LagerTyp == LagerTyp.ManuelleLagerwahl)
                        {
                            // Same pattern with fixed IDs 99 and area eTyp 9.
                            DB.nonquery("INSERT INTO lagerbereich (LagerBereichID,aBez,LagerortID,aNummer,bDefault,eTyp) VALUES(99, 'Manuelle Lagerwahl', 1, '" + (string.IsNullOrEmpty(aNummer) == true ? "10" : aNummer) + "', 0, 9)");
                            DB.nonquery("INSERT INTO lagerplatz (LagerplatzID,LagerbereichID,LagerortID,Nummer,bDefault) VALUES(99, 99, 1, " + (string.IsNullOrEmpty(Nummer) == true ? "9" : Nummer) + ", 1)");
                            return Get_LagerDefaultPlatz(LagerTyp.ManuelleLagerwahl);
                        }
                    }
                    catch (System.Exception e)
                    {
                        // Reports the error, undoes the partial inserts and rethrows, so the
                        // caller still sees the failure.
                        VerweisManager.SendException(e);
                        T.Rollback();
                        throw;
                    }
                    finally { DB.EnableExceptionsPermanent = false; }
            }
            // Reached by every other type whose default place was not found.
            throw new ZephirRecordNotFoundException(Sprachtools.Translate("Der Lagerplatz konnte nicht gefunden werden!"));
        }
        /// <summary>
        /// Each cached wrapper stores its result only after Get_LagerDefaultPlatz succeeds; a
        /// thrown exception leaves the cache empty, so the next call tries again.
        /// </summary>
        public static LagerPlatz GetChaotischesLagerDefaultPlatz()
        {
            LagerPlatz LP = null;
            if (!defaultLagerplatz.TryGetValue(LagerTyp.ManuelleLagerwahl, out LP))
            {
                LP = Get_LagerDefaultPlatz(LagerTyp.ManuelleLagerwahl);
                defaultLagerplatz.Add(LagerTyp.ManuelleLagerwahl, LP);
            }
            return LP;
        }
        public static LagerPlatz GetInventurLagerDefaultPlatz()
        {
            LagerPlatz LP = null;
            if (!defaultLagerplatz.TryGetValue(LagerTyp.Inventurlager, out LP))
            {
                LP = Get_LagerDefaultPlatz(LagerTyp.Inventurlager);
                defaultLagerplatz.Add(LagerTyp.Inventurlager, LP);
            }
            return LP;
        }

        public static LagerPlatz GetKBSLagerDefaultPlatz()
        {
            LagerPlatz LP = null;
            if (!defaultLagerplatz.TryGetValue(LagerTyp.Kundenbeistelllager, out LP))
            {
                LP = Get_LagerDefaultPlatz(LagerTyp.Kundenbeistelllager);
                defaultLagerplatz.Add(LagerTyp.Kundenbeistelllager, LP);
            }
            return LP;
        }
        /// <summary>
        /// alle untergeordneten / enthaltenen Lagerplätze holen
        /// </summary>
        /// <param name="Lagerplatz">die sog. übergeordnete Lagerplatz-Instanz</param>
        /// <returns>alle darin enthaltenen Lagerplatzinstanzen</returns>
        public static List<LagerPlatz> GetAlleUntergeordneteLagerplätze(LagerPlatz Lagerplatz)
        {
            // The scope depends on the default flags. A non-default place returns only itself, a
            // default place in a non-default area returns every place of that area, and a default
            // place in a default area returns every place of the site.
            List<LagerPlatz> FL = new List<LagerPlatz>();
            string Sql = "SELECT LagerplatzID FROM Lagerplatz lp ";
            if (!Lagerplatz.IsDefault)
                Sql += "WHERE LagerplatzID=" + Lagerplatz.ID.ToString();
            else if (!Lagerplatz.LagerBereich.IsDefault)
                Sql += "WHERE LagerbereichID=" + Lagerplatz.LagerBereich.ID.ToString();
            else
                Sql += "WHERE LagerortID=" + Lagerplatz.Lager.ID.ToString();
            Sql += " ORDER BY LagerortID, LagerbereichID";
            System.Collections.IList L = DbConnection.Current.getSingleColumn_Raw(Sql);
            // Returns null, not an empty list, when the column query yields null.
            if (L == null) return null;
            foreach (object O in L)
                if (O != null && !(O is System.DBNull))
                    FL.Add(GetLagerPlatz(Convert.ToInt32(O)));
            return FL;
        }
        /// <summary>
        /// Maps "Lager + Separator + area name" to the area ID; filled only by
        /// GetLagerBereich(Lager, string).
        /// </summary>
        private static Dictionary<string, int> dictLagerBereichName = new Dictionary<string, int>(100);
        /// <summary>
        /// Maps a site name to its Lager instance; filled by GetLager.
        /// </summary>
        private static Dictionary<string, Lager> dictLagerName = new Dictionary<string, Lager>(10);
        /// <summary>
        /// The central ID-to-place cache that every place lookup reads after constructing a Lager.
        /// </summary>
        private static Dictionary<int, LagerPlatz> dictLagerplätze = new Dictionary<int, LagerPlatz>(1000);
        /// <summary>
        /// Shared name-to-ID index, written by AddLagerPlatz under FullName and by
        /// GetLagerPlatz(LagerBereich, string) under its own composed key.
        /// </summary>
        private static Dictionary<string, int> dictLagerPlatzName = new Dictionary<string, int>(1000);
        public static Lager GetLager(string Name)
        {
            Lager L = null;
            if (!dictLagerName.TryGetValue(Name, out L))
            {
                // Convert.ToInt32 turns a null scalar into 0, so an unknown name creates and
                // caches a Lager with ID 0.
                L = new Lager(Convert.ToInt32(DbConnection.Current.getScalar("SELECT LagerOrtID FROM lagerort WHERE aBez=" + DbTools.ValueToDBValue(Name))));
                dictLagerName.Add(Name, L);
            }
            return L;
        }
        private static Dictionary<int, LagerBereich> dictLagerbereiche = new Dictionary<int, LagerBereich>(100);
        public static LagerBereich GetLagerBereich(int LagerBereichID)
        {
            DbConnection DB = DbConnection.Current;
            // The site ID is queried on every call, even when the area is cached, so an area
            // deleted from the database throws here despite the cached entry.
            object OLagerortID = DB.getScalar("SELECT " + DB.Functions.SQL_Cache.ExpressionString + " LagerOrtID FROM lagerbereich WHERE LagerBereichID=" + LagerBereichID.ToString());
            if (OLagerortID == null)
                throw new ZephirRecordNotFoundException(Sprachtools.Translate("Der Lagerbereich konnte nicht gefunden werden!"));
            LagerBereich LB;
            // After a cache miss, constructing the Lager is expected to add the area; if it does
            // not, the method returns null.
            dictLagerbereiche.TryGetValue(LagerBereichID, out LB);
            if (LB == null)
            {
                new Lager(Convert.ToInt32(OLagerortID));//Triggert das erstmalige Anlegen der Lagerbereiche
                dictLagerbereiche.TryGetValue(LagerBereichID, out LB);
            }
            return LB;
        }
        public static LagerBereich GetLagerBereich(LagerTyp Typ)
        {
            DbConnection DB = DbConnection.Current;
            // Expects exactly two columns, site ID and area ID, from the row for this type; any
            // other shape throws ZephirRecordNotFoundException.
            System.Collections.IList LagerOrtID_und_LagerbereichID = DB.getSingleRow("SELECT " + DB.Functions.SQL_Cache.ExpressionString + " LagerortID,LagerbereichID FROM lagerbereich WHERE eTyp=" + Typ.ID.ToString());
            if (LagerOrtID_und_LagerbereichID == null || LagerOrtID_und_LagerbereichID.Count != 2)
                throw new ZephirRecordNotFoundException(Sprachtools.Translate("Der Lagerbereich konnte nicht gefunden werden!"));
            int iLagerOrtID = Convert.ToInt32(LagerOrtID_und_LagerbereichID[0]);
            int iLagerBereichID = Convert.ToInt32(LagerOrtID_und_LagerbereichID[1]);
            LagerBereich LB;
            dictLagerbereiche.TryGetValue(iLagerBereichID, out LB);
            if (LB == null)
            {
                new Lager(iLagerOrtID);//Triggert das erstmalige Anlegen der Lagerbereiche
                dictLagerbereiche.TryGetValue(iLagerBereichID, out LB);
            }
            return LB;
        }
        public static LagerBereich GetLagerBereich(Lager Lager, string Name)
        {
            int i;
            // Concatenating Lager with a string uses its ToString() result in the cache key.
            string key = Lager + Lager.Separator + Name;
            if (!dictLagerBereichName.TryGetValue(key, out i))
            {
                // An unknown name yields 0 through Convert.ToInt32. That 0 is cached and then
                // passed to GetLagerBereich(int), which throws because no area has ID 0.
                i = Convert.ToInt32(DbConnection.Current.getScalar("SELECT LagerbereichID FROM lagerbereich WHERE aBez=" + DbTools.ValueToDBValue(Name) + " AND LagerOrtID=" + Lager.ID.ToString()));
                dictLagerBereichName.Add(key, i);
            }
            return GetLagerBereich(i);
        }
        /// <summary>
        /// holt den Lagerbereich über den Lagerplatz, da Lagerbereich dieses Feld nicht mehr enthält!
        /// </summary>
        public static LagerBereich GetLagerBereichByLagerplatzID(int LagerPlatzID)
        {
            DbConnection DB = DbConnection.Current;
            // Returns null when the place row does not exist.
            object OLagerbereichID = DB.getScalar("SELECT " + DB.Functions.SQL_Cache.ExpressionString + " LagerbereichID FROM lagerplatz WHERE LagerplatzID=" + LagerPlatzID.ToString());
            if (OLagerbereichID == null) return null;
            LagerPlatz LP;
            dictLagerplätze.TryGetValue(LagerPlatzID, out LP);
            // A cached place answers directly from its own LagerBereich without consulting the
            // area cache.
            if (LP != null) return LP.LagerBereich;
            try
            {
                // Any failure while loading the area, including the not-found exception, becomes a
                // null result.
                return GetLagerBereich(Convert.ToInt32(OLagerbereichID));
            }
            catch
            {
                return null;
            }
        }

        public static List<LagerPlatz> GetLagerPlätze(int LagerBereichID, int VariantenID, bool NurArtikelSpezifisch, bool AutoTrennzeile)
        {
            // Lists non-default places of the area that belong to this variant first.
            string Sql =
                string.Format("SELECT LagerplatzID FROM lagerplatz lp WHERE lp.bDefault=0 AND lp.VariantenID={0} AND lp.LagerbereichID={1}", VariantenID, LagerBereichID);
            // Unless only variant-specific places are wanted, a NULL row is appended as a
            // separator, followed by the generic places (VariantenID IS NULL); "\r" only serves as
            // whitespace between the UNION parts.
            if (!NurArtikelSpezifisch)
                Sql += "\rUNION ALL SELECT NULL" +
                    "\rUNION ALL SELECT LagerplatzID FROM lagerplatz lp WHERE lp.bDefault=0 AND lp.VariantenID IS NULL AND lp.LagerbereichID=" + LagerBereichID.ToString();

            System.Collections.IList L = DbConnection.Current.getSingleColumn_Raw(Sql);
            if (L == null) return null;
            List<LagerPlatz> FL = new List<LagerPlatz>();
            foreach (object O in L)
                if (O is DBNull || O == null)
                {
                    // A null entry stands for a separator row. With AutoTrennzeile a leading
                    // separator is dropped because it is added only once the list holds a place.
                    if (!AutoTrennzeile || FL.Count > 0) FL.Add(null);
                }
                else
                    FL.Add(GetLagerPlatz(Convert.ToInt32(O)));
            if (AutoTrennzeile)
                while (FL.Count > 0 && FL[FL.Count - 1] == null) FL.RemoveAt(FL.Count - 1); ;
            return FL;
        }

        public static LagerPlatz GetLagerPlatz(int LagerplatzID)
        {
            // ID 0 means no place and returns null without touching the database.
            if (LagerplatzID == 0) return null;
            LagerPlatz LP;
            dictLagerplätze.TryGetValue(LagerplatzID, out LP);
            if (LP == null)
            {
                DbConnection DB = DbConnection.Current;
                // On a cache miss only the site ID is read; the place object itself comes from
                // constructing that Lager.
                object OLagerOrtID = DB.getScalar("SELECT " + DB.Functions.SQL_Cache.ExpressionString + " LagerOrtID FROM lagerplatz WHERE LagerPlatzID=" + LagerplatzID.ToString());
                if (OLagerOrtID == null)
                    throw new ZephirRecordNotFoundException(Sprachtools.Translate("Der Lagerplatz konnte nicht gefunden werden!"));
                new Lager(Convert.ToInt32(OLagerOrtID));//Triggert das erstmalige Anlegen der Lagerbereiche

                // Can still leave LP null if the Lager constructor did not register this place.
                dictLagerplätze.TryGetValue(LagerplatzID, out LP);
            }
            return LP;
        }
        public static LagerPlatz GetLagerPlatz(LagerBereich Lagerbereich, string Name)
        {
            int i;
            // The key is built from the site and area Bezeichnung plus the place name; it matches
            // entries added by AddLagerPlatz only when FullName produces the same string.
            string key = Lagerbereich.Lager.Bezeichnung + Lager.Separator + Lagerbereich.Bezeichnung + Lager.Separator + Name;
            if (!dictLagerPlatzName.TryGetValue(key, out i))
            {
                // An unknown name caches 0, and GetLagerPlatz then returns null for it.
                i = Convert.ToInt32(DbConnection.Current.getScalar("SELECT LagerplatzID FROM lagerplatz WHERE aBez=" + DbTools.ValueToDBValue(Name) + " AND LagerbereichID=" + Lagerbereich.ID.ToString()));
                dictLagerPlatzName.Add(key, i);
            }
            return GetLagerPlatz(i);
        }
        public static LagerPlatz GetLagerPlatzEx(int LagerplatzID)
        {
            // Behaves like GetLagerPlatz, including its zero check and its exception for unknown
            // IDs.
            if (LagerplatzID == 0) return null;
            return GetLagerPlatz(LagerplatzID);
        }
        public static LagerPlatz GetLBSLagerDefaultPlatz()
        {
            LagerPlatz LP = null;
            if (!defaultLagerplatz.TryGetValue(LagerTyp.Lieferantenbeistelllager, out LP))
            {
                LP = Get_LagerDefaultPlatz(LagerTyp.Lieferantenbeistelllager);
                defaultLagerplatz.Add(LagerTyp.Lieferantenbeistelllager, LP);
            }
            return LP;
        }

        public static LagerPlatz GetLieferantenKonsignationsLagerDefaultPlatz()
        {
            LagerPlatz LP = null;
            if (!defaultLagerplatz.TryGetValue(LagerTyp.Lieferantenkonsignationslager, out LP))
            {
                LP = Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                defaultLagerplatz.Add(LagerTyp.Lieferantenkonsignationslager, LP);
            }
            return LP;
        }
        public static LagerPlatz GetReparaturLagerDefaultPlatz()
        {
            LagerPlatz LP = null;
            if (!defaultLagerplatz.TryGetValue(LagerTyp.Reparaturlager, out LP))
            {
                LP = Get_LagerDefaultPlatz(LagerTyp.Reparaturlager);
                defaultLagerplatz.Add(LagerTyp.Reparaturlager, LP);
            }
            return LP;
        }
        public static LagerPlatz GetStandardLagerDefaultPlatz()
        {
            // A standard place configured in LagerEinrichtung takes precedence over the database
            // default.
            LagerPlatz LP = LagerEinrichtung.GetEinrichtung().Standardlager;
            if (LP == null)
                LP = GetStandardLagerDefaultPlatz_DB();
            return LP;
        }
        public static LagerPlatz GetStandardLagerDefaultPlatz_DB()
        {
            LagerPlatz LP = null;
            if (!defaultLagerplatz.TryGetValue(LagerTyp.Normal, out LP))
            {
                // Looks for the default place of the default area of area type 0 within a site of
                // type 1.
                object OLagerplatzID = DbConnection.Current.getScalar("SELECT p.LagerplatzID FROM lagerplatz p JOIN lagerbereich b ON p.LagerbereichID=b.LagerbereichID JOIN lagerort o ON p.LagerortID=o.LagerortID WHERE o.eTyp=1 AND b.eTyp=0 AND b.bDefault=1 AND p.bDefault=1 LIMIT 1");
                // Without a match the fixed ID 5 is used; GetLagerPlatz throws if that place does
                // not exist either.
                LP = GetLagerPlatz(OLagerplatzID == null ? 5 : Convert.ToInt32(OLagerplatzID));
                defaultLagerplatz.Add(LagerTyp.Normal, LP);
            }
            return LP;
        }
        public static LagerPlatz GetWarenausgangsLagerDefaultPlatz()
        {
            LagerPlatz LP = null;
            if (!defaultLagerplatz.TryGetValue(LagerTyp.Warenausgangslager, out LP))
            {
                LP = Get_LagerDefaultPlatz(LagerTyp.Warenausgangslager);
                defaultLagerplatz.Add(LagerTyp.Warenausgangslager, LP);
            }
            return LP;
        }
        public static LagerPlatz GetWareneingangsLagerDefaultPlatz()
        {
            LagerPlatz LP = null;
            if (!defaultLagerplatz.TryGetValue(LagerTyp.Wareneingangslager, out LP))
            {
                LP = Get_LagerDefaultPlatz(LagerTyp.Wareneingangslager);
                defaultLagerplatz.Add(LagerTyp.Wareneingangslager, LP);
            }
            return LP;
        }
        /// <summary>
        /// Aufaddieren von LEOs mit Menge > 1 und Seriennummer aufspalten
        /// </summary>
        public static int KorrigiereLEOs_mit_SN()
        {
            DbConnection db = WindowsControlLibrary.Benutzerverwaltung.User.Current.Datenbankverbindung;

            // Prüfung ob schon TA offen
            if (db.TransactionLevel > 0) return -1;
            DatabaseLibrary.ZephirDataTable dt = new DatabaseLibrary.ZephirDataTable(db,
                "SELECT * FROM lagereinzelobjekte WHERE ABS(fpMenge)>1 AND TRIM(aSeriennummer)<>''");
            int i = 0;
            decimal d;
            int c, g, lid, mk;
            #region KorrigiereLEOs_mit_SN
            dt.First();
            while (!dt.EOF)
            {
                IDbTransaction tr = null;
                try
                {
                    // Each row runs in its own transaction, so a failing row is rolled back alone
                    // and the loop continues with the next one.
                    tr = db.BeginTransaction_OBSOLETE();
                    #region bestehendes LEO ändern
                    lid = dt.GetInt32("LagerObjektID");
                    d = dt.GetDecimal("fpMenge");
                    // mk keeps the sign so that negative quantities are split into -1 pieces.
                    mk = Math.Sign(d);
                    d = Math.Abs(d);
                    c = Convert.ToInt32(Math.Truncate(d));
                    // c is how many one-unit objects to split off. For 3 it becomes 2, leaving the
                    // original at 1. For 2.5 it stays 2, leaving the original at 0.5. For -3 it
                    // becomes 2 pieces of -1, leaving the original at -3 - 2 × -1 = -1.
                    if (Convert.ToDecimal(c) == d) c--;
                    g = 0;
                    LagerEinzelobjekt leo = new LagerEinzelobjekt(lid);
                    for (int l = 0; l < c; l++)
                    {
                        // Builds a new object from the original LEO with quantity ±1 and saves it
                        // before the original is reduced.
                        new LagerEinzelobjekt(leo) { Menge = mk }.Save();
                        g++;
                    }
                    leo.Menge -= c * mk;
                    leo.Save();
                    #endregion
                    tr.Commit();
                    // g is added only after the commit, so rows that were rolled back do not count
                    // toward the result.
                    i += g;
                }
                catch
                {
                    if (tr != null) tr.Rollback();
                }
                dt.Next();
            }
            // Writes a maintenance log entry only when something was split, with singular or
            // plural wording.
            if (i > 0)
                if (i == 1)
                    DBWartung.Log(WartungTyp.Initialisierung, "Splittung von 1 LEO mit S/N und ABS(Menge)>1", true);
                else
                    DBWartung.Log(WartungTyp.Initialisierung, "Splittung von " + i.ToString() + " LEOs mit S/N und ABS(Menge)>1", true);
            #endregion
            return i;
        }
        /// <summary>
        /// Prüft, ob noch LEOs mit S/N und ABS(Menge)>1
        /// </summary>
        public static bool Prüfe_Korrektur_LEOs_mit_SN()
        {
            // Uses the same condition as KorrigiereLEOs_mit_SN, so it returns true exactly while
            // that routine still has rows to split; a null result counts as false.
            object N = DbConnection.Current.getScalar("SELECT COUNT(*) FROM lagereinzelobjekte WHERE ABS(fpMenge)>1 AND TRIM(aSeriennummer)<>''");
            if (N == null) return false;
            return Convert.ToInt32(N) > 0;
        }
        #region Remove
        private bool RemoveLagerBereich(LagerBereich LagerBereich)
        {
            // Returns false for null; otherwise reports whether the ID was present in the cache.
            if (LagerBereich == null) return false;
            return dictLagerbereiche.Remove(LagerBereich.ID);
        }
        private bool RemoveLagerPlatz(LagerPlatz LagerPlatz)
        {
            if (LagerPlatz == null) return false;
            return dictLagerplätze.Remove(LagerPlatz.ID);
        }
        #endregion
        #endregion
    }
}
