namespace AuswertungModul
{
	/// <summary>
	/// Gemeinsames der Auswertungen (Bilanz, GuV, Kapitalfluss), die ihre Zeilen als DataTable "Auswertung" liefern.
	/// </summary>
	public static class Auswertung
	{
		/// <summary>
		/// Art einer Zeile in der Spalte "Typ" der Auswertungstabelle; die Werte sind die der Bilanz
		/// (1 = Summen-/Überschriftzeile, 2 = Einzelposition, 10 = leere Trennzeile).
		/// </summary>
		public enum PositionsTyp
		{
			/// <summary>Summen- bzw. Überschriftzeile.</summary>
			Linie = 1,
			/// <summary>Einzelposition (Konto mit seinem Ergebnis).</summary>
			Ergebnis = 2,
			/// <summary>Trennzeile zwischen den Abschnitten.</summary>
			Trennung = 10
		}
	}
}
