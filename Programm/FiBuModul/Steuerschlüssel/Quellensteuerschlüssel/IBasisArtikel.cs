namespace FiBuModul.Steuerschlüssel.Quellensteuerschlüssel
{
	/// <summary>
	/// Was die Ermittlung des Quellensteuerschlüssels vom Basisartikel einer Belegposition braucht
	/// (implementiert vom WaWi-Basisartikel).
	/// </summary>
	public interface IBasisArtikel
	{
		/// <summary>ID des Basisartikels (Spalte BasisArtikelID der Tabelle qstartikelzuordnung).</summary>
		int ID { get; }

		/// <summary>Ob der Artikel eine Dienstleistung ist.</summary>
		bool Dienstleistung { get; }

		/// <summary>Quellensteuerschlüssel Gewinn für natürliche Personen.</summary>
		Steuerschlüssel QStGewinnNatPerson { get; }

		/// <summary>Quellensteuerschlüssel Gewinn für juristische Personen.</summary>
		Steuerschlüssel QStGewinnJurPerson { get; }
	}
}
