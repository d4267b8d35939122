/*
 * Wait window showing a message and a progress bar that a 333 ms timer steps round and round.
 * Closing is refused while bDenyClosing is true, so the window is ended through Destroy, which
 * clears the flag, stops the timer, hides and closes it. One instance can be stored in StaticForm
 * for the static show, hide and destroy helpers. It is released again on dispose or by
 * ReleaseStatic. The new Show overloads display nothing while a debugger is attached.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Daten._Verweise.ProgressManager;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.SpecialControls
{
    public class WarteWin_OBSOLETE : Form,IWarteWin_OBSOLETE
    {
        private bool bDenyClosing = true; // Zum "Steuern" wann das Schließen des Fensters erlaubt werden soll (Kriechfehler beim Schließen). Standardmässig verhindert (Wenn hier ein Fehler auftritt bleibt das Fenster nervig offen)
        /// <summary>
        /// Shared instance set by SetStatic; Destroy(null) and the static show and hide helpers act
        /// on it.
        /// </summary>
        public static WarteWin_OBSOLETE StaticForm;
       
        #region Dispose
        protected override void Dispose(bool Disposing)
        {
            if (Disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(Disposing);
            // Clears the shared slot only if it holds this instance, so disposing another wait
            // window leaves it alone.
            if (StaticForm?.Equals(this) ?? false)
            {
                StaticForm = null;
            }
        }
        #endregion

        #region Init
        private WarteWin_OBSOLETE()
        {
            InitializeComponent();
            // Without a current user the window is built but not translated.
            if (User.Current == null)
                return;


            //Übersetzung starten
            SprachtoolsHelper.ControlÜbersetzen(this);
        }
        
        //Kostruktor mit Nachricht im Titel
        public WarteWin_OBSOLETE(string Msg) : this(Msg, false) { }
        
        //Kostruktor mit Nachricht im Titel und übergebenem AutoInit - Parameter
        public WarteWin_OBSOLETE(string Msg, bool Autoinit)
        {
            InitializeComponent();
            // Without a current user the message isn't set and the window isn't shown, even with
            // Autoinit.
            if (User.Current == null)
                return;

            
            //Übersetzung starten
            SprachtoolsHelper.ControlÜbersetzen(this);
            
            //Text setzen, denn die Nachricht war nicht initialisiert, als GUI geladen wurde
            label1.Text = Msg;
            //Titel setztn
            Text = Text;

            //WarteWin darf nicht grösser als die Bildschirmseite sein.
            int max = User.Screen_PrimaryScreen_Bounds.Width - 10;
            // Keeps the window 10 pixels narrower than the primary screen, e.g. at most 1014 on a
            // screen 1024 wide. The designer width is 540, so this only applies on narrow screens,
            // where the font also drops to 16 pixel bold.
            if (ClientSize.Width > max)
            { // Fenster neu aufbauen...
                ClientSize = new Size(max, ClientSize.Height);


                // ... und mit kleinerer Schrift schreiben
                label1.Font = new Font("Arial", 16, FontStyle.Bold, GraphicsUnit.Pixel, 0);
            }
            if (Autoinit)
            {

                timer1.Start();
                // This is the new Show below, so the window appears only without a debugger and
                // while TopMost, which the designer sets. Refresh and DoEvents paint it before the
                // constructor returns.
                Show();             //Form wird gleich geladen
                Refresh();
                Application.DoEvents();
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// The explicit interface members forward to the Form's own members.
        /// </summary>
        bool IWarteWin_OBSOLETE.IsDisposed => IsDisposed;

        bool IWarteWin_OBSOLETE.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        Size IWarteWin_OBSOLETE.Size
        {
            get { return Size; }
            set { Size = value; }
        }

        int IWarteWin_OBSOLETE.Width
        {
            get { return Width; }
            set { Width = value; }
        }

        public bool BDenyClosing
        {
            get { return bDenyClosing; }
            set { bDenyClosing = value; }
        }
        public ProgressBar progressBar1
        {
            get
            {
                return _progressBar1;
            }
            set
            {
                _progressBar1 = value;
            }
        }
        public Timer timer1
        {
            get
            {
                return _timer1;
            }
            set
            {
                _timer1 = value;
            }
        }
        #endregion

        #region Methods

        public void PerformStep()
        {
            _progressBar1.PerformStep();
            // Refresh repaints at once, without waiting for the message loop.
            Refresh();
        }

        void IWarteWin_OBSOLETE.Close()
        {
            Close();
        }
        void IWarteWin_OBSOLETE.Update()
        {
            Update();
        }
        public void ReleaseStatic()
        {
            if (StaticForm?.Equals(this) ?? false)
            {
                StaticForm = null;
            }
        }
        public void ReStart()
        {
            // Resets the bar to one step and restarts the timer, so the next tick comes a full
            // interval later.
            _progressBar1.Value = 0;
            _progressBar1.PerformStep();
            _timer1.Stop();
            _timer1.Start();
            Refresh();
        }

        //Ändert die Nachricht
        public void SetMessage(string Msg)
        {
            label1.Text = Msg;
            Refresh();
            // DoEvents processes pending messages, so the new text appears at once.
            Application.DoEvents();
        }

        void IWarteWin_OBSOLETE.Invalidate()
        {
            Invalidate();
        }

        //Setzt Schriftgrösse ohne Schriftart
        public void SetSchriftgröße(float Size)
        {
            // Keeps the font family; the new font has the default style and point units instead of
            // bold or pixels.
            label1.Font = new Font(label1.Font.FontFamily, Size);
        }

        //setzt die Form als statisch
        public void SetStatic()
        {
            WarteWin_OBSOLETE.StaticForm = this;
        }

        public new void Show()
        {
            // The parameterless Show also needs TopMost; without it nothing is shown.
            if (!Debugger.IsAttached)
            {
                if (TopMost)
                {
                    base.Show();
                }
            }
        }

        public new void Show(IWin32Window Owner)
        {
            if (!Debugger.IsAttached)
            {
                // A TopMost window is shown without an owner; otherwise the given owner is used.
                if (TopMost)
                {
                    base.Show();
                }
                else
                {
                    base.Show(Owner);
                }
            }
        }

        void IWarteWin_OBSOLETE.Hide()
        {
            Hide();
        }
        #endregion

        #region Events
        private void warteWin_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = bDenyClosing;
            //Die Form soll bei Close nicht verschwinden

            if (!bDenyClosing)
            { // Dieser Teil ist wichtig! Soll die Form AUCH in BRWeb nicht verschwinden, dann muss sie angehalten werden!
                if (_timer1.Enabled)
                {
                    _timer1.Stop();
                }
            }
        }

        private void timer1_Tick(object sender, System.EventArgs e)
        {
            // With the ProgressBar defaults, Maximum 100 and Step 10, the bar fills in ten ticks,
            // about 3.3 seconds, then starts again from 0.
            if (_progressBar1.Value == _progressBar1.Maximum)
            {
                _progressBar1.Value = 0;
            }

            this.PerformStep();
        }
        #endregion

        #region Statische Methoden
        public static void StaticForm_Hide()
        {
            StaticForm?.Hide();
        }
        public static void StaticForm_Show()
        {
            StaticForm?.Show();
        }

        public static void Destroy(WarteWin_OBSOLETE WaWin)
        {
            // A null argument falls back to the shared instance; if both are null, nothing
            // happens.
            WarteWin_OBSOLETE TargertWaWin = WaWin ?? StaticForm;

            if (TargertWaWin != null)
            {
                // The deny flag must be cleared first, otherwise the Closing handler cancels
                // Close.
                TargertWaWin.BDenyClosing = false;

                if (TargertWaWin.timer1.Enabled)
                    TargertWaWin.timer1.Stop();
                TargertWaWin.Hide();
                TargertWaWin.Close();
            }
        }
        #endregion

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.ProgressBar _progressBar1;
        public System.Windows.Forms.Timer _timer1;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WarteWin_OBSOLETE));
            this._progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this._timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // _progressBar1
            // 
            this._progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this._progressBar1.Location = new System.Drawing.Point(15, 56);
            this._progressBar1.Name = "progressBar1";
            this._progressBar1.Size = new System.Drawing.Size(510, 14);
            this._progressBar1.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(523, 24);
            this.label1.TabIndex = 2;
            this.label1.Text = "In Bearbeitung...";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _timer1
            // 
            this._timer1.Interval = 333;
            this._timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // WarteWin_OBSOLETE
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(540, 89);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this._progressBar1);
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WarteWin";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Bitte warten ";
            this.TopMost = true;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.warteWin_Closing);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
