/*
 * Shows a delayed tooltip for one control. Each mouse move beyond a small tolerance, or any move
 * while the delay is running, restarts a 500 ms thread-pool timer and stores the pointer position.
 * When the timer fires, the work moves to the UI thread, fetches the text for that stored position
 * through the supplied callback and shows it just below the pointer. Wheel, clicks, focus loss,
 * leaving the control, scrolling any passed scrollbar and deactivation of the parent form all hide
 * it again. Init must run first, because it creates the timer and wires every event.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Daten;
using WindowsControlLibrary.Base.Helper;

namespace Forms.Notifications;

public class ToolTipHelper
{
    #region Felder

    /// <summary>
    /// Tolerance per axis in pixels. Moves of up to 3 px from the stored position do not restart
    /// the delay once it has expired.
    /// </summary>
    public const int BEWEGEPIXEL = 3;

    private ToolTip toolTip = new();

    private Control control;

    private Func<Point, string> ladeTooltipText;

    private Point tooltipPosition;

    private Form elter;

    private System.Threading.Timer timerToolTip;

    private bool timerEnabled;

    #endregion

    #region Methoden

    /// <summary>
    /// Initialisiert den Tooltip für ein Control und die Scrollbars
    /// </summary>
    /// <param name="Control"></param>
    /// <param name="LadeTooltipText"></param>
    /// <param name="ScrollBars"></param>
    public void Init(Control Control, Func<Point, string> LadeTooltipText, params ScrollBar[] ScrollBars)
    {
        // The timer is created stopped, with infinite due time and period. Only Control_MouseMove
        // starts it.
        timerToolTip = new System.Threading.Timer(timerToolTip_Tick, null, Timeout.Infinite, Timeout.Infinite);

        control = Control;

        ladeTooltipText = LadeTooltipText;

        control.MouseMove += Control_MouseMove;
        control.MouseWheel += (sender, e) => VersteckeToolTip();
        control.MouseDown += (sender, e) => VersteckeToolTip();
        control.MouseUp += (sender, e) => VersteckeToolTip();
        control.LostFocus += (sender, e) => VersteckeToolTip();

        control.MouseLeave += (sender, e) =>
        {
            // The tooltip is kept only if the pointer leaves at exactly the stored point.
            if (control.PointToClient(Control.MousePosition) != tooltipPosition)
            {
                VersteckeToolTip();
            }
        };

        toolTip.Popup += (sender, e) =>
        {
            // Arbeitsbereich des Bildschirms bestimmen
            var workingArea = Screen.GetWorkingArea(control.PointToScreen(tooltipPosition));
            if (e.ToolTipSize.Width > workingArea.Width)
            {
                // An over-wide tooltip is clamped to the screen width, and its height grows to
                // keep roughly the same area plus 30 %, between 50 and the screen height. For
                // example, 3000x20 on a 1920-wide screen gives 60000/1920*1.3 = 40.6, so the size
                // is 1920x50.
                e.ToolTipSize = new(workingArea.Size.Width, Math.Min(workingArea.Size.Height, Math.Max(50, (int)((double)e.ToolTipSize.Width * e.ToolTipSize.Height / workingArea.Size.Width * 1.3))));
            }
        };

        foreach (var scroll in ScrollBars)
        {
            scroll.Scroll += (sender, e) => VersteckeToolTip();
        }
    }

    public void VersteckeToolTip()
    {
        // Exceptions here are swallowed, so hiding never throws out of an event handler.
        try
        {
            timerEnabled = false;
            timerToolTip.Change(Timeout.Infinite, Timeout.Infinite);
            toolTip.Hide(control);
        }
        catch
        {
            // absichtlich
        }
    }

    /// <summary>
    /// Maus bewegt
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Control_MouseMove(object sender, EventArgs e)
    {
        var position = control.PointToClient(Control.MousePosition);
        // For example, with a stored point of (100,100) and the timer idle, a move to (102,103)
        // changes nothing and the tooltip stays. A move to (104,100) hides the tooltip and
        // restarts the delay.
        if (timerEnabled || Math.Abs(position.X - tooltipPosition.X) > BEWEGEPIXEL ||
            Math.Abs(position.Y - tooltipPosition.Y) > BEWEGEPIXEL)
        {
            VersteckeToolTip();
            // The period is also 500 ms, but the tick calls VersteckeToolTip first, which stops
            // the timer again.
            timerToolTip.Change(500, 500);
            timerEnabled = true;
            // The stored position is the anchor for the movement check and for the later text
            // lookup.
            tooltipPosition = position;
        }
    }

    private void timerToolTip_Tick(object Status)
    {
        // Zugriff auf den Designerthread
        InvokeHelper.InvokeIfRequired(() =>
        {
            // Hiding clears timerEnabled, so small moves after the tooltip appears no longer
            // restart the delay.
            VersteckeToolTip();

            try
            {
                if (control.IsDisposed || control.Disposing)
                {
                    return;
                }

                // Auf deaktivierung des Elternformulares reagieren
                if (elter == null)
                {
                    // The form is looked up on each tick until one is found. After that it is
                    // cached, so Deactivate is subscribed only once.
                    var found = control.FindForm();
                    if (found != null)
                    {
                        elter = found;
                        elter.Deactivate += (sender, e) => VersteckeToolTip();
                    }
                }

                if (control.ClientRectangle.Contains(tooltipPosition))
                {
                    try
                    {
                        // A null result shows nothing. Exceptions from the callback are reported
                        // together with the control name, and any other exception is ignored.
                        var text = ladeTooltipText(tooltipPosition);
                        if (text != null)
                        {
                            // The tooltip is placed 20 px below the stored pointer position.
                            toolTip.Show(text, control, tooltipPosition.X, tooltipPosition.Y + 20);
                        }
                    }
                    catch (Exception ex)
                    {
                        VerweisManager.SendeAusnahme(ex, Zusatzinfo: "ToolTipHelper Control " + control.Name);
                    }
                }
            }
            catch
            {
                // absichtlich
            }
        });
    }

    #endregion
}
