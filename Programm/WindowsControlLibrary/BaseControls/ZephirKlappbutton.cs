/*
 * Narrow trapezoid button that paints its own outline and a filled triangle arrow. OnResize
 * computes the outline corners, clips the control's Region to them and recomputes the triangle.
 * OnPaint recomputes the triangle again from Klappmodus, so a changed mode shows at the next
 * paint. It then fills the background and arrow with path gradients and draws thick edges and thin
 * arrow lines. Colours and line widths darken or thicken while the left mouse button holds the
 * button under the cursor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace WindowsControlLibrary.BaseControls
{
	/// <summary>
	/// Summary description for ZephirKlappbutton.
	/// </summary>
	public class ZephirKlappbutton : ZephirButton
	{
		private int linienstärke=1;
		/// <summary>
		/// Outline corners set in OnResize: A top-right, B and C on the left edge at one fifth and
		/// four fifths of the height, D bottom-right; for 5x35 that is (5,0), (0,7), (0,28),
		/// (5,35).
		/// </summary>
		private PointF PunktButtonA;
		private PointF PunktButtonB;
		private PointF PunktButtonC;
		private PointF PunktButtonD;
		private PointF PunktDreieckA;
		private PointF PunktDreieckB;
		private PointF PunktDreieckC;
		private bool klappmodus;
	
		
		
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
  protected System.Windows.Forms.ToolTip toolTip;
		
		public ZephirKlappbutton()
		{
			InitializeComponent();
			// With user painting and all painting in WM_PAINT, OnPaint draws the whole face and no
			// separate background erase happens.
			SetStyle(ControlStyles.UserPaint,true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		}

		public bool Klappmodus{
			get{
				return klappmodus;
			}
			set{
				klappmodus =value;
			}
		}
		private void Koordinatensetzen(){
			// True points the tip at the right edge, false at the left edge; with height 35 the
			// triangle base runs from y 11 to 22 and the tip sits at y 17, since integer division
			// rounds down before the multiplication.
			if(klappmodus){
				
				PunktDreieckA=new PointF(this.Width-linienstärke ,this.Height/2 );
				PunktDreieckB=new PointF(0,this.Height/3 );
				PunktDreieckC=new PointF(0 ,this.Height/3*2 );
          }else{
			PunktDreieckA=new PointF(linienstärke,this.Height/2);
			PunktDreieckB=new PointF(this.Width-linienstärke,this.Height/3);
			PunktDreieckC=new PointF(this.Width-linienstärke,this.Height/3*2);
		  }
		}
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs args)
		{

			base.OnPaint(args);
			// Pressed means the button has mouse capture, the left button is held and the cursor
			// is still inside the client area; dragging off drops the pressed look.
			bool buttonisPressed=(this.Capture && (((MouseButtons) & MouseButtons.Left) != 0) && this.ClientRectangle.Contains(this.PointToClient(Control.MousePosition)));
	
			Koordinatensetzen();
			
			Graphics g = args.Graphics;
			
			//Vorhanden:this.ClientRectangle; Rechteck Rundum des Buttons
			Rectangle dieGrenzen =this.ClientRectangle;
			bool buttongedrückt = this.ClientRectangle.Contains(this.PointToClient(Control.MousePosition));
			PointF[] PunkteButton={PunktButtonA,PunktButtonB,PunktButtonC,PunktButtonD};
			PointF[] PunkteDreieick={PunktDreieckA,PunktDreieckB,PunktDreieckC};
			GraphicsPath BackgroundPath = new GraphicsPath();
			BackgroundPath.AddLines(PunkteButton);
			PathGradientBrush ButtonPathGradientBrush = new
				PathGradientBrush(BackgroundPath);
			ButtonPathGradientBrush.SurroundColors = new Color[]
				{SystemColors.Control};
			// A path gradient brush fills only inside its path, so filling the whole rectangle
			// paints just the trapezoid.
			g.FillRectangle(ButtonPathGradientBrush, dieGrenzen );
		
			GraphicsPath BackgroundPath2=new GraphicsPath();
			BackgroundPath2.AddLines(PunkteDreieick);
			PathGradientBrush ButtonPathGradientBrush2 = new
				PathGradientBrush(BackgroundPath2);
			if(!klappmodus){
				// Klappmodus false draws a green arrow, dark green when pressed; Klappmodus true
				// draws an orange one, darker when pressed.
				ButtonPathGradientBrush2.SurroundColors =new Color[]{	buttonisPressed? Color.FromArgb(0,50,0):Color.Green};
			}else{
				ButtonPathGradientBrush2.SurroundColors = new Color[]
				{buttonisPressed? Color.FromArgb(255,179,104,4):Color.FromArgb(255,250,156,29)};
				
			}
			g.FillRectangle(ButtonPathGradientBrush2, dieGrenzen );
		
			// Both ends share one colour, so the brush paints solid: black normally, dark blue
			// while pressed.
			LinearGradientBrush borderBrush=new LinearGradientBrush (dieGrenzen,Color.FromArgb(0,0,buttonisPressed?150:0),
				Color.FromArgb(0,0,buttonisPressed?150:0),1.0F);
			Pen buttonBorder = new Pen(borderBrush, 1.0F );
			Pen PfeilInnenlinie = new Pen(borderBrush, (buttonisPressed? 3F:2F) );
			Pen PfeilAusenlinie = new Pen(borderBrush, 2F );
			Pen PfeilengelderAußen =new Pen(borderBrush, 4F );
			
			// 4-pixel lines on the slanted top and bottom edges, 2 pixels on the right edge, and 2
			// or 3 on the left edge depending on the pressed state.
			g.DrawLine(PfeilengelderAußen ,PunktButtonA,PunktButtonB);
			g.DrawLine(PfeilAusenlinie ,PunktButtonA,PunktButtonD);
			g.DrawLine(PfeilInnenlinie ,PunktButtonB,PunktButtonC);
			g.DrawLine(PfeilengelderAußen ,PunktButtonC,PunktButtonD);
			//zeichnet den_pfeil_
			g.DrawLine(buttonBorder ,PunktDreieckA,PunktDreieckB);
			g.DrawLine(buttonBorder ,PunktDreieckA,PunktDreieckC);
			g.DrawLine(buttonBorder ,PunktDreieckB,PunktDreieckC);
			

		}

		protected override void OnResize(EventArgs args){
			base.OnResize(args);
			PunktButtonA=new PointF(this.Width,0 );
			PunktButtonB =new PointF(0,this.Height/5);
		    PunktButtonC=new PointF(0,this.Height/5*4 );
			PunktButtonD=new PointF(this.Width,this.Height );
			Koordinatensetzen();
			GraphicsPath BackgroundPath = new GraphicsPath();
			PointF[] PunkteButton={PunktButtonA,PunktButtonB,PunktButtonC,PunktButtonD};
			BackgroundPath.AddLines(PunkteButton);
			// The Region limits both drawing and mouse hits to the trapezoid, so the corners
			// outside it are neither shown nor clickable.
			this.Region=new Region (BackgroundPath);
		}
		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		
		private void InitializeComponent() {
			this.Size = new System.Drawing.Size(5, 35);
			this.components = new System.ComponentModel.Container();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.toolTip.AutoPopDelay = 0;
			this.toolTip.InitialDelay = 500;
			this.toolTip.ReshowDelay = 100;
			this.toolTip.SetToolTip(this, "weitere Filter");
		}
	}
}
