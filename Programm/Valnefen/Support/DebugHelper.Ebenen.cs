namespace Valnefen.Support
{
    public static partial class DebugHelper
    {
        /// <summary>Gewicht einer Debug-Meldung.</summary>
        public enum MsgLevel { Trace, Info, Warning, Error }

        /// <summary>Wie eine gefangene Ausnahme weiterbehandelt wird.</summary>
        public enum eExcp { None, Log, Rethrow }
    }
}
