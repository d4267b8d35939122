using System.Collections.Generic;

namespace PPS.Fertigungsaufträge
{
	/// <summary>
	/// Standardsortierung für Fertigungsauftragspositionen (Positionsnummer); null steht vor jeder Position.
	/// </summary>
	public class GenericFertigungsauftragPositionComparer : IComparer<FertigungsauftragPosition>
	{
		private static readonly FertigungsauftragPositionComparer comparer = new FertigungsauftragPositionComparer();

		public int Compare(FertigungsauftragPosition x, FertigungsauftragPosition y) => comparer.Compare(x, y);
	}
}
