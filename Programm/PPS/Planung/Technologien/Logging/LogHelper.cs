using System;
using System.Collections.Generic;
using DatabaseLibrary.Base;
using DatabaseLibrary;
using PPS.Konstanten;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using PPS.Betriebsmittel;

namespace PPS.Planung.Technologien.Logging
{
    /// <summary>
    /// Hilfsklasse, die so eingebunden werden soll:
    /// 1) Ändert sich die Nummer zur Änderung, dann Nummer wie üblich im LogDatensatz ändern und AendereNummer() aufrufen
    /// 2) Nach jeder Datensatz-relevanten Änderung im Formular wird CheckAndChange aufgerufen mit dem momentanen Wert des Datensatzes und falls diese unterschiedlich sind,
    ///    wird das alles protokoliert. Die Einträge werden in der Tabelle "LoggingTabelle" gespeichert.
    /// 3) Nach jeder Änderung muss Save aufgerufen werden, was alle Logs in die Datenbank schreibt. (In allen Standard-Methoden ist das drin)
    /// </summary>
    public class HistoryLogHelper
    {
        #region Felder
        private List<HistoryCheckEntry> historyCheckEntries;
        private IDatensatz logDatensatz;
        private HistoryTables histTable;
        private bool enabled;

        private string alteNummer;
        private bool nummerGeaendert;
        #endregion

        #region Konstruktor
        /// <summary>
        /// Konstruiert den HistoryLogHelper.
        /// </summary>
        /// <param name="logDatensatz">Datensatz zum Protokollieren</param>
        /// <param name="histTable">Tabelle zu den Datensaetzen</param>
        public HistoryLogHelper(IDatensatz logDatensatz, HistoryTables histTable)
        {
            this.historyCheckEntries = new List<HistoryCheckEntry>();
            this.logDatensatz = logDatensatz;
            this.histTable = histTable;
            enabled = true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Ob geloggt werden soll.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
        #endregion

        #region Methoden

        /// <summary>
        /// Für das Protokollieren von Nummernänderung. Muss zwangsläufig aufgerufen werden, falls Nummer geändert wird.
        /// </summary>
        /// <param name="alteNummer">Nummer vor der Änderung</param>
        /// <param name="neueNummer">Nummer nach der Änderung</param>
        public void AendereNummer(string alteNummer, string neueNummer)
        {
            // The old number is kept for the log prefix until Save or Reject, so the entries still
            // name the record as it was before the renumbering.
            if (alteNummer != neueNummer && enabled)
            {
                this.alteNummer = alteNummer;
                this.nummerGeaendert = true;
                AddEntry(new HistoryCheckEntry("", neueNummer, PPS.Konstanten.Konstanten.NUMMER_PROPNAME));
            }
        }

        /// <summary>
        /// Protokolliert den Datensatz, sollten aufgelaufene Änderungen vorhanden sein/von Neuanlage die Rede sein.
        /// </summary>
        public void Save()
        {
            // A new record gets a single creation entry. Any collected field changes are not
            // logged in that case, but are still discarded by Reject.
            if (!logDatensatz.IsNew)
            {
                foreach (HistoryCheckEntry entry in historyCheckEntries)
                {
                    // Only the new value (neuerWert) appears in the text, and the old value is not
                    // logged. The filterString serves as the field name.
                    History.SaveLogInfo(
                        BuildPraefixString() + "'" + entry.filterString + "' " + Sprachtools.Translate("wurde geändert") + ": " + entry.neuerWert.ToString(),
                        logDatensatz,
                        histTable);
                }
            }
            else
            {
                LogCreation();
            }
            // Pending entries and the number-changed flag are reset after every Save, so the next
            // Save does not repeat them.
            Reject();
        }

        /// <summary>
        /// Protokolliert die Neuanlage in der Historie.
        /// </summary>
        private void LogCreation()
        {
            History.SaveLogInfo(BuildPraefixString() + PPS.Konstanten.Konstanten.NEU_PROPNAME, logDatensatz, histTable);
        }

        /// <summary>
        /// Löscht die vom aktuellen Benutzer angelegten Verlaufseinträge des Datensatzes. ACHTUNG!!! Nicht umkehrbar.
        /// </summary>
        public void Delete()
        {
            try
            {
                DbConnection.Current.BeginTransaction_OBSOLETE();
                // Only the current user's entries are deleted. The name is quoted by doubling
                // single quotes. Errors roll back and are swallowed.
                DbConnection.Current.DeleteMultipleRows("LoggingTabelle",
                    "aUsername='" + (User.Current.VollName ?? "").Replace("\\", "\\\\").Replace("'", "''") + "' and DatenSatzID=" + logDatensatz.ID.ToString() + " and tabellenID=" + histTable.ID.ToString());
                
                DbConnection.Current.Commit_OBSOLETE();
            }
            catch (Exception) { DbConnection.Current.Rollback_OBSOLETE(); }
        }

        /// <summary>
        /// Verwirft angezulegte Änderungen.
        /// </summary>
        public void Reject()
        {
            historyCheckEntries.Clear();
            nummerGeaendert = false;
        }
        #endregion

        #region Weitere Methoden
        /// <summary>
        /// Fügt dem Protokolldatensatz einen Eintrag hinzu.
        /// </summary>
        /// <param name="entry">Logeintrag</param>
        /// <param name="pruefen">Ob vorher nach alten Einträgen gesucht werden soll/ob diese überschrieben bzw. gelöscht werden sollen</param>
        public void AddEntry(HistoryCheckEntry entry, bool pruefen)
        {
            if (enabled)
            {
                if (pruefen)
                {
                    // An earlier entry for the same field is replaced, and the new entry keeps its
                    // old value, so only the last change is logged and a change back logs nothing.
                    HistoryCheckEntry vorher = historyCheckEntries.Find(loop => loop.filterString == entry.filterString);
                    if (vorher != null)
                    {
                        entry.alterWert = vorher.alterWert;
                    }
                    historyCheckEntries.RemoveAll(loop => loop.filterString == entry.filterString);
                    // Unchanged values are not recorded when checking is on.
                    if (entry.alterWert != entry.neuerWert)
                    {
                        historyCheckEntries.Add(entry);
                    }
                }
                else
                {
                    historyCheckEntries.RemoveAll(loop => loop.alterWert == entry.alterWert && loop.neuerWert == entry.neuerWert && loop.filterString == entry.filterString);
                    historyCheckEntries.Add(entry);
                }
            }
        }

        /// <summary>
        /// Fügt dem Protokolldatensatz einen Eintrag hinzu und prüft vorher, ob alter Eintrag überschrieben oder gelöscht werden muss.
        /// </summary>
        /// <param name="entry">Logeintrag</param>
        public void AddEntry(HistoryCheckEntry entry)
        {
            AddEntry(entry, true);
        }

        /// <summary>
        /// Baut Präfix für Logeintrag anhand des im Konstruktor übergebenen Datensatzes.
        /// </summary>
        /// <returns>String, der gewünschten Aufbau hat</returns>
        private string BuildPraefixString()
        {
            // The cast throws if the record is not an AbstractDetaildatensatz. After a
            // renumbering, the old number is shown.
            string nummer = (nummerGeaendert) ? alteNummer : ((AbstractDetaildatensatz)this.logDatensatz).Nummer;
            string bezeichnung = ((AbstractDetaildatensatz)this.logDatensatz).Bezeichnung;
            return Sprachtools.Translate("[ Nr. {0}, {1} ] ", nummer, bezeichnung);
        }
        #endregion
    }

    /// <summary>
    /// Einträge für zu protokollierende Datensätze, die mehr als die normalen Datentypen aufwarten können.
    /// </summary>
    public class HistoryCheckEntry
    {
        public string alterWert, neuerWert;
        public string filterString;

        /// <summary>
        /// Noramler String
        /// </summary>
        public HistoryCheckEntry(string s1, string s2, string filter)
        {
            this.alterWert = s1;
            this.neuerWert = s2;
            this.filterString = filter;

            // Nulls become "", so a null and an empty value compare equal and are treated as
            // unchanged.
            if (alterWert == null) alterWert = "";
            if (neuerWert == null) neuerWert = "";
            if (filterString == null) filterString = "";
        }

        /// <summary>
        /// Decimal
        /// </summary>
        public HistoryCheckEntry(decimal d1, decimal d2, string filter)
        {
            alterWert = Format.NKSMinAnzeige(d1);
            neuerWert = Format.NKSMinAnzeige(d2);

            // The shorter formatted decimal is padded with trailing zeros to the length of the
            // other when it has decimal places, so that only values that differ numerically
            // compare unequal. Example: "1,5" and "1,50" become "1,50" and "1,50"; "3" stays "3".
            if (alterWert.Length < neuerWert.Length)
            {
                this.alterWert = machLaengeGleich(this.alterWert, this.neuerWert);
            }
            else
            {
                this.neuerWert = machLaengeGleich(this.neuerWert, this.alterWert);
            }

            this.filterString = filter;
        }

        /// <summary>
        /// WertEinheit
        /// </summary>
        public HistoryCheckEntry(WertEinheit w1, WertEinheit w2, string filter)
            : this((w1 == null) ? 0 : w1.Wert, (w2 == null) ? 0 : w2.Wert, filter)
        {
        }

        /// <summary>
        /// Datum
        /// </summary>
        public HistoryCheckEntry(DateTime dt1, DateTime dt2, string filter)
            : this(dt1.ToShortDateString(), dt2.ToShortDateString(), filter)
        {
        }

        /// <summary>
        /// Appends zeros on the right, only when the text already has decimal places, so the
        /// value stays the same.
        /// </summary>
        private string machLaengeGleich(string kurz, string lang)
        {
            if (!kurz.Contains(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator))
                return kurz;
            int diff = lang.Length - kurz.Length;
            for (int i = 0; i < diff; i++)
            {
                kurz += "0";
            }
            return kurz;
        }
    }
}
