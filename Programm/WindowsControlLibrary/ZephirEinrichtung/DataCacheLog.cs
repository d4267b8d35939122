/*
 * Writes data cache access statistics to the database log whenever the cache reports it is idle,
 * as long as logging is enabled here. The static constructor subscribes the handler once, when the
 * class is first used. LogIsEnabled and DialogIsEnabled both feed DataCache.LogIsEnabled through
 * ConfigDataCache, so the cache records while either flag is on.
 */
using System;
using System.Linq;
using DatabaseLibrary;
using DatabaseLibrary.Misc;
using static DatabaseLibrary.DataCache;

namespace WindowsControlLibrary.ZephirEinrichtung
{
    public static class DataCacheLog
    {

        static DataCacheLog()
        {
            // Each tuple pairs caller data in Item1 (Metadata, StackPlace, StackTrace) with that
            // caller's individual log entries in Item2.
            CacheIdle += (logTable) =>
            {


                // This is the class's own flag, not DataCache.LogIsEnabled, so with only
                // DialogIsEnabled set the cache records entries but no rows are written here.
                if (LogIsEnabled)
                {
                    #region Check-Leerzugriffe

                    var cntZ = logTable.SelectMany(s => s.Item2).Where(w => w.LogKey == LogKey.MemoryBlockDeleted).Count();
                    // Skips trivial batches: one caller with at most five entries and no deleted
                    // memory block, for example a single tuple holding 3 reads, writes nothing.
                    if (logTable.Count == 1 && logTable[0].Item2.Count <= 5 && cntZ == 0)
                    {
                        return;
                    }
                    #endregion

                    // Each summary row is stamped 1 ms later than the previous one, so a batch's
                    // rows keep their order; detail rows share their summary's time.
                    var tim = DateTime.Now;
                    var step = 3;


                    foreach (var logEntry in logTable)
                    {
                        tim = tim.AddMilliseconds(1);
                        // The message is a letter plus a four-digit count per entry kind, e.g. 12
                        // memory reads and 3 disk reads give M0012H0003D0000O0000F0000; counts
                        // over 9999 simply use more digits.
                        LogHelper.FügeHinzuDatenbankLog(GlobalGroup.DataCache, step + ".1", tim, logEntry.Item1.Metadata,
                        "M" + logEntry.Item2.Where(w => w.LogKey == LogKey.Read_OnlyMemory).Count().ToString("0000") +
                          "H" + logEntry.Item2.Where(w => w.LogKey == LogKey.Read_HD).Count().ToString("0000") +
                          "D" + logEntry.Item2.Where(w => w.LogKey == LogKey.MemoryBlockDeleted).Count().ToString("0000") +
                          "O" + logEntry.Item2.Where(w => w.LogKey == LogKey.ZeroExistsAccess).Count().ToString("0000") +
                          "F" + logEntry.Item2.Where(w => w.LogKey == LogKey.MemoryClearedByTimer).Count().ToString("0000"),
                          logEntry.Item1.StackPlace + "\n\n" + logEntry.Item1.StackTrace);
                        // Detail rows ("3.2") are written only for cache keys whose group has at
                        // least one MemoryBlockDeleted entry, listing every entry of that key with
                        // its stack trace.
                        foreach (var cgroup in logEntry.Item2.GroupBy((g) => g.CacheKey))
                        {
                            int cnt = cgroup.Where(w => w.LogKey == LogKey.MemoryBlockDeleted).Count();
                            if (cnt > 0)
                            {
                                LogHelper.FügeHinzuDatenbankLog(GlobalGroup.DataCache, step + ".2", tim, cgroup.First().StackPlace,
                                    "M" + cgroup.Where(w => w.LogKey == LogKey.Read_OnlyMemory).Count().ToString("0000") +
                                      "H" + cgroup.Where(w => w.LogKey == LogKey.Read_HD).Count().ToString("0000") +
                                      "D" + cnt.ToString("0000") +
                                      "O" + cgroup.Where(w => w.LogKey == LogKey.ZeroExistsAccess).Count().ToString("0000") +
                                      "F" + cgroup.Where(w => w.LogKey == LogKey.MemoryClearedByTimer).Count().ToString("0000"),
                                      cgroup.Key.Select + "\n\n" + string.Join("\n", cgroup.Select(s => "^" + s.LogKey.ToString() + "^" + s.StackPlace + "\n " + s.StackTrace + "\n " + s.Metadata)));
                            }
                        }
                    }
                }
            };
        }


        internal static void ConfigDataCache()
        {
            DataCache.LogIsEnabled = LogIsEnabled || DialogIsEnabled;
        }

        private static bool _logIsEnabled;
        public static bool LogIsEnabled
        {
            get { return _logIsEnabled; }
            set
            {
                // Only a real change reconfigures the cache.
                if (_logIsEnabled != value)
                {
                    _logIsEnabled = value;
                    ConfigDataCache();
                }
            }
        }
        private static bool _dialogIsEnabled;
        public static bool DialogIsEnabled
        {
            get { return _dialogIsEnabled; }
            set
            {
                if (_dialogIsEnabled != value)
                {
                    _dialogIsEnabled = value;
                    ConfigDataCache();
                }
            }
        }



    }
}
