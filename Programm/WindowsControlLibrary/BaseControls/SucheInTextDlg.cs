/*
 * Shows a small find box with one text field: each press of Suchen, or of Return in the field,
 * raises Weitersuchen while the dialog stays open, so the subscriber reads SuchText and searches
 * again. Abbrechen, or Escape through CancelButton, closes it.
 */
using WindowsControlLibrary.Benutzerverwaltung;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls
{
	public class SucheInTextDlg : WindowsControlLibrary.Base.ZephirBaseDialog
	{
		private IContainer components;

		private ZephirLabel label1;

		private Button buSuchen;

		private Button buAbbrechen;

		private TextBox tbSuchtext;

		public string SuchText
		{
			get
			{
				return tbSuchtext.Text;
			}
			set
			{
				tbSuchtext.Text = value;
			}
		}

		public event EventHandler Weitersuchen;

		public SucheInTextDlg()
		{
			InitializeComponent();
			if (User.Current == null)
			{
				return;
			}
			// Only gives Suchen the default-button look; Return in the text box is routed by
			// tbSuchtext_KeyDown.
			buSuchen.NotifyDefault(value: true);
		}

		private void buAbbrechen_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void buSuchen_Click(object sender, EventArgs e)
		{
			if (Weitersuchen != null)
			{
				Weitersuchen(this, EventArgs.Empty);
			}
		}

		private void tbSuchtext_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Return)
			{
				buSuchen.PerformClick();
			}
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
			this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.buSuchen = new System.Windows.Forms.Button();
			this.buAbbrechen = new System.Windows.Forms.Button();
			this.tbSuchtext = new System.Windows.Forms.TextBox();
			base.SuspendLayout();
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Suchen:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buSuchen.Anchor = System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;
			this.buSuchen.Location = new System.Drawing.Point(168, 56);
			this.buSuchen.Name = "buSuchen";
			this.buSuchen.Size = new System.Drawing.Size(75, 23);
			this.buSuchen.TabIndex = 2;
			this.buSuchen.Text = "Suchen";
			this.buSuchen.Click += new System.EventHandler(buSuchen_Click);
			this.buAbbrechen.Anchor = System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;
			this.buAbbrechen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buAbbrechen.Location = new System.Drawing.Point(256, 56);
			this.buAbbrechen.Name = "buAbbrechen";
			this.buAbbrechen.Size = new System.Drawing.Size(75, 23);
			this.buAbbrechen.TabIndex = 3;
			this.buAbbrechen.Text = "Abbrechen";
			this.buAbbrechen.Click += new System.EventHandler(buAbbrechen_Click);
			this.tbSuchtext.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top;
			this.tbSuchtext.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSuchtext.Location = new System.Drawing.Point(72, 16);
			this.tbSuchtext.Name = "tbSuchtext";
			this.tbSuchtext.Size = new System.Drawing.Size(256, 21);
			this.tbSuchtext.TabIndex = 1;
			this.tbSuchtext.KeyDown += new System.Windows.Forms.KeyEventHandler(tbSuchtext_KeyDown);
			base.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			base.CancelButton = this.buAbbrechen;
			base.ClientSize = new System.Drawing.Size(344, 87);
			base.Controls.Add(this.tbSuchtext);
			base.Controls.Add(this.buAbbrechen);
			base.Controls.Add(this.buSuchen);
			base.Controls.Add(this.label1);
			base.Name = "SucheInTextDlg";
			this.Text = "Text suchen";
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
