/*
 * Reconciles a production order position with its shop-floor feedback and handles the position's
 * storage, deletion and costing side tasks. When a quantity is split off, BDEIstSollAbgleich works
 * out the share not yet reported (or, when overwriting, first wipes earlier feedback through
 * BDELöschen) and books matching processing and setup times on the work step's resources through
 * ZeitErfassen. DeleteFromDB wraps DeletePositionFromDB, the technology position delete and
 * removal from the parent in one transaction, while Delete and Discard only set the Deleted flag.
 * Other members derive an order date from the article lead time, fill a missing inventory value
 * from the newest current calculation, validate running feedback totals, create row locks, create
 * missing removal suggestions for the order's positions, and decide between storing product and
 * returning material.
 */
using System;
using System.Collections;
using System.Text;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PPS.Fertigungsaufträge.Enum;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.Kalkulation;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using PPS.Ressourcen.Maschinen;
using PPS.Ressourcen.Mitarbeiter;
using PPS.Ressourcen.Pool;
using WaWi.Artikel.Lagerverwaltung;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;
using Arbeitsgang = PPS.Planung.Arbeitsgänge.Arbeitsgang;
namespace PPS.Fertigungsaufträge
{
    /// <summary>
    /// Klasse die eine Position eines Fertigungsauftrages beschreibt.
    /// </summary>
    public partial class FertigungsauftragPosition : ILockableDatensatz, IFertigungsauftragPosition
    {
        # region Methoden

        /// <summary>Berechnung der fehlenden Istmengen/Zeiten beim Abtrennen.</summary>
        /// <param name="Überschreiben">if set to <c>true</c> [überschreiben].</param>
        /// <param name="SollMenge">Die bereits abgetrennte Sollmenge der Position.</param>
        public void BDEIstSollAbgleich(bool Überschreiben, WertEinheit SollMenge)
        {
            // A missing or zero target quantity leaves the position and its bookings untouched.
            if (SollMenge == null || SollMenge.Wert == 0) return;

            // Stays 1 on the overwrite path, so the full planned times are booked for the whole
            // quantity.
            decimal sollMengenFaktor = 1;
            WertEinheit istMengeFehlend;

            // Without overwrite, only the part of SollMenge not yet reported gets times, scaled by
            // its share of the total target: SollMenge 100, IstMengeKorrigiert 60 and
            // SollGesamtmenge 200 give 40 missing and a factor of 0.2.
            if (!Überschreiben)
            {
                // Ist-Menge der bisherigen Operationen
                var istMengeOP = IstMengeKorrigiert.GetConverted(SollMenge.AktEinheit);
                // Ist-Menge des Abtrennvorgangs
                istMengeFehlend = SollMenge - istMengeOP;
                sollMengenFaktor = istMengeFehlend.Wert / this.SollGesamtmenge.Wert;
                // When reported quantity already reaches SollMenge the factor is zero or negative
                // and nothing is booked.
                if (sollMengenFaktor <= 0) return;
            }
            else
            {
                // Overwriting discards earlier history and feedback rows and zeroes actual times,
                // scrap and extra quantity, so the whole SollMenge counts as missing.
                BDELöschen();
                istMengeFehlend = SollMenge;
                IstzeitTS.Wert = 0;
                IstzeitTWP.Wert = 0;
                IstzeitTMP.Wert = 0;
                IstAusschuss.Wert = 0;
                IstMehrmenge.Wert = 0;
            }

            // The overwrite path has already cleared earlier data before this check, even for
            // positions that book no times.
            if (Typ != FapTyp.Arbeitsgang) return;
            var ag = new Arbeitsgang(komponentenID);
            // Without ag.CanEigen neither the history entry nor any times are recorded.
            if (!ag.CanEigen) return;
            // The history entry stores the missing quantity alongside SollMenge, which is passed
            // as both of the last two arguments.
            HistoryeintragAnlegen( null,  null, BdeHistorieArt.Mengenerfassung, istMengeFehlend, SollMenge,SollMenge);
            // For each resource, the Bearbeiter flag books processing time (TWP for labour, TMP
            // for machines) scaled by runs and factor, and the Einrichter flag books setup time TS
            // unscaled.
            foreach (var res in ag.Eigenleistung.Ressourcen)
            {
                if (res.Ressource.FapTyp == FapTyp.Arbeitskraft)
                {
                    var kraft = new Arbeitskraft(res.Ressource.ID);
                    // Example: TWP of 2 minutes, 50 runs and factor 0.2 give 20 minutes processing
                    // for this worker; setup is booked at its full planned value.
                    if (res.Bearbeiter) ZeitErfassen(NullsafeWerteinheitZeit(ag.Eigenleistung.Zeitobjekt.TWP) * SollAgDurchläufe * sollMengenFaktor, kraft, null, false);
                    if (res.Einrichter) ZeitErfassen(NullsafeWerteinheitZeit(ag.Eigenleistung.Zeitobjekt.TS), kraft, null, true);
                }
                else if (res.Ressource.FapTyp == FapTyp.Arbeitskraftpool)
                {
                    var pKraft = new ArbeitskraftPool(res.Ressource.ID);
                    var anzahl = pKraft.MemberList.Count;
                    // An empty pool gets no booking; otherwise the member count goes to
                    // ZeitErfassen as its last argument.
                    if (anzahl == 0) continue;

                    Arbeitskraft akt;

                    // The pool's cost method picks one representative member: the most expensive
                    // with Höchste, otherwise the cheapest.
                    if (pKraft.KostenBerechnungsmethode == PoolKostenBerechnung.Höchste) akt = (Arbeitskraft)pKraft.KostenintensivsteRess;
                    else akt = (Arbeitskraft)pKraft.GünstigsteRessource;

                    // Times are booked only for members equal to the chosen representative, not
                    // for every pool member.
                    foreach (Arbeitskraft kraft in pKraft.MemberList)
                    {
                        if (akt == kraft)
                        {
                            if (res.Bearbeiter) ZeitErfassen(NullsafeWerteinheitZeit(ag.Eigenleistung.Zeitobjekt.TWP) * SollAgDurchläufe * sollMengenFaktor, kraft, null, false, anzahl);
                            if (res.Einrichter) ZeitErfassen(NullsafeWerteinheitZeit(ag.Eigenleistung.Zeitobjekt.TS), kraft, null, true, anzahl);
                        }
                    }
                }
                else if (res.Ressource.FapTyp == FapTyp.Arbeitskraftgruppe)
                {
                    var gKraft = new ArbeitskraftGruppe(res.Ressource.ID);
                    var anzahl = gKraft.ArbeitskraftListe.Count;
                    if (anzahl == 0) continue;
                    // A Team books full times for every listed worker, a Gespann only for the
                    // first one, and any other SpStatus books nothing; both pass the group size
                    // along.
                    if (gKraft.SpStatus == SpezifikationStatus.Team)
                    {
                        foreach (Arbeitskraft kraft in gKraft.ArbeitskraftListe)
                        {
                            if (res.Bearbeiter) ZeitErfassen(NullsafeWerteinheitZeit(ag.Eigenleistung.Zeitobjekt.TWP) * SollAgDurchläufe * sollMengenFaktor, kraft, null, false, anzahl);
                            if (res.Einrichter) ZeitErfassen(NullsafeWerteinheitZeit(ag.Eigenleistung.Zeitobjekt.TS), kraft, null, true, anzahl);
                        }
                    }
                    else if (gKraft.SpStatus == SpezifikationStatus.Gespann)
                    {
                        // The list is non-empty here because empty groups were skipped above.
                        if (res.Bearbeiter) ZeitErfassen(NullsafeWerteinheitZeit(ag.Eigenleistung.Zeitobjekt.TWP) * SollAgDurchläufe * sollMengenFaktor, gKraft.ArbeitskraftListe[0], null, false, anzahl);
                        if (res.Einrichter) ZeitErfassen(NullsafeWerteinheitZeit(ag.Eigenleistung.Zeitobjekt.TS), gKraft.ArbeitskraftListe[0], null, true, anzahl);
                    }
                }
                else if (res.Ressource.FapTyp == FapTyp.Maschine)
                {
                    // A single machine gets machine time TMP without a member count.
                    var mas = new Maschine(res.Ressource.ID);
                    if (res.Bearbeiter) ZeitErfassen(NullsafeWerteinheitZeit(ag.Eigenleistung.Zeitobjekt.TMP) * SollAgDurchläufe * sollMengenFaktor, null, mas, false);
                    // As in the worker and pool branches, machine setup time is booked once,
                    // unscaled.
                    if (res.Einrichter) ZeitErfassen(NullsafeWerteinheitZeit(ag.Eigenleistung.Zeitobjekt.TS), null, mas, true);
                }
                else if (res.Ressource.FapTyp == FapTyp.Maschinenpool)
                {
                    var pMaschine = new Maschinenpool(res.Ressource.ID);
                    var anzahl = pMaschine.MemberList.Count;
                    if (anzahl == 0) continue;
                    // Same cost-based representative choice as for worker pools.
                    var akt = pMaschine.KostenBerechnungsmethode == PoolKostenBerechnung.Höchste ? (Maschine)pMaschine.KostenintensivsteRess : (Maschine)pMaschine.GünstigsteRessource;
                    foreach (Maschine maschine in pMaschine.MemberList)
                    {
                        if (akt == maschine)
                        {
                            if (res.Bearbeiter) ZeitErfassen(NullsafeWerteinheitZeit(ag.Eigenleistung.Zeitobjekt.TMP) * SollAgDurchläufe * sollMengenFaktor, null, maschine, false, anzahl);
                            if (res.Einrichter) ZeitErfassen(NullsafeWerteinheitZeit(ag.Eigenleistung.Zeitobjekt.TS), null, maschine, true, anzahl);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the in-memory history and deletes this position's feedback and work step status
        /// rows; BDEIstSollAbgleich calls it before zeroing the actual values.
        /// </summary>
        private void BDELöschen()
        {
            History.Clear();
            dbConn.nonquery("DELETE FROM fertigungsauftragspositionsrueckmeldung WHERE PositionID=" + this.ID);
            dbConn.nonquery("DELETE FROM arbeitsgangstatus WHERE PositionID=" + this.ID);
        }

        /// <summary>Berechnet den errechneten Bestellzeitpunkt.</summary>
        /// <param name="Beginn">Der Starttermin des Fertigungsauftrages.</param>
        /// <returns>Der errechnete Termin der Bestellung.</returns>
        public ZephirDate BerechneBestelldatum(ZephirDate Beginn)
        {
            // The lead time is taken as whole days; Convert.ToInt32 rounds a decimal to the
            // nearest integer, ties to even, so 2.5 becomes 2. Example: start on the 10th with 3
            // days lead time gives the 7th.
            if (WaWiArtikel != null && WaWiArtikel.VorlaufBestellung != null)
            {
                var date = Beginn.Datum;
                return new ZephirDate(
                    date.Subtract(new TimeSpan(Convert.ToInt32(WaWiArtikel.VorlaufBestellung.Wert), 0, 0, 0)));
            }
            // Without an article or lead time the order date equals the start date.
            return new ZephirDate(Beginn.Datum);
        }

        /// <summary>
        /// Runs only while the article has no inventory value, so an existing value is never
        /// recalculated here.
        /// </summary>
        private void BerechenetInventurWert()
        {
            if (WaWiArtikel.Inventurwert == 0)
            {
                // Picks the newest current calculation of the technology in KomponentenID, with
                // the number of its quantity tiers in the first column and its ID in the second.
                StringBuilder sb = new StringBuilder()
                    .Append("SELECT COUNT(ks.KalkMengenStaffelID) AS anzahl, ")
                    .Append("k.Kalkulationsid ")
                    .Append("FROM Kalkulation k ")
                    .Append("LEFT JOIN KalkMengenStaffel ks ON k.KalkulationsID = ks.KalkulationsID ")
                    .Append("WHERE k.TechnologieID =")
                    .Append(KomponentenID)
                    .Append(" AND k.bAktuell = 1 ")
                    .Append("GROUP BY k.KalkulationsID ")
                    .Append("ORDER BY k.dateLetzteKalk ")
                    .Append("DESC LIMIT 1");

                IList row = DbConnection.Current.getSingleRow_Raw(sb.ToString());
                if (row != null && row.Count > 0)
                {
                    // Column 1 of the row holds the calculation ID.
                    Kalkulation allHeadKalks = new Kalkulation(Convert.ToInt32(((object[])row)[1]));
                    // The value is set only if there is a first calculation, the optional
                    // calculation run reports success, and calculation bases exist.
                    if (allHeadKalks.KalkulationCollection.Count > 0 &&
                        Kalkulator.KalkulierenOptional(allHeadKalks.KalkulationCollection[0], allHeadKalks) &&
                        allHeadKalks.KalkulationsGrundlagen.Count > 0)
                    {
                        // Unit cost is cost with surcharges divided by the starting quantity: 500
                        // over MengeAb 100 gives 5; a MengeAb of 0 divides by 1 instead.
                        WaWiArtikel.Inventurwert = allHeadKalks.KalkulationCollection[0].SelbstkostenMitZuschlag / (allHeadKalks.KalkulationCollection[0].MengeAb.Wert == 0 ? 1 : allHeadKalks.KalkulationCollection[0].MengeAb.Wert);
                        WaWiArtikel.InventurwertBerechnen();
                    }
                }
            }
        }

        /// <summary>Prüft, dass die summierten Rückmeldewerte nicht negativ werden.</summary>
        /// <param name="Nacharbeit">Die Ist-Nacharbeit.</param>
        /// <param name="Ausschuss">Die Ist-Ausschussmenge.</param>
        /// <param name="Gutmenge">Die Ist-Menge.</param>
        /// <param name="Mehrarbeit">Die Überlieferungsmenge.</param>
        private void checkPositiveWerte(WertEinheit Nacharbeit, WertEinheit Ausschuss, WertEinheit Gutmenge, WertEinheit Mehrarbeit)
        {
            // Negative values act as corrections and are allowed as long as the running total
            // stays non-negative: existing rework 5 plus a new -7 gives -2 and throws.
            var summe = Nacharbeit + this.Nacharbeit; //die bisher zurückgemeldete Nacharbeit + die neu hinzukommende
            if (summe.Wert < 0)
                throw new ArgumentException(Sprachtools.Translate("Summierte Nacharbeit kann nicht negativ sein.", summe.ToString()));
            summe = Ausschuss + IstAusschuss; //der bisher zurückgemeldete Ausschuss + neu hinzukommender
            if (summe.Wert < 0)
                throw new ArgumentException(Sprachtools.Translate("Summierter Ausschuss kann nicht negativ sein.", summe.ToString()));

            // Good and extra quantities are checked as one combined total, so a negative good
            // quantity can be offset by extra quantity.
            summe = Gutmenge + Mehrarbeit + IstMenge + IstMehrmenge; //die bisher zurückgemeldete Menge + Mehr/Gutmenge
            if (summe.Wert < 0)
                throw new ArgumentException(Sprachtools.Translate("Summierte zurückgemeldete Menge kann nicht negativ sein.", summe.ToString()));
        }

        /// <summary>
        /// Locks this position's row in FertigungsauftragsPosition by PositionID for the current
        /// user; the overload also passes a hash value.
        /// </summary>
        private DataRowLocker CreateDataRowLocker()
        {
            return new DataRowLocker(User.Current, "FertigungsauftragsPosition", "PositionID", ID);
        }
        
        private DataRowLocker CreateDataRowLocker(ulong Hash)
        {
            return new DataRowLocker(User.Current, "FertigungsauftragsPosition", "PositionID", ID, Hash);
        }

        /// <summary>Entfernen aus dem Auftrag</summary>
        public void Delete()
        {
            // Only marks the position; nothing is removed from the database here.
            Deleted = true;
        }

        /// <summary>
        /// Löschen vom FA.
        /// </summary>
        public void DeleteFromDB()
        {
            // All steps run in one transaction; any exception rolls it back and is rethrown as
            // ApplicationException carrying the original message.
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                DeletePositionFromDB();
                this.TechPosition?.Delete(true);
                // Also drops the position from its parent's in-memory list of sub-positions.
                this.OberPosition?.UnterPositionen.Remove(this);
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Löschen der Auftragsposition:\n{0}", ex.Message));
            }
        }

        /// <summary>Löscht die Position aus der Datenbank.</summary>
        private void DeletePositionFromDB()
        {
            // Only technology positions are removed here; for every other type this method changes
            // nothing.
            if (this.Typ == FapTyp.Technologie)
            {
                // The main position uses the order's loaded technology and leaves its edit mode
                // when the delete call returns a non-empty result; other technology positions load
                // their technology by KomponentenID.
                if (feAuftrag.HauptPosition == this)
                {
                    if (feAuftrag.Technologie.DeleteFromFertigungsauftrag().Length > 0)
                        feAuftrag.Technologie.LeaveEditmode();
                }
                else
                {
                    new Technologie(KomponentenID).DeleteFromFertigungsauftrag();
                }
                dbConn.DeleteRow("Fertigungsauftragsposition", "PositionID=" + this.ID.ToString());
            }
        }

        /// <summary>
        /// Übernimmt den Standard-Lagerplatz des Artikels bzw. das Standardlager, falls noch kein Lagerplatz gesetzt ist.
        /// </summary>
        public void DefaultLagerbereichÜbernehmen()
        {
            // Keeps an already set storage place; otherwise the article's default store wins over
            // the global standard store.
            if (WaWiArtikel == null)
                return;

            if (lagerPlatz != null)
                return;

            if (WaWiArtikel.DefaultLager != null)
                lagerPlatz = WaWiArtikel.DefaultLager;
            else
                lagerPlatz = LagerEinrichtung.GetEinrichtung().Standardlager;
        }

        /// <summary>Entfernen aus einem neu erstellten nicht gespeicherten Auftrag</summary>
        public void Discard()
        {
            Delete();
        }

        private void DispositionSicherstellen()
        {
            // Looks up this position's technology assignments once and matches every position of
            // the order against them.
            TechPosMaterialCollection tpmc = TechPosition.MaterialCollection;
            TechPosBaugruppenCollection tpBc = TechPosition.BaugruppenCollection;

            foreach (var pos in Auftrag.GetAllePositionen())
            {
                // Positions without a target quantity need no removal suggestion.
                if ((pos.SollGesamtmenge is null || pos.SollGesamtmenge.Wert == 0)) continue;
                MatZuordnungBase mzuo = null;

                if (pos.Typ == FapTyp.Material && tpmc.Count > 0)
                {
                    foreach (MaterialPosition posdaMatPos in tpmc)
                    {
                        // A saved material position matches by assignment ID; an unsaved one (ID
                        // 0) matches by technology position and article variant.
                        if (pos.TechPosMatZuordnungID == posdaMatPos.MatZuOrdnungID || //= gespeicherte TechPosition
                            (pos.TechPosMatZuordnungID == 0 && pos.TechPosID == posdaMatPos.TechPosID &&
                             pos.WaWiArtikel.ID == posdaMatPos.VariantenID))
                        {
                            mzuo = posdaMatPos;
                            break;
                        }
                    }
                }
                else if (pos.Typ == FapTyp.Technologie && tpBc.Count > 0)
                {
                    foreach (BaugruppenPosition posdaBaugPos in tpBc)
                    {
                        // Assembly positions match by variant ID alone, and the first match wins.
                        if (posdaBaugPos.VariantenID == pos.WaWiArtikel.VariantenID)
                        {
                            mzuo = posdaBaugPos;
                            break;
                        }
                    }
                }
                if (mzuo != null)
                {
                    object o = dbConn.getScalar(
                        "SELECT COUNT(FapID) FROM entnahmevorschlag WHERE MatposID=" + mzuo.MatZuOrdnungID, null);
                    // A suggestion is generated only when the count is zero; a null result
                    // generates nothing.
                    if (o != null && Convert.ToInt32(o) == 0) // Disposition noch nicht vorhanden
                        Auftrag.DispositionManager.EntnahmevorschlagGenerieren(pos, true, false);
                }
            }
        }

        /// <summary>
        /// Einlagern der produzierten Menge des angegebenen Artikels des Fertigungsauftrages.
        /// </summary>
        /// <param name="Menge">Die einzulagernde Menge.</param>
        /// <param name="LagerPlatz">Der Lagerplatz, auf den die Menge befördert werden soll.</param>
        public void Einlagern(WertEinheit Menge, LagerPlatz LagerPlatz)
        {
            // Passes 0 as GebindeID.
            Einlagern(Menge, 0, LagerPlatz);
        }


        /// <summary>
        /// Einlagerung
        /// </summary>
        /// <param name="Menge">The menge.</param>
        /// <param name="GebindeID">The gebindemerkmal identifier.</param>
        /// <param name="LagerPlatz">The lager platz.</param>
        public void Einlagern(WertEinheit Menge, int GebindeID, LagerPlatz LagerPlatz)
        {
            // The main position stores the finished product (GebindeID and LagerPlatz are not
            // passed on); every other position returns material to the given place.
            if (ID == Auftrag.HauptPosition.ID)
                this.ProduktEinlagern(Menge, "", "", "", "", true, null);
            else
                this.Materialrückgabe(Menge, GebindeID, LagerPlatz);
        }

        #endregion
    }
}
