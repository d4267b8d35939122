/*
 * Search panel that lists the quick-print settings with form, parameter name, printer and user,
 * filtered by the search text. Init stores the user and runs the first search. Each keystroke
 * restarts a 400 ms timer, and the tick stops the timer before searching, so a burst of typing
 * triggers only one query. Each search reloads every quick-print row from the database and filters
 * the rows in memory.
 */
using System;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace FormularModul
{
	/// <summary>
	/// Suchpanel der Schnelldruck-Einrichtung: listet die Schnelldruck-Einstellungen (druckerparam mit bQuick) mit Formular,
	/// Formulartyp (Parameter), Drucker und Benutzer (leer: alle Benutzer), deren Formular oder Drucker den Suchtext enthält
	/// ("*" oder leer: alle); das Tag einer Zeile ist die DruckerParamID. Mit AutomatischeSuche sucht eine Textänderung nach
	/// einer kurzen Pause.
	/// </summary>
	public class SchnelldruckSuchPanel : SuchPanel
	{
		public ZephirTextBox tbSuche;
		public BaseListView lvSchnelldruck;
		private Label laSuche;
		private readonly Timer timer = new Timer { Interval = 400 };

		public SchnelldruckSuchPanel()
		{
			InitializeComponent();
			timer.Tick += (s, e) =>
			{
				timer.Stop();
				SucheBeginnen();
			};
		}

		public override BaseListView AktivesListView => lvSchnelldruck;

		/// <summary>Übernimmt den Benutzer und sucht.</summary>
		public void Init(User User)
		{
			this.User = User;
			SucheBeginnen();
		}

		public override void SucheBeginnen()
		{
			// Skips the search while loading or when no user is logged in, because the form name
			// is decoded in that user's language.
			if (isLoading || WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
				return;
			// Asterisks are removed, so a lone "*" becomes empty and matches every row.
			string such = tbSuche.Text.Trim().Replace("*", "");
			lvSchnelldruck.BeginUpdate();
			try
			{
				lvSchnelldruck.Items.Clear();
				using (DataReaderEx dr = DbConnection.Current.getResultReaderEx(
					"SELECT d.DruckerParamID, f.aName, d.aParamName, d.aDruckerName, u.aUserName FROM druckerparam d " +
					"LEFT JOIN formulare f ON d.FormularID = f.FormularID LEFT JOIN user u ON d.UserID = u.UserID WHERE d.bQuick = 1 ORDER BY d.DruckerParamID"))
					while (dr.Read())
					{
						// aName holds JSON with one entry per language and is read in the current
						// user's language. A NULL value, meaning no form was joined, becomes an
						// empty string.
						string formular = dr.IsDBNull(dr.GetOrdinal("aName")) ? "" : new ZJson(WindowsControlLibrary.Benutzerverwaltung.User.Current.IsoCode, dr.GetString("aName")).GetString();
						string drucker = dr.GetNullsafeString("aDruckerName");
						// A row is kept when the search is empty or when the form name or printer
						// name contains it, ignoring case. The user name is not searched. Example:
						// "hp" keeps a row whose printer is "HP LaserJet".
						if (such != "" && formular.IndexOf(such, StringComparison.CurrentCultureIgnoreCase) < 0 && drucker.IndexOf(such, StringComparison.CurrentCultureIgnoreCase) < 0)
							continue;
						// The DruckerParamID in Tag lets callers find the chosen setting from the
						// selected item.
						var item = new ListViewItem(formular) { Tag = dr.GetInt32("DruckerParamID") };
						item.SubItems.Add(dr.GetNullsafeString("aParamName"));
						item.SubItems.Add(drucker);
						item.SubItems.Add(dr.GetNullsafeString("aUserName"));
						lvSchnelldruck.Items.Add(item);
					}
			}
			finally
			{
				// EndUpdate runs in finally, so the list repaints even if the query throws.
				lvSchnelldruck.EndUpdate();
			}
		}

		public override void SuchfeldFokussieren()
		{
			tbSuche.Focus();
			tbSuche.SelectAll();
		}

		private void tbSuche_TextChanged(object sender, EventArgs e)
		{
			// Text changes while loading, or with automatic search switched off, do not start the
			// timer.
			if (!AutomatischeSuche || isLoading)
				return;
			timer.Stop();
			timer.Start();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				timer.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			laSuche = new Label { Text = Sprachtools.Translate("Suche"), AutoSize = true, Location = new System.Drawing.Point(3, 8) };
			tbSuche = new ZephirTextBox { Name = "tbSuche", Location = new System.Drawing.Point(60, 5), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			lvSchnelldruck = new BaseListView
			{
				Name = "lvSchnelldruck",
				Location = new System.Drawing.Point(3, 32),
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
				View = View.Details,
				FullRowSelect = true,
				HideSelection = false,
				MultiSelect = false,
			};
			lvSchnelldruck.Columns.AddRange(new[]
			{
				new ColumnHeader { Text = Sprachtools.Translate("Formular"), Width = 120 },
				new ColumnHeader { Text = Sprachtools.Translate("Formulartyp"), Width = 70 },
				new ColumnHeader { Text = Sprachtools.Translate("Drucker"), Width = 90 },
				new ColumnHeader { Text = Sprachtools.Translate("Benutzer"), Width = 60 },
			});
			tbSuche.TextChanged += tbSuche_TextChanged;
			SuspendLayout();
			Size = new System.Drawing.Size(355, 400);
			tbSuche.Width = Width - 63;
			lvSchnelldruck.Size = new System.Drawing.Size(Width - 6, Height - 35);
			Controls.Add(laSuche);
			Controls.Add(tbSuche);
			Controls.Add(lvSchnelldruck);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
