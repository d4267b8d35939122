/*
 * A dialog that hosts a KategorieControl filled for the given category type, LieferantID and
 * search text. After the dialog closes, SelectedKategorieID reads the ID straight from that
 * control.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.KategorienControls
{
    public class KategorieSuchDialog : ZephirDialog
    {
        private IContainer components;

        private KategorieControl ucKategorieControl;

        #region Konstruktor

        public KategorieSuchDialog(KategorieTyp KategorieTyp, int? LieferantID, string SuchString)
        {
            InitializeComponent();

            // Without a current user, the constructor stops after InitializeComponent, so the
            // title stays "Kategorie" and the embedded control is never initialized.
            if (User.Current == null)
            {
                return;//User hat nichtsichtbaren Tab eine Zuordnung geändert
            }
            Text = Sprachtools.Translate("{0}", KategorieTyp.Bezeichnung);
            ucKategorieControl.Init(KategorieTyp, LieferantID, SuchString);
        }
        #endregion
        #region Öffentliche Member

        /// <summary>
        /// Selektierte Kategorien ID
        /// </summary>
        public int SelectedKategorieID => ucKategorieControl.KategorieID;
        #endregion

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
            ucKategorieControl = new KategorieControl();
            buttonPanel.SuspendLayout();
            SuspendLayout();
            // 
            // buAbbrechen
            // 
            buAbbrechen.Location = new Point(671, 8);
            // 
            // buOK
            // 
            buOK.Location = new Point(583, 8);
            // 
            // buttonPanel
            // 
            buttonPanel.Location = new Point(0, 423);
            buttonPanel.Size = new Size(757, 40);
            // 
            // ucKategorieControl
            // 
            ucKategorieControl.Dock = DockStyle.Fill;
            ucKategorieControl.Location = new Point(0, 0);
            ucKategorieControl.Name = "ucKategorieControl";
            ucKategorieControl.SelectedNode = null;
            ucKategorieControl.Size = new Size(757, 423);
            ucKategorieControl.TabIndex = 0;
            // 
            // KategorieSuchDialog
            // 
            ClientSize = new Size(757, 463);
            Controls.Add(ucKategorieControl);
            FormSize = new Size(773, 502);
            Location = new Point(0, 0);
            Name = "KategorieSuchDialog";
            Text = "Kategorie";
            Controls.SetChildIndex(buttonPanel, 0);
            Controls.SetChildIndex(ucKategorieControl, 0);
            buttonPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
