/*
 * Lists document kinds as explicit int values. Unknown is -1, the base kinds use 0 to 3 and 8 to
 * 12, and the added kinds continue from 13 to 37 with no gaps or repeats. No member has a value
 * from 4 to 7, so casting one of those numbers gives an unnamed value that matches no case.
 */
namespace WindowsControlLibrary.Belege
{
	public enum TypSchlüssel
	{
		Unknown = -1,
		Standard = 0,
		Teilschlussrechnung = 1,
		Schlussrechnung = 2,
		Abschlagsrechnung = 3,
		GEAB_Hauptbeleg = 8,
		Standard_Hauptbeleg = 9,
		Kassenbon = 10,
		Kassenbon_Rechnung = 11,
		Kassenbon_nur_Rechnung = 12,

		#region Weitere Arten
		/// <summary>Arten, die der WaWi-Code verwendet und die oben fehlen; jeder Wert ist eindeutig.</summary>
		KMPK_LVM = 13,
		KVPK_LVM = 14,
		Abschlagsforderung = 15,
		Beliebig = 16,
		Auftrag = 17,
		Angebot = 18,
		Beleg = 19,
		RechnungOhneAbrechnung = 20,
		Stornoabrechnung = 21,
		AbNormal = 22,
		AbschlagsRechnungGAEB = 23,
		Ausgang = 24,
		Einkauf = 25,
		EinnzBar = 26,
		EinnzKarte = 27,
		GAEB_90_Leistungsverzeichnis = 28,
		GAEB_Datenträgerzuordnung = 29,
		OrdnungszahlA = 30,
		OrdnungszahlR = 31,
		Position = 32,
		PreisgleitendeRechnung = 33,
		Rechnung = 34,
		Sammelrechnung = 35,
		SchlussrechnungMitAbschlag = 36,
		StornierteSchlussRechnung = 37,
		#endregion Weitere Arten
	}
}
