/*
 * A dialog for editing one credit card. The constructor that takes a card fills the card-type
 * combo, then copies the card's values into the fields. Closing with OK writes the fields back and
 * saves the card table; a failed save keeps the dialog open, and any other close rejects pending
 * changes on the card. ApplicationExceptions from loading or saving are reported through
 * VerweisManager.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using Daten;
using Logik;
using VerweisManager = Daten.VerweisManager;
using Tools;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.BankenControls.KreditkartenControls
{
	/// <summary>
	/// Summary description for KreditkartenEintragFormular.
	/// </summary>
	public class KreditkartenEintragFormular : ZephirDialog
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private WindowsControlLibrary.BaseControls.ZephirLabel label2;
		/// <summary>
		/// Set only by the constructor that takes a card; otherwise null.
		/// </summary>
		private DatabaseLibrary.DbConnection dbConn;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ImageList imageList1;
		private WindowsControlLibrary.Benutzerverwaltung.User user;
		private Kreditkarte kreditkarte;
		/// <summary>
		/// Only MaskenLaden reads and writes this flag.
		/// </summary>
		private bool editiermodus;
		private System.Windows.Forms.CheckBox cbStandard;
		private WindowsControlLibrary.BaseControls.ZephirLabel label1;
		private DecimalTextBox tbNummer;
		private ZephirDatePicker_OBSOLETE dateBis;
		private ZephirDatePicker_OBSOLETE dateVon;
		private WindowsControlLibrary.BaseControls.ZephirLabel label6;
		private WindowsControlLibrary.BaseControls.ZephirLabel label7;
		private WindowsControlLibrary.BaseControls.ZephirLabel label8;
		private WindowsControlLibrary.BaseControls.ZephirLabel label11;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbName;
		private WindowsControlLibrary.SpecialControls.EditableComboBox cobName;
		private DecimalTextBox dtbCVV2;
		private WindowsControlLibrary.BaseControls.ZephirLabel label3;

		/// <summary>
		/// Builds the controls and stores the current user, but loads no card and does not fill the
		/// type combo, so Kreditkarte returns null for a dialog made this way.
		/// </summary>
		public KreditkartenEintragFormular()
		{
			InitializeComponent();
			if (User.Current == null)
				return;
			this.user = User.Current;
		}

		public KreditkartenEintragFormular(Kreditkarte kreditkarte)
		{
			try
			{
				InitializeComponent();
				// Without a current user this returns before dbConn is set and before any card is
				// loaded.
				if (User.Current == null)
					return;
				this.user = User.Current;
				this.dbConn = this.user.Datenbankverbindung;
				// Fills the card type combo from Kreditkartenfirma (key KredFirmID, display
				// aKredName); it must run before MaskenLaden selects a key.
				cobName.SetzeInhalt("Kreditkartenname", dbConn, "Kreditkartenfirma", "KredFirmID", "aKredName");
				this.kreditkarte = kreditkarte;
				MaskenLaden(kreditkarte);
			}
			catch (System.ApplicationException e)
			{
				// Rolls back the user's connection when loading fails, then rethrows to the
				// caller.
				this.dbConn.Rollback();
				throw e;
			}
		}

		public Kreditkarte Kreditkarte => kreditkarte;

		/// <summary>
		/// The parameter shadows the Kreditkarte property; all values are read from the argument.
		/// </summary>
		private void MaskenLaden(Kreditkarte Kreditkarte)
		{
			try
			{
				// The mode is saved and restored so that filling the controls here runs with
				// editiermodus false and does not count as a user edit.
				bool BisherigerModus = editiermodus;
				editiermodus = false;
				this.tbNummer.Text = Kreditkarte.Kartennummer;
				dtbCVV2.Text = Kreditkarte.CVV2;
				this.tbName.Text = Kreditkarte.InhaberName;
				this.cobName.SetzeSelectedValueDBKey(Kreditkarte.KredfirmID);
				dateBis.SelectedValue_OBSOLETE = (ZephirDate)Kreditkarte.GültigBis;
				dateVon.SelectedValue_OBSOLETE = (ZephirDate)Kreditkarte.GültigVon;
				this.cbStandard.Checked = Kreditkarte.Standard;
				editiermodus = BisherigerModus;
			}
			catch (System.ApplicationException app)
			{
				// Load errors are reported and swallowed, so the dialog still opens with whatever
				// fields were filled.
				VerweisManager.SendeAusnahme(app);
			}			
		}

		private bool Speichern()
		{
			try
			{
				// Card number and card type are the required fields; the holder, security code and
				// both dates may stay empty.
				if (this.tbNummer.Text != "" && cobName.Text != "")
				{
					kreditkarte.Kartennummer = tbNummer.Text;
					kreditkarte.CVV2 = dtbCVV2.Text;
					kreditkarte.KredfirmID = this.cobName.LadeSelectedValueDBKey();
					kreditkarte.InhaberName = tbName.Text;
					// An empty date picker leaves the stored date unchanged rather than clearing
					// it.
					if (dateBis.SelectedValue_OBSOLETE != null)
						kreditkarte.GültigBis = dateBis.SelectedValue_OBSOLETE.Datum;
					if (dateVon.SelectedValue_OBSOLETE != null)
						kreditkarte.GültigVon = dateVon.SelectedValue_OBSOLETE.Datum;
					// The flag is written to the card before the uniqueness check, so if the save
					// is refused it stays set until the user changes the box or the dialog rejects
					// the changes.
					kreditkarte.Standard = cbStandard.Checked;
					//Standard
					if (kreditkarte.Standard)
					{
						// Only one card may be the default: saving is refused while another row in
						// the same Kreditkarten table has bStandard set, while the card's own row
						// (same KredID) is skipped so re-saving the current default passes.
						foreach (ZephirDataRow row in kreditkarte.Kreditkarten.DataTable)
						{
							if (row.GetBoolean("bStandard") && row.GetInt32("KredID") != kreditkarte.KreditkarteID)
							{
								VerweisManager.SendeNachricht(Sprachtools.Translate("Es ist bereits eine andere als die angegeben Kreditkarte als Standard gesetzt!"));
								return false;
							}
						}
					}
					
					// Saves the whole Kreditkarten table this card belongs to, not just this card.
					kreditkarte.Kreditkarten.Save();
					return true;
				}
				// Reached when the number or the card type is empty; focus moves back to the
				// number field.
				VerweisManager.SendeNachricht(Sprachtools.Translate("Nicht alle Pflichtfelder ausgefüllt"));
				tbNummer.Focus();
				return false;
			}
			catch(System.ApplicationException app)
			{
				// Returns false, so OnClosing keeps the dialog open after the error has been
				// reported.
				VerweisManager.SendeAusnahme(app);
				return false;
			}
		}

		private void Verwerfen()
		{
			// A dialog made with the parameterless constructor has no card, so there is nothing to
			// reject.
			if (kreditkarte == null)
				return;
			kreditkarte.Reject();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Saving only on OK: a failed save cancels the close so the user can correct the
			// input, and any other result rejects pending changes.
			base.OnClosing (e);
			//DATEN ÜBERTRAGEN
			if (DialogResult == DialogResult.OK)
			{
				// When Speichern returns false, the reason has already been shown to the user.
				if (!Speichern())
				{
					// Cancelling the close keeps the entered values, so the user can correct them
					// and press OK again.
					e.Cancel = true;
					return;
				}
			}
			else
			{
				// Any result other than OK, including closing the window, discards the card's
				// pending changes.
				Verwerfen();
			}
		}

		/// <summary>
		/// Disposing the container also disposes imageList1, which InitializeComponent created with
		/// it.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KreditkartenEintragFormular));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.dtbCVV2 = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
			this.label3 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tbName = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label11 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label8 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label7 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label6 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.cobName = new WindowsControlLibrary.SpecialControls.EditableComboBox();
			this.dateVon = new WindowsControlLibrary.BaseControls.ZephirDatePicker_OBSOLETE();
			this.dateBis = new WindowsControlLibrary.BaseControls.ZephirDatePicker_OBSOLETE();
			this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.cbStandard = new System.Windows.Forms.CheckBox();
			this.tbNummer = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
			this.label2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.buttonPanel.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// buAbbrechen
			// 
			this.buAbbrechen.Location = new System.Drawing.Point(356, 8);
			// 
			// buOK
			// 
			this.buOK.Location = new System.Drawing.Point(268, 8);
			// 
			// buttonPanel
			// 
			this.buttonPanel.Location = new System.Drawing.Point(0, 167);
			this.buttonPanel.Size = new System.Drawing.Size(442, 40);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.dtbCVV2);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.tbName);
			this.groupBox1.Controls.Add(this.label11);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.cobName);
			this.groupBox1.Controls.Add(this.dateVon);
			this.groupBox1.Controls.Add(this.dateBis);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.cbStandard);
			this.groupBox1.Controls.Add(this.tbNummer);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(440, 168);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// dtbCVV2
			// 
			this.dtbCVV2.BackColor = System.Drawing.SystemColors.Window;
			this.dtbCVV2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dtbCVV2.Format = null;
			this.dtbCVV2.Location = new System.Drawing.Point(336, 88);
			this.dtbCVV2.MaxValue = new decimal(new int[] {
            9999,
            0,
            0,
            0});
			this.dtbCVV2.MinValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.dtbCVV2.Name = "dtbCVV2";
			this.dtbCVV2.Size = new System.Drawing.Size(56, 21);
			this.dtbCVV2.TabIndex = 8;
			this.dtbCVV2.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(232, 88);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(104, 21);
			this.label3.TabIndex = 7;
			this.label3.Text = "CVV2/CVC2/CID";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbName
			// 
			this.tbName.BackColor = System.Drawing.SystemColors.Window;
			this.tbName.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbName.Location = new System.Drawing.Point(80, 56);
			this.tbName.MaxLength = 32767;
			this.tbName.Name = "tbName";
			this.tbName.Size = new System.Drawing.Size(312, 21);
			this.tbName.TabIndex = 4;
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(8, 56);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(64, 21);
			this.label11.TabIndex = 3;
			this.label11.Text = "Inhaber";
			this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(87, 120);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(32, 21);
			this.label8.TabIndex = 10;
			this.label8.Text = "von";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(271, 120);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(32, 21);
			this.label7.TabIndex = 12;
			this.label7.Text = "bis";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 120);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(48, 21);
			this.label6.TabIndex = 9;
			this.label6.Text = "Gültig";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cobName
			// 
			this.cobName.BackColor = System.Drawing.SystemColors.Window;
			this.cobName.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cobName.Location = new System.Drawing.Point(80, 24);
			this.cobName.MaxLength = 30;
			this.cobName.Name = "cobName";
			this.cobName.SelectedID = 0;
			this.cobName.Size = new System.Drawing.Size(224, 23);
			this.cobName.Sorted = true;
			this.cobName.TabIndex = 1;
			// 
			// dateVon
			// 
			this.dateVon.FormatDate = ZephirDateTimePicker.DateFormat.MonatJahr;
			this.dateVon.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			this.dateVon.Location = new System.Drawing.Point(122, 120);
			this.dateVon.MaxDate = new System.DateTime(3000, 1, 1, 0, 0, 0, 0);
			this.dateVon.MinDate = new System.DateTime(1980, 1, 1, 0, 0, 0, 0);
			this.dateVon.Name = "dateVon";
			this.dateVon.Size = new System.Drawing.Size(88, 21);
			this.dateVon.TabIndex = 11;
			// 
			// dateBis
			// 
			this.dateBis.FormatDate = ZephirDateTimePicker.DateFormat.MonatJahr;
			this.dateBis.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			this.dateBis.Location = new System.Drawing.Point(306, 120);
			this.dateBis.MaxDate = new System.DateTime(3000, 1, 1, 0, 0, 0, 0);
			this.dateBis.MinDate = new System.DateTime(1980, 1, 1, 0, 0, 0, 0);
			this.dateBis.Name = "dateBis";
			this.dateBis.Size = new System.Drawing.Size(88, 21);
			this.dateBis.TabIndex = 13;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Kartentyp";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cbStandard
			// 
			this.cbStandard.Location = new System.Drawing.Point(320, 24);
			this.cbStandard.Name = "cbStandard";
			this.cbStandard.Size = new System.Drawing.Size(80, 23);
			this.cbStandard.TabIndex = 2;
			this.cbStandard.Text = "Standard";
			// 
			// tbNummer
			// 
			this.tbNummer.BackColor = System.Drawing.SystemColors.Window;
			this.tbNummer.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbNummer.Format = null;
			this.tbNummer.Location = new System.Drawing.Point(80, 88);
			this.tbNummer.MaxValue = new decimal(new int[] {
            -1593835521,
            466537709,
            54210,
            0});
			this.tbNummer.MinValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.tbNummer.Name = "tbNummer";
			this.tbNummer.Size = new System.Drawing.Size(128, 21);
			this.tbNummer.TabIndex = 6;
			this.tbNummer.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 88);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 21);
			this.label2.TabIndex = 5;
			this.label2.Text = "Nummer";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			// 
			// KreditkartenEintragFormular
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(442, 207);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximumSize = new System.Drawing.Size(526, 296);
			this.Name = "KreditkartenEintragFormular";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Kreditkarte";
			this.Controls.SetChildIndex(this.buttonPanel, 0);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.buttonPanel.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
