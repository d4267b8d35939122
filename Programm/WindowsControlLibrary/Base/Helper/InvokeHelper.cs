/*
 * Runs property reads, property writes and arbitrary delegates on the thread that owns the UI, and
 * calls them directly when already there. The property helpers use Control.InvokeRequired and
 * Control.Invoke, re-entering themselves on the control's thread and then using reflection.
 * InvokeIfRequired does not use a control at all: it hands the delegate to the Send method of
 * VerweisManager.Instanz.HauptSynchronisationsInhalt unless the current thread has managed id 1.
 * It can also suspend the progress manager around the call and resume it afterwards, sharing that
 * state through ProgressHelper and VerweisManager.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Daten;

namespace WindowsControlLibrary.Base.Helper;

public static class InvokeHelper
{
    private delegate object GetPropertyValueCallback(Control Control, string PropertyName);

    public static object? GetPropertyThreadSafe(Control Control, string PropertyName)
    {
        try
        {
            if (Control.InvokeRequired)
            {
                // The delegate points back at this same method, so Control.Invoke re-enters it on
                // the control's thread, where InvokeRequired is false and the reflection branch
                // runs.
                GetPropertyValueCallback d = new(GetPropertyThreadSafe);
                return Control.Invoke(d, new object[] { Control, PropertyName });
            }
            else
            {
                // The name must match a public property of the control's runtime type; any
                // exception other than the one caught below reaches the caller.
                return Control.GetType().GetProperty(PropertyName).GetValue(Control, null);
            }
        }
        catch(InvalidAsynchronousStateException e)
        {
            e.ToString();
            return null;
        }
    }

    private delegate void SetPropertyValueCallback(Control Control, string PropertyName, object Value);

    public static void SetPropertyThreadSafe(Control Control, string PropertyName, object Value)
    {
        try
        {
            if (Control.InvokeRequired)
            {
                SetPropertyValueCallback d = new(SetPropertyThreadSafe);
                Control.Invoke(d, new object[] { Control, PropertyName, Value });
            }
            else
            {
                Control.GetType().GetProperty(PropertyName).SetValue(Control, Value, null);
            }
        }
        catch(InvalidAsynchronousStateException e)
        {
            e.ToString();
        }
    }

    [Obsolete("Control oben im Parameter wird nicht gebraucht, raus damit!")]
    public static object? InvokeIfRequired_OBSOLETE(Control Control, Delegate Function, bool SuspendProgressManager = false) => InvokeIfRequired(Function, SuspendProgressManager);

    [Obsolete("Control oben im Parameter wird nicht gebraucht, raus damit!")]
    public static T InvokeIfRequired_OBSOLETE<T>(Control Control, Func<T> Func, bool SuspendProgressManager = false) => InvokeIfRequired(Func, SuspendProgressManager);

    [Obsolete("Control wird nicht gebraucht, Funktion zeigt nicht an!")]
    public static void InvokeIfRequired_OBSOLETE(Control Control, Action Action, bool SuspendProgressManager = false) => InvokeIfRequired(Action, SuspendProgressManager);

    public static object InvokeIfRequired(Delegate Delegate, bool SuspendProgressManager = false)
    {
        object result;
        Form? progressbar = null;
        // Suspend only if asked to and nothing has suspended yet, so nested calls do not suspend
        // twice. Example: an outer call with true suspends; an inner call with true sees
        // IsSuspended, the flag becomes false, and only the outer finally resumes.
        SuspendProgressManager = SuspendProgressManager && !ProgressHelper.IsSuspended;
        try
        {
            if (SuspendProgressManager)
            {
                ProgressHelper.Suspend();
                progressbar = VerweisManager.Instanz.SuspendProgressbar_OBSOLETE();
            }

            // With a synchronization object set, every thread except the one with managed id 1
            // goes through Send. Without one, or on thread 1, the delegate runs on the calling
            // thread.
            if (VerweisManager.Instanz?.HauptSynchronisationsInhalt != null &&
                Thread.CurrentThread.ManagedThreadId != 1)
            {
                result = null;
                // result is assigned inside the callback and read after Send returns, so this
                // relies on Send running the callback before it returns.
                VerweisManager.Instanz.HauptSynchronisationsInhalt.Send(_ => { result = Delegate.DynamicInvoke(); },
                    null);
                return result;
            }
            else
            {
                // DynamicInvoke passes no arguments, so the delegate must take no parameters;
                // exceptions thrown inside it arrive wrapped in TargetInvocationException.
                return Delegate.DynamicInvoke();
            }
        }
        finally
        {
            if (SuspendProgressManager)
            {
                ProgressHelper.Resume();
                VerweisManager.Instanz.ResumeProgressbar_OBSOLETE(progressbar);
            }
        }
    }

    public static void InvokeIfRequired(Action Action, bool VersteckeProgressManager = false) =>
        InvokeIfRequired((Delegate)Action, VersteckeProgressManager);

    /// <summary>
    /// The boxed object from DynamicInvoke is cast back to T; for the Action overload above, the
    /// null result is discarded.
    /// </summary>
    public static T InvokeIfRequired<T>(Func<T> Func, bool SuspendProgressManager = false) =>
        (T)InvokeIfRequired((Delegate)Func, SuspendProgressManager);
}
