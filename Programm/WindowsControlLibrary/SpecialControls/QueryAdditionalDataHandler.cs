using System.Collections.Generic;
using System.Windows.Forms;
using DatabaseLibrary;

namespace WindowsControlLibrary.SpecialControls
{
	/// <summary>Nach dem Laden neuer Zeilen: die geladenen Zeilen können um weitere Daten ergänzt werden.</summary>
	public delegate void QueryAdditionalDataHandler(object sender, List<ListViewItem> Items);
}
