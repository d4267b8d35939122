/*
 * Tracks the mouse over a Plantafel and works out what lies under the pointer. Set runs on button
 * press or release: it records the offset and the time under the pointer, then finds the row, data
 * object and focus element at that point. MouseMove only updates the offset during a drag. A press
 * in the row header can toggle a row open or closed instead; when that happens, the next release
 * is skipped.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json;
using Tools;

namespace WindowsControlLibrary.BaseControls.PlantafelControl {
	public class AktuellePosition {
		/// <summary>
		/// Set when a header press toggles a row, so the matching button-up call to Set returns at
		/// once without changing state.
		/// </summary>
		private bool omitWennUp;

		public Point MausOffset { get; private set; }
		public Point MausOffsetOrigin { get; private set; }
		public bool IsDown { get; private set; }
		public bool Rechtsklick { get; private set; }
		public IFokusElement FokusElement { get; private set; }
		public DatenObjekt DatenObjekt { get; private set; }
		public ZeilenObjekt ZeilenObjekt { get; private set; }
		public DateTime ZeitpunktInit { get; private set; }
		/// <summary>
		/// True during a left-button drag that either has no focused element or has moved away from
		/// where it started.
		/// </summary>
		public bool DrawPosition => !Rechtsklick && IsDown && (FokusElement == null || MausOffset != MausOffsetOrigin);

		public void Set(Plantafel Plantafel, bool IsDown, Point MausOffset, bool Rechtsklick) {
			if ((omitWennUp) && (!IsDown)) {
				omitWennUp = false;
				return;
			}
			this.MausOffset = MausOffset;
			MausOffsetOrigin = MausOffset;
			this.IsDown = IsDown;
			this.Rechtsklick = Rechtsklick;
			// Left of the scroll area, in the row header, the time comes from the horizontal
			// scroll offset rather than the pointer.
			if (MausOffset.X < Plantafel.ScrollRectangle.Left) {
				ZeitpunktInit = Plantafel.Kontext.Offset2Zeit(Plantafel.ScrollOffset.X);
			} else {
				ZeitpunktInit = Plantafel.Kontext.Offset2Zeit(MausOffset.X);
			}
			// The old selection is saved before Reset so that a toggle press can restore it
			// unchanged.
			ZeilenObjekt OldZeilenObjekt = ZeilenObjekt;
			IFokusElement OldFokusElement = FokusElement;
			DatenObjekt OldDatenObjekt = DatenObjekt;
			Reset();
			ZeilenObjekt aktuellerZeilenObjekt;
			if (MausOffset.Y > Plantafel.ScrollRectangle.Top) {
				if (MausOffset.Y < Plantafel.ScrollRectangle.Bottom) {
					aktuellerZeilenObjekt = Plantafel.ZeilenObjekte.GetZeilenObjekt(MausOffset.Y);
					if (aktuellerZeilenObjekt != null) {
						if (MausOffset.X < Plantafel.ScrollRectangle.Left) {
							// A press toggles a group row anywhere in the header, and other rows
							// only left of a cutoff that grows with depth; for example, Ordnung 1
							// and Einschub 10 put the cutoff 20 px right of ScrollRectangle.Left
							// minus ImageKopf.Width.
							if ((IsDown) && ((aktuellerZeilenObjekt is ZeilenGruppenObjekt) || (MausOffset.X < Plantafel.ScrollRectangle.Left - Plantafel.ImageKopf.Width + ((aktuellerZeilenObjekt.Ordnung + 1) * aktuellerZeilenObjekt.KopfObjekt.Einschub)))) {
								aktuellerZeilenObjekt.IsAufgeklappt = !aktuellerZeilenObjekt.IsAufgeklappt;
								ZeilenObjekt = OldZeilenObjekt;
								FokusElement = OldFokusElement;
								DatenObjekt = OldDatenObjekt;
								omitWennUp = true;	// beim nächste Aufruf nicht die Aktion ausführen, wenn Down-Flag false ist
							} else {
								ZeilenObjekt = aktuellerZeilenObjekt;
								DatenObjekt = null;
								FokusElement = (aktuellerZeilenObjekt as ZeilenDimensionObjekt)?.ZeilenElement;
							}
						} else if (Plantafel.ScrollRectangle.Contains(MausOffset)) {    // nur innerhalb des nicht sichtbaren Teils des Scroll-Bereiches suchen
							ZeilenObjekt = aktuellerZeilenObjekt;
							if (aktuellerZeilenObjekt is ZeilenDimensionObjekt Zeile) {
								if (Plantafel.ScrollRectangle.Contains(MausOffset)) {    // nur innerhalb des nicht sichtbaren Teils des Scroll-Bereiches suchen
									DatenObjekt Datum = Zeile.GetDatenObjekt(MausOffset, null);
									if (Datum != null) {
										DatenObjekt = Datum;
										FokusElement = Datum.DatenElement;
									}
								}
							}
						}
					}
				}
			}
		}

		public void Reset() {
			ZeilenObjekt = null;
			FokusElement = null;
			DatenObjekt = null;
		}

		public void MouseMove(Point MausOffset) {
			if (IsDown) {
				// Polls the live button state, so once every button is up, IsDown stays false
				// until the next Set.
				IsDown = (Control.MouseButtons != 0);
			}
			this.MausOffset = MausOffset;
		}
	}
}
