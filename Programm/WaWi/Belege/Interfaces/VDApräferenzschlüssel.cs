/*
 * Models the origin markings as static EnumWrapper instances, each with an integer id, a
 * translated label and a separate one-letter Buchstabe. Values are reached by id through GetByID
 * or by letter through Buchstabe2Schlüssel. GetByID falls back to X when the lookup throws, and
 * Buchstabe2Schlüssel falls back to X when no letter matches. ToString shows the label via
 * Sprachtools.TranslateVar.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Belege.Interfaces
{
  /// <summary>
  /// Ursprungskennzeichnung
  /// </summary>
  public class VDApräferenzschlüssel : EnumWrapper
  {
    /// <summary>
    /// Werte nach VDA4913
    /// </summary>
    private VDApräferenzschlüssel(int id, string bez, string buchstabe)
      : base(id, bez)
    {
      // The letter is stored apart from the id, because the id is a running number from 0 to 8,
      // while the letter is what Buchstabe2Schlüssel compares against.
      this.buchstabe = buchstabe;
    }
    public static VDApräferenzschlüssel GetByID(int val)
    {
      // Any exception from the lookup or from the cast returns X (id 8), the same value used for
      // unrecognised letters.
      try
      {
        return (VDApräferenzschlüssel)EnumWrapper.GetByID(typeof(VDApräferenzschlüssel), val);
      }
      catch
      {
        return VDApräferenzschlüssel.X;
      }
    }

    public static VDApräferenzschlüssel[] GetValues()
    {
      return (VDApräferenzschlüssel[])EnumWrapper.GetValues(typeof(VDApräferenzschlüssel));
    }

    public static readonly VDApräferenzschlüssel G = new VDApräferenzschlüssel(0, Sprachtools.Translate("G - Ursprung EU"), Sprachtools.Translate("G"));
    public static readonly VDApräferenzschlüssel W = new VDApräferenzschlüssel(1, Sprachtools.Translate("W - Ursprung EG"), Sprachtools.Translate("W"));
    public static readonly VDApräferenzschlüssel F = new VDApräferenzschlüssel(2, Sprachtools.Translate("F - Finnland"), Sprachtools.Translate("F"));
    public static readonly VDApräferenzschlüssel C = new VDApräferenzschlüssel(3, Sprachtools.Translate("C - Schweiz"), Sprachtools.Translate("C"));
    public static readonly VDApräferenzschlüssel O = new VDApräferenzschlüssel(4, Sprachtools.Translate("O - Österreich"), Sprachtools.Translate("O"));
    public static readonly VDApräferenzschlüssel S = new VDApräferenzschlüssel(5, Sprachtools.Translate("S - Schweden"), Sprachtools.Translate("S"));
    public static readonly VDApräferenzschlüssel N = new VDApräferenzschlüssel(6, Sprachtools.Translate("N - Norwegen"), Sprachtools.Translate("N"));
    public static readonly VDApräferenzschlüssel I = new VDApräferenzschlüssel(7, Sprachtools.Translate("I - Island"), Sprachtools.Translate("I"));
    public static readonly VDApräferenzschlüssel X = new VDApräferenzschlüssel(8, Sprachtools.Translate("X - nicht überprüft"), Sprachtools.Translate("X"));

    private string buchstabe;

    public string Buchstabe { get { return this.buchstabe; } }

    /// <summary>
    /// Compares the input in turn with the translated upper-case and lower-case form of each
    /// letter, so "o" and "O" both give O, and a letter such as "Z" or a longer string ends in X.
    /// Because the match uses the same Translate calls that built the Buchstabe values, a changed
    /// translation changes both sides together.
    /// </summary>
    public static VDApräferenzschlüssel Buchstabe2Schlüssel(string buchstabe)
    {
      if (buchstabe == Sprachtools.Translate("G") || buchstabe == Sprachtools.Translate("g"))
        return VDApräferenzschlüssel.G;
      else if (buchstabe == Sprachtools.Translate("W") || buchstabe == Sprachtools.Translate("w"))
        return VDApräferenzschlüssel.W;
      else if (buchstabe == Sprachtools.Translate("F") || buchstabe == Sprachtools.Translate("f"))
        return VDApräferenzschlüssel.F;
      else if (buchstabe == Sprachtools.Translate("C") || buchstabe == Sprachtools.Translate("c"))
        return VDApräferenzschlüssel.C;
      else if (buchstabe == Sprachtools.Translate("O") || buchstabe == Sprachtools.Translate("o"))
        return VDApräferenzschlüssel.O;
      else if (buchstabe == Sprachtools.Translate("S") || buchstabe == Sprachtools.Translate("s"))
        return VDApräferenzschlüssel.S;
      else if (buchstabe == Sprachtools.Translate("N") || buchstabe == Sprachtools.Translate("n"))
        return VDApräferenzschlüssel.N;
      else if (buchstabe == Sprachtools.Translate("I") || buchstabe == Sprachtools.Translate("i"))
        return VDApräferenzschlüssel.I;
      else
        return VDApräferenzschlüssel.X;
    }

    public override string ToString()
    {
      return Sprachtools.TranslateVar(this.Bezeichnung);
    }
  }
}
