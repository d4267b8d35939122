/*
 * Lists the modules whose changes are stored in the shared history table, identified by their ID
 * in its eHistoryModul column. Each module names the table, primary key column and display column
 * of its records. GetHistoryQuery uses these to build the SQL text that reads one module's history
 * rows. The static overload joins the per-module queries with UNION to give a combined history.
 */
using DatabaseLibrary;
using System;
using System.Linq;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using Fenvito.Dal.Schema;

namespace WindowsControlLibrary.Änderungsverfolgung
{
  public class HistoryModul : EnumWrapper
  {
    public static readonly HistoryModul Artikel = new HistoryModul(1, Globalization.Sprachtools.Translate("Artikel"), Tables.Varianten.aArtikelNummer);
    public static readonly HistoryModul Belege = new HistoryModul(2, Globalization.Sprachtools.Translate("Beleg"), Tables.Einkaufbeleg.BelegNummer);
    public static readonly HistoryModul Aufgaben = new HistoryModul(3, Globalization.Sprachtools.Translate("Aufgabe"), Tables.Aufgaben.AufgabenNummer);
    public static readonly HistoryModul Währung = new HistoryModul(4, Globalization.Sprachtools.Translate("Währung"), Tables.Waehrung.aKuerzel);
    public static readonly HistoryModul Geschäftspartner = new HistoryModul(5, Globalization.Sprachtools.Translate("Geschäftspartner"), Tables.Kunden.Nummer);
    public static readonly HistoryModul Stückliste = new HistoryModul(6, Globalization.Sprachtools.Translate("Stückliste"), Tables.Stuecklisten.aNummer);
    public static readonly HistoryModul Inventur = new HistoryModul(7, Globalization.Sprachtools.Translate("Inventur"), Tables.Inventur.InventurID);
    public static readonly HistoryModul Versand = new HistoryModul(8, Globalization.Sprachtools.Translate("Sendung"), Tables.Sendung.SendungID);
    public static readonly HistoryModul Einheit = new HistoryModul(9, Globalization.Sprachtools.Translate("Einheit"), Tables.Ppseinheit.aBez);
    public static readonly HistoryModul Lieferantenkatalog = new HistoryModul(11, Globalization.Sprachtools.Translate("Lieferantenkatalog"), Tables.Lieferantenartikelstamm.aBestellnummer);
    public static readonly HistoryModul Sachkontenrahmen = new HistoryModul(12, Globalization.Sprachtools.Translate("Sachkontenrahmen"), "skraktualisierung", "ID", "Bezeichnung");
    public static readonly HistoryModul Schicht = new HistoryModul(13, Globalization.Sprachtools.Translate("Schicht"), "schicht", "SchichtID", "aNummer");
    public static readonly HistoryModul Schichtplan = new HistoryModul(14, Globalization.Sprachtools.Translate("Schichtplan"), "schichtplan", "SchichtplanID", "aNummer");
    public static readonly HistoryModul Mitarbeiter = new HistoryModul(15, Globalization.Sprachtools.Translate("Personal"), "personal", "PersID", "Nummer");
    public static readonly HistoryModul Leiharbeiter = new HistoryModul(16, Globalization.Sprachtools.Translate("Leiharbeiter"), "leiharbeiter", "LeihArbID", "Nummer");
    public static readonly HistoryModul Ausstattung = new HistoryModul(17, Globalization.Sprachtools.Translate("Ausstattung"), "ausstattung", "AusstattungID", "aInventarnummer");
    public static readonly HistoryModul Ausleihe = new HistoryModul(18, Globalization.Sprachtools.Translate("Ausleihe"), "ausleihe", "AusleiheID", "AusleiheID");
    public static readonly HistoryModul Schlüssel = new HistoryModul(19, Globalization.Sprachtools.Translate("Schlüssel"), "schluessel", "SchluesselID", "SchluesselID");
    public static readonly HistoryModul Formulare = new HistoryModul(20, Globalization.Sprachtools.Translate("Formulare"), "formulare", "FormularID", "FormularID");
    public static readonly HistoryModul ArtikelDesigner = new HistoryModul(21, Globalization.Sprachtools.Translate("Artikel Designer"), "DesignerEingabeMaske", "MaskeID", "Bezeichnung");



    /// <summary>
    /// Takes the table name, the primary key column name and the display column name from a schema
    /// column object. It then hands them to the string-based constructor below.
    /// </summary>
    private HistoryModul(int ID, string Bez, DatabaseLibrary.Dal.TableColumn BezeichnungColumn)
        : this(ID, Bez, BezeichnungColumn.Table.TableName, BezeichnungColumn.Table.PrimaryKey.ColumnName, BezeichnungColumn.ColumnName)
    {
    }
    private HistoryModul(int ID, string Bez, string TableName, string PrimaryColumnName, string BezeichnungColumnName)
          : base(ID, Bez)
    {
      this.TableName = TableName;
      this.PrimaryColumnName = PrimaryColumnName;
      this.BezeichnungColumnName = BezeichnungColumnName;
    }

    public string TableName { get; }
    public string PrimaryColumnName { get; }
    public string BezeichnungColumnName { get; }



    /// <summary>
    /// Builds a plain SQL string. Filter values are written into the text, not bound as parameters.
    /// Rows join the user table with an inner join, so a history row is dropped if its UserID has
    /// no matching user. The module table uses a LEFT JOIN, so rows for deleted records still
    /// appear, and their Bezeichnung falls back to history.aWert through COALESCE. The module label
    /// is embedded as a string literal with its quotes doubled.
    /// </summary>
    public string GetHistoryQuery(User User = null, DateTime? Von = null, DateTime? Bis = null, Änderungsstatus Änderungsstatus = null, int? DatensatzID = null, bool OrderBy = true)
    {
      string query = $"""
      SELECT 
      	history.*,
      	CONCAT(user.aVName," ",user.aName) AS Username,
      	COALESCE({TableName}.{BezeichnungColumnName},history.aWert) AS Bezeichnung,
      	'{(Bezeichnung ?? "").Replace("'", "''")}' AS Modul
      FROM history
      JOIN user ON user.UserID = history.UserID
      LEFT JOIN {TableName} ON {TableName}.{PrimaryColumnName} = history.DatensatzID
      WHERE eHistoryModul = {ID}
      """;
      // Each optional filter adds an AND clause. For Artikel and a user with ID 5, the WHERE
      // clause becomes "eHistoryModul = 1 AND history.UserID=5".
      if (User != null)
      {
        query += $" AND history.UserID={User.ID}";
      }
      // Von and Bis are both inclusive bounds on dateZeit, formatted as quoted database date
      // literals.
      if (Von.HasValue)
      {
        query += $" AND history.dateZeit>={DbTools.DateTimeToDBValueApostr(Von.Value)}";
      }
      if (Bis.HasValue)
      {
        query += $" AND history.dateZeit<={DbTools.DateTimeToDBValueApostr(Bis.Value)}";
      }
      if (Änderungsstatus != null)
      {
        query += $" AND history.eStatus={Änderungsstatus.ID}";
      }
      if (DatensatzID != null)
      {
        query += $" AND history.DatensatzID={DatensatzID}";
      }
      // Newest entries come first. HistoryID breaks ties between entries that share the same
      // timestamp.
      if (OrderBy)
      {
        query += " ORDER BY history.dateZeit DESC, history.HistoryID DESC";
      }
      return query;
    }

    public static string GetHistoryQuery(User User = null, DateTime? Von = null, DateTime? Bis = null, Änderungsstatus Änderungsstatus = null, bool OrderBy = true)
    {
      // Sachkontenrahmen is left out of the combined query. Each part is built without ORDER BY so
      // that one ORDER BY can sort the whole UNION, using unqualified column names. Every part
      // selects history.* plus the same three aliased columns, which keeps the column lists
      // compatible. UNION, unlike UNION ALL, also removes rows that are exactly identical.
      string query = string.Join("\nUNION\n", HistoryModul.GetValues<HistoryModul>().Where(w => w != HistoryModul.Sachkontenrahmen).Select(s => s.GetHistoryQuery(User, Von, Bis, Änderungsstatus, null, false)));
      if (OrderBy)
        query += " ORDER BY dateZeit DESC, HistoryID DESC";

      return query;
    }
  }
}
