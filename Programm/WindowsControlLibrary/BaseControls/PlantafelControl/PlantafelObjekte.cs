/*
 * Defines the drawable items of a planning board. RechteckObjekt keeps a label and a time span,
 * turns them in InitSize into a row-relative rectangle through the context's Zeit2Offset, and
 * builds the basic tooltip. FokusObjekt draws a focusable element with colour, progress, border
 * and text, DatenObjekt adds the data element's own tooltip and messages, and MetaObjekt draws a
 * plain filled box. LangPfeilObjekt draws a routed blue connector between two DatenObjekte, and
 * PfeilObjekt draws a red arrow marker at a fixed point. InitSize has to run before drawing, since
 * positions add the parent row's Y and subtract the scroll offset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls.PlantafelControl;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace WindowsControlLibrary.BaseControls.PlantafelControl
{
    /// <summary>
    /// Connector from the right edge of StartObjekt to the left edge of EndeObjekt, ending in an
    /// arrowhead. Both objects need ParentZeile set by InitSize.
    /// </summary>
    public class LangPfeilObjekt
    {
        public LangPfeilObjekt(DatenObjekt StartObjekt, DatenObjekt EndeObjekt)
        {
            this.StartObjekt = StartObjekt;
            this.EndeObjekt = EndeObjekt;
        }

        public DatenObjekt StartObjekt { get; }

        public DatenObjekt EndeObjekt { get; }

        public void Draw(Graphics Graphics, Point ScrollOffset, PlantafelKontext Konfiguration)
        {
            var x = ScrollOffset.X;
            var y = ScrollOffset.Y;

            var startPoint = GetPoint(StartObjekt, true, Konfiguration.ZeilenHöhe);
            var endePoint = GetPoint(EndeObjekt, false, Konfiguration.ZeilenHöhe);

            // A negative Y at either end skips the whole connector.
            if (startPoint.Y < 0 || endePoint.Y < 0)
            {
                return;
            }

            var Points = new List<Point>();
            Points.Add(startPoint);

            // Equal heights give a straight line. Otherwise the path first leaves the start 14
            // pixels to the right.
            if (startPoint.Y != endePoint.Y)
            {
                Points.Add(new Point(startPoint.X + 14, startPoint.Y));
                // With more than 39 pixels of room the path turns once and runs straight in: start
                // (100,50) and end (200,90) give (100,50), (114,50), (114,90), (200,90). Otherwise
                // it doubles back at the middle height and approaches from 18 pixels left of the
                // end: start (180,50) and end (200,90) give (194,50), (194,70), (182,70),
                // (182,90), (200,90).
                if (startPoint.X < (endePoint.X - 39))
                {
                    Points.Add(new Point(startPoint.X + 14, endePoint.Y));
                }
                else
                {
                    Points.Add(new Point(startPoint.X + 14, (endePoint.Y + startPoint.Y) / 2));
                    Points.Add(new Point(endePoint.X - 18, (endePoint.Y + startPoint.Y) / 2));
                    Points.Add(new Point(endePoint.X - 18, endePoint.Y));
                }
            }

            Points.Add(endePoint);

            if (Points.Count > 1)
            {
                // The points are in board coordinates, and each segment is shifted by the scroll
                // offset when drawn.
                for (var i = 1; i < Points.Count; i++)
                {
                    var prevPoint = Points[i - 1];
                    var point = Points[i];
                    if (prevPoint.X == point.X)
                    {
                        Graphics.DrawLine(PlantafelTools.PenBlue, prevPoint.X - x, prevPoint.Y - y, point.X - x, point.Y - y);
                    }
                    else
                    {
                        Graphics.DrawLine(PlantafelTools.PenBlue, prevPoint.X - x, prevPoint.Y - y, point.X - x, point.Y - y);
                    }
                }

                var lastPoint = Points.Last();
                // The arrowhead is a filled triangle with its tip on the end point and its base 5
                // pixels to the left, spanning 10 pixels vertically.
                Graphics.FillPolygon(PlantafelTools.BrushBlue, new Point[] { new Point(lastPoint.X - x, lastPoint.Y - y), new Point(lastPoint.X - x - 5, lastPoint.Y - y - 5), new Point(lastPoint.X - x - 5, lastPoint.Y - y + 5) });
            }
        }

        private static Point GetPoint(DatenObjekt DatenObjekt, bool Ende, int ZeilenHöhe)
        {
            // Ende selects the right edge, used for the start object, and the left edge otherwise.
            // Y adds the row position and one ZeilenHöhe to the object's top.
            return new Point(Ende ? DatenObjekt.Rectangle.Right : DatenObjekt.Rectangle.Left, DatenObjekt.Rectangle.Top + DatenObjekt.ParentZeile.LocationY + ZeilenHöhe);
        }
    }

    public class PfeilObjekt
    {
        private Point position = new Point(0, 0);

        public PfeilObjekt(Point Position)
        {
            position = Position;
        }

        /// <summary>
        /// Draws three strokes from the position: a 25 pixel diagonal down and left, a 20 pixel
        /// line to the left and a 20 pixel line down. The dark red set is drawn first, one pixel
        /// right and down, and the red set goes on top of it.
        /// </summary>
        public void Draw(Graphics g, Point ScrollOffset)
        {
            var x = position.X - ScrollOffset.X;
            var y = position.Y - ScrollOffset.Y;

            var point = new Point(x, y + 1);
            var point2 = new Point(x + 1, y + 2);

            g.DrawLine(PlantafelTools.PenDarkRedThick, point2, new Point(point2.X - 25, point2.Y + 25));
            g.DrawLine(PlantafelTools.PenDarkRedThick, point2, new Point(point2.X - 20, point2.Y));
            g.DrawLine(PlantafelTools.PenDarkRedThick, new Point(point2.X, point2.Y - 1), new Point(point2.X, point2.Y + 20));

            g.DrawLine(PlantafelTools.PenRedThick, point, new Point(point.X - 25, point.Y + 25));
            g.DrawLine(PlantafelTools.PenRedThick, point, new Point(point.X - 20, point.Y));
            g.DrawLine(PlantafelTools.PenRedThick, new Point(point.X, point.Y - 1), new Point(point.X, point.Y + 20));
        }
    }

    /// <summary>
    /// Board item backed by an IDatenElement. Its label and times are read from the element, not
    /// from the base constructor's arguments.
    /// </summary>
    public class DatenObjekt : FokusObjekt
    {
        public DatenObjekt(PlantafelKontext Kontext, IDatenElement DatenElement) : base(Kontext, DatenElement)
        {
        }

        public override string Bezeichnung => DatenElement.GetDatenBezeichnung(Kontext, false);
        /// <summary>
        /// A missing start or end time becomes default(DateTime), that is DateTime.MinValue.
        /// </summary>
        public override DateTime StartZeit => DatenElement.StartZeit ?? default;
        public override DateTime EndeZeit => DatenElement.EndeZeit ?? default;
        public IDatenElement DatenElement => (IDatenElement)FokusElement;

        public override string GetToolTip()
        {
            var ToolTip = base.GetToolTip();
            ToolTip += "\n------------------------";
            ToolTip += "\n" + DatenElement.GetToolTip(Kontext)?.Trim();

            // Needs MeldungenGefiltert from InitMeldungen. The messages concerning this element
            // are listed with the highest priority first, each headed by its dimension element and
            // affected focus element.
            var meldungen = Kontext.MeldungenGefiltert.Where(w => w.BetroffeneDatenElemente.Contains(DatenElement)).OrderByDescending(o => (int)o.Priorität).ToList();
            if (meldungen.Count > 0)
            {
                ToolTip += "\n";
                ToolTip += "\n------------------------";
                ToolTip += "\n" + Sprachtools.Translate("MELDUNGEN");
                foreach (var m in meldungen)
                {
                    ToolTip += "\n------------------------";
                    ToolTip += "\n" + m.DimensionElement.GetBezeichnung(Kontext, false) + " • " + m.BetroffenesFokusElement.GetBezeichnung(Kontext, false);
                    ToolTip += "\n" + m.Beschreibung;
                }
            }

            return ToolTip;
        }
    }

    public class FokusObjekt : RechteckObjekt
    {
        /// <summary>
        /// The fonts and the progress hatch are static and shared by all instances.
        /// </summary>
        private static Font Font = new Font("Arial", 8);
        private static Font FontBold = new Font("Arial", 8, FontStyle.Bold);
        private static Font FontItalic = new Font("Arial", 8, FontStyle.Italic);
        private static Font FontBoldItalic = new Font("Arial", 8, FontStyle.Bold | FontStyle.Italic);

        private static System.Drawing.Drawing2D.HatchBrush FortschrittBrush = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.DarkHorizontal, Color.FromArgb(20, 0, 0, 0), Color.FromArgb(50, 0, 0, 0));

        /// <summary>
        /// _hasMeldung caches the lookup together with the set it was computed from.
        /// colorElementInited lets a null colour element be cached as well.
        /// </summary>
        private bool? _hasMeldung;
        private object _meldungenHervorgehoben;
        private IDimensionElement _colorElement;
        private bool colorElementInited;

        public FokusObjekt(PlantafelKontext Kontext, IFokusElement FokusElement) : this(Kontext, FokusElement, null, default, default)
        {
        }

        /// <summary>
        /// DatenObjekt overrides Bezeichnung and both times, so the null and default values passed
        /// by the shorter constructor don't reach it.
        /// </summary>
        public FokusObjekt(PlantafelKontext Kontext, IFokusElement FokusElement, string Bezeichnung, DateTime StartZeit, DateTime EndeZeit) : base(Kontext, Bezeichnung, StartZeit, EndeZeit)
        {
            this.FokusElement = FokusElement ?? throw new ArgumentNullException(nameof(FokusElement));
        }

        public IFokusElement FokusElement { get; }

        public override IDimensionElement ColorElement
        {
            get
            {
                if (!colorElementInited)
                {
                    // Computed once per object, so a later change of FarbDimension does not update
                    // this cached value.
                    _colorElement = FokusElement.GetDimensionElement(Kontext.FarbDimension, Kontext);
                    colorElementInited = true;
                }
                return _colorElement;
            }
        }

        private bool HasMeldung()
        {
            // Recomputed only when the context holds a different set object than last time, as
            // happens after InitMeldungen and EntladeDaten. A null set counts as no message.
            if (!_hasMeldung.HasValue || _meldungenHervorgehoben != Kontext.MeldungenHervorgehoben)
            {
                _hasMeldung = Kontext.MeldungenHervorgehoben?.Contains<IFokusElement>(FokusElement) ?? false;
                _meldungenHervorgehoben = Kontext.MeldungenHervorgehoben;
            }
            return _hasMeldung.Value;
        }

        public override bool Draw(Graphics Graphics, Size GraphicsSize, Point ScrollOffset)
        {
            // Rectangle is a struct, so this copy can be offset into view coordinates without
            // moving the stored position.
            var rect = this.Rectangle;
            rect.Offset(-ScrollOffset.X, (ParentZeile?.LocationY ?? 0) - ScrollOffset.Y);

            // Returns false without drawing when the rectangle is empty or lies wholly outside the
            // visible area.
            if (rect.Height == 0 || rect.Bottom < 0 || rect.Top > GraphicsSize.Height || rect.Width == 0 || rect.Right < 0 || rect.Left > GraphicsSize.Width)
            {
                return false;
            }

            var enableHighlighting = false;
            // Highlighted means this item shares its colour element with the focused element in
            // the colour dimension. Focused means it is the focused element itself or
            // PlantafelTools.HasParentAny holds for it.
            var highlighted = ColorElement != null && ColorElement == Kontext.PlantafelFokus.FokusElement?.GetDimensionElement(Kontext.FarbDimension, Kontext);
            var focused = FokusElement == Kontext.PlantafelFokus.FokusElement || PlantafelTools.HasParentAny(FokusElement, Kontext, Kontext.PlantafelFokus.FokusElement);
            var is_italic = (FokusElement as IDatenElement)?.DrawKursiv(Kontext) ?? false;
            var innerPen = (FokusElement as IDatenElement)?.DrawInnenrand(Kontext);
            var hasMeldung = HasMeldung();

            if (highlighted)
            {
                Graphics.FillRectangle(PlantafelTools.BrushDimGray, rect);
            }
            else if (enableHighlighting)
            {
                Graphics.FillRectangle(PlantafelTools.BrushSchraffiertBlau, rect);
            }
            else
            {
                Graphics.FillRectangle(ColorElement?.Einstellungen.BackgroundBrush ?? PlantafelTools.BrushGrau, rect);
            }

            if ((FokusElement as IDatenElement) is IDatenElement datenElement)
            {
                if (datenElement.Fortschritt != null)
                {
                    var progressRect = rect;
                    // Progress is capped at 1: Fortschritt 0.4 on a 100 pixel box hatches the left
                    // 40 pixels.
                    progressRect.Width = (int)(Math.Min(1, datenElement.Fortschritt.Value) * rect.Width);
                    Graphics.FillRectangle(FortschrittBrush, progressRect);
                }
            }

            // The border shows focus in blue first, then a message in red, else black. The
            // optional inner pen draws a second frame one pixel inside.
            if (focused)
            {
                Graphics.DrawRectangle(PlantafelTools.PenBlueThick, rect);
            }
            else if (hasMeldung)
            {
                Graphics.DrawRectangle(PlantafelTools.PenRedThick, rect);
            }
            else
            {
                Graphics.DrawRectangle(PlantafelTools.PenBlack, rect);
            }
            if (innerPen is not null)
            {
                Graphics.DrawRectangle(innerPen, rect.X + 1, rect.Y + 1, rect.Width - 2, rect.Height - 2);
            }

            // Text is drawn only when the box is wider than 20 pixels. From 30 pixels of height
            // the colour description goes on a new line, and the label is requested as multiline
            // only if the box is also wider than 100 pixels.
            if (rect.Width > 20)
            {
                var Text = string.Empty;
                var drawMultiline = rect.Height >= 30 && rect.Width > 100;
                var trennzeichen = rect.Height >= 30 ? "\n" : " • ";
                Text += (FokusElement as IDatenElement)?.GetDatenBezeichnung(Kontext, drawMultiline) ?? FokusElement.GetBezeichnung(Kontext, drawMultiline);

                if (ColorElement != null)
                {
                    Text += trennzeichen + PlantafelTools.GetBeschreibung(ColorElement, Kontext, Kontext.PlantafelDimensionEinstellungen, PlantafelTools.BeschreibungTyp.ColorBezeichnung);
                }
                // Trim removes leftover separators at the ends, so an empty label followed by " •
                // " and the colour text leaves only the colour text.
                Text = Text.Trim(new char[] { ' ', '•' });

                Font font;
                if (focused || enableHighlighting)
                {
                    font = is_italic ? FontBoldItalic : FontBold;
                }
                else
                {
                    font = is_italic ? FontItalic : Font;
                }

                // Text is white on the dark gray highlight fill and black otherwise.
                if (focused || highlighted)
                {
                    Graphics.DrawString(Text, font, highlighted ? PlantafelTools.BrushWhite : PlantafelTools.BrushBlack, rect, PlantafelTools.StringFormatCenter);
                }
                else
                {
                    if (enableHighlighting)
                    {
                        Graphics.DrawString(Text, font, PlantafelTools.BrushWhite, rect.Verschiebe(1, 1), PlantafelTools.StringFormatCenter);
                        Graphics.DrawString(Text, font, PlantafelTools.BrushBlack, rect, PlantafelTools.StringFormatCenter);
                    }
                    else
                    {
                        Graphics.DrawString(Text, font, PlantafelTools.BrushBlack, rect, PlantafelTools.StringFormatCenter);
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Plain box filled with the pen's brush and outlined with the pen. It has no colour element,
    /// so its tooltip shows no colour line.
    /// </summary>
    public class MetaObjekt : RechteckObjekt
    {
        private readonly Pen pen;

        public MetaObjekt(PlantafelKontext Kontext, Pen Pen, string Bezeichnung, DateTime StartZeit, DateTime EndeZeit) : base(Kontext, Bezeichnung, StartZeit, EndeZeit)
        {
            this.pen = Pen;
        }

        public override IDimensionElement ColorElement => null;

        public override bool Draw(Graphics Graphics, Size GraphicsSize, Point ScrollOffset)
        {
            var rect = this.Rectangle;
            rect.Offset(-ScrollOffset.X, (ParentZeile?.LocationY ?? 0) - ScrollOffset.Y);

            if (rect.Height == 0 || rect.Bottom < 0 || rect.Top > GraphicsSize.Height || rect.Width == 0 || rect.Right < 0 || rect.Left > GraphicsSize.Width)
            {
                return false;
            }

            Graphics.FillRectangle(pen.Brush, rect);
            Graphics.DrawRectangle(pen, rect);

            return true;
        }
    }

    public abstract class RechteckObjekt
    {
        /// <summary>
        /// This is a public field, and InitSize writes its parts in place. X and Width are pixels
        /// counted from StartDatum, and Y is relative to the parent row.
        /// </summary>
        public Rectangle Rectangle;

        public RechteckObjekt(PlantafelKontext Kontext, string Bezeichnung, DateTime StartZeit, DateTime EndeZeit)
        {
            this.Kontext = Kontext;
            this.Bezeichnung = Bezeichnung;
            this.StartZeit = StartZeit;
            this.EndeZeit = EndeZeit;
        }

        public PlantafelKontext Kontext { get; }
        public abstract IDimensionElement ColorElement { get; }
        public virtual string Bezeichnung { get; }
        public virtual DateTime EndeZeit { get; }
        public virtual DateTime StartZeit { get; }

        public ZeilenDimensionObjekt ParentZeile { get; private set; }

        public LevelDimensionObjekt ParentLevel { get; private set; }

        public void InitSize(ZeilenDimensionObjekt ParentZeile, LevelDimensionObjekt ParentLevel, int Y, int Height)
        {
            this.ParentZeile = ParentZeile;
            this.ParentLevel = ParentLevel;

            // With 24 pixels per day, a span from StartDatum plus 1 day to plus 3 days gives X 24
            // and Width 48.
            Rectangle.X = Kontext.Zeit2Offset(StartZeit);
            Rectangle.Width = Kontext.Zeit2Offset(EndeZeit) - Rectangle.X;
            // A zero or negative span gets a fixed width of DRAGPIXEL * 2 + 2, that is 8 pixels.
            if (Rectangle.Width <= 0)
            {
                Rectangle.Width = PlantafelKontext.DRAGPIXEL * 2 + 2;
            }
            Rectangle.Y = Y;
            Rectangle.Height = Height;
        }

        public abstract bool Draw(Graphics Graphics, Size GraphicsSize, Point ScrollOffset);

        public virtual string GetToolTip()
        {
            var ToolTip = string.Empty;
            ToolTip += Bezeichnung;

            if (ColorElement != null)
            {
                ToolTip += "\n" + Sprachtools.Translate("Farbe") + ": \t" + ColorElement.GetBezeichnung(Kontext, true);
            }
            // The level line appears only when the level dimension differs from the row dimension
            // and the level element is not already shown as the colour.
            if (ParentLevel?.LevelElement != null && Kontext.ZeilenDimension != Kontext.LevelDimension && ColorElement != ParentLevel.LevelElement)
            {
                ToolTip += "\n" + Sprachtools.Translate("Level") + ": \t" + ParentLevel.LevelElement.GetBezeichnung(Kontext, true);
            }

            ToolTip += "\n" + Sprachtools.Translate("Von") + ":     \t" + StartZeit.ToString("dd.MM.yyyy HH:mm");
            ToolTip += "\n" + Sprachtools.Translate("Bis") + ":     \t" + EndeZeit.ToString("dd.MM.yyyy HH:mm");
            // The duration is passed as whole seconds.
            ToolTip += "\n" + Sprachtools.Translate("Dauer") + ": \t" + WertEinheit.Time2String((int)(EndeZeit - StartZeit).TotalSeconds, 14);

            // Removes leading and trailing newlines, for example when Bezeichnung is empty.
            return ToolTip.Trim(new char[] { '\n' });
        }
    }
}
