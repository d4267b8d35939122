/*
 * Defines the country codes for the VDA form as static instances of an EnumWrapper subclass, each
 * with an integer id and a translated country name. Lookup by id and the list of all values both
 * go through EnumWrapper with this type. When the lookup by id throws, the result is anderesLand
 * instead of an exception. ToString returns the name run through Sprachtools.TranslateVar.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Belege.Interfaces
{
  /// <summary>
  /// Ländercodes im VDA-Schein
  /// </summary>
  public class VDAländerschlüssel : EnumWrapper

  {
    /// <summary>
    /// Werte nach VDA4913
    /// </summary>
    private VDAländerschlüssel(int id, string bez)
      : base(id, bez)
    {
    }

    public static VDAländerschlüssel GetByID(int val)
    {
      // For example, 9 is not declared below; if the lookup throws for it, the caller receives
      // anderesLand (999) rather than an error.
      try
      {
        return (VDAländerschlüssel)EnumWrapper.GetByID(typeof(VDAländerschlüssel), val);
      }
      catch
      {
        return VDAländerschlüssel.anderesLand;
      }
    }

    public static VDAländerschlüssel[] GetValues()
    {
      return (VDAländerschlüssel[])EnumWrapper.GetValues(typeof(VDAländerschlüssel));
    }

    /// <summary>
    /// The ids are not consecutive: 1 to 8, then 10, 11, 30, 36, 38, 64, 400, 404, 432 and 999.
    /// Values must therefore be found by id and never used as array indexes.
    /// </summary>
    public static readonly VDAländerschlüssel Frankreich = new VDAländerschlüssel(1, Sprachtools.Translate("Frankreich"));
    public static readonly VDAländerschlüssel Belgien = new VDAländerschlüssel(2, Sprachtools.Translate("Belgien"));
    public static readonly VDAländerschlüssel Niederlande = new VDAländerschlüssel(3, Sprachtools.Translate("Niederlande"));
    public static readonly VDAländerschlüssel Deutschland = new VDAländerschlüssel(4, Sprachtools.Translate("Deutschland"));
    public static readonly VDAländerschlüssel Italien = new VDAländerschlüssel(5, Sprachtools.Translate("Italien"));
    public static readonly VDAländerschlüssel England = new VDAländerschlüssel(6, Sprachtools.Translate("England"));
    public static readonly VDAländerschlüssel Irland = new VDAländerschlüssel(7, Sprachtools.Translate("Irland"));
    public static readonly VDAländerschlüssel Dänemark = new VDAländerschlüssel(8, Sprachtools.Translate("Dänemark"));
    public static readonly VDAländerschlüssel Portugal = new VDAländerschlüssel(10, Sprachtools.Translate("Portugal"));
    public static readonly VDAländerschlüssel Spanien = new VDAländerschlüssel(11, Sprachtools.Translate("Spanien"));
    public static readonly VDAländerschlüssel Schweden = new VDAländerschlüssel(30, Sprachtools.Translate("Schweden"));
    public static readonly VDAländerschlüssel Schweiz = new VDAländerschlüssel(36, Sprachtools.Translate("Schweiz"));
    public static readonly VDAländerschlüssel Österreich = new VDAländerschlüssel(38, Sprachtools.Translate("Österreich"));
    public static readonly VDAländerschlüssel Ungarn = new VDAländerschlüssel(64, Sprachtools.Translate("Ungarn"));
    public static readonly VDAländerschlüssel USA = new VDAländerschlüssel(400, Sprachtools.Translate("USA"));
    public static readonly VDAländerschlüssel Kanada = new VDAländerschlüssel(404, Sprachtools.Translate("Kanada"));
    public static readonly VDAländerschlüssel Japan = new VDAländerschlüssel(432, Sprachtools.Translate("Japan"));
    public static readonly VDAländerschlüssel anderesLand = new VDAländerschlüssel(999, Sprachtools.Translate("anderes Land"));


    /// <summary>
    /// The label was already translated once with Sprachtools.Translate when the static field was
    /// created; TranslateVar is applied again each time the text is shown.
    /// </summary>
    public override string ToString()
    {
      return Sprachtools.TranslateVar(this.Bezeichnung);
    }
  }
}
