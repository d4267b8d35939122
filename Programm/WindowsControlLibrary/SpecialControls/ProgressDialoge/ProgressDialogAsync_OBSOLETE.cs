/*
 * Runs a progress window on its own background thread, which callers start, suspend, resume, close
 * and kill by changing a status. The static members of ProgressDialogAsync_OBSOLETE forward to the
 * single, lazily created ProgressDialogAsyncNew_OBSOLETE instance. Each public call there writes
 * the volatile mStatus and signals an AutoResetEvent. ShowProgressDialogThread waits on that
 * event, rebuilds the dialog when it is gone, then shows and refreshes it, parks it off screen or
 * closes it according to the status. The Disposed and FormClosed handlers clear mProgressDialog,
 * which tells the loop that the window must be rebuilt.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace WindowsControlLibrary.SpecialControls.ProgressDialoge
{
    public class ProgressDialogAsync_OBSOLETE
    {
        private Form parent;
        private volatile string title;
        private Point location = new Point(600, 460);

        /// <summary>
        /// Only records parent and title; the static members never see these fields and work
        /// through the shared instance instead.
        /// </summary>
        private ProgressDialogAsync_OBSOLETE(Form Parent, string Title)
        {
            if (Benutzerverwaltung.User.Current == null)
            {
                return;
            }
            SetParentAndTitle(Parent, Title);

        }

        public static ProgressDialogStatus_OBSOLETE Status
        {
            get { return ProgressDialogAsyncNew_OBSOLETE.Instance.Status; }
        }

        private void SetParentAndTitle(Form Parent, string Title)
        {
            title = Title;
            parent = Parent;
        }

        public static void DisposeProgressbar()
        {
            ProgressDialogAsyncNew_OBSOLETE.Instance.DisposeProgressbar();
        }

        public static void KillProgressbarThread()
        {
            ProgressDialogAsyncNew_OBSOLETE.Instance.KillProgressbarThread();
        }

        public static void ResumeProgressbar(Form Parent)
        {
            ProgressDialogAsyncNew_OBSOLETE.Instance.ResumeProgressbar(Parent);
        }

        public static void ResumeProgressbar(Form Parent, string Title)
        {
            ProgressDialogAsyncNew_OBSOLETE.Instance.ResumeProgressbar(Parent, Title);
        }

        public static void StartProgressbar(Form Parent, string Title)
        {
            ProgressDialogAsyncNew_OBSOLETE.Instance.StartProgressbar(Parent, Title);
        }

        public static Form SuspendProgressbar()

        {
            return ProgressDialogAsyncNew_OBSOLETE.Instance.SuspendProgressbar();
        }

    }

    public class ProgressDialogAsyncNew_OBSOLETE : Base.IPerfLogger
    {
        /// <summary>
        /// Wakes the worker loop. An auto-reset event stays signaled until the worker next waits,
        /// so a Set made while the worker is still inside an inner polling loop is consumed by the
        /// next WaitOne, not lost.
        /// </summary>
        readonly System.Threading.AutoResetEvent mRunnerSyncEvent = new System.Threading.AutoResetEvent(false);

        private Point mLocation = new Point(600, 460);
        private ProgressDialog2_OBSOLETE mProgressDialog;
        private IntPtr mParentHandle = IntPtr.Zero;
        private Form mParent;
        private string mTitle = string.Empty;
        /// <summary>
        /// Poll interval in milliseconds: 300 while Active, 3000 while Suspended.
        /// </summary>
        private int mWait = 300;
        /// <summary>
        /// Volatile because callers write it while the worker's polling loops read it.
        /// </summary>
        private volatile ProgressDialogStatus_OBSOLETE mStatus;
        private System.Threading.Thread mShowDialogThread;
        private static ProgressDialogAsyncNew_OBSOLETE sInstance;
        /// <summary>
        /// Set by StartProgressbar and cleared by DisposeProgressbar; ResumeProgressbar does
        /// nothing while it is false.
        /// </summary>
        private bool isResumable;
        /// <summary>
        /// Set and cleared by the worker itself; StartProgressbar reads it to decide whether a new
        /// thread is needed.
        /// </summary>
        private bool isThreadRunning;
        private int formNr;

        private ProgressDialogAsyncNew_OBSOLETE()
        {
            _ = Benutzerverwaltung.User.Current;
        }
        /// <summary>
        ///     Instance provides the single object of this type.
        /// </summary>
        public static ProgressDialogAsyncNew_OBSOLETE Instance
        {
            get
            {
                // Created on first access, without locking.
                if (sInstance == null)
                {
                    sInstance = new ProgressDialogAsyncNew_OBSOLETE();
                }

                return sInstance;
            }
        }

        public ProgressDialogStatus_OBSOLETE Status
        {
            get { return mStatus; }
        }
        public bool ProgressForm_IsValid
        {
            get
            {
                return mProgressDialog != null;
            }
        }

        public int FormNr
        {
            get { return formNr; }
            set { formNr = value; }
        }

        public ProgressDialog2_OBSOLETE ProgressDialog
        {
            get { return mProgressDialog; }
        }

        private void CreateDialog()
        {
            // The dialog is built through InvokeIfRequired_OBSOLETE against the main window. Both
            // lifetime events are hooked so the field is cleared when the window goes away.
            Base.Helper.InvokeHelper.InvokeIfRequired_OBSOLETE(Forms.MainWindowHelper.MainWindow, () =>
            {
                mProgressDialog = new ProgressDialog2_OBSOLETE(mTitle);
                mProgressDialog.Disposed += mProgressDialog_Disposed;
                mProgressDialog.FormClosed += mProgressDialog_FormClosed;
                Daten.VerweisManager.Instanz.PerfLogger(this, 'O');
            }, false);
        }

        public void DisposeProgressbar()
        {
            isResumable = false;
            mStatus = ProgressDialogStatus_OBSOLETE.Inactive;
            mRunnerSyncEvent.Set();
        }

        public void KillProgressbarThread()
        {
            // The status is set before Abort so the outer loop still ends at its next check if the
            // thread keeps running; any exception from Abort is swallowed.
            mStatus = ProgressDialogStatus_OBSOLETE.KillThread;
            mRunnerSyncEvent.Set();
            try
            {
                mShowDialogThread?.Abort();
            }
            catch { }
        }

        public void ResumeProgressbar(Form Parent)
        {
            // Reuses the title from the last Start or Resume.
            ResumeProgressbar(Parent, mTitle);
        }

        public void ResumeProgressbar(Form Parent, string Title)
        {
            if (isResumable)
            {
                SetParentAndTitle(Parent, Title);
                mStatus = ProgressDialogStatus_OBSOLETE.Active;
                mRunnerSyncEvent.Set();
            }
        }

        private void SetParentAndTitle(Form Parent, string Title)
        {
            mTitle = Title;
            mParent = Parent;
            SetParentHandle();
        }

        /// <summary>
        ///     SetParentHandle tries to get the window's handle it it exists,
        ///     otherwise set's it to zero.
        /// </summary>
        private void SetParentHandle()
        {
            try
            {
                mParentHandle = mParent == null ? IntPtr.Zero : mParent.Handle;
            }
            catch
            {
                mParentHandle = IntPtr.Zero;
            }
        }

        private void ShowProgressDialogThread()
        {
            isThreadRunning = true;
            try
            {
            CreateDialog();

            while (mStatus != ProgressDialogStatus_OBSOLETE.KillThread)
            {
                mRunnerSyncEvent.WaitOne();

                // The field may be null after Disposed or FormClosed. A non-null dialog whose
                // handle read throws is treated as disposed as well.
                var isDisposed = mProgressDialog == null;

                if (isDisposed == false)
                {
                    try
                    {
                        mProgressDialog.Handle.ToInt32();
                    }
                    catch (ObjectDisposedException e)
                    {
                        System.Diagnostics.Trace.WriteLine(e.Message, "PDA_NEW-Exc");
                        isDisposed = true;
                    }
                    catch (NullReferenceException ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex.Message, "PDA_NEW-Exc");
                        isDisposed = true;
                    }
                }


                if (isDisposed)

                {
                    // A new dialog is built only when the status is not the enum's zero value.
                    if (mStatus != 0)
                    {
                        CreateDialog();
                    }
                }

                if (mProgressDialog != null)
                {
                    switch (mStatus)
                    {
                        case ProgressDialogStatus_OBSOLETE.Active:
                            {
                                if (mProgressDialog.Visible == false)
                                {
                                    mProgressDialog.Show();
                                }

                                // Remembers the last on-screen position. A window parked at -1000
                                // by Suspended has X not above 0, so the earlier position is kept
                                // for the next show.
                                if (mProgressDialog.Location.X > 0)
                                {
                                    mLocation = new Point(mProgressDialog.Location.X, mProgressDialog.Location.Y);
                                }
                                mProgressDialog.DoShowHide(mTitle, mLocation.X, mLocation.Y);

                                mWait = 300;
                                // Refresh loop: DoUpdate, DoEvents and a 300 ms sleep repeat until
                                // another call changes mStatus. The local copy guards against the
                                // lifetime handlers nulling the field mid-iteration.
                                while (mStatus == ProgressDialogStatus_OBSOLETE.Active)
                                {
                                    var dialog = mProgressDialog;
                                    if (dialog == null)
                                    {
                                        break;
                                    }
                                    dialog.DoUpdate();

                                    Application.DoEvents();
                                    System.Threading.Thread.Sleep(mWait);
                                }
                            }
                            break;

                        case ProgressDialogStatus_OBSOLETE.Suspended:
                            // Suspending parks the window off screen at -1000,-1000 rather than
                            // closing it, then polls every 3 s for a status change.
                            mProgressDialog.DoShowHide(mTitle, -1000, -1000);
                            mWait = 3000;
                            while (mStatus == ProgressDialogStatus_OBSOLETE.Suspended)
                            {
                                System.Threading.Thread.Sleep(mWait);
                            }
                            break;

                        case ProgressDialogStatus_OBSOLETE.Inactive:

                            // Closes the window but leaves the thread waiting on the event, so
                            // StartProgressbar can reuse it.
                            mProgressDialog.DoClose(mParentHandle);

                            break;
                    }
                }
            }

            }
            finally
            {
                // Runs after KillThread ends the loop, and also when Abort interrupts the thread.
                // It closes any remaining window and clears isThreadRunning, so StartProgressbar
                // starts a fresh thread next time.
                if (mProgressDialog != null)
                {
                    mProgressDialog.DoClose(mParentHandle);
                }

                isThreadRunning = false;
            }
        }

        /// <summary>
        /// The status is set before the worker is started or woken, so its first pass takes the
        /// Active branch. For a new thread the event is reset and then set, leaving one pending
        /// wake-up for its first WaitOne; a running thread is only signaled.
        /// </summary>
        public void StartProgressbar(Form Parent, string Title)
        {
            mTitle = Title;
            mParent = Parent;
            SetParentHandle();
            mStatus = ProgressDialogStatus_OBSOLETE.Active;
            isResumable = true;

            if (!isThreadRunning)
            {
                mRunnerSyncEvent.Reset();

                mShowDialogThread = new System.Threading.Thread(ShowProgressDialogThread);
                mShowDialogThread.IsBackground = true;
                mShowDialogThread.Start();
                mRunnerSyncEvent.Set();
            }
            else
            {
                mRunnerSyncEvent.Set();
            }
        }
        
        /// <summary>
        /// Returns the form last given to Start or Resume, so the caller can hand it back to
        /// ResumeProgressbar.
        /// </summary>
        public Form SuspendProgressbar()
        {
            mStatus = ProgressDialogStatus_OBSOLETE.Suspended;
            mRunnerSyncEvent.Set();

            return mParent;
        }

        private void mProgressDialog_Disposed(object sender, EventArgs e)
        {
            Daten.VerweisManager.Instanz.PerfLogger(this, 'D');
            // Clearing the field makes the worker loop rebuild the dialog on its next pass when
            // the status allows it.
            mProgressDialog = null;
        }

        private void mProgressDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            Daten.VerweisManager.Instanz.PerfLogger(this, 'C');
            mProgressDialog = null;
        }
    }
}
