namespace WindowsControlLibrary.Belege
{
	/// <summary>
	/// Numeric values are what callers store and compare, so they must stay fixed; 4 to 7 are
	/// unused.
	/// </summary>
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
	}
}
