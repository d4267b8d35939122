using System;
using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls.ListViewControl
{
	/// <summary>
	/// Anfrage einer Liste nach dem Tooltip einer Zeile: der Empfänger setzt ihn mit SetToolTip
	/// (als ToolTipText der Zeile); setzt keiner einen, wird er geleert.
	/// </summary>
	public class RequestToolTipEventArgs : EventArgs
	{
		public RequestToolTipEventArgs(ListViewItem Item)
		{
			this.Item = Item;
		}

		/// <summary>Die Zeile unter der Maus.</summary>
		public ListViewItem Item { get; }

		/// <summary>Hat ein Empfänger den Tooltip gesetzt?</summary>
		public bool ToolTipIsSet { get; private set; }

		public void SetToolTip(string Text)
		{
			ToolTipIsSet = true;
			if (Item != null)
				Item.ToolTipText = Text ?? "";
		}
	}
}
