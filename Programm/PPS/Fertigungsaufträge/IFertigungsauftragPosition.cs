/*
 * Declares the full contract of a Fertigungsauftrag position. It holds target and actual
 * quantities and times as WertEinheit values, a list of sub-positions, and read-only links to the
 * previous operation's position and to a TechnologiePosition. Its methods record time and report
 * quantities against an Arbeitskraft and a Maschine.
 */
using WindowsControlLibrary.SpecialControls.Einheiten;
using System.Collections.Generic;
using PPS.Planung.Technologien.PositionenUndCollections;




namespace PPS.Fertigungsaufträge
{
    public interface IFertigungsauftragPosition
    {
        string Bezeichnung { get; set; }
        /// <summary>
        /// Unlike the light interface, this list is settable and typed to the concrete
        /// FertigungsauftragPosition.
        /// </summary>
        List<FertigungsauftragPosition> UnterPositionen
        { get; set; }
        WertEinheit IstMenge
        { get; set; }
        WertEinheit SollGesamtmenge
        { get; set; }
        /// <summary>
        /// This quantity is get-only, so implementers must derive it rather than accept it from
        /// callers.
        /// </summary>
        WertEinheit SollMengeLautVorhergehendemAG
        {
            get;
        }

        WertEinheit SollGutmenge
        { get; set; }

        WertEinheit IstAusschuss
        { get; set; }
        WertEinheit Nacharbeit
        { get; set; }

        WertEinheit IstMehrmenge
        { get; set; }

        WertEinheit IstzeitTWP
        { get; set; }

        WertEinheit SollzeitTWP
        { get; set; }

        WertEinheit IstzeitTMP
        { get; set; }

        WertEinheit SollzeitTMP
        { get; set; }

        WertEinheit IstzeitTS
        { get; set; }

        WertEinheit SollzeitTS
        { get; set; }

        WertEinheit SollMengeFF
        { get; set; }

        FertigungsauftragPosition VorgängerArbeitsgangFAP
        {
            get;
        }

        TechnologiePosition TechPosition
        {
            get;
        }

        int AusschussgrundID
        { get; set; }        

        void SetModified();

        /// <summary>
        /// One duration is booked for both an Arbeitskraft and a Maschine, and the bool rüst flag
        /// is passed along with it.
        /// </summary>
        void ZeitErfassen(WertEinheit dauer, PPS.Ressourcen.Mitarbeiter.Arbeitskraft arbeitskraft, PPS.Ressourcen.Maschinen.Maschine maschine, bool rüst);

        void MengenMelden(WertEinheit zurückgemeldet, WertEinheit ausschuss, WertEinheit mehrmenge, WertEinheit nacharbeit, PPS.Ressourcen.Mitarbeiter.Arbeitskraft arbeitskraft, PPS.Ressourcen.Maschinen.Maschine maschine);

        /// <summary>
        /// This overload adds only a trailing int agID to the otherwise identical parameter list.
        /// </summary>
        void MengenMelden(WertEinheit zurückgemeldet, WertEinheit ausschuss, WertEinheit mehrmenge, WertEinheit nacharbeit, PPS.Ressourcen.Mitarbeiter.Arbeitskraft arbeitskraft, PPS.Ressourcen.Maschinen.Maschine maschine, int agID);
    }
}
