/*
 * Fills a drop-down with the selectable category types and exposes the chosen entry as a typed
 * property. Fill loads the items through the base InitItems only on its first call. The loaded
 * flag turns every later call into a no-op, so the list is not rebuilt even if the standalone mode
 * changes afterwards.
 */
using WindowsControlLibrary.BaseControls;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
namespace WindowsControlLibrary.KategorienControls
{
    /// <summary>
    /// ComboBox für alle möglichen Kategorien.
    /// </summary>
    public class KategorieComboBox : ZephirComboBox
    {
        /// <summary>
        /// Set only after InitItems has run, so Fill fills the list at most once per control.
        /// </summary>
        bool loaded = false;
        private System.ComponentModel.IContainer components;

        public KategorieComboBox() : base()
        {
            InitializeComponent();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public KategorieTyp SelectedKategorieTyp
        {
            // The as cast yields null when nothing is selected or the selected value is not a
            // KategorieTyp.
            get { return this.SelectedValue as KategorieTyp; }
            set { this.SelectedValue = value; }
        }

        public void Fill()
        {
            if (loaded == true)
                return;

            // None is never listed. In RalvenorStandloneModus only Personal and Schichten remain,
            // sorted by Bezeichnung.
            InitItems(KategorieTyp.GetValues().Where(w => w != KategorieTyp.None)
                .Where(w => !Tools.CurrentAnwendung.RalvenorStandloneModus || w == KategorieTyp.Personal || w == KategorieTyp.Schichten)
                .OrderBy(o => o.Bezeichnung).ToList(), false);
            // Set after filling so that a second Fill call returns early.
            loaded = true;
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
            this.SuspendLayout();
            // 
            // KategorieComboBox
            // 
            this.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ResumeLayout(false);
        }
    }
}
