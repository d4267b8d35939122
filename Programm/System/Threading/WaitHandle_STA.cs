/*
 * Waits for all given handles by calling WaitHandle.WaitAny repeatedly and dropping each handle as
 * it fires, since WaitAll on several handles is not supported on STA threads. Every overload ends
 * in WaitAll_Ex, which can also watch an urgent event that ends the wait early.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace System.Threading {
	public static class WaitHandle_STA {
		public static bool WaitAll(WaitHandle[] WaitHandlesExtern) {
			return WaitAll(new List<WaitHandle>(WaitHandlesExtern), -1);
		}

		public static bool WaitAll(WaitHandle[] WaitHandlesExtern, TimeSpan Timeout) {
			// Ticks / 10000 gives milliseconds (2.5 s becomes 2500); negative spans are clamped to
			// 0, so they poll instead of waiting forever.
			int t = Convert.ToInt32(Timeout.Ticks / 10000);
			return WaitAll(new List<WaitHandle>(WaitHandlesExtern), t < 0 ? 0 : t);
		}

		public static bool WaitAll(WaitHandle[] WaitHandlesExtern, int MillisecondsTimeout) {
			return WaitAll(new List<WaitHandle>(WaitHandlesExtern), MillisecondsTimeout);
		}

		public static bool WaitAll(List<WaitHandle> WaitHandlesExtern, int MillisecondsTimeout) {
			bool dummy;
			return WaitAll_Ex(WaitHandlesExtern, MillisecondsTimeout, null, out dummy);
		}

		public static bool WaitAll_Ex(List<WaitHandle> WaitHandlesExtern, int MillisecondsTimeout, EventWaitHandle Urgent, out bool UrgentFlag) {
			UrgentFlag = false;
			try {
				var WaitHandles = new List<WaitHandle>();
				WaitHandles.AddRange(WaitHandlesExtern);
				if (Urgent != null)
					WaitHandles.Add(Urgent);
				var cnt = WaitHandlesExtern.Count;
				int toShare, t, deadline = 0;
				if (MillisecondsTimeout == -1) {
					toShare = Int32.MaxValue;
					t = Int32.MaxValue;
				} else {
					// The total timeout is a deadline; each wait gets the time still left, so time
					// not used by early signals carries over to later waits.
					toShare = Math.DivRem(MillisecondsTimeout, cnt, out t);
					if (toShare == 0)
						toShare = 1;
					// unchecked lets the deadline wrap like TickCount does; the later subtraction
					// still yields the time left.
					deadline = unchecked(Environment.TickCount + MillisecondsTimeout);
				}
				for (int i = 0; i < cnt; i++) {
					if (Urgent != null)
						if (Urgent != null && Urgent.WaitOne(0)) {
							UrgentFlag = true;
							return false;
						}
					// Rebuilt each pass from the handles still pending, plus Urgent, so WaitAny
					// also wakes on the urgent event.
					var wait = WaitHandles.ToArray();
					if (MillisecondsTimeout > -1)
						toShare = Math.Max(0, unchecked(deadline - Environment.TickCount));
					var ret = WaitHandle.WaitAny(wait, toShare);
					// On timeout WaitAny returns WaitTimeout, outside this range, so nothing is
					// removed and later passes wait only the time left.
					if (ret >= 0 && ret < WaitHandles.Count) {
						if (Urgent != null && wait[ret] == Urgent) {
							UrgentFlag = true;
							return false;
						}
						// Dropping the fired handle stops it being counted again; once only Urgent
						// remains, every external handle has fired.
						WaitHandles.Remove(wait[ret]);
						if (WaitHandles.Count == 0 || (WaitHandles.Count == 1 && WaitHandles[0] == Urgent))
							return true;
					}
					if (MillisecondsTimeout > -1 && i == cnt - 2) {
						toShare += t;
						if (toShare <= 0)
							toShare = 1;
					}
				}
			}
			catch (ThreadAbortException) {
			}
			catch (Exception e) {
				Trace.WriteLine(e.Message);
			}
			// Reached after cnt passes without all handles firing, or after a caught exception.
			return false;
		}
	}
}
