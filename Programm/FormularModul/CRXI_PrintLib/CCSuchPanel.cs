/*
 * Search panel that loads matching rows of steuerbefehle into lvCC. A 400 ms timer delays
 * typing-triggered searches: each text change restarts the timer, and the first tick stops it and
 * runs SucheBeginnen once. A burst of keystrokes therefore yields a single query.
 */
using System;
using System.Windows.Forms;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Globalization;

namespace FormularModul.CRXI_PrintLib
{
	/// <summary>
	/// Suchpanel der Steuercode-Einrichtung (SteuercodesSetup): listet die eigenen Steuercode-Sätze der Tabelle steuerbefehle
	/// mit Name und Basis-Steuercode, deren Name den Suchtext enthält ("*" oder leer: alle); das Tag einer Zeile ist die CCID.
	/// Mit AutomatischeSuche sucht eine Textänderung nach einer kurzen Pause; StopTimer verwirft eine solche ausstehende Suche.
	/// </summary>
	public class CCSuchPanel : SuchPanel
	{
		public ZephirTextBox tbSuche;
		public BaseListView lvCC;
		private ColumnHeader chName;
		private ColumnHeader chBasis;
		private Label laSuche;
		private readonly Timer timer = new Timer { Interval = 400 };

		public CCSuchPanel()
		{
			InitializeComponent();
			timer.Tick += (s, e) =>
			{
				StopTimer();
				SucheBeginnen();
			};
		}

		public override BaseListView AktivesListView => lvCC;

		/// <summary>Verwirft die durch eine Textänderung ausstehende Suche.</summary>
		public void StopTimer() => timer.Stop();

		public override void SucheBeginnen()
		{
			// Nothing is queried while the panel is loading or no user is signed in, and the list
			// keeps its previous rows.
			if (isLoading || WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
				return;
			string such = tbSuche.Text.Trim();
			string sql = "SELECT CCID, aName, aBaseCC FROM steuerbefehle";
			Parameter[] parameter = new Parameter[0];
			if (such != "" && such != "*")
			{
				sql += " WHERE aName LIKE @Suche";
				// Asterisks are removed, the rest is escaped and then wrapped in % for a contains
				// match. For example, ab*c becomes %abc% when escaping leaves it unchanged.
				parameter = new[] { new Parameter("@Suche", "%" + DbTools.EscapeFullText(such.Replace("*", "")) + "%") };
			}
			// The try/finally around BeginUpdate/EndUpdate stops repainting per row and still
			// releases the list if the query throws.
			lvCC.BeginUpdate();
			try
			{
				lvCC.Items.Clear();
				using (DataReaderEx dr = DbConnection.Current.getResultReaderEx(sql + " ORDER BY aName", parameter))
					while (dr.Read())
					{
						var item = new ListViewItem(dr.GetString("aName")) { Tag = dr.GetInt32("CCID") };
						// A null base code is shown as an empty cell.
						item.SubItems.Add(dr.GetString("aBaseCC") ?? "");
						lvCC.Items.Add(item);
					}
			}
			finally
			{
				lvCC.EndUpdate();
			}
		}

		public override void SuchfeldFokussieren()
		{
			tbSuche.Focus();
			tbSuche.SelectAll();
		}

		private void tbSuche_TextChanged(object sender, EventArgs e)
		{
			if (!AutomatischeSuche || isLoading)
				return;
			timer.Stop();
			timer.Start();
		}

		/// <summary>
		/// The timer is not part of Controls, so it is disposed here explicitly.
		/// </summary>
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
			chName = new ColumnHeader { Text = Sprachtools.Translate("Name"), Width = 160 };
			chBasis = new ColumnHeader { Text = Sprachtools.Translate("Basis"), Width = 110 };
			lvCC = new BaseListView
			{
				Name = "lvCC",
				Location = new System.Drawing.Point(3, 32),
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
				View = View.Details,
				FullRowSelect = true,
				HideSelection = false,
				MultiSelect = false,
			};
			lvCC.Columns.AddRange(new[] { chName, chBasis });
			tbSuche.TextChanged += tbSuche_TextChanged;
			SuspendLayout();
			Size = new System.Drawing.Size(313, 400);
			tbSuche.Width = Width - 63;
			lvCC.Size = new System.Drawing.Size(Width - 6, Height - 35);
			Controls.Add(laSuche);
			Controls.Add(tbSuche);
			Controls.Add(lvCC);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
