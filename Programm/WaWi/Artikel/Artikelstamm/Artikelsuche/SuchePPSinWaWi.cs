/*
 * Numbered from 1, so the default value 0 names no member.
 */
namespace WaWi.Artikel.Artikelstamm.Artikelsuche
{
    public enum SuchePPSinWaWi
    {
        Alle = 1,
        nurTechnologie = 2,
        nurMaterial = 3
    }
}
