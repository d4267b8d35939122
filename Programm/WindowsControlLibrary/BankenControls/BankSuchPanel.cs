/*
 * A search panel that fills a list view with banks whose chosen field contains the search text. It
 * can also restrict the list to banks whose address lies in the client's country. Changes to the
 * text, the field choice or the checkbox start a new search through Suche_Geändert.
 * VorauswahlSetzen lets a caller preset the field and the text and start one search. The
 * Initialisierung flag holds back all searches until this happens or until the flag is cleared.
 */
using System;
using System.Windows.Forms;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace WindowsControlLibrary.BankenControls
{
	/// <summary>
	/// Suchpanel der Bankenverwaltung: listet die Banken (Tabelle bank mit Ort und Land ihrer Anschrift),
	/// deren gewähltes Feld den Suchbegriff enthält; "nur lokale Banken" beschränkt auf das Land des Mandanten.
	/// </summary>
	public class BankSuchPanel : SuchPanel
	{
		/// <summary>
		/// These translated labels are both the combo items and the values that SucheBeginnen
		/// compares the selection against, so the items and the comparisons must use the same
		/// strings.
		/// </summary>
		private static readonly string AlleFelder = Translate("Alle Felder");
		private static readonly string Name_ = Translate("Name");
		private static readonly string BLZ = Translate("BLZ");
		private static readonly string SWIFT = Translate("SWIFT");
		private static readonly string Ort = Translate("Ort");

		private GroupBox gbSuche;
		private GroupBox gbBanken;
		private ZephirSqlListView lvBank;
		public ColumnHeader chNr;
		public ColumnHeader chName;
		public ColumnHeader chOrt;
		public ColumnHeader chAnsp;
		public ColumnHeader chSWIFT;
		public ColumnHeader chBLZ;
		public ColumnHeader chLand;
		private ZephirComboBox cobSuchart;
		private ZephirTextBox tbSuchbegriff;
		private ZephirLabel laResultlabel;
		public CheckBox cbLokaleBanken;

		/// <summary>Solange true, startet keine Suche (das Formular stellt noch Filter und Vorauswahl ein).</summary>
		public bool Initialisierung { get; set; } = true;

		public BankSuchPanel()
		{
			InitializeComponent();
			// Without a current user, the combo stays empty and the columns are not initialised.
			if (WindowsControlLibrary.Benutzerverwaltung.User.Current is null) return;

			cobSuchart.Items.AddRange(new object[] { AlleFelder, Name_, BLZ, SWIFT, Ort });
			cobSuchart.SelectedItem = AlleFelder;

			// Die Indizes folgen der Spaltenfolge des SELECT in SucheBeginnen.
			lvBank.InitSpalte<int, int?>(chNr, ColumnType.Int, 0);
			lvBank.InitSpalte<int, string>(chName, ColumnType.String, 1);
			lvBank.InitSpalte<int, string>(chOrt, ColumnType.String, 2);
			lvBank.InitSpalte<int, string>(chAnsp, ColumnType.String, 3);
			lvBank.InitSpalte<int, string>(chSWIFT, ColumnType.String, 4);
			lvBank.InitSpalte<int, string>(chBLZ, ColumnType.String, 5);
			lvBank.InitSpalte<int, string>(chLand, ColumnType.String, 6);
		}

		public ZephirSqlListView BankListView => lvBank;

		public override BaseListView AktivesListView => lvBank;

		/// <summary>Setzt Suchbegriff und Suchfeld (Art: "BLZ", "SWIFT", "Name", "Ort"; sonst alle Felder) und sucht.</summary>
		public void VorauswahlSetzen(string Nummer, string Art)
		{
			// Maps the caller's key to the translated label. An unknown key or null falls back to
			// all fields, for example "IBAN" gives AlleFelder.
			string art = Art == "BLZ" ? BLZ : Art == "SWIFT" ? SWIFT : Art == "Name" ? Name_ : Art == "Ort" ? Ort : AlleFelder;
			// Setting both controls would fire Suche_Geändert twice. With the flag set, those
			// searches return early and only the explicit search below runs. The flag then stays
			// false, so later edits search automatically.
			Initialisierung = true;
			cobSuchart.SelectedItem = art;
			tbSuchbegriff.Text = Nummer ?? "";
			Initialisierung = false;
			SucheBeginnen();
		}

		public override void SucheBeginnen()
		{
			if (isLoading || Initialisierung) return;
			string gewählt = (string)cobSuchart.SelectedItem;
			// Builds the list of columns that are compared. For example, BLZ gives "WHERE (b.aBLZ
			// LIKE @Suche)", while all fields gives four LIKE conditions joined with OR.
			string[] felder =
				gewählt == Name_ ? new[] { "b.aBankname" } :
				gewählt == BLZ ? new[] { "b.aBLZ" } :
				gewählt == SWIFT ? new[] { "b.aSWIFT" } :
				gewählt == Ort ? new[] { "a.aOrt" } :
				new[] { "b.aBankname", "b.aBLZ", "b.aSWIFT", "a.aOrt" };
			// The LEFT JOINs keep banks that have no address or country, which then show empty Ort
			// and Land. The OR group is in parentheses so that an appended AND applies to all of
			// it, not only to the last condition.
			string sql = "SELECT b.BankID, b.aBankname, a.aOrt, b.aAnsprechpartner, b.aSWIFT, b.aBLZ, l.aLandname FROM bank b" +
				" LEFT JOIN anschrift a ON a.AnschriftID = b.AnschriftID LEFT JOIN land l ON l.LandID = a.LandID" +
				" WHERE (" + string.Join(" OR ", Array.ConvertAll(felder, f => f + " LIKE @Suche")) + ")";
			// The search text is escaped and wrapped in %, so "1234" becomes "%1234%" and matches
			// anywhere in the field.
			var parameter = new System.Collections.Generic.List<Parameter> { new Parameter("@Suche", "%" + DbTools.EscapeFullText(tbSuchbegriff.Text) + "%") };
			if (cbLokaleBanken.Checked)
			{
				// A bank without an address has a NULL a.LandID and therefore drops out when this
				// filter is on.
				sql += " AND a.LandID = @LandID";
				parameter.Add(new Parameter("@LandID", WindowsControlLibrary.Mandanten.Mandant.Current.LandID));
			}
			// Rows are keyed by BankID, and the result count is shown in laResultlabel.
			lvBank.InitDatensätze(sql, dr => dr.GetInt32("BankID"), anzahl => DisplayResultStatus(laResultlabel, anzahl), 0, parameter.ToArray());
		}

		public override void SuchfeldFokussieren()
		{
			tbSuchbegriff.Focus();
			SucheBeginnen();
		}

		/// <summary>
		/// Searches only when a user is set and the base class has automatic search enabled.
		/// </summary>
		private void Suche_Geändert(object sender, EventArgs e)
		{
			if (user is not null && AutomatischeSuche)
				SucheBeginnen();
		}

		/// <summary>
		/// The fill-docked group is added before the top-docked one, so the search box takes the
		/// top strip and the list fills the rest.
		/// </summary>
		private void InitializeComponent()
		{
			gbSuche = new GroupBox();
			gbBanken = new GroupBox();
			lvBank = new ZephirSqlListView();
			chNr = new ColumnHeader { Text = "Nr.", Width = 50 };
			chName = new ColumnHeader { Text = "Name", Width = 150 };
			chOrt = new ColumnHeader { Text = "Ort", Width = 100 };
			chAnsp = new ColumnHeader { Text = "Ansprechpartner", Width = 100 };
			chSWIFT = new ColumnHeader { Text = "SWIFT", Width = 80 };
			chBLZ = new ColumnHeader { Text = "BLZ", Width = 70 };
			chLand = new ColumnHeader { Text = "Land", Width = 80 };
			cobSuchart = new ZephirComboBox();
			tbSuchbegriff = new ZephirTextBox();
			laResultlabel = new ZephirLabel();
			cbLokaleBanken = new CheckBox();
			gbSuche.SuspendLayout();
			gbBanken.SuspendLayout();
			SuspendLayout();

			tbSuchbegriff.SetBounds(8, 20, 150, 21);
			tbSuchbegriff.TabIndex = 0;
			tbSuchbegriff.TextChanged += Suche_Geändert;
			cobSuchart.SetBounds(164, 20, 120, 23);
			cobSuchart.DropDownStyle = ComboBoxStyle.DropDownList;
			cobSuchart.TabIndex = 1;
			cobSuchart.SelectedIndexChanged += Suche_Geändert;
			cbLokaleBanken.SetBounds(8, 48, 200, 20);
			cbLokaleBanken.Text = "nur lokale Banken";
			cbLokaleBanken.TabIndex = 2;
			cbLokaleBanken.CheckedChanged += Suche_Geändert;
			laResultlabel.SetBounds(8, 72, 270, 15);
			gbSuche.Controls.AddRange(new Control[] { tbSuchbegriff, cobSuchart, cbLokaleBanken, laResultlabel });
			gbSuche.Dock = DockStyle.Top;
			gbSuche.Height = 95;
			gbSuche.Text = "Suche";

			lvBank.Columns.AddRange(new[] { chNr, chName, chOrt, chAnsp, chSWIFT, chBLZ, chLand });
			lvBank.Dock = DockStyle.Fill;
			lvBank.FullRowSelect = true;
			lvBank.GridLines = true;
			lvBank.HideSelection = false;
			lvBank.MultiSelect = false;
			lvBank.Name = "lvBank";
			lvBank.View = View.Details;
			gbBanken.Controls.Add(lvBank);
			gbBanken.Dock = DockStyle.Fill;
			gbBanken.Text = "Banken";

			Controls.Add(gbBanken);
			Controls.Add(gbSuche);
			Name = "BankSuchPanel";
			Size = new System.Drawing.Size(385, 600);
			gbSuche.ResumeLayout(false);
			gbBanken.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
