/*
 * Recalculates and stores a sales representative's commissions as soon as an instance is
 * constructed. The constructor calls ProvisionBerechnen, which first deletes the representative's
 * unbooked commission records. It then walks each condition and the direct assignments, fetches
 * the matching documents and hands them to ProvisionBerechnenMitMarge or
 * ProvisionBerechnenOhneMarge, chosen by the commission group's kind. Those methods apply the
 * minimum gross profit threshold, split amounts across the group's entries and write
 * VertreterProvision records through ProvisionSpeichern. Finally the representative is reloaded,
 * and its per-basis totals and overall commission are rebuilt from the stored records and saved.
 */
using System;
using System.Windows.Forms;
using DatabaseLibrary;
using Daten;
using WindowsControlLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WaWi.Belege.WaWiEinrichtung;

namespace WaWi.Geschäftspartner.ProvisionsgruppenModul
{
    /// <summary>
    /// The public members are the constructor, which performs the whole calculation, and progress,
    /// which only builds a progress window.
    /// </summary>
    public class Provisionsberechnung
    {
        /// <summary>
        /// Replaced at the end of ProvisionBerechnen by a fresh instance loaded from the database,
        /// so the final totals are built from that reloaded record and its complete provision list.
        /// </summary>
        private Vertreter vertreter;
        /// <summary>
        /// Holds the record most recently built by ProvisionSpeichern or ProvisionSpeichernLeer;
        /// each call overwrites it.
        /// </summary>
        private VertreterProvision vertreterprovision;
        private User user;
        private DbConnection dbConn;
        private Provision_Hilfsmethoden phm;
        /// <summary>
        /// Starts as an unattached bar; ProvisionBerechnen replaces it with the bar returned by
        /// progress only when the representative has documents, and the later Increment and Parent
        /// calls use that replacement.
        /// </summary>
        private System.Windows.Forms.ProgressBar progressbar = new System.Windows.Forms.ProgressBar();
        /// <summary>
        /// Copied once at construction; both calculation methods compare their running gross profit
        /// against it, and a value of zero switches the threshold off.
        /// </summary>
        private decimal mindestrohertrag;

        /// <summary>
        /// All work happens during construction: once the fields are set, ProvisionBerechnen runs
        /// immediately, so creating an instance recalculates and saves the commissions. The
        /// connection and the minimum are assigned first because the calculation reads them.
        /// </summary>
        public Provisionsberechnung(Vertreter Vertreter, User User)
        {
            vertreter = Vertreter;
            user = User;
            dbConn = user.Datenbankverbindung;
            phm = new Provision_Hilfsmethoden(user);
            mindestrohertrag = vertreter.Mindestrohertrag;
            ProvisionBerechnen();
        }

        /// <summary>
        /// Builds a small non-modal tool window centred on screen, with a progress bar filling its
        /// width, and returns the bar so the caller can advance it; the caller later hides the
        /// window through the bar's Parent. Anzahl becomes the bar's Maximum.
        /// </summary>
        public System.Windows.Forms.ProgressBar progress(string Fenstername, int Anzahl)
        {
            System.Windows.Forms.Form form = new System.Windows.Forms.Form();
            form.Size = new System.Drawing.Size(213, 43);

            // This local bar, not the field, is attached to the form; the caller stores the
            // returned reference in its own field.
            System.Windows.Forms.ProgressBar progressbar = new System.Windows.Forms.ProgressBar();
            progressbar.Parent = form;
            progressbar.Width = 207;
            progressbar.Height = 20;
            progressbar.Location = new System.Drawing.Point(0, 0);
            progressbar.Maximum = Anzahl;
            progressbar.Visible = true;

            form.Text = Fenstername;
            form.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            form.StartPosition = FormStartPosition.CenterScreen;
            
            // Show returns at once, so the calculation continues on the same thread while the
            // window stays open.
            form.Show();

            return (progressbar);
        }

        /// <summary>
        /// Runs the whole recalculation: delete unbooked records, check the period and the
        /// representative, calculate per condition and for direct assignments while adding each
        /// returned total into x, then reload the representative and rebuild its stored totals. An
        /// ApplicationException that reaches the outer catch is reported and ends the run; the
        /// inner catches skip only one condition or the direct-assignment step.
        /// </summary>
        private void ProvisionBerechnen()
        {
            try
            {
                // Running sum of the rounded totals returned by the two calculation methods; it
                // becomes the unbooked part of Gesamtprovision at the end.
                decimal x = 0.00m;
                // Used by the Nachrang checks below: reset to false in each type block and set to
                // true once a competing Vorrang condition is found.
                bool hg = true;
                ZephirDataTable ZDTBelege;
                // These two checks come before ProvisionenLöschen, so nothing is deleted or saved
                // for a missing representative or one that has not been stored yet.
                if (vertreter == null) return;
                if (vertreter.IsNew)
                {
                    VerweisManager.SendMessage(Sprachtools.Translate("Speichern Sie bitte erst den Vertreter bevor Sie Provisionen berechnen!"), Sprachtools.Translate("Achtung!"));
                    return;
                }
                
                // Deletes the unbooked records and saves zeroed per-basis totals before the period
                // checks, so the early returns below leave the representative with only its booked
                // records.
                ProvisionenLöschen(vertreter);
                DateTime AktBerechnungPeriode;
                // The period start is the first day of the configured start month and year;
                // without a period, DateTime.MaxValue is used instead and a warning is shown.
                if (WaWiEinrichtung.GetEinrichtung().AktBerechnungPeriode != null)
                    AktBerechnungPeriode = new DateTime(WaWiEinrichtung.GetEinrichtung().AktBerechnungPeriode.JahrAnfang, WaWiEinrichtung.GetEinrichtung().AktBerechnungPeriode.MonatAnfang, 1);
                else
                {
                    AktBerechnungPeriode = DateTime.MaxValue;
                    VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Es ist keine aktuelle Provisionsperiode vorhanden, bitte richten sie diese ein.\r(Menü: Verkauf/Einrichtung ; Reiter: Verkauf)"), Sprachtools.Translate("Achtung!"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                // When the calculation end date lies before the current period start, only a
                // notice with that date is shown and the run stops here. Without a configured
                // period the comparison is against DateTime.MaxValue, so any set end date that
                // compares below it also stops the run.
                if (vertreter.DateBerechnenBis != null && vertreter.DateBerechnenBis < AktBerechnungPeriode)
                {
                    VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Provisionen werden bis zum {0} berechnet!", vertreter.DateBerechnenBis.Datum.ToShortDateString()), Sprachtools.Translate("Achtung!"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
                // With no documents at all, three empty records for turnover, gross profit and
                // margin, labelled as direct assignment, are written. The run then stops without
                // recomputing Gesamtprovision or the per-basis totals.
                if (vertreter.Vertreterbelege.Count == 0) // Wenn Vertreter Keine Belege hat
                {
                    VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Der Vertreter {0} hat keine Belege!", vertreter.Name), Sprachtools.Translate("Achtung!"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    ProvisionSpeichernLeer(vertreter, null, 0.00m, ProvisionBasis.Umsatz);
                    ProvisionSpeichernLeer(vertreter, null, 0.00m, ProvisionBasis.Rohgewinn);
                    ProvisionSpeichernLeer(vertreter, null, 0.00m, ProvisionBasis.Marge);
                    return;
                }
                else
                  progressbar = progress(Sprachtools.Translate("Provisionen werden berechnet..."), vertreter.Vertreterbelege.Count);

                // Each condition is handled on its own; an ApplicationException inside one is
                // reported by the catch at the end of the loop body, and the loop moves on to the
                // next condition.
                foreach (VertreterKonditionen konditionen in vertreter.Vertreterkonditionen)
                {
                    try
                    {
                        // A condition without a commission group cannot be calculated; the
                        // exception thrown here skips only this condition.
                        if (konditionen.ProvisionsgruppenID == 0) // Die Kondition hat keine ProvisionsGruppe hinterlegt
                            throw new ApplicationException
                                (Sprachtools.Translate("Der Vertreterkondition Nr.{0} wurde keine Provisionsgruppe zugewiesen!", konditionen.ID));

                        // Documents are selected per condition, from the representative's entry
                        // date up to the calculation end date.
                        ZDTBelege = konditionen.BelegeZurKondition(vertreter.DateEintritt, vertreter.DateBerechnenBis);
            
                        // A condition with no matching documents adds nothing and writes no
                        // records; the progress bar advances once for each condition that has
                        // documents.
                        if ((ZDTBelege.RowCount > 0)) // Zu einer Kondition Wurden Belege gefunden 
                        {
                            progressbar.Increment(1);
                            // The group is loaded fresh for each condition, and its Gruppenart
                            // selects the margin path (NurMarge) or the turnover and gross profit
                            // path.
                            Provisionsgruppen PG = new Provisionsgruppen(user, konditionen.ProvisionsgruppenID);

                            // Vorrang and Und conditions are always calculated here. The type
                            // blocks below calculate only Nachrang conditions, so a Vorrang or Und
                            // condition that enters them just resets hg and adds nothing more.
                            if ((konditionen.VerknüpfungsTyp == KonditionenVerknüpfungsTyp.Vorrang)
                                    || (konditionen.VerknüpfungsTyp == KonditionenVerknüpfungsTyp.Und)) // Die Kondition mit Vorrang1 wird ausgefürht
                            {
                                if (PG.Gruppenart == Gruppenart.NurMarge)
                                    x += ProvisionBerechnenMitMarge(konditionen, PG, ZDTBelege);
                                else
                                    x += ProvisionBerechnenOhneMarge(konditionen, PG, ZDTBelege);
                            }
                            
                            // Kunde
                            
                            if (konditionen.KonditionenTyp == KonditionenTyp.Kunde ||
                              konditionen.KonditionenTyp == KonditionenTyp.Kundengruppe ||
                              konditionen.KonditionenTyp == KonditionenTyp.Verkaufsgebiet)
                            {
                                    // Nachrang rule for Kunde, Kundengruppe and Verkaufsgebiet
                                    // conditions: the condition is calculated only if no other
                                    // Vorrang condition of the representative has type Artikel,
                                    // Stückliste, Warengruppe, Kostenstelle or Projekt. The test
                                    // checks whether such a condition exists in the list, not
                                    // whether its documents overlap. Example: a Nachrang Kunde
                                    // condition next to a Vorrang Warengruppe condition pays
                                    // nothing, while a Vorrang Kundengruppe condition alone does
                                    // not block it.
                                    hg = false;

                                    if (konditionen.VerknüpfungsTyp == KonditionenVerknüpfungsTyp.Nachrang) // Nach einer niederrangigen Kondtion
                                    {
                                        foreach (VertreterKonditionen vk1 in vertreter.Vertreterkonditionen)
                                        {
                                            // The !hg term stops further tests once a blocking
                                            // condition has been found, and the ID test keeps a
                                            // condition from blocking itself.
                                            if (!hg && (vk1.ID != konditionen.ID) && (vk1.VerknüpfungsTyp == KonditionenVerknüpfungsTyp.Vorrang))
                                            {
                                                if (vk1.KonditionenTyp == KonditionenTyp.Artikel ||
                                                   vk1.KonditionenTyp == KonditionenTyp.Stückliste ||
                                                   vk1.KonditionenTyp == KonditionenTyp.Warengruppe ||
                                                   vk1.KonditionenTyp == KonditionenTyp.Kostenstelle ||
                                                  vk1.KonditionenTyp == KonditionenTyp.Projekt)
                                                {
                                                    hg = true; // eine individuellere Kondition, die vorrangiert wurde
                                                }
                                            }
                                        }
                                        if (!hg) // wenn hg = false, dann wurde keine vorrangierte, niederrangigere Kondition gefunden 
                                        {
                                            if (PG.Gruppenart == Gruppenart.NurMarge)
                                                x += ProvisionBerechnenMitMarge(konditionen, PG, ZDTBelege);
                                            else
                                                x += ProvisionBerechnenOhneMarge(konditionen, PG, ZDTBelege);
                                        }
                                    }

                            }

                            // Artikel
                            if ((konditionen.KonditionenTyp == KonditionenTyp.Artikel ||
                              konditionen.KonditionenTyp == KonditionenTyp.Warengruppe ||
                              konditionen.KonditionenTyp == KonditionenTyp.Stückliste))
                            {
                                    // Same Nachrang rule for Artikel, Warengruppe and Stückliste
                                    // conditions. Here a Vorrang condition of type Kunde,
                                    // Kundengruppe, Verkaufsgebiet, Kostenstelle or Projekt blocks
                                    // the calculation, while another Vorrang condition from this
                                    // article group does not.
                                    hg = false;

                                    if ((konditionen.VerknüpfungsTyp == KonditionenVerknüpfungsTyp.Nachrang)) // Nach einer niederrangigen Kondtion
                                    {
                                        foreach (VertreterKonditionen vk1 in vertreter.Vertreterkonditionen)
                                        {
                                            if (!hg && (vk1.ID != konditionen.ID) && (vk1.VerknüpfungsTyp == KonditionenVerknüpfungsTyp.Vorrang)) // Das ist die Kondition, zu der verglichen wird  

                                            {
                                                if (vk1.KonditionenTyp == KonditionenTyp.Kunde ||
                                                   vk1.KonditionenTyp == KonditionenTyp.Kundengruppe ||
                                                   vk1.KonditionenTyp == KonditionenTyp.Verkaufsgebiet ||
                                                   vk1.KonditionenTyp == KonditionenTyp.Kostenstelle ||
                                                  vk1.KonditionenTyp == KonditionenTyp.Projekt)
                                                    hg = true; // eine individuellere Kondition, die vorrangiert wurde
                                            }
                                        }
                                        if (!hg) // wenn hg = false, dann wurde keine vorrangierte, niederrangigere Kondition gefunden 
                                        {
                                            if (PG.Gruppenart == Gruppenart.NurMarge)
                                                x += ProvisionBerechnenMitMarge(konditionen, PG, ZDTBelege);
                                            else
                                                x += ProvisionBerechnenOhneMarge(konditionen, PG, ZDTBelege);
                                        }
                                    }
                            
                            }

                            // Kostenstelle
                            if (konditionen.KonditionenTyp == KonditionenTyp.Kostenstelle)
                            {
                                    // A Nachrang Kostenstelle condition is blocked by a Vorrang
                                    // condition of any listed type other than Kostenstelle.
                                    hg = false;

                                    if ((konditionen.VerknüpfungsTyp == KonditionenVerknüpfungsTyp.Nachrang)) // Nach einer niederrangigen Kondtion
                                    {
                                        foreach (VertreterKonditionen vk1 in vertreter.Vertreterkonditionen)
                                        {
                                            if (!hg && (vk1.ID != konditionen.ID) && (vk1.VerknüpfungsTyp == KonditionenVerknüpfungsTyp.Vorrang)) // Das ist die Kondition, zu der verglichen wird  

                                            {
                                                if (vk1.KonditionenTyp == KonditionenTyp.Kunde ||
                                                   vk1.KonditionenTyp == KonditionenTyp.Kundengruppe ||
                                                   vk1.KonditionenTyp == KonditionenTyp.Verkaufsgebiet ||
                                                   vk1.KonditionenTyp == KonditionenTyp.Artikel ||
                                                   vk1.KonditionenTyp == KonditionenTyp.Stückliste ||
                                                   vk1.KonditionenTyp == KonditionenTyp.Warengruppe ||
                                                  vk1.KonditionenTyp == KonditionenTyp.Projekt)
                                                    hg = true; // eine individuellere Kondition, die vorrangiert wurde
                                            }
                                        }
                                        if (!hg) // wenn hg = false, dann wurde keine vorrangierte, niederrangigere Kondition gefunden 
                                        {
                                            if (PG.Gruppenart == Gruppenart.NurMarge)
                                                x += ProvisionBerechnenMitMarge(konditionen, PG, ZDTBelege);
                                            else
                                                x += ProvisionBerechnenOhneMarge(konditionen, PG, ZDTBelege);
                                        }
                                    }
                            }

                            // Projekt
                            if (konditionen.KonditionenTyp == KonditionenTyp.Projekt)
                            {
                                    // A Nachrang Projekt condition is blocked by a Vorrang
                                    // condition of any listed type other than Projekt.
                                    hg = false;

                                    if ((konditionen.VerknüpfungsTyp == KonditionenVerknüpfungsTyp.Nachrang)) // Nach einer niederrangigen Kondtion
                                    {
                                        foreach (VertreterKonditionen vk1 in vertreter.Vertreterkonditionen)
                                        {
                                            if (!hg && (vk1.ID != konditionen.ID) && (vk1.VerknüpfungsTyp == KonditionenVerknüpfungsTyp.Vorrang)) // Das ist die Kondition, zu der verglichen wird  
                                            {
                                                if (vk1.KonditionenTyp == KonditionenTyp.Kunde ||
                                                   vk1.KonditionenTyp == KonditionenTyp.Kundengruppe ||
                                                   vk1.KonditionenTyp == KonditionenTyp.Verkaufsgebiet ||
                                                   vk1.KonditionenTyp == KonditionenTyp.Artikel ||
                                                   vk1.KonditionenTyp == KonditionenTyp.Stückliste ||
                                                   vk1.KonditionenTyp == KonditionenTyp.Warengruppe ||
                                                   vk1.KonditionenTyp == KonditionenTyp.Kostenstelle)
                                                    hg = true; // eine individuellere Kondition, die vorrangiert wurde
                                            }
                                        }
                                        if (!hg) // wenn hg = false, dann wurde keine vorrangierte, niederrangigere Kondition gefunden 
                                        {
                                            if (PG.Gruppenart == Gruppenart.NurMarge)
                                                x += ProvisionBerechnenMitMarge(konditionen, PG, ZDTBelege);
                                            else
                                                x += ProvisionBerechnenOhneMarge(konditionen, PG, ZDTBelege);
                                        }
                                    }
                            }
                        }
                    }
                    catch (ApplicationException ex)
                    {
                        // Reports the problem for this condition only; x keeps what earlier
                        // conditions contributed.
                        VerweisManager.SendException(ex);
                    }
                }
                
                // Provision für Direktzuweisungen
                try
                {
                    // Direct assignments need their own commission group; without one, the
                    // exception skips only this step, and the totals are still rebuilt below.
                    if (vertreter.Direkt_ProvGrID == 0) // Das aktuelle Vertreter hat keine Provisions für Direktzuweisungen
                        throw new ApplicationException(Sprachtools.Translate("Dem aktuellen Vertreter wurde keine Provisionsgruppe für Direktzuweisungen zugewiesen! "));

                    // Direct-assignment documents use the same date range as the conditions.
                    ZDTBelege = vertreter.BelegeDirektzuweisung(vertreter.DateEintritt, vertreter.DateBerechnenBis);
                    if (ZDTBelege.RowCount > 0) // Zu einer Kondition Wurden Belege gefunden 
                    {
                        progressbar.Increment(1);
                        // VK1 is passed as null in both calls, so the stored records are labelled
                        // as direct assignment.
                        Provisionsgruppen PG = new Provisionsgruppen(user, vertreter.Direkt_ProvGrID);
                        
                        if (PG.Gruppenart == Gruppenart.NurMarge)
                            x += ProvisionBerechnenMitMarge(null, PG, ZDTBelege);
                        else
                            x += ProvisionBerechnenOhneMarge(null, PG, ZDTBelege);
                    }
                    else
                    {
                        // Without direct-assignment documents, three empty records mark each basis
                        // as not assigned.
                        ProvisionSpeichernLeer(vertreter, null, 0.00m, ProvisionBasis.Umsatz);
                        ProvisionSpeichernLeer(vertreter, null, 0.00m, ProvisionBasis.Rohgewinn);
                        ProvisionSpeichernLeer(vertreter, null, 0.00m, ProvisionBasis.Marge); 
                    }
                }
                catch (ApplicationException ex) 
                {
                    VerweisManager.SendException(ex);
                }
                
                // Hides the window created by progress through the bar's parent form. This relies
                // on the bar from progress, which exists only when the representative has
                // documents; the path without documents has already returned above.
                progressbar.Parent.Visible = false; // close
                
                // Reloads the representative so its provision list holds both the booked records
                // kept by ProvisionenLöschen and the records written in this run.
                vertreter = new Vertreter(user, vertreter.ID);
                vertreter.ProvisionAufUmsatz = 0.00m;
                vertreter.ProvisionAufRohgewinn = 0.00m;
                vertreter.ProvisionAufMarge = 0.00m;
                // Gesamtprovision adds this run's sum to the amount already booked, while the
                // per-basis totals below are summed over all stored records.
                vertreter.Gesamtprovision = x + vertreter.Gebuchteprovision;

                // Each record is rounded to cents before it is added, using Decimal.Round's
                // default banker's rounding, so 0.125 becomes 0.12. Records with any other basis
                // are not counted.
                foreach (VertreterProvision vp in vertreter.Vertreterprovisionen)
                {
                    if (vp.ProvisionBasis == ProvisionBasis.Umsatz)
                        vertreter.ProvisionAufUmsatz += Decimal.Round(vp.Provision, 2);
                    else if (vp.ProvisionBasis == ProvisionBasis.Rohgewinn)
                        vertreter.ProvisionAufRohgewinn += Decimal.Round(vp.Provision, 2);
                    else if (vp.ProvisionBasis == ProvisionBasis.Marge)
                        vertreter.ProvisionAufMarge += Decimal.Round(vp.Provision, 2);
                }
                
                // Persists the totals computed above.
                vertreter.Save_Provision();
            }
            catch (ApplicationException ex)
            {
                VerweisManager.SendException(ex);
            }
        }

        #region mit Marge

        /// <summary>
        /// Calculates margin-based commission row by row: each document's share of gross profit is
        /// paid out by the group's Marge entries, chosen by that document's margin. Settled profit
        /// and commission accumulate on each entry across all rows, and at the end one record is
        /// stored per entry of the group. The returned value is the sum of all rows, rounded to two
        /// places.
        /// </summary>
        private decimal ProvisionBerechnenMitMarge(VertreterKonditionen VK1, Provisionsgruppen PG, ZephirDataTable ZDTBelege)
        {
            decimal Provision = 0.00m, ProvisionGesamt = 0.00m, hgRoh = 0.00m,
                Marge = 0.00m, hgMarge = 0.00m, Faktor = 0.00m;
            // Stays true until the minimum gross profit has been exceeded; rows before that point
            // are skipped entirely.
            bool mHG = true;
            // Moves to the first row. The loop advances with Next, which must run on every path,
            // including the skip branch, or the loop would not end.
            ZDTBelege.First();
            
            while (!ZDTBelege.EOF)
            {
                // The share is a percentage applied in decimal arithmetic: a profit of 250 with
                // Anteil 40 gives 250 * 40 / 100 = 100, with no integer truncation.
                decimal Rohgewinn = ZDTBelege.GetDecimal("fpRohgewinn") * ZDTBelege.GetInt32("Anteil") / 100;
                Marge = ZDTBelege.GetDecimal("fpMarge");

                // Anteilsweise Berücksichtigung des Mindestrohertrags bei den Kosten
                decimal iRoh = hgRoh;

                // hgRoh is the running gross profit of this call only, so each condition's
                // documents reach the minimum on their own; iRoh keeps the total from before this
                // row.
                hgRoh += Rohgewinn;

                if (mindestrohertrag != 0 && mHG)
                {
                    if (hgRoh > mindestrohertrag) // Mindestrohertrag ist ueberschritten
                    {
                        mHG = false;
                        // Only the part above the minimum counts. Example: minimum 1000, iRoh 800
                        // and a row profit of 500 give hgRoh 1300, Faktor = 1 - 200/500 = 0.6 and
                        // a counted profit of 300, which is the excess over the minimum. Rohgewinn
                        // is positive here because iRoh did not exceed the minimum and hgRoh does,
                        // so this division is never by zero.
                        Faktor = 1 - ((mindestrohertrag - iRoh) / Rohgewinn);

                        Rohgewinn = Rohgewinn * Faktor;
                    }
                    else { ZDTBelege.Next(); continue; } // Mindestrohertrag nocht nicht erreicht, Zeile überspringen
                }

                // Falls der Mindestrohertrag noch nicht überschritten wird, stimmt diese Gleichung
                // sonst wir der Faktor * Rohgewinn = Mindestrohertrag - hgRoh (also der alte Rohgewinn) verrechnet 
                    // UND
                // falls Mindestrohertrag nicht gesetzt ist ... 
                
                Provision = 0.00m;
                // The settled margin is reset for each row, because the tier branch below splits
                // each row's own margin.
                hgMarge = 0.00m;
                
                // In AlleBereiche mode, every Marge entry whose range contains the row's margin,
                // or whose range is 0 to 0, pays on the full counted profit, so overlapping
                // entries all pay.
                if ((WaWiEinrichtung.GetEinrichtung().Abrechnungsablauf == Abrechnungsablauf.AlleBereiche))
                {
                    foreach (ProvisionsgruppenEintrag PGE in PG.Provisionsgruppeneinträge)
                    {
                        // Prüfung auf Vorrang
                        if ((PGE.ProvisionBasis == ProvisionBasis.Marge) && (TestVorrangMarge(PG, PGE, Marge) == false))
                        {
                            if ((PGE.BetragVon == 0.00m && PGE.BetragBis == 0.00m) ||
                                (PGE.BetragVon <= Marge && PGE.BetragBis >= Marge))
                            {
                                // Example: a counted profit of 300 at a rate of 4 pays 300 * 4 /
                                // 100 = 12, and the entry's settled profit and commission grow by
                                // 300 and 12.
                                Provision = Rohgewinn * PGE.ProvisionSatz / 100;
                                ProvisionGesamt += Provision;
                                PGE.Rohgewinn_abgerechnet += Rohgewinn;
                                PGE.Provision_abgerechnet += Provision;
                            }
                        }
                    }
                }
                else
                {
                    // Otherwise the entries act as tiers, taken in list order: the row's margin is
                    // split across them, and each pays its proportion of the profit. Example:
                    // margin 30, profit 600, entries 0-20 at 5 and 20-40 at 8: the first pays 600
                    // * 20/30 * 5% = 20 and sets hgMarge to 20, the second pays 600 * 10/30 * 8% =
                    // 16 and brings hgMarge to 30, after which no further entry applies.
                    foreach (ProvisionsgruppenEintrag PGE in PG.Provisionsgruppeneinträge)
                    {
                        // Prüfung auf Vorrang
                        if ((PGE.ProvisionBasis == ProvisionBasis.Marge) && (TestVorrangMarge(PG, PGE, Marge) == false))
                            
                            if (PGE.BetragVon <= Marge && Marge != hgMarge)
                            {
                                // The Marge != hgMarge test above stops once the whole margin is
                                // settled. While hgMarge is still 0, it also skips rows whose
                                // margin is 0, which keeps the divisions by Marge from dividing by
                                // zero. A 0 to 0 entry takes the whole margin and profit in one
                                // step.
                                if (PGE.BetragVon == 0.00m && PGE.BetragBis == 0.00m)
                                {
                                    Provision = Rohgewinn * PGE.ProvisionSatz / 100;
                                    ProvisionGesamt += Provision;
                                    PGE.Rohgewinn_abgerechnet += Rohgewinn;
                                    PGE.Provision_abgerechnet += Provision;
                                    hgMarge += Marge;
                                }
                                else
                                if (PGE.BetragBis < Marge)
                                {
                                    // A tier lying fully below the margin pays its own width; an
                                    // empty or inverted range pays nothing.
                                    if ((PGE.BetragBis - PGE.BetragVon) > 0)
                                    {
                                        Provision = Rohgewinn * ((PGE.BetragBis - PGE.BetragVon) / Marge) * PGE.ProvisionSatz / 100;
                                        ProvisionGesamt += Provision;
                                        PGE.Rohgewinn_abgerechnet += Rohgewinn * ((PGE.BetragBis - PGE.BetragVon) / Marge); 
                                        PGE.Provision_abgerechnet += Provision;
                                        hgMarge += PGE.BetragBis - PGE.BetragVon;
                                    }
                                }
                                else
                                {
                                    // The tier that contains the margin pays only the part above
                                    // its lower bound.
                                    if ((Marge - PGE.BetragVon) > 0)
                                    {
                                        Provision = Rohgewinn * ((Marge - PGE.BetragVon) / Marge) * PGE.ProvisionSatz / 100;
                                        ProvisionGesamt += Provision;
                                        PGE.Rohgewinn_abgerechnet += Rohgewinn * ((Marge - PGE.BetragVon) / Marge);
                                        PGE.Provision_abgerechnet += Provision;
                                        hgMarge += Marge - PGE.BetragVon;
                                    }
                                }
                            }
                    }
                }
                // Advances the cursor; the loop ends at EOF.
                ZDTBelege.Next();
            }
            
            // Speichern
            foreach (ProvisionsgruppenEintrag PGE in PG.Provisionsgruppeneinträge)
            {
                // One record is written per group entry, including entries that settled nothing,
                // with the accumulated profit as the base amount and the commission rounded to two
                // places.
                ProvisionSpeichern(vertreter, VK1, PGE.Rohgewinn_abgerechnet, Decimal.Round(PGE.Provision_abgerechnet, 2), PGE, PG);
            }
            
            // The total is rounded once from the unrounded sum, so it can differ slightly from the
            // sum of the per-entry amounts rounded above.
            return Decimal.Round(ProvisionGesamt, 2);
        }

        #endregion

        #region ohne Marge

        /// <summary>
        /// Calculates turnover and gross profit commission on the totals of all rows rather than
        /// row by row. The loop first sums each row's turnover and gross profit share above the
        /// minimum threshold. The group's Umsatz and Rohgewinn entries are then applied to those
        /// two sums, and each entry that pays is saved at once through ProvisionSpeichern.
        /// </summary>
        private decimal ProvisionBerechnenOhneMarge(VertreterKonditionen VK1, Provisionsgruppen PG, ZephirDataTable ZDTBelege)
        {
            decimal Provisionroher = 0.00m, Provisionnetto = 0.00m, hgNetto = 0.00m, hgMarge = 0.00m,
                hgNettoVerrechnet = 0.00m, hgMargeVerrechnet = 0.00m,
                Umsatz = 0.00m, Rohgewinn = 0.00m, hgRoh = 0.00m, Faktor = 0.00m;
            // Stays true until the running gross profit has exceeded the minimum; while it is
            // true, rows add nothing to the sums.
            bool mHG = true;
            ZDTBelege.First();
            while (!ZDTBelege.EOF)
            {
                Umsatz = ZDTBelege.GetDecimal("fpUmsatz") * ZDTBelege.GetInt32("Anteil") / 100;
                Rohgewinn = ZDTBelege.GetDecimal("fpRohgewinn") * ZDTBelege.GetInt32("Anteil") / 100;

                // Anteilsweise Berücksichtigung des Mindestrohertrags bei den Kosten
                decimal iRoh = hgRoh;

                hgRoh += Rohgewinn;

                // With a minimum set, rows below it are left out, and the row that crosses it adds
                // only its share above the minimum. Once mHG is false, or when the minimum is
                // zero, the else branch adds every row in full.
                if (mindestrohertrag != 0 && mHG)
                {
                    if (hgRoh > mindestrohertrag) // Mindestrohertrag ist ueberschritten
                    {
                        mHG = false;
                        Faktor = 1 - ((mindestrohertrag - iRoh) / Rohgewinn);
               
                        // The same factor scales the turnover, so turnover counts in proportion to
                        // the profit above the minimum. Example: minimum 1000, iRoh 800, row
                        // profit 500 and turnover 2000: Faktor 0.6 adds 1200 turnover and 300
                        // profit.
                        hgNetto += Umsatz * Faktor;
                        hgMarge += Rohgewinn * Faktor;
                    }
                }
                else
                {
                    hgNetto += Umsatz;
                    hgMarge += Rohgewinn;
                }
                ZDTBelege.Next();
            }
            // Falls der Mindestrohertrag noch nicht überschritten wird, stimmt diese Gleichung
            // sonst wir der Faktor * Rohgewinn = Mindestrohertrag - hgRoh (also der alte Rohgewinn) verrechnet 
            // UND
            // falls Mindestrohertrag nicht gesetzt ist ... 

            if (WaWiEinrichtung.GetEinrichtung().Abrechnungsablauf == Abrechnungsablauf.AlleBereiche)
            {
                foreach (ProvisionsgruppenEintrag PGE in PG.Provisionsgruppeneinträge)
                {
                    // A Rohgewinn entry is skipped when TestVorrangUmsatz finds a Vorrang-marked
                    // Umsatz entry covering the turnover sum; Umsatz entries are checked the same
                    // way against Vorrang Rohgewinn entries covering the profit sum.
                    if (PGE.ProvisionBasis == ProvisionBasis.Rohgewinn && TestVorrangUmsatz(PG, PGE, hgNetto) == false)
                    {
                        // In AlleBereiche mode, every matching entry pays on the whole sum, so two
                        // overlapping entries both pay.
                        if ((PGE.BetragVon == 0.00m && PGE.BetragBis == 0.00m) ||
                            (PGE.BetragVon <= hgMarge && PGE.BetragBis >= hgMarge))
                        {
                            // Example: a profit sum of 8000 at a rate of 5 pays 400, which is
                            // stored with 8000 as its base amount.
                            Provisionroher = hgMarge * PGE.ProvisionSatz / 100;
                            Provisionnetto += Provisionroher;
                            ProvisionSpeichern(vertreter, VK1, hgMarge, Decimal.Round(Provisionroher, 2), PGE, PG);
                        }
                    }
                    if (PGE.ProvisionBasis == ProvisionBasis.Umsatz && TestVorrangRohgewinn(PG, PGE, hgMarge) == false)
                    {
                        if ((PGE.BetragVon == 0.00m && PGE.BetragBis == 0.00m) ||
                            (PGE.BetragVon <= hgNetto && PGE.BetragBis >= hgNetto))
                        {
                            Provisionroher = hgNetto * PGE.ProvisionSatz / 100;
                            Provisionnetto += Provisionroher;
                            ProvisionSpeichern(vertreter, VK1, hgNetto, Decimal.Round(Provisionroher, 2), PGE, PG);
                        }
                    }
                }
            }
            else
            {
                // Otherwise the entries act as tiers on the sums, in list order. Example: turnover
                // 15000 with Umsatz entries 0-10000 at 2 and 10000-20000 at 3: the first pays
                // 10000 * 2% = 200 and sets hgNettoVerrechnet to 10000, the second pays 5000 * 3%
                // = 150 and brings it to 15000, which stops any later Umsatz entry.
                foreach (ProvisionsgruppenEintrag PGE in PG.Provisionsgruppeneinträge)
                {
                    if ((PGE.ProvisionBasis == ProvisionBasis.Rohgewinn) && TestVorrangUmsatz(PG, PGE, hgNetto) == false)
                    {
                        // The second test stops Rohgewinn entries once the profit sum is fully
                        // settled. Because the settled amount starts at 0, a profit sum of 0 is
                        // never paid.
                        if ((PGE.BetragVon <= hgMarge) && (hgMarge != hgMargeVerrechnet))
                        {
                            if (PGE.BetragVon == 0.00m && PGE.BetragBis == 0.00m)
                            {
                                Provisionroher = hgMarge * PGE.ProvisionSatz / 100;
                                Provisionnetto += Provisionroher;
                                ProvisionSpeichern(vertreter, VK1, hgMarge, Decimal.Round(Provisionroher, 2), PGE, PG);
                                hgMargeVerrechnet += hgMarge;
                            }
                            else
                            if (PGE.BetragBis < hgMarge)
                            {
                                if ((PGE.BetragBis - PGE.BetragVon) > 0)
                                {
                                    // Unlike the margin method, a tier here pays on its own width
                                    // directly rather than on a proportion, and that width is
                                    // stored as the base amount.
                                    Provisionroher = (PGE.BetragBis - PGE.BetragVon) * PGE.ProvisionSatz / 100;
                                    Provisionnetto += Provisionroher;
                                    ProvisionSpeichern(vertreter, VK1, PGE.BetragBis - PGE.BetragVon, Decimal.Round(Provisionroher, 2), PGE, PG);
                                    hgMargeVerrechnet += PGE.BetragBis - PGE.BetragVon;
                                }
                            }
                            else
                            {
                                if ((hgMarge - PGE.BetragVon) > 0)
                                {
                                    Provisionroher = (hgMarge - PGE.BetragVon) * PGE.ProvisionSatz / 100;
                                    Provisionnetto += Provisionroher;
                                    ProvisionSpeichern(vertreter, VK1, hgMarge - PGE.BetragVon, Decimal.Round(Provisionroher, 2), PGE, PG);
                                    hgMargeVerrechnet += hgMarge - PGE.BetragVon;
                                }
                            }
                        }
                    }
                    if (PGE.ProvisionBasis == ProvisionBasis.Umsatz && TestVorrangRohgewinn(PG, PGE, hgMarge) == false)
                    {
                        // Same tier rule as for gross profit, applied to the turnover sum and
                        // tracked in hgNettoVerrechnet.
                        if (PGE.BetragVon <= hgNetto && hgNetto != hgNettoVerrechnet)
                        {
                            if (PGE.BetragVon == 0.00m && PGE.BetragBis == 0.00m)
                            {
                                Provisionroher = hgNetto * PGE.ProvisionSatz / 100;
                                Provisionnetto += Provisionroher;
                                ProvisionSpeichern(vertreter, VK1, hgNetto, Decimal.Round(Provisionroher, 2), PGE, PG);
                                hgNettoVerrechnet += hgNetto;
                            }
                            else
                            if (PGE.BetragBis < hgNetto)
                            {
                                if ((PGE.BetragBis - PGE.BetragVon) > 0)
                                {
                                    Provisionroher = (PGE.BetragBis - PGE.BetragVon) * PGE.ProvisionSatz / 100;
                                    Provisionnetto += Provisionroher;
                                    ProvisionSpeichern(vertreter, VK1, PGE.BetragBis - PGE.BetragVon, Decimal.Round(Provisionroher, 2), PGE, PG);
                                    hgNettoVerrechnet += PGE.BetragBis - PGE.BetragVon;
                                }
                            }
                            else
                            {
                                if ((hgNetto - PGE.BetragVon) > 0)
                                {
                                    Provisionroher = (hgNetto - PGE.BetragVon) * PGE.ProvisionSatz / 100;
                                    Provisionnetto += Provisionroher;
                                    ProvisionSpeichern(vertreter, VK1, hgNetto - PGE.BetragVon, Decimal.Round(Provisionroher, 2), PGE, PG);
                                    hgNettoVerrechnet += hgNetto - PGE.BetragVon;
                                }
                            }
                        }
                    }

                }
                // In tier mode only, a zero total writes empty Umsatz and Rohgewinn records that
                // carry the sums, so the condition still shows up in the list; the AlleBereiche
                // branch writes nothing in that case.
                if (Provisionnetto == 0)
                {
                    ProvisionSpeichernLeer(vertreter, VK1, hgNetto, ProvisionBasis.Umsatz);
                    ProvisionSpeichernLeer(vertreter, VK1, hgMarge, ProvisionBasis.Rohgewinn);
                }
            }
            // The total is rounded once here, so it can differ slightly from the sum of the
            // rounded amounts stored per entry.
            return Decimal.Round(Provisionnetto, 2);
        }
        #endregion 

        /// <summary>
        /// Removes and deletes every unbooked record while keeping the booked ones, then zeroes and
        /// saves the three per-basis totals; Gesamtprovision is left unchanged.
        /// </summary>
        private void ProvisionenLöschen(Vertreter Vertreter)
        {
            int count = Vertreter.Vertreterprovisionen.Count;
            for (int i = 0; i < count; i++)
            {
                VertreterProvision VP = (VertreterProvision)Vertreter.Vertreterprovisionen[i];
                if (!VP.Verbucht) // Darf nur Provisionen löschen, die noch nicht verbucht wurden
                {
                    // Removing an item shifts later items down one place, so both the index and
                    // the count are decreased to read the next item at the same index. Example:
                    // with records booked, unbooked, unbooked, index 1 is removed twice before the
                    // loop ends.
                    Vertreter.Vertreterprovisionen.Remove(VP);
                    i--;
                    count--;
                    VP.Delete();
                }
            }

            Vertreter.ProvisionAufMarge = 0.00m;
            Vertreter.ProvisionAufUmsatz = 0.00m;
            Vertreter.ProvisionAufRohgewinn = 0.00m;
            Vertreter.Save_Provision();
        }

        /// <summary>
        /// Builds one commission record and saves it immediately, then adds it to the provision
        /// list of the representative held in the field; Betrag is the amount the commission was
        /// computed on. Without a condition, the type text is the translated direct-assignment
        /// label; otherwise it joins the condition type's name and its object range.
        /// </summary>
        private void ProvisionSpeichern(Vertreter vertreter, VertreterKonditionen VK1, decimal Betrag, decimal Provision, ProvisionsgruppenEintrag PGE, Provisionsgruppen PG)
        {
            vertreterprovision = new VertreterProvision(vertreter);
            vertreterprovision.VertreterID = vertreter.ID;
            vertreterprovision.Umsroh = Betrag;
            vertreterprovision.Provisionsart = VK1 != null ? VK1.KonditionenTyp.Bezeichnung + " " + VK1.ObjektVon + " - " + VK1.ObjektBis :
                Sprachtools.Translate("Direktzuweisung");
            vertreterprovision.Progruppe = PG.Bezeichnung;
            vertreterprovision.Provproz = PGE.ProvisionSatz;
            vertreterprovision.ProvVon = PGE.BetragVon;
            vertreterprovision.ProvBis = PGE.BetragBis;
            vertreterprovision.Provision = Provision;
            vertreterprovision.ProvisionBasis = PGE.ProvisionBasis;
            // The calculation date is the date part of the time obtained from the database
            // connection.
            vertreterprovision.dateBerechnung = new ZephirDate(dbConn.GetDateTime(false).Date);
            vertreterprovision.Save();
            this.vertreter.Vertreterprovisionen.Add(vertreterprovision);
        }

        /// <summary>
        /// Writes a zero record for one basis, with a translated unassigned group label and zero
        /// rate and range, so a condition or direct assignment without commission still leaves a
        /// row for that basis.
        /// </summary>
        private void ProvisionSpeichernLeer(Vertreter Vertreter, VertreterKonditionen VK1, decimal Betrag, ProvisionBasis Basis)
        {
            vertreterprovision = new VertreterProvision(Vertreter);
            vertreterprovision.VertreterID = Vertreter.ID;
            vertreterprovision.Umsroh = Betrag;
            vertreterprovision.Provisionsart = VK1 != null ? VK1.KonditionenTyp.Bezeichnung + " " + VK1.ObjektVon + " - " + VK1.ObjektBis :
                Sprachtools.Translate("Direktzuweisung");
            vertreterprovision.Progruppe = Sprachtools.Translate("nicht zugewiesen");
            vertreterprovision.Provproz = 0.00m;
            vertreterprovision.ProvVon = 0.00m;
            vertreterprovision.ProvBis = 0.00m;
            vertreterprovision.Provision = 0.00m;
            vertreterprovision.ProvisionBasis = Basis;
            vertreterprovision.dateBerechnung = new ZephirDate(dbConn.GetDateTime(false).Date);
            vertreterprovision.Save();
            // Unlike ProvisionSpeichern, this adds the record to the list of the representative
            // passed in; every call in this class passes the field's instance.
            Vertreter.Vertreterprovisionen.Add(vertreterprovision);
        }

        // ist 'Vorrang' in Provisionsgruppe wird momentan nicht unterstützt
        private bool TestVorrangMarge(Provisionsgruppen PG, ProvisionsgruppenEintrag PGE, decimal Marge)
        {
            return false;
        }

        /// <summary>
        /// Tells whether an Umsatz entry must give way; in this class it is called only for Umsatz
        /// entries. It returns false when the entry itself is marked Vorrang, and otherwise true if
        /// any Rohgewinn entry whose range covers the value, or is 0 to 0, is marked Vorrang.
        /// Example: a profit sum of 5000 and a Vorrang Rohgewinn entry 0-10000 make every
        /// non-Vorrang Umsatz entry skip.
        /// </summary>
        private bool TestVorrangRohgewinn(Provisionsgruppen PG, ProvisionsgruppenEintrag PGE, decimal Rohgewinn)
        {
            // ist 'Vorrang' bei dem aktuellen Eintrag gesetzt
            if ((PGE.Eintragverkn == EintragVerknüpfung.Vorrang))
                return false;

            // ist ein Eintrag mit 'Vorrang' vorhanden
            foreach (ProvisionsgruppenEintrag NewPGE in PG.Provisionsgruppeneinträge)
            {
                if (NewPGE.ProvisionBasis == ProvisionBasis.Rohgewinn)
                {
                    if (((NewPGE.BetragVon == 0.00m && NewPGE.BetragBis == 0.00m) || 
                         (NewPGE.BetragVon <= Rohgewinn && NewPGE.BetragBis >= Rohgewinn)))
                    {
                        if ((NewPGE.Eintragverkn == EintragVerknüpfung.Vorrang))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Mirror of TestVorrangRohgewinn, called for Rohgewinn entries: it looks for a Vorrang
        /// Umsatz entry whose range covers the turnover value or is 0 to 0.
        /// </summary>
        private bool TestVorrangUmsatz(Provisionsgruppen PG, ProvisionsgruppenEintrag PGE, decimal Umsatz)
        {
            // ist 'Vorrang' bei dem aktuellen Eintrag gesetzt
            if ((PGE.Eintragverkn == EintragVerknüpfung.Vorrang))
                return false;
            
            // ist ein Eintrag mit 'Vorrang' vorhanden               
            foreach (ProvisionsgruppenEintrag NewPGE in PG.Provisionsgruppeneinträge)
            {
                if (NewPGE.ProvisionBasis == ProvisionBasis.Umsatz)
                {
                    if (((NewPGE.BetragVon == 0.00m && NewPGE.BetragBis == 0.00m) || 
                         (NewPGE.BetragVon <= Umsatz && NewPGE.BetragBis >= Umsatz)))
                    {
                        if ((NewPGE.Eintragverkn == EintragVerknüpfung.Vorrang))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
	}
}
