/*
 * Progress form with description texts, a bar, an elapsed-time label and an estimated total
 * duration, updated from other threads. ShowProgressDialog records the start time, starts a timer
 * thread and then blocks in ShowDialog; the timer thread posts updates to the UI thread while the
 * form is visible. Without a range the bar cycles by itself every 150 ms; with a range the caller
 * moves it and a one-second timer refreshes the times. A manual-reset event is the shared abort
 * signal: cancel and closing set it, and the timer loops stop once it is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;

using WindowsControlLibrary.Globalization;
#pragma warning disable IDE1006 // Naming Styles

namespace WindowsControlLibrary.SpecialControls.ProgressDialoge;
public class TimeProgressDialog_OBSOLETE : Form
{
	private Thread thread;
	/// <summary>
	/// Manual-reset, so once set it stays set for every reader until Reset; IsAborting polls it
	/// with a zero timeout.
	/// </summary>
	private ManualResetEvent abortEvent = new ManualResetEvent(false);
	private readonly bool bCanCancel = true;
	private DateTime startTime;
	private readonly bool bHasRange;
	private long seconds;
	private readonly bool bShowTime = true;
	private IContainer components;
	private Label label1;
	private Label Description;
	private Button buCancel;
	private ProgressBar progressBar;
	private Label DetailDescription;
	private Label label2;
	private Label lTime;
	private Label lRemainingTime;
	private Label label3;
	private GroupBox groupBox1;
	private PictureBox pbIcon;

	public TimeProgressDialog_OBSOLETE(bool BCanCancel, bool BHasRange, bool BShowTime)
	{
		bCanCancel = BCanCancel;
		bHasRange = BHasRange;
		bShowTime = BShowTime;
		this.Init(BCanCancel, BHasRange, BShowTime);
	}
	/// <summary>
	/// This overload skips Init, so no controls exist until Init is called.
	/// </summary>
	public TimeProgressDialog_OBSOLETE(bool BCanCancel, bool BHasRange, bool BShowTime, bool setzen)
	{
		bCanCancel = BCanCancel;
		bHasRange = BHasRange;
		bShowTime = BShowTime;
	}
	public delegate void AbortEventHandler(object sender, EventArgs e);

	public event AbortEventHandler Abort;

	public DateTime StartTime => this.startTime;

	public bool IsAborting
	{
		get => this.abortEvent.WaitOne(0, false);
		set
		{
			if (value)
			{
				_ = this.abortEvent.Set();
			}
			else
			{
				_ = this.abortEvent.Reset();
			}
		}
	}

	public void Init(bool BCanCancel, bool BHasRange, bool BShowTime)
	{
		this.InitializeComponent();

		if (User.Current == null)
		{
			return;
		}
		SprachtoolsHelper.ControlÜbersetzen(this);

		// 202 pixels tall with the cancel button, 160 without; the visibility below comes from the
		// fields stored by the constructor, not from the parameters.
		this.Height = bCanCancel ? 202 : 160;

		this.label2.Visible = this.bShowTime ? true : false;
		this.lTime.Visible = this.bShowTime ? true : false;
		this.label3.Visible = this.bHasRange && this.bShowTime ? true : false;
		this.lRemainingTime.Visible = this.bHasRange && this.bShowTime ? true : false;
	}

	public void CloseProgressDialog()
	{
		// Invoke waits until the close has run on the UI thread.
		if (this.InvokeRequired)
		{
			_ = this.Invoke(new MethodInvoker(this.CloseProgressDialog));
			return;
		}
		else if (!this.IsDisposed)
		{
			// Waits for the form to become visible before closing it.
			while (!this.Visible)
			{
				Thread.Sleep(0);
			}
			this.Close();
		}
	}

	public void Increment(int Value)
	{
		if (this.InvokeRequired)
		{
			// Posted without waiting, while Reset, SetDescription, SetDetailDescription and
			// SetRange use Invoke and block until applied.
			_ = this.BeginInvoke(new IncrementHandler(this.Increment), new object[]
			{
				Value
			});
			return;
		}
		// Without a range the bar is driven by TimerThread2, so increments from the caller are
		// dropped.
		if (this.bHasRange)
		{
			this.progressBar.Increment(Value);
		}
	}

	public void Reset()
	{
		if (this.InvokeRequired)
		{
			_ = this.Invoke(new MethodInvoker(this.Reset));
			return;
		}
		this.progressBar.Value = 0;
	}

	public void SetDescription(string Text)
	{
		if (this.InvokeRequired)
		{
			_ = this.Invoke(new SetTextHandler(this.SetDescription), new object[]
			{
				Text
			});
			return;
		}
		this.Description.Text = Text;
	}

	public void SetDetailDescription(string Text)
	{
		if (this.InvokeRequired)
		{
			_ = this.Invoke(new SetTextHandler(this.SetDetailDescription), new object[]
			{
				Text
			});
			return;
		}
		this.DetailDescription.Text = Text;
	}

	public void SetRange(int Minimum, int Maximum)
	{
		if (this.InvokeRequired)
		{
			_ = this.Invoke(new SetRangeHandler(this.SetRange), new object[]
			{
				Minimum,
				Maximum
			});
			return;
		}
		if (this.bHasRange)
		{
			this.progressBar.Minimum = Minimum;
			this.progressBar.Maximum = Maximum;
			// Setting Value back to Minimum starts the bar empty for the new range.
			this.progressBar.Value = Minimum;
		}
	}

	public DialogResult ShowProgressDialog()
	{
		if (this.InvokeRequired)
		{
			return (DialogResult)this.Invoke(new ShowDialogMethod(this.ShowProgressDialog));
		}
		this.startTime = DateTime.Now;
		// Without a range the animation thread always starts; with a range a thread starts only
		// when times are shown.
		if (!this.bHasRange)
		{
			// IsBackground is not set, so this is a foreground thread and keeps the process
			// running until the abort event ends its loop.
			this.thread = new Thread(this.TimerThread2);
			this.thread.Start();
		}
		else if (this.bShowTime)
		{
			this.thread = new Thread(this.TimerThread);
			this.thread.Start();
		}
		if (this.IsDisposed)
		{
			return DialogResult.Cancel;
		}
		return this.ShowDialog();
	}

	private void TimerThread()
	{
		if (!this.bShowTime)
		{
			return;
		}
		// Checked before each one-second sleep, so the loop ends about a second at most after
		// abort is set or the form is disposed.
		while (!this.IsAborting && !this.IsDisposed)
		{
			try
			{
				if (this.Visible)
				{
					_ = this.BeginInvoke(new MethodInvoker(this.UpdateTimeAndAddSecond));
				}
				Thread.Sleep(1_000);
			}
			catch (ThreadAbortException exception)
			{
				Thread.ResetAbort();
				_ = exception.Message;
			}
		}
	}

	private void TimerThread2()
	{
		try
		{
			while (!this.IsAborting)
			{
				if (this.Visible)
				{
					_ = this.BeginInvoke(new MethodInvoker(this.UpdateProgress));
				}
				Thread.Sleep(150);
			}
		}
		catch { Thread.ResetAbort(); }
	}

	private void UpdateTime()
	{
		if (!this.bShowTime)
		{
			return;
		}
		long num = 853_990_000_000L;

		TimeSpan dtDifference = DateTime.Now - this.startTime;
		// Negative elapsed ticks become zero and the result is capped at num; it is shown as a
		// time of day, so 75 seconds reads 00:01:15 in a 24-hour culture.
		DateTime dateTime = new(
			Math.Min((dtDifference.Ticks > 0L ? dtDifference.Ticks : 0L), num));
		this.lTime.Text = dateTime.ToLongTimeString();
		if (this.bHasRange)
		{
			double current = this.progressBar.Value;
			// A value of zero would divide by zero, so the estimate keeps its last text until the
			// bar has moved.
			if (current != 0.00)
			{
				// This estimates the whole duration, not what remains: the elapsed time is scaled
				// by Maximum over the current value.
				double elapsedSeconds = dtDifference.TotalSeconds;
				// Example with Maximum 20: Value 10 after 4 s gives 4 * 20 / 10 = 8, shown as
				// 00:00:08.
				double total = elapsedSeconds * this.progressBar.Maximum / current;
				// The cast to long drops fractional seconds before converting to ticks.
				long ticks = TimeSpan.TicksPerSecond * (long)total;
				if (ticks < 0)
				{
					ticks = 0;
				}
				DateTime roundtripTime = new(Math.Min(ticks, num));
				this.lRemainingTime.Text = roundtripTime.ToLongTimeString();
			}
		}
	}

	private void UpdateProgress()
	{
		// Wraps to 0 on reaching Maximum: with the designer Maximum of 20 the bar runs 0 to 20 and
		// back in 21 ticks, about 3.15 s at 150 ms each.
		if (this.progressBar.Value == this.progressBar.Maximum)
		{
			this.progressBar.Value = 0;
		}
		else
		{
			this.progressBar.Increment(1);
		}
		this.UpdateTime();
	}

	private void UpdateTimeAndAddSecond()
	{
		this.seconds++;
		this.UpdateTime();
	}

	private void OnCancel(object sender, EventArgs e)
	{
		// Abort is signalled before subscribers run, so they and the timer loops already see
		// IsAborting as true; the form is then disposed.
		_ = this.abortEvent.Set();
		if (this.Abort != null)
		{
			this.Abort(this, new EventArgs());
		}
		this.Dispose();
	}

	private void OnClosing(object sender, FormClosingEventArgs e)
	{
		// Remembered so that after a normal close IsAborting reads false again, while a close that
		// follows a cancel leaves it true.
		bool isAborting = this.IsAborting;
		_ = this.abortEvent.Set();
		if (this.thread != null && this.thread.IsAlive)
		{
			this.thread.Abort();
		}
		if (!isAborting)
		{
			_ = this.abortEvent.Reset();
		}
	}
	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new(typeof(TimeProgressDialog_OBSOLETE));

		this.label1 = new System.Windows.Forms.Label();
		this.Description = new System.Windows.Forms.Label();
		this.buCancel = new System.Windows.Forms.Button();
		this.progressBar = new System.Windows.Forms.ProgressBar();
		this.DetailDescription = new System.Windows.Forms.Label();
		this.label2 = new System.Windows.Forms.Label();
		this.lTime = new System.Windows.Forms.Label();
		this.lRemainingTime = new System.Windows.Forms.Label();
		this.label3 = new System.Windows.Forms.Label();
		this.groupBox1 = new System.Windows.Forms.GroupBox();
		this.pbIcon = new System.Windows.Forms.PictureBox();

		this.groupBox1.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)this.pbIcon).BeginInit();
		this.SuspendLayout();

		this.label1.BackColor = System.Drawing.Color.White;
		this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.label1.Location = new System.Drawing.Point(-8, -9);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(433, 69);
		this.label1.TabIndex = 0;

		this.Description.BackColor = System.Drawing.Color.White;
		this.Description.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
		this.Description.Location = new System.Drawing.Point(54, 9);
		this.Description.Name = "Description";
		this.Description.Size = new System.Drawing.Size(350, 38);
		this.Description.TabIndex = 2;
		this.Description.Text = "Description";
		this.Description.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

		this.buCancel.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
		this.buCancel.Location = new System.Drawing.Point(165, 142);
		this.buCancel.Name = "buCancel";
		this.buCancel.Size = new System.Drawing.Size(87, 27);
		this.buCancel.TabIndex = 1;
		this.buCancel.Text = "Abbrechen";
		this.buCancel.UseVisualStyleBackColor = true;
		this.buCancel.Click += new System.EventHandler(this.OnCancel);

		this.progressBar.Location = new System.Drawing.Point(17, 36);
		this.progressBar.Maximum = 20;
		this.progressBar.Name = "progressBar";
		this.progressBar.Size = new System.Drawing.Size(395, 20);
		this.progressBar.TabIndex = 4;

		this.DetailDescription.Location = new System.Drawing.Point(14, 17);
		this.DetailDescription.Name = "DetailDescription";
		this.DetailDescription.Size = new System.Drawing.Size(398, 16);
		this.DetailDescription.TabIndex = 5;
		this.DetailDescription.Text = "Detail-Description";

		this.label2.AutoSize = true;
		this.label2.Location = new System.Drawing.Point(14, 59);
		this.label2.Name = "label2";
		this.label2.Size = new System.Drawing.Size(30, 15);
		this.label2.TabIndex = 6;
		this.label2.Text = "Zeit:";
		this.label2.Visible = false;

		this.lTime.AutoSize = true;
		this.lTime.Location = new System.Drawing.Point(50, 59);
		this.lTime.Name = "lTime";
		this.lTime.Size = new System.Drawing.Size(55, 15);
		this.lTime.TabIndex = 7;
		this.lTime.Text = "00:00:00";
		this.lTime.Visible = false;

		this.lRemainingTime.AutoSize = true;
		this.lRemainingTime.Location = new System.Drawing.Point(357, 59);
		this.lRemainingTime.Name = "lRemainingTime";
		this.lRemainingTime.Size = new System.Drawing.Size(55, 15);
		this.lRemainingTime.TabIndex = 8;
		this.lRemainingTime.Text = "00:00:00";
		this.lRemainingTime.Visible = false;

		this.label3.AutoSize = true;
		this.label3.Location = new System.Drawing.Point(235, 59);
		this.label3.Name = "label3";
		this.label3.Size = new System.Drawing.Size(106, 15);
		this.label3.TabIndex = 9;
		this.label3.Text = "geschätzte Dauer:";
		this.label3.Visible = false;

		this.groupBox1.BackColor = System.Drawing.Color.Transparent;
		this.groupBox1.Controls.Add(this.progressBar);
		this.groupBox1.Controls.Add(this.DetailDescription);
		this.groupBox1.Controls.Add(this.lTime);
		this.groupBox1.Controls.Add(this.lRemainingTime);
		this.groupBox1.Controls.Add(this.label3);
		this.groupBox1.Controls.Add(this.label2);
		this.groupBox1.Location = new System.Drawing.Point(-8, 54);
		this.groupBox1.Name = "groupBox1";
		this.groupBox1.Size = new System.Drawing.Size(433, 82);
		this.groupBox1.TabIndex = 10;
		this.groupBox1.TabStop = false;

		this.pbIcon.BackColor = System.Drawing.SystemColors.Window;
		this.pbIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		this.pbIcon.Image = (Image)resources.GetObject("pbIcon.Image");
		this.pbIcon.Location = new System.Drawing.Point(9, 9);
		this.pbIcon.Name = "pbIcon";
		this.pbIcon.Size = new System.Drawing.Size(32, 32);
		this.pbIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
		this.pbIcon.TabIndex = 11;
		this.pbIcon.TabStop = false;

		this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(426, 208);
		this.ControlBox = false;
		this.Controls.Add(this.pbIcon);
		this.Controls.Add(this.buCancel);
		this.Controls.Add(this.Description);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.groupBox1);
		this.DoubleBuffered = true;
		this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.MinimumSize = new System.Drawing.Size(432, 214);
		this.Name = "TimeProgressDialog_OBSOLETE";
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "Fortschritt";
		this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClosing);

		this.groupBox1.ResumeLayout(false);
		this.groupBox1.PerformLayout();
		((System.ComponentModel.ISupportInitialize)this.pbIcon).EndInit();
		this.ResumeLayout(false);

	}
	private delegate void IncrementHandler(int Value);
	private delegate void SetRangeHandler(int Minimum, int Maximum);
	private delegate void SetTextHandler(string Text);
	private delegate DialogResult ShowDialogMethod();
}
