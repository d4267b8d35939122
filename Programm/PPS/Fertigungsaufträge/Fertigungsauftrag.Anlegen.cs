/*
 * Creates a production order from a technology, or re-synchronises an existing order against one,
 * then builds its tree of sub-orders; it also deletes orders together with their sub-orders,
 * texts, documents and links. CreateFertigungsauftrag gets the technology through a chooser dialog
 * and switches several static data caches on for the run. When synchronising, it first clears
 * disposition, scheduling and positions, then adopts the technology and hands over to
 * CreateUnteraufträge, which checks every position and recurses into each sub-order it creates.
 * Deletion runs inside a database transaction and recurses through sub-orders; the private
 * DeleteUnteraufträge overloads share the message and history fields, and only the two-argument
 * overload writes the history log and clears it. The remaining members read positions, history,
 * customer IDs and the order hierarchy, either from the loaded position tree or directly by SQL.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten.Mgmt.Personal;
using Daten.Pps;
using Daten.Wawi;
using PPS.Einrichtung;
using PPS.Fertigungsaufträge.ProduktionbedarfListen;
using PPS.Konstanten;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.Kalkulation;
using PPS.Planung.Technologien.Logging;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using PPS.Ressourcen;
using PPS.Ressourcen.Maschinen;
using PPS.Ressourcen.Mitarbeiter;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Tools;
using WaWi.Artikel;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Dokumentenverwaltung;
using VerweisManager = Daten.Pps.VerweisManager;
using History = PPS.Planung.Technologien.Logging.History;
using Lagerplanung = WaWi.Artikel.Lagerverwaltung.Lagerplanung;

namespace PPS.Fertigungsaufträge
{
    /// <summary>
    /// Dient der Verwaltung der Daten eines einzelnen Fertigungsauftrags <para/>
    /// Das Anlegen eines Fertigungsauftrags erfolgt aus Dispo oder aus Technologie heraus. 
    /// </summary>
    /// <example>Sequenzdiagramm: Anlegen FEA aus Dispo heraus<para/>
    /// <img src="FertigungsauftragAnlegenDispo.png" alt="Der_Weg_zum_erfolgreich_angelegtem_Fertigungsauftrag_aus_Dispo_heraus">
    /// <para/>
    /// </example>
    public partial class Fertigungsauftrag : ILockableDatensatz, ICustomizedRecord
    {
        #region Öffentliche Methoden

        /// <summary>
        /// Erstellt einen Fertigungsauftrag aus einer Technologie
        /// </summary>
        /// <param name="OriginalTechnologie"> Technologie aus der der Fertigungsauftrag erstellt werden soll</param>
        /// <param name="ShowProgressBar"> Angabe, ob der ProgressBar beim erstellen angezeigt werden soll</param>
        /// <param name="Synchronisieren">Angabe ob eine bestehende Technologie synchronisiert werden soll</param>
        ///<param name="UaSynchronisieren" >Angabe, ob beim Synchronisieren eines Fertigunsauftrages auch 
        ///eventuell vorhandene Unteraufträge synchronisiert werden sollen</param>
        /// <exception cref="System.ApplicationException">
        /// Wird geworfen, wenn die Technologie keine Positionen hat oder der Vorgang durch den Benutzer abgebrochen wird</exception>
        public void CreateFertigungsauftrag(Technologie OriginalTechnologie, bool ShowProgressBar, bool Synchronisieren, bool UaSynchronisieren)
        {
            // The outer try ensures the progress bar is disposed on every exit, including the
            // cancellation exceptions thrown further down.
            try
            {
                // A technology without positions cannot produce an order; this check runs before
                // any progress bar is started or dialog opened.
                if (OriginalTechnologie.Positioncollection.Count == 0)
                {
                    throw new ApplicationException(Sprachtools.Translate("Die Technologie '{0} - {1}' hat keine Positionen.\r\nFertigungsauftrag kann nicht erstellt werden.", OriginalTechnologie.TechnologieNummer, OriginalTechnologie.Bezeichnung));
                }

                // Only the caption differs between synchronising and creating; both paths start
                // the same progress bar, which shows this order's VolleNummer.
                if (ShowProgressBar)
                {
                    if (Synchronisieren)
                    {
                        Daten.VerweisManager.Instanz.StartProgressbar_OBSOLETE(null, Sprachtools.Translate("Fertigungsauftrag {0} wird synchronisiert...", VolleNummer));
                    }
                    else
                    {
                        Daten.VerweisManager.Instanz.StartProgressbar_OBSOLETE(null, Sprachtools.Translate("Fertigungsauftrag {0} wird erstellt...", VolleNummer));
                    }
                }

                Technologie technologie = null;

                DialogResult dlgResult = DialogResult.OK;

                // The chooser dialog provides the technology the order will use through
                // dlg.Technologie, both when it is shown and when it works without user
                // interaction.
                using (ITechnologieChoozerDialog dlg = VerweisManager.Instanz.GetTechnologieChoozerDialog(OriginalTechnologie))
                {
                    // The progress bar is suspended before any message or dialog appears so it
                    // does not cover them; messages are shown when either condition holds, but the
                    // dialog itself only when MustShow is set, otherwise dlgResult stays OK.
                    if (dlg.MustShow || dlg.MustShowMessages())
                    {
                        Daten.VerweisManager.Instanz.SuspendProgressbar_OBSOLETE();
                        dlg.ShowMessages();
                        if (dlg.MustShow)
                            dlgResult = dlg.ShowDialog();
                    }
                    else
                    {
                        // Without user interaction the dialog builds the technology itself, so
                        // dlg.Technologie is filled on both paths.
                        dlg.CreateTechnologieForFertigungsauftragFromKalkulationTreeView();
                    }

                    // On cancel, the technology prepared by the dialog is deleted and the progress
                    // bar disposed before throwing, so the technology created for this run is
                    // removed again.
                    if (dlgResult != DialogResult.OK)
                    {
                        dlg.Technologie.Delete();
                        Daten.VerweisManager.Instanz.DisposeProgressbar_OBSOLETE();
                        throw new ApplicationException(Sprachtools.S_Abbruch_durch_Benutzer); //Abbruch durch Benutzer
                    }

                    if (Synchronisieren)
                    {
                        //Die Zuordnung von TechPositionen and FAP's ist zu diesem Zeitpunkt
                        //nicht mehr erforderlich, da jeder einzelne Schritt bis zum Erstellen
                        //des FA innerhalb dieser Methode abläuft.
                        Daten.VerweisManager.Instanz.SuspendProgressbar_OBSOLETE();
                        // The synchronisation dialog receives this order and the new technology; a
                        // false result is handled exactly like a cancelled chooser dialog.
                        if (!VerweisManager.Instanz.ShowFertigungsauftragSynchronisierenDlg(this, dlg.Technologie))
                        {
                            dlg.Technologie.Delete();
                            Daten.VerweisManager.Instanz.DisposeProgressbar_OBSOLETE();
                            throw new ApplicationException(Sprachtools.S_Abbruch_durch_Benutzer); //Abbruch durch Benutzer
                        }
                    }

                    // Kept in a local variable so it stays available after the dialog is disposed
                    // at the end of the using block.
                    technologie = dlg.Technologie;
                }

                // Resumed unconditionally, so this line is also reached when the progress bar was
                // never started or suspended.
                Daten.VerweisManager.Instanz.ResumeProgressbar_OBSOLETE(null);

                // The current cache switches of Arbeitsgang, Variante, RessourcenFactory,
                // Arbeitskraft, Maschine and Lieferant are saved so the finally block can restore
                // them; during the build all six read through their caches.
                bool _oldCacheArbeitsgänge = Arbeitsgang.CacheDataFromDB_Arbeitsgänge;
                bool _oldCacheVarianten = Variante.CacheDataFromDB;
                bool _oldCacheRessourcen = RessourcenFactory.CacheDataFromDB;
                bool _oldCacheMitarbeiter = Arbeitskraft.CacheDataFromDB;
                bool _oldCacheMaschinen = Maschine.CacheDataFromDB;
                bool _oldCacheLieferanten = Lieferant.CacheDataFromDB_Lieferanten;

                PPS.Planung.Arbeitsgänge.Arbeitsgang.CacheDataFromDB_Arbeitsgänge = true;
                Variante.CacheDataFromDB = true;
                RessourcenFactory.CacheDataFromDB = true;
                Arbeitskraft.CacheDataFromDB = true;
                Maschine.CacheDataFromDB = true;
                Lieferant.CacheDataFromDB_Lieferanten = true;
                // The finally block below restores the six flags even when synchronisation,
                // adoption or sub-order creation throws, so the global cache state is not left
                // switched on.
                try
                {
                    if (Synchronisieren)
                    {
                        // Clearing disposition, scheduling and positions runs in one transaction;
                        // any failure rolls it back and rethrows.
                        using (Transaction t = Transaction.Wrap(DbConnection.Current))
                        {
                            try
                            {
                                DispositionManager.DispositionLöschen(false, false, false);
                                TerminierungManager.TerminierungLöschen(Daten.ProgressDialogNone.Instanz, false, false);

                                //Clean Conversion, indem die Technologie von Unten auf entfernt wird,
                                //da in der Disposition evtl. noch die IDs auf die Materialzuordnungs ID's
                                //der Tech stehen bleiben.
                                for (int p = HauptPosition.UnterPositionen.Count - 1; p >= 0; p--)
                                {
                                    // The loop counts down, so if PositionLöschen removes an entry
                                    // from UnterPositionen, the indices still to be visited do not
                                    // shift. Example: with three sub-positions, index 2 is handled
                                    // first, and removing it leaves indices 0 and 1 unchanged.
                                    FertigungsauftragPosition positionInPass1 = HauptPosition.UnterPositionen[p];
                                    // Individual positions are deleted entirely, while positions
                                    // linked to a technology position stay and only lose their
                                    // children.
                                    if (positionInPass1.SynchronisierenMitTechPos == 0) //SynchroNr = 0 sind Individualpositionen
                                    {
                                        PositionLöschen(positionInPass1, false);
                                    }
                                    else
                                    {
                                        // The children are also removed from the last index down,
                                        // for the same reason as the outer loop.
                                        for (int k = positionInPass1.UnterPositionen.Count - 1; k >= 0; k--)
                                        {
                                            PositionLöschen(positionInPass1.UnterPositionen[k], false);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                // Rolls back, then rethrows; the exception leaves through the
                                // finally block that restores the caches.
                                t.Rollback();
                                throw;
                            }
                        }
                    }

                    // The ID of the source technology is stored, whereas the technology actually
                    // attached below is the one prepared by the chooser dialog.
                    this.OriginalTechnologieID = OriginalTechnologie.ID;
                    // Here the local variable technologie shadows the field: this.technologie is
                    // still the order's previous technology and technologie is the new one, so
                    // ChangeTechID maps the old ID onto the new one before the next assignment
                    // replaces the field. The call is skipped when not synchronising or when no
                    // previous technology is set.
                    if (Synchronisieren && this.technologie != null) //Die Synchro-Technik des FA verlässt sich auf Technologie.ID,
                        //weswegen das Aliasing der TechIDs vor der TechIDFA-Zuweisung stattfinden muss
                        PPS.Planung.Technologien.Kalkulation.Kalkulation.ChangeTechID(this.technologie.ID, technologie.ID);

                    // Assigning the property attaches the new technology; if this order is in edit
                    // mode, the technology is also switched into edit mode.
                    this.Technologie = technologie;
                    if (Editiermodus && !Technologie.Editiermodus)
                        Technologie.QueryEditmode();

                    if (this.Technologie != null)
                    {
                        // The descriptions are set as new MehrsprachenText instances built from
                        // the source technology's texts, so the order's technology does not hold
                        // the source's text objects.
                        this.Technologie.LangBeschreibung = new MehrsprachenText(OriginalTechnologie.LangBeschreibung);
                        this.Technologie.KurzBeschreibung = new MehrsprachenText(OriginalTechnologie.KurzBeschreibung);
                    }
                    this.AusschussStrategie = this.Technologie.AusschussStrategie;
                    // TechnologieÜbernehmen runs only after the technology, its texts and the
                    // scrap strategy are set on the order.
                    TechnologieÜbernehmen();

                    // A newly created order becomes a stock order and gets the default print
                    // options from the PPS settings; a synchronised order keeps its type and print
                    // options here and is saved at once.
                    if (!Synchronisieren)
                    {
                        this.Art = FertigungsauftragArt.Lagerauftrag;
                        this.Druckoptionen = PPSEinrichtung.GetEinrichtung().FAPrintOptions.ID;
                    }
                    else
                    {
                        Save();
                    }

                    // hier wollen wir jetzt die Unteraufträge für alle Materialien, die aber 
                    // keine Baugruppen sind, erstellen
                    CreateUnteraufträge(Synchronisieren, UaSynchronisieren);
                }
                finally
                {
                    // Each flag gets back the value it had before this call, not simply false, so
                    // nested or surrounding callers keep their cache settings.
                    Arbeitsgang.CacheDataFromDB_Arbeitsgänge = _oldCacheArbeitsgänge;
                    Variante.CacheDataFromDB = _oldCacheVarianten;
                    RessourcenFactory.CacheDataFromDB = _oldCacheRessourcen;
                    Arbeitskraft.CacheDataFromDB = _oldCacheMitarbeiter;
                    Maschine.CacheDataFromDB = _oldCacheMaschinen;
                    Lieferant.CacheDataFromDB_Lieferanten = _oldCacheLieferanten;
                }
            }
            finally
            {
                // Runs on success, on cancellation and on every exception, so the progress bar
                // started above is always disposed.
                Daten.VerweisManager.Instanz.DisposeProgressbar_OBSOLETE();
            }
        }

        /// <summary>
        /// Erstellt die Unteraufträge für die Baugruppen der Technologiepositionen, die noch nicht als Unterauftrag geführt werden.
        /// </summary>
        /// <param name="Synchronisieren"> Angabe ob das erstellen eines neuen Unterauftrages zum synchronisieren des Hauptfertigungsauftrages des FA's, 
        ///von dem der Unterauftrag erstellt wird dient.</param>
        /// <param name="UaSynchronisieren"> Angabe, ob beim Synchronisieren eines Unterauftrages ebenfalls die eventuell schon angelegten Unterauftrage synchronisiert werden sollen.</param>
        public void CreateUnteraufträge(bool Synchronisieren, bool UaSynchronisieren)
        {
            // A new order is saved first because sub-orders are looked up and linked through this
            // order's ID and the position IDs; if saving still yields no valid ID, nothing is
            // created.
            if (IsNew)
            {
                Save();
            }
            // Returning here also ends the recursion for a sub-order that could not be stored.
            if (!DatensatzToolkit.IsValidID(this.ID))
            {
                return;
            }

            // Positions without a valid ID are skipped because the sub-order lookup below needs
            // the position ID.
            foreach (FertigungsauftragPosition position in this.GetAllePositionen())
            {
                if (DatensatzToolkit.IsValidID(position.ID))
                {
                    TechnologiePosition technologiePosition = position.TechPosition;
                    // Only Technologie-type positions with a linked technology position are
                    // checked for assemblies that need their own sub-order.
                    if (position.Typ == FapTyp.Technologie && technologiePosition != null)
                    {
                        // b_techIDgeändert records whether any assembly entry of this position
                        // points at a different technology than its existing sub-order;
                        // techIDsToDelete_list collects the technology IDs that are replaced in
                        // that case.
                        bool b_techIDgeändert = false;
                        List<int> techIDsToDelete_list = new List<int>();
                        foreach (BaugruppenPosition techMatZu in technologiePosition.BaugruppenCollection)
                        {
                            // An assembly entry belongs to this position only when its variant
                            // matches the variant of the position's article; entries of other
                            // variants are ignored.
                            if (position.WaWiArtikel != null && techMatZu.VariantenID == position.WaWiArtikel.VariantenID)
                            {
                                int aktuellesTechnologieID = 0;
                                // UnterAuftragID gives the ID of an existing sub-order for this
                                // order, assembly assignment and position, or 0, and reports
                                // through the out parameter which technology that sub-order
                                // currently uses.
                                int unterauftrag = UnterAuftragID(this.ID, techMatZu.MatZuOrdnungID, position.ID, out aktuellesTechnologieID);

                                // With a target quantity of 0 or less, no sub-order is created
                                // even when none exists yet.
                                if (unterauftrag == 0 && position.SollMengeEF.Wert > 0)
                                {
                                    // Unterauftrag wird noch nicht geführt
                                    Fertigungsauftrag added = CreateUnterauftrag(this.ID, position, position.SollMengeEF.Wert, techMatZu, AusschussNachProduktionsmenge, (int)FertigungsauftragTyp);
                                    // einzelne Unteraufträge müssen noch vorbereitet werden
                                    if (added != null)
                                    {
                                        // When sub-orders are not synchronised, the new sub-order
                                        // gets the default print options; otherwise they stay as
                                        // CreateUnterauftrag set them.
                                        if (!UaSynchronisieren)
                                        {
                                            added.Druckoptionen = PPSEinrichtung.GetEinrichtung().FAPrintOptions.ID;
                                        }
                                        // The sub-order is saved before its quantities are
                                        // calculated and before its own sub-orders are created,
                                        // because the recursive CreateUnteraufträge call needs its
                                        // valid ID; the recursion goes one level deeper per
                                        // sub-order.
                                        added.Save();
                                        added.MengenVerrechnen(added.HauptPosition, NUR_POSITIONEN_SPEICHERN);
                                        added.CreateUnteraufträge(Synchronisieren, UaSynchronisieren);
                                        // The null-conditional operator leaves a list that was
                                        // never loaded untouched; a loaded list is emptied.
                                        unterAufträge?.RemoveRange(0, unterAufträge.Count);//Werden zwingend neu gelesen: TFS Bug #4098
                                    }
                                }

                                // A sub-order exists but was built from another technology than
                                // the one now assigned to the assembly. Example: the assembly
                                // entry points to technology 12 and the existing sub-order reports
                                // 9, so this branch runs.
                                if (unterauftrag != 0 && aktuellesTechnologieID != techMatZu.TechnologieID)
                                {
                                    //Jetzt kommt der Sonderfall, das eine andere Technik hinterlegt wurde:
                                    b_techIDgeändert = true;

                                    bool b_aufgelöst = false;

                                    // The existing sub-order is re-synchronised to the new
                                    // technology only when both flags are set; with two booleans,
                                    // & gives the same result as && but evaluates both sides.
                                    if (Synchronisieren & UaSynchronisieren)
                                    {
                                        Fertigungsauftrag ua = new Fertigungsauftrag(unterauftrag, true);
                                        b_aufgelöst = SynchronisiereUnterauftrag(ua, techMatZu.Technologie);
                                    }

                                    // If the sub-order was not synchronised, the assignment is set
                                    // back to the sub-order's current technology so position and
                                    // sub-order match again, and the newer technology ID is queued
                                    // for removal from the technology tree.
                                    if (!b_aufgelöst)
                                    {
                                        techIDsToDelete_list.Add(techMatZu.TechnologieID);
                                        // TechnologieIDSpeichern stores the changed assignment
                                        // immediately, while the position is only marked as
                                        // modified and is saved once after the loop.
                                        techMatZu.TechnologieID = aktuellesTechnologieID;
                                        techMatZu.TechnologieIDSpeichern();
                                        position.KomponentenID = aktuellesTechnologieID;
                                        position.SetModified();
                                    }
                                }
                            }
                        }

                        // After all assembly entries of this position are handled, the position is
                        // saved once, the technology position is written back, and the queued
                        // technology IDs are removed.
                        if (b_techIDgeändert)
                        {
                            position.Save(position.Auftrag.ID, false);

                            //Die Position wurde soeben synchronisiert und kann nicht überschrieben werden, wenn
                            //die originale Änderungen aufweist
                            technologiePosition.Technologie.Positioncollection.UpdateSinglePosition(technologiePosition, true);

                            // Removal comes last, after the assignments have been pointed back to
                            // the technology each sub-order actually uses.
                            Technologie.DeleteFromTechnologiebaum(techIDsToDelete_list);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// trennt das FA aus dem FA-Baum heraus
        /// </summary>
        private void CutFromRoot()
        {
            // Setting ParentFaID to 0 and saving detaches this order from its parent while keeping
            // the order and its data; the DeleteUnteraufträge overloads use this for started
            // sub-orders.
            this.ParentFaID = 0;
            Save();
        }

        /// <summary>
        /// Löscht den Fertigungsauftrag aus der Datenbank inklusive Unteraufträgen.
        /// </summary>
        /// <exception cref="System.Exception">
        /// Wird geworfen wenn der Fertigungsauftrag nicht gelöscht werden kann, weil er eingesteuert ist <para/>
        /// oder wenn der Fertigungsauftrag nicht gelöscht werden kann, weil mindestens ein Unterauftrag eingesteuert ist
        /// </exception>
        public void Delete()
        {
            // Deletes the order together with all its sub-orders.
            Delete(true);
        }

        public void Delete(bool MitUAs)
        {
            // The status checks run before the transaction starts, so a refused delete changes
            // nothing; CanDelete is only consulted when sub-orders are to be deleted too.
            if (Status == FertigungsauftragStatus.Eingesteuert)
            {
                throw new Exception(Sprachtools.Translate("Der Fertigungsauftrag kann nicht gelöscht werden, weil er eingesteuert ist."));
            }
            else if (MitUAs && !CanDelete())
            {
                throw new Exception(Sprachtools.Translate("Der Fertigungsauftrag kann nicht gelöscht werden, weil mindestens ein Unterauftrag eingesteuert ist."));
            }

            // The text and technology IDs are captured before the transaction because the
            // references are cleared at the end; a missing text or technology yields 0.
            int texteID = LangText != null ? LangText.ID : 0;
            int TechID = Technologie != null ? Technologie.ID : 0;
            int werksTexteID = Technologie != null && Technologie.KurzBeschreibung != null ? Technologie.KurzBeschreibung.ID : 0;
            int vorgabeTexteID = Technologie != null && Technologie.LangBeschreibung != null ? Technologie.LangBeschreibung.ID : 0;

            // All deletion steps share one transaction; any failure rolls back and is rethrown as
            // an ApplicationException that carries only the original message.
            using (Transaction t = Transaction.Wrap(dbConn))
            {
                try
                {
                    if (MitUAs)
                    {
                        // Each sub-order is deleted through Delete(), which again deletes its own
                        // sub-orders, so the whole subtree goes depth first; a started sub-order
                        // below throws, and the catch block rolls this transaction back.
                        foreach (Fertigungsauftrag farc in UnterAufträge)
                        {
                            farc.Delete();
                        }
                        this.ResetUnteraufträge();
                    }

                    // The log entry is written before the order row is deleted, while VolleNummer
                    // and the order data are still available.
                    History.SaveLogInfo(FertigungsauftragKonstanten.PROPERTYNAME_FERTIGUNGELÖSCHT + Sprachtools.Translate(" Auftragnr.: ") + VolleNummer, this, HistoryTables.Fertigungsauftrag);

                    DispositionManager.DispositionLöschen(false, false, true);

                    if (Status == FertigungsauftragStatus.Eingesteuert)
                    {
                        FAStatiChanger.Eingesteuert2Ausgesteuert(this, true);
                    }

                    // und den rest
                    if (HauptPosition != null)
                    {
                        FAStatiChanger.artikelInProduktionRücksetzen(this);
                    }
                    // The order row is removed by AuftragID before the position tree;
                    // HauptPosition is checked for null on both steps.
                    dbConn.DeleteRow("Fertigungsauftrag", "AuftragID = " + auftragID);
                    if (HauptPosition != null)
                    {
                        HauptPosition.DeleteFromDB();
                    }

                    dbConn.nonquery("DELETE FROM sprachtext WHERE texteID = " + texteID);
                    // The description texts of the technology are only removed when no technologie
                    // row with that ID remains, so the texts of a technology that still exists are
                    // kept.
                    int anzahlImAuftrag = Int32.Parse(dbConn.gettext("SELECT COUNT(TechnologieID) FROM technologie WHERE TechnologieID = " + TechID));
                    if (anzahlImAuftrag == 0)
                    {
                        dbConn.nonquery("DELETE FROM sprachtext WHERE texteID = " + vorgabeTexteID + " OR texteID = " + werksTexteID);
                    }

                    // Clearing the fields keeps later access on this instance from using the
                    // deleted technology and long text.
                    technologie = null;
                    langText = null;
                }
                catch (Exception e)
                {
                    t.Rollback();
                    throw new ApplicationException(Sprachtools.Translate("Fehler beim Löschen des Auftrages: {0}", e.Message));
                }
            }
        }

        /// <summary>
        /// Löscht eine Beleg <see cref="BelegZuordnung"/> eines Produktionsbedarft<see cref="ProduktionsbedarfListe"/> vom Auftrag <see cref="Fertigungsauftrag"/>
        /// aus der Datenbank.
        /// </summary>
        /// <param name="Belz"> der zu löschende <see cref="BelegZuordnung"/> </param>
        public void DeleteBelegZuordnung(BelegZuordnung Belz)
        {
            // The link row is deleted directly and the entry removed from the in-memory
            // collection; when the last document link is gone, the order falls back to a stock
            // order and is saved.
            dbConn.nonquery("Delete from FeAuftragBelegzuordnung where ZuordnungID =" + Belz.ID);
            this.BelegZuordnungCollection.Remove(Belz);
            if (this.BelegZuordnungCollection.Count == 0)
            {
                this.Art = FertigungsauftragArt.Lagerauftrag;
                Save(false, true, false, false);
            }
        }

        public void DeleteDoks()
        {
            // First the document rows are removed, then the files in the folder named after this
            // order's ID below the PPS_Fertigung path; nothing happens on disk when that path is
            // null or the folder does not exist.
            dbConn.DeleteMultipleRows("fertigungsdokumente", "dokumentenid = " + this.ID);

            DocPfad netPfad = new DocPfad(WindowsControlLibrary.Benutzerverwaltung.User.Current);
            string str = netPfad.PPS_Fertigung;
            if (str != null)
            {
                // Ensures a trailing backslash so the order ID is appended as a subfolder name
                // rather than glued to the last folder name.
                if (str.Substring(str.Length - 1, 1) != @"\") { str += @"\"; }

                if (Directory.Exists(str + this.ID))
                {
                    string[] files;
                    if ((files = Directory.GetFiles(str + this.ID)) != null)
                    {
                        // Only files directly in the folder are deleted; subfolders and the folder
                        // itself stay.
                        for (int i = 0; i < files.Length; i++)
                        {
                            if (File.Exists(files[i]))
                            {
                                File.Delete(files[i]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Löscht die Unteraufträge
        /// </summary>
        /// <param name="Unterauftrag"></param>
        private void DeleteUnteraufträge(Fertigungsauftrag Unterauftrag)
        {
            // Depth first: deeper sub-orders are processed before their parent. A started
            // sub-order is kept, and it is cut from the tree instead.
            foreach (Fertigungsauftrag ua in Unterauftrag.UnterAufträge)
            {
                DeleteUnteraufträge(ua);

                // Delete(false) is enough here because the recursive call above has already
                // handled this sub-order's children; the outcome goes to the shared message or
                // history field, which this overload never writes to the log itself.
                if ((int)ua.Status == (int)FertigungsauftragStatus.Eingesteuert)
                {
                    message.Append("Unterauftrag \"" + ua.VolleNummer + "\" konnte wegen Status \"" + ua.Status.ToString() + "\" nicht gelöscht werden.\r\n");
                    ua.CutFromRoot();
                }
                else
                {
                    ua.Delete(false);
                    history.Add("Unterauftrag \"" + ua.VolleNummer + "\" gelöscht.");
                }
            }
        }

        /// <summary>
        /// Löscht die Unteraufträge und Unterunteraufträge eines FA-Auftrags
        /// </summary>
        /// <param name="Unterauftrag"> der FA-Auftrag, indem die Unterunteraufträge gelöscht werden sollen</param>
        /// <param name="Fap"> Die Position für welche die Unteraufträge gelöscht werden solllen</param>
        private void DeleteUnteraufträge(Fertigungsauftrag Unterauftrag, FertigungsauftragPosition Fap)
        {
            // The header line is always the first history entry, so later a count above 1 means at
            // least one outcome was recorded.
            history.Add("Folgende Unteraufträge für die Position \"" + Fap.ToString() + "\" wurden gelöscht:");
            // rekursive Löschung im Teilbaum zum Abarbeiten	
            foreach (Fertigungsauftrag ua in Unterauftrag.UnterAufträge)
            {
                // Each child is handled as in the one-argument overload; afterwards the given
                // sub-order itself is deleted or detached.
                DeleteUnteraufträge(ua);

                if ((int)ua.Status == (int)FertigungsauftragStatus.Eingesteuert)
                {
                    message.Append("Unterauftrag \"" + ua.VolleNummer + "\" konnte wegen Status \"" + ua.Status.ToString() + "\" nicht gelöscht werden.\r\n");
                    ua.CutFromRoot();
                }
                else
                {
                    ua.Delete(false);
                    history.Add("Unterauftrag \"" + ua.VolleNummer + "\" gelöscht.");
                }
            }
            // For a started sub-order the message also says it was removed from the list, which
            // matches CutFromRoot clearing its parent link.
            if ((int)Unterauftrag.Status == (int)FertigungsauftragStatus.Eingesteuert)
            {
                message.Append("Unterauftrag \"" + Unterauftrag.VolleNummer + "\" konnte wegen Status \"" + Unterauftrag.Status.ToString() + "\" nicht gelöscht werden. Er wurde aber von der Liste entfernt.");
                Unterauftrag.CutFromRoot();
            }
            else
            {
                Unterauftrag.Delete(false);
                history.Add("Unterauftrag \"" + Unterauftrag.VolleNummer + "\" gelöscht");
            }

            // Example: the header plus two lines ending in 'gelöscht' gives 3 entries, each logged
            // with this order's number as prefix; when only the header is present, nothing is
            // logged.
            if (history.Count > 1)
            {
                foreach (string a in history)
                {
                    History.SaveLogInfo((VolleNummer + ": " + a), this, HistoryTables.Fertigungsauftrag);
                }
            }

            // history is cleared after logging so the shared list starts empty for the next call;
            // message is not cleared here.
            ResetUnteraufträge();//Neuladen erzwingen #3823
            history.Clear();
        }

        /// <summary>
        /// The five print flags are written in one update of this order's row; on failure, only the
        /// message of the original exception is kept.
        /// </summary>
        internal void DruckstatusSichern()
        {
            try
            {
                Parameter[] doc = new Parameter[5];
                doc[0] = new Parameter("bMaterialschein", this.MaterialGedruckt); //pbMatSchein
                doc[1] = new Parameter("bLohnschein", this.LohnscheinGedruckt);
                doc[2] = new Parameter("bKooperation", this.KooperationGedruckt);
                doc[3] = new Parameter("bDurchlauf", this.DurchlaufGedruckt);
                doc[4] = new Parameter("bPackanweisung", this.PackanweisungGedruckt);

                dbConn.UpdateValues("Fertigungsauftrag", "AuftragID=" + this.ID, doc);

            }
            catch (Exception exp)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Sichern des Druckstatus:\n{0}", exp.Message));
            }
        }

        public List<IEcoDmsDokument> EcodmsDokumenteLaden(int BelegID)
        {
            List<IEcoDmsDokument> dokumente = new List<IEcoDmsDokument>();
            // Without ecoDMS configured, an empty list is returned without any query; otherwise
            // the documents of the Belege folder for the given ID are loaded, limited to those
            // whose FolgeDmsID is null.
            if (Daten.Basis.Dms.VerweisManager.Instanz.EcoDMSEingestellt)
            {
                dokumente = Daten.Basis.Dms.ecoDMS.EcoDmsDokument.DokumenteLaden($"WHERE eTabellenname = {Daten.Basis.Dms.DmsOrdnerEnum.Belege.ID} AND DatensatzID = {BelegID} AND FolgeDmsID IS NULL");
            }
            return dokumente;
        }

        public FertigungsauftragPosition FindFapByTechPosID(int TechPosID)
        {
            // Only the direct children of the main position are searched; the first match is
            // returned, or null.
            foreach (FertigungsauftragPosition fap in this.GetDirekteAGPositionen())
            {
                if (fap.TechPosID == TechPosID)
                {
                    return fap;
                }
            }
            return null;
        }

        /// <summary>
        /// Ermittelt die Daten für die Terminierung, indem die reservierten Materialpositionen
        /// des Fertigungsauftrags mit ihrem frühesten Termin ermittelt werden.
        /// </summary>
        /// <returns>Eine Hashtabelle mit Position und Zeit: {1, 12.12.2019} </returns>
        public Hashtable GetDispositionsDaten()
        {
            // Only reserved entries of this order are read, and the query yields the earliest date
            // per material position; rows with a null date are skipped. Example: two reservations
            // for matposid 7 give a single entry with the earlier of the two dates.
            Hashtable lDisposDaten = new Hashtable();
            using (IDataReaderEx lReader = DbConnection.Current.getResultReaderEx("SELECT MIN(datetermin) AS datum, matposid FROM lagerplanung"
                + " WHERE eplanungstyp=" + Lagerplanung.LagerplanungsTyp.Reserviert.ID + " AND fertigungsauftragid=" + ID + " GROUP BY matposid"))
            {
                while (lReader.Read())
                {
                    if (!lReader.IsDBNull("datum"))
                    {
                        // A null matposid is stored under key 0.
                        lDisposDaten.Add(lReader.GetNullsafeInt("matposid", 0), lReader.GetDateTime("datum"));
                    }
                }
            }

            return lDisposDaten;
        }

        public List<FertigungsauftragPosition> GetAllePositionen()
        {
            // Without a main position an empty list is returned instead of null, so callers can
            // iterate directly.
            if (this.HauptPosition == null)
            {
                return new List<FertigungsauftragPosition>();
            }
            return this.HauptPosition.GetPositionen();
        }

        /// <summary>
        /// The type list is passed to GetPositionen; the empty-list rule for a missing main
        /// position is the same.
        /// </summary>
        public List<FertigungsauftragPosition> GetAllePositionen(List<FapTyp> Typen)
        {
            if (this.HauptPosition == null)
            {
                return new List<FertigungsauftragPosition>();
            }
            return this.HauptPosition.GetPositionen(Typen);
        }

        public List<FertigungsauftragPosition> GetAllePositionenInclGelöschte()
        {
            if (this.HauptPosition == null) { return new List<FertigungsauftragPosition>(); }
            return this.HauptPosition.GetPositionenInclGelöschte();
        }

        public List<FertigungsauftragPosition> GetDirekteAGPositionen()
        {
            if (this.HauptPosition == null) { return new List<FertigungsauftragPosition>(); }
            return this.HauptPosition.UnterPositionen;
        }
        /// <summary>
        /// Deleted positions are read from VerdeckteUnterPositionen of the main position.
        /// </summary>
        public List<FertigungsauftragPosition> GetGelöschteAGPositionen()
        {
            if (this.HauptPosition == null) { return new List<FertigungsauftragPosition>(); }
            return this.HauptPosition.VerdeckteUnterPositionen;
        }
        /// <summary>
        /// Collects material positions below each direct child; a Technologie position is replaced
        /// by the material of the sub-order whose technology ID equals the position's
        /// KomponentenID, gathered recursively through that sub-order.
        /// </summary>
        public List<FertigungsauftragPosition> GetGesamtMaterial(bool AuchUnterauftrg)
        {
            List<FertigungsauftragPosition> result = new List<FertigungsauftragPosition>();
            foreach (FertigungsauftragPosition pos in this.HauptPosition.UnterPositionen)
            {
                foreach (FertigungsauftragPosition pos2 in pos.GetPositionen())
                {
                    if (pos2.Typ == FapTyp.Material)
                    {
                        result.Add(pos2);
                    }
                    else if (pos2.Typ == FapTyp.Technologie)
                    {
                        foreach (Fertigungsauftrag fa in this.UnterAufträge)
                        {
                            if (fa.Technologie.ID == pos2.KomponentenID)
                            {
                                result.AddRange(fa.GetGesamtMaterial(AuchUnterauftrg));
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Liefert die History zu allen direkten Positionen <see cref="FertigungsauftragPosition" /> am Fertigungsauftrag
        /// </summary>
        /// <returns></returns>
        public List<BdeHistorie> GetHistory()
        {
            // Only the history of the direct children of the main position is collected, not that
            // of deeper positions.
            List<BdeHistorie> l_history = new List<BdeHistorie>();
            foreach (FertigungsauftragPosition pos in this.GetDirekteAGPositionen())
            {
                l_history.AddRange(pos.History);
            }
            return l_history;
        }

        /// <summary>
        /// Collects the history of every position, then keeps only entries whose BDEEingabe equals
        /// Bde; GetHistoryNurBDE passes true and GetHistoryNurAuto passes false.
        /// </summary>
        private List<BdeHistorie> GetHistory(bool Bde)
        {
            List<BdeHistorie> lHistory = new List<BdeHistorie>();
            foreach (FertigungsauftragPosition pos in this.GetAllePositionen())
            {
                lHistory.AddRange(pos.History);
            }

            // Removing while iterating backwards keeps the indices not yet checked stable.
            for (int p = lHistory.Count - 1; p >= 0; p--)
            {
                if (lHistory[p].BDEEingabe != Bde)
                {
                    lHistory.RemoveAt(p);
                }
            }

            return lHistory;
        }

        public List<BdeHistorie> GetHistoryGelöschteAG()
        {
            // Same as GetHistory, but over the deleted direct positions from
            // GetGelöschteAGPositionen.
            List<BdeHistorie> l_history = new List<BdeHistorie>();
            foreach (FertigungsauftragPosition pos in this.GetGelöschteAGPositionen())
            {
                l_history.AddRange(pos.History);
            }

            return l_history;
        }

        public List<BdeHistorie> GetHistoryNurAuto()
        {
            return this.GetHistory(false);
        }
        public List<BdeHistorie> GetHistoryNurBDE()
        {
            return this.GetHistory(true);
        }

        /// <summary> Ermittelt die KundenID aller zugeordneten Kundenaufträge <see cref="Fertigungsauftrag.BelegZuordnungCollection"/>
        /// bzw. auch die Belege des Rootauftrages im Falle eines Unterfertigungsauftrags <see cref="Fertigungsauftrag.BelegZuordnungCollectionRootauftrag"/>.
        /// </summary>
        public int[] GetKundenIDs()
        {
            // The order's own document links come first, then those of the root order; each
            // customer ID appears once, in order of first occurrence. Example: own IDs 5 and 8 and
            // root IDs 8 and 3 give {5, 8, 3}.
            List<int> kundenListe = new List<int>();

            foreach (var item in BelegZuordnungCollection)
            {
                if (!kundenListe.Contains(item.KundenID))
                {
                    kundenListe.Add(item.KundenID);
                }
            }

            foreach (var item in this.BelegZuordnungCollectionRootauftrag)
            {
                if (!kundenListe.Contains(item.KundenID))
                {
                    kundenListe.Add(item.KundenID);
                }
            }

            return kundenListe.ToArray();
        }

        private int GetMaterialEntnahmeScheinID()
        {
            // Returns 0 when no materialentnahmeschein row exists for this order.
            object objMESID = dbConn.getScalar("SELECT MaterialEntnahmeScheinID FROM materialentnahmeschein WHERE AuftragID=" + this.auftragID);
            if (objMESID != null)
            {
                return Convert.ToInt32(objMESID);
            }
            return 0;
        }

        private int GetNextPosNummerInt(FertigungsauftragPosition fap)
        {
            // A null position is rejected with ArgumentNullException.
            if (fap == null)
            {
                throw new ArgumentNullException("fap");
            }

            int posnr = 0;
            string[] teile;

            // The next number comes from the last '-' separated part of each child's
            // PositionsNummer, and parts that are not integers are ignored. Example: children
            // '10-10' and '10-30' give a maximum of 30 and a result of 40; no children give 10.
            foreach (FertigungsauftragPosition f in fap.UnterPositionen)
            {
                teile = f.PositionsNummer.Split('-');

                int i = 0;
                bool b = int.TryParse(teile[teile.Length - 1], out i);
                if (b && i > posnr)
                {
                    posnr = i;
                }
            }
            return posnr + 10;
        }

        private int[] getOmikronKappa()
        {
            int inneresKappa = 0, inneresOmikron = 0;
            // agWerte has one slot per Arbeitsgang position, enough for every Arbeitsgang position
            // that has children.
            var list_with_age = new List<FapTyp>() { FapTyp.Arbeitsgang };
            int[] agWerte = new int[this.GetAllePositionen(list_with_age).Count];

            // For each Arbeitsgang position the children are counted; only positions with at least
            // one child get a slot, inneresKappa counts those slots, and the counter is reset
            // after each stored value.
            foreach (FertigungsauftragPosition pos in this.GetAllePositionen())
            {
                if (pos.Typ == FapTyp.Arbeitsgang)
                {
                    foreach (FertigungsauftragPosition tPos in pos.UnterPositionen)
                    {
                        inneresOmikron++;
                    }
                }
                if (inneresOmikron > 0)
                {
                    agWerte[inneresKappa] = inneresOmikron;
                    inneresKappa++;
                    inneresOmikron = 0;
                }

            }

            // Returns the number of Arbeitsgang positions with children and the largest child
            // count among them. Example: child counts 2, 0 and 5 give {2, 5}.
            int kMax = 0;

            for (int laufvar = 0; laufvar < inneresKappa; laufvar++)
            {
                if (agWerte[laufvar] > kMax)
                {
                    kMax = agWerte[laufvar];
                }
            }

            return new int[] { inneresKappa, kMax };
        }
        public FertigungsauftragPosition GetPosition(int FapID)
        {
            // Linear search over all positions; returns null when the ID is not found.
            foreach (FertigungsauftragPosition tmpFap in this.GetAllePositionen())
            {
                if (tmpFap.ID == FapID)
                {
                    return tmpFap;
                }
            }
            return null;
        }

        public Fertigungsauftrag GetUnterAuftrag(int TechPosMatZuoID)
        {
            // Matches ParentMatPosID against the given material assignment ID; returns the first
            // match or null.
            foreach (Fertigungsauftrag fa in this.UnterAufträge)
            {
                if (fa.ParentMatPosID == TechPosMatZuoID)
                {
                    return fa;
                }
            }
            return null;
        }

        public Fertigungsauftrag GetUnterAuftrag(FertigungsauftragPosition Fap)
        {
            // The already loaded list is checked first; the database is only queried when that
            // list is null or empty or holds no match.
            if (!unterAufträge.IstNullOderEmpty())
            {
                foreach (Fertigungsauftrag fa in unterAufträge)
                {
                    if (fa.ParentMatPosID == Fap.TechPosMatZuordnungID || fa.ParentFapID == Fap.ID)
                    {
                        return fa;
                    }
                }
            }

            // The query compares ParentFAPID with the material assignment ID and ParentFAP with
            // the position ID, restricted to orders with this order as root; the first row is
            // loaded as a new order.
            string sql = "SELECT AuftragID FROM Fertigungsauftrag WHERE root=" + this.ID + " AND (ParentFAPID=" + Fap.TechPosMatZuordnungID + " OR ParentFAP= " + Fap.ID + ")";
            using (IDataReaderEx r = dbConn.getResultReaderEx(sql))
            {
                if (r.Read())
                {
                    return new Fertigungsauftrag(r.GetNullsafeInt("AuftragID", 0), true);
                }
            }

            return null;
        }
        /// <summary>
        /// Ermittelt den Hauptauftrag des Fertigungsauftrages, indem der Verweis auf den Rootauftrag
        /// so lange weiterverfolgt wird, bis kein übergeordneter Auftrag mehr vorhanden ist.
        /// </summary>
        public void GetHauptFEA(Fertigungsauftrag FA, ref Fertigungsauftrag Hauptfa)
        {
            // Follows the root column one level per recursive call; when the stored root is not a
            // valid ID, FA itself is the top order and is written to Hauptfa. If FA has no row,
            // Hauptfa keeps the value passed in.
            string sql = "SELECT root AS AuftragID FROM Fertigungsauftrag WHERE AuftragID =" + FA.ID;
            Fertigungsauftrag TempFa = null;

            using (IDataReaderEx r = dbConn.getResultReaderEx(sql))
            {
                while (r.Read())
                {
                    int root = r.GetNullsafeInt("AuftragID", 0);
                    if (DatensatzToolkit.IsValidID(root))
                    {
                        TempFa = new Fertigungsauftrag(root, true);
                        GetHauptFEA(TempFa, ref Hauptfa);
                    }
                    else
                    {
                        Hauptfa = FA;
                    }
                }
            }
        }
        public string GetHauptFEAVolleNummer(int FaID)
        {
            // Climbs the root chain by ID alone and returns the top order's type abbreviation and
            // order number joined by a space; an ID without a row gives an empty string.
            string sql = "SELECT root,eArt,aAuftragNummer FROM fertigungsauftrag WHERE AuftragID=" + FaID;
            string tmp = "";
            using (IDataReaderEx r = dbConn.getResultReaderEx(sql))
            {
                while (r.Read())
                {
                    FaID = r.GetNullsafeInt("root", 0);
                    if (DatensatzToolkit.IsValidID(FaID))
                    {
                        tmp = this.GetHauptFEAVolleNummer(FaID);
                    }
                    else
                    {
                        tmp = FertigungsauftragArt.GetByID(r.GetInt32("eArt")).Kürzel.ToString() + " " + r.GetString("aAuftragNummer");
                    }
                }
            }
            return tmp;
        }

        #endregion Öffentliche Methoden
    }
}
