/*
 * Wraps a list of selected rows and gives typed index access. The indexer hides the base one and
 * gives null for an entry that is not a TreeListViewItem.
 */
using System.Collections;
using WindowsControlLibrary.BaseControls.ListViewControl;

namespace WindowsControlLibrary.SpecialControls.TreeListView
{
	/// <summary>Die ausgewählten Zeilen einer TreeListView, als TreeListViewItem.</summary>
	public class TreeListViewSelectedItems : SelectedItemsBase
	{
		public TreeListViewSelectedItems(IList List) : base(List)
		{
		}

		public new TreeListViewItem this[int Index] => base[Index] as TreeListViewItem;
	}
}
