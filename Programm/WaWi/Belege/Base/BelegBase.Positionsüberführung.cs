/*
 * Takes over an article position from a source document into this document and adds the helpers
 * the document needs around its positions. ArtikelPositionsÜberführung builds the new position,
 * records and locks the source document, fills in delivery address, representatives and storage
 * location, and saves it. Only then does it book storage planning, insert sub-article positions
 * and link sales and purchasing positions, deleting the new position again if any of these steps
 * throws. The remaining members check the demo record limit, load the position collections on
 * first use, compare ID lists, renumber positions, switch return-order types, check completeness,
 * swap the controller and wrap locking and deletion.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WaWi.Artikel.Gebindeverwaltung;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Bedarfsliste;
using WaWi.Belege.Interfaces;
using WaWi.Belege.WaWiEinrichtung;
using CallaTia;

namespace WaWi.Belege.Base
{
    public abstract partial class BelegBase : BelegExt, IBeleg, ILockableDatensatz2, ILagerbewegung
    {
        #region IBeleg-Member
        /// <summary>
        /// Returns the new position, or null when nothing is called off. A zero quantity stops
        /// before anything is created, locked or saved. Negative quantities are not rejected here.
        /// </summary>
        public IArtikelPosition ArtikelPositionsÜberführung(IArtikelPosition QuellPos, decimal Abrufmenge)
        {
            if (Abrufmenge == decimal.Zero)
                return null;

            IArtikelPosition Zielposition;
            int QuellbelegID;

            // Überführung nur innerhalb von Haupt-/Folge-belegen
            // als Basisartikelposition für Übernahmen in die Bereiche Bestellung, Lieferung, Verkauf, Rohstoff
            if (BelegTypen.IstHauptbeleg(belegTyp) && QuellPos is BasisArtikelPosition)
            {
                // The source's position kind decides the target's. A main document receiving a
                // BasisArtikelPosition gets a BasisArtikelPosition priced by
                // PreisbasisÜberführung. Every other case falls to the FolgeArtikelPosition branch
                // below.
                Zielposition = new BasisArtikelPosition(this, QuellPos as BasisArtikelPosition, Abrufmenge, PreisbasisÜberführung, false);

                // This applies only when source and target are the same main document type and the
                // source position itself came from another main document. An example is an order
                // position taken from an earlier offer and then copied into a second order. In
                // that case the new position's predecessor is passed zeros.
                if (BelegTypen.IstHauptbeleg(BelegTyp) && BelegTypen.IstHauptbeleg(QuellPos.Beleg.BelegTyp)
                    && BelegTyp == QuellPos.Beleg.BelegTyp
                    && QuellPos.VorgängerPosition != null && BelegTypen.IstHauptbeleg(QuellPos.VorgängerPosition.Beleg.BelegTyp))
                {
                    ((BasisArtikelPosition)Zielposition).SetVorgängerPosition(0, 0);
                }

                #region Reservierungen übernehmen
                // The null-conditional check on Artikel lets positions without an article skip
                // reservation. Reserving needs both a production article and the
                // ProduktReservieren setting.
                if (Zielposition.Artikel?.BasisArtikel != null &&
                    Zielposition.Artikel.BasisArtikel.ArtikelTyp == ArtikelTyp.Produktionsartikel &&
                    Wawieinrichtung.ProduktReservieren)
                {
                    Zielposition.PositionReservieren = true;
                }
                #endregion
            }
            else // als Folgeartikel für Lagerumbuchungen = Interbereich
            {
                // Positions for transfers between areas. When the source is also a
                // FolgeArtikelPosition, the new one is given the source's Verbrauchsliste.
                Zielposition = new FolgeArtikelPosition(this, QuellPos, Abrufmenge);
                if (QuellPos is FolgeArtikelPosition sourceFolgeartikelPosition)
                { (Zielposition as FolgeArtikelPosition).Verbrauchsliste = sourceFolgeartikelPosition.Verbrauchsliste; }
            }
            // The source document is added to HauptBelege and locked before the position number is
            // taken. This requires QuellPos.BestellungsPosition to be non-null.
            QuellbelegID = QuellPos.BestellungsPosition.BelegID;
            HauptBelege.Add(QuellbelegID);

            AddGesperrtenBeleg(QuellbelegID);
            Zielposition.BelegPositionsNummer = GetNextPosNumber(Zielposition);
            try
            {
                // CanClear stays false for the whole try block. The finally block sets it back and
                // clears the assignments, whether the transfer succeeds or throws.
                GebindeObjektZuordnungen.CanClear = false;

                BelegTyp sourceBT = QuellPos.Beleg.BelegTyp;
                BelegTyp targetBT = belegTyp;
                bool isVerkauf = BelegTypen.IstVerkaufbeleg(sourceBT);
                bool isEinkauf = BelegTypen.IstEinkaufbeleg(targetBT);

                if (BelegTypen.VerschiedeneWaWiBereiche(sourceBT, belegTyp))
                {
                    // Die LieferAnschrift muß anders behandelt werden.Es dürfen erst die an dem Zielbeleg zugeordneten
                    // Lieferanschriften berücksichtigt werden.

                    Zielposition.Lieferanschrift = null;
                    // When source and target are in different areas, the address is chosen from
                    // this document's own addresses. The first entry marked IsDefault wins. If
                    // none is marked, the first entry of lieferAnschriften is used, and with no
                    // addresses at all it stays null.
                    foreach (Lieferanschrift LA in this.Lieferanschriften) if (LA.IsDefault) { Zielposition.Lieferanschrift = LA; break; }
                    if (Zielposition.Lieferanschrift == null && lieferAnschriften.Count > 0) { Zielposition.Lieferanschrift = lieferAnschriften[0]; };
                }

                // isEinkauf refers to the target and isVerkauf to the source. A purchasing target
                // loses both representatives. A non-sales source gets this document's defaults. A
                // sales source going to a non-purchasing target keeps whatever the position
                // already holds.
                if (isEinkauf)
                {
                    Zielposition.Vertreter1 = null;
                    Zielposition.Vertreter2 = null;
                }
                else
                if (!isVerkauf)  // Variante Einkauf geht nicht durch; folglich muss es Lagerbereich sein
                {
                    Zielposition.Vertreter1 = DefaultVertreter1;
                    Zielposition.Vertreter2 = DefaultVertreter2;
                    Zielposition.VertreterAnteil2 = defaultVertreterAnteil2;
                }

                if (!Zielposition.IstDirektartikel)
                {
                    // Every FolgeArtikel entry overwrites the field verschiedenebeleg, so the last
                    // such entry decides its value. If the article has no such entry, the field
                    // keeps its earlier value. The field is passed on when sub-articles are
                    // inserted further down.
                    if (Zielposition.Artikel.FolgeverarbeitungsObjekte != null)
                        foreach (FolgeverarbeitungsObjekt item in Zielposition.Artikel.FolgeverarbeitungsObjekte)
                        {
                            if (item.FolgeverarbeitungsTyp == FolgeverarbeitungsTyp.FolgeArtikel)
                                if ((((Folgeartikel)item).GültigkeitsBereich == RohstoffAufschlägeAusweisen.Einkauf && isEinkauf && isVerkauf)
                                    || (((Folgeartikel)item).GültigkeitsBereich == RohstoffAufschlägeAusweisen.Verkauf && BelegTypen.IstVerkaufbeleg(targetBT) && BelegTypen.IstEinkaufbeleg(sourceBT)))
                                {
                                    verschiedenebeleg = true;
                                }
                                else
                                {
                                    verschiedenebeleg = false;
                                }
                        }
                }

                // Stock-managed articles without a target storage location get the article's
                // default location. Failing that, they get the standard storage default place.
                // Verbrauchsliste documents are excluded.
                if (Zielposition.Artikel != null && Zielposition.Artikel.BasisArtikel.Bestandführung && Zielposition.ZielLager == null && belegTyp != BelegTyp.Verbrauchsliste)
                {
                    Zielposition.ZielLager = (Zielposition.Artikel.DefaultLager == null ?
                        LagerManager.GetStandardLagerDefaultPlatz() :
                        Zielposition.Artikel.DefaultLager);
                }

                // wieso gerade EK-Rechnung?
                // Lief nach der Änderung des Notifys im Zuge der Lagerbewegungsauflösung etwas schief:
                //  Jetzt als temp-Fix: nur Einkaufsrechnung ohne Quellbeleg
                if (sourceBT == BelegTyp.Eingangsrechnung && String.IsNullOrEmpty(Zielposition.QuellBelegIdOhneQuellbeleg))
                    try
                    {
                        dbConn.EnableExceptions();
                        object oEKR = dbConn.getScalar(
                            "SELECT eb.BelegID FROM einkaufbeleg eb JOIN rabatte rab ON eb.BelegNummer=rab.BelegNr" +
                                String.Format(" WHERE eb.BelegID={0} AND eb.BelegTyp={1} AND rab.BelegTyp=eb.BelegTyp",
                                QuellbelegID, (int)BelegTyp.Eingangsrechnung));
                        if (oEKR != null)
                            Zielposition.QuellBelegIdOhneQuellbeleg = oEKR.ToString();
                    }
                    catch (Exception ex)
                    {
                        VerweisManager.SendException(ex);
                    }

                // The total weight is the unit weight times the quantity, e.g. 2.5 × 4 = 10.
                // Saving comes before the storage planning, packaging and linking steps, which all
                // work with the new position.
                Zielposition.GewichtGesamt = Zielposition.GewichtEinzel * Zielposition.Menge;
                Zielposition.Save();


                if (Zielposition.VorgängerPosition != null)
                {
                    // The source's called-off quantity is taken from the new position's
                    // predecessor, so both report the same figure after the transfer.
                    QuellPos.AbgerufeneMenge = Zielposition.VorgängerPosition.AbgerufeneMenge;
                }

                if (Zielposition.PositionsTyp == PositionsTyp.GebindeGrundposition)
                {
                    // Annahme: Grundposition kommt vom Auftrag, EK-Position ist verknüpft
                    IArtikelPosition basisGrundPos = Zielposition.VorgängerPosition;
                    // Assumes a packaging base position has a predecessor. It then looks up the
                    // purchasing position linked to that predecessor in its document.
                    IArtikelPosition basisEkPos = basisGrundPos.Beleg.GetVerknüpftePosition(basisGrundPos);
                    // falls einkaufbezogene Gebindedefinition vorhanden:
                    if (basisEkPos != null)
                    {
                        foreach (IArtikelPosition einkGrundPos in Zielposition.Beleg.ArtikelPositionen)
                        {
                            // Each position of this document whose predecessor is that linked
                            // purchasing position gets packaging parameters from the first
                            // definition found for its article and the target article. It is then
                            // saved, and its packaging objects are moved over. Without a
                            // definition the position is left as it is.
                            if (einkGrundPos.VorgängerPosition != null && einkGrundPos.VorgängerPosition.ID == basisEkPos.ID)
                            {
                                List<Gebindedefinition> defList = Gebindedefinition.GetGebindeDefinitionenArtikelGebindeArtikel(einkGrundPos.ArtikelID, Zielposition.ArtikelID, DbConnection.Current);
                                if (defList.Count > 0)
                                {
                                    Gebindedefinition def = defList[0];
                                    einkGrundPos.SetzeParameterFürGebindePosition(Zielposition, def);
                                    einkGrundPos.Save();

                                    FolgeArtikelPosition.ÜberführeGebindePositionsObjekte(einkGrundPos, Zielposition, def);
                                }
                            }
                        }
                    }
                }

                // Down-payment invoices get no storage planning here.
                if (!IsAbschlagsrechnung(Zielposition.Beleg)) // issue #2070: für Verwendung der Abschlagsrechnung im Sinne VAT wird vorerst keine Lagerplanung gesetzt
                {
                    // Planning is booked right away for FolgeArtikelPositions and for closed
                    // documents. It is also booked whenever the setting does not delay planning
                    // until the document is closed.
                    if (Zielposition is FolgeArtikelPosition ||
                        abgeschlossen ||
                        !Wawieinrichtung.LagerplanungErstNachBelegabschluss)
                    {
                        Zielposition.Lagerplanung_buchen(true);
                    }
                }

                // Positions with an article get their sub-article positions from the source, using
                // the verschiedenebeleg value found above. Positions with only a bill of material
                // get them from the bill of material.
                if (Zielposition.Artikel != null)
                    PositionsToolkit.FolgeartikelPositionenZuPositionEinfügen(QuellPos, Zielposition, true, false, true, verschiedenebeleg, true);
                else if (Zielposition.Stückliste != null)
                    PositionsToolkit.FolgeartikelPositionenZuStücklistenPositionEinfügen(Zielposition);

                #region Bedarfsliste - Verknüpfungen tauschen
                // innerhalb eines Bereichs wird hier ein Tausch der Verknüpfungen vorgenommen
                // Vorgängerposition druch neue (Zielposition) ausgetauscht
                if (QuellPos.Beleg.BelegTyp == BelegTyp.Angebot &&
                    belegTyp == BelegTyp.Auftrag)
                    EkVkKoppler.Verknüpfungs_Tauscher(QuellPos.ID, Zielposition.ID, QuellPos.BelegID, Zielposition.BelegID, true);
                else if (QuellPos.Beleg.BelegTyp == BelegTyp.Eingangsrechnung && belegTyp == BelegTyp.Wareneingang)
                    EkVkKoppler.Verknüpfungs_Tauscher(QuellPos.ID, Zielposition.ID, QuellPos.BelegID, Zielposition.BelegID, false);
                else
                {
                    #region Ins Einkaufssegment arbeiten AU/BE--> LF/ER (Kommissionierung/Einkauf)

                    // Moving from the sales side into goods receipt or incoming invoice links the
                    // sales position as the first pair of IDs and the purchasing position as the
                    // second, marked as ordered.
                    if (belegTyp == BelegTyp.Wareneingang || belegTyp == BelegTyp.Eingangsrechnung)
                    {
                        if (QuellPos.Beleg.BelegTyp == BelegTyp.Auftrag
                            || QuellPos.Beleg.BelegTyp == BelegTyp.Angebot)
                            EkVkKoppler.AU_BE_Verknüpfer(
                                QuellPos.ID,
                                Zielposition.ID,
                                QuellPos.BelegID,
                                Zielposition.BelegID,
                                EkVkKoppler.Zuo_Status.Bestellt);
                    }
                    #endregion

                    #region Ins Einkaufssegment arbeiten LF/ER --> BE/AU

                    else if (belegTyp == BelegTyp.Auftrag ||
                             belegTyp == BelegTyp.Angebot)
                    {
                        // The reverse direction passes the new sales position first and the
                        // purchasing source second. The sales side therefore stays in the first
                        // pair of IDs in both directions.
                        if (QuellPos.Beleg.BelegTyp == BelegTyp.Wareneingang
                            || QuellPos.Beleg.BelegTyp == BelegTyp.Eingangsrechnung)

                            EkVkKoppler.AU_BE_Verknüpfer(
                                Zielposition.ID,
                                QuellPos.ID,
                                Zielposition.BelegID,
                                QuellPos.BelegID,
                                EkVkKoppler.Zuo_Status.Bestellt);

                    }
                    #endregion
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The half-built position is deleted again and the exception is rethrown to the
                // caller. The finally block still resets the packaging assignments.
                VerweisManager.SendException(ex);
                Zielposition.Delete(false, false, false);
                throw;
            }
            finally
            {
                GebindeObjektZuordnungen.CanClear = true;
                GebindeObjektZuordnungen.Clear();
            }
            return Zielposition;
        }


        #endregion
        #region Interface zurücksetzen

        /// <summary>
        /// Always true for every document.
        /// </summary>
        public bool BestellungAuftragVerknüpfen { get { return true; } }

        #endregion Interface zurücksetzen

        /// <summary>
        /// Returns true when a new document of this type must be refused. That happens only with
        /// the demo licence flag set and only for main document types.
        /// </summary>
        public static bool CheckDemoConstraints(BelegTyp BelegTyp)
        {
            // Dieser Check gilt nur für Hauptbelege
            // Folgebelege brauchen nicht berücksichtigt werden
            if (Lizenzen.IsZephirDemoDongle && BelegTypen.IstHauptbeleg(BelegTyp))
            {
                int datensätze = 500;
                string sBelegBezeichnung = BelegTyp.ToString();
                // Counts all rows of this type in einkaufbeleg, regardless of user or document
                // state. With the limit of 500, a count of 499 returns false and a count of 500
                // returns true after the message is shown.
                object result = DbConnection.Current.getScalar(string.Format("SELECT COUNT(*) FROM einkaufbeleg WHERE BelegTyp={0}", (int)BelegTyp), new Parameter[] { });
                Trace.WriteLine(result, "Neu: " + sBelegBezeichnung);
                if (Convert.ToInt32(result) >= datensätze)
                {

                    VerweisManager.SendMessage_OBSOLETE(
                        Sprachtools.Translate("Sie können in der Demo-Version nur {0} {1} verwalten.", datensätze, sBelegBezeichnung),
                            Sprachtools.Translate("ZEPHIR Avenue Demo"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation);
                    return true;
                }
            }
            return false;
        }


        ///<summary>Gibt die <see cref="ArtikelPositionsCollection"/> zurück.</summary>
        public ArtikelPositionsCollection GetArtikelCollection()
        {
            // Built on first use. When no position collection exists, the constructor fills both
            // collections through its out parameter, and existing documents then load their
            // positions and update their statistics. When the position collection already exists,
            // the article collection is derived from it.
            if (artikelPositionen == null)
            {
                if (positionen == null)
                {
                    try
                    {
                        positionen = new PositionsCollection(this, out artikelPositionen);
                        if (!IsNew)
                        {
                            LadePositionen();

                            UpdateStats(true);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A load failure is recorded as a consistency warning and then rethrown.
                        // The caller still sees the exception.
                        AddWarning(ex.ToString(), KonsistenzFehlerTyp.Anderes);
                        throw;
                    }
                }
                else
                {
                    artikelPositionen = positionen.GetArtikelPositionCollection();
                }
            }
            return artikelPositionen;
        }

        /// <summary>
        /// Diese Methode gleicht zwei Listen von BelegIDs miteinander ab und erstellt so eine neue Liste,
        /// in der solche IDs enthalten sind, die NUR in einer der beider Listen vorkommen.
        /// </summary>
        internal List<int> BelegID_Abgleich_Exklusion(IList<int> Liste1, IList<int> Liste2)
        {
            // Works as a multiset difference in both directions: each match removes one copy from
            // the working copy of Liste2. Example: [1,2,2,3] and [2,4] give 1, then a match on 2,
            // then the second 2, then 3, plus the leftover 4, so the result is [1,2,3,4]. The
            // input lists are not changed.
            if ((Liste1 == null) || (Liste2 == null))
                throw new ArgumentNullException();

            List<int> ListeR = new List<int>();
            // With one list empty, the other is returned in full, duplicates included.
            if (Liste1.Count == 0)
            {
                ListeR.AddRange(Liste2);
            }
            else if (Liste2.Count == 0)
            {
                ListeR.AddRange(Liste1);
            }
            else
            {
                // The copy of Liste2 shrinks as matches are removed. After the loop it holds
                // exactly the IDs of Liste2 that found no partner.
                List<int> ListeTempL2 = new List<int>(Liste2);    // Liste die sich mit dem Abgleich verändern wird
                bool flgUnterschiedlich;        // merkt sich, ob der Belegsatz 1 auch im Belegsatz 2 vorkommt
                int iBelegIDL1;                 // ID des Belgsatzes 1
                for (int i1 = 0; i1 < Liste1.Count; i1++)
                {
                    flgUnterschiedlich = true;
                    iBelegIDL1 = Liste1[i1];
                    for (int i2 = 0; i2 < ListeTempL2.Count; i2++)
                    {
                        if (iBelegIDL1 == ListeTempL2[i2]) // keine exklusive ID; kommt bereits in der anderen Liste vor
                        {
                            ListeTempL2.RemoveAt(i2);
                            flgUnterschiedlich = false;
                            break;
                        }
                    }
                    if (flgUnterschiedlich)
                        ListeR.Add(iBelegIDL1);
                }

                ListeR.AddRange(ListeTempL2);     // übrige sind exklusiv
            }
            return ListeR;
        }

        /// <summary>
        /// Diese Methode gleicht zwei Listen von BelegIDs miteinander ab und erstellt so eine neue Liste,
        /// in der solche IDs enthalten sind, die in beider Listen vorkommen.
        /// </summary>
        internal List<int> BelegID_Abgleich_Inklusion(IList<int> Liste1, IList<int> Liste2)
        {
            // Multiset intersection: each ID of Liste1 consumes at most one equal entry of the
            // copied Liste2. Example: [1,2,2,3] and [2,2,5] give [2,2]. If either list is empty,
            // the result is an empty list. Entries appear in Liste1 order.
            if ((Liste1 == null) || (Liste2 == null))
                throw new ArgumentNullException();

            List<int> ListeR = new List<int>();
            if ((Liste1.Count > 0) && (Liste2.Count > 0))
            {
                List<int> ListeTempL2 = new List<int>(Liste2);    // Liste die sich mit dem Abgleich verändern wird
                int iBelegIDL1;
                for (int i1 = 0; i1 < Liste1.Count; i1++)   // über alle Elemente der Liste1
                {
                    iBelegIDL1 = Liste1[i1];
                    for (int i2 = 0; i2 < ListeTempL2.Count; i2++)    // alle Elemente der Liste2
                    {
                        if (iBelegIDL1 == ListeTempL2[i2]) // gemeinsame ID; kommt in der anderen Liste vor
                        {
                            ListeR.Add(iBelegIDL1);
                            ListeTempL2.RemoveAt(i2);
                            break;
                        }
                    }
                }
            }
            return ListeR;
        }



        /// <summary>
        /// Numbers all positions consecutively, starting at Index. Only positions whose number
        /// changes are passed to SetPosition(false). Example: Index 1 and numbers 1, 3, 4 become 1,
        /// 2, 3, and the first position is left untouched.
        /// </summary>
        public void BelegPositionSetzen(int Index)
        {
            foreach (IPosition item in Positionen)
            {
                if (item.BelegPosition != Index)
                {
                    item.BelegPosition = Index;
                    item.SetPosition(false);
                }
                Index++;
            }

        }

        /// <summary>
        /// Only return orders are changed, and the belegTyp field is overwritten, not just
        /// returned. Any article position with a predecessor turns the order into its delivery-note
        /// return type. With no such position, a delivery-note return type goes back to the order
        /// return type. Without article positions, the type stays as it is.
        /// </summary>
        public BelegTyp BelegTypErmitteln()
        {
            if (!BelegTypen.IstRetoureauftrag(belegTyp)) return belegTyp;
            if (ArtikelPositionen == null || artikelPositionen.Count == 0) return belegTyp;

            foreach (IArtikelPosition pos in artikelPositionen)
            {
                if (pos.VorgängerPosition != null)
                {
                    if (belegTyp == BelegTyp.AUVerkaufRetoure) { belegTyp = BelegTyp.RELieferscheinVerkaufRetoure; }
                    else if (belegTyp == BelegTyp.AUEinkaufRetoure) { belegTyp = BelegTyp.RELieferscheinEinkaufRetoure; }
                    return belegTyp;
                }
            }

            if (belegTyp == BelegTyp.RELieferscheinVerkaufRetoure) { belegTyp = BelegTyp.AUVerkaufRetoure; }
            else if (belegTyp == BelegTyp.RELieferscheinEinkaufRetoure) { belegTyp = BelegTyp.AUEinkaufRetoure; }
            return belegTyp;
        }

        public void BelegVerifizieren()
        {
            // The checks run in a fixed order and the first missing value throws, so only one
            // problem is reported per call. A bearbeiterID of 0 counts as no editor.
            if (this.Geschäftspartner == null) throw new ZephirIllegalOperationException(Sprachtools.Translate("Der Beleg ist unvollständig. Geben sie einen {0} an.", GeschäftspartnerBez));
            if (Zahlungsbedingung == null) throw new ZephirIllegalOperationException(Sprachtools.Translate("Der Beleg ist unvollständig. Geben sie eine Zahlungsbedingung ein."));
            if (bearbeiterID == 0) throw new ZephirIllegalOperationException(Sprachtools.Translate("Der Beleg ist unvollständig. Geben sie einen Bearbeiter ein."));
            if (BelegDatum == null) throw new ZephirIllegalOperationException(Sprachtools.Translate("Der Beleg ist unvollständig. Geben sie ein Belegdatum ein."));
        }
        /// <summary>
        /// Passes the current controller as the old one, so the check in the other overload always
        /// matches.
        /// </summary>
        public void ChangeBelegController(BelegController Belegcontroller, bool TransferiereAuchHauptbelege)
        {
            ChangeBelegController(belegController, Belegcontroller);
        }
        public void ChangeBelegController(BelegController BelegcontrollerOld, BelegController BelegcontrollerNew)
        {
            // A null new controller throws. An equal one returns without tracing. object.Equals
            // counts two nulls as equal, so a document without a controller accepts null as the
            // old value.
            if (BelegcontrollerNew == null) { throw new ArgumentNullException(); };
            if (BelegcontrollerNew.Equals(BelegcontrollerOld)) { return; }

            // Refuses the swap when the caller's idea of the current controller differs from the
            // stored one.
            if (!object.Equals(belegController, BelegcontrollerOld)) { throw new ArgumentException("Der alte BelegController stimmt nicht überein!"); }

            if (belegController == null) { Trace.WriteLine("XCHANGE BelegController [NULL] ==> " + BelegcontrollerNew.TRACE_Kennung() + " : " + TRACE_Kennung(), "><<°>"); }
            else Trace.WriteLine("XCHANGE " + belegController.TRACE_Kennung() + " ==> " + BelegcontrollerNew.TRACE_Kennung() + " : " + TRACE_Kennung(), "><<°>");

            belegController = BelegcontrollerNew;
        }
        public sbyte CheckEditmode()
        {
            // Both overloads only pass the request to rowLocker, once for this document and once
            // for a given BelegID.
            return rowLocker.CheckEditmode();
        }
        public sbyte CheckEditmode(int BelegID)
        {
            return rowLocker.CheckEditmode(BelegID);
        }
        internal bool ClearBelegController(bool Notify)
        {
            // The controller is cleared only after the document has been disposed, and the return
            // value tells whether that happened. Notify only controls the trace output.
            if (belegController != null && disposed)
            {
                Trace.WriteLineIf(Notify, "CLEAR " + belegController.TRACE_Kennung() + " : " + TRACE_Kennung(), "><<°>");
                belegController = null;
                return true;
            }
            return false;
        }


        private DataRowLocker2 CreateDataRowLocker()
        {
            // Locks this document's row in einkaufbeleg by BelegID for the current user. It uses
            // the ID at the time of the call.
            return new DataRowLocker2(user, "einkaufbeleg", "BelegID", ID);
        }
        public void Delete()
        {
            // Without an argument, stock is reset. The second argument is always false in both
            // overloads.
            Delete(true, false);
        }
        public void Delete(bool Bestandzurücksetzen)
        {
            Delete(Bestandzurücksetzen, false);
        }




    }
}
