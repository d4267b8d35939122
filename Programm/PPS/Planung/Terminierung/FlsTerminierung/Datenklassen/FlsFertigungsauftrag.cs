/*
 * Wraps one production order as an element of the FLS scheduling dimension and keeps copies of its
 * key fields, so the order can be shown and described on the planning board. The fields are filled
 * in one of two ways: from the loaded order in SetVonWrappedElement, or from another element in
 * SetVonVorlage. Both paths look up the matching FlsTechnologie in the grandparent's technology
 * dimension and then mark the element valid. SetFlsAuftrag attaches at most one FlsAuftrag at a
 * time, and detached ones wait in FlsAufträgeDeleted until Discard or RemoveFlsAuftrag clears
 * them. FaStart and FaEnde are derived from the attached FlsAuftrag's operations, and the
 * Plantafel overrides send requests either to this element or to its FlsTechnologie.
 */
using DatabaseLibrary;
using PPS.Fertigungsaufträge;
using PPS.Fertigungsaufträge.ProduktionbedarfListen;
using PPS.Organisationseinheiten;
using PPS.Planung.Terminierung.FlsTerminierung;
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.BaseControls.PlantafelControl;
using static WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimensionEinstellungen;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace PPS.Planung.Terminierung.FlsTerminierung.Datenklassen
{
    public class FlsFertigungsauftrag : FlsDimensionElement<int, Fertigungsauftrag>
    {
        #region Membervariablen

        /// <summary>
        /// Stored delivery date, used only while the wrapped order is not loaded; once it is
        /// loaded, Liefertermin reads the order's LieferFrist instead.
        /// </summary>
        DateTime? liefertermin;
        /// <summary>
        /// Lazy cache for BelegZuordnungen, filled on the first access.
        /// </summary>
        List<BelegZuordnung> _belegZuordnungen = null;
        /// <summary>
        /// Cached result of BelegZuordnungMinLieferTermin; an empty list yields null, so in that
        /// case the search is repeated on every access.
        /// </summary>
        BelegZuordnung _belegZuordnungMinLieferTermin = null;

        /// <summary>
        /// Sammelt die aus dem FLS Auftrag entfernten Aufträge.
        /// Wird von FlsDatenmanager.Discard() gelöscht.
        /// Sobald FlsDatenmanager.SaveChanges() vorbei ist wird die Liste gelöscht.
        /// </summary>
        public List<FlsAuftrag> FlsAufträgeDeleted { get; } = new List<FlsAuftrag>();

        #endregion

        #region Konstruktoren

        /// <summary>
        /// Passes the key and Historie to the base and stores the optional Fertigungsauftrag as the
        /// wrapped element, which may be null here.
        /// </summary>
        public FlsFertigungsauftrag(IFlsDimension<FlsFertigungsauftrag, int, Fertigungsauftrag> Parent, int FaID, FlsFertigungsauftrag Historie = null, Fertigungsauftrag Fertigungsauftrag = null)
            : base(Parent, FaID, Historie)
        {
            WrappedElement = Fertigungsauftrag;
        }

        #endregion

        #region Properties
        public int FaID => Key;

        /// <summary>
        /// Typed view of the base Historie; null when there is no history element or it is of
        /// another type.
        /// </summary>
        public new FlsFertigungsauftrag Historie => base.Historie as FlsFertigungsauftrag;

        /// <summary>
        /// The base class gets its Werkbereich from the order's own Werkbereich.
        /// </summary>
        public override int? WerkbereichID => FaWerkbereichID;

        public int FaNummer { get; internal set; }

        public FertigungsauftragTyp FaTyp { get; internal set; }

        public FertigungsauftragArt FaArt { get; internal set; }

        public FertigungsauftragStatus FaStatus { get; set; }

        public string FaVolleNummer { get; internal set; }

        public int FaWerkbereichID { get; internal set; }

        public string FaZeichnungsnummer { get; internal set; }

        public DateTime? Liefertermin
        {
            // While the order is loaded, its current LieferFrist takes precedence over the stored
            // value, so a value set through the setter is then not visible.
            get => WrappedElementLoaded ? WrappedElement.LieferFrist?.Datum : liefertermin;
            internal set => liefertermin = value;
        }

        public int? ParentFaID { get; internal set; }

        public WertEinheit FapSollmenge { get; internal set; }

        /// <summary>
        /// Nur intern verwenden (für SetVonWrappedElement())
        /// </summary>
        public int TechnologieID { get; internal set; }

        public FlsTechnologie FlsTechnologie { get; internal set; }

        public FlsAuftrag FlsAuftrag { get; set; }

        public DateTime? FaStart { get; set; }

        public DateTime? FaEnde { get; set; }

        /// <summary>
        /// Resolution order: cached list, then the Historie element's list (the same list object is
        /// reused), then the loaded order's collection, and only then a database load by FaID.
        /// </summary>
        public List<BelegZuordnung> BelegZuordnungen => _belegZuordnungen ?? (_belegZuordnungen = Historie?.BelegZuordnungen ?? (WrappedElementLoaded ? WrappedElement.BelegZuordnungCollection : null) ?? BelegZuordnung.Load(FaID));

        /// <summary>
        /// Picks the assignment with the earliest delivery date; entries without a date sort as
        /// DateTime.MaxValue. Example: dates {none, 05.03., 01.03.} gives 01.03.; if all are
        /// undated, the first undated entry wins.
        /// </summary>
        public BelegZuordnung BelegZuordnungMinLieferTermin => _belegZuordnungMinLieferTermin ?? (_belegZuordnungMinLieferTermin = BelegZuordnungen.OrderBy(o => o.Liefertermin ?? DateTime.MaxValue).FirstOrDefault());

        #endregion

        #region Methoden

        /// <summary>
        /// Only one FlsAuftrag per order is allowed. A second one is reported as an error in the
        /// log file and a message box, and the one already attached stays in place. If the rejected
        /// one already exists in the database, a DELETE for it is queued in the grandparent's Bin
        /// together with this FaID.
        /// </summary>
        public void SetFlsAuftrag(FlsAuftrag FlsAuftrag)
        {
            if (this.FlsAuftrag != null)
            {
                Daten.VerweisManager.SendMessage(
                    $"Es existiert bereits ein FlsAuftrag {this.FlsAuftrag.ID} mit FaID {FaID}. Hinzufügen von FlsAuftrag {FlsAuftrag.ID} nicht möglich.",
                    null, Daten.MessageType.Error, null, null, Daten.MessageOutput.LogEntryFile | Daten.MessageOutput.MessageBox);

                if (!FlsAuftrag.IsNew)
                    Parent.Parent.Bin.Add((FaID, "DELETE FROM flsauftrag WHERE FlsAuftragID = " + FlsAuftrag.ID));
            }
            else
                this.FlsAuftrag = FlsAuftrag;
        }

        /// <summary>
        /// Acts only if the given FlsAuftrag is the one currently attached; it is then remembered
        /// as deleted and detached.
        /// </summary>
        public void SetDeleted(FlsAuftrag FlsAuftrag)
        {
            if (this.FlsAuftrag == FlsAuftrag)
            {
                FlsAufträgeDeleted.Add(FlsAuftrag);
                this.FlsAuftrag = null;
            }
        }
        /// <summary>
        /// Detaches the given FlsAuftrag if it is the current one, and drops it from the deleted
        /// list in any case; either step does nothing when it does not apply.
        /// </summary>
        public void RemoveFlsAuftrag(FlsAuftrag FlsAuftrag)
        {
            if (this.FlsAuftrag == FlsAuftrag)
                this.FlsAuftrag = null;
            FlsAufträgeDeleted.Remove(FlsAuftrag);
        }
        /// <summary>
        /// With an FlsAuftrag, the span runs from the earliest operation start to the latest
        /// operation end, e.g. operations 08:00–10:00 and 09:00–12:00 give 08:00–12:00. Without
        /// one, it falls back to the Historie values, or null when there is no Historie.
        /// </summary>
        public void UpdateFaStartEnde()
        {
            FaStart = FlsAuftrag == null ? Historie?.FaStart : FlsAuftrag.FlsFapAgList.Values.Min(m => m.AgStart);
            FaEnde = FlsAuftrag == null ? Historie?.FaEnde : FlsAuftrag.FlsFapAgList.Values.Max(m => m.AgEnde);
        }
        /// <summary>
        /// Resets only the FlsAuftrag assignments; the copied order fields are left unchanged.
        /// </summary>
        public void Discard()
        {
            FlsAuftrag = null;
            FlsAufträgeDeleted.Clear();
        }
        /// <summary>
        /// Hier werden nur die wichtigsten Felder kopiert. Die restlichen Felder und insbesondere die Zergliederung muss das Programm selbst kopieren
        /// </summary>
        public override void SetVonVorlage(FlsDimensionElement<int, Fertigungsauftrag> Vorlage)
        {
            base.SetVonVorlage(Vorlage);
            // The template must be an FlsFertigungsauftrag; any other type leaves fa null and the
            // following lines throw.
            var fa = Vorlage as FlsFertigungsauftrag;
            FaNummer = fa.FaNummer;
            FaTyp = fa.FaTyp;
            FaArt = fa.FaArt;
            FaStatus = fa.FaStatus;
            FaVolleNummer = fa.FaVolleNummer;
            FaWerkbereichID = fa.FaWerkbereichID;
            FaZeichnungsnummer = fa.FaZeichnungsnummer;
            Liefertermin = fa.Liefertermin;
            ParentFaID = fa.ParentFaID;
            FapSollmenge = fa.FapSollmenge;
            TechnologieID = fa.TechnologieID;
            // The technology is looked up by number in this board's own technology dimension
            // instead of reusing the template's instance, and is then filled from the template's
            // technology.
            FlsTechnologie = Parent.Parent.FlsTechnologieDimension.GetDimensionElement(fa.FlsTechnologie.TechnologieNummer, null, false);
            FlsTechnologie.SetVonVorlage(fa.FlsTechnologie);
            // Marked valid only after all fields and the technology are set.
            SetValid();
        }
        protected override void SetVonWrappedElement()
        {
            base.SetVonWrappedElement();
            var fa = WrappedElement;
            FaNummer = fa.AuftragNummer;
            FaTyp = fa.FertigungsauftragTyp;
            FaArt = fa.Art;
            FaStatus = fa.Status;
            FaVolleNummer = fa.VolleNummer;
            FaWerkbereichID = fa.WerkbereichID;
            FaZeichnungsnummer = fa.ZeichnungsNummer;
            Liefertermin = fa.LieferFrist?.Datum;
            ParentFaID = fa.ParentFaID;
            // The planned quantity includes the additional quantity, e.g. Sollmenge 100 plus
            // Zusatzmenge 5 gives 105.
            FapSollmenge = fa.Sollmenge + fa.Zusatzmenge;
            TechnologieID = fa.Technologie.ID;
            // The technology element is filled with name and Werkbereich and marked valid before
            // this element is marked valid.
            FlsTechnologie = Parent.Parent.FlsTechnologieDimension.GetDimensionElement(fa.Technologie.Nummer, null, false);
            FlsTechnologie.TechnologieBezeichnung = fa.Technologie.Bezeichnung;
            FlsTechnologie.TechnologieWerkbereichID = fa.Technologie.WerkbereichID;
            FlsTechnologie.SetValid();
            SetValid();
        }
        protected override Fertigungsauftrag CreateWrappedElement()
        {
            // Loads the order by FaID; the call is timed in a measurement span named after this
            // method.
            using (DatabaseLibrary.Tools.Measure.UsingSpan("FlsFertigungsauftrag.CreateWrappedElement"))
                return new Fertigungsauftrag(FaID, true);
        }

        /// <summary>
        /// Bezeichnung, auf Wunsch mit Technologie Bezeichnung
        /// </summary>
        public string GetBezeichnung(bool Technologie)
            => FaVolleNummer
            + (Technologie && IsValid ? " • " : null)
            + ((Technologie && IsValid) ? FlsTechnologie.GetBezeichnung(true) : null);

        /// <summary>
        /// Text for log output: the board's text, then FaID, full number and attached FlsAuftragID
        /// (empty when none is attached).
        /// </summary>
        public override string ToString()
            => Parent.Parent.ToString()
            + " - FlsFertigungsauftrag FaID: " + FaID
            + ", FaVolleNummer: " + FaVolleNummer
            + ", FlsAuftragID: " + FlsAuftrag?.ID;
        #endregion

        #region Plantafel

        /// <summary>
        /// Only two dimensions are answered: this order via the base, or its technology by
        /// delegation; every other dimension ID gives null.
        /// </summary>
        public override IDimensionElement GetDimensionElement(PlantafelDimension PlantafelDimension, PlantafelKontext Kontext)
        {
            switch (PlantafelDimension.ID)
            {
                case (int)WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension.Enum.FlsFertigungsauftrag:
                    return base.GetDimensionElement(PlantafelDimension, Kontext);
                case (int)WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension.Enum.FlsTechnologie:
                    return FlsTechnologie.GetDimensionElement(PlantafelDimension, Kontext);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Appends the technology's dimension elements to the list returned by the base.
        /// </summary>
        public override List<IDimensionElement> GetDimensionElemente(PlantafelKontext Kontext)
        {
            var l = base.GetDimensionElemente(Kontext);
            l.AddRange(FlsTechnologie.GetDimensionElemente(Kontext));
            return l;
        }

        /// <summary>
        /// The parent row is the parent order looked up by ParentFaID in the same dimension; null
        /// for orders without a parent.
        /// </summary>
        public override IDimensionElement ParentZeile => ParentFaID != null ? Parent.GetDimensionElement(ParentFaID.Value, null, true) : null;

        /// <summary>
        /// The technology is added only for the long form when ZeigeTechnologie is set; the context
        /// must be an IFlsKontext or the cast throws.
        /// </summary>
        public override string GetBezeichnung(PlantafelKontext Kontext, bool Lang)
            => GetBezeichnung(Lang && ((IFlsKontext)Kontext).FlsEinstellungen.ZeigeTechnologie);

        public override object GetBeschreibung(PlantafelKontext Kontext, IDimensionBeschreibung ElementBeschreibung, out Func<object, string> Formatter)
        {
            // Formatter stays null unless a branch below sets it, so most values are shown as they
            // are.
            Formatter = null;
            if (ElementBeschreibung == DimensionBeschreibung.Nr)
                return FaNummer;
            if (ElementBeschreibung == DimensionBeschreibung.Bez || ElementBeschreibung == DimensionBeschreibung.BezNr)
                return FaVolleNummer;
            if (ElementBeschreibung == DimensionBeschreibung.WerkbereichNr)
            {
                // The Werkbereich is looked up on the great-grandparent; an unknown ID gives null
                // instead of throwing.
                if (!Parent.Parent.Parent.Werkbereiche.TryGetValue(FaWerkbereichID, out Werkbereich Wb))
                    return null;
                return Wb.Nummer;
            }
            if (ElementBeschreibung == DimensionBeschreibung.WerkbereichBez)
            {
                if (!Parent.Parent.Parent.Werkbereiche.TryGetValue(FaWerkbereichID, out Werkbereich Wb))
                    return null;
                return Wb.Bezeichnung;
            }
            if (ElementBeschreibung == DimensionBeschreibung.FaTyp)
                return FaTyp.Bezeichnung;
            if (ElementBeschreibung == DimensionBeschreibung.FaArt)
                return FaArt.Bezeichnung;
            if (ElementBeschreibung == DimensionBeschreibung.FaStatus)
                return FaStatus.Bezeichnung;
            // Customer and sales document data are shown only when the order has a delivery date
            // or is a customer order, and always come from the assignment with the earliest
            // delivery date.
            if (ElementBeschreibung == DimensionBeschreibung.BelegzuordnungKundeNr)
                return (Liefertermin != null || FaArt == FertigungsauftragArt.Kundenauftrag) ? BelegZuordnungMinLieferTermin?.KundenNummer : null;
            if (ElementBeschreibung == DimensionBeschreibung.BelegzuordnungKundeBez)
                return (Liefertermin != null || FaArt == FertigungsauftragArt.Kundenauftrag) ? BelegZuordnungMinLieferTermin?.KundenBez : null;
            // Number and name are joined with a space; null when there is no assignment.
            if (ElementBeschreibung == DimensionBeschreibung.BelegzuordnungKundeNrBez)
                return (Liefertermin != null || FaArt == FertigungsauftragArt.Kundenauftrag) && BelegZuordnungMinLieferTermin != null ? BelegZuordnungMinLieferTermin.KundenNummer + " " + BelegZuordnungMinLieferTermin.KundenBez : null;
            if (ElementBeschreibung == DimensionBeschreibung.BelegzuordnungVerkaufsbeleg)
                return (Liefertermin != null || FaArt == FertigungsauftragArt.Kundenauftrag) ? BelegZuordnungMinLieferTermin?.BelegVolleNummer : null;
            if (ElementBeschreibung == DimensionBeschreibung.Liefertermin)
            {
                // Formats the date as day.month.year without a time part.
                Formatter = o => ((DateTime?)o)?.ToString("dd.MM.yyyy");
                return Liefertermin;
            }
            if (ElementBeschreibung == DimensionBeschreibung.Zeichnungsnummer)
                return FaZeichnungsnummer;
            // Falls back to the Historie element's FlsAuftrag when none is attached here.
            if (ElementBeschreibung == DimensionBeschreibung.PlanungModus)
                return (FlsAuftrag ?? Historie?.FlsAuftrag)?.PlanungModus.Bezeichnung;
            if (ElementBeschreibung == DimensionBeschreibung.PrioritätsLevel1)
            {
                // The int priority is turned into its Bezeichnung through FlsPrioritätList when
                // the value is shown.
                Formatter = o => o is int ? Parent.Parent.Parent.FlsPrioritätList[(int)o].Bezeichnung : null;
                // Without an FlsAuftrag the value is 0.
                return FlsAuftrag?.PrioritätLevel1?.Priorität ?? 0;
            }
            if (ElementBeschreibung == DimensionBeschreibung.PrioritätsLevel2)
            {
                // Level 2 priority is a date and is formatted like the delivery date.
                Formatter = o => ((DateTime?)o)?.ToString("dd.MM.yyyy");
                return FlsAuftrag?.PrioritätLevel2;
            }
            if (ElementBeschreibung == DimensionBeschreibung.PrioritätsLevel3)
            {
                Formatter = o => o is int ? Parent.Parent.Parent.FlsPrioritätList[(int)o].Bezeichnung : null;
                return FlsAuftrag?.PrioritätLevel3?.Priorität ?? 0;
            }
            // Article fields are taken from the technology using Nr, Bez or BezNr, and the
            // technology's call also supplies the Formatter.
            if (ElementBeschreibung == DimensionBeschreibung.ArtikelNr)
                return FlsTechnologie?.GetBeschreibung(Kontext, DimensionBeschreibung.Nr, out Formatter);
            if (ElementBeschreibung == DimensionBeschreibung.ArtikelBez)
                return FlsTechnologie?.GetBeschreibung(Kontext, DimensionBeschreibung.Bez, out Formatter);
            if (ElementBeschreibung == DimensionBeschreibung.ArtikelBezNr)
                return FlsTechnologie?.GetBeschreibung(Kontext, DimensionBeschreibung.BezNr, out Formatter);
            // Descriptions not handled here give null.
            return null;
        }

        #endregion
    }
}
