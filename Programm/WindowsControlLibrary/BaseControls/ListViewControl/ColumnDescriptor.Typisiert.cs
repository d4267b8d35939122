/*
 * Typed list view column that reads a TValue from each virtual item through ValuePath and hands it
 * to the column type's comparer and formatter for sorting, display text and tooltips. HandleLvi
 * first stores the full single-line text as the tooltip, then writes a possibly shortened copy
 * into the matching subitem and finally runs the optional LvsiAction.
 */
#nullable enable

using System;
using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls.ListViewControl
{
    public class ColumnDescriptor<TDatensatz, TValue> : ColumnDescriptor
    {
        public ColumnDescriptor(ColumnHeader ColumnHeader, ColumnType<TValue> ColumnType, Func<IVirtualItem<TDatensatz>, TValue> ValuePath, Action<IVirtualItem<TDatensatz>, ListViewItem.ListViewSubItem, TValue>? LvsiAction, int SqlSelectIndex) : base(ColumnHeader, ColumnType, SqlSelectIndex)
        {
            this.ColumnType = ColumnType;
            this.ValuePath = ValuePath;
            this.LvsiAction = LvsiAction;
            // Compares references against the shared Bool column type, so only that instance
            // centres its header.
            if ((object)ColumnType == WindowsControlLibrary.BaseControls.ListViewControl.ColumnType.Bool)
            {
                ColumnHeader.TextAlign = HorizontalAlignment.Center;
            }
        }

        #region Properties

        public ColumnType<TValue> ColumnType { get; }
        public Func<IVirtualItem<TDatensatz>, TValue> ValuePath { get; }
        public Action<IVirtualItem<TDatensatz>, ListViewItem.ListViewSubItem, TValue>? LvsiAction { get; set; }

        #endregion //Properties

        #region Methoden

        /// <summary>
        /// The cast throws if the item is not an IVirtualItem of TDatensatz.
        /// </summary>
        public override object? GetSortValue(IVirtualItem VirtualItem)
        {
            return ColumnType.Comparer(ValuePath((IVirtualItem<TDatensatz>)VirtualItem));
        }

        public override string GetFormattedText(IVirtualItem VirtualItem)
        {
            return ColumnType.Formatter(ValuePath((IVirtualItem<TDatensatz>)VirtualItem)) ?? string.Empty;
        }

        public override void HandleLvi(IVirtualItem virtualItem, int? maxLength)
        {
            TValue val = ValuePath((IVirtualItem<TDatensatz>)virtualItem);

            string tooltip = ColumnType.Formatter(val)?.Replace('\n', ' ') ?? string.Empty;
            virtualItem.TooltipTexte[ColumnHeader.Index] = tooltip; // immer volle Beschreibung

            // A null or non-positive maxLength disables shortening; with 10 and a 14-character
            // text, 9 characters plus the ellipsis remain.
            if (maxLength.HasValue && maxLength.Value > 0 && tooltip.Length > maxLength.Value)
            {
                int len = Math.Max(0, maxLength.Value - 1); // Platz für „…“
                tooltip = tooltip.Substring(0, len) + "…";
            }

            ListViewItem? lvi = virtualItem.Lvi;
            // Missing item or out-of-range index leaves the subitem alone, but the tooltip is
            // already stored.
            if (lvi is null) return;
            if (ColumnHeader.Index < 0 || ColumnHeader.Index >= lvi.SubItems.Count) return;

            ListViewItem.ListViewSubItem lvsi = lvi.SubItems[ColumnHeader.Index];
            lvsi.Text = tooltip;
            // Runs after the text is set, so the callback can override it.
            LvsiAction?.Invoke((IVirtualItem<TDatensatz>)virtualItem, lvsi, val);
        }

        #endregion
    }
}
