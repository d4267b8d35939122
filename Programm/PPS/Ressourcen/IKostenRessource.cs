/*
 * Describes a resource as a cost object. It extends IPPSKostenobjekt with a read-only ID, links to
 * an Anlagengut and a Kostenstelle, and settable running times, floor space, current, other and
 * maintenance costs, useful lives and acquisition figures. A read-only History and Werkbereich
 * complete it.
 */
using PPS.Planung.Technologien.Logging;
using WindowsControlLibrary.SpecialControls.Einheiten;
using PPS.Organisationseinheiten;
using PPS.Planung;

namespace PPS.Ressourcen
{
    public interface IKostenRessource:IPPSKostenobjekt
    {
        int ID
        { get; }
        AnlagenBuchhaltung.AnlagenGüter.Anlagengut AnlagenGut
        { get; set; }

        FiBuModul.Kostenstelle.Kostenstelle KST
        { get; set; }

        /// <summary>
        /// Runtime and area figures are WertEinheit values, while the cost, value and rate figures
        /// below are plain decimals and the useful lives and Anschaffungsjahr are int.
        /// </summary>
        WertEinheit LaufzeitTageProJahr
        { get; set; }

        WertEinheit RüstenStundenProTag
        { get; set; }

        WertEinheit BearbeitenStundenProTag
        { get; set; }

        WertEinheit FlächenBedarfQm
        { get; set; }

        decimal StromRüsten
        { get; set; }

        decimal StromBearbeiten
        { get; set; }

        decimal SonstigeKostenStundeRüsten
        { get; set; }

        decimal SonstigeKostenStundeBearbeiten
        { get; set; }

        decimal SonstigeKostenJahr
        { get; set; }

        decimal InstandhaltungKostenJahr
        { get; set; }

        /// <summary>
        /// Two separate useful lives are kept, a kalkulatorisch one and a bilanziell one.
        /// </summary>
        int NutzungsdauerKalkulatorisch
        { get; set; }

        int NutzungsdauerBilanziell
        { get; set; }

        int Anschaffungsjahr
        { get; set; }

        decimal Anschaffungskosten
        { get; set; }

        decimal Wiederbeschaffungskosten
        { get; set; }

        decimal Schrottwert
        { get; set; }

        decimal Zinssatz
        { get; set; }

        /// <summary>
        /// History and Werkbereich are get-only, so implementers decide how they are supplied.
        /// </summary>
        HistoryLogHelper History
        { get; }

        Werkbereich Werkbereich
        { get; }
    }
}
