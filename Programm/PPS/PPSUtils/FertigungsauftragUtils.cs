/*
 * Finds the entry of a FertigungsauftragPosition's TechPosition that belongs to it. For
 * FapTyp.Material it searches MaterialCollection by MatZuOrdnungID. For FapTyp.Technologie it
 * searches BaugruppenCollection by the WaWiArtikel's VariantenID.
 */
using PPS.Fertigungsaufträge;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using WindowsControlLibrary.Interfaces;

namespace PPS.PPSUtils
{
	class FertigungsauftragUtils
	{
		public static MatZuordnungBase GetMatZuordnungsBase(FertigungsauftragPosition FAP)
		{
			if (FAP.TechPosition != null)
			{
				if (FAP.Typ == FapTyp.Material && FAP.TechPosition.MaterialCollection.Count > 0)
				{
					foreach (MaterialPosition pos in FAP.TechPosition.MaterialCollection)
					{
						if (pos.MatZuOrdnungID == FAP.TechPosMatZuordnungID) return pos;
					}
				}
				else if (FAP.Typ == FapTyp.Technologie && FAP.TechPosition.BaugruppenCollection.Count > 0)
				{
					foreach (BaugruppenPosition pos in FAP.TechPosition.BaugruppenCollection)
					{
						if (pos.VariantenID == FAP.WaWiArtikel.VariantenID) return pos;
					}
				}
			}
			// Reached when TechPosition is null, Typ is another value, the matching collection is
			// empty or no ID matches; if IDs repeat, the first match is returned.
			return null;
		}
	}
}
