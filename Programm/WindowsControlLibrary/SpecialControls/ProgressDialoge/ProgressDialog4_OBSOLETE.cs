/*
 * Shows a modal form with two progress bars while the work runs on a background thread. OnLoad
 * starts a thread that raises StartThread with an event object wrapping this dialog, and the
 * handler reports progress through the public methods. Each public method queues its private
 * ...Method counterpart onto the UI thread with BeginInvoke, so counters and controls are only
 * touched there. Einzel increments move the lower bar and, through GetGesamtFortschritt, the upper
 * bar, whose range is scaled by 1000. The run ends through CloseDialog or the cancel button, which
 * sets the flag that Aborted exposes.
 */
using Daten;
using Daten._Verweise.ProgressManager;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

using System;
using Control = System.Windows.Forms.Control;
using Cursor = System.Windows.Forms.Cursor;

namespace WindowsControlLibrary.SpecialControls.ProgressDialoge
{
    public class ProgressDialog4_OBSOLETE : Form, IProgressDialog4_OBSOLETE
    {
        /// <summary>
        /// Worker thread created in OnLoad; the cancel handler joins it before closing the form.
        /// </summary>
        Thread t;
        /// <summary>
        /// Abort flag, written on the UI thread by the cancel button or CloseDialogMethod and read
        /// by the worker through Aborted.
        /// </summary>
        bool Abort;

        string CaptionCurrent = "";

        /// <summary>
        /// Einzel progress collected since the upper bar last advanced; GetGesamtFortschritt adds
        /// to it and subtracts whole chunks, and ResetEinzelProgressMethod clears it.
        /// </summary>
        decimal DifCurrent;
        int EinzelCurrent;
        int EinzelMax;
        int Einzelstep = 1;
        int GesamtCurrent;
        int GesamtMax;
        int Gesamtstep = 1;

        string EinzelCaption = "";
        string GesamtCaption = "";
        int EinzelMin;
        int GesamtMin;

        private IContainer components;
        private ProgressBar pbGesamt;
        private ProgressBar pbEinzel;
        private Button buAbbrechen;
        private Label lGesamt;
        private Label lEinzel;

        /// <summary>
        /// Raised on the worker thread from StartSomething; its handler does the actual work and
        /// reports back through this dialog.
        /// </summary>
        public event IProgressDialog4_OBSOLETE.OnStartThread StartThread;

        public delegate void CloseDialogDelegate(bool Abrorted);
        public delegate void IncrementEinzelDelegate(int Val);
        public delegate void IncrementGesamtDelegate(int Val);
        public delegate void PerformStepDelegate();
        public delegate void ResetEinzelProgressDelegate();
        public delegate void SetEinzelCaptionDelegate(string Val);
        public delegate void SetEinzelStepDelegate(int Val);
        public delegate void SetEinzelValueDelegate(int Val);
        public delegate void SetGesamtCaptionDelegate(string Val);
        public delegate void SetGesamtStepDelegate(int Val);
        public delegate void SetGesamtValueDelegate(int Val);
        public delegate void SetMaximumEinzelDeleagte(int Val);
        public delegate void SetMaximumGesamtDeleagte(int Val);
        public delegate void SetMinimumEinzelDelagate(int Val);
        public delegate void SetMinimumGesamtDelagate(int Val);
        public delegate void SetTextDelegate(string Val);

        public ProgressDialog4_OBSOLETE()
        {
            InitializeComponent();
            _ = Benutzerverwaltung.User.Current;
        }

        public ProgressDialog4_OBSOLETE(int Gesammtmax, string Caption)
        {
            InitializeComponent();
            // When Benutzerverwaltung.User.Current is null the form keeps its designer defaults:
            // no caption, GesamtMax or step values are applied.
            if (Benutzerverwaltung.User.Current == null)
            {
                return;
            }
            // GesamtMax only feeds the label text here; pbGesamt.Maximum is scaled only once
            // SetGesamtMaximum runs.
            GesamtMax = Gesammtmax; CaptionCurrent = Caption; Text = Caption; lEinzel.Text = ""; lGesamt.Text = "";
            pbEinzel.Step = Einzelstep;
            pbGesamt.Step = Gesamtstep;
        }

        public bool Aborted
        {
            get
            {
                return Abort;
            }
        }

        /// <summary>
        /// Callable from the worker thread, but BeginInvoke needs the form's handle to exist. The
        /// result is applied later on the UI thread, so this returns before the dialog has closed.
        /// </summary>
        public void CloseDialog(bool Aborted)
        {
            BeginInvoke(new CloseDialogDelegate(CloseDialogMethod), new object[1] { Aborted });
        }
        void CloseDialogMethod(bool Aborted)
        {
            Abort = Aborted;
            // Setting DialogResult on a form shown with ShowDialog closes it, so either branch
            // ends the modal loop. Cancel marks an aborted run and OK a finished one.
            if (Abort)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }
        }
        /// <summary>
        /// Turns Einzel increments into upper-bar progress in thousandths of one Gesamt unit,
        /// matching pbGesamt.Maximum = GesamtMax * 1000. With EinzelMax 5000, c is 5: once
        /// DifCurrent reaches 10 the bar gains 1 and DifCurrent drops to 5, so each further 5
        /// Einzel units add 1. ProgressBar.Increment clamps at Maximum.
        /// </summary>
        void GetGesamtFortschritt(int Einzellinc)
        {
            decimal c = EinzelMax;
            if (EinzelMax >= 1000)
            {
                c = c / 1000;
                DifCurrent = DifCurrent + Einzellinc;
                if (DifCurrent >= (c * 2))
                {
                    pbGesamt.Increment(1);
                    DifCurrent = DifCurrent - c;
                }
            }
            else
            {
                // Below 1000 items a whole Gesamt unit is added at once. With EinzelMax 200,
                // DifCurrent reaching 200 adds 1000 to pbGesamt and keeps any remainder. With
                // EinzelMax still 0, every call adds 1000.
                DifCurrent = DifCurrent + Einzellinc;
                if (DifCurrent >= EinzelMax)
                {
                    pbGesamt.Increment(1000);
                    DifCurrent = DifCurrent - EinzelMax; ;
                }
            }
        }
        public void IncrementEinzel(int Val)
        {
            BeginInvoke(new IncrementEinzelDelegate(IncrementEinzelMethod), new object[1] { Val });

        }
        void IncrementEinzelMethod(int Val)
        {
            pbEinzel.Increment(Val);
            EinzelCurrent = EinzelCurrent + Val;
            // Label reads caption, current count, "von" and EinzelMax, e.g. caption X with 3 of 10
            // gives "X 3 von 10".
            lEinzel.Text = EinzelCaption + " " + EinzelCurrent.ToString() + " von " + EinzelMax.ToString();
            GetGesamtFortschritt(Val);


        }
        public void IncrementGesamt(int Val)
        {
            BeginInvoke(new IncrementGesamtDelegate(IncrementGesamtMethod), new object[1] { Val });
        }
        /// <summary>
        /// Only the counter and label change; pbGesamt advances solely through GetGesamtFortschritt
        /// and PerformStepMethod.
        /// </summary>
        void IncrementGesamtMethod(int Val)
        {
            GesamtCurrent = GesamtCurrent + Val;
            lGesamt.Text = GesamtCaption + " " + GesamtCurrent.ToString() + " von " + GesamtMax.ToString();

        }
        public void PerformStep()
        {
            BeginInvoke(new PerformStepDelegate(PerformStepMethod));
        }
        void PerformStepMethod()
        {
            // Steps both bars by their Step values. After SetGesamtMaximum, pbGesamt's range is
            // scaled by 1000, so a Gesamt step of 1 moves it by a thousandth of one unit.
            pbGesamt.PerformStep();

            pbEinzel.PerformStep();

        }

        public void ResetEinzelProgress()
        {
            BeginInvoke(new ResetEinzelProgressDelegate(ResetEinzelProgressMethod));
        }
        /// <summary>
        /// Clears the counter, the bar and the leftover DifCurrent, so a remainder from the
        /// previous run cannot advance pbGesamt early.
        /// </summary>
        void ResetEinzelProgressMethod()
        {
            EinzelCurrent = pbEinzel.Minimum;
            pbEinzel.Value = pbEinzel.Minimum;
            DifCurrent = 0;


        }
        void SetCaptionEinzelMethod(string Val)
        {
            // The caption is stored so later increments reuse it when rebuilding the label.
            lEinzel.Text = Val + " " + EinzelCurrent.ToString() + " von " + EinzelMax.ToString();
            EinzelCaption = Val;
        }
        void SetCaptionGesamtMethod(string Val)
        {
            lGesamt.Text = Val + " " + GesamtCurrent.ToString() + " von " + GesamtMax.ToString();
            GesamtCaption = Val;
        }
        public void SetEinzelCaption(string Val)
        {
            BeginInvoke(new SetEinzelCaptionDelegate(SetCaptionEinzelMethod), new object[1] { Val });
        }
        public void SetEinzelMaximum(int Val)
        {
            BeginInvoke(new SetMaximumEinzelDeleagte(SetMaximumEinzelMethod), new object[1] { Val });
        }
        public void SetEinzelMinimum(int Val)
        {
            BeginInvoke(new SetMinimumEinzelDelagate(SetMinimumEinzelMethod), new object[1] { Val });
        }
        public void SetEinzelStep(int Val)
        {
            BeginInvoke(new SetEinzelStepDelegate(SetStepEinzelMethod), new object[1] { Val });
        }
        public void SetEinzelValue(int Val)
        {
            BeginInvoke(new SetEinzelValueDelegate(SetValueEinzelMethod), new object[1] { Val });
        }
        public void SetGesamtCaption(string Val)
        {
            BeginInvoke(new SetGesamtCaptionDelegate(SetCaptionGesamtMethod), new object[1] { Val });
        }
        public void SetGesamtMaximum(int Val)
        {
            BeginInvoke(new SetMaximumGesamtDeleagte(SetMaximumGesamtMethod), new object[1] { Val });
        }
        public void SetGesamtMinimum(int Val)
        {
            BeginInvoke(new SetMinimumGesamtDelagate(SetMinimumGesamtMethod), new object[1] { Val });
        }
        public void SetGesamtStep(int Val)
        {
            BeginInvoke(new SetGesamtStepDelegate(SetStepGesamtMethod), new object[1] { Val });
        }
        public void SetGesamtValue(int Val)
        {
            BeginInvoke(new SetGesamtValueDelegate(SetValueGesamtMethod), new object[1] { Val });
        }
        void SetMaximumEinzelMethod(int Val)
        {
            pbEinzel.Maximum = Val;
            EinzelMax = Val;
        }
        void SetMaximumGesamtMethod(int Val)
        {
            // Scaled by 1000 so GetGesamtFortschritt can advance the bar in fractions of one
            // Gesamt unit; GesamtMax keeps the unscaled count for the label.
            pbGesamt.Maximum = Val * 1000;
            GesamtMax = Val;
        }
        void SetMinimumEinzelMethod(int Val)
        {
            pbEinzel.Minimum = Val;
            EinzelMin = Val;
        }
        void SetMinimumGesamtMethod(int Val)
        {
            pbGesamt.Minimum = Val;

            GesamtMin = Val;

        }
        void SetStepEinzelMethod(int Val)
        {
            pbEinzel.Step = Val;
            Einzelstep = Val;

        }
        void SetStepGesamtMethod(int Val)
        {
            pbGesamt.Step = Val;
            Gesamtstep = Val;

        }
        public void SetText(string Val)
        {
            BeginInvoke(new SetTextDelegate(SetTextMethod), new object[1] { Val });
        }
        void SetTextMethod(string Val)
        {
            Text = Val;
        }

        /// <summary>
        /// Changes only the counter; bar and label keep their values until the next IncrementGesamt
        /// or SetGesamtCaption rewrites the label.
        /// </summary>
        void SetValueGesamtMethod(int Val)
        {
            GesamtCurrent = Val;
        }

        void SetValueEinzelMethod(int Val)
        {
            // ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, so
            // set the range first; EinzelCurrent stays unchanged when it throws.
            pbEinzel.Value = Val;

            EinzelCurrent = Val;
        }
        void StartSomething()
        {
            if (StartThread != null)
            {
                StartThread.Invoke(this, new ProgressDialog4StartEvent_OBSOLETE(this));
            }
        }

        /// <summary>
        /// Runs on the UI thread: sets the abort flag, then blocks in Join until the worker
        /// returns. Close runs only after the worker has finished, so the dialog closes as soon as
        /// the worker notices Aborted.
        /// </summary>
        private void buAbbrechen_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Abort = true;
            t.Join();
            Close();
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Background thread, so a still-running worker does not keep the process alive at
            // exit.
            t = new Thread(new ThreadStart(this.StartSomething));
            t.Name = "ZephirWorkerThread";
            t.IsBackground = true;
            t.Start();

            Application.DoEvents();
        }
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {

            // Any command key other than Enter or Tab, such as Escape, is reported as handled and
            // goes no further.
            if (keyData != Keys.Enter && keyData != Keys.Tab)
            {
                return true;
            }


            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Forwards to the base ShowDialog with the given form as owner.
        /// </summary>
        public DialogResult ShowDialog(Form lagerKonsistenzForm)
        {
            return base.ShowDialog(lagerKonsistenzForm);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pbGesamt = new System.Windows.Forms.ProgressBar();
            this.pbEinzel = new System.Windows.Forms.ProgressBar();
            this.buAbbrechen = new System.Windows.Forms.Button();
            this.lGesamt = new System.Windows.Forms.Label();
            this.lEinzel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pbGesamt
            // 
            this.pbGesamt.Location = new System.Drawing.Point(16, 39);
            this.pbGesamt.Name = "pbGesamt";
            this.pbGesamt.Size = new System.Drawing.Size(484, 19);
            this.pbGesamt.TabIndex = 0;
            // 
            // pbEinzel
            // 
            this.pbEinzel.Location = new System.Drawing.Point(16, 99);
            this.pbEinzel.Name = "pbEinzel";
            this.pbEinzel.Size = new System.Drawing.Size(484, 18);
            this.pbEinzel.TabIndex = 1;
            // 
            // buAbbrechen
            // 
            this.buAbbrechen.Location = new System.Drawing.Point(206, 133);
            this.buAbbrechen.Name = "buAbbrechen";
            this.buAbbrechen.Size = new System.Drawing.Size(102, 27);
            this.buAbbrechen.TabIndex = 2;
            this.buAbbrechen.Text = "Abbrechen";
            this.buAbbrechen.UseVisualStyleBackColor = true;
            this.buAbbrechen.Click += new System.EventHandler(this.buAbbrechen_Click);
            // 
            // lGesamt
            // 
            this.lGesamt.Location = new System.Drawing.Point(13, 2);
            this.lGesamt.Name = "lGesamt";
            this.lGesamt.Size = new System.Drawing.Size(487, 34);
            this.lGesamt.TabIndex = 3;
            this.lGesamt.Text = "Fortschritt X von Y";
            this.lGesamt.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // lEinzel
            // 
            this.lEinzel.Location = new System.Drawing.Point(12, 61);
            this.lEinzel.Name = "lEinzel";
            this.lEinzel.Size = new System.Drawing.Size(488, 34);
            this.lEinzel.TabIndex = 4;
            this.lEinzel.Text = "Fortschritt X von Y";
            this.lEinzel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // ProgressDialog4_OBSOLETE
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(514, 167);
            this.Controls.Add(this.lEinzel);
            this.Controls.Add(this.lGesamt);
            this.Controls.Add(this.buAbbrechen);
            this.Controls.Add(this.pbEinzel);
            this.Controls.Add(this.pbGesamt);
            this.Name = "ProgressDialog4";
            this.Text = "ProgressDialog4";
            this.ResumeLayout(false);

        }


    }
}
