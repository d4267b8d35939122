/*
 * Holds the usage keys for the VDA form as static EnumWrapper instances. Each one combines an
 * integer id, a translated label and a separate translated code letter exposed through Code.
 * Lookup by id goes through EnumWrapper with this type and falls back to Serie, and ToString
 * returns the label via Sprachtools.TranslateVar.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Belege.Interfaces
{
  /// <summary>
  /// Verwendungsschlüssel für VDA-Schein
  /// </summary>
  public class VDAverwendungsschlüssel : EnumWrapper
  {
    /// <summary>
    /// Werte nach VDA4913
    /// </summary>
    private VDAverwendungsschlüssel(int id, string bez, string code)
      : base(id, bez)
    {
      this.code = code;
    }

    /// <summary>
    /// The code letter is independent of the id and is not always the label's initial:
    /// Serie_und_Ersatz has U, Erstmuster M, Muster Y and Sonstige X.
    /// </summary>
    private string code;

    public static VDAverwendungsschlüssel GetByID(int val)
    {
      try
      {
        return (VDAverwendungsschlüssel)EnumWrapper.GetByID(typeof(VDAverwendungsschlüssel), val);
      }
      catch
      {
        // The fallback for any exception is Serie (id 0), not Sonstige, so an unreadable id is
        // treated as series use.
        return VDAverwendungsschlüssel.Serie;
      }
    }

    public static VDAverwendungsschlüssel[] GetValues()
    {
      return (VDAverwendungsschlüssel[])EnumWrapper.GetValues(typeof(VDAverwendungsschlüssel));
    }

    public static readonly VDAverwendungsschlüssel Serie = new VDAverwendungsschlüssel(0, Sprachtools.Translate("Serie"), Sprachtools.Translate("S"));
    public static readonly VDAverwendungsschlüssel Ersatz_allgemein = new VDAverwendungsschlüssel(1, Sprachtools.Translate("Ersatz allgemein"), Sprachtools.Translate("E"));
    public static readonly VDAverwendungsschlüssel Serie_und_Ersatz = new VDAverwendungsschlüssel(2, Sprachtools.Translate("Serie und Ersatz"), Sprachtools.Translate("U"));
    public static readonly VDAverwendungsschlüssel Versuch = new VDAverwendungsschlüssel(3, Sprachtools.Translate("Versuch"), Sprachtools.Translate("V"));
    public static readonly VDAverwendungsschlüssel Pilot = new VDAverwendungsschlüssel(4, Sprachtools.Translate("Pilot"), Sprachtools.Translate("P"));
    public static readonly VDAverwendungsschlüssel Zusatzbedarf = new VDAverwendungsschlüssel(5, Sprachtools.Translate("Zusatzbedarf"), Sprachtools.Translate("Z"));
    public static readonly VDAverwendungsschlüssel Erstmuster = new VDAverwendungsschlüssel(6, Sprachtools.Translate("Erstmuster"), Sprachtools.Translate("M"));
    public static readonly VDAverwendungsschlüssel Muster = new VDAverwendungsschlüssel(7, Sprachtools.Translate("Muster"), Sprachtools.Translate("Y"));
    public static readonly VDAverwendungsschlüssel Sonstige = new VDAverwendungsschlüssel(8, Sprachtools.Translate("Sonstige"), Sprachtools.Translate("X"));

    public override string ToString()
    {
      return Sprachtools.TranslateVar(this.Bezeichnung);
    }

    /// <summary>
    /// Read-only; it returns the letter passed to the constructor, which was translated once when
    /// the static field was created.
    /// </summary>
    public string Code { get { return this.code; } }
  }
}
