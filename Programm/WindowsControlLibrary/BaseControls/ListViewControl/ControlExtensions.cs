using System.Windows.Forms;
using System;

namespace WindowsControlLibrary.BaseControls.ListViewControl
{
public static class ControlExtensions
{
    /// <summary>
    ///     Safely invoke an action without checking InvokeRequired. Will silently return if the control is disposed.
    /// </summary>
    public static void SafeInvoke(this Control Control, Action Action)
    {
        // Returns early without a handle, because BeginInvoke needs one to post to the UI thread.
        if (Control == null || Action == null || Control.IsDisposed || !Control.IsHandleCreated) return;
        try
        {
            if (Control.InvokeRequired)
                Control.BeginInvoke(new MethodInvoker(() => { Action(); }));
            else
                Action();
        }
        catch (ObjectDisposedException)
        {
            // ok
        }
        catch (InvalidOperationException)
        {
            // ok
        }
    }
}
}
