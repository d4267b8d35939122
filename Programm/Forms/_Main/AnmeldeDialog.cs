/*
 * Login dialog that places three labelled inputs in a two-column table and fills the client list
 * from the given entries, preselecting the first one. Callers read Mandant, Benutzername and
 * Passwort after OK. Closing with OK is refused until a client is selected and the trimmed user
 * name is not empty.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SyneLin;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace Forms._Main
{
	/// <summary>
	/// Anmeldung beim Start: Mandant aus der Mandantenliste, Benutzername und Kennwort.
	/// </summary>
	public class AnmeldeDialog : ZephirDialog
	{
		private readonly ComboBox cobMandant = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
		private readonly TextBox tbBenutzer = new TextBox { Dock = DockStyle.Fill };
		private readonly TextBox tbPasswort = new TextBox { Dock = DockStyle.Fill, UseSystemPasswordChar = true };

		public AnmeldeDialog(IList<MandantenEintrag> Mandanten)
		{
			Text = Sprachtools.Translate("Anmeldung");
			ClientSize = new Size(362, 150);

			var tabelle = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 3, Padding = new Padding(8) };
			tabelle.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110));
			tabelle.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			Zeile(tabelle, 0, "Mandant", cobMandant);
			Zeile(tabelle, 1, "Benutzer", tbBenutzer);
			Zeile(tabelle, 2, "Kennwort", tbPasswort);
			Controls.Add(tabelle);
			// Docked controls are laid out from back to front. Bringing the Fill-docked table to
			// the front lets it take only the space left by the base dialog's other docked
			// controls instead of lying under them.
			tabelle.BringToFront();

			cobMandant.DisplayMember = nameof(MandantenEintrag.Bezeichnung);
			// Entries are added as objects and displayed through DisplayMember, so Mandant can
			// cast SelectedItem back to MandantenEintrag.
			cobMandant.Items.AddRange(Mandanten.Cast<object>().ToArray());
			if (cobMandant.Items.Count > 0)
				cobMandant.SelectedIndex = 0;

			AcceptButton = OkButton;
			// Focus starts in the user name because a client is already preselected.
			ActiveControl = tbBenutzer;
		}

		private static void Zeile(TableLayoutPanel Tabelle, int Zeile, string Bezeichnung, Control Eingabe)
		{
			Tabelle.Controls.Add(new Label { Text = Sprachtools.Translate(Bezeichnung), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft }, 0, Zeile);
			Tabelle.Controls.Add(Eingabe, 1, Zeile);
		}

		public MandantenEintrag Mandant => cobMandant.SelectedItem as MandantenEintrag;

		/// <summary>
		/// Trimmed, so a name made only of spaces counts as empty.
		/// </summary>
		public string Benutzername => tbBenutzer.Text.Trim();

		public string Passwort => tbPasswort.Text;

		/// <summary>OK nur mit gewähltem Mandanten und Benutzernamen.</summary>
		protected override bool DialogResultOKAllowed => base.DialogResultOKAllowed && Mandant != null && Benutzername.Length > 0;

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// However DialogResult became OK, the form stays open while the required fields are
			// missing. Cancel and other results close normally.
			if (DialogResult == DialogResult.OK && !DialogResultOKAllowed)
				e.Cancel = true;
			base.OnFormClosing(e);
		}
	}
}
