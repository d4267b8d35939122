/*
 * Builds and paints the row side of a time-based planning board. ZeilenObjektCollection loads the
 * row dimension elements and drops filtered ones. It adds any missing ancestor rows, links
 * everything into a sorted tree under a hidden root, and groups top-level rows under
 * ZeilenGruppenObjekt header rows. Callers run InitZeilenObjekte first, then SetDatenElemente,
 * which also resets the view. InitVisibleView runs per scroll position before DrawKopf or
 * DrawTafel, and those paint only rows that are initialized and visible. ZeitObjekt is one cell of
 * the time header: it turns its start and end times into a pixel span, supplies guide-line
 * positions and draws its label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using DatabaseLibrary.Tools;
using DatabaseLibrary;
using WindowsControlLibrary.Base;

#nullable enable

namespace WindowsControlLibrary.BaseControls.PlantafelControl
{
    public class ZeilenObjektCollection
    {
        #region Fieldss
        /// <summary>
        /// Hidden root of the tree, never drawn. Its Children receive the group header rows plus
        /// top-level rows whose grouping description is null.
        /// </summary>
        private readonly ZeilenObjekt rootObjekt;
        /// <summary>
        /// Maps each row dimension element to its row object, one per element. InitZeilenObjekte
        /// relies on it to find parents, and SetDatenElemente relies on it to route data elements.
        /// Add throws if an element arrives twice.
        /// </summary>
        private readonly Dictionary<IDimensionElement, ZeilenDimensionObjekt> dimensionObjekte = new();
        internal readonly Dictionary<string, (int height, bool showObjects)> cache = new();
        #endregion

        #region Constructors
        public ZeilenObjektCollection(PlantafelKontext Kontext)
        {
            this.Kontext = Kontext;
            this.rootObjekt = new ZeilenObjekt(this, null, null, null); // Das RootObjekt der Struktur. Das eigentliche Objekt wird hier nicht angezeigt
        }
        #endregion

        #region Properties
        public PlantafelKontext Kontext { get; }
        /// <summary>
        /// Set at the end of InitZeilenObjekte. It becomes true as soon as any row object has at
        /// least one child.
        /// </summary>
        public bool DimensionObjekteMitBaumstruktur { get; private set; }
        /// <summary>
        /// Enumeration order is: every dimension row object in dictionary order, then the group
        /// objects directly under the root, then whatever the root's ChildrenRekursiv yields. The
        /// sequence is rebuilt lazily on each access.
        /// </summary>
        public IEnumerable<ZeilenObjekt> ZeilenObjekteRekursiv
        {
            get
            {
                if (rootObjekt != null)
                    return dimensionObjekte.Values.Cast<ZeilenObjekt>().Concat(rootObjekt.Children.Where(w => w is ZeilenGruppenObjekt)).Concat(rootObjekt.ChildrenRekursiv());
                return Array.Empty<ZeilenObjekt>();
            }
        }
        /// <summary>
        /// Reset sets this back to 0; otherwise it is written from inside the assembly.
        /// </summary>
        public int Height { get; internal set; }
        #endregion

        #region Methods
        /// <summary>
        /// Rebuilds the whole row tree. The steps run in order: filter, add ancestors, link
        /// parents, sort, group, then number children. Each step depends on the dictionary the
        /// previous one filled.
        /// </summary>
        public void InitZeilenObjekte()
        {
            using var span = Measure.UsingSpan("ZeilenObjektCollection.InitZeilenObjekte");
            this.Reset();

            // Objekte erstellen
            var dimensionEinstellungen = this.Kontext.PlantafelDimensionEinstellungen;
            // A blank filter becomes null, which turns text filtering off. Otherwise it is
            // lowercased once so the comparisons below are case-insensitive.
            var filter = string.IsNullOrWhiteSpace(Kontext.PlantafelEinstellungen.ZeilenTextFilter) ? null : Kontext.PlantafelEinstellungen.ZeilenTextFilter.ToLower();
            foreach (var element in this.Kontext.LadeDimensionElemente(this.Kontext.ZeilenDimension))
            {
                // The flag is cleared first so no state from an earlier build survives. Each skip
                // branch below sets it again.
                element.ZeileIsAusgefiltert = false;
                if (element.DimensionElementIsAusgefiltert)
                {
                    element.ZeileIsAusgefiltert = true;
                    continue;
                }
                else if (!dimensionEinstellungen.ShowAusgeblendeteZeilen && element.Einstellungen.ZeileIsAusgeblendet)
                {
                    element.ZeileIsAusgefiltert = true;
                    continue;
                }
                else if (element.ZeileIsAusgefiltertPrev(this.Kontext))
                {
                    element.ZeileIsAusgefiltert = true;
                    continue;
                }
                var beschreibung1 = PlantafelTools.GetBeschreibung(element, this.Kontext, dimensionEinstellungen, PlantafelTools.BeschreibungTyp.ZeilenBezeichnung1);
                var beschreibung2 = PlantafelTools.GetBeschreibung(element, this.Kontext, dimensionEinstellungen, PlantafelTools.BeschreibungTyp.ZeilenBezeichnung2);
                var beschreibung3 = PlantafelTools.GetBeschreibung(element, this.Kontext, dimensionEinstellungen, PlantafelTools.BeschreibungTyp.ZeilenBezeichnung3);

                // A row is dropped only when a filter exists and none of the three descriptions
                // contains it; a null description counts as no match. Example: filter "abc" with
                // description 1 "XABCY" gives "xabcy", which contains "abc", so the row stays.
                element.ZeileIsAusgefiltert = filter != null && beschreibung1?.ToLower().Contains(filter) != true && beschreibung2?.ToLower().Contains(filter) != true && beschreibung3?.ToLower().Contains(filter) != true;
                if (element.ZeileIsAusgefiltert)
                    continue;

                this.dimensionObjekte.Add(element, new ZeilenDimensionObjekt(this, element, beschreibung1, beschreibung2, beschreibung3));
            }
            // Repeats until no new ancestors appear. Each pass takes the parents of all known rows
            // that are not yet keys; Except yields each parent only once. Example: only C passes
            // the filter, with chain C→B→A. Pass one adds B, pass two adds A, and pass three finds
            // nothing.
            while (true)
            {
                var neueZeilen = this.dimensionObjekte.Select(s => s.Key.ParentZeile).Where(w => w != null).Except(this.dimensionObjekte.Keys).Select(s => new ZeilenDimensionObjekt(this, s!, PlantafelTools.GetBeschreibung(s, this.Kontext, dimensionEinstellungen, PlantafelTools.BeschreibungTyp.ZeilenBezeichnung1),
                    PlantafelTools.GetBeschreibung(s, this.Kontext, dimensionEinstellungen, PlantafelTools.BeschreibungTyp.ZeilenBezeichnung2),
                    PlantafelTools.GetBeschreibung(s, this.Kontext, dimensionEinstellungen, PlantafelTools.BeschreibungTyp.ZeilenBezeichnung3)));
                if (neueZeilen.Count() <= 0)
                    break;

                // The lazy query reads the dictionary, so it is copied to a list before the
                // dictionary is changed. Ancestors are shown even if they were filtered out
                // themselves, so their flag is cleared.
                foreach (var neueZeile in neueZeilen.ToList())
                {
                    neueZeile.ZeilenElement.ZeileIsAusgefiltert = false;
                    this.dimensionObjekte.Add(neueZeile.ZeilenElement, neueZeile);
                }
            }
            
            // Baumstruktur aufbauen
            var neueRootElemente = new List<ZeilenDimensionObjekt>();
            // Iterates over a snapshot. The indexer lookup succeeds because the loop above
            // guarantees every ParentZeile is already a key.
            foreach (var zeilenObjekt in this.dimensionObjekte.Values.ToList())
            {
                if(zeilenObjekt.ZeilenElement.ParentZeile != null)
                {
                    this.dimensionObjekte[zeilenObjekt.ZeilenElement.ParentZeile!].Children.Add(zeilenObjekt);
                }
                else
                {
                    neueRootElemente.Add(zeilenObjekt);
                }
            }

            // Sortreihenfolge
            var index = 0;
            // SetSortIndizes yields the elements in display order. Numbering them 0, 1, 2… stores
            // that order in ZeilenSortIndex.
            var renderTargets = PlantafelTools.SetSortIndizes(Kontext, this.dimensionObjekte.Keys, dimensionEinstellungen.ZeilenSortierung, dimensionEinstellungen.ZeilenSortierungAbwärts);
            foreach (var element in renderTargets)
            {
                element.ZeilenSortIndex = index++;
            }
            foreach (var element in this.dimensionObjekte.Values)
            {
                // The cast works because only ZeilenDimensionObjekt instances have been added to
                // these Children lists at this point.
                element.Children.Sort((a, b) => (a as ZeilenDimensionObjekt)!.ZeilenElement.ZeilenSortIndex.CompareTo(((b as ZeilenDimensionObjekt)!).ZeilenElement.ZeilenSortIndex));
            }

            // Sortierung Levels
            index = 0;
            // Level elements are numbered the same way, giving them LevelSortIndex values in
            // display order.
            var levelKopfLevelTargets = PlantafelTools.SetSortIndizes(Kontext, Kontext.LadeDimensionElemente(Kontext.LevelDimension), dimensionEinstellungen.LevelSortierung, dimensionEinstellungen.LevelSortierungAbwärts);
            foreach (var element in levelKopfLevelTargets)
            {
                element.LevelSortIndex = index++;
            }

            // Gruppierung ohne Objekte
            foreach (var gruppe in neueRootElemente.GroupBy(g => PlantafelTools.GetBeschreibung(g.ZeilenElement, this.Kontext, dimensionEinstellungen, PlantafelTools.BeschreibungTyp.ZeilenGruppierung)).OrderBy(o => o.Key?.StartsWith("(") ?? false).ThenBy(o => o.Key))
            {
                // Groups are ordered with keys not starting with "(" first, then by key, and null
                // sorts before text. Example: keys "B", "(x)" and null come out as null, "B",
                // "(x)". The null group's rows go straight under the root; every other key gets
                // its own header row.
                if(gruppe.Key != null)
                {
                    var sectionPanel = new ZeilenGruppenObjekt(this, gruppe.Key);
                    sectionPanel.Children.AddRange(gruppe.OrderBy(o => o.ZeilenElement.ZeilenSortIndex));
                    this.rootObjekt.Children.Add(sectionPanel);
                }
                else
                {
                    this.rootObjekt.Children.AddRange(gruppe.OrderBy(o => o.ZeilenElement.ZeilenSortIndex));
                }
            }
            
            // Baum aufbauen
            foreach(var parent in this.ZeilenObjekteRekursiv)
            {
                // Index is the child's position in its parent's Children list, counted from 0
                // after sorting.
                int childIndex = 0;
                foreach(var childObjekt in parent.Children)
                {
                    childObjekt.Parent = parent;
                    childObjekt.Index = childIndex++;
                }
            }

            // Gibt es Objekte mit Children? Dann alle Objekte mit Baumstruktur darstellen.
            this.DimensionObjekteMitBaumstruktur = dimensionObjekte.Values.Any(a => a.Children.Count > 0);
        }

        /// <summary>
        /// Clears the data of every row, then groups the loaded data elements by their row element.
        /// Each group goes to the matching row object. Elements whose row is null or not in the
        /// dictionary are not assigned. Returns Height after resetting every row's view.
        /// </summary>
        public int SetDatenElemente()
        {
            using var span = Measure.UsingSpan("ZeilenObjektCollection.SetDatenElemente");
            foreach(var element in this.dimensionObjekte.Values)
            {
                element.ResetDatenElemente();
            }
            foreach(var grp in this.Kontext.LadeDatenElemente().GroupBy(g => g.GetDimensionElement(this.Kontext.ZeilenDimension, this.Kontext)))
            {
                if (grp.Key != null && this.dimensionObjekte.TryGetValue(grp.Key, out var parentObject))
                {
                    parentObject.SetDatenElemente(grp);
                }
            }
            
            return ResetView();
            
        }
        /// <summary>
        /// Initializes only rows that overlap the vertical window, edges included. Example:
        /// LocationY 100, Height 20, offset 110, graphics height 50. Then 120 ≥ 110 and 100 ≤ 160,
        /// so the row is initialized. ViewChanged is raised once if any row reports a change.
        /// </summary>
        public int InitVisibleView(Size GraphicsSize, Point ScrollOffset, out bool ViewChanged)
        {
            using var span = Measure.UsingSpan("ZeilenObjektCollection.InitVisibleView");
            ViewChanged = false;
            foreach (var zeilenObjekt in this.ZeilenObjekteRekursiv)
            {
                if (zeilenObjekt.LocationY + zeilenObjekt.Height >= ScrollOffset.Y && zeilenObjekt.LocationY <= ScrollOffset.Y + GraphicsSize.Height)
                {
                    ViewChanged |= zeilenObjekt.InitView();
                }
            }
            
            if (ViewChanged)
            {
                this.ViewChanged?.Invoke(this, null!);
            }
            return Height;
        }

        public int ResetView()
        {
            foreach (var zeilenObjekt in this.ZeilenObjekteRekursiv)
            {
                zeilenObjekt.ResetView();
            }
            return Height;
        }

        /// <summary>
        /// Clears the tree, the dictionary and Height. The cache dictionary is left untouched.
        /// </summary>
        public void Reset()
        {
            this.rootObjekt.Children.Clear();
            this.dimensionObjekte.Clear();
            this.Height = 0;
        }

        /// <summary>
        /// Draws the header part of each initialized, visible row except the root.
        /// </summary>
        public void DrawKopf(Graphics Graphics, Size GraphicsSize, Point MaxOffset, Point ScrollOffset)
        {
            foreach (var zeilen in this.ZeilenObjekteRekursiv.Where(w => w.ViewInitialized && w.IsVisible && w != this.rootObjekt))
            {
                zeilen.KopfObjekt.Draw(Graphics, GraphicsSize, ScrollOffset.Y, this.Kontext);
            }
        }

        public void DrawTafel(Graphics Graphics, Size GraphicsSize, Point MaxOffset, Point ScrollOffset, List<int> Hilfslinien)
        {
            // Pixel spans, in board coordinates, of weekend and holiday days within the visible
            // horizontal range.
            List<(int minPixel, int maxPixel)> specialDays = new();
            // Walks whole days from the day at the left scroll edge to the day at the right edge,
            // inclusive. The right edge is capped at MaxOffset.X.
            for (var day = this.Kontext.Offset2Zeit(ScrollOffset.X).Date; day <= this.Kontext.Offset2Zeit(Math.Min(ScrollOffset.X + GraphicsSize.Width, MaxOffset.X)).Date; day = day.AddDays(1))
            {
                if (WindowsControlLibrary.Misc.Util.IsWochenende(day.DayOfWeek) || Kontext.Feiertage.ContainsKey(day))
                {
                    specialDays.Add((this.Kontext.Zeit2Offset(day), this.Kontext.Zeit2Offset(day.AddDays(1))));
                }
            }

            foreach (var zeilen in this.ZeilenObjekteRekursiv.Where(w => w.ViewInitialized && w.IsVisible && w != this.rootObjekt))
            {
                // Dimension rows paint their background before the grey day shading, and group
                // rows paint theirs after it, so group headers cover the shading. Tag keeps the
                // bool returned by DrawBackground for the final pass.
                if (zeilen is ZeilenDimensionObjekt) zeilen.Tag = zeilen.DrawBackground(Graphics, GraphicsSize, MaxOffset, ScrollOffset);
                foreach (var i in specialDays)
                {
                    // The width is clipped at MaxOffset.X. Example: minPixel 900, maxPixel 1000
                    // and MaxOffset.X 950 give width 50. A day starting at or beyond the limit
                    // gives width ≤ 0 and is skipped.
                    var max = Math.Min(i.maxPixel, MaxOffset.X) - i.minPixel;
                    if (max > 0)
                    {
                        Graphics.FillRectangle(PlantafelTools.BrushGrau,
                            i.minPixel - ScrollOffset.X,
                            zeilen.LocationY - ScrollOffset.Y,
                            max,
                            zeilen.Height);
                    }
                }
                if (zeilen is ZeilenGruppenObjekt) zeilen.Tag = zeilen.DrawBackground(Graphics, GraphicsSize, MaxOffset, ScrollOffset);
            }
            
            foreach (var hilfslinie in Hilfslinien)
            {
                // Guide lines are shifted into screen coordinates and stop at MaxOffset.Y.
                Graphics.DrawLine(PlantafelTools.PenDarkGray, hilfslinie - ScrollOffset.X, 0, hilfslinie - ScrollOffset.X, Math.Min(GraphicsSize.Height + 1, MaxOffset.Y));
            }

            // Darkens everything left of the data-state time with translucent black.
            // ZeitDatenstand must have a value; reading Value on an empty nullable throws
            // InvalidOperationException.
            Graphics.FillRectangle(new SolidBrush(Color.FromArgb(50, 0, 0, 0)), new Rectangle(0, 0, this.Kontext.Zeit2Offset(this.Kontext.ZeitDatenstand!.Value) - ScrollOffset.X, GraphicsSize.Height));
            
            foreach (var zeilen in this.ZeilenObjekteRekursiv.Where(w => w.ViewInitialized && w.IsVisible && w != this.rootObjekt))
            {
                // Objects are drawn last, above shading, guide lines and darkening. Only rows
                // whose background call returned true draw them, and a non-bool Tag counts as
                // false.
                if ((zeilen.Tag as bool?) ?? false) zeilen.DrawObjekte(Graphics, GraphicsSize, MaxOffset, ScrollOffset);
            }
        }

        /// <summary>
        /// Hit test in board coordinates. Returns the first initialized, visible row whose range
        /// [LocationY, LocationY + Height) contains OffsetY, or null.
        /// </summary>
        public ZeilenObjekt? GetZeilenObjekt(int OffsetY)
        {
            foreach (var zeilen in this.ZeilenObjekteRekursiv.Where(w => w.ViewInitialized && w.IsVisible && w != this.rootObjekt))
            {
                if (OffsetY >= zeilen.LocationY && OffsetY < zeilen.LocationY + zeilen.Height)
                {
                    return zeilen;
                }
            }
            return null;
        }

        public ZeilenDimensionObjekt? GetZeilenObjekt(IDimensionElement ZeilenElement)
        {
            if (this.dimensionObjekte.TryGetValue(ZeilenElement, out var objekt))
                return objekt;
            return null;
        }

        /// <summary>
        /// Searches the data objects of all level objects in initialized rows. A match is either
        /// the element itself or, when IncludeAnyParents is set, an element that has FokusElement
        /// as any ancestor according to HasParentAny. Returns the first hit or null.
        /// </summary>
        public DatenObjekt? GetDatenObjekt(IFokusElement FokusElement, bool IncludeAnyParents = false)
        {
            return this.dimensionObjekte.Values
                .Where(w => w.ViewInitialized)
                .SelectMany(s => s.LevelObjekte
                .SelectMany(a => a.DatenObjekte))
                .Where(w => w.DatenElement == FokusElement || (IncludeAnyParents && PlantafelTools.HasParentAny(w.DatenElement, this.Kontext, FokusElement)))
                .FirstOrDefault();
        }

        #endregion

        /// <summary>
        /// Raised by InitVisibleView with null event args.
        /// </summary>
        public event EventHandler? ViewChanged;
    }

    /// <summary>
    /// Header row for one grouping description, passed as its label. It alternates dark blue and
    /// dark yellow through IsGerade and uses the same brush on the board side.
    /// </summary>
    public class ZeilenGruppenObjekt : ZeilenObjekt
    {
        public ZeilenGruppenObjekt(ZeilenObjektCollection Parent, string Bezeichnung) : base(Parent, Bezeichnung, null, null)
        {
        }

        public override Brush BackgroundKopf => IsGerade ? PlantafelTools.BrushBlauSehrDunkel : PlantafelTools.BrushGelbSehrDunkel;
        public override Brush BackgroundTafel => BackgroundKopf;
    }

    /// <summary>
    /// One time-header cell. It owns a font and a brush, so it must be disposed.
    /// </summary>
    public class ZeitObjekt : IDisposable
    {
        #region Fields
        private readonly string bezeichnung;
        private readonly Font font;
        private readonly SolidBrush fontBrush;
        private readonly DateTime startzeit;

        #endregion

        #region Constructors
        public ZeitObjekt(ZeitObjektCollection ZeitObjekte, DateTime Start, DateTime Ende, string Bezeichnung, float FontSize, Color FontColor)
        {
            this.ZeitObjekte = ZeitObjekte;
            this.bezeichnung = Bezeichnung;
            this.font = new Font("Arial", FontSize);
            this.fontBrush = new SolidBrush(FontColor);
            this.startzeit = Start;
            this.LocationX = this.ZeitObjekte.Kontext.Zeit2Offset(Start);
            // Width is the pixel distance between the end and start times. It is 0 when both map
            // to the same offset, and Draw then skips the cell.
            this.Width = this.ZeitObjekte.Kontext.Zeit2Offset(Ende) - this.LocationX;
        }
        #endregion

        #region Properties

        public ZeitObjektCollection ZeitObjekte { get; set; }
        public int LocationX { get; set; }
        public int Width { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// The start line is always added, except in Stunde_klein mode, where only hours divisible
        /// by 6 get one. Woche_groß adds six daily lines and Tag_groß adds three quarter-day lines.
        /// Example: Tag_groß, LocationX 1000, 96 px per day gives 1000, 1024, 1048, 1072.
        /// </summary>
        public List<int> GetHilfslinien()
        {
            var result = new List<int>();
            if (this.ZeitObjekte.Kontext.Zeitanzeigemodus != Zeitanzeigemodus.Stunde_klein || this.startzeit.Hour % 6 == 0)
            {
                result.Add(this.LocationX);
            }
            if (this.ZeitObjekte.Kontext.Zeitanzeigemodus == Zeitanzeigemodus.Woche_groß)
            {
                for (int step = 1; step < 7; step++)
                {
                    result.Add(this.LocationX + step * this.ZeitObjekte.Kontext.BreitePixelPerDay);
                }
            }
            else if (this.ZeitObjekte.Kontext.Zeitanzeigemodus == Zeitanzeigemodus.Tag_groß)
            {
                for (int step = 1; step < 4; step++)
                {
                    result.Add(this.LocationX + (int)(step * this.ZeitObjekte.Kontext.BreitePixelPerDay / 4d));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false without drawing when the cell has no width or lies completely outside the
        /// visible width.
        /// </summary>
        public bool Draw(Graphics Graphics, Size GraphicsSize, int ScrollOffsetX)
        {
            Rectangle cellRect = new Rectangle(this.LocationX, 0, this.Width, GraphicsSize.Height - 1);
            cellRect.Offset(new Point(-ScrollOffsetX, 0));

            if (cellRect.Width == 0 || cellRect.Right < 0 || cellRect.Left > GraphicsSize.Width)
                return false;

            Graphics.FillRectangle(PlantafelTools.BrushWhite, cellRect);
            Graphics.DrawRectangle(PlantafelTools.PenBlack, cellRect);

            if (this.ZeitObjekte.Kontext.Zeitanzeigemodus == Zeitanzeigemodus.Tag_groß)
            {
                Graphics.DrawString(this.bezeichnung, this.font, this.fontBrush, new Rectangle(cellRect.X, cellRect.Y, cellRect.Width, cellRect.Height - 16), PlantafelTools.StringFormatCenter);

                // Quarter-day-wide label box starting 9/24 of a day before the cell end, below a
                // 16 px band. Example: a one-day cell 96 px wide gives a box from 60 to 84, i.e.
                // 15:00–21:00, centred on 18:00. Each 24 px shift left then centres 12:00 and
                // 06:00.
                var detailRect = new Rectangle(cellRect.X + this.Width - (int)(this.ZeitObjekte.Kontext.BreitePixelPerDay * 9d / 24), cellRect.Y + 16, (int)(this.ZeitObjekte.Kontext.BreitePixelPerDay / 4d), cellRect.Height - 16);
                Graphics.DrawString("18:00", this.font, PlantafelTools.BrushDarkGray, detailRect, PlantafelTools.StringFormatCenter);
                detailRect.X -= (int)(this.ZeitObjekte.Kontext.BreitePixelPerDay / 4d);
                Graphics.DrawString("12:00", this.font, PlantafelTools.BrushDarkGray, detailRect, PlantafelTools.StringFormatCenter);
                detailRect.X -= (int)(this.ZeitObjekte.Kontext.BreitePixelPerDay / 4d);
                Graphics.DrawString("06:00", this.font, PlantafelTools.BrushDarkGray, detailRect, PlantafelTools.StringFormatCenter);
            }
            else
            {
                Graphics.DrawString(this.bezeichnung, this.font, this.fontBrush, cellRect, PlantafelTools.StringFormatCenter);
            }
            return true;
        }


        #endregion
        #region IDisposable
        public void Dispose()
        {
            this.fontBrush.Dispose();
            this.font.Dispose();
        }

        #endregion
    }
}
