/*
 * Extends IPosition with text-module data, format types and an index; Text is read-only while Rtf
 * is settable, so through this interface only the Rtf form can be written.
 */
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Belege;
using WaWi.Belege.Base;
using WindowsControlLibrary.Belege;

namespace WaWi.Belege.Interfaces
{
    public interface ITextPosition : IPosition
    {
        Vertragsstatus VertragsStatus { get; set; }

        int TextBausteinID { get; set; }

        string Bezeichnung { get; set; }

        string Text { get; }

        string Rtf { get; set; }

        FormatPositionsTyp FormatPositionsTyp { get; set; }

        FormatLiniePositionsTyp FormatLiniePositionsTyp { get; set; }

        int Index { get; set; }

        bool isDruckPrioText();
    }
}
