/*
 * Supplies shared, cached purchase-factor records that describe how a purchase quantity in a
 * purchase unit converts to stock quantity. Instances are obtained only through the static
 * GetEinkaufsFaktor overloads. These look first in two in-memory caches, one keyed by database ID
 * and one by a value string, then query the einkauffaktor table, and insert a new row when no
 * matching one exists. Equality and hashing compare values rather than IDs, and Reset empties the
 * caches when the unit data or the database changes.
 */
using DatabaseLibrary;
using System;
using System.Collections.Generic;
using WindowsControlLibrary.SpecialControls.Einheiten;
using static WindowsControlLibrary.SpecialControls.Einheiten.WaWiEinheit;

namespace WaWi.Artikel.Artikelstamm
{
    public class EinkaufsFaktor
    {
        /// <summary>
        /// Created lazily on first access through the static properties below, so the first access
        /// can insert a database row.
        /// </summary>
        private static EinkaufsFaktor emptyEKF = null;
        private static EinkaufsFaktor stdEKF = null;

        /// <summary>
        /// Cache by database ID; several IDs may hold instances with identical values.
        /// </summary>
        private static Dictionary<int, EinkaufsFaktor> dictID = new Dictionary<int, EinkaufsFaktor>(100);
        /// <summary>
        /// Cache by value string from GetString4HashCode; only the first instance seen for a given
        /// value combination is kept.
        /// </summary>
        private static Dictionary<string, EinkaufsFaktor> dictHash = new Dictionary<string, EinkaufsFaktor>(100);

        private Einheit einheit;
        private bool reziprok;
        private decimal ekMenge;
        private decimal faktorEkZuLager;
        private int einheitID, id;
        /// <summary>
        /// Number of decimal places the factor is rounded to before lookup and insert.
        /// </summary>
        public readonly static int EkZuLager_NKS = 8;
        private string hashCode;

        private EinkaufsFaktor()
        { }

        public Einheit EkEinheit
        {
            get { return einheit; }
        }

        /// <summary>
        /// Rückgabe, ob der Faktor umgekehrt genutzt werden soll! (Anzeige Rohzoll-Ware!)
        /// </summary>
        public bool bFaktorLagerZuEk
        {
            get { return reziprok; }
        }

        public decimal EKMenge
        {
            get { return ekMenge; }
        }

        public decimal FaktorEkZuLagerZurAnzeige
        {
            get { return faktorEkZuLager; }
        }

        /// <summary>
        /// Rückgabe, sodass dieser KK zur Berechnung genutzt werden kann!
        /// </summary>
        public decimal FaktorEkZuLagerZurBerechnung
        {
            // With the reverse flag set, a stored factor of 4 yields 0.25, so callers always
            // multiply by this value.
            get { return bFaktorLagerZuEk ? 1 / faktorEkZuLager : faktorEkZuLager; }
        }

        public int EkEinheitID
        {
            get { return einheitID; }
        }

        public int ID
        {
            get { return id; }
        }

        public static EinkaufsFaktor Leer_EinkaufsFaktor
        {
            // Throws if the empty unit's ID is not positive, because the factory rejects such IDs.
            get
            { return emptyEKF == null ? emptyEKF = GetEinkaufsFaktor(1m, 1m, LeereEinheit.Einheit.ID, false) : emptyEKF; }
        }

        public static EinkaufsFaktor StandardEinkaufsFaktor
        {
            get
            { return stdEKF == null ? stdEKF = GetEinkaufsFaktor(1m, 1m, StandardEinheit.Einheit.ID, false) : stdEKF; }
        }

        public static int Leer_EinkaufsFaktorID
        {
            get
            { return Leer_EinkaufsFaktor.id; }
        }

        public static int StandardEinkaufsFaktorID
        {
            get
            { return StandardEinkaufsFaktor.id; }
        }

        public override bool Equals(object Obj)
        {
            return base.Equals(Obj);
        }

        public static bool operator ==(EinkaufsFaktor A, EinkaufsFaktor B)
        {
            // The casts to object stop these null checks from calling this operator again.
            if (((object)B) == null) return (((object)A) == null);
            if (((object)A) == null) return false;
            // The ID is not compared, so two instances loaded from different rows with the same
            // values count as equal.
            return (
                   A.ekMenge == B.ekMenge &&
                   A.reziprok == B.reziprok &&
                   A.einheitID == B.einheitID &&
                   A.faktorEkZuLager == B.faktorEkZuLager
                   );
        }

        public static bool operator !=(EinkaufsFaktor A, EinkaufsFaktor B)
        {
            return !(A == B);
        }

        public static WaWi.Artikel.Artikelstamm.EinkaufsFaktor GetEinkaufsFaktor(int ID)
        {
            WaWi.Artikel.Artikelstamm.EinkaufsFaktor EKF;
            // A cache hit returns the shared instance without touching the database.
            if (EinkaufsFaktor.dictID.TryGetValue(ID, out EKF)) return EKF;
            DbConnection DBConnection = DbConnection.Current;
            using (DataReaderEx rea = DBConnection.getResultReaderEx("SELECT " + DBConnection.Functions.SQL_Cache.ExpressionString +
                        " * FROM einkauffaktor WHERE EKFaktorID=" + ID.ToString()))
            {
                // An unknown ID raises ArgumentException instead of returning null.
                if (!rea.Read()) throw new ArgumentException();

                EKF = new EinkaufsFaktor();
                EKF.id = ID;
                EKF.einheitID = rea.GetInt32("EkEinheitID");
                EKF.einheit = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(EKF.einheitID);
                EKF.faktorEkZuLager = rea.GetDecimal("fpFaktorEkZuVk");
                EKF.reziprok = rea.GetBoolean("bFaktorVkZuEk");
                decimal EkMenge = rea.GetDecimal("fpEKMenge");
                // A stored quantity of 0 is read as 1, and the value string is built after this
                // substitution.
                EKF.ekMenge = EkMenge == 0 ? 1 : EkMenge;
                EKF.hashCode = EKF.GetString4HashCode();

                dictID.Add(ID, EKF);
                // The ID entry is always added, but the value entry only if none exists, so the
                // first instance stays canonical for its values.
                if (!dictHash.ContainsKey(EKF.hashCode)) dictHash.Add(EKF.hashCode, EKF);
            }
            return EKF;
        }

        public static WaWi.Artikel.Artikelstamm.EinkaufsFaktor GetEinkaufsFaktor(Variante Artikel)
        {
            Basisartikel BArt = Artikel.BasisArtikel;
            // Takes the purchase values from the variant's base article and resolves them through
            // the value-based overload.
            return GetEinkaufsFaktor(BArt.EKMenge, BArt.FaktorEkZuLagerZurAnzeige, BArt.EkEinheitID, BArt.bFaktorLagerZuEk);
        }

        public static WaWi.Artikel.Artikelstamm.EinkaufsFaktor GetEinkaufsFaktor(decimal EKMenge, decimal FaktorEkZuLager,
                                                int PPSEinheitID, bool FaktorLagerZuEk)
        {
            // Every value is validated before any cache or database access, so zero or negative
            // input never reaches the table.
            if (EKMenge <= 0) throw new ArgumentException("EkMenge zu klein");
            if (FaktorEkZuLager <= 0) throw new ArgumentException("FaktorEkZuLager zu klein");
            if (PPSEinheitID <= 0) throw new ArgumentException("PPSEinheitID");

            // Rounding first lets inputs such as 0.333333333333 and 0.3333333333 share the key
            // built from 0.33333333.
            FaktorEkZuLager = Math.Round(FaktorEkZuLager, WaWi.Artikel.Artikelstamm.EinkaufsFaktor.EkZuLager_NKS);
            
            string hash = GetString4HashCode(EKMenge, FaktorEkZuLager, PPSEinheitID, FaktorLagerZuEk);
            if (dictHash.TryGetValue(hash, out WaWi.Artikel.Artikelstamm.EinkaufsFaktor EKF)) return EKF;
            
            // One parameter array serves both the lookup and the insert, in the order of the
            // placeholders in the query.
            Parameter[] InsertParas = new Parameter[4];
            InsertParas[0] = new Parameter("fpEKMenge", EKMenge);
            InsertParas[1] = new Parameter("fpFaktorEkZuVk", FaktorEkZuLager);
            InsertParas[2] = new Parameter("bFaktorVkZuEk", FaktorLagerZuEk);
            InsertParas[3] = new Parameter("EkEinheitID", PPSEinheitID);

            DbConnection DBConnection = DbConnection.Current;
            object EKF_ID = DBConnection.getScalar("SELECT " + DBConnection.Functions.SQL_Cache.ExpressionString +
                    " EKFaktorID FROM einkauffaktor WHERE fpEKMenge=? AND fpFaktorEkZuVk=? AND bFaktorVkZuEk=? AND EKEinheitID=? LIMIT 1",
                    InsertParas);

            // No matching row exists, so a new one is inserted and cached directly under its new
            // ID.
            if (EKF_ID == null)
            {
                int NewID = DBConnection.InsertValues_ID("einkauffaktor", InsertParas);
                EKF = new WaWi.Artikel.Artikelstamm.EinkaufsFaktor();
                EKF.id = NewID;
                EKF.ekMenge = EKMenge;
                EKF.faktorEkZuLager = FaktorEkZuLager;
                EKF.reziprok = FaktorLagerZuEk;
                EKF.einheitID = PPSEinheitID;
                EKF.einheit = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(PPSEinheitID);
                EKF.hashCode = hash;
                dictID.Add(NewID, EKF);                                 // direkt einfügen...
                if (!dictHash.ContainsKey(hash)) dictHash.Add(hash, EKF);
                return EKF;
            }

            return GetEinkaufsFaktor(Convert.ToInt32(EKF_ID));          // und nicht sofort hier selbst holen... sonst gibt es evtl. mehr EKFaktoren mit gleicher EKF_ID
        }

        public static WaWi.Artikel.Artikelstamm.EinkaufsFaktor GetEinkaufsFaktor_new_EkMenge(WaWi.Artikel.Artikelstamm.EinkaufsFaktor EKF, decimal EkMenge)
        {
            // If the quantity is unchanged, the factor is re-resolved by ID instead of returning
            // the passed instance.
            return EKF.ekMenge != EkMenge ? GetEinkaufsFaktor(EkMenge, EKF.faktorEkZuLager, EKF.einheitID, EKF.bFaktorLagerZuEk) : GetEinkaufsFaktor(EKF.ID);
        }

        public static WaWi.Artikel.Artikelstamm.EinkaufsFaktor GetEinkaufsFaktor_new_Einheit(WaWi.Artikel.Artikelstamm.EinkaufsFaktor EKF, int EinheitID)
        {
            // Same pattern as the quantity variant: only a different unit ID leads to a value
            // lookup.
            return EKF.einheitID != EinheitID ? GetEinkaufsFaktor(EKF.ekMenge, EKF.faktorEkZuLager, EinheitID, EKF.bFaktorLagerZuEk) : GetEinkaufsFaktor(EKF.ID);
        }

        /// <summary>
        /// Built from the same four values that == compares, so equal instances produce equal hash
        /// codes.
        /// </summary>
        public override int GetHashCode()
        {
            return GetString4HashCode().GetHashCode();
        }

        private static int GetHashCode(EinkaufsFaktor EKF)
        {
            return EKF.GetString4HashCode().GetHashCode();
        }

        private string GetString4HashCode()
        {
            // The flag is written as '0' when true and '1' when false. This must match the static
            // overload, or cache lookups would miss.
            return ekMenge.ToString("G0") + "_" + faktorEkZuLager.ToString("G0") + "_" + (reziprok ? '0' : '1') + "_" + einheitID.ToString();
        }

        /// <summary>
        /// Builds the key from raw values before an instance exists, so the cache can be checked
        /// before any database access.
        /// </summary>
        private static string GetString4HashCode(decimal EKMenge, decimal FaktorEkZuLager, int EkEinheitID, bool BFaktorLagerZuEk)
        {
            return EKMenge.ToString("G0") + "_" + FaktorEkZuLager.ToString("G0") + "_" + (BFaktorLagerZuEk ? '0' : '1') + "_" + EkEinheitID.ToString();
        }

        /// <summary>
        /// Wird EKEinheit gelöscht oder beim MedienSync, muss der Cache zurückgesetzt werden!
        /// löscht die Tabelle NICHT!
        /// setzt auch den Datenbank-Cache zurück
        /// </summary>
        public static void Reset()
        {
            // Only the standard factor is cleared here, and it is rebuilt on its next access.
            EinkaufsFaktor.stdEKF = null;

            dictID.Clear();
            dictHash.Clear();
            // Any exception while resetting the database query cache is swallowed, so Reset
            // returns normally even if that statement fails.
            try
            {
                DbConnection DBConnection = DbConnection.Current;
                DBConnection.EnableExceptions();
                DBConnection.nonquery("RESET QUERY CACHE");
            }
            catch
            { }
        }
    }
}
