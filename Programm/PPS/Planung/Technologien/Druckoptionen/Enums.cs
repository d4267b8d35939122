using System;
using System.Windows.Forms;

using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Globalization;
using Daten;

namespace PPS.Planung.Technologien.Druckoptionen {
  /// <summary>
  /// Druckoptionen des Techdruckes.<br></br>
  /// Diese Enumeration kann neue Enumerationen zu einer Kombi zusammenfassen.
  /// </summary>
  public class TechPrintOptions : EnumWrapper {
    /// <summary>
    /// Each option is a distinct power of two so several can be OR-ed into one int and tested bit
    /// by bit; a new option must take the next free bit, 2048.
    /// </summary>
    public static readonly TechPrintOptions TechKurzText = new TechPrintOptions(1, Sprachtools.Translate("Technologie: Kurztext"));
    public static readonly TechPrintOptions TechLangText = new TechPrintOptions(2, Sprachtools.Translate("Technologie: Langtext"));
    public static readonly TechPrintOptions TechPosition = new TechPrintOptions(4, Sprachtools.Translate("Technologiepositionen"));
    public static readonly TechPrintOptions TechPositionKurzText = new TechPrintOptions(8, Sprachtools.Translate("Technologiepositionen: Kurztext"));
    public static readonly TechPrintOptions TechPositionLangText = new TechPrintOptions(16, Sprachtools.Translate("Technologiepositionen: Langtext"));
    public static readonly TechPrintOptions MatPos = new TechPrintOptions(32, Sprachtools.Translate("Materialpositionen"));
    public static readonly TechPrintOptions MatPosBem = new TechPrintOptions(64, Sprachtools.Translate("Materialpositionen: Kurztext"));
    public static readonly TechPrintOptions Res = new TechPrintOptions(128, Sprachtools.Translate("Ressourcenpositionen"));
    public static readonly TechPrintOptions ResBem = new TechPrintOptions(256, Sprachtools.Translate("Ressourcenpositionen: Kurztext"));
    public static readonly TechPrintOptions BgPos = new TechPrintOptions(512, Sprachtools.Translate("Baugruppenpositionen"));
    public static readonly TechPrintOptions BgPosBem = new TechPrintOptions(1024, Sprachtools.Translate("Baugruppenpositionen: Kurztext"));

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="ID">ID</param>
    /// <param name="bezeichnung">Bezeichnung</param>
    public TechPrintOptions(int ID, string bezeichnung) : base(ID, bezeichnung, true) { }

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="ID">ID</param>
    /// <param name="bezeichnung">Bezeichnung</param>
    /// <param name="autoAdd">autoAdd</param>
    public TechPrintOptions(int ID, string bezeichnung, bool autoAdd) : base(ID, bezeichnung, autoAdd) { }

    /// <summary>
    /// Suche nach Enumeration
    /// </summary>
    /// <param name="val">Zu suchende ID bzw. Values</param>
    /// <returns>Gefunderne enumeration</returns>
    new public static TechPrintOptions GetByID(int val) {
      // Only the registered single options can be found here; a combined value such as 3
      // (TechKurzText | TechLangText) has no registered entry of its own.
      return (TechPrintOptions)GetByID(typeof(TechPrintOptions), val);
    }

    /// <summary>
    /// Array der Values
    /// </summary>
    /// <returns></returns>
    new public static TechPrintOptions[] GetValues() {
      // Lists the registered single options only, since combined instances are created with
      // autoAdd false and never added.
      return (TechPrintOptions[])GetValues(typeof(TechPrintOptions));
    }

    #region Overloads

    /// <summary>
    /// Int als Wert der Enumeration
    /// </summary>
    /// <param name="tpo"></param>
    /// <returns></returns>
    public static implicit operator int(TechPrintOptions tpo) {
      // A null option converts to 0, meaning no flag set, so OR-ing a missing option into a mask
      // leaves the mask unchanged.
      return tpo == null ? 0 : tpo.ID;
    }

    /// <summary>
    /// Enumeration als Wert der Enumearation
    /// </summary>
    /// <param name="ID"></param>
    /// <returns></returns>
    public static implicit operator TechPrintOptions(int ID) {
      // Any int, including OR-ed combinations like 4 | 32 = 36, becomes a new unregistered
      // instance labelled "combined"; autoAdd false keeps these out of the value list, and two
      // conversions of the same int give separate instances.
      return new TechPrintOptions(ID, "combined", false);
    }
    #endregion
  }


  #region Überführung

  /// <summary>
  /// Überführungsoptionen der Technologie
  /// </summary>
  public class TechÜberführungsOptionen : EnumWrapper {
    /// <summary>
    /// Same bit scheme as the print options: the values are powers of two and may be OR-ed
    /// together.
    /// </summary>
    public static readonly TechÜberführungsOptionen TechKurzText    = new TechÜberführungsOptionen(1, Sprachtools.Translate("Technologie: Kurztext"));
    public static readonly TechÜberführungsOptionen TechLangText    = new TechÜberführungsOptionen(2, Sprachtools.Translate("Technologie: Langtext"));
    public static readonly TechÜberführungsOptionen TechPosition    = new TechÜberführungsOptionen(4, Sprachtools.Translate("Technologiepositionen"));
    /// <summary>
    /// Append is a mode bit rather than content: when set, transferred text is appended, otherwise
    /// the existing text is overwritten.
    /// </summary>
    public static readonly TechÜberführungsOptionen Append          = new TechÜberführungsOptionen(8, Sprachtools.Translate("Text anhängen sonst überschreiben"));

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="ID">ID</param>
    /// <param name="bezeichnung">Bezeichnung</param>
    public TechÜberführungsOptionen(int ID, string bezeichnung) : base(ID, bezeichnung, true) { }

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="ID">ID</param>
    /// <param name="bezeichnung">Bezeichnung</param>
    /// <param name="autoAdd">autoAdd</param>
    public TechÜberführungsOptionen(int ID, string bezeichnung, bool autoAdd) : base(ID, bezeichnung, autoAdd) { }

    /// <summary>
    /// Suche nach Enumeration
    /// </summary>
    /// <param name="val">Zu suchende ID bzw. Values</param>
    /// <returns>Gefunderne enumeration</returns>
    new public static TechÜberführungsOptionen GetByID(int val) {
      return (TechÜberführungsOptionen)GetByID(typeof(TechÜberführungsOptionen), val);
    }

    /// <summary>
    /// Array der Values
    /// </summary>
    /// <returns></returns>
    new public static TechÜberführungsOptionen[] GetValues() {
      return (TechÜberführungsOptionen[])GetValues(typeof(TechÜberführungsOptionen));
    }

    #region Overloads

    /// <summary>
    /// Int als Wert der Enumeration
    /// </summary>
    /// <param name="tpo"></param>
    /// <returns></returns>
    public static implicit operator int(TechÜberführungsOptionen tpo) {
      // Null converts to 0, meaning no transfer option.
      return tpo == null ? 0 : tpo.ID;
    }

    /// <summary>
    /// Enumeration als Wert der Enumearation
    /// </summary>
    /// <param name="ID"></param>
    /// <returns></returns>
    public static implicit operator TechÜberführungsOptionen(int ID) {
      // Combined masks such as TechKurzText | Append = 9 become unregistered instances that
      // GetValues never lists.
      return new TechÜberführungsOptionen(ID, "combined", false);
    }
    #endregion
  }

  #endregion

  #region Technologie Überführung Positionen

  /// <summary>
  /// Überführungsoptionen der Technologiepositionen
  /// </summary>
  public class TechPosÜberführungsOptionen : EnumWrapper {
    /// <summary>
    /// Position transfer flags, powers of two so that they can be combined; TechPosBez takes bit 16
    /// after the material flags.
    /// </summary>
    public static readonly TechPosÜberführungsOptionen TechPosKurzText      = new TechPosÜberführungsOptionen(1, Sprachtools.Translate("Technologieposition Kurztext"));
    public static readonly TechPosÜberführungsOptionen TechPosLangText      = new TechPosÜberführungsOptionen(2, Sprachtools.Translate("Technologieposition Langtext"));
    public static readonly TechPosÜberführungsOptionen MatPosition          = new TechPosÜberführungsOptionen(4, Sprachtools.Translate("Materialpositionen"));
    public static readonly TechPosÜberführungsOptionen MatPositionKurzText      = new TechPosÜberführungsOptionen(8, Sprachtools.Translate("Materialpositionen Kurztext"));
    public static readonly TechPosÜberführungsOptionen TechPosBez      = new TechPosÜberführungsOptionen(16, Sprachtools.Translate("Technologieposition Bezeichnung"));

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="ID">ID</param>
    /// <param name="bezeichnung">Bezeichnung</param>
    public TechPosÜberführungsOptionen(int ID, string bezeichnung) : base(ID, bezeichnung, true) { }

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="ID">ID</param>
    /// <param name="bezeichnung">Bezeichnung</param>
    /// <param name="autoAdd">autoAdd</param>
    public TechPosÜberführungsOptionen(int ID, string bezeichnung, bool autoAdd) : base(ID, bezeichnung, autoAdd) { }

    /// <summary>
    /// Suche nach Enumeration
    /// </summary>
    /// <param name="val">Zu suchende ID bzw. Values</param>
    /// <returns>Gefunderne enumeration</returns>
    new public static TechPosÜberführungsOptionen GetByID(int val) {
      return (TechPosÜberführungsOptionen)GetByID(typeof(TechPosÜberführungsOptionen), val);
    }

    /// <summary>
    /// Array der Values
    /// </summary>
    /// <returns></returns>
    new public static TechPosÜberführungsOptionen[] GetValues() {
      return (TechPosÜberführungsOptionen[])GetValues(typeof(TechPosÜberführungsOptionen));
    }

    #region Overloads

    /// <summary>
    /// Int als Wert der Enumeration
    /// </summary>
    /// <param name="tpo"></param>
    /// <returns></returns>
    public static implicit operator int(TechPosÜberführungsOptionen tpo) {
      // Null converts to 0, meaning no option set.
      return tpo == null ? 0 : tpo.ID;
    }

    /// <summary>
    /// Enumeration als Wert der Enumearation
    /// </summary>
    /// <param name="ID"></param>
    /// <returns></returns>
    public static implicit operator TechPosÜberführungsOptionen(int ID) {
      // Wraps any mask, for example 1 | 4 = 5, without registering it.
      return new TechPosÜberführungsOptionen(ID, "combined", false);
    }
    #endregion
  }

  #endregion

}
