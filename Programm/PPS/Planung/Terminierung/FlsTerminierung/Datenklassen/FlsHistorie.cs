/*
 * Holds the context for planning against the history board: settings from PPSEinrichtung,
 * priorities, Werkbereiche, the history Plantafel and its closed allocations grouped by reserved
 * resource. Init derives a date window from IstZeitpunkt, going back the history days and forward
 * the planning days. It splits that window into five-day sections and loads the Einsatzplanung
 * resources for it. Constructing with Init false leaves all of this unset until Init is called.
 */
using Daten;
using Mgmt.EinsatzPlanung;
using PPS.Planung.Technologien.Kalkulation;
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.Interfaces;

namespace PPS.Planung.Terminierung.FlsTerminierung.Datenklassen;

public class FlsHistorie
{
    public FlsPlantafel FlsPlantafelHistorie { get; }

    public DateTime StartDatum { get; set; }

    public DateTime IstZeitpunkt => FlsPlantafelHistorie.ZeitBearbeitung;

    public DateTime EndeDatum { get; set; }

    /// <summary>
    /// Exclusive end of the window: Init sets EndeDatum to a date, so adding one day gives midnight
    /// after the last planned day.
    /// </summary>
    public DateTime EndeZeitpunkt => EndeDatum.AddDays(1);

    public int AbschnittCount { get; set; }

    public bool PlanungMitReservierung { get; set; }

    public bool PlanungMitSchichten { get; set; }

    public KalkTerminierung KalkTerminierung { get; } = new KalkTerminierung();

    public Dictionary<int, FlsPriorität> FlsPrioritätList { get; set; }

    public Dictionary<int, List<FlsZuordnung>> HistorieZuordnungen { get; set; }

    public Dictionary<int, PPS.Organisationseinheiten.Werkbereich> Werkbereiche { get; set; }

    private List<int> elementarRessourcenHeaderIDs;

    public List<int> ElementarRessourcenHeaderIDs
    {
        get
        {
            // Loaded once on first read, machine header IDs followed by worker header IDs; Init
            // does not reset it.
            if (elementarRessourcenHeaderIDs == null)
            {
                elementarRessourcenHeaderIDs = Enumerable.ToList(Enumerable.Concat(FlsLoader.LadeRessourcenHeaderIDs(FapTyp.Maschine), FlsLoader.LadeRessourcenHeaderIDs(FapTyp.Arbeitskraft)));
            }
            return elementarRessourcenHeaderIDs;
        }
    }

    public FlsPlantafel FlsPlantafelVorlage { get; set; }

    public EinsatzplanungListe EinsatzplanungListe { get; set; }

    public FlsHistorie(bool Init = true)
    {
        // Created in the constructor so that Init can load it; IstZeitpunkt reads this board's
        // ZeitBearbeitung.
        FlsPlantafelHistorie = new FlsPlantafel(this, FlsPlantafel.GetPlantafelID(PlantafelTyp.Historie));
        if (Init)
        {
            this.Init();
        }
    }

    public void Init(bool InitHistorieZuordnungen = true)
    {
        PPS.Einrichtung.PPSEinrichtung eINRICHTUNG = PPS.Einrichtung.PPSEinrichtung.GetEinrichtung();
        FlsPrioritätList = FlsPriorität.LoadAllFromEinrichtung();
        Werkbereiche = Enumerable.ToDictionary(PPS.Organisationseinheiten.Werkbereich.GetAlleWerkbereiche(null), (PPS.Organisationseinheiten.Werkbereich k) => k.ID, (PPS.Organisationseinheiten.Werkbereich v) => v);
        // Number of five-day sections over the whole window including today, e.g. 10 history days
        // and 12 planning days give (10+12+1)/5.0 = 4.6, rounded to 5.
        AbschnittCount = (int)Math.Round((eINRICHTUNG.FlsHistorieAnzahlTage + eINRICHTUNG.FlsPlanungAnzahlTage + 1) / 5.0, MidpointRounding.AwayFromZero);
        PlanungMitReservierung = eINRICHTUNG.FlsPlanungMitReservierung;
        PlanungMitSchichten = eINRICHTUNG.FlsPlanungMitSchichten;
        FlsPlantafelVorlage = new FlsPlantafel(this);
        // Runs before StartDatum and EndeDatum are computed from IstZeitpunkt further down.
        FlsPlantafelHistorie.Load(true, null);
        if (InitHistorieZuordnungen)
        {
            // Walks FA, FapAg, Belegung and Zuordnung, skipping FAs without FlsAuftrag and open
            // allocations. It groups by reserved resource and drops resources without a wrapped
            // element, keying each distinct list by RessourcenHeaderID.
            HistorieZuordnungen = FlsPlantafelHistorie.FlsFaDimension.Elemente
                .Where((FlsFertigungsauftrag w) => w.FlsAuftrag != null)
                .SelectMany((FlsFertigungsauftrag s) => s.FlsAuftrag.FlsFapAgList.Values)
                .SelectMany((FlsFapAg s) => s.FlsBelegungList)
                .SelectMany((FlsBelegung s) => s.FlsZuordnungList)
                .Where((FlsZuordnung w) => !w.IsOffen)
                .GroupBy((FlsZuordnung g) => g.RessourceReserviert)
                .Where((IGrouping<FlsRessource, FlsZuordnung> w) => w.Key.WrappedElement != null)
                .ToDictionary((IGrouping<FlsRessource, FlsZuordnung> k) => k.Key.WrappedElement.RessourcenHeaderID, (IGrouping<FlsRessource, FlsZuordnung> v) => v.Select((FlsZuordnung s) => s).Distinct().ToList());
        }
        else
        {
            HistorieZuordnungen = new Dictionary<int, List<FlsZuordnung>>();
        }
        // E.g. with IstZeitpunkt on day D, 10 history and 12 planning days: StartDatum D-10,
        // EndeDatum D+12.
        StartDatum = IstZeitpunkt.Date.AddDays(-eINRICHTUNG.FlsHistorieAnzahlTage);
        EndeDatum = IstZeitpunkt.Date.AddDays(eINRICHTUNG.FlsPlanungAnzahlTage);
        EinsatzplanungListe = new EinsatzplanungListe();
        // The Einsatzplanung range starts one day before StartDatum.
        EinsatzplanungListe.Init(StartDatum.AddDays(-1.0), EndeDatum);
        EinsatzplanungListe.LoadRessourcen(RessourceTyp.Maschine, null, null, 0, 0, false);
        EinsatzplanungListe.LoadRessourcen(RessourceTyp.Arbeitskraft, null, null, 0, 0, true);
        VerweisManager.SendMessage("FlsHistorie Inited");
    }

    public int GetAbschnittID(DateTime Datum)
    {
        // Counts whole five-day steps from StartDatum, e.g. D+7 gives 7/5.0 = 1.4, floor 1; D-1
        // gives -0.2, floor -1, so dates before the window give negative sections.
        return (int)Math.Floor((Datum.Date - StartDatum).TotalDays / 5.0);
    }

    public DateTime GetAbschnittStartDatum(int AbschnittID)
    {
        // Inverse of GetAbschnittID: section 1 starts five days after StartDatum.
        return StartDatum.AddDays(AbschnittID * 5);
    }
}
