using System;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using PPS.Planung.Technologien;


namespace PPS.Fertigungsaufträge.Disposition.Programmgesteuert
{
	/// <summary>
	/// Helper for withdrawal proposals of one work step. Stock-kept materials and sub-assemblies
	/// that are bought or not made in-house are handled; all others are skipped.
	/// </summary>
	public class EntnahmevorschlagHilfsklasse
	{

	
		/// <summary>
		/// Berechnet die noch verbrauchbaren Mengen zwischen dem Bedarf und der bereits eingetragenen
		/// Entnahmevorschläge.
		/// </summary>
		/// <param name="arbeitsgangFap">Das betroffene Arbeitsgang Fertigungsauftragsposition</param>
		/// <param name="tech">Die betroffene Technologie (nicht mehr benötigt)</param>
		/// <param name="auftrag">Der Fertigungsauftrag</param>
		/// <param name="perAG">Indikator, ob auf Arbeitsgangebene die von/bis-Termine der Reservierungen gesetzt werden sollen</param>
		public static EntnahmevorschlagCollection FehlendeMengenBerechnen(
			EntnahmevorschlagCollection evc,
			FertigungsauftragPosition arbeitsgangFap,
			Technologie tech,
			Fertigungsauftrag auftrag,
			bool perAG)
		{
			// Returns only new proposals for the shortfall; the proposals passed in are left
			// unchanged and not included in the result.
			TechnologiePosition agPos = arbeitsgangFap.TechPosition;
			EntnahmevorschlagCollection evc2=new EntnahmevorschlagCollection();
			DateTime? von=null;
			// Without perAG, von stays null and the new proposals carry no needed-by date.
			if (perAG)
			{
				DateTime? bis;
				auftrag.TerminierungManager.GetAgStartEnde(agPos.ID, out von, out bis);
			}
			foreach (MaterialPosition matPos in agPos.MaterialCollection)
			{
				if (matPos.Lagerführung)
				{
					FertigungsauftragPosition matFap=FindMatFap(matPos.MatZuOrdnungID, arbeitsgangFap);
					// Open need is target total minus good quantity already produced minus all
					// proposals already entered, e.g. 10 - 3 - 4 = 3 still to reserve.
					WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit reservierungsMenge=matFap.SollGesamtmenge;
					if(matFap.IstGutmenge != null)
					{
						// von gesamtbedarf ist schon etwas produziert worden, diese stellt kein Bedarf dar
						reservierungsMenge -= matFap.IstGutmenge;	
					}
					// Every proposal with the same assignment ID counts, so several partial
					// proposals for one material add up.
					foreach (Entnahmevorschlag evm in evc)
					{
						if (evm.MatPosID == matPos.MatZuOrdnungID)
						{
							reservierungsMenge -= evm.Menge;
						}
					}
					// Zero or negative remainders yield no proposal, so over-covered positions are
					// simply left as they are.
					if (reservierungsMenge.Wert>0)
					{
						// Fehlmenge ist aufgetreten und muss zusätzlich reserviert werden
						int lagerPlatzID = matPos.LagerplatzIDVerifizieren();
						Entnahmevorschlag evm=new Entnahmevorschlag(matPos.VariantenID,lagerPlatzID,matFap.ID,reservierungsMenge,matPos.MatZuOrdnungID);
						evm.BenötigtBis_NONDB=von;
						evc2.Add(evm);
					}
				}
			}
			foreach (BaugruppenPosition matPos in agPos.BaugruppenCollection)
			{
				// Sub-assemblies are reserved from stock when they cannot be made in-house or can
				// be bought.
				if (!matPos.CanEigenleistung || matPos.CanEinkauf)
				{
					FertigungsauftragPosition matFap=FindMatFap(matPos.MatZuOrdnungID, arbeitsgangFap);
					WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit reservierungsMenge=matFap.SollGesamtmenge;
					if(matFap.IstGutmenge != null)
					{
						// von gesamtbedarf ist schon etwas produziert worden, diese stellt kein Bedarf dar
						reservierungsMenge -= matFap.IstGutmenge;	
					}
					foreach (Entnahmevorschlag evm in evc)
					{
						if (evm.MatPosID == matPos.MatZuOrdnungID)
						{
							reservierungsMenge -= evm.Menge;
						}
					}
					if (reservierungsMenge.Wert>0)
					{
						// Fehlmenge ist aufgetreten und muss zusätzlich reserviert werden
						int lagerPlatzID = matPos.LagerplatzIDVerifizieren();
						Entnahmevorschlag evm=new Entnahmevorschlag(matPos.VariantenID,lagerPlatzID,matFap.ID,reservierungsMenge,matPos.MatZuOrdnungID);
						evm.BenötigtBis_NONDB=von;
						evc2.Add(evm);
					}
				}
			}

			return evc2;
		}

		/// <summary>
		/// Überprüft, ob im übergebenen Entnahmevorschlag anstehende Mengen abzuarbeiten sind.
		/// </summary>
		/// <param name="evc">Die Liste der zugeordneten Entnahmevorschläge</param>
		/// <param name="arbeitsgangFap">Der betroffene Arbeitsgang</param>
		/// <param name="tech">Die Technologie, zu der der Arbeitsgang gehört</param>
		/// <param name="auftrag">Der betroffene Auftrag</param>
		public static bool ExistierenFehlendeMengen(
			EntnahmevorschlagCollection evc,
			FertigungsauftragPosition arbeitsgangFap,
			Technologie tech,
			Fertigungsauftrag auftrag)
		{
			// Same calculation as FehlendeMengenBerechnen, but stops at the first shortfall found.
			TechnologiePosition agPos = arbeitsgangFap.TechPosition;
			foreach (MaterialPosition matPos in agPos.MaterialCollection)
			{
				if (matPos.Lagerführung)
				{
					FertigungsauftragPosition matFap=FindMatFap(matPos.MatZuOrdnungID, arbeitsgangFap);
					WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit reservierungsMenge=matFap.SollGesamtmenge;
					if(matFap.IstGutmenge != null)
					{
						// von gesamtbedarf ist schon etwas produziert worden, diese stellt kein Bedarf dar
						reservierungsMenge -= matFap.IstGutmenge;	
					}
					foreach (Entnahmevorschlag evm in evc)
					{
						if (evm.MatPosID == matPos.MatZuOrdnungID)
						{
							reservierungsMenge -= evm.Menge;
						}
					}
					if (reservierungsMenge.Wert>0)
					{
						// Fehlmenge ist aufgetreten und muss zusätzlich reserviert werden
						return true;
					}
				}
			}
			foreach (BaugruppenPosition matPos in agPos.BaugruppenCollection)
			{
				if (!matPos.CanEigenleistung || matPos.CanEinkauf)
				{
					FertigungsauftragPosition matFap=FindMatFap(matPos.MatZuOrdnungID, arbeitsgangFap);
					WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit reservierungsMenge=matFap.SollGesamtmenge;
					if(matFap.IstGutmenge != null)
					{
						// von gesamtbedarf ist schon etwas produziert worden, diese stellt kein Bedarf dar
						reservierungsMenge -= matFap.IstGutmenge;	
					}
					foreach (Entnahmevorschlag evm in evc)
					{
						if (evm.MatPosID == matPos.MatZuOrdnungID)
						{
							reservierungsMenge -= evm.Menge;
						}
					}
					if (reservierungsMenge.Wert>0)
					{
						// Fehlmenge ist aufgetreten und muss zusätzlich reserviert werden
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Stellt die Fertigungsauftragsposition eines Materials/einer Baugruppe im Verhältnis zum Arbeitsgang
		/// bereit.
		/// </summary>
		/// <param name="techPosMatZuordnungID">ID der Material- oder Baugruppenzuordnung in der Technologie</param>
		/// <param name="agFap">Die Fertigungsauftragsposition des Arbeitsgangs</param>
		private static FertigungsauftragPosition FindMatFap(int techPosMatZuordnungID, FertigungsauftragPosition agFap)
		{
			// Linear search over the work step's direct sub-positions; the first match wins.
			var fapm=agFap.UnterPositionen;
			foreach (FertigungsauftragPosition fap in fapm)
			{
				if (fap.TechPosMatZuordnungID == techPosMatZuordnungID)
				{
					return fap;
				}
			}
			// Throws when no sub-position matches, so every material or sub-assembly of the step
			// must have a production order position.
			throw new ApplicationException(Sprachtools.Translate("Es existiert ein Missmatch der Fertigungsauftrags-ID"));
		}
	}
}
