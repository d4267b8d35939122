using DatabaseLibrary;
using DatabaseLibrary.Base;
using System;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Änderungsverfolgung
{
  /// <summary>
  /// Represents an entry to a single list
  /// </summary>
  public class HistoryEntry : Datensatz
  {
    /// <summary>
    /// Backing field for Wert; LoadFieldsRaw writes it directly so loaded values skip the normalising
    /// setter.
    /// </summary>
    private string wert;

    /// <summary>
    /// Creates a new history entry
    /// </summary>
    /// <param name="DatensatzHistory">The host list</param>
    /// <param name="Wert">The value</param>
    /// <param name="Feld">The field which has been changed</param>
    internal HistoryEntry(DatensatzHistory DatensatzHistory, string Wert = "", string Feld = "")
      : base(DatensatzHistory.Datensatz)
    {

      // The base constructor already reads DatensatzHistory.Datensatz, so a null argument fails
      // there before this check is reached.
      this.DatensatzHistory = DatensatzHistory ?? throw new ArgumentNullException("DatensatzHistory");
      // Author and timestamp are captured at construction, not at save, so an entry built early
      // keeps that moment.
      this.UserID = User.Current.ID;
      this.UserName = User.Current.VollName;
      // Time comes from the database connection rather than the local clock, so entries from
      // different workstations sort on one time source.
      this.Zeit = DbConnection.Current.GetDateTime(false);
      // Goes through the Wert setter, so the value is flattened and cut to length here.
      this.Wert = Wert;
      this.Feld = Feld;
    }
    /// <summary>
    /// Creates a new history entry
    /// </summary>
    /// <param name="DatensatzHistory">the host list</param>
    /// <param name="RD">Datarecord containing all values</param>
    internal HistoryEntry(DatensatzHistory DatensatzHistory, IDataReaderEx RD)
      : base(RD, RD.GetInt32("HistoryID"), DatensatzHistory.Datensatz)
    {
      // Identity and fields come from the reader via the base constructor; this only attaches the
      // host list.
      this.DatensatzHistory = DatensatzHistory ?? throw new ArgumentNullException("DatensatzHistory");
    }
    /// <summary>
    /// Parameterless form has no host list; Änderungsgrund and the save parameters depend on
    /// DatensatzHistory and must not be used on such an entry.
    /// </summary>
    internal HistoryEntry()
      : base(null)
    {
    }

    public override Base.Helper.TableDefinition TableDefinition { get; } = new TableDefinition("history", "HistoryID", Globalization.Sprachtools.Translate("Historie"), null, null);


    /// <summary>
    /// The parent list DatensatzHistory
    /// </summary>
    public DatensatzHistory DatensatzHistory { get; }
    /// <summary>
    /// The User who changed this field
    /// </summary>
    public int UserID { get; set; }
    /// <summary>
    /// The name of the user who changed this entry
    /// </summary>
    public string UserName { get; set; } = "";
    /// <summary>
    /// The field which has been changed
    /// </summary>
    public string Feld { get; internal set; }
    /// <summary>
    /// The value set on the field
    /// </summary>
    public string Wert
    {
      get => this.wert;
      set
      {
        // Null and empty both become empty, so Wert is never null once set through this property.
        if (string.IsNullOrEmpty(value))
        {
          value = string.Empty;
        }
        else
        {
          // Line breaks and tabs are turned into spaces (CR dropped) so the value stays on one
          // line in history lists.
          value = value.Replace('\n', ' ').Replace("\r", "").Replace('\t', ' ');
          // Values over 100 characters keep the first 100 plus "...", e.g. 150 characters become
          // 103.
          if (value.Length > 100)
          {
            value = value.Substring(0, 100) + "...";
          }
        }
        wert = value;
      }
    }
    /// <summary>
    /// The timestamp when this field has been changed
    /// </summary>
    public DateTime Zeit { get; set; }
    /// <summary>
    /// The status of this field, determines how "Wert" is presented
    /// </summary>
    public Änderungsstatus Änderungsstatus { get; internal set; }
    /// <summary>
    /// Gets a descriptive text which describes whats going on with the field
    /// </summary>
    public string Änderungsgrund
    {
      get
      {
        // Record-level states name the module, or "Datensatz" when there is no host list;
        // field-level states start with Feld instead.
        if (this.Änderungsstatus == Änderungsverfolgung.Änderungsstatus.DatensatzErstellt)
        {
          // An empty Wert means a plain creation; a non-empty Wert names the record it was copied
          // from.
          return (this.DatensatzHistory?.HistoryModul.Bezeichnung ?? Sprachtools.Translate("Datensatz")) + (string.IsNullOrEmpty(Wert) ? Sprachtools.Translate(" wurde erstellt") : Sprachtools.Translate(" wurde als Kopie von {0} erstellt", Wert));
        }

        if (this.Änderungsstatus == Änderungsverfolgung.Änderungsstatus.DatensatzGelöscht)
        {
          return (this.DatensatzHistory?.HistoryModul.Bezeichnung ?? Sprachtools.Translate("Datensatz")) + Sprachtools.Translate(" wurde gelöscht");
        }

        if (this.Änderungsstatus == Änderungsverfolgung.Änderungsstatus.DatensatzKopiert)
        {
          return (this.DatensatzHistory?.HistoryModul.Bezeichnung ?? Sprachtools.Translate("Datensatz")) + Sprachtools.Translate(" wurde kopiert (Original: {0})", Wert);
        }

        if (this.Änderungsstatus == Änderungsverfolgung.Änderungsstatus.FeldGeändert)
        {
          return Feld + Sprachtools.Translate(" wurde auf '{0}' gesetzt", Wert);
        }

        if (this.Änderungsstatus == Änderungsverfolgung.Änderungsstatus.FeldGeändertUnbekannt)
        {
          return Feld + Sprachtools.Translate(" wurde geändert");
        }

        if (this.Änderungsstatus == Änderungsverfolgung.Änderungsstatus.PositionGelöscht)
        {
          return Feld + Sprachtools.Translate(" '{0}' wurde gelöscht", Wert);
        }

        if (this.Änderungsstatus == Änderungsverfolgung.Änderungsstatus.PositionHinzugefügt)
        {
          return Feld + Sprachtools.Translate(" '{0}' wurde hinzugefügt", Wert);
        }

        if (this.Änderungsstatus == Änderungsverfolgung.Änderungsstatus.PositionGeändert)
        {
          return Feld + Sprachtools.Translate(" wurde '{0}' geändert", Wert);
        }

        if (this.Änderungsstatus == Änderungsverfolgung.Änderungsstatus.SchlüsselAusgeliehen)
        {
          return Feld + Sprachtools.Translate(" '{0}' wurde ausgeliehen", Wert);
        }

        if (this.Änderungsstatus == Änderungsverfolgung.Änderungsstatus.SchlüsselZurückgegeben)
        {
          return Feld + Sprachtools.Translate(" '{0}' wurde zurückgegeben", Wert);
        }

        if (this.Änderungsstatus == Änderungsverfolgung.Änderungsstatus.SchlüsselAusgebucht)
        {
          return Feld + Sprachtools.Translate(" '{0}' wurde ausgebucht", Wert);
        }

        if (this.Änderungsstatus == Änderungsverfolgung.Änderungsstatus.SchlüsselHinzugefügt)
        {
          return Feld + Sprachtools.Translate(" '{0}' wurde hinzugefügt", Wert);
        }

        if (this.Änderungsstatus == Änderungsverfolgung.Änderungsstatus.SchlüsselEntfernt)
        {
          return Feld + Sprachtools.Translate(" '{0}' wurde entfernt", Wert);
        }

        // Any status not listed above throws, so a new Änderungsstatus needs a wording here before
        // entries with it are shown.
        throw new InvalidOperationException();
      }
    }
    /// <summary>
    /// Uses the raw backing field, so the value saved is the one already normalised by the setter.
    /// </summary>
    protected override Parameter[] GetSaveParameter()
    {
      return new Parameter[]
      {
        new Parameter("aFeld", Feld),
        new Parameter("aWert", wert),
        new Parameter("eStatus", this.Änderungsstatus.ID),
        new Parameter("dateZeit", Zeit),
        new Parameter("UserID", UserID),
        new Parameter("eHistoryModul", this.DatensatzHistory.HistoryModul),
        new Parameter("DatensatzID", Änderungsstatus == Änderungsverfolgung.Änderungsstatus.DatensatzGelöscht ? null : this.DatensatzHistory.Datensatz.ID)
      };
    }
    protected override void LoadFieldsRaw(IDataReaderEx RD)
    {
      // aWert is read as German JSON and then translated, so stored values may differ from what
      // the Wert setter produced.
      var json = new DatabaseLibrary.JSON.ZJson(IsoCode.GER, RD.GetString("aWert"));
      Feld = RD.GetString("aFeld");
      wert = Sprachtools.TranslateVar(json.GetString());
      Zeit = RD.GetDateTime("dateZeit");
      this.Änderungsstatus = Änderungsverfolgung.Änderungsstatus.GetByID(RD.GetInt32("eStatus"));
      UserID = RD.GetInt32("UserID");
      // Username is not a history column; it exists only when the row comes from GetHistoryQuery,
      // which joins the user table.
      this.UserName = RD.GetString("Username");
    }

    /// <summary>
    /// Cleans (deletes) the database from all entries older than "Upto"
    /// </summary>
    /// <param name="Upto">all entries older than this will be deleted</param>
    /// <param name="HistoryModul">Limits the cleaning to a given module</param>
    public static void CleanHistory(DateTime Upto, HistoryModul HistoryModul)
    {
      // A null module removes old entries of every module.
      if (HistoryModul == null)
      {
        // Strictly older than Upto; entries stamped exactly at Upto are kept.
        DbConnection.Current.nonquery("DELETE FROM history WHERE dateZeit<?", new Parameter("dateZeit", Upto));
        return;
      }
      DbConnection.Current.nonquery("DELETE FROM history WHERE dateZeit<? AND eHistoryModul = " + HistoryModul.ID, new Parameter("dateZeit", Upto));
    }
  }
}
