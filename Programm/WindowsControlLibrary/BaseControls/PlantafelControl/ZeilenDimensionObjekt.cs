/*
 * A plan-board row bound to one dimension element. SetDatenElemente keeps the data elements that
 * overlap the board's time range and are not filtered out, and discards the level grouping.
 * InitView builds the meta objects, groups the data by level element, stacks the levels vertically
 * and packs overlapping data objects into collision lanes; the result becomes the row Height.
 * DrawObjekte paints data objects first and then meta objects. GetDatenObjekt and GetMetaObjekt
 * hit-test them in reverse drawing order, so the topmost object wins.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using WindowsControlLibrary.BaseControls.PlantafelControl;

namespace WindowsControlLibrary.BaseControls.PlantafelControl {
    public class ZeilenDimensionObjekt :ZeilenObjekt {
        public ZeilenDimensionObjekt(ZeilenObjektCollection Parent, IDimensionElement ZeilenElement, string Bezeichnung1, string Bezeichnung2, string Bezeichnung3) : base(Parent, Bezeichnung1, Bezeichnung2, Bezeichnung3) {
            this.ZeilenElement = ZeilenElement;
        }

        public IDimensionElement ZeilenElement { get; }
        public List<IDatenElement> DatenElemente { get; } = new List<IDatenElement>();
        public List<LevelDimensionObjekt> LevelObjekte { get; private set; } = null;
        public List<MetaObjekt> MetaObjekte { get; private set; } = null;


        public override Brush BackgroundKopf {
            get {
                // Children of a dimension row inherit its brush. Rows under an even group
                // alternate dark blue and gray; all other rows alternate dark yellow and gray.
                if(Parent is ZeilenDimensionObjekt) return Parent.BackgroundKopf;
                if(Parent is ZeilenGruppenObjekt && Parent.IsGerade) {
                    if(IsGerade) return PlantafelTools.BrushBlauDunkel;
                    return PlantafelTools.BrushGrau;
                }
                if(IsGerade) return PlantafelTools.BrushGelbDunkel;
                return PlantafelTools.BrushGrau;
            }
        }
        /// <summary>
        /// Same scheme as the header brush, using the light blue, light yellow and white variants.
        /// </summary>
        public override Brush BackgroundTafel {
            get {
                if(Parent is ZeilenDimensionObjekt) return Parent.BackgroundTafel;
                if(Parent is ZeilenGruppenObjekt && Parent.IsGerade) {
                    if(IsGerade) return PlantafelTools.BrushBlauHell;
                    return PlantafelTools.BrushWhite;
                }
                if(IsGerade) return PlantafelTools.BrushGelbHell;
                return PlantafelTools.BrushWhite;
            }
        }

        public void SetDatenElemente(IEnumerable<IDatenElement> DatenElemente) {
            ResetDatenElemente();
            // Both times must be set, and the element must overlap the board range with inclusive
            // edges. Example: an element ending exactly at StartDatum is kept.
            this.DatenElemente.AddRange(DatenElemente.Where(w =>
                w.StartZeit != null && w.EndeZeit != null && w.EndeZeit >= ZeilenObjekte.Kontext.StartDatum && w.StartZeit <= ZeilenObjekte.Kontext.EndeZeitpunkt
                && !PlantafelTools.FokusElementIsAusgefiltert(w, ZeilenObjekte.Kontext)));
        }
        public void ResetDatenElemente() {
            DatenElemente.Clear();
            // Nulling LevelObjekte forces InitView to regroup. MetaObjekte are kept.
            LevelObjekte = null;
        }
        public override bool InitView() {
            // The base returns false when the row is hidden or already initialized, and then
            // nothing is recomputed.
            if(!base.InitView()) return false;

            using(DatabaseLibrary.Tools.Measure.UsingSpan("ZeilenDimensionObjekt.InitView", () => "ZeilenElement: " + ZeilenElement.GetBezeichnung(ZeilenObjekte.Kontext, false))) {
                if(MetaObjekte == null) MetaObjekte = ZeilenElement.GetMetaObjekte(ZeilenObjekte.Kontext.ZeilenDimension, ZeilenObjekte.Kontext);
                // Data is grouped by level element. Elements without a level element form a null
                // group, which sorts first through the -1 fallback.
                if(LevelObjekte == null) LevelObjekte = DatenElemente.GroupBy(g => g.GetDimensionElement(ZeilenObjekte.Kontext.LevelDimension, ZeilenObjekte.Kontext)).OrderBy(o => o.Key?.LevelSortIndex ?? -1).Select(s => new LevelDimensionObjekt(this, s.Key, s)).ToList();

                var metaobjektHöhe = ZeilenObjekte.Kontext.MetaObjektHöhe;
                var datenElemtHöhe = ZeilenObjekte.Kontext.DatenObjektHöhe;
                // Both offsets are fractions of ZeilenHöhe: setting / 5. Example: ZeilenHöhe 20
                // and KollisionVersatz 2 give 8 pixels; LevelVersatz 1 adds 4, giving 12.
                var kollisionVersatz = (int)(ZeilenObjekte.Kontext.ZeilenHöhe * (ZeilenObjekte.Kontext.KollisionVersatz / 5d));
                var levelVersatz = kollisionVersatz + (int)(ZeilenObjekte.Kontext.ZeilenHöhe * (ZeilenObjekte.Kontext.LevelVersatz / 5d));
                var randHöhe = ZeilenObjekte.Kontext.RandHöhe;
                // Row-wide meta objects sit at the top margin and have no level.
                foreach(var meta in MetaObjekte) meta.InitSize(this, null, randHöhe, metaobjektHöhe);
                for(int levelIndex = 0; levelIndex < LevelObjekte.Count; levelIndex++) {
                    var level = LevelObjekte[levelIndex];
                    foreach(var meta in level.MetaObjekte) meta.InitSize(this, level, randHöhe, metaobjektHöhe);
                    // Each entry holds the end time of the last object in that lane. Lane 0 starts
                    // at MinValue, so the first object always lands there.
                    List<DateTime> kollLanes = new List<DateTime>();
                    kollLanes.Add(DateTime.MinValue);
                    foreach(var item in level.DatenObjekte) {
                        int lane;
                        for(lane = 0; lane < kollLanes.Count; lane++) {
                            // First fit: an object takes the first lane whose previous object ends
                            // at or before its start. Example: 8–10 goes to lane 0, 9–11 to lane
                            // 1, and 10–12 back to lane 0.
                            if(kollLanes[lane] <= item.StartZeit) {
                                item.InitSize(this, level, randHöhe + metaobjektHöhe + 1 + lane * kollisionVersatz, datenElemtHöhe);
                                kollLanes[lane] = item.EndeZeit;
                                break;
                            }
                        }
                        // When no lane is free, a new lane is appended, offset by lane *
                        // kollisionVersatz.
                        if(lane == kollLanes.Count) {
                            kollLanes.Add(item.EndeZeit);
                            item.InitSize(this, level, randHöhe + metaobjektHöhe + 1 + lane * kollisionVersatz, datenElemtHöhe);
                        }
                    }
                    // The next level starts below this level's meta line, the gap pixel and any
                    // extra lanes. The level gap is added only between levels.
                    randHöhe += metaobjektHöhe + 1 + (kollLanes.Count - 1) * kollisionVersatz;
                    if(levelIndex < LevelObjekte.Count - 1) randHöhe += levelVersatz;
                }
                // Example: RandHöhe 4, MetaObjektHöhe 10, DatenObjektHöhe 16, one level with one
                // lane gives 15 + 16 + 4 = 35. The Height setter repositions the following rows
                // and updates the cache.
                Height = randHöhe + datenElemtHöhe + ZeilenObjekte.Kontext.RandHöhe;
            }
            return true;
        }
        public override void DrawObjekte(Graphics Graphics, Size GraphicsSize, Point MaxOffset, Point ScrollOffset) {
            base.DrawObjekte(Graphics, GraphicsSize, MaxOffset, ScrollOffset);
            // In tree mode, translucent black shades the element's recursive time span across the
            // data area below the meta line.
            if(ZeilenObjekte.DimensionObjekteMitBaumstruktur) {
                if(ZeilenElement.StartZeitRekursiv is DateTime startZeit && ZeilenElement.EndeZeitRekursiv is DateTime endeZeit) {
                    Rectangle r = new Rectangle();
                    r.X = ZeilenObjekte.Kontext.Zeit2Offset(startZeit);
                    r.Width = ZeilenObjekte.Kontext.Zeit2Offset(endeZeit) - r.X;
                    r.Y = LocationY + ZeilenObjekte.Kontext.RandHöhe + ZeilenObjekte.Kontext.MetaObjektHöhe + 1;
                    r.Height = Height - (r.Y - LocationY) - ZeilenObjekte.Kontext.RandHöhe;
                    r.Offset(-ScrollOffset.X, -ScrollOffset.Y);
                    Graphics.FillRectangle(new SolidBrush(Color.FromArgb(70, 0, 0, 0)), r);
                }
            }
            if(LevelObjekte != null) {
                // Data objects are drawn before meta objects, so meta objects appear on top.
                foreach(var meta in LevelObjekte.SelectMany(s => s.DatenObjekte)) meta.Draw(Graphics, GraphicsSize, ScrollOffset);
            }
            if(MetaObjekte != null) {
                foreach(var meta in MetaObjekte.Concat(LevelObjekte.SelectMany(s => s.MetaObjekte))) meta.Draw(Graphics, GraphicsSize, ScrollOffset);
            }
        }
        public DatenObjekt? GetDatenObjekt(Point Offset, DatenObjekt ? IgnoriertesObjekt = null) {
            if(!IsVisible || !ViewInitialized) return null;
            // Objects are tested in reverse drawing order, so the one painted last is found first.
            foreach(var item in LevelObjekte.SelectMany(s => s.DatenObjekte).Reverse()) {
                if(item != IgnoriertesObjekt) {
                    var r = item.Rectangle;
                    // Object rectangles are relative to their row. Offset must therefore be in
                    // unscrolled content coordinates, like LocationY.
                    r.Offset(0, item.ParentZeile?.LocationY ?? 0);
                    r.Inflate(1, 1); // Achtung: Das darf nicht im MetaObjekte sein, da diese um die Kante gepunkted dargestellt werden, um sie vom normalen Rectangle zu unterscheiden. Wird hier bei den Rändern der nachfolgende Bereich gefunden.
                    if(r.Contains(Offset)) return item;
                }
            }
            return null;
        }
        public MetaObjekt GetMetaObjekt(Point Offset) {
            if(!IsVisible || !ViewInitialized) return null;
            foreach(var meta in MetaObjekte.Concat(LevelObjekte.SelectMany(s => s.MetaObjekte)).Reverse()) {
                var r = meta.Rectangle;
                r.Offset(0, meta.ParentZeile?.LocationY ?? 0);
                r.Inflate(3, 3); // Etwas buffer nach aussen;
                if(r.Contains(Offset)) return meta;
            }
            return null;
        }
    }
}
