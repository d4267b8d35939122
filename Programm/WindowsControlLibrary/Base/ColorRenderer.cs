/*
 * A ToolStrip renderer that replaces the hover and pressed backgrounds of buttons, menu items and
 * split buttons with rounded outlines. Items that are neither selected nor pressed fall back to
 * the professional renderer. All three overrides draw through the static DrawRoundedRectangle,
 * which builds one closed path from four corner arcs and then fills it, strokes it, or both.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WindowsControlLibrary.Base
{
	public class ColorRenderer : ToolStripProfessionalRenderer
	{
		/// <summary>
		/// The E brush and pen are used for enabled menu items and the D pair for disabled ones.
		/// Fill alpha 12 of 255 is about 5% opacity, so the highlight is only a faint tint under a
		/// stronger outline.
		/// </summary>
		private static Brush brushE = new SolidBrush(Color.FromArgb(12, 0x32, 0xcd, 0x32));
		private static Brush brushD = new SolidBrush(Color.FromArgb(12, 0xd3, 0xd3, 0xd3));
		private static Pen penE = new Pen(Color.FromArgb(90, 0x32, 0xcd, 0x32));
		private static Pen penD = new Pen(Color.FromArgb(64, 0x69, 0x69, 0x69));

		protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
		{
			if (e.Item.Selected || e.Item.Pressed)
			{
				// Width and height are reduced by 1 so the right and bottom strokes stay inside
				// the item's bounds. The default brush is null, so only the outline is drawn.
				DrawRoundedRectangle(e.Graphics, 0, 0, e.Item.Size.Width - 1, e.Item.Size.Height - 1, 7, default, Pens.DarkGray);
				return;
			}

			base.OnRenderButtonBackground(e);
		}
		protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
		{
			if (e.Item.Selected || e.Item.Pressed)
			{
				Pen pen;
				Brush brush;

				if (e.Item.Enabled)
				{
					pen = penE;
					brush = brushE;
				}
				else
				{
					pen = penD;
					brush = brushD;
				}

				var rc = new Rectangle(Point.Empty, e.Item.Size);

				// The whole item is tinted first. The rounded path is then filled again with the
				// same brush, inset 2 pixels on each side horizontally, which doubles the tint
				// inside the outline.
				e.Graphics.FillRectangle(brush, rc);
				DrawRoundedRectangle(e.Graphics, 2, 0, rc.Width - 4, rc.Height - 1, 7, brush, pen);

				return;
			}

			base.OnRenderMenuItemBackground(e);
		}
		protected override void OnRenderSplitButtonBackground(ToolStripItemRenderEventArgs e)
		{
			var buttonSplit = e.Item as ToolStripSplitButton;

			// Only hovering or pressing the main button part triggers this drawing. A highlight on
			// the drop-down part alone goes to the base renderer.
			if (buttonSplit.ButtonSelected || buttonSplit.ButtonPressed)
			{
				DrawRoundedRectangle(e.Graphics, 0, 0, buttonSplit.Size.Width - 1,
					buttonSplit.Size.Height - 1, 7, default, Pens.DarkGray);

				// The arrow is drawn here into DropDownButtonBounds, because this branch returns
				// without calling the base renderer.
				DrawArrow(new ToolStripArrowRenderEventArgs(e.Graphics,
					buttonSplit, buttonSplit.DropDownButtonBounds,
					SystemColors.ControlText, ArrowDirection.Down));

				// Draws a vertical divider 11 pixels from the right edge.
				e.Graphics.DrawLine(Pens.DarkGray, buttonSplit.Size.Width - 11, 0, buttonSplit.Size.Width - 11, buttonSplit.Size.Height - 1);

				return;
			}

			base.OnRenderSplitButtonBackground(e);
		}
		/// <summary>
		/// CornerRadius is used as the width and height of each arc's bounding box, so the visible
		/// radius is half of it; 7 gives 3.5-pixel corners. The arcs start at 180, 270, 0 and 90
		/// degrees, tracing top-left, top-right, bottom-right and bottom-left, and CloseFigure
		/// joins the last arc back to the first. A null brush or pen skips that step.
		/// </summary>
		public static void DrawRoundedRectangle(Graphics G, int X, int Y, int Width, int Height, int CornerRadius,
			Brush FillBrush, Pen LinePen)
		{
			var Path = new System.Drawing.Drawing2D.GraphicsPath();
			Path.AddArc(X, Y, CornerRadius, CornerRadius, 180, 90);
			Path.AddArc(X + Width - CornerRadius, Y, CornerRadius, CornerRadius, 270, 90);
			Path.AddArc(X + Width - CornerRadius, Y + Height - CornerRadius, CornerRadius, CornerRadius, 0, 90);
			Path.AddArc(X, Y + Height - CornerRadius, CornerRadius, CornerRadius, 90, 90);
			Path.CloseFigure();

			if (FillBrush != null)
				G.FillPath(FillBrush, Path);

			if (LinePen != null)
				G.DrawPath(LinePen, Path);
		}
	}
}
