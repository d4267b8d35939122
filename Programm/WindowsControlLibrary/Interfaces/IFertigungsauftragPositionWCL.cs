/*
 * Declares putting a produced quantity into stock and taking one out, each with serial, batch,
 * drawing and version numbers and dates. Only ProduktAuslagern returns a string.
 */
using DatabaseLibrary;

namespace WindowsControlLibrary.Interfaces
{
    public interface IFertigungsauftragPositionWCL
    {
        void ProduktEinlagern(decimal Menge, string Seriennr, string Chargennr, string Zeichnnr, string Versionnr, bool ErstesObjekt, ZephirDate MHD);
        string ProduktAuslagern(decimal Menge, string Seriennr, string Chargennr, string Zeichnnr, string Versionnr, ZephirDate DatumHerstellung, bool ErstesObjekt, ZephirDate DatumMHD);
    }
}
