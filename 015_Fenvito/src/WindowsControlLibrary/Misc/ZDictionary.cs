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
    }
}
