/*
 * Shows a small modal progress dialog whose work runs on its own background thread. When the form
 * loads, it sizes itself for the cancel button and starts a thread that raises StartThread,
 * handing subscribers an event object built from this dialog. The worker reports progress through
 * the public setters, each of which posts the change to the UI thread with BeginInvoke and returns
 * without waiting. Cancelling sets the volatile aborted flag, which the worker can poll through
 * Aborted, waits up to five seconds for the thread, then closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;


namespace WindowsControlLibrary.SpecialControls.ProgressDialoge;

public class ProgressDialog1_OBSOLETE : ZephirBaseDialog, IProgressDialog1_OBSLETE
{
	public delegate void CloseDialogDelegate(bool abrorted);
	public delegate void HideMe_Delegate();
	public delegate void IncrementDelegate(int val);
	public delegate void OnStartThread(object sender, ProgressDialogStartEvent_OBSOLETE evt);
	public delegate void PerformStepDelegate();
	public delegate void SetMaximumDelegate(int val);
	public delegate void SetMinimumDelagate(int val);
	public delegate void SetStepDelegate(int val);
	public delegate void SetTextDelegate(string val);
	public delegate void SetValueDelegate(int val);
	public delegate void ShowMe_Delegate();
	private Thread t;
	/// <summary>
	/// Written by the cancel click on the UI thread and read by the worker through Aborted;
	/// volatile so the worker sees the change without locking.
	/// </summary>
	private volatile bool aborted;
	private readonly System.ComponentModel.IContainer components;
	private Button buAbbrechen;
	/// <summary>
	/// Position saved by HideMe_Method so ShowMe_Method can put the form back after parking it off
	/// screen at -1000, -1000.
	/// </summary>
	private System.Drawing.Point p = new System.Drawing.Point(0, 0);
	private ZephirLabel label;
	public ProgressBar ProgressBar;

	public event OnStartThread StartThread;

	public ProgressDialog1_OBSOLETE() : this("") { }

	private bool cancelBtn = true;

	public ProgressDialog1_OBSOLETE(string Beschriftung)
	{
		this.InitializeComponent();


		// Without a current user the passed caption is ignored and the form keeps the caption
		// InitializeComponent left.
		if (User.Current == null)
		{
			return;
		}
		Text = Beschriftung;
	}
	public bool Aborted => aborted;

	public bool ShowCancelButton
	{
		get => cancelBtn;
		set
		{
			// Only a real change resizes the form; setting the same value again does nothing.
			if (cancelBtn != value)
			{
				cancelBtn = value;

				SizeForm();
			}
		}
	}
	public void CloseDialog(bool Aborted)
	{
		CloseDialogMethod(Aborted);
	}
	private void CloseDialogMethod(bool Aborted)
	{
		// Assigning DialogResult on a form shown with ShowDialog ends its modal loop, so this
		// closes the dialog; it runs on the calling thread, not through BeginInvoke.
		if (Aborted)
		{
			DialogResult = DialogResult.Cancel;
		}
		else
		{
			DialogResult = DialogResult.OK;
		}
	}
	private void HideMe_Method()
	{
		if (this.IsHandleCreated)
		{
			p = Location;
			Location = new Point(-1000, -1000);
		}
	}
	public void Increment(int Val)
	{
		// BeginInvoke needs the window handle, so these setters work only once the dialog has been
		// shown; the changes are applied in the order they were posted.
		_ = BeginInvoke(new IncrementDelegate(IncrementMethod), [Val]);
	}
	private void IncrementMethod(int Val)
	{
		ProgressBar.Increment(Val);
	}
	public void PerformStep()
	{
		_ = BeginInvoke(new PerformStepDelegate(StepMethod));
	}
	public void SetMaximum(int Val)
	{
		_ = BeginInvoke(new SetMaximumDelegate(SetMaximumMethod), [Val]);
	}
	private void SetMaximumMethod(int Val)
	{
		ProgressBar.Maximum = Val;
	}
	public void SetMinimum(int Val)
	{
		_ = BeginInvoke(new SetMinimumDelagate(SetMinimumMethod), [Val]);
	}
	private void SetMinimumMethod(int Val)
	{
		ProgressBar.Minimum = Val;
	}
	public void SetText(string Val)
	{
		_ = BeginInvoke(new SetTextDelegate(SetTextMethod), [Val]);
	}
	private void SetTextMethod(string Text)
	{
		label.Text = Text;
	}
	public void SetStep(int Val)
	{
		_ = BeginInvoke(new SetStepDelegate(SetStepMethod), [Val]);
	}
	private void SetStepMethod(int Val)
	{
		ProgressBar.Step = Val;
	}
	public void SetValue(int Val)
	{
		_ = BeginInvoke(new SetValueDelegate(SetValueMethod), [Val]);
	}
	private void SetValueMethod(int Val)
	{
		ProgressBar.Value = Val;
	}
	private void ShowMe_Method()
	{
		if (this.IsHandleCreated)
		{
			Location = p;
		}
	}
	private void SizeForm()
	{
		// The form is 128 pixels tall with the cancel button and 96 without, which cuts off the
		// button row; the button is also disabled so it cannot be reached.
		if (cancelBtn)
		{
			this.Height = 128;
			buAbbrechen.Enabled = true;
		}
		else
		{
			this.Height = 96;
			buAbbrechen.Enabled = false;
		}
	}
	private void StartSomething()
	{
		if (StartThread != null)
		{
			StartThread(this, new ProgressDialogStartEvent_OBSOLETE(this));
		}
	}
	private void StepMethod()
	{
		ProgressBar.PerformStep();
	}
	private void buAbbrechen_Click(object sender, EventArgs e)
	{
		DialogResult = DialogResult.Cancel;
		aborted = true;
		// Blocks the UI thread for at most 5,000 ms and discards the result, so the dialog closes
		// even if the worker is still running; anything the worker posts meanwhile waits in the
		// message queue.
		_ = t.Join(5_000);
		Close();
	}
	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);
		SizeForm();

		// A background thread does not keep the process alive, so a worker still running when the
		// application exits is stopped with it.
		t = new Thread(new ThreadStart(StartSomething))
		{
			Name = "FenvitoWorkerThread",
			IsBackground = true
		};
		t.Start();
	}
	protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
	{
		// Returning true marks every command key other than Return and Tab as handled, so it never
		// reaches the form.
		if (keyData != Keys.Return && keyData != Keys.Tab)
		{
			return true;
		}
		return base.ProcessCmdKey(ref msg, keyData);
	}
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
	private void InitializeComponent()
	{
		this.ProgressBar = new ProgressBar();
		this.label = new WindowsControlLibrary.BaseControls.ZephirLabel();
		this.buAbbrechen = new Button();
		this.SuspendLayout();
		this.ProgressBar.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
		this.ProgressBar.Location = new System.Drawing.Point(8, 45);
		this.ProgressBar.Name = "ProgressBar";
		this.ProgressBar.Size = new System.Drawing.Size(314, 16);
		this.ProgressBar.TabIndex = 0;
		this.label.Dock = System.Windows.Forms.DockStyle.Top;
		this.label.Location = new System.Drawing.Point(0, 0);
		this.label.Name = "label";
		this.label.Size = new System.Drawing.Size(330, 37);
		this.label.TabIndex = 1;
		this.label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		this.buAbbrechen.Location = new System.Drawing.Point(232, 72);
		this.buAbbrechen.Name = "buAbbrechen";
		this.buAbbrechen.Size = new System.Drawing.Size(80, 23);
		this.buAbbrechen.TabIndex = 2;
		this.buAbbrechen.Text = "Abbrechen";
		this.buAbbrechen.Click += new System.EventHandler(this.buAbbrechen_Click);
		this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
		this.ClientSize = new System.Drawing.Size(330, 103);
		this.ControlBox = false;
		this.Controls.Add(this.buAbbrechen);
		this.Controls.Add(this.label);
		this.Controls.Add(this.ProgressBar);
		this.Name = "ProgressDialog";
		this.ResumeLayout(false);

	}
}
