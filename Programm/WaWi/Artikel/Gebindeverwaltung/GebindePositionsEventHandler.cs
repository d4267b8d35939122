/*
 * Event signature that delivers container position data in GebindePositionsEventArgs.
 */
namespace WaWi.Artikel.Gebindeverwaltung
{
    public delegate void GebindePositionsEventHandler(object sender, GebindePositionsEventArgs args);
}
