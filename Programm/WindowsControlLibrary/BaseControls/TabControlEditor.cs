using System;
using System.Linq;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.BaseControls
{
	/// <summary>
	/// Dialog zum Umsortieren der Karteikarten eines TabControls: die Seiten werden mit ihrem Text aufgelistet
	/// und mit "Nach oben"/"Nach unten" verschoben. Nach OK liefert <see cref="PageOrderArray"/> die Namen der
	/// Seiten in der neuen Reihenfolge.
	/// </summary>
	public class TabControlEditor : ZephirBaseDialog
	{
		private readonly ListBox lbSeiten = new ListBox();
		private readonly Button buHoch = new Button();
		private readonly Button buRunter = new Button();
		private readonly Button buOK = new Button();
		private readonly Button buAbbrechen = new Button();

		public TabControlEditor(TabControl TabControl)
		{
			Text = Sprachtools.Translate("Karteikarten anordnen");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ClientSize = new System.Drawing.Size(320, 260);

			lbSeiten.SetBounds(10, 10, 200, 240);
			lbSeiten.DisplayMember = nameof(TabPage.Text);
			foreach (TabPage Seite in TabControl.TabPages)
				lbSeiten.Items.Add(Seite);
			if (lbSeiten.Items.Count > 0)
				lbSeiten.SelectedIndex = 0;

			buHoch.SetBounds(220, 10, 90, 25);
			buHoch.Text = Sprachtools.Translate("Nach oben");
			buHoch.Click += (s, e) => Verschieben(-1);
			buRunter.SetBounds(220, 40, 90, 25);
			buRunter.Text = Sprachtools.Translate("Nach unten");
			buRunter.Click += (s, e) => Verschieben(1);
			buOK.SetBounds(220, 195, 90, 25);
			buOK.Text = Sprachtools.Translate("OK");
			buOK.DialogResult = DialogResult.OK;
			buAbbrechen.SetBounds(220, 225, 90, 25);
			buAbbrechen.Text = Sprachtools.Translate("Abbrechen");
			buAbbrechen.DialogResult = DialogResult.Cancel;
			AcceptButton = buOK;
			CancelButton = buAbbrechen;
			Controls.AddRange(new Control[] { lbSeiten, buHoch, buRunter, buOK, buAbbrechen });
		}

		/// <summary>Die Namen der Karteikarten in der eingestellten Reihenfolge.</summary>
		public string[] PageOrderArray => lbSeiten.Items.Cast<TabPage>().Select(p => p.Name).ToArray();

		/// <summary>Verschiebt die gewählte Seite um Schritt Plätze (-1 nach oben, 1 nach unten).</summary>
		private void Verschieben(int Schritt)
		{
			int alt = lbSeiten.SelectedIndex;
			int neu = alt + Schritt;
			if (alt < 0 || neu < 0 || neu >= lbSeiten.Items.Count)
				return;
			object Seite = lbSeiten.Items[alt];
			lbSeiten.Items.RemoveAt(alt);
			lbSeiten.Items.Insert(neu, Seite);
			lbSeiten.SelectedIndex = neu;
		}
	}
}
