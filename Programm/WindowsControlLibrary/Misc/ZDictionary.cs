using System.Collections.Generic;

namespace WindowsControlLibrary.Misc
{
    /// <summary>
    /// Dictionary des Programms (Name für die gemeinsamen Sammlungen).
    /// </summary>
    public class ZDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public ZDictionary() { }

        public ZDictionary(int Kapazität) : base(Kapazität) { }

        public ZDictionary(IEqualityComparer<TKey> Vergleich) : base(Vergleich) { }

        public ZDictionary(IDictionary<TKey, TValue> Quelle) : base(Quelle) { }

        /// <summary>Wert zum Schlüssel; ein fehlender Schlüssel liefert den Vorgabewert (die Aufrufer prüfen auf null).</summary>
        public new TValue this[TKey Schlüssel]
        {
            get => TryGetValue(Schlüssel, out TValue wert) ? wert : default;
            set => base[Schlüssel] = value;
        }

        /// <summary>Fügt den Wert hinzu oder ersetzt den vorhandenen.</summary>
        public void Add_Update(TKey Schlüssel, TValue Wert) => this[Schlüssel] = Wert;

        /// <summary>Schlüssel als Kopie: beim Durchlaufen darf das Dictionary geändert werden.</summary>
        public TKey[] GetKeys() => new List<TKey>(Keys).ToArray();

        /// <summary>Werte als Kopie: beim Durchlaufen darf das Dictionary geändert werden.</summary>
        public TValue[] GetValues() => new List<TValue>(Values).ToArray();
    }
}
