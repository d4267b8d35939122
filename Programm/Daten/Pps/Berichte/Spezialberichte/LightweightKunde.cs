/*
 * Immutable positional record of ID, Nummer and Bezeichnung; Nummer comes first here, unlike
 * LightweightArtikel.
 */
namespace Daten.Pps.Berichte.Spezialberichte;

public record LightweightKunde(int ID, string Nummer, string Bezeichnung);
