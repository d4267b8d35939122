namespace WindowsControlLibrary.SpecialControls
{
	/// <summary>
	/// Format der Texte eines MehrsprachenText (mehrsprachentext.eMehrsprachentextmodus).
	/// </summary>
	public enum eMehrsprachenTextModus
	{
		Text = 0,
		Rtf = 1,
		Json = 2,
		ZweiSprachen = 3,
		RTFTabellenformat = 4,
	}
}
