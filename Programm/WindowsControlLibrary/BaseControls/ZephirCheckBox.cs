/*
 * Provides a check box with a protected read-only state in which clicks and keys are swallowed,
 * the tab stop is off and the box is painted in the protected color. Return or Down and
 * Shift+Return or Up move focus instead of being handled by the box. Check-state changes surface
 * as ContentChanged while FireDirtyOn is set, and the control sizes itself to its text when first
 * shown and on Font or Text changes.
 */
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Misc;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls
{
	[ToolboxItem(typeof(ZephirCheckBoxToolboxItem))]
	public class ZephirCheckBox : System.Windows.Forms.CheckBox, IZephirControl, IProtectableControl, IContentChangeableControl, IValidatableControl, IProtectedHelperMessageEnabled, IProtectableSperre
	{
		/// <summary>
		/// Shared by all instances and loaded once from the resources in the static constructor;
		/// index 0 is drawn for unchecked and index 1 for checked.
		/// </summary>
		private static System.Windows.Forms.ImageList staticImageList;

		private static SolidBrush solidBrush_DefaultBackColor;

		private static SolidBrush solidBrush_ProtectedBackColor;

		private System.Windows.Forms.ImageList imageList1;

		public bool FireDirtyOn;

		private bool firsttime;

		/// <summary>
		/// Re-entry guard for PaintIt, because DrawToBitmap renders the control again through its
		/// own paint path.
		/// </summary>
		private bool initdraw;

		private bool isProtected;

		public bool ResetBeiMaskenLaden;

		/// <summary>
		/// Back color captured at construction as ARGB and restored when focus leaves.
		/// </summary>
		private int originalFarbe;

		private string protectedHelperMessage;

		private System.ComponentModel.IContainer components;

		public static System.Windows.Forms.ImageList StaticImageList
		{
			get
			{
				return ZephirCheckBox.staticImageList;
			}
		}

		[DefaultValue(typeof(Font), "Arial, 12px")]
		public new Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				if (base.Font != value)
				{
					base.Font = value;
					UpdateSize();
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public new ContentAlignment CheckAlign
		{
			get
			{
				return base.CheckAlign;
			}
		}

		public override ContentAlignment TextAlign
		{
			get
			{
				return base.TextAlign;
			}
			set
			{
				base.TextAlign = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override RightToLeft RightToLeft
		{
			get
			{
				return base.RightToLeft;
			}
		}

		[DefaultValue(false)]
		public bool Protected
		{
			get
			{
				return isProtected;
			}
			set
			{
				isProtected = value;
				// Protected boxes are left out of the tab order, and Refresh repaints the box in
				// the new color.
				base.TabStop = !value;
				Refresh();
			}
		}

		[DefaultValue(false)]
		public bool ProtectedSperre { get; set; }

		[DefaultValue("")]
		public string ProtectedHelperMessage
		{
			get
			{
				return protectedHelperMessage;
			}
			set
			{
				protectedHelperMessage = value;
			}
		}

		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				if (base.Text != value)
				{
					base.Text = value;
					UpdateSize();
				}
			}
		}

		public event EventHandler ContentChanged;

		static ZephirCheckBox()
		{
			ResourceManager resources = new ResourceManager(typeof(ZephirCheckBox));
			ZephirCheckBox.staticImageList = new System.Windows.Forms.ImageList();
			ZephirCheckBox.staticImageList.ImageSize = new Size(13, 13);
			ZephirCheckBox.staticImageList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("imageList1.ImageStream");
			ZephirCheckBox.staticImageList.TransparentColor = Color.Transparent;
			// These brushes are shared by all instances; ResetColors rebuilds them from the
			// current ZephirColors values.
			ZephirCheckBox.solidBrush_DefaultBackColor = new SolidBrush(ZephirColors.DefaultBackColor);
			ZephirCheckBox.solidBrush_ProtectedBackColor = new SolidBrush(ZephirColors.ProtectedBackColor);
		}

		public ZephirCheckBox()
		{
			imageList1 = ZephirCheckBox.staticImageList;
			InitializeComponent();
			// Without a current user the constructor stops after layout: no handlers are attached,
			// FireDirtyOn and ResetBeiMaskenLaden stay false and protectedHelperMessage stays
			// null.
			if (User.Current == null)
			{
				return;
			}
			originalFarbe = BackColor.ToArgb();
			base.CheckStateChanged += FireDirty;
			base.GotFocus += ZephirCheckBox_GotFocus;
			base.LostFocus += ZephirCheckBox_LostFocus;
			initdraw = false;
			firsttime = true;
			FireDirtyOn = true;
			ResetBeiMaskenLaden = true;
			protectedHelperMessage = "";
			base.TextAlign = ContentAlignment.MiddleLeft;
		}

		private void UpdateSize()
		{
			// Boxes taller than 28 pixels keep their size. Otherwise the height is fixed at 21 and
			// the width is the measured text plus the check image and 8 pixels of gap; text
			// measuring 60 pixels with the 13-pixel image gives a width of 81.
			if (User.Current == null || Size.Height > 28)
			{
				return;
			}
			using (Graphics graphics = CreateGraphics())
			{
				Size s = graphics.MeasureString(Text, Font).ToSize();
				s.Height = 21;
				s.Width += imageList1.ImageSize.Width + 8;
				Size = s;
			}
		}

		public bool ValidateAndAcceptChanges()
		{
			CancelEventArgs cancelEventArgs = new CancelEventArgs();
			OnValidating(cancelEventArgs);
			return !cancelEventArgs.Cancel;
		}

		private void FireDirty(object sender, EventArgs e)
		{
			if (FireDirtyOn && this.ContentChanged != null)
			{
				this.ContentChanged(sender, e);
			}
		}

		protected override void OnClick(EventArgs e)
		{
			// A protected box drops the click, so the check state does not toggle.
			if (!isProtected)
			{
				base.OnClick(e);
			}
		}

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			WindowsControlLibrary.Base.ZephirDialogHelper.ProtectedHelperMessage(this);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			try
			{
				if (base.Appearance != System.Windows.Forms.Appearance.Button)
				{
					PaintIt(e);
				}
			}
			catch
			{
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (base.Visible && firsttime)
			{
				UpdateSize();
				firsttime = false;
			}
		}

		private void PaintIt(PaintEventArgs e)
		{
			if (base.Parent == null || !Enabled)
			{
				return;
			}
			// With visual styles the control is rendered into a bitmap, the box area is tinted
			// when protected, and the result is drawn over the base painting.
			if (VisualStyle.UseVisualStyles)
			{
				if (!initdraw)
				{
					initdraw = true;
					using (Bitmap BM = new Bitmap(base.ClientRectangle.Width, base.ClientRectangle.Height))
					{
						DrawToBitmap(BM, base.ClientRectangle);
						if (isProtected)
						{
							// Subtraction binds before the shift, so for a height of 21 the offset
							// is 7 >> 1 = 3 and the 9 by 9 area starts at (2, 5).
							int y = base.ClientRectangle.Height - 14 >> 1;
							ZephirCheckBox.FillRect(BM, 2, y + 2, 9, 9, ZephirColors.ProtectedBackColor);
						}
						e.Graphics.DrawImageUnscaled(BM, base.ClientRectangle);
					}
					initdraw = false;
				}
				return;
			}
			int verschiebeY = base.ClientRectangle.Height - 14 >> 1;
			e.Graphics.FillRectangle(isProtected ? solidBrush_ProtectedBackColor : solidBrush_DefaultBackColor, 2, verschiebeY + 2, 9, 9);
			if (User.Current != null && imageList1 != null && imageList1.Images != null && imageList1.Images.Count >= 2)
			{
				e.Graphics.DrawImageUnscaled(imageList1.Images[Checked ? 1 : 0], 0, verschiebeY);
			}
		}

		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
		{
			// While protected the base still sees the key, but returning true marks every key as
			// handled.
			if (isProtected)
			{
				base.ProcessCmdKey(ref msg, keyData);
				return true;
			}
			if (keyData == Keys.Return || keyData == Keys.Down)
			{
				GuiTools.Next(this);
				return true;
			}
			if (keyData == (Keys.Return | Keys.Shift) || keyData == Keys.Up)
			{
				GuiTools.Prev(this);
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// While protected, messages with id 257 are swallowed; all others reach the base.
			if (!isProtected || m.Msg != 257)
			{
				base.WndProc(ref m);
			}
		}

		private void ZephirCheckBox_GotFocus(object sender, EventArgs e)
		{
			if (!Protected)
			{
				BackColor = ZephirColors.ZephirBackColor;
			}
		}

		private void ZephirCheckBox_LostFocus(object sender, EventArgs e)
		{
			if (!Protected)
			{
				BackColor = Color.FromArgb(originalFarbe);
			}
		}

		/// <summary>
		/// Tints a rectangle by scaling the target color with each pixel's rounded mean brightness:
		/// a white pixel gives r = (765 + 1) / 3 = 255 and takes the target color unchanged, while
		/// a black pixel stays black.
		/// </summary>
		private static void FillRect(Bitmap BM, int X0, int Y0, int Width, int Height, Color Col)
		{
			for (int X = X0; X < X0 + Width; X++)
			{
				for (int Y = Y0; Y < Y0 + Height; Y++)
				{
					Color color = BM.GetPixel(X, Y);
					int r = (color.R + color.G + color.B + 1) / 3;
					Color color2 = Color.FromArgb(r * Col.R / 255, r * Col.G / 255, r * Col.B / 255);
					BM.SetPixel(X, Y, color2);
				}
			}
		}

		/// <summary>
		/// Disposes the shared brushes and rebuilds them from the current ZephirColors values;
		/// every instance uses the new brushes on its next paint.
		/// </summary>
		public static void ResetColors()
		{
			ZephirCheckBox.solidBrush_DefaultBackColor.Dispose();
			ZephirCheckBox.solidBrush_ProtectedBackColor.Dispose();
			ZephirCheckBox.solidBrush_DefaultBackColor = new SolidBrush(ZephirColors.DefaultBackColor);
			ZephirCheckBox.solidBrush_ProtectedBackColor = new SolidBrush(ZephirColors.ProtectedBackColor);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
			ResumeLayout(performLayout: false);
		}
	}
}
