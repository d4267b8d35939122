/*
 * Reads exported site data from a DataSet into in-memory record lists for five area levels
 * (Standort, Gebäude, Gebäudebereich, Raum, Tür) and their Schliessberechtigungen, then writes the
 * selected records into the database. LadeXML must run first: it fills the lists, empties the
 * table rows it reads and attaches each permission record to the area that shares its
 * BerechtigungsID. Importieren then walks the levels from top to bottom. For each selected record
 * it saves a database object, rewrites the parent IDs of the records one level below to the new
 * database ID, and keeps the object so the next level can find its parent. After all levels
 * OberbereicheSetzen relinks nested Gebäudebereiche, and a report text with counts and per-level
 * sections is returned; the remaining public helpers map a record or database object to its ID,
 * Kennzeichen, Bezeichnung, selection flag or level number.
 */
using Daten;
using Daten.Mgmt.Personal.Gebäudemanagement;
using System;
using System.Collections.Generic;
using System.Data;
using WindowsControlLibrary.Mandanten;
using Daten.Mgmt.Personal.Gebäudemanagement.ImportExportXML;
using Stammdaten.Orte;
using System.Linq;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Artikelstamm.ImportExportXML
{
    /// <summary>
    /// Diese Klasse Importiert Bereiche und deren Berechtigungen aus einem DataSet
    /// </summary>
    public class GManagementImport
    {
        /// <summary>
        /// Source data; LadeXML removes each row it turns into a record, so the rows are consumed
        /// by loading.
        /// </summary>
        private DataSet DS;
        /// <summary>
        /// Optional target set by the caller before Importieren: when it is a Standort, Gebäude,
        /// Gebäudebereich or Raum, new records of the level just below are created under it instead
        /// of under their imported parent. Records that already exist are loaded by ID and this
        /// field is not consulted for them.
        /// </summary>
        public Object Zielbereich;
        /// <summary>
        /// Progress counter of the running import; set in Importieren and also used by
        /// BerechtigungZuweisen, which therefore must only run inside Importieren.
        /// </summary>
        private IProgressIncrement CurrProgress;
        /// <summary>
        /// Counts areas and permissions saved in the current Importieren run; reset at its start.
        /// </summary>
        private int cntrErfolgreich;
        /// <summary>
        /// Counts failures: one for an exception that stops the level loops, one per failed
        /// permission and one for a non-empty OberbereicheSetzen message.
        /// </summary>
        private int cntrFehler;

        /// <summary>
        /// Shared connection, used here only to roll back when the import loop throws.
        /// </summary>
        protected DbConnection dbConn
        {
            get { return DbConnection.Current; }
        }

        /// <summary>
        /// Builds a new list on every call, but its elements are the same record objects as in the
        /// five lists, so changes made through it, such as the parent-ID rewrites in Importieren,
        /// reach the originals. Order is level by level, top to bottom.
        /// </summary>
        public List<Object> bereichList
        {
            get
            {
                return (new List<object>(StandortList)
                        .Concat(GebäudeList)
                        .Concat(GebäudebereichList)
                        .Concat(RaumList)
                        .Concat(TürList)).ToList();
            }
        }

        /// <summary>
        /// Counts the area records that enter the progress total; ImportCount adds the permission
        /// count to it.
        /// </summary>
        public int bereichListCount
        {
            get
            {
                return bereichList.Count(b =>
                    {
                        StandortXML s = b as StandortXML;
                        if (s != null && string.IsNullOrEmpty(s.Kennzeichen))
                        {
                            GebäudeXML g = b as GebäudeXML;
                            if (g != null && string.IsNullOrEmpty(g.Kennzeichen))
                            {
                                GebäudebereichXML gb = b as GebäudebereichXML;
                                if (gb != null && string.IsNullOrEmpty(gb.Kennzeichen))
                                {
                                    RaumXML r = b as RaumXML;
                                    if (r != null && string.IsNullOrEmpty(r.Kennzeichen))
                                    {
                                        TürXML t = b as TürXML;
                                        return t == null || !string.IsNullOrEmpty(t.Kennzeichen);
                                    }
                                }
                            }
                        }

                        return true;
                    });
            }
        }

        /// <summary>
        /// Total number of steps for the progress counter: areas plus permission records with a
        /// Kennzeichen, since BerechtigungZuweisen also advances the counter for each permission it
        /// handles. Example: 3 areas and 2 permissions with Kennzeichen give 5.
        /// </summary>
        public int ImportCount
        {
            get
            {
                int anzahlBB = bereichListCount;
                int anzahlBerechtigungen = BerechtigungsList.Count(b => !string.IsNullOrEmpty(b.Kennzeichen));

                return anzahlBB + anzahlBerechtigungen;
            }
        }

        /// <summary>
        /// Selected records of all five levels, in level order from Standort down to Tür.
        /// </summary>
        public List<Object> ausgewähltList { 
            get {
                return (new List<Object>(StandortList.Where (s => s.Ausgewählt))
                        .Concat(GebäudeList.Where (g => g.Ausgewählt) )
                        .Concat(GebäudebereichList.Where (gb => gb.Ausgewählt))
                        .Concat(RaumList.Where (r => r.Ausgewählt))
                        .Concat(TürList.Where (t => t.Ausgewählt))).ToList();
            }
        }

        /// <summary>
        /// Level number of the highest level that has any selected record, in the numbering of
        /// GetObjectBereichLevel: 1 for Standort up to 5 for Tür, 0 when nothing is selected.
        /// Example: with only two Räume and one Tür selected, the Standort, Gebäude and
        /// Gebäudebereich checks fail and the result is 4.
        /// </summary>
        public int QuellBereichtyp
        {
            get
            {
                if (StandortList.Where(s => s.Ausgewählt).Count() > 0) return 1;
                if (GebäudeList.Where(g => g.Ausgewählt).Count() > 0) return 2;
                if (GebäudebereichList.Where(gb => gb.Ausgewählt).Count() > 0) return 3;
                if (RaumList.Where(r => r.Ausgewählt).Count() > 0) return 4;
                if (TürList.Where(t => t.Ausgewählt).Count() > 0) return 5;
                return 0;
            }
        }

        /// <summary>
        /// The five record lists are filled by LadeXML and read by Importieren; a record's
        /// Ausgewählt flag decides whether it is imported.
        /// </summary>
        public List<StandortXML> StandortList = new List<StandortXML>();
        public List<GebäudeXML> GebäudeList = new List<GebäudeXML>();
        public List<GebäudebereichXML> GebäudebereichList = new List<GebäudebereichXML>();
        public List<RaumXML> RaumList = new List<RaumXML>();
        public List<TürXML> TürList = new List<TürXML>();
        /// <summary>
        /// Permission records read by LadeBerechtigungen; a record is kept here even if no area
        /// with its BerechtigungsID was found.
        /// </summary>
        public List<SchliessberechtigungXML> BerechtigungsList = new List<SchliessberechtigungXML>();
        /// <summary>
        /// Database objects created or loaded during Importieren, in the order they were saved;
        /// GetObjectBereichParent and OberbereicheSetzen search it, so a level's objects must be in
        /// it before the next level is imported.
        /// </summary>
        private List<Object> AngelegteBereiche = new List<object>();

        /// <summary>
        /// Report texts: erfolgreich collects every success line, the per-level strings feed the
        /// sections of the returned report, fehler collects errors, and konfliktmeldungen collects
        /// the texts returned by the ImportierUndSpeicher methods.
        /// </summary>
        private string erfolgreich = "";
        private string erfolgreichStandort = "";
        private string erfolgreichGebäude = "";
        private string erfolgreichGebäudebereich = "";
        private string erfolgreichRaum = "";
        private string erfolgreichTür = "";
        private string erfolgreichBerechtigung = "";
        private string fehler = "";
        private string konfliktmeldungen = "";
        
        /// <summary>
        /// Line that separates the per-level sections in the returned report.
        /// </summary>
        private string seperator = "=============================================";

        /// <summary>
        /// Only keeps the DataSet; nothing is read until LadeXML.
        /// </summary>
        public GManagementImport(DataSet ds)
        {
            DS = ds;
        }

        /// <summary>
        /// Loads areas before permissions because LadeBerechtigungen attaches each permission to an
        /// area already in the lists. Returns true when at least one area record was read;
        /// permission records alone do not count.
        /// </summary>
        public bool LadeXML()
        {
            LadeStandort();
            LadeGebäude();
            LadeGebäudebereiche();
            LadeRäume();
            LadeTüren();
            LadeBerechtigungen();
            return StandortList.Count + GebäudeList.Count + GebäudebereichList.Count + RaumList.Count + TürList.Count > 0;
        }

        /// <summary>
        /// Reads rows from the last to the first and removes each after building its record, so the
        /// list holds the rows in reverse table order and the table ends empty. The record must be
        /// built before RemoveAt, since the index Count - 1 names the row being read. A missing
        /// table leaves the list unchanged.
        /// </summary>
        private void LadeStandort()
        {
            DataTable StandortTable = DS.Tables[StandortXML.TableName];
            if (StandortTable != null)
            {
                while (StandortTable.Rows.Count > 0)
                {
                    StandortXML s = new StandortXML(StandortTable, StandortTable.Rows.Count - 1);
                    StandortList.Add(s);
                    StandortTable.Rows.RemoveAt(StandortTable.Rows.Count - 1);
                }
            }

        }

        /// <summary>
        /// Same last-to-first read and remove as LadeStandort, for the Gebäude table.
        /// </summary>
        private void LadeGebäude()
        {
            DataTable GebäudeTable = DS.Tables[GebäudeXML.TableName];
            if (GebäudeTable != null)
            {
                while (GebäudeTable.Rows.Count > 0)
                {
                    GebäudeXML g = new GebäudeXML(GebäudeTable, GebäudeTable.Rows.Count - 1);
                    GebäudeList.Add(g);
                    GebäudeTable.Rows.RemoveAt(GebäudeTable.Rows.Count - 1);
                }
            }

        }

        /// <summary>
        /// Same pattern for the Gebäudebereich table.
        /// </summary>
        private void LadeGebäudebereiche()
        {
            DataTable GbereichTable = DS.Tables[GebäudebereichXML.TableName];
            if (GbereichTable != null)
            {
                while (GbereichTable.Rows.Count > 0)
                {
                    GebäudebereichXML gb = new GebäudebereichXML(GbereichTable, GbereichTable.Rows.Count - 1);
                    GebäudebereichList.Add(gb);
                    GbereichTable.Rows.RemoveAt(GbereichTable.Rows.Count - 1);
                }
            }

        }

        /// <summary>
        /// Same pattern for the Raum table.
        /// </summary>
        private void LadeRäume()
        {
            DataTable RaumTable = DS.Tables[RaumXML.TableName];
            if (RaumTable != null)
            {
                while (RaumTable.Rows.Count > 0)
                {
                    RaumXML r = new RaumXML(RaumTable, RaumTable.Rows.Count - 1);
                    RaumList.Add(r);
                    RaumTable.Rows.RemoveAt(RaumTable.Rows.Count - 1);
                }
            }

        }

        /// <summary>
        /// Same pattern for the Tür table.
        /// </summary>
        private void LadeTüren()
        {
            DataTable TürTable = DS.Tables[TürXML.TableName];
            if (TürTable != null)
            {
                while (TürTable.Rows.Count > 0)
                {
                    TürXML t = new TürXML(TürTable, TürTable.Rows.Count - 1);
                    TürList.Add(t);
                    TürTable.Rows.RemoveAt(TürTable.Rows.Count - 1);
                }
            }

        }

        /// <summary>
        /// Matches each permission to an area of the level named by AnlagenTyp that carries the
        /// same BerechtigungsID. When none matches, the record is still added to BerechtigungsList
        /// but attached to no area, and since permissions are only imported through their area in
        /// BerechtigungZuweisen, it is not imported. Rows are read from the last to the first as in
        /// the area loaders.
        /// </summary>
        private void LadeBerechtigungen()
        {
            DataTable bTable = DS.Tables[SchliessberechtigungXML.TableName];
            if (bTable != null)
            {
                while (bTable.Rows.Count > 0)
                {
                    SchliessberechtigungXML datensatz = new SchliessberechtigungXML(bTable, bTable.Rows.Count - 1);
                    // The level names are compared exactly, umlauts included.
                    switch (datensatz.AnlagenTyp)
                    {
                        case "Standort":
                            // FirstOrDefault attaches the permission to only the first area with
                            // that BerechtigungsID; a later area sharing the ID stays without one.
                            StandortXML s = StandortList.FirstOrDefault(x => x.BerechtigungsID == datensatz.BerechtigungsID);
                            if (s != null) s.BerechtigungXML = datensatz;
                            break;
                        case "Gebäude":
                            GebäudeXML g = GebäudeList.FirstOrDefault(x => x.BerechtigungsID == datensatz.BerechtigungsID);
                            if (g != null) g.BerechtigungXML = datensatz;
                            break;
                        case "Gebäudebereich":
                            GebäudebereichXML gb = GebäudebereichList.FirstOrDefault(x => x.BerechtigungsID == datensatz.BerechtigungsID);
                            if (gb != null) gb.BerechtigungXML = datensatz;
                            break;
                        case "Raum":
                            RaumXML r = RaumList.FirstOrDefault(x => x.BerechtigungsID == datensatz.BerechtigungsID);
                            if (r != null) r.BerechtigungXML = datensatz;
                            break;
                        case "Tür":
                            TürXML t = TürList.FirstOrDefault(x => x.BerechtigungsID == datensatz.BerechtigungsID);
                            if (t != null) t.BerechtigungXML = datensatz;
                            break;
                        default:
                            return;
                    }

                    // The row is removed only after the switch, once the record has been built and
                    // matched.
                    BerechtigungsList.Add(datensatz);
                    bTable.Rows.RemoveAt(bTable.Rows.Count - 1);
                }
            }
        }
        
        /// <summary>
        /// Imports the selected records level by level from Standort down to Tür; the order matters
        /// because each level rewrites the parent IDs of the level below and adds its saved objects
        /// to AngelegteBereiche, where the next level looks up its parent. Call LadeXML first and
        /// set Zielbereich if needed. Returns the report text: a line with the success and failure
        /// counts, any error lines, and then, if anything succeeded, the per-level success sections
        /// separated by seperator with the permission section last.
        /// </summary>
        public string Importieren(IProgressDialog ProgressManager)
        {
            cntrErfolgreich = 0;
            cntrFehler = 0;
            erfolgreich = "";
            fehler = "";
            konfliktmeldungen = "";

            bool neu = false;

            // The total is ImportCount, which covers areas and permissions, because both the level
            // loops and BerechtigungZuweisen call BeginIncrement.
            using (IProgressIncrement Counter = ProgressManager.UseIncrement(ImportCount, Sprachtools.Translate("Bereiche und Berechtigungen"), Sprachtools.Translate("werden importiert"), 0))
            {
                CurrProgress = Counter;
                
                // One try covers all five levels: an exception in any save stops every remaining
                // level, triggers a rollback and counts one failure, while OberbereicheSetzen
                // below still runs for what was already created.
                try
                {
                    foreach (StandortXML sx in StandortList.Where(o => o.Ausgewählt))
                    {
                        Counter.BeginIncrement(sx.Kennzeichen);
                        // A user abort ends this level's loop; each later level runs its own check
                        // at its first selected record and stops there as well while HasAborted
                        // stays set.
                        if (ProgressManager.HasAborted)
                        {
                            fehler = Sprachtools.Translate("Abbruch durch Benutzer") + "\r\n" + fehler;
                            break;
                        }
                        // Import-Vorgang
                        Standort standort;
                        // An existing Standort, found by its source ID and Kennzeichen, is loaded
                        // by that ID and overwritten; otherwise a new one is created.
                        if (Standort.StandortExistiert(sx.StandortID, sx.Kennzeichen))
                        {
                            standort = new Standort(sx.StandortID);
                        }
                        else
                        {
                            standort = new Standort(false);
                        }

                        neu = true;
                        // After this save the Standort has its database ID; the lines below copy
                        // it into the StandortID of every Gebäude record that pointed at the
                        // source ID and add the Standort to AngelegteBereiche. Example: a Gebäude
                        // record with StandortID 7, whose Standort is saved with ID 42, now holds
                        // 42, so GetObjectBereichParent finds that Standort when the Gebäude level
                        // runs.
                        konfliktmeldungen += ImportierUndSpeicherStandort(standort, sx, neu);
                        // Verweise korregieren
                        bereichList.Where(b => b is GebäudeXML && ((GebäudeXML)b).StandortID == sx.StandortID).ToList().ForEach(n => { ((GebäudeXML)n).StandortID = standort.ID; });
                        // Bereich zur Aktuellen Importliste hinzufügen
                        AngelegteBereiche.Add(standort);
                        // Only a non-empty object counts as a success and gets a report line; the
                        // accumulated konfliktmeldungen text is placed in front of that line.
                        if (!standort.isEmpty)
                        {
                            if (neu) 
                            {
                                erfolgreich += konfliktmeldungen + GetObjectBereichName(sx) + " " + sx.Kennzeichen + " " + Sprachtools.Translate("neu angelegt.") + "\r\n";
                                erfolgreichStandort += konfliktmeldungen + GetObjectBereichName(sx) + " " + sx.Kennzeichen + " " + Sprachtools.Translate("neu angelegt.") + "\r\n";
                            }
                            else
                            {
                                erfolgreich += konfliktmeldungen + GetObjectBereichName(sx) + " " + sx.Kennzeichen + " " + Sprachtools.Translate("aktualisiert.") + "\r\n";
                                erfolgreichStandort += konfliktmeldungen + GetObjectBereichName(sx) + " " + sx.Kennzeichen + " " + Sprachtools.Translate("aktualisiert.") + "\r\n";
                            }
                            cntrErfolgreich++;                            
                        }
                    }

                    foreach (GebäudeXML gx in GebäudeList.Where(o => o.Ausgewählt))
                    {
                        Counter.BeginIncrement(gx.Kennzeichen);
                        if (ProgressManager.HasAborted)
                        {
                            fehler = Sprachtools.Translate("Abbruch durch Benutzer") + "\r\n" + fehler;
                            break;
                        }
                        // Import-Vorgang
                        Gebäude gebäude = null;
                        // Existing Gebäude are reloaded by ID; a new one goes under Zielbereich if
                        // that is a Standort, else under the Standort imported for it in this run,
                        // else under a Standort built with new Standort(true).
                        if (Gebäude.GebäudeExistiert(gx.GebaeudeID, gx.Kennzeichen))
                        {
                            gebäude = new Gebäude(gx.GebaeudeID, false);
                        }
                        else
                        {
                            if (Zielbereich is Standort)
                            {
                                gebäude = new Gebäude((Zielbereich as Standort));
                            }
                            else
                            {
                                Standort s = GetObjectBereichParent(gx) as Standort;
                                if (s != null)
                                {
                                    gebäude = new Gebäude(s);
                                }
                                else
                                {
                                    gebäude = new Gebäude(new Standort(true));
                                }
                            }
                        }
                        neu = true;
                        // As at the Standort level: after saving, the Gebäudebereich records that
                        // point at this Gebäude's source ID get its database ID, and the Gebäude
                        // joins AngelegteBereiche.
                        konfliktmeldungen += ImportierUndSpeicherGebäude(gebäude, gx);
                        // Verweise korregieren
                        bereichList.Where(b => b is GebäudebereichXML && ((GebäudebereichXML)b).GebaeudeID == gx.GebaeudeID).ToList().ForEach(n => { ((GebäudebereichXML)n).GebaeudeID = gebäude.ID; });
                        // Bereich zur Aktuellen Importliste hinzufügen
                        AngelegteBereiche.Add(gebäude);
                        if (!gebäude.isEmpty)
                        {
                            if (neu)
                            {
                                erfolgreich += konfliktmeldungen + GetObjectBereichName(gx) + " " + gx.Kennzeichen + " " + Sprachtools.Translate("neu angelegt.") + "\r\n";
                                erfolgreichGebäude += konfliktmeldungen + GetObjectBereichName(gx) + " " + gx.Kennzeichen + " " + Sprachtools.Translate("neu angelegt.") + "\r\n";
                            }
                            else
                            {
                                erfolgreich += konfliktmeldungen + GetObjectBereichName(gx) + " " + gx.Kennzeichen + " " + Sprachtools.Translate("aktualisiert.") + "\r\n";
                                erfolgreichGebäude += konfliktmeldungen + GetObjectBereichName(gx) + " " + gx.Kennzeichen + " " + Sprachtools.Translate("aktualisiert.") + "\r\n";
                            }
                            cntrErfolgreich++;
                        }

                   }
                
                    foreach (GebäudebereichXML gbx in GebäudebereichList.Where(o => o.Ausgewählt))
                    {
                        Counter.BeginIncrement(gbx.Kennzeichen);
                        if (ProgressManager.HasAborted)
                        {
                            fehler = Sprachtools.Translate("Abbruch durch Benutzer") + "\r\n" + fehler;
                            break;
                        }
                        // Import-Vorgang
                        Gebäudebereich gbereich = null;
                        // Same choice as for Gebäude, one level down; the last fallback builds the
                        // whole chain of Gebäude and Standort with the constructors shown.
                        if (Gebäudebereich.GebäudebereichExistiert(gbx.GebaeudebereichID, gbx.Kennzeichen))
                        {
                            gbereich = new Gebäudebereich(gbx.GebaeudebereichID, false);
                        }
                        else
                        {
                            if (Zielbereich is Gebäude)
                            {
                                gbereich = new Gebäudebereich((Zielbereich as Gebäude));
                            }
                            else
                            {
                                Gebäude g = GetObjectBereichParent(gbx) as Gebäude;
                                if (g != null)
                                {
                                    gbereich = new Gebäudebereich(g);
                                }
                                else
                                {
                                    gbereich = new Gebäudebereich(new Gebäude(new Standort(true), true, false));
                                }
                            }
                        }
                        neu = true;
                        // Only the Raum records are relinked here; the OberbereichID of nested
                        // Gebäudebereiche still holds source IDs and is replaced by
                        // OberbereicheSetzen after all levels.
                        konfliktmeldungen += ImportierUndSpeicherGebäudebereich(gbereich, gbx);
                        // Verweise korregieren
                        bereichList.Where(b => b is RaumXML && ((RaumXML)b).GebaeudebereichID == gbx.GebaeudebereichID).ToList().ForEach(n => { ((RaumXML)n).GebaeudebereichID = gbereich.ID; });
                        // Bereich zur Aktuellen Importliste hinzufügen
                        AngelegteBereiche.Add(gbereich);
                        if (!gbereich.isEmpty)
                        {
                            if (neu)
                            {
                                erfolgreich += konfliktmeldungen + GetObjectBereichName(gbx) + " " + gbx.Kennzeichen + " " + Sprachtools.Translate("neu angelegt.") + "\r\n";
                                erfolgreichGebäudebereich += konfliktmeldungen + GetObjectBereichName(gbx) + " " + gbx.Kennzeichen + " " + Sprachtools.Translate("neu angelegt.") + "\r\n";
                            }
                            else
                            {
                                erfolgreich += konfliktmeldungen + GetObjectBereichName(gbx) + " " + gbx.Kennzeichen + " " + Sprachtools.Translate("aktualisiert.") + "\r\n";
                                erfolgreichGebäudebereich += konfliktmeldungen + GetObjectBereichName(gbx) + " " + gbx.Kennzeichen + " " + Sprachtools.Translate("aktualisiert.") + "\r\n";
                            }
                            cntrErfolgreich++;
                        }
                    }

                    foreach (RaumXML rx in RaumList.Where(o => o.Ausgewählt))
                    {
                        Counter.BeginIncrement(rx.Kennzeichen);
                        if (ProgressManager.HasAborted)
                        {
                            fehler = Sprachtools.Translate("Abbruch durch Benutzer") + "\r\n" + fehler;
                            break;
                        }
                        // Import-Vorgang
                        Raum raum = null;
                        // Same choice as for Gebäudebereich, one level down, with Zielbereich
                        // checked for a Gebäudebereich.
                        if (Raum.RaumExistiert(rx.RaumID, rx.Kennzeichen))
                        {
                            raum = new Raum(rx.RaumID, false);
                        }
                        else
                        {
                            if (Zielbereich is Gebäudebereich)
                            {
                                raum = new Raum((Zielbereich as Gebäudebereich));
                            }
                            else
                            {
                                Gebäudebereich bb = GetObjectBereichParent(rx) as Gebäudebereich;
                                if (bb != null)
                                {
                                    raum = new Raum(bb);
                                }
                                else
                                {
                                    raum = new Raum(new Gebäudebereich(new Gebäude(new Standort(true), true, false), true));
                                }
                            }
                        }
                        neu = true;
                        // After saving, Tür records that point at this Raum's source ID get its
                        // database ID.
                        konfliktmeldungen += ImportierUndSpeicherRaum(raum, rx);
                        // Verweise korregieren
                        bereichList.Where(b => b is TürXML && ((TürXML)b).RaumID == rx.RaumID).ToList().ForEach(n => { ((TürXML)n).RaumID = raum.ID; });
                        // Bereich zur Aktuellen Importliste hinzufügen
                        AngelegteBereiche.Add(raum);
                        if (!raum.isEmpty)
                        {
                            if (neu)
                            {
                                erfolgreich += konfliktmeldungen + GetObjectBereichName(rx) + " " + rx.Kennzeichen + " " + Sprachtools.Translate("neu angelegt.") + "\r\n";
                                erfolgreichRaum += konfliktmeldungen + GetObjectBereichName(rx) + " " + rx.Kennzeichen + " " + Sprachtools.Translate("neu angelegt.") + "\r\n";
                            }
                            else
                            {
                                erfolgreich += konfliktmeldungen + GetObjectBereichName(rx) + " " + rx.Kennzeichen + " " + Sprachtools.Translate("aktualisiert.") + "\r\n";
                                erfolgreichRaum += konfliktmeldungen + GetObjectBereichName(rx) + " " + rx.Kennzeichen + " " + Sprachtools.Translate("aktualisiert.") + "\r\n";
                            }
                            cntrErfolgreich++;
                        }
                    }

                    foreach (TürXML gb in TürList.Where(o => o.Ausgewählt))
                    {
                        Counter.BeginIncrement(gb.Kennzeichen);
                        if (ProgressManager.HasAborted)
                        {
                            fehler = Sprachtools.Translate("Abbruch durch Benutzer") + "\r\n" + fehler;
                            break;
                        }
                        // Import-Vorgang
                        Tür tür = null;
                        // An existing Tür is reused only when both checks pass, the ID and
                        // Kennzeichen check and the duplicate check on the Kennzeichen; in every
                        // other case a new Tür is created.
                        if (Tür.TürExistiert(gb.TürID, gb.Kennzeichen) && Tür.TürDuplikatExistiert(gb.Kennzeichen))
                        {
                            tür = new Tür(gb.TürID, false);
                        }
                        else
                        {
                            if (Zielbereich is Raum)
                            {
                                tür = new Tür((Zielbereich as Raum));
                            }
                            else
                            {
                                Raum r = GetObjectBereichParent(gb) as Raum;
                                if (r != null)
                                {
                                    tür = new Tür(r);
                                }
                                else
                                {
                                    tür = new Tür(new Raum(new Gebäudebereich(new Gebäude(new Standort(true), true, false), true)));
                                }
                            }
                        }
                        neu = true;
                        // Tür is the last level, so no records below it need relinking.
                        konfliktmeldungen += ImportierUndSpeicherTür(tür, gb);
                        // Bereich zur Aktuellen Importliste hinzufügen
                        AngelegteBereiche.Add(tür);
                        if (!tür.isEmpty)
                        {
                            if (neu)
                            {
                                erfolgreich += konfliktmeldungen + GetObjectBereichName(gb) + " " + gb.Kennzeichen + " " + Sprachtools.Translate("neu angelegt.") + "\r\n";
                                erfolgreichTür += konfliktmeldungen + GetObjectBereichName(gb) + " " + gb.Kennzeichen + " " + Sprachtools.Translate("neu angelegt.") + "\r\n";
                            }
                            else
                            {
                                erfolgreich += konfliktmeldungen + GetObjectBereichName(gb) + " " + gb.Kennzeichen + " " + Sprachtools.Translate("aktualisiert.") + "\r\n";
                                erfolgreichTür += konfliktmeldungen + GetObjectBereichName(gb) + " " + gb.Kennzeichen + " " + Sprachtools.Translate("aktualisiert.") + "\r\n";
                            }
                            cntrErfolgreich++;
                        }
                    }              
                }
                catch (Exception ex)
                {
                    // Rolls back through the shared connection; the error text with the exception
                    // message goes into fehler.
                    dbConn.Rollback_OBSOLETE();
                    fehler += Sprachtools.Translate("Fehler beim Import") + " : " + ex.Message + "\r\n";
                    cntrFehler++;
                }
                // Oberbereiche setzen
                string bese = OberbereicheSetzen();
                // Runs after the try, so relinking also happens when a level threw; a non-empty
                // message counts as one failure.
                if (!string.IsNullOrEmpty(bese))
                {
                    fehler += bese + "\r\n";
                    cntrFehler++;
                }
            }

            // Both branches start with the count line built from cntrErfolgreich and cntrFehler;
            // the second keeps the error lines after a blank line.
            if (string.IsNullOrEmpty(fehler)) fehler = Sprachtools.Translate("{0} erfolgreich", cntrErfolgreich.ToString()) + ", " + Sprachtools.Translate("{0} fehlgeschlagen", cntrFehler.ToString()) + "\r\n";
            else fehler = Sprachtools.Translate("{0} erfolgreich", cntrErfolgreich.ToString()) + ", " + Sprachtools.Translate("{0} fehlgeschlagen", cntrFehler.ToString()) + "\r\n\r\n" + fehler;

            // Without any success line only counts and errors are returned; otherwise the
            // per-level sections follow, each closed by seperator, with the permissions section
            // last.
            if (string.IsNullOrEmpty(erfolgreich)) return fehler;
            return fehler +  "\r\n" + erfolgreichStandort +
                "\n" + seperator + "\n\n" +
                erfolgreichGebäude + "\n" + seperator + "\n\n" +
                erfolgreichGebäudebereich + "\n" + seperator + "\n\n" +
                erfolgreichRaum + "\n" + seperator + "\n\n" +
                erfolgreichTür + "\n" + seperator + "\n\n" + 
                erfolgreichBerechtigung;
        }

        /// <summary>
        /// Copies Kennzeichen, Bezeichnung and the Ort into the Standort and sets its permission
        /// before Save, then returns the permission's error text or an empty string. An OrtID of 0
        /// or less clears the Ort.
        /// </summary>
        private string ImportierUndSpeicherStandort(Standort standort, StandortXML xml, bool neu)
        {
            if (standort == null || xml == null) return "";
            string s = "";
            standort.Kennzeichen = xml.Kennzeichen;
            standort.Bezeichnung = xml.Bezeichnung;
            standort.Ort = (xml.OrtID > 0) ? new Ort(xml.OrtID) : null;
            s += BerechtigungZuweisen(standort, xml.BerechtigungXML);
            standort.Save();
            return s;
        }

        /// <summary>
        /// Same as for Standort, with Straße copied instead of an Ort.
        /// </summary>
        private string ImportierUndSpeicherGebäude(Gebäude gebäude, GebäudeXML xml)
        {
            if (gebäude == null || xml == null) return "";
            string s = "";
            gebäude.Kennzeichen = xml.Kennzeichen;
            gebäude.Bezeichnung = xml.Bezeichnung;
            gebäude.Straße = xml.Straße;
            s += BerechtigungZuweisen(gebäude, xml.BerechtigungXML);
            gebäude.Save();
            return s;
        }

        /// <summary>
        /// Also copies BereichTyp and the OberbereichID, which is still the source ID; values of 0
        /// or less become 0. OberbereicheSetzen later replaces positive values with database IDs.
        /// </summary>
        private string ImportierUndSpeicherGebäudebereich(Gebäudebereich gbereich, GebäudebereichXML xml)
        {
            if (gbereich == null || xml == null) return "";
            string s = "";
            gbereich.Kennzeichen = xml.Kennzeichen;
            gbereich.Bezeichnung = xml.Bezeichnung;
            gbereich.BereichTyp = xml.Bereichtyp;
            gbereich.OberBereichID = (xml.OberbereichID > 0) ? xml.OberbereichID : 0;
            s += BerechtigungZuweisen(gbereich, xml.BerechtigungXML);
            gbereich.Save();
            return s;
        }

        /// <summary>
        /// A Raum takes only Kennzeichen and Bezeichnung besides the permission.
        /// </summary>
        private string ImportierUndSpeicherRaum(Raum raum, RaumXML xml)
        {
            if (raum == null || xml == null) return "";
            string s = "";
            raum.Kennzeichen = xml.Kennzeichen;
            raum.Bezeichnung = xml.Bezeichnung;
            s += BerechtigungZuweisen(raum, xml.BerechtigungXML);
            raum.Save();
            return s;
        }

        /// <summary>
        /// A Tür takes the same fields as a Raum.
        /// </summary>
        private string ImportierUndSpeicherTür(Tür tür, TürXML xml)
        {
            if (tür == null || xml == null) return "";
            string s = "";
            tür.Kennzeichen = xml.Kennzeichen;
            tür.Bezeichnung = xml.Bezeichnung;
            s += BerechtigungZuweisen(tür, xml.BerechtigungXML);
            tür.Save();
            return s;
        }

        /// <summary>
        /// Imports the permission of one area: loads an existing Schließberechtigung found by ID
        /// and Kennzeichen or creates one for the area, takes Bezeichnung and Kennzeichen from the
        /// area object rather than from the permission record, and sets it on the area. Errors are
        /// counted and returned as text instead of thrown, so one bad permission does not stop the
        /// import. A null area or record returns an empty string.
        /// </summary>
        private string BerechtigungZuweisen(Object bereich, SchliessberechtigungXML xml)
        {
            if (bereich == null || xml == null) return "";
            string rstr = "";
            try
            {
                // Advances the shared progress counter; this is why ImportCount includes
                // permissions.
                CurrProgress.BeginIncrement(xml.Kennzeichen);
                // Import-Vorgang
                Schließberechtigung sb;
                if (Schließberechtigung.BerechitungExistiert(xml.BerechtigungsID, xml.Kennzeichen))
                {
                    sb = new Schließberechtigung(xml.BerechtigungsID);
                }
                else
                {
                    sb = new Schließberechtigung(bereich);
                }
                // Since the area's Kennzeichen was already set from its record, the permission
                // gets the same Kennzeichen as its area.
                sb.Bezeichnung = GetOjectBezeichnung(bereich);
                sb.Kennzeichen = GetObjectKennzeichen(bereich);
                SetObjectBerechtigung(bereich, sb);

                // Bereich zur Aktuellen Importliste hinzufügen
                if (!sb.IsEmpty)
                {
                    // IsNew decides between the "neu angelegt" and "aktualisiert" lines.
                    if (sb.IsNew)
                    {
                        erfolgreich += konfliktmeldungen + Sprachtools.Translate("Schliessberechtigung") + " " + sb.Kennzeichen + " " + Sprachtools.Translate("neu angelegt.") + "\r\n";
                        erfolgreichBerechtigung += konfliktmeldungen + Sprachtools.Translate("Schliessberechtigung") + " " + sb.Kennzeichen + " " + Sprachtools.Translate("neu angelegt.") + "\r\n";
                    }
                    else
                    {
                        erfolgreich += konfliktmeldungen + Sprachtools.Translate("Schliessberechtigung") + " " + sb.Kennzeichen + " " + Sprachtools.Translate("aktualisiert.") + "\r\n";
                        erfolgreichBerechtigung += konfliktmeldungen + Sprachtools.Translate("Schliessberechtigung") + " " + sb.Kennzeichen + " " + Sprachtools.Translate("aktualisiert.") + "\r\n";
                    }
                    cntrErfolgreich++;
                }
            }
            catch (Exception e)
            {
                // Counted as a failure here; the message travels back through konfliktmeldungen
                // into the report.
                cntrFehler++;
                rstr += Sprachtools.Translate("Schliessberechtigung") + " " + xml.Kennzeichen + ": Fehler beim Import" + e.Message + "\r\n";
            }
            return rstr;
        }

        /// <summary>
        /// Replaces the source OberBereichID of each Gebäudebereich created in this run with the
        /// database ID of its parent: the source ID finds the parent's record, and that record's
        /// Kennzeichen finds the parent among the created objects. Example: an area has
        /// OberBereichID 12, record 12 has Kennzeichen B1, and the created Gebäudebereich with
        /// Kennzeichen B1 has ID 80, so OberBereichID becomes 80. Must run after all
        /// Gebäudebereiche are saved.
        /// </summary>
        public string OberbereicheSetzen()
        {
            if (AngelegteBereiche.Count <= 0) return "";
            string r = "";
            foreach (Gebäudebereich gbereich in AngelegteBereiche.Where(o => o is Gebäudebereich && ((Gebäudebereich)o).OberBereichID > 0))
            {
                // The own IDs of Gebäudebereich records are never rewritten, so source IDs still
                // match here.
                GebäudebereichXML oberbereich = bereichList.Where(o => o is GebäudebereichXML && ((GebäudebereichXML)o).GebaeudebereichID == gbereich.OberBereichID)
                    .FirstOrDefault() as GebäudebereichXML;
                if (oberbereich != null)
                {
                    Gebäudebereich obereichNeu = AngelegteBereiche.Where(o => o is Gebäudebereich &&
                                                                              ((Gebäudebereich)o).Kennzeichen == oberbereich.Kennzeichen)
                                                                              .FirstOrDefault() as Gebäudebereich;
                    // When the record exists but no created area has its Kennzeichen, the ID is
                    // left as it is.
                    if (obereichNeu != null)
                    {
                        gbereich.OberBereichID = obereichNeu.ID;
                    }
                }
                else //-- setze oberbereich auf oberstenn bereich
                {
                    // If no record has the source ID, the area becomes top level with ID 0 and a
                    // message is produced.
                    gbereich.OberBereichID = 0;
                    r = Sprachtools.Translate("Oberbereich konnte nicht gefunden werden.") + " " + gbereich.Kennzeichen + "\r\n";
                }
                // Each visited area is saved again, whether or not its ID changed.
                gbereich.Save();                
            }
            return r;
        }

        /// <summary>
        /// Reads the version column from the first row of the Mandant table; needs that table with
        /// at least one row, and the as-cast yields null when the value is not a string, for
        /// example DBNull.
        /// </summary>
        public string ZephirVersionQuellmandant()
        {
            DataTable mTable = DS.Tables[MandantXML.TableName];
            return mTable.Rows[0][mTable.Columns[MandantXML.ColName_aZephirVersion]] as string;
        }

        /// <summary>
        /// Returns the ID of a record or database object of the five levels, checking record types
        /// first; for a record this is the ID from the source data. Any other object gives 0.
        /// </summary>
        public int GetObjectID(Object o)
        {
            StandortXML stxml = o as StandortXML;
            if (stxml != null) return stxml.StandortID;
            GebäudeXML gxml = o as GebäudeXML;
            if (gxml != null) return gxml.GebaeudeID;
            GebäudebereichXML gbxml = o as GebäudebereichXML;
            if (gbxml != null) return gbxml.GebaeudebereichID;
            RaumXML rxml = o as RaumXML;
            if (rxml != null) return rxml.RaumID;
            TürXML txml = o as TürXML;
            if (txml != null) return txml.TürID;

            Standort s = o as Standort;
            if (s != null) return s.ID;
            Gebäude g = o as Gebäude;
            if (g != null) return g.ID;
            Gebäudebereich gb = o as Gebäudebereich;
            if (gb != null) return gb.ID;
            Raum r = o as Raum;
            if (r != null) return r.ID;
            Tür t = o as Tür;
            if (t != null) return t.ID;

            return 0;
        }

        /// <summary>
        /// Kennzeichen of a record, a permission record or a database object; other types give an
        /// empty string.
        /// </summary>
        public string GetObjectKennzeichen(Object o)
        {
            StandortXML stxml = o as StandortXML;
            if (stxml != null) return stxml.Kennzeichen;
            GebäudeXML gxml = o as GebäudeXML;
            if (gxml != null) return gxml.Kennzeichen;
            GebäudebereichXML gbxml = o as GebäudebereichXML;
            if (gbxml != null) return gbxml.Kennzeichen;
            RaumXML rxml = o as RaumXML;
            if (rxml != null) return rxml.Kennzeichen;
            TürXML txml = o as TürXML;
            if (txml != null) return txml.Kennzeichen;

            SchliessberechtigungXML sxml = o as SchliessberechtigungXML;
            if (sxml != null) return sxml.Kennzeichen;

            Standort s = o as Standort;
            if (s != null) return s.Kennzeichen;
            Gebäude g = o as Gebäude;
            if (g != null) return g.Kennzeichen;
            Gebäudebereich gb = o as Gebäudebereich;
            if (gb != null) return gb.Kennzeichen;
            Raum r = o as Raum;
            if (r != null) return r.Kennzeichen;
            Tür t = o as Tür;
            if (t != null) return t.Kennzeichen;

            return "";
        }

        /// <summary>
        /// Same lookup order as GetObjectKennzeichen, returning Bezeichnung.
        /// </summary>
        public string GetOjectBezeichnung(Object o)
        {
            StandortXML stxml = o as StandortXML;
            if (stxml != null) return stxml.Bezeichnung;
            GebäudeXML gxml = o as GebäudeXML;
            if (gxml != null) return gxml.Bezeichnung;
            GebäudebereichXML gbxml = o as GebäudebereichXML;
            if (gbxml != null) return gbxml.Bezeichnung;
            RaumXML rxml = o as RaumXML;
            if (rxml != null) return rxml.Bezeichnung;
            TürXML txml = o as TürXML;
            if (txml != null) return txml.Bezeichnung;

            SchliessberechtigungXML sxml = o as SchliessberechtigungXML;
            if (sxml != null) return sxml.Bezeichnung;

            Standort s = o as Standort;
            if (s != null) return s.Bezeichnung;
            Gebäude g = o as Gebäude;
            if (g != null) return g.Bezeichnung;
            Gebäudebereich gb = o as Gebäudebereich;
            if (gb != null) return gb.Bezeichnung;
            Raum r = o as Raum;
            if (r != null) return r.Bezeichnung;
            Tür t = o as Tür;
            if (t != null) return t.Bezeichnung;

            return "";
        }

        /// <summary>
        /// Selection flag of a record; database objects and other types give false.
        /// </summary>
        public bool GetObjectAusgewählt(Object o)
        {
            StandortXML stxml = o as StandortXML;
            if (stxml != null) return stxml.Ausgewählt;
            GebäudeXML gxml = o as GebäudeXML;
            if (gxml != null) return gxml.Ausgewählt;
            GebäudebereichXML gbxml = o as GebäudebereichXML;
            if (gbxml != null) return gbxml.Ausgewählt;
            RaumXML rxml = o as RaumXML;
            if (rxml != null) return rxml.Ausgewählt;
            TürXML txml = o as TürXML;
            if (txml != null) return txml.Ausgewählt;

            return false;
        }

        /// <summary>
        /// Level name of a record only; database objects give an empty string, unlike
        /// GetObjectBereichLevel, which accepts both.
        /// </summary>
        public string GetObjectBereichName(Object o)
        {
            if (o is StandortXML) return Sprachtools.Translate("Standort");
            if (o is GebäudeXML) return Sprachtools.Translate("Gebäude");
            if (o is GebäudebereichXML) return Sprachtools.Translate("Gebäudebereich");
            if (o is RaumXML) return Sprachtools.Translate("Raum");
            if (o is TürXML) return Sprachtools.Translate("Tür");
            return "";
        }

        /// <summary>
        /// Inverse of the numbering in GetObjectBereichLevel and QuellBereichtyp; 0 and numbers
        /// outside 1 to 5 give an empty string.
        /// </summary>
        public string GetBereichNameByLevel(int level)
        {
            switch (level)
            {
                case 0:
                    {
                        return "";
                    }
                case 1:
                    {
                        return Sprachtools.Translate("Standort");
                    }
                case 2:
                    {
                        return Sprachtools.Translate("Gebäude");
                    }
                case 3:
                    {
                        return Sprachtools.Translate("Gebäudebereich");
                    }
                case 4:
                    {
                        return Sprachtools.Translate("Raum");
                    }
                case 5:
                    {
                        return Sprachtools.Translate("Tür");
                    }
            }
            return "";
        }

        /// <summary>
        /// Sets the permission on a database object of any of the five levels; records and other
        /// objects are left alone.
        /// </summary>
        public void SetObjectBerechtigung(Object o, Schließberechtigung sb)
        {
            if (o == null) return;
            Standort s = o as Standort;
            if (s != null)
            {
                s.Schließberechtigung = sb;
                return;
            }
            Gebäude g = o as Gebäude;
            if (g != null)
            {
                g.Schließberechtigung = sb;
                return;
            }
            Gebäudebereich gb = o as Gebäudebereich;
            if (gb != null)
            {
                gb.Schließberechtigung = sb;
                return;
            }
            Raum r = o as Raum;
            if (r != null)
            {
                r.Schließberechtigung = sb;
                return;
            }
            Tür t = o as Tür;
            if (t != null)
            {
                t.Schließberechtigung = sb;
                return;
            }
        }

        /// <summary>
        /// Level of a record or database object: 1 for Standort up to 5 for Tür, 0 for null or
        /// other types.
        /// </summary>
        public int GetObjectBereichLevel(Object o)
        {
            if (o == null) return 0;

            if (o is Standort || o is StandortXML) return 1;
            if (o is Gebäude || o is GebäudeXML) return 2;
            if (o is Gebäudebereich || o is GebäudebereichXML) return 3;
            if (o is Raum || o is RaumXML) return 4;
            if (o is Tür || o is TürXML) return 5;
            return 0;
        }

        /// <summary>
        /// Sets the flag that Importieren, ausgewähltList and QuellBereichtyp read; database
        /// objects and other types are ignored.
        /// </summary>
        public void SetObjectAusgewählt(Object o, bool state)
        {
            StandortXML stxml = o as StandortXML;
            if (stxml != null)
            {
                stxml.Ausgewählt = state;
                return;
            }
            GebäudeXML gxml = o as GebäudeXML;
            if (gxml != null)
            {
                gxml.Ausgewählt = state;
                return;
            }
            GebäudebereichXML gbxml = o as GebäudebereichXML;
            if (gbxml != null)
            {
                gbxml.Ausgewählt = state;
                return;
            }
            RaumXML rxml = o as RaumXML;
            if (rxml != null)
            {
                rxml.Ausgewählt = state;
                return;
            }
            TürXML txml = o as TürXML;
            if (txml != null)
            {
                txml.Ausgewählt = state;
                return;
            }
        }

        /// <summary>
        /// Liest den Bereich aus dem aktuellen Import aus, dessen ID angegeben ist.
        /// </summary>
        /// <param name="o">XML-Objekt (GebäudeXML,GebäudebereichXML,RaumXML,TürXML)</param>
        /// <returns></returns>
        public Object GetObjectBereichParent(Object o)
        {
            // Relies on the parent-ID rewrites in Importieren: a record's parent field only
            // matches a created object after the parent level was saved. A StandortXML, or a
            // record whose parent was not imported in this run, gives null.
            if (o == null) return null;
            GebäudeXML gxml = o as GebäudeXML;
            if (gxml != null) return AngelegteBereiche.Where(b => b is Standort && ((Standort)b).ID == gxml.StandortID).FirstOrDefault();
            GebäudebereichXML gbxml = o as GebäudebereichXML;
            if (gbxml != null) return AngelegteBereiche.Where(b => b is Gebäude && ((Gebäude)b).ID == gbxml.GebaeudeID).FirstOrDefault();
            RaumXML rxml = o as RaumXML;
            if (rxml != null) return AngelegteBereiche.Where(b => b is Gebäudebereich && ((Gebäudebereich)b).ID == rxml.GebaeudebereichID).FirstOrDefault();
            TürXML txml = o as TürXML;
            if (txml != null) return AngelegteBereiche.Where(b => b is Raum && ((Raum)b).ID == txml.RaumID).FirstOrDefault();
            
            return null;
        }
    }
}
