using System.Collections.Generic;

namespace DatabaseLibrary
{
    /// <summary>
    /// Liste, in die <see cref="TryAdd"/> jeden Wert nur einmal aufnimmt.
    /// </summary>
    public class ZList<T> : List<T>
    {
        public ZList() { }

        public ZList(IEnumerable<T> Werte) : base(Werte) { }

        /// <summary>Fügt den Wert an, wenn er noch fehlt; true, wenn er angefügt wurde.</summary>
        public bool TryAdd(T Wert)
        {
            if (Contains(Wert))
                return false;
            Add(Wert);
            return true;
        }

        public void TryAddRange(IEnumerable<T> Werte)
        {
            foreach (var w in Werte)
                TryAdd(w);
        }
    }
}
