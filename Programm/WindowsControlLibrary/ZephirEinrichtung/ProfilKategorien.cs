using System;

namespace WindowsControlLibrary.ZephirEinrichtung
{
	/// <summary>
	/// Teile eines Profils, die exportiert oder importiert werden; beliebig kombinierbar.
	/// </summary>
	[Flags]
	public enum ProfilKategorien
	{
		Signatur = 1,
		Farbtabelle = 2,
		ListviewcolumnIndices = 4,
		ListViewColumnSort = 8,
		TabcontrolOrder = 16,
		UserEinstellungen = 32,
	}
}
