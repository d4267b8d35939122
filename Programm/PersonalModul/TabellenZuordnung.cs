using DatabaseLibrary;
using DatabaseLibrary.JSON;

using WindowsControlLibrary.Benutzerverwaltung;

namespace PersonalModul
{
	/// <summary>
	/// Verweis auf eine Zeile einer Nachschlagetabelle (z. B. titel, anrede): gehalten wird die ID,
	/// die Bezeichnung wird bei Bedarf aus der Textspalte gelesen; wird die Bezeichnung gesetzt, gilt
	/// die ID der Zeile mit diesem Text.
	/// </summary>
	public class TabellenZuordnung
	{
		private int id;
		private string name;
		private bool geladen;

		public TabellenZuordnung(string Tabelle, string IDSpalte, string TextSpalte)
		{
			this.Tabelle = Tabelle;
			this.IDSpalte = IDSpalte;
			this.TextSpalte = TextSpalte;
		}

		public string Tabelle { get; }
		public string IDSpalte { get; }
		public string TextSpalte { get; }

		public int ID
		{
			get => id;
			set
			{
				if (value != id) geladen = false;
				id = value;
			}
		}

		public string Name
		{
			get
			{
				if (!geladen)
				{
					name = id > 0 ? ZuText(DbTools.ToNullsafeString(DbConnection.Current.getScalar(
						$"SELECT {TextSpalte} FROM {Tabelle} WHERE {IDSpalte}=@ID", new Parameter("ID", id)))) : null;
					geladen = true;
				}
				return name;
			}
			set
			{
				var gefunden = string.IsNullOrEmpty(value) ? null : DbConnection.Current.getScalar(
					$"SELECT {IDSpalte} FROM {Tabelle} WHERE {TextSpalte}=@Text", new Parameter("Text", AusText(value)));
				id = gefunden == null ? 0 : System.Convert.ToInt32(gefunden);
				name = value;
				geladen = true;
			}
		}

		protected virtual string ZuText(string Spalte) => Spalte;
		protected virtual string AusText(string Text) => Text;
	}

	/// <summary>
	/// <see cref="TabellenZuordnung"/>, deren Textspalte mehrsprachig (ZJson) ist; die Bezeichnung gilt in der Sprache des Benutzers.
	/// </summary>
	public class ZJsonTabellenZuordnung : TabellenZuordnung
	{
		public ZJsonTabellenZuordnung(string Tabelle, string IDSpalte, string TextSpalte) : base(Tabelle, IDSpalte, TextSpalte) { }

		protected override string ZuText(string Spalte) => new ZJson(User.Current.IsoCode, Spalte).GetString();
	}
}
