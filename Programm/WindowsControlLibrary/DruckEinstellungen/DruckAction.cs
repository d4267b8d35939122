namespace WindowsControlLibrary.DruckEinstellungen
{
	/// <summary>
	/// Summary description for DruckAction.
	/// </summary>
	public enum DruckAction
	{
		/// <summary>
		/// Values may be persisted as print settings, so keep numbers stable.
		/// </summary>
		DruckVorschau = 0,
		SchnellDruck = 1,
		XmlExport = 2
	}
}
