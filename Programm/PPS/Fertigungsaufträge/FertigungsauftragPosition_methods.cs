/*
 * Loads, saves and reshapes a production order position and its tree of sub-positions. It writes
 * quantity, time, cost and stock fields to the FertigungsauftragsPosition row with the matching
 * PositionID, renumbers a subtree and reports scrap to the order. It also computes material
 * demand, books time and moves sub-positions between the visible and hidden lists. The static
 * GetPositionen builds the tree: it loads the order's positions into a dictionary keyed by ID,
 * attaches history and stock-movement records, and then links each position to its parent.
 * Recursive methods walk down through UnterPositionen, while SaveMengen climbs up through
 * OberPosition.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PPS.Fertigungsaufträge.Enum;
using PPS.Fertigungsaufträge.Lagerverwaltung;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using PPS.PPSUtils;
using PPS.Ressourcen.Maschinen;
using PPS.Ressourcen.Mitarbeiter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace PPS.Fertigungsaufträge
{
    public partial class FertigungsauftragPosition : ILockableDatensatz, IFertigungsauftragPosition, IFertigungsauftragPositionLight, IFertigungsauftragPositionWCL
    {
        /// <summary>
        /// Each WertEinheit fills two columns, its value and its current unit (the matching ...WE
        /// column), so a quantity is stored together with the unit it was entered in.
        /// </summary>
        public void SaveMengen()
        {
            Parameter[] param = 
            {
                new Parameter("eStatus", Status.ID),
                new Parameter("fpIstMenge", IstMenge.Wert),
                new Parameter("fpIstMengeWE", IstMenge.AktEinheit),
                new Parameter("fpNacharbeit", Nacharbeit.Wert),
                new Parameter("fpNacharbeitWE", Nacharbeit.AktEinheit),
                new Parameter("fpAusschuss", IstAusschuss.Wert),
                new Parameter("fpAusschussWE", IstAusschuss.AktEinheit),
                new Parameter("AusschussgrundID", DbConnection.NullsafeInt(AusschussgrundID)),
                new Parameter("fpMehrarbeit", IstMehrmenge.Wert),
                new Parameter("fpMehrarbeitWE", IstMehrmenge.AktEinheit),
                new Parameter("fpIstZeit", IstzeitTWP.Wert),
                new Parameter("fpIstZeitWE", IstzeitTWP.AktEinheit),
                new Parameter("fpIstzeitMaschine", IstzeitTMP.Wert),
                new Parameter("fpIstzeitMaschineWE", IstzeitTMP.AktEinheit),
                new Parameter("fpRuestzeitIst", IstzeitTS.Wert),
                new Parameter("fpRuestzeitIstWE", IstzeitTS.AktEinheit),
                new Parameter("fpIstKosten", IstKosten),
                new Parameter("aPositionsNummer", aPositionsNummer),
                new Parameter("fpFortschritt",FortschrittAnarbeitung)
            };

            // On failure the original exception is replaced by an ApplicationException holding
            // only the translated text with PositionsNummer. The finally block runs even then, so
            // a non-main Arbeitsgang position still saves its parent, and that parent's own
            // SaveMengen keeps climbing until it reaches a main position or a different type.
            try
            {
                // The WHERE clause is built by concatenating this position's integer ID.
                dbConn.UpdateValues("FertigungsauftragsPosition", "PositionID=" + ID.ToString(), param);
            }
            catch (Exception)
            {
                string exMessage = Sprachtools.Translate("Fehler beim Sichern der Mengen der FertigungsauftragsPosition: '{0}'.", PositionsNummer);
                throw new ApplicationException(exMessage);
            }
            finally
            {
                //Das klappt nur einfach, weil Ausschuss fest einem Arbeitsgang zugeordnet ist. Anders ist hier eine Verfolgung unmöglich
                if (!IstHauptPosition && Typ == FapTyp.Arbeitsgang)
                    OberPosition.SaveMengen();
            }
        }

        public void SetModified()
        {
            this.Modified = true;
        }

        /// <summary>
        /// The order is required: the helper uses the still unchanged aPositionsNummer as the
        /// prefix to strip, so the field may only be assigned afterwards. For example, old "20" and
        /// new "30" turn a child "20.10" into "30.10". The helper already sets this position to
        /// PosNr, because its whole old number is the prefix. Save then runs with the order's ID.
        /// </summary>
        public void SetPositionsNummerRecursiveAndSave(string PosNr)
        {
            setPositionsNummerRecursiveAndSave(aPositionsNummer, PosNr);
            aPositionsNummer = PosNr;
            PositionsNummerFürGelöschtePosition();
            this.Save(feAuftrag.ID, false);
        }

        /// <summary>
        /// Replaces the first AlterPrefix.Length characters with NeuerPrefix without checking that
        /// they match, so every visited number must be at least as long as the old prefix. Each
        /// visited position is marked Modified. Only UnterPositionen are walked, so positions in
        /// VerdeckteUnterPositionen keep their old numbers.
        /// </summary>
        private void setPositionsNummerRecursiveAndSave(string AlterPrefix, string NeuerPrefix)
        {
            this.Modified = true;
            aPositionsNummer = NeuerPrefix + aPositionsNummer.Substring(AlterPrefix.Length);
            foreach (FertigungsauftragPosition unterpos in UnterPositionen)
            {
                unterpos.setPositionsNummerRecursiveAndSave(AlterPrefix, NeuerPrefix);
            }
        }

        /// <summary>
        /// Writes actual costs, actual quantity, stored and withdrawn quantities with their units.
        /// Unlike SaveMengen, it does not touch the parent, and its error text includes the
        /// original exception message.
        /// </summary>
        public void SichereLagerstand()
        {
            Parameter[] param =
            {
                new Parameter("fpIstkosten", IstKosten),
                new Parameter("fpIstmenge", this.IstMenge.Wert),
                new Parameter("fpIstmengeWE", this.IstMenge.AktEinheit),
                new Parameter("fpEingelagert", this.Eingelagert.Wert),
                new Parameter("fpEingelagertWE", this.Eingelagert.AktEinheit),
                new Parameter("fpEntnahme", this.Entnahme.Wert),
                new Parameter("fpEntnahmeWE", this.Entnahme.AktEinheit)
            };
            
            try
            {
                dbConn.UpdateValues("fertigungsauftragsposition", "PositionID=" + ID.ToString(), param);
            }
            catch (Exception exc)
            {
                string exMessage = Sprachtools.Translate("Fehler beim Sichern des Lagerbestandes:\n{0}", exc.Message);

                throw new ApplicationException(exMessage);
            }
        }

        /// <summary>
        ///Berechnungsbeispiel:
        ///Auftrag
        ///Sollgesamtmenge:100
        ///-Position
        ///10
        ///-Position
        ///20  10Stk.
        ///-Position
        ///30  50Stk.
        ///-Position
        ///40  20Stk.
        ///
        ///Durch den Ausschußfeld wird im FertigungsauftragsTab das Feld Ausschuss
        ///aktualisiert und dazu noch der Anteil am Auftrag eingetragen. 
        ///Bsp. GemeldeterPosAusschuss= 10
        ///Ergebnis:
        ///Feld Ausschuss=10
        ///Feld Anteil=40/100 =40%
        ///So wird sichergesellt dass letztendlich im Hinblick auf den Auftrag nie
        ///eine negative Istmenge rauskommen kann. Ob für den Ausschuss ein Inventur-Entnahmebeleg geschrieben wird
        ///ist die Entscheidung des Lageristen (Wenn die Schrottteile nur zur Ausbesserung dienen, hat man
        ///das eben berücksichtigt...). Ausschuss wird jedoch in jedem Fall den FE-Kosten berücksichtigt.
        ///
        /// </summary>
        private void SpeichereFertigungsauftragAusschuss(WertEinheit GemeldeterPosAusschuss)
        {
            // Anteil holds this position's target quantity. A target of 0 is replaced by 1 so that
            // the division below cannot be by zero.
            WertEinheit Anteil = new WertEinheit(0, this.SollGesamtmenge.AktEinheit);
            List<FertigungsauftragPosition> alleUnterpositionen = feAuftrag.HauptPosition.UnterPositionen;
            alleUnterpositionen.Sort(new FertigungsauftragPositionComparer());//Letzte Arbeitsgangposition hat die gleiche
                                                                              //Sollmenge wie der Auftrag
            FertigungsauftragPosition LetzterArbeitsgangPos = alleUnterpositionen[alleUnterpositionen.Count - 1];
            Anteil.Wert = this.SollGesamtmenge.Wert==0?1:this.SollGesamtmenge.Wert;
            // The order's scrap starts at zero in the last operation's unit when it is still
            // unset, so AusschussMelden has a value and unit to add into.
            if (feAuftrag.Ausschuss == null)
            {
                feAuftrag.Ausschuss = new WertEinheit(0, EinheitenTabelle.GetEinheitByID(LetzterArbeitsgangPos.SollGesamtmenge.AktEinheit.ID));
            }
            // Scales the reported scrap to the order level. For example, a last operation target
            // of 100, a target of 50 here and 10 reported give 100 / 50 * 10 = 20. The order is
            // saved straight away.
            feAuftrag.AusschussMelden(LetzterArbeitsgangPos.SollGesamtmenge.Wert / Anteil.Wert * GemeldeterPosAusschuss);
            feAuftrag.Save();
        }

        /// <summary>
        /// Berechnet die Soll- oder die Istmenge eines Materials einer FAP.
        /// </summary>
        /// <param name="MatPos"></param>
        /// <param name="ZuProduzierendeMenge"></param>
        /// <param name="SollIst"></param>
        /// <param name="MitVorhandenenBDEDaten"></param>
        /// <param name="BereitsEntnommenBerücksichtigen"></param>
        /// <returns>Gesamt-Material-Menge</returns>
        public WertEinheit SollIstAbgleichMaterialMenge(MatZuordnungBase MatPos, WertEinheit ZuProduzierendeMenge, bool SollIst, bool MitVorhandenenBDEDaten, bool BereitsEntnommenBerücksichtigen)
        {
            // Only Material and Technologie positions may be balanced; any other type throws with
            // number, name and type in the message.
            if ((Typ != FapTyp.Material && Typ != FapTyp.Technologie))
            {
                throw new ApplicationException(Sprachtools.Translate("{0} - {1}: Ungültiger Positionstyp {2} für einen Materialmengenabgleich.", this.PositionsNummer, this.Bezeichnung, this.Typ));
            }

            // Without a material assignment the demand is zero in this position's unit.
            if (MatPos == null)
            {
                return new WertEinheit(0, this.SollGesamtmenge.AktEinheit);
            }
            WertEinheit MengeGefordert = new WertEinheit(0, this.SollGesamtmenge.AktEinheit);
            WertEinheit AuftragsMenge = new WertEinheit(0, this.OberPosition.SollGesamtmenge.AktEinheit);
            // A missing quantity to produce counts as zero in the parent's unit, which matters
            // only in actual mode (SollIst false).
            if (ZuProduzierendeMenge == null)
            {
                ZuProduzierendeMenge = new WertEinheit(0, this.OberPosition.SollGesamtmenge.AktEinheit);
            }
            // In target mode the base is the parent's target quantity. With BDE data it is
            // whichever of target and actual quantity is larger. In actual mode the base is
            // ZuProduzierendeMenge.
            if (SollIst)
            {
                AuftragsMenge += MitVorhandenenBDEDaten ? ((OberPosition.SollGesamtmenge < OberPosition.IstMenge) ? OberPosition.IstMenge : OberPosition.SollGesamtmenge) : OberPosition.SollGesamtmenge;
            }
            else
            {
                AuftragsMenge += ZuProduzierendeMenge;
            }
            // With BDE data, actual mode also adds the parent's actual quantity, and both modes
            // add the parent's scrap and extra quantity. Example in target mode: target 100,
            // actual 80, scrap 5 and extra 2 give 100 + 5 + 2 = 107. In actual mode with 20 still
            // to produce, the same figures give 20 + 80 + 5 + 2 = 107.
            if (MitVorhandenenBDEDaten)
            {
                if (!SollIst)
                {
                    AuftragsMenge += OberPosition.IstMenge;
                }
                AuftragsMenge += OberPosition.IstAusschuss + OberPosition.IstMehrmenge;
            }
            // The per-piece factor comes from the parent technology position's material entry with
            // the same TechPosID. If several entries match, the last one wins; if none matches, it
            // stays 0.
            WertEinheit MaterialMengeProStueck = new WertEinheit(0, MatPos.GetMengeVar().AktEinheit);

            foreach (PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung.MaterialPosition maZuo in OberPosition.TechPosition.MaterialCollection)
            {
                if (MatPos.TechPosID == maZuo.TechPosID)
                {
                    MaterialMengeProStueck.Wert = maZuo.MaterialFaktor;
                }
            }

            // Both quantities are converted to MengeFix's unit and written back into the passed
            // MatPos, so the caller's object changes as a side effect.
            MatPos.MengeVar = MatPos.MengeVar.Convert(EinheitenTabelle.GetEinheitByID(MatPos.MengeFix.AktEinheit.ID));
            MatPos.MengeFix = MatPos.MengeFix.Convert(EinheitenTabelle.GetEinheitByID(MatPos.MengeFix.AktEinheit.ID));

            // Only the numeric value of the order quantity is passed on; its unit is dropped.
            MengeGefordert = KalkulationMatrix.BerechneMaterialMenge(AuftragsMenge.Wert, MatPos.MengeVar, MatPos.MengeFix, MaterialMengeProStueck);

            // Wenn Bereits für diese Komponente Entnommen werden soll sollen IstBuchungseinträge verglichen werden
            if (BereitsEntnommenBerücksichtigen)
            {
                // This position's actual quantity is subtracted, so the result is the demand still
                // open rather than the total.
                MengeGefordert -= this.IstMenge;
            }
            return MengeGefordert;
        }

        /// <summary>
        /// Liest für diese FAP und alle Unter-FAPs vom Typ Technologie die StammtechnologieID aus,
        /// sofern sie noch nicht gesetzt ist.
        /// </summary>
        internal void StammtechnnologieIDauslesen()
        {
            // The lookup happens at most once per position: only for Technologie positions with a
            // positive component ID whose StammtechnologieID is still 0. Hidden sub-positions are
            // not visited.
            if (this.Typ == FapTyp.Technologie && this.komponentenID > 0 && this.StammtechnologieID == 0)
            {
                this.StammtechnologieID = Technologie.StammtechnologieID_DBCached(this.komponentenID);
            }
            foreach (FertigungsauftragPosition unterFAP in this.UnterPositionen)
            {
                unterFAP.StammtechnnologieIDauslesen();
            }
        }

        internal void TechnologiePositionZuweisen(TechnologiePosition TP)
        {
            // Copies number, IDs, name and component number from the technology position and its
            // Arbeitsgang. The notes are stored as RTF.
            PositionsNummer = TP.PositionsNummer.ToString();
            TechPosID = TP.PosID;
            bezeichnung = TP.Arbeitsgang.Bezeichnung;
            komponentenNummer = TP.Arbeitsgang.Nummer;
            Bemerkungen = RichTextConverter.ConvertToRtfIfNot(TP.BeschreibungRTF);
            techPosition = TP;
            komponentenID = TP.KomponentID;
            // The external-service quantity is taken off IstMenge only when the technology
            // position allows external service and this position did not before, and the quantity
            // fields exist. Updating the flag afterwards keeps a repeated call with the same
            // position from subtracting twice.
            if (this.SollGesamtmenge != null && this.fpIstMenge != null && this.fpIstMehrmenge != null && TP.CanFremdleistung && !this.techPosCanFremdleistung)
            {
                WertEinheit FLMenge = FremdleistungsMenge;
                IstMenge -= FLMenge;
            }
            this.techPosCanFremdleistung = TP.CanFremdleistung;
        }
        /// <summary>
        /// Gibt den Namen der FAP zurück.
        /// </summary>
        /// <returns>Bezeichnung und PositionsnummerText in Klammern (wenn vorhanden)</returns>
        public override string ToString()
        {
            // A null PositionsNummerText yields an empty string even when Bezeichnung is set. An
            // empty text yields the name alone. Otherwise the text follows the name in parentheses
            // without a space.
            if (PositionsNummerText != null)
            {
                if (PositionsNummerText.Length == 0)
                    return Bezeichnung;
                else
                    return Bezeichnung + "(" + PositionsNummerText + ")";
            }

            return "";
        }

        /// <summary>
        /// Matches by ID. Only the first visible entry with that ID is removed, and UnterFap is
        /// added to the hidden list only if no hidden entry has its ID, so repeated calls create no
        /// duplicates.
        /// </summary>
        private void UnterpositionVerdecken(FertigungsauftragPosition UnterFap)
        {
            bool Exists;
            for (int i = 0; i < UnterPositionen.Count; i++)
            {
                if (UnterPositionen[i].ID == UnterFap.ID)
                {
                    UnterPositionen.RemoveAt(i);
                    break;
                }
            }
            Exists = false;
            for (int i = 0; i < VerdeckteUnterPositionen.Count; i++)
            {
                if (VerdeckteUnterPositionen[i].ID == UnterFap.ID)
                {
                    Exists = true;
                    break;
                }
            }
            if (!Exists)
            {
                VerdeckteUnterPositionen.Add(UnterFap);
            }
        }

        /// <summary>
        /// The restored position is appended at the end of UnterPositionen, not at its sorted place
        /// as in GetPositionen. An entry that is already visible is not added again.
        /// </summary>
        private void UnterpositionVerdeckenRückgängig(FertigungsauftragPosition UnterFap)
        {

            bool Exists;
            for (int i = 0; i < VerdeckteUnterPositionen.Count; i++)
            {
                if (VerdeckteUnterPositionen[i].ID == UnterFap.ID)
                {
                    VerdeckteUnterPositionen.RemoveAt(i);
                    break;
                }
            }
            Exists = false;
            for (int i = 0; i < UnterPositionen.Count; i++)
            {
                if (UnterPositionen[i].ID == UnterFap.ID)
                {
                    Exists = true;
                    break;
                }
            }
            if (!Exists)
            {
                UnterPositionen.Add(UnterFap);
            }
        }

        /// <summary>
        /// Books one time entry with a pool size of 1 as BDE input.
        /// </summary>
        public void ZeitErfassen(WertEinheit Dauer, Arbeitskraft Arbeitskraft, Maschine Maschine, bool Rüst)
        {
            ZeitErfassen(Dauer, Arbeitskraft, Maschine, Rüst, 1, true);
        }

        /// <summary>
        /// Setup time with a worker goes to IstzeitTS, other worker time to IstzeitTWP, and
        /// machine-only non-setup time to IstzeitTMP. Setup with only a machine, or no resource at
        /// all, adds nothing. A history entry is written in every case, of type ZeiterfassungTS
        /// only on the setup branch.
        /// </summary>
        private void ZeitErfassen(WertEinheit Dauer, Arbeitskraft Arbeitskraft, Maschine Maschine, bool Rüst, int PoolGröße, bool BDEEingabe = true)
        {
            if (Rüst && Arbeitskraft != null)
            {
                this.IstzeitTS += Dauer;
            }
            else if (Arbeitskraft != null)
            {
                this.IstzeitTWP += Dauer;
            }
            else if (Maschine != null && Rüst == false)
            {
                this.IstzeitTMP += Dauer;
            }
            if (Rüst == true)
            {
                HistoryeintragAnlegen(Arbeitskraft, Maschine, Rüst ? BdeHistorieArt.ZeiterfassungTS : BdeHistorieArt.ZeiterfassungTP, Dauer, this.SollzeitTS, this.IstzeitTS, PoolGröße, BDEEingabe);
            }
            else if (Arbeitskraft != null)
            {
                HistoryeintragAnlegen(Arbeitskraft, Maschine, Rüst ? BdeHistorieArt.ZeiterfassungTS : BdeHistorieArt.ZeiterfassungTP, Dauer, this.SollzeitTWP, this.IstzeitTWP, PoolGröße, BDEEingabe);
            }
            else if (Maschine != null)
            {
                HistoryeintragAnlegen(Arbeitskraft, Maschine, Rüst ? BdeHistorieArt.ZeiterfassungTS : BdeHistorieArt.ZeiterfassungTP, Dauer, this.SollzeitTMP, this.IstzeitTMP, PoolGröße, BDEEingabe);
            }
            else
            {
                // With neither worker nor machine, one empty WertEinheit serves as both the target
                // and the actual time of the history entry.
                WertEinheit tmp = new WertEinheit();
                HistoryeintragAnlegen(Arbeitskraft, Maschine, Rüst ? BdeHistorieArt.ZeiterfassungTS : BdeHistorieArt.ZeiterfassungTP, Dauer, tmp, tmp, PoolGröße, BDEEingabe);
            }
        }

        /// <summary>
        /// Returns the positionid of the first matching row, or 0 when none exists. Both IDs are
        /// concatenated into the SQL as integers.
        /// </summary>
        public static int GetAGFAPID(int TechPosID, int FAidID)
        {
            int result = 0;
            string sql;
            sql = "SELECT positionid FROM fertigungsauftragsposition WHERE auftragid = " + FAidID + " AND etyp = 1 AND techposid = " + TechPosID;
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(sql))
            {
                if (reader.Read())
                {
                    result = reader.GetInt32("positionid");
                }
            }
            return result;
        }

        /// <summary>
        /// Same query as GetAGFAPID, returning the position number of the first row, or an empty
        /// string when none exists.
        /// </summary>
        public static string GetAGFAPNummer(int TechPosID, int FAidID)
        {
            string sql;
            sql = "SELECT apositionsnummer FROM fertigungsauftragsposition WHERE auftragid = " + FAidID + " AND etyp = 1 AND techposid = " + TechPosID;
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(sql))
            {
                if (reader.Read())
                {
                    return reader.GetString("apositionsnummer");
                }
            }
            return "";
        }

        /// <summary>
        /// Loads the order itself and then builds its position tree through the overload below.
        /// </summary>
        public static FertigungsauftragPosition GetPositionen(int AuftragID)
        {
            return GetPositionen(new Fertigungsauftrag(AuftragID, true));
        }

        /// <summary>
        /// Lädt alle Positionen zum angegebenen Auftrag auf und gibt die HauptPosition zurück.
        /// </summary>
        /// <param name="Auftrag">Fertigungsauftrag dessen Positionen geladen werden sollen.</param>
        /// <returns>HauptPosition der geladenen Positionen.</returns>
        public static FertigungsauftragPosition GetPositionen(Fertigungsauftrag Auftrag)
        {
            // History, positions, stock movements and archived stock movements are all loaded for
            // this one order before any linking starts.
            List<BdeHistorie> hist = BdeHistorie.GetHistory(Auftrag.ID);
            ZDictionary<int, FertigungsauftragPosition> hashtable = GetPositionenHashtable(Auftrag);
            List<EntnahmeEinlagerungZuo> Nummern = PPS.Fertigungsaufträge.Lagerverwaltung.EntnahmeEinlagerungZuo.Load(Auftrag.ID, 0, false);
            List<EntnahmeEinlagerungZuoArchiviert> Archiv = EntnahmeEinlagerungZuoArchiviert.Load(Auftrag.ID, 0, false);
            FertigungsauftragPosition HauptPosition = null;

            // Each record is linked both ways: the position gets the record, and the record points
            // back to the position found by its ID.
            foreach (BdeHistorie his in hist)
            {
                FertigungsauftragPosition pos = hashtable[his.FapID];
                pos.History.Add(his);
                his.Fap = pos;
            }

            foreach (EntnahmeEinlagerungZuo akt in Nummern)
            {
                FertigungsauftragPosition pos = hashtable[akt.PositionID];
                pos.nummern.Add(akt);
                akt.Auftragsposition = pos;
            }

            foreach (EntnahmeEinlagerungZuoArchiviert akt in Archiv)
            {
                FertigungsauftragPosition pos = hashtable[akt.PositionID];
                pos.NummernArchiv.Add(akt);
                akt.Auftragsposition = pos;
            }

            // Parents are linked in a separate pass because the dictionary order gives no
            // guarantee that a parent comes before its children. Hidden positions are added
            // unsorted to the parent's hidden list.
            foreach (FertigungsauftragPosition pos in hashtable.Values)
            {
                if (pos.OberPositionID != 0)
                {
                    FertigungsauftragPosition oberpos = hashtable[pos.OberPositionID];
                    pos.OberPosition = oberpos;
                    if (pos.IsHidden)
                    {
                        oberpos.VerdeckteUnterPositionen.Add(pos);
                    }
                    else
                    {
                        // Scans siblings from the end and inserts after the first one whose last
                        // number segment is smaller, otherwise at the front, so the list stays
                        // sorted. Example: [10, 30] plus 20 compares with 30 (not greater), then
                        // 10 (greater), giving [10, 20, 30]. A position with an equal number lands
                        // before its equal sibling.
                        bool added = false;
                        for (int j = oberpos.UnterPositionen.Count - 1; j >= 0; j--)
                        {
                            if (PositionsnummernComparer.CompareLetzteNummer(pos.PositionsNummer, oberpos.UnterPositionen[j].PositionsNummer) > 0)
                            {
                                oberpos.UnterPositionen.Insert(j + 1, pos);
                                added = true;
                                break;
                            }
                        }
                        if (!added)
                        {
                            oberpos.UnterPositionen.Insert(0, pos);
                        }
                    }
                }
                else
                {
                    // A position without a parent becomes the main position. If several exist the
                    // last one seen wins, and with none the method returns null.
                    HauptPosition = pos;
                }
            }
            return HauptPosition;
        }
    }
}
