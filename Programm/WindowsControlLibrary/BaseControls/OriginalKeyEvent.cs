namespace WindowsControlLibrary.BaseControls
{
	/// <summary>Das Tastaturereignis des Rasters, aus dem ein Ereignis weitergereicht wird.</summary>
	public enum OriginalKeyEvent
	{
		Preview,
		Pressed,
		Up
	}
}
