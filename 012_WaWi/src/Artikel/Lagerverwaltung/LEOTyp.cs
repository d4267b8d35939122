using DatabaseLibrary;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Lagerverwaltung
{
    /// <summary>
    /// Explicit values, 0 for stock and 1 for withdrawal for a production order.
    /// </summary>
    public enum LEOTyp
    {
        Bestand = 0,
        EntnahmeFürFA = 1
    }
}
