/*
 * Wraps a category tree view with a search box and a "next" button. Init loads the tree and then
 * flattens every node depth-first into nodeList, which the search walks in order. Typing collapses
 * the tree and searches again from the first node. The button continues the search after the
 * currently selected node. A label edit that repeats a sibling's name is cancelled and the edit is
 * reopened; an accepted edit rebuilds the flat list.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BaseControls;


namespace WindowsControlLibrary.KategorienControls
{
    public class KategorieControl : ZephirUserControl
    {
        /// <summary>
        /// Flat pre-order list of all tree nodes, whose index order is the search order; it is
        /// created in Init.
        /// </summary>
        IList nodeList;
        /// <summary>
        /// Trimmed and lower-cased copy of the search box text; when it is empty, Suchen returns
        /// false at once.
        /// </summary>
        string suchText = "";
        private System.ComponentModel.IContainer components;
        private ZephirTextBox tbSuche;
        private ZephirButton buNext;
        public KategorieTreeView tvKategorien;
        private Label label1;

        public KategorieControl()
        {
            InitializeComponent();
            // Without a current user the tree keeps the null User set in InitializeComponent.
            if (User.Current == null)
                return;
            this.tvKategorien.User = User.Current;
        }

        public TreeNode SelectedNode
        {
            get { return this.tvKategorien.SelectedNode; }
            set { this.tvKategorien.SelectedNode = value; }
        }

        public int KategorieID
        {
            get { return this.tvKategorien.NodePK; }
        }

        public event EventHandler ItemActivate;

        /// <summary>
        /// Order matters: the tree is filled, then the flat list is built, and only then is the
        /// search text set, because setting it fires TextChanged and searches the fresh list.
        /// </summary>
        public void Init(KategorieTyp KategorieTyp, int? LieferantID = null, string SuchString = "")
        {
            this.tvKategorien.Init(KategorieTyp, LieferantID);
            this.tvKategorien.HideSelection = false;
            nodeList = new ArrayList();
            this.NodeListeErstellen(this.tvKategorien.Nodes);
            this.tbSuche.Text = SuchString;
        }

        public void InsertNode(string Name, int Parentid)
        {
            this.tvKategorien.InsertNode(Name, Parentid);
        }

        public void New()
        {
            this.tvKategorien.New();
        }

        /// <summary>
        /// Recursive pre-order walk that adds each parent before its children, for example A, A1,
        /// A2, B.
        /// </summary>
        private void NodeListeErstellen(TreeNodeCollection Nodes)
        {
            foreach (TreeNode node in Nodes)
            {
                nodeList.Add(node);
                NodeListeErstellen(node.Nodes);
            }
        }

        public void RenameSelected()
        {
            this.tvKategorien.RenameSelected();
        }

        /// <summary>
        /// Returns true and selects the first node after index Startindex whose text contains
        /// suchText, expanding all its ancestors so the node can be shown. It returns false without
        /// wrapping around when nothing further matches.
        /// </summary>
        private bool Suchen(int Startindex)
        {
            if (string.IsNullOrEmpty(this.suchText) == true)
                return false;

            int cop = 0;
            foreach (TreeNode node in nodeList)
            {
                // Post-increment compares the current node's index before advancing: Startindex -1
                // checks from index 0, and Startindex 2 skips indices 0 to 2.
                if (cop++ > Startindex)
                {
                    // suchText is already lower-cased, so this is a case-insensitive substring
                    // match.
                    if (node.Text.ToLower().IndexOf(this.suchText) != -1)
                    {
                        TreeNode parent = node;
                        while ((parent = parent.Parent) != null)
                        {
                            parent.Expand();
                        }
                        node.EnsureVisible();

                        this.tvKategorien.SelectedNode = node;
                        return true;
                    }
                }
            }
            return false;
        }

        private void buNext_Click(object sender, System.EventArgs e)
        {
            // With no selection nothing happens; if the selected node is not in the list, IndexOf
            // gives -1 and the search starts from the first node.
            if (this.tvKategorien.SelectedNode != null)
                this.Suchen(nodeList.IndexOf(this.tvKategorien.SelectedNode));
        }

        private void tbSuche_TextChanged(object sender, System.EventArgs e)
        {
            this.buNext.Protected = (string.IsNullOrEmpty(this.tbSuche.Text) == true);
            this.suchText = this.tbSuche.Text.Trim().ToLower();
            // Collapsing first leaves only the path to the new match expanded.
            this.tvKategorien.CollapseAll();
            this.Suchen(-1);
        }

        private void tvGrouptree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Compares the new label against the siblings under the same parent, or against the
            // root nodes for a top-level node.
            if ((e.Node.Parent == null ? this.tvKategorien.Nodes : e.Node.Parent.Nodes).OfType<TreeNode>().Any(n => n.Text == e.Label))
            {
                Daten.VerweisManager.SendeNachricht(Globalization.Sprachtools.Translate("Die Bezeichnung wurde bereits an eine Unterkategorie dieser Kategorie vergeben."));
                // Cancelling keeps the old text; the node is then reselected and put back into
                // edit mode, so the user must choose another name.
                e.CancelEdit = true;
                this.SelectedNode = e.Node;
                this.RenameSelected();
            }
            else
            {
                // Rebuilds the flat list so that the search order follows the current tree.
                nodeList = new ArrayList();
                this.NodeListeErstellen(this.tvKategorien.Nodes);
            }
        }

        private void tvGrouptree_ItemActivate(object sender, EventArgs e)
        {
            // Forwards the tree's activation to subscribers, with this control as the sender.
            this.ItemActivate?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KategorieControl));
            this.tvKategorien = new KategorieTreeView();
            this.tbSuche = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.buNext = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // tvKategorien
            // 
            this.tvKategorien.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tvKategorien.ImageIndex = 0;
            this.tvKategorien.LabelEdit = true;
            this.tvKategorien.Location = new System.Drawing.Point(0, 32);
            this.tvKategorien.Name = "tvKategorien";
            this.tvKategorien.SelectedImageIndex = 0;
            this.tvKategorien.Size = new System.Drawing.Size(320, 248);
            this.tvKategorien.Sorted = true;
            this.tvKategorien.TabIndex = 0;
            this.tvKategorien.User = null;
            this.tvKategorien.ItemActivate += new System.EventHandler(this.tvGrouptree_ItemActivate);
            this.tvKategorien.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvGrouptree_AfterLabelEdit);
            // 
            // tbSuche
            // 
            this.tbSuche.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tbSuche.BackColor = System.Drawing.SystemColors.Window;
            this.tbSuche.ContextMenuReadOnly = false;
            this.tbSuche.EnableProcessCmdKey = true;
            this.tbSuche.FireDirtyOn = true;
            this.tbSuche.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbSuche.Location = new System.Drawing.Point(55, 1);
            this.tbSuche.MaxLength = 32767;
            this.tbSuche.Name = "tbSuche";
            this.tbSuche.Size = new System.Drawing.Size(185, 21);
            this.tbSuche.TabIndex = 0;
            this.tbSuche.TextChanged += new System.EventHandler(this.tbSuche_TextChanged);
            // 
            // buNext
            // 
            this.buNext.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.buNext.Enabled = false;
            this.buNext.Image = ((System.Drawing.Image)(resources.GetObject("buNext.Image")));
            this.buNext.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buNext.Location = new System.Drawing.Point(246, 0);
            this.buNext.Name = "buNext";
            this.buNext.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.buNext.Size = new System.Drawing.Size(74, 23);
            this.buNext.TabIndex = 1;
            this.buNext.Text = "Nächste";
            this.buNext.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolTip.SetToolTip(this.buNext, "Klicken Sie hier, um zur nächsten zum Suchbegriff passenden Kategorie zu springen.");
            this.buNext.Click += new System.EventHandler(this.buNext_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(4, 1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(68, 21);
            this.label1.TabIndex = 2;
            this.label1.Text = "Suchen";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // KategorieControl
            // 
            this.Controls.Add(this.buNext);
            this.Controls.Add(this.tbSuche);
            this.Controls.Add(this.tvKategorien);
            this.Controls.Add(this.label1);
            this.Name = "KategorieControl";
            this.Size = new System.Drawing.Size(320, 280);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
