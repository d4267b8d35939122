/*
 * Grouping level for showing stock objects, from whole article down to single places, or
 * automatic.
 */
namespace WaWi.Artikel.Serials
{
    public enum LagerObjekteDarstellung
    {
        ArtikelZusammenfassen,
        LagerorteZusammenfassen,
        LagerbereicheZusammenfassen,
        LagerplätzeEinzeln,
        Automatisch
    }

}
