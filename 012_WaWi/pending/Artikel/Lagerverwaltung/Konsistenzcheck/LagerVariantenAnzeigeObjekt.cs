using WaWi.Artikel.Artikelstamm;

namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
    // Copy of the class at the end of src/.../Konsistenzcheck/Lagerkonsistenz.11.cs, for a build that leaves the
    // Lagerkonsistenz pieces out: Daten.Wawi.VerweisManager.ShowAuswahlPopup takes a list of it. Move into src only then.
    public class LagerVariantenAnzeigeObjekt
    {
        public int ID;
        public int LagerplatzID;
        public decimal Menge;
        public string Lagerplatzbez = "";
        public Variante Artikel;
    }
}
