using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

using System.Windows.Forms;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.SpecialControls.Dokumentenverwaltung
{
	/// <summary>
	/// Panel wird benötigt um den Inhalt eines Verzeichnisses anzeigen zu können.
	/// </summary>
	public partial class OrdnerTreeView : ZephirTreeView
	{
    #region Felder
    /// <summary>
    /// Beim Ziehen verschieben statt kopieren
    /// </summary>
    internal bool LokalGelöscht { get; set; }
    /// <summary>
    /// Zu sichernden Stammpfad zuweisen
    /// </summary>
    public string GesetztesVerzeichnis { get; set; }
    /// <summary>
    /// Name des Wurzelordners
    /// </summary>
    public string GesetzterWurzelName { get; set; }
    /// <summary>
    /// Der Wurzelknoten (der erste, den GetDirs anlegt); null im leeren Baum
    /// </summary>
    public TreeNode Root => Nodes.Count > 0 ? Nodes[0] : null;
    #endregion

    #region Ereignisse
    /// <summary>
    /// Wird gefeuert, wenn Dateien oder Dokumente auf einen Knoten gezogen werden.
    /// </summary>
    public event TreeViewDropEventHandler OnDrop;

    /// <summary>
    /// Sofern ein Anwender ein Unterverzeichnis erstellen will, wird das Event gefeuert.
    /// </summary>
    public event TreeViewEditEventHandler OnUnterverzeichnisErstellen;

    /// <summary>
    /// Sofern ein Anwender einen Dokumentenordner erstellen will, wird das Event gefeuert.
    /// </summary>
    public event TreeViewEditEventHandler OnVerzeichnisErstellen;

    /// <summary>
    /// Sofern ein Anwender einen Dokumentenordner löschen will, wird das Event gefeuert.
    /// </summary>
    public event TreeViewEditEventHandler OnVerzeichnisLöschen;

    /// <summary>
    /// Sofern ein Anwender einen Dokumentenordner umbenennen will, wird das Event gefeuert.
    /// </summary>
    public event TreeViewEditEventHandler OnVerzeichnisUmbenennen;
    #endregion

    #region Konstruktoren
    /// <summary>
    /// Default Konstruktor
    /// </summary>
    public OrdnerTreeView()
		{
			InitializeComponent();
			var _ = Benutzerverwaltung.User.Current;
		}

    /// <summary>
    /// Container Konstruktor
    /// </summary>
    /// <param name="Container"><see cref="IContainer"/></param>
    public OrdnerTreeView(IContainer Container)
		{
			InitializeComponent();
			if (Benutzerverwaltung.User.Current == null) return;

			Container.Add(this);

			LabelEdit = false;

			//Kontextmenu dynamisch erstellte Punkte
			CustomContextMenuItemsHinzufügen();
			ContextMenu = contextMenu;
		}
	#endregion

    #region Methoden
    /// <summary>
    /// Automatische Unterordner holen
    /// </summary>
    /// <param name="TN"><see cref="TreeNode"/></param>
    private void AddDirectories(TreeNode TN)
    {
      // Rebuilds only one level of children; deeper levels are filled when their parent expands.
      TN.Nodes.Clear();

      var dir = TN.FullPath;
      // Strips the root node's text, so "Root\A\B" becomes "A\B" relative to the root's base directory;
      // a root node itself yields its own text unchanged because IndexOf returns -1.
      dir = dir.Remove(0, dir.IndexOf("\\") + 1);

      var wurzel = TN;
      while (wurzel.Parent != null) wurzel = wurzel.Parent;
      var di = new System.IO.DirectoryInfo((wurzel.Tag as string ?? GesetztesVerzeichnis + "\\") + dir);
      DirectoryInfo[] dirCollection;
      try
      {
        // Sorted by full name so children appear alphabetically; unreadable or missing folders are
        // traced and leave the node empty.
        dirCollection = di.GetDirectories().OrderBy(d => d.FullName).ToArray();
      }
      catch (Exception Ex)
      {
        Trace.WriteLine(Ex.Message);
        Trace.WriteLine(Ex.StackTrace);
        return;
      }
      foreach (var dirInfo in dirCollection)
      {
        // Image indices 1 and 2 refer to the open and closed folder bitmaps added in InsertDir.
        var TNEintrag = new TreeNode(dirInfo.Name, 1, 2);
        TN.Nodes.Add(TNEintrag);
      }
    }

    /// <summary>
    /// Kontextmenueinträge erstellen
    /// </summary>
    private void CustomContextMenuItemsHinzufügen()
		{
			ctxMiVerzeichnisErstellen = new MenuItem(Sprachtools.Translate("Verzeichnis erstellen"), DirectoryTreeView_VerzeichnisErstellen);
			ctxMiVerzeichnisUmbenennen = new MenuItem(Sprachtools.Translate("Umbenennen"), DirectoryTreeView_VerzeichnisUmbenennen);
			ctxMiUnterverzeichnisErstellen = new MenuItem(Sprachtools.Translate("Neues Unterverzeichnis"), DirectoryTreeView_UnterverzeichnisErstellen);
			ctxMiLöschen = new MenuItem(Sprachtools.Translate("Löschen"), DirectoryTreeView_VerzeichnisLöschen);

			contextMenu.MenuItems.Add(ctxMiVerzeichnisErstellen);
			contextMenu.MenuItems.Add(ctxMiUnterverzeichnisErstellen);
			contextMenu.MenuItems.Add(ctxMiVerzeichnisUmbenennen);
			contextMenu.MenuItems.Add(ctxMiLöschen);
		}

    /// <summary>
    /// Kontexteinträge löschen
    /// </summary>
    private void CustomContextMenuItemsLöschen()
		{
			// Removes items for edit events nobody subscribed to; runs on every popup, after the
			// Enabled flags are set.
			if (OnVerzeichnisErstellen == null)
				contextMenu.MenuItems.Remove(ctxMiVerzeichnisErstellen);

			if (OnUnterverzeichnisErstellen == null)
				contextMenu.MenuItems.Remove(ctxMiUnterverzeichnisErstellen);

			if (OnVerzeichnisUmbenennen == null)
				contextMenu.MenuItems.Remove(ctxMiVerzeichnisUmbenennen);

			if (OnVerzeichnisLöschen == null)
				contextMenu.MenuItems.Remove(ctxMiLöschen);
		}

    public void GetDirs(bool IsNächsterKnoten)
    {
      //weil Dokumentenbox auch Systemdokumente inkl.
      if (!string.IsNullOrEmpty(GesetztesVerzeichnis) && !string.IsNullOrEmpty(GesetzterWurzelName))
        InsertDir(GesetztesVerzeichnis + "\\", GesetzterWurzelName, IsNächsterKnoten);
      ExpandAll();
    }

    private void InsertDir(string Pfad, string Name, bool IsNächsterKnoten)
		{
			// A fresh ImageList on every call; order matters because nodes use indices 0 root, 1
			// open, 2 closed.
			ImageList = new ImageList();
			ImageList.Images.Add(((System.Drawing.Image)(bmRoot.Clone())));//bug Iconimage kann nur einmal hinzugefügt werden
			ImageList.Images.Add(((System.Drawing.Image)(bmOpenDir.Clone())));
			ImageList.Images.Add(((System.Drawing.Image)(bmCloseDir.Clone())));

			BeginUpdate();

			// When IsNächsterKnoten is true the existing roots are kept and another root is
			// appended.
			if (!IsNächsterKnoten)
				Nodes.Clear();

			TreeNode TN = new TreeNode(Name, 0, 0) { Tag = Pfad };
			Nodes.Add(TN);
			TN.Nodes.Clear();

			var di = new System.IO.DirectoryInfo(Pfad);
			DirectoryInfo[] dirCollection;
			try
			{
				dirCollection = di.GetDirectories().OrderBy(d => d.FullName).ToArray();
			}
			catch (Exception Ex)
			{
				Trace.WriteLine(Ex.Message);
				Trace.WriteLine(Ex.StackTrace);
				// EndUpdate must also run on failure, or the control stays frozen after
				// BeginUpdate.
				EndUpdate();
				return;
			}
			foreach (var dirInfo in dirCollection)
			{
				TreeNode TNEintrag = new TreeNode(dirInfo.Name, 1, 2);
				TN.Nodes.Add(TNEintrag);
			}
			EndUpdate();
		}

    /// <summary>
    /// Kontextmenu anzeigen falls keine Berechtigung bzw. übergeordneten Ordner verwalten
    /// </summary>
    /// <param name="sender"><see cref="object"/></param>
    /// <param name="e"><see cref="EventArgs"/></param>
    private void ContextMenu_Popup(object sender, EventArgs e)
		{
			// Protected disables every item and label editing regardless of the node under the
			// cursor.
			if (this.Protected)
			{
				ctxMiVerzeichnisUmbenennen.Enabled = false;
				ctxMiUnterverzeichnisErstellen.Enabled = false;
				ctxMiLöschen.Enabled = false;
				LabelEdit = false;
				ctxMiVerzeichnisErstellen.Enabled = false;
			}
			else
			{
				// The node under the mouse, not the selected node, decides the target of menu
				// commands.
				var tn = GetNodeAt(PointToClient(Cursor.Position));
				// The root is recognised by its text, so a subfolder named like
				// GesetzterWurzelName is treated as root too.
				if (tn == null || tn.Text == this.GesetzterWurzelName)
				{
					ctxMiVerzeichnisErstellen.Enabled = !string.IsNullOrEmpty(this.GesetzterWurzelName);
					ctxMiVerzeichnisUmbenennen.Enabled = false;
					ctxMiUnterverzeichnisErstellen.Enabled = false;
					ctxMiLöschen.Enabled = false;
					LabelEdit = false;
				}
				else
				{
					LabelEdit = true;
					ctxMiVerzeichnisErstellen.Enabled = true;
					ctxMiVerzeichnisUmbenennen.Enabled = true;
					ctxMiUnterverzeichnisErstellen.Enabled = true;
					ctxMiLöschen.Enabled = true;
					// Stored for the menu handlers, which pass these values to the edit events.
					AusgewählterKnotenPfad = tn.FullPath;
					AusgewählterKnoten = tn;
				}
				CustomContextMenuItemsLöschen();
			}
		}

    private void DirectoryTreeView_AfterExpand(object sender, TreeViewEventArgs e)
		{
			Invalidate();
		}

    private void DirectoryTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (SelectedNode == null) return;
			AusgewählterKnotenPfad = SelectedNode?.FullPath;
			AusgewählterKnoten = SelectedNode;
		}

    private void DirectoryTreeView_DragDrop(object sender, DragEventArgs e)
		{
			if ((Protected) || !Enabled) return;

			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				object data = e.Data.GetData(DataFormats.FileDrop);

				//gedroppte Dateien bzw. Dokumente
        KeyValuePair<string, Dokumente>[] daten = null;

        // Accepts either plain file paths from the shell, paired with null documents, or prepared
        // document pairs; any other payload gives null data to OnDrop.
        if(data is string[] lpsPfade)
        {
          daten = new KeyValuePair<string, Dokumente>[lpsPfade.Length];
          for(int i = 0; i < lpsPfade.Length; i++)
          {
            daten[i] = new KeyValuePair<string, Dokumente>(lpsPfade[i], null);
          }
        }
        else if(data is KeyValuePair<string, Dokumente>[] lkvpDokumente)
        {
          daten = lkvpDokumente;
        }

				// remap the dragenter position to the TreeView
				System.Drawing.Point mousePos = PointToClient(new System.Drawing.Point(e.X, e.Y));
				if (OnDrop != null)
					OnDrop(sender, new TreeViewDropEventArgs(GetNodeAt(mousePos), daten));
			}
		}

    private void DirectoryTreeView_DragEnter(object sender, DragEventArgs e)
		{
			if ((Protected) || !Enabled) return;

			if (e.Data.GetDataPresent(DataFormats.FileDrop))
				e.Effect = LokalGelöscht ? DragDropEffects.Move : DragDropEffects.Copy;
		}

    private void DirectoryTreeView_KeyDown(object sender, KeyEventArgs e)
		{
			if (Protected || SelectedNode == null) return;
			AusgewählterKnotenPfad = SelectedNode.FullPath;
			AusgewählterKnoten = SelectedNode;

			// Delete is not applied to a root node; Insert on a root node creates a folder, elsewhere
			// a subfolder.
			if ((e.KeyData == Keys.Delete) && (SelectedNode.Parent != null))
				DirectoryTreeView_VerzeichnisLöschen(sender, EventArgs.Empty);

			if (e.KeyData == Keys.F11)
			{
				BeginUpdate();
				Sort();
				CollapseAll();
				ExpandAll();
				Refresh();
				EndUpdate();
			}

			if (e.KeyData == Keys.Insert)
			{
				if (SelectedNode.Parent != null)
					DirectoryTreeView_UnterverzeichnisErstellen(sender, EventArgs.Empty);
				else
					DirectoryTreeView_VerzeichnisErstellen(sender, EventArgs.Empty);
			}
		}

    public void DirectoryTreeView_VerzeichnisErstellen(object sender, EventArgs e)
	{
			OnVerzeichnisErstellen?.Invoke(this, new TreeViewEditEventArgs(AusgewählterKnotenPfad, AusgewählterKnoten));
	}

    public void DirectoryTreeView_VerzeichnisLöschen(object sender, EventArgs e)
	{
			OnVerzeichnisLöschen?.Invoke(this, new TreeViewEditEventArgs(AusgewählterKnotenPfad, AusgewählterKnoten));
	}

    public void DirectoryTreeView_VerzeichnisUmbenennen(object sender, EventArgs e)
		{
			OnVerzeichnisUmbenennen?.Invoke(this, new TreeViewEditEventArgs(AusgewählterKnotenPfad, AusgewählterKnoten));
		}

    public void DirectoryTreeView_UnterverzeichnisErstellen(object sender, EventArgs e)
		{
			OnUnterverzeichnisErstellen?.Invoke(this, new TreeViewEditEventArgs(AusgewählterKnotenPfad, AusgewählterKnoten));
		}

    protected override void OnBeforeExpand(TreeViewCancelEventArgs Tvcea)
		{
			base.OnBeforeExpand(Tvcea);

			// Fills the grandchildren before the node opens so each child can show an expand
			// marker.
			BeginUpdate();
			foreach (TreeNode td in Tvcea.Node.Nodes)
			{
				AddDirectories(td);
			}
			EndUpdate();
		}

    private static System.Drawing.Bitmap GetIconBitmap(int Iconindex)
    {
      IntPtr[] largeIcon = new IntPtr[1];
      IntPtr[] smallIcon = new IntPtr[1];
      // Only one icon pair is requested; uint.MaxValue signals failure of the call.
      uint RC = ExtractIconEx(Environment.SystemDirectory + "\\shell32.dll", Iconindex, largeIcon, smallIcon, 1);

      System.Drawing.Bitmap bmFolderOpen = null;
      if (RC != uint.MaxValue)
      {
        if (smallIcon[0] != System.IntPtr.Zero)
        {
          // ToBitmap copies the image, so the handle can be destroyed right after; both handles
          // are released to avoid leaking GDI resources.
          bmFolderOpen = System.Drawing.Icon.FromHandle(smallIcon[0]).ToBitmap();
          DestroyIcon(smallIcon[0]);
        }
        if (largeIcon[0] != System.IntPtr.Zero)
          DestroyIcon(largeIcon[0]);
      }
      if (bmFolderOpen == null)
        return new System.Drawing.Bitmap(16, 16);
      return bmFolderOpen;
    }
    #endregion
  }
}
