using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls.ListViewControl
{
	/// <summary>
	/// Eintragsliste der Zephir-Listen: umhüllt die Items des ListView (oder die virtuellen Einträge einer
	/// ZephirFastListView) und bietet zusätzlich das gesammelte Hinzufügen (AddOptimiert + ShowAddedListViewItems).
	/// </summary>
	public class ListViewItemsBase : IEnumerable<ListViewItem>, ICollection
	{
		/// <summary>Die umhüllte Liste: ListViewItems oder IVirtualItems.</summary>
		protected IList list;

		/// <summary>Mit AddOptimiert gesammelte, noch nicht angezeigte Einträge.</summary>
		private readonly List<ListViewItem> gesammelt = new List<ListViewItem>();

		public ListViewItemsBase(IList List)
		{
			list = List;
		}

		public virtual int Count => list.Count;

		/// <summary>Der Eintrag an der Stelle; bei virtuellen Einträgen deren ListViewItem (null, solange nicht geladen).</summary>
		public ListViewItem this[int Index]
		{
			get { return AlsItem(list[Index]); }
			set { list[Index] = value; }
		}

		private static ListViewItem AlsItem(object Eintrag)
		{
			return Eintrag as ListViewItem ?? (Eintrag as IVirtualItem)?.Lvi;
		}

		public virtual ListViewItem Add(ListViewItem Item)
		{
			list.Add(Item);
			return Item;
		}

		public ListViewItem Add(string Text)
		{
			return Add(new ListViewItem(Text));
		}

		public ListViewItem Add(string Text, int ImageIndex)
		{
			return Add(new ListViewItem(Text, ImageIndex));
		}

		public void AddRange(ListViewItem[] Items)
		{
			var lv = list as ListView.ListViewItemCollection;
			if (lv != null)
				lv.AddRange(Items);
			else
				foreach (ListViewItem item in Items)
					Add(item);
		}

		public void AddRange(IEnumerable<ListViewItem> Items)
		{
			AddRange(Items.ToArray());
		}

		/// <summary>Merkt den Eintrag vor; angezeigt wird er erst mit ShowAddedListViewItems, alle auf einmal.</summary>
		public void AddOptimiert(ListViewItem Item)
		{
			gesammelt.Add(Item);
		}

		/// <summary>Fügt die mit AddOptimiert gesammelten Einträge in einem Schritt hinzu.</summary>
		public void ShowAddedListViewItems()
		{
			if (gesammelt.Count == 0)
				return;
			AddRange(gesammelt.ToArray());
			gesammelt.Clear();
		}

		public void Insert(int Index, ListViewItem Item)
		{
			list.Insert(Index, Item);
		}

		/// <summary>Fügt Item vor dem Eintrag Vorgänger ein.</summary>
		public void InsertBefore(ListViewItem Vorgänger, ListViewItem Item)
		{
			Insert(IndexOf(Vorgänger), Item);
		}

		public virtual void Remove(ListViewItem Item)
		{
			list.Remove(Item);
		}

		public virtual void RemoveAt(int Index)
		{
			list.RemoveAt(Index);
		}

		public virtual void Clear()
		{
			list.Clear();
		}

		/// <summary>Leert die Liste samt der noch nicht angezeigten, gesammelten Einträge.</summary>
		public void ClearALL()
		{
			gesammelt.Clear();
			Clear();
		}

		public int IndexOf(ListViewItem Item)
		{
			return list.IndexOf(Item);
		}

		public bool Contains(ListViewItem Item)
		{
			return list.Contains(Item);
		}

		public IEnumerator<ListViewItem> GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}

		// Als ICollection kopierbar (new ArrayList(SelectedItems) in EditableVirtualListView_OBSOLETE).
		void ICollection.CopyTo(System.Array Ziel, int Index)
		{
			foreach (ListViewItem item in this)
				Ziel.SetValue(item, Index++);
		}

		bool ICollection.IsSynchronized => false;

		object ICollection.SyncRoot => list.SyncRoot;

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
