namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Vom Scanner gelesene Daten (ICodeScanner_1D_2D.OnRxDataEvent).
	/// </summary>
	public delegate void RxDataEvent(string Daten);
}
