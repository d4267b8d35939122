/*
 * Moves quantities and values between a follow-up document position, its predecessor position and
 * the ordering position when the follow-up position is created or removed. Mengenüberführung takes
 * its sign from PosWirdErstellt and first books overdelivery. It then decides whether the
 * invoiced-rest chain is involved, checks the new totals with MengeZugroß and writes return,
 * called-off, down-payment or final-invoice fields to the predecessor in one or two passes. Each
 * record is persisted through QuickSave under the document's RowLockerToken, and parts-list
 * sub-rows get the same values. Afterwards its own InRechnung, the BelegkettenPos chain and the
 * GAEB down-payment values are updated, and a removal can end in an exception. The four properties
 * at the end classify the transition by the type key or type of this document and of the
 * predecessor's document.
 */
using System;
using System.Collections.Generic;

using DatabaseLibrary;
using DatabaseLibrary.Base;

using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Belege.Interfaces;
using WaWi.Stückliste;

using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Globalization;

//------------------------------------------------------------------------------
//------------------------------------------------------------------------------
namespace WaWi.Belege.Base
{
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public partial class FolgeArtikelPosition : IArtikelPosition
    {
        //------------------------------------------------------------------------------
        //------------------------------------------------------------------------------
        private void Mengenüberführung(bool PosWirdErstellt, bool UpdateVGPosInRechnung
            , bool Löschen = false)
        {
            // A zero quantity returns at once, so no predecessor is touched, no quantity check
            // runs and the final reset check cannot throw.
            if ( ( menge == 0 ) )
                return;

            var FolgePosTyp = this.PositionsTyp;

            // Only these two position types set this flag, and it turns off the quantity limit
            // checks further down for such positions.
            var ZugFERDInBSRE = FolgePosTyp == PositionsTyp.ZUGF_ZUSTestblank
                || FolgePosTyp == PositionsTyp.ZUB_ZUSTestblank;
            var VgPosition = this.VorgängerPosition;

            // ReMenge carries the direction of the change: menge 5 gives +5 when the position is
            // created and -5 when it is removed. This lets every later step add ReMenge in both
            // cases.
            var ReMenge = ( PosWirdErstellt ? 1 : -1 ) * menge;

            var ErstellterBelegTyp = this.beleg.BelegTyp;
            // The predecessor is read here without a null test, so from this point the method
            // needs VorgängerPosition to be set.
            var vgBelegTyp = VgPosition.Beleg.BelegTyp;
            // True for purchase and sales return documents. In the loop below it swaps which pass
            // writes the return quantity.
            var ZurückErstellterBelegTyp = BelegTypen.IstRetourebelegEK(ErstellterBelegTyp)
                || BelegTypen.IstRetourebelegVK(ErstellterBelegTyp);
            var AuftragZurückErstellterRetour = BelegTypen.IstRetoureauftrag(ErstellterBelegTyp);

            var ÄnderungenAnVGPosTrotzAbschlagsrechnung = false;
            // Snapshot of the predecessor's invoiced quantity before any change, used as the
            // open-rest baseline in the fallback InRechnung formula further down.
            var ReklamationsMenge = VorgängerPosition == null ? 0 : VorgängerPosition.InRechnung;

            BelegkettenPos Belegkette = null;

            //-----------------------------
            //-----------------------------
            var Abschlagsrechnung = BelegBase.IsAbschlagsrechnung(beleg);

            var Storno = BelegTypen.IstStornobeleg(ErstellterBelegTyp);
            var StornoGaebBeleg = BelegTypen.IstStornobeleg(ErstellterBelegTyp) && beleg.IstGaebBeleg;
            var GutschriftGaebBeleg = beleg.IstGaebBeleg &&
                BelegTypen.IstGutschriftbeleg(ErstellterBelegTyp);

            // Taken before the overdelivery block changes Überlieferungsmenge, so a removal can
            // later give the old overdelivered part back to the predecessor.
            var ÜberlieferungsmengeVorher = this.Überlieferungsmenge;

            QuickSaveEnumPos SaveEnum;

            // ----------------------------------------------------
            // ***
            // *** Kausalkette: Überlieferung 
            // ***
            if ( ÜberlieferungMöglich(ErstellterBelegTyp, vgBelegTyp) )
            {
                // On creation the overdelivery is the part of this position beyond what is still
                // open on the predecessor. Example: predecessor Menge 10, AbgerufeneMenge 7 gives
                // lieferbar -3, and ReMenge 5 gives 2. With a non-negative predecessor quantity
                // the value is floored at 0, so ReMenge 2 gives 0, not -1.
                decimal ÜbliefNeuAnzulegen = 0;
                if (!PosWirdErstellt)
                {
                    // On removal, own overdelivery is taken off the ordering position first, while
                    // the own value still holds it. The own value is then zeroed.
                    BestellungsPosition.Überlieferungsmenge += -1 * Überlieferungsmenge;
                }
                if (PosWirdErstellt)
                {
                    var lieferbar = ( -VorgängerPosition.Menge + VorgängerPosition.AbgerufeneMenge );

                    ÜbliefNeuAnzulegen = ( ReMenge ) + lieferbar;
                    if ( VorgängerPosition.Menge >= 0 )
                        ÜbliefNeuAnzulegen = Math.Max( ÜbliefNeuAnzulegen, 0 );
                }

                if ( PosWirdErstellt )
                    Überlieferungsmenge += ÜbliefNeuAnzulegen;
                else
                    Überlieferungsmenge -= Überlieferungsmenge;

                if (PosWirdErstellt)
                {
                    // The ordering position receives the new own value only after that value has
                    // been raised.
                    BestellungsPosition.Überlieferungsmenge += Überlieferungsmenge;
                }

                var SavEnumList = new List<QuickSaveEnumPos>();
                SaveEnum = QuickSaveEnumPos.fpÜberlieferungsmenge;
                SavEnumList.Add(SaveEnum);
                // Only the overdelivery field of the ordering position is written, under the
                // current document's row lock token.
                BestellungsPosition.QuickSave(SavEnumList.ToArray(), beleg.RowLockerToken);
            }

            // Down-payment invoices never take part in the invoiced-rest chain. Invoices (not pro
            // forma), credit notes, cancellations, GAEB credit notes and return orders set the flag below.
            if ( !Abschlagsrechnung )
            {
                // ***
                // *** Kausalkette: Rechnungsrest in Belegen ändern
                // ***

                // erkenne:
                //  1. Storno- oder Gutschriftbeleg
                if ( ( ErstellterBelegTyp == BelegTyp.GutschriftEK ) |
                    Storno ||
                    ErstellterBelegTyp == BelegTyp.GutschriftVK)
                    ÄnderungenAnVGPosTrotzAbschlagsrechnung = true;

                //  2. GAEB-Gutschriften
                else if (GutschriftGaebBeleg)
                    ÄnderungenAnVGPosTrotzAbschlagsrechnung = true;
                //
                //  3. Retouren
                else if (AuftragZurückErstellterRetour)
                    ÄnderungenAnVGPosTrotzAbschlagsrechnung = true;
                //  4. Rechnungen (ohne Proforma)
                else if (BelegTypen.IstRechnungsbeleg(ErstellterBelegTyp) && !BelegTypen.IstProformarechnung(ErstellterBelegTyp))
                    ÄnderungenAnVGPosTrotzAbschlagsrechnung = true;

                // The chain object is built only when one of the four cases above set the flag. It
                // stays null otherwise, and later chain updates depend on it.
                if (ÄnderungenAnVGPosTrotzAbschlagsrechnung)
                {
                    // If the document is not a BelegBase, no chain is built and Belegkette stays
                    // null.
                    BelegBase BasisBeleg = beleg as BelegBase;

                    if (BasisBeleg != null)
                    {
                        Belegkette = new BelegkettenPos(this.dbConn, BasisBeleg);

                        // bei storno entstehenden Stornopositionen sind die verknüpften Originale
                        // neu auszuweisen.
                        if (Storno)
                            if (VorgängerPosition != null && VorgängerPosition.VorgängerPosition != null)
                            {
                                // For cancellations the position two levels back is corrected when
                                // the direct predecessor is not on a main document or when that
                                // older position sits on a call-off document.
                                if (!BelegTypen.IstHauptbeleg(VorgängerPosition.Beleg.BelegTyp) ||
                                    BelegTypen.IstAbrufbeleg(VorgängerPosition.VorgängerPosition.Beleg.BelegTyp))
                                {
                                    // Position muss als Ab- oder Ein-Rechnungsposition berücksichtigt werden
                                    var PosIstAngefordert = BelegTypen.IstAbrufbeleg(VorgängerPosition.VorgängerPosition.Beleg.BelegTyp);

                                    // Call-off positions only get the called-off field saved.
                                    // Other positions also get their invoiced and returned
                                    // quantities saved.
                                    var StornoilfNachfabelg = new List<QuickSaveEnumPos>();
                                    StornoilfNachfabelg.Add(QuickSaveEnumPos.fpAbgerufeneMenge);
                                    if (!PosIstAngefordert)
                                    {
                                        StornoilfNachfabelg.Add(QuickSaveEnumPos.fpInRechnung);
                                        StornoilfNachfabelg.Add(QuickSaveEnumPos.fpRetoureMenge);
                                    }

                                    // Example: AbgerufeneMenge 8 with ReMenge 5 gives 3, and the
                                    // result is clamped with FMath.Clamp between 0 and that
                                    // position's Menge.
                                    VorgängerPosition.VorgängerPosition.AbgerufeneMenge =
                                    FMath.Clamp(VorgängerPosition.VorgängerPosition.AbgerufeneMenge - ReMenge,
                                        0, VorgängerPosition.VorgängerPosition.Menge);

                                    if (!PosIstAngefordert)
                                    {
                                        VorgängerPosition.VorgängerPosition.InRechnung =
                                            FMath.Clamp(VorgängerPosition.VorgängerPosition.InRechnung - ReMenge,
                                                0, VorgängerPosition.VorgängerPosition.Menge);

                                        VorgängerPosition.VorgängerPosition.RetoureMenge =
                                            FMath.Clamp(VorgängerPosition.VorgängerPosition.RetoureMenge - ReMenge,
                                                0, VorgängerPosition.VorgängerPosition.Menge);
                                    }

                                    // The fields are saved before KomplettPrüfung runs on that
                                    // position's document, and a call-off position also books its
                                    // stock planning again.
                                    VorgängerPosition.VorgängerPosition.QuickSave(
                                        StornoilfNachfabelg.ToArray(), beleg.RowLockerToken);
                                    VorgängerPosition.VorgängerPosition.Beleg.KomplettPrüfung();

                                    if (PosIstAngefordert)
                                    {
                                        VorgängerPosition.VorgängerPosition.Lagerplanung_buchen(true, false);
                                    }
                                }
                            }

                        // Die Position wird auch in jedem VGBeleg der Kette berücksichtigt (z.B. InRechnung, Geliefert)
                        Belegkette.GetPosList(this, Storno, AuftragZurückErstellterRetour);
                    }
                    // For these two position types printing is suppressed, except on cancellation
                    // documents.
                    if ( PositionsTyp == PositionsTyp.ZUGF_ZUSTestblank || PositionsTyp == PositionsTyp.ZUB_ZUSTestblank )
                    {
                        if (!BelegTypen.IstStornobeleg(beleg.BelegTyp))
                            ArtikelDruckAnsicht = ArtikelDruckAnsicht.DruckUnterdrücken;
                    }
                }
            }

            // Invoices and cancellations must not push the predecessor's invoiced quantity past
            // its quantity. Transitions from down-payment to final invoice skip this.
            if (BelegTypen.IstRechnungsbeleg(ErstellterBelegTyp) ||
                BelegTypen.IstStornobeleg(ErstellterBelegTyp))
            {
                if (!Folgebeleg2ABR2SRE && !ABR2SRE)
                {
                    // Example: predecessor Menge 10 and InRechnung 8. Creating 3 gives 11, which
                    // is more than 10, so MengeZuGroß is thrown before anything further is
                    // written.
                    if (
                        ( !ZugFERDInBSRE ) &
                        PosWirdErstellt &&
                        ! IgnoreTransferMenge &&
                        MengeZugroß(VgPosition.InRechnung + ReMenge, VgPosition.Menge))
                        throw new ApplicationException(MengeZuGroß);

                    // (darf nur greifen, wenn noch von einer vorhandenen VG-BestPosition fortgefahren wird,
                    // ansonsten ev. angelegte A-Artikelpositionen, die ja auf VG-Pos mit Menge = 0 referenzieren
                    // zu einer falschen Mengen-Prüfung führen würden)
                    if (((VgPosition is FolgeArtikelPosition) && !IgnoreTransferMenge) & PosWirdErstellt && !ZugFERDInBSRE)
                    {
                        // The ordering position's overdelivery is taken off before the check.
                        // Example: Menge 10, InRechnung 9, Überlieferungsmenge 2 and ReMenge 3
                        // give 10, which passes.
                        BasisArtikelPosition BestPos = BestellungsPosition;
                        if (MengeZugroß(BestPos.InRechnung + ReMenge - BestellungsPosition.Überlieferungsmenge, BestPos.Menge))
                            throw new ApplicationException(MengeZuGroß);
                    }
                }
            }

            // ***
            // *** Kausalkette: der Warenrest in der Vorgängerposition wird aktualisiert.
            // ***
            //
            if (PosWirdErstellt && !ZugFERDInBSRE && !ZurückErstellterBelegTyp
                && !ÜberlieferungMöglich(ErstellterBelegTyp, vgBelegTyp) && !IgnoreTransferMenge
                && ErstellterBelegTyp != BelegTyp.Bestellung
                && ErstellterBelegTyp != BelegTyp.Ausgangsrechnung
                && !Abschlagsrechnung && !Folgebeleg2ABR2SRE && !ABR2SRE
                && MengeZugroß(VgPosition.AbgerufeneMenge + ReMenge, VgPosition.Menge))
            {
                // Because these checks run before the loop, a rejected position leaves the
                // predecessor's called-off and return fields unchanged, though the overdelivery
                // block above has already saved.
                throw new ApplicationException(MengeZuGroß);
            }

            // ***
            // *** Kausalkette: der Abgerufen-Feld in der Bestellungsposition(Hauptbelegposition)
            // ***                und in der Vorgängerposition wird aktualisiert .

            int Loop = 1;

            // Loop sets the number of passes. With 2, a non-return document first writes the
            // return branch and then the called-off branch. With 1, only one branch runs: the
            // first one for return documents, the second for all others.
            if (ErstellterBelegTyp == BelegTyp.VerkaufAbbuchung ||
                ErstellterBelegTyp == BelegTyp.VerkaufRetoureEingang ||
                vgBelegTyp == BelegTyp.Lieferschein ||
                vgBelegTyp == BelegTyp.VerkaufAbbuchung ||
                vgBelegTyp == BelegTyp.VerkaufRetoureLieferschein ||
                vgBelegTyp == BelegTyp.VerkaufLieferschein11 ||
                vgBelegTyp == BelegTyp.VerkaufRetoureEingang ||
                BelegTyp.VerkaufRetoureAuftrag == ErstellterBelegTyp && vgBelegTyp == BelegTyp.VerkaufAnforderung
                )
                Loop++;
            else if (BelegTypen.IstRückgabeauftrag(ErstellterBelegTyp) && vgBelegTyp == BelegTyp.Bestellung ||
                    BelegTypen.IstRücknahmeauftrag(ErstellterBelegTyp) && vgBelegTyp == BelegTyp.VerkaufAnforderung
                    )
            {
                // Hole die originale Anforderung
                Interfaces.IArtikelPosition ÜbergeordneteOriginalAnforderung = VgPosition;
                // The loop walks back through at most 30 predecessor levels looking for the
                // original requisition or order. A hit adds a second pass, and so does a chain
                // that ends on a return order. If none is found within 30 steps, Loop stays 1.
                IArtikelPosition AnforderungsPos = ÜbergeordneteOriginalAnforderung.VorgängerPosition;
                for (var i = 0; i < 30; i++)
                {
                    if (AnforderungsPos == null)
                    {
                        if (BelegTypen.IstRetoureauftrag(ÜbergeordneteOriginalAnforderung.Beleg.BelegTyp))
                            Loop++;
                        break;
                    }
                    else if (AnforderungsPos.Beleg.BelegTyp == BelegTyp.VerkaufAnforderung ||
                                    AnforderungsPos.Beleg.BelegTyp == BelegTyp.Bestellung)
                    {
                        Loop++;
                        break;
                    }
                    else
                    {
                        ÜbergeordneteOriginalAnforderung = AnforderungsPos;
                        AnforderungsPos = AnforderungsPos.VorgängerPosition;
                    }
                }
            }

            // Collects the field keys of every pass so the predecessor is saved once after the
            // loop.
            List<QuickSaveEnumPos> VerkaufUnbestellung = new List<QuickSaveEnumPos>();
            do
            {
                // Caps the pass count at 2.
                if (Loop > 2)
                    Loop = 2;

                // Return documents take this branch in the pass with Loop 1, all other documents
                // in the pass with Loop 2.
                if ( ( ZurückErstellterBelegTyp && Loop == 1 )  ||
                     ( (!ZurückErstellterBelegTyp) && Loop == 2 ) )
                {
                    // In a down-payment invoice this branch records nothing for saving.
                    if (Abschlagsrechnung)
                        SaveEnum = QuickSaveEnumPos.dummy;
                    else
                    {
                        SaveEnum = QuickSaveEnumPos.dummy;

                        // Gutschriften ohne GAEB führen keine Retouremenge
                        if (!(BelegTypen.IstGutschriftbeleg(ErstellterBelegTyp) && !this.Beleg.IstGaebBeleg))
                        {
                            // On creation ReMenge is added. On removal the earlier overdelivery is
                            // added back as well. Example: RetoureMenge 6, removing 4 with 1
                            // overdelivered gives 6 - 4 + 1 = 3.
                            SaveEnum = QuickSaveEnumPos.fpRetoureMenge;
                            if ( PosWirdErstellt )
                                VgPosition.RetoureMenge = FMath.Clamp( VgPosition.RetoureMenge + ReMenge, 0, VgPosition.Menge );
                            else
                                VgPosition.RetoureMenge = FMath.Clamp( VgPosition.RetoureMenge + ReMenge + ÜberlieferungsmengeVorher
                                    , 0, VgPosition.Menge );

                            VerkaufUnbestellung.Add(SaveEnum);
                        }

                        // Return orders also change the predecessor's called-off quantity.
                        if (AuftragZurückErstellterRetour)
                        {
                            SaveEnum = QuickSaveEnumPos.fpAbgerufeneMenge;
                            if (Löschen)
                            {
                                // When deleting, the called-off quantity is rebuilt from the
                                // database as the sum of fpMenge over all other purchase positions
                                // that point to the same predecessor, leaving out this position's
                                // ID.
                                var szSQL =
                            @"SELECT SUM(fpMenge) 
FROM einkaufartikelpositionen ep
" +
                            $"WHERE VorgaengerPositionID = {VorgängerPositionID} AND ep.EinkaufArtikelPositionenID <>{ID}";

                                decimal nurNochLoeschen;

                                nurNochLoeschen = 0;

                                var EA = dbConn.getSingleColumn(szSQL);

                                // With no result the value stays 0, so the predecessor's
                                // called-off quantity falls to 0.
                                if (EA != null && EA.Count > 0)
                                {
                                    nurNochLoeschen = Convert.ToDecimal(EA[0]);
                                }

                                VgPosition.AbgerufeneMenge = FMath.Clamp( nurNochLoeschen
                                    , 0, VgPosition.Menge );
                            }
                            else
                            {
                                // Outside deletion the called-off quantity moves by ReMenge,
                                // clamped between 0 and the predecessor's Menge.
                                VgPosition.AbgerufeneMenge = FMath.Clamp( VgPosition.AbgerufeneMenge + ReMenge
                                    , 0, VgPosition.Menge );
                            }

                            VerkaufUnbestellung.Add(SaveEnum);
                        }
                    }
                }
                else
                {
                    // In a down-payment invoice the predecessor's down-payment quantity and value
                    // are raised.
                    if (Abschlagsrechnung)
                    {
                        SaveEnum = QuickSaveEnumPos.fpAbschlagsMenge;

                        // The value is the net total after the document discount and the energy
                        // surcharge. Example: 100 net, 10 % discount and 5 % surcharge give 100 *
                        // 0.9 * 1.05 = 94.5. A removal subtracts it.
                        VgPosition.Abschlagsmenge = VgPosition.Abschlagsmenge + ReMenge;
                        VgPosition.Abschlagswert = VgPosition.Abschlagswert + GesamtPreisNetto * ( PosWirdErstellt ? 1 : -1 )
                            * (1 - ( beleg.BelegRabatt / ( 100 ) ))
                            * (1 + ( beleg.EnergiekostenZuschlag / ( 100 ) ));

                        // The remaining GAEB value is the adjusted full price minus all
                        // down-payments. Example: GesamtPreis 200 gives 189, and 189 - 94.5 =
                        // 94.5.
                        VgPosition.GesamtPreisGaeb = VgPosition.GesamtPreis * (1 - ( beleg.BelegRabatt / ( 100 ) )) * (1 + ( beleg.EnergiekostenZuschlag / ( 100 ) )) -
                            VgPosition.Abschlagswert;

                        QuickSaveEnumPos SaveEnum1 = QuickSaveEnumPos.fpGesamtPreisGaeb;

                        QuickSaveEnumPos SaveEnum2 = QuickSaveEnumPos.fpAbschlagswert;

                        // Only the GAEB price and value keys are added here. SaveEnum adds the
                        // down-payment quantity key after the branch.
                        VerkaufUnbestellung.Add(SaveEnum1);
                        VerkaufUnbestellung.Add(SaveEnum2);

                        // When the ordering position is a different record, it gets the same
                        // changes and is saved at once, because the list collected here is saved
                        // only on the predecessor.
                        if ( BestellungsPositionID != VgPosition.ID )
                        {
                            BestellungsPosition.Abschlagsmenge = BestellungsPosition.Abschlagsmenge + ReMenge;
                            BestellungsPosition.Abschlagswert = BestellungsPosition.Abschlagswert + GesamtPreisNetto * ( PosWirdErstellt ? 1 : -1 ) * (1 - ( beleg.BelegRabatt / ( 100 ) )) * (1 + ( beleg.EnergiekostenZuschlag / ( 100 ) ));
                            BestellungsPosition.GesamtPreisGaeb = BestellungsPosition.GesamtPreis * (1 - ( beleg.BelegRabatt / ( 100 ) )) * (1 + ( beleg.EnergiekostenZuschlag / ( 100 ) )) - BestellungsPosition.Abschlagswert;

                            BestellungsPosition.QuickSave(new[] { QuickSaveEnumPos.fpAbschlagsMenge, QuickSaveEnumPos.fpGesamtPreisGaeb, QuickSaveEnumPos.fpAbschlagswert }, beleg.RowLockerToken);
                        }
                    }
                    else if (Folgebeleg2ABR2SRE || ABR2SRE)
                    {
                        // The cast needs the predecessor to be a FolgeArtikelPosition. The flag
                        // reset below skips the invoiced-rest and chain updates further down.
                        SaveEnum = QuickSaveEnumPos.fpAb2ReMenge;
                        (VgPosition as FolgeArtikelPosition).Ab2ReMenge = FMath.Clamp((VgPosition as FolgeArtikelPosition).Ab2ReMenge + ReMenge, 0, VgPosition.Menge);
                        ÄnderungenAnVGPosTrotzAbschlagsrechnung = false;
                    }
                    else if (
                        beleg.IstSchlussrechnung && BelegTypen.IstStornobeleg(vgBelegTyp))
                    {
                        // A final invoice that follows a cancellation document raises the
                        // called-off quantity and lowers the ordering position's remaining GAEB
                        // value.
                        SaveEnum = QuickSaveEnumPos.fpAbgerufeneMenge;
                        VgPosition.AbgerufeneMenge = FMath.Clamp(VgPosition.AbgerufeneMenge + ReMenge, 0,
                                                          VgPosition.Menge);

                        if (DatensatzToolkit.IsValidID(BestellungsPositionID))
                        {
                            // A zero remaining value is first initialised from the adjusted price
                            // minus the down-payments. Example: 200 minus 50 gives 150, and a 30
                            // position then leaves 120.
                            if (BestellungsPosition.GesamtPreisGaeb == 0)
                            {
                                BestellungsPosition.GesamtPreisGaeb = BestellungsPosition.GesamtPreis * ( 1 - beleg.BelegRabatt / (100) ) * ( 1 + beleg.EnergiekostenZuschlag / (100) ) - BestellungsPosition.Abschlagswert;
                            }
                            BestellungsPosition.GesamtPreisGaeb = BestellungsPosition.GesamtPreisGaeb - GesamtPreis * ( PosWirdErstellt ? 1 : -1 ) * ( 1 - beleg.BelegRabatt /(100) ) * ( 1 + beleg.EnergiekostenZuschlag /(100) ) ;

                            var SaveEnum1 = QuickSaveEnumPos.fpGesamtPreisGaeb;
                            var EnumList = new List<QuickSaveEnumPos>();
                            EnumList.Add(SaveEnum1);

                            BestellungsPosition.QuickSave(EnumList.ToArray(), beleg.RowLockerToken);
                        }
                    }
                    else
                    {
                        // Default case. A removal also gives back the overdelivery recorded before
                        // this call.
                        SaveEnum = QuickSaveEnumPos.fpAbgerufeneMenge;

                        if (PosWirdErstellt)
                        {
                            VgPosition.AbgerufeneMenge = FMath.Clamp(VgPosition.AbgerufeneMenge + ReMenge, 0, VgPosition.Menge);
                        }
                        else    // Überlieferung
                        {
                            VgPosition.AbgerufeneMenge = FMath.Clamp(VgPosition.AbgerufeneMenge + ReMenge + ÜberlieferungsmengeVorher, 0
                                , VgPosition.Menge);
                        }
                    }
                }

                // The dummy key means this pass recorded no field, so neither the save list nor
                // the parts-list rows are touched.
                if (SaveEnum != QuickSaveEnumPos.dummy)
                {
                    // Prevents a duplicate key when the branch already added the same field.
                    if (!VerkaufUnbestellung.Contains(SaveEnum))
                    {
                        VerkaufUnbestellung.Add(SaveEnum);
                    }

                    // falls es diese Bestellposition auch als Stückliste gibt, müssen die Unterpositionen hier auch aktualisiert werden.
                    if (VgPosition.Stückliste != null)
                    {
                        // Looks up parts-list bracket rows under the predecessor and the ordering
                        // position. The rows are only counted: each one drives one update of the
                        // sub-row that follows.
                        var sz1 = "SELECT BestellungArtikelPositionenID " +
                                              "FROM bestellungartikelpositionen" +
                                              $" WHERE VorgaengerArtikelPositionenID={vorgängerPositionID}" +
                                              $" AND FolgeVerarbeitungsParentID={bestellungsPositionID}" +
                                              $" AND ePositionsTyp={((int)WindowsControlLibrary.Belege.PositionsTyp.StücklisteKlammerkennung)}"
                                              ;

                        using (var RA = dbConn.getResultReaderEx( sz1) )
                        {
                            int I = 1;

                            while (RA.Read())
                            {
                                Parameter NeuWert = null;
                                switch (SaveEnum)
                                {
                                    case QuickSaveEnumPos.fpAbgerufeneMenge:
                                        NeuWert = new Parameter("fpAbgerufeneMenge",
                                            VgPosition.AbgerufeneMenge);
                                        break;
                                    case QuickSaveEnumPos.fpAbschlagsMenge:
                                        NeuWert = new Parameter("fpAbschlagsMenge",
                                           DbTools.NullSafeDecimal(VgPosition.Abschlagsmenge));
                                        break;
                                    case QuickSaveEnumPos.fpInRechnung:
                                        NeuWert = new Parameter("fpInRechnung",
                                            VgPosition.InRechnung);
                                        break;
                                    case QuickSaveEnumPos.fpRetoureMenge:
                                        NeuWert = new Parameter("fpRetoureMenge",
                                            VgPosition.RetoureMenge);
                                        break;
                                }

                                // The target row is found by position number: the first row read
                                // updates BelegPosition + 1, the second + 2, and so on. Each gets
                                // the predecessor's current value for the field just changed.
                                var anzahl = dbConn.UpdateValues("bestellungartikelpositionen" ,
                                                                $"BestellungID={ VgPosition.BelegID }"
                                                                +$" AND FolgeVerarbeitungsParentID={ bestellungsPositionID }"
                                                                +$" AND BelegPosition={ VgPosition.BestellungsPosition.BelegPosition + I }", NeuWert);
                                if (anzahl > 0)
                                {
                                    // The predecessor's document is marked modified only when some
                                    // row was really updated.
                                    VgPosition.Beleg.SetModifiedExt();
                                }
                                I++;
                            }
                        }
                    }
                }
                // Counting down ends the loop after one or two passes.
                Loop--;
            } while (Loop > 0);

            if (VerkaufUnbestellung.Count > 0)
            {
                // All collected keys of both passes are written to the predecessor in one save.
                VgPosition.QuickSave(VerkaufUnbestellung.ToArray(), beleg.RowLockerToken);
            }

            // A return credit note also raises its own called-off quantity.
            if ( ZurückErstellterBelegTyp && BelegTypen.IstGutschriftbeleg(ErstellterBelegTyp) )
            {
                abgerufeneMenge = FMath.Clamp(AbgerufeneMenge + ReMenge, 0, menge);
            }

            decimal Ist = 0;
            decimal GesamtPreisGaebÄnderung = 0;

            // Baseline for detecting a changed invoiced rest: the predecessor's invoiced quantity
            // for credit notes and return orders, and this position's own for all others.
            decimal VorbeistellKonsignKorrekturAnzahl = BelegTypen.IstGutschriftbeleg(ErstellterBelegTyp) | AuftragZurückErstellterRetour
                ? VgPosition.InRechnung : InRechnung;

            decimal MngArt = 0;

            if (AuftragZurückErstellterRetour && VorgängerPosition != null)
            {
                // MngArt is the part of a return order still open on the predecessor. Example:
                // Menge 10 and InRechnung 7 leave 3. An own Menge of 5 then gives 3, and an own
                // Menge of 2 gives 2. On deletion the own inRechnung is compared instead.
                decimal QMengeNochOffen = VorgängerPosition.Menge - VorgängerPosition.InRechnung;

                if ( QMengeNochOffen >= Menge && ! Löschen || QMengeNochOffen >= inRechnung  & Löschen )
                {
                    MngArt = Menge;
                }
                else
                {
                    MngArt = Löschen ? Menge - inRechnung : QMengeNochOffen;
                }
            }

            if ( ÄnderungenAnVGPosTrotzAbschlagsrechnung && ( Belegkette != null | AuftragZurückErstellterRetour ) )
            {
                // For return orders outside these main documents, own InRechnung becomes the part
                // not open on the predecessor. Example: 5 - 3 = 2. It is left alone on deletion.
                if (AuftragZurückErstellterRetour && !BelegTypen.IstHauptbelegOhneRetourenFB(Beleg.BelegTyp))
                {
                    if (!Löschen)
                    {
                        InRechnung = Menge - MngArt;
                    }
                }
                else
                    if (!StornoGaebBeleg)
                    {
                        // In all other cases ReMenge is added, clamped to 0..Menge. GAEB
                        // cancellations leave it unchanged.
                        InRechnung = FMath.Clamp(InRechnung + ReMenge, 0, Menge);
                    }

                if (!BelegTypen.IstGutschriftbeleg(ErstellterBelegTyp))
                {
                    if (AuftragZurückErstellterRetour)
                    {
                        // For return orders the rest counts as changed whenever any quantity was
                        // still open.
                        RechnungsrestGeändert = decimal.Zero != MngArt;
                    }
                    else
                    {
                        RechnungsrestGeändert = VorbeistellKonsignKorrekturAnzahl != InRechnung;
                    }
                }
                else if (BelegTypen.IstGutschriftbeleg(ErstellterBelegTyp) && ! Löschen)
                {
                    RechnungsrestGeändert = VorbeistellKonsignKorrekturAnzahl != InRechnung;
                }
            }
            else if (VorgängerPosition != null)
            {
                // Without a chain update, InRechnung is the part beyond the predecessor's open
                // rest. Example: ReMenge 5, predecessor Menge 10 and ReklamationsMenge 7 give 5 -
                // 3 - 0 = 2. On removal the value is 0.
                InRechnung = Math.Max(ReMenge - (VorgängerPosition.Menge - ReklamationsMenge) - Überlieferungsmenge, 0);
            }

            var zZuMengenModifizieren = false;

            if ( ÄnderungenAnVGPosTrotzAbschlagsrechnung )
            {
                // The chain is updated with the signed MngArt for return orders and with ReMenge
                // otherwise. zZuMengenModifizieren records this for the final check.
                if (Belegkette != null | AuftragZurückErstellterRetour || Überlieferungsmenge != decimal.Zero)
                {
                    if (AuftragZurückErstellterRetour && (VorgängerPosition == null || ( VorgängerPosition != null && RechnungsrestGeändert ))
                        || (!AuftragZurückErstellterRetour && RechnungsrestGeändert || Überlieferungsmenge != decimal.Zero))
                    {
                        zZuMengenModifizieren = true;
                        Belegkette.Update_InRechnung(AuftragZurückErstellterRetour ? MngArt * ( Löschen ? -1 : 1 ) : ReMenge, VorgängerPosition);
                    }
                    // Own called-off quantity follows only when there is no overdelivery and the
                    // document is neither a return order nor a credit note.
                    if (!AuftragZurückErstellterRetour && Überlieferungsmenge == decimal.Zero && !BelegTypen.IstGutschriftbeleg(ErstellterBelegTyp))
                        abgerufeneMenge = FMath.Clamp(AbgerufeneMenge + ReMenge, 0, menge);

                    // Abschlagswertberechnung für GAEB-Rechnungen in den vorherigen Belegen
                    if (
                       ( BelegTypen.IstGAEB_Rechnung(beleg.TypSchlüssel)
                         && VgPosition != null))
                    {
                        // A down-payment invoice only raises its own down-payment quantity.
                        if (Abschlagsrechnung)
                        {
                            abschlagMenge += ReMenge;
                        }
                        else
                        {
                            var SetAbrStnXInVGposAbschlag = false;
                            // If the predecessor is not a cancellation, the down-payment values
                            // are always rebuilt. After a cancellation this happens only on a
                            // final invoice.
                            var vghInStornoAbr = BelegTypen.IstStornobeleg(VgPosition.Beleg.BelegTyp);
                            if (!vghInStornoAbr)
                            {
                                SetAbrStnXInVGposAbschlag = true;
                            }
                            else
                                if (vghInStornoAbr && beleg.IstSchlussrechnung)
                                {
                                    // nur relevant, wenn die gesamte Bestellmenge in Abschlags- und
                                    // Abschlagsstornorechnungen abgerechnet wurde
                                    var Sql = $"SELECT SUM(eap.fpMenge) FROM einkaufartikelpositionen eap JOIN einkaufbeleg eb ON eb.BelegID = eap.BelegID WHERE BestellungArtikelPositionenID="
                                        + VgPosition.BestellungsPosition.ID.ToString()
                                        +$" AND eb.Belegtyp IN({(int)WindowsControlLibrary.Belege.BelegTyp.EinkaufAbschlagRechnung},{ (int)WindowsControlLibrary.Belege.BelegTyp.EinkaufAbschlagsstornoRechnung})";

                                    // The rebuild is allowed only when the summed quantity of
                                    // down-payment and down-payment cancellation positions, read
                                    // as an integer, equals the ordering position's quantity.
                                    var GeMenge = dbConn.getSingleColumn_Int32(Sql);
                                    if (GeMenge != null && GeMenge.Count > 0)
                                    {
                                        if (Convert.ToInt32(GeMenge[0]) == VgPosition.BestellungsPosition.Menge)
                                            SetAbrStnXInVGposAbschlag = true;
                                    }
                                }

                            if (SetAbrStnXInVGposAbschlag)
                            {
                                // The first main document ID found is used to list the
                                // down-payment and cancellation positions.
                                int[] Hautbelege = Belegdruck.GetHautbelegIDs(this.Beleg);
                                if (Hautbelege != null && Hautbelege.Length != 0)
                                {
                                    var AbrPositionen = GaebSupport.ABRUndStornobelege(((Beleg)).ID, this.Beleg.BelegDatum, Hautbelege[0], out DatabaseLibrary.ZephirDataTable StornoTabelle,
                                        BestellungsPositionID.ToString(), VorgängerPositionID.ToString(), false, false, true, false, false);
                                    // Each entry adds its quantity and net price to the totals. On
                                    // deletion its final-invoice price and down-payment quantity
                                    // are zeroed, otherwise its quantity is added to its
                                    // down-payment quantity. Each entry is saved.
                                    foreach ( var Eintrag in AbrPositionen )
                                    {
                                        Ist += Eintrag.Value.Menge;
                                        GesamtPreisGaebÄnderung += Eintrag.Value.GesamtpreisNetto;

                                        decimal GesamtmengeNeu = Eintrag.Value.Menge;
                                        if (Löschen)
                                        {
                                            decimal abrGesamtPreisGaebMinus1 = Eintrag.Value.GesamtpreisSchlussrechnung;
                                            decimal abrAsMengeMinus1 = Eintrag.Value.Abschlagsmenge;

                                            Eintrag.Value.GesamtpreisSchlussrechnung -= abrGesamtPreisGaebMinus1;
                                            Eintrag.Value.Abschlagsmenge -= abrAsMengeMinus1;
                                        }
                                        else
                                        {
                                            Eintrag.Value.Abschlagsmenge += GesamtmengeNeu;
                                        }
                                        Eintrag.Value.SchlussrechnungsbetragMengeSpeichernInABRoderSTv();
                                    }

                                    // Own remaining value is the rounded adjusted price, or 0
                                    // after a cancellation, minus the summed net prices. Example:
                                    // 100 with no discount and a sum of 40 gives GesamtPreisGaeb
                                    // 60 and Abschlagswert 40.
                                    GesamtPreisGaeb = FMath.Round((vghInStornoAbr ? 0 : GesamtPreis) * ( 1 - beleg.BelegRabatt / (100) ) * ( 1 + beleg.EnergiekostenZuschlag / (100) )) - GesamtPreisGaebÄnderung;
                                    Abschlagswert = GesamtPreis * (1 - ( beleg.BelegRabatt / ( 100 ) )) * ( 1 + beleg.EnergiekostenZuschlag / ( 100 ) ) - GesamtPreisGaeb;
                                    Abschlagsmenge = Ist;

                                    // A new list is started because the loop's list was already
                                    // saved on the predecessor.
                                    VerkaufUnbestellung = new List<QuickSaveEnumPos>();

                                    var SaveEnum1 = QuickSaveEnumPos.fpGesamtPreisGaeb;
                                    VerkaufUnbestellung.Add(SaveEnum1);

                                    // The ordering position is saved while the list holds only the
                                    // GAEB price key, so only that field is written to it.
                                    if (BestellungsPosition.GesamtPreisGaeb == decimal.Zero && this.GesamtPreisGaeb != decimal.Zero)
                                    {
                                        BestellungsPosition.GesamtPreisGaeb = BestellungsPosition.GesamtPreis * (1 - (beleg.BelegRabatt / (100))) * (1 + (beleg.EnergiekostenZuschlag / (100))) - BestellungsPosition.Abschlagswert;
                                        BestellungsPosition.QuickSave(VerkaufUnbestellung.ToArray(), beleg.RowLockerToken);
                                    }

                                    var SaveEnum2 = QuickSaveEnumPos.fpAbschlagswert;
                                    VerkaufUnbestellung.Add(SaveEnum2);

                                    var SaveEnum3 = QuickSaveEnumPos.fpAbschlagsMenge;
                                    VerkaufUnbestellung.Add(SaveEnum3);

                                    var IstSchlussrechnungsTyp = Beleg.TypSchlüssel == TypSchlüssel.Schlussrechnung ||
                                        Beleg.TypSchlüssel == TypSchlüssel.StornierteSchlussRechnung;
                                    // When deleting from a final-invoice document, the predecessor
                                    // keeps its values, but the save below still runs.
                                    if (!IstSchlussrechnungsTyp || IstSchlussrechnungsTyp && !Löschen)
                                    {
                                        VgPosition.Abschlagswert = Abschlagswert;
                                        VgPosition.Abschlagsmenge = Abschlagsmenge;
                                        VgPosition.GesamtPreisGaeb = GesamtPreisGaeb;
                                    }

                                    VgPosition.QuickSave(VerkaufUnbestellung.ToArray(), beleg.RowLockerToken);

                                }
                            }
                        }
                    }
                }
            }

            // Invoice return positions and GAEB cancellations set their called-off quantity equal
            // to their invoiced quantity.
            if ( ( FolgePositionsTypIstRechnung && IstRetourePos ) | StornoGaebBeleg )
            {
                abgerufeneMenge = inRechnung;
            }

            // True when the predecessor's called-off quantity still equals its whole quantity
            // after all updates above.
            var VGIstNochNichtVollAbgerufen = VorgängerPosition.AbgerufeneMenge == VorgängerPosition.Menge;

            // After a removal, that state is treated as an unreset rest and a translated exception
            // is thrown. Down-payment invoices and non-GAEB credit notes are exempt.
            if (!PosWirdErstellt && Beleg.TypSchlüssel != TypSchlüssel.Abschlagsrechnung
                && VorgängerPosition != null
                )
            {
                if ( (VGIstNochNichtVollAbgerufen && !AuftragZurückErstellterRetour) || ( (VGIstNochNichtVollAbgerufen ) & AuftragZurückErstellterRetour & zZuMengenModifizieren) )
                {
                    if (!BelegTypen.IstGutschriftbeleg(beleg.BelegTyp) || beleg.IstGaebBeleg)
                    {
                        throw new ApplicationException(Sprachtools.Translate("Der Warenrest wurde nicht zurückgesetzt.") );
                    }
                }
            }
        }

        //-------------------------------------------------------------------------------
        //-------------------------------------------------------------------------------
        private bool MengeZugroß(decimal Abgerufen, decimal Menge)
        {
            // The limit depends on the sign. For Menge 10, 11 is too large. For Menge -10, -12 is
            // too large. For Menge 0, any positive value is too large.
            if (Menge >= 0)
                return Abgerufen > Menge;
            else
                return Abgerufen < Menge;
        }

        //-------------------------------------------------------------------------------
        //-------------------------------------------------------------------------------
        public virtual bool ABR2ABR
        {
            // True when both this document and the predecessor's document carry the down-payment
            // type key. A predecessor is required.
            get
            {
                return this.Beleg.TypSchlüssel == TypSchlüssel.Abschlagsrechnung &&
                    VorgängerPosition.Beleg.TypSchlüssel == TypSchlüssel.Abschlagsrechnung;
            }
        }

        //-------------------------------------------------------------------------------
        //-------------------------------------------------------------------------------
        public virtual bool ABR2SRE
        {
            // The cast throws InvalidCastException if the predecessor's document is not a
            // BelegBase.
            get
            {
                return this.Beleg.IstSchlussrechnung &&
                    ((BelegBase)VorgängerPosition.Beleg).TypSchlüssel == TypSchlüssel.Abschlagsrechnung;
            }
        }

        //-------------------------------------------------------------------------------
        //-------------------------------------------------------------------------------
        public virtual bool AUBE2ABR
        {
            // A down-payment invoice that follows a delivery note of either listed type.
            get
            {
                return this.Beleg.TypSchlüssel == TypSchlüssel.Abschlagsrechnung &&
                    (VorgängerPosition.Beleg.BelegTyp == BelegTyp.VerkaufLieferschein11 ||
                        VorgängerPosition.Beleg.BelegTyp == BelegTyp.Lieferschein);
            }
        }

        //-------------------------------------------------------------------------------
        //-------------------------------------------------------------------------------
        public virtual bool Folgebelege2ABR
        {
            // Sales documents need a requisition predecessor. For purchases, && binds tighter than
            // ||, so EinlagerungErzeugen limits only the Bestellung case. A consignment
            // predecessor must be on a consignment document.
            get
            {
                var h = false;

                h = this.Beleg.TypSchlüssel == TypSchlüssel.Abschlagsrechnung;
                if ( h )
                    if ( BelegTypen.IstVerkaufbeleg( Beleg.BelegTyp ) )
                        h = VorgängerPosition.Beleg.BelegTyp == BelegTyp.VerkaufAnforderung;
                    else
                        h = VorgängerPosition.EinkaufKonsignation && VorgängerPosition.Beleg.BelegTyp == BelegTyp.EinkaufKonsignation
                            || ( (!VorgängerPosition.EinkaufKonsignation) && ( VorgängerPosition.Beleg.BelegTyp == BelegTyp.Wareneingang
                            ||  VorgängerPosition.Beleg.BelegTyp == BelegTyp.Bestellung
                            && (!Beleg.EinlagerungErzeugen) ) );
                return h;
            }
        }

    }
}
