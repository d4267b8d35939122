/*
 * Shows a history window that hosts a HistoryControl. One constructor loads the general change
 * history of a record; the other loads the confirmed-delivery-date history of a document by its
 * ID. The OK button is hidden, so Schließen is the only way to close it.
 */
using Daten;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.Änderungsverfolgung
{
	public class HistoryAnzeigeDialog : ZephirDialog
	{
		private IContainer components;

		private HistoryControl ucHistory;

		public HistoryAnzeigeDialog(DatensatzHistory History)
		{
			InitializeComponent();
			// Without a logged-in user, the dialog keeps its designer title and an empty history
			// control.
			if (User.Current == null)
			{
				return;
			}
			Text = Sprachtools.Translate("Änderungen verfolgen - {0} {1}", History.HistoryModul.Bezeichnung, History.Datensatz.ToString());
			ucHistory.Laden(History);
		}

		public HistoryAnzeigeDialog(long belegnummer, BelegTyp belegtyp, int belegID)
		{
			InitializeComponent();
			if (User.Current == null)
			{
				return;
			}
			Text = Sprachtools.Translate("Änderungen der bestätigten Liefertermine - Beleg: {0} {1} (ID={2})", belegtyp, belegnummer, belegID);
			ucHistory.DatehistoryLaden(belegID);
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
			ucHistory = new WindowsControlLibrary.Änderungsverfolgung.HistoryControl();
			buttonPanel.SuspendLayout();
			SuspendLayout();
			buAbbrechen.Location = new System.Drawing.Point(612, 8);
			buAbbrechen.Text = "Schließen";
			buOK.Location = new System.Drawing.Point(524, 8);
			buOK.Visible = false;
			buttonPanel.Location = new System.Drawing.Point(0, 264);
			buttonPanel.Size = new System.Drawing.Size(698, 40);
			ucHistory.Dock = System.Windows.Forms.DockStyle.Fill;
			ucHistory.Location = new System.Drawing.Point(0, 0);
			ucHistory.Name = "ucHistory";
			ucHistory.Size = new System.Drawing.Size(698, 264);
			ucHistory.TabIndex = 1001;
			AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			ClientSize = new System.Drawing.Size(698, 304);
			Controls.Add(ucHistory);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			FormSize = new System.Drawing.Size(714, 343);
			Location = new System.Drawing.Point(0, 0);
			Name = "HistoryAnzeigeDialog";
			Text = "Änderungen verfolgen";
			Controls.SetChildIndex(buttonPanel, 0);
			Controls.SetChildIndex(ucHistory, 0);
			buttonPanel.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
