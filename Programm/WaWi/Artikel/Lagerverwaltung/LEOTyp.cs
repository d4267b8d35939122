using DatabaseLibrary;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Lagerverwaltung
{
    /// <summary>
    /// Explicit values, 0 for stock and 1 for withdrawal for a production order.
    /// </summary>
    public enum LEOTyp
    {
        Bestand = 0,
        EntnahmeFürFA = 1,

        /// <summary>Objekte, die auf ihrem Lagerplatz liegen (keinem Fertigungsauftrag zugeordnet): Bestand.</summary>
        Lagerplatzgebunden = Bestand,

        /// <summary>Die auf einem Lagerplatz eingelagerten Objekte, aus denen die Materialentnahme vorschlägt: Bestand.</summary>
        EinlagerungAufLagerplatz = Bestand,

        /// <summary>Objekte, die einer Fertigungsauftragsposition zugeordnet sind (leo.FapID gesetzt).</summary>
        Auftragsgebunden = EntnahmeFürFA
    }
}
