/*
 * A plain data holder for one stock movement: identifying texts, the linked position and storage
 * single objects, the moved quantity with its unit, a remaining quantity, and a position ID. It
 * has no behaviour. Its string properties start as empty strings, Einheit starts as
 * WaWiEinheit.StandardEinheit, and the two object references start null.
 */
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Belege.Serials;

using WindowsControlLibrary.SpecialControls.Einheiten;

namespace Daten.Wawi.Artikel.Gebindeverwaltung
{
    public class BewegungsMengeObjekt
    {
        public string ArtikelNummer { get; set; } = string.Empty;
        public string Bezeichnung { get; set; } = string.Empty;
        public string ChargenNummer { get; set; } = string.Empty;
        public WaWi.Belege.Serials.IPositionsEinzelObjekt PositionEinzelObjekt { get; set; }
        public LagerEinzelobjekt LagerEinzelObjekt { get; set; }
        public decimal MengeBewegung { get; set; }
        public WaWiEinheit Einheit { get; set; } = WaWiEinheit.StandardEinheit;
        public decimal RestMenge { get; set; }
        public string SerienNummer { get; set; } = string.Empty;
        public string Typ { get; set; } = string.Empty;
        
        public string ZeichnungsNummer { get; set; }= string.Empty;

        public int PositionID { get; set; }
    }
}
