/*
 * Plans material for one production order. It builds withdrawal proposals (Entnahmevorschlag) from
 * the order's positions and hands them to LagerplanungGenerator. It then moves the order's status
 * to disponiert, refreshes the need dates of existing stock plans, and can undo all of this.
 * IsDisponiert caches a database check in _isDisponiert, and each method that creates or removes
 * disposition clears that cache first. Disponieren and DispositionNachholen are the entry points.
 * Both end in AutoDisponierenMitUAs, which handles the subordinate orders depth-first before
 * updating or creating the disposition of this order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DatabaseLibrary;
using Daten.Pps;
using PPS.Fertigungsaufträge;
using PPS.Fertigungsaufträge.Disposition.Programmgesteuert;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using PPS.Planung.Terminierung;
using WaWi.Artikel.Artikelstamm;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using Daten;

namespace PPS.Planung.Disposition
{
    /// <summary>
    /// Bound to one order for its whole lifetime; the instance members act on that order, while the
    /// two static methods work only from the IDs and positions passed to them.
    /// </summary>
    public class DispositionManager
    {        
        #region Variables

        /// <summary>
        /// Zwischengespeicherter Disposition-Zustand des Auftrags.
        /// </summary>
        private bool? _isDisponiert = null;

        /// <summary>
        /// Set to true only inside DispositionNachholen, and reset there in a finally block; while
        /// it is true, AutoDisponieren also accepts this order in status Eingesteuert or
        /// Abgeschlossen instead of throwing.
        /// </summary>
        public bool MaterialEntnahmeKorrektrur;

        #endregion

        protected Fertigungsauftrag Fertigungsauftrag { get; }

        protected DbConnection DbConnection { get; }


        /// <summary>
        /// Only stores both arguments; nothing is read from the database until a member is used.
        /// </summary>
        public DispositionManager(Fertigungsauftrag Fertigungsauftrag, DbConnection DBConnection)
        {
            this.Fertigungsauftrag = Fertigungsauftrag;
            this.DbConnection = DBConnection;
        }

        /// <summary>
        /// Ruft den Disposition-Zustand des gegebenen Auftrags ab.
        /// </summary>
        /// <returns>True für disponiert, false für nicht disponiert, und null bei keinem Materialstamm.</returns>
        public bool? IsDisponiert
        {
            get
            {
                // An order without positions is reported as null before the cache is consulted, so
                // the cache is never filled for it.
                if (Fertigungsauftrag.GetAllePositionen().Count == 0) return null;

                bool einkaufsAuftrag = false;

                // Disposition only makes sense when at least one technology position carries
                // material or assemblies; the loop stops at the first such position.
                foreach (TechnologiePosition techPos in Fertigungsauftrag.Technologie.Positioncollection)
                {
                    if (techPos.MaterialCollection.Count > 0 || techPos.BaugruppenCollection.Count > 0)
                    {
                        einkaufsAuftrag = true;
                        break;
                    }
                }

                if (!einkaufsAuftrag) return null;

                // The database is queried only while the cache is empty; AutoDisponieren, the
                // manual branch of Disponieren and DispositionLöschen reset it to null, but
                // UpdateDisposition does not.
                if (_isDisponiert == null)
                {
                    // Builds an OR list over all position IDs, e.g. IDs 5 and 7 give "(fapID = 5
                    // OR fapID = 7)"; the list is never empty because the order was checked for
                    // positions above.
                    string where = "(";
                    List<FertigungsauftragPosition> positionen = Fertigungsauftrag.GetAllePositionen();
                    for (int i = 0; i < positionen.Count; i++)
                    {
                        FertigungsauftragPosition position = positionen[i];
                        where += "fapID = " + position.ID;
                        // Count - i equals 1 only for the last position, so the separator goes
                        // after every ID except the last.
                        if (positionen.Count - i != 1) where += " OR ";
                    }
                    where += ")";
                    // The order counts as disposed as soon as one proposal of its positions holds
                    // a reservation; proposals without ReservID do not count.
                    _isDisponiert = Convert.ToInt32(DbConnection.Current.getScalar("SELECT COUNT(*) FROM entnahmevorschlag WHERE ReservID IS NOT NULL AND " + where)) > 0;
                }
                return _isDisponiert.Value;
            }
        }

        /// <summary>
        /// Stoessst Prüfung des Freigabezustandes für die UAs
        /// </summary>
        /// <param name="NurUpdate">Wenn True, nur UpdateDisposition aufrufen, ansonsten wird auch die Disposition bei nicht 
        /// disponiertem Auftrag nachgeholt</param>
        /// <returns></returns>
        private bool AutoDisponierenMitUAs(bool OmitAbgeschlossen = false, bool NurUpdate = false)
        {
            // Results are combined with &=, so a single failing order makes the overall result
            // false, while the remaining orders are still processed.
            bool iReturnValue = true;
            foreach (Fertigungsauftrag fa in Fertigungsauftrag.UnterAufträge)
            {
                // Only subordinate orders that are not yet booked are handled recursively; orders
                // in any other status are skipped together with their own subordinate orders.
                if (fa.Status == FertigungsauftragStatus.Erstellt || fa.Status == FertigungsauftragStatus.Terminiert || fa.Status == FertigungsauftragStatus.Ausgesteuert) //UAs, die noch nicht gebucht sind
                {
                    // Caching of Eigenleistungen is switched on only for the duration of the
                    // recursive call on that subordinate order.
                    fa.CacheEigenleistungen = true;
                    iReturnValue &= fa.DispositionManager.AutoDisponierenMitUAs(OmitAbgeschlossen, NurUpdate);
                    fa.CacheEigenleistungen = false;
                }
            }

            // Read after the subordinate orders are done; a value cached earlier on this instance
            // is reused without a new query.
            bool? disponiert = IsDisponiert; 

            // With OmitAbgeschlossen set, a completed order gets no update or new disposition,
            // although its subordinate orders were already processed above.
            if (!OmitAbgeschlossen || Fertigungsauftrag.Status != FertigungsauftragStatus.Abgeschlossen)
            {
                // A null state (no material at all) triggers neither branch and leaves the result
                // unchanged.
                if (disponiert == true) //Das Update wird nur vollzogen falls dieser Auftrag disponiert ist
                    iReturnValue &= UpdateDisposition();
                else if (disponiert == false && !NurUpdate) //Ist der Auftrag aber noch nicht disponiert, wird dies hiermit unter den Umständen nachgeholt
                    iReturnValue &= AutoDisponieren();
            }


            // Called after the loop over UnterAufträge has finished, so the list is not reset
            // while it is being iterated.
            Fertigungsauftrag.ResetUnteraufträge();
            return iReturnValue;
        }

        /// <summary>
        /// Erstellt die Entnahmevorschläge für die direkten AGPositionen
        /// </summary>
        /// <param name="position">Wenn eine FAP übergeben wird, dann wird nur diese behandelt und kein anderen Ags</param>
        /// <param name="parent"></param>
        /// <param name="mengenReservieren"></param>
        /// <returns></returns>
        public bool AutoDisponieren(FertigungsauftragPosition position = null, Form parent = null, bool mengenReservieren = true)
        {
            // The cached state is cleared up front, because the outcome of this run changes it in
            // both the success and the failure case.
            _isDisponiert = null;

            // The progress bar is removed in the outer finally block, so it also disappears on an
            // early return or an exception.
            Daten.VerweisManager.Instanz.StartProgressbar_OBSOLETE(parent, Sprachtools.Translate("Fertigungsauftrag {0} wird disponiert...", Fertigungsauftrag.VolleNummer));
            try
            {
                using (Transaction trans = Transaction.Wrap(DbConnection.Current))
                {
                    try
                    {
                        // Proposals are generated with nurWennAgNichtFertig set to true, so
                        // material below a work step that is finished or 100 % complete gets no
                        // stock plan.
                        PPS.Fertigungsaufträge.Disposition.Programmgesteuert.LagerplanungGenerator.GenerateLagerplanungen(
                            EntnahmevorschlagGenerieren(position, mengenReservieren, true), Fertigungsauftrag, false);

                        // Each plannable status has its own transition to disponiert; the first
                        // matching branch wins.
                        if (Fertigungsauftrag.Status == FertigungsauftragStatus.Erstellt)
                        {
                            FAStatiChanger.Erstellt2Disponiert(Fertigungsauftrag);
                        }
                        else if (Fertigungsauftrag.Status == FertigungsauftragStatus.Terminiert)
                        {
                            FAStatiChanger.Terminiert2Disponiert(Fertigungsauftrag);
                        }
                        else if (Fertigungsauftrag.Status == FertigungsauftragStatus.Ausgesteuert)
                        {
                            FAStatiChanger.Ausgesteuert2Disponiert(Fertigungsauftrag);
                        }
                        else if (this.MaterialEntnahmeKorrektrur && (Fertigungsauftrag.Status == FertigungsauftragStatus.Eingesteuert 
                            || Fertigungsauftrag.Status == FertigungsauftragStatus.Abgeschlossen))
                        {
                            // For a correction on an order that is already in production, the
                            // status stays unchanged and only the wished start is moved to the
                            // insertion date before saving.
                            Fertigungsauftrag.WunschStart = Fertigungsauftrag.EingesteuertAm;
                            Fertigungsauftrag.Save();
                        }
                        else if (position == null) throw new ApplicationException(Sprachtools.Translate("Auftrag besitzt ungültigen Status zum Disponieren."));

                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Every error, including one from proposal generation or a status change,
                        // is rolled back, shown to the user as a warning and turned into false
                        // instead of being rethrown.
                        trans.Rollback();
                        // The hint to try a manual disposition is added only when automatic
                        // withdrawal on BDE is switched off in the PPS setup.
                        string hinweisStatusAenderung = PPS.Einrichtung.PPSEinrichtung.GetEinrichtung().AutomatischAuslagernBeiBDE ? "" : Sprachtools.Translate("Versuchen Sie eine manuelle Disposition.\r\n");
                        Daten.VerweisManager.SendMessage(Sprachtools.Translate("Fehler beim automatischen Disponieren aufgetreten.\r\n{0}{1}", hinweisStatusAenderung, ex.Message),
                                            Sprachtools.Translate("Abbruch"), MessageType.Warning);
                        return false;
                    }
                }
            }
            finally
            {
                Daten.VerweisManager.Instanz.DisposeProgressbar_OBSOLETE();
            }
        }

        /// <summary>
        /// Generiert die Entnahmevorschläge im Arbeitsspeicher.
        /// </summary>
        /// <param name="position">Wenn eine FAP übergeben wird, dann wird nur diese behandelt und kein anderen Ags.</param>
        /// <param name="mengenReservieren"></param>
        /// <returns></returns>
        public EntnahmevorschlagCollection EntnahmevorschlagGenerieren(FertigungsauftragPosition position = null, bool mengenReservieren = true, bool nurWennAgNichtFertig = false)
        {
            // Generation runs inside a transaction wrapper on the current connection; any error
            // rolls it back and is rethrown with a translated prefix, while the original exception
            // is kept as the inner exception.
            using (Transaction trans = Transaction.Wrap(DbConnection.Current))
            {
                try
                {
                    EntnahmevorschlagCollection evc = new EntnahmevorschlagCollection();

                    foreach (FertigungsauftragPosition fap in Fertigungsauftrag.GetAllePositionen())
                    {
                        // With a position passed in, every other position is skipped by comparing
                        // IDs, so only that one position can produce a proposal.
                        if (position == null || position.ID == fap.ID)
                        {
                            // Only material and technology positions that have a target quantity
                            // produce proposals; work-step positions never do.
                            if (fap.SollGesamtmenge != null && (fap.Typ == FapTyp.Material || fap.Typ == FapTyp.Technologie))
                            {
                                // When requested, material positions whose parent work step is
                                // complete (progress 100 or status Abgeschlossen) are skipped;
                                // material without a work step as parent is always kept.
                                if (nurWennAgNichtFertig && fap.Typ == FapTyp.Material)
                                {
                                    if (fap.OberPosition?.Typ == FapTyp.Arbeitsgang)
                                    {
                                        if (fap.OberPosition.FortschrittStatus == 100 || fap.OberPosition.Status == PPS.Fertigungsaufträge.Enum.FapStatus.Abgeschlossen)
                                        {
                                            continue;
                                        }
                                    }
                                }

                                //Den Plan-Starttermin für die Technologie herausfinden (basiert auf Terminierung durchgeführt)
                                DateTime? agStartPlanung = null;
                                // The need date is either the planned start of the whole order or
                                // the planned start of the work step; a position without a parent
                                // stays without a date unless the start of the whole order is
                                // used.
                                if (PPS.Einrichtung.PPSEinrichtung.GetEinrichtung().DispositionPerFaStart)
                                {
                                    agStartPlanung = Fertigungsauftrag.TerminierungManager.Terminierung.FaStart;
                                }
                                else if (fap.OberPosition != null)
                                {
                                    DateTime? agEnde;
                                    Fertigungsauftrag.TerminierungManager.GetAgStartEnde(fap.TechPosID, out agStartPlanung,
                                        out agEnde);
                                }

                                // Positions without a material assignment are silently ignored and
                                // produce no proposal.
                                var pos = PPS.PPSUtils.FertigungsauftragUtils.GetMatZuordnungsBase(fap);

                                if (pos != null)
                                {
                                    // A customer-supplied item on a stock order aborts the
                                    // generation of all proposals, not only this one, because the
                                    // exception leaves the loop.
                                    if (pos.IsKundenbeistellung &&
                                        Fertigungsauftrag.Art == FertigungsauftragArt.Lagerauftrag)
                                    {
                                        throw new ApplicationException(pos.Artikel+ ".\n\r" + Sprachtools.Translate("Kundenbeistellungen können nur innerhalb von Kundenaufträgen verwendet werden."));
                                    }

                                    int varID = pos.VariantenID;
                                    int lgpID = pos.LagerplatzIDVerifizieren();

                                    WertEinheit menge;

                                    // With reservation, the open quantity is the target quantity
                                    // minus the good quantity already produced, e.g. target 10 and
                                    // good 4 give a proposal for 6; otherwise the quantity is
                                    // built only from the target's current unit.
                                    if (mengenReservieren)
                                    {
                                        menge = fap.SollGesamtmenge;
                                        var istGutmenge = fap.IstGutmenge;
                                        if (istGutmenge != null)
                                        {
                                            menge = menge - istGutmenge;
                                        }
                                    }
                                    else
                                    {
                                        menge = new WertEinheit(fap.SollGesamtmenge.AktEinheit);
                                    }

                                    var ev = new Entnahmevorschlag(varID, lgpID, fap.ID, menge, pos.MatZuOrdnungID);

                                    // The date is kept only in memory (NONDB) and may be null;
                                    // LagerplanungGenerator receives it together with the
                                    // proposal.
                                    ev.BenötigtBis_NONDB = agStartPlanung;
                                    evc.Add(ev);
                                }
                            }
                        }
                    }
                    // The collection is not saved here; callers persist it, as AutoDisponieren
                    // does through LagerplanungGenerator.
                    return evc;
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    throw new Exception(Sprachtools.Translate("Generierung des Entnahmevorschlags fehlgeschlagen.") + " " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Updatet das Bedarfsdatum der Lagerplanungen
        /// </summary>
        public bool UpdateDisposition()
        {
            try
            {
                // Only the direct work-step positions are visited; each one updates the stock
                // plans of its technology position's material and assemblies.
                foreach (FertigungsauftragPosition agPos in Fertigungsauftrag.GetDirekteAGPositionen())
                {
                    DateTime? agStartPlanung = null;

                    //Sofern es keine AG Dispositionszeit gibt wird die Gesamt-Dispositionszeit zur Disposition hergenommen
                    if (PPS.Einrichtung.PPSEinrichtung.GetEinrichtung().DispositionPerFaStart)
                    {
                        agStartPlanung = Fertigungsauftrag.TerminierungManager.Terminierung.FaStart;

                    }
                    else
                    {
                        DateTime? agEnde;
                        Fertigungsauftrag.TerminierungManager.GetAgStartEnde(agPos.TechPosID, out agStartPlanung, out agEnde);
                    }

                    // Fallback chain for the date: work-step start, then order start, then wished
                    // start, then insertion date, then the current time, so Value below is never
                    // null.
                    agStartPlanung = agStartPlanung ?? Fertigungsauftrag.TerminierungManager.Terminierung.FaStart ??
                        Fertigungsauftrag.WunschStart?.Datum ??
                        Fertigungsauftrag.EingesteuertAm?.Datum ??
                        DateTime.Now;

                    // Delegates to the static overload, which writes the date into every matching
                    // lagerplanung row of this order.
                    DispositionManager.UpdateDisposition(agPos.TechPosition, Fertigungsauftrag.ID, agStartPlanung.Value);
                }

                return true;
            }
            catch (Exception ex)
            {
                // The first failing position ends the loop; positions already updated keep their
                // new date, and the method reports false.
                Daten.VerweisManager.SendMessage(Sprachtools.Translate("Fehler bei der Aktualisierung der Disposition von {0}.\r\n{0}{1}", Fertigungsauftrag.VolleNummer, ex.Message), null, MessageType.Warning);
                return false;
            }
        }

        /// <summary>
        /// Wird bei der Buchung aufgerufen falls die Menge bearbeitet wird
        /// </summary>
        public void DispositionNachholen()
        {
            //Unteraufträge Freigabezustand prüfen
            Fertigungsauftrag.ResetUnteraufträge();

            //Ist die Disposition noch nicht nachgeholt worden
            if (Fertigungsauftrag.DispositionManager.IsDisponiert == false && (Fertigungsauftrag.Status == FertigungsauftragStatus.Eingesteuert || Fertigungsauftrag.Status == FertigungsauftragStatus.Ausgesteuert || Fertigungsauftrag.Status == FertigungsauftragStatus.Abgeschlossen))
            {
                // Without a wished start, the current database time is set as the start before the
                // late disposition runs.
                if (Fertigungsauftrag.WunschStart == null)
                    Fertigungsauftrag.WunschStart = (ZephirDate)DbConnection.GetDateTime(false);

                // AutoDisponierenMitUAs is called with OmitAbgeschlossen set, so for a completed
                // order only its subordinate orders are disposed, not the order itself; its result
                // and any exception are discarded.
                try
                {
                    this.MaterialEntnahmeKorrektrur = true;
                    AutoDisponierenMitUAs(true);
                }
                catch
                {
                    // ignored
                }
                finally
                {
                    this.MaterialEntnahmeKorrektrur = false;
                }
            }
        }

        /// <summary>
        /// Starte Auslagerung
        /// </summary>
        /// <returns></returns>
        public bool Disponieren(bool Manuell)
        {
            //Unteraufträge Freigabezustand prüfen
            Fertigungsauftrag.ResetUnteraufträge();

            try
            {
                // Only an ApplicationException for a blocked article is caught and turned into a
                // message; any other exception reaches the caller.
                Fertigungsauftrag.AbbruchBeiArtikelSperre();
            }
            catch (ApplicationException ex)
            {
                Daten.VerweisManager.SendMessage_OBSOLETE(ex.Message + "\r\n" + Sprachtools.Translate("Die automatische Materialdisposition wird abgebrochen."),
                    Sprachtools.S_Warnung, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // A missing or zero total quantity stops the run before any dialog or database change.
            if (Fertigungsauftrag.MengeGesamt == null || Fertigungsauftrag.MengeGesamt.Wert == 0)
            {
                Daten.VerweisManager.SendMessage(Sprachtools.Translate("Keine Mengen für eine Materialdisposition vorhanden."));
                return false;
            }

            // Because of short-circuiting, the question is shown only when the order is
            // unscheduled, the license is present, neither date shortcut is set up and the status
            // is neither Disponiert nor Terminiert; answering No aborts the run.
            if (Fertigungsauftrag.TerminierungManager.Art == Terminierungsart.Keine && CallaTia.Lizenzen.GetLicenseCount(CallaTia.Basis.LizenzTyp.PPS_Disposition_Per_FA_Start_Und_Grobterminierung) > 0 && !PPS.Einrichtung.PPSEinrichtung.GetEinrichtung().DispositionPerFaStart && !PPS.Einrichtung.PPSEinrichtung.GetEinrichtung().GrobTerminierung &&
                (Fertigungsauftrag.Status != FertigungsauftragStatus.Disponiert
                && Fertigungsauftrag.Status != FertigungsauftragStatus.Terminiert)
                && Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Der Auftrag wurde noch nicht terminiert, folglich stehen der Disposition keine Werte zur Verfügung.\nSoll trotzdem disponiert werden?"),
                    Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                return false;

            if (Manuell)
            {
                if (PPS.Einrichtung.PPSEinrichtung.GetEinrichtung().AutomatischAuslagernBeiBDE)
                {
                    // When automatic withdrawal on BDE is active, a manual request is allowed only
                    // for Terminiert, Erstellt or Ausgesteuert, and then only as an automatic
                    // disposition after the user agrees.
                    if (Fertigungsauftrag.Status != FertigungsauftragStatus.Terminiert && Fertigungsauftrag.Status != FertigungsauftragStatus.Erstellt & Fertigungsauftrag.Status != FertigungsauftragStatus.Ausgesteuert)
                    {
                        Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Im Menü PPS-Einrichtung wurde die automatische Material- bzw. Baugruppenentnahme eingeschaltet.\r\n" +
                            "Somit kann keine manuelle Materialdisposition durchgeführt werden."), Sprachtools.Translate("Automatische Disposition"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }

                    if (Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Im Menü PPS-Einrichtung wurde die automatische Material- bzw. Baugruppenentnahme eingeschaltet.\r\n" +
                            "Somit kann keine manuelle Materialdisposition durchgeführt werden.") +
                             Sprachtools.Translate("Soll eine automatische Disposition durchgeführt werden?"), Sprachtools.Translate("Automatische Disposition"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        return false;

                    //UAs, die ihre UAs ebenfalls disponieren müssen
                    return AutoDisponierenMitUAs();
                }
                else
                {
                    try
                    {
                        // The cache is cleared before the dialog opens, because the user can
                        // change reservations inside it.
                        _isDisponiert = null;
                        Daten.Pps.VerweisManager.Instanz.ShowDispoControlFormular(Fertigungsauftrag);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("{0} Die Diposition wird abgebrochen!", ex.Message),
                            Sprachtools.Translate("Abbruch"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
            }
            else
            {
                //UAs, die ihre UAs ebenfalls disponieren müssen
                return AutoDisponierenMitUAs(false, this.IsDisponiert ?? false);
            }
            
        }

        /// <summary>
        /// Disponierung rückgängig machen
        /// </summary>
        /// <param name="MitUas">Soll die Disposition von den eventuellen untergeordneten Aufträgen auch gelöscht werden?</param>
        /// <param name="PreventStatiChange"></param>
        public bool DispositionLöschen(bool MitUas, bool Benutzerabfrage, bool PreventStatiChange = false)
        {
            // The status check and the confirmation run only in interactive mode; internal calls
            // go straight to the deletion.
            if (Benutzerabfrage)
            {
                if (Fertigungsauftrag.Status != FertigungsauftragStatus.Disponiert && Fertigungsauftrag.Status != FertigungsauftragStatus.Ausgesteuert)
                {
                    Daten.VerweisManager.SendMessage(Sprachtools.Translate("Der Auftrag muss den Status 'disponiert' oder 'ausgesteuert' besitzen damit die Disposition gelöscht werden kann!"));
                    return false;
                }

                // An order in status Ausgesteuert is cleared without a confirmation prompt.
                if (Fertigungsauftrag.Status != FertigungsauftragStatus.Ausgesteuert && Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Sämtliche Reservierungen von Materialien und Baugruppen werden aufgehoben. Möchten Sie fortfahren?"),
                    Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    return false;
            }

            _isDisponiert = null;
            DbConnection dbc = DbConnection.Current;
            try
            {
                dbc.BeginTransaction_OBSOLETE();

                // delete reservations

                // split to multiple queries, otherwise joins would be very large => very bad

                List<int> materialPosIds = new List<int>();
                // Collects the assignment IDs of all material and assembly positions; the same ID
                // may occur more than once, which does not affect the IN list.
                if (Fertigungsauftrag.Technologie != null)
                {
                    foreach (TechnologiePosition techPos in Fertigungsauftrag.Technologie.Positioncollection)
                    {
                        foreach (MaterialPosition pos in techPos.MaterialCollection)
                        {
                            materialPosIds.Add(pos.MatZuOrdnungID);
                        }

                        foreach (BaugruppenPosition pos in techPos.BaugruppenCollection)
                        {
                            materialPosIds.Add(pos.MatZuOrdnungID);
                        }
                    }
                }

                // Without any assignment ID the IN list would be empty and the SQL invalid, so
                // this whole block is skipped; production plans are still removed below.
                if (materialPosIds.Count > 0)
                {
                    // get all entnahmevorschlaege that are not already booked for checking if whole Vorschlag exists (Einlagerung & Ausbuchung)
                    string sqlEv = "SELECT ev.EntnahmevorschlagID FROM entnahmevorschlag ev" +
                                   " LEFT JOIN EntnahmeEinlagerungZuo eezuo ON ev.EntnahmevorschlagID = eezuo.EntnahmevorschlagID" +
                                   " WHERE MatPosID IN (" + materialPosIds[0].ToString();
                    for (int i = 1; i < materialPosIds.Count; i++) // skip first part of array because it was used to initialize sql string
                    {
                        sqlEv += "," + materialPosIds[i].ToString();
                    }

                    sqlEv += ") " +
                        "AND (eezuo.ZuoID IS NULL OR eezuo.EntnahmevorschlagID IS NULL) " +
                        "GROUP BY ev.EntnahmevorschlagID";

                    List<Entnahmevorschlag> ents = new List<Entnahmevorschlag>();

                    ZephirDataTable dt = new ZephirDataTable(dbc, sqlEv);
                    while (!dt.EOF)
                    {
                        ents.Add(new Entnahmevorschlag(dt.GetInt32("EntnahmevorschlagID")));
                        dt.Next();
                    }

                    // delete reservations of Entnahmevorschlaege not yet booked
                    foreach (Entnahmevorschlag entnahmevorschlag in ents)
                    {
                        // Only proposals that hold a reservation are deleted here, together with
                        // the reserved stock plan under their ReservID; the ID is read from the
                        // loaded object after its Delete call.
                        if (entnahmevorschlag.ReservID != 0)
                        {
                            entnahmevorschlag.Delete();
                            new Lagerplanung(entnahmevorschlag.ReservID, true).Delete(LagerplanungsTyp.Reserviert);
                        }
                    }

                    // remove all relations to lagerplanung from specific entnahmevorschlaege (trigger will handle the entnahmevorschlag deletion)
                    foreach (var ev in Lagerplanung.GetLagerPlanung(Fertigungsauftrag.ID, null))
                    {
                        ev.Delete(LagerplanungsTyp.Reserviert);
                    }
                }
                
                // remove all production reservations
                foreach (var ev in Lagerplanung.GetLagerPlanung(Fertigungsauftrag.ID, null))
                {
                    ev.Delete(LagerplanungsTyp.Produziert);
                }


                // The order drops back from disponiert unless the caller prevents it or the order
                // is already Ausgesteuert or Erstellt.
                if (!PreventStatiChange && Fertigungsauftrag.Status != FertigungsauftragStatus.Ausgesteuert && Fertigungsauftrag.Status != FertigungsauftragStatus.Erstellt)
                {
                    FAStatiChanger.Disponiert2ErstelltTerminiert(Fertigungsauftrag);
                }

                // For each position and storage place, sums the withdrawals already carried out,
                // negated and rounded to 4 decimals. E.g. withdrawals of 5 and 2 give -7; groups
                // whose sum is 0 are left out.
                ZephirDataTable dt2 =
                    new ZephirDataTable(dbc,
                        "SELECT PositionID,AuftragID,LagerplatzID,ROUND(-SUM(fpMenge),4) AS fpMenge,fpMengeWE FROM entnahmeeinlagerungzuo WHERE AuftragID = " + Fertigungsauftrag.ID.ToString() + " AND bDurchgefuehrt IN (1,3) AND bEntnahme=1 GROUP BY PositionID,LagerplatzID HAVING fpMenge<>0");
                while (!dt2.EOF)
                {
                    // Writes the counter-booking as carried out (3), so a second deletion run sees
                    // a total of 0 for that group and does not book it again.
                    dbc.InsertValues("entnahmeeinlagerungzuo", new Parameter("PositionID", dt2.GetInt32("PositionID")),
                        new Parameter("AuftragID", dt2.GetInt32("AuftragID")), new Parameter("LagerplatzID", dt2.GetInt32("LagerplatzID")),
                        new Parameter("fpMenge", dt2.GetDecimal("fpMenge")), new Parameter("fpMengeWE", dt2.GetInt32("fpMengeWE")),
                        new Parameter("aBearbeiter", User.Current.VollName), new Parameter("bDurchgefuehrt", 3), new Parameter("bEntnahme", 1),
                        new Parameter("dateEintrag", dbc.GetDateTime(false)));
                    dt2.Next();
                }

                dbc.Commit_OBSOLETE();

            }
            catch (Exception ex)
            {
                // The transaction is rolled back and the error is only shown; the method still
                // continues with the subordinate orders and returns true.
                dbc.Rollback_OBSOLETE();

                Daten.VerweisManager.SendMessage(Sprachtools.Translate("Es ist ein Fehler beim Löschen der Disposition des Auftrages {0} aufgetreten! {1}", this.Fertigungsauftrag.ToString(), ex.Message));
            }

            if (MitUas) //Rekursiv alle IDs mit Status disp. suchen und Disposition löschen
            {
                // Recurses into all subordinate orders except those in status Eingesteuert,
                // passing the same flags, so in interactive mode each of them asks again.
                foreach (var fa in Fertigungsauftrag.UnterAufträge)
                {
                    if (fa.Status != FertigungsauftragStatus.Eingesteuert)
                        fa.DispositionManager.DispositionLöschen(MitUas, Benutzerabfrage, PreventStatiChange);
                }

                Fertigungsauftrag.ResetUnteraufträge();
            }

            return true;
        }

        /// <summary>
        /// Überprüft ob der gegebene Auftrag des öfteren disponiert wurde.
        /// </summary>
        /// <param name="FaID">ID des zu überprüfenden Auftrages</param>
        /// <returns>True bedeutet vorhandenn, false nicht vorhanden</returns>
        public static bool IsDiponiert(int FaID)
        {
            // Unlike IsDisponiert, this counts every proposal of the order, with or without
            // reservation, and uses neither the cache nor any instance state.
            string strSQL = "";
            strSQL += "SELECT COUNT(ev.entnahmevorschlagID) ";
            strSQL += "FROM fertigungsauftrag feau, fertigungsauftragsposition fap, entnahmevorschlag ev ";
            strSQL += "WHERE feau.auftragID = " + FaID.ToString() + " ";
            strSQL += "AND feau.auftragID = fap.auftragID ";
            strSQL += "AND fap.PositionID = ev.fapID ";

            // The count returned as text is converted to an int; one proposal on any position is
            // enough for true.
            if (Convert.ToInt32(DbConnection.Current.gettext(strSQL, null)) > 0)
                return true; //Falls der gegebene Auftrag mindestens eine FAP mit Entnahmevorschlägen hat,
            else
                return false; //wird True zurückgegeben. Ansonsten wird False zurückgegeben.
        }

        /// <summary>
        /// Aktualisiert die Disposition einer Position
        /// </summary>
        /// <param name="techPos">Das Technologie Positions Object</param>
        /// <param name="faID">Zu dem Auftrag</param>
        /// <param name="benötigtBis">Bedarfsdatum</param>
        public static void UpdateDisposition(TechnologiePosition techPos, int faID, DateTime benötigtBis)
        {
            // Collects the assignment IDs of both material and assembly positions of the
            // technology position.
            var lPs = techPos.MaterialCollection.Cast<MatZuordnungBase>().Concat(techPos.BaugruppenCollection.Cast<MatZuordnungBase>()).Select(s => s.MatZuOrdnungID).ToList();

            // Without IDs the IN list would be empty, so no statement is sent.
            if(lPs.Count > 0)
            {
                // Sets the need date on every stock plan of the order for these assignments, e.g.
                // IDs 12 and 15 give "matposid IN (12, 15)", whatever their plan type.
                string sqlUpdate = " UPDATE lagerplanung " +
                                   " SET dateTermin = '" + DbTools.DateTimeToDBValue(benötigtBis) + "' " +
                                   " WHERE fertigungsauftragid = " + faID.ToString() +
                                   " AND matposid IN (" + String.Join(", ", lPs) + ")";

                DbConnection.Current.nonquery(sqlUpdate);
            }
        }

    }
}
