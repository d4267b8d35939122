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
		ManuellPersonal = 6
	}
}
