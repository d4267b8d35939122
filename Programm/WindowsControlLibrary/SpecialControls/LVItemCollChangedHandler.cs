using System.Windows.Forms;

namespace WindowsControlLibrary.SpecialControls
{
	/// <summary>Meldet eine Änderung der lokalen Einträge einer virtuellen Liste; Code ist ein Wert aus <see cref="LVICAction"/>.</summary>
	public delegate void LVItemCollChangedHandler(ListViewItem LVI, int Idx, int Code);
}
