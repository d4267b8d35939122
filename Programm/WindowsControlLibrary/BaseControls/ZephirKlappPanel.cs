/*
 * Panel that collapses to a thin arrow button at its left edge and expands again, sliding the
 * sibling controls in its row sideways in a stepped animation. A click on the arrow button, or
 * Ctrl+M on screens narrower than 16:10, calls ErweiternVerringern. That method flips the
 * aufgeklappt state and tells the button which way to point. It then runs the show, shift and
 * slide steps, in opposite order for each direction. At construction the panel starts with only
 * the arrow showing on narrow screens, and with its children shown otherwise.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;


namespace WindowsControlLibrary.BaseControls
{
	/// <summary>
	/// Summary description for ZephirKlappPanel.
	/// </summary>
	public class ZephirKlappPanel : WindowsControlLibrary.BaseControls.ZephirPanel
	{
		
		/// <summary>
		/// Every this many animation steps the slide sleeps for 1 ms; with a width of 253 that
		/// gives five pauses.
		/// </summary>
		int pausenweite=50;
		/// <summary>
		/// Pixels each sibling moves per move step; moves happen only on every second step, so a
		/// slide covers the panel width rounded down to an even number.
		/// </summary>
		int schrittweite=2;
		/// <summary>
		/// Starts false in both constructor branches, so the first toggle always takes the expand
		/// branch.
		/// </summary>
		bool aufgeklappt;
		private System.ComponentModel.IContainer components;
		public ZephirKlappbutton Pfeilbutton;


		public ZephirKlappPanel()
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
			Pfeilbutton = new ZephirKlappbutton();
			Pfeilbutton.Location = new System.Drawing.Point(0, 13);
			Pfeilbutton.Name ="Pfeilbutton";
			Pfeilbutton.Size=new System.Drawing.Size(5,35);
			Pfeilbutton.TabIndex = 19;
			Pfeilbutton.UseVisualStyleBackColor = true;
			Pfeilbutton.Click+=new EventHandler(Pfeilbutton_Click );
			this.Controls.Add(Pfeilbutton);
			// Example: 1280x1024 gives 1.25, below 1.6, so the children are hidden and only the
			// arrow button shows; 1920x1080 gives about 1.78, so the children show and the button
			// is hidden.
			if(Kleinerals16zu10Diagonale){
				this.Sichtbarmachen(false);
			}else{
				this.Sichtbarmachen(true);
			}
		}


		/// <summary>
		/// True when the primary screen's width-to-height ratio is below 1680/1050 = 1.6, computed
		/// in decimal.
		/// </summary>
		public bool Kleinerals16zu10Diagonale{
			
			get{
                decimal sbritte=System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
				decimal shöhe=System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
                var testbreite=new decimal(1680);
                var testhöhe=new decimal(1050);
                var testverhältnis=testbreite/testhöhe;
				return (sbritte/shöhe)<testverhältnis;				
			}
		}

        public void ErweiternVerringern()
		{
			aufgeklappt=!aufgeklappt;
			Pfeilbutton.Klappmodus =aufgeklappt;
        
            // Expanding shows the children first so they are visible during the slide; collapsing
            // slides back first and hides them last, reversing the order.
            if(aufgeklappt)
			{
				this.Sichtbarmachen(true);
				this.Rechtstausch();
				// Lets the shifted children paint before the row starts sliding.
				Application.DoEvents();
				this.Linksverschiebung();
			}else{
				
				this.Rechtsverschiebung();
				this.Linksstausch();
				this.Sichtbarmachen(false);
			}
			// Sichtbarmachen(true) hid the button when expanding; this makes it visible again in
			// both directions so it can collapse the panel.
			Pfeilbutton.Visible = true;
		}



		/// <summary>
		/// Undoes Rechtstausch: moves every child, the button included, right by the button width
		/// plus 2, then pins the button back to the left edge.
		/// </summary>
		void Linksstausch(){
			foreach(Control dc in this.Controls)
			{
				dc.Location= new Point( dc.Location.X +(Pfeilbutton.Size.Width +2),dc.Location.Y); 
			}
			Pfeilbutton.Location=new Point(0,Pfeilbutton.Location.Y);
		}

		void Linksverschiebung()
		{
			// Row filter: a sibling is kept when its top lies within this panel's vertical span,
			// or its top lies above but its bottom ends within the span; this panel itself is kept
			// too.
			List <Control>sichtbareListe = new List<Control>();
			int maxY,minY,maxX;
			maxY=this.Location.Y;
			minY=this.Location.Y+this.Height;

			//laufendesFilterControl auszählen
			foreach(Control dc in this.Parent.Controls)
			{
				if(dc.Location.Y<maxY ||dc.Location.Y> minY){// nicht in Reihe?
					if(dc.Location.Y +dc.Height<maxY){
						continue;					
					}
					if(dc.Location.Y +dc.Height>minY){
						continue;					
					}
				}
				sichtbareListe.Add(dc);
			}

			maxX=this.Width;
			// Example with width 253 and step 2: x runs 1 to 253 and moves fire at 126 even
			// values, so each listed control shifts 252 pixels left; DoEvents after each move
			// repaints it.
			for (int x = 1; x<=maxX; x++){//alle Panels dieser Reihe, den Schritter
				foreach(Control dc in sichtbareListe){//alle Panels dieser Reihe, den Schritter
					if(x%schrittweite==0){
						dc.Location=new Point(dc.Location.X-schrittweite, dc.Location.Y);
						System.Windows.Forms.Application.DoEvents();
					}
				}			
				if(x%pausenweite==0){// bissle Pause
					Thread.Sleep(1);
				}				
			}
			// After the slide the panel is nudged right by the button width, so with width 253 it
			// ends 247 pixels left of where it started.
			this.Location=new Point(this.Location.X+Pfeilbutton.Size.Width ,this.Location.Y);
		}

		void Rechtstausch(){
			foreach(Control dc in this.Controls)
			{
				// Moves every child left by the button width plus 2, which is 7 with the 5-pixel
				// button, then puts the button at the right edge.
				dc.Location= new Point( dc.Location.X -(Pfeilbutton.Size.Width +2),dc.Location.Y); 
			}
			Pfeilbutton.Location=new Point(this.Size.Width-Pfeilbutton.Size.Width,Pfeilbutton.Location.Y);		
		}

		void Rechtsverschiebung()
		{
			List <Control>sichtbareListe = new List<Control>();
			int maxY,minY,maxX;
			maxY=this.Location.Y;
			minY=this.Location.Y+this.Height;
			//laufendesFilterControl auszählen
			foreach(Control dc in this.Parent.Controls)
			{
				if(dc.Location.Y<maxY ||dc.Location.Y> minY){// nicht in Reihe?
					if(dc.Location.Y +dc.Height<maxY){
						continue;					
					}
					if(dc.Location.Y +dc.Height>minY){
						continue;					
					}
				}
				sichtbareListe.Add(dc);
			}

			maxX=this.Width;
			for (int x = 1; x<=maxX; x++){//alle Panels dieser Reihe, den Schritter
				foreach(Control dc in sichtbareListe){//alle Panels dieser Reihe, den Schritter
					if(x%schrittweite==0){
						dc.Location=new Point(dc.Location.X+schrittweite, dc.Location.Y);
						System.Windows.Forms.Application.DoEvents();
					}
				}			
				if(x%pausenweite==0){// bissle Pause
					Thread.Sleep(1);
				}				
			}
			// Mirror of the end of Linksverschiebung: with width 253 the panel ends 247 pixels
			// right of where it started, net of the 252-pixel slide.
			this.Location=new Point(this.Location.X-Pfeilbutton.Size.Width ,this.Location.Y);
		}

		/// <summary>
		/// Sets every child, the arrow button included, to the given visibility, then gives the
		/// button the opposite one, so either the content or the button is shown.
		/// </summary>
		public void Sichtbarmachen (bool sichtbar)
		{
		    foreach(Control dc  in  this.Controls)
			{
                dc.Visible=sichtbar;
			}
			Pfeilbutton.Visible=!sichtbar;
		}

		
		private void Pfeilbutton_Click(object sender, EventArgs e) {
            this.ErweiternVerringern ();
		}


        #region Component Designer generated code
		
        /// <summary>
        /// Ctrl+M toggles like a click on the arrow, but only while the screen is narrower than
        /// 16:10; any other key, or Ctrl+M on a wide screen, goes to the base handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if ((Pfeilbutton.Visible = Kleinerals16zu10Diagonale) && keyData == (Keys.M | Keys.Control))
            {
                this.ErweiternVerringern();
                return true;
            }
            else
            {
                return base.ProcessCmdKey(ref msg, keyData);
            }
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Vom Komponenten-Designer generierter Code
		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// ZephirKlappPanel
			// 
			this.Name = "ZephirKlappPanel";
			this.Size = new System.Drawing.Size(253, 65);
			this.ResumeLayout(false);
		}
		#endregion
		#endregion
	}
}
