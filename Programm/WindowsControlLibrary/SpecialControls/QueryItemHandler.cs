using System.Collections.Generic;
using System.Windows.Forms;
using DatabaseLibrary;

namespace WindowsControlLibrary.SpecialControls
{
	/// <summary>Füllt die Zeile LVI einer virtuellen Liste aus dem Datensatz RD.</summary>
	public delegate void QueryItemHandler(ListViewItem LVI, DataRecordEx RD);
}
