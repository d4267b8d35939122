/*
 * Use of the customer catalog: off, search only, or also accepted as input.
 */
namespace WaWi.Artikel.Kundenkatalog
{
    public enum KundenkatalogVerwenden
    {
        Nein,
        NurSuche,
        AlsEingabeZulassen
    }
}
