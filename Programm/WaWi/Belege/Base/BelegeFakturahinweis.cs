using DatabaseLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WaWi.Belege.Base
{
    /// <summary>
    /// Holds one preceding document's invoicing note together with the number, type and id needed
    /// to label it.
    /// </summary>
    public class BelegeFakturahinweis
    {
        WindowsControlLibrary.Belege.BelegTyp belegTyp;
        int belegID;
        int belegNummer;
        string fakturaHinweis;

        /// <summary>
        /// This class is used to build list of all invoicing hints
        /// for each order or additional order. This class works for only one
        /// order beside others it's created for every order involved.
        /// </summary>
        /// <param name="BelegNummer">number of ordering contact</param>
        /// <param name="BelegTyp">type of ordering contact (f.e. ADL, NA, Rechnung) as of WindowsControlLibrary.Belege.BelegTyp</param>
        /// <param name="FakturaHinweis">string from belege.Afakturahinweis</param>
        /// <param name="BelegID">ordering contact id</param>
        public BelegeFakturahinweis(int BelegNummer, WindowsControlLibrary.Belege.BelegTyp BelegTyp, string FakturaHinweis, int BelegID)
        {
            this.belegNummer = BelegNummer;
            this.belegTyp = BelegTyp;
            this.fakturaHinweis = FakturaHinweis;
            this.belegID = BelegID;
        }
        /// <summary>
        /// belegTyp attribute which sometime need to needed
        /// </summary>
        public WindowsControlLibrary.Belege.BelegTyp BelegTyp
        {
            get
            {
                return this.belegTyp;
            }
        }
        /// <summary>
        /// belegID attribute which sometime need to needed
        /// </summary>
        public int BelegID
        {
            get
            {
                return this.belegID;
            }
        }
        /// <summary>
        /// belegNummer attribute which sometime is used to output belegung nummer
        /// </summary>
        public int BelegNummer
        {
            get
            {
                return this.belegNummer;
            }
        }
        /// <summary>
        /// Bezeichnung created from belegNummer and belegTyp
        /// </summary>
        public string Bezeichnung
        {
            get
            {
                // Gives the type's short sign followed by the number, separated by a single space.
                return
                    WindowsControlLibrary.Belege.BelegeToolkit.BelegTypKurzzeichen(this.belegTyp) +
                    " " + this.belegNummer.ToString();
            }
        }

        /// <summary>
        /// fakturaHinweis attribute which sometime is used to output the invoicing hint.
        /// </summary>
        public string FakturaHinweis
        {
            get
            {
                return this.fakturaHinweis;
            }
        }

        /// <summary>
        /// Method for create BelegeFakturahinweis instances list from their number and id
        /// Method allow e.g. select and show the hint of forefold belegs
        /// </summary>
        /// <param name="Belegid"></param>
        /// <returns></returns>
        public static List<BelegeFakturahinweis> GetElternBelegFakturahinweise(int Belegid)
        {
            // Ids of every preceding document reached by either walk; each id is kept once, in
            // order of discovery.
            List<int> BelegIDs = new List<int>();
            // will save Bestellungartikelpositionen which are already searched
            List<int> gepruefteBestellungartikelpositionen = new List<int>();
            // will save Vorgaengerpositionen
            List<int> Vorgaengerpositionen = new List<int>();
            // will save Einkaufartikelpositionen which is found
            List<int> einkaufartikelpositionen = new List<int>();
            // will save Vorgaengerartikelpositionen
            List<int> bestellungartikelpositionen = new List<int>();
            // will save BelegeFakturahinweis instances
            List<BelegeFakturahinweis> BelegeFakturahinweise = new List<BelegeFakturahinweis>();
            // sql string
            string sql = "SELECT vorgaengerpositionid, bestellungartikelpositionenid " +
                "FROM einkaufartikelpositionen WHERE belegid=" + Belegid.ToString() + " UNION ALL " +
                "SELECT 0 AS vorgaengerpositionid, vorgaengerartikelpositionenid AS bestellungartikelpositionenid " +
                "FROM bestellungartikelpositionen WHERE vorgaengerartikelpositionenid IS NOT NULL AND bestellungid=" + Belegid.ToString();
            // will be keep in  mind if while searching new info has been found
            bool newinfofoundinforcycle = true;
            // create SQL query and selection before use it
            using (IDataReaderEx RD = DatabaseLibrary.DbConnection.Current.getResultReaderEx(sql))
            {
                // temp id for einkaufartikelpositionen
                int einkaufartikelpositionentemp = 0;
                // temp for id for bestellungartikelpositionen
                int bestellungartikelpositionentemp = 0;
                // select rows one by one in while cycle
                while (RD.Read())
                {
                    // convert value in cell which named "BestellungartikelpositionenID" and save it to the temp id
                    // if it is more than 0 and it doesn't have a place in list jet then add it to list
                    einkaufartikelpositionentemp = RD.GetNullsafeInt("BestellungartikelpositionenID", 0);
                    // Zero stands for a missing link (GetNullsafeInt default), so only positive
                    // ids are queued, and each only once.
                    if (einkaufartikelpositionentemp > 0 && !bestellungartikelpositionen.Contains(einkaufartikelpositionentemp))
                    {
                        bestellungartikelpositionen.Add(einkaufartikelpositionentemp);
                    }
                    // convert value in cell which named "VorgaengerpositionID" and save it to the temp id
                    // if it is more than 0 and it doesn't have a place in list jet then add it to list
                    bestellungartikelpositionentemp = RD.GetNullsafeInt("VorgaengerpositionID", 0);
                    if (bestellungartikelpositionentemp > 0 && !Vorgaengerpositionen.Contains(bestellungartikelpositionentemp))
                    {
                        Vorgaengerpositionen.Add(bestellungartikelpositionentemp);
                    }
                }
            }
            // if while searching new info after cycle has been found, then it need to be searched again
            while (Vorgaengerpositionen.Count > 0 & newinfofoundinforcycle)
            {
                // calculate that new there are all infos are there and then try to find
                // really whether search result brings forth a info about searching forefold belegs
                newinfofoundinforcycle = false;
                // create sql alternative and use it to find new info which is situated in the base context
                sql = "SELECT DISTINCT vorgaengerpositionid, bestellungartikelpositionenid, belegid "
                    + "FROM einkaufartikelpositionen "
                    + "WHERE einkaufartikelpositionenid IN (" + Vorgaengerpositionen[0].ToString();
                // Builds an IN list from the queued ids; the loop condition guarantees at least
                // one entry, so the list is never empty.
                for (int i = 1; i < Vorgaengerpositionen.Count; i++)
                {
                    sql = sql + "," + Vorgaengerpositionen[i].ToString();
                }
                sql = sql + ")";
                // parse all entrances from original list to a temp list which will use tfurfter as "dumping area" for loaded infos
                for (int i = 0; i < Vorgaengerpositionen.Count; i++)
                {
                    // Marks the queued ids as visited before querying, so an id returned again in
                    // a later round is recognised as known.
                    if (!einkaufartikelpositionen.Contains(Vorgaengerpositionen[i]))
                    {
                        einkaufartikelpositionen.Add(Vorgaengerpositionen[i]);
                        newinfofoundinforcycle = true;
                    }
                }
                // if no new info was found than stop cycle
                if (!newinfofoundinforcycle)
                    break;
                // parse all entrances from original list to a temp list which will use tfurfter as "dumping area" for loaded infos
                Vorgaengerpositionen.Clear();
                using (DatabaseLibrary.IDataReaderEx einkaufdatenendlist = DatabaseLibrary.DbConnection.Current.getResultReaderEx(sql))
                {
                    // used temp variables
                    int einkaufsartikelpositionstemp = 0;
                    int einkaufbelegtemp = 0;
                    int bestellungsartikelpositionstemp = 0;
                    while (einkaufdatenendlist.Read())
                    {
                        // Every purchase document reached on this level is recorded, whatever its
                        // link depth.
                        einkaufbelegtemp = einkaufdatenendlist.GetNullsafeInt("belegid", 0);
                        if (einkaufbelegtemp > 0 && !BelegIDs.Contains(einkaufbelegtemp))
                        {
                            BelegIDs.Add(einkaufbelegtemp);
                        }
                        einkaufsartikelpositionstemp = einkaufdatenendlist.GetNullsafeInt("bestellungartikelpositionenid", 0);
                        // Order positions found along the purchase chain are added to the order
                        // walk that follows, so that walk also covers orders reached through
                        // purchases.
                        if (einkaufsartikelpositionstemp > 0 && !bestellungartikelpositionen.Contains(einkaufsartikelpositionstemp))
                        {
                            bestellungartikelpositionen.Add(einkaufsartikelpositionstemp);
                        }
                        bestellungsartikelpositionstemp = einkaufdatenendlist.GetNullsafeInt("vorgaengerpositionid", 0);
                        if (bestellungsartikelpositionstemp > 0 && !Vorgaengerpositionen.Contains(bestellungsartikelpositionstemp))
                        {
                            Vorgaengerpositionen.Add(bestellungsartikelpositionstemp);
                        }
                    }
                }
            }
            // if while searching new info after cycle has been found, then it need to be searched again
            newinfofoundinforcycle = true;
            // Same breadth-first walk for order positions, following vorgaengerartikelpositionenid
            // until no unvisited id turns up.
            while (bestellungartikelpositionen.Count > 0 & newinfofoundinforcycle)
            {
                // calculate that new there are all infos are there and then try to find
                // really whether search result brings forth a info about searching forefold belegs
                newinfofoundinforcycle = false;
                // create sql alternative and use it to find new info which is situated in the bestellungs context
                sql = "SELECT DISTINCT vorgaengerartikelpositionenid, bestellungid "
                    + "FROM bestellungartikelpositionen "
                    + "WHERE bestellungartikelpositionenid IN (" + bestellungartikelpositionen[0].ToString();
                for (int i = 1; i < bestellungartikelpositionen.Count; i++)
                {
                    sql = sql + "," + bestellungartikelpositionen[i].ToString();
                }
                sql = sql + ")";
                // parse all entrances from original list to a temp list which will use tfurfter as "dumping area" for loaded infos
                for (int i = 0; i < bestellungartikelpositionen.Count; i++)
                {
                    // Visited order positions are tracked separately from purchase positions
                    // because the two come from different tables.
                    if (!gepruefteBestellungartikelpositionen.Contains(bestellungartikelpositionen[i]))
                    {
                        gepruefteBestellungartikelpositionen.Add(bestellungartikelpositionen[i]);
                        newinfofoundinforcycle = true;
                    }
                }
                // if no new info was found than stop cycle
                if (!newinfofoundinforcycle)
                    break;
                // parse all entrances from original list to a temp list which will use tfurfter as "dumping area" for loaded infos
                bestellungartikelpositionen.Clear();
                using (DatabaseLibrary.IDataReaderEx bestellungdatenendlist = DatabaseLibrary.DbConnection.Current.getResultReaderEx(sql))
                {
                    // used temp variables
                    int bestellungsartikelpositionenstemp = 0;
                    int bestellungbelegtemp = 0;
                    while (bestellungdatenendlist.Read())
                    {
                        // Order ids are stored in the same list as purchase document ids and
                        // looked up in einkaufbeleg afterwards.
                        bestellungbelegtemp = bestellungdatenendlist.GetNullsafeInt("bestellungid", 0);
                        if (bestellungbelegtemp > 0 && !BelegIDs.Contains(bestellungbelegtemp))
                        {
                            BelegIDs.Add(bestellungbelegtemp);
                        }
                        bestellungsartikelpositionenstemp = bestellungdatenendlist.GetNullsafeInt("vorgaengerartikelpositionenid", 0);
                        if (bestellungsartikelpositionenstemp > 0 && !bestellungartikelpositionen.Contains(bestellungsartikelpositionenstemp))
                        {
                            bestellungartikelpositionen.Add(bestellungsartikelpositionenstemp);
                        }
                    }
                }
            }
            // If something were found while searching forefold
            if (BelegIDs.Count > 0)
            {
                // get tasks for all relevant belegs
                sql = "";
                if (BelegIDs.Count > 0)
                {
                    sql = "SELECT DISTINCT BelegID, aFakturahinweis, Belegtyp, Belegnummer FROM einkaufbeleg WHERE "
                        + "BelegID IN(" + BelegIDs[0].ToString();
                    for (int i = 1; i < BelegIDs.Count; i++)
                    {
                        sql = sql + "," + BelegIDs[i].ToString();
                    }
                    // Documents with an empty invoicing note are left out, so every returned entry
                    // carries text.
                    sql = sql + ") AND aFakturahinweis<>''";
                }
                using (DatabaseLibrary.IDataReaderEx selektionText = DatabaseLibrary.DbConnection.Current.getResultReaderEx(sql))
                {
                    while (selektionText.Read())
                    {
                        // Belegtyp is read as an int and cast to the enum, so the stored numbers
                        // have to match the enum values.
                        BelegeFakturahinweise.Add(new BelegeFakturahinweis(selektionText.GetInt32("Belegnummer"),
                            (WindowsControlLibrary.Belege.BelegTyp)selektionText.GetInt32("Belegtyp"),
                            selektionText.GetString("aFakturahinweis"),
                            selektionText.GetInt32("BelegID")));
                    }
                }
            }
            // The list is never null; its order follows the database result, not the link depth.
            return BelegeFakturahinweise;
        }
    }
}
