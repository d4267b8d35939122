using System;
using DatabaseLibrary;

namespace WaWi.Berichtsgenerator.SpezialBerichte
{
    /// <summary>
    /// Basis der Spezialberichte: ein Kopfsatz in der Tabelle spezialberichte (ID und Typ),
    /// die Filterdaten speichert und löscht jeder Bericht selbst in SaveReport/DeleteReport.
    /// </summary>
    public abstract class Spezialbericht
    {
        /// <summary>
        /// Verbindung, auf der der Bericht geladen und gespeichert wird.
        /// </summary>
        protected DbConnection _dbConn;

        /// <summary>
        /// ID des Kopfsatzes, 0 solange der Bericht nicht gespeichert ist.
        /// </summary>
        public int ID { get; private set; }

        /// <summary>
        /// Art des Berichts.
        /// </summary>
        public SpezialberichtTyp SpezialberichtTyp { get; private set; }

        /// <summary>
        /// Neuer, noch nicht gespeicherter Bericht.
        /// </summary>
        protected Spezialbericht(SpezialberichtTyp typ)
        {
            _dbConn = DbConnection.Current;
            SpezialberichtTyp = typ;
        }

        /// <summary>
        /// Lädt den Kopfsatz eines gespeicherten Berichts.
        /// </summary>
        protected Spezialbericht(int spezialberichtId)
        {
            _dbConn = DbConnection.Current;
            object typ = _dbConn.getScalar("SELECT eTyp FROM spezialberichte WHERE SpezialberichtID = ?", new Parameter("SpezialberichtID", spezialberichtId));
            if (typ == null || typ is DBNull)
                throw new ApplicationException("Datensatz nicht gefunden.");
            ID = spezialberichtId;
            SpezialberichtTyp = (SpezialberichtTyp)Convert.ToInt32(typ);
        }

        /// <summary>
        /// Speichert einen neuen Bericht: erst den Kopfsatz (dabei erhält er seine ID), dann die Daten des Berichts.
        /// </summary>
        public void Save()
        {
            if (ID == 0)
            {
                ID = _dbConn.InsertValues_ID("spezialberichte", new Parameter("eTyp", (int)SpezialberichtTyp));
            }
            SaveReport();
        }

        /// <summary>
        /// Löscht die Daten des Berichts und seinen Kopfsatz.
        /// </summary>
        public void Delete()
        {
            if (ID == 0)
                return;
            DeleteReport();
            _dbConn.nonquery("DELETE FROM spezialberichte WHERE SpezialberichtID = ?", new Parameter("SpezialberichtID", ID));
            ID = 0;
        }

        /// <summary>
        /// Speichert die Daten des Berichts; der Kopfsatz hat dann schon seine ID.
        /// </summary>
        protected abstract void SaveReport();

        /// <summary>
        /// Löscht die Daten des Berichts; der Kopfsatz wird danach gelöscht.
        /// </summary>
        protected abstract void DeleteReport();
    }
}
