using System.IO;

namespace WindowsControlLibrary.SpecialControls.Dokumentenverwaltung
{
	/// <summary>
	/// Eine Datei im aktuellen Ordner eines DokControls (DokControl.GetAktuellenDocControlInhalt).
	/// </summary>
	public class DokControlDatensatz
	{
		public DokControlDatensatz(FileInfo Datei)
		{
			this.Datei = Datei;
		}

		public FileInfo Datei { get; }
	}
}
