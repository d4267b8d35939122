using System.Collections.Generic;
using System.Windows.Forms;
using DatabaseLibrary;

namespace WindowsControlLibrary.SpecialControls
{
	/// <summary>Liefert die Einrückung einer Zeile.</summary>
	public delegate void QueryItemIndentHandler(int Item, out int Indent);
}
