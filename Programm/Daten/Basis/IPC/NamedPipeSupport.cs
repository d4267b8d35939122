/*
 * Provides static helpers used by both pipe ends. The Join methods build exactly the field,
 * value-list and key=value shapes that the split methods take apart again. Trace output shares the
 * settable prefix NPTag, so changing it affects every caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Valnefen.Support;

namespace Daten.Basis.IPC
{
    /// <summary>
    /// Hilfen der Pipe-Protokolle: Zerlegen und Zusammensetzen der Statustexte (Trenner '¦', Schlüssel=Wert)
    /// und das Ablaufprotokoll über Trace.
    /// </summary>
    public static class NamedPipeSupport
    {
        public const char ArgSplitter = '¦';
        public const char ValueSplitter = ';';
        public static string NPTag { get; set; } = "NamedPipe ";
        public static bool Logging { get; set; }
        /// <summary>true, wenn das Gegenüber kein Protokoll angeboten hat (falsches Protokoll).</summary>
        public static bool CheckProtocol(string Angebot, out string Gewaehlt) => string.IsNullOrEmpty(Gewaehlt = Angebot?.Trim());

        /// <summary>
        /// A null or empty text gives no fields instead of one empty field, while SplitValues
        /// always yields at least one element.
        /// </summary>
        public static string[] Splitter(string Text) => string.IsNullOrEmpty(Text) ? Array.Empty<string>() : Text.Split(ArgSplitter);
        public static Queue<string> SplitterQ(string Text) => new Queue<string>(Splitter(Text));
        public static string[] SplitValues(string Text) => (Text ?? "").Split(ValueSplitter);

        public static string Join_Key_Value(string Key, string Value) => Key + "=" + Value;
        public static string Join_w_Splitter(char Splitter, params string[] Teile) => string.Join(Splitter.ToString(), Teile);
        public static string Join_w_ArgSplt(IEnumerable<string> Teile) => string.Join(ArgSplitter.ToString(), Teile);
        public static string Join_w_ArgSplt(params string[] Teile) => Join_w_ArgSplt((IEnumerable<string>)Teile);
        /// <summary>
        /// The status code comes first: Join_w_ArgSplt(LogonCmd.Hello, "a") gives "HELO¦a", and a
        /// null status contributes an empty first field.
        /// </summary>
        public static string Join_w_ArgSplt(KVP Status, params string[] Teile) => Join_w_ArgSplt(new[] { Status?.Value }.Concat(Teile));

        /// <summary>Zerlegt "SCHLÜSSEL=Wert"; ohne '=' ist der Schlüssel null.</summary>
        public static KeyValuePair<string, string> Decode_EDAT(string Text)
        {
            int i = (Text ?? "").IndexOf('=');
            // Splits at the first '=', so 'A=b=c' gives key 'A' and value 'b=c'; null text gives a
            // null key and a null value.
            return i < 0 ? new KeyValuePair<string, string>(null, Text) : new KeyValuePair<string, string>(Text.Substring(0, i), Text.Substring(i + 1));
        }

        /// <summary>
        /// Writes through Trace, so the output appears only where a trace listener is attached.
        /// </summary>
        public static void Console_WriteLine(string Text, bool Immer = false) => Trace.WriteLine(NPTag + Text);
        public static void Console_Splitter_WriteLine() => Trace.WriteLine(NPTag + new string('-', 40));

        public static void Enter_Method(string MethodName, string Aux = null, string DogTag = null) => DebugHelper.Enter_Method(false, MethodName, Aux, DogTag ?? NPTag);
        public static void Leave_Method(string MethodName, string Aux = null, string DogTag = null) => DebugHelper.Leave_Method(false, MethodName, Aux, DogTag ?? NPTag);
        public static void Notify_Method(string MethodName, string Aux = null, string DogTag = null) => DebugHelper.Notify_Method(false, MethodName, Aux, DogTag ?? NPTag);
        /// <summary>
        /// Unlike the other tracing helpers, the exception path passes true as the first argument
        /// and conti: true.
        /// </summary>
        public static void Catch_Method(string MethodName, Exception Exc, string Aux = null, string DogTag = null) => DebugHelper.Catch_Method(true, MethodName, Exc, Aux, DogTag ?? NPTag, conti: true);
    }
}
