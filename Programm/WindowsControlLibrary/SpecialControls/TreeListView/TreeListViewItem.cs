using System.Collections.Generic;
using System.Windows.Forms;

namespace WindowsControlLibrary.SpecialControls.TreeListView
{
	/// <summary>
	/// Eine Zeile der TreeListView mit eigenen Unterzeilen. Angezeigt wird sie, wenn alle ihre Elterneinträge
	/// aufgeklappt sind, eingerückt um ihre Ebene.
	/// </summary>
	public class TreeListViewItem : ListViewItem, ITreeListViewItem
	{
		private TreeListViewItemCollection items;
		private bool isExpanded;

		public TreeListViewItem()
		{
		}

		public TreeListViewItem(string Text) : base(Text)
		{
		}

		public TreeListViewItem(string Text, int ImageIndex) : base(Text, ImageIndex)
		{
		}

		public TreeListViewItem(string[] Texte) : base(Texte)
		{
		}

		/// <summary>Die untergeordneten Einträge.</summary>
		public TreeListViewItemCollection Items => items ?? (items = new TreeListViewItemCollection(this));

		/// <summary>Hat der Eintrag Unterzeilen?</summary>
		public bool HasChildren => items != null && items.Count > 0;

		/// <summary>Der übergeordnete Eintrag; null auf der obersten Ebene.</summary>
		public TreeListViewItem Parent { get; internal set; }

		/// <summary>Die Sammlung, in der der Eintrag steht (die des Elterneintrags oder die oberste der Liste).</summary>
		internal TreeListViewItemCollection Sammlung { get; set; }

		/// <summary>0 auf der obersten Ebene, 1 für deren Kinder usw.</summary>
		public int Level => Parent == null ? 0 : Parent.Level + 1;

		/// <summary>Die Stelle des Eintrags unter seinen Geschwistern (nicht die Zeile in der Liste).</summary>
		public new int Index => Sammlung?.IndexOf(this) ?? -1;

		/// <summary>Die Liste, in der der Eintrag steht.</summary>
		public TreeListView TreeListView => Sammlung?.Liste;

		public bool IsExpanded => isExpanded;

		/// <summary>Steht der Eintrag als Zeile in der Liste (alle Elterneinträge aufgeklappt)?</summary>
		public bool IsVisible => TreeListView != null && (Parent == null || (Parent.IsExpanded && Parent.IsVisible));

		public void Expand()
		{
			if (isExpanded)
				return;
			isExpanded = true;
			TreeListView?.Neuaufbau();
		}

		public void Collapse()
		{
			if (!isExpanded)
				return;
			isExpanded = false;
			TreeListView?.Neuaufbau();
		}

		/// <summary>Klappt den Eintrag und alle Unterzeilen auf.</summary>
		public void ExpandAll()
		{
			TreeListView liste = TreeListView;
			liste?.BeginUpdate();
			try
			{
				isExpanded = true;
				foreach (TreeListViewItem kind in Items)
					kind.ExpandAll();
			}
			finally
			{
				liste?.EndUpdate();
			}
		}

		/// <summary>Der Eintrag und alle Unterzeilen, von oben nach unten.</summary>
		public IEnumerable<TreeListViewItem> MitNachkommen()
		{
			yield return this;
			if (items == null)
				yield break;
			foreach (TreeListViewItem kind in items)
				foreach (TreeListViewItem t in kind.MitNachkommen())
					yield return t;
		}

		/// <summary>Klappt die Elterneinträge auf und rollt die Zeile in den sichtbaren Bereich.</summary>
		public new void EnsureVisible()
		{
			for (TreeListViewItem p = Parent; p != null; p = p.Parent)
				if (!p.IsExpanded)
					p.Expand();
			if (ListView != null)
				base.EnsureVisible();
		}
	}
}
