using System.Collections.Generic;
using System.Windows.Forms;
using DatabaseLibrary;

namespace WindowsControlLibrary.SpecialControls
{
	/// <summary>Liefert den Text einer Zelle, die das Steuerelement selbst nicht zwischenspeichert.</summary>
	public delegate void QueryItemTextHandler(int Item, int SubItem, out string Text);
}
