using WindowsControlLibrary.Base;

namespace Daten
{
    /// <summary>
    /// Art einer Nachricht; bestimmt das Symbol und die Standard-Überschrift.
    /// </summary>
    public class MessageType : EnumWrapper
    {
        public static readonly MessageType Information = new MessageType(0, "Information");
        public static readonly MessageType Warning = new MessageType(1, "Warnung");
        public static readonly MessageType Error = new MessageType(2, "Fehler");
        public static readonly MessageType Question = new MessageType(3, "Frage");

        /// <summary>Andere Schreibweise von <see cref="Information"/>.</summary>
        public static readonly MessageType Info = Information;

        private MessageType(int ID, string Bezeichnung) : base(ID, Bezeichnung) { }
    }
}
