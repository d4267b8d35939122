/*
 * Edits a Dokumente object. The constructor fills the controls from it, first resetting
 * description and validity for a new document. Closing with OK runs Übernehmen from OnClosing,
 * which checks the input, writes the fields back and, for a new document, copies the file below
 * serverPfad; a false result keeps the dialog open. A stored GültigBis of DateTime.MinValue means
 * no end, shown by the unchecked box of dtpGültigBis.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.SpecialControls.Dokumentenverwaltung
{
    /// <summary>
    /// Angaben zu einem Dokument der Dokumentenverwaltung (DokControl). Neu: eine Datei wählen, die mit OK in den Zielordner
    /// unter dem Serverpfad kopiert (oder verschoben) wird, wie beim Hineinziehen; Beschreibung und Gültigkeit. Bearbeiten:
    /// nur Beschreibung und Gültigkeit (DokControl schreibt sie danach mit AktualisiereSpaltenWerte).
    /// </summary>
    public class DokDialog : ZephirDialog
    {
        private readonly Dokumente dokumente;
        private readonly bool isNew;
        private readonly string serverPfad;

        private IContainer components;
        private ZephirLabel laDatei;
        private ZephirTextBox tbDatei;
        private Button buDatei;
        private ZephirCheckBox cbVerschieben;
        private ZephirLabel laBeschreibung;
        private ZephirTextBox tbBeschreibung;
        private ZephirLabel laGültigAb;
        private DateTimePicker dtpGültigAb;
        private ZephirLabel laGültigBis;
        private DateTimePicker dtpGültigBis;

        public DokDialog(Dokumente Dokumente, bool IsNew, string ServerPfad)
        {
            InitializeComponent();
            dokumente = Dokumente;
            isNew = IsNew;
            serverPfad = ServerPfad;
            // Without a current user the constructor stops after storing its arguments, so the
            // designer gets an empty form.
            if (User.Current == null)
                return;

            Text = IsNew ? Sprachtools.Translate("Dokument hinzufügen") : Sprachtools.Translate("Dokument bearbeiten");
            laDatei.Text = Sprachtools.Translate("Datei");
            cbVerschieben.Text = Sprachtools.Translate("Datei verschieben");
            laBeschreibung.Text = Sprachtools.Translate("Beschreibung");
            laGültigAb.Text = Sprachtools.Translate("Gültig ab");
            laGültigBis.Text = Sprachtools.Translate("Gültig bis");

            // Eine neue Datei gilt ab heute und ohne Ende (wie beim Hineinziehen)
            if (IsNew)
            {
                // These values go into the passed object at once, so they stay even if the dialog
                // is cancelled.
                Dokumente.Beschreibung = "";
                Dokumente.GültigAb = DateTime.Today;
                Dokumente.GültigBis = DateTime.MinValue;
            }
            tbDatei.Text = IsNew ? "" : Dokumente.Dateiname;
            // In edit mode the file cannot be changed; the picker button and the move option are
            // shown only for a new document.
            tbDatei.ReadOnly = !IsNew;
            buDatei.Visible = cbVerschieben.Visible = IsNew;
            tbBeschreibung.Text = Dokumente.Beschreibung ?? "";
            // A missing or MinValue start shows today, because DateTimePicker cannot show
            // DateTime.MinValue.
            dtpGültigAb.Value = Dokumente.GültigAb == null || Dokumente.GültigAb.Datum == DateTime.MinValue ? DateTime.Today : Dokumente.GültigAb.Datum;
            // Both MinValue and MaxValue count as no end. The box is then unchecked and the picker
            // keeps its current value.
            bool mitEnde = Dokumente.GültigBis != null && Dokumente.GültigBis.Datum != DateTime.MinValue && Dokumente.GültigBis.Datum != DateTime.MaxValue;
            dtpGültigBis.Checked = mitEnde;
            if (mitEnde)
                dtpGültigBis.Value = Dokumente.GültigBis.Datum;
        }

        /// <summary>Die gewählte Datei (neu) nach Prüfung kopieren und die Angaben übernehmen; false lässt den Dialog offen.</summary>
        public bool Übernehmen()
        {
            if (isNew)
            {
                // The text box is editable for a new document, so the typed path is checked here
                // even after the file dialog.
                if (!File.Exists(tbDatei.Text))
                {
                    Daten.VerweisManager.SendeNachricht(Sprachtools.Translate("Die Datei '{0}' wurde nicht gefunden.", tbDatei.Text));
                    return false;
                }
                dokumente.Pfad = tbDatei.Text;
                dokumente.SetzeDateiInformation();
                // Quelle is taken from Pfad only after SetzeDateiInformation has run.
                dokumente.Quelle = dokumente.Pfad;
                dokumente.PcName = "";
                dokumente.Bewegen = cbVerschieben.Checked;
            }
            dokumente.Beschreibung = tbBeschreibung.Text;
            // .Date drops the time. An unchecked end is stored as MinValue, which the constructor
            // reads back as no end.
            dokumente.GültigAb = dtpGültigAb.Value.Date;
            dokumente.GültigBis = dtpGültigBis.Checked ? dtpGültigBis.Value.Date : DateTime.MinValue;
            // Editing always succeeds here. For a new document the result of Kopieren decides
            // whether the dialog closes.
            return !isNew || dokumente.Kopieren(serverPfad);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Only a close with OK is checked. Cancel is set before base.OnClosing, so later
            // Closing handlers already see it.
            if (DialogResult == DialogResult.OK && !Übernehmen())
                e.Cancel = true;
            base.OnClosing(e);
        }

        private void buDatei_Click(object sender, EventArgs e)
        {
            // CheckFileExists makes the file dialog itself refuse names that do not exist.
            using (var dlg = new OpenFileDialog { CheckFileExists = true })
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    tbDatei.Text = dlg.FileName;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            laDatei = new ZephirLabel();
            tbDatei = new ZephirTextBox();
            buDatei = new Button();
            cbVerschieben = new ZephirCheckBox();
            laBeschreibung = new ZephirLabel();
            tbBeschreibung = new ZephirTextBox();
            laGültigAb = new ZephirLabel();
            dtpGültigAb = new DateTimePicker();
            laGültigBis = new ZephirLabel();
            dtpGültigBis = new DateTimePicker();
            buttonPanel.SuspendLayout();
            SuspendLayout();
            buAbbrechen.Location = new Point(354, 8);
            buOK.Location = new Point(266, 8);
            buttonPanel.Location = new Point(0, 170);
            buttonPanel.Size = new Size(440, 40);
            laDatei.Location = new Point(8, 12);
            laDatei.Size = new Size(90, 20);
            tbDatei.Location = new Point(100, 10);
            tbDatei.Name = "tbDatei";
            tbDatei.Size = new Size(290, 22);
            tbDatei.TabIndex = 0;
            buDatei.Location = new Point(396, 9);
            buDatei.Name = "buDatei";
            buDatei.Size = new Size(32, 24);
            buDatei.TabIndex = 1;
            buDatei.Text = "...";
            buDatei.Click += buDatei_Click;
            cbVerschieben.Location = new Point(100, 38);
            cbVerschieben.Name = "cbVerschieben";
            cbVerschieben.Size = new Size(290, 20);
            cbVerschieben.TabIndex = 2;
            laBeschreibung.Location = new Point(8, 68);
            laBeschreibung.Size = new Size(90, 20);
            tbBeschreibung.Location = new Point(100, 66);
            tbBeschreibung.Name = "tbBeschreibung";
            tbBeschreibung.Size = new Size(328, 22);
            tbBeschreibung.TabIndex = 3;
            laGültigAb.Location = new Point(8, 100);
            laGültigAb.Size = new Size(90, 20);
            dtpGültigAb.Format = DateTimePickerFormat.Short;
            dtpGültigAb.Location = new Point(100, 98);
            dtpGültigAb.Name = "dtpGültigAb";
            dtpGültigAb.Size = new Size(140, 22);
            dtpGültigAb.TabIndex = 4;
            laGültigBis.Location = new Point(8, 132);
            laGültigBis.Size = new Size(90, 20);
            dtpGültigBis.Format = DateTimePickerFormat.Short;
            dtpGültigBis.Location = new Point(100, 130);
            dtpGültigBis.Name = "dtpGültigBis";
            dtpGültigBis.ShowCheckBox = true;
            dtpGültigBis.Size = new Size(140, 22);
            dtpGültigBis.TabIndex = 5;
            ClientSize = new Size(440, 210);
            Controls.AddRange(new Control[] { laDatei, tbDatei, buDatei, cbVerschieben, laBeschreibung, tbBeschreibung, laGültigAb, dtpGültigAb, laGültigBis, dtpGültigBis });
            FormSize = new Size(456, 249);
            Name = "DokDialog";
            Text = "Dokument";
            buttonPanel.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
