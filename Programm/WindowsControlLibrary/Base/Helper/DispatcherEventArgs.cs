/*
 * Immutable pair of a requested WorkerTask and its argument, passed from the background worker to
 * the progress dialog's dispatcher; the task decides Arg's expected type.
 */
using System;
using System.Diagnostics;

#nullable disable
namespace WindowsControlLibrary.Base.Helper
{
  public class DispatcherEventArgs : EventArgs
	{
        public DispatcherEventArgs(WorkerTask Task, object Arg)
		{
			this.task = Task;
			this.arg = Arg;
		}

		private WorkerTask task;
		private object arg;

		public WorkerTask Task
		{
			[DebuggerStepThrough]
			get => this.task;
		}

        public object Arg
		{
			[DebuggerStepThrough]
			get => this.arg;
		}
    }
}
