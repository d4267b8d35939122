namespace WindowsControlLibrary.SpecialControls.ProgressDialoge
{
	/// <summary>Zustand des alten asynchronen Fortschrittsfensters.</summary>
	public enum ProgressDialogStatus_OBSOLETE
	{
		Inactive,
		Active,
		Suspended,
		KillThread
	}
}
