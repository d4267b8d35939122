/*
 * Preview row of a bulk recalculation, holding old and new purchase and sale prices per article.
 */
namespace WaWi.Artikel.Kalkulation
{
    public class Ergebnis
    {
        public int ArtikelID;
        public string ArtikelBezeichnung;
        public string Kalkulationsschema;
        public decimal OldEkp;
        public decimal NewEkp;
        public decimal[] OldVkp;
        public decimal[] NewVkp;
    }
}
