/*
 * Shows a fixed hint and one check box above the inherited button panel. The constructor
 * translates the texts after InitializeComponent has created the controls. The caller reads the
 * check box through LöscheLokaleVerweise once the dialog returns.
 */
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;

namespace Forms.Dokumentenverwaltung.Dms
{
    /// <summary>
    /// Fragt vor der Migration der lokalen Dokumentenverwaltung zum DMS, ob die lokalen Verweise danach gelöscht werden.
    /// Bestätigt wird mit "Übertragen" (DialogResult.Yes), wie die Mandanteneinrichtung es erwartet.
    /// </summary>
    public class DmsMigrationOptionsDialog : WindowsControlLibrary.Base.ZephirDialog
    {
        private Label laHinweis;
        private CheckBox cbLöscheLokaleVerweise;

        public DmsMigrationOptionsDialog()
        {
            InitializeComponent();
            Text = Sprachtools.Translate("DMS-Migration");
            laHinweis.Text = Sprachtools.Translate("Alle Dokumente der lokalen Dokumentenverwaltung werden mit ihrer Ordnerstruktur zum DMS übertragen.");
            cbLöscheLokaleVerweise.Text = Sprachtools.Translate("Lokale Verweise nach der Übertragung löschen (die Dateien bleiben erhalten)");
            buOK.Text = Sprachtools.Translate("Übertragen");
        }

        /// <summary>Die Zeilen der lokalen Dokumententabellen werden nach der Übertragung gelöscht.</summary>
        public bool LöscheLokaleVerweise => cbLöscheLokaleVerweise.Checked;

        /// <summary>
        /// Adjusts the inherited buOK, buAbbrechen and buttonPanel instead of creating them. The
        /// base constructor runs first, so they already exist here. buttonPanel is given child
        /// index 0 among the controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.laHinweis = new Label();
            this.cbLöscheLokaleVerweise = new CheckBox();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buOK
            // 
            this.buOK.DialogResult = DialogResult.Yes;
            this.buOK.Location = new System.Drawing.Point(262, 8);
            this.buOK.Size = new System.Drawing.Size(90, 23);
            // 
            // buAbbrechen
            // 
            this.buAbbrechen.Location = new System.Drawing.Point(358, 8);
            // 
            // buttonPanel
            // 
            this.buttonPanel.Location = new System.Drawing.Point(0, 96);
            this.buttonPanel.Size = new System.Drawing.Size(444, 40);
            // 
            // laHinweis
            // 
            this.laHinweis.Location = new System.Drawing.Point(12, 12);
            this.laHinweis.Name = "laHinweis";
            this.laHinweis.Size = new System.Drawing.Size(420, 36);
            this.laHinweis.TabIndex = 0;
            // 
            // cbLöscheLokaleVerweise
            // 
            this.cbLöscheLokaleVerweise.Location = new System.Drawing.Point(12, 56);
            this.cbLöscheLokaleVerweise.Name = "cbLöscheLokaleVerweise";
            this.cbLöscheLokaleVerweise.Size = new System.Drawing.Size(420, 24);
            this.cbLöscheLokaleVerweise.TabIndex = 1;
            // 
            // DmsMigrationOptionsDialog
            // 
            this.ClientSize = new System.Drawing.Size(444, 136);
            this.Controls.Add(this.laHinweis);
            this.Controls.Add(this.cbLöscheLokaleVerweise);
            this.Name = "DmsMigrationOptionsDialog";
            this.Controls.SetChildIndex(this.buttonPanel, 0);
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
