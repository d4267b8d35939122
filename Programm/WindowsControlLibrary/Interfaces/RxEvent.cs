namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Statusmeldung des Scanners (Statuscode wie bei den int-Rückgaben von ICodeScanner_1D_2D).
	/// </summary>
	public delegate void RxEvent(int Status);
}
