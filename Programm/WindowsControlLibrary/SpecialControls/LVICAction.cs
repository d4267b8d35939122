namespace WindowsControlLibrary.SpecialControls
{
	/// <summary>
	/// Änderungscodes der <see cref="ListViewItemCollection2"/>: negativ ein entfernter Eintrag, 0 geleert, 1 hinzugefügt
	/// (so wertet FenvitoVirtualListView_OBSOLETE.OnLVItemCollChanged sie aus).
	/// </summary>
	internal static class LVICAction
	{
		public const int RemoveItem = -1;
		public const int RemoveIndex = -2;
		public const int Clear = 0;
		public const int ListAdd = 1;
	}
}
