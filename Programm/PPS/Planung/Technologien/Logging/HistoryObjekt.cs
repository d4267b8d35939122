/*
 * Holds one change to a record (old and new value, field, number, label and reason), and Save
 * turns it into a History.SaveLogInfo call that writes one row to LoggingTabelle. History's query
 * methods reuse the class as a read-only row, creating instances with a null record and filling
 * only Bezeichnung, DatumÄnderung and UserName. Callers set the public fields first and then call
 * Save.
 */
using System;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Globalization;
using PPS.Planung.Technologien.Logging;

namespace PPS.Planung.Technologien.Logging
{
    /// <summary>
    /// Objekt in der Historie
    /// </summary>
    public class HistoryObjekt
    {
        #region Felder
        public IDatensatz Datensatz;
        public object OldValue, NewValue;
        public string Feldname;
        public string Nummer;
        public string Bezeichnung;
        public HistoryTables Tabelle;
        public LogReason LogReason;
        private DateTime aenderDate;
        /// <summary>
        /// When false, Save passes empty number and label, so the log text names neither.
        /// </summary>
        public bool SaveNrBez = true;
        public string CopyFrom = "";
        public string UserName;
        #endregion

        #region Properties
        public DateTime DatumÄnderung
        {
            get { return aenderDate; }
            set { aenderDate = value; }
        }
        #endregion

        #region Konstruktor
        /// <summary>
        /// Konstruktor der Klasse
        /// </summary>
        /// <param name="ds">welcher Datensatz</param>
        /// <param name="table">in welcher Tabelle</param>
        public HistoryObjekt(IDatensatz ds, HistoryTables table)
        {
            this.Tabelle = table;
            this.Datensatz = ds;
        }
        #endregion

        /// <summary>
        /// Schreibt Objekt in die Datenbank
        /// </summary>
        public void Save()
        {
            // Without a record nothing is written, as with the rows History reads back.
            if (Datensatz != null)
            {
                string oldV = "", newV = "", r = "";

                // A null value becomes "", and SaveLogInfo then leaves out the old or new value
                // part of the text.
                if (OldValue != null)
                    oldV = OldValue.ToString();
                if (NewValue != null)
                    newV = NewValue.ToString();

                // Any reason other than created or deleted is logged as changed.
                if (this.LogReason == LogReason.wurdeAngelegt)
                {
                    r = Sprachtools.Translate(" wurde angelegt");
                }
                else if (this.LogReason == LogReason.wurdeGelöscht)
                {
                    r = Sprachtools.Translate(" wurde gelöscht");
                }
                else
                {
                    r = Sprachtools.Translate(" wurde verändert");
                }

                try
                {
                    // With a non-empty CopyFrom, the text gets " als Kopie von " plus that number.
                    if (CopyFrom == "")
                    {
                        if (SaveNrBez)
                            History.SaveLogInfo(oldV, newV, r, Nummer, Bezeichnung, Feldname, Datensatz, Tabelle);
                        else
                            History.SaveLogInfo(oldV, newV, r, "", "", Feldname, Datensatz, Tabelle);
                    }
                    else
                    {
                        if (SaveNrBez)
                            History.SaveLogInfo(oldV, newV, r, Nummer, Bezeichnung, Feldname, Datensatz, Tabelle, CopyFrom);
                        else
                            History.SaveLogInfo(oldV, newV, r, "", "", Feldname, Datensatz, Tabelle, CopyFrom);

                        // This reset runs only after a successful write, so a later Save on the
                        // same object is not marked as a copy again.
                        CopyFrom = "";
                    }

                }
                catch (Exception e)
                {
                    // Exceptions from the write are swallowed, so the caller cannot tell that no
                    // row was saved.
                    e.ToString();
                }

            }
        }
    }
}
