/*
 * Abstract base for one list view column: it binds a WinForms header to a ColumnType and its index
 * in the SQL select, while subclasses derive sort value, text and list item handling from an
 * IVirtualItem.
 */
using DatabaseLibrary;
using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls.ListViewControl
{
	public abstract class ColumnDescriptor
	{
		public ColumnHeader ColumnHeader { get; private set; }

		public ColumnType ColumnType { get; private set; }

		public int SqlSelectIndex { get; private set; }

		public string? CustomSortColumn { get; set; }

		public abstract object? GetSortValue(IVirtualItem VirtualItem);
		public abstract string? GetFormattedText(IVirtualItem VirtualItem);
		public abstract void HandleLvi(IVirtualItem VirtualItem, int? MaxLength);

		/// <summary>
		/// All three values are set only here, so a descriptor's header, type and select index stay
		/// fixed for its lifetime.
		/// </summary>
		protected ColumnDescriptor(ColumnHeader ColumnHeader, ColumnType ColumnType, int SqlSelectIndex)
		{
			this.ColumnHeader = ColumnHeader;
			this.ColumnType = ColumnType;
			this.SqlSelectIndex = SqlSelectIndex;
		}
	}
}
