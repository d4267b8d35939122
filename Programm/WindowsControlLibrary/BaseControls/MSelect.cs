namespace WindowsControlLibrary.BaseControls
{
	/// <summary>
	/// Richtung, in die ZephirDataGrid3 die Mehrfachauswahl mit Umschalt+Pfeil zuletzt erweitert hat.
	/// </summary>
	internal enum MSelect
	{
		none,
		up,
		down
	}
}
