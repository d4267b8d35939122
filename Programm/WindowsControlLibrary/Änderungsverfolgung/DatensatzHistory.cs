/*
 * Collects change-log entries for one record of one history module and writes them to the history
 * table. The Log methods build HistoryEntry objects and hand them to AddEntry. AddEntry tracks
 * them in sessionEntries and either saves them at once or queues them in unsavedEntries until Save
 * writes them or Discard drops them. OnUpdateValue turns a field's old and new values into such
 * entries. LoadHistoryEntries returns pending entries together with those stored in the database,
 * and Delete clears the stored history and leaves only a deletion entry.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.Änderungsverfolgung
{
    public class DatensatzHistory
    {
        /// <summary>
        /// Every entry logged since this object was created, searched when a field entry may be
        /// reused; only Delete and Discard shrink it.
        /// </summary>
        private readonly List<HistoryEntry> sessionEntries = new List<HistoryEntry>();
        /// <summary>
        /// Entries waiting for Save; Discard drops them and Save empties the list after writing
        /// them.
        /// </summary>
        private readonly List<HistoryEntry> unsavedEntries = new List<HistoryEntry>();

        /// <summary>
        /// Both arguments are required, and null for either throws ArgumentNullException.
        /// </summary>
        public DatensatzHistory(HistoryModul HistoryModul, IDatensatz Datensatz)
        {
            this.HistoryModul = HistoryModul ?? throw new ArgumentNullException(nameof(HistoryModul));
            this.Datensatz = Datensatz ?? throw new ArgumentNullException(nameof(Datensatz));
        }

        /// <summary>
        /// When false, AddEntry ignores every entry, including those logged with InstantSave.
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Enthält das Modul, zu dem der Verlauf gehört.
        /// </summary>
        public HistoryModul HistoryModul { get; }

        /// <summary>
        /// Enthält den Datensatz zu dem der Verlauf sich bezieht.
        /// </summary>
        internal IDatensatz Datensatz { get; }

        /// <summary>
        /// The source record is turned into text with ObjectToString, so a null source becomes an
        /// empty string.
        /// </summary>
        public void LogDatensatzKopiert(object UrsprungsDatensatz, bool InstantSave = false)
        {
            var histEntry = new HistoryEntry(this, ObjectToString(UrsprungsDatensatz), "")
            {
                Änderungsstatus = Änderungsstatus.DatensatzKopiert
            };
            AddEntry(histEntry, InstantSave);
        }

        public void LogDatensatzErstellt(string UrsprungsDatensatz = null, bool InstantSave = false)
        {
            var histEntry = new HistoryEntry(this, UrsprungsDatensatz, "")
            {
                Änderungsstatus = Änderungsstatus.DatensatzErstellt
            };
            AddEntry(histEntry, InstantSave);
        }

        /// <summary>
        /// Without a name, the record's own text from ObjectToString is used.
        /// </summary>
        public void LogDatensatzGelöscht(string DatensatzBezeichnung = null, bool InstantSave = false)
        {
            var histEntry = new HistoryEntry(this, DatensatzBezeichnung ?? ObjectToString(Datensatz), "")
            {
                Änderungsstatus = Änderungsstatus.DatensatzGelöscht
            };
            AddEntry(histEntry, InstantSave);
        }

        /// <summary>
        /// Within one session a field keeps a single FeldGeändert entry whose value is overwritten.
        /// If that entry is already in unsavedEntries it is not added there a second time.
        /// </summary>
        public void LogFeldGeändert(string Feld, object NeuerWert, bool InstantSave = false)
        {
            var histEntry = sessionEntries.Where(w => w.Feld == Feld && w.Änderungsstatus == Änderungsstatus.FeldGeändert).FirstOrDefault()
                                    ?? new HistoryEntry(this, "", Feld) { Änderungsstatus = Änderungsstatus.FeldGeändert };
            histEntry.Wert = ObjectToString(NeuerWert);
            AddEntry(histEntry, InstantSave);
        }

        public void LogFeldGeändertUnbekannt(string Feld, bool InstantSave = false)
        {
            // Reuse matches on both field and status, so one session can hold a FeldGeändert and a
            // FeldGeändertUnbekannt entry for the same field; this kind carries no value.
            var histEntry = sessionEntries.Where(w => w.Feld == Feld && w.Änderungsstatus == Änderungsstatus.FeldGeändertUnbekannt).FirstOrDefault()
                                    ?? new HistoryEntry(this, "", Feld) { Änderungsstatus = Änderungsstatus.FeldGeändertUnbekannt };
            AddEntry(histEntry, InstantSave);
        }

        /// <summary>
        /// Unlike field changes, each position call creates a new entry, so two calls for the same
        /// position give two entries; Feld holds the position type and Wert its label.
        /// </summary>
        public void LogPositionGeändert(string PositionTyp, string PositionBezeichnung, bool InstantSave = false)
        {
            var histEntry = new HistoryEntry(this, "", "")
            {
                Feld = PositionTyp,
                Wert = PositionBezeichnung,
                Änderungsstatus = Änderungsstatus.PositionGeändert
            };
            AddEntry(histEntry, InstantSave);
        }

        public void LogPositionGelöscht(string PositionTyp, string PositionBezeichnung, bool InstantSave = false)
        {
            var histEntry = new HistoryEntry(this, "", "")
            {
                Feld = PositionTyp,
                Wert = PositionBezeichnung,
                Änderungsstatus = Änderungsstatus.PositionGelöscht
            };
            AddEntry(histEntry, InstantSave);
        }

        public void LogPositionHinzugefügt(string PositionTyp, string PositionBezeichnung, bool InstantSave = false)
        {
            var histEntry = new HistoryEntry(this, "", "")
            {
                Feld = PositionTyp,
                Wert = PositionBezeichnung,
                Änderungsstatus = Änderungsstatus.PositionHinzugefügt
            };
            AddEntry(histEntry, InstantSave);
        }

        /// <summary>
        /// Key entries follow the same pattern, with a new entry for each call, the type in Feld
        /// and the label in Wert.
        /// </summary>
        public void LogSchlüsselAusgeliehen(string Schlüsseltyp, string Schlüsselbezeichnung, bool InstantSave = false)
        {
            var histEntry = new HistoryEntry(this, "", "")
            {
                Feld = Schlüsseltyp,
                Wert = Schlüsselbezeichnung,
                Änderungsstatus = Änderungsstatus.SchlüsselAusgeliehen
            };
            AddEntry(histEntry, InstantSave);
        }

        public void LogSchlüsselZurückgegeben(string Schlüsseltyp, string Schlüsselbezeichnung, bool InstantSave = false)
        {
            var histEntry = new HistoryEntry(this, "", "")
            {
                Feld = Schlüsseltyp,
                Wert = Schlüsselbezeichnung,
                Änderungsstatus = Änderungsstatus.SchlüsselZurückgegeben
            };
            AddEntry(histEntry, InstantSave);
        }

        public void LogSchlüsselAusgebucht(string Schlüsseltyp, string Schlüsselbezeichnung, bool InstantSave = false)
        {
            var histEntry = new HistoryEntry(this, "", "")
            {
                Feld = Schlüsseltyp,
                Wert = Schlüsselbezeichnung,
                Änderungsstatus = Änderungsstatus.SchlüsselAusgebucht
            };
            AddEntry(histEntry, InstantSave);
        }

        public void LogSchlüsselHinzugefügt(string Schlüsseltyp, string Schlüsselbezeichnung, bool InstantSave = false)
        {
            var histEntry = new HistoryEntry(this, "", "")
            {
                Feld = Schlüsseltyp,
                Wert = Schlüsselbezeichnung,
                Änderungsstatus = Änderungsstatus.SchlüsselHinzugefügt
            };
            AddEntry(histEntry, InstantSave);
        }

        public void LogSchlüsselEntfernt(string Schlüsseltyp, string Schlüsselbezeichnung, bool InstantSave = false)
        {
            var histEntry = new HistoryEntry(this, "", "")
            {
                Feld = Schlüsseltyp,
                Wert = Schlüsselbezeichnung,
                Änderungsstatus = Änderungsstatus.SchlüsselEntfernt
            };
            AddEntry(histEntry, InstantSave);
        }

        private void AddEntry(HistoryEntry HistoryEntry, bool InstantSave)
        {
            if (Enabled)
            {
                // The Contains checks keep a reused field entry from being listed twice when it is
                // logged again.
                if (!sessionEntries.Contains(HistoryEntry))
                {
                    sessionEntries.Add(HistoryEntry);
                }
                if (InstantSave)
                {
                    // Entries saved here never enter unsavedEntries, so they also skip the
                    // 100-character truncation in Save.
                    HistoryEntry.Save();
                }
                else
                {
                    if (!unsavedEntries.Contains(HistoryEntry))
                    {
                        unsavedEntries.Add(HistoryEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Löscht alle Verlaufseinträge zu einem Datensatz aus der Datenbank
        /// </summary>
        public void Delete(string DatensatzBezeichnung = null)
        {
            // Removes every stored entry for this module and record, then empties both lists so no
            // older pending entry is written afterwards.
            DatabaseLibrary.DbConnection.Current.nonquery(" DELETE FROM history" +
                                      " WHERE eHistoryModul = " + HistoryModul.ID + " AND DatensatzID=" + Datensatz.ID);
            sessionEntries.Clear();
            unsavedEntries.Clear();
            // The deletion entry is then the only history left; if Enabled is false, not even that
            // entry is written.
            LogDatensatzGelöscht(DatensatzBezeichnung, false);
            Save();
        }

        public List<HistoryEntry> LoadHistoryEntries()
        {
            // Pending entries come first in reverse order of logging, so A, B and C logged in that
            // order become C, B, A, followed by the stored rows in query order.
            List<HistoryEntry> histEntries = new();
            foreach (var histentry in unsavedEntries)
            {
                histEntries.Insert(0, histentry);
            }
            using (IDataReaderEx dbread = DatabaseLibrary.DbConnection.Current.getResultReaderEx(HistoryModul.GetHistoryQuery(null, null, null, null, Datensatz.ID, true)))
            {
                while (dbread.Read())
                {


                    var histentry = new HistoryEntry(this, dbread);
                    // For the two spellings of this field name, only the first 22 characters, the
                    // words before " VK", are translated and the rest is appended after a space;
                    // other names are translated whole.
                    histentry.Feld = histentry.Feld is "Keine Preise speichern VK" or "Keine Preise Speichern VK"
                        ? Sprachtools.TranslateVar(histentry.Feld.Substring(0, 22)) + " " + histentry.Feld.Substring(22, histentry.Feld.Length - 22)
                        : Sprachtools.TranslateVar(histentry.Feld);
                    // Values are translated too, so the returned text can differ from what is
                    // stored.
                    histentry.Wert = Sprachtools.TranslateVar(histentry.Wert);
                    histEntries.Add(histentry);
                }

                return histEntries;
            }
        }

        public void OnUpdateValue(string Feld, object OldValue, object NewValue)
        {
            // Without a logged-in user, nothing is recorded.
            if (User.Current == null)
            {
                return;
            }

            // Two database rows that DatensatzToolkit.Vergleich finds equal, two nulls, or equal
            // objects all count as no change.
            if ((OldValue is IDatenbankZeile dbzOldValue && NewValue is IDatenbankZeile dbzNewValue && DatensatzToolkit.Vergleich(dbzOldValue, dbzNewValue)) || ((OldValue == null && NewValue == null) || object.Equals(OldValue, NewValue)))
            {
                return;
            }
            // Both sides are reduced to text: ZJson through GetString, and null or "{}" to an
            // empty string, so changing null to an empty JSON object logs nothing.
            string o = OldValue is DatabaseLibrary.JSON.ZJson oldZ
                ? oldZ.GetString()
                : (OldValue is null || OldValue.ToString() == "{}") ? "" : OldValue.ToString();

            string n = NewValue is DatabaseLibrary.JSON.ZJson newZ
                ? newZ.GetString()
                : (NewValue is null || NewValue.ToString() == "{}") ? "" : NewValue.ToString();
            if (object.Equals(o,n))
            {
                return;
            }

            // New strings that are rich text or longer than 200 characters, and arrays, are logged
            // as a change without a value.
            if ((NewValue is string newstring && (RichTextConverter.IsRichText(newstring) || newstring.Length > 200)) || NewValue is Array)
            {
                LogFeldGeändertUnbekannt(Feld);
                return;
            }

            // Logged without InstantSave, so the entry waits for Save.
            LogFeldGeändert(Feld, NewValue);
        }

        /// <summary>
        /// Pending entries leave sessionEntries as well, so the next LogFeldGeändert for such a
        /// field builds a new entry instead of reusing the discarded one.
        /// </summary>
        public void Discard()
        {
            foreach (var item in unsavedEntries)
            {
                sessionEntries.Remove(item);
            }

            unsavedEntries.Clear();
        }

        public void Save()
        {
            foreach (var item in unsavedEntries)
            {
                // A value over 100 characters is cut to 97 characters plus "...", exactly 100; for
                // example, a 150-character value becomes 100 characters.
                if(item.Wert.Length > 100)
                {
                    item.Wert = item.Wert.Substring(0, 97) + "...";
                }
                item.Save();
            }
            // The list is emptied once all entries are written, so a second Save writes nothing
            // new.
            unsavedEntries.Clear();
        }

        /// <summary>
        /// Null becomes an empty string, booleans become "Ja" or "Nein", DateTime and ZephirDate go
        /// through Format.Date, and anything else uses ToString.
        /// </summary>
        private static string ObjectToString(object Obj)
        {
            string str;

            switch (Obj)
            {
                case null: str = string.Empty; break;
                case string s: str = s; break;
                case DateTime dt: str = Format.Date((DateTime?)dt); break;
                case ZephirDate zn: str = Format.Date(zn); break;
                case bool b: str = b ? "Ja" : "Nein"; break;
                default: str = Obj.ToString(); break;
            }

            return str;
        }
    }
}
