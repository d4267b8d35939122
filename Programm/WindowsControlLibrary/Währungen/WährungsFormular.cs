/*
 * Maintains currency records in an MDI form with a search list on the left and two tabs, one for
 * editing a single currency and one for exchange rates fetched from a web page. Selecting a row in
 * the search panel's list loads that currency through WährungAusgewählt and MaskenLaden. The
 * toolbar overrides Bearbeiten, Neu, Speichern, Verwerfen and Löschen all work on the shared
 * währung field. The rates button runs LadeKurse, which downloads and parses the page in LeseDaten
 * into neueKurse, shows the result as checkable rows and sets KurseNeuAbgefragt, so the next
 * Speichern copies every checked rate onto the matching stored currency through GleicheKurseAb.
 * Flags such as insertingWährung, ersterDurchlauf and autocheck mute event handlers while the code
 * itself changes the list or the rate boxes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten;
using CallaTia.Basis;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.ZephirEinrichtung;

namespace WindowsControlLibrary.Währungen {
	public class WährungsFormular : MdiSplitterForm {
		/// <summary>
		/// Toolbar button that the constructor inserts at position 7 of the base toolbar. A click
		/// fetches the rates through tsKurse_Click.
		/// </summary>
		private ToolStripButton tsKurse = new ToolStripButton(Sprachtools.Translate("Kurse Neu"));
		private Währung währung;
		/// <summary>
		/// Date taken from the heading of the rates page by LeseDaten. GleicheKurseAb writes it
		/// into every currency it updates.
		/// </summary>
		public DateTime Referenzdatum;
		/// <summary>
		/// Fetched rates keyed by currency code, each value an UpdateWährung. LadeKurse creates a
		/// fresh table for every fetch.
		/// </summary>
		public Hashtable neueKurse;
		/// <summary>
		/// True only while buMark_Click checks or unchecks all rows, so SetBuMarkText leaves
		/// markiert alone during that loop.
		/// </summary>
		private bool autocheck;
		/// <summary>
		/// Shared by both rate TextChanged handlers to swallow the echo that one box's assignment
		/// raises in the other.
		/// </summary>
		private bool ersterDurchlauf;
		/// <summary>
		/// Set by Neu while its placeholder row is added and selected.
		/// </summary>
		private bool insertingWährung;
		/// <summary>
		/// Set by tsKurse_Click and cleared by Speichern once the checked rates have been written.
		/// </summary>
		private bool KurseNeuAbgefragt;
		/// <summary>
		/// Whether all fetched rows count as checked. buMark_Click toggles it and SetBuMarkText
		/// updates it after manual checks.
		/// </summary>
		private bool markiert;
		/// <summary>
		/// Set by the opening constructor when the requested ID is in the list. OnActivated
		/// consumes it once.
		/// </summary>
		private bool zumBearbeiten;
		/// <summary>
		/// The constructor overwrites this initial value from the company currency code, unless it
		/// returned early for lack of a current user.
		/// </summary>
		private bool eurokurs = true;
		private IContainer components;
		private FocusableGroupBox focusableGroupBox1;
		private TabPage tcWährung;
		private ZephirLabel label1;
		private ZephirLabel label2;
		private ZephirLabel lKursMandantenwährung;
		private ZephirLabel label5;
		private ZephirTextBox tbBezeichnung;
		private ZephirTextBox tbWährungKurzBezeich;
		private IntegerTextBox tbNK;
		private DecimalTextBox tbKursMandantenwährung;
		private ImageList imageList1;
		private FenvitoTabControl tcFormular;
		private WährungsSuchPanel ucSuchPanel;
		private TabPage tabKurse;
		private ZephirLabel label3;
		private Button buMark;
		private ZephirTextBox tbReferenzdatum;
		private ImageList imageList2;
		private ZephirLabel label8;
		private ZephirTextBox tbWKZ;
		private GroupBox gbUpdate;
		private GroupBox gbKurse;
		private WindowsControlLibrary.BaseControls.ListViewControl.BaseListView lvKurse;
		private ColumnHeader chWährung;
		private ZephirDatePicker_OBSOLETE dateReferenzdatum;
		private ZephirLabel label9;
		private ColumnHeader chKursEuro;
		private ColumnHeader chKursMandantenwährung;
		private ZephirDateTimePicker dtAktualisierungsdatum;
		private ZephirLabel laStart;
		private ZephirLabel lFremdwährungskurs;
		private DecimalTextBox tbFremdwährungskurs;

		/// <summary>
		/// Builds the designer controls, then returns early when there is no current user, which
		/// leaves the form unwired. Otherwise it connects the search panel to the database, adds
		/// the rates button, disables the record buttons until a row is selected, and starts the
		/// first search.
		/// </summary>
		public WährungsFormular(User User)
			: base(User, default(LizenzTyp), Rolle.Null) {
			InitializeComponent();
			if (User.Current == null) {
				return;
			}
			if (ucSuchPanel != null) {
				ucSuchPanel.Load += new EventHandler(DatensatzWurdeVerändert);
			}
			InitForm(ucSuchPanel, tcFormular, false);
			ucSuchPanel.tbSuchText.Text = Sprachtools.Translate("*");
			ucSuchPanel.DataBase = DbConn;

			// With EUR as company currency the rate to the company currency is already the euro
			// rate, so the extra euro column is hidden.
			eurokurs = Mandant.Current.Währung.Kurzbez == "EUR";
			if (eurokurs) {
				lvKurse.HideColumn(chKursEuro);
			}

			ucSuchPanel.chMandantenwährungsKurs.Text = Sprachtools.Translate("Kurs zum ") + Mandant.Current.Währung.Kurzbez;
			chKursMandantenwährung.Text = Sprachtools.Translate("Kurs zum ") + Mandant.Current.Währung.Kurzbez;

			tsKurse.AutoSize = false;
			tsKurse.Image = Forms.Properties.Resources.currency1;
			tsKurse.ImageAlign = ContentAlignment.TopCenter;
			tsKurse.ImageScaling = ToolStripItemImageScaling.None;
			tsKurse.ImageTransparentColor = Color.Magenta;
			tsKurse.Size = new Size(70, 36);
			tsKurse.TextAlign = ContentAlignment.BottomCenter;
			tsKurse.TextImageRelation = TextImageRelation.Overlay;
			tsKurse.ToolTipText = Sprachtools.Translate("Kurse aus dem Internet (https://wechselkurse-euro.de/) laden");
			tsKurse.Click += new EventHandler(tsKurse_Click);
			// The base toolbar must already hold at least seven items, otherwise Insert throws.
			toolStripBase.Items.Insert(7, tsKurse);
			tsSpeichern.Enabled = false;
			tsVerwerfen.Enabled = false;
			tsLöschen.Enabled = false;

			tsKopieren.Visible = false;
			tsBearbeiten.Enabled = false;

			label8.Text = Sprachtools.TranslateDom(Domain.Fibu, "Kennzeichen");

			ucSuchPanel.WährungsListView.SelectedIndexChanged += new EventHandler(WährungsListView_SelectedIndexChanged);
			ucSuchPanel.WährungsListView.ItemActivate += new EventHandler(WährungsListView_ItemActivate);

			foreach (TabPage tp in tcFormular.TabPages) {
				ChangedHandlerInstallieren(tp);
			}

			// The order matches the designer columns chWährung, chKursMandantenwährung and
			// chKursEuro: the code as text and both rates as numbers.
			lvKurse.SetColumnTypes(new WindowsControlLibrary.BaseControls.ListViewControl.ZephirColumnTypes[] {
          BaseControls.ListViewControl.ZephirColumnTypes.STRING, BaseControls.ListViewControl.ZephirColumnTypes.Nummer, BaseControls.ListViewControl.ZephirColumnTypes.Nummer});

			LeereMaskeLaden(tcWährung);
			ucSuchPanel.tbSuchText.TextChanged += new EventHandler(ucSuchPanel.tbSuchText_TextChanged);
			ucSuchPanel.SucheBeginnen();
			// With no currency loaded and no fetched rates, Speichern, Verwerfen and Bearbeiten
			// start out disabled.
			UpdateButtons();
		}

		/// <summary>
		/// This opens the form on one currency. The actual loading and switch to edit mode wait for
		/// OnActivated, because zumBearbeiten is cleared when the ID is not in the list.
		/// </summary>
		public WährungsFormular(User User, int WährungID)
			: this(User) {
			if (User.Current == null) {
				return;
			}

			try {
				zumBearbeiten = true;
				// The row tag holds the currency ID, as in Neu and UpdateListViewItem.
				ListViewItem lvi = ucSuchPanel.WährungsListView.FindByTag(WährungID);
				if (lvi != null) {
					lvi.Selected = true;
					lvi.Focused = true;
				} else {
					zumBearbeiten = false;
				}
			} catch (ApplicationException ex) {
				VerweisManager.SendeAusnahme(ex);
			}
		}

		/// <summary>
		/// Null when no currency is loaded. UpdateButtons uses that to disable the change history
		/// menu item.
		/// </summary>
		protected override IDatensatz Datensatz {
			get { return währung; }
		}

		/// <summary>
		/// Does nothing when no currency is loaded.
		/// </summary>
		protected override void ÄnderungsHistorie() {
			if (währung != null) {
				using (HistoryAnzeigeDialog d = new HistoryAnzeigeDialog(währung.History)) {
					d.ShowDialog(this);
				}
			}
		}

		protected override void ÄnderungsÜbersicht() {
			using (ÄnderungsübersichtFormular f = new ÄnderungsübersichtFormular(HistoryModul.Währung)) {
				f.ShowDialog(this);
			}
		}

		/// <summary>
		/// The toolbar button's enabled state is the guard, so a list activation while a record is
		/// already being edited, or before one is loaded, does nothing. The button is disabled
		/// first, so a second call returns at once.
		/// </summary>
		protected override void Bearbeiten() {
			if (!tsBearbeiten.Enabled) {
				return;
			}
			tsBearbeiten.Enabled = false;
			tbBezeichnung.Focus();
			Editiermodus(true);

			try {
				// The reference date stays read-only even in edit mode. It changes only through
				// Neu or a rate update.
				dateReferenzdatum.Protected = true;
				// The company currency's rate is fixed, so both rate fields stay locked for it.
				if (währung.ID == Mandant.Current.WährungID) {
					tbKursMandantenwährung.Protected = true;
					tbFremdwährungskurs.Protected = true;
				}
			} catch (ApplicationException ex) {
				VerweisManager.SendeAusnahme(ex);
			}
		}

		private bool CheckEditableComboBoxesAreValid(int Index, TabPage TP, Control C) {
			foreach (Control cC in C.Controls) {
				if (!(cC is EditableComboBox)) {
					if (!CheckEditableComboBoxesAreValid(Index, TP, cC)) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// This writes every checked fetched rate to the currency with the same code and saves it
		/// immediately. It uses the reference date parsed from the page and the database's current
		/// time as update date. Codes with no matching currency are skipped.
		/// </summary>
		public void GleicheKurseAb() {
			// Collects the tags of the checked rows. ShowNewKurse stores an UpdateWährung in each
			// of them.
			ArrayList alTags = new ArrayList();
			tcFormular.SelectedTab = tabKurse;

			bool niemandMarkiert = false;
			if (lvKurse.Items.Count == 0) {
				niemandMarkiert = true;
			}

			// niemandMarkiert stays true unless the loop below meets at least one checked row.
			if (!niemandMarkiert) {
				niemandMarkiert = true;
				foreach (ListViewItem lvi in lvKurse.CheckedItems) {
					alTags.Add(lvi.Tag);
					niemandMarkiert = false;
				}
			}


			if (niemandMarkiert) {
				VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Wählen Sie zunächst die Kurse aus, welche Sie übertragen möchten."), Sprachtools.S_Hinweis,
				                             MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			string lostWährungen = "";
			// The cast relies on every tag being the UpdateWährung set in ShowNewKurse.
			foreach (UpdateWährung u in alTags) {
				Währung wÜbern = Währung.GetByTag(u.Kurzbezeichnung);
				if (wÜbern != null) {
					wÜbern.KursmandantenWährung = u.KursMandantenwährung;
					wÜbern.Referenzdatum = Referenzdatum;
					// Each currency gets its own database time call, so the update dates of one
					// run can differ slightly.
					wÜbern.Aktualisierungsdatum = User.Datenbankverbindung.GetDateTime();
					wÜbern.Save();
				} else {
					lostWährungen += u.Kurzbezeichnung + " " + u.WährungBezeichnung + " " + u.WährungsLand + "\n";
				}
			}
			// Runs the search again so that the list shows the newly saved rates.
			ucSuchPanel.SucheBeginnen();
		}

		public void LadeKurse() {
			// Rates are fetched only into an empty list. Once loaded, they stay there until
			// Verwerfen on the rates tab clears them, or the form is closed.
			if (lvKurse.Items.Count == 0) {
				tcFormular.SelectedTab = tabKurse;
				try {
					// If LeseDaten throws, ShowNewKurse is skipped and the error is reported.
					// buMark_Click then finds an empty list and returns.
					neueKurse = new Hashtable();
					string s = "https://wechselkurse-euro.de/";
					LeseDaten(s);
					ShowNewKurse(neueKurse);
					tabKurse.Focus();
				} catch (Exception ex) {
					VerweisManager.SendeAusnahme(ex);
				}
				// markiert starts out false, so after a fresh load this checks every fetched rate.
				buMark_Click(null, null);
			} else {
				VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die Kurse wurden bereits geladen. Wählen Sie 'Speichern', um sie in die Datenbank zu übernehmen."), Sprachtools.S_Hinweis,
				                             MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// After the base class clears the fields, both rate labels go back to their generic text,
		/// because MaskenLaden replaces them with currency pairs.
		/// </summary>
		protected override void LeereMaskeLaden(Control CL) {
			base.LeereMaskeLaden(CL);
			lKursMandantenwährung.Text = Sprachtools.Translate("Kurs zum ") + Mandant.Current.Währung.Kurzbez;
			lFremdwährungskurs.Text = Sprachtools.Translate("? Kurs");
		}

		private void LeseDaten(string URL) {
			// ServicePointManager is process-wide, so this sets TLS 1.2 for every later request in
			// the application, not just this one.
			System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
			// The download is synchronous on the calling thread. Network errors propagate to the
			// catch in LadeKurse.
			string daten = new System.Net.WebClient() { Encoding = System.Text.Encoding.UTF8 }.DownloadString(URL);

			// Everything before the first "Aktuelle Wechselkurse EZB" is dropped, and the Replace
			// calls below strip markup, so the rates table ends up as one value per line. If that
			// heading is not in the page, IndexOf returns -1 and Substring throws, which LadeKurse
			// reports.
			daten = daten.Substring(daten.IndexOf("Aktuelle Wechselkurse EZB"), daten.Length - daten.IndexOf("Aktuelle Wechselkurse EZB"));
			daten = daten.Replace("\r", "");
			daten = daten.Replace("\t", "");
			daten = daten.Replace("<meta name=\\", "");
			daten = daten.Replace(" content=\\", "");
			daten = daten.Replace("\\\"/>", "");
			daten = daten.Replace("<link rel=\\", "");
			daten = daten.Replace("<meta property=\\\"", "");
			daten = daten.Replace("<script type=\\\"", "");
			daten = daten.Replace("</a>", "");
			daten = daten.Replace("<script type=\\\"text/javascript", "");
			daten = daten.Replace("</div>", "");
			daten = daten.Replace("<div>", "");
			daten = daten.Replace("</tr>", "");
			daten = daten.Replace("</td>", "");
			daten = daten.Replace("</a>", "");
			daten = daten.Replace("<th style=\"width:", "");
			daten = daten.Replace("</th>", "");
			daten = daten.Replace("</body>", "");
			daten = daten.Replace("</html>", "");
			daten = daten.Replace("</h2>", "");
			daten = daten.Replace("<tr>", "");

			// tokens[0] is the heading line, which ends with the date of the rates. Every later
			// token is one table cell.
			string[] tokens = daten.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
			// The date is read as the last 10 characters in German format. If that fails, the last
			// 9 characters are parsed with the current culture instead, which covers a one-digit
			// day or month.
			string swDatum = tokens[0].Substring(tokens[0].Length - 10, 10).Trim();

			if (!DateTime.TryParse(swDatum, DbTools.CI_de_DE, System.Globalization.DateTimeStyles.None, out Referenzdatum)) {
				swDatum = tokens[0].Substring(tokens[0].Length - 9, 9);
				Referenzdatum = DateTime.Parse(swDatum);
			}
			// Shown on the rates tab in the long date format of the current culture.
			tbReferenzdatum.Text = Referenzdatum.ToLongDateString();
			// This is a state machine over the cells after the header cell containing
			// ">Wechselkurs<". State 1 skips one cell. States 2 to 5 read country, code, name and
			// rate in that order, then it returns to 0 to find the next row. Each value is the
			// text after the last '>' of its cell.
			int state = 0;
			string wwarung = "";
			string wwkz = "";
			string wwarungLand = "";
			decimal aktKurs = 0;
			for (int i = 1; i < tokens.Length; i++) {
				if (state == 0) {
					if (tokens[i].IndexOf(">Wechselkurs<") != -1) {
						state++;
					}
				} else if (state == 2) {
					// Takes the text after the last '>' up to the end of the cell, so "<td>USD"
					// gives "USD". If a cell has no '>', LastIndexOf returns -1 and the whole cell
					// is taken.
					wwarungLand = tokens[i].Substring(tokens[i].LastIndexOf(">") + 1, tokens[i].Length - tokens[i].LastIndexOf(">") - 1);
					state++;
				} else if (state == 3) {
					wwkz = tokens[i].Substring(tokens[i].LastIndexOf(">") + 1, tokens[i].Length - tokens[i].LastIndexOf(">") - 1);
					state++;
				} else if (state == 4) {
					wwarung = tokens[i].Substring(tokens[i].LastIndexOf(">") + 1, tokens[i].Length - tokens[i].LastIndexOf(">") - 1);
					state++;
				} else if (state == 5) {
					// The dot is turned into a comma because the parse uses the German culture,
					// whose decimal separator is a comma. A "1.0842" cell becomes 1,0842.
					aktKurs = Decimal.Parse(tokens[i].Substring(tokens[i].LastIndexOf(">") + 1, tokens[i].Length - tokens[i].LastIndexOf(">") - 1).Replace(".", ","), DbTools.CI_de_DE);
					// The site gives one entry per code. Hashtable.Add throws on a repeated code,
					// and so does the EUR entry added below if the page already lists EUR.
					neueKurse.Add(wwkz, new UpdateWährung(wwkz, aktKurs, wwarung, wwarungLand, aktKurs));
					state = 0;
				} else {
					state++;
				}
			}
			// The site's rates are quoted against the euro. For a company currency other than EUR,
			// every entry is recalculated relative to the company currency. The company currency
			// itself gets 1. EUR gets the company currency's former euro rate. The others are
			// converted through Mandantenwährungskursausgabe using that former rate.
			if (!eurokurs) {
				if (!neueKurse.ContainsKey(Mandant.Current.Währung.Kurzbez)) {
					VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die Mandantenwährung ist im Kursupdate nicht vorhanden. Ändern Sie die Kurse manuell."), Sprachtools.Translate("Kursupdate nicht möglich"),
					                             MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					// Without the company currency no rate can be rebased, so the list is emptied
					// and nothing is offered for saving.
					neueKurse.Clear();
					return;
				}
				// Until the rebasing below, this entry's KursMandantenwährung still holds the
				// value read from the page.
				UpdateWährung w = (UpdateWährung)neueKurse[Mandant.Current.Währung.Kurzbez];
				decimal alterKurs = w.KursMandantenwährung;

				neueKurse.Add("EUR", new UpdateWährung("EUR", 1, "Euro", "Deutschland", w.KursMandantenwährung));
				// Set before the loop, which skips the company currency, so it stays at 1.
				w.KursMandantenwährung = 1;
				// Only properties of the values change here and no keys are added, so enumerating
				// the table while changing them is allowed.
				foreach (UpdateWährung up in neueKurse.Values) {
					if (up.Kurzbezeichnung != Mandant.Current.Währung.Kurzbez) {
						up.KursMandantenwährung = Währung.Mandantenwährungskursausgabe(up.Kurzbezeichnung, up.KursMandantenwährung, alterKurs);
					}
				}
			} else {
				// With the euro as company currency, EUR is added with rate 1.
				neueKurse.Add("EUR", new UpdateWährung("EUR", 1, "Euro", "Deutschland", 1));
			}
		}

		/// <summary>
		/// Only runs while the delete button is enabled, which the list selection handler turns on.
		/// </summary>
		protected override void Löschen() {
			if (!tsLöschen.Enabled) {
				return;
			}

			try {
				// The record with ID 0 is treated as the default record and cannot be deleted.
				if (währung.ID == 0) {
					VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Sie können den Standarddatensatz nicht löschen."), Sprachtools.Translate("Löschen nicht möglich"),
					                             MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Sind Sie sicher, dass Sie diese Währung löschen möchten?"), Sprachtools.S_Achtung,
																						MessageBoxButtons.YesNo) == DialogResult.Yes) {
					// The ID is kept before the record is released, so that the matching list row
					// can still be removed.
					int deletedID = währung.ID;
					// From here on währung is null and Datensatz reports no record.
					währung.Delete();
					währung = null;
					ucSuchPanel.WährungsListView.DeleteItemByTag(deletedID, true);
				}
			} catch (ApplicationException ex) {
				VerweisManager.SendeAusnahme(ex);
			}
		}

		/// <summary>
		/// Intentionally empty. Loading goes through the overload that takes a Währung.
		/// </summary>
		protected override void MaskenLaden() {}

		private void MaskenLaden(Währung Währung) {
			// Edit mode is turned off while the fields are filled, so filling them does not count
			// as a user change and does not trigger the rate recalculation. It is restored
			// afterwards.
			bool tmpEM = IsEditiermodus;
			IsEditiermodus = false;

			tbBezeichnung.Text = Währung.Bezeichnung;
			tbWährungKurzBezeich.Text = Währung.Kurzbez;
			tbKursMandantenwährung.Value = Währung.KursmandantenWährung;
			tbFremdwährungskurs.Value = Währung.FremdwährungsKurs;
			tbNK.Value = Währung.Nachkommastellen;
			tbWKZ.Text = Währung.WKZ;
			dateReferenzdatum.SelectedValue_OBSOLETE = (ZephirDate)Währung.Referenzdatum;

			// For the company currency, only its own code is shown as label and the reciprocal
			// field is hidden. Other currencies show the pair in both directions, for example
			// "EUR-USD" and "USD-EUR".
			if (Währung.ID == Mandant.Current.WährungID) {
				lKursMandantenwährung.Text = Mandant.Current.Währung.Kurzbez;
				lFremdwährungskurs.Visible = false;
				tbFremdwährungskurs.Visible = false;
			} else {
				lKursMandantenwährung.Text = Mandant.Current.Währung.Kurzbez + "-" + Währung.Kurzbez;
				lFremdwährungskurs.Text = Währung.Kurzbez + "-" + Mandant.Current.Währung.Kurzbez;
				lFremdwährungskurs.Visible = true;
				tbFremdwährungskurs.Visible = true;
			}
			// A missing date and DateTime.MinValue both mean the currency was never updated, and
			// the picker is left empty.
			if (Währung.Aktualisierungsdatum != null && Währung.Aktualisierungsdatum.Datum != DateTime.MinValue.Date) {
				dtAktualisierungsdatum.SelectedValue_OBSOLETE = Währung.Aktualisierungsdatum;
			} else {
				dtAktualisierungsdatum.SelectedValue_OBSOLETE = null;
			}

			IsEditiermodus = tmpEM;
		}

		protected override void Neu() {
			// Pending changes are offered for saving before a new record replaces the current one.
			if (!Speicherabfrage()) {
				return;
			}
			// Speicherabfrage runs before this check, so pending changes are offered for saving
			// even when the new button is disabled.
			if (!tsNeu.Enabled) {
				return;
			}

			try {
				// A new unsaved record. Its ID serves as the row tag until it is saved.
				währung = new Währung(User.Current);

				// Starts with the ID text and two empty cells. UpdateListViewItem pads the
				// remaining columns.
				ListViewItem lvi = new ListViewItem(währung.ID.ToString());
				lvi.SubItems.Add("");
				lvi.SubItems.Add("");
				lvi.Tag = währung.ID;
				// While the placeholder row is added and selected, the flag stops
				// WährungsListView_SelectedIndexChanged from loading a record for it and from
				// asking to save.
				insertingWährung = true;
				ucSuchPanel.WährungsListView.Items.Add(lvi);
				lvi.Focused = true;
				lvi.Selected = true;
				lvi.EnsureVisible();
				lvi.Tag = währung.ID;
				insertingWährung = false;

				// Edit mode is switched on before MaskenLaden, which saves and restores that state
				// around the filling.
				Editiermodus(true);
				UpdateListViewItem();
				MaskenLaden(währung);

				// New currencies take today's database date as reference and update date. The
				// reference date is not editable.
				dateReferenzdatum.SelectedValue_OBSOLETE = (ZephirDate)User.Datenbankverbindung.GetDateTime();
				dateReferenzdatum.Protected = true;
				dtAktualisierungsdatum.SelectedValue_OBSOLETE = (ZephirDate)User.Datenbankverbindung.GetDateTime();

				// A default name is filled in, so Speichern's empty name check passes unless the
				// user clears the field.
				tbBezeichnung.Text = Sprachtools.Translate("Neue Währung");
				tbBezeichnung.Focus();
				tsSpeichern.Enabled = true;
				tsVerwerfen.Enabled = true;
				tsBearbeiten.Enabled = false;
			} catch (ApplicationException ex) {
				VerweisManager.SendeAusnahme(ex);
			}
		}

		/// <summary>
		/// The button text follows the check state. markiert is only updated from manual clicks on
		/// single items. An empty list counts as all checked.
		/// </summary>
		private void SetBuMarkText() {
			// Compares counts, so an empty list counts as fully checked and gets the "Alle
			// abwählen" text.
			if (lvKurse.Items.Count == lvKurse.CheckedItems.Count) {
				if (!autocheck) {
					markiert = true;
				}
				buMark.Text = Sprachtools.Translate("Alle abwählen");
			} else {
				if (!autocheck) {
					markiert = false;
				}
				buMark.Text = Sprachtools.Translate("Alle auswählen");
			}
		}

		/// <summary>
		/// Builds one row per table entry with as many empty cells as the list has columns. Cells
		/// are addressed through each header's Index, so they land in the right column whatever the
		/// column order.
		/// </summary>
		public void ShowNewKurse(Hashtable Liste) {
			try {
				ListViewItem[] newitems = new ListViewItem[Liste.Count];
				int count = 0;
				foreach (DictionaryEntry de in Liste) {
					UpdateWährung uw = (UpdateWährung)de.Value;
					ListViewItem lvi = new ListViewItem(new string[lvKurse.Columns.Count]);
					// "n8" formats with eight decimals in the current culture.
					lvi.SubItems[chKursMandantenwährung.Index].Text = uw.KursMandantenwährung.ToString("n8");
					if (!eurokurs) {
						// The euro column is filled only when it is shown, which is the case for a
						// company currency other than EUR.
						lvi.SubItems[chKursEuro.Index].Text = uw.KursEuro.ToString("n8");
					}
					lvi.SubItems[chWährung.Index].Text = uw.Kurzbezeichnung;
					newitems[count] = lvi;
					// The tag keeps the whole UpdateWährung, which GleicheKurseAb reads back from
					// the checked rows.
					lvi.Tag = uw;
					count++;
				}

				lvKurse.Items.AddRange(newitems);
				lvKurse.SortBy();
			} catch (Exception ex) {
				// Any failure is rethrown as ApplicationException, carrying the original message.
				throw new ApplicationException(Sprachtools.Translate("Es ist ein Auflistungsfehler bei der Generierung der Updateliste aufgetreten!\nWeitere Informationen: {0}", ex.Message));
			}
		}

		/// <summary>
		/// Returns false when the button is disabled, a tab fails validation or the save raises
		/// ApplicationException. Otherwise it returns true, also when only fetched rates were
		/// written.
		/// </summary>
		protected override bool Speichern() {
			if (!tsSpeichern.Enabled) {
				return false;
			}

			// Fetched rates are written before the open currency is saved, and independently of
			// it. The flag is reset so they are not written twice.
			if (KurseNeuAbgefragt) {
				GleicheKurseAb();
				KurseNeuAbgefragt = false;
			}
			if (währung != null && währung.Modified) {
				foreach (TabPage tp in tcFormular.TabPages) {
					if (!ValidateAllControls(tp)) {
						return false;
					}
				}

				try {
					if (string.IsNullOrEmpty(tbBezeichnung.Text)) {
						throw new ZephirIllegalOperationException(Sprachtools.Translate("Eine Währungsbezeichnung muss vergeben werden."));
					}
					// The field values are copied into the record only here, right before Save.
					währung.Bezeichnung = tbBezeichnung.Text;
					währung.Kurzbez = tbWährungKurzBezeich.Text;
					währung.KursmandantenWährung = tbKursMandantenwährung.Value;
					währung.Nachkommastellen = tbNK.Value;
					währung.WKZ = tbWKZ.Text;
					währung.Referenzdatum = dateReferenzdatum.SelectedValue_OBSOLETE.Datum;
					währung.Aktualisierungsdatum = dtAktualisierungsdatum.SelectedValue_OBSOLETE;
					währung.Save();

					UpdateListViewItem();

					tsSpeichern.Enabled = false;
					tsVerwerfen.Enabled = false;

					// Changing the company currency's own record reloads the global setup so that
					// the rest of the application sees the new values.
					if (Mandant.Current.WährungID == währung.ID) {
						ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().Load();
					}
				} catch (ApplicationException ex) {
					VerweisManager.SendeAusnahme(ex);
					return false;
				}
			}
			return true;
		}

		protected override void UpdateButtons() {
			// Saving is also enabled when only fetched rates are pending and no currency is being
			// edited.
			if ((währung != null && währung.Modified) || KurseNeuAbgefragt) {
				tsSpeichern.Enabled = true;
				tsVerwerfen.Enabled = true;
			} else {
				tsSpeichern.Enabled = false;
				tsVerwerfen.Enabled = false;
			}

			// Editing is offered only with a loaded record outside edit mode.
			tsBearbeiten.Enabled = (währung != null && !IsEditiermodus);

			miDatensatzÄnderungen.Enabled = Datensatz != null;
		}

		private void UpdateListViewItem() {
			// Finds the row by the record ID. Without a matching row nothing happens.
			ListViewItem cur = ucSuchPanel.WährungsListView.FindByTag(währung.ID);
			if (cur != null) {
				// Rows added by Neu start with fewer subitems than there are columns. They are
				// padded so the column indexes below exist.
				while (cur.SubItems.Count < ucSuchPanel.WährungsListView.Columns.Count) {
					cur.SubItems.Add("");
				}

				cur.SubItems[ucSuchPanel.chKurzbezeichnung.Index].Text = währung.Kurzbez;
				cur.SubItems[ucSuchPanel.chBezeichnung.Index].Text = währung.Bezeichnung;
				cur.SubItems[ucSuchPanel.chMandantenwährungsKurs.Index].Text = währung.KursmandantenWährung.ToString("N8");
				cur.SubItems[ucSuchPanel.chReferenzDatum.Index].Text = währung.Referenzdatum.ToShortDateString();
				// A null date empties the cell. A DateTime.MinValue date matches neither branch
				// and leaves the cell's earlier text unchanged.
				if (währung.Aktualisierungsdatum == null) {
					cur.SubItems[ucSuchPanel.chAktualisierungsDatum.Index].Text = "";
				} else if (währung.Aktualisierungsdatum != DateTime.MinValue) {
					cur.SubItems[ucSuchPanel.chAktualisierungsDatum.Index].Text = währung.Aktualisierungsdatum.Datum.ToString();
				}
			}
		}

		/// <summary>
		/// What is discarded depends on the selected tab: the open currency on the currency tab,
		/// the fetched list on the rates tab.
		/// </summary>
		protected override void Verwerfen() {
			if (!tsVerwerfen.Enabled) {
				return;
			}

			try {
				if (tcFormular.SelectedTab == tcWährung && währung != null) {
					währung.Discard();
					Editiermodus(false);
					// If the record reports Deleted after discarding, its row is removed, and
					// UpdateListViewItem then finds nothing to update.
					if (währung.Deleted) {
						ucSuchPanel.WährungsListView.DeleteItemByTag(währung.ID, true);
					}
					UpdateListViewItem();
					MaskenLaden(währung);

					tsBearbeiten.Enabled = true;
				} else if (tcFormular.SelectedTab == tabKurse) {
					// On the rates tab, discarding drops the fetched list, so the rates can be
					// fetched again.
					lvKurse.Items.ClearALL();
					tcFormular.SelectedTab = tcWährung;
				}
			} catch (ApplicationException ex) {
				VerweisManager.SendeAusnahme(ex);
			}
		}

		/// <summary>
		/// Reloads the record from the database by ID and replaces the shared währung without
		/// saving it. WährungsListView_SelectedIndexChanged calls Speicherabfrage before this.
		/// </summary>
		private void WährungAusgewählt(int währungID) {
			währung = Währung.GetByID(währungID);

			MaskenLaden(währung);
		}

		/// <summary>
		/// markiert says whether everything is currently checked. The button toggles between
		/// checking all and unchecking all.
		/// </summary>
		private void buMark_Click(object sender, EventArgs e) {
			// An empty list leaves markiert unchanged. After a fresh load markiert is false, so
			// every row gets checked, markiert becomes true and the button reads "Alle abwählen".
			if (lvKurse.Items.Count == 0) {
				return;
			}

			// Each Checked change raises ItemChecked, which calls SetBuMarkText. autocheck keeps
			// those calls from overwriting markiert halfway through the loop. markiert is flipped
			// once afterwards.
			autocheck = true;
			foreach (ListViewItem lvi in lvKurse.Items) {
				lvi.Checked = !markiert;
			}
			autocheck = false;
			markiert = !markiert;
			SetBuMarkText();
		}

		/// <summary>
		/// Fires for every check change, both from the user and from buMark_Click, and only
		/// refreshes the button text and markiert.
		/// </summary>
		private void lvKurse_ItemChecked(object sender, ItemCheckedEventArgs e) {
			SetBuMarkText();
		}

		protected override void OnActivated(EventArgs e) {
			base.OnActivated(e);
			// This runs only once after the opening constructor. It relies on the row that
			// constructor selected still being selected.
			if (zumBearbeiten) {
				WährungAusgewählt((int)ucSuchPanel.WährungsListView.SelectedItems[0].Tag);
				zumBearbeiten = false;
				ucSuchPanel.WährungsListView.SelectedItems[0].EnsureVisible();
				tbBezeichnung.Focus();
				this.ActiveControl = tbBezeichnung;
				Bearbeiten();
				return;
			}
		}

		private void tbEuroKurs_TextChanged(object sender, EventArgs e) {
			// Setting one rate box fires TextChanged on the other box. The flag, set just before
			// the assignment, makes that echo return once, so the two boxes do not keep
			// recalculating each other.
			if (ersterDurchlauf) {
				ersterDurchlauf = false;
				return;
			}
			// Zero is skipped to avoid dividing by zero. The other rate is the reciprocal: 0,5
			// gives 2, and 4 gives 0,25.
			if (IsEditiermodus && tbKursMandantenwährung.Value != 0) {
				if (!ersterDurchlauf) ersterDurchlauf = true;
				// For example, 0,8 in this box sets the other box to 1,25.
				tbFremdwährungskurs.Value = 1 / tbKursMandantenwährung.Value;
			}

		}

		/// <summary>
		/// Mirrors tbEuroKurs_TextChanged in the opposite direction. Entering 2 here sets the
		/// company currency rate to 0,5.
		/// </summary>
		private void tbFremdwährungskurs_TextChanged(object sender, EventArgs e) {
			if (ersterDurchlauf) {
				ersterDurchlauf = false;
				return;
			}
			if (IsEditiermodus && tbFremdwährungskurs.Value != 0) {
				if (!ersterDurchlauf) ersterDurchlauf = true;
				tbKursMandantenwährung.Value = 1 / tbFremdwährungskurs.Value;
			}
		}

		/// <summary>
		/// Stores the selected tab in SelektierteVirtueleTab and gives focus back to the search
		/// panel's active list.
		/// </summary>
		private void tcFormular_SelectedIndexChanged(object sender, EventArgs e) {
			if (tcFormular.SelectedTab == tcWährung || tcFormular.SelectedTab == tabKurse) {
				SelektierteVirtueleTab = tcFormular.SelectedTab.ToString();
				ucSuchPanel.AktivesListView.Focus();
			}
		}

		private void tsKurse_Click(object sender, EventArgs e) {
			LadeKurse();
			// The flag is set whether or not the fetch succeeded. UpdateButtons then enables
			// Speichern and Verwerfen.
			KurseNeuAbgefragt = true;
			UpdateButtons();
		}

		private void WährungsListView_ItemActivate(object sender, EventArgs e) {
			// Activating a row only starts editing when Bearbeiten's button check allows it.
			Bearbeiten();
		}

		public void WährungsListView_SelectedIndexChanged(object sender, EventArgs e) {
			// The handler runs unless a row is being inserted, or the list has rows but nothing is
			// focused or selected. The latter happens in the middle of a selection change.
			if ((!insertingWährung) && !((ucSuchPanel.WährungsListView.FocusedItem == null && ucSuchPanel.WährungsListView.SelectedItems.Count == 0 && ucSuchPanel.WährungsListView.Items.Count != 0))) {
				// The index is captured before Speicherabfrage runs, so the fallback below can
				// still use it.
				int selectedIndex = -1;
				if (ucSuchPanel.WährungsListView.SelectedIndices.Count > 0) {
					selectedIndex = ucSuchPanel.WährungsListView.SelectedIndices[0];
				}

				// With a row selected, the record is loaded and deletion enabled. Without one, the
				// fields are cleared and no record is current.
				if (ucSuchPanel.WährungsListView.SelectedItems.Count != 0) {
					Speicherabfrage();

					tsLöschen.Enabled = true;
					if (!allowFlag) {
						Editiermodus(false);
					}

					// If the selected index has gone stale by the time it is read, the index
					// captured at the start of the handler is used instead.
					try {
						WährungAusgewählt((int)ucSuchPanel.WährungsListView.Items[ucSuchPanel.WährungsListView.SelectedIndices[0]].Tag);
					} catch (ArgumentOutOfRangeException) {
						WährungAusgewählt((int)ucSuchPanel.WährungsListView.Items[selectedIndex].Tag);
					} catch (Exception ex) {
						VerweisManager.SendeAusnahme(ex);
					}

				} else if (!allowFlag) {
					Editiermodus(false);
					LeereMaskeLaden(tcWährung);
					währung = null;
				}

				UpdateButtons();
			}
		}

		/// <summary>
		/// Disposes the designer container that owns imageList1 and imageList2, then the base form.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WährungsFormular));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.tcFormular = new WindowsControlLibrary.BaseControls.FenvitoTabControl();
			this.tcWährung = new System.Windows.Forms.TabPage();
			this.focusableGroupBox1 = new WindowsControlLibrary.BaseControls.FocusableGroupBox();
			this.lFremdwährungskurs = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tbFremdwährungskurs = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
			this.dtAktualisierungsdatum = new WindowsControlLibrary.BaseControls.ZephirDateTimePicker();
			this.laStart = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.dateReferenzdatum = new WindowsControlLibrary.BaseControls.ZephirDatePicker_OBSOLETE();
			this.tbWKZ = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label8 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.lKursMandantenwährung = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tbWährungKurzBezeich = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.tbBezeichnung = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tbKursMandantenwährung = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
			this.label5 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tbNK = new WindowsControlLibrary.SpecialControls.IntegerTextBox();
			this.label9 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tabKurse = new System.Windows.Forms.TabPage();
			this.gbKurse = new System.Windows.Forms.GroupBox();
			this.lvKurse = new WindowsControlLibrary.BaseControls.ListViewControl.BaseListView();
			this.chWährung = new System.Windows.Forms.ColumnHeader();
			this.chKursMandantenwährung = new System.Windows.Forms.ColumnHeader();
			this.chKursEuro = new System.Windows.Forms.ColumnHeader();
			this.gbUpdate = new System.Windows.Forms.GroupBox();
			this.tbReferenzdatum = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label3 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.buMark = new System.Windows.Forms.Button();
			this.ucSuchPanel = new WindowsControlLibrary.Währungen.WährungsSuchPanel();
			this.imageList2 = new System.Windows.Forms.ImageList(this.components);
			this.panelDetails.SuspendLayout();
			this.splitterDetails.SuspendLayout();
			this.buttonpanel.SuspendLayout();
			this.tcFormular.SuspendLayout();
			this.tcWährung.SuspendLayout();
			this.focusableGroupBox1.SuspendLayout();
			this.tabKurse.SuspendLayout();
			this.gbKurse.SuspendLayout();
			this.gbUpdate.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelDetails
			// 
			this.panelDetails.Controls.Add(this.tcFormular);
			this.panelDetails.Location = new System.Drawing.Point(438, 45);
			this.panelDetails.Size = new System.Drawing.Size(570, 684);
			// 
			// splitterDetails
			// 
			this.splitterDetails.Location = new System.Drawing.Point(418, 45);
			this.splitterDetails.MinExtra = 418;
			this.splitterDetails.MinSize = 427;
			this.splitterDetails.Size = new System.Drawing.Size(20, 684);
			// 
			// buAbbrechen
			// 
			this.buAbbrechen.Location = new System.Drawing.Point(292, 6);
			this.buAbbrechen.Size = new System.Drawing.Size(96, 25);
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.Images.SetKeyName(0, "");
			this.imageList.Images.SetKeyName(1, "");
			this.imageList.Images.SetKeyName(2, "");
			this.imageList.Images.SetKeyName(3, "");
			this.imageList.Images.SetKeyName(4, "");
			this.imageList.Images.SetKeyName(5, "");
			this.imageList.Images.SetKeyName(6, "");
			this.imageList.Images.SetKeyName(7, "");
			this.imageList.Images.SetKeyName(8, "");
			this.imageList.Images.SetKeyName(9, "");
			this.imageList.Images.SetKeyName(10, "");
			this.imageList.Images.SetKeyName(11, "");
			this.imageList.Images.SetKeyName(12, "");
			this.imageList.Images.SetKeyName(13, "");
			this.imageList.Images.SetKeyName(14, "");
			this.imageList.Images.SetKeyName(15, "");
			this.imageList.Images.SetKeyName(16, "");
			this.imageList.Images.SetKeyName(17, "");
			this.imageList.Images.SetKeyName(18, "");
			this.imageList.Images.SetKeyName(19, "");
			this.imageList.Images.SetKeyName(20, "");
			// 
			// buOK
			// 
			this.buOK.Location = new System.Drawing.Point(187, 6);
			this.buOK.Size = new System.Drawing.Size(96, 25);
			// 
			// buttonpanel
			// 
			this.buttonpanel.Location = new System.Drawing.Point(0, 692);
			this.buttonpanel.Size = new System.Drawing.Size(418, 37);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			this.imageList1.Images.SetKeyName(2, "");
			this.imageList1.Images.SetKeyName(3, "");
			this.imageList1.Images.SetKeyName(4, "");
			// 
			// tcFormular
			// 
			this.tcFormular.ControlGuid = new System.Guid("88bbfdbe-33e6-44fc-9223-e25ef422a4f3");
			this.tcFormular.Controls.Add(this.tcWährung);
			this.tcFormular.Controls.Add(this.tabKurse);
			this.tcFormular.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tcFormular.Location = new System.Drawing.Point(0, 0);
			this.tcFormular.Name = "tcFormular";
			this.tcFormular.SelectedIndex = 0;
			this.tcFormular.Size = new System.Drawing.Size(570, 684);
			this.tcFormular.TabIndex = 1;
			this.tcFormular.SelectedIndexChanged += new System.EventHandler(this.tcFormular_SelectedIndexChanged);
			// 
			// tcWährung
			// 
			this.tcWährung.Controls.Add(this.focusableGroupBox1);
			this.tcWährung.Location = new System.Drawing.Point(4, 24);
			this.tcWährung.Name = "tcWährung";
			this.tcWährung.Size = new System.Drawing.Size(562, 656);
			this.tcWährung.TabIndex = 0;
			this.tcWährung.Text = "Währung";
			// 
			// focusableGroupBox1
			// 
			this.focusableGroupBox1.Controls.Add(this.lFremdwährungskurs);
			this.focusableGroupBox1.Controls.Add(this.tbFremdwährungskurs);
			this.focusableGroupBox1.Controls.Add(this.dtAktualisierungsdatum);
			this.focusableGroupBox1.Controls.Add(this.laStart);
			this.focusableGroupBox1.Controls.Add(this.dateReferenzdatum);
			this.focusableGroupBox1.Controls.Add(this.tbWKZ);
			this.focusableGroupBox1.Controls.Add(this.label8);
			this.focusableGroupBox1.Controls.Add(this.label1);
			this.focusableGroupBox1.Controls.Add(this.lKursMandantenwährung);
			this.focusableGroupBox1.Controls.Add(this.tbWährungKurzBezeich);
			this.focusableGroupBox1.Controls.Add(this.tbBezeichnung);
			this.focusableGroupBox1.Controls.Add(this.label2);
			this.focusableGroupBox1.Controls.Add(this.tbKursMandantenwährung);
			this.focusableGroupBox1.Controls.Add(this.label5);
			this.focusableGroupBox1.Controls.Add(this.tbNK);
			this.focusableGroupBox1.Controls.Add(this.label9);
			this.focusableGroupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.focusableGroupBox1.ForeColor = System.Drawing.Color.Black;
			this.focusableGroupBox1.Location = new System.Drawing.Point(0, 0);
			this.focusableGroupBox1.Name = "focusableGroupBox1";
			this.focusableGroupBox1.Size = new System.Drawing.Size(562, 656);
			this.focusableGroupBox1.TabIndex = 1;
			this.focusableGroupBox1.TabStop = false;
			// 
			// lFremdwährungskurs
			// 
			this.lFremdwährungskurs.Location = new System.Drawing.Point(225, 149);
			this.lFremdwährungskurs.Name = "lFremdwährungskurs";
			this.lFremdwährungskurs.Size = new System.Drawing.Size(74, 26);
			this.lFremdwährungskurs.TabIndex = 35;
			this.lFremdwährungskurs.Text = "? Kurs";
			this.lFremdwährungskurs.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// tbFremdwährungskurs
			// 
			this.tbFremdwährungskurs.BackColor = System.Drawing.Color.Beige;
			this.tbFremdwährungskurs.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbFremdwährungskurs.Format = "n8";
			this.tbFremdwährungskurs.Location = new System.Drawing.Point(302, 152);
			this.tbFremdwährungskurs.MaxValue = new decimal(new int[] {
            1316134911,
            2328,
            0,
            0});
			this.tbFremdwährungskurs.MinValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.tbFremdwährungskurs.Name = "tbFremdwährungskurs";
			this.tbFremdwährungskurs.Protected = true;
			this.tbFremdwährungskurs.ReadOnly = true;
			this.tbFremdwährungskurs.Size = new System.Drawing.Size(96, 21);
			this.tbFremdwährungskurs.TabIndex = 36;
			this.tbFremdwährungskurs.TabStop = false;
			this.tbFremdwährungskurs.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.tbFremdwährungskurs.TextChanged += new System.EventHandler(this.tbFremdwährungskurs_TextChanged);
			// 
			// dtAktualisierungsdatum
			// 
			this.dtAktualisierungsdatum.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.dtAktualisierungsdatum.Location = new System.Drawing.Point(120, 216);
			this.dtAktualisierungsdatum.MaxDate = new System.DateTime(9999, 1, 1, 0, 0, 0, 0);
			this.dtAktualisierungsdatum.MinDate = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
			this.dtAktualisierungsdatum.Name = "dtAktualisierungsdatum";
			this.dtAktualisierungsdatum.Protected = true;
			this.dtAktualisierungsdatum.Size = new System.Drawing.Size(121, 21);
			this.dtAktualisierungsdatum.TabIndex = 34;
			this.dtAktualisierungsdatum.TabStop = false;
			// 
			// laStart
			// 
			this.laStart.Location = new System.Drawing.Point(8, 216);
			this.laStart.Name = "laStart";
			this.laStart.Size = new System.Drawing.Size(104, 21);
			this.laStart.TabIndex = 33;
			this.laStart.Text = "Akt.datum";
			this.laStart.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// dateReferenzdatum
			// 
			this.dateReferenzdatum.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.dateReferenzdatum.Location = new System.Drawing.Point(120, 184);
			this.dateReferenzdatum.MaxDate = new System.DateTime(9999, 1, 1, 0, 0, 0, 0);
			this.dateReferenzdatum.MinDate = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
			this.dateReferenzdatum.Name = "dateReferenzdatum";
			this.dateReferenzdatum.Protected = true;
			this.dateReferenzdatum.Size = new System.Drawing.Size(88, 21);
			this.dateReferenzdatum.TabIndex = 23;
			this.dateReferenzdatum.TabStop = false;
			// 
			// tbWKZ
			// 
			this.tbWKZ.BackColor = System.Drawing.Color.Beige;
			this.tbWKZ.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbWKZ.Location = new System.Drawing.Point(120, 88);
			this.tbWKZ.MaxLength = 5;
			this.tbWKZ.Name = "tbWKZ";
			this.tbWKZ.Protected = true;
			this.tbWKZ.ReadOnly = true;
			this.tbWKZ.Size = new System.Drawing.Size(32, 21);
			this.tbWKZ.TabIndex = 6;
			this.tbWKZ.TabStop = false;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(8, 89);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(104, 21);
			this.label8.TabIndex = 21;
			this.label8.Text = "?";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(106, 21);
			this.label1.TabIndex = 0;
			this.label1.Text = "Bezeichnung";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lKursMandantenwährung
			// 
			this.lKursMandantenwährung.Location = new System.Drawing.Point(8, 150);
			this.lKursMandantenwährung.Name = "lKursMandantenwährung";
			this.lKursMandantenwährung.Size = new System.Drawing.Size(104, 26);
			this.lKursMandantenwährung.TabIndex = 2;
			this.lKursMandantenwährung.Text = "Kurs zum";
			this.lKursMandantenwährung.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbWährungKurzBezeich
			// 
			this.tbWährungKurzBezeich.BackColor = System.Drawing.Color.Beige;
			this.tbWährungKurzBezeich.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbWährungKurzBezeich.Location = new System.Drawing.Point(120, 56);
			this.tbWährungKurzBezeich.MaxLength = 32767;
			this.tbWährungKurzBezeich.Name = "tbWährungKurzBezeich";
			this.tbWährungKurzBezeich.Protected = true;
			this.tbWährungKurzBezeich.ReadOnly = true;
			this.tbWährungKurzBezeich.Size = new System.Drawing.Size(104, 21);
			this.tbWährungKurzBezeich.TabIndex = 1;
			this.tbWährungKurzBezeich.TabStop = false;
			// 
			// tbBezeichnung
			// 
			this.tbBezeichnung.BackColor = System.Drawing.Color.Beige;
			this.tbBezeichnung.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbBezeichnung.Location = new System.Drawing.Point(120, 24);
			this.tbBezeichnung.MaxLength = 32767;
			this.tbBezeichnung.Name = "tbBezeichnung";
			this.tbBezeichnung.Protected = true;
			this.tbBezeichnung.ReadOnly = true;
			this.tbBezeichnung.Size = new System.Drawing.Size(278, 21);
			this.tbBezeichnung.TabIndex = 0;
			this.tbBezeichnung.TabStop = false;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 57);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(106, 21);
			this.label2.TabIndex = 18;
			this.label2.Text = "ISO-Code";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbKursMandantenwährung
			// 
			this.tbKursMandantenwährung.BackColor = System.Drawing.Color.Beige;
			this.tbKursMandantenwährung.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbKursMandantenwährung.Format = null;
			this.tbKursMandantenwährung.Location = new System.Drawing.Point(120, 152);
			this.tbKursMandantenwährung.MaxValue = new decimal(new int[] {
            1316134911,
            2328,
            0,
            0});
			this.tbKursMandantenwährung.MinValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.tbKursMandantenwährung.Name = "tbKursMandantenwährung";
			this.tbKursMandantenwährung.Protected = true;
			this.tbKursMandantenwährung.ReadOnly = true;
			this.tbKursMandantenwährung.Size = new System.Drawing.Size(96, 21);
			this.tbKursMandantenwährung.TabIndex = 3;
			this.tbKursMandantenwährung.TabStop = false;
			this.tbKursMandantenwährung.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.tbKursMandantenwährung.TextChanged += new System.EventHandler(this.tbEuroKurs_TextChanged);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 121);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(106, 21);
			this.label5.TabIndex = 4;
			this.label5.Text = "Nachkommast.";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbNK
			// 
			this.tbNK.BackColor = System.Drawing.Color.Beige;
			this.tbNK.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbNK.Location = new System.Drawing.Point(120, 120);
			this.tbNK.MaxLength = 1;
			this.tbNK.MaxValue = 4;
			this.tbNK.MinValue = 0;
			this.tbNK.Name = "tbNK";
			this.tbNK.Protected = true;
			this.tbNK.ReadOnly = true;
			this.tbNK.Size = new System.Drawing.Size(32, 21);
			this.tbNK.TabIndex = 4;
			this.tbNK.TabStop = false;
			this.tbNK.Value = 2;
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(8, 184);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(106, 21);
			this.label9.TabIndex = 2;
			this.label9.Text = "Referenzdatum";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tabKurse
			// 
			this.tabKurse.Controls.Add(this.gbKurse);
			this.tabKurse.Controls.Add(this.gbUpdate);
			this.tabKurse.Location = new System.Drawing.Point(4, 24);
			this.tabKurse.Name = "tabKurse";
			this.tabKurse.Size = new System.Drawing.Size(419, 310);
			this.tabKurse.TabIndex = 1;
			this.tabKurse.Text = "Kursupdate";
			// 
			// gbKurse
			// 
			this.gbKurse.Controls.Add(this.lvKurse);
			this.gbKurse.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbKurse.Location = new System.Drawing.Point(0, 56);
			this.gbKurse.Name = "gbKurse";
			this.gbKurse.Size = new System.Drawing.Size(419, 254);
			this.gbKurse.TabIndex = 6;
			this.gbKurse.TabStop = false;
			this.gbKurse.Text = "Kurse";
			// 
			// lvKurse
			// 
			this.lvKurse.AllowColumnReorder = true;
			this.lvKurse.BackColor = System.Drawing.SystemColors.Window;
			this.lvKurse.CheckBoxes = true;
			this.lvKurse.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chWährung,
            this.chKursMandantenwährung,
            this.chKursEuro});
			this.lvKurse.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvKurse.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lvKurse.FullRowSelect = true;
			this.lvKurse.GridLines = true;
			this.lvKurse.HideSelection = false;
			this.lvKurse.Location = new System.Drawing.Point(3, 17);
			this.lvKurse.MultiSelect = true;
			this.lvKurse.Name = "lvKurse";
			this.lvKurse.Protected = false;
			this.lvKurse.RecoverBackgroundColor = System.Drawing.Color.Empty;
			this.lvKurse.RecoverConditions = new bool[5];
			this.lvKurse.RecoverIndexes = new int[] {
        -1,
        -1};
			this.lvKurse.RecoverText = "";
			this.lvKurse.Size = new System.Drawing.Size(413, 234);
			this.lvKurse.SpalteAnpassen = true;
			this.lvKurse.SpaltenGeschützt = new int[3];
			this.lvKurse.TabIndex = 1;
			this.lvKurse.UseCompatibleStateImageBehavior = false;
			this.lvKurse.View = System.Windows.Forms.View.Details;
			this.lvKurse.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lvKurse_ItemChecked);
			// 
			// chWährung
			// 
			this.chWährung.Text = "Währung";
			this.chWährung.Width = 80;
			// 
			// chKursMandantenwährung
			// 
			this.chKursMandantenwährung.Text = "Kurs zum";
			this.chKursMandantenwährung.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.chKursMandantenwährung.Width = 226;
			// 
			// chKursEuro
			// 
			this.chKursEuro.Text = "Kurs zum Euro";
			this.chKursEuro.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.chKursEuro.Width = 226;
			// 
			// gbUpdate
			// 
			this.gbUpdate.Controls.Add(this.tbReferenzdatum);
			this.gbUpdate.Controls.Add(this.label3);
			this.gbUpdate.Controls.Add(this.buMark);
			this.gbUpdate.Dock = System.Windows.Forms.DockStyle.Top;
			this.gbUpdate.Location = new System.Drawing.Point(0, 0);
			this.gbUpdate.Name = "gbUpdate";
			this.gbUpdate.Size = new System.Drawing.Size(419, 56);
			this.gbUpdate.TabIndex = 5;
			this.gbUpdate.TabStop = false;
			// 
			// tbReferenzdatum
			// 
			this.tbReferenzdatum.BackColor = System.Drawing.Color.Beige;
			this.tbReferenzdatum.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbReferenzdatum.Location = new System.Drawing.Point(64, 24);
			this.tbReferenzdatum.MaxLength = 32767;
			this.tbReferenzdatum.Name = "tbReferenzdatum";
			this.tbReferenzdatum.Protected = true;
			this.tbReferenzdatum.ProtectedSperre = true;
			this.tbReferenzdatum.ReadOnly = true;
			this.tbReferenzdatum.Size = new System.Drawing.Size(226, 21);
			this.tbReferenzdatum.TabIndex = 4;
			this.tbReferenzdatum.TabStop = false;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 24);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(48, 21);
			this.label3.TabIndex = 1;
			this.label3.Text = "Stand:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// buMark
			// 
			this.buMark.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buMark.Location = new System.Drawing.Point(299, 23);
			this.buMark.Name = "buMark";
			this.buMark.Size = new System.Drawing.Size(112, 23);
			this.buMark.TabIndex = 3;
			this.buMark.Text = "Alle auswählen";
			this.buMark.Click += new System.EventHandler(this.buMark_Click);
			// 
			// ucSuchPanel
			// 
			this.ucSuchPanel.AutomatischeSuche = true;
			this.ucSuchPanel.DisplayMax = 5000;
			this.ucSuchPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ucSuchPanel.Location = new System.Drawing.Point(0, 45);
			this.ucSuchPanel.Name = "ucSuchPanel";
			this.ucSuchPanel.ProtectedSperre = true;
			this.ucSuchPanel.Size = new System.Drawing.Size(418, 647);
			this.ucSuchPanel.SucheBeimStart = true;
			this.ucSuchPanel.TabIndex = 0;
			// 
			// imageList2
			// 
			this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
			this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList2.Images.SetKeyName(0, "currency1.gif");
			this.imageList2.Images.SetKeyName(1, "currency2.gif");
			// 
			// WährungsFormular
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.ClientSize = new System.Drawing.Size(1008, 729);
			this.Controls.Add(this.ucSuchPanel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "WährungsFormular";
			this.Text = "Währungen";
			this.Controls.SetChildIndex(this.panelDetails, 0);
			this.Controls.SetChildIndex(this.splitterDetails, 0);
			this.Controls.SetChildIndex(this.buttonpanel, 0);
			this.Controls.SetChildIndex(this.ucSuchPanel, 0);
			this.panelDetails.ResumeLayout(false);
			this.splitterDetails.ResumeLayout(false);
			this.buttonpanel.ResumeLayout(false);
			this.tcFormular.ResumeLayout(false);
			this.tcWährung.ResumeLayout(false);
			this.focusableGroupBox1.ResumeLayout(false);
			this.focusableGroupBox1.PerformLayout();
			this.tabKurse.ResumeLayout(false);
			this.gbKurse.ResumeLayout(false);
			this.gbUpdate.ResumeLayout(false);
			this.gbUpdate.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
