/*
 * Edits one EinheitenZusatzKürzel for a given Einheit. The constructor picks or creates the object
 * and shows its Einheitenzeichen. The OK handler checks the entered text, then writes it and the
 * Einheit into that same object, saves it and closes with DialogResult.OK. Callers read the result
 * through the EinheitenZusatzKürzel property, and Abbrechen closes with Cancel through its
 * designer setting.
 */
using System;
using System.Windows.Forms;
using Daten;
using Daten.Einheiten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace Forms.Einheiten
{
    public partial class EinheitenZusatzKürzelDlg : ZephirBaseDialog
    {
        private EinheitenZusatzKürzel einheitenZusatzKürzel;
        private Einheit einheit;

        public EinheitenZusatzKürzelDlg(EinheitenZusatzKürzel EinheitenZusatzKürzel, Einheit Einheit)
        {
            InitializeComponent();

            // With no current user the constructor stops here, leaving both fields null and the
            // text box still protected as the designer set it.
            if (User.Current == null) return;
            einheit = Einheit;

            // A null argument means a new entry; otherwise the given object is edited in place, so
            // the caller's instance is the one saved.
            if (EinheitenZusatzKürzel == null)
                einheitenZusatzKürzel = new EinheitenZusatzKürzel();
            else
                einheitenZusatzKürzel = EinheitenZusatzKürzel;

            ztbEinheitenzeichen.Protected = false;
            ztbEinheitenzeichen.Text = einheitenZusatzKürzel.Einheitenzeichen;
        }


        #region properties
        public EinheitenZusatzKürzel EinheitenZusatzKürzel
        {
            get { return einheitenZusatzKürzel; }
        }

        #endregion

        #region control events

        private void buOK_Click(object sender, EventArgs e)
        {
            // An empty entry keeps the dialog open, puts focus back on the box and saves nothing.
            if (String.IsNullOrEmpty(ztbEinheitenzeichen.Text))
            {
                ztbEinheitenzeichen.Focus();
                VerweisManager.SendeNachricht(Sprachtools.Translate("Einheitenzeichen muss vorhanden sein."), null, null, null, null,
                    MessageOutput.MessageBox);
                return;
            }
            // This local shadows the field: it receives the Einheit that already uses the text,
            // for the message below, while this.einheit is what gets saved.
            Einheit einheit;
            if (EinheitenZusatzKürzel.Validierung(ztbEinheitenzeichen.Text, out einheit))
            {
                einheitenZusatzKürzel.Einheit = this.einheit;
                einheitenZusatzKürzel.Einheitenzeichen = ztbEinheitenzeichen.Text;
                einheitenZusatzKürzel.Save();
                DialogResult = DialogResult.OK;
                Close();
            }
            else
                VerweisManager.SendeNachricht(Sprachtools.Translate("Das Einheitenzeichen ist bereits in Einheit {0} vorhanden.", einheit.Bezeichnung),
                    null, null, null, null, MessageOutput.MessageBox);
        }
        #endregion
    }
}
