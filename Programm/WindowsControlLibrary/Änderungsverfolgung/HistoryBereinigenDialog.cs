/*
 * Asks a system administrator for a cutoff date and deletes the history entries older than it. The
 * first constructor binds a module, and closing with OK runs the deletion for that module. The
 * second constructor only sets up the prompt and leaves the module null, so OnClosing deletes
 * nothing and the caller reads Datum instead.
 */
using DatabaseLibrary;
using Daten;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.Änderungsverfolgung
{
	public class HistoryBereinigenDialog : ZephirDialog
	{
		private IContainer components;

		private ZephirLabel zephirLabel1;

		private ZephirDatePicker_OBSOLETE dateDatum;

		private ZephirLabel zephirLabel2;

		private ZephirLabel zephirLabel3;

		private ZephirLabel zephirLabel4;

		private GroupBox groupBox;

		private HistoryModul historyModul;

		public DateTime Datum
		{
			get
			{
				// Falls back to DateTime.MinValue when the picker has no selection.
				if (!(dateDatum.SelectedValue_OBSOLETE == null))
				{
					return dateDatum.SelectedValue_OBSOLETE.Datum;
				}
				return DateTime.MinValue;
			}
		}

		public HistoryBereinigenDialog(HistoryModul Modul)
		{
			InitializeComponent();
			if (User.Current == null)
			{
				return;
			}
			User.Current.RollePermissionEx(Rolle.System_Admin, RolleAccess.Full);
			// Dates later than one month before the database server's current date can't be
			// picked. The default sits 11 months before that limit, which is twelve months before
			// the server date.
			dateDatum.MaxDate = DbConnection.Current.GetDate().AddMonths(-1);
			dateDatum.SelectedValue_OBSOLETE = (ZephirDate)dateDatum.MaxDate.AddMonths(-11);
			if (Modul != null)
			{
				zephirLabel1.Text = Sprachtools.Translate("Alle Historieeinträge des Moduls \"{0}\" vor dem angegebenen Datum löschen?", Modul.Bezeichnung);
			}
			else
			{
				zephirLabel1.Text = Sprachtools.Translate("Alle Historieeinträge des vor dem angegebenen Datum löschen?");
			}
			historyModul = Modul;
		}

		public HistoryBereinigenDialog(string Text, bool Sicherheit)
		{
			InitializeComponent();
			if (User.Current == null)
			{
				return;
			}
			User.Current.RollePermissionEx(Rolle.System_Admin, RolleAccess.Full);
			if (Sicherheit)
			{
				dateDatum.MaxDate = DbConnection.Current.GetDate().AddMonths(-1);
				dateDatum.SelectedValue_OBSOLETE = (ZephirDate)dateDatum.MaxDate.AddMonths(-11);
			}
			else
			{
				// Without the safety limit, the designer's MaxDate stays in effect and the default
				// is one month back. The dialog is also made shorter and the hint label about the
				// one-month rule is hidden.
				dateDatum.SelectedValue_OBSOLETE = (ZephirDate)DbConnection.Current.GetDate().AddMonths(-1);
				Height = 184;
				zephirLabel4.Visible = false;
			}
			zephirLabel1.Text = Sprachtools.Translate("Alle Historieeinträge des Moduls \"{0}\" vor dem angegebenen Datum löschen?", Text);
			historyModul = null;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			// Deletion runs only for OK with a module. If it throws, the close is cancelled, so
			// the dialog stays open with the chosen date.
			if (base.DialogResult == System.Windows.Forms.DialogResult.OK && historyModul != null)
			{
				try
				{
					DateTime? selectedValue = dateDatum.SelectedValue;

					if (selectedValue != null)
						HistoryEntry.CleanHistory(selectedValue.GetValueOrDefault(), historyModul);
					else
						HistoryEntry.CleanHistory(DateTime.MinValue, historyModul);
					VerweisManager.SendeNachricht(Sprachtools.Translate("Löschvorgang erfolgreich."));
				}
				catch (Exception ex)
				{
					e.Cancel = true;
					VerweisManager.SendeAusnahme(ex);
				}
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
			zephirLabel1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			dateDatum = new WindowsControlLibrary.BaseControls.ZephirDatePicker_OBSOLETE();
			zephirLabel2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			zephirLabel3 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			zephirLabel4 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			groupBox = new System.Windows.Forms.GroupBox();
			groupBox.SuspendLayout();
			SuspendLayout();
			zephirLabel1.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			zephirLabel1.Location = new System.Drawing.Point(8, 91);
			zephirLabel1.Name = "zephirLabel1";
			zephirLabel1.Size = new System.Drawing.Size(396, 36);
			zephirLabel1.TabIndex = 3;
			zephirLabel1.Text = "Alle Historieeinträge des Moduls XYZ vor dem angegebenen Datum löschen?";
			zephirLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			dateDatum.AllowNull = false;
			dateDatum.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			dateDatum.Location = new System.Drawing.Point(128, 59);
			dateDatum.MaxDate = new System.DateTime(9999, 1, 1, 0, 0, 0, 0);
			dateDatum.MinDate = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
			dateDatum.Name = "dateDatum";
			dateDatum.Size = new System.Drawing.Size(88, 21);
			dateDatum.TabIndex = 2;
			zephirLabel2.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			zephirLabel2.Location = new System.Drawing.Point(8, 127);
			zephirLabel2.Name = "zephirLabel2";
			zephirLabel2.Size = new System.Drawing.Size(368, 24);
			zephirLabel2.TabIndex = 4;
			zephirLabel2.Text = "Achtung! Aktion kann nicht mehr rückgängig gemacht werden.";
			zephirLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			zephirLabel3.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			zephirLabel3.Location = new System.Drawing.Point(8, 59);
			zephirLabel3.Name = "zephirLabel3";
			zephirLabel3.Size = new System.Drawing.Size(119, 21);
			zephirLabel3.TabIndex = 1;
			zephirLabel3.Text = "Löschen bis Datum";
			zephirLabel3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			zephirLabel4.Location = new System.Drawing.Point(8, 16);
			zephirLabel4.Name = "zephirLabel4";
			zephirLabel4.Size = new System.Drawing.Size(399, 36);
			zephirLabel4.TabIndex = 0;
			zephirLabel4.Text = "Hinweis: Aus Sicherheitsgründen können nur Einträge gelöscht werden, die älter als einen Monat sind.";
			zephirLabel4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			groupBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			groupBox.Controls.Add(zephirLabel4);
			groupBox.Controls.Add(zephirLabel3);
			groupBox.Controls.Add(zephirLabel2);
			groupBox.Controls.Add(dateDatum);
			groupBox.Controls.Add(zephirLabel1);
			groupBox.Location = new System.Drawing.Point(2, 0);
			groupBox.Name = "groupBox";
			groupBox.Size = new System.Drawing.Size(415, 160);
			groupBox.TabIndex = 1001;
			groupBox.TabStop = false;
			AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			ClientSize = new System.Drawing.Size(419, 202);
			Controls.Add(groupBox);
			Name = "HistoryBereinigenDialog";
			Text = "Historie bereinigen";
			Controls.SetChildIndex(groupBox, 0);
			groupBox.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
