using WindowsControlLibrary.Belege;

namespace WindowsControlLibrary.LaufendeNummern
{
	/// <summary>
	/// Belegarten, deren Nummernkreise Laufnummer zusammenlegt (Rechnung und Gutschrift im Verkauf zählen gemeinsam),
	/// getrennt nach Folgebeleg (FB) und Hauptbeleg (HB). Die Werte sind die des Belegtyps (Spalte BelegTyp);
	/// der Hauptbeleg trägt wie bei Rückgabe- und Rücknahmeauftrag zusätzlich das oberste Bit.
	/// </summary>
	public static class Enums
	{
		public enum BelegartenFB
		{
			RechnungVerkauf = BelegTyp.Ausgangsrechnung,
			Rechnung = RechnungVerkauf,
			GutschriftVerkauf = BelegTyp.GutschriftVK,
			RechnungEingang = BelegTyp.Eingangsrechnung
		}

		public enum BelegartenHB
		{
			RechnungVerkauf = unchecked((int)(0x80000000u | (uint)BelegartenFB.RechnungVerkauf)),
			Rechnung = RechnungVerkauf,
			GutschriftVerkauf = unchecked((int)(0x80000000u | (uint)BelegartenFB.GutschriftVerkauf)),
			RechnungEingang = unchecked((int)(0x80000000u | (uint)BelegartenFB.RechnungEingang))
		}
	}
}
