/*
 * Closes a production order from its shop-floor data, creates and stores pre-calculations for the
 * order and its sub-orders, loads scrap-reason texts, checks a work-step dialog before it closes,
 * and provides static SQL helpers for orders. AutoAbschliessen makes sure a pre-calculation exists
 * and enters edit mode. Inside one transaction it closes sub-orders, reconciles every position
 * against target quantities computed backwards from the last position, and aborts with a rollback
 * if any reconciliation reports open conditions. Otherwise it copies the last position's
 * quantities onto the main position, stores the product and marks the order closed. VorKalkulieren
 * saves a calculation in its own transaction and afterwards calls UnteraufträgeKalkulieren, which
 * recurses through deeper sub-orders and collects messages into one shared StringBuilder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten;
using Daten.Basis.Formulare;
using WaWi.Artikel.Artikelstamm;
using PPS.Fertigungsaufträge.Enum;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using PPS.Planung;
using PPS.Planung.Technologien;
using PPS.Einrichtung;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.ZephirEinrichtung;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;
using Kalkulation = PPS.Planung.Technologien.Kalkulation;
using VerweisManager = Daten.VerweisManager;

namespace PPS.Fertigungsaufträge
{
    public partial class Fertigungsauftrag : ILockableDatensatz, ICustomizedRecord
    {
        #region Enden

        #region Public

        /// <summary>
        /// Beendet den Auftrag automatisch.
        /// </summary>
        /// <param name="Archivieren">Der Auftrag wird nach dem Abschliessen Archiviert</param>
        /// <param name="SelbstAbschließen">Der Auftrag bleibt im editmodus</param>
        public bool AutoAbschliessen(bool Archivieren, bool SelbstAbschließen)
        {
            // The same connection object is used for begin, commit and rollback.
            // mTransaktionGestartet lets the catch block roll back only when BeginTransaction has
            // actually run, so failures before the transaction start skip the rollback.
            DbConnection DBConn = DbConnection.Current;
            bool mTransaktionGestartet = false;

            try
            {
                FertigungsauftragPosition vHauptPos = HauptPosition;
                FertigungsauftragPosition vLetztePos = LetztePosition;

                // Both the main position and the last position are required. The exception goes to
                // the catch below, which reports it and returns false.
                if (vHauptPos == null || vLetztePos == null)
                    throw new Exception(Sprachtools.Translate("Erste oder letzte Fertigungsauftragposition sind fehlerhaft."));

                //falls keine Vorkalk vorhanden war (durch falsches Einsteuern o.ä.)
                if (Vorkalkulation == null)
                {
                    // The substitute pre-calculation is created before the transaction starts, so
                    // a later rollback does not remove it. A null message builder is passed, so
                    // CreateKalkulation's messages are not collected here.
                    Kalkulation.Kalkulation mKalk = Daten.Pps.VerweisManager.Instanz.CreateKalkulation(this, MengeGesamt, Technologie, AusschussNachProduktionsmenge, null);
                    if (mKalk != null)
                    {
                        // The calculation is linked to the technology and to this order only when
                        // it has a valid ID.
                        if (DatensatzToolkit.IsValidID(mKalk.ID))
                        {
                            Technologie.AktKalkulation = mKalk;
                            VorkalkulationID = mKalk.ID;
                            Kalkulation.Kalkulation.SetAktuelleKalkulation(mKalk.ID, Technologie.ID);
                        }
                    }
                }

                // Edit mode is entered before the transaction. The finally block leaves it again
                // unless SelbstAbschließen is set, and this holds for every return path.
                QueryEditmode();
                DBConn.BeginTransaction_OBSOLETE();
                mTransaktionGestartet = true;

                //Alle Unteraufträge AUTOMATISCH vorher abschliessen!
                //(obwohl diese nur andächlich sind und zur Laufzeit neu berechnet werden könnten)
                if (UnterAufträge.Count > 0)
                {
                    // Only sub-orders in status Eingesteuert are closed. Sub-orders in any other
                    // status are left as they are, and their closing is part of the transaction
                    // that is rolled back on failure.
                    foreach (Fertigungsauftrag FA in UnterAufträge)
                    {
                        if (FA.Status == FertigungsauftragStatus.Eingesteuert)
                        {
                            FA.Abschliessen(true);
                        }
                    }
                }

                // Collects the messages that the IstSollAbgleich calls add; the entries are cast
                // to string when reported below. A non-empty list means the reconciliation is
                // blocked and the whole transaction is rolled back.
                ArrayList AusgleichsMenge = new ArrayList();
                try
                {
                    // The static caching flag is switched on only for the matrix and
                    // reconciliation work. The finally block switches it off again, even when an
                    // exception occurs.
                    WaWi.Artikel.Artikelstamm.Variante.CacheDataFromDB = true;
                    // The matrix computes target quantities backwards from the last position's
                    // actual good quantity without saving them. mHT maps each position ID to a
                    // WertEinheit, and the loops below read it through a cast.
                    PPSUtils.FertigungsauftragsMatrix mFAMatrix = new PPSUtils.FertigungsauftragsMatrix(this);
                    //Alle direkten Positionen zur Hauptposition abgleichen
                    Hashtable mHT = mFAMatrix.BerechneSollMengenRückwärtsOhneSpeichern(LetztePosition.IstGutmenge, true, AusschussNachProduktionsmenge);
                    //direkte Unterpositionen abgleichen
                    foreach (FertigungsauftragPosition mFap in GetDirekteAGPositionen())
                    {
                        // The correction passed is the target minus the already reported good
                        // quantity, clamped at zero in the position's target unit. For example, a
                        // target of 100 with 80 good gives 20, and a target of 70 with 80 good
                        // gives 0.
                        mFap.BDEIstSollAbgleich(false, (((WertEinheit)mHT[mFap.ID]).Wert - mFap.IstGutmenge.Wert < 0 ? new WertEinheit(0, mFap.SollGesamtmenge.AktEinheit) : ((WertEinheit)mHT[mFap.ID] - mFap.IstGutmenge)));
                    }

                    // Walks the main position's sub-positions from last to first but skips the
                    // last index, because its good quantity is the base of the matrix. With 4
                    // sub-positions, indexes 2, 1 and 0 are processed.
                    for (int i = HauptPosition.UnterPositionen.Count - 1; i > -1; i--)
                    {
                        if (i != HauptPosition.UnterPositionen.Count - 1)
                        {
                            FertigungsauftragPosition mFAP = HauptPosition.UnterPositionen[i];
                            // The same clamped difference as above is computed here from mHT.
                            // AusgleichsMenge is passed so that the call can add messages about
                            // conditions that are not yet met.
                            mFAP.IstSollAbgleich(true,
                                                AusgleichsMenge,
                                                (((WertEinheit)mHT[mFAP.ID]).Wert - mFAP.IstGutmenge.Wert < 0 ? new WertEinheit(0, mFAP.SollGesamtmenge.AktEinheit) : ((WertEinheit)mHT[mFAP.ID] - mFAP.IstGutmenge)),
                                                false,
                                                false,
                                                true, true, false);

                            // The status test reads the parent position after its own
                            // reconciliation, so children are skipped if that call closed it. Only
                            // material and technology children are reconciled. They receive the
                            // parent's difference rather than their own, and automatic withdrawal
                            // follows the AutomatischAuslagernBeiBDE setting.
                            foreach (FertigungsauftragPosition mFAP_BDE in mFAP.GetPositionen())
                            {
                                if (mFAP.Status != Fertigungsaufträge.Enum.FapStatus.Abgeschlossen)
                                {
                                    if (mFAP_BDE.Typ == FapTyp.Material || mFAP_BDE.Typ == FapTyp.Technologie)
                                        mFAP_BDE.IstSollAbgleich(false,
                                            AusgleichsMenge,
                                            (((WertEinheit)mHT[mFAP.ID]).Wert - mFAP.IstGutmenge.Wert < 0 ? new WertEinheit(0, mFAP.SollGesamtmenge.AktEinheit) : ((WertEinheit)mHT[mFAP.ID] - mFAP.IstGutmenge)),
                                            PPSEinrichtung.GetEinrichtung().AutomatischAuslagernBeiBDE,
                                            true,
                                            false,
                                            true,
                                            false
                                            );
                                }
                            }
                        }
                    }

                    //Ausschuss der letzten Position auch bei den Vorpositionen abziehen...
                    for (int i = HauptPosition.UnterPositionen.Count - 1; i > 0; i--)
                    {
                        // Runs from the last sub-position down to index 1; index 0 has no earlier
                        // positions to correct. Each position with scrap pushes scaled scrap onto
                        // all positions before it. A later iteration with scrap overwrites those
                        // values again, so an earlier position ends up with the value from the
                        // nearest later scrap position.
                        FertigungsauftragPosition mAFAP = HauptPosition.UnterPositionen[i];
                        //Bearbeitung mit Ausschuss?
                        if (mAFAP.IstAusschuss.Wert > 0)
                        {
                            for (int n = i - 1; n >= 0; n--)
                            {
                                FertigungsauftragPosition mFAP = HauptPosition.UnterPositionen[n];

                                // Scales the scrap by the ratio of the two target quantities and
                                // rounds it up to a whole number. For example, a target of 200
                                // here, 100 at the scrap position and 3 scrap gives 6.
                                WertEinheit mAusschussMenge = mFAP.SollGesamtmenge.Wert / mAFAP.SollGesamtmenge.Wert * mAFAP.IstAusschuss;
                                mAusschussMenge.Wert = Math.Ceiling(mAusschussMenge.Wert);

                                // Adding (target + scrap − current) sets IstMenge to target +
                                // scrap in IstMenge's unit. With a target of 190 and scrap of 6,
                                // IstMenge becomes 196 whatever its previous value was.
                                mFAP.IstMenge += new WertEinheit(
                                    ((WertEinheit)mHT[mFAP.ID]).Wert + mAusschussMenge.Wert - mFAP.IstMenge.Wert, mFAP.IstMenge.AktEinheit);

                                //Objekt wurde evtl. durch Methoden geändert
                                mFAP.SetModified();
                            }
                        }
                    }
                }
                finally
                {
                    WaWi.Artikel.Artikelstamm.Variante.CacheDataFromDB = false;
                }

                //Prüfung Ende

                if (AusgleichsMenge.Count > 0)
                {
                    // Sends a header, then each collected condition, with line breaks between
                    // them. The rollback also undoes the sub-order closings and reconciliations
                    // above, and the finally block still disposes the progress bar and leaves edit
                    // mode.
                    ProtokollCache.BeginCache(false);
                    VerweisManager.SendMessage(Sprachtools.Translate("{0}: Es sind einige Bedingungen noch nicht erfüllt um alle Positionen abzugleichen:", VolleNummer));
                    VerweisManager.SendMessage(Sprachtools.Translate("\n"));
                    foreach (object o in AusgleichsMenge)
                    {
                        VerweisManager.SendMessage((string)o);
                        VerweisManager.SendMessage(Sprachtools.Translate("\n"));
                    }
                    DBConn.Rollback_OBSOLETE();
                    return false;
                }

                #region Hauptposition zum Fertigungsauftrag abgleichen...

                // The main position takes actual quantity, extra quantity, scrap and rework from
                // the last position. Each value is converted to the main position's target unit.
                vHauptPos.IstMenge = vLetztePos.IstMenge;
                vHauptPos.IstMenge.ConvertTo(vHauptPos.SollGesamtmenge.AktEinheit);
                vHauptPos.IstMehrmenge = vLetztePos.IstMehrmenge;
                vHauptPos.IstMehrmenge.ConvertTo(vHauptPos.SollGesamtmenge.AktEinheit);
                vHauptPos.IstAusschuss = vLetztePos.IstAusschuss;
                vHauptPos.IstAusschuss.ConvertTo(vHauptPos.SollGesamtmenge.AktEinheit);
                vHauptPos.Nacharbeit = vLetztePos.Nacharbeit;
                vHauptPos.Nacharbeit.ConvertTo(vHauptPos.SollGesamtmenge.AktEinheit);

                // The correction runs after all four values have been copied and converted. The
                // position is then flagged modified so that Save below writes it.
                vHauptPos.KorrigiereIstUndMehrMenge();
                vHauptPos.SetModified();

                #endregion

                #region Artikel einlagern

                // Only the part not yet stored is stored. For example, 100 actual plus 5 extra
                // with 60 already stored gives 45.
                WertEinheit mEinlagerMenge = vHauptPos.IstMenge + vHauptPos.IstMehrmenge - vHauptPos.Eingelagert;

                // Storing requires one of the two automatic-storage settings, stock management on
                // the base article, and a positive quantity. Otherwise nothing is stored and the
                // order is still closed.
                if ((PPSEinrichtung.GetEinrichtung().AutomatischEinlagernBDE ||
                    PPSEinrichtung.GetEinrichtung().AutomatischEinlagern) && this.Technologie.BasisArtikel.Bestandführung &&
                    mEinlagerMenge.Wert > 0)

                {
                    try
                    {
                        // When serial, batch or drawing numbers are managed for stock and sale,
                        // the user assigns numbers in a dialog seeded with the quantity. Each
                        // returned entry is stored separately, with first true only for the first
                        // one, and a null result stores nothing. Otherwise the whole quantity goes
                        // to the position's storage location.
                        if (Technologie.BasisArtikel.SerienNrVerw == SerienNrVerw.LagerPlusVerkauf ||
                            Technologie.BasisArtikel.ChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf ||
                            Technologie.BasisArtikel.ZeichnungsNrVerw == ZeichnungsNrVerw.LagerPlusVerkauf)
                        {
                            vHauptPos.EinlagerVorschlag = mEinlagerMenge;
                            var lstNVM = Daten.Pps.VerweisManager.Instanz.ShowNummernvergabeDialog(vHauptPos);
                            if (lstNVM != null)
                            {
                                bool first = true;
                                foreach (var nvm in lstNVM)
                                {
                                    WertEinheit mEMenge = new WertEinheit(nvm.Menge, vHauptPos.SollGesamtmenge.AktEinheit);
                                    vHauptPos.ProduktEinlagern(mEMenge, nvm.Serial, nvm.Charge, nvm.Zeichnungsnummer, nvm.Version, first, nvm.MHD);
                                    first = false;
                                }
                            }
                        }
                        else
                            vHauptPos.Einlagern(mEinlagerMenge, vHauptPos.Lagerplatz);
                    }
                    catch { throw; }
                    vHauptPos.SetModified();
                }
                #endregion

                // The progress bar is disposed in the finally block on every path.
                VerweisManager.Instanz.StartProgressbar_OBSOLETE(null, Sprachtools.Translate("{0} wird abgeschlossen...", VolleNummer));
                //Nur zur Historie...
                this.FertiggestelltAm = new ZephirDate(DBConn.GetDateTime());

                // The status change and optional archiving happen before the single Save, so all
                // of them are committed together with the position changes.
                FAStatiChanger.Eingesteuert2Abgeschlossen(this);
                if (Archivieren)
                    this.Archivieren();

                SetModified();
                Save();
                DBConn.Commit_OBSOLETE();

                return true;
            }
            catch (Exception Ex)
            {
                // Failures before the transaction started skip the rollback. Every exception is
                // reported through SendException and results in false instead of being rethrown.
                if (mTransaktionGestartet)
                    DBConn.Rollback_OBSOLETE();
                VerweisManager.SendException(Ex);
                return false;
            }
            finally
            {
                VerweisManager.Instanz.DisposeProgressbar_OBSOLETE();
                // Keeping edit mode lets a caller that passes SelbstAbschließen continue working
                // on the record.
                if (!SelbstAbschließen)
                    LeaveEditmode();
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Ruft die Methode CreateKalkulation für die Unteraufträge auf
        /// </summary>
        public void UnteraufträgeKalkulieren(StringBuilder Meldungen)
        {
            // Without a builder from the caller, messages go into a local one and are not visible
            // outside.
            if (Meldungen == null)
                Meldungen = new StringBuilder();

            if (this != null)
                foreach (Fertigungsauftrag UAuftrag in UnterAufträge)
                {
                    StringBuilder mOutMessage = new StringBuilder();
                    // Each sub-order's block of messages starts with its full number. The warning
                    // below tests this order's TechnologieGeändertWarnung, while the
                    // pre-calculation it checks belongs to the sub-order.
                    Meldungen.Append(UAuftrag.VolleNummer + ":\r\n");

                    if (UAuftrag.Vorkalkulation != null)
                    {
                        if (TechnologieGeändertWarnung)
                            Meldungen.Append(Sprachtools.Translate("Die Technologie dieses Fertigungsauftrages wurde geändert. Es wurde eine neue Vorkalkulation angelegt.\r\n"));

                    }

                    Kalkulation.KalkMengenStaffel mSelectStaffel = null;
                    // Looks for a quantity tier of this order's pre-calculation whose MengeAb
                    // equals this order's total quantity, compared with ==. The tier found only
                    // decides whether the "no tier" message is added.
                    if (Vorkalkulation != null)
                    {
                        if (Vorkalkulation.Status)
                        {
                            foreach (Kalkulation.KalkMengenStaffel KS in Vorkalkulation.KalkulationCollection)
                            {
                                if (KS.MengeAb == MengeGesamt)
                                {
                                    mSelectStaffel = KS;
                                    break;
                                }
                            }
                            if (mSelectStaffel == null)
                                Meldungen.Append(Sprachtools.Translate("Die Vorkalkulation enthält keine Staffel der Größe {0}. Es wurde eine neue Vorkalkulation angelegt.\r\n",
                                    MengeGesamt.ToString()));
                        }
                    }

                    // The sub-order is calculated with its own quantity, technology and scrap
                    // flag. If no calculation is returned, a failure note is added and the loop
                    // moves on to the next sub-order without recursing.
                    Kalkulation.Kalkulation mKalk = Daten.Pps.VerweisManager.Instanz.CreateKalkulation(UAuftrag, UAuftrag.MengeGesamt, UAuftrag.Technologie, UAuftrag.AusschussNachProduktionsmenge, mOutMessage);

                    if (mKalk == null)
                    {
                        Meldungen.Append(Sprachtools.Translate("Der Fertigungsauftrag konnte nicht vorkalkuliert.") + "\r\n\r\n");
                        continue;
                    }
                    else
                    {
                        Meldungen.Append(mOutMessage);
                        #region Vorkalkulation speichern

                        // Each sub-order is saved in its own transaction. A failure rolls back
                        // only that sub-order, appends the exception text and lets the loop
                        // continue.
                        try
                        {
                            if (mKalk != null)
                            {
                                if (DatensatzToolkit.IsValidID(mKalk.ID))
                                {
                                    // The steps run in this order: check the positions, mark older
                                    // calculations of the technology as not current, activate and
                                    // date the new one, save it, link it to the technology and the
                                    // order, clear the warning flag, then commit. A calculation
                                    // without a valid ID is skipped without a success note.
                                    DbConnection.Current.BeginTransaction_OBSOLETE();
                                    mKalk.CheckPositionZumKalkulieren();

                                    //alte Vorkalkulationen auf nicht Aktuell setzen
                                    Kalkulation.Kalkulation.SetKalksNotActual(UAuftrag.Technologie);
                                    mKalk.Status = true;
                                    mKalk.SaveDateLastKalk();

                                    mKalk.Save();
                                    mKalk.LeaveEditmode();

                                    //im Vorkalk selbst auch aktuelle Kalk setzen
                                    UAuftrag.Technologie.AktKalkulation = mKalk;

                                    UAuftrag.VorkalkulationID = mKalk.ID;
                                    Kalkulation.Kalkulation.SetAktuelleKalkulation(mKalk.ID, UAuftrag.Technologie.ID);

                                    UAuftrag.SetModified();
                                    UAuftrag.TechnologieGeändertWarnung = false;
                                    UAuftrag.Save();
                                    DbConnection.Current.Commit_OBSOLETE();
                                    Meldungen.Append(Sprachtools.Translate("Der Fertigungsauftrag wurde vorkalkuliert.") + "\r\n\r\n");
                                }
                            }
                        }
                        catch (Exception Ex)
                        {
                            DbConnection.Current.Rollback_OBSOLETE();
                            Meldungen.Append(Sprachtools.Translate("Beim Speichern der Vorkalkulation ist ein Fehler aufgetreten:") + "\r\n" + Ex.Message);
                        }
                        #endregion

                        // Recursion into deeper sub-orders runs even when saving this sub-order's
                        // calculation failed. All levels append to the same Meldungen.
                        if (UAuftrag.UnterAufträge.Count > 0)
                        {
                            UAuftrag.UnteraufträgeKalkulieren(Meldungen);
                        }
                    }
                }
        }

        /// <summary>
        /// Erstellt eine Kalkulation des Aufträges speichert diese.
        /// Es wird versucht ein Kalkulationsobjekt zu finden. Ist dieses nicht verfügbar wird eine neue Kalkulation erzeugt.
        /// </summary>
        /// <param name="MengeGesamt">Menge</param>
        public bool VorKalkulieren(WertEinheit MengeGesamt)
        {
            // The quantity passed in is used instead of the order's own MengeGesamt.
            StringBuilder mOutMessage = new StringBuilder();

            Kalkulation.Kalkulation mKalk = Daten.Pps.VerweisManager.Instanz.CreateKalkulation(this, MengeGesamt, Technologie, AusschussNachProduktionsmenge, mOutMessage);

            // Messages together with a calculation lead to an OK/Cancel warning, and cancelling
            // returns false. Without a calculation an error dialog is shown. Both early returns
            // happen before the try, so sub-orders are not calculated on these paths.
            if (mOutMessage.Length > 0 || mKalk == null)
            {
                if (mKalk != null)
                {
                    if (VerweisManager.SendMessage(mOutMessage.ToString(), Sprachtools.Translate("Kalkulation - Warnung"),
                        null, MessageOptions.OkCancel, null, MessageOutput.Dialog) != MessageOption.Ok)
                    {
                        return false;
                    }
                }
                else
                {
                    VerweisManager.SendMessage(mOutMessage.ToString(), Sprachtools.Translate("Fehler beim Kalkulieren aufgetreten! Kalkulation abgebrochen."),
                        null, null, null, MessageOutput.Dialog);
                    return false;
                }
            }

            // The finally block below calculates the sub-orders after success, after the
            // invalid-ID return and after a caught exception.
            try
            {
                if (mKalk != null)
                {
                    if (DatensatzToolkit.IsValidID(mKalk.ID))
                    {
                        // Uses the same save sequence as for sub-orders, for this order inside one
                        // transaction.
                        DbConnection.Current.BeginTransaction_OBSOLETE();
                        mKalk.CheckPositionZumKalkulieren();
                        #region alte Vorkalkulationen auf nicht Aktuell setzen
                        //alte Vorkalkulationen auf nicht Aktuell setzen
                        Kalkulation.Kalkulation.SetKalksNotActual(Technologie);
                        #endregion
                        mKalk.Status = true;
                        mKalk.SaveDateLastKalk();

                        mKalk.Save();
                        mKalk.LeaveEditmode();

                        //im Vorkalk selbst auch aktuelle Kalk setzen
                        Technologie.AktKalkulation = mKalk;

                        this.VorkalkulationID = mKalk.ID;
                        Kalkulation.Kalkulation.SetAktuelleKalkulation(mKalk.ID, Technologie.ID);

                        SetModified();
                        TechnologieGeändertWarnung = false;
                        Save();
                        DbConnection.Current.Commit_OBSOLETE();

                        return true;
                    }
                }
                // Reached when the calculation has no valid ID; nothing is saved and no message is
                // shown.
                return false;
            }
            catch (Exception Ex)
            {
                // After the rollback, the message suffix depends on the status: Ausgesteuert
                // suggests a manual pre-calculation, Abgeschlossen gets only the plain error, and
                // every other status also reports that Einsteuern was aborted.
                DbConnection.Current.Rollback_OBSOLETE();
                if (Status == FertigungsauftragStatus.Ausgesteuert)
                    VerweisManager.SendMessage(Ex.Message,Sprachtools.Translate("Fehler beim Kalkulieren aufgetreten!\r\nVersuchen Sie eine manuelle Vorkalkulation."));
                else
                    if (Status == FertigungsauftragStatus.Abgeschlossen)
                    VerweisManager.SendMessage(Ex.Message, Sprachtools.Translate("Fehler beim Kalkulieren aufgetreten!"));
                else
                        VerweisManager.SendMessage(Ex.Message, Sprachtools.Translate("Fehler beim Kalkulieren aufgetreten! Einsteuern abgebrochen.\r\nVersuchen Sie eine manuelle Vorkalkulation."));

                return false;
            }
            finally
            {
                // Sub-order messages are collected and shown in one dialog, only if any text was
                // produced.
                if(UnterAufträge.Count > 0)
                {
                    StringBuilder mUnterAufträgeMessage = new StringBuilder();
                    UnteraufträgeKalkulieren(mUnterAufträgeMessage);
                    
                    if (mUnterAufträgeMessage.Length > 0)
                        VerweisManager.SendMessage(mUnterAufträgeMessage.ToString(), Sprachtools.Translate("Kalkulation von Unteraufträgen"),
                            null, null, null, MessageOutput.Dialog);


                }
            }
        }

        #region Ausschussgrund verschieben direkt in 
        /// <summary>
        /// Holt AGcode und AGSprachVarBez aus Ihrem Backend und speichert int in einem string Array
        /// </summary>
        public string[] AuschussgrundDatenLaden(int AusschussgrundID)
        {
            // The two placeholder texts are returned unchanged when the code row or the language
            // text is not found, or when an ApplicationException occurs. Any other exception type
            // propagates to the caller.
            string[] s = new string[2];
            //AG Code und Bez holen
            s[0] = "AGcode";
            s[1] = "AGSprachVarBez";
            try
            {
                //AGcode
                IList il = dbConn.getSingleRow("SELECT aCode,TexteID FROM ausschussgrund WHERE AusschussgrundID=" + AusschussgrundID.ToString());
                if (il[0] != null)
                {
                    s[0] = il[0].ToString();
                    int SprachID = Mandant.Current.SprachID;
                    //AGSprachVarbez
                    il = dbConn.getSingleRow("SELECT aText FROM sprachtext WHERE TexteID=" + Convert.ToInt32(il[1]).ToString() + " AND SprachID=" + SprachID.ToString());
                    if (il != null && il[0] != null)
                        s[1] = RichTextConverter.ConvertToTextIfNot(il[0].ToString());
                }

                return s;
            }
            catch (System.ApplicationException e)
            {
                VerweisManager.SendException(e);
                return s;
            }
        }
        #endregion
        #endregion

        #region Technologie ändern

        /// <summary>
        /// Handles the closing of the work-step dialog. The tuple is extracted from sender, and a
        /// null result lets the dialog close without checks.
        /// </summary>
        private void tpd_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var lvpt = Daten.Pps.VerweisManager.Instanz.ExtraktTechArbeitsgangAddDlg(sender);

            if (lvpt == null)
                return;

            // TechnologieGeändertWarnung nur dann auf false setzen, wenn zuvor bereits auf true gesetzt wurde, oder die Position bereits in der Kalk vorhanden war
            TechnologieGeändertWarnung = vorkalkulation == null ? false : (TechnologieGeändertWarnung || lvpt.Value.Item1);

            // Exactly one of own and external production must be chosen. Both or neither shows a
            // message and cancels the closing.
            if ((lvpt.Value.Item2.CanEigenleistung && lvpt.Value.Item2.CanFremdleistung)
                ||
                (!lvpt.Value.Item2.CanEigenleistung && !lvpt.Value.Item2.CanFremdleistung))
            {
                VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Bitte zwischen 'Eigenfertigung' und 'Fremdfertigung' wählen!"),
                    Sprachtools.S_Achtung,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
                e.Cancel = true;
                return;
            }

            // External production ends the check here, so the assembly checks below apply only to
            // own production.
            if (lvpt.Value.Item2.CanFremdleistung)
                //Wenn Fremdleistung === true, sind alle Felder grau und nicht mehr auswahlbar, deswehalb hier keine weitere Prüfung nötig
                return;

            // Each assembly position needs exactly one of own production and stock withdrawal. The
            // loop does not stop at the first error, so every invalid assembly gets its own
            // message and the closing is cancelled.
            foreach (BaugruppenPosition bgp in lvpt.Value.Item2.BaugruppenCollection)
            {
                if ((bgp.CanEinkauf && bgp.CanEigenleistung)
                    ||
                    (!bgp.CanEinkauf && !bgp.CanEigenleistung))
                {
                    VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Bei der Baugruppe '{0}' zwischen 'Eigenfertigung' und 'Auch Lagerentnahme' wählen!", bgp.Bezeichnung),
                    Sprachtools.S_Achtung,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);

                    e.Cancel = true;
                }
            }
        }
        #endregion
        #endregion

        #region Statische Methoden
#pragma warning disable CA1416
        internal static void AngeboteInAufträgeÜberführen(IEnumerable<Fertigungsauftrag> FaList)
        {
            // Sets bfertigungsauftragtyp to 1 for every order whose order ID is in the list. For
            // orders 5 and 7 the condition reads IN (0, 5,7).
            string sql =
                @"UPDATE fertigungsauftrag 
SET bfertigungsauftragtyp = 1 
WHERE auftragid IN (0, " + string.Join(",", FaList.Select(fa => fa.auftragID)) + @")";
            DbConnection.Current.nonquery(sql);
        }

        public static void AufträgeArchivieren(ZephirDate zd, DbConnection DBConn)
        {
            // Sets the archive flag on every order whose completion date is strictly earlier than
            // zd, using the given connection.
            DBConn.UpdateValues("Fertigungsauftrag", "dateFertiggestellt<" + DbTools.ValueToDBValue(zd),
                new Parameter("bArchiv", DbTools.ValueToDBValue(true)));
        }

        /// <summary>
        /// Gibt eine Fertigungsauftrag zurück, bei dem alle übergebenen Werte gesetzt wurden.
        /// Wird für eine BaugruppenPosition ein Fertigungsauftrag angelegt, wird dieser wird dieser als neue Technologie
        /// an die Stelle des bestützenden FertigungsauftragsPosition gesetzt. Danach wird die neu erstelle Technologie kalkuliert.
        /// </summary>
        /// <param name="ParentAuftragID">AuftragsID des Fertigungsauftrags in dem sich der neu angelegte FA befindet</param>
        /// <param name="Fap">Bestützende FertigungsauftragsPosition</param>
        /// <param name="Sollmenge">Sollmenge des neu anzulegenden Fertigungsauftrag</param>
        /// <param name="BgPos">BaugruppenPosition für die der FA angelegt werden soll</param>
        /// <param name="BAusschussNachProduktionsmenge">Ausschussmenge des FA in Prozent anhand der Herstellmenge</param>
        /// <param name="Typ">Typ des Auftrags: -1 Wird der Typ des Ausgangsauftrages übernommen; 1 Angebot; 2 Auftrag</param>
        /// <returns>Objekt Fertigungsauftrag</returns>
        public static Fertigungsauftrag CreateUnterauftrag(int ParentAuftragID,
                                                           FertigungsauftragPosition Fap,
                                                           decimal Sollmenge,
                                                           BaugruppenPosition BgPos,
                                                           bool BAusschussNachProduktionsmenge,
                                                           int Typ)
        {
            //Wenn kein Mutterauftrag zurückgegeben wird Unterbrechen...
            if (!DatensatzToolkit.IsValidID(ParentAuftragID) || Fap == null || BgPos == null)
                return null;

            int mTechnologieID = 0;
            // Looks up the template technology by the assembly's technology number, limited to
            // rows with KopieNummer 0. Without such a row the method returns null.
            string sql = "SELECT TechnologieID FROM technologie t where KopieNummer=0 AND atechnologienummer=" + DbTools.ValueToDBValue(BgPos.Technologie.Nummer);

            using (IDataReaderEx rdr = DbConnection.Current.getResultReaderEx(sql))
            {
                if (rdr.Read())
                {
                    mTechnologieID = rdr.GetNullsafeInt("TechnologieID");
                }
                else
                {
                    return null;
                }
            }

            #region Welche Art von Auftrag ist der übergeordnete Auftrag?
            //Den Typ des Ausgangsauftrages ermitteln
            if (Typ == -1)
            {
                // With Typ -1 the parent order's type is read. If the parent row is missing, the
                // type defaults to the ID of Auftrag.
                sql = "SELECT bFertigungsauftragTyp FROM fertigungsauftrag WHERE auftragid =" + ParentAuftragID.ToString();
                using (IDataReaderEx rdr = DbConnection.Current.getResultReaderEx(sql))
                {
                    if (rdr.Read())
                    {
                        Typ = rdr.GetInt32("bFertigungsauftragTyp");
                    }
                    else
                    {
                        Typ = FertigungsauftragTyp.Auftrag.ID;
                    }
                }
            }
            #endregion

            Technologie mTechnologie = null;
            DialogResult mDlgResult = DialogResult.OK;
            using (PPS.Planung.Technologien.Kalkulation.ITechnologieChoozerDialog mDlg = Daten.Pps.VerweisManager.Instanz.GetTechnologieChoozerDialog(BgPos.Technologie))
            {
                // When the chooser has to be shown or has messages, the progress bar is suspended
                // and the messages are shown; the dialog itself opens only if MustShow is set.
                // Otherwise the technology is created directly from the calculation tree.
                if (mDlg.MustShow || mDlg.MustShowMessages())
                {
                    VerweisManager.Instanz.SuspendProgressbar_OBSOLETE();
                    mDlg.ShowMessages();
                    if (mDlg.MustShow)
                        mDlgResult = mDlg.ShowDialog();
                }
                else
                {
                    mDlg.CreateTechnologieForFertigungsauftragFromKalkulationTreeView();
                }

                // On any result other than OK, the technology the dialog prepared is deleted, the
                // progress bar is disposed and an ApplicationException with the cancel text is
                // thrown to the caller.
                if (mDlgResult != DialogResult.OK)
                {
                    mDlg.Technologie.Delete();
                    VerweisManager.Instanz.DisposeProgressbar_OBSOLETE();
                    throw new ApplicationException(Sprachtools.S_Abbruch_durch_Benutzer);
                }

                mTechnologie = mDlg.Technologie;
            }

            Fertigungsauftrag mAuftrag = new Fertigungsauftrag();

            // The template's ID is kept as the original technology, while the order works on the
            // technology from the dialog. The assembly's remark becomes its short description, as
            // RTF, in the current client's language.
            mAuftrag.OriginalTechnologieID = mTechnologieID;
            mAuftrag.Technologie = mTechnologie;
            mAuftrag.Technologie.KurzBeschreibung[Mandant.Current.SprachID] = RichTextConverter.ConvertTextToRtf(BgPos.Bemerkung, null);
            
            // The scrap flag selects AbsoluteBottomUp; otherwise SimpleBottomUp is used.
            mAuftrag.AusschussStrategie = BAusschussNachProduktionsmenge ? AusschussStrategie.AbsoluteBottomUp : AusschussStrategie.SimpleBottomUp;

            //wenn die Mindestmenge vorgegeben ist diese nutzen
            mAuftrag.Sollmenge = Sollmenge != 0 ? new WertEinheit(Sollmenge, Fap.SollGesamtmenge.AktEinheit) : Fap.SollGesamtmenge;

            mAuftrag.MinSollmenge = Fap.SollGesamtmenge;
            mAuftrag.Zusatzmenge = Fap.SollZusatzmenge;
            mAuftrag.bearbeiter = User.Current;
            mAuftrag.Art = FertigungsauftragArt.Unterauftrag;
            mAuftrag.ParentMatPosID = BgPos.MatZuOrdnungID;
            mAuftrag.ParentFapID = Fap.ID;
            mAuftrag.ParentFaID = ParentAuftragID;
            // The type is Auftrag while TechnologieÜbernehmen runs and is then replaced by the
            // resolved Typ. The returned order is not saved in this method.
            mAuftrag.FertigungsauftragTyp = FertigungsauftragTyp.Auftrag;

            mAuftrag.TechnologieÜbernehmen();

            mAuftrag.FertigungsauftragTyp = EnumWrapper.GetByID<FertigungsauftragTyp>(Typ);

            return mAuftrag;
        }

        /// <summary>
        /// Die Methode ruft die Methode CreateKalkulation auf und kalkulier einen Fertigungsauftrag und gibt die Fehlermeldungen von
        /// CreateKalkulation als Property zurück
        /// </summary>
        /// <param name="Auftrag">Kalkulierender Fertigungsauftrag</param>
        /// <param name="ReturnValue">Von CreateKalkulation zurückgegebener string</param>
        /// <returns>State of CreateVorkalkulation</returns>
        public static bool CreateVorkalkulation(Fertigungsauftrag Auftrag, ref string ReturnValue)
        {
            try
            {
                // The whole creation runs in one transaction. A null calculation throws with the
                // collected messages, which leads to a rollback, the message text in ReturnValue
                // and a return of false.
                DbConnection.Current.BeginTransaction_OBSOLETE();
                StringBuilder mOutMessage = new StringBuilder();
                Kalkulation.Kalkulation mKalk = Daten.Pps.VerweisManager.Instanz.CreateKalkulation(Auftrag, Auftrag.MengeGesamt, Auftrag.Technologie, Auftrag.AusschussNachProduktionsmenge, mOutMessage);
                if (mKalk != null)
                {
                    // The current calculation is set using the calculation's own technology. The
                    // order gets the new ID but is not saved here.
                    Kalkulation.Kalkulation.SetAktuelleKalkulation(mKalk.ID, mKalk.AktuelleTechnologie.ID);
                    Auftrag.VorkalkulationID = mKalk.ID;
                }
                else
                {
                    throw new Exception(mOutMessage.ToString());
                }

                ReturnValue = mOutMessage.ToString();
                DbConnection.Current.Commit_OBSOLETE();

                return true;
            }
            catch (Exception Ex)
            {
                DbConnection.Current.Rollback_OBSOLETE();
                ReturnValue = Ex.Message;
            }
            return false;
        }

        public static WertEinheit EntnommeneMenge(Fertigungsauftrag Auftrag, MaterialPosition MatPos)
        {
            WertEinheit mWert = null;
            // Returns null when either argument is null. Otherwise the sum starts at zero in the
            // article's PPS unit.
            if (Auftrag != null && MatPos != null)
            {
                mWert = new WertEinheit(0.0m, MatPos.Artikel.BasisArtikel.PPSEinheit);
                // Hierdurch wird im EntnahmeverwaltungZuo bereits die richtige Position herausgesucht.
                string sql = "SELECT e.fpMenge as fpMenge, e.fpMengeWE as fpMengeWE FROM EntnahmeEinlagerungZuo e JOIN FertigungsauftragsPosition p ON e.PositionID = p.PositionID"
                    + " WHERE e.bDurchgefuehrt=1 AND e.bEntnahme=1 AND e.AuftragID=" + Auftrag.ID.ToString()
                    + " AND (SELECT TechPosID FROM FertigungsauftragsPosition f WHERE f.PositionID=p.PositionID LIMIT 1) =" + MatPos.TechPosID.ToString();

                using (IDataReaderEx rdr = DbConnection.Current.getResultReaderEx(sql))
                {
                    while (rdr.Read())
                    {
                        if (!rdr.IsDBNull("fpMenge"))
                        {
                            WertEinheit val = WE.GetWertEinheit(rdr, "fpMenge");
                            // Quantities whose unit category differs from the PPS unit's category
                            // are skipped. Matching ones are added with the WertEinheit addition
                            // operator.
                            if (val.AktEinheit.Kategorie == mWert.AktEinheit.Kategorie)
                            {
                                mWert += val;
                            }
                        }
                    }
                }
            }
            return mWert;
        }
#pragma warning restore CA1416 // Validate platform compatibility
        #endregion

    }
}
