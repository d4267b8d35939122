/*
 * Shows a label whose background color the user picks in a color dialog, opened by a left click,
 * by the Return key or by the single entry of a context menu that a right click opens. All three
 * paths end in LeftClick, which writes the chosen color to BackColor and raises ContentChanged.
 * The Protected flag stops every one of these paths and removes the tooltip. The click handler,
 * the menu and the tooltip are created by Init only when a current user exists at construction
 * time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.SpecialControls
{
    /// <summary>
    /// Label, das auf einen Mausklick den Farbdialog öffnet
    /// </summary>
    public class ColorLabel : ZephirLabel, IZephirControl, IProtectableControl, IContentChangeableControl,IValidatableControl, IProtectableSperre
    {
        /// <summary>
        /// Built in Init and opened by RightClick at the mouse position. It is never assigned to
        /// the control's ContextMenu property, so Windows does not show it by itself.
        /// </summary>
        private ContextMenu contextMenu;

        private System.Windows.Forms.MenuItem miSelectColor;

        private ToolTip toolTip;

        private bool protect;

        private bool protectableSperre;

        /// <summary>
        /// Flag, ob das Control geschützt ist
        /// </summary>
        public bool Protected
        {
            get { return protect; }
            set
            {
                protect = value;
                // Without a current user, Init never ran and toolTip was not created, so only the
                // flag is stored.
                if (User.Current == null) return;
                if (value)
                {
                    toolTip.RemoveAll();
                }
                else
                {
                    toolTip.SetToolTip(this, Sprachtools.Translate("Öffnet die Farbauswahl"));
                }
            }
        }

        /// <summary>
        /// Holds the value for IProtectableSperre. Unlike Protected, it does not block clicks or
        /// change the tooltip anywhere in this class.
        /// </summary>
        public bool ProtectedSperre
        {
            get
            {
                return protectableSperre;
            }
            set
            {
                protectableSperre = value;
            }
        }

        public event EventHandler ContentChanged;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// erzeugt neues Objekt ColorLabel
        /// </summary>
        public ColorLabel()
            : base()
        {
            // Dieser Aufruf ist für den Windows Form-Designer erforderlich.
            InitializeComponent();

            // Without a current user the control stays a plain label, with no click handling,
            // context menu or tooltip.
            if (User.Current == null) return;

            Init();
        }

        /// <summary>
        /// Prüft Controlinhalt und übernimmt ihn in das Programm.
        /// </summary>
        /// <returns>true, falls Eingabe gültig.</returns>
        public bool ValidateAndAcceptChanges()
        {
            CancelEventArgs e = new CancelEventArgs();
            // Raises Validating through the normal handler path. A handler that sets Cancel makes
            // the method return false; with no handlers it returns true.
            this.OnValidating(e);
            return !e.Cancel;
        }

        #region Private Methoden
        private void Init()
        {
            this.toolTip = new ToolTip();
            this.contextMenu = new ContextMenu();

            // One MouseClick handler serves both buttons, and ColorLabel_MouseClick then picks the
            // left or the right path.
            this.MouseClick += new MouseEventHandler(ColorLabel_MouseClick);
            this.miSelectColor = new MenuItem();
            this.miSelectColor.Text = Sprachtools.Translate("Farbe auswählen");
            this.miSelectColor.Click += new EventHandler(miSelectColor_Click);
            this.contextMenu.MenuItems.Add(this.miSelectColor);
        }

        private void ColorLabel_MouseClick(object sender, MouseEventArgs e)
        {
            if (Protected)
            {
                return;
            }
            if (e.Button == MouseButtons.Left)
            {
                LeftClick(this);
            }
            else if (e.Button == MouseButtons.Right)
            {
                RightClick(this, e);
            }
        }

        private void LeftClick(Object sender)
        {
            if (Protected)
            {
                return;
            }

            // The dialog starts from the current BackColor. On a null result nothing changes and
            // no event fires.
            Color? curColor = Forms.Picker.ZephirColorDialog.Show(this.BackColor);
            if (curColor != null)
            {
                this.BackColor = (Color)curColor;
                // The sender passed to ContentChanged is whatever LeftClick received; every caller
                // in this class passes this.
                if (!Protected && ContentChanged != null)
                    ContentChanged(sender, new EventArgs());
            }
        }

        private void miSelectColor_Click(object sender, EventArgs e)
        {
            if (Protected)
            {
                return;
            }
            LeftClick(this);
        }

        /// <summary>
        /// Verarbeitet die Enter-Taste
        /// </summary>
        /// <param name="msg">Message</param>
        /// <param name="keyData">Key</param>
        /// <returns>true, falls die Messge verarbeitet wurde</returns>
        protected override Boolean ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Handled keys return true, so the base class never sees them. Up, Down and
            // Shift+Return only hand over to GuiTools.Prev or GuiTools.Next.
            switch (keyData)
            {
                case Keys.Up:
                    GuiTools.Prev(this);
                    break;
                case Keys.Down:
                    GuiTools.Next(this);
                    break;
                case Keys.Return:
                    // Return opens the dialog only on an enabled control. LeftClick still checks
                    // Protected, so on a protected control the key is consumed and nothing
                    // happens.
                    if (Enabled)
                    {
                        LeftClick(this);
                    }
                    break;
                case (Keys.Return | Keys.Shift):
                    GuiTools.Prev(this);
                    break;
                default:
                    return base.ProcessCmdKey(ref msg, keyData);
            }
            return true;
        }

        private void RightClick(Object sender, MouseEventArgs e)
        {
            if (Protected)
            {
                return;
            }
            // e.Location is relative to this control, which matches the control passed as the
            // first argument of Show.
            contextMenu.Show(this, e.Location);
        }
        #endregion
        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code
        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
