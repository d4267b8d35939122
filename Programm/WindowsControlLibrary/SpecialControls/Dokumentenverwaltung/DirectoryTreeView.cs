/*
 * Shows a directory tree rooted at GesetztesVerzeichnis under the label GesetzterWurzelName, and
 * turns create, rename, delete and drop actions into events for the host. GetDirs builds a root
 * node with one level of subfolders. Each later expansion reads from disk the folders of every
 * child of the expanding node, so nodes one level ahead already show whether they can expand.
 * Selection, key presses and context-menu popups record a node and its path, which the edit events
 * pass on. Only AddDirectory2 writes to disk itself; rename and delete are left to the event
 * subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.SpecialControls.Dokumentenverwaltung
{
	/// <summary>
	/// A custom TreeView for selecting directories.
	/// </summary>
	public class DirectoryTreeView : WindowsControlLibrary.BaseControls.ZephirTreeView
	{
		/// <summary>
		/// OnDrop receives the node under the drop point, which may be null, and the dropped items.
		/// Whether each of the four edit events has subscribers also decides which context-menu
		/// items stay visible.
		/// </summary>
		public event TreeViewDropEventHandler OnDrop;
		public event TreeViewEditEventHandler OnUnterverzeichnisErstellen;
		public event TreeViewEditEventHandler OnVerzeichnisErstellen;
		public event TreeViewEditEventHandler OnVerzeichnisLöschen;
		public event TreeViewEditEventHandler OnVerzeichnisUmbenennen;

		/// <summary>
		/// Loaded once for all instances. InsertDir clones them into each control's ImageList at
		/// index 0 (bmRoot), 1 (bmOpenDir) and 2 (bmCloseDir), the indices that the TreeNode
		/// constructors below use.
		/// </summary>
		private static Bitmap bmCloseDir;
		private static Bitmap bmOpenDir;
		private static Bitmap bmRoot;
		private MenuItem ctxMiLöschen;
		private MenuItem ctxMiUnterverzeichnisErstellen;
		private MenuItem ctxMiVerzeichnisErstellen;
		private MenuItem ctxMiVerzeichnisUmbenennen;
		/// <summary>
		/// Set by AfterSelect, KeyDown or a popup over a non-root node. It stays null until one of
		/// these runs, and the edit handlers pass it on unchanged.
		/// </summary>
		private TreeNode AusgewählterKnoten;
		private string AusgewählterKnotenPfad;
		private IContainer components;
		private ContextMenu contextMenu;

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern uint DestroyIcon(IntPtr HICON);

		[DllImport("shell32.dll", CharSet = CharSet.Auto)]
		private static extern uint ExtractIconEx(string LpszFile, int NIconIndex, IntPtr[] PhiconLarge, IntPtr[] PhiconSmall, uint NIcons);

		/// <summary>
		/// If loading an icon throws, a blank 16x16 bitmap is used instead, so the type initializer
		/// cannot fail and InsertDir always has something to clone.
		/// </summary>
		static DirectoryTreeView()
		{
			try
			{
				bmRoot = GetIconBitmap(41);
			}
			catch { bmRoot = new Bitmap(16, 16); }
			try
			{
				bmOpenDir = GetIconBitmap(3);
			}
			catch { bmOpenDir = new Bitmap(16, 16); }
			try
			{
				bmCloseDir = GetIconBitmap(4);
			}
			catch { bmCloseDir = new Bitmap(16, 16); }
		}

		/// <summary>
		/// Standard constructor with WindowsFormsDesigner.
		/// </summary>
		public DirectoryTreeView()
        {
	        // InitializeComponent creates contextMenu, which CustomContextMenuItemsHinzufügen then
	        // fills, so it must run first.
	        InitializeComponent();

	        WindowsControlLibrary.Benutzerverwaltung.User curUser = WindowsControlLibrary.Benutzerverwaltung.User.Current;
	        // Without a current user the control gets no context menu and LabelEdit is left
	        // untouched. The container constructor then also skips Container.Add.
	        if (curUser == null)
		        return;

	        LabelEdit = false;
	        CustomContextMenuItemsHinzufügen();
	        ContextMenu = contextMenu;
		}

		/// <summary>
		/// Standard constructor with container.
		/// </summary>
		public DirectoryTreeView(IContainer Container)
        {
        	InitializeComponent();
			
        	WindowsControlLibrary.Benutzerverwaltung.User curUser = WindowsControlLibrary.Benutzerverwaltung.User.Current;
        	if (curUser == null)
                return;

	        Container.Add(this);
	        LabelEdit = false;
	        CustomContextMenuItemsHinzufügen();
	        ContextMenu = contextMenu;
        }

		internal bool LokalGelöscht { get; set; }

		public string GesetztesVerzeichnis { get; set; }
		
		public string GesetzterWurzelName { get; set; }

		/// <summary>Der (erste) Wurzelknoten, den InsertDir anlegt; null, solange kein Verzeichnis gesetzt ist.</summary>
		private TreeNode Root => Nodes.Count > 0 ? Nodes[0] : null;

		/// <summary>
		/// Called by OnBeforeExpand.
		/// </summary>
		private void AddDirectories(TreeNode TN)
		{
			// Until we do this, we don't know if folder is expanded or not.
			TN.Nodes.Clear();

			//Physischen Pfad des Knotens anlegen.
			string curPath = TN.FullPath;
			// Cuts the root label and the first separator from FullPath, which uses the default
			// backslash PathSeparator. For example, "Akten\2020\Mai" becomes "2020\Mai", which is
			// read from GesetztesVerzeichnis + "\2020\Mai".
			curPath = curPath.Remove(0, curPath.IndexOf("\\") + 1);

			//Verzeichnisinfo laden.
			DirectoryInfo curDirInfo = new DirectoryInfo(GesetztesVerzeichnis + "\\" + curPath);

			//Untervezeichnisse auslesen.
			DirectoryInfo[] curSubDirs;

			// When the folder can't be read, the error is only traced and the node keeps no
			// children, so it shows no expand glyph.
			try
			{
				curSubDirs = curDirInfo.GetDirectories().OrderBy(di => di.FullName).ToArray();
			} 
			catch(Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message);
				System.Diagnostics.Trace.WriteLine(e.StackTrace);
				return;
			}
			
			//Knoten mit neuen Verzeichnissen bestücken.
			foreach (DirectoryInfo curSubDir in curSubDirs)
			{
				// Image 1 is the unselected image and image 2 the selected one, both taken from
				// the ImageList built in InsertDir.
				TreeNode curTN = new TreeNode(curSubDir.Name, 1, 2);
				TN.Nodes.Add(curTN);
			}
			TN = null;
		}

		public void AddDirectory2(string ParentDirectory, string DirectoryPath, bool IsUnterverzeichnis)
		{
			AddDirectory2(new DirectoryInfo(ParentDirectory), new DirectoryInfo(DirectoryPath), IsUnterverzeichnis);
		}

		/// <summary>
		/// Creates a folder named only Zielverzeichnis.Name under Ursprungverzeichnis, so the rest
		/// of Zielverzeichnis is ignored. A subdirectory goes under the selected node. Otherwise
		/// the new node goes under the selected node's parent, or under Root when nothing or a root
		/// is selected.
		/// </summary>
		public void AddDirectory2(DirectoryInfo Ursprungverzeichnis, DirectoryInfo Zielverzeichnis, bool IsUnterverzeichnis)
		{	
			try
			{
				// The folder is created before any node is added, so if this throws the tree stays
				// unchanged and the error is only traced.
				Ursprungverzeichnis.CreateSubdirectory(Zielverzeichnis.Name);
				TreeNode Elter;
				if (IsUnterverzeichnis)
				{
					Elter = SelectedNode == null ? Root : SelectedNode;
				}
				else
				{
					Elter = SelectedNode == null || SelectedNode.Parent == null ? Root : SelectedNode.Parent;
				}

				// When the tree is empty, Root is null and AppendNode returns null. The selection
				// is then cleared, although the folder was created.
				TreeNode curTN = AppendNode(Elter, Zielverzeichnis);
				
				SelectedNode = curTN;
			}
			catch(Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message);
				System.Diagnostics.Trace.WriteLine(e.StackTrace);
			}
			finally
			{
				// Runs even after a failure. Expanding collapsed nodes raises OnBeforeExpand,
				// which rereads subfolders from disk.
				ExpandAll();
			}
		}

		/// <summary>
		/// Adds a display node only and creates nothing on disk. Returns null and adds nothing when
		/// Elter is null.
		/// </summary>
		public TreeNode AppendNode(TreeNode Elter, DirectoryInfo VerzeichnisInfo)
		{
			if (Elter == null)
				return null;

			TreeNode curTN = new TreeNode(VerzeichnisInfo.Name, 1, 2);
			Elter.Nodes.Add(curTN);
			return curTN;
		}

		public TreeNode AppendNode(TreeNode Elter, string VerzeichnisPfad)
		{
			return AppendNode(Elter, new DirectoryInfo(VerzeichnisPfad));
		}

		/// <summary>
		/// Builds the four items once, with translated captions. CustomContextMenuItemsLöschen may
		/// later remove items, and nothing adds them back.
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
		/// Runs at the end of every popup. Any item whose event has no subscriber is taken out of
		/// the menu, and subscribing later does not restore it.
		/// </summary>
		private void CustomContextMenuItemsLöschen()
		{
			if (OnVerzeichnisErstellen == null)
				contextMenu.MenuItems.Remove(ctxMiVerzeichnisErstellen);
			if (OnUnterverzeichnisErstellen == null)
				contextMenu.MenuItems.Remove(ctxMiUnterverzeichnisErstellen);
			if (OnVerzeichnisUmbenennen == null)
				contextMenu.MenuItems.Remove(ctxMiVerzeichnisUmbenennen);
			if (OnVerzeichnisLöschen == null)
				contextMenu.MenuItems.Remove(ctxMiLöschen);
		}

		/// <summary>
		/// Initiates directory reading process.
		/// </summary>
		public void GetDirs(bool IsNächsterKnoten)
		{
			// Needs both settings, otherwise no root is built. ExpandAll still runs on any
			// existing nodes.
			if (!String.IsNullOrEmpty(GesetztesVerzeichnis) && !String.IsNullOrEmpty(GesetzterWurzelName))
				InsertDir(GesetztesVerzeichnis + "\\", GesetzterWurzelName, IsNächsterKnoten);

			ExpandAll();
		}

		/// <summary>
		/// Subroutine of <see cref="GetDirs"/> to read a single directory.
		/// </summary>
		private void InsertDir(string Pfad, string Name, bool IsNächsterKnoten)
		{
			//-----
			//ZielControl erstellen.
			ImageList = new ImageList();
			
			//-----
			//Grafiken des Interface hinzufügen.
			ImageList.Images.Add((Bitmap) bmRoot.Clone());
			ImageList.Images.Add((Bitmap) bmOpenDir.Clone());
			ImageList.Images.Add((Bitmap) bmCloseDir.Clone());
			
			BeginUpdate();

			//-----
			//Alte Nodeliste aktualisieren.
			if (!IsNächsterKnoten)
				Nodes.Clear();
			// With IsNächsterKnoten true, the earlier roots are kept and this one is appended
			// after them, while Root still returns the first. Pfad ends with a backslash, as
			// GetDirs adds one.
			TreeNode curTN = new TreeNode(Name, 0, 0);
			Nodes.Add(curTN);

			//-----
			//Unterknoten aktualisieren.			
			curTN.Nodes.Clear();
			
			//Verzeichnisinfo laden.
			DirectoryInfo curDirInfo = new DirectoryInfo(Pfad);
			
			//Untervezeichnisse auslesen.
			DirectoryInfo[] curSubDirs;

			try
			{
				curSubDirs = curDirInfo.GetDirectories().OrderBy(di => di.FullName).ToArray();
			}
			catch(Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message);
				System.Diagnostics.Trace.WriteLine(e.StackTrace);
				// Balances the BeginUpdate above before leaving. The new root stays without
				// children.
				EndUpdate();
				return;
			}
			
			//Knoten mit neuen Verzeichnissen bestücken.
			foreach (DirectoryInfo curSubDir in curSubDirs)
			{
				TreeNode curSubTN = new TreeNode(curSubDir.Name, 1, 2);
				curTN.Nodes.Add(curSubTN);
			}

			EndUpdate();
		}

		private void ContextMenu_Popup(object sender, EventArgs e)
		{
			//Ist das TreeView geschützt?
			if (Protected)
			{
				// A protected tree disables every item and label editing before the node under the
				// cursor is even looked up.
				ctxMiVerzeichnisUmbenennen.Enabled = false;
				ctxMiUnterverzeichnisErstellen.Enabled = false;
				ctxMiLöschen.Enabled = false;
				LabelEdit = false;
				ctxMiVerzeichnisErstellen.Enabled = false;
				return;
			}

			//Gesuchten Knoten ermitteln.
			TreeNode curTN = GetNodeAt(this.PointToClient(Cursor.Position));

			// The root is recognised only by its text. There, creating a directory is the only
			// action offered, and only when a root name is set. AusgewählterKnoten is not updated
			// in this branch, so the create event reports the node recorded earlier.
			if (curTN == null || curTN.Text == GesetzterWurzelName)//Bin ich bei den Root-Knoten?
			{
				ctxMiVerzeichnisErstellen.Enabled = !String.IsNullOrEmpty(GesetzterWurzelName);
				ctxMiVerzeichnisUmbenennen.Enabled = false;
				ctxMiUnterverzeichnisErstellen.Enabled = false;
				ctxMiLöschen.Enabled = false;
				LabelEdit = false;
			}
			else
			{
				// Label editing is switched on only while a non-root node is under the cursor.
				LabelEdit = true;
				ctxMiVerzeichnisErstellen.Enabled = true;
				ctxMiVerzeichnisUmbenennen.Enabled = true;
				ctxMiUnterverzeichnisErstellen.Enabled = true;
				ctxMiLöschen.Enabled = true;
				AusgewählterKnotenPfad = curTN.FullPath;
				AusgewählterKnoten = curTN;
				
			}
			CustomContextMenuItemsLöschen();
		}

		private void DirectoryTreeView_AfterExpand(object sender, TreeViewEventArgs e)
		{
			Invalidate();
		}

		private void DirectoryTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{		
			if (SelectedNode == null)
				return;

			AusgewählterKnotenPfad = SelectedNode.FullPath;
			AusgewählterKnoten = SelectedNode;
		}

		private void DirectoryTreeView_DragDrop(object sender, DragEventArgs e)
		{
			// A protected or disabled control ignores the drop completely and raises no OnDrop.
			if (Protected || !Enabled)
				return;

			//Prüfen ob die Daten im e.Data-Objekt verfügbar sind.
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				//Die Daten aus der Datenstur extrahieren
				var da = e.Data.GetData(DataFormats.FileDrop);
                KeyValuePair<string,Dokumente>[] koenderDaten = null;

                // Plain file drops deliver a string array of paths, and each path is paired with a
                // null Dokumente. A ready KeyValuePair array is passed as is. Any other payload
                // leaves the data null, but OnDrop still fires.
                var dropFileArr = da as string[];
                if (dropFileArr != null)
                {
                    koenderDaten = new KeyValuePair<string, Dokumente>[dropFileArr.Length];
                    for (var i = 0; i < dropFileArr.Length; i++)
                        koenderDaten[i] = new KeyValuePair<string, Dokumente>(dropFileArr[i], null);
                }
                else
                {
                    if (da is KeyValuePair<string, Dokumente>[])
                        koenderDaten = (KeyValuePair<string, Dokumente>[])da;
                }

                //Ermitteln des Knotens über den die Daten fallen gelassen wurden.
				var tvTargetPoint = PointToClient(new System.Drawing.Point(e.X, e.Y));
				
				OnDrop?.Invoke(sender, new TreeViewDropEventArgs(GetNodeAt(tvTargetPoint), koenderDaten));
			}
		}

		private void DirectoryTreeView_DragEnter(object sender, DragEventArgs e)
		{
			if (Protected || !Enabled)
				return;
			
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				// LokalGelöscht switches the effect to Move. For other formats the effect stays
				// None, so the drop is refused.
				e.Effect = LokalGelöscht ? DragDropEffects.Move : DragDropEffects.Copy;
			}
		}

		private void DirectoryTreeView_KeyDown(object sender, KeyEventArgs e)
		{
			if (Protected || SelectedNode == null)
				return;

			AusgewählterKnotenPfad = SelectedNode.FullPath;
			AusgewählterKnoten = SelectedNode;
			

// KeyData must match exactly, so a key pressed with modifiers is ignored. Delete does nothing on a
// root node, because it has no parent.
if (e.KeyData == Keys.Delete && SelectedNode.Parent != null)
			{
				DirectoryTreeView_VerzeichnisLöschen(sender, EventArgs.Empty);
			}
			if (e.KeyData == Keys.F11)
			{
				// Sorts, then collapses and re-expands, so the whole tree is shown in the new
				// order within one update block.
				BeginUpdate();
				Sort();
				CollapseAll();
				ExpandAll();
				Refresh();
				EndUpdate();
			}
			if (e.KeyData == Keys.Insert)
			{
				// Insert on a child node raises the subdirectory event, and on a root node the
				// directory event.
				if (SelectedNode.Parent != null)
					DirectoryTreeView_UnterverzeichnisErstellen(sender, EventArgs.Empty);
				else
					DirectoryTreeView_VerzeichnisErstellen(sender, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Each of the four handlers only raises its event with the recorded path and node, which
		/// can still be null. The path is the node's FullPath, root label included.
		/// </summary>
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

		/// <summary>
		/// This overridden method sees that the subroutine of <see cref="AddDirectories"/> is called every time a child
		/// tree node expands.
		/// </summary>
		protected override void OnBeforeExpand(TreeViewCancelEventArgs Tvcea)
		{
			//Serviceroutinen des Vaterknotens ausführen.
			base.OnBeforeExpand(Tvcea);

			// Reloads one level deeper: every child of the expanding node has its own subfolders
			// read, so children with subfolders show an expand glyph. Expanding a root therefore
			// reads each first-level folder.
			BeginUpdate();
			
			//Iteration über die Knoten des TreeViews.
			foreach (TreeNode curTN in Tvcea.Node.Nodes)
			{
				//Unterknoten aktualisieren.
				AddDirectories(curTN);
			}

			EndUpdate();
		}

		/// <summary>
		/// Finds an icon in shell32.dll and returns it as a bitmap.
		/// </summary>
		private static Bitmap GetIconBitmap(int Iconindex)
		{
			//Array für die möglichen Handles vorbereiten.
			IntPtr[] curHandles = new IntPtr[1];
			IntPtr[] curSmall = new IntPtr[1];
			
			//Icons laden & ersten Handle ermitteln.
			uint curRet = ExtractIconEx(Environment.SystemDirectory + "\\shell32.dll", Iconindex, curHandles, curSmall, 1);
			Bitmap curBM = null;
			// ExtractIconEx returns UInt32.MaxValue when the file can't be read. Only the small
			// icon is kept, and the large handle is just destroyed.
			if(curRet != UInt32.MaxValue)
			{ //Auswerten der Handles.
				if(curSmall[0] != IntPtr.Zero)
				{ //Gefundenen Handle in das Rückgabebitmap hängen.
					// ToBitmap makes a separate bitmap, so the icon handle can be destroyed right
					// after.
					curBM = System.Drawing.Icon.FromHandle(curSmall[0]).ToBitmap();
					//API-Call für das Löschen des Handles entfernen.
					DestroyIcon(curSmall[0]);
				}
				if(curHandles[0] != IntPtr.Zero)
				{ //API-Call für das Löschen des Handles entfernen.
					DestroyIcon(curHandles[0]);
				}
			}
			//Wurde ein entsprechendes Bitmap erstellt -> retour.
			//Ansonsten ein Simples in Größe und Inhalt einem Iconbitmap entsprechendes
			//Bitmap erstellen.
			return curBM ?? (new Bitmap(16, 16));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region 'Visual Studio Disainer' specific Functionality

		private void InitializeComponent()
		{
			contextMenu = new ContextMenu();
			SuspendLayout();

			//contextMenu
			contextMenu.Popup += new EventHandler(ContextMenu_Popup);

			//DirectoryTreeView
			AllowDrop = true;
			AfterExpand += new TreeViewEventHandler(DirectoryTreeView_AfterExpand);
			AfterSelect += new TreeViewEventHandler(DirectoryTreeView_AfterSelect);
			DragDrop += new DragEventHandler(DirectoryTreeView_DragDrop);
			DragEnter += new DragEventHandler(DirectoryTreeView_DragEnter);
			KeyDown += new KeyEventHandler(DirectoryTreeView_KeyDown);
			ResumeLayout(false);
		}

		#endregion
	}

	/// <summary>
	/// Orders DirectoryInfo objects by full path, using the culture-sensitive string CompareTo. A
	/// null X throws.
	/// </summary>
	public class DirectoryComparer : System.Collections.Generic.IComparer<DirectoryInfo>
	{
		public int Compare(DirectoryInfo X, DirectoryInfo Y)
		{
			return X.FullName.CompareTo(Y.FullName);
		}
	}
}
