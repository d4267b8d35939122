/*
 * Limits how many popups are on screen and stacks them in the chosen corner. Added popups wait in
 * a concurrent queue. While the queue is active, a timer polls every 100 ms and moves one waiting
 * popup to the shown list whenever fewer than three are visible. Each shown popup removes itself
 * through its Disposed event, and BewegePopups then restacks the rest. StarteSchlange must run
 * before popups are accepted; StoppeSchlange disposes all of them and resets both collections.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using WindowsControlLibrary.Base;
using Daten;

namespace WindowsControlLibrary.Notifications {
    public class MeldungPopupSchlange : IDisposable {
        private const int MAX_MELDUNGEN = 3;
        public const int MELDUNG_MARGIN = 3;
        private const int SCHLANGE_CHECK_INTERVAL_MILLISEKUNDEN = 100;
        /// <summary>
        /// Corner used for new popups and for restacking; StarteSchlange overwrites it.
        /// </summary>
        public MeldungsPosition MeldungsPosition { get; set; } = MeldungsPosition.BottomLeft;

        public MeldungPopupSchlange() {
            wartendeCheckTimer = new Timer(delegate {
                SchlangeCheck();
            }, null, Timeout.Infinite, Timeout.Infinite);
        }

        public bool IstAktiv { get; set; }

        /// <summary>
        /// Exposes the live queue. StoppeSchlange replaces the queue, so a reference taken earlier
        /// no longer feeds the display.
        /// </summary>
        public ConcurrentQueue<MeldungPopup> WartendeMeldungen => wartendeMeldungen;

        /// <summary>
        /// Iterates newest first. The newest popup goes to the corner, and each older one is placed
        /// 3 px beyond its newer neighbour: below it for top corners, above it for bottom corners.
        /// Example, bottom left: the newest sits at y 839, so an older 198 px popup moves to 839 -
        /// 198 - 3 = 638. Popups already in place are not moved.
        /// </summary>
        public void BewegePopups() {
            MeldungPopup meldungPopup = null;
            foreach (MeldungPopup meldungPopup2 in zeigeMeldungen.Reverse().ToList()) {
                if (meldungPopup != null) {
                    if (MeldungsPosition == MeldungsPosition.TopRight || MeldungsPosition == MeldungsPosition.TopLeft) {
                        Point point = new Point(meldungPopup2.Position.X, meldungPopup.Position.Y + meldungPopup.Größe.Height + 3);
                        if (meldungPopup2.Position != point) {
                            meldungPopup2.BewegeZu(point);
                        }
                    } else {
                        Point point2 = new Point(meldungPopup2.Position.X, meldungPopup.Position.Y - meldungPopup2.Größe.Height - 3);
                        if (meldungPopup2.Position != point2) {
                            meldungPopup2.BewegeZu(point2);
                        }
                    }
                } else {
                    Point point3 = meldungPopup2.KoordinatenBerechnen(MeldungsPosition);
                    if (meldungPopup2.Position != point3) {
                        meldungPopup2.BewegeZu(point3);
                    }
                }
                meldungPopup = meldungPopup2;
            }
        }

        public void Dispose() {
            StoppeSchlange();
            foreach (MeldungPopup meldungPopup in zeigeMeldungen) {
                meldungPopup.Dispose();
            }
        }

        /// <summary>
        /// While inactive, the popup is neither queued nor disposed.
        /// </summary>
        public void FügeHinuzMeldung(MeldungPopup Popup) {
            if (IstAktiv) {
                wartendeMeldungen.Enqueue(Popup);
            }
        }

        private void SchlangeCheck() {
            if (Thread.CurrentThread.Name == null) {
                Thread.CurrentThread.Name = "NotificationPopupQueue.QueueCheckTimer";
            }
            try {
                // At most one popup is shown per 100 ms tick. A waiting popup stays queued while
                // three are visible.
                if (wartendeMeldungen.Count > 0 && zeigeMeldungen.Count < 3 && wartendeMeldungen.TryDequeue(out MeldungPopup Popup)) {
                    ZeigeMeldung(Popup);
                }
            } catch (Exception ex) {
                VerweisManager.SendeAusnahme(ex, null, null, null, null, "NotificationPopupQueue.QueueCheck", false, MessageOutput.Log);
            }
        }

        /// <summary>
        /// A due time of 0 makes the first check run immediately.
        /// </summary>
        public void StarteSchlange(MeldungsPosition MeldungsPosition) {
            Trace.WriteLine("NotificationPopupQueue: StartQueue");
            this.MeldungsPosition = MeldungsPosition;
            IstAktiv = true;
            wartendeCheckTimer.Change(0, SCHLANGE_CHECK_INTERVAL_MILLISEKUNDEN);
        }

        public void StoppeSchlange() {
            Trace.WriteLine("NotificationPopupQueue: StopQueue");
            wartendeCheckTimer.Change(-1, -1);
            while (wartendeMeldungen.TryDequeue(out MeldungPopup meldungPopup)) {
                meldungPopup.Dispose();
            }
            // Disposing a shown popup fires its Disposed handler, which removes it from
            // zeigeMeldungen; the ToList copy keeps the loop from iterating a changing collection.
            foreach (MeldungPopup meldungPopup2 in zeigeMeldungen.ToList()) {
                meldungPopup2.Dispose();
            }
            wartendeMeldungen = new ConcurrentQueue<MeldungPopup>();
            zeigeMeldungen = new SynchronizedCollection<MeldungPopup>();
            IstAktiv = false;
        }

        private void ZeigeMeldung(MeldungPopup Popup) {
            Trace.WriteLine("NotificationPopupQueue: ShowNotification " + Popup.GetType().Name);
            // Subscribed before Show, so the removal runs however the popup is later disposed: by
            // its timer, by the close button or by StoppeSchlange.
            Popup.Disposed += delegate {
                zeigeMeldungen.Remove(Popup);
            };
            zeigeMeldungen.Add(Popup);
            Popup.Show(MeldungsPosition);
            BewegePopups();
        }

        /// <summary>
        /// Polling timer, stopped until StarteSchlange starts it. It runs SchlangeCheck on
        /// thread-pool threads, which is why both collections are thread-safe types.
        /// </summary>
        private readonly Timer wartendeCheckTimer;
        private SynchronizedCollection<MeldungPopup> zeigeMeldungen = new SynchronizedCollection<MeldungPopup>();
        private ConcurrentQueue<MeldungPopup> wartendeMeldungen = new ConcurrentQueue<MeldungPopup>();
    }
}
