namespace WindowsControlLibrary.SpecialControls.TreeListView
{
	/// <summary>Womit der Benutzer einen Eintrag der TreeListView auf- und zuklappt.</summary>
	public enum TreeListViewExpandMethod
	{
		/// <summary>Doppelklick irgendwo auf die Zeile.</summary>
		EntireItemDbleClck,
		/// <summary>Doppelklick auf den Text der ersten Spalte.</summary>
		ItemOnlyDbleClck,
		/// <summary>Nur mit der Tastatur (+/-, Pfeil rechts/links).</summary>
		None
	}
}
