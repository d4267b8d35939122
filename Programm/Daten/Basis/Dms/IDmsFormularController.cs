namespace Daten.Basis.Dms
{
    /// <summary>
    /// Steuerung des DMS-Fensters, die der ecoDMS-Client beim Archivieren neuer Dokumente nur weiterreicht.
    /// </summary>
    public interface IDmsFormularController
    {
    }
}
