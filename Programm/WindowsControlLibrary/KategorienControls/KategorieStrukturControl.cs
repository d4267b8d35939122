/*
 * Combines a category tree with a search box that jumps between matching nodes. After each Init,
 * the tree's nodes are flattened into nodeList in depth-first order, parent before children. The
 * search walks that list by index, so this order decides which match comes next. Typing restarts
 * the search from the top, the Nächste button continues after the selected node, a rename is
 * rejected when a sibling already carries the new label, and the tree's ItemActivate is passed on
 * as this control's own event.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DatabaseLibrary.Base;
using Daten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Strukturen;
using System.Linq;

namespace WindowsControlLibrary.KategorienControls
{
	public class KategorieStrukturControl : ZephirUserControl
	{
		/// <summary>
		/// Flat depth-first copy of all tree nodes, rebuilt by both Init overloads and after an
		/// accepted label edit.
		/// </summary>
		private IList nodeList;
		/// <summary>
		/// Held trimmed and in lower case; node texts are lowered before comparing, so matching
		/// ignores case.
		/// </summary>
		private string suchText = "";
		private IContainer components;
		private BaseControls.ZephirTextBox tbSuche;
		private BaseControls.ZephirButton buNext;
		public KategorieStrukturTreeView tvGrouptree;
		private Label label1;

		/// <summary>
		/// Der neue Kategoriebaum.
		/// </summary>
		public KategorieStrukturControl()
		{
			InitializeComponent();
			// Without a current user the tree is left with no user assigned.
			if (User.Current == null)
				return;
			tvGrouptree.User = User.Current;
		}
			
		public TreeNode SelectedNode
		{
			get { return tvGrouptree.SelectedNode; }
			set { tvGrouptree.SelectedNode = value; }
		}

		/// <summary>
		/// Gibt die ID des ausgewählten Knotens zurück.
		/// </summary>
		public int KategorienID
		{
			get { return tvGrouptree.NodePK; }
		}

		/// <summary>
		/// Initialisiert den Kategoriebaum mit einer Struktur
		/// </summary>
		/// <param name="Struktur">Die Struktur, in der gesucht werden soll</param>
		public void Init(Struktur Struktur)
		{
			tvGrouptree.Init(Struktur, -1);
			tvGrouptree.HideSelection = false;
			nodeList = new ArrayList();
			NodeListeErstellen(tvGrouptree.Nodes);
		}

		/// <summary>
		/// Initialisiert den Kategoriebaum mit einer Kategorie
		/// </summary>
		/// <param name="GruppenTyp">Art der Kategorie</param>
		/// <param name="LieferantID">ID des Lieferanten</param>
		public void Init(KategorieTyp GruppenTyp, int LieferantID, string SuchString = "")
		{
		    // The node list is built before tbSuche.Text is set, so a non-empty SuchString that
		    // differs from the current text fires TextChanged and selects the first match.
		    tvGrouptree.Init(GruppenTyp, LieferantID);
			tvGrouptree.HideSelection = false;
			nodeList = new ArrayList();
			NodeListeErstellen(tvGrouptree.Nodes);
            tvGrouptree.struktur = null;
            tbSuche.Text = SuchString;
		}


        public void InsertNode(string Name, int Parentid)
        {
            tvGrouptree.InsertNode(Name, Parentid, false);
        }

		/// <summary>
		/// Fügt dem Kategoriebaum einen neuen Knoten hinzu.
		/// </summary>
		public void New()
		{
			tvGrouptree.New();
		}

		/// <summary>
		/// Generiert die Liste mit den Knoten, um den Suchmechanismus später zu ermöglichen
		/// </summary>
		/// <param name="Nodes">Alle Knoten als eine Liste</param>
		private void NodeListeErstellen(TreeNodeCollection Nodes)
		{
			foreach (TreeNode tn in Nodes)
			{
				nodeList.Add(tn);
				NodeListeErstellen(tn.Nodes);
			}
		}

		/// <summary>
		/// Benennt den aktuell ausgewählten Knoten um
		/// </summary>
		public void RenameSelected()
		{
			tvGrouptree.RenameSelected();
		}

		/// <summary>
		/// Sucht in den Knoten nach dem gesuchten Text und setzt den ersten Treffer als SelectedNode.
		/// </summary>
		/// <param name="Startindex"></param>
		private bool Suchen(int Startindex)
		{
			if (string.IsNullOrEmpty(suchText))
				return false;

			// i counts every visited node, and only nodes after Startindex are tested; there is no
			// wrap-around. Example with nodes Holz (0), Holzleim (1) and Metall (2) and the text
			// holz: typing selects 0, Next searches after 0 and selects 1, and a further Next
			// finds nothing, so the selection stays on 1.
			int i = 0;
			foreach (TreeNode tn in nodeList)
			{
				if ((i++ > Startindex) && tn.Text.ToLower().IndexOf(suchText) != -1)
				{
					TreeNode tempnode = tn;
					// Expands every ancestor so the hit can be shown.
					while ((tempnode = tempnode.Parent) != null)
						tempnode.Expand();
					tn.EnsureVisible();
					tvGrouptree.SelectedNode = tn;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Ruft die nächsten Treffer auf.
		/// </summary>
		private void buNext_Click(object sender, EventArgs e)
		{
			// Without a selection nothing happens; the selected node's index is the start point,
			// so the search resumes right after it.
			if (tvGrouptree.SelectedNode != null)
				Suchen(nodeList.IndexOf(tvGrouptree.SelectedNode));
		}

		private void tbSuche_TextChanged(object sender, EventArgs e)
		{
			// The button state follows the raw text, while the search uses the trimmed text.
			buNext.Protected = string.IsNullOrEmpty(tbSuche.Text);
			suchText = tbSuche.Text.Trim().ToLower();
			// Collapsing first leaves only the new match's ancestors expanded.
			tvGrouptree.CollapseAll();
			Suchen(-1);
		}

		private void tvGrouptree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// Checks the edited node's siblings; for a top-level node the other top-level nodes.
			if ((e.Node.Parent == null ? tvGrouptree.Nodes : e.Node.Parent.Nodes).OfType<TreeNode>().Any(n => n.Text == e.Label))
			{
				VerweisManager.SendMessage(Sprachtools.Translate("Die Bezeichnung wurde bereits an eine Unterkategorie dieser Kategorie vergeben."));
				e.CancelEdit = true;
				SelectedNode = e.Node;
				RenameSelected();
				return;
			}

			// Rebuilt only after the label has passed the duplicate check.
			nodeList = new ArrayList();
			NodeListeErstellen(tvGrouptree.Nodes);
		}

        public event EventHandler ItemActivate;

        private void tvGrouptree_ItemActivate(object sender, EventArgs e)
        {
            // Relays the tree's event with this control as sender.
            if (ItemActivate != null)
                ItemActivate(this, EventArgs.Empty);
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
			var resources = new ComponentResourceManager(typeof(KategorieStrukturControl));
			tvGrouptree = new KategorieStrukturTreeView();
			tbSuche = new BaseControls.ZephirTextBox();
			buNext = new BaseControls.ZephirButton();
			label1 = new Label();
			SuspendLayout();
			// 
			// tvGrouptree
			// 
			tvGrouptree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tvGrouptree.ImageIndex = 0;
			tvGrouptree.LabelEdit = true;
			tvGrouptree.Location = new Point(0, 32);
			tvGrouptree.Name = "tvGrouptree";
			tvGrouptree.SelectedImageIndex = 0;
			tvGrouptree.Size = new Size(320, 248);
			tvGrouptree.Sorted = true;
			tvGrouptree.TabIndex = 0;
			tvGrouptree.User = null;
			tvGrouptree.ItemActivate += new EventHandler(tvGrouptree_ItemActivate);
			tvGrouptree.AfterLabelEdit += new NodeLabelEditEventHandler(tvGrouptree_AfterLabelEdit);
			// 
			// tbSuche
			// 
			tbSuche.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tbSuche.BackColor = SystemColors.Window;
			tbSuche.ContextMenuReadOnly = false;
			tbSuche.EnableProcessCmdKey = true;
			tbSuche.FireDirtyOn = true;
			tbSuche.ForeColor = SystemColors.ControlText;
			tbSuche.Location = new Point(55, 1);
			tbSuche.MaxLength = 32767;
			tbSuche.Name = "tbSuche";
			tbSuche.Size = new Size(185, 21);
			tbSuche.TabIndex = 0;
			tbSuche.TextChanged += new EventHandler(tbSuche_TextChanged);
			// 
			// buNext
			// 
			buNext.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			buNext.Enabled = false;
			buNext.Image = (Image)resources.GetObject("buNext.Image");
			buNext.ImageAlign = ContentAlignment.MiddleRight;
			buNext.Location = new Point(246, 0);
			buNext.Name = "buNext";
			buNext.Padding = new Padding(0, 0, 2, 0);
			buNext.Size = new Size(74, 23);
			buNext.TabIndex = 1;
			buNext.Text = "Nächste";
			buNext.TextAlign = ContentAlignment.MiddleLeft;
			toolTip.SetToolTip(buNext, "Klicken Sie hier, um zur nächsten zum Suchbegriff passenden Kategorie zu springen.");
			buNext.Click += new EventHandler(buNext_Click);
			// 
			// label1
			// 
			label1.Location = new Point(4, 1);
			label1.Name = "label1";
			label1.Size = new Size(68, 21);
			label1.TabIndex = 2;
			label1.Text = "Suchen";
			label1.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// KategorieStrukturControl
			// 
			Controls.Add(buNext);
			Controls.Add(tbSuche);
			Controls.Add(tvGrouptree);
			Controls.Add(label1);
			Name = "KategorieStrukturControl";
			Size = new Size(320, 280);
			ResumeLayout(false);
			PerformLayout();
		}
	}

}
