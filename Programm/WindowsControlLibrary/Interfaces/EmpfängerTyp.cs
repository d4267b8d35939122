namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Numeric values identify the kind of recipient and must stay stable.
	/// </summary>
	public enum EmpfängerTyp
	{
		KundeInteressent = 0,
		LieferantHersteller = 1,
		PersonalBewerber = 2,
		Leiharbeiter = 3,
		Ansprechpartner = 4,
		SonstigeManuell = 5,
		ManuellPersonal = 6,

		// Namen der Aufrufer für dieselben Arten
		Kunde = KundeInteressent,
		Interessent = KundeInteressent,
		EPartner = KundeInteressent,     // Partner eines Verkaufsbelegs (Adresstyp Kunde/Interessent)
		Lieferant = LieferantHersteller,
		GPartner = LieferantHersteller,  // Partner eines Einkaufsbelegs (Adresstyp Lieferant/Hersteller)
		Mitarbeiter = PersonalBewerber,
		Personal = PersonalBewerber,
		Manuell = SonstigeManuell,
		Empfänger = SonstigeManuell      // nur aus der Empfängerzeile, ohne Datensatz
	}
}
