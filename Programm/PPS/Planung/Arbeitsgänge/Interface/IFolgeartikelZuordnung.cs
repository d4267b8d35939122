/*
 * Read-only view of an assignment of a Variante as Artikel. It carries fixed and variable
 * WertEinheit quantities, a MatBgBezug, Nummer, Bezeichnung, an optional flag and an
 * EigenleistungID. No member has a setter.
 */
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WaWi.Artikel.Artikelstamm;
using PPS.Enumerations;




namespace PPS.Planung.Arbeitsgänge.Interface
{
    public interface IFolgeartikelZuordnung
    {
        WertEinheit MengeFix
        { get; }

        WertEinheit MengeVar
        { get; }

        Variante Artikel
        { get; }

        MatBgBezug MaterialBaugruppenBezug
        { get; }

        string Nummer
        { get; }

        string Bezeichnung
        { get; }
        bool IsOptional
        { get; }
        int EigenleistungID
        { get; }
    }
}
