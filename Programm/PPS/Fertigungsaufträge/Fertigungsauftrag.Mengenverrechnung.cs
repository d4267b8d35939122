/*
 * Recalculates the planned quantities of a production order and its positions, and holds the
 * related editing operations. MengenVerrechnen sets the order quantities and hands the total to
 * the main position. It then runs the backward matrix calculation and goes through the
 * sub-assembly positions, deleting, updating, recursively recalculating or creating their
 * sub-orders. MengenVerrechnenIntern recalculates the child operations of one technology position
 * from last to first: run counts, times, material and assembly quantities, with times and costs
 * summed into the parent. IsLoading is shared state that MengenVerrechnen raises and then restores
 * to the caller's value, including across its recursive calls on sub-orders.
 */
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PPS.Einrichtung;
using PPS.Enumerations;
using PPS.Fertigungsaufträge.Lagerverwaltung;
using PPS.PPSUtils;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.Kalkulation;
using PPS.Planung.Technologien.Logging;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace PPS.Fertigungsaufträge
{
    public partial class Fertigungsauftrag : ILockableDatensatz, ICustomizedRecord
    {
        #region Methoden

        /// <summary>
        /// Sets the main position to the new total quantity and recalculates target quantities
        /// backwards through the matrix. For every sub-assembly
        /// position that is not the main position, it then deletes, updates or creates the
        /// sub-order. SaveArt decides what is saved along the way.
        /// </summary>
        public void MengenVerrechnen(int SaveArt, WertEinheit WeSollMenge, WertEinheit WeZusatzMenge, bool BAusschussNachProduktionsmenge)
        {
            // The caller's value is captured first so that the finally block hands back exactly
            // what the caller had, not false. This matters because MengenVerrechnen calls itself
            // on sub-orders, and each level restores its own caller's state.
            var isLoadingAltWert = IsLoading;//Für weiter verschachtelte Funktionen hinterlegen für IsLoading, gelegentlich muss man IsLoading hochsetzen aber ggf. von einer übergeordneten Funktion her war das nicht gewollt.
            try
            {
                IsLoading = true;//Muss hier auf true gesetzt werden, um Abbruch wenn AG in verschachtelter FAPkommt und RecordChanged ausgelöst wird zu versuchen alle Mengen ohne Zwischenspeichern zu verrechnen ist später zu teuer.
                AusschussNachProduktionsmenge = BAusschussNachProduktionsmenge;
                // A null target quantity falls back to a default-constructed WertEinheit, so
                // Sollmenge is never null when its unit is read for Zusatzmenge below.
                if (WeSollMenge is null)
                {
                    WeSollMenge = new WertEinheit();
                }

                Sollmenge = WeSollMenge;

                if (vorkalkulation != null)
                {
                    // Adding zero leaves the value unchanged; the only effect is the assignment
                    // through the property setter.
                    vorkalkulation.FaktorFremdleistung += Decimal.Zero;
                }

                // A null argument keeps the existing additional quantity. Only when none exists is
                // it created as zero in the unit of Sollmenge, so both quantities share a unit.
                if (WeZusatzMenge is null)
                {
                    if (Zusatzmenge is null)
                    {
                        Zusatzmenge = new WertEinheit(decimal.Zero, Sollmenge.AktEinheit);
                    }
                }
                else
                {
                    Zusatzmenge = WeZusatzMenge;
                }

                // The main position carries the whole quantity of this order, as when the order is
                // created from its technology.
                if (HauptPosition != null)
                {
                    HauptPosition.SollGesamtmenge = MengeGesamt;
                }

                var matrixCalculator = new FertigungsauftragsMatrix(this);

                // The flag passed in is true for every SaveArt except NICHT_SPEICHERN. The loop
                // below reads each position's SollMengeEF after this call, so the backward
                // calculation has to run first.
                matrixCalculator.BerechneSollMengenRückwärts(SaveArt != NICHT_SPEICHERN, AusschussNachProduktionsmenge);
                var positionen = GetAllePositionen();
                foreach (var fap in positionen)
                {
                    // Only technology positions other than the main position can own a sub-order.
                    // Material and resource positions are passed over.
                    if (!fap.IstHauptPosition && fap.Typ == FapTyp.Technologie)
                    {
                        var unterauftrag = GetUnterAuftrag(fap);
                        //noch keine Bestellungen für den Unterauftrag -> kann jetzt gelöscht werden.
                        if (unterauftrag != null && fap.IsHidden) //noch keine Bestellungen für den Unterauftrag -> kann jetzt gelöscht werden.
                        {
                            // After deleting, the cached sub-order list is reset so that later
                            // lookups do not see the removed sub-order.
                            DeleteUnteraufträge(unterauftrag, fap);
                            ResetUnteraufträge();
                        }
                        else
                        {
                            #region Wahre, noch nicht eingesteuerte Fremdleistung - auf SET muss in jedem Fall geachtet werden, Bestellungen -> eine Bestellung kann im Nachhinein aufgesplittet werden!

                            // Sub-orders already in status Eingesteuert keep their quantities.
                            // Only sub-orders that are not yet released are rewritten here.
                            if (unterauftrag is not null && unterauftrag.Status != FertigungsauftragStatus.Eingesteuert)
                            {
                                if (unterauftrag.HauptPosition != null)
                                {
                                    // The sub-order's main position takes over this position's
                                    // own-production quantity as both total and EF quantity. Its
                                    // FF share is zero, in the unit of this position's total.
                                    unterauftrag.HauptPosition.SollGesamtmenge = fap.SollMengeEF;
                                    unterauftrag.HauptPosition.SollMengeEF = fap.SollMengeEF;
                                    unterauftrag.HauptPosition.SollMengeFF = new WertEinheit(0.0m, fap.SollGesamtmenge.AktEinheit); //Soll-Menge soll -> Soll-Menge FF soll auf 0 gesetzt werden
                                }

                                unterauftrag.Sollmenge = fap.SollMengeEF;
                                unterauftrag.MinSollmenge = fap.SollMengeEF;
                                // This is a recursive call, so deeper sub-order levels are
                                // recalculated before this sub-order is checked and saved. Passing
                                // null as the additional quantity keeps the sub-order's existing
                                // Zusatzmenge, or zero if it has none.
                                unterauftrag.MengenVerrechnen(SaveArt, fap.SollMengeEF, null, BAusschussNachProduktionsmenge);
                                // The sub-order is scheduled to finish by the desired start of
                                // this order.
                                unterauftrag.WunschEnde = WunschStart;

                                // The warning flag is overwritten on every pass: it is true
                                // exactly when this order has a pre-calculation.
                                unterauftrag.TechnologieGeändertWarnung = (vorkalkulation != null);

                                // A sub-order whose recalculated target is zero is deleted instead
                                // of saved.
                                if (unterauftrag.Sollmenge.Wert == 0.0m)
                                {
                                    DeleteUnteraufträge(unterauftrag, fap);
                                    ResetUnteraufträge();
                                }
                                else
                                {
                                    // Only POSITIONEN_UND_UA_SPEICHERN saves the sub-order here.
                                    // With the other modes the changes stay in memory.
                                    if (SaveArt == POSITIONEN_UND_UA_SPEICHERN)
                                    {
                                        unterauftrag.Save();
                                    }
                                }
                            }

                            #endregion Wahre, noch nicht eingesteuerte Fremdleistung - auf SET muss in jedem Fall geachtet werden, Bestellungen -> eine Bestellung kann im Nachhinein aufgesplittet werden!

                            //neue Fremdleistungen
                            if (unterauftrag is null && fap.SollMengeEF.Wert != 0.0m)
                            {
                                // Both this lookup and the loop below pick the first assembly
                                // position whose TechnologieID equals the position's
                                // KomponentenID. If none matches, bgp keeps whatever
                                // ErsteOderStandard returned.
                                BaugruppenPosition bgp = fap.TechPosition.BaugruppenCollection.ErsteOderStandard<BaugruppenPosition>(pos =>
                                {
                                    return fap.KomponentenID == pos.TechnologieID;
                                });
                                foreach (BaugruppenPosition pos in fap.TechPosition.BaugruppenCollection)
                                {
                                    if (fap.KomponentenID == pos.TechnologieID)
                                    {
                                        bgp = pos;
                                        break;
                                    }
                                }

                                // The new sub-order is linked to this order by ID and gets the
                                // position's own-production quantity, the matching assembly
                                // position, the scrap mode and the order type as an int.
                                var neuerAuftrag = CreateUnterauftrag(ID, fap, fap.SollMengeEF.Wert, bgp, AusschussNachProduktionsmenge, (int)FertigungsauftragTyp);
                                if (neuerAuftrag is not null)
                                {
                                    // Print options come from the PPS setup. The sub-order is
                                    // saved before its own recalculation, which runs with
                                    // NUR_POSITIONEN_SPEICHERN and therefore does not save the
                                    // sub-order itself.
                                    neuerAuftrag.Druckoptionen = PPSEinrichtung.GetEinrichtung().FAPrintOptions.ID;
                                    neuerAuftrag.Save();
                                    neuerAuftrag.MengenVerrechnen(NUR_POSITIONEN_SPEICHERN, neuerAuftrag.Sollmenge, neuerAuftrag.Zusatzmenge, neuerAuftrag.AusschussNachProduktionsmenge);
                                    // The new sub-order then creates its own sub-orders, one level
                                    // further down.
                                    neuerAuftrag.CreateUnteraufträge(false, false);
                                    // The cached sub-order list of this order is emptied after
                                    // each newly created sub-order.
                                    unterAufträge.Clear();
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs on success and on exceptions alike, so a failed nested calculation never
                // leaves IsLoading raised.
                IsLoading = isLoadingAltWert;//Für weiter verschachtelte Funktionen wieder den vorherigen setzen.
            }
        }

        /// <summary>
        /// Recalculates the children of one technology position and saves the parent only when Save
        /// is true. The parent must be non-null and of type Technologie, otherwise an exception is
        /// thrown before anything is changed. The parent's quantities are first converted to the
        /// lot-size unit. Each child operation then gets runs, good and total quantities, EF/FF
        /// split and times, and its material and assembly children are recalculated. Times and
        /// costs are summed back into the parent.
        /// </summary>
        public void MengenVerrechnenIntern(FertigungsauftragPosition FapParent, bool Save)
        {
            #region Argumentexceptions
            if (FapParent == null) throw new ArgumentNullException("fap");
            if (FapParent.Typ != FapTyp.Technologie) throw new ArgumentException(Sprachtools.Translate("Mengen können nur für Technologien verrechnet werden."), Sprachtools.Translate("fap"));
            #endregion

            // Only the EF unit is compared. When it differs from the unit of the technology's lot
            // size, all ten quantity fields of the parent are converted to that unit, so the
            // following arithmetic works in a single unit.
            if (FapParent.SollMengeEF.AktEinheit.ID != Technologie.Losgröße.AktEinheit.ID)
            {
                //Einheitenkollisionen auflösen:
                FapParent.SollMengeEF = FapParent.SollMengeEF.Convert(Technologie.Losgröße.AktEinheit);
                FapParent.SollGesamtmenge = FapParent.SollGesamtmenge.Convert(Technologie.Losgröße.AktEinheit);
                FapParent.IstMenge = FapParent.IstMenge.Convert(Technologie.Losgröße.AktEinheit);
                FapParent.SollMengeFF = FapParent.SollMengeFF.Convert(Technologie.Losgröße.AktEinheit);
                FapParent.Entnahme = FapParent.Entnahme.Convert(Technologie.Losgröße.AktEinheit);
                FapParent.Eingelagert = FapParent.Eingelagert.Convert(Technologie.Losgröße.AktEinheit);
                FapParent.IstAusschuss = FapParent.IstAusschuss.Convert(Technologie.Losgröße.AktEinheit);
                FapParent.Nacharbeit = FapParent.Nacharbeit.Convert(Technologie.Losgröße.AktEinheit);
                FapParent.IstMehrmenge = FapParent.IstMehrmenge.Convert(Technologie.Losgröße.AktEinheit);
                FapParent.SollMengeLager = FapParent.SollMengeLager.Convert(Technologie.Losgröße.AktEinheit);
            }

            // The parent's times and cost are zeroed because they are rebuilt below as sums over
            // the children.
            FapParent.SollzeitTWP.Wert = decimal.Zero;
            FapParent.SollzeitTMP.Wert = decimal.Zero;
            FapParent.SollzeitTS.Wert = decimal.Zero;
            FapParent.SollKosten = decimal.Zero;

            // Both values carry over between iterations. vorherigeGesamtMenge is updated by ref
            // inside the calculator, and ausschuss holds the scrap ratio of the child processed
            // just before.
            decimal vorherigeGesamtMenge = decimal.Zero, ausschuss = decimal.Zero;

            // The children are walked from last to first, so the carried quantity and scrap ratio
            // always come from the operation that follows the current one.
            for (int i = FapParent.UnterPositionen.Count - 1; i >= 0; --i)
            {
                FertigungsauftragPosition fap = FapParent.UnterPositionen[i];

                //Variablen
                TechnologiePosition tpos = fap.TechPosition;
                decimal anz = decimal.Zero;

                WertEinheit mZut = null;

                WertEinheit fixAusschuss = tpos.Arbeitsgang.Eigenleistung.AusschussObjekt.AusschussFix;
                // The scrap percentage is clamped to the range 0 to 99.9999. For example, 120
                // becomes 99.9999 and -5 becomes 0, so the rate always stays below 100.
                decimal AusschussProzent = Math.Max(Math.Min(99.9999m, tpos.Arbeitsgang.Eigenleistung.AusschussObjekt.AusschussQuote), 0.0m);

                // A negative carried quantity is reset to zero (default(decimal)) before it is
                // passed on.
                if (vorherigeGesamtMenge < decimal.Zero) vorherigeGesamtMenge = default(decimal);
                // anz is the return value, while vorherigeGesamtMenge and mZut are updated through
                // their ref parameters for this child and the next.
                anz = MengenVerrechner.ArbeitsgangSollMehrMengeBerechnen(this.Technologie.Losgröße, FapParent.SollGesamtmenge, tpos.BearbeitungsMenge, tpos.BenötigteMenge, tpos.MengeFix, fixAusschuss, AusschussProzent, true, this.Technologie.AusschussNachProduktionsmenge, ref vorherigeGesamtMenge, ref mZut);

                decimal AktivitaetenNochZuRechnen = anz, factor;
                // Runs = anz × MengeVar + MengeFix, clamped at zero. For example, anz 10, MengeVar
                // 0.5 and MengeFix 2 give 7 runs, while a negative result gives 0.
                factor = AktivitaetenNochZuRechnen * tpos.MengeVar;
                factor = factor + tpos.MengeFix;
                if (factor < 0) fap.SollAgDurchläufe = 0;
                else fap.SollAgDurchläufe = factor;

                fap.SollGutmenge = tpos.BearbeitungsMenge * mZut;
                // The total quantity is computed from the parent's total, anz, the scrap settings
                // and the ratio carried over from the following child.
                fap.SollGesamtmenge = MengenVerrechner.SollMengeBerechnen(fap, this.Technologie.Losgröße, FapParent.SollGesamtmenge, tpos.BenötigteMenge, anz, fixAusschuss, AusschussProzent, ausschuss);

                // These rebuilds keep each stored value and only attach the unit of the new total.
                // The numbers are relabeled, not converted.
                fap.IstMenge = new WertEinheit(fap.IstMenge.Wert, fap.SollGesamtmenge.AktEinheit);
                fap.Nacharbeit = new WertEinheit(fap.Nacharbeit.Wert, fap.SollGesamtmenge.AktEinheit);
                fap.IstMehrmenge = new WertEinheit(fap.IstMehrmenge.Wert, fap.SollGesamtmenge.AktEinheit);
                fap.SollMengeEF = new WertEinheit(fap.SollMengeEF.Wert, fap.SollGesamtmenge.AktEinheit);
                fap.SollMengeFF = new WertEinheit(fap.SollMengeFF.Wert, fap.SollGesamtmenge.AktEinheit);
                fap.SollMengeLager = new WertEinheit(fap.SollMengeLager.Wert, fap.SollGesamtmenge.AktEinheit);
                fap.IstAusschuss = new WertEinheit(fap.IstAusschuss.Wert, fap.SollGesamtmenge.AktEinheit);
                fap.Entnahme = new WertEinheit(fap.Entnahme.Wert, fap.SollGesamtmenge.AktEinheit);
                fap.Eingelagert = new WertEinheit(fap.Eingelagert.Wert, fap.SollGesamtmenge.AktEinheit);

                //0 abfangen
                if (fap.SollGesamtmenge is not null && fap.SollGesamtmenge.Wert != 0.0m) ausschuss = 1.0m - fap.SollGutmenge.Wert / fap.SollGesamtmenge.Wert;

                // The ratio computed just above (good 90 of total 100 gives 0.1) keeps its
                // previous value when the total is zero. Own-production operations put the whole
                // total into EF and set FF to zero.
                if (tpos.CanEigenleistung)
                {
                    fap.SollMengeEF = fap.SollGesamtmenge;
                    fap.SollMengeFF = new WertEinheit(0.0m, fap.SollGesamtmenge.AktEinheit);
                    if (tpos.Arbeitsgang.Eigenleistung.Zeitobjekt.TWP is not null)
                    {
                        // TWP and TMP are multiplied by the number of runs. TS below is taken over
                        // unscaled, once per operation.
                        fap.SollzeitTWP = tpos.Arbeitsgang.Eigenleistung.Zeitobjekt.TWP * fap.SollAgDurchläufe;
                    }
                    if (tpos.Arbeitsgang.Eigenleistung.Zeitobjekt.TMP is not null)
                    {
                        fap.SollzeitTMP = tpos.Arbeitsgang.Eigenleistung.Zeitobjekt.TMP * fap.SollAgDurchläufe;
                    }
                    if (tpos.Arbeitsgang.Eigenleistung.Zeitobjekt.TS is not null)
                    {
                        fap.SollzeitTS = tpos.Arbeitsgang.Eigenleistung.Zeitobjekt.TS;
                    }
                }
                else
                {
                    // Operations without own production put the whole total into FF and set EF to
                    // zero. Their times are not recalculated here.
                    fap.SollMengeFF = fap.SollGesamtmenge;
                    fap.SollMengeEF = new WertEinheit(0.0m, fap.SollGesamtmenge.AktEinheit);
                }

                // Every material and assembly child of the operation is recomputed from the
                // matching entries of the operation's technology position.
                foreach (FertigungsauftragPosition fpos in fap.UnterPositionen)
                {
                    if (fpos.Typ == FapTyp.Material)
                    {
                        foreach (MaterialPosition pos in fap.TechPosition.MaterialCollection)
                        {
                            if (fpos.KomponentenID == pos.VariantenID)
                            {
                                // Since Geklammerte Einzelteile is always MatID 1 we have to make sure to compare the exact
                                // materialzuordnung position
                                if (pos.VariantenID != 1 || pos.MatZuOrdnungID == fpos.TechPosMatZuordnungID)
                                {
                                    // The conversion factor starts as zero in the unit of the
                                    // variable quantity. It becomes MaterialFaktor in the PPS unit
                                    // only when VariantenID is above 1 and a PPS unit ID other
                                    // than -1 is found.
                                    WertEinheit umrechFaktor = new WertEinheit(0, pos.GetMengeVar().AktEinheit);

                                    if (pos.VariantenID > 1)
                                    {
                                        int ppseId = KalkulationMatrix.GetPPSEinheitID(pos.VariantenID);

                                        if (ppseId != -1)
                                            umrechFaktor = new WertEinheit(pos.MaterialFaktor, EinheitenTabelle.GetEinheitByID(ppseId));
                                    }

                                    // The reference is the operation's total quantity when the
                                    // material refers to the output size, otherwise the number of
                                    // runs. For example, with total 100 and 7 runs the reference
                                    // is 100 or 7.
                                    decimal bezugsAnzahl = pos.MaterialBaugruppenBezug == MatBgBezug.BezugAufAusbringgröße ? fap.SollGesamtmenge.Wert : fap.SollAgDurchläufe;

                                    fpos.SollGesamtmenge = KalkulationMatrix.BerechneMaterialMenge(bezugsAnzahl, pos.GetMengeVar(), pos.MengeFix, umrechFaktor);

                                    // das Material darf keine negativen Werte bekommen
                                    if (fpos.SollGesamtmenge.Wert < decimal.Zero) fpos.SollGesamtmenge.Wert = decimal.Zero;
                                    // A material's whole quantity is planned from stock, so the
                                    // stock quantity equals the total. The remaining fields are
                                    // then brought to the total's unit.
                                    fpos.SollMengeLager = fpos.SollGesamtmenge;
                                    fpos.IstMenge.ConvertToNoException(fpos.SollGesamtmenge.AktEinheit);
                                    fpos.Nacharbeit.ConvertToNoException(fpos.SollGesamtmenge.AktEinheit);
                                    fpos.IstMehrmenge.ConvertToNoException(fpos.SollGesamtmenge.AktEinheit);
                                    fpos.SollMengeEF.ConvertToNoException(fpos.SollGesamtmenge.AktEinheit);
                                    fpos.SollMengeFF.ConvertToNoException(fpos.SollGesamtmenge.AktEinheit);
                                    fpos.SollMengeLager.ConvertToNoException(fpos.SollGesamtmenge.AktEinheit);
                                    fpos.IstAusschuss.ConvertToNoException(fpos.SollGesamtmenge.AktEinheit);
                                    fpos.Entnahme.ConvertToNoException(fpos.SollGesamtmenge.AktEinheit);
                                    fpos.Eingelagert.ConvertToNoException(fpos.SollGesamtmenge.AktEinheit);
                                    // Marks the material position as changed so that a later save
                                    // of the parent includes it.
                                    fpos.SetModified();
                                }
                            }
                        }
                    }
                    else if (fpos.Typ == FapTyp.Technologie)
                    {
                        foreach (BaugruppenPosition pos in fap.TechPosition.BaugruppenCollection)
                        {
                            if (fpos.KomponentenID == pos.TechnologieID)
                            {
                                decimal bezugsAnzahl = pos.MaterialBaugruppenBezug == MatBgBezug.BezugAufAusbringgröße ? fap.SollGesamtmenge.Wert : fap.SollAgDurchläufe;
                                // Assemblies use the same reference rule as materials but no
                                // conversion factor (null).
                                fpos.SollGesamtmenge = KalkulationMatrix.BerechneMaterialMenge(bezugsAnzahl, pos.GetMengeVar(), pos.MengeFix, null);

                                // die Baugruppe darf keine negativen Werte bekommen
                                if (fpos.SollGesamtmenge.Wert < decimal.Zero) fpos.SollGesamtmenge.Wert = decimal.Zero;

                                // Own-production assemblies are fully covered through EF with
                                // nothing from stock. When the assembly is neither own-produced
                                // nor purchasable, EF and stock quantity keep their previous
                                // values.
                                if (pos.CanEigenleistung)
                                {
                                    fpos.SollMengeEF = fpos.SollGesamtmenge;
                                    fpos.SollMengeLager = new WertEinheit(0.0m, fpos.SollGesamtmenge.AktEinheit);
                                }
                                else if (pos.CanEinkauf)
                                {
                                    // Genug Bestand für die Bestellung?
                                    if (fpos.WaWiArtikel.VerfügbarerLagerbestand < fpos.SollGesamtmenge)
                                    {
                                        // Menge wird aufgeteilt aus Bestand und Bestellung
                                        // Bestellmenge darf nicht negativ sein!
                                        decimal amountFromDepot = Math.Max(fpos.WaWiArtikel.VerfügbarerLagerbestand.Wert, 0.0m);
                                        // Stock is used first and the rest is ordered, both
                                        // clamped at zero. For example, stock 30 and need 100 give
                                        // 30 from stock and 70 ordered, while stock -5 gives 0 and
                                        // 100.
                                        decimal amountOrder = Math.Max(fpos.SollGesamtmenge.Wert - amountFromDepot, 0.0m);

                                        fpos.SollMengeLager = new WertEinheit(amountFromDepot, fpos.SollGesamtmenge.AktEinheit);
                                        fpos.SollMengeEF = new WertEinheit(amountOrder, fpos.SollGesamtmenge.AktEinheit);
                                    }
                                    else
                                    {
                                        // alles aus Lager
                                        fpos.SollMengeLager = fpos.SollGesamtmenge;
                                        fpos.SollMengeEF = new WertEinheit(0.0m, fpos.SollGesamtmenge.AktEinheit);
                                    }
                                }
                                fpos.IstMenge.ConvertToNoException(fpos.SollGesamtmenge.AktEinheit);
                                fpos.Nacharbeit.ConvertToNoException(fpos.SollGesamtmenge.AktEinheit);
                                fpos.IstMehrmenge.ConvertToNoException(fpos.SollGesamtmenge.AktEinheit);
                                fpos.SollMengeEF.ConvertToNoException(fpos.SollGesamtmenge.AktEinheit);
                                fpos.SollMengeFF.ConvertToNoException(fpos.SollGesamtmenge.AktEinheit);
                                fpos.SollMengeLager.ConvertToNoException(fpos.SollGesamtmenge.AktEinheit);
                                fpos.IstAusschuss.ConvertToNoException(fpos.SollGesamtmenge.AktEinheit);
                                fpos.Entnahme.ConvertToNoException(fpos.SollGesamtmenge.AktEinheit);
                                fpos.Eingelagert.ConvertToNoException(fpos.SollGesamtmenge.AktEinheit);
                                fpos.SetModified();
                            }
                        }
                    }
                }
                // Times and costs of every child are added to the parent. For operations without
                // own production, the child's existing times are summed unchanged.
                FapParent.SollzeitTWP = FapParent.SollzeitTWP + fap.SollzeitTWP;
                FapParent.SollzeitTMP = FapParent.SollzeitTMP + fap.SollzeitTMP;
                FapParent.SollzeitTS = FapParent.SollzeitTS + fap.SollzeitTS;
                FapParent.SollKosten = FapParent.SollKosten + fap.SollKosten;
                fap.SetModified();
            }

            // The parent and the order are only marked as changed; they are written only when Save
            // is true.
            FapParent.SetModified();
            SetModified();

            if (Save)
            {
                FapParent.Save(ID, true);
            }
        }

        /// <summary>
        /// Returns the earliest non-null MHD among the material withdrawal slip positions. The
        /// result is null when there is no slip, no positions or no MHD, and for equal dates the
        /// first one found is kept.
        /// </summary>
        public ZephirDate MHDBestimmen()
        {
            ZephirDate nextMHD = null;

            if (MaterialEntnahmeSchein != null && MaterialEntnahmeSchein.Positionen != null)
            {
                foreach (var pos in MaterialEntnahmeSchein.Positionen)
                {
                    if (pos.MHD != null)
                    {
                        if (nextMHD == null || pos.MHD < nextMHD)
                        {
                            nextMHD = pos.MHD;
                        }
                    }
                }
            }

            return nextMHD;
        }

        public void NeuePositionAnfügen(FertigungsauftragPosition FapParent)
        {
            // Operations can only be added to orders that are already saved and still in status
            // Erstellt or Ausgesteuert. Otherwise the method returns silently.
            if (IsNew) { return; }
            if (this.Status != FertigungsauftragStatus.Erstellt && this.Status != FertigungsauftragStatus.Ausgesteuert) { return; }

            if (FapParent.Typ != FapTyp.Technologie)
            {
                VerweisManager.SendMessage(Sprachtools.Translate("Das Anfügen eines Arbeitsgangs ist nur an die zu produzierende Technologie möglich"));
                return;
            }

            try
            {
                MessageOption mo = MessageOption.Ok;

                // The dialog reopens after each confirmed operation, so several can be added in a
                // row. Any other dialog result ends the loop.
                while (mo == MessageOption.Ok)
                {
                    // Each round creates a fresh technology position and registers it in the
                    // collection before the dialog opens. The dialog receives the next position
                    // number under HauptPosition.
                    TechnologiePosition tpos = new PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition(Technologie.Positioncollection, Technologie);
                    Technologie.Positioncollection.UpdateSinglePosition(tpos, false);
                    tpos.IsNew = true;
                    var result = Daten.Pps.VerweisManager.Instanz.ShowTechArbeitsgangAddDlg(tpos, Technologie, 0, true, GetNextPosNummerInt(HauptPosition), tpd_Closing, false);

                    mo = result.Option;

                    // IsNew is reset whatever the dialog returned.
                    tpos.IsNew = false;
                    if (mo == MessageOption.Ok)
                    {
                        Technologie.Positioncollection.UpdateSinglePosition(tpos, true);
                        // When the position contains customer-provided material, answering No
                        // removes it again and leaves the method, ending the loop.
                        if (tpos.CheckTechPosaufKBS())
                        {
                            if (VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Diese Technologieposition enthält eine Kundenbeistellung.\r\nEs können nur Kundenbeistellungen von Kunden des entsprechenden Auftrags verwendet werden.\r\nWollen Sie diesen Arbeitsgang wirklich hinzufügen?"), Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            {
                                Technologie.Positioncollection.Remove(tpos);
                                return;
                            }
                        }

                        // The warning stays false without a pre-calculation. With one, it becomes
                        // true if it was already set or if the dialog's second value is true.
                        TechnologieGeändertWarnung = (vorkalkulation != null && (TechnologieGeändertWarnung || result.Value.Item2));

                        result.Value.Item1.UpdateDatensatz();
                        // The order position is created under FapParent and saved with this
                        // order's ID before resources, material and assemblies are taken over.
                        FertigungsauftragPosition fap = new FertigungsauftragPosition(this, tpos, FapParent);
                        fap.Save(ID, true);

                        int sortPos = 0;

                        // sortPos is threaded through the three take-over steps, so the new
                        // children are numbered in one continuous sequence.
                        sortPos = UebernahmeRessourcen(sortPos, fap);
                        sortPos = UebernahmeMaterial(sortPos, fap);
                        UebernahmeBaugruppe(sortPos, fap);

                        try
                        {
                            // When the recalculation throws, the exception is swallowed and only
                            // the main position is saved.
                            MengenVerrechnen(FapParent, NUR_POSITIONEN_SPEICHERN);//Fehler, wenn keine Mengen für neue UA angelegt werden könnten.
                        }
                        catch
                        {
                            HauptPosition.Save(ID, true);
                        }
                    }
                    else
                    {
                        // On cancel, the unused technology position is taken out of the collection
                        // again.
                        Technologie.Positioncollection.Remove(tpos);
                    }
                    // The history entry is written after both branches, whenever the position has
                    // an operation and a non-zero position number.
                    if (tpos != null && tpos.Arbeitsgang != null && tpos.PositionsNummer != 0)
                        History.SaveLogInfo(VolleNummer + ": " + Sprachtools.Translate("Arbeitsgang hinzugefügt") + " " + Sprachtools.Translate("AG-Nr.") + ":" + tpos.Arbeitsgang.ArbeitsgangNummer + " " + Sprachtools.Translate("Pos.Nr.") + ":" + tpos.PositionsNummer.ToString() + " \"" + tpos.Arbeitsgang.Bezeichnung + "\"", this, HistoryTables.Fertigungsauftrag);
                }
            }
            catch (Exception)
            {
                // Any exception in the loop ends it with one generic message.
                VerweisManager.SendMessage(Sprachtools.Translate("Es ist ein Fehler beim Anlegen der Fertigungsauftragposition aufgetreten!"));
            }
        }

        /// <summary>
        /// Öffnet den Blätter Dialog für die Fertigungsposition und erlaubt das Blättern von einer zur nächsten/vorherigen Position.
        /// </summary>
        /// <param name="Fap">Die Fertigungsposition die im Dialog angezeigt; beginnt.</param>
        /// <param name="Typ">Der Typ der Position.</param>
        public void PositionBearbeiten(FertigungsauftragPosition Fap, FapTyp Typ, bool SetProtected = false)
        {
            FertigungsauftragPosition fapTemp = Fap;

            // The dialog start values depend on the position type and are passed by ref, so values
            // the dialog changes carry over while paging. Types not listed keep 0 and 0.
            int resultDlg1 = 0, resultDlg2 = 0;
            if (Typ == FapTyp.Technologie)
            {
                resultDlg1 = 1; resultDlg2 = 2;
            }
            else if (Typ == FapTyp.Material)
            {
                resultDlg1 = 1; resultDlg2 = 1;
            }
            else if (Typ == FapTyp.Fremdleistung)
            {
                resultDlg1 = 2; resultDlg2 = 0;
            }
            else if (Typ == FapTyp.Arbeitskraft || Typ == FapTyp.Arbeitskraftpool || Typ == FapTyp.Arbeitskraftgruppe || Typ == FapTyp.Maschine || Typ == FapTyp.Maschinenpool)
            {
                resultDlg1 = 1; resultDlg2 = 0;
            }

            MessageOption res = this.PositionBearbeitenDlgResult(fapTemp, ref resultDlg1, ref resultDlg2, SetProtected);
            bool bfound = true;

            // Abort pages to the previous position and Cancel to the next, both among
            // HauptPosition's direct children. The loop ends on any other result or when no
            // neighbour is found.
            while ((res == MessageOption.Abort || res == MessageOption.Cancel) & bfound)
            {
                bfound = false;
                if (res == MessageOption.Abort)
                {
                    // The search starts at index 1 so that a previous position always exists. The
                    // next-position loop stops before the last index for the same reason.
                    for (int i = 1; i < HauptPosition.UnterPositionen.Count; i++)
                    {
                        if (HauptPosition.UnterPositionen[i].ID == fapTemp.ID)
                        {
                            fapTemp = HauptPosition.UnterPositionen[i - 1];
                            res = this.PositionBearbeitenDlgResult(fapTemp, ref resultDlg1, ref resultDlg2, SetProtected);
                            bfound = true;
                            break;
                        }
                    }
                }
                else if (res == MessageOption.Cancel)
                {
                    for (int i = 0; i < HauptPosition.UnterPositionen.Count - 1; i++)
                    {
                        if (HauptPosition.UnterPositionen[i].ID == fapTemp.ID)
                        {
                            fapTemp = HauptPosition.UnterPositionen[i + 1];
                            res = this.PositionBearbeitenDlgResult(fapTemp, ref resultDlg1, ref resultDlg2, SetProtected);
                            bfound = true;
                            break;
                        }
                    }
                }
            }
        }
        #endregion Methoden
    }
}
