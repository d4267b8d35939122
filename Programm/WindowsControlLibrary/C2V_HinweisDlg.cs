/*
 * Builds a modal notice dialog in code: a label with the translated text and the dongle's last
 * error code, plus OK and Cancel buttons whose DialogResult closes the form. The caller reads
 * ShowDialog's result and decides what follows.
 */
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary
{
    /// <summary>
    /// Hinweis der Lizenzverwaltung, wenn der Dongle keine Lizenzanforderung (C2V) liefert: nennt den Fehler
    /// des Dongles; OK öffnet danach die Geräteseite des Lizenzservers, Abbrechen nicht.
    /// </summary>
    public class C2V_HinweisDlg : Form
    {
        private readonly Label lbHinweis;
        private readonly Button buOK;
        private readonly Button buAbbrechen;

        public C2V_HinweisDlg()
        {
            // The error is read once, when the dialog is built. A null or empty value drops the
            // code part, and "12" gives " (Code: 12)".
            string fehler = CallaTia.Lizenzen.Get_LastError();
            lbHinweis = new Label
            {
                Location = new Point(12, 12),
                Size = new Size(396, 96),
                Text = Sprachtools.Translate("Der Lizenzschlüssel (Dongle) konnte nicht gelesen werden, es wurde keine Lizenzanforderung erzeugt.") +
                    (string.IsNullOrEmpty(fehler) ? "" : " (Code: " + fehler + ")") + "\r\n\r\n" +
                    Sprachtools.Translate("Mit OK wird die Geräteseite des Lizenzservers geöffnet, um den Dongle zu prüfen."),
            };
            buOK = new Button { DialogResult = DialogResult.OK, Location = new Point(236, 116), Size = new Size(82, 25), Text = Sprachtools.Translate("OK") };
            buAbbrechen = new Button { DialogResult = DialogResult.Cancel, Location = new Point(326, 116), Size = new Size(82, 25), Text = Sprachtools.Translate("Abbrechen") };

            // Enter triggers OK and Escape triggers Cancel.
            AcceptButton = buOK;
            CancelButton = buAbbrechen;
            ClientSize = new Size(420, 153);
            Controls.AddRange(new Control[] { lbHinweis, buOK, buAbbrechen });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Sprachtools.Translate("Lizenzanforderung");
        }
    }
}
