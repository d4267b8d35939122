/*
 * Models one resource assignment of an FlsBelegung, stored as a row of the flszuordnung table, and
 * shows it on the planning board through IDatenElement and IFokusElement, mostly by delegating to
 * the parent Belegung. A new instance gets a negative ID and registers itself in the parent's
 * flsZuordnungList under that ID. Save inserts, updates or deletes the row and, after an insert,
 * re-keys the list entry to the database ID. Every setter-style method calls SetModified, which
 * also flags the whole plantafel. SetPlanungTyp and FixReservierung can carry a change to matching
 * assignments in sibling Belegungen, which GetSyncZuordnungen selects.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten;
using PPS.Fertigungsaufträge;
using PPS.Ressourcen;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls.PlantafelControl;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;

namespace PPS.Planung.Terminierung.FlsTerminierung.Datenklassen {
    public class FlsZuordnung : IDatensatz, IDatabaseRow, IDatenElement, IFokusElement
    {
        protected DbConnection dbConn { get => DbConnection.Current; }

        /// <summary>
        /// Starts at 1, full occupancy; the Belegungsgrad setter keeps it within 0 to 1.
        /// </summary>
        private decimal _belegungsgrad = 1;

        /// <summary>
        /// Registers itself in the parent's list right away, so the parent sees the assignment
        /// before any values are set; a negative ID marks it unsaved and triggers SetModified.
        /// </summary>
        public FlsZuordnung(FlsBelegung FlsBelegung, long ID) {
            this.ID = ID;
            Parent = FlsBelegung ?? throw new ArgumentNullException(nameof(FlsBelegung));
            Parent.flsZuordnungList.Add(this.ID, this);

            if (IsNew) SetModified();
        }

        /// <summary>
        /// New assignments take a negative ID from the plantafel, which IsNew and Save rely on.
        /// </summary>
        public FlsZuordnung(FlsBelegung FlsBelegung) :
            this(FlsBelegung, FlsBelegung.FlsAuftrag.FlsPlantafel.NextNegativUniqueID()) { }

        /// <summary>
        /// The interface exposes the long ID through a plain cast to int.
        /// </summary>
        int IDatabaseRow.ID { get => (int)ID; }
        public long ID { get; set; }
        public int? FapRessourceID { get; set; }
        public decimal Belegungsgrad {
            get => _belegungsgrad;
            set {
                // Out-of-range values are reported and clamped rather than rejected: 1.2 becomes 1
                // and -0.5 becomes 0. Values in range are rounded to three decimals with midpoints
                // away from zero, so 0.1235 becomes 0.124.
                if (value > 1 || value < 0) {
                    VerweisManager.SendMessage($"Invalider Belegungsgrad {value} für {ToString()}");
                    value = value > 1 ? 1 : 0;
                }
                _belegungsgrad = Math.Round(value, 3, MidpointRounding.AwayFromZero);
            }
        }
        public PlanungTyp PlanungTyp { get; set; }
        public FlsRessource RessourceBeauftragt { get; set; }
        public FlsRessource RessourceReserviert { get; set; }
        public string FapPositionsnummer { get; set; }
        public FapTyp FapPositionsTyp { get; set; }
        public FlsBelegung Parent { get; }
        /// <summary>
        /// Without a reserved resource the assignment always counts as open; with one it follows
        /// the parent, and a null parent value counts as not open.
        /// </summary>
        public bool IsOffen { get => RessourceReserviert != null ? Parent.IsOffen.GetValueOrDefault() : true; }

        public bool IsNew { get => ID < 0; }
        public bool Modified { get; set; }
        public bool Deleted { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// Discard reloads from the database; for unsaved rows Load returns at once and the current
        /// values stay.
        /// </summary>
        void IDatensatz.Discard() => Load();

        public bool Load() {
            if (IsNew) return true;
            // The result of Read is ignored, so Load(dbValues) reads whatever the reader holds.
            using var dbValues = FlsLoader.Query($" WHERE zo.FlsZuordnungID = {ID}");
            dbValues.Read();
            return Load(dbValues);
        }
        public bool Load(IDataReaderEx dr) {
            // Stored rows start unmodified after loading; unsaved rows keep Modified set.
            Modified = IsNew;

            try {
                FapRessourceID = dr.IsDBNull(nameof(FapRessourceID)) ? null : dr.GetInt32(nameof(FapRessourceID));
                PlanungTyp = EnumWrapper.GetByID<PlanungTyp>(dr.GetByte("zo_ePlanungtyp"));
                RessourceBeauftragt = dr.IsDBNull("BeauftragtRessourcenheaderID") ? null : Parent.FlsAuftrag.FlsPlantafel.FlsRessourceDimension.GetDimensionElement(dr.GetInt32("BeauftragtRessourcenheaderID"));
                RessourceReserviert = dr.IsDBNull("ReserviertRessourcenheaderID") ? null : Parent.FlsAuftrag.FlsPlantafel.FlsRessourceDimension.GetDimensionElement(dr.GetInt32("ReserviertRessourcenheaderID"));
                Belegungsgrad = dr.GetDecimal("fpBelegungsgrad");
                FapPositionsnummer = dr.IsDBNull("fapRessource_aPositionsnummer") ? null : dr.GetString("fapRessource_aPositionsnummer");
                FapPositionsTyp = dr.IsDBNull("fapRessource_eTyp") ? null : FapTyp.GetByID(dr.GetInt32("fapRessource_eTyp"));
                return true;
            }
            catch (Exception) {
                // If any column cannot be read, the row is queued for deletion in the Bin, keyed
                // by the FaID. It is also removed from the parent's list, and false tells the
                // caller to drop this instance.
                Parent.FlsAuftrag.Parent.Parent.Parent.Bin.Add((Parent.FlsAuftrag.Parent.FaID, $@"DELETE FROM flszuordnung WHERE FlsZuordnungID = {ID}"));
                Parent.flsZuordnungList.Remove(ID);
                return false;
            }
        }

        /// <summary>
        /// Copies all values from a template. Resources are mapped through this plantafel's
        /// GetFlsRessource. With SetDefaultPlanungTyp the type becomes Fix when the plan is
        /// Historie or the parent is Fix, otherwise Dynamisch; without it, the template's type is
        /// taken.
        /// </summary>
        public void SetVonVorlage(FlsZuordnung Vorlage, bool SetDefaultPlanungTyp = true) {
            SetModified();
            FapRessourceID = Vorlage.FapRessourceID;
            PlanungTyp = SetDefaultPlanungTyp ? Parent.FlsAuftrag.Parent.Parent.Parent.IsHistorie || Parent.PlanungTyp == PlanungTyp.Fix ? PlanungTyp.Fix : PlanungTyp.Dynamisch : Vorlage.PlanungTyp;
            RessourceBeauftragt = Vorlage.RessourceBeauftragt == null ? null : Parent.FlsAuftrag.FlsPlantafel.GetFlsRessource(Vorlage.RessourceBeauftragt);
            RessourceReserviert = Vorlage.RessourceReserviert == null ? null : Parent.FlsAuftrag.FlsPlantafel.GetFlsRessource(Vorlage.RessourceReserviert);
            Belegungsgrad = Vorlage.Belegungsgrad;
            FapPositionsnummer = Vorlage.FapPositionsnummer;
            FapPositionsTyp = Vorlage.FapPositionsTyp;
        }
        public void SetVonFapRessource(FertigungsauftragPosition FapRessource, Ressource RessourceOriginal, decimal Belegungsgrad, Ressource RessourceZugeordnet = default) {
            // Checks the type before changing any state. RessourceZugeordnet must have the
            // elementary type of RessourceOriginal's FapTyp. The original becomes the commissioned
            // resource, and the optional second one becomes the reserved resource.
            if (RessourceZugeordnet != null && RessourceOriginal.FapTyp.ElementarTyp != RessourceZugeordnet.FapTyp) throw new InvalidOperationException($"Invalide Auflösung des StrukturTyps {RessourceOriginal.FapTyp.Bezeichnung}.");
            SetModified();
            FapRessourceID = FapRessource.ID;
            PlanungTyp = Parent.FlsAuftrag.Parent.Parent.Parent.IsHistorie || Parent.PlanungTyp == PlanungTyp.Fix ? PlanungTyp.Fix : PlanungTyp.Dynamisch;
            RessourceBeauftragt = Parent.FlsAuftrag.FlsPlantafel.GetFlsRessource(RessourceOriginal);
            RessourceReserviert = RessourceZugeordnet == null ? null : Parent.FlsAuftrag.FlsPlantafel.GetFlsRessource(RessourceZugeordnet);
            this.Belegungsgrad = Belegungsgrad;
            FapPositionsnummer = FapRessource.PositionsNummer;
            FapPositionsTyp = FapRessource.Typ;
        }
        /// <summary>
        /// Resets the assignment to one with no position and no resources, at full occupancy,
        /// keeping the default PlanungTyp rule.
        /// </summary>
        public void SetMinimal() {
            SetModified();
            FapRessourceID = null;
            PlanungTyp = Parent.FlsAuftrag.Parent.Parent.Parent.IsHistorie || Parent.PlanungTyp == PlanungTyp.Fix ? PlanungTyp.Fix : PlanungTyp.Dynamisch;
            RessourceBeauftragt = null;
            RessourceReserviert = null;
            Belegungsgrad = 1;
            FapPositionsnummer = null;
            FapPositionsTyp = null;
        }
        private Parameter[] GetSaveParameter() => new Parameter[]{
            new Parameter("FlsBelegungID", Parent.ID),
            new Parameter(nameof(FapRessourceID), FapRessourceID),
            new Parameter("ePlanungtyp", PlanungTyp == PlanungTyp.Fix ? PlanungTyp.Fix : PlanungTyp.Dynamisch),
            new Parameter("BeauftragtRessourcenheaderID", RessourceBeauftragt?.WrappedElement?.RessourcenHeaderID),
            new Parameter("ReserviertRessourcenheaderID", RessourceReserviert?.WrappedElement?.RessourcenHeaderID),
            new Parameter("fpBelegungsgrad", Belegungsgrad),
        };
        /// <summary>
        /// Runs in one transaction and chooses by state. An unsaved, deleted row is only dropped
        /// from the list. An unsaved row is inserted and re-keyed. A stored, deleted row is
        /// deleted, and a stored, modified row is updated. On any error the transaction is rolled
        /// back and the exception rethrown.
        /// </summary>
        public void Save() {
            using var trans = Transaction.Wrap(dbConn);
            try {
                if (IsNew) {
                    if (Deleted) Parent.flsZuordnungList.Remove(ID); else {
                        long newID = Convert.ToInt64(dbConn.InsertValues_ID64("flszuordnung",
                            GetSaveParameter()));
                        // The old negative key must be removed before ID changes, or the entry
                        // could no longer be found under its key.
                        Parent.flsZuordnungList.Remove(ID);
                        ID = newID;
                        Parent.flsZuordnungList.Add(ID, this);
                    }
                }
                else if (Deleted) {
                    dbConn.DeleteRow("flszuordnung", $@"FlsZuordnungID = {ID}");
                    Parent.flsZuordnungList.Remove(ID);
                }
                else if (Modified) {
                    dbConn.UpdateValues("flszuordnung",
                       "FlsZuordnungID = " + ID,
                        GetSaveParameter()
                    );
                }

                // Cleared in every successful case, including after a delete.
                Modified = false;
            }
            catch (Exception) {
                trans.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Marks the row deleted and persists that at once.
        /// </summary>
        public void Delete() {
            SetDeleted();
            Save();
        }

        public void SetModified() {
            // Flags the whole plantafel, not only this assignment.
            Parent.FlsAuftrag.FlsPlantafel.SetModifiedRekursiv();
            Modified = true;
        }
        public void SetDeleted() {
            SetModified();
            Deleted = true;
        }


        /// <summary>
        /// Clips the parent's gross interval to the window and returns its length in whole minutes.
        /// For example, a parent running 08:00–10:00 with a window of 09:00–12:00 gives 60. A
        /// closed assignment with no overlap returns 0; for open ones that overlap test is skipped.
        /// </summary>
        public int BruttoMinutenVonBis(DateTime utcVon, DateTime utcBis) {
            if (!IsOffen && ((Parent.BruttoStart ?? DateTime.MinValue) >= utcBis || (Parent.BruttoEnde ?? DateTime.MaxValue) <= utcVon))
                return 0;

            DateTime bStart = utcVon < Parent.BruttoStart.Value ? Parent.BruttoStart.Value : utcVon;
            DateTime bEnde = utcBis > Parent.BruttoEnde.Value ? Parent.BruttoEnde.Value : utcBis;
            return (int)Math.Round((bEnde - bStart).TotalMinutes);
        }
        /// <summary>
        /// Builds, for example, "&lt;KürzelPosition&gt; &lt;Positionsnummer&gt; •
        /// &lt;resource&gt;". The bullet and resource name appear only when requested and a
        /// commissioned resource exists; null parts add nothing to the string.
        /// </summary>
        public string GetBezeichnung(bool RessourceBeauftragt) =>
            (FapPositionsnummer != null ? Parent.FlsAuftrag.Parent.FaArt.KürzelPosition + " " + FapPositionsnummer : null)+
            (FapPositionsnummer != null && RessourceBeauftragt && this.RessourceBeauftragt != null ? " • " : null) +
            (RessourceBeauftragt && this.RessourceBeauftragt != null ? this.RessourceBeauftragt.WrappedElement?.GetBezeichnung(true) : null);

        /// <summary>
        /// Fix is applied to each synced assignment. Dynamisch is applied only where that
        /// assignment's own Belegung is Dynamisch. Only assignments that actually change are marked
        /// modified.
        /// </summary>
        public void SetPlanungTyp(PlanungTyp PlanungTyp, RessourcenSyncModus RessourcenSyncModus = RessourcenSyncModus.None) {
            foreach (FlsZuordnung zo in GetSyncZuordnungen(RessourcenSyncModus))
                if (PlanungTyp != PlanungTyp.Dynamisch || zo.Parent.PlanungTyp == PlanungTyp.Dynamisch)
                    if (zo.PlanungTyp != PlanungTyp) {
                        zo.SetModified();
                        zo.PlanungTyp = PlanungTyp;
                    }
        }
        public void FixReservierung(RessourcenSyncModus RessourcenSyncModus, FlsRessource Ressource = null) {

            // Passing a resource validates it. It is first mapped to this plantafel, then must
            // match the elementary type of the commissioned resource, which must be set. It must
            // also not already be reserved by another live assignment of the same Belegung. A null
            // resource clears reservations.
            if (Ressource != null) {
                Ressource = Parent.FlsAuftrag.FlsPlantafel.GetFlsRessource(Ressource);
                if (RessourceBeauftragt.WrappedElement == null || RessourceBeauftragt.WrappedElement?.FapTyp.ElementarTyp != Ressource.WrappedElement?.FapTyp)
                    throw new InvalidOperationException(Sprachtools.Translate("Der Ressourcen-Typ ist inkompatibel zwischen originaler und zugeordneter Ressource."));
                if (Parent.FlsZuordnungList.Where(w => !w.Deleted && w != this && w.RessourceReserviert == Ressource).Count() > 0)
                    throw new InvalidOperationException(Sprachtools.Translate("Dem Arbeitsschritt {0} ist diese Ressource bereits zugeordnet.", Parent.GetBezeichnung(false)));
            }

            foreach (FlsZuordnung zo in GetSyncZuordnungen(RessourcenSyncModus, Ressource)) {

                // Every synced assignment becomes Fix before its reservation changes.
                zo.SetPlanungTyp(PlanungTyp.Fix);
                if (zo.RessourceReserviert != Ressource) {
                    zo.SetModified();
                    zo.RessourceReserviert = Ressource;
                }

                // Reads as "no live assignment in this Belegung still has a reserved resource". In
                // that case the gross time is cleared and the Belegung goes back to Dynamisch.
                if (!zo.Parent.FlsZuordnungList.Where(w => !w.Deleted).Select(s => s.RessourceReserviert == null).Contains(false)) {
                    zo.Parent.ClearBruttoZeit();
                    zo.Parent.SetPlanungTyp(PlanungTyp.Dynamisch);
                }
            }

        }
        /// <summary>
        /// None returns only this assignment. Arbeitsgang takes every other live Belegung of the
        /// same parent, while Bearbeitungstyp limits them to the same Arbeitsschritt. Belegungen
        /// that already reserve NewRessource are skipped. Other modes return an empty list.
        /// </summary>
        private List<FlsZuordnung> GetSyncZuordnungen(RessourcenSyncModus RessourcenSyncModus, FlsRessource NewRessource = null) {
            switch (RessourcenSyncModus) {
                case RessourcenSyncModus.None:
                return new List<FlsZuordnung> { this };

                case RessourcenSyncModus.Arbeitsgang:
                case RessourcenSyncModus.Bearbeitungstyp:

                return Parent.Parent.FlsBelegungList
                .Where(w => !w.Deleted && w != Parent && (
                    RessourcenSyncModus == RessourcenSyncModus.Arbeitsgang ||
                    w.Arbeitsschritt == Parent.Arbeitsschritt) && (
                    NewRessource == null || w.FlsZuordnungList.Where(w2 => !w2.Deleted && w2.RessourceReserviert == NewRessource).Count() == 0)
                ).SelectMany(s => s.FlsZuordnungList.Where(w => !w.Deleted && w.FapRessourceID == FapRessourceID).OrderBy(o => o.RessourceReserviert != RessourceReserviert).Take(1))
                .Append(this).ToList();

                default: return new();
            }
        }

        public override string ToString() =>
            $@"{Parent} | FlsZuordnung - FlsZuordnungID: {ID}, RessourceBeauftragt: {RessourceBeauftragt}, RessourceReserviert: {RessourceReserviert}";


        DateTime? IDatenElement.StartZeit { get => ((IDatenElement)Parent).StartZeit; }
        DateTime? IDatenElement.EndeZeit { get => ((IDatenElement)Parent).EndeZeit; }
        int? IDatenElement.MinMinuten { get => ((IDatenElement)Parent).MinMinuten; }
        double? IDatenElement.Fortschritt { get => ((IDatenElement)Parent).Fortschritt; }
        /// <summary>
        /// The parent's border wins. Otherwise fixed assignments get a coarse dashed pen, except on
        /// a Historie plantafel.
        /// </summary>
        Pen IDatenElement.DrawInnenrand(PlantafelKontext Kontext) =>
            ((IDatenElement)Parent).DrawInnenrand(Kontext) ??
            (PlanungTyp != PlanungTyp.Fix || Parent.FlsAuftrag.FlsPlantafel.IsHistorie ? null : PlantafelTools.PenBlackWhiteGestricheltGrob);
        bool IDatenElement.DrawKursiv(PlantafelKontext Kontext) => ((IDatenElement)Parent).DrawKursiv(Kontext);
        bool IDatenElement.DatenElementIsAusgefiltert(PlantafelKontext Kontext) => ((IDatenElement)Parent).DatenElementIsAusgefiltert(Kontext);
        /// <summary>
        /// Order, technology and operation dimensions come from the parent, and the two resource
        /// dimensions from the matching resource. The result is null when that resource is missing
        /// or for any other dimension.
        /// </summary>
        public IDimensionElement GetDimensionElement(PlantafelDimension PlantafelDimension, PlantafelKontext Kontext) {
            return PlantafelDimension switch {
                PlantafelDimension d when d == PlantafelDimension.FlsFertigungsauftrag => Parent.GetDimensionElement(d, Kontext),
                PlantafelDimension d when d == PlantafelDimension.FlsTechnologie => Parent.GetDimensionElement(d, Kontext),
                PlantafelDimension d when d == PlantafelDimension.FlsArbeitsgang => Parent.GetDimensionElement(d, Kontext),
                PlantafelDimension d when d == PlantafelDimension.FlsRessourceBeauftragt => RessourceBeauftragt?.GetDimensionElement(d, Kontext),
                PlantafelDimension d when d == PlantafelDimension.FlsRessourceReserviert => RessourceReserviert?.GetDimensionElement(d, Kontext),
                _ => null
            };
        }
        public List<IDimensionElement> GetDimensionElemente(PlantafelKontext Kontext) {
            // Adds the commissioned and reserved resource elements, where set, to the list the
            // parent returns.
            var Liste = Parent.GetDimensionElemente(Kontext);
            if (RessourceBeauftragt != null)
                Liste.Add(RessourceBeauftragt.GetDimensionElement(PlantafelDimension.FlsRessourceBeauftragt, Kontext));
            if (RessourceReserviert != null)
                Liste.Add(RessourceReserviert.GetDimensionElement(PlantafelDimension.FlsRessourceReserviert, Kontext));
            return Liste;
        }

        IFokusElement IFokusElement.ParentOther => Parent;

        /// <summary>
        /// Kontext is unused; Lang is passed on as the flag that adds the commissioned resource.
        /// </summary>
        public string GetBezeichnung(PlantafelKontext Kontext, bool Lang) => GetBezeichnung(Lang);
        /// <summary>
        /// Starts from the parent's tooltip, so adding to the null string is fine. It then adds the
        /// position label with the commissioned resource, and the reserved resource or "(keine)".
        /// </summary>
        string IDatenElement.GetToolTip(PlantafelKontext Kontext) {
            string ToolTip = null;
            ToolTip += Parent.GetToolTip(Kontext);
            ToolTip += $"\n{Sprachtools.Translate("Beauft. Ress.")}:  \t{GetBezeichnung(true)}";
            ToolTip += $"\n{Sprachtools.Translate("Reserv. Ress.")}:  \t{RessourceReserviert?.WrappedElement?.GetBezeichnung(true) ?? Sprachtools.Translate("(keine)")}";
            return ToolTip;
        }
        string IDatenElement.GetDatenBezeichnung(PlantafelKontext Kontext, bool Lang) => ((IDatenElement)Parent).GetDatenBezeichnung(Kontext, Lang);
    }
}
