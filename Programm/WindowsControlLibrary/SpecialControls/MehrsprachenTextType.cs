namespace WindowsControlLibrary.SpecialControls
{
	/// <summary>
	/// Art eines neu angelegten MehrsprachenText. Der Baum nennt nur VERTEIL (Sprachvarianten der Einheiten,
	/// EinheitSprachvariantenDlg); weitere Arten zeigt er nicht. Die Art wird nicht gespeichert.
	/// </summary>
	public enum MehrsprachenTextType
	{
		VERTEIL
	}
}
