namespace WindowsControlLibrary.BaseControls
{
	/// <summary>Art der Änderung einer Zeile des Rasters.</summary>
	public enum ChageStyle
	{
		Insert,
		Update,
		Delete
	}
}
