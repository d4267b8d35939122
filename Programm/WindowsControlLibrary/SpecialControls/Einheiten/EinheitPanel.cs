/*
 * A user control that shows a unit's symbol, singular name and plural name in three labelled text
 * boxes. Fill copies a unit's translated texts into the boxes, and the read-only properties hand
 * back whatever the boxes currently hold. Editiermodus changes only the symbol box's protection,
 * while Fill may lock that box through ProtectedSperre.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using CallaTia;

namespace WindowsControlLibrary.SpecialControls.Einheiten
{
	/// <summary>
	/// Shows symbol, singular and plural name of a unit; all fields start protected and read-only.
	/// </summary>
	public class EinheitPanel : System.Windows.Forms.UserControl
	{
		private ZephirLabel label7;
		private ZephirLabel zephirLabel1;
		private ZephirLabel zephirLabel2;
		public ZephirTextBox ztbBezeichnung;
		public ZephirTextBox ztbEinheitenzeichen;
		public ZephirTextBox ztbBezeichnungMZ;
		public ZephirTextBox ztbMatchcode;
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		public int mandSprachID;

		public EinheitPanel()
		{
			// Dieser Aufruf ist für den Windows Form-Designer erforderlich.
			InitializeComponent();
		}

		/// <summary>
		/// Chains to the parameterless constructor, so the designer controls exist before the ID is
		/// stored.
		/// </summary>
		public EinheitPanel(int MandSprachID) : this()
		{
			mandSprachID = MandSprachID;
		}

		/// <summary>
		/// Each of the three properties reads the text box live, so the result reflects later edits
		/// rather than the unit last passed to Fill.
		/// </summary>
		public string Bezeichnung_Mehrzahl
		{
			get {return ztbBezeichnungMZ.Text;}
		}

		public string Einheitenkennzeichnen
		{
			get {return ztbEinheitenzeichen.Text;}
		}

		public string Einheitsname
		{
			get {return ztbBezeichnung.Text;}
		}


		#region Editieren

		/// <summary>
		/// With Editable false the symbol box is always protected. Example: Editable true,
		/// Systemeigen true, no licence gives Protected = false | true = true.
		/// </summary>
		public void Editiermodus(bool Editable, bool Systemeigen)
		{

			// The symbol stays editable for a system unit only when Einheit.super is set, the
			// XMLLager licence is present and user ID 1 is logged in.
			if (Einheit.super & Editable==true && Lizenzen.CheckExtendedFeature(Lizenzmodul.XMLLager) && User.Current.UserID==1)
				ztbEinheitenzeichen.Protected=!Editable;
			else
				ztbEinheitenzeichen.Protected=!Editable | Systemeigen;
		}
		#endregion //Editieren

		#region Fillen
		/// <summary>
		/// A null unit clears all three fields but leaves the symbol's ProtectedSperre as it was.
		/// </summary>
		public void Fill(Einheit Einheit)
		{
			if (Einheit == null)
			{
				ztbBezeichnung.Text="";
				ztbBezeichnungMZ.Text="";
				ztbEinheitenzeichen.Text="";
				return;
			}
			// These are the translated texts, so Einheitsname and the other properties return
			// translations rather than stored originals.
			ztbBezeichnung.Text = Einheit.BezeichnungÜbersetzt;
			ztbBezeichnungMZ.Text = Einheit.BezeichnungMehrZahlÜbersetzt;
			ztbEinheitenzeichen.Text =  Einheit.EinheitenZeichenÜbersetzt;
			// SI units lock the symbol field regardless of Editiermodus.
			ztbEinheitenzeichen.ProtectedSperre=Einheit.SI_Einheit;

		}
		#endregion // Fillen

		/// <summary> 
		/// Bereinigen der verwendeten Ressourcen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are released only on an explicit Dispose; base.Dispose runs either way.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.ztbBezeichnungMZ = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.zephirLabel2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.ztbEinheitenzeichen = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.zephirLabel1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.ztbBezeichnung = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.label7 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.SuspendLayout();
            // 
            // ztbBezeichnungMZ
            // 
            this.ztbBezeichnungMZ.ContextMenuReadOnly = false;
            this.ztbBezeichnungMZ.EnableProcessCmdKey = true;
            this.ztbBezeichnungMZ.FireDirtyOn = true;
            this.ztbBezeichnungMZ.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ztbBezeichnungMZ.Location = new System.Drawing.Point(166, 61);
            this.ztbBezeichnungMZ.MaxLength = 32767;
            this.ztbBezeichnungMZ.Name = "ztbBezeichnungMZ";
            this.ztbBezeichnungMZ.Protected = true;
            this.ztbBezeichnungMZ.ReadOnly = true;
            this.ztbBezeichnungMZ.Size = new System.Drawing.Size(304, 21);
            this.ztbBezeichnungMZ.TabIndex = 7;
            this.ztbBezeichnungMZ.TabStop = false;
            // 
            // zephirLabel2
            // 
            this.zephirLabel2.Location = new System.Drawing.Point(7, 62);
            this.zephirLabel2.Name = "zephirLabel2";
            this.zephirLabel2.Size = new System.Drawing.Size(153, 18);
            this.zephirLabel2.TabIndex = 6;
            this.zephirLabel2.Text = "Einheitenname Mehrzahl";
            this.zephirLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ztbEinheitenzeichen
            // 
            this.ztbEinheitenzeichen.ContextMenuReadOnly = false;
            this.ztbEinheitenzeichen.EnableProcessCmdKey = true;
            this.ztbEinheitenzeichen.FireDirtyOn = true;
            this.ztbEinheitenzeichen.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ztbEinheitenzeichen.Location = new System.Drawing.Point(166, 7);
            this.ztbEinheitenzeichen.MaxLength = 32767;
            this.ztbEinheitenzeichen.Name = "ztbEinheitenzeichen";
            this.ztbEinheitenzeichen.Protected = true;
            this.ztbEinheitenzeichen.ReadOnly = true;
            this.ztbEinheitenzeichen.Size = new System.Drawing.Size(70, 21);
            this.ztbEinheitenzeichen.TabIndex = 1;
            this.ztbEinheitenzeichen.TabStop = false;
            // 
            // zephirLabel1
            // 
            this.zephirLabel1.Location = new System.Drawing.Point(7, 8);
            this.zephirLabel1.Name = "zephirLabel1";
            this.zephirLabel1.Size = new System.Drawing.Size(146, 18);
            this.zephirLabel1.TabIndex = 0;
            this.zephirLabel1.Text = "Einheitenzeichen";
            this.zephirLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ztbBezeichnung
            // 
            this.ztbBezeichnung.ContextMenuReadOnly = false;
            this.ztbBezeichnung.EnableProcessCmdKey = true;
            this.ztbBezeichnung.FireDirtyOn = true;
            this.ztbBezeichnung.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ztbBezeichnung.Location = new System.Drawing.Point(166, 34);
            this.ztbBezeichnung.MaxLength = 32767;
            this.ztbBezeichnung.Name = "ztbBezeichnung";
            this.ztbBezeichnung.Protected = true;
            this.ztbBezeichnung.ReadOnly = true;
            this.ztbBezeichnung.Size = new System.Drawing.Size(304, 21);
            this.ztbBezeichnung.TabIndex = 5;
            this.ztbBezeichnung.TabStop = false;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(7, 35);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(146, 18);
            this.label7.TabIndex = 4;
            this.label7.Text = "Einheitenname";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // EinheitPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ztbBezeichnungMZ);
            this.Controls.Add(this.zephirLabel2);
            this.Controls.Add(this.ztbEinheitenzeichen);
            this.Controls.Add(this.zephirLabel1);
            this.Controls.Add(this.ztbBezeichnung);
            this.Controls.Add(this.label7);
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.Name = "EinheitPanel";
            this.Size = new System.Drawing.Size(489, 88);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
