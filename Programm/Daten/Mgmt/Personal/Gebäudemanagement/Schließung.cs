/*
 * Maps one row of the schliessungen table, keyed by GruppenID, to a group that holds a list of
 * Schließberechtigung entries linked through the schliessungen_zuo table. For an admin group no
 * link rows are used: the list is filled lazily with every row of schliessberechtigungen, and Add,
 * Remove and Clear do nothing. Save updates the group row and, inside a transaction, compares the
 * stored links with the in-memory list, deleting links that are gone and inserting new ones. The
 * read-only views return sorted copies or freshly queried objects, so changes to the list must go
 * through Add, Remove, Clear or the setter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using WindowsControlLibrary.Globalization;

using Parameter = DatabaseLibrary.Parameter;
using DatabaseLibrary.Base;
using DatabaseLibrary;

namespace Daten.Mgmt.Personal.Gebäudemanagement
{
    #region Schließung

    public class Schließung : IDatensatz, IDatabaseRow
    {
        private int schließungID;
        private string bezeichnung;
        private string kennzeichen;
        /// <summary>
        /// When true, the list stands for every permission in the database, and Save writes no link
        /// rows.
        /// </summary>
        private bool hatAdminBerechtigungen;
        private bool isNew;
        private bool deleted;
        private bool dirty;

        protected DatabaseLibrary.DbConnection dbConn
        {
            get { return DbConnection.Current; }
        }

        private List<Schließberechtigung> schließberechtigungen = new List<Schließberechtigung>();

        /// <summary>
        /// Neue Schließung erzeugen, so dass beim Import von Daten eine GruppenID zur Verfügung gestellt wird.
        /// </summary>
        public Schließung()
        {
            // Inserts the row immediately with an empty aKennzeichen; the object is not marked
            // modified.
            this.isNew = true;

            this.schließungID = this.dbConn.NextAvailableID("schliessungen", "GruppenID");

            dbConn.InsertValues("schliessungen", new Parameter("GruppenID", this.schließungID),
                                                new Parameter("aKennzeichen", ""));
        }

        public Schließung(int ID)
        {
            this.schließungID = ID;
            // Load runs first so that the admin flag is known before deciding whether to read link
            // rows; for an admin group the list stays empty until the getter fills it.
            this.Load();

            if (!HatAdminBerechtigungen)
            {
                foreach (var berechtigung in this.dbConn.getmore("SELECT BerechtigungsID FROM schliessungen_zuo WHERE GruppenID=" + this.ID + " ORDER BY BerechtigungsID"))
                {
                    // The cast requires the column value to be a boxed int; any other numeric type
                    // throws InvalidCastException.
                    this.schließberechtigungen.Add(new Schließberechtigung((int)berechtigung[0]));
                }
            }
        }

        public Schließung(Schließung kopie)
        {
            // The copy keeps the same ID, so saving it updates the source's row; its isNew and
            // dirty flags stay false.
            this.schließungID = kopie.ID;
            this.kennzeichen = kopie.kennzeichen;
            this.bezeichnung = kopie.bezeichnung;
            // The copy gets its own list instance holding the same permissions as the source.
            // The admin flag is not copied and stays false.
            this.schließberechtigungen = kopie.schließberechtigungen != null ? new List<Schließberechtigung>(kopie.schließberechtigungen) : null;
        }

        /// <summary>
        /// Die ID der Schließung.
        /// </summary>
        public int ID
        {
            // Any non-positive stored ID is reported as 0.
            get { return this.schließungID > 0 ? this.schließungID : 0; }
        }

        public string Kennzeichen
        {
            get { return this.kennzeichen; }

            set { this.kennzeichen = value; }
        }

        public string Bezeichnung
        {
            get { return this.bezeichnung; }

            set { this.bezeichnung = value; }
        }

        public bool HatAdminBerechtigungen
        {
            get { return this.hatAdminBerechtigungen; }

            set
            {
                bool warAdmin = this.hatAdminBerechtigungen;
                this.hatAdminBerechtigungen = value;

                // Turning admin off drops the full list the getter may have loaded, so that Save
                // does not insert every permission as a link row.
                if (!value && warAdmin)
                    this.schließberechtigungen.Clear();
            }
        }

        public string Datastring
        {
            get
            {
                // Starts from an empty string rather than Kennzeichen, so it never returns null:
                // with both labels null it gives "", with only Bezeichnung "X" it gives " • X".
                String kennzeichenbezeichnung = String.Empty;

                if (!String.IsNullOrEmpty(this.kennzeichen))
                {
                    kennzeichenbezeichnung = this.kennzeichen;
                }

                if (!String.IsNullOrEmpty(this.bezeichnung))
                {
                    kennzeichenbezeichnung += " • " + this.bezeichnung;
                }

                return kennzeichenbezeichnung;
            }
        }

        public string SchließungsString
        {
            get
            {
                // Unlike Datastring, this returns null when both Kennzeichen and Bezeichnung are
                // null.
                var kennzeichenbezeichnung = kennzeichen;

                if (!String.IsNullOrEmpty(this.bezeichnung))
                {
                    kennzeichenbezeichnung += " • " + this.bezeichnung;
                }

                return kennzeichenbezeichnung;
            }
        }

        public List<Schließberechtigung> Schließberechtigungen
        {
            get
            {
                // The full load happens only while the list is empty, so with an empty permission
                // table the query repeats on every access.
                if (this.hatAdminBerechtigungen && this.schließberechtigungen.Count == 0)
                {
                    foreach (var berechtigung in this.dbConn.getmore("SELECT BerechtigungsID FROM schliessberechtigungen ORDER BY BerechtigungsID"))
                    {
                        this.schließberechtigungen.Add(new Schließberechtigung((int)berechtigung[0]));
                    }
                }

                // Each call returns a new list sorted by facility type, then by Kennzeichen, so
                // adding to the returned list does not change the group.
                return this.schließberechtigungen.OrderBy(sb => sb.SchließanlagenTyp).ThenBy(sb => sb.SchlienßanlageKennzeichen).ToList();
            }

            set { this.schließberechtigungen = value; }
        }

        public List<Schließberechtigung> SchließberechtigungenAll
        {
            get
            {
                var Sbs = new List<Schließberechtigung>();

                // Queries the current link rows on every access and builds new objects each time,
                // unordered and ignoring unsaved in-memory changes.
                foreach (var berechtigung in this.dbConn.getmore("SELECT BerechtigungsID FROM schliessungen_zuo WHERE GruppenID=" + this.ID))
                {
                    Sbs.Add(new Schließberechtigung((int)berechtigung[0]));
                }

                return Sbs;
            }
        }

        public List<Object> SchließanlagenObjekte
        {
            get
            {
                // Checks the field, not the getter, so an admin group whose list has not yet been
                // loaded returns null.
                if (this.schließberechtigungen.Count == 0)
                    return null;

                var Anlagenliste = new List<Object>();
                var Standortliste = new List<Standort>();
                var Gebäudeliste = new List<Gebäude>();
                var Bereichliste = new List<Gebäudebereich>();
                var Rauml = new List<Raum>();
                var Türl = new List<Tür>();


                // Facilities are grouped as Standort, Gebäude, Gebäudebereich, Raum, then Tür,
                // each group keeping the getter's sort order; any other facility type is dropped.
                foreach (var berechtigung in this.Schließberechtigungen)
                {
                    switch (berechtigung.Schließanlage)
                    {
                        case Standort standort:
                            Standortliste.Add(standort);
                            break;
                        case Gebäude gebäude:
                            Gebäudeliste.Add(gebäude);
                            break;
                        case Gebäudebereich gebäudebereich:
                            Bereichliste.Add(gebäudebereich);
                            break;
                        case Raum raum:
                            Rauml.Add(raum);
                            break;
                        case Tür tür:
                            Türl.Add(tür);
                            break;
                    }
                }

                Anlagenliste.AddRange(Standortliste);
                Anlagenliste.AddRange(Gebäudeliste);
                Anlagenliste.AddRange(Bereichliste);
                Anlagenliste.AddRange(Rauml);
                Anlagenliste.AddRange(Türl);


                return Anlagenliste;
            }
        }

        public bool isEmpty
        {
            get
            {
                // Both sides are always evaluated, so the getter may trigger the full admin load.
                return this.Schließberechtigungen.Count == 0 & String.IsNullOrEmpty(this.bezeichnung) & String.IsNullOrEmpty(this.kennzeichen);
            }

            set
            {
                // Setting false does nothing; setting true clears only the labels, unlike
                // SetEmpty, which also clears the list.
                if (value)
                {
                    this.bezeichnung = String.Empty;
                    this.kennzeichen = String.Empty;
                }
            }
        }

        public bool Modified
        {
            get { return this.dirty; }
        }

        public bool IsNew
        {
            get { return this.isNew; }
        }

        public bool Deleted
        {
            get { return this.deleted; }
        }

        public string FirstAnlage
        {
            get
            {
                if (this == null)
                    return Sprachtools.Translate("Keine Schließung gefunden.");

                if (this.Schließberechtigungen.Count == 0)
                    return Sprachtools.Translate("Keine Schließanlage gefunden.");

                // Returns the display string of the first non-empty facility in sorted order; if
                // every facility is empty, the fallback message below is returned.
                foreach (var berechtigung in this.Schließberechtigungen)
                {
                    switch (berechtigung.Schließanlage)
                    {
                        case Standort standort:
                            if (!standort.isEmpty)
                                return standort.StandortString;
                            break;
                        case Gebäude gebäude:
                            if (!gebäude.isEmpty)
                                return gebäude.GebäudeString;
                            break;
                        case Gebäudebereich gebäudebereich:
                            if (!gebäudebereich.isEmpty)
                                return gebäudebereich.GebäudebereichString;
                            break;
                        case Raum raum:
                            if (!raum.isEmpty)
                                return raum.RaumString;
                            break;
                        case Tür tür:
                            if (!tür.isEmpty)
                                return tür.TürString;
                            break;
                    }
                }

                return Sprachtools.Translate("Keine Schließanlage gefunden.");
            }
        }

        public bool Contains(Schließberechtigung Sb)
        {
            // Matches by ID, so a different instance with the same ID counts as contained; each
            // call builds a sorted copy first.
            if (this.Schließberechtigungen.Any(sb => sb.ID == Sb.ID))
                return true;
            else
                return false;
        }

        public void Add(Schließberechtigung Sb)
        {
            // Ignored silently for admin groups and for duplicates by ID.
            if (!this.Contains(Sb) && !this.hatAdminBerechtigungen)
            {
                this.schließberechtigungen.Add(Sb);
            }
        }

        public void Remove(Schließberechtigung Sb)
        {
            if (this.Contains(Sb) && !this.hatAdminBerechtigungen)
            {
                // Contains matches by ID, but List.Remove uses Schließberechtigung's Equals, so
                // the instance passed in decides what is removed.
                this.schließberechtigungen.Remove(Sb);
            }
        }

        public void Clear()
        {
            if (this.hatAdminBerechtigungen)
                return;

            this.schließberechtigungen.Clear();
        }

        /// <summary>
        /// gibt die Berechtigung im Schließung-Objekt zurück (null, wenn nicht gefunden)
        /// </summary>
        /// <returns>Schließberechtigung-Objekt</returns>
        public Schließberechtigung GetBerechtigung(int ID)
        {
            // A non-positive ID returns null without searching.
            if (ID > 0)
            {
                foreach (Schließberechtigung Sb in this.Schließberechtigungen)
                {
                    if (Sb.ID == ID)
                    {
                        return Sb;
                    }
                }
            }

            return null;
        }

        public void Load()
        {
            try
            {
                // Reads only the group row; link rows are loaded by the constructor. Not-found and
                // reader errors are both replaced by a generic translated message.
                using (IDataReaderEx dr = this.dbConn.getResultReaderEx("SELECT * FROM schliessungen WHERE GruppenID=" + this.ID))
                {
                    if (!dr.Read()) throw new ZephirRecordNotFoundException(Sprachtools.Translate("Keine Datensätze gefunden!"));


                    this.kennzeichen = dr.GetString("aKennzeichen");
                    this.bezeichnung = dr.GetString("aBezeichnung");
                    this.hatAdminBerechtigungen = dr.GetBoolean("bAdminBerechtigungen");
                }
            }
            catch (Exception)
            {
                throw new ZephirRecordNotFoundException(Sprachtools.Translate("Fehler beim Laden der Schließung aufgetreten"));
            }
        }

        public void Save()
        {
            try
            {
                // The group update and all link changes share one transaction, rolled back as a
                // whole in the catch.
                this.dbConn.BeginTransaction_OBSOLETE();

                this.dbConn.UpdateValues("schliessungen", "GruppenID=" + this.ID,
                                         new Parameter("aKennzeichen", this.kennzeichen),
                                         new Parameter("aBezeichnung", this.bezeichnung),
                                         new Parameter("bAdminBerechtigungen", this.hatAdminBerechtigungen));

                if (!this.HatAdminBerechtigungen)
                {
                    // Nicht mehr gültig BerechtigungsID löschen
                    foreach (var Sb in this.SchließberechtigungenAll.Where(sb => !this.Schließberechtigungen.Contains(sb)))
                    {
                        this.dbConn.nonquery("DELETE FROM schliessungen_zuo WHERE GruppenID=" + this.ID + " AND BerechtigungsID=" + Sb.ID);
                    }

                    // Neue BerechtigungsID hinzufügen
                    foreach (var Sb in this.schließberechtigungen.Where(sb => !this.SchließberechtigungenAll.Contains(sb)))
                    {
                        this.dbConn.InsertValues("schliessungen_zuo", new Parameter("GruppenID", this.ID), new Parameter("BerechtigungsID", Sb.ID));
                    }
                }

                this.dbConn.Commit_OBSOLETE();

                // Flags are cleared only after the commit succeeds.
                this.isNew = false;
                this.dirty = false;
            }
            catch (Exception e)
            {
                // On any error the transaction is rolled back and the original exception is
                // wrapped.
                this.dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern der Schließung aufgetreten"), e);
            }
        }

        public void Discard()
        {
            this.dirty = false;

            // Only a group created by this instance and never saved is removed; unsaved edits to
            // an existing group are not reverted.
            if (isNew)
                this.Delete();
        }

        public void Delete()
        {
            try
            {
                this.dirty = false;
                this.deleted = true;
                // Issues a DELETE only for the schliessungen row; this method issues no statement
                // for schliessungen_zuo.
                this.dbConn.nonquery("DELETE FROM schliessungen WHERE GruppenID=" + this.ID);
            }
            catch (Exception)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Löschen der Schließung aufgetreten"));
            }
        }

        public void SetModified()
        {
            this.dirty = true;
        }

        public void SetEmpty()
        {
            // Clears the list even for admin groups, unlike Clear, which returns early for them.
            schließberechtigungen.Clear();
            bezeichnung = string.Empty;
            kennzeichen = string.Empty;
        }
    }


    #endregion
}
