/*
 * Lists the kinds of change that can be recorded as the eStatus of a history entry. The entries
 * fall into groups for whole records, fields, positions and keys. Entries are declared by group,
 * not in ID order. HistoryEntry.Änderungsgrund builds its text from the matching value and throws
 * InvalidOperationException for any value it does not handle. A new value therefore needs a case
 * there as well.
 */
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WindowsControlLibrary.Änderungsverfolgung
{
  public class Änderungsstatus : EnumWrapper
  {
    /// <summary>
    /// These IDs are written to history.eStatus and read back through GetByID, so changing one
    /// alters how stored entries are interpreted. The display names are translated once, when the
    /// type initialises.
    /// </summary>
    public static readonly Änderungsstatus DatensatzErstellt = new Änderungsstatus(0, Globalization.Sprachtools.Translate("Datensatz erstellt"));
    public static readonly Änderungsstatus DatensatzGelöscht = new Änderungsstatus(6, Globalization.Sprachtools.Translate("Datensatz gelöscht"));
    public static readonly Änderungsstatus DatensatzKopiert = new Änderungsstatus(7, Globalization.Sprachtools.Translate("Datensatz kopiert"));

    public static readonly Änderungsstatus FeldGeändert = new Änderungsstatus(1, Globalization.Sprachtools.Translate("Feld geändert"));
    public static readonly Änderungsstatus FeldGeändertUnbekannt = new Änderungsstatus(2, Globalization.Sprachtools.Translate("Feld unbekannt geändert"));

    public static readonly Änderungsstatus PositionHinzugefügt = new Änderungsstatus(3, Globalization.Sprachtools.Translate("Position hinzugefügt"));
    public static readonly Änderungsstatus PositionGelöscht = new Änderungsstatus(4, Globalization.Sprachtools.Translate("Position gelöscht"));
    public static readonly Änderungsstatus PositionGeändert = new Änderungsstatus(5, Globalization.Sprachtools.Translate("Position geändert"));

    public static readonly Änderungsstatus SchlüsselAusgeliehen = new Änderungsstatus(8, Globalization.Sprachtools.Translate("Schlüssel ausgeliehen"));
    public static readonly Änderungsstatus SchlüsselZurückgegeben = new Änderungsstatus(9, Globalization.Sprachtools.Translate("Schlüssel zurückgegeben"));
    public static readonly Änderungsstatus SchlüsselAusgebucht = new Änderungsstatus(10, Globalization.Sprachtools.Translate("Schlüssel ausgebucht"));
    public static readonly Änderungsstatus SchlüsselHinzugefügt = new Änderungsstatus(11, Globalization.Sprachtools.Translate("Schlüssel hinzugefügt"));
    public static readonly Änderungsstatus SchlüsselEntfernt = new Änderungsstatus(12, Globalization.Sprachtools.Translate("Schlüssel entfernt"));

    private Änderungsstatus(int id, string bez)
      : base(id, bez)
    {

    }

    /// <summary>
    /// Maps a stored eStatus number back to its static instance by looking it up in the EnumWrapper
    /// base for this type.
    /// </summary>
    public static Änderungsstatus GetByID(int val)
    {
      return (Änderungsstatus)GetByID(typeof(Änderungsstatus), val);
    }
    public static Änderungsstatus[] GetValues()
    {
      return (Änderungsstatus[])GetValues(typeof(Änderungsstatus));
    }
  }
}
