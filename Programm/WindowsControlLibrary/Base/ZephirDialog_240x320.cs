/*
 * Turns the inherited OK/cancel dialog into a compact message box with a large label and an extra
 * "Nein" button. Callers pick a mode with one of the DlgModus_ methods, which set each button's
 * text and DialogResult. The mode method then calls a Set_ helper that places, shows or hides the
 * buttons in the 234-pixel-wide button panel. Call a mode method before showing the dialog.
 */
using DatabaseLibrary;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Base
{
	public class ZephirDialog_240x320 : ZephirDialog
	{
		private System.ComponentModel.IContainer components = null;
		public System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buNein;

		/// <summary>
		/// Button1 and Button2 expose the inherited OK and cancel buttons so callers can change
		/// them directly.
		/// </summary>
		public Button Button1
		{
			get
			{
				return this.buOK;
			}
		}

		public Button Button2
		{
			get
			{
				return this.buAbbrechen;
			}
		}

		public ZephirDialog_240x320()
		{
			this.InitializeComponent();
			Benutzerverwaltung.User usr = Benutzerverwaltung.User.Current;
		}

		public void DlgModus_OK()
		{
			// Texts come from Sprachtools only when both a user and a current connection exist,
			// otherwise from the Daten resource strings.
			bool bAnsi = Benutzerverwaltung.User.Current != null && DbConnection.Current != null;

			this.buOK.Text = bAnsi ? Sprachtools.S_OK : Daten.Properties.strings.OK;
			this.buOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buOK.Location = new Point(80, 8);
			Set_1_Button();
		}

		public void DlgModus_OKCancel()
		{
			bool bAnsi = Benutzerverwaltung.User.Current != null && DbConnection.Current != null;

			this.buOK.Text = bAnsi ? Sprachtools.S_OK : Daten.Properties.strings.OK;
			this.buOK.DialogResult = System.Windows.Forms.DialogResult.OK;

			this.buAbbrechen.Text = bAnsi ? Sprachtools.Translate("Abbrechen") : Daten.Properties.strings.Abbrechen;
			this.buAbbrechen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Set_2_Buttons();
		}

		public void DlgModus_YesNo()
		{
			bool bAnsi = Benutzerverwaltung.User.Current != null && DbConnection.Current != null;

			this.buOK.Text = bAnsi ? Sprachtools.S_Ja : Daten.Properties.strings.Ja;
			this.buOK.DialogResult = System.Windows.Forms.DialogResult.Yes;

			this.buAbbrechen.Text = bAnsi ? Sprachtools.S_Nein : Daten.Properties.strings.Nein;
			// Because the inherited CancelButton is buAbbrechen, Escape in this mode presses it
			// and yields No.
			this.buAbbrechen.DialogResult = System.Windows.Forms.DialogResult.No;
			Set_2_Buttons();
		}

		public void DlgModus_YesNoCancel()
		{
			bool bAnsi = Benutzerverwaltung.User.Current != null && DbConnection.Current != null;

			this.buOK.Text = bAnsi ? Sprachtools.S_Ja : Daten.Properties.strings.Ja;
			this.buOK.DialogResult = System.Windows.Forms.DialogResult.Yes;

			this.buNein.Text = bAnsi ? Sprachtools.S_Nein : Daten.Properties.strings.Nein;
			this.buNein.DialogResult = System.Windows.Forms.DialogResult.No;

			this.buAbbrechen.Text = bAnsi ? Sprachtools.Translate("Abbrechen") : Daten.Properties.strings.Abbrechen;
			this.buAbbrechen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Set_3_Buttons();
		}

		/// <summary>
		/// 80 plus half of the 76-pixel width gives 118, about the middle of the 234-pixel panel.
		/// </summary>
		private void Set_1_Button()
		{
			this.buOK.Location = new Point(80, 8);
			this.buAbbrechen.Enabled = false;
			this.buAbbrechen.Visible = false;
			this.buNein.Enabled = false;
			this.buNein.Visible = false;
		}

		private void Set_2_Buttons()
		{
			// OK spans 33 to 109 and cancel 126 to 202, leaving margins of 33 and 32.
			this.buOK.Location = new Point(33, 8);
			this.buAbbrechen.Location = new Point(126, 8);
			this.buAbbrechen.Enabled = true;
			this.buAbbrechen.Visible = true;
			this.buNein.Enabled = false;
			this.buNein.Visible = false;
		}

		private void Set_3_Buttons()
		{
			// Three 76-pixel buttons at 3, 79 and 155 sit edge to edge and end at 231.
			this.buOK.Location = new Point(3, 8);
			this.buNein.Location = new Point(79, 8);
			this.buAbbrechen.Location = new Point(155, 8);
			this.buAbbrechen.Enabled = true;
			this.buAbbrechen.Visible = true;
			this.buNein.Enabled = true;
			this.buNein.Visible = true;
			// OK's inherited TabIndex of 501 gives Nein 502, before Abbrechen's 503, so Tab moves
			// Ja, Nein, Abbrechen.
			this.buNein.TabIndex = this.buOK.TabIndex + 1;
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
			this.label1 = new System.Windows.Forms.Label();
			this.buNein = new System.Windows.Forms.Button();
			this.buttonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// buAbbrechen
			// 
			this.buAbbrechen.Location = new System.Drawing.Point(-177, 8);
			this.buAbbrechen.Size = new System.Drawing.Size(76, 23);
			this.buAbbrechen.TabIndex = 503;
			this.kp.SetToolTip(this.buAbbrechen, "Escape");
			// 
			// buOK
			// 
			this.buOK.Location = new System.Drawing.Point(-253, 8);
			this.buOK.Size = new System.Drawing.Size(76, 23);
			this.kp.SetToolTip(this.buOK, "F2 oder StrgEnter");
			// 
			// buttonPanel
			// 
			this.buttonPanel.Controls.Add(this.buNein);
			this.buttonPanel.Location = new System.Drawing.Point(0, 252);
			this.buttonPanel.Size = new System.Drawing.Size(234, 40);
			this.buttonPanel.Controls.SetChildIndex(this.buOK, 0);
			this.buttonPanel.Controls.SetChildIndex(this.buAbbrechen, 0);
			this.buttonPanel.Controls.SetChildIndex(this.buNein, 0);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(234, 240);
			this.label1.TabIndex = 1001;
			this.label1.Text = "label1";
			// 
			// buNein
			// 
			this.buNein.DialogResult = System.Windows.Forms.DialogResult.No;
			this.buNein.Location = new System.Drawing.Point(155, 8);
			this.buNein.Name = "buNein";
			this.buNein.Size = new System.Drawing.Size(76, 23);
			this.buNein.TabIndex = 502;
			this.buNein.Text = "Nein";
			this.buNein.UseVisualStyleBackColor = true;
			// 
			// ZephirDialog_240x320
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(234, 292);
			this.Controls.Add(this.label1);
			this.Name = "ZephirDialog_240x320";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ZephirDialog_200x320";
			this.Controls.SetChildIndex(this.buttonPanel, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.buttonPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
