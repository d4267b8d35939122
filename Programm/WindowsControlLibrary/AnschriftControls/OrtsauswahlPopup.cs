using System.Drawing;
using System.Windows.Forms;
using DatabaseLibrary;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.AnschriftControls
{
	/// <summary>
	/// Ortsauswahl zur Anschrift: listet aus der Tabelle ort die Orte des gewählten Landes, deren PLZ, Ort
	/// oder Vorwahl mit dem Text des Feldes beginnt, aus dem die Auswahl geöffnet wurde. Die gewählte Zeile
	/// füllt PLZ, Ort, Vorwahl und Bundesland.
	/// </summary>
	public class OrtsauswahlPopup : InputHelperPopup
	{
		private ZephirComboBox land;
		private ZephirComboBox bundesLand;
		private InputHelperCombo ort;
		private InputHelperCombo plz;
		private InputHelperCombo vorwahl;
		// Spalten der Abfrage in dieser Reihenfolge: PLZ, Ort, Vorwahl, Bundesland, BundID
		private const int SpaltePLZ = 0, SpalteOrt = 1, SpalteVorwahl = 2, SpalteBundID = 4;

		public OrtsauswahlPopup(DbConnection DBConn) : base(DBConn)
		{
			Text = Sprachtools.Translate("Ortsauswahl");
			lvList.Columns.Add(Sprachtools.Translate("PLZ"), 60);
			lvList.Columns.Add(Sprachtools.Translate("Ort"), 150);
			lvList.Columns.Add(Sprachtools.Translate("Vorwahl"), 60);
			lvList.Columns.Add(Sprachtools.Translate("Bundesland"), 90);
			lvList.Columns.Add("", 0);
		}

		public ZephirComboBox Land
		{
			get => land;
			set => land = value;
		}

		public ZephirComboBox BundesLand
		{
			get => bundesLand;
			set => bundesLand = value;
		}

		public InputHelperCombo Ort
		{
			get => ort;
			set => Verbinden(ref ort, value);
		}

		public InputHelperCombo PLZ
		{
			get => plz;
			set => Verbinden(ref plz, value);
		}

		public InputHelperCombo Vorwahl
		{
			get => vorwahl;
			set => Verbinden(ref vorwahl, value);
		}

		private void Verbinden(ref InputHelperCombo Feld, InputHelperCombo Neu)
		{
			Feld = Neu;
			if (Neu != null)
				Neu.popup = this;
		}

		/// <summary>Öffnet die Auswahl zum Ort.</summary>
		public void Anzeigen() => ShowPopup(ort);

		public override void ShowPopup(Control Komponente)
		{
			lastMessageFrom = Komponente;
			Laden();
			if (refPos != null)
				Location = refPos.PointToScreen(new Point(dx, dy + refPos.Height));
			if (!Visible)
				Show(refPos?.FindForm());
			lvList.Focus();
		}

		public override void NotifyChange(object Komponente)
		{
			// Nur eine offene Auswahl folgt der Eingabe; nach dem Tastendruck steht der neue Text im Feld.
			if (!Visible)
				return;
			lastMessageFrom = Komponente;
			if (Komponente is Control c && c.IsHandleCreated)
				c.BeginInvoke((MethodInvoker)Laden);
		}

		private void Laden()
		{
			string spalte = lastMessageFrom == plz ? "o.aPLZ" : lastMessageFrom == vorwahl ? "o.aVorwahl" : "o.aOrt";
			string text = (lastMessageFrom as Control)?.Text ?? "";
			string sql = "SELECT o.aPLZ, o.aOrt, o.aVorwahl, b.aBundname, o.BundID FROM ort o LEFT JOIN bundesland b ON b.BundID = o.BundID" +
				" WHERE o.LandID = " + (land?.SelectedID ?? 0) +
				" AND " + spalte + " LIKE '" + DbTools.EscapeFullText(text) + "%' ORDER BY " + spalte;
			lvList.Init(dbConn, sql, "aPLZ", 100);
		}

		protected override void ConfirmSelection(int IDX)
		{
			ListViewItem zeile = lvList.Items[IDX];
			if (plz != null) plz.Text = zeile.SubItems[SpaltePLZ].Text;
			if (ort != null) ort.Text = zeile.SubItems[SpalteOrt].Text;
			if (vorwahl != null) vorwahl.Text = zeile.SubItems[SpalteVorwahl].Text;
			if (bundesLand != null && int.TryParse(zeile.SubItems[SpalteBundID].Text, out int bundID))
				bundesLand.SelectedID = bundID;
			Hide();
		}
	}
}
