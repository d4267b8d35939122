/*
 * Declares one lookup that returns IDs in an untyped ArrayList, so callers must cast.
 */
using System.Collections;

namespace WindowsControlLibrary.Interfaces
{
	public interface IBaugruppenPosition
	{
		ArrayList GetOberTechIds(int BAGArtID, bool FA);
	}
}
