namespace WindowsControlLibrary.SpecialControls.TreeListView
{
	/// <summary>Ein Eintrag einer TreeListView, wie ihn die Fachlogik sieht: Daten (Tag), Elterneintrag und Ebene.</summary>
	public interface ITreeListViewItem
	{
		object Tag { get; set; }

		/// <summary>Der übergeordnete Eintrag; null auf der obersten Ebene.</summary>
		TreeListViewItem Parent { get; }

		/// <summary>0 auf der obersten Ebene, 1 für deren Kinder usw.</summary>
		int Level { get; }

		/// <summary>Die untergeordneten Einträge.</summary>
		TreeListViewItemCollection Items { get; }
	}
}
