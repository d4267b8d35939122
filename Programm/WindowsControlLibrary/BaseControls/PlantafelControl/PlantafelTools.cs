/*
 * Provides static helpers for the planning board control. They create random colours, test colours
 * for darkness or redness, classify drag modes, and decide whether focus elements are filtered out
 * or related. GetBeschreibung looks up up to three description settings for a chosen text kind and
 * joins the resulting texts. SetSortIndizes orders dimension elements by one such setting. The
 * three colour methods share one lazily created Random. The brushes, pens and string formats are
 * static fields, so every caller draws with the same instances.
 */
using DatabaseLibrary.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Tools;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.BaseControls.PlantafelControl {

    public static class PlantafelTools {

        public enum BeschreibungTyp {
            ZeilenGruppierung,
            ZeilenBezeichnung1,
            ZeilenBezeichnung2,
            ZeilenBezeichnung3,
            ColorBezeichnung,
        }

        /// <summary>
        /// Created on the first call of any colour method and reused afterwards, so successive
        /// colours come from one sequence.
        /// </summary>
        private static Random random;
        /// <summary>
        /// co picks one of six channel patterns, and every high channel gets a base of 128. For
        /// example, co 0 gives r 0, g 128, b 0, which is a green tone. co 1 gives green and blue
        /// high, which is a cyan tone. Going through co 2 to 5 gives blue, magenta, red and yellow
        /// tones. Each channel adds a random 0..127 to its base, so values stay within 0..255.
        /// </summary>
        public static Color CreateZufallsfarbe() {
            random = random ?? new Random();
            int co = random.Next(6);
            int r = co == 0 || co == 1 || co == 2 ? 0 : 128;
            int g = co == 2 || co == 3 || co == 4 ? 0 : 128;
            int b = co == 4 || co == 5 || co == 0 ? 0 : 128;
            return Color.FromArgb(random.Next(128) + r, random.Next(128) + g, random.Next(128) + b);
        }

        /// <summary>
        /// Random.Next's upper bound is exclusive, so each channel lies in 0..254.
        /// </summary>
        public static Color CreateFarbe() {
            random = random ?? new Random();
            return Color.FromArgb(random.Next(0, 255), random.Next(0, 255), random.Next(0, 255));
        }

        /// <summary>
        /// A lower bound of 96 keeps every channel at 96..254, which gives light colours.
        /// </summary>
        public static Color CreateHelleFarbe() {
            random = random ?? new Random();
            return Color.FromArgb(random.Next(96, 255), random.Next(96, 255), random.Next(96, 255));
        }

        /// <summary>
        /// Weights green 4, red 2 and blue 1, giving a maximum sum of 1785. The threshold of 896 is
        /// about half of that. Grey 127 gives 889 and counts as dark, while grey 128 gives exactly
        /// 896 and does not.
        /// </summary>
        public static bool IstDunkel(Color color) => color.G * 4 + color.R * 2 + color.B < 896;
        /// <summary>
        /// Red must exceed green plus half of blue. For (200,100,100) the test is 400 &gt; 300, so
        /// it is true. For (100,100,0) it is 200 &gt; 200, so it is false.
        /// </summary>
        public static bool IstRötlich(Color color) => color.R * 2 > color.G * 2 + color.B;

        /// <summary>
        /// BruttoStart and BruttoEnde are not moves here. Brutto counts both as a move and as
        /// brutto.
        /// </summary>
        public static bool IsVerschiebung(this DragMode DragMode) =>
            DragMode == DragMode.NettoStart ||
            DragMode == DragMode.NettoEnde ||
            DragMode == DragMode.Brutto;

        public static bool IsNetto(this DragMode DragMode) =>
            DragMode == DragMode.NettoStart ||
            DragMode == DragMode.NettoEnde;

        public static bool IsBrutto(this DragMode DragMode) =>
            DragMode == DragMode.BruttoStart ||
            DragMode == DragMode.BruttoEnde ||
            DragMode == DragMode.Brutto;

        /// <summary>
        /// An element counts as filtered out if any of three checks holds, tried in order. First,
        /// it is a data element that is itself filtered out. Second, every one of its dimension
        /// elements of some one type is filtered out. Third, its element in the row dimension hides
        /// the row.
        /// </summary>
        public static bool FokusElementIsAusgefiltert(this IFokusElement FokusElement, PlantafelKontext Kontext) {
            if (FokusElement is IDatenElement de && de.DatenElementIsAusgefiltert(Kontext)) { return true; }
            // Groups the dimension elements by runtime type. A group triggers only when none of
            // its members is unfiltered. Two type-A elements that are both filtered out give true.
            // One filtered and one unfiltered type-A element do not trigger.
            if (FokusElement.GetDimensionElemente(Kontext).GroupBy(g => g.GetType()).Where(w => !w.Where(s => !s.DimensionElementIsAusgefiltert).Any()).Count() > 0) { return true; }
            // If there is no element for the row dimension, the result is false.
            return FokusElement.GetDimensionElement(Kontext.ZeilenDimension, Kontext)?.ZeileIsAusgefiltert ?? false;
        }

        /// <summary>
        /// Checks only one level: the direct ParentOther, or membership among the child's own
        /// dimension elements.
        /// </summary>
        public static bool HasParentAny(this IFokusElement Child, PlantafelKontext Kontext, IFokusElement Parent) {
            if (Parent == null) return false;
            return Child.ParentOther == Parent || Child.GetDimensionElemente(Kontext).Contains(Parent);
        }

        /// <summary>
        /// The result is symmetric. It is true for the same element, or when either element is a
        /// direct parent of the other in the sense of HasParentAny. Null on either side gives
        /// false.
        /// </summary>
        public static bool IsVerwandt(this IFokusElement FokusElement1, PlantafelKontext Kontext, IFokusElement FokusElement2) {
            if (FokusElement1 == null || FokusElement2 == null) return false;
            return FokusElement1 == FokusElement2 || FokusElement1.HasParentAny(Kontext, FokusElement2) || FokusElement2.HasParentAny(Kontext, FokusElement1);
        }

        /// <summary>
        /// ColorBezeichnung and any other unlisted kind fall through to BalkenBezeichnung1. Each
        /// non-null setting of the chosen triple adds one text. The converter returned through out
        /// is used if present, otherwise ToString. When that yields null, a translated "(k. A.)"
        /// placeholder is used instead. Texts are joined with " • ", and the result is null when
        /// all three settings are null.
        /// </summary>
        public static string GetBeschreibung(this IDimensionElement DimensionElement, PlantafelKontext Kontext, PlantafelDimensionEinstellungen DimensionEinstellungen, BeschreibungTyp BeschreibungTyp) {
            using (Measure.UsingSpan("PlantafelTools.GetBeschreibung", () => $"DimensionElement: {DimensionElement.ToString()}, BeschreibungTyp: {BeschreibungTyp.ToString()}")) {
                var beschreibung = BeschreibungTyp switch
                {
                    BeschreibungTyp.ZeilenGruppierung => DimensionEinstellungen.ZeilenGruppierung,
                    BeschreibungTyp.ZeilenBezeichnung1 => DimensionEinstellungen.ZeilenBezeichnung1,
                    BeschreibungTyp.ZeilenBezeichnung2 => DimensionEinstellungen.ZeilenBezeichnung2,
                    BeschreibungTyp.ZeilenBezeichnung3 => DimensionEinstellungen.ZeilenBezeichnung3,
                    _ => DimensionEinstellungen.BalkenBezeichnung1,
                };
                string s = null;
                if (beschreibung.Item1 != null) {
                    using (Measure.UsingSpan("BeschreibungA", () => beschreibung.Item1.Bezeichnung)) {
                        var o = DimensionElement.GetBeschreibung(Kontext, beschreibung.Item1, out var to);
                        // A converter that returns null also falls back to the placeholder.
                        s = (to != null ? to(o) : o?.ToString()) ?? $"({"k. A.".Translate()})";
                    }
                }
                if (beschreibung.Item2 != null) {
                    using (Measure.UsingSpan("BeschreibungB", () => beschreibung.Item2.Bezeichnung)) {
                        var o = DimensionElement.GetBeschreibung(Kontext, beschreibung.Item2, out var to);
                        // The separator is added only when s already holds text. So if Item1 is
                        // null and Item2 yields "X", s becomes "X" with no leading bullet.
                        // Appending to a null string in C# treats it as empty.
                        s += (s == null ? null : " • ") + ((to != null ? to(o) : o?.ToString()) ?? $"({"k. A.".Translate()})");
                    }
                }
                if (beschreibung.Item3 != null) {
                    using (Measure.UsingSpan("BeschreibungC", () => beschreibung.Item3.Bezeichnung)) {
                        var o = DimensionElement.GetBeschreibung(Kontext, beschreibung.Item3, out var to);
                        s += (s == null ? null : " • ") + ((to != null ? to(o) : o?.ToString()) ?? $"({"k. A.".Translate()})");
                    }
                }
                return s;
            }
        }

        /// <summary>
        /// Sets no indices. It returns an ordered query in which elements whose description is null
        /// come last in both directions. The rest follow in ascending or descending order of their
        /// description. The query is not evaluated here, so descriptions are computed when the
        /// caller enumerates it.
        /// </summary>
        public static IEnumerable<IDimensionElement> SetSortIndizes(PlantafelKontext Kontext, IEnumerable<IDimensionElement> DimensionElemente, PlantafelDimensionEinstellungen.IDimensionBeschreibung DimensionSortierung, bool Abwärts) {
            using (Measure.UsingSpan("PlantafelTools.SetSortIndizes", () => $"DimensionSortierung: {DimensionSortierung.Bezeichnung}")) {
                return Abwärts ? DimensionElemente.OrderBy(o => o.GetBeschreibung(Kontext, DimensionSortierung, out _) == null).ThenByDescending(o => o.GetBeschreibung(Kontext, DimensionSortierung, out _)) : DimensionElemente.OrderBy(o => o.GetBeschreibung(Kontext, DimensionSortierung, out _) == null).ThenBy(o => o.GetBeschreibung(Kontext, DimensionSortierung, out _));
            }
        }

        // ==========  Farben  ==========
        public static Color Gelb = Color.FromArgb(0xE0, 0xD4, 0x00);
        public static Color Rot = Color.FromArgb(0xFF, 0x00, 0x00);

        /// <summary>
        /// These are public static GDI+ objects shared by all drawing code. Changing or disposing
        /// one affects every place that uses it.
        /// </summary>
        public static SolidBrush BrushWhite = new SolidBrush(Color.White);
        public static SolidBrush BrushDarkGray = new SolidBrush(Color.DarkGray);
        public static SolidBrush BrushDimGray = new SolidBrush(Color.DimGray);
        public static SolidBrush BrushBlack = new SolidBrush(Color.Black);
        public static SolidBrush BrushBlue = new SolidBrush(Color.Blue);
        public static SolidBrush BrushGrau = new SolidBrush(Color.FromArgb(231, 231, 231));
        public static SolidBrush BrushGrauHell = new SolidBrush(Color.FromArgb(250, 250, 250));
        public static SolidBrush BrushGelbHell = new SolidBrush(Color.FromArgb(255, 255, 237));
        public static SolidBrush BrushBlauHell = new SolidBrush(Color.FromArgb(237, 255, 255));
        public static SolidBrush BrushLilaHell = new SolidBrush(Color.FromArgb(237, 237, 255));
        public static SolidBrush BrushRotHell = new SolidBrush(Color.FromArgb(255, 237, 237));
        public static SolidBrush BrushGrünHell = new SolidBrush(Color.FromArgb(237, 255, 237));

        public static SolidBrush BrushGelbDunkel = new SolidBrush(Color.FromArgb(243, 243, 217));
        public static SolidBrush BrushBlauDunkel = new SolidBrush(Color.FromArgb(217, 243, 243));
        public static SolidBrush BrushLilaDunkel = new SolidBrush(Color.FromArgb(217, 217, 243));
        public static SolidBrush BrushRotDunkel = new SolidBrush(Color.FromArgb(243, 217, 217));
        public static SolidBrush BrushGrünDunkel = new SolidBrush(Color.FromArgb(217, 243, 217));

        public static SolidBrush BrushBlauSehrDunkel = new SolidBrush(Color.FromArgb(123, 191, 191));
        public static SolidBrush BrushGelbSehrDunkel = new SolidBrush(Color.FromArgb(169, 169, 117));

        /// <summary>
        /// In each HatchBrush the first colour is the hatch foreground and the second the
        /// background.
        /// </summary>
        public static HatchBrush BrushSchraffiertGrünGold = new HatchBrush(HatchStyle.DarkDownwardDiagonal, Color.Green, Color.Gold);
        public static HatchBrush BrushSchraffiertBlau = new HatchBrush(HatchStyle.DarkDownwardDiagonal, Color.FromArgb(64, 128, 255), Color.FromArgb(0, 255, 255));
        public static HatchBrush BrushSchraffiertOrangeWeiß = new HatchBrush(HatchStyle.DarkDownwardDiagonal, Color.Orange, Color.White);
        public static HatchBrush BrushSchraffiertOrangeRot = new HatchBrush(HatchStyle.DarkDownwardDiagonal, Color.Orange, Color.Red);
        public static HatchBrush BrushSchraffiertGrayCian = new HatchBrush(HatchStyle.DarkDownwardDiagonal, Color.DimGray, Color.Cyan);
        /// <summary>
        /// This is used by PenBlackWhiteThick below. Static field initializers run in textual
        /// order, so this brush must stay declared before that pen, or the pen would receive null.
        /// </summary>
        public static HatchBrush BrushSchraffiertBlackWhite = new HatchBrush(HatchStyle.DarkDownwardDiagonal, Color.White, Color.Black);
        public static Pen PenBlack = new Pen(new SolidBrush(Color.Black));
        public static Pen PenWhite = new Pen(new SolidBrush(Color.White));
        public static Pen PenRed = new Pen(new SolidBrush(Color.Red));
        public static Pen PenDarkGreen = new Pen(new SolidBrush(Color.DarkGreen));
        public static Pen PenDarkGray = new Pen(new SolidBrush(Color.DarkGray));
        public static Pen PenLightGray = new Pen(new SolidBrush(Color.LightGray));
        public static Pen PenFirebrick = new Pen(new SolidBrush(Color.Firebrick));
        public static Pen PenBlue = new Pen(new SolidBrush(Color.Blue));
        /// <summary>
        /// These pens draw with a hatch pattern, so lines appear as alternating colours.
        /// </summary>
        public static Pen PenBlackWhiteGestrichelt = new Pen(new HatchBrush(HatchStyle.DarkUpwardDiagonal, Color.Black, Color.White));
        public static Pen PenBlackWhiteGestricheltGrob = new Pen(new HatchBrush(HatchStyle.BackwardDiagonal, Color.White, Color.Black));
        public static Pen PenRedWhiteGestrichelt = new Pen(new HatchBrush(HatchStyle.DarkUpwardDiagonal, Color.Red, Color.White));
        public static Pen PenGrün = new Pen(Color.FromArgb(0, 204, 0));
        public static Pen PenOrange = new Pen(Color.FromArgb(229, 162, 28));
        public static Pen PenDunkelGrau = new Pen(Color.FromArgb(117, 117, 117));
        public static Pen PenGreen = new Pen(new SolidBrush(Color.FromArgb(0, 160, 0)));
        public static Pen PenYellowishGray = new Pen(new SolidBrush(Color.FromArgb(230, 230, 168)));
        public static Pen PenBrownishGray = new Pen(new SolidBrush(Color.FromArgb(192, 192, 144)));

        /// <summary>
        /// Pens with a width of 3, plus one of width 2, for emphasised outlines.
        /// </summary>
        public static Pen PenBlackThick = new Pen(new SolidBrush(Color.Black), 3);
        public static Pen PenBlackWhiteThick = new Pen(BrushSchraffiertBlackWhite, 3);
        public static Pen PenRedThick = new Pen(new SolidBrush(Color.Red), 3);
        public static Pen PenDarkRedThick = new Pen(new SolidBrush(Color.DarkRed), 3);
        public static Pen PenBlueThick = new Pen(new SolidBrush(Color.Blue), 3);
        public static Pen PenBlueThick2 = new Pen(new SolidBrush(Color.Blue), 2);

        // ==========  Texformate  ==========

        public static StringFormat StringFormatCenter = new StringFormat {
            FormatFlags = StringFormatFlags.NoWrap,
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center
        };

        /// <summary>
        /// Like the other named formats, this one turns off wrapping, so long text stays on one
        /// line.
        /// </summary>
        public static StringFormat StringFormatLeftCenter = new StringFormat {
            FormatFlags = StringFormatFlags.NoWrap,
            Alignment = StringAlignment.Near,
            LineAlignment = StringAlignment.Center
        };

        public static StringFormat StringFormatLeftTop = new StringFormat {
            FormatFlags = StringFormatFlags.NoWrap,
            Alignment = StringAlignment.Near,
            LineAlignment = StringAlignment.Near
        };

        /// <summary>
        /// A default StringFormat with no flags or alignment changes.
        /// </summary>
        public static StringFormat StringFormat = new StringFormat();
    }
}
