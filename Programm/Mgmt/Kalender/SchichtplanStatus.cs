/*
 * Holds the three planning states of a shift plan as a fixed set of EnumWrapper instances, each
 * pairing a numeric ID with a translated label.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace Mgmt.Kalender
{
  public class SchichtplanStatus : EnumWrapper
  {
    private SchichtplanStatus(int val, string bez) :
      base(val, bez, null)
    { }
    public static readonly SchichtplanStatus Planung = new SchichtplanStatus(0, Sprachtools.Translate("In Planung"));
    public static readonly SchichtplanStatus Gesperrt = new SchichtplanStatus(1, Sprachtools.Translate("Gesperrt"));
    public static readonly SchichtplanStatus Aktiv = new SchichtplanStatus(2, Sprachtools.Translate("Aktiv"));
    public static SchichtplanStatus[] GetValues()
    {
      return (SchichtplanStatus[])GetValues(typeof(SchichtplanStatus));
    }
    /// <summary>
    /// Looks up the matching instance by its numeric ID through the shared EnumWrapper lookup and
    /// casts it to this type.
    /// </summary>
    public static SchichtplanStatus GetByID(int val)
    {
      return (SchichtplanStatus)GetByID(typeof(SchichtplanStatus), val);
    }
  }
}
