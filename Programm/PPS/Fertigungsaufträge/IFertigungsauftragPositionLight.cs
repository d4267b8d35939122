/*
 * Declares a reduced position contract. It keeps the quantity and time WertEinheit values and adds
 * a FapTyp, a PositionsNummer and several int IDs.
 */
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;
using System.Collections.Generic;
using PPS.Planung.Technologien.PositionenUndCollections;




namespace PPS.Fertigungsaufträge
{
    public interface IFertigungsauftragPositionLight
    {
        string Bezeichnung
        { get; set; }

        /// <summary>
        /// The list is get-only and holds IFertigungsauftragPositionLight, so implementers own the
        /// instance and callers can only change its contents.
        /// </summary>
        List<IFertigungsauftragPositionLight> UnterPositionen
        { get; }

        WertEinheit IstMenge
        { get; set; }

        WertEinheit SollGesamtmenge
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

        /// <summary>
        /// Unlike the full interface, TechPosition is settable here and exists next to the separate
        /// TechPosID.
        /// </summary>
        TechnologiePosition TechPosition
        { get; set; }

        FapTyp Typ
        { get; set; }

        string PositionsNummer
        { get; set; }

        int TechPosID
        { get; set; }

        int KomponentenID
        { get; set; }

        int TechPosMatZuordnungID
        { get; set; }

        int ID
        {
            get;
            set;
        }
    }
}
