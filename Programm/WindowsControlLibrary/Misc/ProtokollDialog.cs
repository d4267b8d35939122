/*
 * Shows a read-only text in a resizable, always-on-top dialog and lets the user copy it to the
 * clipboard. The constructor normalizes the text's line breaks, sets the caption, and maps a
 * MessageBoxButtons choice onto the three right-hand buttons through setzeButton, which hides any
 * button given DialogResult.None. FügeHinuzText appends further text and drops the oldest
 * characters so the box stays within MaxLength. Escape always closes the dialog with Cancel,
 * whichever buttons are shown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Globalization;
using Daten;
using System.Linq;

namespace WindowsControlLibrary.Misc
{
    /// <summary>
    /// Zusammenfassung für EventLogWindow.
    /// </summary>
    public class ProtokollDialog : ZephirBaseDialog
    {
        #region Komponenten-Designer-generierter Code
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// bu1, bu2 and bu3 sit left to right at the bottom right; bu3 is the AcceptButton and gets
        /// focus, so each mapping puts the main answer there.
        /// </summary>
        private System.Windows.Forms.Button bu3;
        private System.Windows.Forms.Button buKopieren;
        private WindowsControlLibrary.BaseControls.ZephirTextBox textbox;
        private System.Windows.Forms.Button bu2;
        private System.Windows.Forms.Button bu1;
        #endregion

        #region Konstruktoren, Destruktoren
        /// <summary>
        /// Erzeugt einen Dialog, der die Nachricht anzeigt. Die Überschrift und Buttons werden entsprechend der ZephirMessage gesetzt.
        /// </summary>
        /// <param name="Nachricht">Die Nachricht, die angezeigt werden soll.</param>
        public ProtokollDialog(ZephirMessage Nachricht)
            : this(Nachricht.AnzeigeNachricht, Nachricht.AnzeigeÜberschrift, Daten.MessageExtensions.ZuNachrichtBoxButtons(Nachricht.Optionen))
        {
        }

        /// <summary>
        /// The parameter Text hides Form.Text, so the caption is set through this.Text. A null
        /// Betreff falls back to the translated default caption.
        /// </summary>
        public ProtokollDialog(string Text, string Betreff = null, System.Windows.Forms.MessageBoxButtons Buttons = System.Windows.Forms.MessageBoxButtons.OK)
        {
            // Dieser Aufruf ist für den Windows Form-Designer erforderlich.
            InitializeComponent();

            Text = Text ?? string.Empty;
            Betreff = Betreff ?? Sprachtools.Translate("Aufgetretene Ereignisse");

            this.Text = Betreff;
            textbox.ContextMenuReadOnly = true;
            // The \r\n alternative is tried first so a CRLF pair stays one break; for example
            // "a\nb\r\nc" becomes "a", "b", "c" on three lines rather than gaining an extra blank
            // line.
            textbox.Text = Regex.Replace(Text, "\\r\\n|\\n|\\r", Environment.NewLine);

            if(Buttons == MessageBoxButtons.RetryCancel)
            {
                setzeButton(bu1, DialogResult.None);
                setzeButton(bu2, DialogResult.Retry);
                setzeButton(bu3, DialogResult.Cancel);
            }
            else if(Buttons == MessageBoxButtons.OKCancel)
            {
                // For OKCancel, OK goes on bu3 so that Enter and the initial focus confirm.
                setzeButton(bu1, DialogResult.None);
                setzeButton(bu2, DialogResult.Cancel);
                setzeButton(bu3, DialogResult.OK);
            }
            else if(Buttons == MessageBoxButtons.AbortRetryIgnore)
            {
                setzeButton(bu1, DialogResult.Abort);
                setzeButton(bu2, DialogResult.Retry);
                setzeButton(bu3, DialogResult.Ignore);
            }
            else if(Buttons == MessageBoxButtons.YesNoCancel)
            {
                setzeButton(bu1, DialogResult.Yes);
                setzeButton(bu2, DialogResult.No);
                setzeButton(bu3, DialogResult.Cancel);
            }
            else if(Buttons == MessageBoxButtons.YesNo)
            {
                setzeButton(bu1, DialogResult.None);
                setzeButton(bu2, DialogResult.Yes);
                setzeButton(bu3, DialogResult.No);
            }
            else
            {
                // Covers OK and any other value, leaving a single OK button on bu3.
                setzeButton(bu1, DialogResult.None);
                setzeButton(bu2, DialogResult.None);
                setzeButton(bu3, DialogResult.OK);
            }

            ActiveControl = bu3;
        }

        /// <summary>
        /// Fügt einen String zum angezeigten Text hinzu.
        /// </summary>
        public void FügeHinuzText(bool Zeilenumbruch, bool Leerzeile, string Text)
        {
            // Space reserved for the breaks: 4 characters for a line break, 8 with a blank line as
            // well.
            int länge = 0;
            if(Zeilenumbruch)
            {
                länge += 4;
                if(Leerzeile)
                    länge += 4;
            }
            // A null Text throws here. Example: MaxLength 65000, current length 64990, Text length
            // 20 and one break (4) gives zuviel = 14, so the first 14 characters are removed.
            if(textbox.Text.Length + Text.Length + länge > textbox.MaxLength)
            {
                int zuviel = textbox.Text.Length + Text.Length + länge - textbox.MaxLength;
                // Cuts from the start so the oldest output goes first; Math.Min clears the whole
                // box when the new text alone exceeds the limit, though the appended text can
                // still exceed it.
                textbox.Text = textbox.Text.Remove(0, Math.Min(zuviel, textbox.Text.Length));
            }
            if(Zeilenumbruch)
            {
                textbox.Text = textbox.Text + "\r\n";
                if(Leerzeile)
                    textbox.Text = textbox.Text + "\r\n";
            }
            textbox.Text = textbox.Text + Text;
        }

        /// <summary>
        /// Assigns the button's result; None hides and disables it, and any other result shows it
        /// with a translated label. Abort and Cancel share the label "Abbrechen".
        /// </summary>
        void setzeButton(Button BU, DialogResult Res)
        {
            BU.DialogResult = Res;
            if(Res == DialogResult.None)
            {
                BU.Enabled = false;
                BU.Visible = false;
            }
            else
            {
                BU.Enabled = true;
                BU.Visible = true;
                if(Res == DialogResult.OK) BU.Text = Sprachtools.Translate("OK");
                else if(Res == DialogResult.Cancel) BU.Text = Sprachtools.Translate("Abbrechen");
                else if(Res == DialogResult.Abort) BU.Text = Sprachtools.Translate("Abbrechen");
                else if(Res == DialogResult.Retry) BU.Text = Sprachtools.Translate("Wiederholen");
                else if(Res == DialogResult.Ignore) BU.Text = Sprachtools.Translate("Ignorieren");
                else if(Res == DialogResult.Yes) BU.Text = Sprachtools.S_Ja;
                else if(Res == DialogResult.No) BU.Text = Sprachtools.S_Nein;
            }
        }
        #endregion

        #region Ereignisbehandlung
        private void buKopieren_Click(object sender, System.EventArgs e)
        {
            // Passing true keeps the copied text on the clipboard after the application exits.
            Clipboard.SetDataObject(textbox.Text, true);
        }
        #endregion

        /// <summary>
        /// Escape sets DialogResult to Cancel, which closes the modal dialog even when no Cancel
        /// button is visible; returning true stops further key handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if(keyData == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #region Dispose Methoden

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Vom Windows Form-Designer generierter Code
        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.bu3 = new System.Windows.Forms.Button();
            this.buKopieren = new System.Windows.Forms.Button();
            this.textbox = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.bu2 = new System.Windows.Forms.Button();
            this.bu1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // bu3
            // 
            this.bu3.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bu3.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bu3.Location = new System.Drawing.Point(368, 184);
            this.bu3.Name = "bu3";
            this.bu3.Size = new System.Drawing.Size(88, 23);
            this.bu3.TabIndex = 4;
            this.bu3.Text = "OK";
            // 
            // buKopieren
            // 
            this.buKopieren.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buKopieren.Location = new System.Drawing.Point(4, 184);
            this.buKopieren.Name = "buKopieren";
            this.buKopieren.Size = new System.Drawing.Size(176, 23);
            this.buKopieren.TabIndex = 1;
            this.buKopieren.Text = "In Zwischenablage kopieren";
            this.buKopieren.Click += new System.EventHandler(this.buKopieren_Click);
            // 
            // textbox
            // 
            this.textbox.AcceptsReturn = true;
            this.textbox.AcceptsTab = true;
            this.textbox.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textbox.BackColor = System.Drawing.Color.Beige;
            this.textbox.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textbox.Location = new System.Drawing.Point(0, 1);
            this.textbox.MaxLength = 65000;
            this.textbox.Multiline = true;
            this.textbox.Name = "textbox";
            this.textbox.Protected = true;
            this.textbox.ReadOnly = true;
            this.textbox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textbox.Size = new System.Drawing.Size(459, 176);
            this.textbox.TabForwardHandling = false;
            this.textbox.TabIndex = 2;
            this.textbox.TabStop = false;
            // 
            // bu2
            // 
            this.bu2.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bu2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bu2.Enabled = false;
            this.bu2.Location = new System.Drawing.Point(276, 184);
            this.bu2.Name = "bu2";
            this.bu2.Size = new System.Drawing.Size(88, 23);
            this.bu2.TabIndex = 3;
            this.bu2.Text = "Abbrechen";
            this.bu2.Visible = false;
            // 
            // bu1
            // 
            this.bu1.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bu1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bu1.Enabled = false;
            this.bu1.Location = new System.Drawing.Point(184, 184);
            this.bu1.Name = "bu1";
            this.bu1.Size = new System.Drawing.Size(88, 23);
            this.bu1.TabIndex = 2;
            this.bu1.Text = "Wiederholen";
            this.bu1.Visible = false;
            // 
            // EventLogWindow
            // 
            this.AcceptButton = this.bu3;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(459, 215);
            this.Controls.Add(this.bu1);
            this.Controls.Add(this.bu2);
            this.Controls.Add(this.textbox);
            this.Controls.Add(this.buKopieren);
            this.Controls.Add(this.bu3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.MinimumSize = new System.Drawing.Size(467, 242);
            this.Name = "EventLogWindow";
            this.Text = "Aufgetretene Ereignisse";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
