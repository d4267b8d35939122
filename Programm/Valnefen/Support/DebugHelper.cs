/*
 * Static debug helpers: hex dumps of byte arrays, marked trace messages, logging wrappers that
 * forward to MethodHelper with DbgFish1rl as marker, and a process-unique name. The array and
 * segment overloads of Array2HexString funnel into the byte[] one. The Hdr record bundles the
 * method name, aux text and tag for the overloads that take it.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using Tools.Basis._Logging;

namespace Valnefen.Support
{
    /// <summary>用于调试的小类</summary>
    public static partial class DebugHelper
    {
        /// <summary>
        /// Also the threshold for the ASCII column: bytes below 32, the control codes, print as
        /// '.'.
        /// </summary>
        public const int DefaultBytesProZeile = 32;
        // *** Aux *** //

        public static string Array2HexString(ArraySegment<byte> arySgm, int bytesProZeile = DefaultBytesProZeile)
        {
            return Array2HexString(arySgm.Array, arySgm.Offset, arySgm.Count, bytesProZeile);
        }

        public static string Array2HexString(byte[] bytes, int offset, int count, int bytesProZeile = DefaultBytesProZeile)
        {
            // Copying the slice makes the dump's offset labels start at 0, not at the original
            // offset.
            var aryTmp = new byte[count];
            Array.Copy(bytes, offset, aryTmp, 0, count);
            return Array2HexString(aryTmp, bytesProZeile);
        }
        public static string Array2HexString(byte[] bytes, int maxBytesProZeile = DefaultBytesProZeile)
        {
            // Empty input gives ""; a null array throws on Length.
            if (bytes.Length == 0) return "";

            // Clamps the width: 100 becomes 64, 0 or -5 becomes 16, and 24 stays 24.
            var bytesProZeile = maxBytesProZeile switch
            {
                > 64 => 64,
                <= 0 => 16,
                _ => maxBytesProZeile
            };

            var hex = new StringBuilder();
            var ascii = new StringBuilder();
            var allOut = new StringBuilder();
            var encoding = Encoding.Default;
            // Each byte takes three characters, so at 32 per line the hex column is padded to 96,
            // which keeps the ASCII column aligned on a short last line.
            var hexPlaces = bytesProZeile * 3;
            var fmtLine = $"{{0,-{hexPlaces}}}¦ ";

            var allCount = 0;
            var count = 0;
            var offs = 0;

            foreach (var b in bytes)
            {
                count++;
                // A '¦' follows every 8th byte except the last byte of a full line; with 16 per
                // line, byte 8 gets '¦' and byte 16 gets a space.
                var ch = (count < bytesProZeile && count % 8 == 0) ? '¦' : ' ';
                hex.Append($"{b:X2}{ch}");

                // Byte 143 is also masked; every other byte is decoded on its own with
                // Encoding.Default.
                ascii.Append((b < DefaultBytesProZeile || b == 143) ? "." : encoding.GetString([b]));

                // A line is written when it holds bytesProZeile bytes or when the input is
                // exhausted.
                if (++allCount != bytes.Length && count < bytesProZeile) continue;
                // The offset label is five hex digits; at 32 per line the second line starts
                // "00020 ¦ ".
                allOut.Append($"{offs:X5} ¦ ").AppendFormat(fmtLine, hex).AppendLine(ascii.ToString());

                ascii.Length = 0;
                hex.Length = 0;

                offs += bytesProZeile;
                count = 0;
            }
            return allOut.ToString();
        }
        public static void Catch_Method(bool logging, string methodName, Exception Exc, [Optional] string aux, [Optional] string dogTag, bool conti = false)
        {
            // Forwards only when logging is true.
            if (logging) MethodHelper.Catch_Method(methodName, Exc, aux, DbgFish1rl, dogTag, conti);
        }
        public static void Catch_Method(string methodName, Exception exc, [Optional] string aux, [Optional] string dogTag, bool conti = false)
        {
            MethodHelper.Catch_Method(methodName, exc, DbgFish1rl, dogTag, conti: conti);
        }
        public static void Catch_Method(Hdr hdr, Exception exc, bool conti = false)
        {
            MethodHelper.Catch_Method(hdr.MethodName, exc, DbgFish1rl, hdr.DogTag, conti: conti);
        }
        public static void DebugMsgStc(string msg)
        {
            var str = $"[--] *** {msg} *** ";

            Trace.WriteLine(str);
            // Trace always gets the text; the console gets it only when no debugger is attached.
            if (!Debugger.IsAttached)
            {
                Console.WriteLine(str);
            }
        }
        public static void Enter_Method(string methodName, [Optional] string aux, [Optional] string dogTag)
        {
            MethodHelper.Enter_Method(methodName, aux, DbgFish1rl, dogTag);
        }
        public static void Enter_Method(bool logging, string methodName, string? aux = default, string? dogTag = default)
        {
            if (logging) MethodHelper.Enter_Method(methodName, aux, DbgFish1rl, dogTag);
        }
        public static void Enter_Method(Hdr hdr)
        {
            MethodHelper.Enter_Method(hdr.MethodName, hdr.Aux, DbgFish1rl, hdr.DogTag);
        }
        public static void EventLog_Method(string methodName, string? aux = default, string? dogTag = default)
        {
        }
        public static string GetUniqueName(string? hauptname = null)
        {
            // A blank or null name falls back to "ZephirAvenue", otherwise the name is trimmed; "
            // Svc " yields "Svc_<assembly version>_<process id>".
            var nam = !string.IsNullOrWhiteSpace(hauptname) ? hauptname?.Trim() : "ZephirAvenue";
            return nam +
            /* Serv-Version */ $"_{Assembly.GetExecutingAssembly().GetName().Version}" +
            /* Serv-PID */ $"_{Process.GetCurrentProcess().Id}";
        }
        public static void Leave_Method(bool logging, string methodName, string? aux = default, string? dogTag = default)
        {
            if (logging) MethodHelper.Leave_Method(methodName, aux, DbgFish1rl, dogTag);
        }
        public static void Leave_Method(string methodName, [Optional] string aux, [Optional] string dogTag)
        {
            MethodHelper.Leave_Method(methodName, aux, DbgFish1rl, dogTag);
        }
        public static void Leave_Method(Hdr hdr)
        {
            MethodHelper.Leave_Method(hdr.MethodName, hdr.Aux, DbgFish1rl, hdr.DogTag);
        }
        public static void Notify_Method(bool logging, string methodName, string? aux = default, string? dogTag = default)
        {
            if (logging) MethodHelper.Notify_Method(methodName, aux, DbgFish1rl, dogTag);
        }
        public static void Notify_Method(bool logging1, bool logging2, string methodName, string? aux = default, string? dogTag = default)
        {
            // Both flags must be true; '&' evaluates both sides.
            if (logging1 & logging2)
            {
                MethodHelper.Notify_Method(methodName, aux, DbgFish1rl, dogTag);
            }
        }
        public static void Notify_Method(string methodName, string? aux = default, string? dogTag = default)
        {
            MethodHelper.Notify_Method(methodName, aux, DbgFish1rl, dogTag);
        }
        public static void Notify_Method(Hdr hdr)
        {
            MethodHelper.Notify_Method(hdr.MethodName, hdr.Aux, DbgFish1rl, hdr.DogTag);
        }
        /// <summary>
        /// The marker handed to every MethodHelper call in this class.
        /// </summary>
        public static readonly string DbgFish1rl = "<°>>>< ";
        public static readonly string DbgFish2rl = "<°>>>>< ";
        public static readonly string DbgFish3rl = "<°>>>>>< ";
        public static readonly string DbgFish1lr = "><<<°> ";
        public static readonly string DbgFish2lr = "><<<<°> ";
        public static readonly string DbgFish3lr = "><<<<<°> ";

        /// <summary>
        /// The overloads here that take a Hdr do not read LogFlags.
        /// </summary>
        public record Hdr(BitVector32 LogFlags, string MethodName, [Optional] string Aux, [Optional] string DogTag)
        {
            /// <summary>
            /// ~0 sets all 32 bits, so the three-argument constructor turns every flag on.
            /// </summary>
            readonly static BitVector32 bv32All = new(~0);

            public Hdr(string methodName, [Optional] string aux, [Optional] string dogTag) :
                this(bv32All, methodName, aux, dogTag) { }
        }
    }
}
