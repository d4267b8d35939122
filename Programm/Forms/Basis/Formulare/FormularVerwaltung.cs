using System;
using System.Windows.Forms;
using CallaTia.Basis;
using FormularModul;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;

namespace Forms.Basis.Formulare
{
    /// <summary>
    /// Die Formularauswahl des FormularPicker: das FormularSuchPanel, auf die Formulare des Filters beschränkt (eine
    /// Maske samt Submasken, mit VariantenLaden eine Submaske samt Varianten; 0: alle). Im Suchdialog-Modus übernimmt OK,
    /// Doppelklick oder Enter das gewählte Formular als <see cref="ReportFormularID"/>.
    /// </summary>
    public class FormularVerwaltung : MdiToolbarForm
    {
        private FormularSuchPanel formularSuchPanel;

        public FormularVerwaltung(User User, bool SuchDialogModus, int FormularFilter, bool VariantenLaden)
            : base(User, LizenzTyp.Keine, Rolle.Null)
        {
            InitializeComponent();
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
                return;

            InitForm(formularSuchPanel, null, SuchDialogModus);
            formularSuchPanel.SetFormularFilter(FormularFilter, VariantenLaden);
            formularSuchPanel.Init(User);
            formularSuchPanel.LVItemActivate += (s, e) =>
            {
                if (this.SuchDialogModus && ReportFormularID != 0)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            };
            formularSuchPanel.SuchfeldFokussieren();
        }

        /// <summary>Das gewählte Formular (0: keines).</summary>
        public int ReportFormularID =>
            formularSuchPanel.AktivesListView.SelectedItems.Count > 0 ? Convert.ToInt32(formularSuchPanel.AktivesListView.SelectedItems[0].Tag) : 0;

        private void InitializeComponent()
        {
            formularSuchPanel = new FormularSuchPanel { Dock = DockStyle.Fill, Name = "formularSuchPanel" };
            SuspendLayout();
            ClientSize = new System.Drawing.Size(560, 520);
            Controls.Add(formularSuchPanel);
            Name = "FormularVerwaltung";
            Text = WindowsControlLibrary.Globalization.Sprachtools.Translate("Formulare");
            ResumeLayout(false);
        }
    }
}
