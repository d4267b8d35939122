/*
 * Three document states; Verschoben, value 0, is the default.
 */
namespace Daten.Dokumentenverwaltung
{
    public enum DokumentStatus { Verschoben, Kopiert, DMS }
}
