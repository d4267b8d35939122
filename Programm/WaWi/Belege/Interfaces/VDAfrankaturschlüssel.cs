/*
 * Supplies the fixed set of Frankatur keys for a VDA delivery note as static instances of an
 * EnumWrapper subclass, each pairing an integer id with a translated label. GetByID and GetValues
 * resolve values through EnumWrapper by this type, and ToString shows the label through
 * Sprachtools.TranslateVar.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Belege.Interfaces
{
  /// <summary>
  /// Frankaturschlüssel für VDA-Lieferschein
  /// </summary>
  public class VDAfrankaturschlüssel : EnumWrapper

  {
    /// <summary>
    /// Werte nach VDA4913
    /// </summary>
    private VDAfrankaturschlüssel(int id, string bez)
      : base(id, bez)
    {
    }

    public static VDAfrankaturschlüssel GetByID(int val)
    {
      // Any exception from the lookup or from the cast is caught, and Kein (id 0) is returned in
      // its place, so no exception reaches the caller.
      try
      {
        return (VDAfrankaturschlüssel)EnumWrapper.GetByID(typeof(VDAfrankaturschlüssel), val);
      }
      catch
      {
        return VDAfrankaturschlüssel.Kein;
      }
    }

    public static VDAfrankaturschlüssel[] GetValues()
    {
      return (VDAfrankaturschlüssel[])EnumWrapper.GetValues(typeof(VDAfrankaturschlüssel));
    }

    public static readonly VDAfrankaturschlüssel Kein = new VDAfrankaturschlüssel(0, Sprachtools.Translate("kein"));
    public static readonly VDAfrankaturschlüssel Frei = new VDAfrankaturschlüssel(1, Sprachtools.Translate("frei"));
    public static readonly VDAfrankaturschlüssel FreiBestimmungsort = new VDAfrankaturschlüssel(2, Sprachtools.Translate("frei Bestimmungsort"));
    public static readonly VDAfrankaturschlüssel FreiHaus = new VDAfrankaturschlüssel(3, Sprachtools.Translate("frei Haus"));
    public static readonly VDAfrankaturschlüssel FreiDeutscheGrenze = new VDAfrankaturschlüssel(4, Sprachtools.Translate("frei deutsche Grenze"));
    public static readonly VDAfrankaturschlüssel FreiEmpfangsspediteur = new VDAfrankaturschlüssel(5, Sprachtools.Translate("frei Empfangsspediteur"));
    public static readonly VDAfrankaturschlüssel AbWerk = new VDAfrankaturschlüssel(6, Sprachtools.Translate("ab Werk"));
    /// <summary>
    /// Sonderfrankatur uses id 99, leaving a gap after 6; ids 7 to 98 have no value here.
    /// </summary>
    public static readonly VDAfrankaturschlüssel Sonderfrankatur = new VDAfrankaturschlüssel(99, Sprachtools.Translate("Sonderfrankatur"));

    public override string ToString()
    {
      return Sprachtools.TranslateVar(this.Bezeichnung);
    }
  }
}
