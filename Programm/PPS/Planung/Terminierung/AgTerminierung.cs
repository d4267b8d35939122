using System;
using System.Linq;
using Mgmt = Daten.Mgmt;
using PPS.Fertigungsaufträge;
using WindowsControlLibrary.Globalization;
using PPS.Planung.Terminierung;
using DatabaseLibrary;
using PPS.Planung.Terminierung.FlsTerminierung;
using PPS.Planung.Terminierung.FlsTerminierung.Datenklassen;

namespace PPS.Planung.Terminierung
{
  /// <summary>
  /// Klasse die den Terminierungstyp und seine Ergebnisse für einen AG registriert.
  /// </summary>
  public class AgTerminierung
  {
    /// <summary>
    /// Ermittelt das Parent Element
    /// </summary>
    public FaTerminierung TerminierungBase { get; }

    /// <summary>
    /// ID des Arbeitsganges
    /// </summary>
    public int FapAgID { get; }

    /// <summary>
    /// ID der Technologieposition
    /// </summary>
    public int TechPosID { get; }

    /// <summary>
    /// Ermittelt oder setzt die Start-AuftragsTerminierung
    /// </summary>
    public DateTime? AgStart { get; set; }

    /// <summary>
    /// Setzt oder ermittelt die End- AuftragsTerminierung
    /// </summary>
    public DateTime? AgEnde { get; set; }

    /// <summary>
    /// Erstellt die Selektion für Abfragen von Terminierungsdaten
    /// </summary>
    /// <returns></returns>
    public static string GetTerminierungSelection()
    {
      // Three sources united into one shape (FapAgID, dtStart, dtEnde, eTerminierungsart). For the
      // Fls source, only bookings on productive planning boards count, and start and end are the
      // earliest and latest of all bookings of one step; UNION also removes identical rows.
      return $" SELECT FapAgID, min(dtBruttoStart) as dtStart, max(dtBruttoEnde) as dtEnde, {Terminierungsart.Fls.ID} as eTerminierungsart from flsbelegung bl" +
             $" JOIN flsauftrag at on at.FlsAuftragID = bl.FlsAuftragID JOIN flsplantafel pt on pt.FlsPlantafelID = at.FlsPlantafelID WHERE pt.ePlantafelTyp = {PlantafelTyp.PlanungProduktiv.ID} GROUP BY bl.FapAgID UNION" +
             $" SELECT fapid as FapAgID, DateStart as dtStart, DateEnde as dtEnde, {Terminierungsart.Grob.ID} as eTerminierungsart FROM grobterminierungposition UNION" +
             $" SELECT fapid as FapAgID, DateStart as dtStart, DateEnde as dtEnde, {Terminierungsart.Kw.ID} as eTerminierungsart FROM kwterminierungposition";
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="TerminierungBase"></param>
    /// <param name="FapAgID"></param>
    /// <param name="TechPosID"></param>
    public AgTerminierung(FaTerminierung TerminierungBase, int FapAgID, int TechPosID)
    {
      // The back reference lets a step reach its order-level scheduling; AgStart and AgEnde stay
      // null until they are set.
      this.TerminierungBase = TerminierungBase;
      this.FapAgID = FapAgID;
      this.TechPosID = TechPosID;
    }
  }
}
