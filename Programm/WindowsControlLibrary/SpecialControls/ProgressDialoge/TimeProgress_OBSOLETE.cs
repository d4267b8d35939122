/*
 * Wraps the time progress dialog so it can be shown from a worker thread. Show starts a new thread
 * whose Runner blocks in the dialog's modal ShowDialog. The form therefore belongs to that thread,
 * and the dialog's own InvokeRequired checks pass the caller's updates over to it. Without a
 * current user no dialog is created, and every member then does nothing.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WindowsControlLibrary.SpecialControls.ProgressDialoge;

public class TimeProgress_OBSOLETE : IDisposable
{
	private Thread thread;
	private TimeProgressDialog_OBSOLETE dlg;

	public TimeProgress_OBSOLETE(bool BCanCancel, bool BHasRange, bool BShowTime)
	{
		if (User.Current == null)
		{
			return;
		}
		dlg = new TimeProgressDialog_OBSOLETE(BCanCancel, BHasRange, BShowTime);

	}

	public bool IsAborting => dlg != null && dlg.IsAborting;

	public string Text
	{
		get => dlg?.Text;
		set { if (dlg != null) { dlg.Text = value; } }
	}

	public bool TopMost
	{
		get => dlg != null && dlg.TopMost;
		set { if (dlg != null) { dlg.TopMost = value; } }
	}

	public void Close()
	{
		if (dlg != null && !dlg.IsDisposed)
		{
			dlg.CloseProgressDialog();
		}
		// Cleared even when the form was already disposed, so every later call does nothing.
		dlg = null;
	}
	public void Dispose()
	{
		if (dlg != null)
		{
			dlg.CloseProgressDialog();
			dlg = null;
		}
	}
	public bool Focus() => dlg != null && dlg.Focus();
	public void Increment(int Value)
	{
		if (dlg != null)
		{
			dlg.Increment(Value);
		}
	}
	public void Reset()
	{
		if (dlg != null)
		{
			dlg.Reset();
		}
	}
	protected void Runner()
	{
		if (dlg != null)
		{
			_ = dlg.ShowProgressDialog();
		}
	}
	public void SetDescription(string Text)
	{
		if (dlg != null)
		{
			dlg.SetDescription(Text);
		}
	}
	public void SetDetailDescription(string Text)
	{
		if (dlg != null)
		{
			dlg.SetDetailDescription(Text);
		}
	}
	public void SetRange(int Minimum, int Maximum)
	{
		if (dlg != null)
		{
			dlg.SetRange(Minimum, Maximum);
		}
	}
	public void Show()
	{
		this.thread = new Thread(new ThreadStart(this.Runner));
		this.thread.Start();
		// Spins until the form is visible, so its handle exists on the runner thread before the
		// caller's first update.
		while (this.dlg != null && !this.dlg.Visible)
		{
			Thread.Sleep(0);
		}
	}
}
