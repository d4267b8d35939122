/*
 * General helpers for the Windows Forms layer: a two-way key/value map, a property-change base
 * class, hashing, a garbage-collection trigger, handle-usage monitoring and a sorted key set.
 * HC_Support.CheckLimit measures handle usage through GetHandleAuslastung and stores the result in
 * static state that throttles later checks. When usage crosses ForceGCProzent it calls
 * GC_Support.ForceGC, which then runs the ResetFormCache and DisposeUnusedForms callbacks if other
 * code has assigned them. GetAllCounters gathers process, Windows Forms collector and GC counters,
 * which Format, FormatSingleLine and FormatDiff turn into text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using DatabaseLibrary.Misc;
using Microsoft.Win32;

namespace WindowsControlLibrary.Misc
{
    /// <summary>
    /// Keeps two dictionaries in step so a pair can be looked up by key or by value. _main maps key
    /// to value and _opposite maps value to key, and every change must update both.
    /// </summary>
    public class MirroredDictionary<TKey,TValue> : IEnumerable
    {
        Dictionary<TKey,TValue> _main;
        Dictionary<TValue, TKey> _opposite;

        public MirroredDictionary()
        {
            _main = new Dictionary<TKey, TValue>();
            _opposite = new Dictionary<TValue, TKey>();
        }
        /// <summary>
        /// Pairs go through Add, so a pair whose key is null or already present is skipped silently
        /// instead of throwing.
        /// </summary>
        public MirroredDictionary(params KeyValuePair<TKey,TValue>[] pairs) : this()
        {
            foreach (var pair in pairs) Add(pair.Key, pair.Value, MirroredDictionaryAddOrder.KeyValue);
        }

        public int Count { get { return _main.Count; } }

        /// <summary>
        /// addOrder decides which side is checked for null and duplicates, and which dictionary is
        /// written first. A rejected check returns without changing anything. On the KeyValue path
        /// the value itself is not checked. _opposite.Add runs first, so a null or duplicate value
        /// throws there before _main is touched.
        /// </summary>
        public void Add(TKey key, TValue value, MirroredDictionaryAddOrder addOrder)
        {
            switch (addOrder)
            {
                case MirroredDictionaryAddOrder.KeyValue:
                    if (key == null) return;
                    else if (_main.ContainsKey(key)) return;
                    else if (_opposite.ContainsValue(key)) return;
                    else
                    {
                        _opposite.Add(value, key);
                        _main.Add(key, value);
                    }
                    break;
                case MirroredDictionaryAddOrder.ValueKey:
                    if (value == null) return;
                    else if (_opposite.ContainsKey(value)) return;
                    else if (_main.ContainsValue(value)) return;
                    else
                    {
                        _main.Add(key, value);
                        _opposite.Add(value, key);
                    }
                    break;
            }
        }
        /// <summary>
        /// Looks up the value by scanning _opposite for the entry whose stored key equals key, so
        /// removal takes linear time. If key is not in _main, the ContainsKey check makes the whole
        /// call a no-op.
        /// </summary>
        public void Remove(TKey key)
        {
            TValue value = _opposite.FirstOrDefault(pair => pair.Value.Equals(key)).Key;
            if (_main.ContainsKey(key) && value != null && _opposite.ContainsKey(value))
            {
                _main.Remove(key);
                _opposite.Remove(value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        /// <summary>
        /// Enumerates over an array copied from _main, so changing the dictionary during a foreach
        /// does not affect the running enumeration.
        /// </summary>
        public MirroredDictionaryEnum<TKey, TValue> GetEnumerator()
        {
            return new MirroredDictionaryEnum<TKey,TValue>(_main.ToArray());
        }

        /// <summary>
        /// Looks up by key. A missing key throws KeyNotFoundException with a translated message
        /// instead of returning a default.
        /// </summary>
        public TValue this[TKey index]
        {
            get
            {
                TValue value = default(TValue);
                if (!_main.TryGetValue(index, out value)) throw new KeyNotFoundException(Sprachtools2.Translate("Schlüssel {0} konnte nicht in _main gefunden werden", index));
                return value;
            }
            // The reverse entry for the old value is removed before the new pair is written.
            // Otherwise _opposite would keep mapping the old value to this key.
            set
            {
                if (!_main.ContainsKey(index)) throw new KeyNotFoundException(Sprachtools2.Translate("Schlüssel {0} konnte nicht in _main gefunden werden", index));
                else
                {
                    _opposite.Remove(_main[index]);
                    _main[index] = value;
                    _opposite[value] = index;
                }
            }
        }
        /// <summary>
        /// Looks up by value using _opposite. The setter mirrors the key indexer: it drops the old
        /// key from _main, then writes both directions.
        /// </summary>
        public TKey this[TValue index]
        {
            get
            {
                TKey key = default(TKey);
                if (!_opposite.TryGetValue(index, out key)) throw new KeyNotFoundException(Sprachtools2.Translate("Schlüssel {0} konnte nicht in _side gefunden werden", index));
                return key;
            }
            set
            {
                if (!_opposite.ContainsKey(index)) throw new KeyNotFoundException(Sprachtools2.Translate("Schlüssel {0} konnte nicht in _side gefunden werden", index));
                else
                {
                    _main.Remove(_opposite[index]);
                    _opposite[index] = value;
                    _main[value] = index;
                }
            }
        }
    }
    /// <summary>
    /// Walks a fixed array of pairs. _position starts at -1, so MoveNext must be called once before
    /// Current is valid.
    /// </summary>
    public class MirroredDictionaryEnum<TKey, TValue> : IEnumerator
    {
        public KeyValuePair<TKey, TValue>[] _pairs;
        int _position = -1;

        public MirroredDictionaryEnum(KeyValuePair<TKey,TValue>[] pairs)
        {
            _pairs = pairs;
        }

        object IEnumerator.Current { get { return Current; } }
        /// <summary>
        /// Example: with 2 pairs, MoveNext gives true for positions 0 and 1, then false at 2.
        /// </summary>
        public bool MoveNext()
        {
            _position++;
            return (_position < _pairs.Length);
        }
        public void Reset()
        {
            _position = -1;
        }
        public KeyValuePair<TKey, TValue> Current
        {
            get
            {
                // Reading before the first MoveNext (-1) or after the end raises
                // IndexOutOfRangeException. That is turned into InvalidOperationException, the
                // exception IEnumerator callers expect.
                try
                {
                    return _pairs[_position];
                }
                catch (IndexOutOfRangeException) { throw new InvalidOperationException(); }
            }
        }
    }

    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling member's name. A bare OnPropertyChanged() inside
        /// the setter of a property called Title raises the event with "Title". The
        /// null-conditional Invoke skips raising when nobody has subscribed.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string PropertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
    public class Hasher
    {
        /// <summary>
        /// Hashes the UTF-8 bytes of the string with SHA-512 and returns the 64 raw bytes.
        /// </summary>
        public byte[] GetHash(string inputString)
        {
            var algorithm = SHA512.Create();
            return algorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString));
        }
        /// <summary>
        /// Each byte becomes two upper-case hex digits, so the result is always 128 characters.
        /// </summary>
        public string GetHashString(string inputString)
        {
            var sb = new StringBuilder();
            foreach (byte b in GetHash(inputString)) sb.Append(b.ToString("X2"));
            return sb.ToString();
        }
        public static string GetHashCode256(string filePath)
        {
            return GetHashCode(filePath, SHA256.Create());
        }
        /// <summary>
        /// Streams the file through the given algorithm instead of loading it whole. BitConverter
        /// gives "AB-CD-..." and removing the dashes leaves plain upper-case hex, 64 characters for
        /// SHA-256. A missing file throws from File.OpenRead.
        /// </summary>
        public static string GetHashCode(string filePath, HashAlgorithm cryptoService)
        {
            using (FileStream stream = File.OpenRead(filePath))
            {
                return BitConverter.ToString(cryptoService.ComputeHash(stream)).Replace("-", "");
            }
        }
    }
    public static class GC_Support
    {
        #region Speicherbereinigung

        /// <summary>
        /// Hooks that other code assigns. ForceGC invokes them after collecting, and each is
        /// skipped while it is null.
        /// </summary>
        public static Action ResetFormCache;
        public static Action DisposeUnusedForms;

        /// <summary>
        /// The parameters share their names with the static Action fields. That is why the fields
        /// are reached through the class name below.
        /// </summary>
        public static void ForceGC(bool ResetFormCache = true, bool DisposeUnusedForms = true)
        {
            #region Speicherbereinigung

            // Exceptions from collecting or from pumping the message queue are swallowed, so the
            // callbacks still run.
            try
            {
                Trace.WriteLine("GC.Collect()", "WindowsControlLibrary.GC_Support");
                GC.Collect();

                Trace.WriteLine("DoEvents() -> Start", "WindowsControlLibrary.GC_Support");
                Application.DoEvents();

                Trace.WriteLine("DoEvents() -> Ende", "WindowsControlLibrary.GC_Support");
            }
            catch
            {
            }

            #endregion Speicherbereinigung

            #region ggf. Formular-Cache leeren

            if (ResetFormCache)
            {
                GC_Support.ResetFormCache?.Invoke();
            }

            #endregion ggf. Formular-Cache leeren

            #region ggf. nicht benötigte Formulare entsorgen

            if (DisposeUnusedForms)
            {
                GC_Support.DisposeUnusedForms?.Invoke();
            }

            #endregion ggf. nicht benötigte Formulare entsorgen
        }

        #endregion Speicherbereinigung
    }
    /// <summary>
    /// Measures how close the process is to its Windows handle quotas, and reads counters from the
    /// internal HandleCollector of Windows Forms through reflection.
    /// </summary>
    public static class HC_Support
    {
        /// <summary>
        /// In GetGuiResources, flag 0 counts GDI objects and flag 1 counts USER objects of the
        /// given process.
        /// </summary>
        [DllImport("User32", EntryPoint = "GetGuiResources")]
        private static extern int GetGuiResources(IntPtr hProcess, int uiFlags);

        private static FieldInfo handleCollector_handleTypes;
        private static FieldInfo handleType_name;
        private static FieldInfo handleType_threshHold;
        private static MethodInfo handleType_getHandleCount;

        private static DateTime dtLastCheck = DateTime.MinValue;
        private static DateTime dtLastWarning = DateTime.MinValue;
        /// <summary>
        /// Last computed utilisation in percent. CheckLimit reads it to choose its check interval.
        /// </summary>
        public static double LastHandleAuslastungProzent { get; set; } = 0;

        public static readonly int UserProcessHandleLimit;

        public static readonly int GdiProcessHandleLimit;

        public static readonly int KernelProcessHandleLimit;

        /// <summary>
        /// GetType is called with throwOnError true, so if the internal HandleCollector types are
        /// absent the static constructor fails. Every later use of HC_Support then throws
        /// TypeInitializationException.
        /// </summary>
        static HC_Support()
        {
            Assembly windowsFormsAssembly = typeof(Form).Assembly;
            Type hcType = windowsFormsAssembly.GetType("System.Internal.HandleCollector", true);

            Type hcTypeType = windowsFormsAssembly.GetType("System.Internal.HandleCollector+HandleType", true);

            handleCollector_handleTypes = hcType.GetField("handleTypes", BindingFlags.Static | BindingFlags.NonPublic);
            handleType_getHandleCount = hcTypeType.GetMethod("GetHandleCount", BindingFlags.NonPublic | BindingFlags.Instance);
            handleType_threshHold = hcTypeType.GetField("threshHold", BindingFlags.NonPublic | BindingFlags.Instance);
            handleType_name = hcTypeType.GetField("name", BindingFlags.NonPublic | BindingFlags.Instance);

            // Fixed kernel limit of 2^24 = 16,777,216 handles.
            KernelProcessHandleLimit = (int)Math.Pow(2, 24);

            // If the registry key cannot be opened, OpenSubKey returns null and GetValue throws.
            // The catch then applies the same 10,000 defaults used for missing values.
            try
            {
                using (RegistryKey regWindows = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Windows"))
                {
                    UserProcessHandleLimit = Convert.ToInt32(regWindows.GetValue("USERProcessHandleQuota", 10000));
                    GdiProcessHandleLimit = Convert.ToInt32(regWindows.GetValue("GDIProcessHandleQuota", 10000));
                }
            }
            catch
            {
                UserProcessHandleLimit = 10000;
                GdiProcessHandleLimit = 10000;
            }

        }

        public static int WarningProzent { get; set; }

        public static int ForceGCProzent { get; set; }

        /// <summary>
        /// Utilisation is the largest of the three ratios. Example: 5,000 of 10,000 USER handles is
        /// 50 %, 2,000 of 10,000 GDI is 20 %, and 3,000 kernel handles is about 0.02 %, so the
        /// result is 50. If reading the counts fails they stay 0.
        /// </summary>
        public static double GetHandleAuslastung(out int UserHandles, out int GdiHandles, out int KernelHandles)
        {
            UserHandles = 0;
            GdiHandles = 0;
            KernelHandles = 0;
            try
            {
                using (Process process = Process.GetCurrentProcess())
                {
                    UserHandles = GetGuiResources(process.Handle, 1);
                    GdiHandles = GetGuiResources(process.Handle, 0);
                    KernelHandles = process.HandleCount;
                }
            }
            catch
            {
            }

            try
            {
                LastHandleAuslastungProzent = Math.Max(Math.Max(UserHandles * 100d / UserProcessHandleLimit, GdiHandles * 100d / GdiProcessHandleLimit), KernelHandles * 100d / KernelProcessHandleLimit);
            }
            catch
            {
                // Any failure in the calculation reports full utilisation, so callers treat it as
                // the worst case.
                LastHandleAuslastungProzent = 100;
            }

            return LastHandleAuslastungProzent;
        }

        public class Counter
        {
            public Counter(string Category, string Name, int Count, int? ThreshHold = null)
            {
                this.Category = Category;
                this.Name = Name;
                this.Count = Count;
                this.ThreshHold = ThreshHold;
            }
            public string Category { get; }
            public string Name { get; }
            public int Count { get; set; }
            public int? ThreshHold { get; set; }
        }

        /// <summary>
        /// Both outputs stay null when the check is skipped. Callers can only tell that a check ran
        /// because HandleAuslastungProzent has a value.
        /// </summary>
        public static void CheckLimit(out string Warning, out double? HandleAuslastungProzent)
        {
            Warning = null;
            HandleAuslastungProzent = null;

            // Diese Methode ist sehr aufwändig. Daher nur maximal alle 10 (oder 60) Sekunden aufrufen.
            long lSecondenSeitLetzterPrüfung = (long)(DateTime.Now - dtLastCheck).TotalSeconds;
            // dtLastCheck starts at DateTime.MinValue, so the first call always measures. After
            // that it measures every 10 seconds while the last value is above 80 %, and otherwise
            // every 60 seconds.
            if ((LastHandleAuslastungProzent > 80 && lSecondenSeitLetzterPrüfung > 10) || lSecondenSeitLetzterPrüfung > 60)
            {
                dtLastCheck = DateTime.Now;

                int UserHandles, GdiHandles, KernelHandles;

                HandleAuslastungProzent = GetHandleAuslastung(out UserHandles, out GdiHandles, out KernelHandles);

                // WarningProzent and ForceGCProzent default to 0. Until they are set, every check
                // that runs triggers the forced collection and the warning branch.
                if (HandleAuslastungProzent >= ForceGCProzent)
                {
                    GC_Support.ForceGC();
                }

                if (HandleAuslastungProzent >= WarningProzent)
                {
                    // The warning text is produced at most once every 10 minutes, however often
                    // the threshold is exceeded.
                    if ((DateTime.Now - dtLastWarning).TotalMinutes > 10)
                    {
                        dtLastWarning = DateTime.Now;
                        Warning = "ACHTUNG!" + "\r\n\r\n" + string.Format("Der Prozess hat über {0} % der von Windows zur Verfügung gestellten Objekt-Handles verbraucht. ", WarningProzent) + "Bitte schließen Sie einige Fenster oder starten Sie ZEPHIR neu, um einen Programmabsturz zu vermeiden.\r\n\r\nHandles (Anzahl / Maximum):\r\n   User: \t" + UserHandles.ToString("N0") + " / " + UserProcessHandleLimit.ToString("N0") + "\r\n   GDI: \t" + GdiHandles.ToString("N0") + " / " + GdiProcessHandleLimit.ToString("N0") + "\r\n   Kernel: \t" + KernelHandles.ToString("N0") + " / " + KernelProcessHandleLimit.ToString("N0");
                    }
                }
            }
        }

        /// <summary>
        /// Builds the counters in a fixed order: three process quotas, then Windows Forms collector
        /// types, then GC generation counts. Each section has its own try, so a failing section
        /// only leaves its own entries out.
        /// </summary>
        public static List<Counter> GetAllCounters(Form Form)
        {
            #region Anzahl aktueller Handles im Prozess

            List<Counter> Result = new List<Counter>();

            int UserHandles, GdiHandles, KernelHandles;
            try
            {
                GetHandleAuslastung(out UserHandles, out GdiHandles, out KernelHandles);

                Result.Add(new Counter("Prozess", "User", UserHandles, UserProcessHandleLimit));
                Result.Add(new Counter("Prozess", "GDI", GdiHandles, GdiProcessHandleLimit));
                Result.Add(new Counter("Prozess", "Kernel", KernelHandles, KernelProcessHandleLimit));
            }
            catch
            { }

            #endregion Anzahl aktueller Handles im Prozess

            #region Form-Handle-Aufruf-Zähler

            try
            {
                if (Form != null)
                {
                    // handleTypes is a static field, so GetValue ignores the Form argument. A
                    // non-null Form only decides whether this section runs.
                    foreach (var ht in (handleCollector_handleTypes.GetValue(Form)) as Array)
                    {
                        if (ht != null)
                        {
                            Counter counter = new Counter("Form", (string)handleType_name.GetValue(ht), (int)handleType_getHandleCount.Invoke(ht, null), (int)handleType_threshHold.GetValue(ht));
                            // Only collector types that currently count handles are reported.
                            // Entries with the same name are merged by adding both Count and
                            // ThreshHold.
                            if (counter.Count > 0)
                            {
                                Counter already = Result.Where(w => w.Category == counter.Category && w.Name == counter.Name).FirstOrDefault();
                                if (already != null)
                                {
                                    #region zwei von diesem Typ? Dann zusammenaddieren

                                    already.Count += counter.Count;
                                    already.ThreshHold = already.ThreshHold + counter.ThreshHold;

                                    #endregion zwei von diesem Typ? Dann zusammenaddieren
                                }
                                else
                                {
                                    Result.Add(counter);
                                }
                            }
                        }
                    }
                }
            }
            catch
            { }

            #endregion Form-Handle-Aufruf-Zähler

            #region Garbage Collection-Zähler

            try
            {
                // GC counters carry no threshold, so their ThreshHold stays null.
                Result.Add(new Counter("GC", "CollectionCount.0", GC.CollectionCount(0)));
                Result.Add(new Counter("GC", "CollectionCount.1", GC.CollectionCount(1)));
                Result.Add(new Counter("GC", "CollectionCount.2", GC.CollectionCount(2)));
            }
            catch
            { }

            #endregion Garbage Collection-Zähler

            return Result;
        }

        /// <summary>
        /// Prints one line per counter, grouped by Category in order of first appearance. A null
        /// threshold prints as empty text after the slash.
        /// </summary>
        public static string Format(List<Counter> Counters)
        {
            if (Counters == null)
            {
                return "";
            }

            StringBuilder fh = new StringBuilder("**" + Sprachtools2.Translate("Handles (Anzahl / Schwellenwert)") + "**");
            fh.AppendLine();
            foreach (var group in Counters.GroupBy(g => g.Category))
            {
                foreach (var c in group)
                {
                    fh.AppendFormat("   {0}.{1}: " + "\t" + "{2} / {3}", c.Category, c.Name, c.Count.ToString("N0"), c.ThreshHold?.ToString("N0"));
                    fh.AppendLine();
                }
            }

            return fh.ToString();
        }

        /// <summary>
        /// Produces something like "HC_Support: Prozess.User 500/10000;GC.CollectionCount.0 12/"
        /// with the trailing semicolon trimmed. An empty list yields just "HC_Support: ".
        /// </summary>
        public static string FormatSingleLine(List<Counter> Counters)
        {
            if (Counters == null)
            {
                return "";
            }

            StringBuilder fh = new StringBuilder();
            fh.Append("HC_Support: ");
            foreach (var c in Counters)
            {
                fh.AppendFormat("{0}.{1} {2}/{3};", c.Category, c.Name, c.Count, c.ThreshHold);
            }
            return fh.ToString().TrimEnd(';');
        }

        /// <summary>
        /// Counters_old must not be null, because only Counters is checked. A counter without an
        /// old match is compared against 0.
        /// </summary>
        public static string FormatDiff(List<Counter> Counters, List<Counter> Counters_old)
        {
            if (Counters == null)
            {
                return "";
            }

            StringBuilder fh = new StringBuilder("Handles (Anzahl / Schwellenwert):");
            fh.AppendLine();
            foreach (var group in Counters.GroupBy(g => g.Category))
            {
                fh.AppendLine("   ----------");

                foreach (var c in group)
                {
                    var co = Counters_old.Where(w => w.Name == c.Name && w.Category == c.Category).FirstOrDefault();
                    // The "+0;-0;±0" pattern shows rises as +5, falls as -3 and no change as ±0.
                    // With a null current threshold the threshold delta stays null and prints
                    // empty.
                    fh.AppendFormat("   {0}.{1}: " + "\t" + "{2} ({3}) / {4} ({5})", c.Category, c.Name, c.Count.ToString("N0"), (c.Count - (co?.Count ?? 0)).ToString("+0;-0;±0"), c.ThreshHold?.ToString("N0"), (c.ThreshHold - (co?.ThreshHold ?? 0))?.ToString("+0;-0;±0"));
                    fh.AppendLine();
                }
            }

            return fh.ToString();
        }

    }

    /// <summary>
    /// Uses SortedList as a sorted set: every key is stored with a dummy byte value of 0, and only
    /// the keys matter.
    /// </summary>
    public class ZSortedList<TKey> : SortedList<TKey, byte>, IEnumerable<TKey>, IEnumerable
    {
        #region Konstruktoren

        public ZSortedList() : base() { }

        /// <summary>
        /// Items go through Add, so duplicates in E are dropped and the list ends up sorted, not in
        /// input order.
        /// </summary>
        public ZSortedList(IEnumerable<TKey> E)
        {
            foreach (var item in E)
            {
                this.Add(item);
            }
        }

        #endregion Konstruktoren

        #region öffentliche Methoden

        /// <summary>
        /// Index is a position in sorted key order, not a key.
        /// </summary>
        public TKey this[int Index]
        {
            get { return this.Keys[Index]; }
            set { this.Keys[Index] = value; }
        }

        /// <summary>
        /// Returns false without changing anything when the key already exists, instead of throwing
        /// like SortedList.Add.
        /// </summary>
        public bool Add(TKey Key)
        {
            if (base.ContainsKey(Key))
            {
                return false;
            }
            else
            {
                base.Add(Key, 0);
                return true;
            }
        }

        public void AddRange(IList<TKey> Keys)
        {
            foreach (var item in Keys)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// new List&lt;TKey&gt;(this) enumerates through the key-only GetEnumerator, so the copy
        /// holds keys in sorted order.
        /// </summary>
        public ReadOnlyCollection<TKey> AsReadOnly()
        {
            return (new List<TKey>(this)).AsReadOnly();
        }

        public bool Contains(TKey Key)
        {
            return base.ContainsKey(Key);
        }

        /// <summary>
        /// Hides the base enumerator so that foreach yields plain keys instead of key/value pairs.
        /// </summary>
        public new IEnumerator<TKey> GetEnumerator()
        {
            return this.Keys.GetEnumerator();
        }

        /// <summary>
        /// Returns the sorted position of Key, or -1 when it is not present.
        /// </summary>
        public int IndexOf(TKey Key)
        {
            return base.IndexOfKey(Key);
        }

        /// <summary>
        /// Copies the keys in sorted order into a new array, so later changes to the list do not
        /// affect it.
        /// </summary>
        public TKey[] ToArray()
        {
            TKey[] Result = new TKey[base.Count];
            this.Keys.CopyTo(Result, 0);

            return Result;
        }

        public List<TKey> ToList()
        {
            List<TKey> Result = new List<TKey>(base.Count);
            Result.AddRange(this.Keys);
            return Result;
        }

        #endregion öffentliche Methoden
    }

 }
