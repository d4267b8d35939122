using System;

namespace UpdateLibrary
{
	/// <summary>
	/// Eine Sicht der Referenzstruktur (N) und ihr Gegenstück in der Datenbank (A).
	/// </summary>
	public struct View_Paar
	{
		public ViewDef N, A;
		public StatusTag Tag;
	}
}
