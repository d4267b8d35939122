/*
 * Holds one row of kundenkonditionen. Each row is a price condition tied to a customer, a supplier
 * or both, with purchase and sale discounts, a price list type and an optional expiry date. An
 * instance made with the parameterless constructor is new and is inserted on Save. The ID
 * constructor loads the row at once, and Save then updates it by ID. The Kunde and Lieferant
 * getters build partner objects lazily from their IDs, while the ID setters build them eagerly.
 * KundenkonditionenLaden lists the conditions of one partner, and Konditionladen picks the
 * condition that applies to a document.
 */
using System;
using System.Collections.Generic;
using DatabaseLibrary.Base;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Belege;
using WaWi.Belege.Interfaces;

namespace WaWi.Geschäftspartner
{
    public class KundenKondition : IDatensatz
    {
        /// <summary>
        /// Taken from the current user when the object is constructed, and used for Load, Save and
        /// Delete.
        /// </summary>
        private DbConnection dbConn;
        private User user;
        private ZephirDate ablaufdatum;

        private Kunde kunde;
        private Lieferant lieferant;

        private bool isNew;
        private int id;
        private int kundenID;
        private int lieferantenID;
        private int preisliste;
        public decimal ekRabatt, vkRabatt;

        public Kunde Kunde
        {
            get
            {
                // The partner is built only when the stored ID passes DatensatzToolkit.IsValidID;
                // otherwise the getter keeps returning null.
                if ((kunde == null) && DatensatzToolkit.IsValidID(kundenID))
                {
                    kunde = new Kunde(kundenID);
                }
                return kunde;
            }
            set
            {
                kunde = value;
                // Assigning null stores ID 0, and Save writes that value through
                // DbConnection.NullsafeInt.
                if (value != null)
                {
                    kundenID = value.ID;
                }
                else
                {
                    kundenID = 0;
                }
            }
        }
        public Lieferant Lieferant
        {
            get
            {
                if ((lieferant == null) && DatensatzToolkit.IsValidID(lieferantenID))
                {
                    lieferant = new Lieferant(lieferantenID);
                }
                return lieferant;
            }
            set
            {
                lieferant = value;
                if (value != null)
                {
                    lieferantenID = value.ID;
                }
                else
                {
                    lieferantenID = 0;
                }
            }
        }
        public ZephirDate Ablaufdatum
        {
            get
            {
                return ablaufdatum;
            }
            set
            {
                ablaufdatum = value;
            }
        }
        public bool IsNew
        {
            get { return isNew; }
        }
        public bool Modified
        {
            // Modified always returns false, and Discard and SetModified do nothing, so there is
            // no change tracking. Save writes every column each time.
            get { return false; }
        }
        public int ID
        {
            get { return id; }
        }
        public int KundenID
        {
            get
            {
                return kundenID;
            }
            set
            {
                kundenID = value;
                // Each assignment builds a fresh Kunde, even for the same ID, replacing any cached
                // object. An invalid ID clears the object, so the getter cannot return a partner
                // for an older ID.
                if (DatensatzToolkit.IsValidID(kundenID))
                {
                    kunde = new Kunde(kundenID);
                }
                else
                {
                    kunde = null;
                }
            }
        }
        public int LieferantenID
        {
            get
            {
                return lieferantenID;
            }
            set
            {
                lieferantenID = value;
                if (DatensatzToolkit.IsValidID(lieferantenID))
                {
                    lieferant = new Lieferant(lieferantenID);
                }
                else
                {
                    lieferant = null;
                }
            }
        }
        public int Preisliste
        {
            get
            {
                return preisliste;
            }
            set
            {
                preisliste = value;
            }
        }
        public decimal EKRabatt
        {
            get
            {
                return ekRabatt;
            }
            set
            {
                ekRabatt = value;
            }
        }
        public decimal VKRabatt
        {
            get
            {
                return vkRabatt;
            }
            set
            {
                vkRabatt = value;
            }
        }
        public KundenKondition()
        {
            user = User.Current;
            dbConn = user.Datenbankverbindung;
            isNew = true;
        }

        /// <summary>
        /// isNew stays false here, so a later Save updates this row. Load throws
        /// ApplicationException if the ID has no row.
        /// </summary>
        public KundenKondition(int ID)
        {
            user = User.Current;
            dbConn = user.Datenbankverbindung;
            id = ID;
            Load();
        }

        public void Delete()
        {
            try
            {
                // Deletes by the current id; on an unsaved new instance that id is still 0.
                dbConn.nonquery("DELETE FROM kundenkonditionen WHERE kundenkonditionenID=" + id.ToString());
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void Load()
        {
            string cmd = "SELECT * FROM kundenkonditionen WHERE kundenkonditionenID=" + id.ToString();
            using (IDataReaderEx reader = dbConn.getResultReaderEx(cmd))
            {
                if (!reader.Read())
                {
                    throw new ApplicationException(Sprachtools.Translate("Die Kundenkondition wurden nicht gefunden."));
                }
                // Going through the ID property setters builds the partner objects right away.
                // NULL columns are read as 0.
                KundenID = reader.GetNullsafeInt("KundenID", 0);
                LieferantenID = reader.GetNullsafeInt("LieferantID", 0);
                EKRabatt = reader.GetDecimal("fpEKRabatt");
                VKRabatt = reader.GetDecimal("fpVKRabatt");
                preisliste = reader.GetInt32("ePreislistenTyp");
                Ablaufdatum = reader.GetZephirDate("datePreis");
            }
        }
        public void Discard()
        {

        }
        public void Save()
        {
            Parameter[] para = new Parameter[]{new Parameter("KundenID", DbConnection.NullsafeInt(KundenID)), 
                new Parameter("LieferantID", DbConnection.NullsafeInt(LieferantenID)), new Parameter("fpEKRabatt", EKRabatt),
                new Parameter("fpVKRabatt", VKRabatt), new Parameter("ePreislistenTyp", Preisliste), new Parameter("datePreis", Ablaufdatum)}; 
            // The ID returned by the insert is kept and used by every later Save. Clearing isNew
            // makes a second Save an update instead of a second insert.
            if (isNew)
            {
                id = dbConn.InsertValues_ID("kundenkonditionen", para);
            }
            else
            {
                dbConn.UpdateValues("kundenkonditionen", "kundenkonditionenID=" + id.ToString(), para);
            }
            isNew = false;
        }
        public void SetModified()
        {
        }

        /// <summary>
        /// Returns a special condition when one exists, otherwise a general one, or null if neither
        /// is found. A condition counts only if its Ablaufdatum is null or the date part of the
        /// document date is on or before it. For example, expiry on the 31st still applies to a
        /// document dated the 31st but not to one dated the 1st of the next month.
        /// </summary>
        public static KundenKondition Konditionladen(Geschäftspartner Geschäftspartner, WaWi.Belege.Interfaces.IBeleg Beleg)
        {
            // The flag named einkauf is true exactly when BelegTypen.IstVerkaufbeleg returns true
            // for the document type. Every branch below depends on it.
            bool einkauf = BelegTypen.IstVerkaufbeleg(Beleg.BelegTyp);
            KundenKondition ergebnis = null;
            KundenKondition preisSondKond = null;
            KundenKondition preisEinkaufLieferantenRabatt = null;
            if (einkauf)
            {
                if (Geschäftspartner != null && Geschäftspartner is Lieferant)
                {
                    foreach (KundenKondition kk in Geschäftspartner.Kundenkonditionen)
                    {
                        // There is no break here, so the last matching supplier-only condition in
                        // the list wins.
                        if (kk.Kunde == null && kk.Lieferant != null && (kk.Ablaufdatum == null || Beleg.BelegDatum.Datum.Date <= kk.Ablaufdatum.Datum.Date))
                        {
                            preisEinkaufLieferantenRabatt = kk;
                        }
                    }
                }
            }
            foreach (KundenKondition kk in Beleg.Geschäftspartner.Kundenkonditionen)
            {
                // The fallback taken from the document partner's list is only considered while no
                // general condition is set yet. The first hit is kept.
                if (preisEinkaufLieferantenRabatt == null)
                {
                    if (!einkauf && kk.Kunde == null && kk.Lieferant != null && (kk.Ablaufdatum == null || Beleg.BelegDatum.Datum.Date <= kk.Ablaufdatum.Datum.Date))
                    {
                        preisEinkaufLieferantenRabatt = kk;
                    }
                    if (einkauf && kk.Kunde != null && kk.Lieferant == null && (kk.Ablaufdatum == null || Beleg.BelegDatum.Datum.Date <= kk.Ablaufdatum.Datum.Date))
                    {
                        preisEinkaufLieferantenRabatt = kk;
                    }
                }
                if (Geschäftspartner != null && preisSondKond == null && kk.Preisliste == Beleg.PreisListe)
                {
                    // A special condition needs both partners set and matched crosswise. Example:
                    // with the flag true, a passed partner with ID 7 and a document partner with
                    // ID 12, it requires LieferantenID 7 and KundenID 12. With the flag false, the
                    // two roles are swapped.
                    if (einkauf && kk.Kunde != null && kk.Lieferant != null && kk.LieferantenID == Geschäftspartner.ID && kk.KundenID == Beleg.GeschäftspartnerID && (kk.Ablaufdatum == null || Beleg.BelegDatum.Datum.Date <= kk.Ablaufdatum.Datum.Date))
                    {
                        preisSondKond = kk;
                    }
                    else if (!einkauf && kk.Kunde != null && kk.Lieferant != null && kk.KundenID == Geschäftspartner.ID && kk.LieferantenID == Beleg.GeschäftspartnerID && (kk.Ablaufdatum == null || Beleg.BelegDatum.Datum.Date <= kk.Ablaufdatum.Datum.Date))
                    {
                        preisSondKond = kk;
                    }
                }
                // The loop stops early once both kinds are found, since any further match could
                // not replace them.
                if (preisEinkaufLieferantenRabatt != null && preisSondKond != null)
                {
                    break;
                }
            }
            // A special condition takes priority over the general one.
            if (preisSondKond != null)
            {
                ergebnis = preisSondKond;
            }
            else if (preisEinkaufLieferantenRabatt != null)
            {
                ergebnis = preisEinkaufLieferantenRabatt;
            }
            return ergebnis;
        }

        public static List<KundenKondition> KundenkonditionenLaden(int GeschäftspartnerID, bool Einkauf)
        {
            List<KundenKondition> kk = new List<KundenKondition>();
            // Einkauf chooses whether the partner ID is matched against LieferantID or KundenID.
            String cmd = "SELECT kundenkonditionenID FROM kundenkonditionen WHERE " + (Einkauf ? "LieferantID" : "KundenID") + "=" + GeschäftspartnerID.ToString();
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(cmd))
            {
                while (reader.Read())
                {
                    // Each row is loaded again through the ID constructor, which runs one more
                    // query per row on the current user's connection.
                    KundenKondition k = new KundenKondition(reader.GetInt32("kundenkonditionenID"));
                    kk.Add(k);
                }
            }
            return kk;
        }
    }
}
