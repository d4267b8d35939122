/*
 * Lists the rows of table sprache, ordered by name, in a list box and selects the first one. OK,
 * Enter or a double click close the dialog, and OnFormClosing copies the chosen entry into
 * SprachID and Sprache only when the dialog closes with OK. After Cancel, SprachID stays 0 and
 * Sprache stays null.
 */
using System.Drawing;
using System.Windows.Forms;
using DatabaseLibrary;

namespace WindowsControlLibrary.Globalization
{
	/// <summary>
	/// Wahl einer Sprache (Tabelle sprache) für eine neue Sprachvariante. Die Sprache des Mandanten wird nur
	/// angeboten, wenn MitMandantensprache gesetzt ist.
	/// </summary>
	public class Sprachauswahl : Form
	{
		private readonly ListBox lbSprachen = new ListBox();

		/// <summary>Die gewählte Sprache (glSprachID), 0 ohne Wahl.</summary>
		public int SprachID { get; private set; }

		/// <summary>Die Bezeichnung der gewählten Sprache.</summary>
		public string Sprache { get; private set; }

		/// <summary>
		/// The list box shows ToString, so each entry is displayed by its Name while carrying its
		/// ID.
		/// </summary>
		private class Eintrag
		{
			public int ID;
			public string Name;
			public override string ToString() => Name;
		}

		public Sprachauswahl(DbConnection DbConn, bool MitMandantensprache)
		{
			Text = Sprachtools.Translate("Sprachauswahl");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(260, 240);
			var buOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(90, 205, 80, 25) };
			var buAbbrechen = new Button { Text = Sprachtools.Translate("Abbrechen"), DialogResult = DialogResult.Cancel, Bounds = new Rectangle(175, 205, 80, 25) };
			lbSprachen.Bounds = new Rectangle(5, 5, 250, 195);
			// A double click with nothing selected does nothing. Otherwise setting DialogResult
			// and closing goes through OnFormClosing like the OK button.
			lbSprachen.DoubleClick += (s, e) => { if (lbSprachen.SelectedItem != null) { DialogResult = DialogResult.OK; Close(); } };
			AcceptButton = buOK;
			CancelButton = buAbbrechen;
			Controls.AddRange(new Control[] { lbSprachen, buOK, buAbbrechen });

			// The conditional applies to the whole || expression. When MitMandantensprache is set
			// or no client is current, -1 is excluded, which leaves every row in. Otherwise the
			// current client's SprachID is removed from the list.
			int mandantensprache = MitMandantensprache || WindowsControlLibrary.Mandanten.Mandant.Current == null ? -1 : WindowsControlLibrary.Mandanten.Mandant.Current.SprachID;
			using (DataReaderEx dr = DbConn.getResultReaderEx("SELECT glSprachID, aSprache FROM sprache WHERE glSprachID <> @Ausgenommen ORDER BY aSprache",
				new Parameter("@Ausgenommen", mandantensprache)))
				while (dr.Read())
					lbSprachen.Items.Add(new Eintrag { ID = dr.GetInt32("glSprachID"), Name = dr.GetString("aSprache") });
			// Preselecting the first entry lets OK work at once. With an empty table nothing is
			// selected, and OK keeps the dialog open.
			if (lbSprachen.Items.Count > 0)
				lbSprachen.SelectedIndex = 0;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Mit OK ohne gewählte Sprache bleibt der Dialog offen.
			if (DialogResult == DialogResult.OK)
			{
				// The type pattern also fails on a null selection, so e.Cancel is set whenever no
				// Eintrag is selected.
				if (!(lbSprachen.SelectedItem is Eintrag gewählt))
				{
					e.Cancel = true;
					return;
				}
				SprachID = gewählt.ID;
				Sprache = gewählt.Name;
			}
			base.OnFormClosing(e);
		}
	}
}
