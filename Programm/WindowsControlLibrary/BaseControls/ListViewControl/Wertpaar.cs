namespace WindowsControlLibrary.BaseControls.ListViewControl
{
	/// <summary>
	/// Eine Zahl und ihr lesbarer Text für den Excel-Export einer Liste (z. B. 3 → "Rechnung"):
	/// Spalten, die Schlüsselzahlen zeigen, werden beim Export über diese Paare übersetzt.
	/// </summary>
	public class Wertpaar
	{
		public Wertpaar(int Zahl, string Wert)
		{
			this.Zahl = Zahl;
			this.Wert = Wert;
		}

		public int Zahl { get; }

		public string Wert { get; }

		public override string ToString() => Zahl + " = " + Wert;
	}
}
