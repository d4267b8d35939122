/*
 * Computes how much of an article position on a document can be delivered from planned stock, and
 * books, moves and reverses the stock plannings (Lagerplanung) behind it. Lagerplanung_buchen
 * derives a planning type from the document type, position type and quantity, then Lagerplanen_
 * splits the position into article objects and hands each one to its planning object.
 * LagerplanungLöschen2 posts the same per-object entries with Option.Rückgängig to undo them. The
 * flag set through SetLagerBebucht_ ties booking and LagerUpdateRückgängig together. The file also
 * inserts the position row, reads call-off quantities and links follow-up positions to their main
 * position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Daten;
using DatabaseLibrary;
using Tools;
using Tools.Basis;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WaWi.Stückliste;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.ZephirEinrichtung;

namespace WaWi.Belege.Base
    {
    public partial class BasisArtikelPosition : IArtikelPosition, IPosition, IDatabaseRow, ILagerplanung, IDisposable
        {
        /// <summary>
        /// Collects surcharge positions (Rohstoffaufpreis) that reference this position's ID as
        /// predecessor, follow-processing parent or previous follow-processing ID. A surcharge
        /// position itself gets an empty list.
        /// </summary>
        public List<BasisArtikelPosition> GetFolgeverarbeitungsPositionen(bool Belegüberführung = false, bool IstStücklistenDialogAktiv = false)
            {
            var Folgepositionen = new List<BasisArtikelPosition>();
            if (folgeverarbeitungsTyp == FolgeverarbeitungsTyp.Rohstoffaufpreis)
                {
                return Folgepositionen;
                }
            // In normal editing, scanning starts only after this position; during a document
            // transfer or in the bill-of-material dialog the whole document is scanned.
            bool vorDieserPosition = !Belegüberführung && !IstStücklistenDialogAktiv;
            foreach (var Artikelposition in beleg.ArtikelPositionen)
                {
                if (vorDieserPosition)
                    {
                    // Identity comparison, so this position is skipped even if another position
                    // carries the same ID.
                    if (ReferenceEquals(Artikelposition, this))
                        vorDieserPosition = false;
                    continue;
                    }
                if (Artikelposition is BasisArtikelPosition)
                    {
                    BasisArtikelPosition Position = (BasisArtikelPosition)Artikelposition;
                    if (Position.folgeverarbeitungsTyp == FolgeverarbeitungsTyp.Rohstoffaufpreis)
                        {
                        if (Position.vorgängerPositionID == id || Position.folgeverarbeitungsParentID == id || Position.vorgaengerFolgeVerarbeitungsID == id)
                            {
                            Folgepositionen.Add(Position);
                            continue;
                            }
                        }
                    }
                // In normal editing, if the position directly after this one is not a matching
                // surcharge, the scan stops with an empty list; after the first match it runs to
                // the end of the document.
                if (Folgepositionen.Count == 0 && !Belegüberführung && !IstStücklistenDialogAktiv)
                    {
                    break;
                    }
                }
            return Folgepositionen;
            }

        /// <summary>
        /// Reads the main position ID from the follow-article mapping table for this position and
        /// finds that position in the document. The ref argument is set whenever the position is
        /// found, but true is returned only when eParam is 1. isFolgeArtikelPosition is reset to
        /// false first, so it stays false when nothing matches.
        /// </summary>
        public bool GetHauptartikelpositionZuFolgeartikelPosition(ref IArtikelPosition HauptartikelPosition)
            {
            isFolgeArtikelPosition = false;

            using (DataReaderEx dre = dbConn.getResultReaderEx("SELECT DISTINCT BestellPosID,eParam FROM folgeartikelbelegzuordnung WHERE FolgeartikelPosID=" + id))
                {
                // Only the first mapping row is used; without any row the ref argument is left
                // unchanged.
                if (!dre.Read()) { return false; }
                int Position = dre.GetInt32("BestellPosID");
                foreach (IPosition positionen in beleg.Positionen)
                    {
                    if (!(positionen is IArtikelPosition))
                        continue;

                    if (Position == positionen.ID)
                        {
                        HauptartikelPosition = positionen as IArtikelPosition;
                        isFolgeArtikelPosition = true;
                        IsFolgeArtikelPositionAktiv = (dre.GetInt16("eParam") == 1);
                        return IsFolgeArtikelPositionAktiv;
                        }
                    }
                }

            // A mapping row exists but its position is not part of the loaded document.
            return false;
            }

        /// <summary>
        /// Gibt für zugeordneten Abrufbeleg die Menge an, die gesamt zur Verfügung steht;
        /// und die Menge an, die bereits abgerufen wurde.
        /// </summary>
        /// <remarks>
        /// Vor-/Nach überführung:"Zugeordneter Abrufbeleg" sind natürlich unterschiedliche Positionen.
        /// Vor der Überführung(Abruf): ID=position.ID; VorgängerID=position.VorgabgsID;
        /// Nach Überführung: ID=abgerufeneposition.ID; VorgängerID=position.ID
        /// </remarks>
        public decimal GetMaximusAbrufus(out decimal AbrufIstMenge)
            {
            string Query;

            // The key is this position's ID on a call-off document, otherwise its predecessor ID.
            // The key row supplies the maximum call-off quantity and every other row naming the
            // key as predecessor adds to the called-off sum. Example: key row 100, follow rows 30
            // and 20, giving max 100 and called-off 50. This variant counts only rows without a
            // follow-processing type.
            if (folgeverarbeitungsTyp.ID == 0)
                {
                Query = string.Format("SELECT MAX(IF(BestellungartikelpositionenID={0},ABS(fpMenge),0))*SIGN(fpMenge) AS fpMaxAbrufMenge, SUM(IF(BestellungartikelpositionenID={0},0,fpMenge)) AS fpAbrufIstMenge FROM bestellungartikelpositionen WHERE {0} IN(VorgaengerartikelpositionenID,BestellungartikelpositionenID) AND IFNULL(eFolgeverarbeitungsTyp,0)=0", (BelegTypen.IstAbrufbeleg(beleg.BelegTyp) ? id : vorgängerPositionID));
                }
            else if (folgeverarbeitungsTyp.ID == 3)
                {
                // For type 3 the type filter is dropped. The key row is left out of the sum only
                // when it is itself of type 3.
                Query = string.Format("SELECT MAX(IF(BestellungartikelpositionenID={0},ABS(fpMenge),0))*SIGN(fpMenge) AS fpMaxAbrufMenge, SUM(IF(BestellungartikelpositionenID={0} AND eFolgeverarbeitungsTyp=3,0,fpMenge)) AS fpAbrufIstMenge FROM bestellungartikelpositionen WHERE {0} IN(VorgaengerartikelpositionenID,BestellungartikelpositionenID)", (BelegTypen.IstAbrufbeleg(beleg.BelegTyp) ? id : vorgängerPositionID));
                }
            else
                {
                // Any other follow-processing type is only traced, and both results are 0.
                Trace.WriteLine("Achtung! Der Typ " + folgeverarbeitungsTyp.Bezeichnung + " wird noch nicht berücksichtigt, Fragen bitte an torderio richten.");
                AbrufIstMenge = 0;
                return 0;
                }

            using (var dre = dbConn.getResultReaderEx(Query))
                {
                if (dre.Read())
                    {
                    AbrufIstMenge = dre.GetNullsafeDecimal("fpAbrufIstMenge");
                    return dre.GetNullsafeDecimal("fpMaxAbrufMenge");
                    }
                }
            // No result row yields 0 for both values.
            AbrufIstMenge = 0;
            return 0;
            }

        /// <summary>
        /// Gibt den Wert des Bestandes an, der vollständig zugeordnet ist.
        /// </summary>
        public decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ)
            {
            // Defaults: no warnings, and articles allowing negative stock count as fully
            // deliverable.
            return GetMaxLieferMenge(Typ, false, true);
            }

        public decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ, decimal Benötigt)
            {
            return GetMaxLieferMenge(Typ, false, true, Benötigt);
            }

        /// <summary>
        /// Gibt den Wert zurück, der theoretisch auf Lager ist.
        /// Berechnungsgrundlage verfügbare Bestände abzüglich kommendem Bedarf
        /// </summary>
        public decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ, bool WarnungenAnzeigen, bool NegativZulässigeAlsLieferbarAnzeigen)
            {
            // Uses this position with its stock-keeping flag and stock record as the source.
            return GetMaxLieferMenge(Typ, WarnungenAnzeigen, NegativZulässigeAlsLieferbarAnzeigen, this, Bestandsführung, LagerführungsDatensatz);
            }

        /// <summary>
        /// Die Funktion gibt einen Wert zurück der dazu dient testweise abfragen auf die Lagerfrische vorzunehmen, ohne den Bestand zu beeinflussen.
        /// </summary>
        /// <param name="Benötigt">Menge die für die Überprüfung eingestellt werden soll</param>
        /// <returns>Maximale lieferbare Menge unter Bedingung der aktuell vorhandenen Bestände unter Berücksichtigung der aktuell kommenden Bestände
        /// Die Funktion verringert nicht den Bestand um die Menge_soll_lieferbar! Darauf ist zu achten bei einer entsprechenden Verwendung,
        /// da nicht im Bestand verfügbare Menge schon für neue Bedarfe bereitsteht.</returns>
        public decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ, bool WarnungenAnzeigen, bool NegativZulässigeAlsLieferbarAnzeigen, decimal Benötigt)
            {
            // result starts at the full need and can only drop, through bill-of-material
            // components or the final clamp to 0.
            decimal result = Benötigt;
            DatabaseLibrary.Base.IDatensatz beleg = LagerführungsDatensatz;
            // Without a stock record or stock keeping everything is deliverable, except for the
            // indirect type, which reports 0.
            if (beleg == null || !Bestandsführung)
                {
                if (Typ == LieferbarkeitsTyp.Indirekt)
                    return 0;
                return Benötigt;
                }

            // Article objects without an article or without stock keeping are skipped, so they
            // never limit the result; if none remain, Benötigt is returned.
            foreach (ArtikelObjekt ArtikelObjekt in WaWi.Belege.Base.Belege.BasisPositionsArtikelIDListe(this, beleg, Benötigt))
                {
                if (ArtikelObjekt.Artikel == null)
                    {
                    continue;
                    }
                if (!ArtikelObjekt.BasisArtikel.Bestandführung)
                    {
                    continue;
                    }
                decimal d;
                // Negative stock is allowed, so the full need counts as available. For a bill of
                // material the component quantity is used, so its ratio below equals Benötigt.
                if (ArtikelObjekt.BasisArtikel.NegativbestandZulassen && NegativZulässigeAlsLieferbarAnzeigen)
                    {
                    d = this.positionsTyp == PositionsTyp.Stückliste ? ArtikelObjekt.Menge : Benötigt;
                    }
                else
                    {
                    if (Typ == LieferbarkeitsTyp.Indirekt)
                        {
                        //Das Ausschlusskriterium: das Lagerverzeichnis für die Fälligkeit oder das aktuelle Datum abfragen
                        d = WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung.VerfügbarerLagerbestandAnDatum(ArtikelObjekt.ArtikelID, null, (FälligkeitsDatum == null ? DateTime.Now : FälligkeitsDatum.Datum), 0, false, LagerplanungsListe, null, false, false, true, false);
                        // Indirekt uses availability at the due date across all locations minus
                        // current stock. Example: 120 available at the date and 80 in stock gives
                        // d = 40.
                        decimal Bestand = Lagerplanung.Bestand(ArtikelObjekt.ArtikelID, ArtikelObjekt.LagerPlatz, false, null, LEOTyp.Bestand);

                        //Die Differenz ist die Bestellmenge also der offene bestellverfügbare Wert.
                        d = d - Bestand;
                        }
                    else if (Typ == LieferbarkeitsTyp.Normal)
                        {
                        // Normal availability is restricted to the article object's own location.
                        d = Lagerplanung.VerfügbarerLagerbestandAnDatum(ArtikelObjekt.ArtikelID, ArtikelObjekt.LagerPlatz, (FälligkeitsDatum == null ? DateTime.Now : FälligkeitsDatum.Datum), 0, false, LagerplanungsListe, null, false, false, true, false);
                        }
                    else
                        {
                        // Any other type uses availability across all locations.
                        d = Lagerplanung.VerfügbarerLagerbestandAnDatum(ArtikelObjekt.ArtikelID, null, (FälligkeitsDatum == null ? DateTime.Now : FälligkeitsDatum.Datum), 0, false, LagerplanungsListe, null, false, false, true, false);
                        }

                    if (!bVerkaufseinheitAusgewählt)
                        {
                        // Converts the base-unit figure into the position's unit. Example: d = 25
                        // with factor 10 gives 2.5, rounded to MengenAngabenMaxNKS decimals.
                        d = Math.Round(d / EinheitUmrechnungsFaktorZurBerechnung, einr.MengenAngabenMaxNKS);
                        }
                    }
                // The warning compares against the still open need (Benötigt minus called-off
                // quantity) and can be sent once per component.
                if (WarnungenAnzeigen && d < (Benötigt - AbgerufeneMenge))
                    {
                    if (ArtikelObjekt.Artikel.BasisArtikel.Negativbestandwarnung)
                        VerweisManager.SendMessage(Sprachtools.Translate("Achtung: Der Lagerbestand des Artikels {0} wird negativ", ArtikelObjekt.Artikel.Artikelnummer));
                    else
                        VerweisManager.SendMessage(Sprachtools.Translate("Der Artikel '{0}' ({1}) hat ungenügenden Lagerbestand", ArtikelObjekt.Artikel.Bezeichnung, ArtikelObjekt.Artikel.Artikelnummer));
                    }

                if (positionsTyp == PositionsTyp.Stückliste)
                    {
                    // Bei Stücklistenartikel ist es so, dass ab dem 1. Artikel welcher keine Ware mehr auf Lager hat sondern nur negativ geplant werden kann gebe ich die Summenmenge zurück.
                    if (ArtikelObjekt.Menge > 0)
                        {
                        // Complete sets possible from this component. Example: Benötigt 10,
                        // component quantity 20, d 15 gives trunc(7.5) = 7; the smallest value
                        // over all components wins, and components with quantity 0 or less are
                        // ignored.
                        decimal y = Math.Truncate(d / ArtikelObjekt.Menge * Benötigt);
                        if (y < result)
                            result = y;
                        }
                    }
                else
                    {
                    // A non-bill-of-material position returns after its first stock-kept article
                    // object, capped at the need and never below 0.
                    result = Math.Min(Benötigt, d);
                    return result < 0 ? 0 : result;
                    }
                }

            return result < 0 ? 0 : result;
            }

        public void GetVorgängerPositionID(out int HauptBelegPositionID, out int FolgeBelegPositionID)
            {
            // The follow-document position is always reported as 0.
            HauptBelegPositionID = vorgängerPositionID;
            FolgeBelegPositionID = 0;
            }

        /// <summary>
        /// Only queues the entry in historieeinträge; nothing is written to the database here.
        /// </summary>
        private void historieSpeichern(string Bezeichnung, string Wert)
            {
            BelegHistorie belehis = new BelegHistorie();
            belehis.Bezeichnung = Bezeichnung;
            belehis.Wert = Wert;

            historieeinträge.Add(belehis);
            }

        void Insert()
            {
            // Marks the document modified before the row exists, so the document counts as changed
            // even if the insert fails.
            beleg.SetModified();

            // The new row ID becomes this position's id. LagerbelegeErzeugen is a bit sum: picking
            // slip 1, store-in 2, both 3.
            id = dbConn.InsertValues_ID("bestellungartikelpositionen",
                new DatabaseLibrary.Parameter("BestellungID", beleg.ID),
                new DatabaseLibrary.Parameter("LieferanschriftID", Lieferanschrift),
                new DatabaseLibrary.Parameter("ePositionsTyp", positionsTyp),
                new DatabaseLibrary.Parameter("EKFaktorID", ekf.ID),
                new DatabaseLibrary.Parameter("LagerPlatzID", zielLager == null ? null : zielLager.ID),
                new DatabaseLibrary.Parameter("LagerbelegeErzeugen", (rüstscheinErzeugen ? 1 : 0) + (einlagerungErzeugen ? 2 : 0))
                );

            // The confirmed date is stored only after the insert, because it needs the new ID.
            if (bestätigtZumSpeichern && FälligkeitsDatumBestätigt != null)
                {
                BestätigtZumDatumSpeichern(FälligkeitsDatumBestätigt.Datum, ID);
                }
            IArtikelPosition vorgänger = VorgängerPosition;
            // A new consignment delivery note position copied from a normal delivery note also
            // updates the production-order assignment.
            if (istNeu && vorgänger != null && vorgänger.Beleg.BelegTyp == BelegTyp.Lieferschein && beleg.BelegTyp == BelegTyp.LieferscheinKonsi)
                {
                FertigungsauftragBelegzuordnungUpdaten();
                }
            }

        public void LadeBeleg(BelegController Belegcontroller)
            {
            // Without a controller the document is loaded through the static loader.
            if (Belegcontroller == null)
                beleg = BelegController.BelegLaden(belegID);
            else
                beleg = Belegcontroller.Lade_Beleg(belegID);
            }

        /// <summary>
        /// Adds the planning to this position's own planning list through the shared helper.
        /// </summary>
        public void Lagerplanen(LagerplanungsTyp Planungstyp, decimal Menge, DateTime Datum, IBeleg Beleg, int PosID, ArtikelObjekt ArtikelObjekt, LagerPlatz Lagerplatz, Option Option, bool Reservieren, bool Negiert) { LagerplanungHelper.Lagerplanen(LagerplanungsListe, Planungstyp, Menge, Datum, Beleg, PosID, ArtikelObjekt, Lagerplatz, Option, Reservieren, Negiert); }

        internal void Lagerplanen_(LagerplanungsTyp Typ, bool Negiert)
            {
            // Only the open quantity (Menge minus called-off quantity) is planned.
            decimal menge = Menge - AbgerufeneMenge;
            if (menge == 0)
                {
                // A fully called-off position removes its planning only when its own quantity is 0
                // or the document is a credit note; otherwise the existing planning stays.
                if (this.menge == 0 || beleg.BelegTyp == BelegTyp.GutschriftVK || beleg.BelegTyp == BelegTyp.Gutschrift_OhneLieferung)
                    LagerplanungLöschen2();
                return;
                }

            // Groups the article objects by article ID so that several entries of the same article
            // are planned one after another.
            var ausser = new Dictionary<int, List<ArtikelObjekt>>();
            foreach (var x in Belege.BasisPositionsArtikelIDListe(this, LagerführungsDatensatz, menge, true))
                if (ausser.ContainsKey(x.ArtikelID))
                    ausser[x.ArtikelID].Add(x);
                else
                    {
                    var liste = new List<ArtikelObjekt>();
                    ausser.Add(x.ArtikelID, liste);
                    liste.Add(x);
                    }

            foreach (int artikelID in ausser.Keys)
                {
                List<ArtikelObjekt> objekte = ausser[artikelID];
                for (int i = objekte.Count - 1; i >= 0; i--)
                    {
                    ArtikelObjekt x = objekte[i];
                    // Objects without a planning object or with quantity 0 produce no entry.
                    if (x.LagerplanungsObjekt == null)
                        continue;
                    decimal M = x.Menge;
                    if (M == 0)
                        continue;

                    // Ordered planning for sales consignment on a consignment delivery note goes
                    // to the default customer-consignment location; this replaces the object's
                    // location.
                    if (beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.LieferscheinKonsi && this.VerkaufKonsignation && Typ == LagerplanungsTyp.Bestellt)
                        x.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);

                    x.LagerplanungsObjekt.Lagerplanen(
                    Typ,
                    M,
                    FälligkeitsDatum == null || FälligkeitsDatum.Datum == new DateTime() ? DateTime.Today : FälligkeitsDatum.Datum,
                    beleg,
                    id,
                    x,
                    x.LagerPlatz,
                     WaWi.Artikel.Lagerverwaltung.Option.Normal,
                    positionReservieren, Negiert);
                    }
                }
            }

        public void Lagerplanung_buchen(bool Planung, bool Negiert = false)
            {
            Lagerplanung_buchen(Planung, true, Negiert);
            }

        public void Lagerplanung_buchen(bool Planung, bool Auch_Folgeartikel_planen, bool Negiert)
            {
            // With Planung false nothing happens and the booked flag is left as it is.
            if (!Planung)
                {
                return;
                }
            // A position with neither article, supplier article nor bill of material returns
            // without setting the booked flag.
            if (this.Artikel == null && this.lieferantenartikel == null && this.Stückliste == null)
                {
                return;
                }

            BelegTyp belegTyp = beleg.BelegTyp;
            bool mengeNegiert;
            // The planning type and whether the quantity is negated both come from the document
            // type, position type, quantity and reservation; Negiert can only force negation on.
            LagerplanungsTyp lagerplanungsTyp = LagerplanungsTyp.GetPlanungstyp(belegTyp, positionsTyp, menge, positionReservieren, out mengeNegiert);
            if (Negiert)
                {
                mengeNegiert = true;
                }
            // Sales consignment on a consignment delivery note always plans Verfügt, with the
            // target store taken from the article's default store or else the document's. Without
            // a picking slip it also plans Bestellt, which LagerplanungLöschen2 reverses the same
            // way.
            if (belegTyp == BelegTyp.LieferscheinKonsi && VerkaufKonsignation)
                {
                lagerplanungsTyp = LagerplanungsTyp.Verfügt;
                if (!EinkaufKonsignation)
                    {
                    ZielLager = (this.Artikel.BasisArtikel.DefaultLager != null) ? this.Artikel.BasisArtikel.DefaultLager : beleg.DefaultLagerplatz;
                    }
                Lagerplanen_(lagerplanungsTyp, mengeNegiert);
                if (!rüstscheinErzeugen)
                    {
                    lagerplanungsTyp = LagerplanungsTyp.Bestellt;
                    Lagerplanen_(lagerplanungsTyp, mengeNegiert);
                    }
                }
            else if (lagerplanungsTyp != LagerplanungsTyp.None)
                {
                Lagerplanen_(lagerplanungsTyp, mengeNegiert);
                if (Auch_Folgeartikel_planen)
                    {
                    // Follow-article positions get the same type, except that a reserving main
                    // position plans Verfügt for a follow position that does not reserve.
                    foreach (FolgeartikelBelegzuordnung zuordnung in FolgeartikelBelegzuordnung.GetFolgeartikelPositionen(this, true))
                        {
                        BasisArtikelPosition position = zuordnung.Belegposition;
                        if (lagerplanungsTyp == LagerplanungsTyp.Reserviert && !position.positionReservieren)
                            {
                            position.Lagerplanen_(LagerplanungsTyp.Verfügt, mengeNegiert);
                            }
                        else
                            {
                            position.Lagerplanen_(lagerplanungsTyp, mengeNegiert);
                            }
                        }
                    }
                }
            else if (this.Beleg.BelegTyp == BelegTyp.Lieferschein && !positionReservieren)
                {
                // A non-reserving delivery note line without a planning type removes its existing
                // planning.
                LagerplanungLöschen2();
                }
            // Reached after every branch above, so the position counts as booked even when no type
            // applied.
            SetLagerBebucht_(true);
            }

        public void LagerplanungAktualisieren(DateTime FälligkeitsDatum)
            {
            // Moves the due date of every existing planning of each article object and saves each
            // one at once; no quantities change.
            List<ArtikelObjekt> artikelObjekte = WaWi.Belege.Base.Belege.BasisPositionsArtikelIDListe(this, LagerführungsDatensatz, menge, true);
            for (int i = artikelObjekte.Count - 1; i >= 0; i--)
                {
                ArtikelObjekt ArtikelObjekt = artikelObjekte[i];
                if (ArtikelObjekt.LagerplanungsObjekt == null || ArtikelObjekt.LagerplanungsObjekt.Lagerplanungen == null)
                    {
                    continue;
                    }

                foreach (Lagerplanung Lagerplanung in ArtikelObjekt.LagerplanungsObjekt.Lagerplanungen)
                    {
                    Lagerplanung.DatumBenötigt = FälligkeitsDatum;
                    Lagerplanung.Save();
                    }
                }
            }

        /// <summary>
        /// Zu jeder Zeit kann die Lagerplanung verworfen werden, ohne das die Lagerplanung neu gebucht worden ist.
        ///! Nicht Verwechseln mit an-/Ausplanung
        /// </summary>
        public void Lagerplanungen_leeren()
            {
            // Only the in-memory list is emptied; a null list is ignored.
            if (LagerplanungsListe != null)
                LagerplanungsListe.Clear();
            }

        /// <summary>
        /// (intern) löscht Lagerplanung ab.
        /// </summary>
        internal void LagerplanungLöschen2()
            {
            LagerplanungLöschen2(null);
            }

        internal void LagerplanungLöschen2(decimal? StklstMenge)
            {
            BelegTyp BelDef = beleg.BelegTyp;
            // StklstMenge, when given, replaces the position quantity both for building the
            // article objects and for deriving the planning type.
            List<ArtikelObjekt> ausser = Belege.BasisPositionsArtikelIDListe(this, LagerführungsDatensatz, (StklstMenge ?? menge), true);
            for (int i = ausser.Count - 1; i >= 0; i--)
                {
                ArtikelObjekt artikelobjekt = ausser[i];
                if (artikelobjekt.LagerplanungsObjekt == null)
                    continue;
                decimal M = artikelobjekt.Menge;
                LagerplanungsTyp Planungstyp = LagerplanungsTyp.GetPlanungstyp(BelDef, positionsTyp, (StklstMenge ?? menge), positionReservieren, out bool bChangeQty);
                // Reverses by posting the same type and quantity with Option.Rückgängig and
                // DateTime.MinValue as date.
                artikelobjekt.LagerplanungsObjekt.Lagerplanen(Planungstyp, M, DateTime.MinValue, beleg, id, artikelobjekt, artikelobjekt.LagerPlatz, Option.Rückgängig, positionReservieren, bChangeQty);

                if (artikelobjekt.VerkaufKonsignation && beleg.BelegTyp == BelegTyp.LieferscheinKonsi && !RüstscheinErzeugen)
                    { // Vorplanung im Kundenkonsignationslager löschen
                    artikelobjekt.LagerplanungsObjekt.Lagerplanen(LagerplanungsTyp.Bestellt, M, DateTime.MinValue, beleg, id, artikelobjekt, LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager), Option.Rückgängig, positionReservieren, bChangeQty);
                    }
                }
            return;
            }

        void LagerUpdateRückgängig()
            {
            // Undo happens only if the position was booked, and the flag is cleared afterwards so
            // a second call does nothing.
            if (!lagerbebucht)
                return;
            LagerplanungLöschen2();
            SetLagerBebucht_(false);
            }

        DatabaseLibrary.ZephirDate LieferfristVoreinstellung()
            {
            // A partner's lead time wins, e.g. document date plus 5 days. Otherwise sales
            // documents use the general lead time, and purchase documents use the store-in period
            // when store-in slips are generated or else the purchase lead time. All other document
            // types get null.
            if (beleg.Geschäftspartner != null && beleg.Geschäftspartner.LieferfristTage != 0)
                return beleg.BelegDatum.AddDays(beleg.Geschäftspartner.LieferfristTage);
            return (BelegTypen.IstVerkaufbeleg(beleg.BelegTyp) ? beleg.BelegDatum.AddDays(WawiEinrichtung.Lieferfrist) : (BelegTypen.IstEinkaufbeleg(beleg.BelegTyp) ? beleg.BelegDatum.AddDays(beleg.EinlagerungErzeugen ? WawiEinrichtung.Einlagerungsfrist : WawiEinrichtung.EKLieferfrist) : null));
            }
        }
    }
