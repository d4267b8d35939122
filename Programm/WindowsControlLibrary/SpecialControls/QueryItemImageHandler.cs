using System.Collections.Generic;
using System.Windows.Forms;
using DatabaseLibrary;

namespace WindowsControlLibrary.SpecialControls
{
	/// <summary>Liefert den Bildindex einer Zelle.</summary>
	public delegate void QueryItemImageHandler(int Item, int SubItem, out int ImageIndex);
}
