/*
 * Shows a company's documents in a form with a toolbar. With the User-only constructor these are
 * the client documents, and with the three-argument constructor they are the accounting documents.
 * It uses either the DokControl (directory tree DTV plus file list lvDateien) or, when EcoDMS is
 * configured, a DMS control swapped in for it. The toolbar actions Neu, Bearbeiten and Löschen act
 * on whichever part the user last selected, tracked by two flags that the selection handlers set.
 * UpdateButtons enables Edit and Delete only for a non-root folder or a single real document.
 * Saving is a no-op that reports success.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Base;

using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using CallaTia.Basis;
using WindowsControlLibrary.Belege;
using Logik.Basis.Dms;

namespace WindowsControlLibrary.SpecialControls.Dokumentenverwaltung
{
    /// <summary>
    /// Dialogformular zur UserControl DocControl
    /// </summary>
    public class DocControlDialog : MdiToolbarForm
    {
        /// <summary>
        /// True chooses the client folder and path, false the accounting ones. It is set before
        /// Initialisiere runs.
        /// </summary>
        private bool mandantenmodus;
        private IContainer components;
        protected DokControl docControl1;
        private GroupBox gbDocControl;

        /// <summary>
        /// Assigned only when EcoDMS is configured. Löschen and Neu use it when the DMS client is
        /// active.
        /// </summary>
        protected Forms.Basis.Dms.DocControlDms dmsControlDoc;
        
        /// <summary>
        /// Remembers whether the tree or the file list was selected last. Only the handlers wired
        /// in InitDokControl set these flags, so in DMS mode both stay false.
        /// </summary>
        protected bool focuseddtv;
        protected bool focusedlvdateien;

        /// <summary>
        /// Leerer Konstruktor wird benötigt für Toolbarsteuerung
        /// </summary>
        public DocControlDialog()
        {
            // Builds only the designer layout. Initialisiere is not called, so no document control
            // is initialized or activated.
            InitializeComponent();

            User currentUser = User.Current;
        }

        /// <summary>
        /// Dialogformular zur UserControl DocControl
        /// </summary>
        /// <param name="User">User, der an Dialogformular weitergegeben werden soll</param>
        public DocControlDialog(User User)
            : base(User, CallaTia.Basis.LizenzTyp.Keine, Rolle.Null)
        {
            InitializeComponent();

            // Without a current user the form keeps its bare layout and skips all initialization.
            if (User.Current == null)
                return;
            
            mandantenmodus = true;
            Initialisiere();
        }

        /// <summary>
        /// Dialogformular zur UserControl DocControl
        /// </summary>
        /// <param name="User">User, der an Dialogformular weitergegeben werden soll</param>
        /// <param name="Lizenztyp">Lizenztyp, Fenstertyp für ErlaubtenDienst z.B. LizenztypBasis.kannAnreden</param>
        public DocControlDialog(User User, CallaTia.Basis.LizenzTyp Lizenztyp, Rolle Rolle)
            : base(User, Lizenztyp, Rolle)
        {
            InitializeComponent();

            if (User.Current == null)
                return;
            
            mandantenmodus = false;
            Initialisiere();
        }

        protected override IDatensatz Datensatz
        {
            // No record stands behind this form, so the base class gets null.
            get { return null; }
        }

        protected override void Bearbeiten()
        {
            // tsBearbeiten.Enabled is computed by UpdateButtons. This check keeps the keyboard or
            // toolbar from acting when there is no valid target.
            if (!tsBearbeiten.Enabled)
                return;
            
            // Verzeichnis bearbeiten       || docControl1.dtv.SelectedNode.Parent != null
            if (focuseddtv && docControl1.DTV.SelectedNode != null && docControl1.DTV.SelectedNode.Parent != null)
                docControl1.DTV.DirectoryTreeView_VerzeichnisUmbenennen(null, null);
            // Dokument bearbeiten          || Kein oder einzelnes selektiertes Dokument && nicht Neu-Item
            else if (focusedlvdateien && docControl1.lvDateien.SelectedItems.Count == 1 && docControl1.lvDateien.SelectedItems[0] != docControl1.lvDateien.NeuItem)
                docControl1.lvDateien.Bearbeiten();
        }
               
        private void InitDokControl()
        {
            // Einlesen Mandant und Verzeichniseinstellung aus Datei 
            DocPfad dp = new DocPfad(User);
            
            //Allgemeine Controleinstellung
            Text = mandantenmodus ? Sprachtools.Translate("Dokumente des Mandanten") : Sprachtools.Translate("Rechnungswesendokumente");
            // The table name and the folder path both follow the mode, for example
            // "MandantenDokumente" with dp.Mandanten when mandantenmodus is true.
            docControl1.Initialize( mandantenmodus ? "MandantenDokumente" : "RechnungswesenDokumente",
                mandantenmodus ? dp.Mandanten : dp.Rechnungswesen);

            if (!DmsManager.EcoDMSEingestellt)
            {
                // The file-system control needs the database connection before it can list
                // documents.
                docControl1.Activate(User.Datenbankverbindung.Database);
                ActiveControl = docControl1;
                // These subscriptions feed the focus flags and the button state, so Neu,
                // Bearbeiten and Löschen can tell tree actions from list actions.
                docControl1.DTV.AfterSelect += dtv_AfterSelect;
                docControl1.lvDateien.SelectedIndexChanged += lvDateien_SelectedIndexChanged;
                docControl1.Focus();
            }
            else
            {
                // The DMS control replaces docControl1 and is kept for later calls. The folder
                // passed in follows the mode.
                dmsControlDoc = Forms.Basis.Dms.DocControlDms.SwapDokumentControl(
                    this.docControl1, mandantenmodus ? Daten.Basis.Dms.DmsOrdner.Mandanten : Daten.Basis.Dms.DmsOrdner.Rechnungswesen, false);
                ActiveControl = dmsControlDoc;
                dmsControlDoc.LadeDokumente(0);
            }
        }
        /// <summary>
        /// InitForm runs first to set up the base form. The flags are then reset and the editing
        /// mode is set before the document control is built.
        /// </summary>
        private void Initialisiere()
        {
            //Set Formspec
            InitForm(null, null, false);

            focuseddtv = false;
            focusedlvdateien = false;

            IsEditiermodus = true;
            
            //Initialize Dms Controls
            InitDokControl();
            
            //Buttons
            buAbbrechen.Visible = false;
            // Save, discard, OK and cancel are hidden because Speichern and Speicherabfrage have
            // nothing to persist.
            buOK.Visible = false;
            tsSpeichern.Visible = false;
            tsVerwerfen.Visible = false;
        }

        protected override void Löschen()
        {
            // When the DMS client is unavailable, nothing is deleted in either mode.
            if (!tsLöschen.Enabled || DmsManager.EcoDmsClientNichtVerfügbar)
                return;

            // When the DMS client is not active, the local tree or list is used. Otherwise the
            // document selected in the DMS control is deleted.
            if (!DmsManager.EcoDmsClientAktiv)
            {
                    // Verzeichnis löschen          || docControl1.dtv.SelectedNode.Parent != null
                    if (focuseddtv && docControl1.DTV.SelectedNode != null && docControl1.DTV.SelectedNode.Parent != null)
                        docControl1.DTV.DirectoryTreeView_VerzeichnisLöschen(null, null);

                    // Dokument löschen             || Kein oder einzelnes selektiertes Dokument && nicht NeuItem
                    else if (focusedlvdateien && docControl1.lvDateien.SelectedItems.Count == 1 && docControl1.lvDateien.SelectedItems[0] != docControl1.lvDateien.NeuItem)
                        docControl1.lvDateien.Löschen();
            }
            else
                dmsControlDoc.LöscheDokument(dmsControlDoc.AusgewähltesDokument, true);
        }

        protected override void Neu()
        {
            if (!tsNeu.Enabled || DmsManager.EcoDmsClientNichtVerfügbar)
                return;

            if (!DmsManager.EcoDmsClientAktiv)
            {
                // With a non-root node selected, a subfolder is created under it. With no node or
                // the root node selected, a new top-level folder is created instead. If neither
                // flag is set, nothing happens.
                if (focuseddtv)
                {
                    //Neues Unterverzeichnis          || docControl1.dtv.SelectedNode.Parent != null
                    if (docControl1.DTV.SelectedNode != null && docControl1.DTV.SelectedNode.Parent != null)
                        docControl1.DTV.DirectoryTreeView_UnterverzeichnisErstellen(null, null);
                    //Neues Verzeichnis
                    else
                        docControl1.DTV.DirectoryTreeView_VerzeichnisErstellen(null, null);
                }
                else if (focusedlvdateien)
                    docControl1.lvDateien.Neu();
            }
            else
            { 
                // When the DMS client is active, new documents are archived rather than created in
                // the tree or list.
                dmsControlDoc.ArchiviereNeueDokumente();
            }
        }
        
        protected override bool Speicherabfrage()
        {
            // There are never unsaved changes, so closing or switching is always allowed.
            return true;
        }

        protected override bool Speichern()
        {
            return true;
        }

        protected override void UpdateButtons()
        {
            // Löschen und Bearbeiten sind erlaubt, wenn der TreeView den Focus hat und ein Knoten selektiert ist || oder die Dokumentenliste den Focus hat,
            //                                                                                               und es ein einzelnes ausgewähltes Dokument gibt
            bool speichern = ((docControl1.DTV.Focused && docControl1.DTV.SelectedNode != null 
                && (docControl1.DTV.SelectedNode.Parent != null) && !docControl1.lvDateien.Focused) || //Datenträger und Unterordner || 
                              (docControl1.lvDateien.Focused && docControl1.lvDateien.SelectedItems.Count == 1 
                && docControl1.lvDateien.SelectedItems[0] != docControl1.lvDateien.NeuItem && !docControl1.DTV.Focused)); // Dokumente
            
            // New is always enabled because Neu can create either a folder or a file.
            tsNeu.Enabled = true;
            tsBearbeiten.Enabled = speichern;
            tsLöschen.Enabled = speichern;
        }

        private void dtv_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The button state is refreshed before the flags change. The flags then mark the tree
            // as the target of the next toolbar action.
            UpdateButtons();
            focuseddtv = true;
            focusedlvdateien = false;
        }

        private void dtv_GotFocus(object sender, EventArgs e)
        {
            // Refreshes Edit and Delete from the real focus state when the tree gains focus.
            UpdateButtons();
        }

        private void lvDateien_GotFocus(object sender, EventArgs e)
        {
            // Refreshes Edit and Delete from the real focus state when the file list gains focus.
            UpdateButtons();
        }

        private void lvDateien_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
            // Marks the file list as the target of the next toolbar action.
            focusedlvdateien = true;
            focuseddtv = false;
        }

        #region Vom Windows Form Designer generierter Code

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is released here. The base form then disposes the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocControlDialog));
            this.docControl1 = new WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.DokControl();
            this.gbDocControl = new System.Windows.Forms.GroupBox();
            this.buttonpanel.SuspendLayout();
            this.gbDocControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            this.imageList.Images.SetKeyName(2, "");
            this.imageList.Images.SetKeyName(3, "");
            this.imageList.Images.SetKeyName(4, "");
            this.imageList.Images.SetKeyName(5, "");
            this.imageList.Images.SetKeyName(6, "");
            this.imageList.Images.SetKeyName(7, "");
            this.imageList.Images.SetKeyName(8, "");
            this.imageList.Images.SetKeyName(9, "");
            this.imageList.Images.SetKeyName(10, "");
            this.imageList.Images.SetKeyName(11, "");
            this.imageList.Images.SetKeyName(12, "");
            this.imageList.Images.SetKeyName(13, "");
            this.imageList.Images.SetKeyName(14, "");
            this.imageList.Images.SetKeyName(15, "");
            this.imageList.Images.SetKeyName(16, "");
            this.imageList.Images.SetKeyName(17, "");
            this.imageList.Images.SetKeyName(18, "");
            this.imageList.Images.SetKeyName(19, "");
            this.imageList.Images.SetKeyName(20, "");
            // 
            // buttonpanel
            // 
            this.buttonpanel.Location = new System.Drawing.Point(0, 366);
            this.buttonpanel.Size = new System.Drawing.Size(730, 33);
            // 
            // docControl1
            // 
            this.docControl1.Activated = false;
            this.docControl1.DocDataTable = null;
            this.docControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.docControl1.HalfProtected = false;
            this.docControl1.Location = new System.Drawing.Point(3, 17);
            this.docControl1.Name = "docControl1";
            this.docControl1.Protected = false;
            this.docControl1.RootName = null;
            this.docControl1.Size = new System.Drawing.Size(724, 295);
            this.docControl1.TabIndex = 0;
            this.docControl1.TabellenName = null;
            // 
            // gbDocControl
            // 
            this.gbDocControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbDocControl.Controls.Add(this.docControl1);
            this.gbDocControl.ForeColor = System.Drawing.Color.Black;
            this.gbDocControl.Location = new System.Drawing.Point(0, 45);
            this.gbDocControl.Name = "gbDocControl";
            this.gbDocControl.Size = new System.Drawing.Size(730, 315);
            this.gbDocControl.TabIndex = 46;
            this.gbDocControl.TabStop = false;
            this.gbDocControl.Text = "Dokumente";
            // 
            // DocControlDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(730, 399);
            this.Controls.Add(this.gbDocControl);
            this.Name = "DocControlDialog";
            this.Text = "Dokumente des Mandanten";
            this.Controls.SetChildIndex(this.buttonpanel, 0);
            this.Controls.SetChildIndex(this.gbDocControl, 0);
            this.buttonpanel.ResumeLayout(false);
            this.gbDocControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
