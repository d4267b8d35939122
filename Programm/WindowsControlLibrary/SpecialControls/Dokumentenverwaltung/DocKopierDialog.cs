/*
 * Asks whether only directories or directories with files should be copied, using two checkboxes
 * that the caller reads through the two read-only properties after the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.SpecialControls.Dokumentenverwaltung
{
	#region 'ZephirDialog' specific Dialogs

	/// <summary>
	/// Asks whether only directories or directories with files are copied.
	/// </summary>
	public class DocKopierDialog : WindowsControlLibrary.Base.ZephirDialog
	{
		private ZephirCheckBox cbVerzeichnisse;
		private ZephirCheckBox cbVerzeichnisseDateien;
		private IContainer components;
		private ZephirLabel label1;
		/// <summary>
		/// Stops the two CheckedChanged handlers from reacting to each other's programmatic
		/// changes.
		/// </summary>
		private bool aktualisieren = true;

		public DocKopierDialog()
		{
			InitializeComponent();

			WindowsControlLibrary.Benutzerverwaltung.User curUser = WindowsControlLibrary.Benutzerverwaltung.User.Current;
		}

		public bool DateienVerzeichnisseKopieren
		{
			get => cbVerzeichnisseDateien.Checked;
		}

		public bool VerzeichnisseKopieren
		{
			get => cbVerzeichnisse.Checked;
		}

		private void cbVerzeichnisse_CheckedChanged(object sender, EventArgs e)
		{
			if(aktualisieren)
			{
				// Checking one box unchecks the other, but unchecking does nothing. So both
				// properties can be false, and the caller must handle that case.
				if(cbVerzeichnisse.Checked)
				{
					// The guard is cleared around the assignment, because the assignment raises
					// the other handler, which would otherwise act on this box in turn.
					aktualisieren = false;
					cbVerzeichnisseDateien.Checked = !cbVerzeichnisse.Checked;
					aktualisieren = true;
				}
			}
		}

		private void cbVerzeichnisseDateien_CheckedChanged(object sender, EventArgs e)
		{
			if(aktualisieren)
			{
				if(cbVerzeichnisseDateien.Checked)
				{
					aktualisieren = false;
					cbVerzeichnisse.Checked = !cbVerzeichnisseDateien.Checked;
					aktualisieren = true;
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}
		#region 'Visual Studio Disainer' specific Functionality

		private void InitializeComponent()
		{
			label1 = new ZephirLabel();
			cbVerzeichnisse = new ZephirCheckBox();
			cbVerzeichnisseDateien = new ZephirCheckBox();
			buttonPanel.SuspendLayout();

			//base
			SuspendLayout();

			//buAbbrechen
			buAbbrechen.Location = new System.Drawing.Point(232, 8);
			kp.SetToolTip(buAbbrechen, "Escape");

			//buOK
			buOK.Location = new System.Drawing.Point(144, 8);
			kp.SetToolTip(buOK, "F2 oder StrgEnter");

			//buttonPanel
			buttonPanel.Location = new System.Drawing.Point(0, 111);
			buttonPanel.Size = new System.Drawing.Size(314, 40);

			//label1
			label1.Location = new System.Drawing.Point(16, 16);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(214, 21);
			label1.TabIndex = 1001;
			label1.Text = "Sollen Dokumente kopiert werden?";
			label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

			//cbVerzeichnisse
			cbVerzeichnisse.Location = new System.Drawing.Point(16, 48);
			cbVerzeichnisse.Name = "cbVerzeichnisse";
			cbVerzeichnisse.Size = new System.Drawing.Size(239, 21);
			cbVerzeichnisse.TabIndex = 1002;
			cbVerzeichnisse.Text = "Verzeichnisse (ohne Dateien)";
			cbVerzeichnisse.CheckedChanged += new EventHandler(cbVerzeichnisse_CheckedChanged);

			//cbVerzeichnisseDateien
			cbVerzeichnisseDateien.Location = new System.Drawing.Point(16, 72);
			cbVerzeichnisseDateien.Name = "cbVerzeichnisseDateien";
			cbVerzeichnisseDateien.Size = new System.Drawing.Size(198, 21);
			cbVerzeichnisseDateien.TabIndex = 1002;
			cbVerzeichnisseDateien.Text = "Verzeichnisse und Dateien";
			cbVerzeichnisseDateien.CheckedChanged += new EventHandler(cbVerzeichnisseDateien_CheckedChanged);

			//DocKopierDialog
			AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			ClientSize = new System.Drawing.Size(314, 151);
			Controls.Add(cbVerzeichnisse);
			Controls.Add(label1);
			Controls.Add(cbVerzeichnisseDateien);
			Name = "DocKopierDialog";
			Text = "Datensatz Voreinstellung kopieren";
			Controls.SetChildIndex(buttonPanel, 0);
			Controls.SetChildIndex(cbVerzeichnisseDateien, 0);
			Controls.SetChildIndex(label1, 0);
			Controls.SetChildIndex(cbVerzeichnisse, 0);
			buttonPanel.ResumeLayout(false);
			ResumeLayout(false);
		}

		#endregion
	}

	#endregion
}
