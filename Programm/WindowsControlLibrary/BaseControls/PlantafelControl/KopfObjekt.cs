/*
 * Draws the left-hand header cell of one plan-board row. The cell is a bordered rectangle filled
 * with the row's header brush and shifted right by the row's tree depth. It can carry a focus
 * frame, up to three text lines and an expand/collapse triangle. Position and size come from the
 * owning ZeilenObjekt's Ordnung, LocationY and Height, and Draw takes the current vertical scroll
 * offset. Draw returns false and paints nothing when the row lies entirely outside the visible
 * area.
 */
using System;
using System.Drawing;
using System.Linq;
using WindowsControlLibrary.BaseControls.PlantafelControl;

namespace WindowsControlLibrary.BaseControls.PlantafelControl {
    public class KopfObjekt {
        private Font fontBezeichnungGroß;
        private Font fontBezeichnungKlein;
        private Font fontBeschreibung;

        internal KopfObjekt(ZeilenObjekt Parent, string Bezeichnung1, string Bezeichnung2, string Bezeichnung3) {
            this.Bezeichnung1 = Bezeichnung1;
            this.Bezeichnung2 = Bezeichnung2;
            this.Bezeichnung3 = Bezeichnung3;
            this.ZeilenObjekt = Parent;

            fontBezeichnungGroß = new Font("Arial", 10, FontStyle.Bold);
            fontBezeichnungKlein = new Font("Arial", 8, FontStyle.Bold);
            fontBeschreibung = new Font("Arial", 8);
        }

        public ZeilenObjekt ZeilenObjekt { get; }
        public string Bezeichnung1 { get; }
        public string Bezeichnung2 { get; }
        public string Bezeichnung3 { get; }

        /// <summary>
        /// Twenty pixels for group rows, or whenever the collection shows dimension rows as a tree;
        /// otherwise 0. It is used both as the per-level shift (Ordnung * Einschub) and as the left
        /// text margin that leaves room for the triangle. Example: Ordnung 2 gives x = 40, and the
        /// width shrinks by 40.
        /// </summary>
        public int Einschub => ZeilenObjekt is ZeilenGruppenObjekt || ZeilenObjekt.ZeilenObjekte.DimensionObjekteMitBaumstruktur ? 20 : 0;

        public bool Draw(Graphics Graphics, Size GraphicsSize, int ScrollOffsetY, PlantafelKontext Konfiguration) {
            // Y is the row's content position minus the scroll offset. Subtracting 1 from the
            // width keeps the right border line inside the drawing surface.
            Rectangle rTafel = new Rectangle(ZeilenObjekt.Ordnung * Einschub, ZeilenObjekt.LocationY - ScrollOffsetY, GraphicsSize.Width - 1 - ZeilenObjekt.Ordnung * Einschub, ZeilenObjekt.Height);
            if(rTafel.Height == 0 || rTafel.Bottom < 0 || rTafel.Top > GraphicsSize.Height) return false; // Der Bereich ist (vollständig) außerhalb des sichtbaren Bereiches.

            Graphics.FillRectangle(ZeilenObjekt.BackgroundKopf, rTafel);
            Graphics.DrawRectangle(PlantafelTools.PenBlack, rTafel);

            // The focus frame is drawn only on dimension rows whose element equals the focused
            // element's element in the row dimension. When nothing is focused, the comparison is
            // against null.
            if(ZeilenObjekt is ZeilenDimensionObjekt zeilenDimensionObjekt && zeilenDimensionObjekt.ZeilenElement == Konfiguration.PlantafelFokus.FokusElement?.GetDimensionElement(Konfiguration.ZeilenDimension, Konfiguration)) {
                var rFokus = rTafel;
                // Inflate(-1, -1) followed by +1 on width and height gives a net shift of one
                // pixel inward, so the thick pen stays inside the black border. Example:
                // 0,0,100,40 becomes 1,1,99,39.
                rFokus.Inflate(-1, -1);
                rFokus.Width += 1;
                rFokus.Height += 1;
                Graphics.DrawRectangle(PlantafelTools.PenBlueThick2, rFokus);
            }

            int lrand = 1;
            // Group rows use their full height for text. Other rows use only the height of one
            // data lane plus the meta line and both margins, however tall collision lanes have
            // made the row.
            int kopfHoch = ZeilenObjekt is ZeilenGruppenObjekt ? rTafel.Height : ZeilenObjekt.ZeilenObjekte.Kontext.DatenObjektHöhe + ZeilenObjekt.ZeilenObjekte.Kontext.MetaObjektHöhe + 2 * ZeilenObjekt.ZeilenObjekte.Kontext.RandHöhe;
            // The text area is inset by 1 pixel plus Einschub on the left, and by 3 pixels at the
            // top and at the bottom.
            var rText = new Rectangle(rTafel.X + 1 + Einschub, rTafel.Y + 3, rTafel.Width - 2 - Einschub, kopfHoch - 6);
            // The large font is used for group rows or when the text area is at least 50 pixels
            // high.
            var font = (ZeilenObjekt is ZeilenGruppenObjekt || rText.Height >= 50) ? fontBezeichnungGroß : fontBezeichnungKlein;

            // Dimension rows with no data elements in the time range get gray text.
            var colorBrush = ZeilenObjekt is ZeilenDimensionObjekt zeilenDimensionObjekt2 && zeilenDimensionObjekt2.DatenElemente.Count() == 0 ? PlantafelTools.BrushDimGray : PlantafelTools.BrushBlack;
            Graphics.DrawString(this.Bezeichnung1, font, colorBrush, rText, PlantafelTools.StringFormatLeftTop);
            // After each line, the remaining text area moves down by the font height plus a
            // 1-pixel gap and shrinks by the same amount.
            rText.Y += font.Height + lrand;
            rText.Height -= font.Height + lrand;

            // A description line is drawn only if it is not blank and a full line still fits.
            if(!string.IsNullOrWhiteSpace(this.Bezeichnung2) && rText.Height >= fontBeschreibung.Height + lrand) {
                Graphics.DrawString(this.Bezeichnung2, fontBeschreibung, colorBrush, rText, PlantafelTools.StringFormatLeftTop);
            }
            // The area advances even when Bezeichnung2 was skipped, so Bezeichnung3 always stays
            // on the third line.
            rText.Y += fontBeschreibung.Height + lrand;
            rText.Height -= fontBeschreibung.Height + lrand;

            if(!string.IsNullOrWhiteSpace(this.Bezeichnung3) && rText.Height >= fontBeschreibung.Height + lrand) {
                Graphics.DrawString(this.Bezeichnung3, fontBeschreibung, colorBrush, rText, PlantafelTools.StringFormatLeftTop);
            }

            if(Einschub > 0) {
                // The triangle appears only if at least one child would be visible, because it
                // shows empty rows or has data somewhere below it.
                if(ZeilenObjekt.Children.Any(a => a.ZeilenObjekte.Kontext.PlantafelDimensionEinstellungen.ShowLeereZeilen || a.HasVisibleDatenElementeRekursiv)) {
                    // Large font: d = 6, base 12, offset 9. Small font: d = 5, base 10, offset 8.
                    int d = font == fontBezeichnungGroß ? 6 : 5;
                    int d2 = 2 * d;
                    int xy = font == fontBezeichnungGroß ? 9 : 8;
                    // Expanded rows get a downward triangle whose apex lies d below its base.
                    // Collapsed rows get the same shape pointing right. Both sit in the Einschub
                    // space left of the text.
                    if(ZeilenObjekt.IsAufgeklappt) {
                        Graphics.FillPolygon(PlantafelTools.BrushBlack, new[] { new Point(rTafel.X + 5, rTafel.Y + xy), new Point(rTafel.X + 5 + d2, rTafel.Y + xy), new Point(rTafel.X + 5 + d, rTafel.Y + xy + d) });
                    } else {
                        Graphics.FillPolygon(PlantafelTools.BrushBlack, new[] { new Point(rTafel.X + xy, rTafel.Y + 5), new Point(rTafel.X + xy, rTafel.Y + 6 + d2), new Point(rTafel.X + xy + d, rTafel.Y + 5 + d) });
                    }
                }
            }
            return true;
        }
    }
}
