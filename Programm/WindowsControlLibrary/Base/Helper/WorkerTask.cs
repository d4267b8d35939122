namespace WindowsControlLibrary.Base.Helper
{
	/// <summary>Auftrag eines Hintergrundarbeiters an sein Fortschrittsfenster (im GUI-Thread ausgeführt).</summary>
	public enum WorkerTask
	{
		ShowMe,
		HideMe,
		CloseDialog,
		SetText,
		SetMinimum,
		SetMaximum,
		SetStep,
		SetValue,
		PerformStep,
		Increment,
		ShowMessageBox
	}
}
