using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WindowsControlLibrary.BaseControls.ListViewControl;

namespace WindowsControlLibrary.SpecialControls.TreeListView
{
	/// <summary>
	/// Liste mit Baumstruktur: jede Zeile (TreeListViewItem) kann Unterzeilen haben, die beim Aufklappen
	/// eingerückt unter ihr erscheinen. Aufgeklappt wird per Doppelklick (ExpandMethod) oder mit +/−
	/// bzw. Pfeil rechts/links; Pfeil links auf einer zugeklappten Zeile springt zum Elterneintrag.
	/// Sortiert wird je Ebene, so dass Unterzeilen unter ihrem Elterneintrag bleiben.
	/// </summary>
	[DesignerCategory("Form")]
	public class TreeListView : BaseListView
	{
		private readonly TreeListViewItemCollection items;
		private TreeListViewSelectedItems selectedItems;
		private int aktualisierung;
		private bool neuaufbauNötig;

		public TreeListView()
		{
			items = new TreeListViewItemCollection(this);
		}

		#region Eigenschaften

		/// <summary>Die Einträge der obersten Ebene.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new TreeListViewItemCollection Items => items;

		/// <summary>Alle Einträge aller Ebenen, von oben nach unten, auch die zugeklappten.</summary>
		[Browsable(false)]
		public IEnumerable<TreeListViewItem> ItemsRekursiv => items.SelectMany(i => i.MitNachkommen());

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new TreeListViewSelectedItems SelectedItems =>
			selectedItems ?? (selectedItems = new TreeListViewSelectedItems(((ListView)this).SelectedItems));

		/// <summary>Sortierung je Ebene (von SortBy gesetzt).</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IComparer TreeViewItemSorter { get; set; }

		/// <summary>Sortierung, wenn kein TreeViewItemSorter gesetzt ist.</summary>
		[DefaultValue(null)]
		public IComparer Comparer { get; set; }

		/// <summary>
		/// Sortierrichtung für <see cref="Sort"/>. Sie wird nicht an die Liste weitergegeben, die sonst ihre
		/// Zeilen selbst sortieren und damit die Unterzeilen von ihren Elterneinträgen trennen würde.
		/// </summary>
		[DefaultValue(SortOrder.None)]
		public new SortOrder Sorting { get; set; }

		[DefaultValue(TreeListViewExpandMethod.EntireItemDbleClck)]
		public TreeListViewExpandMethod ExpandMethod { get; set; } = TreeListViewExpandMethod.EntireItemDbleClck;

		/// <summary>Klappt ein Doppelklick eine aufgeklappte Zeile wieder zu?</summary>
		[DefaultValue(true)]
		public bool CollapseOnDblClick { get; set; } = true;

		/// <summary>Auswahl durch Aufziehen eines Rahmens.</summary>
		[DefaultValue(false)]
		public bool HasMarquee { get; set; }

		/// <summary>Wird gerade ein Text der Liste bearbeitet?</summary>
		[DefaultValue(false)]
		public bool InEdit { get; set; }

		/// <summary>Solange gesetzt, werden Änderungen der Einträge erst beim Zurücksetzen angezeigt.</summary>
		[DefaultValue(false)]
		public bool Updating
		{
			get { return aktualisierung > 0; }
			set
			{
				if (value == Updating)
					return;
				if (value)
					BeginUpdate();
				else
				{
					aktualisierung = 1;
					EndUpdate();
				}
			}
		}

		#endregion

		#region Methoden

		public new void BeginUpdate()
		{
			aktualisierung++;
			base.BeginUpdate();
		}

		public new void EndUpdate()
		{
			if (aktualisierung == 0)
				return;
			if (--aktualisierung == 0 && neuaufbauNötig)
				Neuaufbau();
			base.EndUpdate();
		}

		public new TreeListViewItem GetItemAt(int X, int Y) => base.GetItemAt(X, Y) as TreeListViewItem;

		public TreeListViewItem GetItemAt(Point Punkt) => GetItemAt(Punkt.X, Punkt.Y);

		public override void Empty()
		{
			items.Clear();
		}

		/// <summary>Sortiert jede Ebene für sich mit TreeViewItemSorter (oder Comparer, sonst nach Text).</summary>
		public new void Sort()
		{
			IComparer vergleich = TreeViewItemSorter ?? Comparer;
			if (vergleich == null)
			{
				if (Sorting == SortOrder.None)
					return;
				vergleich = new TextVergleich(Sorting == SortOrder.Ascending ? 1 : -1);
			}
			items.Sortieren(vergleich);
			Neuaufbau();
		}

		private sealed class TextVergleich : IComparer
		{
			private readonly int richtung;

			public TextVergleich(int Richtung) { richtung = Richtung; }

			public int Compare(object X, object Y) =>
				richtung * string.Compare((X as ListViewItem)?.Text, (Y as ListViewItem)?.Text, StringComparison.CurrentCulture);
		}

		public void ExpandAll()
		{
			BeginUpdate();
			try
			{
				foreach (TreeListViewItem item in items)
					item.ExpandAll();
				neuaufbauNötig = true;
			}
			finally
			{
				EndUpdate();
			}
		}

		public void CollapseAll()
		{
			BeginUpdate();
			try
			{
				foreach (TreeListViewItem item in ItemsRekursiv.Where(i => i.IsExpanded).ToList())
					item.Collapse();
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>Ein Eintrag ist in eine Ebene gekommen.</summary>
		internal void Eingefügt(TreeListViewItem Item)
		{
			if (!Item.IsVisible)
				return;
			// Am Ende der obersten Ebene genügt es, die Zeilen anzuhängen.
			if (aktualisierung == 0 && Item.Parent == null && items[items.Count - 1] == Item)
			{
				foreach (TreeListViewItem t in Sichtbare(Item))
					((ListView)this).Items.Add(t);
				return;
			}
			Neuaufbau();
		}

		/// <summary>Ein Eintrag ist aus seiner Ebene genommen worden.</summary>
		internal void Entfernt(TreeListViewItem Item)
		{
			foreach (TreeListViewItem t in Item.MitNachkommen())
				if (t.ListView == this)
					t.Remove();
		}

		private static IEnumerable<TreeListViewItem> Sichtbare(TreeListViewItem Item)
		{
			Item.IndentCount = Item.Level;
			yield return Item;
			if (!Item.IsExpanded || !Item.HasChildren)
				yield break;
			foreach (TreeListViewItem kind in Item.Items)
				foreach (TreeListViewItem t in Sichtbare(kind))
					yield return t;
		}

		/// <summary>Baut die angezeigten Zeilen aus dem Baum neu auf; die Auswahl bleibt erhalten.</summary>
		internal void Neuaufbau()
		{
			if (aktualisierung > 0)
			{
				neuaufbauNötig = true;
				return;
			}
			neuaufbauNötig = false;
			ListView.ListViewItemCollection zeilen = ((ListView)this).Items;
			List<ListViewItem> ausgewählt = ((ListView)this).SelectedItems.Cast<ListViewItem>().ToList();
			ListViewItem fokus = base.FocusedItem;
			base.BeginUpdate();
			try
			{
				zeilen.Clear();
				zeilen.AddRange(items.SelectMany(Sichtbare).ToArray());
				foreach (ListViewItem item in ausgewählt)
					if (item.ListView == this)
						item.Selected = true;
				if (fokus != null && fokus.ListView == this)
					fokus.Focused = true;
			}
			finally
			{
				base.EndUpdate();
			}
		}

		#endregion

		#region Bedienung

		protected override void OnDoubleClick(EventArgs e)
		{
			TreeListViewItem item = base.FocusedItem as TreeListViewItem;
			if (item != null && item.HasChildren && ExpandMethod != TreeListViewExpandMethod.None)
			{
				bool aufText = true;
				if (ExpandMethod == TreeListViewExpandMethod.ItemOnlyDbleClck)
				{
					ListViewHitTestInfo info = HitTest(PointToClient(MousePosition));
					aufText = info.Item == item && (info.SubItem == null || info.SubItem == item.SubItems[0]);
				}
				if (aufText)
				{
					if (!item.IsExpanded)
						item.Expand();
					else if (CollapseOnDblClick)
						item.Collapse();
				}
			}
			base.OnDoubleClick(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			TreeListViewItem item = base.FocusedItem as TreeListViewItem;
			if (item != null && !e.Control && !e.Alt)
			{
				switch (e.KeyCode)
				{
					case Keys.Add:
					case Keys.Right:
						if (item.HasChildren && !item.IsExpanded)
						{
							item.Expand();
							e.Handled = true;
						}
						break;
					case Keys.Subtract:
					case Keys.Left:
						if (item.IsExpanded)
						{
							item.Collapse();
							e.Handled = true;
						}
						else if (e.KeyCode == Keys.Left && item.Parent != null)
						{
							((ListView)this).SelectedItems.Clear();
							item.Parent.Selected = true;
							item.Parent.Focused = true;
							item.Parent.EnsureVisible();
							e.Handled = true;
						}
						break;
				}
			}
			if (!e.Handled)
				base.OnKeyDown(e);
		}

		#endregion
	}
}
