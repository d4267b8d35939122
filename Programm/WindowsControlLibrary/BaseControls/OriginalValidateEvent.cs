namespace WindowsControlLibrary.BaseControls
{
	/// <summary>Das Prüfereignis des Rasters, aus dem ein Ereignis weitergereicht wird.</summary>
	public enum OriginalValidateEvent
	{
		Validating,
		Validated
	}
}
