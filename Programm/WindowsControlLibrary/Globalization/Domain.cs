/*
 * Defines a fixed set of Domain instances as static fields, each with a numeric ID and a name
 * passed through Sprachtools.TranslateDom with the System domain when the type initialises.
 * Lookups by ID and the list of all values go through the EnumWrapper base, keyed by the Domain
 * type. Prefix and Name both read the stored Bezeichnung, so they return the translated text
 * rather than the literal passed in the declaration.
 */
using WindowsControlLibrary.Base;

namespace WindowsControlLibrary.Globalization
{
  public class Domain : EnumWrapper
  {
    private Domain(int ID, string Bez)
      : base(ID, Bez) { }

    /// <summary>
    /// Declared first, so the names below are translated with it; its own name is translated while
    /// it is still null.
    /// </summary>
    public static readonly Domain System = new Domain(8, Sprachtools.TranslateDom(System, "System"));
    /// <summary>
    /// Static initialisers run in textual order, so System is already set when these lines run; the
    /// IDs do not follow declaration order. Fibu (3) and fibu (4) are separate entries whose names
    /// differ only in case.
    /// </summary>
    public static readonly Domain Artikel = new Domain(1, Sprachtools.TranslateDom(System, "Artikel"));
    public static readonly Domain Belege = new Domain(2, Sprachtools.TranslateDom(System, "Belege"));
    public static readonly Domain Fibu = new Domain(3, Sprachtools.TranslateDom(System, "Fibu"));
    public static readonly Domain fibu = new Domain(4, Sprachtools.TranslateDom(System, "fibu"));
    public static readonly Domain Frei = new Domain(0, Sprachtools.TranslateDom(System, "Ohne"));
    public static readonly Domain handheld = new Domain(13, Sprachtools.TranslateDom(System, "handheld"));
    public static readonly Domain leitstand = new Domain(14, Sprachtools.TranslateDom(System, "leitstand"));
    public static readonly Domain Logistik = new Domain(10, Sprachtools.TranslateDom(System, "Logistik"));
    public static readonly Domain Kunden = new Domain(5, Sprachtools.TranslateDom(System, "Kunden"));
    public static readonly Domain personal = new Domain(9, Sprachtools.TranslateDom(System, "personal"));
    public static readonly Domain PPS = new Domain(6, Sprachtools.TranslateDom(System, "PPS"));
    public static readonly Domain Rechte = new Domain(7, Sprachtools.TranslateDom(System, "Rechte"));
    public static readonly Domain WaWi = new Domain(15, Sprachtools.TranslateDom(System, "WaWi"));
    public static readonly Domain Marketing = new Domain(16, Sprachtools.TranslateDom(System, "Marketing"));
    public static readonly Domain Zeit = new Domain(11, Sprachtools.TranslateDom(System, "Zeit"));
    public static readonly Domain zLA = new Domain(12, Sprachtools.TranslateDom(System, "zephirLocalizableAttribute"));

    /// <summary>
    /// Frei (ID 0) has no prefix. Every other domain uses the first character of its stored name;
    /// for example, Artikel gives 'A' if its name is left untranslated.
    /// </summary>
    public char? Prefix { get => this.ID == 0 ? null : this.Bezeichnung[0]; }
    public string Name { get => this.Bezeichnung; }

    public static Domain GetByID(int Val)
    {
      // The base lookup returns an EnumWrapper, which is cast back to Domain here.
      return (Domain)EnumWrapper.GetByID(typeof(Domain), Val);
    }

    public static Domain[] GetValues()
    {
      return (Domain[])EnumWrapper.GetValues(typeof(Domain));
    }
  }
}
