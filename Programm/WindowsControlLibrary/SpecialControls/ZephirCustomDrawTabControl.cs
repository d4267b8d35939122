/*
 * A tab control that draws its own tab strip. Each tab gets a two-tone gradient, a text colour
 * chosen by its state, and a dark frame around the page. The tabs are painted into an off-screen
 * bitmap, and the parent's own painting is drawn underneath, so uncovered areas look transparent.
 * The bitmap is recreated whenever its contents go stale: on a font, size or selection change and
 * on a strip scroll. Recreating it sets Redraw, which makes the next OnPaint repaint every tab
 * into it once before copying it to the screen. The control also keeps the native font handle,
 * which must be deleted when it is replaced or disposed.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.ComponentModel;
using System.Windows.Forms;
using global::Daten;
using global::WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using global::WindowsControlLibrary.BaseControls;
using global::WindowsControlLibrary.Globalization;
using UpdateLibrary;
using Tools;

namespace WindowsControlLibrary.SpecialControls
{
	public class ZephirCustomDrawTabControl : System.Windows.Forms.TabControl
	{
        #region WinAPI
        [DllImport("user32.dll")]
        public extern static IntPtr SendMessage(IntPtr HWnd, uint Msg, IntPtr WParam , IntPtr LParam);
        [DllImport("gdi32.dll")]
        private extern static bool DeleteObject(IntPtr hObject);
        #endregion

        /// <summary>
        /// This is the native font handle last passed to the control with WM_SETFONT. The control
        /// owns it; OnFontChanged and Dispose delete it.
        /// </summary>
        IntPtr _hFont = IntPtr.Zero;

        public bool customPaint = true;

		/// <summary>
		/// The off-screen image of the whole client area. It is null when custom painting is off or
		/// the display area has no size, and OnPaint then paints directly.
		/// </summary>
		Bitmap _buffer;
		/// <summary>
		/// Set through the Redraw property and cleared only by OnPaint after the buffer has been
		/// repainted.
		/// </summary>
		bool _redraw;
		#region Constructor

		public ZephirCustomDrawTabControl()
		{
            
            // Without a current user, the constructor stops before the paint styles, the font and
            // the alignment are set up.
            if( User.Current == null )
			{
				return;
			}
			
            if (customPaint)
			{
				// UserPaint and Opaque hand all painting to OnPaint. This is why OnPaintBackground
				// is empty and the parent's painting supplies the background.
				SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw | 
					ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
				
                // Called here so that the native control gets the font handle and the buffer is
                // built at once.
                OnFontChanged(new EventArgs()); 
				
                
			}
			this.Alignment = TabAlignment.Top;
			this.Appearance = TabAppearance.Normal;
		}
		#endregion
		#region Public Properties
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new TabAlignment Alignment
		{
			// The alignment always reads Top and is always stored as Top, because GetTabRectangle
			// assumes tabs along the upper edge.
			get { return TabAlignment.Top; }
			set { base.Alignment = TabAlignment.Top; }
		}
		// Hide the Appearance property (irrelevant for this implementation).
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new TabAppearance Appearance
		{
			get { return base.Appearance; }
			set { base.Appearance = TabAppearance.Normal; }
		}
		// Gets or sets whether the control must use custom painting.
		[Category("Appearance")]
		[DefaultValue(true)]
		[RefreshProperties(RefreshProperties.All)]
		public bool CustomPaint
		{
			get { return customPaint; }
			set 
			{ 
				if (customPaint != value)
				{
					customPaint = value;
					// Turning custom painting off gives painting back to the base TabControl. The
					// double-buffer styles set in the constructor stay on.
					SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint, value);
					Invalidate();
				}
			}
		}
		public bool Redraw
		{
			get { return _redraw; }
			set
			{
				// Setting false is ignored; only a true value marks the buffer dirty and
				// invalidates.
				if (!value) return;
				_redraw = true;
				Invalidate();
			}
		}
		#endregion
		#region Overriden Methods
		// Free any surface used for the off-screen drawing.
		protected override void Dispose(bool Disposing)
		{
			if (Disposing)
				if (_buffer != null)
				{                    
					_buffer.Dispose();
					_buffer = null;
				}
			base.Dispose(Disposing);
			// The font handle is deleted after base disposal, whether or not Disposing is true,
			// because it is unmanaged.
			if (_hFont != IntPtr.Zero)
			{
				DeleteObject(_hFont);
				_hFont = IntPtr.Zero;
			}
		}
		// Draw a tab.
		private void DrawTab(Graphics G, int I)
		{
			// Get the bounds of the tab and retrieve the tab rectangle.
			Rectangle rc;
			rc = GetTabRectangle(I);   
			G.FillRectangle(GetTabBackgroundBrush(I), rc);


			// All three text branches below differ only in colour: black for the selected tab,
			// blue for enabled tabs, gray for disabled ones.
			G.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;			

			// Draw the tab text.
			if (this.SelectedIndex == I)
			{
				using (Brush B = new SolidBrush(Color.Black))
				{
					G.DrawString(this.TabPages[I].Text, this.Font, B, rc);
				}                
			}
			else if(this.TabPages[I].Enabled)
			{
				using (Brush B = new SolidBrush(Color.Blue))
				{
					G.DrawString(this.TabPages[I].Text, this.Font, B, rc);
				}                
			}
			else
			{
				using (Brush B = new SolidBrush(Color.Gray))
				{
					G.DrawString(this.TabPages[I].Text, this.Font, B, rc);
				}  
			}
			
			
			#region Verbindungslinie
			// Fills the page bounds grown by 2 pixels on each side. The page covers the inner
			// part, so a dark 2-pixel frame remains around it.
			Rectangle rect = this.TabPages[I].Bounds;
			G.FillRectangle(
				new SolidBrush(Color.FromArgb(255,101,101,101)),
				rect.X-2,
				rect.Y-2,
				rect.Width+4,
				rect.Height+4);
			#endregion
		}
		// Return background brush for the current tab.
		protected virtual Brush GetTabBackgroundBrush(int Index)
		{
			// The brush runs from lightStart at the top to darkStart at the bottom. A selected tab
			// uses brighter colours, and a disabled tab uses ControlDark for both ends, so it
			// looks flat.
			Color darkStart = SystemColors.ControlDark;
			Color lightStart = SystemColors.ControlLight;
			
			// get colors
			if(this.SelectedIndex == Index)  {
				// choose the brighter colors when it's a selected tab
				darkStart = SystemColors.Control;
				lightStart = SystemColors.ControlLightLight;
			}
			else if(!TabPages[Index].Enabled)  {
				lightStart = darkStart;
			}

			// draw the gradient for the tab
			Rectangle rc = GetTabRect(Index);
			// Grows the gradient area past the tab and shifts it up and left. A tab at
			// (10,2,60,20) becomes (6,-2,66,26), so the gradient also covers the enlarged
			// selected-tab area.
			rc.Inflate(3,3);
			rc.X -= 1;
			rc.Y -= 1;
			LinearGradientBrush brush = new LinearGradientBrush(rc, lightStart, darkStart, LinearGradientMode.Vertical);

			// Add a blend to create a color break in the middle of the tab
			Blend blend = new Blend();
			// The blend goes halfway to the dark colour by the middle, then jumps to full dark at
			// 51 percent, which gives a hard colour break across the tab.
			blend.Factors = new float[] { 0f, 0.5f, 1.0f, 1f };			
			blend.Positions = new float[] { 0f, 0.5f, 0.51f, 1f };

					
			brush.Blend = blend;
			return brush;
		}
		// Get the area for the current tab.
		private Rectangle GetTabRectangle(int I)
		{
			// A negative index, such as a SelectedIndex of -1, gives an empty rectangle.
			if (I < 0)
				return Rectangle.Empty;
			// Get real bounds for the tab.
			Rectangle Rect = this.GetTabRect(I);
			// Add some space for received drawing. 
			Rect.X += 1;
			// Unselected tabs are pushed down 1 pixel. The selected tab is raised 1 pixel and made
			// 3 pixels taller. A tab at (10,2,60,20) becomes (11,3,60,19) when unselected and
			// (11,1,60,23) when selected.
			if (I != this.SelectedIndex)
			{
				Rect.Y += 1;
				Rect.Height -= 1;
			}
			else
			{
				if (Rect.Y > 0)
				{
					Rect.Y -= 1;
					Rect.Height += 3;
				}
			}
			return Rect;
		}
		// Initialize the off-screen drawing features.
		private void InitGraphicsBuffer()
		{
			if (this.customPaint)
			{
				// Free last image.
				if (_buffer != null)
				{
					_buffer.Dispose();
					_buffer = null;
				}
				// Create a new off-screen image.
				if(this.DisplayRectangle.Width > 0 && this.DisplayRectangle.Height > 0)
				{
					// The buffer has premultiplied alpha so that PaintAll can clear it to
					// transparent and the parent shows through where no tab is drawn.
					_buffer = new Bitmap(
						this.ClientSize.Width, 
						this.ClientSize.Height, 
						System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
					// A new bitmap is empty, so the flag makes the next OnPaint fill it before it
					// is shown.
					this.Redraw = true;
				}
			}
		}
		// Paint all tabs.
		private void PaintAll(Graphics G)
		{
			// A zero-sized client area makes PaintAll draw nothing.
			if (this.ClientRectangle.Width > 0 && this.ClientRectangle.Height > 0)
			{

				// Clear background.
				G.Clear(Color.Transparent);
				// Set high speed rendering.
				G.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
				// Draw tabs from last one to firest one because
				// selected one must be drawn over another and first tab
				// is over the second one and so on...
				for (int i = this.TabCount - 1; i >= 0; i--)
				{
					// Drawing process for this tab ignores currently selected one.
					if (i != this.SelectedIndex)
						this.DrawTab(G, i);
				}

				// Draw selected tab if any.
				if (this.SelectedIndex > -1)
					this.DrawTab(G, this.SelectedIndex);
			}
		}

		/// <summary>
		/// Setzt die Schriftart entsprechend als Erbe des Parent-Objectes
		/// Dadurch muss die Schriftart nur einmalig am Hauptfenster gesetzt werden
		/// </summary>
		/// <param name="e"></param>
		protected override void OnFontChanged(EventArgs e) 
		{ 
			base.OnFontChanged(e);
			IntPtr hFont = this.Font.ToHfont(); 
			// The last argument is non-zero, so the native control redraws with the new font. The
			// previous handle is deleted only after the new one is in place.
			ZephirCustomDrawTabControl.SendMessage (this.Handle, 0x0030 /*WM_SETFONT*/, hFont, new IntPtr(-1));
			if (_hFont != IntPtr.Zero)
				DeleteObject(_hFont);
			_hFont = hFont;
            ZephirCustomDrawTabControl.SendMessage(this.Handle, /*WM_FONTCHANGE*/0x001D, IntPtr.Zero, IntPtr.Zero);
			// The buffer is rebuilt only while visible; a hidden control keeps its old buffer
			// until a size or selection change.
			this.UpdateStyles();
			// Rebuild the off-screen buffer when visible.
			if (this.Visible)
				this.InitGraphicsBuffer(); 
		} 

		protected override void OnPaint(PaintEventArgs e)
		{
			// Custom painting ?
			if (this.customPaint)
			{
				// No buffer defined ? Paint tabs directly onto the control surface.
				if (this._buffer == null)
					this.PaintAll(e.Graphics);
				else
				{
					// Need to paint all tabs onto the off-screen buffer ?
					if (this.Redraw)
					{
						// The flag is cleared through the field, because the Redraw setter ignores
						// false.
						_redraw = false;
						using (Graphics G = Graphics.FromImage(_buffer))
							this.PaintAll(G);
					}
					// Paint off-screen buffer onto instance graphics.
					PaintTransparentBackground(e);
					// The parent's painting goes first, then the buffer is drawn over it from the
					// top-left corner at full size.
					e.Graphics.DrawImageUnscaled(_buffer, Point.Empty);
				}
			}
			else
			{
				// Default painting.
				base.OnPaintBackground(e);
				// In default mode the background is drawn through the base class, because this
				// class's own OnPaintBackground is empty.
				base.OnPaint(e);
			}
		}
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			//	Grundsätzlich leer um Nicht durchsichtige Transparent darstellung zu erreichen
		}
		/// <summary>
		/// OnSelectedIndexChanged event handler.
		/// </summary>
		/// <param name="e">EventArgs parameter.</param>
		protected override void OnSelectedIndexChanged(System.EventArgs e)
		{
			// The selected tab is drawn differently, so the buffer is rebuilt before the event is
			// raised.
			this.InitGraphicsBuffer();
			base.OnSelectedIndexChanged (e);
		}
		/// <summary>
		/// OnSizeChanged event handler.
		/// </summary>
		/// <param name="e">EventArgs parameter.</param>
		protected override void OnSizeChanged(EventArgs e)
		{
			this.InitGraphicsBuffer();
			base.OnSizeChanged (e);
		}
		//Zeichnet die Oberflächenelemente und der Container auf dem Transparenten Hintergund
		protected void PaintTransparentBackground(PaintEventArgs e)
		{
			if (Parent != null)
			{
				Rectangle rect = new Rectangle(e.ClipRectangle.Location, e.ClipRectangle.Size);
				// Moves the clip area into the parent's coordinates. The translation below then
				// lines up the parent's painting with this control's surface.
				rect.Offset(Location);
				GraphicsState state = e.Graphics.Save();
				e.Graphics.TranslateTransform(-Location.X, -Location.Y);
				e.Graphics.SmoothingMode = SmoothingMode.HighSpeed;
				PaintEventArgs pea = new PaintEventArgs(e.Graphics, rect);
				try
				{
					InvokePaintBackground(Parent, pea);
					InvokePaint(Parent, pea);
				}
				finally
				{
					// The saved graphics state is restored even if the parent's painting throws,
					// so the buffer is drawn without the offset.
					e.Graphics.Restore(state);
				}
			}
		}
		// When there is a SendMessage to the tab control use this override.
		[System.Diagnostics.DebuggerStepThrough()]
		[SecurityPermission(SecurityAction.LinkDemand, 
			Flags=SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc(ref System.Windows.Forms.Message mesg)
		{
			// Horizontal scroll of the tab strip ?
			if (mesg.Msg == 0x0114)
			{
				base.WndProc (ref mesg);
				// Scrolling moves the tab positions, so the buffer is rebuilt only after the base
				// class has handled the message.
				this.InitGraphicsBuffer();
			}
			else
				base.WndProc (ref mesg);
		}
		#endregion
	}
}
