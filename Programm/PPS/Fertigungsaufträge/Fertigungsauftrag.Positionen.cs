/*
 * Manages the positions of a production order. A work-step position is edited through the
 * technology dialog, and the result is written inside one database transaction. Positions are
 * deleted together with their dependent sub-orders and history entries, and the order's position
 * tree is rebuilt from its technology. PositionenÜbernehmen walks the technology positions and
 * hands each order position to PositionÜbernehmen. PositionÜbernehmen marks all existing children
 * for deletion, runs the resource, material and assembly takeovers, and deletes whatever is still
 * marked afterwards. The interface part requests, discards or reloads edit state and builds a
 * prompt listing inactive workers, machines and tools before scheduling or releasing.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using PPS.Konstanten;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.Kalkulation;
using PPS.Planung.Technologien.Logging;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using PPS.Ressourcen;
using PPS.Ressourcen.Maschinen;
using PPS.Ressourcen.Mitarbeiter;
using PPS.Ressourcen.Werkzeug;
using WaWi.Artikel.Artikelstamm;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Customizing;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.TreeListView;

namespace PPS.Fertigungsaufträge
{
    /// <summary>
    /// Stellt einen Fertigungsauftrag innerhalb des Planungssystems dar.
    /// </summary>
    public partial class Fertigungsauftrag : ILockableDatensatz, ICustomizedRecord
    {
        #region Protected/private methods

        /// <summary>
        /// Öffnet den Dialog, um eine Fertigungsauftragsposition zu bearbeiten.
        /// </summary>
        /// <param name="Fap">Die zu bearbeitende Position.</param>
        /// <param name="MainTab">Der zu selektierende Haupttab (Zwischenspeicherung).</param>
        /// <param name="SubTab">Der zu selektierende SubTab (Zwischenspeicherung).</param>
        /// <param name="SetProtected">SetProtected sorgt für den Schreibschutz, wenn der Auftrag nicht im Bearbeitungsmodus ist</param>
        /// <returns>MessageOption = ok to update</returns>
        private MessageOption PositionBearbeitenDlgResult(FertigungsauftragPosition Fap, ref int MainTab, ref int SubTab, bool SetProtected = false)
        {
            // Stays None only until the dialog returns; if the dialog throws, the exception
            // propagates after the finally block has reset the caches.
            MessageOption result = MessageOption.None;

            // Only work-step positions carry a technology position the dialog can edit, so every
            // other type is rejected before the sub-order cache or any caching flag is touched.
            if (Fap.Typ != FapTyp.Arbeitsgang)
            {
                throw new ApplicationException(Sprachtools.Translate("Es können nur Arbeitsgangpositionen bearbeitet werden!"));
            }

            try
            {
                // Empties the cached sub-order list before the dialog opens; the null-conditional
                // skips this when no list exists yet.
                unterAufträge?.RemoveRange(0, unterAufträge.Count);
                // The dialog returns the chosen option plus a tuple: the edited technology
                // position, a record whose attribute values are saved below, a flag telling
                // whether the technology changed, and a hashtable of material assignments to
                // delete. MainTab and SubTab are passed by ref so the caller can reopen the dialog
                // on the same tabs.
                MessageResult<(TechnologiePosition technologiePosition, Base databaseRecord, bool techGeändert, Hashtable matZuoLöschenHT)> techHt =
                    Daten.Pps.VerweisManager.Instanz.ShowTechArbeitsgangAddDlg(technologie, Fap.TechPosition, true, tpd_Closing, ref MainTab, ref SubTab, SetProtected);

                result = techHt.Option;
                // Resource data is cached from the database for the rest of the update; the
                // finally block switches this cache and the variant and work-step caches off again
                // whatever the outcome.
                RessourcenFactory.CacheDataFromDB = true;

                // With SetProtected the dialog was read-only, so nothing is written and only the
                // option is returned.
                if (!SetProtected)
                {
                    // Only OK, Save and SaveActive write changes; any other option falls through
                    // and is simply returned.
                    switch (result)
                    {
                        case MessageOption.OK:
                        case MessageOption.Save:
                        // A material sub-position counts as removed when no material of the edited
                        // technology position has the same article ID and the same unit category,
                        // so a material whose unit category changed is treated as removed too. If
                        // the stock-maintenance check for these fails, nothing is written and the
                        // option is still returned.
                        case MessageOption.SaveActive:

                            // Prüfen, ob die Materialpflege für die entfernten Materialpositionen möglich ist.
                            if (FertigungsauftragPosition.CheckMaterialpflegeVorDelete(Fap.UnterPositionen
                                .Where(w => w.Typ == FapTyp.Material
                                            && !techHt.Value.technologiePosition.MaterialCollection.Cast<MaterialPosition>().Any(mp => mp.Artikel.ID == w.KomponentenID
                                                                                                                                       && mp.MengeVar.AktEinheit.Kategorie ==
                                                                                                                                       w.SollGesamtmenge.AktEinheit.Kategorie)), true))
                            {
                                // The progress bar opened here is closed in the finally block,
                                // also when the update throws.
                                VerweisManager.Instanz.StartProgressbar_OBSOLETE(null, Sprachtools.Translate("Bitte warten..."));
                                // The position update and the attribute record update share this
                                // transaction, so either both are committed or both are rolled
                                // back.
                                DbConnection.Current.BeginTransaction_OBSOLETE();
                                try
                                {
                                    // Once raised, the warning stays set, but only while a
                                    // pre-calculation exists; with vorkalkulation null the flag
                                    // becomes false even when techGeändert is true.
                                    TechnologieGeändertWarnung = vorkalkulation != null && (TechnologieGeändertWarnung || techHt.Value.techGeändert);
                                    // Applies the edited technology position to the order position
                                    // and passes along the material assignments the dialog marked
                                    // for deletion.
                                    UpdateFertigungsauftragsPositionOnÄnderung(Fap, techHt.Value.technologiePosition, techHt.Value.matZuoLöschenHT);
                                    // aktualisieren der geänderten Attributwerte
                                    techHt.Value.databaseRecord.UpdateDatensatz();

                                    DbConnection.Current.Commit_OBSOLETE();
                                }
                                catch
                                {
                                    // Rolls back both writes and rethrows so the caller sees the
                                    // failure; the finally block still resets the progress bar and
                                    // caches.
                                    DbConnection.Current.Rollback_OBSOLETE();
                                    throw;
                                }
                            }

                            break;
                    }
                }
            }
            finally
            {
                VerweisManager.Instanz.DisposeProgressbar_OBSOLETE();
                RessourcenFactory.CacheDataFromDB = false;
                Variante.CacheDataFromDB = false;
                Planung.Arbeitsgänge.Arbeitsgang.CacheDataFromDB_Arbeitsgänge = false;
            }

            return result;
        }

        internal void PositionenLaden()
        {
            // Replaces the whole position tree from the database; all sub-positions are reached
            // through the main position.
            HauptPosition = FertigungsauftragPosition.GetPositionen(this);
        }

        /// <summary>
        /// Löscht eine Auftragsposition aus dem Fertigungsauftrag.
        /// </summary>
        /// <param name="Fap">Die zu löschende Fertigungsauftragsposition.</param>
        /// <param name="Message">Gibt an, ob der Löschvorgang vom Benutzer bestätigt werden muss.</param>
        /// <returns>true wenn der gewünschte Vorgang erfolgreich abgeschlossen worden ist.</returns>
        /// <exception cref="ApplicationException">Der Auftrag hat nicht den Status 'Erstellt' oder 'Ausgesteuert', oder die Position ist die Hauptposition.</exception>
        public bool PositionLöschen(FertigungsauftragPosition Fap, bool Message)
        {
            // The sub-order is looked up first because it is needed after the checks, when the
            // user decides whether to delete it.
            Fertigungsauftrag unterAuftrag = GetUnterAuftrag(Fap);

            // A new order has nothing persisted to delete, so the call returns false without any
            // message.
            if (IsNew)
            {
                // Darf nicht sein!
                return false;
            }

            // Deleting is only allowed while the order has not progressed beyond 'Erstellt' or
            // 'Ausgesteuert'; other states throw instead of returning false.
            if (Status != FertigungsauftragStatus.Erstellt && Status != FertigungsauftragStatus.Ausgesteuert)
            {
                throw new ApplicationException(Sprachtools.Translate("Es können nur Positionen von einem Auftrag mit dem Status 'Erstellt' oder 'Ausgesteuert' gelöscht werden!"));
            }

            if (Fap.IstHauptPosition)
            {
                throw new ApplicationException(Sprachtools.Translate("Die Hauptposition kann nicht gelöscht werden!"));
            }

            TechnologiePosition tp = Fap.TechPosition;
            // A position with a booked actual quantity whose technology position is external work
            // with an external-work position is refused. This check only runs when Message is
            // true; silent callers skip it.
            if (Message && Fap.IstMenge != null && Fap.IstMenge.Wert > 0 && tp.CanFremdleistung && tp.FLTechPos != null)
            {
                VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Die Fremdleistung kann nicht gelöscht werden, da für sie bereits ein Wareneingang vorhanden ist."),
                    Sprachtools.Translate("Auftragsposition löschen"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // Asks for confirmation; answering No aborts before anything is deleted.
            if (Message &&
                VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Position '{0}' wirklich löschen?", Fap.Bezeichnung),
                    Sprachtools.Translate("Auftragsposition löschen"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return false;
            }

            // The position itself has a sub-order (an assembly); after a second confirmation it is
            // deleted before the position.
            if (unterAuftrag != null)
            {
                if (Message &&
                    VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Es existiert ein Unterauftrag zu dieser Baugruppe.\r\nSoll dies gelöscht werden?"),
                        Sprachtools.Translate("Unterauftrag löschen"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return false;
                }

                DeleteUnteraufträge(unterAuftrag, Fap);
            }

            // A work step with assemblies owns sub-orders through its Technologie-type children;
            // after confirmation each child's sub-order is deleted, and children without a
            // sub-order are skipped.
            if (Fap.Typ == FapTyp.Arbeitsgang && Fap.TechPosition.BaugruppenCollection.Count > 0)
            {
                if (Message && VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Es existieren Unteraufträge zu dieser Fertigungsauftragposition.\r\nSollen diese gelöscht werden?"),
                        Sprachtools.Translate("Unteraufträge löschen"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return false;
                }

                foreach (FertigungsauftragPosition fp in Fap.UnterPositionen)
                {
                    if (fp.Typ == FapTyp.Technologie)
                    {
                        unterAuftrag = GetUnterAuftrag(fp);
                        if (unterAuftrag != null)
                        {
                            DeleteUnteraufträge(unterAuftrag, fp);
                        }
                    }
                }
            }

            try
            {
                // Logging
                if (Fap.Typ == FapTyp.Arbeitsgang)
                {
                    // Writes a history entry with the order number, work-step number, position
                    // number and designation before the position is removed, while these values
                    // are still readable.
                    History.SaveLogInfo($"{VolleNummer}   {FertigungsauftragKonstanten.PROPERTYNAME_ARBEITSGANGGEÄNDERT} gelöscht AG: {Fap.TechPosition.Arbeitsgang.ArbeitsgangNummer} Pos.Nr.: {Fap.PositionsNummer} \"{Fap.Bezeichnung}\"",
                        this, HistoryTables.Fertigungsauftrag);
                }
                else if (Fap.Typ == FapTyp.Material)
                {
                    // Material deletions are only logged when the component ID equals 1; every
                    // other material position is deleted without a history entry.
                    if (Fap.KomponentenID == 1)
                    {
                        History.SaveLogInfo($"{VolleNummer}   {FertigungsauftragKonstanten.PROPERTYNAME_EIGENLEISTUNG} {FertigungsauftragKonstanten.PROPERTYNAME_MATERIAL} wurde gelöscht. Mat.Nr.: {Fap.KomponentenNummer} Pos.Nr.: {Fap.PositionsNummer} \"{Fap.Bezeichnung}\"", this,
                            HistoryTables.Fertigungsauftrag);
                    }
                }
                else if (Fap.Typ == FapTyp.Technologie)
                {
                    if (Fap.TechPosition != null)
                    {
                        History.SaveLogInfo($"{VolleNummer}   {FertigungsauftragKonstanten.PROPERTYNAME_EIGENLEISTUNG} {FertigungsauftragKonstanten.PROPERTYNAME_BAUGRUPPE} wurde gelöscht. Baugruppe-Nr.: {Fap.KomponentenNummer} Pos.Nr.: {Fap.PositionsNummer} \"{Fap.Bezeichnung}\"", this,
                            HistoryTables.Fertigungsauftrag);
                    }
                }
                else if (Fap.Typ != FapTyp.Fremdleistung && Fap.Typ != FapTyp.Meilenstein && Fap.Typ != FapTyp.Textzeile)
                {
                    History.SaveLogInfo($"{VolleNummer}   {FertigungsauftragKonstanten.PROPERTYNAME_EIGENLEISTUNG} {FertigungsauftragKonstanten.PROPERTYNAME_RESSOURCE} wurde gelöscht. Res.Nr.: {Fap.KomponentenNummer} Pos.Nr.: {Fap.PositionsNummer} \"{Fap.Bezeichnung}\"", this,
                        HistoryTables.Fertigungsauftrag);
                }

                // Prepares the position for removal before it is marked deleted; Save then
                // persists the deletion under this order's ID.
                Fap.LöschenVorbereiten();

                Fap.Delete();
                Fap.Save(ID, true);
                // Any deletion on an order with a pre-calculation raises the technology-changed
                // warning.
                TechnologieGeändertWarnung = vorkalkulation != null;
            }
            catch (Exception ex)
            {
                // Any failure is reported to the user and the call returns false instead of
                // throwing.
                VerweisManager.SendException(ex);
                return false;
            }

            if (Message)
            {
                // Quantities are recalculated from the main position only in interactive mode;
                // without Message this is left to the caller.
                MengenVerrechnen(HauptPosition, NUR_POSITIONEN_SPEICHERN);
            }

            return true;
        }

        /// <summary>
        /// Löscht eine Fertigungsauftragsposition.
        /// </summary>
        /// <param name="Tlvi">Zu löschende Fertigungsauftragsposition.</param>
        /// <param name="Meldungen">All Fehler oder Warnungen welche beim löschen der Position aufgetreten sind.</param>
        public bool PositionLöschen(ITreeListViewItem Tlvi, ref StringBuilder Meldungen)
        {
            // A null item deletes nothing and reports failure without a message.
            if (Tlvi == null)
                return false;

            // Fremdleistung darf nicht alleine gelöscht werden. Nur mit der FL Position.
            if (Tlvi.Tag is FremdleistungTechPos)
            {
                // The external-work article row cannot be deleted on its own. The user is warned
                // and the parent position's external-work editor is opened instead, and the call
                // returns false.
                VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Ein Fremdleistungsarbeitsgang benötigt einen Artikel. Deshalb darf dieser Artikel nicht gelöscht werden."),
                    Sprachtools.S_Achtung, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                FertigungsauftragPosition oberPosition = (FertigungsauftragPosition) Tlvi.Parent.Tag;
                PositionBearbeiten(oberPosition, FapTyp.Fremdleistung, false);
                return false;
            }

            // Every other item's Tag is expected to be an order position; the cast throws
            // otherwise.
            FertigungsauftragPosition fap = (FertigungsauftragPosition) Tlvi.Tag;
            TechnologiePosition tp = fap.TechPosition;
            // Unlike the interactive overload, this check always runs; the refusal is appended to
            // Meldungen instead of being shown in a dialog.
            if (fap.IstMenge != null && fap.IstMenge.Wert > 0 && tp.CanFremdleistung && tp.FLTechPos != null)
            {
                // The designation labels the message, and the component number is used when the
                // designation is empty.
                Meldungen.Append((fap.Bezeichnung != "" ? fap.Bezeichnung : fap.KomponentenNummer) +
                                 Sprachtools.Translate("Die Fremdleistung kann nicht gelöscht werden, da für sie bereits ein Wareneingang vorhanden ist."));
                return false;
            }

            // An assembly position other than the main one has its sub-order deleted without
            // asking; the deletion is recorded in Meldungen with the sub-order number.
            if (fap.Typ == FapTyp.Technologie && !fap.IstHauptPosition)
            {
                Fertigungsauftrag unterAuftrag = GetUnterAuftrag(fap);
                if (unterAuftrag != null)
                {
                    DeleteUnteraufträge(unterAuftrag, fap);
                    Meldungen.Append((fap.Bezeichnung != "" ? fap.Bezeichnung : fap.KomponentenNummer) + ": \n\r" + Sprachtools.Translate("Der zugehörige Unterauftrag {0} wurde gelöscht.\n\r", unterAuftrag.VolleNummer));
                }
            }

            // Same cascade as in the interactive overload, but without confirmation. The note is
            // appended once for the work step even when none of its children had a sub-order.
            if (fap.Typ == FapTyp.Arbeitsgang && fap.TechPosition.BaugruppenCollection.Count > 0)
            {
                foreach (FertigungsauftragPosition fp in fap.UnterPositionen)
                {
                    if (fp.Typ == FapTyp.Technologie)
                    {
                        Fertigungsauftrag unterAuftrag = GetUnterAuftrag(fp);
                        if (unterAuftrag != null)
                        {
                            DeleteUnteraufträge(unterAuftrag, fp);
                        }
                    }
                }

                Meldungen.Append((fap.Bezeichnung != "" ? fap.Bezeichnung : fap.KomponentenNummer) + ": \n\r" + Sprachtools.Translate("Die zugehörigen Unteraufträge wurden gelöscht.\n\r"));
            }

            try
            {
                // Logging
                if (fap.Typ == FapTyp.Arbeitsgang)
                {
                    History.SaveLogInfo($"{VolleNummer}   {FertigungsauftragKonstanten.PROPERTYNAME_ARBEITSGANGGEÄNDERT} gelöscht -  AG: {fap.TechPosition.Arbeitsgang.ArbeitsgangNummer} Pos.Nr.: {fap.PositionsNummer} \"{fap.Bezeichnung}\"",
                        this, HistoryTables.Fertigungsauftrag);
                }
                else if (fap.Typ == FapTyp.Material)
                {
                    History.SaveLogInfo($"{VolleNummer}   {FertigungsauftragKonstanten.PROPERTYNAME_EIGENLEISTUNG} {FertigungsauftragKonstanten.PROPERTYNAME_MATERIAL} wurde gelöscht. Mat.Nr.: {fap.KomponentenNummer} Pos.Nr.: {fap.PositionsNummer} \"{fap.Bezeichnung}\"",
                        this, HistoryTables.Fertigungsauftrag);
                }
                else if (fap.Typ == FapTyp.Technologie)
                {
                    if (fap.TechPosition != null)
                    {
                        History.SaveLogInfo($"{VolleNummer}   {FertigungsauftragKonstanten.PROPERTYNAME_EIGENLEISTUNG} {FertigungsauftragKonstanten.PROPERTYNAME_BAUGRUPPE} wurde gelöscht. Baugruppe-Nr.: {fap.KomponentenNummer} Pos.Nr.: {fap.PositionsNummer} \"{fap.Bezeichnung}\"",
                            this, HistoryTables.Fertigungsauftrag);
                    }
                }
                else
                {
                    // Unlike the interactive overload, every remaining type is logged here,
                    // including external work, milestones and text lines.
                    History.SaveLogInfo($"{VolleNummer}   {FertigungsauftragKonstanten.PROPERTYNAME_EIGENLEISTUNG} {FertigungsauftragKonstanten.PROPERTYNAME_RESSOURCE} wurde gelöscht. Res.Nr.: {fap.KomponentenNummer} Pos.Nr.: {fap.PositionsNummer} \"{fap.Bezeichnung}\"", this,
                        HistoryTables.Fertigungsauftrag);
                }

                fap.LöschenVorbereiten();

                // Das eigentlich Löschen
                fap.Delete();
                // Persists the deletion under this order's ID; as in the other overload, an order
                // with a pre-calculation gets the technology-changed warning.
                fap.Save(ID, true);
                TechnologieGeändertWarnung = vorkalkulation != null;
            }
            catch (Exception ex)
            {
                // The failure text is appended per position, so Meldungen can collect errors
                // across several calls made by the caller.
                Meldungen.Append((fap.Bezeichnung != "" ? fap.Bezeichnung : fap.KomponentenNummer) + Sprachtools.Translate(" konnte nicht gelöscht:\n\r") + ex.Message);
                return false;
            }

            // No quantity recalculation happens here, so a caller deleting several items can
            // recalculate once at the end.
            return true;
        }

        private void PositionenSichern()
        {
            // Saves the whole tree by starting at the main position.
            HauptPosition.Save(ID, true);
        }

        /// <summary>
        /// Übernimmt die Positionen von der Technologie auf den Auftrag.
        /// </summary>
        /// <param name="FapParent">Die übergeordnete Auftragsposition.</param>
        /// <exception cref="ArgumentNullException"><paramref name="FapParent" /> ist null.</exception>
        private void PositionenÜbernehmen(FertigungsauftragPosition FapParent)
        {
            // A missing parent would leave the new positions without an anchor, so the call throws
            // before any position is created.
            if (FapParent == null)
            {
                throw new ArgumentNullException("oberPosition");
            }
            
            // Synchronisierung Technologiepositionen -> Auftragspositionen Teil 2:
            // Für jede TechPosition jetzt AuftragsPositionen erzeugen
            foreach (TechnologiePosition tp in Technologie.Positioncollection)
            {
                // Only children of the main position are matched to existing work steps; for
                // deeper parents every technology position creates a new order position.
                FertigungsauftragPosition fp = null;
                // nur auf 1. Unterposition-Ebene soll verknüpft werden
                if (FapParent.ID == HauptPosition.ID)
                {
                    // versuchen mit bestehenden AGs durch Überprüfen des Referenzfeldes zu verknüpfen
                    foreach (FertigungsauftragPosition arg in FapParent.UnterPositionen)
                    {
                        // For example, an existing work step with sync value 20 is reused for
                        // technology position number 20 and gets that technology position assigned
                        // instead of a copy being made.
                        if (arg.Typ == FapTyp.Arbeitsgang && arg.SynchronisierenMitTechPos == tp.PositionsNummer)
                        {
                            fp = arg;
                            fp.TechnologiePositionZuweisen(tp);

                            // nur einmalige Verknüpfung
                            fp.SynchronisierenMitTechPos = 0;
                            break;
                        }
                    }
                }

                // nicht verknüpft: einfache Kopie
                if (fp == null)
                {
                    // Creates a new order position from the technology position under the given
                    // parent.
                    fp = new FertigungsauftragPosition(this, tp, FapParent);
                }

                // Uses an empty hashtable, so no material assignment is cached for deleted
                // children and no stock withdrawal is restored for kept ones.
                PositionÜbernehmen(fp, new Hashtable());
            }

            // Marks the order as modified only after all technology positions have been processed.
            SetModified();
        }

        /// <summary>
        /// Übernimmt die Unterpositionen von der Technologie auf den Auftrag.
        /// </summary>
        /// <param name="FapParent">Die übergeordnete Auftragsposition.</param>
        /// <param name="GelöschteMatZuo">Hashtabelle, die Materialzuordnungen enthält, die anstelle der den Fap-Positionen gelöscht werden</param>
        private void PositionÜbernehmen(FertigungsauftragPosition FapParent, Hashtable GelöschteMatZuo)
        {
            // Alle bestehenden Unterpositionen (erstmal) zum Löschen vormerken
            for (int i = FapParent.UnterPositionen.Count - 1; i >= 0; i--)
            {
                // Every existing child starts out marked; only children that are still marked
                // after the takeovers below are deleted.
                FapParent.UnterPositionen[i].ZumLöschenVormerken = true;
            }

            // Bei Fremdleistung gibt es diese Unterpositionen nicht
            if (FapParent.TechPosition != null && !FapParent.TechPosition.CanFremdleistung)
            {
                // die einzelnen Unterpositionen auf den Auftrag übernehmen

                int posNr = 0;
                // Each takeover continues numbering where the previous one stopped, so resources
                // come first, then materials, then assemblies. Without a technology position, or
                // for external work, nothing is taken over and all existing children stay marked
                // for deletion.
                posNr = UebernahmeRessourcen(posNr, FapParent);
                posNr = UebernahmeMaterial(posNr, FapParent);
                posNr = UebernahmeBaugruppe(posNr, FapParent);
            }


            // Die Positionen löschen, die zum Löschen markiert geblieben sind.
            for (int i = FapParent.UnterPositionen.Count - 1; i >= 0; i--)
            {
                // Walking from the end keeps unvisited indices valid should deleting a position
                // take it out of UnterPositionen.
                FertigungsauftragPosition fap = FapParent.UnterPositionen[i];
                if (fap.ZumLöschenVormerken)
                {
                    // A deleted position whose material assignment is in the table keeps that
                    // assignment and its purchase price cached on the position before it is
                    // deleted.
                    if (GelöschteMatZuo.ContainsKey(fap.TechPosMatZuordnungID))
                    {
                        MatZuordnungBaseDaten d = (MatZuordnungBaseDaten) GelöschteMatZuo[fap.TechPosMatZuordnungID];
                        fap.KostenCacheEKP = d.EKP.Value;
                        fap.TechPosMatZuoCache = d;
                    }

                    fap.Delete();
                    fap.Save(ID, false);
                }
                else
                {
                    if (GelöschteMatZuo.ContainsKey(fap.TechPosMatZuordnungID))
                    {
                        // A kept position whose material assignment is in the table gets its stock
                        // withdrawal restored.
                        fap.LagerentnahmeWiederherstellen();
                    }
                }
            }
        }

        #endregion
        #region Interface

        /// <summary>
        /// Fordert den Bearbeitungsmodus an.
        /// </summary>
        /// <returns>Immer false.</returns>
        /// <exception cref="ApplicationException">Fertigungsauftrag ist von einem anderen Benutzer gesperrt.</exception>
        public bool QueryEditmode()
        {
            try
            {
                // When the row-version check grants edit mode, the order is reloaded so editing
                // starts from the current database state; the technology is then put into edit
                // mode as well.
                if (rowVersionInfo.QueryEditmode())
                {
                    Load(true);
                }

                if (Technologie != null)
                {
                    Technologie.QueryEditmode();
                }

                return false;
            }
            catch (EditmodeFailedException ex)
            {
                // The lock failure is turned into an ApplicationException that names the user
                // currently holding the order.
                throw new ApplicationException(Sprachtools.Translate("Der Fertigungsauftrag kann nicht bearbeitet werden, da er bereits von {0} bearbeitet wird!", ex.User.VollName), ex);
            }
        }

        /// <summary>
        /// Verwirft die Änderungen.
        /// </summary>
        public void Discard()
        {
            // Clears the modified and technology-copy flags and empties the sub-order cache. Only
            // a persisted order is reloaded, because a new one has nothing in the database to
            // return to.
            geaendert = false;
            techKopie = false;

            ResetUnteraufträge();

            if (!neu)
                Load(true);
        }

        /// <summary>
        /// Den FAP neu von Datenbank laden
        /// </summary>
        public void Reload()
        {
            Load(true);
        }

        /// <summary>
        /// Enfernt den geänderten Status.
        /// </summary>
        public void ResetModified()
        {
            geaendert = false;
        }

        /// <summary>
        /// Unteraufträge löschen (Cache).
        /// </summary>
        public void ResetUnteraufträge()
        {
            unterAufträge?.Clear();
        }

        public string RessourcenInaktiv(bool TerminierenSonstEinsteuern)
        {
            string meldungen = null;
            // Builds one query from three resource queries for this order ID, joined with UNION
            // ALL and sorted by position number; this relies on all three returning the same
            // columns.
            string sqlFap = Arbeitskraft.GetSqlInaktiveRessourcen(ID) + " UNION ALL " + Maschine.GetSqlInaktiveRessourcen(ID) + " UNION ALL " + Werkzeug.GetSqlInaktiveRessourcen(ID);
            sqlFap += " ORDER BY positionsnummer";
            using (IDataReaderEx dr = dbConn.getResultReaderEx(sqlFap))
            {
                while (dr.Read())
                {
                    // The type ID of each row selects the message text. Machine names are read as
                    // a multilingual JSON value in the user's language, while worker and tool
                    // names are used as plain strings. Rows of any other type are ignored.
                    FapTyp typ = FapTyp.GetByID(dr.GetInt32("typid"));
                    if (typ == FapTyp.Arbeitskraft)
                    {
                        meldungen += Sprachtools.Translate("{0}: AG {1};  Arbeitskraft: {2}", dr.GetString("positionsnummer"), dr.GetString("aarbeitsgangnummer") + " - " + dr.GetString("agbez"),
                            dr.GetString("abezeichnung")) + "\r\n";
                    }
                    else if (typ == FapTyp.Maschine)
                    {
                        meldungen += Sprachtools.Translate("{0}: AG {1};  Maschine: {2}", dr.GetString("positionsnummer"), dr.GetString("aarbeitsgangnummer") + " - " + dr.GetString("agbez"),
                            new ZJson(user.IsoCode, dr.GetString("abezeichnung"))) + "\r\n";
                    }
                    else if (typ == FapTyp.Werkzeug)
                    {
                        meldungen += Sprachtools.Translate("{0}: AG {1};  Werkzeug: {2}", dr.GetString("positionsnummer"), dr.GetString("aarbeitsgangnummer") + " - " + dr.GetString("agbez"),
                            dr.GetString("abezeichnung")) + "\r\n";
                    }
                }
            }

            // Without any rows the text stays null and null is returned, meaning no inactive
            // resources were found. Otherwise the question is put in front of the list, and the
            // heading with the order number is put in front of that.
            if (meldungen != null)
            {
                meldungen = TerminierenSonstEinsteuern
                    ? Sprachtools.Translate("Soll dennoch terminiert werden?") + "\r\n\r\n" + meldungen
                    : Sprachtools.Translate("Soll dennoch eingesteuert werden?") + "\r\n\r\n" + meldungen;
                meldungen = Sprachtools.Translate("In {0} sind inaktive Ressourcen enthalten.", VolleNummer) + " " + meldungen;
            }

            return meldungen;
        }

        public string RessourcenMitOffnenMeldungen(int Header)
        {
            return string.Empty;
        }

        public void Save()
        {
            // Delegates to the full save overload with a fixed set of flags.
            Save(false, true, true, false);
        }


        #endregion
    }
}
