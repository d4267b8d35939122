using System;
using System.Collections;
using System.Collections.Generic;

namespace WindowsControlLibrary.SpecialControls.TreeListView
{
	/// <summary>
	/// Die Einträge einer Ebene: die oberste Ebene einer TreeListView oder die Unterzeilen eines Eintrags.
	/// Jede Änderung wird in die angezeigten Zeilen der Liste übernommen.
	/// </summary>
	public class TreeListViewItemCollection : IEnumerable<TreeListViewItem>
	{
		private readonly List<TreeListViewItem> liste = new List<TreeListViewItem>();
		private readonly TreeListView baum;
		private readonly TreeListViewItem elter;

		internal TreeListViewItemCollection(TreeListView Baum)
		{
			baum = Baum;
		}

		internal TreeListViewItemCollection(TreeListViewItem Elter)
		{
			elter = Elter;
		}

		/// <summary>Die Liste, zu der die Ebene gehört (null für Unterzeilen eines noch nicht eingefügten Eintrags).</summary>
		internal TreeListView Liste => baum ?? elter?.TreeListView;

		public int Count => liste.Count;

		public TreeListViewItem this[int Index] => liste[Index];

		public bool Contains(TreeListViewItem Item) => liste.Contains(Item);

		public int IndexOf(TreeListViewItem Item) => liste.IndexOf(Item);

		public TreeListViewItem Add(string Text) => Add(new TreeListViewItem(Text));

		public TreeListViewItem Add(TreeListViewItem Item)
		{
			Insert(liste.Count, Item);
			return Item;
		}

		public void AddRange(IEnumerable<TreeListViewItem> Items)
		{
			TreeListView l = Liste;
			l?.BeginUpdate();
			try
			{
				foreach (TreeListViewItem item in Items)
					Add(item);
			}
			finally
			{
				l?.EndUpdate();
			}
		}

		/// <summary>Fügt NewItem vor dem Eintrag Item ein (an das Ende, wenn Item nicht in dieser Ebene steht).</summary>
		public void InsertBefore(TreeListViewItem Item, TreeListViewItem NewItem)
		{
			int index = liste.IndexOf(Item);
			Insert(index < 0 ? liste.Count : index, NewItem);
		}

		public void Insert(int Index, TreeListViewItem Item)
		{
			if (Item == null)
				throw new ArgumentNullException(nameof(Item));
			// Ein Eintrag steht immer nur an einer Stelle.
			Item.Sammlung?.Remove(Item);
			Item.Parent = elter;
			Item.Sammlung = this;
			liste.Insert(Index, Item);
			Liste?.Eingefügt(Item);
		}

		public bool Remove(TreeListViewItem Item)
		{
			if (Item == null || !liste.Remove(Item))
				return false;
			TreeListView l = Liste;
			Item.Sammlung = null;
			Item.Parent = null;
			l?.Entfernt(Item);
			return true;
		}

		public void RemoveAt(int Index) => Remove(liste[Index]);

		public void Clear()
		{
			if (liste.Count == 0)
				return;
			foreach (TreeListViewItem item in liste)
			{
				item.Sammlung = null;
				item.Parent = null;
			}
			liste.Clear();
			Liste?.Neuaufbau();
		}

		/// <summary>Sortiert die Ebene und alle Unterebenen.</summary>
		internal void Sortieren(IComparer Vergleich)
		{
			liste.Sort((a, b) => Vergleich.Compare(a, b));
			foreach (TreeListViewItem item in liste)
				if (item.HasChildren)
					item.Items.Sortieren(Vergleich);
		}

		public IEnumerator<TreeListViewItem> GetEnumerator() => liste.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => liste.GetEnumerator();
	}
}
