using System;

namespace UpdateLibrary
{
	/// <summary>
	/// Stellen im Update-Skript, an denen die Stufen aus Support (Slots 0 bis 6) und die
	/// Skripte der Tabelle scripts eingefügt werden, in der Reihenfolge des Updates.
	/// </summary>
	public enum DLLPosition
	{
		BeforeStructural_CheckOut = 0,
		BeforeStructural_Begin = 1,
		BeforeStructural_End = 2,
		Structural_Finish = 3,
		BeforeKeyCreation = 4,
		BeforeKeys_n_FKeyCreation = 5,
		After_FinishUpdate = 6,
	}
}
