/*
 * Builds a fixed-size modal dialog entirely in code: a two-column, self-sizing table where each
 * row pairs a translated caption with an empty value label. The public value labels are meant to
 * be filled before the dialog is shown; the parameter row starts hidden, and a FormCodes row
 * exists only when codes are passed.
 */
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;

namespace FormularModul
{
    /// <summary>
    /// Info-Dialog der Formularansicht (Schaltfläche "Info" der ToolbarBase): Modul, Maske, Submaske, Variante und
    /// Nummer des Formulars, sein Datum, der Parametername (nur wenn gesetzt) und die Art des Viewers; mit FormCodes
    /// zusätzlich die Codes, die das Formular unterstützt. Die Toolbar füllt die Werte-Labels vor ShowDialog.
    /// </summary>
    public class Info2 : Form
    {
        public Label lbModul, lbMaske, lbSubmaske, lbVariante, lbNummer, lbDatum, lbParam, lbParameter, lbViewertype;

        public Info2() : this(null) { }

        public Info2(string FormCodes)
        {
            Text = Sprachtools.Translate("Formular-Info");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;

            var tabelle = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Location = new Point(12, 12), AutoSizeMode = AutoSizeMode.GrowAndShrink };
            // The caption goes in first and the value second, so each call fills exactly one table
            // row; the caption comes back through out.
            Label Zeile(string Bezeichnung, out Label Bez)
            {
                Bez = new Label { Text = Sprachtools.Translate(Bezeichnung), AutoSize = true };
                var wert = new Label { AutoSize = true };
                tabelle.Controls.Add(Bez);
                tabelle.Controls.Add(wert);
                return wert;
            }
            lbModul = Zeile("Modul:", out _);
            lbMaske = Zeile("Maske:", out _);
            lbSubmaske = Zeile("Submaske:", out _);
            lbVariante = Zeile("Variante:", out _);
            lbNummer = Zeile("Formularnummer:", out _);
            lbDatum = Zeile("Datum:", out _);
            lbParameter = Zeile("Parameter:", out lbParam);
            // Caption and value must both be made visible to show the parameter row.
            lbParam.Visible = lbParameter.Visible = false;
            lbViewertype = Zeile("Viewer:", out _);
            if (!string.IsNullOrEmpty(FormCodes))
                Zeile("FormCodes:", out _).Text = FormCodes;

            var btOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right };
            // An empty filler in the caption column puts OK under the values.
            tabelle.Controls.Add(new Label());
            tabelle.Controls.Add(btOK);
            Controls.Add(tabelle);
            // Enter and Esc both close the dialog with OK.
            AcceptButton = CancelButton = btOK;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // The right and bottom margin of 12 matches the table's 12,12 offset once AutoSize
            // fits the form around it.
            Padding = new Padding(0, 0, 12, 12);
        }
    }
}
