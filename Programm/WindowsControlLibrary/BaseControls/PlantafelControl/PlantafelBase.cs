/*
 * Holds three bitmaps with their Graphics objects (header, time axis, board) and the board's
 * scroll state. Scroll offsets are clamped between the minimum of 0 and the maximum offset minus
 * the board width or height plus one. Every change of an offset or a maximum raises OffsetChanged
 * with a null sender and null arguments. ResizePlantafel must run before any offset or maximum is
 * set, because the setters read ImageTafel.
 */
using System;
using System.Drawing;
using DatabaseLibrary.Tools;

namespace WindowsControlLibrary.BaseControls.PlantafelControl
{
	public class PlantafelBase
	{
		public PlantafelBase()
		{
		}

		public Graphics GraphicsKopf { get; private set; }
		public Graphics GraphicsZeit { get; private set; }
		public Graphics GraphicsTafel { get; private set; }

		public Image ImageKopf { get; private set; }
		public Image ImageZeit { get; private set; }
		public Image ImageTafel { get; private set; }

		public event EventHandler OffsetChanged;

		private Int32 scrollOffsetX = 0;
		public Int32 ScrollOffsetX
		{
			get => scrollOffsetX;
			set
			{
				// For example, MaxOffsetX 999 and width 400 give an upper limit of 600, so the
				// last pixel column shown is 999. The lower clamp runs second, so content narrower
				// than the image ends at MinOffsetX.
				if (value > this.MaxOffsetX - this.ImageTafel.Width + 1)
					value = this.MaxOffsetX - this.ImageTafel.Width + 1;
				if (value < MinOffsetX)
					value = MinOffsetX;
				this.scrollOffsetX = value;
				OffsetChanged?.Invoke(null, null);
			}
		}

		private Int32 scrollOffsetY = 0;
		public Int32 ScrollOffsetY
		{
			get => scrollOffsetY;
			set
			{
				if (value > this.MaxOffsetY - this.ImageTafel.Height + 1)
					value = this.MaxOffsetY - this.ImageTafel.Height + 1;
				if (value < MinOffsetY)
					value = MinOffsetY;
				this.scrollOffsetY = value;
				OffsetChanged?.Invoke(null, null);
			}
		}
		public Point ScrollOffset => new Point(this.ScrollOffsetX, this.ScrollOffsetY);
		/// <summary>
		/// Width and height are the content remaining after the offset, capped at the board image
		/// size.
		/// </summary>
		public Rectangle ScrollRectangle => new Rectangle(this.ScrollOffsetX, this.ScrollOffsetY, Math.Min(this.MaxOffsetX - this.ScrollOffsetX + 1, this.ImageTafel.Width), Math.Min(this.MaxOffsetY - this.ScrollOffsetY + 1, this.ImageTafel.Height));
		public Int32 MinOffsetX { get; } = 0;
		public Int32 MinOffsetY { get; } = 0;
		private Int32 maxOffsetX = 0;
		public Int32 MaxOffsetX
		{
			get => maxOffsetX;
			protected set
			{
				this.maxOffsetX = value;
				// The self-assignment runs the setter, so the current offset is clamped to the new
				// maximum.
				this.ScrollOffsetX = this.ScrollOffsetX;
				OffsetChanged?.Invoke(null, null);
			}
		}
		private Int32 maxOffsetY = 0;
		public Int32 MaxOffsetY
		{
			get => this.maxOffsetY;
			protected set
			{
				this.maxOffsetY = value;
				this.ScrollOffsetY = this.ScrollOffsetY;
				OffsetChanged?.Invoke(null, null);
			}
		}
		public Point MaxOffset => new Point(MaxOffsetX, MaxOffsetY);
		public void ResizePlantafel(Size? KopfSize, Size? ZeitSize)
		{
			ImageKopf = new Bitmap(KopfSize?.Width ?? ImageKopf?.Width ?? 0, KopfSize?.Height ?? ImageKopf?.Height ?? 0);
			// The board takes its width from ZeitSize and its height from KopfSize, which matches
			// the time axis width and the header height.
			ImageTafel = new Bitmap(ZeitSize?.Width ?? ImageTafel?.Width ?? 0, KopfSize?.Height ?? ImageTafel?.Height ?? 0);
			ImageZeit = new Bitmap(ZeitSize?.Width ?? ImageZeit?.Width ?? 0, ZeitSize?.Height ?? ImageZeit?.Height ?? 0);
			GraphicsKopf = Graphics.FromImage(ImageKopf);
			GraphicsTafel = Graphics.FromImage(ImageTafel);
			GraphicsZeit = Graphics.FromImage(ImageZeit);
			// The reassignments clamp both offsets again against the new image size.
			this.ScrollOffsetX = this.ScrollOffsetX;
			this.ScrollOffsetY = this.ScrollOffsetY;
		}
	}
}
