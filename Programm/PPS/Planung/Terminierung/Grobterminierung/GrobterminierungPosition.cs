/*
 * Holds one rough-scheduling entry for an operation of a production order, with its start, end and
 * duration, and maps it to a row of the grobterminierungPosition table. An entry built from an
 * order and one of its positions starts with ID 0, so its first Save inserts a row and keeps the
 * returned ID. An entry built from an ID is read from its row joined to
 * fertigungsauftragsposition. The order and position objects are loaded lazily from the stored IDs
 * when none were passed in. Static helpers count, delete and load entries per order or per
 * position through DbConnection.Current or a passed connection.
 */
using System;
using System.Collections.Generic;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace PPS.Planung.Terminierung.Grobterminierung
{
    public class GrobterminierungPosition : IDatensatz, IDatabaseRow
    {
        private readonly User user = User.Current;
        private readonly DbConnection dbConn = DbConnection.Current;

        /// <summary>
        /// Konstruktor, benötigt einige Objekte
        /// </summary>
        /// <param name="auftrag"></param>
        /// <param name="fapAg"></param>
        public GrobterminierungPosition(PPS.Fertigungsaufträge.Fertigungsauftrag auftrag, PPS.Fertigungsaufträge.FertigungsauftragPosition fapAg)
        {
            // The passed objects are cached, so the lazy Fertigungsauftrag and FapAg getters
            // return them without a database read.
            _fertigungsauftrag = auftrag;
            _fapAg = fapAg;
            // Marked as modified, although with ID still 0 IsNew alone already sends the first
            // Save to the insert branch.
            SetModified();

            FaID = auftrag.ID;
            FapAgID = fapAg.ID;
            TechPosID = fapAg.TechPosID;
            // KomponentID of the technology position is converted to int and later written to
            // column ArbeitsgangID.
            AgID = Convert.ToInt32(fapAg.TechPosition.KomponentID);
            // Dauer starts as the operation's average duration, a value with a unit, and is saved
            // as number plus unit ID.
            Dauer = fapAg.TechPosition.Arbeitsgang.DurchschnittDauer;
        }

        /// <summary>
        /// Konstruktor, Datensatz muss in der DB existieren
        /// </summary>
        /// <param name="id"></param>
        public GrobterminierungPosition(int id)
        {
            ID = id;
            // Throws ZephirRecordNotFoundException when no row with this ID joins to a production
            // order position.
            Load();
        }

        #region Eigenschaften 
        public int ID { get; set; }
        public int FaID { get; set; }
        public int FapAgID { get; set; }
        public int TechPosID { get; set; }
        public int AgID { get; set; }
        public DateTime DateStart { get; set; }
        public DateTime DateEnde { get; set; }
        public WertEinheit Dauer { get; set; }

        /// <summary>
        /// An ID of 0 or below counts as not yet stored; GetID returns 0 when nothing is found.
        /// </summary>
        public bool IsNew => ID <= 0;
        /// <summary>
        /// The property setters don't touch this flag, so after a loaded entry is changed, Modified
        /// must be set or SetModified called, otherwise Save skips the update.
        /// </summary>
        public bool Modified { get; set; }

        private PPS.Fertigungsaufträge.Fertigungsauftrag _fertigungsauftrag;
        public PPS.Fertigungsaufträge.Fertigungsauftrag Fertigungsauftrag
        {
            get
            {
                // On first access this loads the order from FaID when the constructor did not
                // receive one.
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
                // Going through Fertigungsauftrag means that reading FapAg on a loaded entry may
                // first load the whole order.
                if (_fapAg == null)
                    _fapAg = Fertigungsauftrag.GetPosition(FapAgID);
                return _fapAg;
            }
        }
        #endregion
        #region IDatabaseRow
        /// <summary>
        /// TechPosID is not written and comes back only through the join in Load; Dauer is split
        /// into its value and the ID of its current unit.
        /// </summary>
        public Parameter[] GetSaveParameter()
        {
            return new Parameter[]{
                    new Parameter("DateStart", DateStart)
                    , new Parameter("DateEnde", DateEnde)
                    , new Parameter("fapid", FapAgID)
                    , new Parameter("ArbeitsgangID", AgID)
                    , new Parameter("auftragID", FaID)
                    , new Parameter("fpDauer", Dauer.Wert)
                    , new Parameter("fpDauerWE", Dauer.AktEinheit.ID)
            };
        }

        public void Save()
        {
            using (Transaction t = Transaction.Wrap(dbConn))
                try
                {
                    // New entries are inserted and take the returned ID; existing ones are updated
                    // only when Modified is set, and the flag is cleared in both cases.
                    if (IsNew)
                        ID = dbConn.InsertValues_ID("grobterminierungPosition", GetSaveParameter());
                    else
                    if (Modified)
                        dbConn.UpdateValues("grobterminierungPosition", "gtPositionID = " + ID, GetSaveParameter());
                    Modified = false;
                }
                catch (Exception ex)
                {
                    // Any error rolls back and is rethrown as ApplicationException carrying only
                    // the translated message of the original exception.
                    t.Rollback();
                    throw new ApplicationException(Sprachtools.Translate("{0}", ex.Message));
                }
        }

        public void Delete()
        {
            using (Transaction t = Transaction.Wrap(dbConn))
                try
                {
                    // The object keeps its ID after the row is removed, so IsNew stays false.
                    dbConn.DeleteRow("grobterminierungPosition", "gtPositionID = " + ID);
                }
                catch (Exception ex)
                {
                    t.Rollback();
                    throw new ApplicationException(Sprachtools.Translate("Fehler beim Löschen des Datensatzes: {0}", ex.Message));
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
            // Inner join: an entry whose fapid has no matching position row is treated like a
            // missing entry.
            string strSql =
            @" SELECT gtp.*, fap.TechPosID
               FROM   grobterminierungposition gtp
                        JOIN fertigungsauftragsposition fap ON fap.PositionID = gtp.FapID
               WHERE gtPositionID = " + ID;

            using (DataReaderEx dataReader = dbConn.getResultReaderEx(strSql))
            {
                if (!dataReader.Read())
                    throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die Position konnte nicht gefunden werden."));

                FaID = dataReader.GetInt32("auftragID");
                FapAgID = dataReader.GetInt32("fapid");
                TechPosID = dataReader.GetInt32("TechPosID");
                DateStart = dataReader.GetDateTime("DateStart");
                DateEnde = dataReader.GetDateTime("DateEnde");
                AgID = dataReader.GetInt32("Arbeitsgangid");
                // Rebuilds Dauer from the stored number and the unit looked up by its ID, the
                // reverse of GetSaveParameter.
                Dauer = new WertEinheit(dataReader.GetDecimal("fpDauer"), EinheitenTabelle.GetEinheitByID(dataReader.GetInt32("fpDauerWE")));
            }
        }
        #endregion
        #region Statische Methoden 
        /// <summary>
        /// Prüft ob der Fertigungsauftrag grobterminiert ist
        /// </summary>
        /// <param name="Fertigungsauftrag"></param>
        /// <param name="DBConnection"></param>
        /// <returns></returns>
        public static bool IsGrobTerminiert(PPS.Fertigungsaufträge.Fertigungsauftrag Fertigungsauftrag, DbConnection DBConnection)
        {
            // True as soon as at least one entry exists for the order ID.
            return Convert.ToInt32(DBConnection.getScalar("SELECT COUNT(*) FROM grobterminierungposition WHERE auftragID=" + Fertigungsauftrag.ID)) > 0;
        }

        /// <summary>
        /// Löscht die gesamte Grobterminierung eines Auftrages
        /// </summary>
        /// <param name="Fertigungsauftrag"></param>
        /// <param name="DBConnection"></param>
        public static void TerminierungLöschen(PPS.Fertigungsaufträge.Fertigungsauftrag Fertigungsauftrag, DbConnection DBConnection)
        {
            try
            {
                // Deletes every entry of the order in one statement; on failure the original
                // exception is replaced by a generic translated message.
                DBConnection.nonquery("DELETE FROM grobterminierungposition WHERE auftragID = " + Fertigungsauftrag.ID);
            }
            catch (Exception)
            {
                throw new Exception(Sprachtools.Translate("Einträge konnten nicht gelöscht werden."));
            }
        }

        /// <summary>
        /// lädt die Grobterminierung einer Position anhand der FertigungsauftragsPosition
        /// </summary>
        /// <param name="FapAg"></param>
        /// <returns></returns>
        public static GrobterminierungPosition LadePosition(PPS.Fertigungsaufträge.FertigungsauftragPosition FapAg)
        {
            if (FapAg == null)
                throw new ApplicationException(Sprachtools.Translate("Fertigungsauftragsposition darf nicht NULL sein."));

            // Matches both order and position ID; only the first row read is used, and it is
            // reloaded through the ID constructor in a second query.
            string strSql = "SELECT gtPositionid FROM grobterminierungposition WHERE auftragid = " + FapAg.AuftragID + " AND  fapid=" + FapAg.ID;

            using (DataReaderEx dataReader = DbConnection.Current.getResultReaderEx(strSql))
                if (dataReader.Read())
                    return new GrobterminierungPosition(dataReader.GetInt32("gtPositionid"));

            // A position without an entry yields null rather than an exception.
            return null;
        }

        /// <summary>
        /// Laed die ID der Grobterminierung einer Fertigungsauftragsposition
        /// </summary>
        /// <param name="fapAgID">ID der FAP</param>
        /// <returns>int ID der Grobterminierungsposition</returns>
        public static int GetID(int fapAgID)
        {
            // Stays 0 when the position has no entry.
            int returnValue = 0;
            // GrobTerminierung laden
            string strSql = string.Format("SELECT gtPositionID FROM grobterminierungposition WHERE fapid = {0}", fapAgID);

            using (IDataReaderEx dataReader = DbConnection.Current.getResultReaderEx(strSql))
                if (dataReader.Read())
                    returnValue = dataReader.GetInt32("gtPositionID");

            return returnValue;
        }

        /// <summary>
        /// Lädt alle GrobterminierungsPositionen zu einem Fertigungsauftrag
        /// </summary>
        /// <param name="FaID"></param>
        /// <returns></returns>
        public static List<GrobterminierungPosition> LadePositionen(int FaID)
        {
            List<GrobterminierungPosition> positionen = new List<GrobterminierungPosition>();

            // Sorted by start date ascending, equal dates by descending ID; each row is reloaded
            // by ID, so n rows cost n+1 queries, and a row without matching position throws.
            using (DataReaderEx reader = DbConnection.Current.getResultReaderEx(
                  " SELECT * FROM grobterminierungposition WHERE auftragid = " + FaID + " ORDER BY datestart, gtPositionid DESC"))
            {
                while (reader.Read())
                {
                    GrobterminierungPosition position = new GrobterminierungPosition(reader.GetInt32("gtPositionid"));
                    positionen.Add(position);
                }
            }
            // Empty when the order has no entries.
            return positionen;
        }
        #endregion
    }
}
