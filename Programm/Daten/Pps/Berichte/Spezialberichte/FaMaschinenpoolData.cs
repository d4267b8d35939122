using System;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace Daten.Pps.Berichte.Spezialberichte
{
    /// <summary>
    /// Represents the data structure for Fertigungsauftrag (FA) Maschinenpool report.
    /// This record encapsulates all necessary information for displaying production order data
    /// in machine pool reports, including order details, quantities, inventory status, and delivery information.
    /// </summary>
    public record FaMaschinenpoolData(
          int FaID
        , FertigungsauftragArt FaArt
        , FertigungsauftragStatus FaStatus
        , int FaNr
        , FertigungsauftragArt ParentFaArt
        , int? ParentFaNr
        , string Artikelnr
        , string Artikelnr2
        , string Artikelbezeichnung
        , string Artikelbezeichnung2
        , string KundeNr
        , string Kundenbezeichnung
        , DateTime? Lieferfrist
        , DateTime? EingesteuertAm
        , WertEinheit Sollmenge
        , WertEinheit Zusatzmenge
        , WertEinheit Istmenge
        , WertEinheit Mehrmenge
        , decimal FertigZu
        , string AgReferenzdaten
        , string Materialbezeichnung
        , string Materialbezeichnung2
        , decimal Bestand
        , WaWiEinheit VkEinheit
        , int[] MaschinenpoolIDs
        );
}
