/*
 * Builds a fixed print dialog in code: the printer caption, a choice between all pages and a page
 * range, the number of copies, and an optional fax number field. The caller shows it, typically
 * with ShowDialog. When the form closes with OK, the FormClosing handler copies the controls into
 * the public result fields. On cancel those fields keep their initial values: allPages true, pages
 * 0 and copies 0.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Forms.Basis.Formulare
{
    /// <summary>
    /// Druckdialog der Formulare: alle Seiten oder ein Seitenbereich, Anzahl der Exemplare und beim
    /// Faxen die Faxnummer. Das Ergebnis steht nach OK in allPages, firstPageSel, lastPageSel und copies.
    /// </summary>
    public class FormularDruck : Form
    {
        public Button btOK;
        public NumericUpDown nudExemplare;
        /// <summary>
        /// This starts true, so a cancelled dialog still reports all pages. Callers should check
        /// the DialogResult before reading the fields.
        /// </summary>
        public bool allPages = true;
        public int firstPageSel;
        public int lastPageSel;
        /// <summary>
        /// Holds 1 to 999 after OK, which fits a short. It stays 0 when the dialog is cancelled.
        /// </summary>
        public short copies;

        private readonly RadioButton rbAlle;
        private readonly RadioButton rbBereich;
        private readonly NumericUpDown nudVon;
        private readonly NumericUpDown nudBis;
        private readonly Label lbFax;
        private readonly TextBox tbFax;

        /// <param name="MinSeite">erste Seite</param>
        /// <param name="MaxSeite">letzte Seite</param>
        /// <param name="AktSeite">vorgeschlagener Anfang des Bereichs</param>
        /// <param name="BisSeite">vorgeschlagenes Ende des Bereichs</param>
        /// <param name="Drucker">Name des Druckers (nur angezeigt)</param>
        /// <param name="Sortieren">sortiert drucken (nur angezeigt)</param>
        /// <param name="Kopien">vorgeschlagene Anzahl Exemplare</param>
        public FormularDruck(int MinSeite, int MaxSeite, int AktSeite, int BisSeite, string Drucker, bool Sortieren, int Kopien)
        {
            Text = "Drucken";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(320, 200);

            // Guards against MaxSeite below MinSeite, so Maximum is never set below Minimum.
            int max = Math.Max(MinSeite, MaxSeite);
            Controls.Add(new Label { Text = "Drucker: " + Drucker + (Sortieren ? " (sortiert)" : ""), Location = new Point(12, 10), AutoSize = true });
            rbAlle = new RadioButton { Text = "Alle Seiten", Location = new Point(12, 36), AutoSize = true, Checked = true };
            rbBereich = new RadioButton { Text = "Seiten", Location = new Point(12, 64), AutoSize = true };
            // Minimum and Maximum are set before Value because NumericUpDown rejects a Value
            // outside its range. The clamp keeps the start page inside it. For example, with pages
            // 1 to 5, AktSeite 0 becomes 1 and AktSeite 9 becomes 5.
            nudVon = new NumericUpDown { Minimum = MinSeite, Maximum = max, Value = Math.Min(Math.Max(AktSeite, MinSeite), max), Location = new Point(90, 62), Width = 60 };
            nudBis = new NumericUpDown { Minimum = MinSeite, Maximum = max, Value = Math.Min(Math.Max(BisSeite, MinSeite), max), Location = new Point(170, 62), Width = 60 };
            Controls.Add(new Label { Text = "Exemplare", Location = new Point(12, 98), AutoSize = true });
            // Kopien of 0 or less becomes 1. Kopien must not exceed 999, because Value is not
            // clamped at the upper end.
            nudExemplare = new NumericUpDown { Minimum = 1, Maximum = 999, Value = Math.Max(1, Kopien), Location = new Point(90, 96), Width = 60 };
            lbFax = new Label { Text = "Faxnummer", Location = new Point(12, 132), AutoSize = true, Visible = false };
            tbFax = new TextBox { Location = new Point(90, 130), Width = 200, Visible = false };
            // Both buttons close the form with their DialogResult. AcceptButton and CancelButton
            // also bind them to Enter and Escape.
            btOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(134, 166) };
            var btAbbrechen = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new Point(222, 166) };
            Controls.AddRange(new Control[] { rbAlle, rbBereich, nudVon, nudBis, nudExemplare, lbFax, tbFax, btOK, btAbbrechen });
            AcceptButton = btOK;
            CancelButton = btAbbrechen;
            FormClosing += (s, e) =>
            {
                // Closing by Cancel, Escape or the window's close box leaves the result fields
                // untouched.
                if (DialogResult != DialogResult.OK)
                    return;
                // The range fields are filled even when all pages are selected. Callers use
                // firstPageSel and lastPageSel only when allPages is false.
                allPages = rbAlle.Checked;
                // Min and Max reorder a reversed range. For example, Von 7 and Bis 3 give
                // firstPageSel 3 and lastPageSel 7.
                firstPageSel = (int)Math.Min(nudVon.Value, nudBis.Value);
                lastPageSel = (int)Math.Max(nudVon.Value, nudBis.Value);
                copies = (short)nudExemplare.Value;
            };
        }

        /// <summary>
        /// Reads and writes the text box directly, whether or not ShowFaxnummer has made it
        /// visible.
        /// </summary>
        public string Faxnummer
        {
            get => tbFax.Text;
            set => tbFax.Text = value;
        }

        /// <summary>
        /// Zeigt das Eingabefeld für die Faxnummer.
        /// </summary>
        public void ShowFaxnummer()
        {
            // The fax label and box start hidden, so only callers that call this method show the
            // field.
            lbFax.Visible = true;
            tbFax.Visible = true;
        }
    }
}
