/*
 * Books either a removal of one article variant from a source storage place or a transfer from the
 * source to a target place, all inside one database transaction. After the argument checks, some
 * calls are handed to Ein_lagern or end early: a pure intake, certain Kardex cases, a zero
 * quantity or an article without stock keeping. Otherwise the method gathers candidate stock
 * objects (LagerEinzelobjekt) on the source in up to Bewegungsobjekt.Stages search passes. It
 * chooses which of them cover the quantity, then reduces, deletes, moves, merges or splits them
 * and copies number and consignment data onto moved objects. Consumption records
 * (Verbrauchsobjekte) for the consignment stores are created, relinked or cleared depending on the
 * document types. Finally the movement history is booked, the cached stock figures are adjusted
 * and the transaction is committed, or rolled back on any exception.
 */
using DatabaseLibrary;
using Daten;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Artikel.Serials;
using WaWi.Belege;
using WaWi.Belege.Base;
using WaWi.Belege.Konsignation;
using WaWi.Belege.Serials;
using WaWi.Geschäftspartner;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.TAPI;
using WindowsControlLibrary.ZephirEinrichtung;

namespace WaWi.Artikel.Lagerverwaltung {
    /// <summary>
    /// Beschreibung für Lagerverwaltung.
    /// </summary>
    public sealed partial class Lagerverwaltung {
        #region Functions


        /// <summary>
        /// Löst eine Umlagerung eines Artikels von Lager A (=LagerPlatzQ) nach Lager B (=LagerPlatzZ) aus,
        /// wobei diese für sich auch wieder in einen Einlager- und Auslagervorgang aufgeteilt ist
        /// </summary>
        /// <param name="Artikel">Zu bearbeitender Artikel</param>
        /// <param name="LagerPlatzQ">Lager, von wo der Artikel genommen wird (oder NULL, wenn die Einlagerung auf <paramref name="LagerPlatzZ"/> gebucht werden soll)</param>
        /// <param name="LagerPlatzZ">Lager, wohin der Artikel gelagert wird (oder NULL, wenn nur die Auslagerung von <paramref name="LagerPlatzQ"/> aus gebucht werden soll)</param>
        /// <param name="LagerObjekt">Muss das Lagerobjekt entahlten, von der Quelle genommen oder dorthin eingelagert werden soll, bei Artikel mit Serien- und Chargennummernerfassung</param>
        /// <param name="Bewegungsobjekt">Objekt der Bewegungsdaten für Lagerbewegungsbuchungen</param>
        /// <param name="Menge">Lagerbewegung muss immer mit +- Vorzeichen bezüglich des <paramref name="LagerPlatzQ"/> angegeben werden!</param>
        /// <param name="Geschäftspartner">Löst false ist = null aus</param>
        /// <param name="Option">Rückgängig etc.</param>
        /// <param name="EinfacheSuche">Löst false aus</param>
        /// <param name="LagerplatzSuche">Löst false aus</param>
        /// <param name="LHS">Lagerhaltungsstrategien</param>
        /// <param name="Kardex">Einzel- und Ist-Wert-Kardex-Flag</param>
        /// <param name="KBSPrüfen">Suche mit oder ohne KBS-Prüfung</param>
        /// <returns>Liefert die erstellte LEO-ID zurück, wenn umgelagert wird, ansonsten 0</returns>
        /// <exception cref="ArgumentNullException">Wird geworfen, wenn <paramref name="Artikel"/> == NULL ist.</exception>
        /// <exception cref="ArgumentException">Wird geworfen, wenn <paramref name="LagerPlatzQ"/> == NULL ist.</exception>
        /// <exception cref="ArgumentException">Wird geworfen, wenn <paramref name="LagerPlatzQ"/> == <paramref name="LagerPlatzZ"/> ist.</exception>
        public static int Aus_Um_lagern(Artikelstamm.Variante Artikel, LagerPlatz LagerPlatzQ, LagerPlatz LagerPlatzZ, ILagerObjekt LagerObjekt, EinkaufDaten EinkaufDaten, PositionsTyp PositionsTyp, Lagerhistory.Bewegungsobjekt Bewegungsobjekt, decimal Menge, WaWi.Geschäftspartner.Geschäftspartner Geschäftspartner, Option Option, out decimal KummulierterEKPentnahme, LEOTyp LeoTyp, bool EinfacheSuche, bool LagerplatzSuche, ZephirDate MHD, Lagerhaltungsstrategien LHS, bool Kardex = false, bool KBSPrüfen = true) {
            // The article is checked first because every later error message is built from its
            // name and article number.
            if (Artikel == null)
                throw new ArgumentNullException("Es wurde kein Artikel übergeben.");
            // A source place is required in every case. A pure intake is requested with the source
            // place set, a null target and a negative quantity, not with a null source.
            if (LagerPlatzQ == null)
                throw new ArgumentException(Sprachtools.Translate("Es wurde kein Ausgangslager für den Artikel '{0}' ({1}) übergeben.", Artikel.Bezeichnung, Artikel.Artikelnummer));
            // If both places are null, the check above has already thrown. A null target with a
            // non-null source passes here and means a pure removal.
            if (LagerPlatzQ == LagerPlatzZ)
                throw new ArgumentException(Sprachtools.Translate("ABBRUCH: Ausgangs- und Ziellager für die Umlagerung des Artikels '{0}' ({1}) sind gleich.", Artikel.Bezeichnung, Artikel.Artikelnummer));

            // The default place of the chaotic store is a helper place and may be neither the
            // source nor the target of this method.
            LagerPlatz lp_hilfslc = LagerManager.GetChaotischesLagerDefaultPlatz();
            if (LagerPlatzQ == lp_hilfslc || LagerPlatzZ == lp_hilfslc)
                throw new ArgumentException(Sprachtools.Translate("Das Hilfslager '{0}' darf nicht verwendet werden.", lp_hilfslc.FullNumber));

            // The out parameter is assigned before the first return, so each early return below
            // hands back 0 as the cumulated purchase value.
            KummulierterEKPentnahme = 0;

            // A negative quantity without a target is turned into an intake on the source place.
            // For example, Menge = -5 books +5 into LagerPlatzQ through Ein_lagern, and that
            // call's return value is passed straight through.
            if (Menge < 0 && LagerPlatzZ == null)
                return Ein_lagern(Artikel, LagerPlatzQ, LagerObjekt, PositionsTyp, EinkaufDaten, Bewegungsobjekt, decimal.Negate(Menge), Geschäftspartner, Option, LeoTyp, EinfacheSuche, LagerplatzSuche, MHD, LHS, Kardex);

            // In Kardex mode, only movements that touch a helper store are booked. With no target,
            // a normal source returns 0. A helper source with a normal target loses its target, so
            // only the removal runs. A normal source with a helper target becomes an intake into
            // the target. Two normal places return 0. Two helper places fall through as an
            // ordinary transfer.
            if (Kardex) {
                if (LagerPlatzZ == null) {
                    if (!LagerPlatzQ.IsHilfslager)
                        return 0;
                } else {
                    if (LagerPlatzQ.IsHilfslager && !LagerPlatzZ.IsHilfslager) {
                        // Clearing the target makes b_einlagern false further down, so only the
                        // source side is booked and no object is moved.
                        LagerPlatzZ = null;
                    } else if (!LagerPlatzQ.IsHilfslager && LagerPlatzZ.IsHilfslager) {
                        // Unlike the pure intake above, the quantity is passed on with its sign
                        // unchanged.
                        return Ein_lagern(Artikel, LagerPlatzZ, LagerObjekt, PositionsTyp, EinkaufDaten, Bewegungsobjekt, Menge, Geschäftspartner, Option, LeoTyp, EinfacheSuche, LagerplatzSuche, MHD, LHS, Kardex);
                    } else if (!LagerPlatzQ.IsHilfslager && !LagerPlatzZ.IsHilfslager)
                        return 0;
                }
            }


            // A given single stock object must lie on the source place. Otherwise the movement
            // would take it from a place the caller did not name.
            if (LagerObjekt is LagerEinzelobjekt) {
                LagerEinzelobjekt leo = LagerObjekt as LagerEinzelobjekt;
                // The message reports the source place ID, the object's place ID and the object's
                // own ID, in that order.
                if (leo.LagerplatzID != LagerPlatzQ.ID)
                    throw new ArgumentException(Sprachtools.Translate("ABBRUCH: Ausgangslager (ID={0}) und Lager (ID={1}) des Lagereinzelobjektes (ID={2}) sind unterschiedlich!", LagerPlatzQ.ID, leo.LagerplatzID, leo.ID));
            }


            // ===============================================================
            // check args that don't differ in respective stage
            // ===============================================================

            Basisartikel ba = Artikel.BasisArtikel;
            // A zero quantity or an article without stock keeping books nothing and returns 0
            // before any transaction is opened.
            if (Menge == 0 || !ba.Bestandführung)
                return 0;

            // Without object management, the search always runs two passes. This changes the
            // caller's Bewegungsobjekt too, so the value persists after the call returns.
            if (!ba.Objektverwaltung)
                Bewegungsobjekt.Stages = 2;


            // HACK ====================================================================================
            if (Menge < 0) {
                // A negative quantity with a target is turned positive here. When the source is a
                // goods receipt store, the target is dropped and the call becomes a pure removal.
                // When the target is a goods receipt store, only the sign changes. The target can
                // be null here when the Kardex handling above dropped it.
                bool ok = true;
                // For example, Menge = -3 from a goods receipt store becomes 3 with no target. The
                // call then removes 3 units from the source and books no intake.
                if (ok && LagerPlatzQ.LagerBereich.LagerTyp == LagerTyp.Wareneingangslager) {
                    Menge = decimal.Negate(Menge);
                    LagerPlatzZ = null;
                } else if (ok && LagerPlatzZ != null && LagerPlatzZ.LagerBereich.LagerTyp == LagerTyp.Wareneingangslager) {
                    // Here only the sign changes, so the transfer runs from Q to Z with a positive
                    // quantity and the target is kept.
                    Menge = decimal.Negate(Menge);
                }
            }
            // HACK ====================================================================================

            IEntnahmeEinlagerungZuo lez = null;

            // Checks run before the transaction is opened, so a failure here leaves no partial
            // booking behind.
            CheckNummernpflichtigeLeo(Artikel, LagerObjekt, Option);

            // The four strings returned here serve as search filters in each pass and are passed
            // on to both movement bookings at the end.
            NummernNurImLager(Artikel, LagerObjekt, out string S, out string C, out string Z, out string V, out int Lebenslauf);
            // b_einlagern is true only for a transfer. Its negation is handed to the source stock
            // adjustment.
            bool b_einlagern = LagerPlatzZ != null;
            bool b_BestandsZielIndex = !b_einlagern;

            decimal gesamt_menge;
            // The source stock record returned here is adjusted at the end. The business partner's
            // ID is passed as a one-element array, or as an empty array when no partner is given.
            LagerVariante Bestand = CheckAuslagernArguments(Artikel, LagerPlatzQ, Menge, Bewegungsobjekt, Geschäftspartner == null ? new int[] { } : new int[] { Geschäftspartner.ID }, out gesamt_menge, KBSPrüfen);
            // The target stock record exists only for transfers. It is read and adjusted only when
            // b_einlagern holds.
            LagerVariante Bestand2 = !b_einlagern ? null : CheckEinlagernArguments(Artikel, LagerPlatzZ, Menge, Bewegungsobjekt);
            // ID stays 0 unless an object ends up saved at the target, or a negative object is
            // created for a shortfall. That value becomes the return value.
            int ID = 0;

            // ===============================================================
            // END check args
            // ===============================================================
            DbConnection con = DbConnection.Current;
            // The transaction starts as null, so the commit and the rollback below can test
            // whether it was ever begun.
            IDbTransaction tr = null;
            try {
                // looplots is true when any of the three number kinds is recorded only at sale and
                // more than one search pass is configured. It lets the later passes run.
                bool looplots = (ba.SerienNrVerw == SerienNrVerw.Verkauf || ba.ChargenNrVerw == ChargenNrVerw.Verkauf || ba.ZeichnungsNrVerw == ZeichnungsNrVerw.Verkauf) && Bewegungsobjekt.Stages > 1;
                bool type1 = ba.SerienNrVerw == SerienNrVerw.LagerPlusVerkauf || ba.ChargenNrVerw != ChargenNrVerw.LagerPlusVerkauf || ba.ZeichnungsNrVerw != ZeichnungsNrVerw.LagerPlusVerkauf;
                bool all_other = ba.SerienNrVerw == SerienNrVerw.Keine || ba.ChargenNrVerw != ChargenNrVerw.Keine || ba.ZeichnungsNrVerw != ZeichnungsNrVerw.Keine;

                // menge is the quantity still to be allocated, and it is reset to Menge before
                // booking. gesamtmenge adds up the found quantities across all passes; it is not
                // reset per pass.
                decimal menge = Menge, gesamtmenge = 0;
                // Both arrays are indexed by the pass number I. The score lists start null and are
                // filled through the ref argument of Suchen2_Ext.
                LEOList[] leolists = new LEOList[2];
                LEOList_Score[] leo_scorelists = new LEOList_Score[2];
                // sb collects the IDs of the first pass's objects as "(id,id,...)" and is handed
                // to the search of the next pass. For example, IDs 7 and 9 give "(7,9," and the
                // last comma is then replaced by ')', giving "(7,9)".
                StringBuilder sb = new StringBuilder("(");

                // kreditorid stays 0 unless the customer consignment store is the source or target
                // and the position belongs to a sales document.
                int kreditorid = 0;
                // The customer consignment default place is used again later to clear or set
                // VerkaufskonsignationskundeID on moved objects.
                LagerPlatz lp_konsignationslager = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                // && binds tighter than ||, so each half tests its own place together with ArtPos.
                if (LagerPlatzZ != null && LagerPlatzZ.ID == lp_konsignationslager.ID && Bewegungsobjekt.ArtPos != null ||
                    LagerPlatzQ != null && LagerPlatzQ.ID == lp_konsignationslager.ID && Bewegungsobjekt.ArtPos != null) {
                    // The customer of the sales document is passed to the search as kreditorid.
                    if (Bewegungsobjekt.ArtPos.Beleg != null && BelegTypen.IstVerkaufbeleg(Bewegungsobjekt.ArtPos.Beleg.BelegTyp)) {
                        kreditorid = Bewegungsobjekt.ArtPos.Beleg.Geschäftspartner.ID;
                    }
                }

                // Everything from here up to the commit runs in this one transaction.
                tr = con.BeginTransaction_OBSOLETE();
                // Each pass searches the source again and then books as much of the quantity as
                // the objects found so far can cover.
                for (int I = 0; I < Bewegungsobjekt.Stages; I++) {

                    // The loop stops when nothing is left to allocate. After the first pass, it
                    // goes on only when looplots or all_other holds.
                    if (menge == 0 || I > 0 && !looplots && !all_other)
                        break;

                    // done records that the search part of this pass has completed. oobjekt_temp
                    // receives the objects that the search returns for a possible merge at the
                    // target.
                    bool done = false;
                    LEOList oobjekt_temp = null;
                    if (0 == 0) {
                        LagerPlatz sourcePlatz = LagerPlatzQ ?? LagerPlatzZ;
                        LagerPlatz targetPlatz = LagerPlatzZ;

                        // The partner is derived from the given partner, the source place and the
                        // target document type. The stock object contributes only when it is a
                        // FolgePositionsObjekt, because otherwise `as` yields null.
                        WaWi.Geschäftspartner.Geschäftspartner GP = GetGeschäftspartner(Geschäftspartner, sourcePlatz, Bewegungsobjekt.ZielBelegTyp,
                                                                  LagerObjekt as FolgePositionsObjekt, PositionsTyp);
                        // Without object management, the second pass searches without any partner.
                        if (I == 1 && Artikel.BasisArtikel.Objektverwaltung == false)
                            GP = null;

                        // Each of the three lists holds at most one value, and only for number
                        // kinds that are tracked in the store; otherwise it stays empty and does
                        // not filter the search.
                        List<string> los = new List<string>();
                        if (ba.SerienNrVerw == SerienNrVerw.LagerPlusVerkauf)
                            los.Add(S);

                        List<string> chargen = new List<string>();
                        if (ba.ChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf)
                            chargen.Add(C);

                        List<string> zeichnungsNrs = new List<string>();
                        if (ba.ZeichnungsNrVerw == ZeichnungsNrVerw.LagerPlusVerkauf)
                            zeichnungsNrs.Add(Z);

                        // The best-before date of a given stock object takes precedence over the
                        // MHD parameter. With neither present, no date is passed.
                        ZephirDate mhd_temp = null;
                        if (LagerObjekt != null) {
                            mhd_temp = LagerObjekt.MHD;
                        } else if (MHD != null) {
                            mhd_temp = MHD;
                        }

                        // The purchase date and purchase price come from the given stock object if
                        // there is one, otherwise from EinkaufDaten, otherwise null and -1. The
                        // out list holds the objects used for merging at the target, and the ref
                        // list receives scored extra candidates.
                        leolists[I] = LagerEinzelobjekt.Suchen2_Ext(Artikel, los, chargen, zeichnungsNrs, V, (I > 0),
                                                                    sourcePlatz,
                                                                    LagerObjekt == null ? EinkaufDaten == null ? null : EinkaufDaten.EinkaufDatum : LagerObjekt.EinkaufsDatum,
                                                                    LagerObjekt == null ? null : LagerObjekt.HerstellungsDatum,
                                                                    LagerObjekt == null ? null : LagerObjekt.VerfallsDatum,
                                                                    LagerObjekt == null ? EinkaufDaten == null ? -1 : EinkaufDaten.EKP : LagerObjekt.EKP,
                                                                    Menge,
                                                                    false, // Lieferant einbeziehen
                                                                    false, // Kunde einbeziehen
                                                                    Bewegungsobjekt.Einkauf,
                                                                    GP, LeoTyp, sb.ToString(), out oobjekt_temp, ref leo_scorelists[I], kreditorid, EinfacheSuche, LagerplatzSuche, targetPlatz, mhd_temp, LHS);


                        // The quantities of this pass are added on top of those of earlier passes.
                        foreach (LagerEinzelobjekt leo in leolists[I])
                            gesamtmenge += leo.Menge;

                        // If the plain result falls short, every scored candidate is appended, not
                        // just enough of them. For example, Menge 10 with 6 found and candidates
                        // of 3 and 4 gives 13.
                        if (Menge > gesamtmenge && gesamtmenge >= 0 && leo_scorelists[I].Count > 0) {
                            foreach (LEO_Score score in leo_scorelists[I]) {
                                gesamtmenge += score.LEO.Menge;
                                leolists[I].Add(score.LEO);
                            }
                        }

                        // Reached when even the scored candidates cannot cover the requested
                        // quantity.
                        if (Menge > gesamtmenge && gesamtmenge >= 0) {
                            // In the first pass, and when later passes may run, the found IDs go
                            // into sb for the next search. Otherwise the list is cleared.
                            if (I == 0 && (looplots || all_other)) {
                                foreach (LagerEinzelobjekt leo in leolists[0])
                                    sb.Append(leo.ID).Append(',');
                                sb[sb.Length - 1] = ')';
                            } else {
                                sb.Length = 0;
                            }

                            // With a single pass or in a later pass, the shortfall handling below
                            // runs. In the first of several passes, with looplots or all_other
                            // set, the loop skips straight to the next pass without booking
                            // anything yet.
                            if (I == 0 && Bewegungsobjekt.Stages == 1) { }
                            else if (I > 0) { }
                            else if (looplots || all_other)
                                continue;


                            // kein else! muss den if fallthrough machen!!!!
                            {
                                // Stock info is loaded only when negative stock is allowed. In the
                                // other branch it stays null, so a shortfall there always ends in
                                // one of the two exceptions, which roll back the transaction.
                                LagerInfoMAC lma = null;
                                if (ba.NegativbestandZulassen)
                                    lma = GetLagerInfo(Artikel.ID, LagerPlatzQ, false);

                                if (ba.NegativbestandZulassen) {
                                    // The warning is shown at most once per Bewegungsobjekt,
                                    // because Negativwarnung is cleared afterwards.
                                    // LagerbestandsWarnungIgnorieren suppresses it for every call.
                                    if (!(LagerbestandsWarnungIgnorieren) && ba.Negativbestandwarnung && Bewegungsobjekt.Negativwarnung) {
                                        // With no stock info, or with stock below the quantity,
                                        // the dedicated negative-stock message is used. Otherwise
                                        // the message box announces that a negative object will be
                                        // created.
                                        if (lma == null || lma.Bestand < Menge) {

                                            // Aktuell ist es so, dass keine gefühlt negativen Bestände gemeldet werden. Das liegt daran, dass die vorhanden Objekte zuerst verbraucht werden müssen und dann erst auf neue Zugriff wird. Erstmal wird der Trick übernommen den die Anwender im alten System angewandt haben: Artikel auf den negativen Bestand buchen und dann einlagern.

                                            Message_Negativbestand(Artikel, LagerPlatzQ, Menge);
                                        } else {
                                            // Lagerbestand ist im Default nicht negativ, aber aktuell negativ.
                                            string message = Sprachtools.Translate("Achtung: Es wird ein negatives Lagerobjekt für den Artikels {0} angelegt.", new object[] { Artikel.Artikelnummer });
                                            VerweisManager.SendMessage(message, null, null, null, null, MessageOutput.MessageBox);
                                        }
                                        Bewegungsobjekt.Negativwarnung = false;
                                    }
                                } else {
                                    if (lma == null || (lma != null && lma.Bestand > Menge)) {
                                        // The exception depends on whether the goods were looked
                                        // for as anonymous stock or as a specific numbered object.
                                        if (LagerObjekt == null && !(Artikel.BasisArtikel.Objektverwaltung)) {
                                            StringBuilder hb = new StringBuilder();

                                            if (Geschäftspartner != null) {
                                                hb.AppendLine(Sprachtools.Translate(" • Lieferant: {0}", Geschäftspartner.Firmenname));
                                            }

                                            if (EinkaufDaten != null) {
                                                // Purchase date and price appear only when purchase
                                                // data was passed; a missing date prints as an empty
                                                // value.
                                                hb.AppendLine(Sprachtools.Translate(" • Einkaufsdatum: {0}", EinkaufDaten.EinkaufDatum == null ? "" : EinkaufDaten.EinkaufDatum.Datum.ToShortDateString()));
                                                // The price is formatted with the number of decimal
                                                // places set up for unit prices.
                                                hb.AppendLine(Sprachtools.Translate(" • EKP: {0}", Format.Einzelpreis(EinkaufDaten.EKP, ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS)));
                                            }

                                            hb.AppendLine(Sprachtools.Translate(" • MHD: {0}", mhd_temp == null ? "" : mhd_temp.Datum.ToShortDateString()));
                                            hb.AppendLine(Sprachtools.Translate(" • Soll-Menge: {0}", Format.NKSMinAnzeige(Menge)));
                                            hb.AppendLine(Sprachtools.Translate(" • Lager: {0}", LagerPlatzQ.FullName));

                                            // The lines above always add the best-before date,
                                            // target quantity and place, so the colon and line
                                            // break are always put in front.
                                            if (hb.Length > 0)
                                                hb.Insert(0, ":\r\n");

                                            // The detail text is inserted through {2} right before
                                            // the rest of the sentence, so it appears between the
                                            // article number and "konnte".
                                            string nachricht = Sprachtools.Translate("Der Artikel: '{0}' ({1}) {2}konnte nicht in ausreichender Menge gefunden werden.", Artikel.Bezeichnung, Artikel.Artikelnummer, hb.ToString());

                                            // Throwing here rolls back the transaction in the
                                            // catch block and passes the exception on to the
                                            // caller.
                                            throw new LagerbestandWirdNegativException(Artikel, LagerPlatzQ, nachricht);
                                        } else {
                                            // gesamtmenge reports the quantity found over all
                                            // passes, including appended candidates.
                                            throw new SerialNichtGefundenException(Artikel, LagerObjekt, LagerPlatzQ, gesamtmenge);
                                        }
                                    } else {
                                        if (!(LagerbestandsWarnungIgnorieren) && ba.Negativbestandwarnung && Bewegungsobjekt.Negativwarnung) {
                                            if (lma == null || lma.Bestand < Menge) {

                                                // Aktuell ist es so, dass keine gefühlt negativen Bestände gemeldet werden. Das liegt daran, dass die vorhanden Objekte zuerst verbraucht werden müssen und dann erst auf neue Zugriff wird. Erstmal wird der Trick übernommen den die Anwender im alten System angewandt haben: Artikel auf den negativen Bestand buchen und dann einlagern.

                                                Message_Negativbestand(Artikel, LagerPlatzQ, Menge);
                                            } else {
                                                // Lagerbestand ist im Default nicht negativ, aber aktuell negativ.
                                                string message = Sprachtools.Translate("Achtung: Es wird ein negatives Lagerobjekt für den Artikels {0} angelegt.", new object[] { Artikel.Artikelnummer });
                                                VerweisManager.SendMessage(message, null, null, null, null, MessageOutput.MessageBox);
                                            }
                                            Bewegungsobjekt.Negativwarnung = false;
                                        }
                                    }
                                }
                            }
                        } else {
                            // Enough was found, so no ID list is needed for another pass.
                            sb.Length = 0;
                        }

                        // Only a pass that gets this far may book objects; the booking loop throws
                        // if done is false.
                        done = true;
                    }

                    // survivor maps each nonzero object from all passes so far to its quantity.
                    // The selection below works only on this map and never changes the objects
                    // themselves.
                    Dictionary<LagerEinzelobjekt, decimal> survivor = new Dictionary<LagerEinzelobjekt, decimal>();
                    for (int i = 0; i <= I; i++)
                        foreach (LagerEinzelobjekt x in leolists[i])
                            if (x.Menge != 0)
                                survivor.Add(x, x.Menge);
                    // oldobjektdings receives the chosen objects in the order in which they will
                    // be booked.
                    LEOList oldobjektdings = new LEOList();
                    // Selection order: the given object if its quantity equals the remainder, then
                    // any object with exactly the remainder, then one smaller object taken whole
                    // (after which the loop repeats). Failing those, one larger object taken in
                    // part. Example: remainder 10 with lots of 4 and 7 takes the 4 (remainder 6),
                    // then the 7 in part.
                    while (survivor.Count > 0 && menge != 0) {
                        bool found = false;

                        // The given object is preferred, but only when its quantity matches the
                        // remaining amount exactly.
                        if (LagerObjekt != null && LagerObjekt.Menge != 0 && LagerObjekt is LagerEinzelobjekt) { // search exact object first
                            foreach (LagerEinzelobjekt leo in survivor.Keys) {
                                if (leo.Menge == menge && leo.ID == ((LagerEinzelobjekt)LagerObjekt).ID) {
                                    oldobjektdings.Add(leo);
                                    menge = 0;
                                    survivor.Remove(leo);
                                    found = true;
                                    break;
                                }
                            }
                        }

                        // Each removal from the map is followed by a break, so the map is never
                        // changed during an ongoing enumeration.
                        foreach (LagerEinzelobjekt leo in survivor.Keys) {
                            if (leo.Menge == menge) {
                                oldobjektdings.Add(leo);
                                menge = 0;
                                survivor.Remove(leo);
                                found = true;
                                break;
                            }
                        }

                        if (!found) {
                            foreach (LagerEinzelobjekt leo in survivor.Keys) {
                                // Matching signs keep a positive lot from being used for a
                                // negative remainder, and vice versa.
                                if (leo.Menge != 0 && Math.Sign(leo.Menge) == Math.Sign(menge) && leo.Menge < menge) { // have smth to take and menge-ekg-signs equals
                                    oldobjektdings.Add(leo);
                                    menge -= leo.Menge;
                                    survivor.Remove(leo);
                                    found = true;
                                    break;
                                }
                            }

                            if (!found) {
                                foreach (LagerEinzelobjekt leo in survivor.Keys) {
                                    // A larger lot covers the rest. The map only notes what would
                                    // remain, because the real reduction happens during booking.
                                    if (leo.Menge > menge && Math.Sign(leo.Menge) == Math.Sign(menge)) {
                                        oldobjektdings.Add(leo);
                                        survivor[leo] = leo.Menge - menge; // we want to take a part of the rest
                                        menge = 0; // rest vollständig aufgebraucht
                                        break;
                                    }
                                }

                                // Negativbestandspolitik!
                                if (menge != 0 && ba.NegativbestandZulassen) {
                                    // With negative stock allowed, the first negative object
                                    // absorbs the whole rest. Subtracting menge makes it more
                                    // negative by that amount.
                                    foreach (LagerEinzelobjekt leo in survivor.Keys) {
                                        if (leo.Menge < 0) {
                                            oldobjektdings.Add(leo);
                                            survivor[leo] = leo.Menge - menge; // das bedeutet praktisch ein addtieren von menge 

                                            menge = 0; // rest vollständig aufgebraucht
                                            break;
                                        }
                                    }
                                }

                                // After a round that took no exact or smaller lot, the selection
                                // ends whether or not menge reached 0. Any rest is handled by the
                                // negative-stock step after booking.
                                break;
                            }
                        }
                    }

                    // The remaining amount starts again at the full quantity. The selection only
                    // decided which objects are booked and in what order; booking subtracts their
                    // quantities anew.
                    menge = Menge;
                    LagerEinzelobjekt leo_tmp = null;
                    for (int i = 0; i < oldobjektdings.Count; i++) {
                        leo_tmp = oldobjektdings[i];

                        if (!done)
                            throw new Exception("MENGE PRÜFEN!!!");
                        if (leo_tmp == null)
                            throw new Exception("KEIN LEO DA???");

                        bool continu = true;

                        // The share is the remaining amount times the purchase price per purchase
                        // unit, rounded to 4 places. For example, 6 units at 12.50 per 1 unit give
                        // 75.0000. A lot taken whole replaces this share with its own value
                        // further down.
                        decimal ekp_anteil = FMath.Round(menge * leo_tmp.EKP / leo_tmp.Einkaufsfaktor.EKMenge, 4);
                        KummulierterEKPentnahme += ekp_anteil;


                        // In a transfer, a compatible object that the search found at the target
                        // absorbs the whole quantity. For example, a source lot of 10 with Menge 4
                        // and a target lot of 6 leave 6 at the source and 10 at the target. This
                        // is not done for production order intakes.
                        if (LagerPlatzZ != null && oobjekt_temp.Count > 0) {
                            // should we store the leo somewhere else?
                            foreach (LagerEinzelobjekt leo in oobjekt_temp) {
                                // The price used for the compatibility test comes from the given
                                // object, otherwise from the purchase data, otherwise it is 0.
                                decimal ekp = 0;
                                if (LagerObjekt != null)
                                    ekp = LagerObjekt.EKP;
                                else if (EinkaufDaten != null)
                                    ekp = EinkaufDaten.EKP;

                                // The purchase factor comes from the purchase data if given,
                                // otherwise from the base article.
                                if (leo.Kompatibel(LagerObjekt, LagerPlatzZ.ID, EinkaufDaten == null ? ba.EKFaktorID : EinkaufDaten.EKFaktorID, EinfacheSuche, LagerplatzSuche, Artikel, ekp) &&
                                    PositionsTyp != PositionsTyp.FertigungsauftragZugang) {
                                    // The full quantity Menge is moved here, not the remaining
                                    // amount, and a source lot that reaches zero is deleted rather
                                    // than saved.
                                    leo_tmp.Menge -= Menge;
                                    if (leo_tmp.Menge == 0) leo_tmp.Delete();
                                    else leo_tmp.Save();

                                    // From here on, leo_tmp refers to the target object, so every
                                    // later step updates and returns that object.
                                    leo_tmp = leo;
                                    leo_tmp.Menge += Menge;

                                    if (leo_tmp.Menge == 0) leo_tmp.Delete();
                                    else {
                                        if (LagerObjekt != null)
                                            leo_tmp.Towerausgelagert = LagerObjekt.Towerausgelagert;

                                        leo_tmp.Save();
                                    }
                                    // continu = false stops the later subtraction and the split
                                    // copy, because the quantity has already been moved.
                                    continu = false;

                                    // With nothing left to allocate, the target object takes the
                                    // partial branch below. There, since it already lies on the
                                    // target, it is only updated and saved, and its ID is
                                    // returned.
                                    menge = 0;
                                    break;
                                }
                            }
                        }

                        // A positive lot that fits within the remaining amount is taken whole. For
                        // example, with 10 left, a lot of 4 is handled here and the remainder
                        // drops to 6 further down.
                        if (leo_tmp.Menge <= menge && leo_tmp.Menge > 0) {
                            if (lez != null && !leo_tmp.Gelöscht)
                                lez.Create(leo_tmp.ID, leo_tmp.Menge);

                            // A lifecycle record is produced only for anonymous removals whose
                            // position asks for one, and only for objects not already deleted.
                            if (LagerObjekt == null && Bewegungsobjekt.ArtPos != null && Bewegungsobjekt.ArtPos.LebenslaufErzeugen
                                && !leo_tmp.Gelöscht) {
                                ObjektGenerator(Bewegungsobjekt, leo_tmp, leo_tmp.Menge, false);
                            }

                            // A lot taken whole adds its own quantity times price to the total, in
                            // place of the amount added above.
                            KummulierterEKPentnahme += FMath.Round(leo_tmp.Menge * leo_tmp.EKP / leo_tmp.Einkaufsfaktor.EKMenge, 4) - ekp_anteil;

                            // A pure removal deletes the whole lot. Lots tied to a production
                            // order position are left untouched.
                            if (LagerPlatzZ == null) {
                                if (lez != null) {
                                    leo_tmp.Menge = 0.0M;
                                    lez.Create(leo_tmp.ID, leo_tmp.Menge);
                                } else if (leo_tmp.FertigungsauftragpositionID == 0) {
                                    // The default place of the supplier consignment store, held
                                    // under the name lp_kommissionierlager.
                                    LagerPlatz lp_kommissionierlager = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                    if (lp_kommissionierlager.ID == leo_tmp.LagerplatzID) {
                                        // For these document chains, a consumption record is built
                                        // from the lot before the lot is deleted below.
                                        if (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Lieferschein && Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Kommissionierung
                                            || Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Lieferschein && Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Tourenplan
                                            || Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Tourenplan && BelegTypen.IstRücknahmeauftrag(Bewegungsobjekt.UrsprungsbelegTyp)
                                            || Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Lieferschein && Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Warenrücknahme)
                                            new Verbrauchsobjekte(leo_tmp, Bewegungsobjekt);
                                    }

                                    // When the ordered position targets the supplier consignment
                                    // store and a delivery note follows an order, the existing
                                    // consumption record is relinked. The sales side comes from
                                    // the predecessor position, and the order side from
                                    // LBDatensatzID and ArtPos.ID.
                                    if (Bewegungsobjekt.ArtPos != null && Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager != null && Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager.ID == lp_kommissionierlager.ID) {
                                        if (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Lieferschein && Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Bestellung) {
                                            Verbrauchsobjekte v = new Verbrauchsobjekte(LagerObjekt);
                                            v.VerkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.BelegID;
                                            v.VerkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.ID;
                                            int bestellungsbelegid = Bewegungsobjekt.LBDatensatzID;
                                            int bestellungpositionid = Bewegungsobjekt.ArtPos.ID;
                                            v.aktualisieren(bestellungsbelegid, bestellungpositionid);
                                        }
                                        // For a tour plan from a return order that creates an
                                        // intake, the order side comes from the position two steps
                                        // back in the predecessor chain.
                                        if (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Tourenplan && BelegTypen.IstRücknahmeauftrag(Bewegungsobjekt.UrsprungsbelegTyp)) {
                                            if (Bewegungsobjekt.ArtPos.EinlagerungErzeugen
                                                && (!Bewegungsobjekt.ArtPos.EinkaufKonsignation || !Bewegungsobjekt.ArtPos.VerkaufKonsignation)) {
                                                Verbrauchsobjekte v = new Verbrauchsobjekte(LagerObjekt);
                                                v.VerkaufsBelegID = Bewegungsobjekt.LBDatensatzID; // BestellungsID
                                                v.VerkaufpositionID = Bewegungsobjekt.ArtPos.ID; // BestellungspositionsID
                                                v.bo = Bewegungsobjekt;
                                                v.aktualisieren(Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.BelegID,
                                                                Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.ID);
                                            }
                                        }
                                    }
                                    // The lot is deleted only after the consumption records above
                                    // were built from it.
                                    leo_tmp.Delete();
                                }
                            } else {
                                // In a transfer, a lot taken whole is re-homed to the target
                                // rather than copied, so its ID is kept.
                                int lp_id_alt = leo_tmp.LagerplatzID;
                                leo_tmp.Set_LagerplatzID(LagerPlatzZ.ID);
                                // Except for production order removals, purchase documents set the
                                // supplier. `as` yields null when the partner is not a Lieferant.
                                if (PositionsTyp != PositionsTyp.FertigungsauftragAbgang) {
                                    if (BelegTypen.IstEinkaufbeleg(BelegTypenEnum.GetByBelegtyp(Bewegungsobjekt.ZielBelegTyp).BelegTyp))
                                        leo_tmp.Lieferant = Geschäftspartner as WaWi.Geschäftspartner.Lieferant;
                                }

                                // The target is checked with the lot's own quantity, since the
                                // whole lot moves.
                                if (!leo_tmp.Gelöscht) CheckEinlagernArguments(Artikel, LagerPlatzZ, leo_tmp.Menge, Bewegungsobjekt);

                                LagerPlatz lp_kommissionierlager = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                // A lot leaving the customer consignment store for another place
                                // loses its consignment customer.
                                if (lp_id_alt == lp_konsignationslager.ID && LagerPlatzZ.ID != lp_konsignationslager.ID) {
                                    leo_tmp.VerkaufskonsignationskundeID = 0;
                                }

                                // A lot arriving in the customer consignment store takes its
                                // customer from the sales document, otherwise from the given
                                // object.
                                if (leo_tmp.LagerplatzID == lp_konsignationslager.ID) {
                                    if (Bewegungsobjekt.ArtPos != null && Bewegungsobjekt.ArtPos.Beleg != null && BelegTypen.IstVerkaufbeleg(Bewegungsobjekt.ArtPos.Beleg.BelegTyp)) {
                                        leo_tmp.VerkaufskonsignationskundeID = Bewegungsobjekt.ArtPos.Beleg.GeschäftspartnerID;
                                    } else if (LagerObjekt != null) {
                                        leo_tmp.VerkaufskonsignationskundeID = LagerObjekt.VerkaufskonsignationskundeID;
                                    }
                                }

                                // folgende Anpassungen ist nur für Kommisionierlager
                                if (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Wareneingang && Bewegungsobjekt.ArtPos.EinkaufKonsignation) {
                                    // For a goods receipt of purchase consignment, undo clears the
                                    // purchase document links. Otherwise they point to this
                                    // document and position.
                                    if (Option == Option.Rückgängig) {
                                        leo_tmp.EinkaufsBelegID = 0;
                                        leo_tmp.EinkaufpositionID = 0;
                                    } else {
                                        leo_tmp.EinkaufsBelegID = Bewegungsobjekt.LBDatensatzID; // BestellungsID
                                        leo_tmp.EinkaufpositionID = Bewegungsobjekt.ArtPos.ID; // BestellungspositionsID
                                    }
                                }

                                // HACK 16.11.2016
                                if (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Tourenplanneu && Bewegungsobjekt.ArtPos.EinkaufKonsignation && Option == Option.Rückgängig) {
                                    // Undo on the new tour plan restores the purchase links from
                                    // the position two steps back.
                                    leo_tmp.EinkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.BelegID; // BestellungsID
                                    leo_tmp.EinkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.ID; // BestellungspositionsID
                                }
                                // A return to the supplier clears the purchase links, and undo
                                // restores them from the predecessor position.
                                if (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Warenrückgabe) {
                                    if (Option != Option.Rückgängig) {
                                        leo_tmp.EinkaufsBelegID = 0;
                                        leo_tmp.EinkaufpositionID = 0;
                                    } else {
                                        leo_tmp.EinkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.BelegID; // BestellungsID
                                        leo_tmp.EinkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.ID;
                                    }
                                }

                                // In this chain the first matching case wins. Each case compares
                                // the source place of the stock record, or the lot's new place,
                                // with one of the two consignment stores and the document types.
                                // It then creates, relinks or deletes the sales link of a
                                // consumption record.
                                if (lp_kommissionierlager.ID == Bestand.LagerPlatz.ID && Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Bestellung
                                    && (Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Kommissionierung || Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Tourenplan
                                        || Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Warenrücknahme)) {
                                    new Verbrauchsobjekte(leo_tmp, Bewegungsobjekt);
                                } else if (Option == Option.Rückgängig && Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Tourenplan && Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Warenrücknahme
                                           && Bewegungsobjekt.ArtPos.EinlagerungErzeugen && Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager != null && Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager.ID == lp_kommissionierlager.ID) {
                                    new Verbrauchsobjekte(leo_tmp, Bewegungsobjekt);
                                } else if (lp_kommissionierlager.ID == leo_tmp.LagerplatzID && Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Bestellung
                                           && (Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Kommissionierung || Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Tourenplan
                                               || Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Warenrücknahme)) { //hier wird über die Charge reserviert,da dann der Prüfi einen Bestätiguns-Code gibt, muss man hier auftrennen
                                    // Deletes the sales link that this document and position hold
                                    // on the given object.
                                    new Verbrauchsobjekte(LagerObjekt) { VerkaufsBelegID = Bewegungsobjekt.LBDatensatzID, VerkaufpositionID = Bewegungsobjekt.ArtPos.ID }.löschenVerkauf();
                                } else if (lp_kommissionierlager.ID == leo_tmp.LagerplatzID && Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Tourenplan && Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Warenrücknahme) {
                                    Verbrauchsobjekte v = new Verbrauchsobjekte(LagerObjekt);
                                    if (Bewegungsobjekt.ArtPos.EinkaufKonsignation && Bewegungsobjekt.ArtPos.VerkaufKonsignation) {
                                        // How far back the sales position lies depends on whether
                                        // a Rüstschein sits three steps back and on the
                                        // EinlagerungErzeugen and RüstscheinErzeugen flags.
                                        if (Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.Beleg.BelegTyp == BelegTyp.Rüstschein) {
                                            if (Bewegungsobjekt.ArtPos.EinlagerungErzeugen && Bewegungsobjekt.ArtPos.RüstscheinErzeugen) {
                                                v.VerkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerBelegID;
                                                v.VerkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPositionID;
                                            } else {
                                                v.VerkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerBelegID;
                                                v.VerkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPositionID;
                                            }
                                        } else if (Bewegungsobjekt.ArtPos.EinlagerungErzeugen && Bewegungsobjekt.ArtPos.RüstscheinErzeugen) {
                                            v.VerkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerBelegID;
                                            v.VerkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPositionID;
                                        } else {
                                            v.VerkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerBelegID;
                                            v.VerkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPositionID;
                                        }
                                    } else {
                                        v.VerkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.BelegID;
                                        v.VerkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.ID;
                                    }
                                    v.löschenVerkauf();
                                } else if (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Bestellung && Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Tourenplan
                                           && Bewegungsobjekt.ArtPos.EinlagerungErzeugen && Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager != null && Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager.ID == lp_kommissionierlager.ID) {
                                    Verbrauchsobjekte v = new Verbrauchsobjekte(LagerObjekt);
                                    // Undo swaps the pairs: this document becomes the sales side,
                                    // and the predecessor becomes the order side.
                                    if (Option != Option.Rückgängig) {
                                        v.VerkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.BelegID;
                                        v.VerkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.ID;
                                        int bestellungsbelegid = Bewegungsobjekt.LBDatensatzID;
                                        int bestellungpositionid = Bewegungsobjekt.ArtPos.ID;
                                        v.aktualisieren(bestellungsbelegid, bestellungpositionid);
                                    } else {
                                        v.VerkaufsBelegID = Bewegungsobjekt.LBDatensatzID;
                                        v.VerkaufpositionID = Bewegungsobjekt.ArtPos.ID;
                                        int bestellungsbelegid = Bewegungsobjekt.ArtPos.VorgängerPosition.BelegID;
                                        int bestellungpositionid = Bewegungsobjekt.ArtPos.VorgängerPosition.ID;
                                        v.aktualisieren(bestellungsbelegid, bestellungpositionid);
                                    }
                                } else if (lp_kommissionierlager.ID == Bestand.LagerPlatz.ID
                                           && (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Lieferschein && (Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Kommissionierung || Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Tourenplan
                                                                                                            || Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Warenrücknahme) || Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Tourenplan && BelegTypen.IstRücknahmeauftrag(Bewegungsobjekt.UrsprungsbelegTyp))) {
                                    new Verbrauchsobjekte(leo_tmp, Bewegungsobjekt);
                                } else if (lp_konsignationslager.ID == Bestand.LagerPlatz.ID
                                           && (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Lieferschein && (Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Kommissionierung || Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Tourenplan
                                                                                                            || Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Warenrücknahme)
                                               || Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Tourenplan && BelegTypen.IstRücknahmeauftrag(Bewegungsobjekt.UrsprungsbelegTyp) && !Bewegungsobjekt.ArtPos.EinlagerungErzeugen)) {
                                    // For the customer consignment store the sales link is
                                    // deleted. With a tour plan from a return order, the sales
                                    // position lies one or two steps further back depending on
                                    // RüstscheinErzeugen.
                                    Verbrauchsobjekte v = new Verbrauchsobjekte(LagerObjekt);
                                    if (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Tourenplan && BelegTypen.IstRücknahmeauftrag(Bewegungsobjekt.UrsprungsbelegTyp)) {
                                        if (Bewegungsobjekt.ArtPos.RüstscheinErzeugen) {
                                            v.VerkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerBelegID;
                                            v.VerkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPositionID;
                                        } else {
                                            v.VerkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerBelegID;
                                            v.VerkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPositionID;
                                        }
                                    } else {
                                        v.VerkaufsBelegID = Bewegungsobjekt.LBDatensatzID;
                                        v.VerkaufpositionID = Bewegungsobjekt.ArtPos.ID;
                                    }
                                    v.löschenVerkauf();
                                }

                                // For a lot taken whole, number data from the given object fills
                                // only fields that are still empty and never overwrites existing
                                // values.
                                if (LagerObjekt != null && Artikel.BasisArtikel != null) {
                                    Basisartikel Ba = Artikel.BasisArtikel;
                                    if (Ba.SerienNrVerw == SerienNrVerw.LagerPlusVerkauf && !string.IsNullOrEmpty(LagerObjekt.Serial) && string.IsNullOrEmpty(leo_tmp.Serial)) {
                                        leo_tmp.Serial = LagerObjekt.Serial;
                                    }
                                    if (Ba.ChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf && !string.IsNullOrEmpty(LagerObjekt.Charge) && string.IsNullOrEmpty(leo_tmp.Charge)) {
                                        leo_tmp.Charge = LagerObjekt.Charge;
                                        leo_tmp.EtikettenProCharge = LagerObjekt.EtikettenProCharge;
                                    }
                                    // The drawing number is also copied when the base article
                                    // carries a fixed drawing number of its own.
                                    if ((Ba.ZeichnungsNrVerw == ZeichnungsNrVerw.LagerPlusVerkauf || !string.IsNullOrEmpty(Ba.Zeichnungsnummer))
                                        && !string.IsNullOrEmpty(LagerObjekt.Zeichnungsnummer) && string.IsNullOrEmpty(leo_tmp.Zeichnungsnummer)) {
                                        leo_tmp.Zeichnungsnummer = LagerObjekt.Zeichnungsnummer;
                                        leo_tmp.Version = LagerObjekt.Version;
                                    }
                                    // The best-before date is copied only for articles that track
                                    // it.
                                    if (Artikel.BasisArtikel.MHD) {
                                        leo_tmp.MHD = LagerObjekt.MHD;
                                    }
                                }

                                if (LagerObjekt != null)
                                    leo_tmp.Towerausgelagert = LagerObjekt.Towerausgelagert;

                                // A lot that was deleted along the way is not saved again.
                                if (!leo_tmp.Gelöscht) leo_tmp.Save();
                            }
                        } else {
                            // A larger lot is reduced by the remaining amount. For example, a lot
                            // of 7 with 6 left keeps 1 and is saved.
                            if (continu) {
                                leo_tmp.Menge -= menge;

                                if (LagerObjekt != null)
                                    leo_tmp.Towerausgelagert = LagerObjekt.Towerausgelagert;

                                leo_tmp.Save();
                            }

                            if (lez != null) {
                                lez.Create(leo_tmp.ID, leo_tmp.Menge);
                            }

                            // The lifecycle record gets the amount actually taken, not the lot's
                            // remainder.
                            if (LagerObjekt == null && Bewegungsobjekt.ArtPos != null && Bewegungsobjekt.ArtPos.LebenslaufErzeugen) {
                                ObjektGenerator(Bewegungsobjekt, leo_tmp, menge, false);
                            }

                            if (LagerPlatzZ == null) {
                                LagerPlatz lp_kommissionierlager = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                if (lp_kommissionierlager.ID == leo_tmp.LagerplatzID) {

                                    if (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Lieferschein && Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Kommissionierung
                                        || Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Lieferschein && Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Tourenplan
                                        || (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Tourenplan && BelegTypen.IstRücknahmeauftrag(Bewegungsobjekt.UrsprungsbelegTyp))
                                        || Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Lieferschein && Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Warenrücknahme) {
                                        // The lot quantity is set to the taken amount only for as
                                        // long as the consumption record is being built, then
                                        // restored, so the record reflects the removal and not the
                                        // remainder.
                                        decimal cmenge = leo_tmp.Menge;
                                        leo_tmp.Menge = menge;
                                        new Verbrauchsobjekte(leo_tmp, Bewegungsobjekt);
                                        leo_tmp.Menge = cmenge;
                                    }
                                }
                                // This relinking follows the same pattern as for lots taken whole,
                                // but here it runs regardless of the lot's place.
                                if (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Lieferschein
                                    && Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Bestellung
                                    && Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager != null
                                    && Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager.ID == lp_kommissionierlager.ID) {
                                    Verbrauchsobjekte v = new Verbrauchsobjekte(LagerObjekt);
                                    v.VerkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.BelegID;
                                    v.VerkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.ID;
                                    int bestellungsbelegid = Bewegungsobjekt.LBDatensatzID;
                                    int bestellungpositionid = Bewegungsobjekt.ArtPos.ID;
                                    v.aktualisieren(bestellungsbelegid, bestellungpositionid);
                                }

                                if (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Tourenplan && BelegTypen.IstRücknahmeauftrag(Bewegungsobjekt.UrsprungsbelegTyp) && Bewegungsobjekt.ArtPos.EinlagerungErzeugen
                                    && Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager != null && Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager.ID == lp_kommissionierlager.ID) {
                                    Verbrauchsobjekte v = new Verbrauchsobjekte(LagerObjekt);
                                    v.VerkaufsBelegID = Bewegungsobjekt.LBDatensatzID;
                                    v.VerkaufpositionID = Bewegungsobjekt.ArtPos.ID;
                                    v.bo = Bewegungsobjekt;
                                    v.aktualisieren(Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.BelegID,
                                                    Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.ID);
                                }
                            } else {
                                // The reduced source lot was already saved. Its place is changed
                                // in memory only so that the copy made next starts on the target;
                                // the source lot is not saved again. For example, 7 at Q with 6
                                // left become 1 at Q and 6 at Z.
                                int lp_id_alt = leo_tmp.LagerplatzID;
                                leo_tmp.Set_LagerplatzID(LagerPlatzZ.ID);
                                if (continu) {
                                    // The target is checked with the split amount, because only
                                    // that amount moves.
                                    CheckEinlagernArguments(Artikel, LagerPlatzZ, menge, Bewegungsobjekt);

                                    // The copy is a new object that gets its own ID when saved,
                                    // and that ID becomes the method's return value.
                                    leo_tmp = new LagerEinzelobjekt(leo_tmp);

                                    leo_tmp.Menge = menge;
                                }

                                LagerPlatz lp_kommissionierlager = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                if (lp_id_alt == lp_konsignationslager.ID && LagerPlatzZ.ID != lp_konsignationslager.ID) {
                                    leo_tmp.VerkaufskonsignationskundeID = 0;
                                }

                                // Unlike the whole-lot branch, number fields here are overwritten
                                // with the given object's values even when the copy already has
                                // values.
                                if (LagerObjekt != null) {
                                    if (Artikel != null && Artikel.BasisArtikel != null) {
                                        if (Artikel.BasisArtikel.SerienNrVerw == SerienNrVerw.LagerPlusVerkauf) {
                                            leo_tmp.Serial = LagerObjekt.Serial;
                                        }
                                        if (Artikel.BasisArtikel.ChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf) {
                                            leo_tmp.Charge = LagerObjekt.Charge;
                                            leo_tmp.EtikettenProCharge = LagerObjekt.EtikettenProCharge;
                                        }
                                        if (Artikel.BasisArtikel.ZeichnungsNrVerw == ZeichnungsNrVerw.LagerPlusVerkauf
                                            || !string.IsNullOrEmpty(Artikel.BasisArtikel.Zeichnungsnummer)) {
                                            leo_tmp.Zeichnungsnummer = LagerObjekt.Zeichnungsnummer;
                                            leo_tmp.Version = LagerObjekt.Version;
                                        }
                                    } else {
                                        leo_tmp.Charge = LagerObjekt.Charge;
                                        leo_tmp.EtikettenProCharge = LagerObjekt.EtikettenProCharge;
                                        leo_tmp.Serial = LagerObjekt.Serial;
                                        leo_tmp.Version = LagerObjekt.Version;
                                        leo_tmp.Zeichnungsnummer = LagerObjekt.Zeichnungsnummer;

                                    }
                                    if (Artikel != null && Artikel.BasisArtikel != null && Artikel.BasisArtikel.MHD) {
                                        leo_tmp.MHD = LagerObjekt.MHD;
                                    }
                                }

                                if (BelegTypen.IstEinkaufbeleg(BelegTypenEnum.GetByBelegtyp(Bewegungsobjekt.ZielBelegTyp).BelegTyp))
                                    leo_tmp.Lieferant = Geschäftspartner as WaWi.Geschäftspartner.Lieferant;



                                if (leo_tmp.LagerplatzID == lp_konsignationslager.ID) {
                                    if (Bewegungsobjekt.ArtPos != null && Bewegungsobjekt.ArtPos.Beleg != null && BelegTypen.IstVerkaufbeleg(Bewegungsobjekt.ArtPos.Beleg.BelegTyp)) {
                                        leo_tmp.VerkaufskonsignationskundeID = Bewegungsobjekt.ArtPos.Beleg.GeschäftspartnerID;
                                    } else if (LagerObjekt != null) {
                                        leo_tmp.VerkaufskonsignationskundeID = LagerObjekt.VerkaufskonsignationskundeID;
                                    }
                                }

                                if (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Wareneingang && Bewegungsobjekt.ArtPos.EinkaufKonsignation) {
                                    if (Option == Option.Rückgängig) {
                                        leo_tmp.EinkaufpositionID = 0;
                                        leo_tmp.EinkaufsBelegID = 0;
                                    } else {
                                        leo_tmp.EinkaufsBelegID = Bewegungsobjekt.LBDatensatzID; // BestellungsID
                                        leo_tmp.EinkaufpositionID = Bewegungsobjekt.ArtPos.ID; // BestellungspositionsID
                                    }
                                }

                                // HACK 16.11.2016
                                if (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Tourenplanneu && Bewegungsobjekt.ArtPos.EinkaufKonsignation && Option == Option.Rückgängig) {
                                    leo_tmp.EinkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.BelegID; // BestellungsID
                                    leo_tmp.EinkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.ID; // BestellungspositionsID
                                }

                                if (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Warenrückgabe) {
                                    if (Option != Option.Rückgängig) {
                                        leo_tmp.EinkaufpositionID = 0;
                                        leo_tmp.EinkaufsBelegID = 0;
                                    } else {
                                        leo_tmp.EinkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.BelegID; // BestellungsID
                                        leo_tmp.EinkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.ID;
                                    }
                                }

                                // The same case chain as for lots taken whole. In the consignment
                                // return case, however, the sales position is looked up at most
                                // two steps back.
                                if (lp_kommissionierlager.ID == Bestand.LagerPlatz.ID && Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Bestellung
                                    && (Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Kommissionierung || Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Tourenplan
                                        || Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Warenrücknahme)) {
                                    new Verbrauchsobjekte(leo_tmp, Bewegungsobjekt);
                                } else if (Option == Option.Rückgängig && Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Tourenplan && Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Warenrücknahme
                                           && Bewegungsobjekt.ArtPos.EinlagerungErzeugen && Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager != null && Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager.ID == lp_kommissionierlager.ID) {
                                    new Verbrauchsobjekte(leo_tmp, Bewegungsobjekt);
                                } else if (lp_kommissionierlager.ID == leo_tmp.LagerplatzID && Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Bestellung
                                           && (Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Kommissionierung || Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Tourenplan
                                               || Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Warenrücknahme)) {
                                    new Verbrauchsobjekte(LagerObjekt) { VerkaufsBelegID = Bewegungsobjekt.LBDatensatzID, VerkaufpositionID = Bewegungsobjekt.ArtPos.ID }.löschenVerkauf();
                                } else if (lp_kommissionierlager.ID == leo_tmp.LagerplatzID && Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Tourenplan && Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Warenrücknahme) {
                                    Verbrauchsobjekte v = new Verbrauchsobjekte(LagerObjekt);
                                    if (Bewegungsobjekt.ArtPos.EinkaufKonsignation && Bewegungsobjekt.ArtPos.VerkaufKonsignation) {
                                        v.VerkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerBelegID;
                                        v.VerkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPositionID;
                                    } else {
                                        v.VerkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.BelegID;
                                        v.VerkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.ID;
                                    }
                                    v.löschenVerkauf();
                                } else if (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Bestellung && Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Tourenplan
                                           && Bewegungsobjekt.ArtPos.EinlagerungErzeugen && Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager != null && Bewegungsobjekt.ArtPos.BestellungsPosition.ZielLager.ID == lp_kommissionierlager.ID) {
                                    Verbrauchsobjekte v = new Verbrauchsobjekte(LagerObjekt);
                                    if (Option != Option.Rückgängig) {
                                        v.VerkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.BelegID;
                                        v.VerkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.ID;
                                        int bestellungsbelegid = Bewegungsobjekt.LBDatensatzID;
                                        int bestellungpositionid = Bewegungsobjekt.ArtPos.ID;
                                        v.aktualisieren(bestellungsbelegid, bestellungpositionid);
                                    } else {
                                        v.VerkaufsBelegID = Bewegungsobjekt.LBDatensatzID;
                                        v.VerkaufpositionID = Bewegungsobjekt.ArtPos.ID;
                                        int bestellungsbelegid = Bewegungsobjekt.ArtPos.VorgängerPosition.BelegID;
                                        int bestellungpositionid = Bewegungsobjekt.ArtPos.VorgängerPosition.ID;
                                        v.aktualisieren(bestellungsbelegid, bestellungpositionid);
                                    }
                                } else if (lp_kommissionierlager.ID == Bestand.LagerPlatz.ID
                                           && (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Lieferschein && (Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Kommissionierung || Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Tourenplan
                                                                                                            || Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Warenrücknahme) || Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Tourenplan && BelegTypen.IstRücknahmeauftrag(Bewegungsobjekt.UrsprungsbelegTyp))) {
                                    new Verbrauchsobjekte(leo_tmp, Bewegungsobjekt);
                                } else if (lp_konsignationslager.ID == Bestand.LagerPlatz.ID
                                           && (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Lieferschein && (Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Kommissionierung || Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Tourenplan
                                                                                                            || Bewegungsobjekt.UrsprungsbelegTyp == BelegTyp.Warenrücknahme) || Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Tourenplan && BelegTypen.IstRücknahmeauftrag(Bewegungsobjekt.UrsprungsbelegTyp) && !Bewegungsobjekt.ArtPos.EinlagerungErzeugen)) {
                                    Verbrauchsobjekte v = new Verbrauchsobjekte(LagerObjekt);

                                    if (Bewegungsobjekt.ZielBelegTypOriginal == BelegTyp.Tourenplan && BelegTypen.IstRücknahmeauftrag(Bewegungsobjekt.UrsprungsbelegTyp)) {
                                        if (Bewegungsobjekt.ArtPos.RüstscheinErzeugen) {
                                            v.VerkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerBelegID;
                                            v.VerkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPositionID;
                                        } else {
                                            v.VerkaufsBelegID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerBelegID;
                                            v.VerkaufpositionID = Bewegungsobjekt.ArtPos.VorgängerPosition.VorgängerPositionID;
                                        }
                                    } else {
                                        v.VerkaufsBelegID = Bewegungsobjekt.LBDatensatzID;
                                        v.VerkaufpositionID = Bewegungsobjekt.ArtPos.ID;
                                    }
                                    v.löschenVerkauf();
                                }

                                if (LagerObjekt != null)
                                    leo_tmp.Towerausgelagert = LagerObjekt.Towerausgelagert;

                                // Saves either the split copy or the merged target object, whose
                                // ID is returned.
                                leo_tmp.Save();

                                // hier aufpassen wegen expliziten ID (Lager 2x)
                                if (lez != null)
                                    lez.Create(leo_tmp.ID, Menge);

                                ID = leo_tmp.ID;
                            }

                            // Taking part of a lot always finishes the allocation, so the booking
                            // loop ends here.
                            menge = 0;
                            break; // fertig
                        }

                        // When adding with a given object, its data is written onto the booked
                        // lot: purchase data for purchases, production-order position data
                        // otherwise. SetObjectData may replace leo_tmp through the ref argument.
                        if (LagerObjekt != null && Option == Option.Hinzufügen) {
                            if (Bewegungsobjekt.Einkauf)
                                SetObjectData(Artikel, LagerObjekt, true, 1, ref leo_tmp);
                            else SetFPOData(LagerObjekt, true, leo_tmp);
                        }

                        // After a merge, continu is false and the remaining amount was already
                        // cleared, so nothing is subtracted.
                        if (continu)
                            menge -= leo_tmp.Menge;

                        if (menge == 0)
                            break;
                    }

                    // wenn Artikel nicht gefunden wird, aber negative Bestände zugelassen sind
                    if (menge != 0 && ba.NegativbestandZulassen) {
                        // A remaining shortfall becomes a negative lot on the source, priced at
                        // the article's purchase price. For example, Menge 10 with 7 covered
                        // creates a lot of -3.
                        leo_tmp = new LagerEinzelobjekt(Artikel, LagerPlatzQ, -menge, Artikel.EKP, Geschäftspartner, PositionsTyp);
                        leo_tmp.EKFaktorID = ba.EKFaktorID;
                        leo_tmp.Bezeichnung = Artikel.Bezeichnung;

                        if (leo_tmp.LagerplatzID == lp_konsignationslager.ID && LagerPlatzQ.ID != lp_konsignationslager.ID) {
                            leo_tmp.VerkaufskonsignationskundeID = 0;
                        }

                        // The negative lot takes the consignment customer the same way moved lots
                        // do.
                        if (leo_tmp.LagerplatzID == lp_konsignationslager.ID) {
                            if (Bewegungsobjekt.ArtPos != null && Bewegungsobjekt.ArtPos.Beleg != null && BelegTypen.IstVerkaufbeleg(Bewegungsobjekt.ArtPos.Beleg.BelegTyp)) {
                                leo_tmp.VerkaufskonsignationskundeID = Bewegungsobjekt.ArtPos.Beleg.GeschäftspartnerID;
                            } else if (LagerObjekt != null) {
                                leo_tmp.VerkaufskonsignationskundeID = LagerObjekt.VerkaufskonsignationskundeID;
                            }
                        }

                        // Passing false leaves the choice of data to SetObjectData; the given
                        // object may be null here.
                        SetObjectData(Artikel, LagerObjekt, false, 1, ref leo_tmp);

                        if (LagerObjekt != null)
                            leo_tmp.Towerausgelagert = LagerObjekt.Towerausgelagert;

                        leo_tmp.Save(); // store the exact "negative" lagerobjekt

                        // The lifecycle record is written for the shortfall amount only.
                        if (LagerObjekt == null && Bewegungsobjekt.ArtPos != null && Bewegungsobjekt.ArtPos.LebenslaufErzeugen) {
                            ObjektGenerator(Bewegungsobjekt, leo_tmp, menge, false);
                        }

                        // In a transfer, the target receives a positive copy of the shortfall, so
                        // the amount taken from the source still arrives at the target. For
                        // example, -3 at Q is matched by +3 at Z.
                        if (b_einlagern) {
                            CheckEinlagernArguments(Artikel, LagerPlatzZ, menge, Bewegungsobjekt);

                            leo_tmp = new LagerEinzelobjekt(leo_tmp);
                            leo_tmp.Menge = menge;
                            leo_tmp.Set_LagerplatzID(LagerPlatzZ.ID);

                            if (BelegTypen.IstEinkaufbeleg(BelegTypenEnum.GetByBelegtyp(Bewegungsobjekt.ZielBelegTyp).BelegTyp))
                                leo_tmp.Lieferant = Geschäftspartner as WaWi.Geschäftspartner.Lieferant;

                            if (LagerObjekt != null)
                                leo_tmp.Towerausgelagert = LagerObjekt.Towerausgelagert;

                            leo_tmp.Save();
                        }

                        if (lez != null) {
                            lez.Create(leo_tmp.ID, Menge);
                        }
                        // The result is the target copy in a transfer, otherwise the negative
                        // source lot.
                        ID = leo_tmp.ID;
                        menge = 0;
                    }
                }

                // The history is booked before the stock is adjusted, so it receives the stock
                // figure from before this movement.
                Lagerbewegung.LagerBewegungBuchen(con, Menge, Bestand.Bestand, LagerPlatzQ, Bewegungsobjekt, Artikel, S, C, Z, V, "", false, MHD);
                // The source stock falls by the whole quantity. The flag is true only for a pure
                // removal.
                Bestand.BestandAnpassen2(-Menge, b_BestandsZielIndex); //index ob das zielbestand dann geändert wird oder nicht 

                if (b_einlagern) {
                    // The target booking differs from the source booking only in its place, its
                    // stock record and the boolean argument set to true.
                    Lagerbewegung.LagerBewegungBuchen(con, Menge, Bestand2.Bestand, LagerPlatzZ, Bewegungsobjekt, Artikel, S, C, Z, V, "", true, MHD);
                    Bestand2.BestandAnpassen2(Menge, false);
                }

                // The commit happens only after both bookings. The ID is 0 when only whole lots
                // were removed or moved and no other object was saved at the target.
                if (tr != null) tr.Commit();
                return ID;
            } catch (Exception) {
                // Any failure, including the shortfall exceptions above, undoes every change to
                // objects and bookings. The bare rethrow keeps the original stack trace.
                if (tr != null) tr.Rollback();
                throw;
            } finally {
                // This runs after every call that reached the try block, whether it succeeded or
                // failed; the early returns before the try do not set it.
                inventurmeldunganzeigen = true;
            }
        }

        #endregion
    }
}
