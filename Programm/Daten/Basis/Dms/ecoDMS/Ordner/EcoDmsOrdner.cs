/*
 * Represents one row of the ecodmsordner table: a folder in a record's DMS folder tree, or a main
 * folder whose key is non-empty. Save inserts the row when the object is new and updates it by ID
 * otherwise. Delete and IDListeLaden work on the WinForms TreeNode whose Tag holds the folder, so
 * they expect every node in that tree to carry an EcoDmsOrdner. The static members delete every
 * subfolder row and load the documents filed in a list of folders.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

using DatabaseLibrary;
using DatabaseLibrary.Base;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;

namespace Daten.Basis.Dms.ecoDMS.Ordner
{
  public class EcoDmsOrdner
  {
    /// <summary>
    /// Loaded on first read of DMSOrdner from ZephirordnerID, and replaced on write.
    /// </summary>
    private DmsOrdnerEnum dmsOrdner;
    private bool imBaumVorhanden;
    private bool isNew;
    private bool modified;
    private int id;
    private int datensatzID;
    private int kopieID;
    private int kopieoberOrdnerID;
    private int oberOrdnerID;
    private int position;
    private int zephirordnerID;
    private string bezeichnung;
    private string ecoOrdnerID;
    private string idliste;
    private string oberordnerpfad;
    private string ordnerpfad;
    private string schlüssel;

    /// <summary>
    /// Taken from DbConnection.Current when the object is constructed; Delete and Save run their
    /// transactions on it.
    /// </summary>
    private DbConnection dbConn = DbConnection.Current;

    #region "Konstruktoren u. Destruktor"

    /// <summary>
    /// IstNeu decides whether the next Save inserts a new row or updates the row with this ID.
    /// </summary>
    public EcoDmsOrdner(bool IstNeu = false)
    {
      this.isNew = IstNeu;
    }

    /// <summary>
    /// Used for main folders: the object is marked new, so its first Save inserts a row and assigns
    /// ID.
    /// </summary>
    public EcoDmsOrdner(string Bezeichnung, int ID)
    {
      this.isNew = true;
      this.zephirordnerID = ID;
      this.bezeichnung = Bezeichnung;
    }

    #endregion "Konstruktoren u. Destruktor"

    #region "Eigenschaften"

    /// <summary>
    /// Setting this copies the value's ID into ZephirordnerID, so assigning null throws; reading it
    /// loads the folder kind from ZephirordnerID when none is held.
    /// </summary>
    public DmsOrdnerEnum DMSOrdner
    {
      get
      {
        if (this.dmsOrdner == null)
        {
          this.dmsOrdner = DmsOrdnerEnum.LadeDmsOrdner(this.ZephirordnerID);
        }

        return this.dmsOrdner;
      }
      set
      {
        this.dmsOrdner = value;
        this.ZephirordnerID = this.dmsOrdner.ID;
      }
    }

    public bool ImBaumVorhanden
    {
      get { return this.imBaumVorhanden; }
      set { this.imBaumVorhanden = value; }
    }

    public bool IsNew
    {
      get { return this.isNew; }
      set { this.isNew = value; }
    }

    public bool Modified
    {
      get { return this.modified; }
    }

    /// <summary>
    /// Marks the in-memory root folder of a tree; Save does not write it.
    /// </summary>
    public bool IstWurzel
    {
      get;set;
    }

    public int DatensatzID
    {
      get { return this.datensatzID; }
      set { this.datensatzID = value; }
    }

    public int ID
    {
      get { return this.id; }
      set { this.id = value; }
    }

    public int KopieID
    {
      get { return this.kopieID; }
      set { this.kopieID = value; }
    }

    public int KopieOberOrdnerID
    {
      get { return this.kopieoberOrdnerID; }
      set { this.kopieoberOrdnerID = value; }
    }

    public int OberOrdnerID
    {
      get { return this.oberOrdnerID; }
      set { this.oberOrdnerID = value; }
    }

    public int Position
    {
      get { return this.position; }
      set { this.position = value; }
    }

    public int ZephirordnerID
    {
      get { return this.zephirordnerID; }
      set { this.zephirordnerID = value; }
    }

    public string Bezeichnung
    {
      get { return this.bezeichnung; }
      set { this.bezeichnung = value; }
    }

    public string EcoOrdnerID
    {
      get { return this.ecoOrdnerID; }
      set { this.ecoOrdnerID = value; }
    }

    public string Oberordnerpfad
    {
      get { return this.oberordnerpfad; }
      set { this.oberordnerpfad = value; }
    }

    public string Ordnerpfad
    {
      get { return this.ordnerpfad; }
      set { this.ordnerpfad = value; }
    }

    public string Schlüssel
    {
      get { return this.schlüssel; }
      set { this.schlüssel = value; }
    }

    #endregion "Eigenschaften"

    #region "Methoden"

	    /// <summary>
    /// Löscht Ordner aus der Datenbank
    /// </summary>
    /// <param name="AktKnoten"></param>
    /// <param name="IDListe"></param>
    public void Delete(TreeNode AktKnoten, string IDListe)
    {
      // Runs only when the node has a parent; for a top-level tree root nothing is deleted and no
      // transaction is opened.
      try
      {
        TreeNode OberKnoten = AktKnoten.Parent;
        // vorbereiten der aufzulistenden ID'S
        if (OberKnoten != null)
        {
          // Sibling renumbering, row deletion and node removal share one transaction, so a failure
          // rolls back the position changes too.
          dbConn.BeginTransaction_OBSOLETE();
          // IDListe is inserted into the SQL unchanged, so it must be a comma-separated list of
          // numeric IDs.
          string Bedingung = "ID IN (" + IDListe + ")";

          // AktKnoten aus der Ordnerliste entfernen
          foreach (TreeNode Geschwisterknoten in OberKnoten.Nodes)
          {
            // Closes the gap left by the removed folder: with siblings at positions 0, 1, 2 and
            // position 1 deleted, the sibling at 2 moves to 1 and is saved.
            if (Geschwisterknoten != AktKnoten)
            {
              EcoDmsOrdner Ordner = (EcoDmsOrdner)Geschwisterknoten.Tag;
              // Siblings come from the database, so they are marked as existing; their Save then
              // updates rather than inserts.
              Ordner.IsNew = false;
              if ((((EcoDmsOrdner)Geschwisterknoten.Tag).Position) > (((EcoDmsOrdner)AktKnoten.Tag).Position))
              {
                Ordner.Position -= 1;
                Ordner.Save();
              }
            }
          }

          // aus der Datenbank löschen
          dbConn.DeleteRow("ecodmsordner", Bedingung);
          // The node leaves the tree only after the rows are deleted; if the deletion throws, the
          // tree stays unchanged.
          OberKnoten.Nodes.Remove(AktKnoten);
          dbConn.Commit_OBSOLETE();
        }
      }
      catch (Exception ex)
      {
        dbConn.Rollback_OBSOLETE();
        // Vorhandene (innere) Exception beibehalten
        throw new Exception("Fehler beim Löschen des Ordners", ex);
      }
    }

    /// <summary>
    /// Änderungen verwerfen
    /// </summary>
    public void Discard()
    { }

    /// <summary>
    /// Liste aller IDs, der übergebene TreeNode und all seine Unterordner erstellen
    /// </summary>
    /// <param name="AktKnoten"></param>
    /// <param name="IDListe"></param>
    /// <returns></returns>
    public string IDListeLaden(TreeNode AktKnoten, string IDListe)
    {
      // Walks the node and all its descendants depth-first and collects their IDs, each followed
      // by a comma: a folder 5 with children 7 and 9 gives "5,7,9," when IDListe is empty.
      string strIDListe = "";
      var Ordner = (EcoDmsOrdner)AktKnoten.Tag;
      strIDListe = Ordner.ID.ToString() + ",";

      foreach (TreeNode k in AktKnoten.Nodes)
      {
        var unterordner = (EcoDmsOrdner)k.Tag;

        strIDListe += IDListeLaden(k, IDListe);
      }

      IDListe += strIDListe;
      return IDListe;
    }

    /// <summary>
    /// DmsOrdner in Datenbank speichern
    /// </summary>
    public void Save()
    {
      try
      {
        // Insert and update run in a transaction; on failure it is rolled back and the error is
        // wrapped.
        dbConn.BeginTransaction_OBSOLETE();

        if (this.isNew)
        {
          // The insert writes ezephirordnerID but not ecoordnerID, and the ID it returns becomes
          // this folder's ID.
          this.ID = dbConn.InsertValues_ID("ecodmsordner",
            new Parameter("aBezeichnung", this.bezeichnung),
            new Parameter("aSchluessel", this.schlüssel),
            new Parameter("ezephirordnerID", this.zephirordnerID),
            new Parameter("DatensatzID", DbConnection.NullsafeInt(this.datensatzID)),
            new Parameter("OberordnerID", DbConnection.NullsafeInt(this.oberOrdnerID)),
            new Parameter("Position", this.position));
        }
        else
        {
          // The update writes ecoordnerID but not ezephirordnerID, so a folder's kind is fixed
          // once the row is inserted.
          dbConn.UpdateValues("ecodmsordner",
            "ID =" + this.ID.ToString(),
            new Parameter("aBezeichnung", this.bezeichnung),
            new Parameter("aSchluessel", this.schlüssel),
            new Parameter("ecoordnerID", this.ecoOrdnerID),
            new Parameter("DatensatzID", DbConnection.NullsafeInt(this.datensatzID)),
            new Parameter("OberordnerID", DbConnection.NullsafeInt(this.oberOrdnerID)),
            new Parameter("Position", this.position));
        }

        // Reset only after the write succeeds, so a failed insert is tried again as an insert on
        // the next Save.
        this.isNew = false;
        dbConn.Commit_OBSOLETE();
      }
      catch (Exception ex)
      {
        dbConn.Rollback_OBSOLETE();
        // Vorhandene (innere) Exception beibehalten
        throw new Exception("Fehler beim Speichern des Ordners", ex);
      }
    }

    /// <summary>
    /// Ändern-Flag setzen
    /// </summary>
    public void SetModified()
    { }

    /// <summary>
    /// Löscht Unterordner
    /// </summary>
    public static void AlleUnterordnerLöschen()
    {
      // Main folders carry a non-empty key such as "*", so this removes every subfolder row of
      // every record and keeps the main folders.
      User.Current.Datenbankverbindung.nonquery(@"DELETE FROM ecodmsordner WHERE (aSchluessel = """" OR aSchluessel IS NULL)");
    }

    /// <summary>
    /// Dokumente aus Liste ausgeben
    /// </summary>
    /// <param name="Ordnerliste"></param>
    /// <param name="IDliste"></param>
    /// <returns></returns>
    public static List<IEcoDmsDokument> DokumenteAusgeben(List<EcoDmsOrdner> Ordnerliste, ref string IDliste)
    {
      var strUnterordnerID = " AND UnterordnerID IN (";
      // The folder kind and record are taken from the first folder only, so an empty list throws
      // and all folders are expected to share them.
      var ecodmsbildschirmID = Ordnerliste[0].ZephirordnerID;
      var datensatzID = Ordnerliste[0].DatensatzID;

      // The ref argument is overwritten with the IDs joined by commas, with no trailing comma, for
      // the caller's use.
      IDliste = "";
      foreach (var Ord in Ordnerliste)
      {
        IDliste += (Ord.ID.ToString() + ",");
      }
      if (IDliste.EndsWith(","))
      {
        IDliste = IDliste.Substring(0, IDliste.Length - 1);
      }

      strUnterordnerID += IDliste + ")";

      // For folders 4 and 9 of kind 3 and record 12 the condition reads "WHERE eTabellenname = 3
      // AND DatensatzID = 12 AND FolgeDmsID IS NULL  AND UnterordnerID IN (4,9)".
      return EcoDmsDokument.DokumenteLaden(String.Format(@"WHERE eTabellenname = {0} AND DatensatzID = {1}", ecodmsbildschirmID, datensatzID) + " AND FolgeDmsID IS NULL " + strUnterordnerID);
    }

    #endregion "Methoden"
  }
}
