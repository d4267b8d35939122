/*
 * Keeps the folder structure of one DMS folder kind and one record: the folder rows are held in a
 * dictionary keyed by row ID and mirrored in a WinForms tree under a root node that is built in
 * memory. Setting DatensatzID resets the root, reloads the rows and rebuilds the tree, so
 * DmsOrdner has to be set first. New folders come from a file-system directory tree, from a single
 * name, or from copying another structure. Each path saves the rows, adds them to the dictionary
 * and calls Baumstrukturertellen, which adds only the folders not yet placed in the tree. A static
 * cache holds the main folders, one per folder kind.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using DatabaseLibrary;
using Daten.Basis.Dms.ecoDMS;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

using static Daten.Basis.Dms.ecoDMS.Ordner.EcoDmsOrdner;

namespace Daten.Basis.Dms.ecoDMS.Ordner
{
  public class EcoDmsOrdnerStruktur
  {
    #region "Felder"

    /// <summary>
    /// Public field; writing it directly, instead of through DmsOrdner, leaves zephirordnerID
    /// unchanged.
    /// </summary>
    public DmsOrdnerEnum dmsOrdner;

    /// <summary>
    /// Stays null when the parameterless constructor finds no current user; Löschen is the only
    /// member that uses it.
    /// </summary>
    private DbConnection dbConn;

    private int datensatzID;

    /// <summary>
    /// Folder kind used when the rows are loaded in the DatensatzID setter; kept in step with
    /// DmsOrdner by its setter.
    /// </summary>
    public int zephirordnerID;

    // Globale Ordnerliste des aktuellen Datensatzes, alle Ordner außer Startordner (Oberknoten)
    private Dictionary<int, EcoDmsOrdner> dmsZephirordnerliste = new Dictionary<int, EcoDmsOrdner>();

    /// <summary>
    /// The root's Tag is built in the DatensatzID setter; FindeKnoten and OrdnerSuchen cast it, so
    /// they need that setter to have run.
    /// </summary>
    private TreeNode ordnerWurzel = new TreeNode();
    /// <summary>
    /// When false, setting DatensatzID only resets the root and empties the dictionary, without
    /// loading any rows.
    /// </summary>
    public bool OrdnerlisteLaden = true;

    #endregion "Felder"

    #region "Konstruktoren u. Destruktor"

    public EcoDmsOrdnerStruktur()
    {
      if (User.Current == null)
      {
        return;
      }

      dbConn = User.Current.Datenbankverbindung;
    }

    public EcoDmsOrdnerStruktur(DmsOrdnerEnum DMSOrdner, int DatensatzID)
    {
      dbConn = User.Current.Datenbankverbindung;
      // Must come before DatensatzID: that setter hands DmsOrdner to the root folder, whose setter
      // reads its ID, and uses zephirordnerID in the query.
      DmsOrdner = DMSOrdner;
      this.DatensatzID = DatensatzID;
    }

    #endregion "Konstruktoren u. Destruktor"

    #region "Eigenschaften"

    public DmsOrdnerEnum DmsOrdner
    {
      get { return this.dmsOrdner; }
      set
      {
        this.dmsOrdner = value;
        zephirordnerID = dmsOrdner.ID;
      }
    }

    public static Dictionary<int, EcoDmsOrdner> HauptordnerListe
    {
      get
      {
        // An empty dictionary counts as not loaded, so with no main folders in the table every
        // read queries the database again.
        if (dmsHauptordnerliste.Count == 0)
        {
          dmsHauptordnerliste = DmsordnerlisteLaden();
        }

        return dmsHauptordnerliste;
      }
    }

    public Dictionary<int, EcoDmsOrdner> DmsZephirordnerliste
    {
      get { return this.dmsZephirordnerliste; }
      set { this.dmsZephirordnerliste = value; }
    }

    public TreeNode OrdnerWurzel
    {
      get { return ordnerWurzel; }
    }

    public static bool FehltZuordnung
    {
      get
      {
        // True as soon as one main folder has no EcoOrdnerID; with no main folders it is false.
        bool Rückgabe = false;
        foreach (var EcoOrdner in HauptordnerListe.Values)
        {
          if (string.IsNullOrEmpty(EcoOrdner.EcoOrdnerID))
          {
            Rückgabe = true;
            break;
          }
        }

        return Rückgabe;
      }
    }

    #endregion "Eigenschaften"

    #region "Methoden"

    public int DatensatzID
    {
      get { return datensatzID; }
      set
      {
        // Also reloads when the value is unchanged but nothing is loaded, so the first assignment
        // always builds the root, even for record 0.
        bool DatensatzGeändert = datensatzID != value || dmsZephirordnerliste.Count == 0;
        datensatzID = value;
        if (DatensatzGeändert)
        {
          // The root folder is never saved; its ID stays 0, and FindeKnoten compares against that
          // ID.
          var Ordner = new EcoDmsOrdner(false);
          Ordner.IstWurzel = true;
          Ordner.DatensatzID = datensatzID;
          Ordner.Bezeichnung = datensatzID.ToString();
          Ordner.DMSOrdner = DmsOrdner;
          ordnerWurzel.Tag = Ordner;
          ordnerWurzel.Name = Ordner.Bezeichnung;
          ordnerWurzel.Text = Ordner.Bezeichnung;
          // Old nodes are dropped; the reloaded folders are new objects with ImBaumVorhanden
          // false, so Baumstrukturertellen places all of them.
          ordnerWurzel.Nodes.Clear();

          dmsZephirordnerliste.Clear();
          if (OrdnerlisteLaden)
          {
            dmsZephirordnerliste = DmsordnerlisteLaden(datensatzID, zephirordnerID);
            Baumstrukturertellen();
          }
        }
      }
    }

    /// <summary>
    /// Setzt Pfade in Ordnerliste auf leer
    /// </summary>
    public void Aufräumen()
    {
      // Clears the paths that DmsOrdnerAnlegen matches on, so later imports do not attach to
      // folders matched in an earlier import.
      foreach (var eco in dmsZephirordnerliste.Values)
      {
        eco.Ordnerpfad = "";
        eco.Oberordnerpfad = "";
      }
    }

    /// <summary>
    /// Erzeugt Treeview Baumstruktur unterhalb des Startordners anhand der EcoDmsOrdnerliste
    /// </summary>
    /// <returns></returns>
    public TreeNode Baumstrukturertellen()
    {

      // Returns the node added last, or null when every folder was already in the tree, so after a
      // single new folder it is that folder's node.
      TreeNode Rückgabe = null;
      // Knoten werden in der falschen Reihenfolge entdeckt, dies muss im weiteren Verlauf durch die Knotenposition korrigiert werden.

      dmsZephirordnerliste = dmsZephirordnerliste.OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value);
      // Sorting by ID puts a parent before its children when it was saved first; a child met
      // before its parent is placed throws "Oberordner nicht gefunden".
      if (dmsZephirordnerliste.Count > 0)
      {
        foreach (var strOrd in dmsZephirordnerliste.Values)
        {
          // Folders placed on an earlier call are skipped, which lets callers add one folder to
          // the dictionary and call this again.
          if (!strOrd.ImBaumVorhanden)
          {
            strOrd.ImBaumVorhanden = true;
            // Folders without a valid parent ID are hung directly under the root node.
            if (!DatensatzToolkit.IsValidID(strOrd.OberOrdnerID))
            {
              var Orderknoten = new TreeNode(strOrd.Bezeichnung);
              Orderknoten.Name = strOrd.ID.ToString();
              Orderknoten.Tag = strOrd;
              Orderknoten.ImageIndex = ImageIndex;
              Orderknoten.SelectedImageIndex = SelectedImageIndex;

              // In Reihenfolge einfügen gemäß der Position in der DB
              int EingefügtePosition = strOrd.Position;
              Rückgabe = Orderknoten;
              // A position past the end appends: with 3 children, Position 1 inserts at index 1
              // and Position 5 appends as the fourth.
              if (EingefügtePosition < ordnerWurzel.Nodes.Count)
                ordnerWurzel.Nodes.Insert(EingefügtePosition, Orderknoten);
              else
                ordnerWurzel.Nodes.Add(Orderknoten);
            }
            else
            {
              // Searches the whole tree from the root, so the parent can sit at any depth.
              TreeNode Oberknoten = FindeKnoten(ordnerWurzel, strOrd.OberOrdnerID);
              if (Oberknoten != null)
              {
                var Orderknoten = new TreeNode(strOrd.Bezeichnung);
                Orderknoten.Tag = strOrd;
                Orderknoten.Name = strOrd.ID.ToString();
                Orderknoten.ImageIndex = ImageIndex;
                Orderknoten.SelectedImageIndex = SelectedImageIndex;
                // In Reihenfolge einfügen gemäß der Position in der DB
                int EingefügtePosition = strOrd.Position;
                Rückgabe = Orderknoten;
                if (EingefügtePosition < Oberknoten.Nodes.Count)
                  Oberknoten.Nodes.Insert(EingefügtePosition, Orderknoten);
                else
                  Oberknoten.Nodes.Add(Orderknoten);
              }
              else
              {
                throw new Exception(Sprachtools.Translate("Oberordner nicht gefunden"));
              }
            }
          }
        }
      }
      return Rückgabe;
    }

    /// <summary>
    /// Legt Ordner anhand des Verzeichnisses an
    /// </summary>
    /// <param name="Ordnerverzeichnis"></param>
    /// <param name="AusgewählterKnoten"></param>
    public List<string> DmsOrdnerAnlegen(string Ordnerverzeichnis, TreeNode AusgewählterKnoten = null)
    {
      // Example: with "C:\Daten\Akte" and a selected node this becomes "C:\Daten", the path later
      // given to the selected folder.
      string strOberverzeichnis = Ordnerverzeichnis;

      // Wurde nicht der Stammordner ausgewählt sondern ein Unterordner,
      // wird der Name des Unterordners abgeschnitten und nur der Pfad des Oberordners benötigt
      if (AusgewählterKnoten != null)
      {
        string[] strAusgewählt = strOberverzeichnis.Split('\\');
        if (strAusgewählt.Length > 1) strOberverzeichnis = strOberverzeichnis.Substring(0, strOberverzeichnis.LastIndexOf('\\'));
      }

      // Recurses through every subdirectory. The default string sort puts each path before its
      // subpaths, so a parent is saved and in the dictionary before its children look it up by
      // path.
      List<string> Ordnerliste = Directory.EnumerateDirectories(Ordnerverzeichnis, "*", SearchOption.AllDirectories).ToList();
      // With a selected node the start directory is added as a folder of its own under that node,
      // not just its contents.
      if (AusgewählterKnoten != null) Ordnerliste.Insert(0, Ordnerverzeichnis);
      Ordnerliste.Sort();  // zur erstellung alle Ordner verwenden

      bool IsFirst = true;
      foreach (string Verzeichnis in Ordnerliste)
      {
        // Relative path: for "C:\Akte\Briefe\2020" under "C:\Akte" this is "Briefe\2020". The
        // start directory itself keeps its full path, and its last segment then names the folder.
        string strTeilpfad = Verzeichnis.Replace(Ordnerverzeichnis + "\\", "");
        string strOrdnerpfad = Verzeichnis;

        // Wenn ein anderer Ordner als Startordner aus dem Dir Verzeichnis ausgewählt wird, müssen vorher angelegte Oberordner einbezogen werden
        if (AusgewählterKnoten == null)
        {
          var Suchliste = new List<string>();
          // Without a selected node, a directory whose relative path already exists by names in
          // the tree only gets its paths set, so imported subfolders can attach to it by path.
          var Teile = Verzeichnis.Replace(Ordnerverzeichnis + "\\", "").Split('\\');

          foreach (var Ord in Teile)
          {
            Suchliste.Add(Ord);
          }

          EcoDmsOrdner EcoOrdner = OrdnerSuchen(Suchliste, OrdnerWurzel);
          if (EcoOrdner != null)
          {
            EcoOrdner.Oberordnerpfad = Verzeichnis.Substring(0, Verzeichnis.LastIndexOf("\\" + strTeilpfad.Split('\\').ToList().Last()));
            EcoOrdner.Ordnerpfad = Verzeichnis;
            continue;
          }
        }

        // In den ersten Tagknotens des ausgewählten Treenodes, wird der Ordnerpfad eingeschrieben, damit die Position des Oberordners angelegt werden kann
        bool SolleOberordnerGesetztWerden = IsFirst && AusgewählterKnoten != null && AusgewählterKnoten.Tag != null;
        // Only for the first directory: the selected folder takes the parent path of the start
        // directory, so the first new folder finds it as its parent.
        if (SolleOberordnerGesetztWerden)
        {
          var AusgewählterKnotenOrdner = (EcoDmsOrdner)AusgewählterKnoten.Tag;
          var EcoOrdner = dmsZephirordnerliste.Values.Where(x => x.ID == AusgewählterKnotenOrdner.ID).FirstOrDefault();
          if (EcoOrdner != null)
          {
            EcoOrdner.Ordnerpfad = strOberverzeichnis;
          }
        }

        var EcoDmsOrdner = new EcoDmsOrdner(true);

        string[] SplitArray = strTeilpfad.Split('\\');
        EcoDmsOrdner.Bezeichnung = SplitArray[SplitArray.Length - 1];
        // For "C:\Akte\Briefe\2020" this is "C:\Akte\Briefe"; a path without a backslash is its
        // own parent path.
        EcoDmsOrdner.Oberordnerpfad = Verzeichnis.LastIndexOf('\\') >= 0 ? Verzeichnis.Substring(0, Verzeichnis.LastIndexOf('\\')) : Verzeichnis;
        EcoDmsOrdner.Ordnerpfad = strOrdnerpfad;
        EcoDmsOrdner.DMSOrdner = DmsOrdner;
        EcoDmsOrdner.DatensatzID = DatensatzID;

        int Position = 0;
        if (SolleOberordnerGesetztWerden)
        {
          Position = AusgewählterKnoten.Nodes.Count;
        }
        else
        {
          // Counts the known folders with the same parent path, so siblings get 0, 1, 2 in sorted
          // order.
          Position = dmsZephirordnerliste.Values.Where(x => x.Oberordnerpfad == EcoDmsOrdner.Oberordnerpfad).Count();
        }

        EcoDmsOrdner.Position = Position;
        // Parent is the folder whose Ordnerpfad equals this parent path; if none matches,
        // FirstOrDefault gives 0.
        EcoDmsOrdner.OberOrdnerID = dmsZephirordnerliste.Values.Where(x => x.Ordnerpfad == EcoDmsOrdner.Oberordnerpfad).Select(x => x.ID).FirstOrDefault();
        EcoDmsOrdner.Save();
        // Throws on a duplicate ID, which would mean Save returned an ID already held.
        dmsZephirordnerliste.Add(EcoDmsOrdner.ID, EcoDmsOrdner);

        if (IsFirst) IsFirst = false;
      }

      Baumstrukturertellen();

      return Ordnerliste;
    }

    /// <summary>
    /// Sucht Knoten anhand Knoten und Knotenliste
    /// </summary>
    /// <param name="Knoten"></param>
    /// <param name="OberordnerID"></param>
    /// <returns></returns>
    public TreeNode FindeKnoten(TreeNode Knoten, int OberordnerID)
    {
      // Depth-first search from Knoten: the first node whose folder has the given ID, or null. A
      // node with a null Tag throws on the cast.
      TreeNode Rückgabe = null;

      if (((EcoDmsOrdner)Knoten.Tag).ID == OberordnerID)
      {
        Rückgabe = Knoten;
        return Rückgabe;
      }

      foreach (TreeNode k in Knoten.Nodes)
      {
        if (((EcoDmsOrdner)k.Tag).ID == OberordnerID)
        {
          Rückgabe = k;
          break;
        }
        else
        {
          Rückgabe = FindeKnoten(k, OberordnerID);
          if (Rückgabe != null)
          {
            break;
          }
        }
      }
      return Rückgabe;
    }

    /// <summary>
    /// Löscht alle gespeicherten Ordner für den aktuellen Datensatz
    /// </summary>
    public void Löschen()
    {
      try
      {
        dbConn.BeginTransaction_OBSOLETE();

        // Removes every row of this record and folder kind, subfolders included; the main folders
        // belong to no record, so they are not hit.
        string strBefehl = "DELETE FROM ecodmsordner WHERE DatensatzID =" + DatensatzID.ToString() + " AND ezephirordnerID =" + dmsOrdner.ID.ToString();

        dbConn.nonquery(strBefehl);
        dbConn.Commit_OBSOLETE();

        // Memory is cleared only after the commit, so a failed delete leaves dictionary and tree
        // as they were.
        dmsZephirordnerliste.Clear();

        ordnerWurzel.Nodes.Clear();
      }
      catch (Exception ex)
      {
        dbConn.Rollback_OBSOLETE();
        // Vorhandene (innere) Exception beibehalten
        ExceptionDispatchInfo.Capture(ex).Throw();
      }
    }

    /// <summary>
    /// Legt einen Ordner an und baut dann den Baum neu auf.
    /// </summary>
    /// <param name="Bezeichnung"></param>
    /// <param name="Oberknoten"></param>
    /// <returns></returns>
    public TreeNode OrdnerErstellen(string Bezeichnung, TreeNode Oberknoten)
    {
      if (String.IsNullOrEmpty(Bezeichnung))
      {
        int i = 1;
        string strVerzeichnis = Sprachtools.Translate("Verzeichnis");
        Bezeichnung = String.Format("{0} {1}", strVerzeichnis, i);
        // Takes the smallest free number among the siblings' texts: with "Verzeichnis 1" and
        // "Verzeichnis 2" present the name is "Verzeichnis 3".
        while (Oberknoten.Nodes.Cast<TreeNode>().Select(n => n.Text).Contains(Bezeichnung))
        {
          ++i;
          Bezeichnung = String.Format("{0} {1}", strVerzeichnis, i);
        }
      }
      var NeuerOrdner = new EcoDmsOrdner(true);
      NeuerOrdner.Bezeichnung = Bezeichnung;
      NeuerOrdner.IstWurzel = false;
      NeuerOrdner.ZephirordnerID = ((EcoDmsOrdner)Oberknoten.Tag).ZephirordnerID;
      NeuerOrdner.DatensatzID = ((EcoDmsOrdner)Oberknoten.Tag).DatensatzID;
      NeuerOrdner.OberOrdnerID = ((EcoDmsOrdner)Oberknoten.Tag).ID;
      // Position equals the current child count, so the new folder is appended at the end of its
      // parent.
      NeuerOrdner.Position = Oberknoten.Nodes.Count;

      NeuerOrdner.Save();
      DmsZephirordnerliste.Add(NeuerOrdner.ID, NeuerOrdner);
      // Only the new folder is unplaced, so the call returns that folder's node.
      return Baumstrukturertellen();
    }

    /// <summary>
    /// Gibt ersten Ordner mit übergebenem Pfad zurück
    /// </summary>
    /// <param name="Suchpfad"></param>
    /// <returns></returns>
    public EcoDmsOrdner OrdnerSuchen(string Suchpfad)
    {
      // Matches the full path exactly; null when no folder has it.
      return DmsZephirordnerliste.Values.Where(x => x.Ordnerpfad == Suchpfad).FirstOrDefault();
    }

    /// <summary>
    /// Gibt Ordner der an der letzten Stelle der Suchliste befindet vom Suchknoten
    /// </summary>
    /// <param name="Suchliste"></param>
    /// <param name="Suchknoten"></param>
    /// <returns></returns>
    public EcoDmsOrdner OrdnerSuchen(List<string> Suchliste, TreeNode Suchknoten)
    {
      EcoDmsOrdner Rückgabe = null;
      if (Suchliste.Count > 0)
      {
        var akturdnerbez = Suchliste[0];
        // Removes entries from the caller's list as it descends, so the list is empty or shortened
        // afterwards.
        Suchliste.RemoveAt(0);
        TreeNode neuerKnoten = null;
        foreach (TreeNode SKN in Suchknoten.Nodes)
        {
          if (SKN.Tag != null)
          {
            var NeudmsOrd = (EcoDmsOrdner)SKN.Tag;
            // Matches the first child with that name at each level: ["Briefe","2020"] finds "2020"
            // under "Briefe" under Suchknoten, and null if either is missing.
            if (NeudmsOrd.Bezeichnung == akturdnerbez)
            {
              if (Suchliste.Count == 0)
              {
                Rückgabe = NeudmsOrd;
              }
              neuerKnoten = SKN;
              break;
            }
          }
        }
        if (neuerKnoten != null)
        {
          if (Suchliste.Count > 0)
          {
            Rückgabe = OrdnerSuchen(Suchliste, neuerKnoten);
          }
        }
      }
      return Rückgabe;
    }

    /// <summary>
    /// Erstellt eine Kopie der Ordnerstruktur des aktuellen Objekts unter anderer ZephirOrdner-ID und eventuell anderem Datensatz
    /// </summary>
    /// <param name="DMSOrdnerNeu"></param>
    /// <param name="DatensatzIDNeu"></param>
    /// <returns></returns>
    public EcoDmsOrdnerStruktur StrukturKopieren(DmsOrdnerEnum DMSOrdnerNeu, int DatensatzIDNeu)
    {
      // The constructor already loads existing folders of the target record and kind, so the
      // returned dictionary can hold those as well as the copies.
      var DMSOrdner = new EcoDmsOrdnerStruktur(DMSOrdnerNeu, DatensatzIDNeu);
      List<int> NeueOberOrdnerIDs = new List<int>();
      foreach (var eco in DmsZephirordnerliste.Values)
      {
        var EcoDmsOrdner = new EcoDmsOrdner(true);
        EcoDmsOrdner.Bezeichnung = eco.Bezeichnung;
        EcoDmsOrdner.DatensatzID = DatensatzIDNeu;
        EcoDmsOrdner.DMSOrdner = DMSOrdnerNeu;
        // KopieID and KopieOberOrdnerID exist only in memory; Save does not write them, and they
        // serve to remap parents in the second pass.
        EcoDmsOrdner.KopieID = eco.ID;
        EcoDmsOrdner.KopieOberOrdnerID = eco.OberOrdnerID;
        EcoDmsOrdner.Position = eco.Position;
        // First pass saves each copy without a parent, because the parent's new ID may not exist
        // yet.
        EcoDmsOrdner.Save();
        DMSOrdner.DmsZephirordnerliste.Add(EcoDmsOrdner.ID, EcoDmsOrdner);

        if (DatensatzToolkit.IsValidID(EcoDmsOrdner.KopieOberOrdnerID) && !NeueOberOrdnerIDs.Contains(EcoDmsOrdner.KopieOberOrdnerID))
          NeueOberOrdnerIDs.Add(EcoDmsOrdner.KopieOberOrdnerID);
      }

      foreach (var KopierteOberOrdnerID in NeueOberOrdnerIDs)
      {
        var Ordner = DMSOrdner.DmsZephirordnerliste.Values.Where(x => x.KopieOberOrdnerID == KopierteOberOrdnerID).ToList();
        // The copy made from the old parent supplies the new parent ID; each child is then saved
        // again, this time as an update.
        var NeueOberOrdnerID = DMSOrdner.DmsZephirordnerliste.Values.Where(x => x.KopieID == KopierteOberOrdnerID).Select(x => x.ID).FirstOrDefault();
        foreach (var Ord in Ordner)
        {
          Ord.OberOrdnerID = NeueOberOrdnerID;
          Ord.Save();
        }
      }

      // The copies are added to the dictionary only; this method does not call
      // Baumstrukturertellen, so the returned tree does not show them.
      return DMSOrdner;
    }

    #endregion "Methoden"

    #region "statische Methoden"

    /// <summary>
    /// Cache behind HauptordnerListe, shared by all instances and filled on first read.
    /// </summary>
    private static Dictionary<int, EcoDmsOrdner> dmsHauptordnerliste = new Dictionary<int, EcoDmsOrdner>();
    public static int ImageIndex = 1;

    public static int SelectedImageIndex = 2;

    public static void DmsHauptordnerlisteAnlegen(string Bezeichnung, int ID)
    {
      var Hauptordner = HauptordnerListe;
      var EcoOrdner = new EcoDmsOrdner(Bezeichnung, ID);
      // A non-empty key makes the loader treat the row as a main folder, and
      // AlleUnterordnerLöschen and the subfolder query leave it out.
      EcoOrdner.Schlüssel = "*"; // wird benötigt, damit kein Unterordner
      EcoOrdner.Save();
      Hauptordner.Add(EcoOrdner.ID, EcoOrdner);
    }

    //statische Methoden
    public static Dictionary<int, EcoDmsOrdner> DmsordnerlisteLaden(int DatensatzID = -1, int DMSEnumOrdnerID = -1)
    {
      Dictionary<int, EcoDmsOrdner> eDmsOrdnerListe = new Dictionary<int, EcoDmsOrdner>();
      // Example with DatensatzID 12 and folder kind 3: rows of record 12 or of no record, with an
      // empty or null key, of kind 3. With the defaults: rows of no record with a non-empty key,
      // that is the main folders.
      string strBefehl = @"SELECT * 
FROM ecodmsordner 
WHERE " + (DatensatzID >= 0 ? "(DatensatzID  = " + DatensatzID.ToString() + " OR DatensatzID IS NULL)" : " DatensatzID IS NULL ") + @" AND " + (DatensatzID >= 0 ? @" (aSchluessel = """" OR aSchluessel IS NULL)" : @"aSchluessel <> """"") + (DMSEnumOrdnerID >= 0 ? " AND ezephirordnerID =" + DMSEnumOrdnerID.ToString() : "") + @" 
ORDER BY eZephirordnerID, ID";

      // Without a folder-kind filter only the first row per kind is kept, the lowest ID given the
      // ORDER BY, so the main-folder list has one folder per kind.
      var falseDmsOrdnerfilter = DMSEnumOrdnerID == -1;
      var dmsOrdnerIDs = new List<int>();

      using (var dr = DbConnection.Current.getResultReaderEx(strBefehl))
      {
        while (dr.Read())
        {
          // A null folder kind is read as 0.
          int zephirID = dr.GetNullsafeInt("ezephirordnerID", 0);
          
          if (!dmsOrdnerIDs.Contains(zephirID))
            dmsOrdnerIDs.Add(zephirID);
          else if (falseDmsOrdnerfilter)
            continue;
          
          EcoDmsOrdner Ordner = new EcoDmsOrdner(false);
          Ordner.ID = dr.GetInt32(@"ID");
          Ordner.EcoOrdnerID = dr.GetNullsafeString(@"ecoordnerID");
          Ordner.ZephirordnerID = zephirID;
          Ordner.Bezeichnung = dr.GetNullsafeString(@"aBezeichnung");
          Ordner.Schlüssel = dr.GetNullsafeString(@"aSchluessel");
          Ordner.DatensatzID = dr.GetNullsafeInt(@"DatensatzID", 0);
          Ordner.OberOrdnerID = dr.GetNullsafeInt(@"OberordnerID", 0);
          Ordner.Position = dr.GetInt32(@"Position");
          eDmsOrdnerListe.Add(Ordner.ID, Ordner);
        }
      }

      return eDmsOrdnerListe;
    }

    #endregion "statische Methoden"
  }
}
