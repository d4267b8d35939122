/*
 * Wraps one popup form with a display lifetime. Show places the form in a screen corner and starts
 * a one-shot timer. When the timer fires, or the close button is clicked, Dispose raises Disposed,
 * closes the form on the UI thread and asks the main window's queue to restack the remaining
 * popups.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Daten;
using WindowsControlLibrary.Base;
using Timer = System.Threading.Timer;

namespace WindowsControlLibrary.Notifications {
    public class MeldungPopup : IDisposable {

        public readonly BasisPopupForm popupForm;

        public event EventHandler Disposed;

        public MeldungPopup(BasisPopupForm PopupForm, int AnzeigeZeit) {
            popupForm = PopupForm;
            popupForm.MeldungPopUp = this;
            this.AnzeigeZeit = AnzeigeZeit;

            // Created stopped. The callback runs on a thread-pool thread and only calls Dispose,
            // which marshals all form work itself.
            aliveTimer = new Timer(delegate {
                if (Thread.CurrentThread.Name == null) {
                    Thread.CurrentThread.Name = "NotificationPopup.AliveTimer";
                }
                Dispose();
            }, null, Timeout.Infinite, Timeout.Infinite);
        }

        public Size Größe => popupForm.Size;

        public Point Position => popupForm.Location;

        public int AnzeigeZeit { get; }

        public void BewegeZu(Point Position) {
            popupForm.TryInvokeIfNotDisposed(delegate {
                popupForm.Location = Position;
            });
        }

        /// <summary>
        /// Disposed is raised before BewegePopups, so the queue has already dropped this popup from
        /// its shown list when it restacks.
        /// </summary>
        public void Dispose() {
            aliveTimer.Dispose();
            Disposed?.Invoke(this, null);
            popupForm.TryInvokeIfNotDisposed(delegate {
                popupForm?.Close();
                popupForm?.Dispose();
            });
            Forms.MainWindowHelper.NotificationPopupQueue.BewegePopups();
        }

        public void Show(MeldungsPosition Ecke) {
            popupForm.TryInvokeIfNotDisposed(delegate {
                popupForm.Location = KoordinatenBerechnen(Ecke);
                popupForm.Show();
                // A due time of AnzeigeZeit ms with period -1 fires once. A value of -1 or less
                // keeps the popup open until it is closed.
                if (AnzeigeZeit > -1) {
                    aliveTimer.Change(AnzeigeZeit, -1);
                }
            });
        }

        /// <summary>
        /// Insets 3 px from a corner of the primary screen's working area; any value other than the
        /// three named corners means bottom right. Example: a working area with right 1920 and
        /// bottom 1040 and a 448x198 form give (1920-448-3, 1040-198-3) = (1469, 839).
        /// </summary>
        public Point KoordinatenBerechnen(MeldungsPosition Ecke) {
            int x;
            int y;

            if (Ecke == MeldungsPosition.BottomLeft) {
                x = Screen.PrimaryScreen.WorkingArea.Left + 3;
                y = Screen.PrimaryScreen.WorkingArea.Bottom - popupForm.Height - 3;
            } else if (Ecke == MeldungsPosition.TopRight) {
                x = Screen.PrimaryScreen.WorkingArea.Right - popupForm.Width - 3;
                y = Screen.PrimaryScreen.WorkingArea.Top + 3;
            } else if (Ecke == MeldungsPosition.TopLeft) {
                x = Screen.PrimaryScreen.WorkingArea.Left + 3;
                y = Screen.PrimaryScreen.WorkingArea.Top + 3;
            } else {
                x = Screen.PrimaryScreen.WorkingArea.Right - popupForm.Width - 3;
                y = Screen.PrimaryScreen.WorkingArea.Bottom - popupForm.Height - 3;
            }

            return new Point(x, y);
        }

        private readonly Timer aliveTimer;

    }
}
