/*
 * Immutable positional record of ID, Bezeichnung and Nummer, constructed in that argument order.
 */
namespace Daten.Pps.Berichte.Spezialberichte;

public record LightweightArtikel(int ID, string Bezeichnung, string Nummer);
