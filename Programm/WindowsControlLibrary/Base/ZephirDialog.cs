using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DatabaseLibrary;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.Base
{
	public class ZephirDialog : ZephirBaseDialog
	{
		private bool geschützt = false;

		private System.ComponentModel.IContainer components = null;
		protected System.Windows.Forms.Button buAbbrechen;
		protected WindowsControlLibrary.BaseControls.ZephirButton buOK;
		protected System.Windows.Forms.Panel buttonPanel;

		/// <summary>
		/// Zugriff auf den OK-Button dort der eigentliche gleichnamige Zugriff nur sehr eingeschränkt erlaubt ist.
		/// Evtl. benötigte Aktionen sollten auch hier eingepflegt werden.
		/// </summary>
		protected BaseControls.ZephirButton OkButton
		{
			get { return this.buOK; }
		}

		protected Button AbbrechenButton { get { return this.buAbbrechen; } }

		/// <summary>
		/// The OK shortcuts in ProcessCmdKey work only when this is true, so a hidden, disabled or
		/// protected OK button also blocks the keyboard.
		/// </summary>
		protected override bool DialogResultOKAllowed => this.buOK != null && this.buOK.Enabled && this.buOK.Visible && !this.buOK.Protected;

		/// <summary>
		/// Liefert oder setzt den Wert der Eigenschaft Geschützt.
		/// </summary>
		public virtual bool Geschützt
		{
			get { return this.geschützt; }
			set
			{
				this.geschützt = value;
				// Forwarded to the button, which keeps DialogResultOKAllowed false while
				// protected.
				this.buOK.Protected = value;
			}
		}

		public ZephirDialog()
		{
			InitializeComponent();
			if (Benutzerverwaltung.User.Current != null)
			{
				this.kp.SetToolTip(buOK, WindowsControlLibrary.Globalization.Sprachtools.Translate("{0} oder StrgEnter", ZephirTastenBelegung.GetKey(ZephirKeyActions.OkButton).ToString()));
				this.kp.SetToolTip(buAbbrechen, WindowsControlLibrary.Globalization.Sprachtools.Translate("Escape"));
				// Runtime only. The high index puts the button panel after sibling controls with
				// lower TabIndex.
				this.buttonPanel.TabIndex = 1000;
			}
		}

		protected override void BenutzereinstellungenLaden()
		{
			base.BenutzereinstellungenLaden();

			Point locationAbbrechen = this.buAbbrechen.Location;
			Point locationOK = this.buOK.Location;

			// Buttons are right-aligned with a 6 px margin. OK sits 8 px left of Cancel, or takes
			// Cancel's place when Cancel is hidden. Example: panel 362 and buttons 80 give Cancel
			// 276 and OK 188, the designer positions.
			locationAbbrechen.X = this.buttonPanel.Size.Width - this.buAbbrechen.Width - 6;
			locationOK.X = this.buttonPanel.Size.Width - this.buOK.Width - 6 - (this.buAbbrechen.Visible ? this.buAbbrechen.Width + 8 : 0);

			this.buAbbrechen.Location = locationAbbrechen;
			this.buOK.Location = locationOK;
		}

		#region Click events
		private void buOK_Click(object sender, EventArgs e)
		{
			// A modal dialog is already closed by the button's DialogResult, which runs the closing
			// check; a Close() on top would end ShowDialog under Mono as Cancel even when that check
			// refused the OK, instead of keeping the dialog open.
			if (this.buOK.Visible && !(this.Modal && this.buOK.DialogResult != DialogResult.None))
				this.Close();
		}

		private void buAbbrechen_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		#endregion

		/// <summary>
		/// Der Dialog kann mit der OK-Taste bestätigt oder mit Escape abgebrochen werden.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			//Wichtig. dass es nicht unten bei allgemein KeyDown kommt
			if (this.DialogResultOKAllowed)
			{
				if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.DoForm) ||
					keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.OkButton))
				{
					// Focusing first makes the control losing focus run its validation before the
					// click.
					this.buOK.Focus();
					this.buOK.PerformClick();
					return true;
				}
			}
			// With Cancel hidden, Escape sets the result itself; setting DialogResult closes a
			// modal dialog.
			if (keyData == Keys.Escape && !buAbbrechen.Visible)
			{
				this.DialogResult = DialogResult.Cancel;
				return true;
			}


			return base.ProcessCmdKey(ref msg, keyData);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buAbbrechen = new System.Windows.Forms.Button();
			this.buOK = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.buttonPanel = new System.Windows.Forms.Panel();
			this.buttonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// buAbbrechen
			// 
			this.buAbbrechen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buAbbrechen.CausesValidation = false;
			this.buAbbrechen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buAbbrechen.Location = new System.Drawing.Point(276, 8);
			this.buAbbrechen.Name = "buAbbrechen";
			this.buAbbrechen.Size = new System.Drawing.Size(80, 23);
			this.buAbbrechen.TabIndex = 502;
			this.buAbbrechen.Text = "Abbrechen";
			this.buAbbrechen.Click += new System.EventHandler(this.buAbbrechen_Click);
			// 
			// buOK
			// 
			this.buOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buOK.Location = new System.Drawing.Point(188, 8);
			this.buOK.Name = "buOK";
			this.buOK.Size = new System.Drawing.Size(80, 23);
			this.buOK.TabIndex = 501;
			this.buOK.Text = "OK";
			this.buOK.Click += new System.EventHandler(this.buOK_Click);
			// 
			// buttonPanel
			// 
			this.buttonPanel.CausesValidation = false;
			this.buttonPanel.Controls.Add(this.buAbbrechen);
			this.buttonPanel.Controls.Add(this.buOK);
			this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.buttonPanel.Location = new System.Drawing.Point(0, 207);
			this.buttonPanel.Name = "buttonPanel";
			this.buttonPanel.Size = new System.Drawing.Size(362, 40);
			this.buttonPanel.TabIndex = 500;
			// 
			// ZephirDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.CancelButton = this.buAbbrechen;
			this.ClientSize = new System.Drawing.Size(362, 247);
			this.Controls.Add(this.buttonPanel);
			this.FormLocation = new System.Drawing.Point(15, 15);
			this.FormSize = new System.Drawing.Size(378, 286);
			this.Name = "ZephirDialog";
			this.buttonPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
