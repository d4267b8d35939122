/*
 * Implemented by types that return a movement object for a given stock-history area.
 */
namespace WaWi.Artikel.Lagerverwaltung.Lagerhistory
{
    public interface ILagerbewegung
    {
        Bewegungsobjekt GetBewegungsObjekt(Bewegungsbereich bereich);
    }
}
