/*
 * Holds one planned occupation of an order step on the FLS planning board: step kind, source, plan
 * type, gross start and end, net duration and its resource assignments, kept in a dictionary by
 * assignment ID. It acts as a drawable data element for the board and maps to one flsbelegung row.
 * Data arrives through Load from a reader, through SetVonFapAg from order and work-step data, or
 * through SetVonVorlage copying another occupation; each path also fills fields on the parent
 * FlsFapAg and its shared FlsArbeitsgang. Every change goes through SetModified, which also flags
 * the whole board. Save then inserts, updates or deletes inside a transaction and replaces the
 * temporary negative ID with the database ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;

using WindowsControlLibrary.BaseControls.PlantafelControl;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.ZephirEinrichtung;
using DatabaseLibrary;
using PPS.Fertigungsaufträge.Enum;
using PPS.Planung.Arbeitsgänge;

namespace PPS.Planung.Terminierung.FlsTerminierung.Datenklassen
{
    public partial class FlsBelegung
    {
        /// <summary>
        /// Narrows the long ID to int for the IDatabaseRow interface.
        /// </summary>
        int IDatabaseRow.ID => (int)ID;
        /// <summary>
        /// Negative values mark entries not yet in the database (see IsNew); Save replaces them
        /// with the inserted row's ID.
        /// </summary>
        public long ID { get; set; }
        public int FapAgID => Parent.FapAgID;     // Relation zu FapAg
        public int TechPosID => Parent.TechPosID; // Relation zu FapAg
        public Arbeitsschritt Arbeitsschritt { get; set; }
        public BelegungQuelle BelegungQuelle { get; set; }
        public PlanungTyp PlanungTyp { get; set; }
        DateTime? _bruttoStart;
        /// <summary>
        /// Changing the start reorders the siblings, so the setter renumbers FolgeNummer for all
        /// live occupations of the same Arbeitsschritt.
        /// </summary>
        public DateTime? BruttoStart
        {
            get { return _bruttoStart; }
            set
            {
                _bruttoStart = value;
                SetFolgeNummern();
            }
        }
        public DateTime? BruttoEnde { get; set; }
        /// <summary>
        /// im Datenfeld NettoWert, aber schon auf AG-Minuten umgerechnet, wobei wir zur Eingabe der Zeiten nur Minuten und Sekunden haben, OHNE vorgelagerte Stunden/Tage/...
        /// </summary>
        public int? NettoMinuten
        {
            // Null unless NettoWert is in a time unit; otherwise converted to unit 12 (the same
            // unit used for TQ and TT) and truncated, so 2.7 becomes 2.
            get => NettoWert?.AktEinheit.Kategorie == EinheitKategorie.Zeit ? (int)NettoWert.Convert(EinheitenTabelle.GetEinheitByID(12)).Wert : null;
            // Stores the number directly in unit 12; null clears NettoWert.
            set => NettoWert = value is null ? null : new WertEinheit(value.Value, EinheitenTabelle.GetEinheitByID(12));
        }

        public WertEinheit NettoWert { get; set; }

        /// <summary>
        /// Non-time values use "n" plus the configured minimum decimals; time values are formatted
        /// by Time2String up to the configured largest time unit.
        /// </summary>
        public string NettoWertAnzeige => NettoWert is null ? null :
            NettoWert.AktEinheit.Kategorie != EinheitKategorie.Zeit ? NettoWert.ToString("n" + ZephirEinrichtung.GetEinrichtung().MengenAnzeigenMinNKS) : WertEinheit.Time2String(NettoWert, PPS.Einrichtung.PPSEinrichtung.GetEinrichtung().MaxZeitEinheit);
        public int? UnterauftragFaID { get; set; }
        public FlsFapAg Parent { get; }
        public FlsAuftrag FlsAuftrag => Parent.Parent;
        public Dictionary<long, FlsZuordnung>.ValueCollection FlsZuordnungList => flsZuordnungList.Values;
        /// <summary>
        /// Null for Unterauftrag steps; otherwise open as soon as either gross time is missing.
        /// </summary>
        public bool? IsOffen => Arbeitsschritt == Arbeitsschritt.Unterauftrag ? null : BruttoStart is null || BruttoEnde is null;
        public int? FolgeNummer { get; set; }
        public bool Modified { get; set; }
        public bool Deleted { get; set; }
        public bool IsNew => ID < 0;
        public object Tag { get; set; }

        /// <summary>
        /// Discarding reloads the stored row non-recursively, overwriting in-memory fields; new
        /// entries stay as they are because Load returns early.
        /// </summary>
        void DatabaseLibrary.Base.IDatensatz.Discard() => Load(false);

        /// <summary>
        /// A Fremdleistung is drawn as itself, every other kind through its assignments.
        /// </summary>
        public IEnumerable<IDatenElement> GetDatenElemente() => Arbeitsschritt == Arbeitsschritt.Fremdleistung ? new[] { this } : FlsZuordnungList;

        DateTime? IDatenElement.StartZeit => BruttoStart;
        DateTime? IDatenElement.EndeZeit => BruttoEnde;
        int? IDatenElement.MinMinuten => NettoMinuten;
        /// <summary>
        /// Historical sources show as complete (1), all others as not started (0).
        /// </summary>
        double? IDatenElement.Fortschritt => BelegungQuelle.IsHistorie ? 1 : 0;
        /// <summary>
        /// The dashed inner border marks fixed occupations, but not on a history board.
        /// </summary>
        Pen IDatenElement.DrawInnenrand(PlantafelKontext Konfiguration) => PlanungTyp != PlanungTyp.Fix || FlsAuftrag.FlsPlantafel.IsHistorie ? null : PlantafelTools.PenBlackWhiteGestrichelt;
        /// <summary>
        /// Italic when the order is not Eingesteuert or is an Angebot.
        /// </summary>
        bool IDatenElement.DrawKursiv(PlantafelKontext Konfiguration) => Parent.Parent.Parent.FaStatus != FertigungsauftragStatus.Eingesteuert || Parent.Parent.Parent.FaTyp == FertigungsauftragTyp.Angebot;
        /// <summary>
        /// Hidden when either its source bit or its step bit is missing from the filter masks; the
        /// context must be an IFlsKontext or the cast throws.
        /// </summary>
        bool IDatenElement.DatenElementIsAusgefiltert(PlantafelKontext Konfiguration) => !Util.HasFlag(((IFlsKontext)Konfiguration).FlsEinstellungen.BelegungQuelleFilterung, BelegungQuelle.Bit) || !Util.HasFlag(((IFlsKontext)Konfiguration).FlsEinstellungen.ArbeitsschrittFilterung, Arbeitsschritt.Bit);
        public IDimensionElement GetDimensionElement(PlantafelDimension PlantafelDimension, PlantafelKontext Konfiguration) => Parent.GetDimensionElement(PlantafelDimension, Konfiguration);
        public List<IDimensionElement> GetDimensionElemente(PlantafelKontext Konfiguration) => Parent.GetDimensionElemente(Konfiguration);
        IFokusElement IFokusElement.ParentOther => Parent;
        /// <summary>
        /// The long text adds the work step only when the ZeigeArbeitsgang setting is on.
        /// </summary>
        public string GetBezeichnung(PlantafelKontext Kontext, bool Lang) => GetBezeichnung(Lang && ((IFlsKontext)Kontext).FlsEinstellungen.ZeigeArbeitsgang);
        public string GetToolTip(PlantafelKontext Kontext)
        {
            string Text = null;
            Text += Sprachtools.Translate("Auftrag") + ":       \t" + Parent.Parent.Parent.GetBezeichnung(true) + " • " + Parent.Parent.Parent.FaStatus.Bezeichnung;
            if (FlsAuftrag.Parent.ParentFaID.HasValue)
            {
                // This local shadows the Parent property inside the block; the parent order is
                // looked up in the board's order dimension and may be null.
                var Parent = FlsAuftrag.FlsPlantafel.FlsFaDimension.GetDimensionElement(FlsAuftrag.Parent.ParentFaID.Value, null, false);
                if (Parent is not null) Text += "\n" + Sprachtools.Translate("Oberauftrag") + ":  \t" + Parent.GetBezeichnung(true) + " • " + Parent.FaStatus.Bezeichnung;
            }
            // Customer and document lines appear only when an assignment with a minimum delivery
            // date exists.
            if (Parent.Parent.Parent.BelegZuordnungMinLieferTermin != null)
            {
                Text += "\n" + Sprachtools.Translate("Kunde") + ":      \t" + Parent.Parent.Parent.BelegZuordnungMinLieferTermin.KundenNummer + " " + Parent.Parent.Parent.BelegZuordnungMinLieferTermin.KundenBez;
                Text += "\n" + Sprachtools.Translate("WaWi-Beleg") + ": \t" + Parent.Parent.Parent.BelegZuordnungMinLieferTermin.BelegVolleNummer;
            }
            Text += "\n" + Sprachtools.Translate("Arbeitsschritt") + ": \t" + GetBezeichnung(true);
            Text += "\n" + Sprachtools.Translate("Netto-Dauer") + ": \t" + NettoWertAnzeige;
            return Text;
        }
        string IDatenElement.GetDatenBezeichnung(PlantafelKontext Kontext, bool Lang)
        {
            string Text = null;
            // The order name is prefixed only when neither rows nor colors already group by order,
            // to avoid showing it twice.
            if (Lang && Kontext.ZeilenDimension != PlantafelDimension.FlsFertigungsauftrag && Kontext.FarbDimension != PlantafelDimension.FlsFertigungsauftrag) Text += FlsAuftrag.Parent.GetBezeichnung(false) + " • ";
            Text += GetBezeichnung(Kontext, Lang);
            return Text;
        }
        public bool Load(bool Rekursiv)
        {
            // New entries have no row yet, so nothing is read and the load counts as successful.
            if (IsNew) return true;
            using var DR = FlsLoader.Query(" WHERE bl.FlsBelegungID = " + ID, !Rekursiv);
            DR.Read();
            return Load(DR, Rekursiv, out _);
        }
        public bool Load(IDataReaderEx DR, bool Rekursiv, out bool DrBeendet)
        {
            // Loaded data matches the database, so only new entries remain modified.
            Modified = IsNew;
            try
            {
                // Any read failure here, such as a null column or an unknown enum ID, drops into
                // the catch below.
                Arbeitsschritt = EnumWrapper.GetByID<Arbeitsschritt>(DR.GetByte("eArbeitsschritt"));
                BelegungQuelle = EnumWrapper.GetByID<BelegungQuelle>(DR.GetByte("eBelegungQuelle"));
                PlanungTyp = EnumWrapper.GetByID<PlanungTyp>(DR.GetByte("bl_ePlanungtyp"));
                BruttoStart = DR.IsDBNull("dtBruttoStart") ? null : DR.GetDateTime("dtBruttoStart");
                BruttoEnde = DR.IsDBNull("dtBruttoEnde") ? null : DR.GetDateTime("dtBruttoEnde");
                NettoWert = DR.IsDBNull("fpNettoWert") ? null : WE.GetWertEinheit(DR, "fpNettoWert");
                UnterauftragFaID = DR.IsDBNull("UnterauftragFaID") ? null : DR.GetInt32("UnterauftragFaID");
                Parent.AgID = DR.GetInt32("arbeitsgangid");
                // Fetches the shared work-step element by number from the work-step dimension and
                // refreshes its name and plant area from the same row.
                Parent.FlsArbeitsgang = Parent.Parent.Parent.Parent.Parent.FlsAgDimension.GetDimensionElement(DR.GetString("aarbeitsgangnummer"), null, false);
                Parent.FlsArbeitsgang.AgBezeichnung = DR.GetString("ag_Bezeichnung");
                Parent.FlsArbeitsgang.AgWerkbereichID = DR.GetNullsafeInt("ag_WerkbereichID", 0);
                Parent.FlsArbeitsgang.SetValid();
                Parent.FapSollmenge = WE.GetWertEinheit(DR, "fapAg_fpSollmenge");
                Parent.FapPositionsnummer = DR.GetString("fapAg_aPositionsnummer");
                Parent.FapAgStatus = EnumWrapper.GetByID<FapStatus>(DR.GetInt32("fapAg_eStatus"));
                // Idle and transport times are converted to unit 12 and become 0 when either the
                // value or its unit column is null.
                Parent.TQ = DR.IsDBNull("fpLiegezeit") || DR.IsDBNull("fpLiegezeitWE") ? 0 : WE.GetWertEinheit(DR, "fpLiegezeit").Convert(EinheitenTabelle.GetEinheitByID(12)).Wert;
                Parent.TT = DR.IsDBNull("fpTransportzeit") || DR.IsDBNull("fpTransportzeitWE") ? 0 : WE.GetWertEinheit(DR, "fpTransportzeit").Convert(EinheitenTabelle.GetEinheitByID(12)).Wert;
            }
            catch (Exception)
            {
                // A row that cannot be read is queued in Bin for deletion with its order ID,
                // detached from the parent, and the reader moves one row on; false tells the
                // caller it was dropped.
                FlsAuftrag.Parent.Parent.Parent.Bin.Add((FlsAuftrag.Parent.FaID, "DELETE FROM flsbelegung WHERE FlsBelegungID = " + ID));
                Parent.RemoveBelegung(this, true);
                DrBeendet = !DR.Read();
                return false;
            }
            // In recursive mode the rows are joined with assignments; consecutive rows with this
            // FlsBelegungID each give one FlsZuordnung. For row IDs 5, 5, 7 occupation 5 gets two
            // assignments and the reader is left on the row for 7. DrBeendet reports whether the
            // reader ran out.
            if (Rekursiv)
            {
                if (!DR.IsDBNull("FlsZuordnungID"))
                {
                    // The old entries are dropped first so the reloaded set replaces them.
                    flsZuordnungList.Clear();
                    do
                    {
                        var FlsZuordnung = new FlsZuordnung(this, DR.GetInt64("FlsZuordnungID"));
                        FlsZuordnung.Load(DR);
                        DrBeendet = !DR.Read();
                        if (DrBeendet) break;
                    } while (DR.GetNullsafeLong("FlsBelegungID", 0) == ID);
                }
                else DrBeendet = !DR.Read();
            }
            else DrBeendet = !DR.Read();
            return true;
        }
        public void SetVonFapAg(PPS.Fertigungsaufträge.FertigungsauftragPosition FapAg, Arbeitsgang Ag, Arbeitsschritt Arbeitsschritt, BelegungQuelle BelegungQuelle, WertEinheit NettoWert = null, DateTime? BruttoStart = null, DateTime? BruttoEnde = null)
        {
            // Flags the board before any field changes.
            SetModified();
            this.Arbeitsschritt = Arbeitsschritt;
            this.BelegungQuelle = BelegungQuelle;
            // The plan type is reset: Fix on a history board, Dynamisch otherwise.
            PlanungTyp = FlsAuftrag.Parent.Parent.Parent.IsHistorie ? PlanungTyp.Fix : PlanungTyp.Dynamisch;
            this.NettoWert = NettoWert;
            this.BruttoStart = BruttoStart;
            this.BruttoEnde = BruttoEnde;
            UnterauftragFaID = null;
            Parent.AgID = Ag.ID;
            Parent.FapSollmenge = FapAg.SollGesamtmenge;
            Parent.FapPositionsnummer = FapAg.PositionsNummer;
            Parent.FapAgStatus = FapAg.Status;
            // TQ and TT come from the work step's own time object in unit 12, or 0 when unset.
            Parent.TQ = FapAg.TechPosition.Arbeitsgang.Eigenleistung.Zeitobjekt.TQ?.Convert(EinheitenTabelle.GetEinheitByID(12)).Wert ?? 0;
            Parent.TT = FapAg.TechPosition.Arbeitsgang.Eigenleistung.Zeitobjekt.TT?.Convert(EinheitenTabelle.GetEinheitByID(12)).Wert ?? 0;
            Parent.FlsArbeitsgang = Parent.Parent.Parent.Parent.Parent.FlsAgDimension.GetDimensionElement(Ag.ArbeitsgangNummer, null, false);
            Parent.FlsArbeitsgang.AgBezeichnung = Ag.Bezeichnung;
            Parent.FlsArbeitsgang.AgWerkbereichID = Ag.WerkbereichID;
            Parent.FlsArbeitsgang.SetValid();
        }
        public void SetVonVorlage(FlsBelegung Vorlage, bool Rekursiv, bool SetDefaultPlanungTyp = true)
        {
            SetModified();
            Arbeitsschritt = Vorlage.Arbeitsschritt;
            BelegungQuelle = Vorlage.BelegungQuelle;
            // With SetDefaultPlanungTyp the same default as SetVonFapAg applies; otherwise the
            // template's type is kept.
            PlanungTyp = SetDefaultPlanungTyp ? FlsAuftrag.Parent.Parent.Parent.IsHistorie ? PlanungTyp.Fix : PlanungTyp.Dynamisch : Vorlage.PlanungTyp;
            BruttoStart = Vorlage.BruttoStart;
            BruttoEnde = Vorlage.BruttoEnde;
            NettoWert = Vorlage.NettoWert;
            UnterauftragFaID = Vorlage.UnterauftragFaID;
            Parent.AgID = Vorlage.Parent.AgID;
            Parent.FapPositionsnummer = Vorlage.Parent.FapPositionsnummer;
            Parent.FapSollmenge = Vorlage.Parent.FapSollmenge;
            Parent.FapAgStatus = Vorlage.Parent.FapAgStatus;
            Parent.TQ = Vorlage.Parent.TQ;
            Parent.TT = Vorlage.Parent.TT;
            // The work-step element is looked up by number in this board's dimension and then
            // filled from the template's element, so a template from another board still yields
            // this board's element.
            Parent.FlsArbeitsgang = Parent.Parent.Parent.Parent.Parent.FlsAgDimension.GetDimensionElement(Vorlage.Parent.FlsArbeitsgang.AgNummer, null, false);
            Parent.FlsArbeitsgang.SetVonVorlage(Vorlage.Parent.FlsArbeitsgang);
            if (Rekursiv)
            {
                // Existing assignments are only marked deleted, and Save removes them later;
                // copies are made only from the template's live assignments.
                foreach (var Zuor in FlsZuordnungList) Zuor.SetDeleted();
                foreach (var Zuor in Vorlage.FlsZuordnungList.Where(w => !w.Deleted))
                {
                    var NewZuordnung = new FlsZuordnung(this);
                    NewZuordnung.SetVonVorlage(Zuor, SetDefaultPlanungTyp);
                }
            }
        }
        /// <summary>
        /// Any plan type other than Fix is stored as Dynamisch.
        /// </summary>
        private Parameter[] GetSaveParameter() => new Parameter[] {
            new("FlsAuftragID", FlsAuftrag.ID),
            new("FapAgID", FapAgID),
            new("TechPosID", TechPosID),
            new("eArbeitsschritt", Arbeitsschritt),
            new("eBelegungQuelle", BelegungQuelle),
            new("ePlanungtyp", PlanungTyp == PlanungTyp.Fix ? PlanungTyp.Fix : PlanungTyp.Dynamisch /*nur die Typen Fix und Dynamisch möglich*/ ),
            new("dtBruttoStart", BruttoStart),
            new("dtBruttoEnde", BruttoEnde),
            new("fpNettoWert", NettoWert?.Wert),
            new("fpNettoWertWE", NettoWert?.AktEinheit),
            new("UnterauftragFaID", UnterauftragFaID) };
        public void Save() => Save(false);
        public void Save(bool Rekursiv)
        {
            // All writes, including the recursive assignment saves, run under one transaction.
            using var Trans = DatabaseLibrary.Transaction.Wrap(dbConn);
            // Remembered so a failed save can restore ID and flag.
            var AltID = ID;
            var AltModified = Modified;
            try
            {
                if (IsNew)
                {
                    // A new entry that was deleted never reached the database, so it is only
                    // detached.
                    if (Deleted) { Parent.RemoveBelegung(this, true); }
                    else
                    {
                        // Detached before the ID changes and added again afterwards, so the
                        // parent's entry follows the new database ID.
                        Parent.RemoveBelegung(this, false);
                        ID = Convert.ToInt64(dbConn.InsertValues_ID64("flsbelegung", GetSaveParameter()));
                        Parent.AddBelegung(this);
                    }
                }
                else
                {
                    if (Deleted)
                    {
                        // Removes the row, detaches from the parent and forgets the assignments.
                        dbConn.DeleteRow("flsbelegung", $"FlsBelegungID = {ID}");
                        Parent.RemoveBelegung(this, true);
                        flsZuordnungList.Clear();
                    }
                    else if (Modified)
                    {
                        dbConn.UpdateValues("flsbelegung", "FlsBelegungID =" + ID, GetSaveParameter());
                    }
                }
                // Cleared before the assignments are saved; the catch restores it on failure.
                Modified = false;
                // Iterates over a copy, so assignments that change the dictionary while saving do
                // not break the loop.
                if (Rekursiv) foreach (var Zuor in FlsZuordnungList.ToList()) Zuor.Save();
            }
            catch
            {
                // Rolls back and undoes the ID swap and flag change before rethrowing, leaving the
                // object as it was before Save.
                Trans.Rollback();
                if (ID != AltID)
                {
                    Parent.RemoveBelegung(this, false);
                    ID = AltID;
                    Parent.AddBelegung(this);
                }
                Modified = AltModified;
                throw;
            }
        }
        /// <summary>
        /// Marks the entry and its assignments deleted and writes everything at once.
        /// </summary>
        public void Delete() { SetDeleted(); Save(true); }
        public void SetModified()
        {
            FlsAuftrag.FlsPlantafel.SetModifiedRekursiv();
            Modified = true;
        }
        public void SetDeleted()
        {
            SetModified();
            Deleted = true;
            // Deletion cascades to the assignments and renumbers the remaining siblings.
            foreach (var Zuor in FlsZuordnungList) Zuor.SetDeleted();
            SetFolgeNummern();
        }
        /// <summary>
        /// Yields e.g. "&lt;order kind code&gt; 10: &lt;source&gt; (&lt;step code&gt;)", followed
        /// by " • " and the work step when Ag is true.
        /// </summary>
        public string GetBezeichnung(bool Ag) => FlsAuftrag.Parent.FaArt.KürzelPosition + " " + Parent.FapPositionsnummer + ": " + BelegungQuelle.Bezeichnung + " (" + Arbeitsschritt.Kürzel + ")" + (Ag ? " • " : null) + (Ag ? Parent.FlsArbeitsgang.GetBezeichnung(true) : null);
        public void SetFolgeNummern()
        {
            // Live siblings with the same Arbeitsschritt, sorted by start, with null starts first.
            // A sole entry gets no number; otherwise they are numbered from 1, so starts 9:00 and
            // 7:00 become 2 and 1. Deleted entries keep their old number.
            var Query = Parent.FlsBelegungList.Where(w => !w.Deleted && w.Arbeitsschritt == Arbeitsschritt).OrderBy(o => o.BruttoStart);
            if (Query.Count() == 1) Query.Single().FolgeNummer = null;
            else { int c = 0; foreach (var bl in Query) bl.FolgeNummer = ++c; }
        }
        /// <summary>
        /// Setzt BruttoStart/Ende auf null (aber nur, wenn ein Wert gesetzt war, um beim Save nicht für nichts eine DB-Aktion auszulösen)
		/// Alle reservierten Ressourcen werden auf frei gesetzt
        /// </summary>
        public void ClearBruttoZeit(bool ClearReservierteRessourcen = true)
        {
            // Only non-dynamic occupations are marked modified; dynamic ones have their times
            // cleared without flagging.
            if (BruttoStart is not null || BruttoEnde is not null)
            {
                if (this.PlanungTyp != PlanungTyp.Dynamisch)
                {
                    SetModified();
                }
                BruttoStart = null;
                BruttoEnde = null;
            }
            if (ClearReservierteRessourcen)
            {
                foreach (var Zuordnung in FlsZuordnungList.Where(w => !w.Deleted))
                {
                    // Only dynamic assignments holding a reserved resource are freed, under the
                    // same flagging rule.
                    if (Zuordnung.RessourceReserviert is not null && Zuordnung.PlanungTyp == PlanungTyp.Dynamisch)
                    {
                        if (this.PlanungTyp != PlanungTyp.Dynamisch)
                        {
                            Zuordnung.SetModified();
                        }
                        Zuordnung.RessourceReserviert = null;
                    }
                }
            }
        }
        public void SetPlanungTyp(PlanungTyp PlanungTyp, RessourcenSyncModus RessourcenSyncModus = RessourcenSyncModus.None)
        {
            // Flags only on a real change; switching to Dynamisch also turns the order's material
            // planning off.
            if (this.PlanungTyp != PlanungTyp)
            {
                SetModified();
                this.PlanungTyp = PlanungTyp;

                if (PlanungTyp == PlanungTyp.Dynamisch && FlsAuftrag.Materialplanungstyp != Materialplanungstyp.Aus)
                {
                    FlsAuftrag.SetModified();
                    FlsAuftrag.Materialplanungstyp = Materialplanungstyp.Aus;
                }
            }
            // Any non-dynamic type fixes all live assignments, even when the type was unchanged,
            // passing on the sync mode.
            if (PlanungTyp != PlanungTyp.Dynamisch)
            {
                foreach (var Zuordnung in FlsZuordnungList.Where(w => !w.Deleted))
                {
                    Zuordnung.SetPlanungTyp(PlanungTyp.Fix, RessourcenSyncModus);
                }
            }
        }
        public override string ToString() => Parent.ToString() + " | FlsBelegung - FlsBelegungID: " + ID + ", Arbeitsschritt: " + Arbeitsschritt?.ToString() + ", BelegungQuelle: " + BelegungQuelle?.ToString();
    }
}
