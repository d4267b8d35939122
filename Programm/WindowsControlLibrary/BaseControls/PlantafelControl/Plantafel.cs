/*
 * Drives a plan board by binding a context, then loading data, rebuilding the time axis, rows and
 * data elements, and drawing everything into the three bitmaps of the base class. Init must run
 * first, because the other methods use Kontext or the two collections it creates.
 * InitZeitDimension, SetDimensionElemente, SetDatenElemente and ResetSize throw
 * InvalidOperationException until the context reports loaded data. The extents returned by the row
 * and time collections are stored in MaxOffsetX and MaxOffsetY, which clamp the scroll offsets
 * used while drawing.
 */
using System;
using System.Drawing;
using DatabaseLibrary.Tools;
using Daten;

namespace WindowsControlLibrary.BaseControls.PlantafelControl
{
	public class Plantafel : PlantafelBase
	{
		public Plantafel()
		{ }

		public ZeilenObjektCollection ZeilenObjekte { get; private set; }
		public ZeitObjektCollection ZeitObjekte { get; private set; }
		public PlantafelKontext Kontext { get; private set; }
		/// <summary>
		/// This is false while no context is set, so the guarded methods also refuse to run before
		/// Init.
		/// </summary>
		public Boolean DatenGeladen => this.Kontext?.DatenGeladen ?? false;

		public virtual void Init(PlantafelKontext Kontext)
		{
			this.Kontext = Kontext ?? throw new ArgumentNullException(nameof(Kontext));

			ZeilenObjekte = new ZeilenObjektCollection(this.Kontext);
			ZeitObjekte = new ZeitObjektCollection(this.Kontext);
		}

		public virtual void LoadData(IProgressDialog ProgressManager)
		{
			this.Kontext.LadeDaten(ProgressManager);
		}

		public virtual void UnloadData()
		{
			this.Kontext.EntladeDaten();
			this.ZeilenObjekte.Reset();
			this.ZeitObjekte.Reset();
		}

		public virtual void InitZeitDimension()
		{
			if (!DatenGeladen)
				throw new InvalidOperationException("Daten nicht geladen");
			this.Kontext.InitZeitDimension();
			ZeitObjekte.InitZeitDimension();
			// Only the horizontal extent is recomputed, because only the time axis changed.
			ResetSize(true, false);
		}

		public virtual void SetDimensionElemente()
		{
			if (!DatenGeladen)
				throw new InvalidOperationException("Daten nicht geladen");
			using (DatabaseLibrary.Tools.Measure.UsingSpan("Plantafel.SetDimensionElemente"))
			{
				this.Kontext.FilterDimensionElemente();
				this.ZeilenObjekte.InitZeilenObjekte();
			}
		}

		public virtual void SetDatenElemente()
		{
			if (!DatenGeladen)
				throw new InvalidOperationException("Daten nicht geladen");
			using (DatabaseLibrary.Tools.Measure.UsingSpan("Plantafel.SetDatenElemente"))
			{
				this.Kontext.PlantafelFokus.ClearDragDrop();
				// A focused element that was deleted during the reload is dropped by resetting the
				// focus to none.
				if (this.Kontext.PlantafelFokus.FokusElement?.Deleted ?? false)
				{
					this.Kontext.PlantafelFokus.Init();
				}
				this.Kontext.InitMeldungen();
				// The row collection returns the total content height, which becomes the vertical
				// scroll limit.
				this.MaxOffsetY = ZeilenObjekte.SetDatenElemente();
			}
		}

		public virtual void ResetSize(Boolean ZeitObjekte, Boolean ZeilenObjekte)
		{
			if (!DatenGeladen)
				throw new InvalidOperationException("Daten nicht geladen");
			if (ZeitObjekte)
				this.MaxOffsetX = this.ZeitObjekte.InitObjekte();
			if (ZeilenObjekte)
				this.MaxOffsetY = this.ZeilenObjekte.ResetView();
		}

		public virtual Boolean PaintObjekte()
		{
			GraphicsZeit.Clear(Color.White);
			GraphicsKopf.Clear(Color.White);
			GraphicsTafel.Clear(Color.White);

			if (!DatenGeladen)
				return false;

			Boolean res;
			// Layout is repeated while InitVisibleView sets res to true, so drawing uses the
			// height of a pass that reported no change.
			do
			{
				this.MaxOffsetY = ZeilenObjekte.InitVisibleView(ImageTafel.Size, this.ScrollOffset, out res);
			} while (res);

			ZeitObjekte.DrawZeit(this.GraphicsZeit, this.ImageZeit.Size, MaxOffset, this.ScrollOffset);
			ZeilenObjekte.DrawKopf(GraphicsKopf, ImageKopf.Size, MaxOffset, ScrollOffset);
			// Board drawing is clipped to the visible content size, so nothing is drawn past the
			// content end when the content is smaller than the bitmap.
			GraphicsTafel.SetClip(new Rectangle(0, 0, this.ScrollRectangle.Width, this.ScrollRectangle.Height));
			ZeilenObjekte.DrawTafel(GraphicsTafel, ImageTafel.Size, MaxOffset, ScrollOffset, this.ZeitObjekte.Hilfslinien);
			return true;
		}

		public String GotoZeilenObjekt(ZeilenObjekt ZeilenObjekt)
		{
			// Every ancestor row is expanded so that the target row can become visible.
			var parent = ZeilenObjekt.Parent;
			while (parent != null)
			{
				parent.IsAufgeklappt = true;
				parent = parent.Parent;
			}
			// A hidden row returns a message; success returns null.
			if (!ZeilenObjekt.IsVisible)
				return Globalization.Sprachtools.Translate("Die Zeile '{0}' ist ausgeblendet.", (ZeilenObjekt as ZeilenDimensionObjekt)?.ZeilenElement.GetBezeichnung(Kontext, false));

			// If the row starts above the view, it is placed 10 px below the top. If it ends below
			// the view, for example LocationY 500, Height 20 and image height 300, the offset
			// becomes 500+20-300+10 = 230. Both values are clamped by the ScrollOffsetY setter.
			if (this.ScrollOffsetY > ZeilenObjekt.LocationY)
				this.ScrollOffsetY = ZeilenObjekt.LocationY - 10;
			else if (this.ScrollOffsetY + this.ImageTafel.Height < ZeilenObjekt.LocationY + ZeilenObjekt.Height)
				this.ScrollOffsetY = ZeilenObjekt.LocationY + ZeilenObjekt.Height - this.ImageTafel.Height + 10;
			Boolean res;
			MaxOffsetY = ZeilenObjekte.InitVisibleView(ImageTafel.Size, ScrollOffset, out res);
			// Recurses when the layout reported a change, because row positions may have moved.
			if (res)
				GotoZeilenObjekt(ZeilenObjekt);
			return null;
		}

		public void InitAllZeilenObjekte()
		{
			// Lays out all rows by passing the largest possible view at the origin, and ignores
			// the change flag.
			MaxOffsetY = ZeilenObjekte.InitVisibleView(new Size(Int32.MaxValue, Int32.MaxValue), new Point(), out var _);
		}
	}
}
