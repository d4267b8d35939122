/*
 * Moves a production order into and out of the "eingesteuert" state and asks the user along the
 * way. EinsteuernPreCheck returns the first failed requirement as text, or an empty string if all
 * pass. Einsteuern runs that check inside a longer chain of prompts, pre-calculation, scheduling,
 * disposition, a status transition and a save, and returns false at the first abort. Aussteuern
 * reverses the status, then deletes scheduling and disposition once confirmed, or restores the
 * status if not. Both public workflows switch the order's CacheEigenleistungen on for their whole
 * run and switch it off in a finally block.
 */
using System;
using System.Data;
using WindowsControlLibrary.Base;
using Daten;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary;
using WindowsControlLibrary.ZephirEinrichtung;
using System.Windows.Forms;
using PPS.Planung.Technologien.Kalkulation;
using DatabaseLibrary;
using PPS.Einrichtung;

namespace PPS.Fertigungsaufträge.Steuerung
{
    /// <summary>
    /// Wraps one order given at construction; every method reads and mutates that same instance, so
    /// one manager belongs to one order.
    /// </summary>
    public class SteuerungManager
    {
        #region "Konstruktion"
        /// <summary>
        /// Stores both arguments as given, with no null checks; a null order fails only when a
        /// method first touches it.
        /// </summary>
        public SteuerungManager(Fertigungsauftrag Fertigungsauftrag, DbConnection DBConnection)
        {
            this.Fertigungsauftrag = Fertigungsauftrag;
            this.DBConnection = DBConnection;
        }
        #endregion

        #region "Properties"
        protected Fertigungsauftrag Fertigungsauftrag { get; }
        protected DbConnection DBConnection { get; }
        #endregion

        #region "Einsteuern"
        /// <summary>
        /// Überprüft die Voraussetzungen für das Einsteuern.
        /// </summary>
        /// <returns>Die Fehlermeldung, wenn die Anforderungen nicht erfüllt wurden</returns>
        public string EinsteuernPreCheck()
        {
            // The checks run in a fixed order and the first failure wins, so an offer without
            // technology reports only the offer message.
            if (Fertigungsauftrag.FertigungsauftragTyp == FertigungsauftragTyp.Angebot)
            {
                return Sprachtools.Translate("{0} ist ein Fertigungsangebot! Angebote können nicht eingesteuert werden.", Fertigungsauftrag.VolleNummer);
            }

            if (Fertigungsauftrag.Technologie == null)
            {
                return Sprachtools.Translate("Dem Fertigungsauftrag {0} ist keine Technologie zugewiesen.\r\nEinsteuern abgebrochen.", Fertigungsauftrag.VolleNummer);
            }
            // Runs only after the null check above, so Technologie is set here; an empty work-step
            // list blocks.
            if (Fertigungsauftrag.Technologie.Positioncollection.Count == 0)
            {
                return Sprachtools.Translate("Dem Fertigungsauftrag {0} sind keine Arbeitsgänge zugewiesen.\r\nEinsteuern abgebrochen.", Fertigungsauftrag.VolleNummer);
            }
            // Only these four statuses pass; any other status of the order returns the message
            // below.
            if (Fertigungsauftrag.Status != FertigungsauftragStatus.Disponiert && Fertigungsauftrag.Status != FertigungsauftragStatus.Ausgesteuert && Fertigungsauftrag.Status != FertigungsauftragStatus.Terminiert && Fertigungsauftrag.Status != FertigungsauftragStatus.Erstellt)
            {
                return Sprachtools.Translate("Der Auftrag {0} muss im Status 'disponiert', 'terminiert', 'erstellt' oder 'ausgesteuert' sein.\r\nEinsteuern abgebrochen.", Fertigungsauftrag.VolleNummer);
            }

            // Empty means every check passed; Einsteuern tests this through Length > 0.
            return "";
        }

        /// <summary>
        /// Hauptfunktion beim Einsteuern
        /// </summary>
        /// <returns>Falls false, die Funktion für Fehlerbehandlung aufrufen</returns>
        public bool Einsteuern()
        {
            try
            {
                // The finally block resets this flag on every exit, whether by true, false or an
                // exception.
                Fertigungsauftrag.CacheEigenleistungen = true;

                // Checken ob die verschiedenen Verfahren erfolgreich durchgelaufen wurden
                if (Fertigungsauftrag.Sollmenge.Wert + Fertigungsauftrag.Zusatzmenge.Wert == 0 && VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Sollmenge ist 0.\nFortfahren?"), Sprachtools.S_Warnung, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                {
                    // Reached when target plus extra quantity is 0 and the user answers No; for
                    // example Sollmenge 5 with Zusatzmenge -5 also sums to 0 and prompts.
                    return false;
                }

                // The precheck runs after the zero-quantity question, so a user may confirm that
                // question and still be stopped here.
                var Fehler = EinsteuernPreCheck();
                if (Fehler.Length > 0)
                {
                    VerweisManager.SendMessage(Fehler);
                    return false;
                }

                try
                {
                    // These three run in this order and the first ApplicationException stops the
                    // rest; other exception types are not caught here and leave the method after
                    // the finally block.
                    Fertigungsauftrag.AbbruchBeiArtikelSperre();
                    Fertigungsauftrag.LagerBestandPrüfenUndUnterauftragErstellen();
                    Fertigungsauftrag.AbbruchBeiEinheitenkonflikt();
                }
                catch (ApplicationException exApplication)
                {
                    VerweisManager.SendMessage($"{exApplication.Message}\r\n{Sprachtools.Translate("Das Einsteuern wurde abgebrochen.")}", Sprachtools.S_Warnung, MessageType.Warning);
                    return false;
                }

                // Only informs the user; the method continues in either case.
                if (Fertigungsauftrag.LetztePosition.IstFremdfertigung && PPSEinrichtung.GetEinrichtung().PPSEinrichtungFertigstellenStrategie == AutoFertistellenStrategie.MANUELL)
                {
                    VerweisManager.SendMessage(Sprachtools.Translate("Der Fertigungsauftrag {0} hat den letzten Arbeitsgang als Fremdleistung, somit kann er nicht automatisch abgeschlossen werden.\nBitte schließen Sie ihn nach dem Wareneingang manuell ab.", Fertigungsauftrag.VolleNummer), Sprachtools.S_Information);
                }

                // Option decides cancel; Value.Item1 picks the scheduling mode, Item2 the
                // disposition mode, and Item3 is passed on to the status transition.
                var result = Daten.Pps.VerweisManager.Instanz.ShowEinsteuernDialog(Fertigungsauftrag);
                if (result.Option == MessageOption.Cancel)
                {
                    return false;
                }

                #region Fehlerchecks vor dem Einsteuern

                // A sample order that already has stock entered on its main position loses the
                // sample flag, and this is stored by the later Save.
                if (Fertigungsauftrag.IstMuster && Fertigungsauftrag.HauptPosition.Eingelagert.Wert != 0)
                {
                    // Auftrag ist Muster, aber anscheinend auch schon in Teilen Produziert -> somit kann es kein Musterauftrag mehr sein.
                    Fertigungsauftrag.IstMuster = false;
                }

                // An empty or whitespace text means no inactive resources; otherwise any answer
                // other than Ok aborts.
                var sRessourceninaktiv = Fertigungsauftrag.RessourcenInaktiv(false);
                if (!string.IsNullOrWhiteSpace(sRessourceninaktiv) && VerweisManager.SendMessage(sRessourceninaktiv, Sprachtools.Translate("Ressourcen - Warnung"), null, MessageOptions.OkCancel, null, MessageOutput.MessageBox) != MessageOption.Ok)
                {
                    return false;
                }

                // On Yes the pre-calculation is redone for the total quantity and the warning flag
                // cleared; on No the old pre-calculation is kept and the method continues.
                if (Fertigungsauftrag.Vorkalkulation != null && Fertigungsauftrag.TechnologieGeändertWarnung)
                {
                    // Technologie geändert -> Warnung
                    if (VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Seit dem Erstellen der Vorkalkulation wurde die Technologie dieses Fertigungsauftrags geändert.\r\nVor- und Nachkalkulation beziehen sich jedoch noch auf die alten Angaben.\r\nSoll jetzt eine neue Vorkalkulation mit den aktuellen Werten erstellt werden?\r\n", Fertigungsauftrag.MengeGesamt.ToString("n" + ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS)), Sprachtools.Translate("Vorkalkulation nicht aktuell"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        Fertigungsauftrag.VorKalkulieren(Fertigungsauftrag.MengeGesamt);
                        Fertigungsauftrag.TechnologieGeändertWarnung = false;
                    };
                }

                // Stays null unless an active pre-calculation has a tier whose MengeAb equals
                // MengeGesamt exactly; tiers 100 and 500 with a total of 250 leave it null and
                // trigger the question below.
                KalkMengenStaffel Staffel = null;
                if (Fertigungsauftrag.Vorkalkulation != null && Fertigungsauftrag.Vorkalkulation.Status)
                {
                    foreach (KalkMengenStaffel p in Fertigungsauftrag.Vorkalkulation.KalkulationCollection)
                    {
                        // sind die manuelle Preise aktuell
                        if (p.MengeAb == Fertigungsauftrag.MengeGesamt)
                        {
                            Staffel = p;
                            break;
                        }
                    }

                    if (Staffel == null)
                    {
                        if (VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Die manuelle Vorkalkulation enthält keine Staffel der Größe {0}.\r\nSoll stattdessen eine automatische Vorkalkulation angelegt werden?\r\n(Nein = Einsteuern abbrechen)", Fertigungsauftrag.MengeGesamt.ToString("n" + ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS)), Sprachtools.Translate("Falsche Staffelgröße"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        {
                            return false;
                        }
                    }
                }

                // Without a matching tier (no pre-calculation, inactive status, or the user
                // accepted the automatic one) a new pre-calculation for MengeGesamt is made, and
                // its failure aborts.
                if (Staffel == null && !Fertigungsauftrag.VorKalkulieren(Fertigungsauftrag.MengeGesamt))
                {
                    return false;
                }
                #endregion

                #region Terminieren

                // Überspringen skips scheduling; Manuell passes true as the third argument, any
                // other setting passes false.
                if (result.Value.Item1 != EinsteuernVoreinstellung.Überspringen)
                {
                    if (!Fertigungsauftrag.TerminierungManager.Terminieren(ProgressDialogNone.Instanz, PPSEinrichtung.GetEinrichtung().StandardTerminierung, result.Value.Item1 == EinsteuernVoreinstellung.Manuell, false))
                    {
                        return false;
                    }
                }
                #endregion
                #region Disponieren
                // Same pattern for disposition with Item2: skip, manual when Manuell, otherwise
                // automatic.
                if (result.Value.Item2 != EinsteuernVoreinstellung.Überspringen)
                {
                    if (!Fertigungsauftrag.DispositionManager.Disponieren(result.Value.Item2 == EinsteuernVoreinstellung.Manuell))
                    {
                        return false;
                    }
                }
                #endregion

                #region Aufraumarbeiten

                // These checks run after scheduling and disposition, and returning false here does
                // not undo those calls within this method.
                if (!Fertigungsauftrag.AllesGedruckt && VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Es wurden noch nicht alle Auftragsdokumente gedruckt.\nFortfahren?"), Sprachtools.S_Warnung, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                {
                    return false;
                }

                if (!Fertigungsauftrag.LagerbereicheÜberprüfen())
                {
                    VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Bitte geben Sie für alle Baugruppen einen Lagerbereich an."), Sprachtools.S_Hinweis, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }

                // Fails when a serial-number-bound assembly lacks a quantity or, per the message,
                // that quantity does not divide the own production quantity.
                if (!Fertigungsauftrag.SeriennrMengenÜberprüfen())
                {
                    VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Bitte geben Sie für alle seriennummerpflichtigen Baugruppen eine Seriennummermenge ein\nund überprüfen Sie dass die Seriennummermenge ein Teiler der Eigenfertigungsmenge ist."), Sprachtools.S_Hinweis, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }

                #endregion

                #region Statuswechsel
                // The branches match the statuses allowed by the precheck; only the Ausgesteuert
                // transition has no result check, the other three abort on false.
                if (Fertigungsauftrag.Status == FertigungsauftragStatus.Ausgesteuert)
                {
                    FAStatiChanger.Ausgesteuert2Eingesteuert(Fertigungsauftrag, result.Value.Item3);
                }
                else if (Fertigungsauftrag.Status == FertigungsauftragStatus.Erstellt)
                {
                    if (!FAStatiChanger.Erstellt2Eingesteuert(Fertigungsauftrag, result.Value.Item3))
                    {
                        return false;
                    }
                }
                else if (Fertigungsauftrag.Status == FertigungsauftragStatus.Terminiert)
                {
                    if (!FAStatiChanger.Terminiert2Eingesteuert(Fertigungsauftrag, result.Value.Item3))
                    {
                        return false;
                    }
                }
                else if (Fertigungsauftrag.Status == FertigungsauftragStatus.Disponiert)
                {
                    if (!FAStatiChanger.Disponiert2Eingesteuert(Fertigungsauftrag, result.Value.Item3))
                    {
                        return false;
                    }
                }
                #endregion

                // The timestamp comes from DbConnection.Current rather than the DBConnection
                // property; Save then persists it together with the earlier changes.
                Fertigungsauftrag.EingesteuertAm = new ZephirDate(DbConnection.Current.GetDateTime(false));
                Fertigungsauftrag.Save();
                return true;
            }
            finally
            {

                // Runs after every return above, so the cache never stays enabled after
                // Einsteuern.
                Fertigungsauftrag.CacheEigenleistungen = false;
            }
        }
        #endregion

        #region "Aussteuern"
        /// <summary>
        /// Automatisch only skips the delete confirmation; the sub-order question is still asked
        /// whenever sub-orders exist.
        /// </summary>
        public bool Aussteuern(bool Automatisch)
        {
            try
            {
                Fertigungsauftrag.CacheEigenleistungen = true;

                bool bUnteraufträge = false;

                // With no sub-orders, bUnteraufträge stays false and only this order is handled.
                if (Fertigungsauftrag.UnterAufträge.Count > 0)
                {
                    bUnteraufträge = VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Möchten Sie die Unteraufträge ebenfalls aussteuern?"), Sprachtools.Translate("Unteraufträge aussteuern"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
                }

                // The status changes before the confirmation; if the user declines, the same flag
                // is used below to switch it back.
                FAStatiChanger.Eingesteuert2Ausgesteuert(Fertigungsauftrag, bUnteraufträge);
                if (Automatisch || VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Die Terminierungen und Disponierungen werden gelöscht.\n\rSoll trotzdem ausgesteuert werden?"), Sprachtools.Translate("Terminierung/Disponierung löschen"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    Fertigungsauftrag.TerminierungManager.TerminierungLöschen(ProgressDialogNone.Instanz, bUnteraufträge, false);
                    // Deletion runs unless IsDisponiert is exactly false.
                    if (Fertigungsauftrag.DispositionManager.IsDisponiert != false)
                    {
                        Fertigungsauftrag.DispositionManager.DispositionLöschen(bUnteraufträge, false, false);
                    }
                }
                else
                {
                    // The status is restored without Save, and the method reports false.
                    FAStatiChanger.Ausgesteuert2Eingesteuert(Fertigungsauftrag, bUnteraufträge);
                    return false;
                }

                // Reached only on the confirmed or automatic path, after scheduling and
                // disposition were deleted.
                Fertigungsauftrag.Save();

                return true;
            }
            finally
            {

                // Resets the cache on both the true and false paths and on exceptions.
                Fertigungsauftrag.CacheEigenleistungen = false;
            }
        }
        #endregion
    }
}
