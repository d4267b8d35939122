/*
 * Item collection for a virtual list view whose last items are kept in a local list. Positions
 * from owner.ItemCount minus the local count onward map into that list, and earlier positions are
 * read from owner.item_list, shifted by owner.FirstIndex. Count comes from the owner, not from the
 * local list. Add, Clear and the removals change only the local list, and each raises
 * LVItemCollChanged with the matching LVICAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BaseControls.ListViewControl;

namespace WindowsControlLibrary.SpecialControls
{
    public class ListViewItemCollection2 : ListViewItemsBase
    {
        private readonly FenvitoVirtualListView_OBSOLETE owner;
        internal event LVItemCollChangedHandler LVItemCollChanged;
        public ListViewItemCollection2(FenvitoVirtualListView_OBSOLETE LV)
            : base(new ArrayList())
        {
            // Without a current user the owner is not stored.
            if (User.Current == null)
                return;

            owner = LV;
        }

        #region Properties
        public ListViewItem this[int IDX]
        {
            get
            {
                // E.g. ItemCount 100 with 3 local items: IDX 98 maps to local 1, and IDX 50 maps
                // to -47, so it is read from owner.item_list[50 - FirstIndex].
                int intIdx = InternalIndex(IDX);
                if (intIdx < 0)
                {
                    return owner.item_list[IDX - owner.FirstIndex];
                }
                else
                {
                    return (ListViewItem)list[intIdx];
                }

            }
            set
            {
                // The setter always writes to the local list, through the same index mapping.
                list[InternalIndex(IDX)] = value;
            }
        }
        public bool IsReadOnly => false;
        internal int AddListCount => list.Count;
        public override int Count => owner.ItemCount;
        internal int InternalListCount => owner.ItemCount - 1;
        #endregion

        public override ListViewItem Add(ListViewItem Item)
        {
            int IdexInList = list.Add(Item);
            LVItemCollChanged?.Invoke(Item, IdexInList, LVICAction.ListAdd);
            return Item;
        }

        public override void Clear()
        {
            list.Clear();
            LVItemCollChanged?.Invoke(null, 0, LVICAction.Clear);
        }

        public int IndexOf(ListViewItem LVI)
        {
            // If the item is not found in the local list, -1 is returned.
            int localIdx = list.IndexOf(LVI);
            // Inverse of InternalIndex: with ItemCount 100 and 3 local items, local index 1 gives
            // 98.
            return localIdx < 0 ? -1 : owner.ItemCount - list.Count + localIdx;
        }

        private int InternalIndex(int IDX)
        {
            return IDX - owner.ItemCount + list.Count;
        }

        public override void Remove(ListViewItem Item)
        {
            list.Remove(Item);
            // Remove reports index 0, while RemoveAt reports the local index it removed.
            LVItemCollChanged?.Invoke(Item, 0, LVICAction.RemoveItem);
        }

        /// <summary>
        /// Index is a position in the local list, not a virtual list position.
        /// </summary>
        public override void RemoveAt(int Index)
        {
            object Item = list[Index];
            list.RemoveAt(Index);
            LVItemCollChanged?.Invoke((ListViewItem)Item, Index, LVICAction.RemoveIndex);
        }
    }
}
