using System;
using System.Linq;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.SpecialControls
{
	/// <summary>
	/// ComboBox über einer Stammdatentabelle (ID-Spalte und Textspalte), in die der Benutzer auch freien Text
	/// schreiben kann. Über das Kontextmenü werden neue Einträge in die Tabelle aufgenommen; die Textspalte darf
	/// mehrsprachigen Text (ZJson) enthalten, angezeigt wird die Sprache des Benutzers.
	/// </summary>
	public class EditableComboBox : ZephirComboBox
	{
		/// <summary>
		/// Solange gesetzt, sucht <see cref="LadeSelectedValueDBKey"/> nur in der geladenen Liste, statt sie
		/// vorher neu aus der Datenbank zu lesen (die Picker setzen es für die Dauer ihrer Suche).
		/// </summary>
		public static bool CacheDataFromDB_GetSelectedValueDBKey;

		/// <summary>Was die Liste enthält, z. B. "Handyvorwahlen" (Titel des Bearbeitungsdialogs).</summary>
		public string beschreibung = "";

		protected ErrorProvider errorProvider1;

		private bool gesichert;
		private MenuItem miBearbeiten;

		public EditableComboBox()
		{
			errorProvider1 = new ErrorProvider();
			DropDownStyle = ComboBoxStyle.DropDown;
			if (User.Current == null)
				return;

			miBearbeiten = new MenuItem(Sprachtools.Translate("Liste bearbeiten..."), (s, e) => ShowEditDialog());
			ContextMenu = new ContextMenu(new[] { miBearbeiten });
		}

		/// <summary>
		/// Verbindet die ComboBox mit ihrer Tabelle und lädt die Einträge.
		/// </summary>
		public void SetzeInhalt(string Beschreibung, DbConnection Verbindung, string Tabelle, string AbfrageID, string Abfragespalte)
		{
			beschreibung = Beschreibung;
			dbConn = Verbindung ?? DbConnection.Current;
			this.Tabelle = Tabelle;
			this.AbfrageID = AbfrageID;
			this.Abfragespalte = Abfragespalte;
			FülleComboBox();
		}

		/// <summary>
		/// Die Liste ist fest: es kann nur noch ein vorhandener Eintrag gewählt werden, neue Einträge gibt es nicht.
		/// </summary>
		public void GesichertInitiert()
		{
			gesichert = true;
			DropDownStyle = ComboBoxStyle.DropDownList;
			if (miBearbeiten != null)
				miBearbeiten.Enabled = false;
		}

		/// <summary>
		/// Lädt die Einträge neu aus der Tabelle; der eingegebene Text bleibt stehen.
		/// </summary>
		public void FülleComboBox()
		{
			if (string.IsNullOrEmpty(Tabelle) || dbConn == null)
				return;

			string text = Text;
			IDCombobox = true;
			BeginUpdate();
			try
			{
				Items.Clear();
				DisplayMember = "DisplayMember";
				ValueMember = "ValueMember";
				string sql = "SELECT " + AbfrageID + ", " + Abfragespalte + " FROM " + Tabelle + (string.IsNullOrEmpty(Where) ? "" : " " + Where);
				int index = 0;
				using (var reader = dbConn.getResultReaderEx(sql))
				{
					while (reader.Read())
					{
						string roh = reader.GetNullsafeString(Abfragespalte);
						Items.Add(new EnumWrapper4DataSource(AnzeigeText(roh), reader.GetInt32(AbfrageID), index++, roh));
					}
				}
			}
			finally
			{
				EndUpdate();
			}
			if (!string.IsNullOrEmpty(text))
				Text = text;
		}

		private static string AnzeigeText(string Roh)
		{
			if (User.Current != null && ZJson.IsJSON(Roh))
				return new ZJson(User.Current.IsoCode, Roh).GetString();
			return Roh;
		}

		/// <summary>Wählt den Eintrag mit der Datenbank-ID; gibt es ihn nicht, wird die Auswahl geleert.</summary>
		public void SetzeSelectedValueDBKey(int ID)
		{
			EnumWrapper4DataSource eintrag = Items.OfType<EnumWrapper4DataSource>().FirstOrDefault(e => (int)e.ValueMember == ID);
			if (eintrag == null)
			{
				SelectedIndex = -1;
				Text = string.Empty;
				return;
			}
			SelectedItem = eintrag;
		}

		/// <summary>
		/// Die Datenbank-ID des angezeigten Textes, oder -1, wenn der Text (noch) kein Eintrag der Tabelle ist.
		/// </summary>
		public int LadeSelectedValueDBKey()
		{
			string text = Text.Trim();
			if (text.Length == 0)
				return -1;
			if (!CacheDataFromDB_GetSelectedValueDBKey)
				FülleComboBox();
			EnumWrapper4DataSource eintrag = Items.OfType<EnumWrapper4DataSource>().FirstOrDefault(e => e.DisplayMember == text);
			return eintrag == null ? -1 : (int)eintrag.ValueMember;
		}

		/// <summary>
		/// Der gewählte Eintrag als mehrsprachiger Text; bei freiem Text dieser in der Sprache des Benutzers.
		/// </summary>
		public ZJson SelectedZJsonItem
		{
			get
			{
				IsoCode sprache = User.Current?.IsoCode ?? IsoCode.ALL;
				if (SelectedItem is EnumWrapper4DataSource eintrag && eintrag.DisplayMember == Text)
					return new ZJson(sprache, eintrag.Tag);
				return new ZJson(Text, sprache);
			}
		}

		/// <summary>
		/// Nimmt einen Text als neuen Eintrag in die Tabelle auf (doppelte Texte werden abgelehnt) und wählt ihn aus.
		/// </summary>
		/// <returns>True, wenn der Eintrag aufgenommen wurde.</returns>
		public virtual bool FügehinzuText(string NewText)
		{
			if (gesichert || string.IsNullOrWhiteSpace(NewText))
				return false;
			NewText = NewText.Trim();
			if (Items.OfType<EnumWrapper4DataSource>().Any(e => e.DisplayMember == NewText))
			{
				Daten.VerweisManager.SendeNachricht(Sprachtools.Translate("Das Feld '{0}' existiert schon.", NewText),
					Sprachtools.Translate("Achtung - Doppelter Eintrag"));
				return false;
			}
			int id = dbConn.NextAvailableID(Tabelle, AbfrageID);
			dbConn.InsertValues(Tabelle, new Parameter(AbfrageID, id), new Parameter(Abfragespalte, NewText));
			FülleComboBox();
			SetzeSelectedValueDBKey(id);
			return true;
		}

		/// <summary>
		/// Fragt einen neuen Eintrag ab und nimmt ihn in die Liste auf.
		/// </summary>
		public virtual void ShowEditDialog()
		{
			if (gesichert || Protected)
				return;
			using (var dlg = new ZephirTextEingabeDialog(Sprachtools.Translate("Neuer Eintrag"), Sprachtools.Translate("{0} bearbeiten", beschreibung), Text))
			{
				if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
					FügehinzuText(dlg.Verzeichnis);
			}
		}
	}
}
