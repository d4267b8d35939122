/*
 * Sorts production order positions by their position number through one shared
 * PositionsnummernComparer; nulls come first, and the same reference or two nulls compare equal
 * before any number is read.
 */
using System.Collections.Generic;

namespace PPS.Fertigungsaufträge
{
	/// <summary>
	/// Standardsortierung der Fertigungsauftragspositionen: nach Positionsnummer (<see cref="PositionsnummernComparer"/>).
	/// </summary>
	public class FertigungsauftragPositionComparer : IComparer<IFertigungsauftragPositionLight>
	{
		private static readonly PositionsnummernComparer nummern = new PositionsnummernComparer();

		public int Compare(IFertigungsauftragPositionLight x, IFertigungsauftragPositionLight y)
		{
			if (ReferenceEquals(x, y)) return 0;
			if (x == null) return -1;
			if (y == null) return 1;
			return nummern.Compare(x.PositionsNummer, y.PositionsNummer);
		}
	}
}
