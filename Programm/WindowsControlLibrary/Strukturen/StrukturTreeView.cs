/*
 * Shows the structures of one StrukturTyp as an editable tree and writes each change through
 * Struktur to the database. Init loads a flat, level-numbered list, and Füllen nests it; each
 * node's Tag holds its structure ID as an int, and new top-level nodes use the structure type's
 * own value as parent ID. The User property must be set before Init or any edit, since loading,
 * renaming and inserting pass the stored user. New, rename and delete are reached through the
 * context menu or keys; a rename is saved in AfterEdit, which restarts editing after a failed
 * save, and deletion first checks whether the structure is still referenced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.KategorienControls;

namespace WindowsControlLibrary.Strukturen
{
	public class StrukturTreeView : TreeView
	{
		private MenuItem menuNeuerStamm;
		private MenuItem menuNeu;
		private MenuItem menuLöschen;
		private MenuItem menuUmbenennen;
		private MenuItem menuAllesAufklappen;
		private MenuItem menuAllesZuklappen;
		private DbConnection dbConn;
		private StrukturTyp strukturTyp;
		private IContainer components;
		private ImageList imageList1;
		private ContextMenu contextMenu1;

		/// <summary>
		/// Null is ignored, so an assigned user cannot be cleared; a non-null user also supplies
		/// the cached connection.
		/// </summary>
		public User User
		{
			get { return user; }
			set
			{
				if (value == null)
					return;
				user = value;
				dbConn = user.Datenbankverbindung;
			}
		}

		private User user;

		public StrukturTreeView()
		{
			InitializeComponent();

			// The menu items can only be added after InitializeComponent has created contextMenu1.
			contextMenu1.MenuItems.Add(menuNeuerStamm = new MenuItem(Kategorie.NeuerStamm, new EventHandler(TreeItemContext_NewRoot)));
			contextMenu1.MenuItems.Add(menuNeu = new MenuItem(Sprachtools.Translate("Neu"), new EventHandler(TreeItemContext_New)));
			contextMenu1.MenuItems.Add(menuLöschen = new MenuItem(Sprachtools.Translate("Löschen"), new EventHandler(TreeItemContext_Löschen)));
			contextMenu1.MenuItems.Add(menuUmbenennen = new MenuItem(Sprachtools.Translate("Umbenennen"), new EventHandler(TreeItemContext_Umbenennen)));
			contextMenu1.MenuItems.Add(new MenuItem("-"));
			contextMenu1.MenuItems.Add(menuAllesAufklappen = new MenuItem(Sprachtools.Translate("Alles aufklappen"), new EventHandler(Expand)));
			contextMenu1.MenuItems.Add(menuAllesZuklappen = new MenuItem(Sprachtools.Translate("Alles zuklappen"), new EventHandler(Collapse)));
			ContextMenu = contextMenu1;
			ContextMenu.Popup += WillPopUp;
		}
		/// <summary>
		/// Initialisiert den Strukturbaum mit dem gewünschten Typ
		/// </summary>
		/// <param name="strukturTyp">Die Art der Struktur</param>
		public void Init(StrukturTyp strukturTyp)
		{
			this.strukturTyp = strukturTyp;
			Nodes.Clear();
			// Filling starts at level 2; Füllen skips level-1 entries.
			Füllen(Struktur.GetListe(user, this.strukturTyp), Nodes, 0, 2);
			ExpandAll();
		}
		/// <summary>
		/// Fügt dem Strukturbaum die Knoten hinzu.
		/// </summary>
		/// <param name="strukturen">Alle Knoten als eine Liste.</param>
		/// <param name="tnc">Aktuelle Unterknotenkollektion.</param>
		/// <param name="id">Aktueller Listenindex.</param>
		/// <param name="level">Aktuelle Verschachtelungstiefe.</param>
		private int Füllen(List<Struktur> strukturen, TreeNodeCollection tnc, int id, int level)
		{
			// tempnc follows the child collection of the node added last, which is where a deeper
			// entry gets nested.
			var tempnc = tnc;
			for (var i = id; i < strukturen.Count; i++)
			{
				var s = strukturen[i];
				// Example with levels 1, 2, 3, 3, 2 starting at level 2: entry 0 is skipped, entry
				// 1 becomes top node A, entry 2 recurses at level 3 and becomes child B of A,
				// entry 3 becomes child C of A, and entry 4 makes the recursion return 3, which
				// the loop increment turns back into 4, so it becomes top node D.
				if (s.Level > level)
				{
					i = Füllen(strukturen, tempnc, i, level + 1);
					continue;
				}
				else if (s.Level < level && s.Level > 1)
					return i - 1;
				else if (s.Level == 1)
					continue;

				var tn = new TreeNode(s.Bezeichnung);
				tn.Tag = s.ID;
				tempnc = tn.Nodes;
				tnc.Add(tn);
			}

			return strukturen.Count - 1;
		}

		/// <summary>
		/// Gibt den vollständigen Pfad des Knotens zurück.
		/// </summary>
		public string Path
		{
			get
			{
				if (SelectedNode == null)
					return "";

				return SelectedNode.FullPath;
			}
		}

		/// <summary>
		/// Gibt die ID des Knotens zurück.
		/// </summary>
		public int NodePK
		{
			get
			{ 
				// Without a selection this is the structure type's value, the same value
				// InsertNode treats as the parent of top-level nodes.
				if (SelectedNode == null)
					return (int)strukturTyp;
				else 
					return (int)SelectedNode.Tag;
			}
		}

		private void Expand(object sender, EventArgs e)
		{
			ExpandAll();
		}

		private void Collapse(object sender, EventArgs e)
		{
			CollapseAll();
		}
		/// <summary>
		/// Reagiert, wenn eine Taste innerhalb des Strukturen-Treeviews gedrückt wird. 
		/// </summary>
		private void KeyWasPressed(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.F7:
				case Keys.Insert:
					{
						e.Handled = true;
						New();
						return;
					}
				case Keys.F2:
				case Keys.F4:
					{
						e.Handled = true;
						RenameSelected();
						return;
					}
				case Keys.Delete:
					{
						e.Handled = true;
						DeleteSelected();
						return;
					}
			}
		}

		private void WillPopUp(object sender, EventArgs e)
		{
			//Mausposition abfragen, um zu überprüfen, ob sich der Mauszeiger
			//auf einem Node befindet und ihn als SelectedNode setzen
			SelectedNode = GetNodeAt(PointToClient(MousePosition));

			// Without a node under the mouse, New, delete and rename are disabled.
			if (SelectedNode == null)
			{
				menuNeu.Enabled = false;
				menuLöschen.Enabled = false;
				menuUmbenennen.Enabled = false;
			}
			else
			{
				// Nodes tagged 0 cannot be deleted; DeleteSelected refuses them as well.
				if ((int)SelectedNode.Tag == 0)
					menuLöschen.Enabled = false;
				else
					menuLöschen.Enabled = true;

				menuNeu.Enabled = true;
				menuUmbenennen.Enabled = true;
			}

			// Expanding and collapsing are enabled only with at least two top-level nodes.
			if (Nodes.Count < 2)
			{
				menuAllesAufklappen.Enabled = false;
				menuAllesZuklappen.Enabled = false;
			}
			else
			{
				menuAllesAufklappen.Enabled = true;
				menuAllesZuklappen.Enabled = true;
			}
            // For SchichtKategorien the New entry is disabled whatever is selected.
            if (strukturTyp == StrukturTyp.SchichtKategorien)
                menuNeu.Enabled = false;


        }
		/// <summary>
		/// Rename retry state: tempnode and zwischenspeicher keep the node and its text from before
		/// the first attempt, and ausgewählt marks that a failed save is being retried.
		/// </summary>
		private TreeNode tempnode;
		private bool ausgewählt = false;
		private string zwischenspeicher;
		private void AfterEdit(object sender, NodeLabelEditEventArgs e)
		{
			// A null Label means the edit ended without a change or was cancelled. Example:
			// renaming Alt to Neu fails, so ausgewählt is set and editing restarts;
			// BeforeLabelEdit keeps Alt, and if the user then cancels, the text returns to Alt and
			// editing starts once more.
			if (e.CancelEdit || e.Label == null)
			{
				if (ausgewählt)
				{
					ausgewählt = false;
					tempnode.Text = zwischenspeicher;
					SelectedNode = tempnode;
					SelectedNode.BeginEdit();
				}
				return;
			}
			try
			{
				// If the database rename throws ApplicationException, the edit is not cancelled,
				// so the rejected label stays shown while editing restarts.
				new Struktur(user, (int) e.Node.Tag).Rename(e.Label == null ? e.Node.Text : e.Label);
				ausgewählt = false;
			}
			catch (ApplicationException ex)
			{
				VerweisManager.SendException(ex);
				ausgewählt = true;
				e.Node.BeginEdit();
			}
		}
		private void StrukturenTreeView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// During a retry, the text saved before the first attempt is kept.
			if (!ausgewählt)
			{
				zwischenspeicher = e.Node.Text;
				tempnode = e.Node;
			}
		}
		/// <summary>
		/// Löscht die ausgewählte Struktur; wird sie bereits verwendet, wird vorher nachgefragt.
		/// </summary>
		public bool Löschen(Struktur st)
		{
			if (SelectedNode == null)
				return true;

			try
			{
				var result = DialogResult.Yes;
				// Sums, over eight tables, the rows whose structure's lft/rgt range lies within
				// st's Left..Right on the same root, which in a nested set means st and everything
				// below it; any count above zero asks before deleting.
				if (Convert.ToInt32(User.Datenbankverbindung.getScalar("SELECT SUM(Cnt) FROM (" +
					"(SELECT Count(*) AS Cnt FROM ARBEITSGANG  ag JOIN strukturtyp s ON s.strukturtypid=ag.untertypid WHERE lft>=" + st.Left + " AND rgt<=" + st.Right + " AND root=" + st.RootID + ") UNION ALL " +
					"(SELECT Count(*) AS Cnt FROM Arbeitskraft  ak JOIN strukturtyp s ON s.strukturtypid=ak.untertypid WHERE lft>=" + st.Left + " AND rgt<=" + st.Right + " AND root=" + st.RootID + ") UNION ALL " +
					"(SELECT Count(*) AS Cnt FROM Werkzeug w JOIN strukturtyp s ON s.strukturtypid=w.untertypid WHERE lft>=" + st.Left + " AND rgt<=" + st.Right + " AND root=" + st.RootID + ") UNION ALL " +
					"(SELECT Count(*) AS Cnt FROM Maschine m JOIN strukturtyp s ON s.strukturtypid=m.untertypid WHERE lft>=" + st.Left + " AND rgt<=" + st.Right + " AND root=" + st.RootID + ") UNION ALL " +
					"(SELECT Count(*) AS Cnt FROM fahrtenbuch f JOIN strukturtyp s ON s.strukturtypid=f.KategorieID WHERE lft>=" + st.Left + " AND rgt<=" + st.Right + " AND root=" + st.RootID + ") UNION ALL " +
					"(SELECT Count(*) AS Cnt FROM schicht bk JOIN strukturtyp s ON s.strukturtypid=bk.strukturID WHERE lft>=" + st.Left + " AND rgt<=" + st.Right + " AND root=" + st.RootID + ") UNION ALL " +
					"(SELECT Count(*) AS Cnt FROM fahrzeug fz JOIN strukturtyp s ON s.strukturtypid=fz.KategorieID WHERE lft>=" + st.Left + " AND rgt<=" + st.Right + " AND root=" + st.RootID + ") UNION ALL " +
					"(SELECT Count(*) AS Cnt FROM poolressourcen prs JOIN strukturtyp s ON s.strukturtypid=prs.eResUntertyp WHERE lft>=" + st.Left + " AND rgt<=" + st.Right + " AND root=" + st.RootID + "))AS t ")) > 0)

					result = VerweisManager.SendMessage_OBSOLETE(
					Sprachtools.Translate(
						"Die Struktur wird bereits verwendet.\r\n\nMöchten Sie sie trotzdem löschen."), Sprachtools.S_Hinweis, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

				// An unused structure keeps result Yes and is deleted without asking; Cancel and
				// No both keep it.
				switch (result)
				{
					case DialogResult.Cancel:
						return false;
					case DialogResult.No:
						return false;
					case DialogResult.Yes:
						st.Delete();
						return true;
				}
			}
			catch (ZephirConstraintException)
			{
				// A constraint violation returns false, so the caller keeps the node.
				return false;
			}

			return true;
		}

		/// <summary>
		/// Gibt den aktuell ausgewählten Knoten zurück.
		/// </summary>
		private TreeNode Current()
		{
			if (SelectedNode != null)
				return SelectedNode;

			// Falls back to the first top-level node; on an empty tree Nodes[0] throws.
			return Nodes[0];
		}

		private void TreeItemContext_NewRoot(object sender, EventArgs e)
		{
			// Passing the structure type's value as parent makes InsertNode add a top-level node.
			InsertNode(Kategorie.NeuerStamm, (int)strukturTyp);
		}

		/// <summary>
		/// Fügt unterhalb des ausgewählten Knotens eine neue Gruppe hinzu.
		/// </summary>
		private void New()
		{
			if (SelectedNode == null)
				return;

			var Parentid = (int)Current().Tag;

			InsertNode(Kategorie.NeueGruppe, Parentid);
		}

		private void InsertNode(string bez, int parentID)
		{
			try
			{
				// The child is created in the database before the node is shown, so an exception
				// from AddChild adds no node, and any exception becomes a message.
				var parent = new Struktur(user, parentID);
				var neu = new TreeNode(bez);
				var stneu = parent.AddChild(neu.Text);

				if( parentID == (int)strukturTyp)
					Nodes.Add(neu);
				else
				{
					// Otherwise the new node goes under the selection, which New checks is
					// present.
					Current().Nodes.Add(neu);
					Current().Expand();
				}
				neu.Tag = stneu.ID;
				// Editing starts at once, and the label the user enters is saved through
				// AfterEdit.
				neu.BeginEdit();
			}
			catch (Exception)
			{
				VerweisManager.SendMessage(Sprachtools.Translate("Die Struktur konnte nicht erstellt werden"));
			}
		}


		private void TreeItemContext_New(object sender, EventArgs e)
		{
			New();
		}

		private void DeleteSelected()
		{
			if (SelectedNode == null || (int)SelectedNode.Tag == 0)
				return;

			var result = VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate(
				"Möchten Sie diese Struktur wirklich löschen?"), Sprachtools.Translate("Struktur löschen"), MessageBoxButtons.YesNo);

			// Löschen may ask a second time when the structure is in use; the node is removed only
			// when Löschen reports success.
			if (result == DialogResult.Yes)
			{
				if (Löschen(new Struktur(User.Current, (int) Current().Tag)))
					Current().Remove();
			}
		}

		private void RenameSelected()
		{
			if (SelectedNode == null)
				return;
			Current().BeginEdit();
		}

		private void TreeItemContext_Löschen(object sender, EventArgs e)
		{
			DeleteSelected();
		}

		private void TreeItemContext_Umbenennen(object sender, EventArgs e)
		{
			RenameSelected();
		}

		private void StrukturenTreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			// A right-click selects the node first, so context menu commands act on it.
			if (e.Button == MouseButtons.Right)
				SelectedNode = e.Node;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			var resources = new ComponentResourceManager(typeof(StrukturTreeView));
			imageList1 = new ImageList(components);
			contextMenu1 = new ContextMenu();
			SuspendLayout();
			imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
			imageList1.TransparentColor = Color.Transparent;
			imageList1.Images.SetKeyName(0, "");
			imageList1.Images.SetKeyName(1, "");
			ImageIndex = 0;
			ImageList = imageList1;
			LabelEdit = true;
			LineColor = Color.Black;
			SelectedImageIndex = 0;
			BeforeLabelEdit += new NodeLabelEditEventHandler(StrukturenTreeView_BeforeLabelEdit);
			AfterLabelEdit += new NodeLabelEditEventHandler(AfterEdit);
			NodeMouseClick += new TreeNodeMouseClickEventHandler(StrukturenTreeView_NodeMouseClick);
			KeyDown += new KeyEventHandler(KeyWasPressed);
			ResumeLayout(false);
		}
	}
}
