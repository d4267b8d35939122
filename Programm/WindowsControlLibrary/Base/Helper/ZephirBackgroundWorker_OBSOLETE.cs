/*
 * BackgroundWorker that lets work code send progress-dialog requests (value, step, text, show,
 * hide, message box, close) as DispatcherEventArgs to whatever DoDispatcher delegate is set.
 * During a run, requests are posted through the base class's private AsyncOperation, read by
 * reflection, so they arrive on the context that started the run. When idle, or if that field is
 * not found, they run synchronously on the caller's thread. Cancellation is tracked by its own
 * flag, by the base pending flag and by DoWorkEventArgs.Cancel. Calls that move the bar first
 * sleep SleepTime milliseconds.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WindowsControlLibrary.SpecialControls.ProgressDialoge;

#nullable disable
namespace WindowsControlLibrary.Base.Helper
{
  public class ZephirBackgroundWorker_OBSOLETE : BackgroundWorker, IZephirBackgroundWorker_OBSOLETE, IProgressDialog1_OBSLETE
	{
        static ZephirBackgroundWorker_OBSOLETE()
		{
			// Reads the base class's private field by name. If the field is missing this stays
			// null, and every request then runs synchronously.
			fi_asyncOperation = typeof(BackgroundWorker).GetField("asyncOperation", BindingFlags.Instance | BindingFlags.NonPublic);
		}

		public ZephirBackgroundWorker_OBSOLETE() => this.sopcbDispatcher = new SendOrPostCallback(this.Dispatcher);

		public Action<object, DispatcherEventArgs> DoDispatcher;
		private static readonly FieldInfo fi_asyncOperation;
		private readonly SendOrPostCallback sopcbDispatcher;
		/// <summary>
		/// Read by Cancel, Argument and Result. While it is null these return null or false and
		/// their setters do nothing.
		/// </summary>
		private DoWorkEventArgs doWorkEventArgs;
		private AsyncOperation asyncOp;
		private bool cancelled;
		private int millisecondsTimeout;

		public DoWorkEventArgs DoWorkEventArgs
		{
			get => this.doWorkEventArgs;
			set => this.doWorkEventArgs = value;
		}

		/// <summary>
		/// Stays true after any cancel request until the next RunWorkerAsync resets the flag.
		/// </summary>
		public bool Aborted => this.CancellationPending || this.cancelled;

		public bool Cancel
		{
			get => this.doWorkEventArgs != null && this.doWorkEventArgs.Cancel;
			// Setting false is ignored. True calls this class's CancelAsync, which also sets the
			// flag and the stored args.
			set
			{
				if (!value)
					return;
				this.CancelAsync();
				if (this.doWorkEventArgs == null)
					return;
				this.doWorkEventArgs.Cancel = value;
			}
		}

		public int SleepTime
		{
			get => this.millisecondsTimeout;
			set => this.millisecondsTimeout = value;
		}

		public object Argument => this.doWorkEventArgs?.Argument;

    public object Result
		{
			get => this.doWorkEventArgs?.Result;
			set
			{
				if (this.doWorkEventArgs == null)
					return;
				this.doWorkEventArgs.Result = value;
			}
		}

        /// <summary>
        /// This hides the base method instead of overriding it, so a call through a
        /// BackgroundWorker reference reaches only base.CancelAsync and leaves the flag unset.
        /// </summary>
        public void CancelAsync()
		{
			Trace.WriteLine("ZephirBackgroundWorker::CancelAsync");
			this.cancelled = true;
			if (this.doWorkEventArgs != null)
				this.doWorkEventArgs.Cancel = true;
			base.CancelAsync();
		}

		public void CloseDialog(bool Aborted) => this.Prepare(new DispatcherEventArgs(WorkerTask.CloseDialog, Aborted));

        private void Dispatcher(object Arg) => this.OnDispatcher((DispatcherEventArgs)Arg);

        public void HideMe() => this.Prepare(new DispatcherEventArgs(WorkerTask.HideMe, null));

        public void Increment(int Val)
		{
			this.Sleep();
			this.Prepare(new DispatcherEventArgs(WorkerTask.Increment, Val));
		}

        /// <summary>
        /// Takes the operation the base worker holds for the current run, so posts go to the
        /// context that started it.
        /// </summary>
        private void InitAsyncOp()
		{
			if (!(ZephirBackgroundWorker_OBSOLETE.fi_asyncOperation != null))
				return;
			this.asyncOp = (AsyncOperation)ZephirBackgroundWorker_OBSOLETE.fi_asyncOperation.GetValue(this);
		}

        protected override void OnDoWork(DoWorkEventArgs e)
		{
			// Also read on the worker thread, so the operation is in place before the work code
			// sends its first request.
			this.InitAsyncOp();
			base.OnDoWork(e);
		}

        public void PerformStep()
		{
			this.Sleep();
			this.Prepare(new DispatcherEventArgs(WorkerTask.PerformStep, null));
		}

		/// <summary>
		/// Example: SetText called by running work code is posted and returns at once; called from
		/// a completion handler, where IsBusy is false, it dispatches at once on the calling
		/// thread.
		/// </summary>
		private void Prepare(DispatcherEventArgs DEA)
		{
			if (!this.IsBusy)
				this.Dispatcher(DEA);
			else if (this.asyncOp != null)
				this.asyncOp.Post(this.sopcbDispatcher, DEA);
			else
				this.Dispatcher(DEA);
		}

        public void RunWorkerAsync() => this.RunWorkerAsync(null);

        public void RunWorkerAsync(object Argument)
		{
			// The flag is reset before starting, so Aborted reports only this run's cancellation.
			this.cancelled = false;
			base.RunWorkerAsync(Argument);
			this.InitAsyncOp();
		}

        public void SetMaximum(int Val) => this.Prepare(new DispatcherEventArgs(WorkerTask.SetMaximum, Val));

        public void SetMinimum(int Val) => this.Prepare(new DispatcherEventArgs(WorkerTask.SetMinimum, Val));

        public void SetStep(int Val)
		{
			this.Sleep();
			this.Prepare(new DispatcherEventArgs(WorkerTask.SetStep, Val));
		}

        public void SetText(string Text) => this.Prepare(new DispatcherEventArgs(WorkerTask.SetText, Text));

        public void SetValue(int Val)
		{
			this.Sleep();
			this.Prepare(new DispatcherEventArgs(WorkerTask.SetValue, Val));
		}

        public void ShowMe() => this.Prepare(new DispatcherEventArgs(WorkerTask.ShowMe, null));

        public void ShowMessageBox(string Text, string Caption, MessageBoxIcon Icon) => this.Prepare(new DispatcherEventArgs(WorkerTask.ShowMessageBox, new MsgBoxHolder(Text, Caption, Icon)));

        /// <summary>
        /// Delays only the numeric progress calls, on the calling thread: with SleepTime 50, a
        /// hundred Increment calls take at least five seconds.
        /// </summary>
        private void Sleep()
		{
			if (this.millisecondsTimeout <= 0)
				return;
			Thread.Sleep(this.millisecondsTimeout);
		}

        /// <summary>
        /// Subclasses can override it. Without a delegate the request is dropped.
        /// </summary>
        protected virtual void OnDispatcher(DispatcherEventArgs e)
		{
			if (this.DoDispatcher == null)
				return;
			this.DoDispatcher(this, e);
		}
	}

    /// <summary>
    /// Carries text, caption and icon as one argument for the ShowMessageBox task. The default
    /// constructor gives empty strings and no icon.
    /// </summary>
    public class MsgBoxHolder
	{
        public MsgBoxHolder()
			: this("", "", MessageBoxIcon.None)
		{
		}

		public MsgBoxHolder(string Text, string Caption, MessageBoxIcon Icon)
		{
			this.Text = Text;
			this.Caption = Caption;
			this.Icon = Icon;
		}

		public MessageBoxIcon Icon;
		public string Caption;

        public string Text;
    }
}
