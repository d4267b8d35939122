/*
 * A WinForms control that shows the selected Kreditkarten as a masked card number plus a card name
 * in two read-only text boxes, and opens KreditkartenSuchDialog to pick another one (button,
 * Suchen() or F3). Both the KreditkartenID setter and the dialog result go through the
 * Kreditkarten setter, so each path refreshes the boxes and raises AuswahlGeändert.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Tools;
using Daten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BaseControls;

namespace WindowsControlLibrary.BankenControls.KreditkartenControls
{
	/// <summary>
	/// Summary description for KreditkartenPicker.
	/// </summary>
	public class KreditkartenPicker : UserControl, IProtectableControl
	{
		public event EventHandler AuswahlGeändert;
		public User user;
		private ErrorProvider error = new ErrorProvider();
		private Kreditkarten kreditkarten;
		private bool isProtected;
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private Button buSuchen;
		private ZephirTextBox tbBankname;
		private ZephirTextBox tbKontonummer;

		public KreditkartenPicker()
		{
			InitializeComponent();
			if (User.Current == null)
				return;
		}

		/// <summary>
		/// Initialisieren des Kreditkarten-Suchfeldes
		/// </summary>
		/// <param name="Kreditkarten">Zu uebergebene Kreditkarten</param>
		public KreditkartenPicker(Kreditkarten Kreditkarten)
		{
			InitializeComponent();
			// With no current user, the control stays empty and user remains unset.
			if (User.Current == null)
				return;
			this.user = User.Current;
			this.Kreditkarten = Kreditkarten;
		}

		/// <summary>
		/// Kreditkartenauswahl
		/// </summary>
		public Kreditkarten Kreditkarten
		{
			get { return kreditkarten; }
			set
			{
				kreditkarten = value;
				// The event fires before the text boxes are refreshed, and also when the same
				// value is assigned again.
				OnAuswahlGeändert();
				if (value == null || value.DefaultKreditkarte == null)
				{
					tbKontonummer.Text = "";
					tbBankname.Text = "";
				}
				else
				{
					string tmp = kreditkarten.DefaultKreditkarte.Kartennummer;
					// Short numbers are padded so Substring(0, 4) cannot throw: "12" becomes
					// "12**" and then "12**************".
					if (tmp.Length < 4)
					{
						tmp = tmp.PadRight(4, '*');
					}
					// Only the first four characters stay visible: "4111222233334444" is shown as
					// "4111************".
					this.tbKontonummer.Text = tmp.Substring(0, 4).PadRight(16, '*');
					this.tbBankname.Text = kreditkarten.DefaultKreditkarte.Kartenname;
				}
			}
		}

		/// <summary>
		/// Kreditkarten-ID
		/// </summary>
		public int KreditkartenID
		{
			get
			{
				if (kreditkarten != null)
					return kreditkarten.KreditkartenID;
				else
					return -1;
			}
			set
			{
				Kreditkarten Tmp = null;
				// -1 means no selection, matching the getter's result for a null Kreditkarten.
				if (value != -1)
					Tmp = new Kreditkarten(value);
				this.Kreditkarten = Tmp;
			}
		}

		public bool Protected
		{
			get { return isProtected; }
			set
			{
				isProtected = value;
				buSuchen.Enabled = !isProtected;
				tbBankname.Protected = true;
				tbKontonummer.Protected = true;
			}
		}

		/// <summary>
		/// Sucht nach einer Kreditkarte.
		/// </summary>
		public void Suchen()
		{
			this.buSuchen.PerformClick();
		}

		/// <summary>
		/// Suchen-Click
		/// </summary>
		private void buSuchen_Click(object sender, System.EventArgs e)
		{
			using (KreditkartenSuchDialog dlg = new KreditkartenSuchDialog(kreditkarten))
			{
				// Only OK replaces the selection; cancelling leaves it and the event untouched.
				if (dlg.ShowDialog(this) == DialogResult.OK)
					this.Kreditkarten = dlg.Kreditkarten;
			}
		}

		protected void OnAuswahlGeändert()
		{
			if (AuswahlGeändert != null)
				AuswahlGeändert(this, new EventArgs());
		}


		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// F3 anywhere inside the control starts the search, and returning true keeps the key
			// from further processing.
			if (keyData == Keys.F3)
			{
				Suchen();
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KreditkartenPicker));
			this.buSuchen = new System.Windows.Forms.Button();
			this.tbBankname = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.tbKontonummer = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.SuspendLayout();
			// 
			// buSuchen
			// 
			this.buSuchen.CausesValidation = false;
			this.buSuchen.Image = ((System.Drawing.Image)(resources.GetObject("buSuchen.Image")));
			this.buSuchen.ImageAlign = System.Drawing.ContentAlignment.TopRight;
			this.buSuchen.Location = new System.Drawing.Point(80, 0);
			this.buSuchen.Name = "buSuchen";
			this.buSuchen.Size = new System.Drawing.Size(19, 21);
			this.buSuchen.TabIndex = 1;
			this.buSuchen.TabStop = false;
			this.buSuchen.Click += new System.EventHandler(this.buSuchen_Click);
			// 
			// tbBankname
			// 
			this.tbBankname.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right));
			this.tbBankname.BackColor = System.Drawing.Color.Beige;
			this.tbBankname.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbBankname.Location = new System.Drawing.Point(99, 0);
			this.tbBankname.Name = "tbBankname";
			this.tbBankname.Protected = true;
			this.tbBankname.ReadOnly = true;
			this.tbBankname.Size = new System.Drawing.Size(285, 20);
			this.tbBankname.TabIndex = 60;
			this.tbBankname.TabStop = false;
			// 
			// tbKontonummer
			// 
			this.tbKontonummer.BackColor = System.Drawing.Color.Beige;
			this.tbKontonummer.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbKontonummer.Location = new System.Drawing.Point(0, 0);
			this.tbKontonummer.Name = "tbKontonummer";
			this.tbKontonummer.Protected = true;
			this.tbKontonummer.ReadOnly = true;
			this.tbKontonummer.Size = new System.Drawing.Size(80, 20);
			this.tbKontonummer.TabIndex = 61;
			this.tbKontonummer.TabStop = false;
			// 
			// KreditkartenPicker
			// 
			this.Controls.Add(this.tbKontonummer);
			this.Controls.Add(this.tbBankname);
			this.Controls.Add(this.buSuchen);
			this.Name = "KreditkartenPicker";
			this.Size = new System.Drawing.Size(384, 20);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
