namespace WindowsControlLibrary.ZephirEinrichtung
{
	/// <summary>
	/// Farben eines Profils; der Name steht in der Farbtabelle (eBezeichnung) und wird per Enum.Parse gelesen.
	/// </summary>
	public enum eZephirColors
	{
		GridColor_AD1,
		GridColor_AH1,
		GridColor_PD1,
		GridColor_PH1,
		GridColor_AD2,
		GridColor_AH2,
		GridColor_PD2,
		GridColor_PH2,
		Scrollfarbe,
		ZephirBackColor,
		DefaultBackText,
		DefaultBackColor,
		DefaultFontColor,
		ProtectedFontColor,
		ProtectedBackColor,
		TextBackgroundColor,
		LISTVIEW_SelectionColor,
	}
}
