/*
 * Represents a supplier business partner on top of the Geschäftspartner base class, with static
 * helpers that look suppliers up in the kunden table by type, by name and by number. An optional
 * cache shared across the process is switched on and off through CacheDataFromDB_Lieferanten.
 * While it is on, GetLieferant returns the same instance for the same ID; while it is off, each
 * call builds a new object. QueryEditmode takes the row lock first and reloads the data only after
 * the lock is granted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using FiBuModul.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Geschäftspartner
{
    /// <summary>
    /// Zusammenfassung für Lieferanten_Object.
    /// </summary>
    public class Lieferant : Geschäftspartner
    {

        /// <summary>
        /// Null means caching is off. A non-null table maps a supplier ID to the Lieferant instance
        /// that GetLieferant returned for it. Because the field is static, all callers share it.
        /// </summary>
        private static System.Collections.Hashtable ht_cacheLieferanten;
        #region Konstruktoren

        /// <summary> 
        /// Erstellt ein leeres Lieferantenobject
        /// </summary>
        public Lieferant()
            : base(GeschäftspartnerTyp.Lieferant)
        {
        }

        /// <summary> 
        /// Erstellt ein bestehendes Lieferantenobject
        /// </summary>
        public Lieferant(int LieferantID)
            : base(LieferantID, GeschäftspartnerTyp.Lieferant)
        {
        }

        /// <summary> 
        /// Erstellt ein bestehendes Geschäftspartnerobject
        /// </summary>
        private Lieferant(int LieferantID, GeschäftspartnerTyp GpTyp)
            : base(LieferantID, GpTyp)
        {
        }
        #endregion

        public override GeschäftspartnerTyp Typ
        {
            get { return GeschäftspartnerTyp.Lieferant; }
        }

        public static bool CacheDataFromDB_Lieferanten
        {
            get { return ht_cacheLieferanten != null; }
            // Setting true creates an empty table only when none exists, so cached entries survive
            // repeated true. Setting false drops the table and every cached instance. Setting the
            // state it already has changes nothing.
            set
            {
                if (!value && ht_cacheLieferanten != null)
                {
                    ht_cacheLieferanten = null;
                    return;
                }
                if (value && ht_cacheLieferanten == null)
                {
                    ht_cacheLieferanten = new System.Collections.Hashtable();
                }
            }
        }

        /// <summary>
        /// Versucht das Geschäftspartnerobject in den Editmodus zu versetzen und setzt die Daten neu.
        /// </summary>
        public override bool QueryEditmode()
        {
            try
            {
                // If the lock is refused with false, the method returns false without loading.
                // After a granted lock, the data is reloaded so editing starts from the values
                // stored at that moment.
                if (rowLocker.QueryEditmode())
                {
                    Load(ID, GeschäftspartnerTyp.Lieferant);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (EditmodeFailedException E)
            {
                // The lock conflict is rethrown as an ApplicationException that names the partner
                // type and the full name of the user holding the lock.
                throw new ApplicationException(Sprachtools.Translate("Der {0} kann nicht bearbeitet werden da er bereits von {1} bearbeitet wird",
                                                geschäftspartnerTyp.Bezeichnung,
                                                E.User.VollName));
            }
        }

        /// <summary>
        /// Erstellt ein bestehendes Geschäftspartnerobject
        /// </summary>
        public static Lieferant BeistellKunde_als_Lieferant_laden(int KundenID)
        {
            // Goes through the private constructor with the Kunde type, so a customer record is
            // loaded through this class while its Typ property still reports Lieferant.
            return new Lieferant(KundenID, GeschäftspartnerTyp.Kunde);
        }

        /// <summary>
        /// Gibt die IDs aller vorhandenen Lieferanten zurück.
        /// </summary>
        public static int[] GetAlleLieferantenIDs(bool ArchivierteAusblenden)
        {
            List<int> alleLieferantenID = new List<int>();

            // Only rows with kundenid above 2, etyp 2 and a supplier type of Lieferant or Beides
            // match. With ArchivierteAusblenden true, the closing parenthesis is followed by the
            // barchiv=0 filter; otherwise only the IN list is closed. No matches give an empty
            // array.
            using (IDataReaderEx IDReader = DbConnection.Current.getResultReaderEx("SELECT DISTINCT kundenid FROM kunden WHERE kundenid>2 AND etyp=2 AND eLieferantenTyp IN (" + LieferantenTyp.Lieferant.ID + "," + LieferantenTyp.Beides.ID + (ArchivierteAusblenden ? ") AND barchiv=0" : ")")))
            {
                while (IDReader.Read())
                {
                    alleLieferantenID.Add(IDReader.GetInt32("kundenid"));
                }
            }

            return alleLieferantenID.ToArray();
        }

        public static Lieferant GetLieferant(int LieferantID)
        {
            // With caching off, every call loads a new instance and nothing is stored.
            if (ht_cacheLieferanten == null) return new Lieferant(LieferantID);
            if (ht_cacheLieferanten.ContainsKey(LieferantID))
            {
                return (Lieferant)ht_cacheLieferanten[LieferantID];
            }
            else
            {
                // On a cache miss, the new instance is added under its ID, so later calls with
                // that ID return this same object.
                Lieferant L = new Lieferant(LieferantID);
                if (ht_cacheLieferanten != null) 
                            { if (!ht_cacheLieferanten.ContainsKey(LieferantID))
                              {
                                 ht_cacheLieferanten.Add(LieferantID, L);
                              }   
                            }
                return L;
            }

        }


       
        /// <summary>
        /// Gibt die ID zu einem Lieferanten zurück
        /// </summary>
        /// <param name="Bez">Bezeichnung</param>
        /// <returns>ID</returns>
        public static int IDZuBezeichnung(string Bez)
        {
            DbConnection c = DbConnection.Current;
            try
            {
                // Null becomes an empty name, and single quotes are doubled before the name is
                // placed in the SQL literal. Only the first matching row's ID is returned, or -1
                // when there is none.
                using (IDataReaderEx DS = c.getResultReaderEx("select KundenID from Kunden where aFirm1='" + (Bez ?? string.Empty).Replace("'", "''") + "' and eTyp=" + ((int)GeschäftspartnerTyp.Lieferant).ToString()))
                {
                    if (DS.Read())
                    {
                        return DS.GetInt32("KundenID");
                    }
                    return -1;
                }
            }
            catch (Exception )
            {
                // Any failure, including one from the query, surfaces as an ApplicationException
                // that carries the looked-up name.
                throw new ApplicationException("Fehler beim ermitteln der LieferantID zu Lieferant " + Bez + " aufgetreten.");
            }
        }

        /// <summary>
        /// Lädt den Lieferanten zu einer Lieferantennummer
        /// </summary>
        /// <param name="Lieferantennummer">Lieferantennummer</param>
        /// <returns>Lieferant</returns>
        public static Lieferant LieferantLaden(int Lieferantennummer)
        {
            string lieferantid = DbConnection.Current.gettext("SELECT kundenid FROM kunden WHERE nummer=" + Lieferantennummer.ToString() + " AND etyp=" + ((int)GeschäftspartnerTyp.Lieferant).ToString());
            // A null result is treated as "no supplier with this number" and yields a Lieferant
            // built with ID -1. Otherwise the returned text is parsed as the ID.
            if (lieferantid == null)
            {
                return new Lieferant(-1);
            }
            else
            {
                return new Lieferant(int.Parse(lieferantid));
            }
        }


    }
}
