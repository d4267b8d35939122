/*
 * Maps units of measure to and from VDA short codes, and maintains the VDA data kept per business
 * partner. That data is receiver and sender numbers in vda4905gpzuordnung, shipment numbers per
 * year in vda4913snum, transfer numbers in vda4913uenum, and the grouping of customers under a
 * master in vdamasterkunde. A master is a customer whose vdamasterkunde row has kundeid equal to
 * masterid; members point their masterid at it, and the number and counter tables hold rows under
 * the master's ID. The lookups follow that link from a partner to its master and on to the
 * numbers. SetMaster and Unmaster move every VDA row from one master ID to another and log the
 * change in each affected customer's history.
 */
using FiBuModul.Base;
using DatabaseLibrary;
using WindowsControlLibrary.SpecialControls.Einheiten;
using System.Collections.Generic;
using System;
using System.Text;
using WaWi.Geschäftspartner;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace WaWi.Pakete
{
    /// <summary>
    /// The class holds no state; all methods are static and read or write through
    /// DbConnection.Current on every call.
    /// </summary>
    public class VDAhelper
    {
        /// <summary>
        /// Fixed row IDs in the unit table for the units that have a VDA code. Cubic metres has no
        /// constant here and is looked up through EinheitenTabelle.GetKubikmeter. EinheitStk is
        /// also the fallback unit in both directions.
        /// </summary>
        private const int EinheitStk = 32;
        private const int EinheitMeter = 6;
        private const int EinheitQuadratmeter = 23;
        private const int EinheitLiter = 29;
        private const int EinheitTonne = 20;
        private const int EinheitKilogramm = 19;
        private const int EinheitKilometer = 7;

        #region Konvertierung

        /// <summary>
        /// Compares the unit's ID with the constants in turn and returns the matching code. Null
        /// and any unit without a code both give "ST", so a caller cannot tell an unmapped unit
        /// from pieces. The cubic-metre ID is fetched from the table only after none of the fixed
        /// IDs matched.
        /// </summary>
        public static string Einheit2Kurzzeichen(Einheit Einheit)
        {
            if ((Einheit == null) || (Einheit.ID == EinheitStk))
                return "ST";
            if (Einheit.ID == EinheitMeter)
                return "M";
            if (Einheit.ID == EinheitQuadratmeter)
                return "M2";
            if (Einheit.ID == EinheitLiter)
                return "L";
            if (Einheit.ID == EinheitTonne)
                return "T";
            if (Einheit.ID == EinheitKilogramm)
                return "KG";
            if (Einheit.ID == EinheitKilometer)
                return "KM";
            if (Einheit.ID == EinheitenTabelle.GetKubikmeter().ID)
                return "M3";
            return "ST";
        }

        /// <summary>
        /// Resolves the unit text by match code, then applies the same mapping as the Einheit
        /// overload; a match code that finds no unit gives "ST". When a code is added, both
        /// overloads have to be changed alike.
        /// </summary>
        public static string Einheit2Kurzzeichen(string VKEinheit)
        {
            Einheit Einheit = EinheitenTabelle.GetEinheitByMatchCode(VKEinheit);
            if ((Einheit == null) || (Einheit.ID == EinheitStk))
                return "ST";
            if (Einheit.ID == EinheitMeter)
                return "M";
            if (Einheit.ID == EinheitQuadratmeter)
                return "M2";
            if (Einheit.ID == EinheitLiter)
                return "L";
            if (Einheit.ID == EinheitTonne)
                return "T";
            if (Einheit.ID == EinheitKilogramm)
                return "KG";
            if (Einheit.ID == EinheitKilometer)
                return "KM";
            if (Einheit.ID == EinheitenTabelle.GetKubikmeter().ID)
                return "M3";
            return "ST";
        }

        /// <summary>
        /// Finds the master partner ID for a receiver (customer) and sender (supplier) number pair.
        /// An empty string means that number is absent. With both empty the result is 0; with one
        /// empty, only the other is searched, by its type.
        /// </summary>
        public static int FindeMasterGPIDnachNummer(string KundenNr, string LieferantenNr)
        {
            if ((KundenNr == "") && (LieferantenNr == ""))
                return 0;

            if (KundenNr == "")
                return FindeMasterGPIDnachNummer(LieferantenNr, GeschäftspartnerTyp.Lieferant);

            if (LieferantenNr == "")
                return FindeMasterGPIDnachNummer(KundenNr, GeschäftspartnerTyp.Kunde);

            // With both numbers given, looks for a mapping row that matches both and whose partner
            // is a master, meaning its vdamasterkunde row points to itself. DISTINCT collapses
            // duplicate join rows, so the first row gives the ID.
            using (DataReaderEx DB = DbConnection.Current.getResultReaderEx("SELECT DISTINCT z.kundeID FROM vda4905gpzuordnung z"
                + " JOIN kunden k ON z.kundeID=k.kundenid"
                + " JOIN vdamasterkunde m ON k.kundenid=m.masterid AND m.kundeid=m.masterid"
                + " AND (z.kundennr='" + DbTools.Escape(KundenNr) + "') AND (z.lieferantennr='" + DbTools.Escape(LieferantenNr) + "')"))
            {
                if (DB.Read())
                    return DB.GetInt32("kundeID");
            }
            // Without an exact pair match, falls back to the customer number alone and then to the
            // supplier number alone. The single-type lookup returns 0 both when nothing matches
            // and when the match is ambiguous, and either case triggers the second try. Example:
            // pair ("A","B") not stored, "A" unique for master 12 → 12, and "B" is never
            // consulted.
            int id = FindeMasterGPIDnachNummer(KundenNr, GeschäftspartnerTyp.Kunde);
            if (id <= 0)
                return FindeMasterGPIDnachNummer(LieferantenNr, GeschäftspartnerTyp.Lieferant);
            return id;
        }

        /// <summary>
        /// Looks up a master ID by one number, read as a receiver number for Kunde and as a sender
        /// number for Lieferant. Any other type returns 0 without querying.
        /// </summary>
        public static int FindeMasterGPIDnachNummer(string GPNr, GeschäftspartnerTyp Typ)
        {
            int Found = 0;
            if ((Typ == GeschäftspartnerTyp.Kunde) || (Typ == GeschäftspartnerTyp.Lieferant))
            {
                using (DataReaderEx DB = DbConnection.Current.getResultReaderEx("SELECT z.kundeID FROM vda4905gpzuordnung z"
                + " JOIN kunden k ON z.kundeID=k.kundenid"
                + " JOIN vdamasterkunde m ON k.kundenid=m.masterid AND m.kundeid=m.masterid "
                + " AND " + (Typ == GeschäftspartnerTyp.Kunde ? "z.kundennr='" : "z.lieferantennr='") + DbTools.Escape(GPNr) + "'"))
                {
                    // The first row gives the candidate. A second row means the number belongs to
                    // more than one master, and 0 is returned instead of picking one. Example: two
                    // masters both carrying customer number "4711" → 0.
                    if (DB.Read())
                        Found = DB.GetInt32("kundeID");
                    if (DB.Read())
                        return 0;
                }
            }
            return Found;
        }

        /// <summary>
        /// Starts from any group member's ID and follows its vdamasterkunde row to the master,
        /// returning the master's numbers and ID. Outputs are reset first, so a partner without a
        /// link or without a mapping row leaves "", "" and 0. Only the first row is read.
        /// </summary>
        public static void FindeNummerNachGPID(int GPid, out string EmpfängerNr, out string SenderNr, out int Mastergpid)
        {
            EmpfängerNr = "";
            SenderNr = "";
            Mastergpid = 0;
            using (DataReaderEx DB = DbConnection.Current.getResultReaderEx("SELECT z.kundeID,z.kundennr,z.lieferantennr FROM vda4905gpzuordnung z"
                + " JOIN vdamasterkunde m ON m.masterid=z.kundeID AND m.kundeid=" + GPid.ToString()))
            {
                if (DB.Read())
                {
                    EmpfängerNr = DB.GetNullsafeString("kundennr");
                    SenderNr = DB.GetNullsafeString("lieferantennr");
                    Mastergpid = DB.GetInt32("kundeID");
                }
            }
        }

        /// <summary>
        /// Reads the numbers stored directly under the given ID, without going through
        /// vdamasterkunde. It only finds numbers when given the ID the mapping row is stored under;
        /// otherwise both outputs stay empty.
        /// </summary>
        public static void FindeNummerNachMasterGPID(int Mastergpid, out string KundenNr, out string LieferantenNr)
        {
            KundenNr = "";
            LieferantenNr = "";
            using (DataReaderEx DB = DbConnection.Current.getResultReaderEx("SELECT kundennr,lieferantennr FROM vda4905gpzuordnung WHERE kundeID=" + Mastergpid.ToString()))
            {
                if (DB.Read())
                {
                    KundenNr = DB.GetNullsafeString("kundennr");
                    LieferantenNr = DB.GetNullsafeString("lieferantennr");
                }
            }
        }

        /// <summary>
        /// Inverse of Einheit2Kurzzeichen. The code is trimmed and upper-cased, so " kg" matches
        /// "KG". Found is false only for an unknown code, in which case the pieces unit is still
        /// returned; callers must check Found to tell this fallback from a real "ST".
        /// </summary>
        public static Einheit Kurzzeichen2Einheit(string Kurzzeichen, out bool Found)
        {
            Found = true;

            string s = Kurzzeichen.Trim().ToUpper();
            if (s == "ST")
                return EinheitenTabelle.GetEinheitByID(EinheitStk);
            if (s == "M")
                return EinheitenTabelle.GetEinheitByID(EinheitMeter);
            if (s == "M2")
                return EinheitenTabelle.GetEinheitByID(EinheitQuadratmeter);
            if (s == "M3")
                return EinheitenTabelle.GetKubikmeter();
            if (s == "L")
                return EinheitenTabelle.GetEinheitByID(EinheitLiter);
            if (s == "T")
                return EinheitenTabelle.GetEinheitByID(EinheitTonne);
            if (s == "KG")
                return EinheitenTabelle.GetEinheitByID(EinheitKilogramm);
            if (s == "KM")
                return EinheitenTabelle.GetEinheitByID(EinheitKilometer);


            Found = false;
            return EinheitenTabelle.GetEinheitByID(EinheitStk);
        }

        #endregion
        #region Datenbank


        /// <summary>
        /// Returns the stored shipment number for a partner and year. It returns 0 when no row
        /// exists, which is also the state LöscheGPSendungsnummer leaves after deleting the row.
        /// </summary>
        public static int LadeGPSendungsnummer(int GPid, int Jahr)
        {
            using (DataReaderEx DB = DbConnection.Current.getResultReaderEx("SELECT sendung FROM vda4913snum WHERE kundeID=" + GPid.ToString() + " AND jahr=" + Jahr.ToString()))
            {
                if (DB.Read())
                    return DB.GetInt32("sendung");
            }
            return 0;
        }

        /// <summary>
        /// Collects all stored shipment numbers of a partner, keyed by year and sorted ascending by
        /// year. SortedList.Add throws on a repeated key, so this depends on there being one row
        /// per partner and year, as SpeichereGPSendungsnummer writes them.
        /// </summary>
        public static SortedList<int, int> LadeGPSendungsnummern(int GPid)
        {
            SortedList<int, int> SN = new SortedList<int, int>();
            using (DataReaderEx DB = DbConnection.Current.getResultReaderEx("SELECT sendung,jahr FROM vda4913snum WHERE kundeID=" + GPid.ToString()))
            {
                while (DB.Read())
                    SN.Add(DB.GetInt32("jahr"), DB.GetInt32("sendung"));
            }
            return SN;
        }

        /// <summary>
        /// Returns the partner's stored transfer number, or 0 when none is stored. Unlike shipment
        /// numbers, there is no split by year.
        /// </summary>
        public static int LadeGPÜbertragungsnummer(int GPid)
        {
            using (DataReaderEx DB = DbConnection.Current.getResultReaderEx("SELECT uenum FROM vda4913uenum WHERE kundeID=" + GPid.ToString()))
            {
                if (DB.Read())
                    return DB.GetInt32("uenum");
            }
            return 0;
        }

        /// <summary>
        /// Steps the stored shipment number back by one, but only while it still equals
        /// ÜbertragungsNr; a call for a number that is no longer the stored one changes nothing.
        /// Example: stored 5, call with 5 → 4; call with 4 while 5 is stored → no change.
        /// </summary>
        public static void LöscheGPSendungsnummer(int ÜbertragungsNr, int GPid, int Jahr)
        {
            DbConnection DB = DbConnection.Current;
            DB.nonquery("UPDATE vda4913snum SET sendung = " + (ÜbertragungsNr - 1).ToString() + " WHERE kundeID=" + GPid.ToString() + " AND jahr=" + Jahr.ToString() + " AND sendung=" + ÜbertragungsNr.ToString());
            // Stepping back from 1 leaves 0, and the row is then removed, so the partner and year
            // read as if nothing had been stored.
            if (ÜbertragungsNr == 1)
                DB.nonquery("DELETE FROM vda4913snum WHERE sendung=0 AND kundeID=" + GPid.ToString() + " AND jahr=" + Jahr.ToString());
        }

        /// <summary>
        /// Removes the partner's own link row and logs the old Masternummer as cleared. Rows stored
        /// under the master ID are not touched, and no edit mode is requested on the partner here.
        /// </summary>
        public static void LöscheGPZuordnung(Geschäftspartner.Geschäftspartner Kunde, int Masternummer)
        {
            DbConnection.Current.nonquery("DELETE FROM vdamasterkunde WHERE kundeid=" + Kunde.ID.ToString());
            Kunde.History.OnUpdateValue(Translate("VDA Master"), Masternummer, "");
            Kunde.History.Save();
            return;
        }
        /// <summary>
        /// Makes NeuerMaster the master of a group. If it already belongs to a group, the whole
        /// group is handed over to it, old master included. If it has no link, it becomes the
        /// master of a new one-member group. An ID of 0 does nothing.
        /// </summary>
        public static void SetMaster(Geschäftspartner.Kunde NeuerMaster)
        {
            DbConnection DB = DbConnection.Current;
            if (NeuerMaster.ID == 0)
                return;

            // Reads NeuerMaster's own link rows together with the customer number of the master
            // each one points to.
            string s = "SELECT master.kundenid AS MasterID,master.nummer AS MNr FROM vdamasterkunde v JOIN kunden master"
                + " ON v.masterid = master.kundenid WHERE kundeid = " + NeuerMaster.ID.ToString();
            List<int> MasterList = new List<int>();
            int MNr = 0;
            int OldMasterid = 0;
            bool Found = false;

            using (DataReaderEx DBEx = DB.getResultReaderEx(s))
            {
                while (DBEx.Read())
                {
                    // Only the first row supplies the old master and its number MNr. If that
                    // master is NeuerMaster itself, it already is the master and nothing changes.
                    if (!Found)
                    {
                        OldMasterid = DBEx.GetInt32("MasterID");
                        MNr = DBEx.GetInt32("MNr");
                    }
                    if (!Found && OldMasterid == NeuerMaster.ID)
                        return;
                    MasterList.Add(DBEx.GetInt32("MasterID"));
                    Found = true;
                }
            }

            // Adds every other member of the old group, NeuerMaster among them, so that each
            // member gets a history entry. Example: master 3 with members 5 and 7, SetMaster(7) →
            // list 3, 5, 7.
            if (Found && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(OldMasterid))
            {
                s = "SELECT k.kundenid,k.nummer " +
                    " FROM vdamasterkunde v JOIN kunden k ON v.kundeid = k.kundenid" +
                    " WHERE masterid = " + OldMasterid.ToString() + " AND kundeid NOT IN(" + OldMasterid.ToString() + ")";
                using (DataReaderEx DBEx = DB.getResultReaderEx(s))
                {
                    while (DBEx.Read())
                        MasterList.Add(DBEx.GetInt32("kundenid"));
                }
            }

            if (Found)
            {
                // Moves all VDA rows from the old master ID to the new one. The last update
                // repoints every link: in the example, rows (3,3), (5,3) and (7,3) become (3,7),
                // (5,7) and (7,7), so customer 7 now points to itself.
                DB.nonquery("UPDATE vda4905artikelzuordnung SET kundenid=" + NeuerMaster.ID.ToString() + " WHERE kundenid=" + OldMasterid.ToString());
                DB.nonquery("UPDATE vda4905gpzuordnung SET kundeid=" + NeuerMaster.ID.ToString() + " WHERE kundeid=" + OldMasterid.ToString());
                DB.nonquery("UPDATE vda4905uenummer SET kundeid=" + NeuerMaster.ID.ToString() + " WHERE kundeid=" + OldMasterid.ToString());
                DB.nonquery("UPDATE vda4913datensatz SET kundeid=" + NeuerMaster.ID.ToString() + " WHERE kundeid=" + OldMasterid.ToString());
                DB.nonquery("UPDATE vda4913snum SET kundeid=" + NeuerMaster.ID.ToString() + " WHERE kundeid=" + OldMasterid.ToString());
                DB.nonquery("UPDATE vda4913uenum SET kundeid=" + NeuerMaster.ID.ToString() + " WHERE kundeid=" + OldMasterid.ToString());
                DB.nonquery("UPDATE verladung SET kundeid=" + NeuerMaster.ID.ToString() + " WHERE kundeid=" + OldMasterid.ToString());
                DB.nonquery("UPDATE vdamasterkunde SET masterid=" + NeuerMaster.ID.ToString() + " WHERE masterid=" + OldMasterid.ToString());

                // Logs the change from MNr to the new master's number for every listed customer.
                // NeuerMaster is written without QueryEditmode and LeaveEditmode; the others are
                // written inside edit mode.
                foreach (int i in MasterList)
                {
                    Geschäftspartner.Kunde k = new Geschäftspartner.Kunde(i);

                    if (k.ID != NeuerMaster.ID)
                        k.QueryEditmode();
                    k.History.OnUpdateValue(Translate("VDA Master"), MNr, NeuerMaster.Nummer);
                    k.History.Save();
                    if (k.ID != NeuerMaster.ID)
                        k.LeaveEditmode();
                }
                return;
            }

            // No existing link: inside a transaction, any link row is replaced by one pointing to
            // itself. shouldrollback stays true until Commit returns, so any exception rolls back
            // in finally and still reaches the caller.
            bool shouldrollback = true;
            DB.BeginTransaction_OBSOLETE();
            try
            {
                NeuerMaster.QueryEditmode();
                DB.nonquery("DELETE FROM vdamasterkunde WHERE kundeid=" + NeuerMaster.ID.ToString());
                DB.nonquery("INSERT INTO vdamasterkunde (kundeid,masterid) VALUES (" + NeuerMaster.ID.ToString() + "," + NeuerMaster.ID.ToString() + ")");
                NeuerMaster.History.OnUpdateValue(Translate("VDA Master"), "", NeuerMaster.Nummer);
                NeuerMaster.History.Save();
                NeuerMaster.LeaveEditmode();

                DB.Commit_OBSOLETE();
                shouldrollback = false;
            }
            finally
            {
                if (shouldrollback)
                    DB.Rollback_OBSOLETE();
            }
        }

        /// <summary>
        /// Attaches Nichtmasterkunde to the group of Masterkunde. It does nothing when both are the
        /// same customer, when Masterkunde heads no group, or when Nichtmasterkunde itself heads a
        /// group.
        /// </summary>
        public static void SetMaster(Geschäftspartner.Kunde Nichtmasterkunde, Geschäftspartner.Kunde Masterkunde)
        {
            DbConnection DB = DbConnection.Current;
            if (Nichtmasterkunde.ID == Masterkunde.ID)
                return;

            // A row whose masterid equals Masterkunde.ID exists only if that customer heads a
            // group.
            using (DataReaderEx DBEx = DB.getResultReaderEx("SELECT masterid FROM vdamasterkunde WHERE masterid=" + Masterkunde.ID.ToString()))
            {
                if (!DBEx.Read())
                    return;
            }

            using (DataReaderEx DBEx = DB.getResultReaderEx("SELECT masterid FROM vdamasterkunde WHERE masterid=" + Nichtmasterkunde.ID.ToString()))
            {
                if (DBEx.Read())
                    return;
            }

            // Uses the same transaction pattern as the one-argument overload. The old link is
            // deleted before the insert so the customer keeps a single link row, and the history
            // records the master's number as newly set.
            bool shouldrollback = true;
            DB.BeginTransaction_OBSOLETE();
            try
            {
                Nichtmasterkunde.QueryEditmode();
                DB.nonquery("DELETE FROM vdamasterkunde WHERE kundeid=" + Nichtmasterkunde.ID.ToString());
                DB.nonquery("INSERT INTO vdamasterkunde (kundeid,masterid) VALUES (" + Nichtmasterkunde.ID.ToString() + "," + Masterkunde.ID.ToString() + ")");
                Nichtmasterkunde.History.OnUpdateValue(Translate("VDA Master"), "", Masterkunde.Nummer);
                Nichtmasterkunde.History.Save();
                Nichtmasterkunde.LeaveEditmode();

                DB.Commit_OBSOLETE();
                shouldrollback = false;
            }
            finally
            {
                if (shouldrollback)
                    DB.Rollback_OBSOLETE();
            }
        }

        /// <summary>
        /// Replaces the partner's shipment number for the year by delete-then-insert in one
        /// transaction, keeping one row per partner and year. Any exception is rolled back and
        /// shows only as a false return. Parameter order: the number first, then partner and year.
        /// </summary>
        public static bool SpeichereGPSendungsnummer(int ÜbertragungsNr, int GPid, int Jahr)
        {
            DbConnection DB = DbConnection.Current;
            try
            {
                DB.BeginTransaction_OBSOLETE();
                DB.nonquery("DELETE FROM vda4913snum WHERE kundeID=" + GPid.ToString() + " AND jahr=" + Jahr.ToString());
                DB.nonquery("INSERT INTO vda4913snum (kundeID,jahr,sendung) VALUES (" + GPid.ToString() + "," + Jahr.ToString() + "," + ÜbertragungsNr.ToString() + ")");
                DB.Commit_OBSOLETE();
            }
            catch
            {
                DB.Rollback_OBSOLETE();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same pattern for the transfer number, with one row per partner. Here the partner ID
        /// comes first and the number second, the reverse of SpeichereGPSendungsnummer.
        /// </summary>
        public static bool SpeichereGPÜbertragungsnummer(int GPid, int ÜbertragungsNr)
        {
            DbConnection DB = DbConnection.Current;
            try
            {
                DB.BeginTransaction_OBSOLETE();
                DB.nonquery("DELETE FROM vda4913uenum WHERE kundeID=" + GPid.ToString());
                DB.nonquery("INSERT INTO vda4913uenum (kundeID,uenum) VALUES (" + GPid.ToString() + "," + ÜbertragungsNr.ToString() + ")");
                DB.Commit_OBSOLETE();
            }
            catch
            {
                DB.Rollback_OBSOLETE();
                return false;
            }
            return true;
        }


        //Mastergeschäftspartner verändern
        public static bool SpeichereMasterGPZuordnung(WaWi.Geschäftspartner.Kunde MasterNeu, String KundenNr, String LieferantenNr)
        {
            // Stores the receiver/sender number pair for MasterNeu, replacing its previous pair.
            // IDs of 2 or less skip all work and still return true.
            DbConnection DB = DbConnection.Current;
            if (MasterNeu.ID > 2)
            {
                DB.BeginTransaction_OBSOLETE();

                try
                {
                    // A receiver number may sit on only one mapping row. Any other row holding
                    // KundenNr loses its receiver number first, which can leave that row with both
                    // numbers empty.
                    DB.nonquery("UPDATE vda4905gpzuordnung SET kundennr='' WHERE kundennr='" + DbTools.Escape(KundenNr) + "'");

                    // Before anything is deleted, selects the rows now empty plus MasterNeu's own
                    // row, together with every group member of their masters.
                    string query = "SELECT gp.kundenNr, gp.lieferantenNr, vda.kundeID " +
                        " FROM vda4905gpzuordnung gp JOIN vdamasterkunde vda ON vda.masterid = gp.kundeID " +
                        " JOIN kunden k ON vda.kundeid = k.kundenID " +
                        " WHERE(gp.kundennr = '' AND gp.lieferantennr = '') OR gp.kundeID = " + MasterNeu.ID;
                    List<int> KundIDs = new List<int>();
                    string KundenNummer = "";
                    string Lieferantennummer = "";
                    int KundeID = 0;
                    bool Found = false;
                    using (DatabaseLibrary.DataReaderEx DBEx = DB.getResultReaderEx(query))
                    {
                        while (DBEx.Read())
                        {
                            // The old numbers are taken from the first row only. Every collected
                            // member gets these values in its history, including members of other
                            // groups whose row was just emptied.
                            if (!Found)
                            {
                                KundenNummer = DBEx.GetString("KundenNr");
                                Lieferantennummer = DBEx.GetString("lieferantenNr");
                            }
                            KundeID = DBEx.GetInt32("kundeID");
                            KundIDs.Add(KundeID);
                            Found = true;
                        }
                    }
                    foreach (int kid in KundIDs)
                    {
                        Geschäftspartner.Kunde k = new Geschäftspartner.Kunde(kid);
                        k.History.OnUpdateValue(Translate("VDA-Empfängernummer"), KundenNummer, "");
                        k.History.OnUpdateValue(Translate("VDA-Sendernummer"), Lieferantennummer, "");
                        k.History.Save();
                    }

                    // Removes empty rows and MasterNeu's old pair. A new row is written only if at
                    // least one number is non-empty, so passing two empty numbers clears the pair.
                    DB.nonquery("DELETE FROM vda4905gpzuordnung WHERE (kundennr='' AND lieferantennr='') OR kundeID=" + MasterNeu.ID);

                    if (!String.IsNullOrEmpty(KundenNr) || !String.IsNullOrEmpty(LieferantenNr))
                    {
                        DB.nonquery("INSERT INTO VDA4905gpzuordnung (kundeID,kundennr,lieferantennr) VALUES (" + MasterNeu.ID + ",'" + DbTools.Escape(KundenNr) + "','" + DbTools.Escape(LieferantenNr) + "')");
                        // The new numbers are logged for the members collected before the delete.
                        // A master that had no previous row, with no empty rows found, gets no
                        // history entry.
                        foreach (int kid in KundIDs)
                        {
                            Geschäftspartner.Kunde k = new Geschäftspartner.Kunde(kid);
                            k.History.OnUpdateValue(Translate("VDA-Empfängernummer"), "", KundenNr);
                            k.History.OnUpdateValue(Translate("VDA-Sendernummer"), "", LieferantenNr);
                            k.History.Save();
                        }
                    }

                    DB.Commit_OBSOLETE();
                }
                catch (Exception ex)
                {
                    // Errors are reported through VerweisManager, rolled back and turned into a
                    // false return instead of being rethrown.
                    Daten.VerweisManager.SendException(ex);
                    DB.Rollback_OBSOLETE();
                    return false;
                }

            }
            return true;
        }

        //nicht mehr Masterkunde 
        public static int Unmaster(Geschäftspartner.Geschäftspartner KundeAlt)
        {
            // Removes KundeAlt's role as master. If its group has other members, the first one the
            // database returns becomes the new master and takes over all VDA rows; the query has
            // no ORDER BY, so the database's row order decides. Otherwise KundeAlt's VDA data is
            // deleted. Returns the new master's ID, or 0 when there was none; an ID of 0 returns 0
            // at once.
            if (KundeAlt.ID == 0)
                return 0;

            int neuKundenID = 0;
            DbConnection DB = DbConnection.Current;
            DB.BeginTransaction_OBSOLETE();

            try
            {
                KundeAlt.QueryEditmode();

                string s = "SELECT k.kundenid,k.nummer " +
                    " FROM vdamasterkunde v JOIN kunden k ON v.kundeid = k.kundenid" +
                    " WHERE masterid = " + KundeAlt.ID.ToString() + " AND kundeid <> " + KundeAlt.ID.ToString() + "";
                List<int> KundIDs = new List<int>();
                int NeueNummer = 0;
                bool Found = false;
                using (DataReaderEx DBEx = DB.getResultReaderEx(s))
                {
                    while (DBEx.Read())
                    {
                        if (!Found)
                        {
                            neuKundenID = DBEx.GetInt32("kundenid");
                            NeueNummer = DBEx.GetInt32("nummer");
                        }
                        KundIDs.Add(DBEx.GetInt32("kundenid"));
                        Found = true;
                    }
                }
                if (Found)
                {
                    DB.nonquery("UPDATE vda4905artikelzuordnung SET kundenid=" + neuKundenID.ToString() + " WHERE kundenid=" + KundeAlt.ID.ToString());
                    DB.nonquery("UPDATE vda4905gpzuordnung SET kundeid=" + neuKundenID.ToString() + " WHERE kundeid=" + KundeAlt.ID.ToString());
                    DB.nonquery("UPDATE vda4905uenummer SET kundeid=" + neuKundenID.ToString() + " WHERE kundeid=" + KundeAlt.ID.ToString());
                    DB.nonquery("UPDATE vda4913datensatz SET kundeid=" + neuKundenID.ToString() + " WHERE kundeid=" + KundeAlt.ID.ToString());
                    DB.nonquery("UPDATE vda4913snum SET kundeid=" + neuKundenID.ToString() + " WHERE kundeid=" + KundeAlt.ID.ToString());
                    DB.nonquery("UPDATE vda4913uenum SET kundeid=" + neuKundenID.ToString() + " WHERE kundeid=" + KundeAlt.ID.ToString());
                    DB.nonquery("UPDATE verladung SET kundeid=" + neuKundenID.ToString() + " WHERE kundeid=" + KundeAlt.ID.ToString());
                    // Example: master 3 with members 5 and 8, first row 5. The rows move to 5, and
                    // links (3,3), (5,3) and (8,3) become (3,5), (5,5) and (8,5), so KundeAlt
                    // stays in the group as an ordinary member.
                    DB.nonquery("UPDATE vdamasterkunde SET masterid=" + neuKundenID.ToString() + " WHERE masterid=" + KundeAlt.ID.ToString());

                    foreach (int kid in KundIDs)
                    {
                        Geschäftspartner.Kunde k = new Geschäftspartner.Kunde(kid);
                        k.History.OnUpdateValue(Translate("VDA Master"), KundeAlt.Nummer, NeueNummer);
                        k.History.Save();
                    }
                }
                else
                {
                    // With no other member, its mappings, counters and link rows are deleted.
                    DB.nonquery("DELETE FROM vda4905artikelzuordnung WHERE kundenid=" + KundeAlt.ID.ToString());
                    DB.nonquery("DELETE FROM vda4905gpzuordnung WHERE kundeid=" + KundeAlt.ID.ToString());
                    DB.nonquery("DELETE FROM vda4905uenummer WHERE kundeid=" + KundeAlt.ID.ToString());
                    DB.nonquery("DELETE FROM vda4913snum WHERE kundeid=" + KundeAlt.ID.ToString());
                    DB.nonquery("DELETE FROM vda4913uenum WHERE kundeid=" + KundeAlt.ID.ToString());
                    DB.nonquery("DELETE FROM vdamasterkunde WHERE masterid=" + KundeAlt.ID.ToString());
                }

                // In both branches, KundeAlt's history records its own number as no longer master;
                // the members received old and new master numbers above.
                KundeAlt.History.OnUpdateValue(Translate("VDA Master"), KundeAlt.Nummer, "");
                KundeAlt.History.Save();
                KundeAlt.LeaveEditmode();

                DB.Commit_OBSOLETE();
            }
            catch
            {
                // Unlike SpeichereMasterGPZuordnung, a failure is rolled back and rethrown, so the
                // caller sees the exception.
                DB.Rollback_OBSOLETE();
                throw;
            }

            return neuKundenID;
        }

        #endregion
    }

    /// <summary>
    /// Plain data holder for one customer's VDA assignment: whether it is a master, its own ID and
    /// its master's ID, a label, the receiver and sender numbers, and the master's customer number.
    /// The fields are public and can be changed after construction.
    /// </summary>
    public class VDAGPDatensatz
    {
        /// <summary>
        /// The constructor copies its arguments into the fields; MasterKnr ends up in
        /// MasterKundenNr.
        /// </summary>
        public VDAGPDatensatz(bool Master, int KundenID, int MasterID, string Bezeichnung, string EmpfängerNr, string SenderNr, int MasterKnr)
        {
            this.Master = Master;
            this.MasterID = MasterID;
            this.KundenID = KundenID;
            this.Bezeichnung = Bezeichnung;
            this.EmpfängerNr = EmpfängerNr;
            this.SenderNr = SenderNr;
            this.MasterKundenNr = MasterKnr;
        }
        public bool Master;
        public int KundenID;
        public int MasterID;
        public int MasterKundenNr;
        public string Bezeichnung;
        public string EmpfängerNr;
        public string SenderNr;
    }
}
