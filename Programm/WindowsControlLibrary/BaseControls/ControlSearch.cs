namespace WindowsControlLibrary.BaseControls
{
	/// <summary>Richtung, in der ein Splitter das benachbarte Control seines Elternelements sucht.</summary>
	public enum ControlSearch
	{
		Top,
		Bottom,
		Left,
		Right
	}
}
