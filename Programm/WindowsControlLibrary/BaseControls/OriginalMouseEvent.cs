namespace WindowsControlLibrary.BaseControls
{
	/// <summary>Das Mausereignis des Rasters, aus dem ein Ereignis weitergereicht wird.</summary>
	public enum OriginalMouseEvent
	{
		Click,
		DoubleClick,
		Hover,
		Up
	}
}
