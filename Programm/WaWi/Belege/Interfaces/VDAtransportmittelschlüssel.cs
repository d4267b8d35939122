/*
 * Lists the means-of-transport keys for a VDA delivery note as static EnumWrapper instances, each
 * with an integer id and a translated label. GetByID and GetValues resolve them through
 * EnumWrapper by this type, and ToString shows the label through Sprachtools.TranslateVar.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Belege.Interfaces
{
  /// <summary>
  /// Transportmittelschlüssel für VDA-Lieferschein
  /// </summary>
  public class VDAtransportmittelschlüssel : EnumWrapper
  {
    /// <summary>
    /// Werte nach VDA4913 
    /// </summary>
    private VDAtransportmittelschlüssel(int id, string bez)
      : base(id, bez)
    {
    }

    public static VDAtransportmittelschlüssel GetByID(int val)
    {
      // When the lookup or the cast throws, the result is Kein (id 0, labelled "nicht gesetzt"),
      // so an unusable stored id reads as an unset key rather than as an error.
      try
      {
        return (VDAtransportmittelschlüssel)EnumWrapper.GetByID(typeof(VDAtransportmittelschlüssel), val);
      }
      catch
      {
        return VDAtransportmittelschlüssel.Kein;
      }
    }

    public static VDAtransportmittelschlüssel[] GetValues()
    {
      return (VDAtransportmittelschlüssel[])EnumWrapper.GetValues(typeof(VDAtransportmittelschlüssel));
    }

    /// <summary>
    /// The ids jump from 2 to 6, so 3, 4 and 5 have no value here; they only resolve through the
    /// fallback in GetByID if the lookup throws for them.
    /// </summary>
    public static readonly VDAtransportmittelschlüssel Kein = new VDAtransportmittelschlüssel(0, Sprachtools.Translate("nicht gesetzt"));
    public static readonly VDAtransportmittelschlüssel KfzKennzeichen = new VDAtransportmittelschlüssel(1, Sprachtools.Translate("KFZ-Kennzeichen"));
    public static readonly VDAtransportmittelschlüssel BorderoNummer = new VDAtransportmittelschlüssel(2, Sprachtools.Translate("Bordero-Nummer"));
    public static readonly VDAtransportmittelschlüssel StückgutNummer = new VDAtransportmittelschlüssel(6, Sprachtools.Translate("Stückgut-Nummer"));
    public static readonly VDAtransportmittelschlüssel ExpressNummer = new VDAtransportmittelschlüssel(7, Sprachtools.Translate("Express-Nummer"));
    public static readonly VDAtransportmittelschlüssel WaggonNummer = new VDAtransportmittelschlüssel(8, Sprachtools.Translate("Waggon-Nummer"));
    public static readonly VDAtransportmittelschlüssel PostpaketNummer = new VDAtransportmittelschlüssel(9, Sprachtools.Translate("Postpaket-Nr."));
    public static readonly VDAtransportmittelschlüssel Flugnummer = new VDAtransportmittelschlüssel(10, Sprachtools.Translate("Flugnummer"));
    public static readonly VDAtransportmittelschlüssel Schiffsname = new VDAtransportmittelschlüssel(11, Sprachtools.Translate("Schiffsname"));

    public override string ToString()
    {
      return Sprachtools.TranslateVar(this.Bezeichnung);
    }
  }
}
