/*
 * Search dialog that raises Weitersuchen on the search button or Return, leaving the search itself
 * to subscribers, which read SuchText.
 */
using System;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WindowsControlLibrary.BaseControls.ListViewControl {
	public partial class SucheInListViewDlg : ZephirBaseDialog {
		public event EventHandler Weitersuchen;

		public SucheInListViewDlg() {
			InitializeComponent();
            // Without a current user, the search button is not marked as default.
            if (User.Current == null) {
                return;
            }

            buSuchen.NotifyDefault(true);
        }

		public string SuchText {
			get {
				return tbSuchtext.Text;
			}
		}

		private void buAbbrechen_Click(object sender, EventArgs e) {
			Close();
		}

		private void buSuchen_Click(object sender, EventArgs e) {
			// Blank text or no subscriber does nothing, and the dialog stays open for repeated
			// searches.
			if (tbSuchtext.Text.Trim() != "" && Weitersuchen != null)
				Weitersuchen(this, EventArgs.Empty);
		}

		private void tbSuchtext_KeyDown(object sender, KeyEventArgs e)
		{
            // Routing through the button applies the same blank-text check.
            if (e.KeyData == Keys.Return)
            {
                buSuchen.PerformClick();
            }
		}

	}
}
