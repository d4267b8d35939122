/*
 * Builds a fixed-size modal text dialog entirely in code. The constructor prefills a text box with
 * the given text and adds two buttons whose DialogResult closes the form. Callers read the edited
 * text afterwards through TextResult or getTextBox, which both return the current text box
 * content.
 */
using System.Windows.Forms;
using WindowsControlLibrary.Interfaces;

namespace CustomizingModul.Controls
{
    /// <summary>
    /// Kleiner Eingabedialog für den Namen einer Kartei (neu anlegen, umbenennen): ein Textfeld mit dem
    /// bisherigen Text, OK und Abbrechen.
    /// </summary>
    public class ControlDialog : Form, IControlDialog
    {
        private readonly TextBox tbText = new TextBox();

        public ControlDialog(string Text)
        {
            var buOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 110, Top = 40, Width = 80 };
            var buAbbrechen = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Left = 200, Top = 40, Width = 80 };
            tbText.SetBounds(10, 10, 270, 20);
            tbText.Text = Text;
            ClientSize = new System.Drawing.Size(290, 75);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            // Enter triggers OK and Esc triggers Abbrechen, so keyboard use gives the same results
            // as clicking.
            AcceptButton = buOK;
            CancelButton = buAbbrechen;
            Controls.AddRange(new Control[] { tbText, buOK, buAbbrechen });
        }

        public string TextResult => tbText.Text;

        public string getTextBox() => tbText.Text;
    }
}
