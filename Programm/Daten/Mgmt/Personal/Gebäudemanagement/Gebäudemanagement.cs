/*
 * Builds and keeps an in-memory tree of five levels (Standort, Gebäude, Gebäudebereich, Raum and
 * Tür) from the database, rooted in the standorte list. LoadAll runs one query per level and gives
 * each child object its parent by matching IDs; the constructor calls it, so the tree is filled as
 * soon as an instance exists. SaveAll and DiscardAll walk the whole tree to collect elements
 * before acting on them. The single-element methods, DeleteItem and UpdateItem pick their action
 * from the runtime type, and the getters and getParent search the same tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Globalization = WindowsControlLibrary.Globalization;

namespace Daten.Mgmt.Personal.Gebäudemanagement
{
    /// <summary>
    /// Holds the loaded tree and all operations on it. Every lookup and change goes through the
    /// standorte list, so an element removed from it or from a nested list is no longer seen by the
    /// getters, UpdateItem or SaveAll.
    /// </summary>
    public class Gebäudemanagement
    {
        /// <summary>
        /// Reads DbConnection.Current on each access instead of storing it, so LoadAll queries
        /// whichever connection is current at the moment of the call.
        /// </summary>
        protected DbConnection dbConn
        {
            get
            {
                return DbConnection.Current;
            }
        }

        /// <summary>
        /// Root of the tree. LoadAll clears and refills it, and the delete methods remove Standorte
        /// from it. After loading, its order follows the isLeer sort of the Standort query.
        /// </summary>
        private List<Standort> standorte = new List<Standort>();

        #region Konstruktoren

        /// <summary>
        /// Loading happens in the constructor, so creating an instance already queries the
        /// database. Any exception from LoadAll escapes the constructor unhandled.
        /// </summary>
        public Gebäudemanagement()
        {
            this.LoadAll();
        }

        #endregion Konstruktoren

        #region Standorte, Gebäude, Gebäudebereich, Raum, Türen

        /// <summary>
        /// Returns the field itself, not a copy, so callers that add or remove entries change the
        /// tree that SaveAll, the getters and the delete methods work on.
        /// </summary>
        public List<Standort> Standorte
        {
            get
            {
                return this.standorte;
            }
        }

        /// <summary>
        /// Läd alle vorhandenen Standorte, Gebäude, Gebäudebereiche, Räume und Türen
        /// </summary>
        public void LoadAll()
        {
            // Clearing first makes LoadAll a full reload. Unsaved new or modified elements of the
            // previous tree are dropped from the list.
            this.standorte.Clear();
            // All five levels are read up front, one query each, before any object is built.
            // IFNULL(bLeer, 0) turns a missing flag into 0 so isLeer is never NULL, and ORDER BY
            // isLeer puts rows with 0 before rows with 1. The IF(COUNT...) column is TRUE when at
            // least one row of the next level down points at this row; the loops below use it to
            // skip the child scan for elements that have no children.
            IList standortEntries = this.dbConn.getmore("SELECT s.StandortID, IFNULL(s.bLeer, 0) AS isLeer, IF((SELECT COUNT(*) FROM gebaeude g WHERE s.StandortID=g.StandortID)=0, FALSE, TRUE) FROM standorte s ORDER BY isLeer");
            IList gebaeudeEntries = this.dbConn.getmore("SELECT g.GebaeudeID, g.StandortID, IFNULL(g.bLeer, 0) AS isLeer, IF((SELECT COUNT(*) FROM gebaeudebereiche gb WHERE g.GebaeudeID=gb.GebaeudeID)=0, FALSE, TRUE) FROM gebaeude g  ORDER BY isLeer");
            IList gebaeudebereichEntries = this.dbConn.getmore("SELECT gb.GebaeudebereichID, gb.GebaeudeID, IFNULL(gb.bLeer, 0) AS isLeer, IF((SELECT COUNT(*) FROM raeume r WHERE r.GebaeudebereichID=gb.GebaeudebereichID)=0, FALSE, TRUE) FROM gebaeudebereiche gb ORDER BY isLeer");
            IList raumEntries = this.dbConn.getmore("SELECT r.RaumID, r.GebaeudebereichID, IFNULL(r.bLeer, 0) AS isLeer, IF((SELECT COUNT(*) FROM tueren t WHERE t.RaumID=r.RaumID)=0, FALSE, TRUE) FROM raeume r ORDER BY isLeer");
            // The Tür query has no child-count column, so its rows hold only three values and
            // index 3 is never read for them.
            IList tuereEntries = this.dbConn.getmore("SELECT TuerID, RaumID, IFNULL(bLeer, 0) AS isLeer FROM tueren ORDER BY isLeer");

            // Row layout: index 0 is the Standort ID, 1 is isLeer, and 2 tells whether any Gebäude
            // refers to this Standort.
            foreach (IList standortEntry in standortEntries)
            {
                Standort standort;

                if (standortEntry[1].ToNullableBool().Value)
                    standort = new Standort((int)standortEntry[0], true);
                else
                    standort = new Standort((int)standortEntry[0]);

                // A Standort with no Gebäude rows is added at once and the Gebäude scan is
                // skipped. Otherwise it is added at the end, after its whole subtree has been
                // built.
                if (!standortEntry[2].ToNullableBool().Value)
                {
                    this.standorte.Add(standort);
                    continue;
                }

                // Each parent scans the entire child result list, so the work grows with parents
                // times children. For example, 3 Standorte and 40 Gebäude rows mean up to 120 row
                // checks at this level, and the same pattern repeats for every level below.
                foreach (IList gebaeudeEntry in gebaeudeEntries)
                {
                    // Gebäude row layout: 0 is the ID, 1 the StandortID, 2 isLeer, and 3 whether
                    // any Gebäudebereich refers to it. The cast unboxes the parent ID as int
                    // before the comparison.
                    if (gebaeudeEntry[1] == null || (int)gebaeudeEntry[1] == standort.ID)
                    {
                        Gebäude gebäude;
                        // From Gebäude downward, the three-argument constructor is used when
                        // isLeer is true and the two-argument one otherwise; both pass true as the
                        // second argument.
                        if (gebaeudeEntry[2].ToNullableBool().Value)
                            gebäude = new Gebäude((int)gebaeudeEntry[0], true, true);
                        else
                            gebäude = new Gebäude((int)gebaeudeEntry[0], true);

                        // No list of the Standort is touched in this method. Whether the Gebäude
                        // appears in standort.Gebäude, which SaveAll and the getters walk, rests
                        // on this assignment alone. The same holds for the Gebäude, Gebäudebereich
                        // and Raum assignments below.
                        gebäude.Standort = standort;

                        // The child-count column gates the next scan in the same way as for
                        // Standorte. When it is FALSE, the Gebäude still gets its Standort, but no
                        // Gebäudebereich rows are examined.
                        if (gebaeudeEntry[3].ToNullableBool().Value)
                        {
                            foreach (IList gebaeudebereichEntry in gebaeudebereichEntries)
                            {
                                // Same matching rule one level down: column 1 holds the GebaeudeID
                                // that the Gebäudebereich belongs to.
                                if (gebaeudebereichEntry[1] == null || (int)gebaeudebereichEntry[1] == gebäude.ID)
                                {
                                    Gebäudebereich gebäudebereich;
                                    if (gebaeudebereichEntry[2].ToNullableBool().Value)
                                        gebäudebereich = new Gebäudebereich((int)gebaeudebereichEntry[0], true, true);
                                    else
                                        gebäudebereich = new Gebäudebereich((int)gebaeudebereichEntry[0], true);

                                    gebäudebereich.Gebäude = gebäude;

                                    if (gebaeudebereichEntry[3].ToNullableBool().Value)
                                    {
                                        foreach (IList raumEntry in raumEntries)
                                        {
                                            // Raum rows match on the GebaeudebereichID in column
                                            // 1.
                                            if (raumEntry[1] == null || (int)raumEntry[1] == gebäudebereich.ID)
                                            {
                                                Raum raum;
                                                if (raumEntry[2].ToNullableBool().Value)
                                                    raum = new Raum((int)raumEntry[0], true, true);
                                                else
                                                    raum = new Raum((int)raumEntry[0], true);

                                                raum.Gebäudebereich = gebäudebereich;

                                                if (raumEntry[3].ToNullableBool().Value)
                                                {
                                                    foreach (IList tuerEntry in tuereEntries)
                                                    {
                                                        // Tür rows match on the RaumID. Türen are leaves, so
                                                        // only the Raum is assigned and no further scan
                                                        // follows.
                                                        if (tuerEntry[1] == null || (int)tuerEntry[1] == raum.ID)
                                                        {
                                                            Tür tür;

                                                            if (tuerEntry[2].ToNullableBool().Value)
                                                                tür = new Tür((int)tuerEntry[0], true, true);
                                                            else
                                                                tür = new Tür((int)tuerEntry[0], true);

                                                            tür.Raum = raum;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Reached only for Standorte that have Gebäude; the continue above adds the
                // others.
                this.standorte.Add(standort);
            }
        }

        /// <summary>
        /// Speichert alle Änderungen - vom Löschen abgesehen
        /// </summary>
        public void SaveAll()
        {
            try
            {
                // The whole tree is walked and the changed elements are collected first; only then
                // is anything saved, so no Save call runs while the nested lists are being
                // enumerated. An element counts as changed when IsNew or Modified is set.
                List<Standort> changedStandort = new List<Standort>();
                List<Gebäude> changedGebäude = new List<Gebäude>();
                List<Gebäudebereich> changedGebäudebereich = new List<Gebäudebereich>();
                List<Raum> changedRaum = new List<Raum>();
                List<Tür> changedTür = new List<Tür>();

                foreach (Standort standort in this.standorte)
                {
                    if (standort.IsNew || standort.Modified)
                        changedStandort.Add(standort);

                    foreach (Gebäude gebäude in standort.Gebäude)
                    {
                        if (gebäude.IsNew || gebäude.Modified)
                            changedGebäude.Add(gebäude);

                        foreach (Gebäudebereich gebäudebereich in gebäude.Gebäudebereiche)
                        {
                            if (gebäudebereich.IsNew || gebäudebereich.Modified)
                                changedGebäudebereich.Add(gebäudebereich);

                            foreach (Raum raum in gebäudebereich.Räume)
                            {
                                if (raum.IsNew || raum.Modified)
                                    changedRaum.Add(raum);

                                foreach (Tür tür in raum.Türen)
                                {
                                    if (tür.IsNew || tür.Modified)
                                        changedTür.Add(tür);
                                }
                            }
                        }
                    }
                }

                // Saving goes level by level from the top: all Standorte, then all Gebäude, down
                // to all Türen. This way every new parent is written before any child that refers
                // to it. Reversing these loops would save children ahead of their parents.
                foreach (Standort standort in changedStandort)
                    standort.Save();
                foreach (Gebäude gebäude in changedGebäude)
                    gebäude.Save();
                foreach (Gebäudebereich gebäudebereich in changedGebäudebereich)
                    gebäudebereich.Save();
                foreach (Raum raum in changedRaum)
                    raum.Save();
                foreach (Tür tür in changedTür)
                    tür.Save();
            }
            catch (Exception)
            {
                // Any failure during collection or saving ends here. The original exception is not
                // attached, and Saves that completed before the failure are not undone by this
                // method.
                throw new ApplicationException(Globalization.Sprachtools.Translate("Fehler beim Speichern des Gebäudemanagements aufgetreten."));
            }
        }

        /// <summary>
        /// Verwirft alle Änderungen - vom Löschen abgesehen
        /// </summary>
        public void DiscardAll()
        {
            try
            {
                // Only elements with IsNew set are collected. Elements that are only Modified are
                // not touched by this method.
                List<Standort> discardStandort = new List<Standort>();
                List<Gebäude> discardGebäude = new List<Gebäude>();
                List<Gebäudebereich> discardGebäudebereich = new List<Gebäudebereich>();
                List<Raum> discardRaum = new List<Raum>();
                List<Tür> discardTür = new List<Tür>();

                foreach (Standort standort in this.standorte)
                {
                    if (standort.IsNew)
                        discardStandort.Add(standort);

                    foreach (Gebäude gebäude in standort.Gebäude)
                    {
                        if (gebäude.IsNew)
                            discardGebäude.Add(gebäude);

                        foreach (Gebäudebereich gebäudebereich in gebäude.Gebäudebereiche)
                        {
                            if (gebäudebereich.IsNew)
                                discardGebäudebereich.Add(gebäudebereich);

                            foreach (Raum raum in gebäudebereich.Räume)
                            {
                                if (raum.IsNew)
                                    discardRaum.Add(raum);

                                foreach (Tür tür in raum.Türen)
                                {
                                    if (tür.IsNew)
                                        discardTür.Add(tür);
                                }
                            }
                        }
                    }
                }

                // Discarding runs bottom-up, Türen first and Standorte last, the reverse of
                // SaveAll. Each new child is therefore handled before the new parent that holds
                // it.
                foreach (Tür tür in discardTür)
                    tür.Discard();

                foreach (Raum raum in discardRaum)
                    raum.Discard();

                foreach (Gebäudebereich gebäudebereich in discardGebäudebereich)
                    gebäudebereich.Discard();

                foreach (Gebäude gebäude in discardGebäude)
                    gebäude.Discard();

                // After Discard, a Standort that reports Deleted is also removed from the root
                // list through DeleteItem, which only removes it when its Gebäudeanzahl is 0. The
                // lower levels get no such step.
                foreach (Standort standort in discardStandort)
                {
                    standort.Discard();
                    if (standort.Deleted)
                        this.DeleteItem(standort);
                }
            }
            catch (Exception)
            {
                // An exception from DeleteItem arrives here already wrapped and is replaced again,
                // so callers see only this discard message.
                throw new ApplicationException(Globalization.Sprachtools.Translate("Fehler beim Verwerfen der Änderungen."));
            }
        }

        /// <summary>
        /// Speichert einen Bereich
        /// </summary>
        /// <param name="bereich">Standort, Gebäude, Gebäudebereich, Raum oder Tür</param>
        public void SaveSingle(object bereich)
        {
            // Dispatches on the runtime type. A null argument matches none of the patterns and
            // lands in the else branch, so it throws just like an unknown type.
            if (bereich is Standort standort)
                standort.Save();
            else if (bereich is Gebäude gebäude)
                gebäude.Save();
            else if (bereich is Gebäudebereich gebäudebereich)
                gebäudebereich.Save();
            else if (bereich is Raum raum)
                raum.Save();
            else if (bereich is Tür tür)
                tür.Save();
            else
                throw new ApplicationException(Globalization.Sprachtools.Translate("Fehler beim Speichern der Änderungen."));
        }

        /// <summary>
        /// Verwirft die Änderungen an einem Bereich
        /// </summary>
        /// <param name="bereich">Standort, Gebäude, Gebäudebereich, Raum oder Tür</param>
        public void DiscardSingle(object bereich)
        {
            // Same dispatch as SaveSingle, ending in Discard. Unlike DiscardAll, it acts on the
            // given element whether or not it is new, and it does not remove the element from any
            // list.
            if (bereich is Standort standort)
                standort.Discard();
            else if (bereich is Gebäude gebäude)
                gebäude.Discard();
            else if (bereich is Gebäudebereich gebäudebereich)
                gebäudebereich.Discard();
            else if (bereich is Raum raum)
                raum.Discard();
            else if (bereich is Tür tür)
                tür.Discard();
            else
                throw new ApplicationException(Globalization.Sprachtools.Translate("Fehler beim Verwerfen der Änderungen."));
        }

        /// <summary>
        /// Löscht einen Element inklusive aller Unterpunkte
        /// </summary>
        /// <param name="obj">Standort, Gebäude, Gebäudebereich, Raum oder Tür</param>
        public void DeleteItem(object obj)
        {
            try
            {
                // Each type goes to its own private delete helper. Every exception in this block,
                // including the one thrown for an unknown type, is caught below, so callers always
                // receive the generic delete message.
                if (obj is Standort standort)
                    this.DeleteStandort(standort);
                else if (obj is Gebäude gebäude)
                    this.DeleteGebäude(gebäude);
                else if (obj is Gebäudebereich gebäudebereich)
                    this.DeleteGebäudebereich(gebäudebereich);
                else if (obj is Raum raum)
                    this.DeleteRaum(raum);
                else if (obj is Tür tür)
                    this.DeleteTür(tür);
                else
                    throw new ApplicationException(Globalization.Sprachtools.Translate("Bereich konnte nicht gefunden werden."));
            }
            catch (Exception)
            {
                throw new ApplicationException(Globalization.Sprachtools.Translate("Fehler beim Löschen des Bereichs aufgetreten."));
            }
        }

        /// <summary>
        /// Löscht einen Standort
        /// </summary>
        /// <param name="s">Standort</param>
        private void DeleteStandort(Standort s)
        {
            // A Standort that still has Gebäude is left untouched and no error is raised;
            // CheckChildItems supplies the message for that case. The list entry is removed before
            // Delete is called.
            if (s.Gebäudeanzahl == 0)
            {
                this.standorte.Remove(s);
                s.Delete();
            }
        }

        /// <summary>
        /// Löscht ein Gebäude
        /// </summary>
        /// <param name="g">Gebäude</param>
        private void DeleteGebäude(Gebäude g)
        {
            // Only a Gebäude without Gebäudebereiche is removed from its Standort and deleted. If
            // any remain, the call changes nothing at this level.
            if (g.Gebäudebereicheanzahl == 0)
            {
                g.Standort.Gebäude.Remove(g);
                g.Delete();
            }

            // Runs whether or not the Gebäude was deleted. When the parent Standort reports
            // isEmpty, it leaves the root list, but no Delete is called for it here, so only the
            // in-memory tree changes.
            if (g.Standort.isEmpty)
                this.standorte.Remove(g.Standort);
        }

        /// <summary>
        /// Löscht einen Gebäudebereich
        /// </summary>
        /// <param name="gb">Gebäudebereich</param>
        private void DeleteGebäudebereich(Gebäudebereich gb)
        {
            // Same guard as for Gebäude, one level down: if any Raum is left, nothing is removed
            // or deleted.
            if (gb.Raumanzahl == 0)
            {
                gb.Gebäude.Gebäudebereiche.Remove(gb);
                gb.Delete();
            }

            // The upward cascade removes empty ancestors from their parent lists only. For
            // example, a Gebäude whose isEmpty is true after this call leaves its Standort's list;
            // if that Standort then reports isEmpty, it also leaves standorte. Neither of them
            // receives a Delete call.
            if (gb.Gebäude.isEmpty)
            {
                gb.Gebäude.Standort.Gebäude.Remove(gb.Gebäude);
                if (gb.Gebäude.Standort.isEmpty)
                    this.standorte.Remove(gb.Gebäude.Standort);
            }
        }

        /// <summary>
        /// Löscht einen Raum
        /// </summary>
        /// <param name="r">Raum</param>
        private void DeleteRaum(Raum r)
        {
            // A Raum with Türen stays in place. The cascade below still runs and can remove its
            // ancestors if they report isEmpty.
            if (r.Türanzahl == 0)
            {
                r.Gebäudebereich.Räume.Remove(r);
                r.Delete();
            }

            if (r.Gebäudebereich.isEmpty)
            {
                r.Gebäudebereich.Gebäude.Gebäudebereiche.Remove(r.Gebäudebereich);
                if (r.Gebäudebereich.Gebäude.isEmpty)
                {
                    r.Gebäudebereich.Gebäude.Standort.Gebäude.Remove(r.Gebäudebereich.Gebäude);
                    if (r.Gebäudebereich.Gebäude.Standort.isEmpty)
                        this.standorte.Remove(r.Gebäudebereich.Gebäude.Standort);
                }
            }
        }

        /// <summary>
        /// Löscht eine Tür
        /// </summary>
        /// <param name="t">Tür</param>
        private void DeleteTür(Tür t)
        {
            // Türen have no children, so removal and Delete happen without a guard. The cascade
            // then climbs up to four levels (Raum, Gebäudebereich, Gebäude, Standort). Each level
            // is checked only after the level below it was removed, and each is taken out of its
            // parent's list without a Delete call.
            t.Raum.Türen.Remove(t);
            t.Delete();

            if (t.Raum.isEmpty)
            {
                t.Raum.Gebäudebereich.Räume.Remove(t.Raum);
                if (t.Raum.Gebäudebereich.isEmpty)
                {
                    t.Raum.Gebäudebereich.Gebäude.Gebäudebereiche.Remove(t.Raum.Gebäudebereich);
                    if (t.Raum.Gebäudebereich.Gebäude.isEmpty)
                    {
                        t.Raum.Gebäudebereich.Gebäude.Standort.Gebäude.Remove(t.Raum.Gebäudebereich.Gebäude);
                        if (t.Raum.Gebäudebereich.Gebäude.Standort.isEmpty)
                            this.standorte.Remove(t.Raum.Gebäudebereich.Gebäude.Standort);
                    }
                }
            }
        }

        /// <summary>
        /// Prüft ob unter dem gegebenen Element noch weitere Unterbereiche existieren
        /// </summary>
        /// <param name="obj">Standort, Gebäude, Gebäudebereich oder Raum</param>
        /// <returns>Null wenn kein Fehler vorlag, sonst Fehlermeldung</returns>
        public string CheckChildItems(object obj)
        {
            try
            {
                // Null means the element may be deleted. Türen and any other type fall through the
                // switch and also yield null.
                string fehler = null;

                switch (obj)
                {
                    // Each case compares the child count with 0. For example, a Standort with 2
                    // Gebäude returns the translated Standort message.
                    case Standort standort:
                        if (standort.Gebäudeanzahl != 0)
                            fehler = Globalization.Sprachtools.Translate("Standort kann nicht gelöscht werden, da dieser noch Gebäude enthält.");
                        break;
                    case Gebäude gebäude:
                        if (gebäude.Gebäudebereicheanzahl != 0)
                            fehler = Globalization.Sprachtools.Translate("Gebäude kann nicht gelöscht werden, da dieses noch Gebäudebereiche enthält.");
                        break;
                    case Gebäudebereich gebäudebereich:
                        if (gebäudebereich.Raumanzahl != 0)
                            fehler = Globalization.Sprachtools.Translate("Gebäudebereich kann nicht gelöscht werden, da dieser noch Räume enthält.");
                        break;
                    case Raum raum:
                        if (raum.Türanzahl != 0)
                            fehler = Globalization.Sprachtools.Translate("Raum kann nicht gelöscht werden, da dieser noch Türen enthält.");
                        break;
                }
                return fehler;
            }
            catch (Exception)
            {
                // An exception during the check also returns null, which callers cannot tell apart
                // from the no-children result.
                return null;
            }
        }

        #endregion Standorte, Gebäude, Gebäudebereich, Raum, Türen

        #region UpdateItem

        /// <summary>
        /// Aktualisiert einen beliebigen Bereich
        /// </summary>
        /// <param name="obj">Standort, Gebäude, Gebäudebereich, Raum oder Tür</param>
        public void UpdateItem(object obj)
        {
            try
            {
                // The existing element with the same ID is replaced by the given object inside its
                // current parent's list. The tree is walked from the root, and only the first
                // parent found to hold that ID is changed. When no element has the ID, nothing
                // changes and no error is raised.
                switch (obj)
                {
                    case Standort standort:
                        this.UpdateList(this.standorte, standort);
                        break;
                    case Gebäude gebäude:
                        // The parent is found by scanning the tree for a child with the same ID;
                        // the Standort property of the passed object is not consulted.
                        var standort1 = this.standorte.FirstOrDefault(s => s.Gebäude.Any(g => g.ID == gebäude.ID));
                        if (standort1 != null)
                            this.UpdateList(standort1.Gebäude, gebäude);
                        break;
                    case Gebäudebereich gebäudebereich:
                        // For deeper levels the tree is flattened with SelectMany in Standort
                        // order, and the first parent whose children contain the ID is used.
                        var gebäude1 = this.standorte.SelectMany(s => s.Gebäude).FirstOrDefault(g => g.Gebäudebereiche.Any(gb => gb.ID == gebäudebereich.ID));
                        if (gebäude1 != null)
                            this.UpdateList(gebäude1.Gebäudebereiche, gebäudebereich);
                        break;
                    case Raum raum:
                        var gebäudebereich1 = this.standorte.SelectMany(s => s.Gebäude).SelectMany(g => g.Gebäudebereiche).FirstOrDefault(gb => gb.Räume.Any(r => r.ID == raum.ID));
                        if (gebäudebereich1 != null)
                            this.UpdateList(gebäudebereich1.Räume, raum);
                        break;
                    case Tür tür:
                        var raum1 = this.standorte.SelectMany(s => s.Gebäude).SelectMany(g => g.Gebäudebereiche).SelectMany(gb => gb.Räume).FirstOrDefault(r => r.Türen.Any(t => t.ID == tür.ID));
                        if (raum1 != null)
                            this.UpdateList(raum1.Türen, tür);
                        break;
                }
            }
            catch (Exception)
            {
                // Exceptions from the lookups or the replacement reach callers only as this
                // translated message.
                throw new ApplicationException(Globalization.Sprachtools.Translate("Fehler beim Aktualisieren des Bereichs aufgetreten."));
            }
        }

        /// <summary>
        /// Ersetzt einen Bereich in einer Liste durch den gegebenen Bereich
        /// </summary>
        /// <typeparam name="T">Standort, Gebäude, Gebäudebereich, Raum oder Tür</typeparam>
        /// <param name="list">Die betreffende Liste</param>
        /// <param name="item">Der zu aktualisierende Bereich</param>
        private void UpdateList<T>(List<T> list, T item) where T : IDatensatz
        {
            // Only ID is compared, so two different objects with the same ID count as the same
            // element. For example, IDs [4, 7, 9] with item.ID 7 give index 1, which is
            // overwritten; item.ID 5 gives -1 and leaves the list as it was. Only the first match
            // is replaced.
            int index = list.FindIndex(i => i.ID == item.ID);

            if (index >= 0)
                list[index] = item;
        }

        #endregion UpdateItem

        #region Get-Methoden

        /// <summary>
        /// Gibt einen Standort mit der gegebenen ID aus
        /// </summary>
        /// <param name="ID">ID des zu findenden Standorts</param>
        /// <returns>Den gesuchten Standort oder null wenn nicht gefunden</returns>
        public Standort GetStandort(int ID)
        {
            // Only the root list is searched, so a Standort removed by a delete method is no
            // longer found.
            return this.standorte.FirstOrDefault(s => s.ID == ID);
        }

        /// <summary>
        /// Gibt ein Gebäude mit der gegebenen ID aus
        /// </summary>
        /// <param name="ID">ID des zu findenden Gebäudes</param>
        /// <returns>Das gesuchte Gebäude oder null wenn nicht gefunden</returns>
        public Gebäude GetGebäude(int ID)
        {
            // The getters flatten the tree in Standort order and return the first element with the
            // ID, or null. If two elements of the same level share an ID, the one reached first is
            // returned.
            return this.standorte.SelectMany(s => s.Gebäude).FirstOrDefault(g => g.ID == ID);
        }

        /// <summary>
        /// Gibt einen Gebäudebereich mit der gegebenen ID aus
        /// </summary>
        /// <param name="ID">ID des zu findenden Gebäudebereichs</param>
        /// <returns>Den gesuchten Gebäudebereich oder null wenn nicht gefunden</returns>
        public Gebäudebereich GetGebäudebereich(int ID)
        {
            return this.standorte.SelectMany(s => s.Gebäude).SelectMany(g => g.Gebäudebereiche).FirstOrDefault(gb => gb.ID == ID);
        }

        /// <summary>
        /// Gibt einen Raum mit der gegebenen ID aus
        /// </summary>
        /// <param name="ID">ID des zu findenden Raums</param>
        /// <returns>Den gesuchten Raum oder null wenn nicht gefunden</returns>
        public Raum GetRaum(int ID)
        {
            // Each call walks every Standort, Gebäude and Gebäudebereich until a match is found;
            // nothing is cached between calls.
            return this.standorte.SelectMany(s => s.Gebäude).SelectMany(g => g.Gebäudebereiche).SelectMany(gb => gb.Räume).FirstOrDefault(r => r.ID == ID);
        }

        /// <summary>
        /// Gibt einen Tür mit der gegebenen ID aus
        /// </summary>
        /// <param name="ID">ID der zu findenden Tür</param>
        /// <returns>Die gesuchte Tür oder null wenn nicht gefunden</returns>
        public Tür GetTür(int ID)
        {
            return this.standorte.SelectMany(s => s.Gebäude).SelectMany(g => g.Gebäudebereiche)
                .SelectMany(gb => gb.Räume).SelectMany(r => r.Türen).FirstOrDefault(t => t.ID == ID);
        }

        /// <summary>
        /// Gibt ein Element mit der gegebenen ID und dem gegebenen Typ aus
        /// </summary>
        /// <param name="ID">ID des zu findenden Elements</param>
        /// <param name="type">Typ des zu findenden Elements</param>
        /// <returns>Das gesuchte Element oder null wenn nicht gefunden</returns>
        public object GetObject(int ID, SchließanlagenTyp type)
        {
            // Same searches as the typed getters, selected by the enum. Any SchließanlagenTyp
            // value not listed returns null.
            switch (type)
            {
                case SchließanlagenTyp.Standort:
                    return this.standorte.FirstOrDefault(s => s.ID == ID);
                case SchließanlagenTyp.Gebäude:
                    return this.standorte.SelectMany(s => s.Gebäude).FirstOrDefault(g => g.ID == ID);
                case SchließanlagenTyp.Gebäudebereich:
                    return this.standorte.SelectMany(s => s.Gebäude).SelectMany(g => g.Gebäudebereiche).FirstOrDefault(gb => gb.ID == ID);
                case SchließanlagenTyp.Raum:
                    return this.standorte.SelectMany(s => s.Gebäude).SelectMany(g => g.Gebäudebereiche).SelectMany(gb => gb.Räume).FirstOrDefault(r => r.ID == ID);
                case SchließanlagenTyp.Tür:
                    return this.standorte.SelectMany(s => s.Gebäude).SelectMany(g => g.Gebäudebereiche)
                        .SelectMany(gb => gb.Räume).SelectMany(r => r.Türen).FirstOrDefault(t => t.ID == ID);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gibt den übergeordneten Bereich aus
        /// </summary>
        /// <param name="bereich">Ein Standort, Gebäude, Gebäudebereich, Raum oder Tür</param>
        /// <returns>Den übergeordneten Bereich oder null falls nicht gefunden</returns>
        public object getParent(object bereich)
        {
            switch (bereich)
            {
                // A Standort has no parent object, so the string "main" is returned instead.
                // Callers therefore receive either a string or a tree element and must check the
                // type.
                case Standort standort:
                    return "main";
                case Gebäude gebäude:
                    // The parent is looked up again by ID in the tree, so after UpdateItem has
                    // replaced it, the current list entry is returned. A null back-reference
                    // throws NullReferenceException here, since no exception handling surrounds
                    // this switch.
                    return this.GetStandort(gebäude.Standort.ID);
                case Gebäudebereich gebäudebereich:
                    return this.GetGebäude(gebäudebereich.Gebäude.ID);
                case Raum raum:
                    return this.GetGebäudebereich(raum.Gebäudebereich.ID);
                case Tür tür:
                    return this.GetRaum(tür.Raum.ID);
                default:
                    return null;
            }
        }

        #endregion Get-Methoden

        #region Static-Methoden

        /// <summary>
        /// Gibt die Kennzeichnung zu einem gegeben Objekt
        /// </summary>
        /// <param name="obj">Objekt für welches die Kennzeichnung angefragt ist</param>
        /// <returns>Kennzeichnung oder Leerstring</returns>
        public static string GetObjectKennzeichen(object obj)
        {
            // All static helpers use the same type dispatch. Null and unknown types fall to the
            // default, which is an empty string here.
            switch (obj)
            {
                case Standort standort:
                    return standort.Kennzeichen;
                case Gebäude gebäude:
                    return gebäude.Kennzeichen;
                case Gebäudebereich gebäudebereich:
                    return gebäudebereich.Kennzeichen;
                case Raum raum:
                    return raum.Kennzeichen;
                case Tür tür:
                    return tür.Kennzeichen;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Gibt die Bezeichnung eines gegebenen Objekts aus
        /// </summary>
        /// <param name="obj">Objekt für welches die Bezeichnung angefragt ist</param>
        /// <returns>Bezeichnung oder Leerstring</returns>
        public static string GetObjectBezeichnung(object obj)
        {
            switch (obj)
            {
                case Standort standort:
                    return standort.Bezeichnung;
                case Gebäude gebäude:
                    return gebäude.Bezeichnung;
                case Gebäudebereich gebäudebereich:
                    return gebäudebereich.Bezeichnung;
                case Raum raum:
                    return raum.Bezeichnung;
                case Tür tür:
                    return tür.Bezeichnung;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Gibt die Variable isEmpty od allgemeinen Objekts aus
        /// </summary>
        /// <param name="obj">Objekt für welches die Bezeichnung angefragt ist</param>
        /// <returns>IsEmpty-Wert oder false</returns>
        public static bool GetObjectIsEmpty(object obj)
        {
            // Unknown types and null give false, so a false result does not prove the object is a
            // non-empty tree element.
            switch (obj)
            {
                case Standort standort:
                    return standort.isEmpty;
                case Gebäude gebäude:
                    return gebäude.isEmpty;
                case Gebäudebereich gebäudebereich:
                    return gebäudebereich.isEmpty;
                case Raum raum:
                    return raum.isEmpty;
                case Tür tür:
                    return tür.isEmpty;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gibt den fertigen Bereichsstring des Objekts aus
        /// </summary>
        /// <param name="obj">Standort, Gebäude, Gebäudebereich, Raum oder Tür</param>
        /// <returns>Bereichsstring oder Leerstring</returns>
        public static string GetObjectBereichString(object obj)
        {
            // Each type exposes its own string property. The default empty string covers null and
            // all other types.
            switch (obj)
            {
                case Standort standort:
                    return standort.StandortString;
                case Gebäude gebäude:
                    return gebäude.GebäudeString;
                case Gebäudebereich gebäudebereich:
                    return gebäudebereich.GebäudebereichString;
                case Raum raum:
                    return raum.RaumString;
                case Tür tür:
                    return tür.TürString;
                default:
                    return "";
            }
        }

        #endregion Static-Methoden
    }
}
