/*
 * Pairs one technology position with its in-house resources; callers start from a list or a single
 * resource and add more without repeating a resource ID.
 */
using System.Collections.Generic;

namespace PPS.Planung.Technologien.PositionenUndCollections
{
	public class TechnologiePositionRessourcenWrapper
	{
		public List<PPS.Planung.Arbeitsgänge.EigenleistungRessourcen> ELRessourcen;
		public TechnologiePosition TechPosition;

		public TechnologiePositionRessourcenWrapper(List<PPS.Planung.Arbeitsgänge.EigenleistungRessourcen> elressourcen, TechnologiePosition techPosition)
		{
			this.ELRessourcen = elressourcen;
			this.TechPosition = techPosition;
		}

		public TechnologiePositionRessourcenWrapper(PPS.Planung.Arbeitsgänge.EigenleistungRessourcen elr, TechnologiePosition techPosition)
		{
			this.ELRessourcen = new List<PPS.Planung.Arbeitsgänge.EigenleistungRessourcen>();
			this.ELRessourcen.Add(elr);
			this.TechPosition = techPosition;
		}

		public void AddEigenleistungRessource(PPS.Planung.Arbeitsgänge.EigenleistungRessourcen elr)
		{
			// A resource whose Ressource.ID is already listed is skipped, so entries added here
			// stay unique by ID.
			foreach (PPS.Planung.Arbeitsgänge.EigenleistungRessourcen elrExists in this.ELRessourcen)
				if (elrExists.Ressource.ID == elr.Ressource.ID)
					return;

			this.ELRessourcen.Add(elr);
		}
	}
}
