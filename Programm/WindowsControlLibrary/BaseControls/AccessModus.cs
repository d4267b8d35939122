namespace WindowsControlLibrary.BaseControls
{
	/// <summary>Lesender oder schreibender Zugriff auf eine Zelle des Rasters.</summary>
	public enum AccessModus
	{
		Read,
		Write
	}
}
