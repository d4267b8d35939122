/*
 * A WinForms user control for scanner input, built from a ZephirTextBox and an "X" delete button.
 * KeyPress rebuilds the text by hand, clears the completed state and can restart a one-shot timer.
 * Return or Ctrl+J in KeyDown marks the scan complete and calls the tick handler directly, which
 * raises ScanComplete. Protected disables the whole control and blocks key handling, and
 * ProtectedSperre keeps it protected. An optional description label turns bold and blue while the
 * control has focus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using WindowsControlLibrary.Base;

namespace WindowsControlLibrary.BaseControls
{
    public class ScannerTextbox : System.Windows.Forms.UserControl, IZephirControl, IProtectableControl, IContentChangeableControl, IValidatableControl, IProtectedHelperMessageEnabled, IProtectableSperre
    {
        public event EventHandler ContentChanged;
        public event EventHandler ScanComplete;
        public event EventHandler Clear;

        private string protectedHelperMessage = "";
        private Label descriptionLabel;
        private Font fettFont;
        /// <summary>
        /// Set by Return or Ctrl+J and cleared by any key press, the delete button or an empty
        /// Scantext; while true, the next printable key replaces the whole text.
        /// </summary>
        private bool bScanComplete;
        private bool isFocused;
        private bool isProtected;
        private bool fontChanging;
        private bool useTimer;
        /// <summary>
        /// Set when the inner box loses focus, so the first key press afterwards starts from an
        /// empty text.
        /// </summary>
        private bool lostFocus;
        private bool protectableSperre;
        private int counter;
        /// <summary>
        /// DateTime ticks of the last timer_Tick call, used to drop a second call that comes within
        /// 10000 ticks (1 ms).
        /// </summary>
        private long ticks;

        private IContainer components;
        private ZephirTextBox ztbScanner;
        private Timer timer;
        private Button buDelete;
        private ToolTip toolTip1;

        public ScannerTextbox()
        {
            InitializeComponent();

            // When there is no current user, the inner box keeps its default and is not flagged as
            // a scanner box.
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
                return;
            ztbScanner.isScannerTextBox = true;
        }

        public Label DescriptionLabel
        {
            get { return descriptionLabel; }
            set
            {
                // Handlers are removed from the old label first, so replacing the label does not
                // subscribe Enter and Leave twice.
                if (descriptionLabel != null)
                {
                    this.Enter -= new EventHandler(OnEnter);
                    this.Leave -= new EventHandler(OnLeave);
                    descriptionLabel.FontChanged -= new EventHandler(descriptionLabel_FontChanged);
                }
                descriptionLabel = value;
                if (value != null)
                {
                    fontChanging = true;
                    fettFont = new Font(value.Font, FontStyle.Bold);
                    descriptionLabel.FontChanged += new EventHandler(descriptionLabel_FontChanged);
                    fontChanging = false;
                    this.Leave += new EventHandler(OnLeave);
                    this.Enter += new EventHandler(OnEnter);
                }
            }
        }

        public bool IsFocused
        {
            get { return isFocused; }
        }

        public bool IsScanComplete
        {
            get { return bScanComplete; }
        }

        [DefaultValue(false)]
        public bool Protected
        {
            [DebuggerStepThrough()]
            get { return isProtected; }
            set
            {
                // While ProtectedSperre is set, requests to unprotect are ignored; ProtectedSperre
                // must be cleared first.
                if (protectableSperre && !value)
                    return;
                isProtected = value;
                ztbScanner.Protected = value;
                if (!value)
                {
                    // On unprotect, a completed scan gets its green background applied again.
                    if (bScanComplete)
                        SetScanComplete(true);
                }
                buDelete.Enabled = !value;
                // The timer is stopped whichever way protection changes, so no pending tick
                // survives the switch.
                timer.Enabled = false;
                this.Enabled = !value;
                this.TabStop = !value;
            }
        }

        [DefaultValue("")]
        public string ProtectedHelperMessage
        {
            [DebuggerStepThrough()]
            get { return this.protectedHelperMessage; }
            set { this.protectedHelperMessage = value; }
        }

        [DefaultValue(false)]
        public bool ProtectedSperre
        {
            [DebuggerStepThrough()]
            get { return this.protectableSperre; }
            set
            {
                this.protectableSperre = value;
                // Turning the lock on also protects the control; turning it off leaves Protected
                // unchanged.
                if (value && !this.isProtected)
                    this.Protected = true;
            }
        }

        [DefaultValue(false)]
        public bool UseTimer
        {
            get { return useTimer; }
            set
            {
                if (useTimer != value)
                {
                    // Turning the timer off stops a countdown already running; KeyPress only
                    // restarts it while useTimer is true.
                    if (useTimer)
                        timer.Enabled = false;
                    useTimer = value;
                }
            }
        }

        [DefaultValue("")]
        public string Scantext
        {
            get
            {
                return ztbScanner.Text;
            }
            set
            {
                ztbScanner.Text = value;
                // Only an empty value resets the completed state; a non-empty value does not mark
                // the scan complete.
                if (String.IsNullOrEmpty(value))
                    SetScanComplete(false);
            }
        }

        [DefaultValue("")]
        public override string Text
        {
            // Unlike Scantext, setting Text to empty leaves bScanComplete and the background
            // colour unchanged.
            get { return ztbScanner.Text; }
            set { ztbScanner.Text = value; }
        }

        public void Reset()
        {
            // Same as clicking the delete button, except that Clear is raised with null event
            // args.
            buDelete_Click(null, null);
        }

        public void SetScanComplete(bool Value)
        {
            bScanComplete = Value;
            // The light green background is the only visible sign that a scan has completed.
            ztbScanner.BackColor = Value ? Color.LightGreen : SystemColors.Window;
        }

        public bool ValidateAndAcceptChanges()
        {
            return true;
        }

        private void buDelete_Click(object sender, System.EventArgs e)
        {
            timer.Enabled = false;
            ztbScanner.Text = "";
            ztbScanner.Select();
            ztbScanner.Focus();
            SetScanComplete(false);
            if (Clear != null)
                Clear(this, e);
            this.ActiveControl = ztbScanner;
        }

        protected virtual void descriptionLabel_FontChanged(object sender, EventArgs e)
        {
            // Rebuilds the bold copy when the label's font changes, so the focus highlight follows
            // the new font.
            if (!fontChanging)
            {
                fontChanging = true;
                fettFont = new Font(descriptionLabel.Font, FontStyle.Bold);
                fontChanging = false;
            }
        }

        protected override void OnEnter(EventArgs e)
        {
            Trace.WriteLine("OnEnter <#> SCANNER");
            base.OnEnter(e);

            ZephirDialogHelper.ProtectedHelperMessage(this);
        }

        /// <summary>
        /// Subscribed to Enter by the DescriptionLabel setter. isFocused only becomes true when a
        /// label is set, but OnLeave always clears it.
        /// </summary>
        protected virtual void OnEnter(object sender, EventArgs e)
        {
            if (descriptionLabel != null)
            {
                descriptionLabel.ForeColor = Color.Blue;
                descriptionLabel.Font = fettFont;
                isFocused = true;
            }
        }

        protected virtual void OnLeave(object sender, EventArgs e)
        {
            if (descriptionLabel != null)
            {
                descriptionLabel.ForeColor = Color.Black;
                // Restores the label to this control's font, not to the font the label had before.
                descriptionLabel.Font = this.Font;
            }
            isFocused = false;
        }

        private void ScannerTextbox_Enter(object sender, System.EventArgs e)
        {
            // Focus given to the user control is passed on to the inner box.
            ztbScanner.Select();
            ztbScanner.Focus();
        }

        private void ScannerTextbox_FontChanged(object sender, System.EventArgs e)
        {
            AutoScaleMode = AutoScaleMode.Font;
            Font = (sender as Control).Font;
            // Height is matched to the inner text box after a font change, and the width is kept.
            this.Size = new Size(Width, ztbScanner.Height);
        }

        #region scanner using timer

        private void timer_Tick(object sender, System.EventArgs e)
        {
            // Tick is one-shot: the timer is disabled at once, so ScanComplete fires once per
            // pause in typing.
            timer.Enabled = false;
            long cT = DateTime.Now.Ticks;
            // If KeyDown calls this handler within 1 ms of a timer tick, the second call only
            // updates the timestamp and raises nothing.
            if ((cT - ticks) < 10000)
            {
                ticks = cT;
                return;
            }
            ticks = cT;
            if (isProtected)
                return;
            // TextBox clamps a SelectionStart beyond the text length to the end, so this moves the
            // caret to the far right.
            ztbScanner.SelectionStart = 10000; // ganz nach rechts
            counter++;
            if (ScanComplete != null)
                ScanComplete(this, e);
        }

        #endregion scanner using timer

        private void ztbScanner_ContentChanged(object sender, EventArgs e)
        {
            if (ContentChanged != null)
                ContentChanged(sender, e);
        }

        private void ztbScanner_KeyDown(object sender, KeyEventArgs e)
        {
            if (isProtected)
                return;
            // Return and Ctrl+J both end a scan. The key is suppressed, and an empty text still
            // sets bScanComplete but keeps the window colour.
            if ((e.KeyCode == Keys.J && e.Control)
              || e.KeyCode == Keys.Return)
            {
                timer.Enabled = false;
                e.Handled = true;
                e.SuppressKeyPress = true;
                ztbScanner.BackColor = ztbScanner.Text == "" ? SystemColors.Window : Color.LightGreen;
                bScanComplete = true;
                // Called directly so ScanComplete is raised at once, without waiting for the
                // timer.
                timer_Tick(this, e);
            }
        }

        private void ztbScanner_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (isProtected)
                return;
            timer.Enabled = false;
            if (lostFocus)
            {
                lostFocus = false;
                ztbScanner.Text = "";
            }
            int pos = ztbScanner.SelectionStart;
            // 27 is Escape and acts like the delete button.
            if (e.KeyChar == 27)
            {
                buDelete_Click(sender, EventArgs.Empty);
                e.Handled = true;
            }
            else if (e.KeyChar >= 33 && e.KeyChar <= 255)
            {
                string neuerWert;
                if (bScanComplete == true)
                {
                    neuerWert = e.KeyChar.ToString();
                    pos = 0;
                }
                else
                    neuerWert = ztbScanner.Text.Insert(pos, e.KeyChar.ToString());
                ztbScanner.Text = neuerWert;
                ztbScanner.SelectionStart = pos + 1;
                e.Handled = true;
            }
            else if (e.KeyChar == 8)
            {
                pos = pos - 1;
                if (pos >= 0)
                {
                    ztbScanner.Text = ztbScanner.Text.Remove(pos, 1);
                    ztbScanner.SelectionStart = pos;
                    e.Handled = true;
                }
            }
            // Every key that gets this far, even an unhandled one such as space, clears the
            // completed state and the green colour.
            bScanComplete = false;
            ztbScanner.BackColor = SystemColors.Window;
            {
                string tmp = "#> ";
                tmp += ((int)e.KeyChar).ToString();
                Trace.WriteLine(tmp);
            }
            // The timer was disabled above, so each key press restarts the full countdown.
            if (useTimer)
                timer.Enabled = true;
        }

        private void ztbScanner_Leave(object sender, EventArgs e)
        {
            // Only marks the loss of focus; the text is cleared lazily on the next key press.
            lostFocus = true;
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the timer and tooltip, so they are disposed with the control.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// The inner box's key, content and leave events are wired to the handlers above; the
        /// delete button is left out of the tab order.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.timer = new Timer(this.components);
            this.buDelete = new Button();
            this.toolTip1 = new ToolTip(this.components);
            this.ztbScanner = new ZephirTextBox();
            this.SuspendLayout();
            // 
            // timer
            // 
            this.timer.Tick += new EventHandler(this.timer_Tick);
            // 
            // buDelete
            // 
            this.buDelete.Dock = DockStyle.Right;
            this.buDelete.Location = new Point(154, 0);
            this.buDelete.Margin = new Padding(1);
            this.buDelete.Name = "buDelete";
            this.buDelete.Size = new Size(21, 20);
            this.buDelete.TabIndex = 1;
            this.buDelete.TabStop = false;
            this.buDelete.Text = "X";
            this.toolTip1.SetToolTip(this.buDelete, "Eingabe löschen");
            this.buDelete.Click += new EventHandler(this.buDelete_Click);
            // 
            // ztbScanner
            // 
            this.ztbScanner.Dock = DockStyle.Fill;
            this.ztbScanner.Location = new Point(0, 0);
            this.ztbScanner.Name = "ztbScanner";
            this.ztbScanner.Size = new Size(154, 21);
            this.ztbScanner.TabIndex = 0;
            this.ztbScanner.ContentChanged += new EventHandler(this.ztbScanner_ContentChanged);
            this.ztbScanner.KeyDown += new KeyEventHandler(this.ztbScanner_KeyDown);
            this.ztbScanner.KeyPress += new KeyPressEventHandler(this.ztbScanner_KeyPress);
            this.ztbScanner.Leave += new EventHandler(this.ztbScanner_Leave);
            // 
            // ScannerTextbox
            // 
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.ztbScanner);
            this.Controls.Add(this.buDelete);
            this.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.Name = "ScannerTextbox";
            this.Size = new Size(175, 20);
            this.FontChanged += new EventHandler(this.ScannerTextbox_FontChanged);
            this.Enter += new EventHandler(this.ScannerTextbox_Enter);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
