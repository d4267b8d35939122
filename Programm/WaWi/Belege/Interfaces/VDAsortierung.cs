/*
 * Sort keys for IVDAreader.SortiertNach; numbered implicitly from 0, so inserting a member shifts
 * every later value.
 */
namespace WaWi.Belege.Interfaces
{
    public enum VDAsortierung
    {
        MatNr,
        Auftragsnummer,
        Artikelnummer,
        Artikelbezeichnung,
        WerkAbSt,
        Menge,
        Liefertermin,
        Belegnummer,
        Positionsnummer,
        Importiert
    }
}
