/*
 * Models one production-order operation within scheduling. It keeps the operation's bookings keyed
 * by booking ID and derives setup and process minutes from the bookings that are not deleted.
 * Start and end times come from its own bookings, or, once the operation has begun, from its
 * Historie counterpart. Label, dimension and focus queries are answered by walking up the Parent
 * chain. The minute sums are computed lazily and cached, and only Discard resets them, so bookings
 * added or removed later leave earlier results in place until Discard runs.
 */
using PPS.Fertigungsaufträge;
using PPS.Fertigungsaufträge.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.BaseControls.PlantafelControl;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
namespace PPS.Planung.Terminierung.FlsTerminierung.Datenklassen
{
    public class FlsFapAg : IFokusElement
    {
        /// <summary>
        /// Loaded on first access of FapAg and kept after that; Discard does not reset it.
        /// </summary>
        private FertigungsauftragPosition _fapAg;

        /// <summary>
        /// A null value means the sum has not been computed yet.
        /// </summary>
        int? _tsMinuten;
        int? _tpMaxMinuten;
        int? _twpMinuten;
        int? _tmpMinuten;

        public FlsFapAg(FlsAuftrag Parent, int FapAgID, int TechPosID)
        {
            this.Parent = Parent;
            this.FapAgID = FapAgID;
            this.TechPosID = TechPosID;
        }


        public int FapAgID { get; }

        public int TechPosID { get; }

        public string FapPositionsnummer { get; internal set; }

        public WertEinheit FapSollmenge { get; internal set; }

        public FapStatus FapAgStatus { get; internal set; }

        public int AgID { get; internal set; }

        public FlsArbeitsgang FlsArbeitsgang { get; internal set; }

        public decimal TQ { get; internal set; }

        public decimal TT { get; internal set; }

        public FlsAuftrag Parent { get; }

        /// <summary>
        /// Add throws ArgumentException when a booking ID is already present.
        /// </summary>
        readonly Dictionary<long, FlsBelegung> flsBelegungList = new Dictionary<long, FlsBelegung>();
        public Dictionary<long, FlsBelegung>.ValueCollection FlsBelegungList { get => flsBelegungList.Values; }

        public FlsFapAg Historie { get; internal set; }

        /// <summary>
        /// The history flag is read from the object four Parent levels up.
        /// </summary>
        public bool IsHistorie => Parent.Parent.Parent.Parent.IsHistorie;

        public bool AgBegonnen
        {
            get
            {
                // A history instance counts as begun once it has its own bookings, and a live
                // instance once its Historie has bookings. A null Historie gives null > 0, which
                // is false. A completed order or position always counts as begun.
                return (((Parent.Parent.Parent.Parent.IsHistorie && FlsBelegungList.Count > 0) ||
                        (!Parent.Parent.Parent.Parent.IsHistorie && Historie?.FlsBelegungList.Count > 0) ||
                        Parent.Parent.FaStatus == FertigungsauftragStatus.Abgeschlossen ||
                        FapAgStatus == FapStatus.Abgeschlossen));
            }
        }

        public DateTime? AgStart { get; set; }
        public DateTime? AgEnde { get; set; }

        public DateTime? TpStart { get; set; }

        public FertigungsauftragPosition FapAg
        {
            get
            {
                try
                {
                    // Single throws when no position, or more than one, has this ID. That error is
                    // wrapped in the translated message below, and nothing is cached.
                    if (_fapAg == null)
                        _fapAg = Parent.Parent.WrappedElement.GetDirekteAGPositionen().Where(w => w.ID == FapAgID).Single();
                    return _fapAg;
                }
                catch (Exception ex)
                {
                    throw new Exception(Sprachtools.Translate("Der Abruf der Position '{0}' des Auftrags '{1}' hat einen Fehler verursacht. Möglicherweise wurden die Position oder der Auftrag zwischenzeitlich gelöscht oder die Daten sind defekt.", FapPositionsnummer, Parent.Parent.FaVolleNummer), ex);
                }
            }
        }

        public int TsMinuten
        {
            get
            {
                if (!_tsMinuten.HasValue)
                {
                    // Sum over no matching bookings gives 0. Any matching booking with a null
                    // NettoMinuten throws InvalidOperationException.
                    _tsMinuten = FlsBelegungList.Where(w => w.Deleted == false && w.Arbeitsschritt == Arbeitsschritt.Rüsten).Sum(s => s.NettoMinuten.Value);
                }
                return _tsMinuten.Value;
            }
        }

        public int TpMaxMinuten
        {
            get
            {
                if (!_tpMaxMinuten.HasValue)
                {
                    _tpMaxMinuten = FlsBelegungList.Where(w => w.Deleted == false && w.Arbeitsschritt == Arbeitsschritt.Durchlauf).Sum(s => s.NettoMinuten.Value);
                }
                return _tpMaxMinuten.Value;
            }
        }

        public int TwpMinuten
        {
            get
            {
                if (!_twpMinuten.HasValue)
                {
                    // Multiplies by the Belegungsgrad of the first human-resource assignment. For
                    // example, 120 minutes at a Belegungsgrad of 0.5 gives 60. With no such
                    // assignment the product is null and becomes 0. The cast truncates, so 33.3
                    // becomes 33.
                    _twpMinuten = (int)((TpMaxMinuten *
                                        FlsBelegungList.Where(w => w.Deleted == false && w.Arbeitsschritt == Arbeitsschritt.Durchlauf).SelectMany(s => s.FlsZuordnungList).Where(w => w.RessourceBeauftragt.WrappedElement?.FapTyp.IsHumanRessource ?? false).FirstOrDefault()?.Belegungsgrad) ?? 0M);
                }
                return _twpMinuten.Value;
            }
        }

        public int TmpMinuten
        {
            get
            {
                if (!_tmpMinuten.HasValue)
                {
                    // "== false" drops assignments whose WrappedElement is null, while the human
                    // case above maps them to false.
                    _tmpMinuten = (int)((TpMaxMinuten *
                                        FlsBelegungList.Where(w => w.Deleted == false && w.Arbeitsschritt == Arbeitsschritt.Durchlauf).SelectMany(s => s.FlsZuordnungList).Where(w => w.RessourceBeauftragt.WrappedElement?.FapTyp.IsHumanRessource == false).FirstOrDefault()?.Belegungsgrad) ?? 0M);
                }
                return _tmpMinuten.Value;
            }
        }

        public void AddBelegung(FlsBelegung FlsBelegung)
        {
            flsBelegungList.Add(FlsBelegung.ID, FlsBelegung);
        }

        public void RemoveBelegung(FlsBelegung FlsBelegung, bool CheckRemoveFromParent = true)
        {
            flsBelegungList.Remove(FlsBelegung.ID);
            // Once the last booking is removed, the operation removes itself from the parent's
            // list, and Deleted then reports true.
            if (CheckRemoveFromParent && flsBelegungList.Count == 0)
                Parent.FlsFapAgList.Remove(FapAgID);

        }

        /// <summary>
        /// Clears the bookings and the cached sums, but leaves AgStart, AgEnde, TpStart and the
        /// cached position untouched.
        /// </summary>
        public void Discard()
        {
            flsBelegungList.Clear();
            _tsMinuten = null;
            _twpMinuten = null;
            _tmpMinuten = null;
            _tpMaxMinuten = null;

        }

        public void UpdateAgStartEnde()
        {
            // When the operation has not begun, or this is history, AgStart is the earliest gross
            // start of the live bookings. Here IsOffen != true also keeps bookings whose IsOffen
            // is null. Once begun, it is the earlier of the history start and the earliest
            // sub-order booking.
            AgStart = (IsHistorie || !AgBegonnen) ? FlsBelegungList.Where(w => w.Deleted == false && w.IsOffen != true).Min(m => m.BruttoStart) : Util.Min(Historie?.AgStart, FlsBelegungList.Where(w => w.Deleted == false && w.Arbeitsschritt == Arbeitsschritt.Unterauftrag).Min(m => m.BruttoStart));
            // Begun operations take the larger of the history end and the latest sub-order end,
            // so new sub-order bookings can push the end later than the history end.
            AgEnde = (IsHistorie || !AgBegonnen) ? FlsBelegungList.Where(w => w.Deleted == false && w.IsOffen != true).Max(m => m.BruttoEnde) : Util.Max(Historie?.AgEnde, FlsBelegungList.Where(w => w.Deleted == false && w.Arbeitsschritt == Arbeitsschritt.Unterauftrag).Max(m => m.BruttoEnde));

            // Unlike AgStart, this uses IsOffen == false, which excludes bookings with a null
            // IsOffen, and it also skips setup bookings. Once begun, it copies the history value.
            TpStart = (IsHistorie || !AgBegonnen) ? FlsBelegungList.Where(w => w.Deleted == false && w.IsOffen == false && w.Arbeitsschritt != Arbeitsschritt.Rüsten).Min(m => m.BruttoStart) : Historie?.TpStart;

        }


        public string GetBezeichnung(bool Ag)
        {
            // Joining null adds nothing, so with Ag false the result is only the position shortcut
            // and number.
            return Parent.Parent.FaArt.KürzelPosition + " " + FapPositionsnummer + (Ag ? " • " : null) + (Ag ? FlsArbeitsgang.GetBezeichnung(true) : null);
        }

        public override string ToString()
        {
            return Parent.ToString() + " | FlsFapAg - FapAgID: " + FapAgID.ToString() + ", TechPosID: " + TechPosID.ToString() + ", FlsArbeitsgang: " + FlsArbeitsgang?.ToString();

        }

        public IDimensionElement GetDimensionElement(WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension PlantafelDimension, PlantafelKontext Konfiguration)
        {
            // Order and technology dimensions are answered by the order object two levels up, and
            // the operation dimension by FlsArbeitsgang. Any other dimension gets null.
            switch (PlantafelDimension.ID)
            {
                case (int)WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension.Enum.FlsFertigungsauftrag:
                case (int)WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension.Enum.FlsTechnologie:
                    return Parent.Parent.GetDimensionElement(PlantafelDimension, Konfiguration);
                case (int)WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimension.Enum.FlsArbeitsgang:
                    return FlsArbeitsgang.GetDimensionElement(PlantafelDimension, Konfiguration);
                default:
                    return null;
            }
        }

        public List<IDimensionElement> GetDimensionElemente(PlantafelKontext Konfiguration)
        {
            // The operation is appended to the list that the order level returns.
            var Result = Parent.Parent.GetDimensionElemente(Konfiguration);
            Result.Add(FlsArbeitsgang);
            return Result;
        }

        IFokusElement IFokusElement.ParentOther => null;

        public string GetBezeichnung(PlantafelKontext Konfiguration, bool Lang)
        {
            // Throws InvalidCastException when Konfiguration is not an IFlsKontext. The operation
            // name is added only for long labels when the setting allows it.
            return GetBezeichnung(Lang && ((IFlsKontext)Konfiguration).FlsEinstellungen.ZeigeArbeitsgang);
        }



        #region IFokusElement Members

        /// <summary>
        /// Also true once this instance has left the parent's list, for example after
        /// RemoveBelegung removed its last booking.
        /// </summary>
        public bool Deleted => Parent.Deleted || (Parent.FlsFapAgList.Values.Contains(this) == false);

        #endregion
    }
}
