/*
 * Source of the cost price: purchase price or manufacturing costs.
 */
namespace WaWi.Artikel.Kalkulation
{
    public enum SelbstkostenpreisQuelle
    {
        Einkaufspreis,
        Herstellkosten
    }
}
