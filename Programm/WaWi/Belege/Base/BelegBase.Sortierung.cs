using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Misc;

namespace WaWi.Belege.Base
{
    public abstract partial class BelegBase : BelegExt, IBeleg, ILagerbewegung
    {
        #region NeuBerechnen und Abhängige Dinge
        private void Load_Belegpositionen_Intern()
        {
            // Both collections are created together, because the constructor hands out
            // artikelPositionen as an out parameter. If either one is missing, both are rebuilt.
            if ((positionen == null) | (artikelPositionen == null))
            {
                positionen = new PositionsCollection(this, out artikelPositionen);
                positionen.GetEnumerator();   // muss auchmal einen treffen...
            }

            // Rows are appended and never cleared here, so calling this on collections that are
            // already filled adds duplicates. The sort runs only after all four queries have been
            // read.
            using (DataReaderEx tmpReader = dbConn.getResultReaderEx("SELECT bap.*,bapv.BestellungID AS VgBelegID,o.aOrt FROM bestellungartikelpositionen bap "
                + "LEFT JOIN bestellungartikelpositionen bapv ON bap.VorgaengerArtikelPositionenID=bapv.BestellungArtikelPositionenID "
                + "LEFT JOIN ort o ON o.OrtID=bap.OrtID"
                + string.Format(" WHERE bap.BestellungID={0}", belegID)))
            {
                while (tmpReader.Read())
                    artikelPositionen.Add(new BasisArtikelPosition(this, tmpReader));
            }

            using (DataReaderEx tmpReader = dbConn.getResultReaderEx(string.Format("SELECT * FROM bestellungtextpositionen WHERE BestellungID={0}", belegID)))
            {
                while (tmpReader.Read())
                    positionen.Add(new BestellungTextPosition(this, tmpReader));
            }

            using (DataReaderEx tmpReader = dbConn.getResultReaderEx("SELECT eap.*,bap.BestellungID,bap.fpMenge AS fpPosMengeImHB,eapv.BelegID AS VgBelegID FROM einkaufartikelpositionen eap JOIN bestellungartikelpositionen bap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID "
                + "LEFT JOIN einkaufartikelpositionen eapv ON eap.VorgaengerPositionID=eapv.EinkaufArtikelPositionenID"
                + string.Format(" WHERE eap.BelegID={0}", belegID)))
            {
                while (tmpReader.Read())
                    artikelPositionen.Add(new FolgeArtikelPosition(this, tmpReader));
            }

            // Follow-up text rows without their own aText are loaded with the text of the linked
            // order text position; rows with their own aText keep it.
            using (DataReaderEx tmpReader = dbConn.getResultReaderEx("SELECT et.*,bt.aText AS aBestellungPosText FROM einkauftextpositionen et LEFT JOIN bestellungtextpositionen bt ON bt.BestellungTextPositionenID=et.BestellungTextPositionenID"
                + string.Format(" AND et.aText IS NULL WHERE et.BelegID={0}", belegID)))
            {
                while (tmpReader.Read())
                    positionen.Add(new BelegTextPosition(this, tmpReader));
            }

            SortierePositionen();
        }

        public void SortierePositionen()
        {
            // There are three paths. The standard sort is used without GAEB and without manual
            // numbers. With GAEB, super positions are grouped first and then the GAEB sort runs.
            // With manual numbers, the GAEB sort is used only when every position already has an
            // alternative number.
            bool istGaebLock = IstGaebLock;
            var needAlternativSort = false;
            if (!istGaebLock && (belegDruckeinstellungen & BelegDruckeinstellungen.ManuellePositionsnummern) == 0)
                positionen.Sort(IPositionsSorter.Compare);
            else if (istGaebLock)
            {
                Super_Positionierer(); // Ist ein normaler Sort, sofern keine Superpositionen enthalten sind
                positionen.Sort(IPositionsSorter.CompareGaeb);
            }
            else
            {
                foreach (var position in positionen)
                {
                    if (position is IArtikelPosition artPos && string.IsNullOrEmpty(artPos.BelegPositionsNummerAlternativ))
                    {
                        needAlternativSort = true;
                        break;
                    }

                    if (position is ITextPosition tPos && !tPos.isDruckPrioText() && string.IsNullOrEmpty(tPos.BelegPositionsNummerAlternativ))
                    {
                        needAlternativSort = true;
                        break;
                    }
                }

                positionen.Sort(needAlternativSort ? IPositionsSorter.Compare : IPositionsSorter.CompareGaeb); // Führt schon eine Alternativsortierung beider GAEBTypen durch
            }
            // Only the manual-number path can set this flag, so the GAEB and standard paths skip
            // the reordering below.
            if (needAlternativSort)
            {
                ///Zunächst seperieren wir die Manuellen Positionsnummern nach ihrer eigen Standard ganzen Sortierung.
                ///Um Daruafhin die Texte einzusortieren, im Fall eines GAEB-Dokuments möchten wir die Textpositionen lediglich an den Hauptpositionen anhängen, 
                ///nicht die GAEB-Position selbst hör um die Zahlen verschieben! --> Dafür die HauptPositionsNr
                if (this.TypSchlüssel == (TypSchlüssel)2 || this.TypSchlüssel == (TypSchlüssel)3)
                {
                    // For type keys 2 and 3, article positions are ordered by a natural sort on
                    // BelegPosition. Digit runs compare as numbers and everything else ordinally,
                    // so "2.10" sorts after "2.9", and a shorter common prefix sorts first.
                    var sortedAPosList = positionen.ToCloneArray().Where(p => p is IArtikelPosition).OrderBy(p => p.BelegPosition.ToString(), Comparer<string>.Create((x, y) =>
                    {
                        // A null on either side counts as equal, so that pair keeps no defined
                        // order.
                        if (x == null || y == null)
                            return 0;

                        // Split at numeric boundaries using regex
                        var xParts = Regex.Split(x, @"(\d+)");
                        var yParts = Regex.Split(y, @"(\d+)");
                        for (int i = 0; i < Math.Min(xParts.Length, yParts.Length); i++)
                        {
                            if (int.TryParse(xParts[i], out int xNum) && int.TryParse(yParts[i], out int yNum))
                            {
                                var intCompare = xNum.CompareTo(yNum);
                                if (intCompare != 0)
                                    return intCompare;
                                continue; // both parts are numeric and equal
                            }

                            int strCompare = string.Compare(xParts[i], yParts[i], StringComparison.Ordinal);
                            if (strCompare != 0)
                                return strCompare;
                        }

                        // All shared parts are equal, so the string with fewer parts sorts first.
                        // For example, "3" comes before "3.1".
                        return xParts.Length.CompareTo(yParts.Length);
                    })).ToList();

                    var tposLs = positionen.ToCloneArray().OfType<ITextPosition>().Where(t => !t.isDruckPrioText());
                    foreach (var tpos in tposLs)
                    {
                        int insertIndex = -1;
                        // A text with no main position number is attached in front of the next
                        // article position that follows it in the current order. If no such
                        // position exists, the text goes to the end of the list.
                        if(String.IsNullOrEmpty(tpos.GaebHauptPosNr)) // Wenn noch nicht sortiert wurde: FallbackLösung
                        {
                            IArtikelPosition? nextApos = positionen.ToCloneArray()
                                .SkipWhile(p => p != tpos) // Altbeleg: Aktuellers Position
                                .SkipWhile(p => p is ITextPosition) // Suche nach einer richtigen Position, solange nur Text da ist
                                .OfType<IArtikelPosition>() // Erste, die wirklich keine Textposition ist
                                .FirstOrDefault(a => true);   // Markiere sie als nextApos, falls gefunden
                            if(nextApos != null)
                                insertIndex = sortedAPosList.FindIndex(p => p is IArtikelPosition apos && apos.ID == nextApos.ID); // wenn nichts gefunden, setzte die Positionierung ans ende bes zum nächsten findbaren
                        }
                        else // Wenn bereits sortiert wurde: Anhand von Texten getroffene entsprechung wird bevorzugt (alle Posse Matchen dann sowieso richtig)
                        {
                            // A text that has a main position number is inserted in front of the
                            // article position whose displayed number matches it.
                            insertIndex = sortedAPosList.FindIndex(p => p is IArtikelPosition apos && apos.BelegPositionsNummerAngezeigt == tpos.GaebHauptPosNr);
                        }

                        if (insertIndex >= 0)
                        {
                            sortedAPosList.Insert(insertIndex, tpos);
                        }
                        else
                        { // per default am ende der Liste reihen
                            sortedAPosList.Add(tpos);
                        }
                    }

                    // SupportPostion als erste element einsortieren
                    ITextPosition? suppPos = positionen.ToCloneArray().OfType<ITextPosition>().FirstOrDefault(t => t.FormatPositionsTyp == FormatPositionsTyp.Vorabinformation);
                    if (suppPos != null)
                    {
                        sortedAPosList.Insert(0, suppPos);
                    }

                    // FazitPosition als letztes Element einsortieren
                    ITextPosition? schlussBPos = positionen.ToCloneArray().OfType<ITextPosition>().FirstOrDefault(t => t.FormatPositionsTyp == FormatPositionsTyp.Schlussbemerkung); 
                    if (schlussBPos != null)
                    {
                        sortedAPosList.Add(schlussBPos);
                    }

                    // The positions are rebuilt from sortedAPosList. Print-priority texts other
                    // than these two entries are dropped from this rebuild.
                    positionen.Clear();
                    positionen.AddRange(sortedAPosList);

                    foreach (var apos in positionen.ToCloneArray().OfType<IArtikelPosition>().Where(p => !String.IsNullOrEmpty(p.GaebHauptPosNr)))
                    {
                        // es werden GAEB Positionen anhand ihres HAuptelements (bzw. ganzzahlige HauptPos-Nr) neu Einsortiert
                        var apos_index = positionen.ToCloneArray().ToList().FindIndex(p => p is IArtikelPosition pos && pos.BelegPositionsNummer == apos.GaebHauptPosNr);
                        // The position is placed directly behind its main position, or at index 1
                        // when the main position is first or missing (index -1 or 0 both lead to
                        // MoveTo index 1).
                        if (apos_index > 0) 
                            apos_index--;
                        positionen.MoveTo(apos, apos_index + 1);
                    }
                }

                // Mische die TextPositionen mit den ArtikelPositionen
                try
                {
                    foreach (var tpos in positionen.ToCloneArray().OfType<ITextPosition>().Where(tpos => !String.IsNullOrEmpty(tpos.GaebHauptPosNr)))
                    {
                        var tAlt_MHPos = positionen.ToCloneArray().FirstOrDefault(p => p.BelegPositionsNummerAlternativ == tpos.GaebHauptPosNr);
                        if (tAlt_MHPos != null)
                        {
                            positionen.Remove(tpos);

                            var tmp_Mpos = positionen.IndexOf(tAlt_MHPos);
                            if (tmp_Mpos >= 0)
                                positionen.Insert(tmp_Mpos < 0 ? 0 : tmp_Mpos, tpos);
                        }
                    }
                }
                catch
                {
                }
            }

            // This always runs last, so Vorabinformation ends up first and Schlussbemerkung last,
            // whichever sort path was taken.
            DruckPrioTexteNeuNummerieren();
        }

        private void DruckPrioTexteNeuNummerieren()
        {
            // Support (oben), Schlussbemerkung (nach unten)
            if (positionen.ToCloneArray().Any(t => t is ITextPosition match && match.FormatPositionsTyp == FormatPositionsTyp.Vorabinformation))
            {
                var suppPos = this.Positionen.ToCloneArray().FirstOrDefault(p => p is ITextPosition match && match.FormatPositionsTyp == FormatPositionsTyp.Vorabinformation) as ITextPosition;
                if (suppPos != null)
                {
                    this.Positionen.MoveTo(suppPos, 0);
                }
            }
            if (positionen.ToCloneArray().Any(t => t is ITextPosition match && match.FormatPositionsTyp == FormatPositionsTyp.Schlussbemerkung))
            {
                var schlussPos = this.Positionen.ToCloneArray().FirstOrDefault(p => p is ITextPosition match && match.FormatPositionsTyp == FormatPositionsTyp.Schlussbemerkung) as ITextPosition;
                if (schlussPos != null)
                {
                    this.Positionen.MoveTo(schlussPos, this.Positionen.Count - 1);
                }
            }
        }

        /// <summary>
        /// Sortiert Superpositionen als ganze, sodass auch bei GAEB immer alle zu gewünschten positionen angezeigt werden
        /// </summary>
        internal void Super_Positionierer()
        {
            if (IstGaebLock)
            {
                // gehe alle Positionen durch und suche alle, die über hinaus geliefert sind --> sind dann superpositionen
                var hatWeitereLieferungen = false;
                // Super positions are built only when at least one follow-up article position
                // exists. Otherwise the method returns without sorting.
                foreach (var pos in positionen)
                    if (pos is FolgeArtikelPosition)
                    {
                        hatWeitereLieferungen = true;
                        break;
                    }

                if (!hatWeitereLieferungen)
                    return; // Abbruch

                // mache einen zweiten Durchlauf, sortiere alle bereits zu SuperPostionen zugeordneten Artikel raus
                // mache noch einen Durchlauf, bei dem alle verbliebenen Artikel in Gruppen eingeordnet werden
                var aktuelleSPos = new ZDictionary<int, SuperPosition>(); // Key = BestellungsPositionsID

                var aposarr = positionen.GetArtikelPositionCollection().ToCloneArray();

                // Existing super positions are indexed by order position ID and taken out of the
                // working array. This keeps them from being grouped again in the next pass.
                for (var i = aposarr.Length - 1; i >= 0; i--)
                {
                    if (aposarr[i] is not SuperPosition spos) continue;
                    aktuelleSPos.Add(spos.BestellungsPositionID, spos);
                    aposarr[i] = null; // setze sie auf null, nachdem sie eingeordnet wurden
                }

                // mache jetzt schließlich noch 1 keinen Durchlauf, bei dem die sonst noch vorhandenen Artikel analysiert werden, und ggf. als neue Superposition eingetragen werden
                var otherSuperposAry = new Dictionary<int, List<FolgeArtikelPosition>>(); // Key = BestellungsPositionsID
                for (var i = aposarr.Length - 1; i >= 0; i--)
                {
                    var apos = aposarr[i];
                    if (apos == null) continue;
                    // A position that belongs to an existing super position is added to it and
                    // removed from the flat list.
                    if (aktuelleSPos.TryGetValue(apos.BestellungsPositionID, out var superp))
                    {
                        superp.Add(apos as FolgeArtikelPosition);
                        positionen.Remove(apos);
                        aposarr[i] = null;
                    }
                    else
                    {
                        apos.SuperPosTag = SuperPosTagEnum.Standard;
                        if (!otherSuperposAry.TryGetValue(apos.BestellungsPositionID, out var list))
                        {
                            list = new List<FolgeArtikelPosition>();
                            otherSuperposAry.Add(apos.BestellungsPositionID, list);
                        }

                        list.Add(apos as FolgeArtikelPosition);
                    }
                }

                foreach (var key in otherSuperposAry.Keys)
                {
                    var list = otherSuperposAry[key];
                    // A single delivery of an order position stays a normal position. Only two or
                    // more are grouped.
                    if (list.Count <= 1) continue;
                    if (aktuelleSPos.TryGetValue(list[0].BestellungsPositionID, out var superp))
                    {
                        superp.Add(list);
                    }
                    else
                    {
                        // Versuche zunächst eine ggf. vorhandene Superposition zu finden....
                        superp = list[0].GehörtZuSuperPosition;

                        // ....falls keine da ist, dann erstelle eine neue
                        if (null == superp)
                        {
                            superp = new SuperPosition(list);
                        }
                        else
                        {
                            // ....falls doch da ist, stelle den Tag zurück, damit später mit .Add die Id korrekt ist
                            foreach (var spospart in list) 
                                spospart.SuperPosTag = SuperPosTagEnum.PartOfSuperPos;
                        }

                        // A super position found through GehörtZuSuperPosition is registered here.
                        // The tags were set to PartOfSuperPos before this, so the later Add
                        // assigns the ID correctly.
                        aktuelleSPos.Add(superp.BestellungsPositionID, superp);
                    }

                    positionen.Add(superp);
                    foreach (var spospart in list) 
                        positionen.Remove(spospart);
                }

                if (aktuelleSPos.Count > 0)
                {
                    var spari = aktuelleSPos.GetKeys();
                    for (var i = spari.Length - 1; i >= 0; i--)
                    {
                        var superp = aktuelleSPos[spari[i]];
                        // Empty super positions are removed. A super position with a single part
                        // is replaced by that part, so only real groups of two or more remain.
                        switch (superp.Count)
                        {
                            case 0:
                                positionen.Remove(superp);
                                break;
                            case 1:
                            {
                                positionen.Add(superp.GetPositionsCollection()[0]);
                                positionen.Remove(superp);
                                break;
                            }
                        }
                    }
                }

                positionen.Sort(IPositionsSorter.CompareGaeb);
            }
        }

        public void PositionenSortieren_GAEB()
        {
            positionen.Sort(IPositionsSorter.CompareGaeb);
        }

        // IBeleg Member / Overrides

        /// <summary>
        /// Setzt einen Hauptbeleg auf gesperrt. Wird für Warnung verwendet.
        /// </summary>
        /// <returns>Gibt true zurück, wenn der Beleg gesperrt wurde und false wenn der Beleg bereits gesperrt ist.</returns>
        public bool MarkiereHauptbelegAlsGesperrt(int HauptbelegID)
        {
            // The method returns false for IDs that are not in HauptBelege and for parent
            // documents that are already locked, so each one is locked at most once.
            if (!HauptBelege.ContainsKey(HauptbelegID) || gesperrteHauptBelege.ContainsKey(HauptbelegID))
                return false;

            // der belegController von diesem Beleg + erneutes Laden, da durch das ->SAME Mechanismus sonst ggf. auch die geladenen Positionen vom Setzen des Editiermodus betroffen wären / verschachtelt gesperrt würden!
            // nochmaliges Laden ist auch unabhängig des Controllers notwendig, da ggf. eine falsche Referenz (null bspw.) gehalten wird.
            var hbeleg = belegController.Lade_Beleg(HauptbelegID, false);
            if (hbeleg.Editiermodus)
                hbeleg.QueryEditmode(false);
            AddGesperrtenBeleg(hbeleg.ID);

            return true;
        }

        public decimal MaxÜberführungsmenge(IArtikelPosition Pos)
        {
            return MaxÜberführungsmenge(belegTyp, Pos, false, false, TypSchlüssel);
        }

        public void NeuBerechnen()
        {
            // This forces a recalculation even when the stats are not marked as stale.
            needStatsUpdate = true;
            UpdateStats();
        }

        /// <summary>
        /// Berechnet das früheste Fälligkeitsdatum aller Artikelpositionen.
        /// Sollte es kein FD geben so wird das bisherige bzw. das heutige Datum gesetzt.
        /// Wird entsprechend der Logik bestätigte Fälligkeitsdatum berechnet
        /// </summary>
        /// <returns>Gibt true zurück wenn das Datum geändert wurde, false wenn unverändert</returns>
        public bool NeueLieferfristBerechnen()
        {
            return NeueLieferfristBerechnen(false);
        }

        public bool NeueLieferfristBerechnen(bool Override)
        {
            // History is disabled while the dates are reset to null and rebuilt, and enabled again
            // at the end. The return value compares against the values saved before the reset.
            History.Enabled = false;
            var tmpFD = FälligkeitsDatum;       // alte Werte merken
            var tmpBestätigt = fälligkeitsDatumBestätigt;
            if (BelegTypen.IstHauptbeleg(belegTyp) | Override)
            {
                if (ArtikelPositionen.Count > 0 && !IstKassenbeleg)
                {
                    FälligkeitsDatum = null;
                    FälligkeitsDatumBestätigt = null;

                    foreach (var pos in ArtikelPositionen)
                    {
                        if (BelegTyp == BelegTyp.Angebot || BelegTyp == BelegTyp.Anfrage)
                        {
                            if (pos.FälligkeitsDatum2 != null && pos.PositionsTyp != PositionsTyp.Text && pos.PositionsTyp != PositionsTyp.Positionsfrei)
                            {
                                FälligkeitsDatumBestätigt = pos.FälligkeitsDatum2;
                                break;
                            }

                            continue;
                        }

                        if (pos.PositionsTyp == PositionsTyp.Positionsfrei || pos.PositionsTyp == PositionsTyp.Text) continue;
                        // Without Override, positions already fully called off are skipped, so the
                        // earliest dates come only from open positions. For example, Menge 10 with
                        // 10 called off does not count.
                        if (!Override && (pos.BestellungsPosition.AbgerufeneMenge >= pos.BestellungsPosition.Menge)) continue;

                        if (FälligkeitsDatum == null || (pos.FälligkeitsDatum != null && pos.FälligkeitsDatum.Datum < FälligkeitsDatum.Datum))
                            FälligkeitsDatum = pos.FälligkeitsDatum;
                        if ((FälligkeitsDatumBestätigt == null && pos.FälligkeitsDatumBestätigt != null) || (pos.FälligkeitsDatumBestätigt != null && pos.FälligkeitsDatumBestätigt.Datum < FälligkeitsDatumBestätigt.Datum))
                            FälligkeitsDatumBestätigt = pos.FälligkeitsDatumBestätigt;
                    }
                }
            }

            // If no position gives a due date, the previous date is kept. Only when there was none
            // before is the database's current date used.
            if (FälligkeitsDatum == null)
                FälligkeitsDatum = tmpFD ?? new ZephirDate(dbConn.GetDate());

            // Korrektur FälligkeitsDatumBestätigt Abgrenzung Fall bereits abrufe
            // Keine bestätigten Termine gefunden, reset Suche falls Liefertermin FD nicht bereits bestätigt war
            if (FälligkeitsDatumBestätigt == null && tmpBestätigt != null)
            {
                var ges = ArtikelPositionen.Count;
                var ct = -1;
                if ((BelegTypen.IstHauptbeleg(belegTyp) | Override) && ges > 0 && !IstKassenbeleg)
                {
                    ct = 0;
                    foreach (var pos in ArtikelPositionen)
                    {
                        var RestMenge = default(decimal);
                        if (pos.FälligkeitsDatumBestätigt == null)
                        {
                            ct += 1;
                        }
                        else
                        {
                            if (IsAbschlagsrechnung(this))
                            {
                                var restProzent = pos.Menge;
                                var abschlagsmenge = Math.Max(pos.Abschlagsmenge, pos.InRechnung);
                                if (restProzent != 0)
                                {
                                    // This converts the invoiced quantity into a percentage of the
                                    // quantity in the main document. For example, 30 of 120 gives
                                    // 25, so restProzent is 75. Only RestMenge is read afterwards.
                                    restProzent = FMath.Round(100.0m * abschlagsmenge / pos.PosMengeImHB);
                                }
                                restProzent = 100 - restProzent;
                                RestMenge = pos.Menge - abschlagsmenge;
                            }
                            else
                            {
                                RestMenge = pos.Menge - pos.AbgerufeneMenge;
                            }
                            if (RestMenge <= decimal.Zero)
                            {
                                ct += 1;
                            }
                        }
                    }
                }

                // Both sides are plain bools, so & is a logical AND without short-circuit. The
                // result is null only when at least one position was counted and every position
                // was counted.
                FälligkeitsDatumBestätigt = (ct > 0) & ct == ges ? null : tmpBestätigt;
            }

            if (ArtikelPositionen.Count > 0 && fälligkeitsDatumBestätigt == null)
            {
                ZephirDate gr_lf = null;
                foreach (var pos in ArtikelPositionen)
                {
                    if (((gr_lf == null & pos.FälligkeitsDatumBestätigt != null) | gr_lf > pos.FälligkeitsDatumBestätigt) && (pos.PositionsTyp != PositionsTyp.Positionsfrei | pos.PositionsTyp == PositionsTyp.Text))
                        gr_lf = pos.FälligkeitsDatumBestätigt;
                }

                FälligkeitsDatumBestätigt = gr_lf;
            }

            History.Enabled = true;
            return (tmpFD != FälligkeitsDatum || (FälligkeitsDatumBestätigt != tmpBestätigt));
        }

        public void Only4Import(string L1, string L2, string L3)
        {
            lieferantenBez = L1;
            lieferantenBez2 = L2;
            lieferantenBez3 = L3;
        }

        public bool ProformarechnungFinden(out bool IstBezahlt, out decimal GezahlterBetrag, out List<ProformaRechnungen> ProformaRechnung)
        {
            var ret = Finde_Proformarechnungen(this, out IstBezahlt, out GezahlterBetrag, out var tmpProformaRechnung);
            ProformaRechnung = tmpProformaRechnung!;
            return ret;
        }
        #endregion
    }
}
