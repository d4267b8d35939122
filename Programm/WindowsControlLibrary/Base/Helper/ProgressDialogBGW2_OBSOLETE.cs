/*
 * Progress dialog that runs a caller-supplied Workerthread delegate on its embedded background
 * worker and shows a progress bar, a status label and a read-only log box. The worker turns its UI
 * requests into DispatcherEventArgs, and zephirBackgroundWorker_DoDispatcher carries out each one
 * on the form's thread. Loading sizes the form and, when AutoStart is set, starts the worker.
 * While the worker is busy, closing is refused and becomes a cancel request. On completion the
 * dialog either closes or relabels its button as a close button, depending on AutoClose.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Daten;
using Tools;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.ProgressDialoge;

#nullable disable 
namespace WindowsControlLibrary.Base.Helper
{
  public class ProgressDialogBGW2_OBSOLETE : Form
	{
		/// <summary>
		/// Work code run on the worker thread; it receives the worker so it can report progress,
		/// and the DoWorkEventArgs for result and cancel.
		/// </summary>
		public Action<ZephirBackgroundWorker_OBSOLETE, DoWorkEventArgs> Workerthread;
		private System.Windows.Forms.Timer timer;
		/// <summary>
		/// True from StartWorker until the first cancel click or completion handling; it decides
		/// what the button click does.
		/// </summary>
		private bool asyncIsRunning;
		/// <summary>
		/// Read only when the worker starts: it decides whether the timer cycles the bar on its
		/// own.
		/// </summary>
		public bool AutoIncrement;
		private bool autoScrollBottom;
		private IContainer components;
		protected ProgressBar progressBar;
		protected Button buAbbrechen;
		protected Label label;
		private Label label1;
		private PictureBox pictureBox1;
		protected ZephirBackgroundWorker_OBSOLETE zephirBackgroundWorker;
		private ZephirMultilineTextBox tbVerlauf;

		public ProgressDialogBGW2_OBSOLETE()
		  : this("")
		{
		}

		/// <summary>
		/// Window position saved by DoHideMe and restored by DoShowMe; empty means nothing is
		/// saved.
		/// </summary>
		protected Point p = Point.Empty;
		public bool AutoClose = true;
		public bool AutoStart = true;
		protected bool cancelBtn = true;
		private bool cancelByClick = true;

		public ProgressDialogBGW2_OBSOLETE(string Beschriftung)
		{
			this.InitializeComponent();
			// Without a current user, translation and the dispatcher hookup are skipped, so the
			// worker's requests reach no handler and the caption argument is ignored.
			if (User.Current == null)
				return;
			SprachtoolsHelper.ControlÜbersetzen(this);
			this.zephirBackgroundWorker.DoDispatcher = new Action<object, DispatcherEventArgs>(this.zephirBackgroundWorker_DoDispatcher);
			if (string.IsNullOrEmpty(Beschriftung))
				return;
			this.Text = Beschriftung;
		}

		public bool Aborted => this.zephirBackgroundWorker.Aborted;

		public bool AsyncIsRunning => this.asyncIsRunning;

		public bool AutoScrollBottom
		{
			get => this.autoScrollBottom;
			set => this.autoScrollBottom = value;
		}

		public bool CancelByClick
		{
			get => this.cancelByClick;
			set => this.cancelByClick = value;
		}

		public bool ShowCancelButton
		{
			get => this.cancelBtn;
			set => this.cancelBtn = value;
		}

		public int Maximum
		{
			get => this.progressBar.Maximum;
			set => this.progressBar.Maximum = value;
		}

		public int Minimum
		{
			get => this.progressBar.Minimum;
			set => this.progressBar.Minimum = value;
		}

		/// <summary>
		/// Prepends the given number of line breaks before the text: AddText("Fertig", 2) appends
		/// "\r\n\r\nFertig". A count of zero or less adds the text with no break.
		/// </summary>
		public void AddText(string Text, int Absätze = 1)
		{
			string str = "";
			for (int index = 0; index < Absätze; ++index)
				str += "\r\n";
			string text = str + Text;
			this.tbVerlauf.Text += text;
		}

		/// <summary>
		/// Hides by moving the form off-screen rather than calling Hide, after remembering its
		/// position.
		/// </summary>
		private void DoHideMe()
		{
			if (!this.IsHandleCreated)
				return;
			this.p = this.Location;
			this.Location = new Point(-1000, -1000);
		}

		/// <summary>
		/// Does nothing if no position is saved. Negative coordinates are reset to (0, 0), so after
		/// two hides in a row the saved (-1000, -1000) brings the form to the top-left corner.
		/// </summary>
		private void DoShowMe()
		{
			if (!this.IsHandleCreated || this.p.IsEmpty)
				return;
			if (this.p.X < 0 || this.p.Y < 0)
				this.p = new Point(0, 0);
			this.Location = this.p;
		}

        public string GetText() => this.tbVerlauf.Text;

        public void ScrollToCaret() => this.tbVerlauf.ScrollToCaret();

		/// <summary>
		/// Shows or hides the cancel button and adjusts the height to match.
		/// </summary>
		protected virtual void SizeForm()
		{
			if (this.cancelBtn)
			{
				this.Height = 155;
				this.buAbbrechen.Visible = true;
			}
			else
			{
				this.Height = 127;
				this.buAbbrechen.Visible = false;
			}
		}

		public void StartWorker(object Argument)
		{
			// Clearing the saved position keeps a ShowMe from an earlier run from moving the form.
			this.p = Point.Empty;
			this.timer.Enabled = this.AutoIncrement;
			this.zephirBackgroundWorker.RunWorkerAsync(Argument);
			this.asyncIsRunning = true;
            this.buAbbrechen.Text = Sprachtools.Translate("Abbrechen");
		}

		/// <summary>
		/// Three states. While running with CancelByClick, the click cancels and then either closes
		/// or relabels. While running without it, the click only ends the running state and
		/// relabels, so the next click cancels a still-busy worker and closes. Otherwise the click
		/// closes, and OnFormClosing turns that into a cancel while the worker is busy.
		/// </summary>
		private void buAbbrechen_Click(object sender, EventArgs e)
		{
			if (this.cancelByClick && this.asyncIsRunning)
			{
				this.asyncIsRunning = false;
				this.zephirBackgroundWorker.CancelAsync();
				if (this.AutoClose)
				{
					this.Close();
				}
				else
				{
                        this.buAbbrechen.Text = Sprachtools.Translate("Fenster schließen");
				}
			}
			else if (this.asyncIsRunning)
			{
				this.asyncIsRunning = false;
                this.buAbbrechen.Text = Sprachtools.Translate("Fenster schließen");
			}
			else
			{
				if (this.zephirBackgroundWorker.IsBusy)
					this.zephirBackgroundWorker.CancelAsync();
				this.Close();
			}
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			if (e.Cancel)
				return;
			// The timer stops only when no handler has cancelled the close.
			this.timer.Enabled = false;
		}

		/// <summary>
		/// Cancel when the worker was aborted by any route, OK otherwise.
		/// </summary>
		private void OnFormClosed(object sender, FormClosedEventArgs e) => this.DialogResult = this.zephirBackgroundWorker.Aborted ? DialogResult.Cancel : DialogResult.OK;

		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			if (!this.zephirBackgroundWorker.IsBusy)
				return;
			Trace.WriteLine("Cancel OnClosing!!!!!");
			e.Cancel = true;
			this.zephirBackgroundWorker.CancelAsync();
		}

		private void OnLoad(object sender, EventArgs e)
		{
			this.SizeForm();
			if (!this.AutoStart)
				return;
			this.StartWorker(null);
		}

		/// <summary>
		/// With AutoScrollBottom, every text change moves the caret to the end so the newest log
		/// line stays visible.
		/// </summary>
		private void tbVerlaufsanzeige_TextChanged(object sender, EventArgs e)
		{
			if (!this.autoScrollBottom)
				return;
			this.tbVerlauf.SelectionStart = this.tbVerlauf.Text.Length;
			this.tbVerlauf.ScrollToCaret();
		}

		/// <summary>
		/// Cycles the bar by one per tick and wraps past Maximum back to Minimum: with range 0 to
		/// 100, a value of 100 becomes 0.
		/// </summary>
		private void timer_Tick(object sender, EventArgs e)
		{
			int num = this.progressBar.Value + 1;
			if (num < this.progressBar.Minimum)
				num = this.progressBar.Maximum;
			else if (num > this.progressBar.Maximum)
				num = this.progressBar.Minimum;
			this.progressBar.Value = num;
			this.Refresh();
		}

		private void zephirBackgroundWorker_DoDispatcher(object sender, DispatcherEventArgs e)
		{
			switch (e.Task)
			{
				case WorkerTask.Increment:
					InvokeHelper.InvokeIfRequired_OBSOLETE(this, (MethodInvoker)(() =>
					{
						// The sum is clamped at Maximum: with range 0 to 100, a value of 95 plus
						// 10 gives 100. A sum below Minimum also becomes Maximum. Arg must be a
						// boxed int, as in the other numeric cases.
						int num = this.progressBar.Value + (int)e.Arg;
						if (num < this.progressBar.Minimum)
							num = this.progressBar.Maximum;
						else if (num > this.progressBar.Maximum)
							num = this.progressBar.Maximum;
						this.progressBar.Value = num;
					}), false);
					break;
				case WorkerTask.PerformStep:
					InvokeHelper.InvokeIfRequired_OBSOLETE(this, (MethodInvoker)(() => this.progressBar.PerformStep()), false);
					break;
				case WorkerTask.SetMaximum:
					InvokeHelper.InvokeIfRequired_OBSOLETE(this, (MethodInvoker)(() => this.progressBar.Maximum = (int)e.Arg), false);
					break;
				case WorkerTask.SetMinimum:
					InvokeHelper.InvokeIfRequired_OBSOLETE(this, (MethodInvoker)(() => this.progressBar.Minimum = (int)e.Arg), false);
					break;
				case WorkerTask.SetStep:
					InvokeHelper.InvokeIfRequired_OBSOLETE(this, (MethodInvoker)(() => this.progressBar.Step = (int)e.Arg), false);
					break;
				case WorkerTask.SetText:
					InvokeHelper.InvokeIfRequired_OBSOLETE(this, (MethodInvoker)(() =>
					{
						if (this.InvokeRequired)
							return;
						this.label.Text = (string)e.Arg;
					}), false);
					break;
				case WorkerTask.SetValue:
					InvokeHelper.InvokeIfRequired_OBSOLETE(this, (MethodInvoker)(() => this.progressBar.Value = (int)e.Arg), false);
					break;
				case WorkerTask.ShowMe:
					InvokeHelper.InvokeIfRequired_OBSOLETE(this, (MethodInvoker)(() => this.DoShowMe()), false);
					break;
				case WorkerTask.HideMe:
					InvokeHelper.InvokeIfRequired_OBSOLETE(this, (MethodInvoker)(() => this.DoHideMe()), false);
					break;
				case WorkerTask.CloseDialog:
					InvokeHelper.InvokeIfRequired_OBSOLETE(this, (MethodInvoker)(() =>
					{
						// A true Arg requests cancellation. With AutoClose the lambda stops there
						// and closing is left to the completion handler.
						if ((bool)e.Arg)
							this.zephirBackgroundWorker.Cancel = true;
						if (this.AutoClose)
							return;
						// Aborted is read before Close, and DialogResult becomes Cancel if
						// cancellation was requested or the worker was aborted.
						bool aborted = this.zephirBackgroundWorker.Aborted;
						this.Close();
						if ((bool)e.Arg | aborted)
							this.DialogResult = DialogResult.Cancel;
						else
							this.DialogResult = DialogResult.OK;
					}), false);
					break;
				case WorkerTask.ShowMessageBox:
					InvokeHelper.InvokeIfRequired_OBSOLETE(this, (MethodInvoker)(() =>
					{
						// The dialog moves off-screen while the message box is open and returns
						// afterwards.
						this.DoHideMe();
						MsgBoxHolder text = (MsgBoxHolder)e.Arg;
						VerweisManager.SendeNachricht_OBSOLETE(text.Text, text.Caption, MessageBoxButtons.OK, text.Icon);
						this.DoShowMe();
					}), false);
					break;
				default:
					// Any other task value throws, with its number in the message.
					throw new ArgumentException(Sprachtools.Translate("Unbekannter Aufgabe: ") + ((int)e.Task).ToString());
			}
		}

		private void zephirBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// After completion the worker is no longer busy, so HideMe and ShowMe dispatch right
			// away on this thread.
			ZephirBackgroundWorker_OBSOLETE ztaskBGW = sender as ZephirBackgroundWorker_OBSOLETE;
			if (e.Error != null)
			{
				ztaskBGW?.HideMe();
				VerweisManager.SendeNachricht(e.Error.Message, null, null, null, null, MessageOutput.MessageBox);
			}
			if (ztaskBGW != null && !this.AutoClose)
				ztaskBGW.ShowMe();
			if (this.AutoClose)
				this.Close();
            this.buAbbrechen.Text = Sprachtools.Translate("Fenster schließen");
		}

		private void zephirBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			ZephirBackgroundWorker_OBSOLETE sender1 = sender as ZephirBackgroundWorker_OBSOLETE;
			// Without a delegate, the work finishes at once with no result.
			if (this.Workerthread == null)
				return;
			this.Workerthread(sender1, e);
		}

		private void zephirBackgroundWorker_ProgressChanged(
		  object sender,
		  ProgressChangedEventArgs e)
		{
			// Uses the reported percentage directly as the bar value, so it must lie between
			// Minimum and Maximum or ProgressBar throws.
			this.progressBar.Value = e.ProgressPercentage;
		}

        protected override void Dispose(bool disposing)
        {
          if (disposing && this.components != null)
            this.components.Dispose();
          base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the layout and wires the button, timer, worker and form events. The worker is set
        /// up to report progress and accept cancellation, which CancelAsync requires, and the timer
        /// ticks every 300 ms.
        /// </summary>
        private void InitializeComponent()
        {
          this.components = new Container();
          ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ProgressDialogBGW2_OBSOLETE));
          this.progressBar = new ProgressBar();
          this.buAbbrechen = new Button();
          this.label = new Label();
          this.timer = new System.Windows.Forms.Timer(this.components);
          this.label1 = new Label();
          this.pictureBox1 = new PictureBox();
          this.tbVerlauf = new ZephirMultilineTextBox();
          this.zephirBackgroundWorker = new ZephirBackgroundWorker_OBSOLETE();
          ((ISupportInitialize)this.pictureBox1).BeginInit();
          this.SuspendLayout();
          this.progressBar.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
          this.progressBar.Location = new Point(8, 68);
          this.progressBar.Margin = new Padding(4, 3, 4, 3);
          this.progressBar.Name = "progressBar";
          this.progressBar.Size = new Size(397, 18);
          this.progressBar.Step = 2;
          this.progressBar.TabIndex = 1;
          this.buAbbrechen.DialogResult = DialogResult.Cancel;
          this.buAbbrechen.Location = new Point(140, 392);
          this.buAbbrechen.Margin = new Padding(4, 3, 4, 3);
          this.buAbbrechen.Name = "buAbbrechen";
          this.buAbbrechen.Size = new Size(136, 23);
          this.buAbbrechen.TabIndex = 3;
          this.buAbbrechen.Text = "Abbrechen";
          this.buAbbrechen.Click += new EventHandler(this.buAbbrechen_Click);
          this.label.BackColor = Color.White;
          this.label.Font = new Font("Arial", 9f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
          this.label.Location = new Point(54, 9);
          this.label.Margin = new Padding(4, 0, 4, 0);
          this.label.Name = "label";
          this.label.Size = new Size(350, 38);
          this.label.TabIndex = 4;
          this.label.TextAlign = ContentAlignment.MiddleLeft;
          this.timer.Interval = 300;
          this.timer.Tick += new EventHandler(this.timer_Tick);
          this.label1.BackColor = Color.White;
          this.label1.BorderStyle = BorderStyle.FixedSingle;
          this.label1.Location = new Point(-8, -9);
          this.label1.Name = "label1";
          this.label1.Size = new Size(433, 69);
          this.label1.TabIndex = 5;
          this.pictureBox1.Image = (Image)componentResourceManager.GetObject("pictureBox1.Image");
          this.pictureBox1.Location = new Point(9, 9);
          this.pictureBox1.Name = "pictureBox1";
          this.pictureBox1.Size = new Size(32, 32);
          this.pictureBox1.TabIndex = 12;
          this.pictureBox1.TabStop = false;
          this.tbVerlauf.AcceptsReturn = true;
          this.tbVerlauf.AcceptsTab = true;
          this.tbVerlauf.ForeColor = SystemColors.ControlText;
          this.tbVerlauf.Location = new Point(8, 96);
          this.tbVerlauf.MaxLength = 65000;
          this.tbVerlauf.Multiline = true;
          this.tbVerlauf.Name = "tbVerlauf";
          this.tbVerlauf.Protected = true;
          this.tbVerlauf.ReadOnly = true;
          this.tbVerlauf.ScrollBars = ScrollBars.Both;
          this.tbVerlauf.Size = new Size(400, 288);
          this.tbVerlauf.TabForwardHandling = false;
          this.tbVerlauf.TabIndex = 13;
          this.tbVerlauf.TabStop = false;
          this.tbVerlauf.TextChanged += new EventHandler(this.tbVerlaufsanzeige_TextChanged);
          this.zephirBackgroundWorker.Cancel = false;
          this.zephirBackgroundWorker.DoWorkEventArgs = (DoWorkEventArgs)null;
          this.zephirBackgroundWorker.Result = (object)null;
          this.zephirBackgroundWorker.SleepTime = 0;
          this.zephirBackgroundWorker.WorkerReportsProgress = true;
          this.zephirBackgroundWorker.WorkerSupportsCancellation = true;
          this.zephirBackgroundWorker.DoWork += new DoWorkEventHandler(this.zephirBackgroundWorker_DoWork);
          this.zephirBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(this.zephirBackgroundWorker_ProgressChanged);
          this.zephirBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.zephirBackgroundWorker_RunWorkerCompleted);
          this.AutoScaleDimensions = new SizeF(7f, 15f);
          this.AutoScaleMode = AutoScaleMode.Font;
          this.ClientSize = new Size(416, 423);
          this.ControlBox = false;
          this.Controls.Add((Control)this.tbVerlauf);
          this.Controls.Add((Control)this.pictureBox1);
          this.Controls.Add((Control)this.label);
          this.Controls.Add((Control)this.label1);
          this.Controls.Add((Control)this.buAbbrechen);
          this.Controls.Add((Control)this.progressBar);
          this.Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Pixel, (byte)0);
          this.FormBorderStyle = FormBorderStyle.FixedDialog;
          this.Margin = new Padding(4, 3, 4, 3);
          this.MinimumSize = new Size(422, 462);
          this.Name = "ProgressDialogBGW2";
          this.StartPosition = FormStartPosition.CenterParent;
          this.Text = "\u00A0ZEPHIR Avenue";
          this.FormClosing += new FormClosingEventHandler(this.OnFormClosing);
          this.FormClosed += new FormClosedEventHandler(this.OnFormClosed);
          this.Load += new EventHandler(this.OnLoad);
          ((ISupportInitialize)this.pictureBox1).EndInit();
          this.ResumeLayout(false);
          this.PerformLayout();
        }
    }
}
