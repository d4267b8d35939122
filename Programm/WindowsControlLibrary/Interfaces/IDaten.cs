namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Benutzerdefinierte Felder eines Datensatzes (Spalten mit Custom_-Vorsilbe), gelesen und gesetzt über den Spaltennamen.
	/// </summary>
	public interface IDaten
	{
		string LadeWert(string Spalte);
		void SetzeWert(string Spalte, object Wert);
	}
}
