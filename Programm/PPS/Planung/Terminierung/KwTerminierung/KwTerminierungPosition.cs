/*
 * Holds one calendar-week scheduling entry of a production order position, with week number,
 * start, end and a manual flag, and maps it to a row of kwterminierungposition. Built from an
 * order and a position it is new and is inserted on first Save; built from an ID it is read from
 * the row joined to fertigungsauftragsposition. Order and position are loaded lazily from the
 * stored IDs. Instance methods use the current user's database connection, while the static
 * helpers use DbConnection.Current or a passed connection.
 */
using System;
using System.Collections.Generic;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace PPS.Planung.Terminierung.KwTerminierung
{
    public class KwTerminierungPosition : IDatensatz, IDatabaseRow
    {
        private readonly User user = User.Current;
        /// <summary>
        /// Taken from the current user in both constructors and used by Save, Delete and Load.
        /// </summary>
        private readonly DbConnection dbconn;
        /// <summary>
        /// Konstruktor, benötigt einige Objekte
        /// </summary>
        /// <param name="fa"></param>
        /// <param name="fapAg"></param>
        public KwTerminierungPosition(PPS.Fertigungsaufträge.Fertigungsauftrag fa, PPS.Fertigungsaufträge.FertigungsauftragPosition fapAg)
        {
            dbconn = user.Datenbankverbindung;
            _fertigungsauftrag = fa;
            // _fapAg must be set before the next lines, which read the FapAg property; with the
            // cache filled it returns the passed position instead of loading one by FapAgID, still
            // 0 here.
            _fapAg = fapAg;
            SetModified();

            // KW, DateStart, DateEnde and Manuell stay at their defaults (0, DateTime.MinValue,
            // false) until the caller sets them before Save.
            FaID = fa.ID;
            FapAgID = FapAg.ID;
            TechPosID = FapAg.TechPosID;
        }

        /// <summary>
        /// Konstruktor, Datensatz muss in der DB existieren
        /// </summary>
        /// <param name="id"></param>
        public KwTerminierungPosition(int id)
        {
            dbconn = user.Datenbankverbindung;
            ID = id;
            // Throws ZephirRecordNotFoundException when no row with this ID joins to a position.
            Load();
        }

        #region Eigenschaften
        /// <summary>
        /// The IDs are set only by Load, the constructors and Save, which stores the ID returned by
        /// the insert.
        /// </summary>
        public int ID { get; private set; }
        public int FaID { get; private set; }
        public int FapAgID { get; private set; }
        public int TechPosID { get; private set; }
        public DateTime DateStart { get; set; }
        public DateTime DateEnde { get; set; }
        public int KW { get; set; }
        public bool Manuell { get; set; }
        
        public bool IsNew => ID <= 0;
        /// <summary>
        /// Only SetModified sets and Save clears this flag; the setters of KW, dates and Manuell
        /// don't, so changes to a loaded entry reach the database only after SetModified.
        /// </summary>
        public bool Modified { get; private set; }

        private PPS.Fertigungsaufträge.Fertigungsauftrag _fertigungsauftrag;
        public PPS.Fertigungsaufträge.Fertigungsauftrag Fertigungsauftrag
        {
            get
            {
                if (_fertigungsauftrag == null)
                    _fertigungsauftrag = new PPS.Fertigungsaufträge.Fertigungsauftrag(FaID, true);
                return _fertigungsauftrag;
            }
        }

        private PPS.Fertigungsaufträge.FertigungsauftragPosition _fapAg;
        public PPS.Fertigungsaufträge.FertigungsauftragPosition FapAg
        {
            get
            {
                if (_fapAg == null)
                    _fapAg = Fertigungsauftrag.GetPosition(FapAgID);
                return _fapAg;
            }
        }
        #endregion
        #region IDatabaseRow 
        /// <summary>
        /// TechPosID is not written; Load reads it back through the join.
        /// </summary>
        public Parameter[] GetSaveParameter()
        {
            return new Parameter[]{
                            new Parameter("auftragid", FaID)
                            , new Parameter("fapid", FapAgID)
                            , new Parameter("kw", KW)
                            , new Parameter("DateStart", DateStart)
                            , new Parameter("DateEnde", DateEnde)
                            , new Parameter("bManuell", Manuell)
            };
        }

        public void Save()
        {
            using (Transaction t = Transaction.Wrap(dbconn))
                try
                {
                    // Insert for new entries, update for existing ones only if Modified; the flag
                    // is cleared either way.
                    if (IsNew)
                        ID = dbconn.InsertValues_ID("kwterminierungposition", GetSaveParameter());
                    else
                    if (Modified)
                        dbconn.UpdateValues("kwterminierungposition", "kwPositionid=" + ID, GetSaveParameter());

                    Modified = false;
                }
                catch (Exception ex)
                {
                    // Rolls back and rethrows as ApplicationException with only the translated
                    // original message.
                    t.Rollback();
                    throw new ApplicationException(Sprachtools.Translate("{0}", ex.Message));
                }
        }

        public void Delete()
        {
            using (Transaction t = Transaction.Wrap(dbconn))
                try
                {
                    // The object keeps its ID after deletion, so IsNew remains false.
                    dbconn.DeleteRow("kwterminierungposition", "kwPositionid = " + ID);
                }
                catch (Exception ex)
                {
                    t.Rollback();
                    throw new ApplicationException(Sprachtools.Translate("Fehler beim Löschen des datensatzes: {0}", ex.Message));
                }
        }

        void IDatensatz.Discard()
        {
        }

        public void SetModified() => Modified = true;

        #endregion
        #region private Methoden
        private void Load()
        {
            string strSql =
            @" SELECT ktp.*, fap.TechPosID
               FROM   kwterminierungposition ktp
                        JOIN fertigungsauftragsposition fap ON fap.PositionID = ktp.FapID
               WHERE kwPositionID=" + ID;

            // Inner join: a row whose fapid has no position row counts as not found.
            using (DataReaderEx dataReader = dbconn.getResultReaderEx(strSql))
            {
                if (!dataReader.Read())
                    throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die Position konnte nicht gefunden werden."));

                FaID = dataReader.GetInt32("auftragID");
                FapAgID = dataReader.GetInt32("fapid");
                TechPosID = dataReader.GetInt32("TechPosID");
                KW = dataReader.GetInt32("kw");
                DateStart = dataReader.GetDateTime("datestart");
                DateEnde = dataReader.GetDateTime("dateende");
                Manuell = dataReader.GetBoolean("bManuell");
            }
        }
        #endregion
        #region Statische Methoden 
        /// <summary>
        /// Prüft, ob der Datensatz kwterminiert ist
        /// (hat er Datensätze in kwterminierungPosition)
        /// </summary>
        /// <param name="Fertigungsauftrag"></param>
        /// <param name="DBConnection"></param>
        /// <returns></returns>
        public static bool IsKwTerminiert(PPS.Fertigungsaufträge.Fertigungsauftrag Fertigungsauftrag, DbConnection DBConnection)
        {
            // True when at least one week entry exists for the order.
            return Convert.ToInt32(DBConnection.getScalar("SELECT COUNT(*) FROM kwterminierungposition WHERE auftragID=" + Fertigungsauftrag.ID)) > 0;
        }

        /// <summary>
        /// Löscht die KwTerminierung eines Fertigungsauftrages
        /// </summary>
        /// <param name="Fertigungsauftrag"></param>
        /// <param name="DBConnection"></param>
        public static void TerminierungLöschen(PPS.Fertigungsaufträge.Fertigungsauftrag Fertigungsauftrag, DbConnection DBConnection)
        {
            try
            {
                // Removes all week entries of the order; the original error is dropped and
                // replaced by a translated generic message.
                DBConnection.nonquery("DELETE FROM kwTerminierungPosition WHERE auftragID = " + Fertigungsauftrag.ID);
            }
            catch
            {
                throw new Exception(Sprachtools.Translate("KW-Terminierung konnte nicht gelöscht werden."));
            }
        }

        /// <summary>
        /// Lädt die Kw-Terminierungsdaten zu einer FAP
        /// </summary>
        /// <param name="Fap"></param>
        /// <returns></returns>
        public static KwTerminierungPosition LadePosition(PPS.Fertigungsaufträge.FertigungsauftragPosition Fap)
        {
            // A null position raises NullReferenceException with a translated text before Fap.ID
            // is read.
            if (Fap == null)
                throw new NullReferenceException(Sprachtools.Translate("Fertigungsauftragsposition darf nicht NULL sein."));

            // Filters by position ID only; if several rows match, the first one read is returned,
            // loaded again by its ID.
            string strSql = "SELECT kwPositionID FROM kwterminierungposition WHERE fapID=" + Fap.ID;

            using (DataReaderEx dataReader = DbConnection.Current.getResultReaderEx(strSql))
                if (dataReader.Read())
                    return new KwTerminierungPosition(dataReader.GetInt32("kwPositionID"));
            // No entry for the position yields null.
            return null;
        }

        /// <summary>
        /// Lädt alle KWTerminierungsdaten zu einem Auftrag, ist nicht kw terminiert, wird eine Liste ohne Daten zurückgegeben
        /// </summary>
        /// <param name="FaID"></param>
        /// <returns></returns>
        public static List<KwTerminierungPosition> LadePositionen(int FaID)
        {
            List<KwTerminierungPosition> positionen = new List<KwTerminierungPosition>();
            // Without ORDER BY the list follows the order the database returns; each row is
            // reloaded by ID, one extra query per row.
            string strSql = "SELECT * FROM kwterminierungposition WHERE auftragid=" + FaID;
            using (DataReaderEx dataReader = DbConnection.Current.getResultReaderEx(strSql))
                while (dataReader.Read())
                    positionen.Add(new KwTerminierungPosition(dataReader.GetInt32("kwPositionID")));
            // Empty when the order has no week entries.
            return positionen;
        }

        #endregion
    }
}
