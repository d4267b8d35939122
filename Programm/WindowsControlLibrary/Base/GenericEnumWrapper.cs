using System;
using System.Collections.Generic;
using System.Linq;

namespace WindowsControlLibrary.Base
{
    /// <summary>
    /// Typisierte Aufzählungsklasse: die Werte werden mit <see cref="Create"/> angelegt und über
    /// <see cref="GetByID"/> gefunden; ID ist der gespeicherte Wert, Value der Anzeigetext.
    /// </summary>
    public class GenericEnumWrapper<T> where T : GenericEnumWrapper<T>, new()
    {
        private static readonly List<T> werte = new List<T>();

        protected int ID { get; set; }

        protected string Value { get; set; }

        protected static T Create(int ID, string Value)
        {
            var wert = new T { ID = ID, Value = Value };
            lock (werte)
                werte.Add(wert);
            return wert;
        }

        public static T[] GetValues()
        {
            Initialisiere();
            lock (werte)
                return werte.ToArray();
        }

        /// <summary>
        /// Der Wert mit der ID, oder null wenn es keinen gibt.
        /// </summary>
        public static T GetByID(int ID) => GetValues().FirstOrDefault(w => w.ID == ID);

        public override string ToString() => Value;

        public static explicit operator int(GenericEnumWrapper<T> Wert) => Wert.ID;

        private static void Initialisiere()
        {
            typeof(T).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)
                .FirstOrDefault()?.GetValue(null);
        }
    }
}
