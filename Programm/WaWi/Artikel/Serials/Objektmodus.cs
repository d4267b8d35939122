/*
 * How stock objects are tracked: not at all, or by serial, batch or drawing number.
 */
namespace WaWi.Artikel.Serials
{
    public enum Objektmodus
    {
        kein = 0,
        Seriennummern = 1,
        Chargennummern = 2,
        Zeichnungsnummern = 3,
    }
}
