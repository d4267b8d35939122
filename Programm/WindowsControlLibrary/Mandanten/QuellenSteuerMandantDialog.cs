/*
 * Lets the user edit a client's withholding tax settings: the tax rule, the taxpayer type and
 * three exemption flags. The constructor fills two combo boxes and a checkbox list from the
 * client, and OnClosed writes the values back only when the dialog ends with OK. OnClosing runs
 * first and keeps the dialog open while any control fails validation, so only validated values
 * reach the client. The combo boxes map IDs to list positions directly, so each value list must be
 * ordered so that an item's index equals its ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WindowsControlLibrary.Mandanten
{
    public class QuellenSteuerMandantDialog : ZephirDialog
    {
        public QuellenSteuerMandantDialog(Mandant Mandant)
        {
            InitializeComponent();
            // With no current user the constructor stops after building the controls, so no items
            // are loaded and mandant stays unset.
            if (User.Current == null) return;

            mandant = Mandant;
            user = User.Current;
            // IsLoading stays true while the controls are being filled and is reset at the end of
            // the constructor.
            IsLoading = true;
            // Steuerregelung einladen
            cobSteuerregelung.Items.AddRange(Steuerregelung.GetValues());
            cobSteuerzahlerTyp.Items.AddRange(SteuerzahlerTyp.GetValues());
            // Daten zuordnen
            cobSteuerregelung.SelectedIndex = mandant.Steuerregelung.ID;
            cobSteuerzahlerTyp.SelectedIndex = mandant.SteuerzahlerTyp.ID;
            // Befreiung anzeigen
            List<ListViewItem> items = new List<ListViewItem>();
            // Each key type returned here becomes one row. Only the three withholding tax kinds
            // checked below get a stored flag; any other row starts unchecked and is ignored when
            // saving.
            foreach (SchlüsselArt item in SchlüsselArt.GetValues(SchlüsselArt.NullSchlüssel.ID, SchlüsselArt.Quellensteuerindex))
            {
                // The array has one empty string per column, so the list view item gets a subitem
                // for every column and can be indexed by the column's Index.
                ListViewItem lvi = new ListViewItem(new string[lvBefreiung.Columns.Count]);
                lvi.SubItems[chQStArt.Index].Text = item.Bezeichnung;
                if (item.ID == SchlüsselArt.QuellensteuerGewinn.ID)
                    lvi.Checked = mandant.QStGewinnBefreit;
                else if (item.ID == SchlüsselArt.QuellensteuerMwSt.ID)
                    lvi.Checked = mandant.QStMwStBefreit;
                else if (item.ID == SchlüsselArt.QuellensteuerGwSt.ID)
                    lvi.Checked = mandant.QStGwStBefreit;
                // The key type is kept in Tag so OnClosed can tell the rows apart by ID instead of
                // by display text.
                lvi.Tag = item;
                items.Add(lvi);
            }
            lvBefreiung.Items.AddRange(items.ToArray());

            IsLoading = false;
        }

        #region private

        #region Interne Variabeln
        /// <summary>
        /// OnClosed writes the edited values into this object.
        /// </summary>
        public Mandant mandant;
        private Benutzerverwaltung.User user;
        private bool isLoading;
        #endregion
        #endregion
        #region public

        #region Properties
        public bool IsLoading { get { return isLoading; } private set { isLoading = value; } }
        #endregion

        #region Public Funktionen
        #region Overrides
        /// <summary>
        /// The values are written after the base close handling, and only on OK; Cancel leaves the
        /// client unchanged.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (DialogResult == DialogResult.OK)
            {
                // The reverse of the constructor mapping: the selected position is used as the ID.
                mandant.Steuerregelung = Steuerregelung.GetByID(cobSteuerregelung.SelectedIndex);
                mandant.SteuerzahlerTyp = SteuerzahlerTyp.GetByID(cobSteuerzahlerTyp.SelectedIndex);
                foreach (ListViewItem item in lvBefreiung.Items)
                {
                    if (((SchlüsselArt)item.Tag).ID == SchlüsselArt.QuellensteuerGewinn.ID)
                        mandant.QStGewinnBefreit = item.Checked;
                    else if (((SchlüsselArt)item.Tag).ID == SchlüsselArt.QuellensteuerMwSt.ID)
                        mandant.QStMwStBefreit = item.Checked;
                    else if (((SchlüsselArt)item.Tag).ID == SchlüsselArt.QuellensteuerGwSt.ID)
                        mandant.QStGwStBefreit = item.Checked;
                }
            }
        }
        /// <summary>
        /// Validation runs only on OK, so Cancel closes even with invalid input.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
                if (!ValidateAllControls(this))
                {
                    // Cancelling keeps the dialog open; the return skips the base call, so no
                    // Closing event is raised for this attempt.
                    e.Cancel = true;
                    return;
                }
            base.OnClosing(e);
        }
        #endregion
        #endregion
        #endregion

        #region Designer Code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container is only disposed when disposing is true and the container
            // exists.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox gbBefreiung;
        private BaseControls.ListViewControl.BaseListView lvBefreiung;
        private System.Windows.Forms.GroupBox gbAllgemein;
        private System.Windows.Forms.ColumnHeader chBefreit;
        private System.Windows.Forms.ColumnHeader chQStArt;
        private ZephirComboBox cobSteuerregelung;
        private ZephirLabel lSteuerregelung;
        private ZephirComboBox cobSteuerzahlerTyp;
        private ZephirLabel lSteuerzahlerTyp;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.gbBefreiung = new System.Windows.Forms.GroupBox();
            this.lvBefreiung = new WindowsControlLibrary.BaseControls.ListViewControl.BaseListView();
            this.chBefreit = new System.Windows.Forms.ColumnHeader();
            this.chQStArt = new System.Windows.Forms.ColumnHeader();
            this.gbAllgemein = new System.Windows.Forms.GroupBox();
            this.cobSteuerzahlerTyp = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.lSteuerzahlerTyp = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.cobSteuerregelung = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.lSteuerregelung = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.buttonPanel.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.gbBefreiung.SuspendLayout();
            this.gbAllgemein.SuspendLayout();
            this.SuspendLayout();
            // 
            // buAbbrechen
            // 
            this.buAbbrechen.Location = new System.Drawing.Point(374, 6);
            this.kp.SetToolTip(this.buAbbrechen, "Escape");
            // 
            // buOK
            // 
            this.buOK.Location = new System.Drawing.Point(286, 6);
            this.kp.SetToolTip(this.buOK, "F2 oder StrgEnter");
            // 
            // buttonPanel
            // 
            this.buttonPanel.Location = new System.Drawing.Point(0, 324);
            this.buttonPanel.Size = new System.Drawing.Size(460, 38);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.gbBefreiung);
            this.groupBox1.Controls.Add(this.gbAllgemein);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(460, 362);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // gbBefreiung
            // 
            this.gbBefreiung.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbBefreiung.Controls.Add(this.lvBefreiung);
            this.gbBefreiung.Location = new System.Drawing.Point(3, 105);
            this.gbBefreiung.Name = "gbBefreiung";
            this.gbBefreiung.Size = new System.Drawing.Size(451, 218);
            this.gbBefreiung.TabIndex = 1;
            this.gbBefreiung.TabStop = false;
            this.gbBefreiung.Text = "Quellensteuerbefreiung";
            // 
            // lvBefreiung
            // 
            this.lvBefreiung.AllowColumnReorder = true;
            this.lvBefreiung.BackColor = System.Drawing.SystemColors.Window;
            this.lvBefreiung.CheckBoxes = true;
            this.lvBefreiung.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chBefreit,
            this.chQStArt});
            this.lvBefreiung.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvBefreiung.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lvBefreiung.FullRowSelect = true;
            this.lvBefreiung.GridLines = true;
            this.lvBefreiung.HideSelection = false;
            this.lvBefreiung.Location = new System.Drawing.Point(3, 17);
            this.lvBefreiung.Name = "lvBefreiung";
            this.lvBefreiung.Protected = false;
            this.lvBefreiung.Size = new System.Drawing.Size(445, 198);
            this.lvBefreiung.SpalteAnpassen = true;
            this.lvBefreiung.SpaltenGeschützt = new int[0];
            this.lvBefreiung.TabIndex = 0;
            this.lvBefreiung.UseCompatibleStateImageBehavior = false;
            this.lvBefreiung.View = System.Windows.Forms.View.Details;
            // 
            // chBefreit
            // 
            this.chBefreit.Text = "Befreit";
            // 
            // chQStArt
            // 
            this.chQStArt.Text = "Quellensteuerart";
            this.chQStArt.Width = 375;
            // 
            // gbAllgemein
            // 
            this.gbAllgemein.Controls.Add(this.cobSteuerzahlerTyp);
            this.gbAllgemein.Controls.Add(this.lSteuerzahlerTyp);
            this.gbAllgemein.Controls.Add(this.cobSteuerregelung);
            this.gbAllgemein.Controls.Add(this.lSteuerregelung);
            this.gbAllgemein.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbAllgemein.Location = new System.Drawing.Point(3, 17);
            this.gbAllgemein.Name = "gbAllgemein";
            this.gbAllgemein.Size = new System.Drawing.Size(454, 82);
            this.gbAllgemein.TabIndex = 0;
            this.gbAllgemein.TabStop = false;
            this.gbAllgemein.Text = "Allgemein";
            // 
            // cobSteuerzahlerTyp
            // 
            this.cobSteuerzahlerTyp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobSteuerzahlerTyp.FormattingEnabled = true;
            this.cobSteuerzahlerTyp.Location = new System.Drawing.Point(205, 50);
            this.cobSteuerzahlerTyp.Name = "cobSteuerzahlerTyp";
            this.cobSteuerzahlerTyp.SelectedID = 0;
            this.cobSteuerzahlerTyp.Size = new System.Drawing.Size(243, 23);
            this.cobSteuerzahlerTyp.TabIndex = 87;
            // 
            // lSteuerzahlerTyp
            // 
            this.lSteuerzahlerTyp.Location = new System.Drawing.Point(3, 50);
            this.lSteuerzahlerTyp.Name = "lSteuerzahlerTyp";
            this.lSteuerzahlerTyp.Size = new System.Drawing.Size(116, 21);
            this.lSteuerzahlerTyp.TabIndex = 86;
            this.lSteuerzahlerTyp.Text = "Steuerzahlertyp";
            this.lSteuerzahlerTyp.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cobSteuerregelung
            // 
            this.cobSteuerregelung.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobSteuerregelung.FormattingEnabled = true;
            this.cobSteuerregelung.Location = new System.Drawing.Point(205, 17);
            this.cobSteuerregelung.Name = "cobSteuerregelung";
            this.cobSteuerregelung.SelectedID = 0;
            this.cobSteuerregelung.Size = new System.Drawing.Size(243, 23);
            this.cobSteuerregelung.TabIndex = 85;
            // 
            // lSteuerregelung
            // 
            this.lSteuerregelung.Location = new System.Drawing.Point(3, 17);
            this.lSteuerregelung.Name = "lSteuerregelung";
            this.lSteuerregelung.Size = new System.Drawing.Size(116, 21);
            this.lSteuerregelung.TabIndex = 84;
            this.lSteuerregelung.Text = "Steuerregelung";
            this.lSteuerregelung.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // QuellenSteuerMandantDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(460, 362);
            this.Controls.Add(this.groupBox1);
            this.Name = "QuellenSteuerMandantDialog";
            this.Text = "Quellensteuereinrichtung Mandant";
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.buttonPanel, 0);
            this.buttonPanel.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.gbBefreiung.ResumeLayout(false);
            this.gbAllgemein.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #endregion
    }
}
