/*
 * Display filter over price rules: all, fixed prices, discounts, surcharges, or discounts together
 * with surcharges.
 */
namespace WaWi.Artikel.Rabatte
{
    public enum AnzeigeFilter
    {
        Alle,
        Festpreise,
        Rabatte,
        Aufschläge,
        RabatteUndAufschläge
    }
}
