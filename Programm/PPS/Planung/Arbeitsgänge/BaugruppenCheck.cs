/*
 * Recursive searches through a technology's positions and the technologies of their assembly
 * positions, so nested assemblies are checked at any depth.
 */
using System.Windows.Forms;
using PPS.Planung.Technologien;

namespace PPS.Planung.Arbeitsgänge
{
	public class BaugruppenCheck
	{
		/// <summary>
		/// True if a position's work step ID matches, or if a recursive call finds it in an
		/// assembly's technology; once found, further assembly subtrees are skipped.
		/// </summary>
		public static bool IsAgInTech(Arbeitsgang ag, Technologie tech)
		{
			if(ag == null || tech == null)return false;
			bool res = false;

			foreach (PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition tp in tech.Positioncollection)
			{
				if(tp.Arbeitsgang.ID == ag.ID)res = true;
				else
				{
					foreach(PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung.BaugruppenPosition bp in tp.BaugruppenCollection)
					{
						if(!res)
							res = IsAgInTech(ag,bp.Technologie);
					}
				}
			}

			return res;
		}

		public static bool IsTechInBGTech(Technologie obertech, Technologie baugr)
		{
			// A null in either argument, including an assembly position without a technology, ends
			// that branch as false.
			if(obertech == null || baugr == null)return false;
			bool res = false;


			// Matching is by Nummer, so obertech is searched for inside baugr and its nested
			// assemblies.
			if(obertech.Nummer == baugr.Nummer)res = true;
			else
			{
				foreach (PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition tp in baugr.Positioncollection)
				{
					foreach(PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung.BaugruppenPosition bp in tp.BaugruppenCollection)
					{
						if(!res)
							res = IsTechInBGTech(obertech,bp.Technologie);
					}
				}
			}

			return res;
		}
	}
}
