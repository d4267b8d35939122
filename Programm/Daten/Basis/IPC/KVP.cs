using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Daten.Basis.IPC
{
    /// <summary>
    /// Schlüssel/Wert-Paar der IPC-Vokabeln (Status, Kommandos, Payload-Typen): jede Instanz trägt sich
    /// bei ihrer Erzeugung in eine gemeinsame Liste ein, so dass sie über ID oder Kurztext wiedergefunden wird.
    /// </summary>
    public class KVP
    {
        private static readonly List<KVP> alle = new List<KVP>();

        public int ID { get; }
        public string Value { get; }
        public string Shorty { get; }

        public KVP(int ID, string Value, string Shorty = null)
        {
            this.ID = ID;
            this.Value = Value;
            this.Shorty = Shorty;
            lock (alle) { alle.Add(this); }
        }

        /// <summary>Die IPC-Attribute der Klasse dieser Instanz (und ihrer Basisklassen bis T).</summary>
        public IEnumerable<IPCAttribute> GetCustomIPCAttributesIEnum<T>() where T : KVP
        {
            return GetType().GetCustomAttributes(typeof(IPCAttribute), true).Cast<IPCAttribute>();
        }

        private bool HatAttribut(List<IPCAttribute> attrbList)
        {
            if (attrbList == null || attrbList.Count == 0) return true;
            var eigene = GetType().GetCustomAttributes(typeof(IPCAttribute), true);
            return eigene.Any(a => attrbList.Any(f => f.GetType().IsInstanceOfType(a)));
        }

        private static void SicherInitialisiert()
        {
            // Die statischen Felder der Vokabel-Klassen erzeugen ihre Instanzen erst beim ersten Zugriff.
            foreach (var t in new[] { typeof(NamedPipe_KVP.Status), typeof(NamedPipe_KVP.KeyExchange), typeof(PayloadTypeBase),
                                      typeof(LogonCmd), typeof(IpcStatus), typeof(IpcTimeAttendanceCmd) })
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
        }

        public static KVP GetByID(int ID, List<IPCAttribute> AttrbList = null)
        {
            SicherInitialisiert();
            lock (alle) { return alle.FirstOrDefault(k => k.ID == ID && k.HatAttribut(AttrbList)); }
        }

        public static KVP GetByShortString(string Shorty, List<IPCAttribute> AttrbList = null)
        {
            SicherInitialisiert();
            lock (alle)
            {
                return alle.FirstOrDefault(k => (k.Shorty ?? k.Value) == Shorty && k.HatAttribut(AttrbList))
                    ?? alle.FirstOrDefault(k => k.Value == Shorty && k.HatAttribut(AttrbList));
            }
        }

        /// <summary>Statustext eines Feldes: eine Zahl wird als ID gesucht, sonst als Kurztext.</summary>
        public static KVP Convert(string Text)
        {
            if (string.IsNullOrWhiteSpace(Text)) return null;
            return int.TryParse(Text, out int id) ? GetByID(id) : GetByShortString(Text);
        }

        /// <summary>Langform: "Wert (ID)".</summary>
        public string ToLongString() => $"{Value} ({ID})";

        public override string ToString() => Value;
    }
}
