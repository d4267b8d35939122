/*
 * A unit picker made of one text box and a search button on top of BasePicker. Typing restarts
 * suchTimer, and its tick opens a search dialog: EinheitAuswahlDlg in LagerModus, otherwise
 * ArtikelEinheitenDlg, which Suchen2 handlers may prepare first. The chosen unit is kept in
 * einheit and shown in tbNummer by symbol, name or plural name according to einheitModus. On
 * validation the typed text is resolved by match code, and the SetzeEinheit overloads set unit and
 * mode with FireDirtyOn switched off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;


namespace WindowsControlLibrary.SpecialControls.Einheiten
{
	public class EinheitenPicker2 : BasePicker, IProtectableControl
	{
		private Einheit einheit;
		private WaWiEinheitModus einheitModus=WaWiEinheitModus.Einheitzeichen;
		public List<EinheitKategorie> ExcludedKats;
		public List<EinheitKategorie> IncludedKats;
		bool lagerModus=true;
		bool nurEinheitzeichen=false;

		public delegate void SuchenEventHandler(object sender, ArtikelEinheitenDlg Dlg);
		public event SuchenEventHandler Suchen2;
		
		string einheitString;
		private System.ComponentModel.IContainer components;
	
		public EinheitenPicker2():base(true)
		{
			InitializeComponent();
			// Without a current user the layout change and timer setup below are skipped, and the
			// designer layout stays.
			if(User.Current==null) 
				return;

			SuspendLayout();
			// tbBezeichnung is taken out and not added back, so only the number box and the search
			// button remain.
			Controls.Remove(tbNummer);
			Controls.Remove(buSuchen);
			Controls.Remove(tbBezeichnung);
			buSuchen.Dock=DockStyle.Right;
			tbNummer.Dock=DockStyle.Fill;
			Controls.Add(tbNummer);
			Controls.Add(buSuchen);
			
			tbNummer.ProtectedSperre=true;
			
			ResumeLayout(false);
			PerformLayout();


			// A Suchverzögerung of 0 falls back to a 100 ms delay.
			suchTimer.Interval=User.Current.Profile.Suchverzögerung==0?100:User.Current.Profile.Suchverzögerung;
				
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public WaWiEinheitModus EinheitModus
		{
			get
			{
				return einheitModus;
			}
			set
			{
				// With no unit yet, only the mode is stored and the text is left unchanged.
				if(einheit == null)
				{
					einheitModus=value;
					return;
				}
				// An empty name falls back to the symbol; for example, mode Einheitname with an
				// empty Bezeichnung shows Einheitenzeichen.
				if(value==WaWiEinheitModus.Einheitname && einheit.Bezeichnung!="")
					tbNummer.Text=einheit.Bezeichnung;
				else if(value==WaWiEinheitModus.Einheitname_Mehrzahl && einheit.Bezeichnung_Mehrzahl!="")
					tbNummer.Text=einheit.Bezeichnung_Mehrzahl;
				else
					tbNummer.Text=einheit.Einheitenzeichen;
				
				einheitModus=value;
				
			}
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Einheit Einheit
		{
			get
			{
				return einheit;
			}
			set
			{
				if(einheit!=value)
				{
					// Null is stored as LeereEinheit and clears the text; otherwise the text shows
					// the symbol whatever the mode.
					einheit=value ?? EinheitenTabelle.LeereEinheit;
					tbNummer.Text= value==null?"":value.Einheitenzeichen;
					
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public WaWiEinheit WaWiEinheit
		{
			get
			{
				// The getter never hands out a null unit, because a missing one becomes
				// LeereEinheit.
				return new WaWiEinheit(einheit ?? EinheitenTabelle.LeereEinheit
									  , einheitModus);
			}
			set
			{
				if(einheit!=value.Einheit)
				{
					einheit=value.Einheit;
					tbNummer.Text = value==null ? "" 
												: value.Einheitenzeichen;
				}
			}
		}
		public override int DatensatzID
		{
			get
			{
				// With no unit the ID is 0.
				if(einheit==null) return 0;
				return einheit.ID;
			}
			set
			{
				// The unit is reloaded only when the ID differs; with no unit held, it always
				// reloads.
				if(einheit?.ID!=value)
					Einheit=EinheitenTabelle.LadeEinheitDurchID(value);
			}
		}
		[DefaultValue(true)]
		public bool LagerModus
		{
			get
			{
				return lagerModus;
			}
			set
			{
				lagerModus=value;
			}
		}
		[DefaultValue(false)]
		public bool NurEinheitzeichen
		{
			get
			{
				return nurEinheitzeichen;
			}
			set
			{
				nurEinheitzeichen=value;
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string EinheitString
		{
			get
			{
				if(einheit!=null) return WaWiEinheit.Bezeichnung;
				return "";
			}
			set
			{
				// The text box gets the raw value, which replaces the symbol that the Einheit
				// setter wrote.
				Einheit=EinheitenTabelle.LadeEinheitDurchMatchCode(value);
				einheitString=value;
			
				tbNummer.Text=value;
			}
		}
	
		protected override void PickerValidating()
		{
			// Empty text clears the unit through the field, so the Einheit setter and its text
			// update are bypassed.
			if(tbNummer.Text=="")
			{
				einheit=EinheitenTabelle.LeereEinheit;
				return;
			}
			// Text with no matching unit makes validation fail with a translated message.
			Einheit  e=EinheitenTabelle.LadeEinheitDurchMatchCode(tbNummer.Text);
			if(e!=null)
				Einheit=e;
			else
				throw new ApplicationException(Sprachtools.Translate("Keine gültige Einheit."));
			
		}
		

		public void ProtectedSperreSetzen(bool Wert)
		{
			tbNummer.ProtectedSperre=Wert;
			// The text box takes its Protected state from the search button.
			tbNummer.Protected=buSuchen.Protected;
		}

		public void SetzeEinheit (WaWiEinheit WE)
		{
			try
			{
				// Dirty notification is off while the values are set in code, and the finally
				// block turns it back on even if a setter throws.
				FireDirtyOn = false;
				if(WE==null)
				{
					Einheit=null;
					return;
				}
				Einheit = WE.Einheit;
				EinheitModus = WE.Modus;

			}
			finally
			{
				FireDirtyOn = true;
			}
		}

		public void SetzeEinheit(Einheit E, WaWiEinheitModus M)
		{
			try
			{
				FireDirtyOn=false;
				this.Einheit=E;
				EinheitModus=M;
			}
			finally
			{
				FireDirtyOn=true;
			}
		}

		#region Suchen
		protected override bool Suchen()
		{
			if(LagerModus)
			using(EinheitAuswahlDlg dlg=new EinheitAuswahlDlg(Nummer, ExcludedKats, IncludedKats, NurEinheitzeichen, WaWiEinheit))
			{
				if (dlg.ShowDialog(this)==DialogResult.OK)
				{
					// ID, mode and text are saved before applying the dialog result so the change
					// can be detected; -1 stands for no previous unit.
					int prevID =   this.Einheit != null 
								   ? this.Einheit.ID : -1; 
					WaWiEinheitModus m = EinheitModus;
					string tbtext = tbNummer.Text;
					einheitString = dlg.EinheitString;
					this.Einheit = dlg.Einheit;
					EinheitModus = dlg.EinheitModus;
					// OnContentChanged is raised here only when the text stayed the same but the
					// unit ID or mode changed.
					if(tbtext == tbNummer.Text)
					{
						if(    einheit != null 
							&& prevID != einheit.ID 
							|| m != einheitModus)
							OnContentChanged(this, null);
					}
					
					return true;
				}
			}
			else
			using(ArtikelEinheitenDlg dlg=new ArtikelEinheitenDlg())
			{
				if (Suchen2 != null)
				{
					// Subscribers can set up the dialog before it is shown.
					Suchen2(this, dlg);
				}
				try
				{
					// The dialog opens just below the control, and a failure to place it is
					// ignored.
					dlg.Location=PointToScreen(new Point(0, Height));
				}
				catch
				{}
				if (dlg.ShowDialog(this)==DialogResult.OK)
				{
					SetzeEinheit(dlg.Einheit, dlg.EinheitModus);
					OnContentChanged(this, null);
					return true;
				}
			}
			return false;
		}
		#endregion
		private void suchTimer_Tick(object sender, System.EventArgs e)
		{
			// Stopping first makes each pause in typing fire only one search.
			suchTimer.Stop();
			Suchen();
		}

		private void tbNummer_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(!Protected)
			{
				// Each key press restarts the delay, so the search opens only once typing pauses;
				// protected controls never start it.
				suchTimer.Stop();
				suchTimer.Start();
			}
		}

		#region Vom Designer erzeugter Code
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
					if(components != null) 
						components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		private void InitializeComponent()
		{
            ((System.ComponentModel.ISupportInitialize)(this.error)).BeginInit();
            this.suchTimer = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // suchTimer
            // 
            this.suchTimer.Tick += new System.EventHandler(this.suchTimer_Tick);
            // 
            // tbNummer
            // 
            this.tbNummer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbNummer.Size = new System.Drawing.Size(170, 21);
            // 
            // buSuchen
            // 
            this.buSuchen.Dock = System.Windows.Forms.DockStyle.Right;
            this.buSuchen.Location = new System.Drawing.Point(151, 0);
            this.toolTip.SetToolTip(this.buSuchen, "F3 - Suchen");
            // 
            // tbBezeichnung
            // 
            this.tbBezeichnung.Location = new System.Drawing.Point(0, 0);
            this.tbBezeichnung.Size = new System.Drawing.Size(151, 21);
            // 
            // EinheitenPicker2
            // 
            this.Name = "EinheitenPicker2";
            this.Size = new System.Drawing.Size(170, 21);
            this.tbNummer.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbNummer_KeyPress);
            ((System.ComponentModel.ISupportInitialize)(this.error)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        #endregion

        protected Timer suchTimer;
    }

}
