using System;
using System.Collections.Generic;
using System.Linq;

namespace Mgmt.EinsatzPlanung
{
    /// <summary>
    /// Liste von nicht überlappenden <see cref="Spanne"/>n
    /// </summary>
    public class SpanneCollection
    {
        #region Fields

        /// <summary>
        /// Cached result of Dauer. Every method here that changes spannen must reset it to null, or
        /// Dauer keeps returning the old sum.
        /// </summary>
        int? dauer;
        List<Spanne> spannen;

        #endregion Fields


        #region Constructors

        /// <summary>Initialisiert die Instanz.</summary>
        public SpanneCollection(string Bezeichnung = null)
        {
            spannen = new List<Spanne>();
            this.Bezeichnung = Bezeichnung;
        }


        /// <summary>Initialisiert die Instanz.</summary>
        public SpanneCollection(params Spanne[] Spannen)
        {
            // ToList makes a private copy, so later changes to the caller's array do not show up
            // here.
            spannen = Spannen.ToList();
        }


        /// <summary>Initialisiert die Instanz.</summary>
        public SpanneCollection(IEnumerable<Spanne> Spannen)
        {
            spannen = Spannen.ToList();
        }


        /// <summary>Initialisiert die Instanz.</summary>
        public SpanneCollection(List<Spanne> Spannen)
        {
            // The list is kept as given, not copied. Remove and Set change it in place, so the
            // caller's list shares those changes.
            spannen = Spannen;
        }

        #endregion Constructors


        #region Properties

        /// <summary>
        /// Enthaltene Spannen
        /// </summary>
        public IReadOnlyCollection<Spanne> Spannen => spannen;


        /// <summary>
        /// Summe der minutenweisen Dauer der enthaltenen Spannen. Die <see cref="SpanneCollection()"/> wird dazu vorher bereinigt (Überlappungen vereinigt)
        /// </summary>
        public int Dauer
        {
            // The sum is taken over the cleaned copy, so overlaps count once. Example: 0-60 and
            // 30-90 give 90, not 120.
            get => dauer ?? (dauer = GetCleaned().spannen.Sum(s => s.Dauer)).Value;
        }


        /// <summary>
        /// Zugehöriger Schichtplan (für Referenzzwecke)
        /// </summary>
        public string Bezeichnung { get; set; }

        #endregion Properties


        #region Methods

        /// <summary>
        /// Gibt eine bereinigte Kopie der Instanz zurück.
        /// </summary>
        public SpanneCollection GetCleaned()
        {
            // With zero or one span the instance itself is returned, not a copy, and an empty span
            // is kept. Callers must not assume they got a new object.
            if (spannen.Count <= 1) return this;

            // Empty spans are dropped and the rest are sorted by start. The merge loop below only
            // compares neighbours, so it relies on this order.
            var ergebnis = spannen
                .Where(w => w.Dauer > 0)
                .OrderBy(o => o.Von)
                .ToList();

            for (int i = 1; i < ergebnis.Count; i++)
            {
                var s1 = ergebnis[i - 1];
                var s2 = ergebnis[i];
                // Spans that only touch (end equals next start) are merged too. Example: 0-60 and
                // 60-90 become 0-90.
                if (s1.Bis >= s2.Von)
                {
                    s1.Bis = Math.Max(s1.Bis, s2.Bis); // das spätere Ende bleibt erhalten
                    ergebnis[i - 1] = s1;
                    ergebnis.RemoveAt(i);
                    // Step back so the merged span is compared with the next one again. This lets
                    // it absorb several later spans in a row.
                    i--;
                }
            }
            return new SpanneCollection(ergebnis);
        }


        /// <summary>
        /// Gibt eine Kopie der Instanz zurück.
        /// </summary>
        public SpanneCollection Clone()
        { return new SpanneCollection(spannen.ToList()); }


        private void Remove(Spanne Lücke)
        {
            // An empty gap would remove nothing, so return early.
            if (Lücke.Dauer == 0) return;

            // The loop runs over a snapshot because the list is changed inside it. idx is looked
            // up again for each span, since earlier splits shift positions.
            foreach (var s in spannen.ToList())
            {
                // Bis is exclusive, so spans that only touch the gap are left alone.
                if (s.Bis > Lücke.Von && s.Von < Lücke.Bis)
                {
                    int idx = spannen.IndexOf(s);
                    spannen.RemoveAt(idx);
                    var s1 = new Spanne(s.Von, Lücke.Von);
                    var s2 = new Spanne(Lücke.Bis, s.Bis);
                    // The left part (before the gap) and the right part (after it) are kept only
                    // if they are not empty. Both are inserted at idx, and s2 goes in last, so the
                    // right part ends up in front of the left part. The order within the list is
                    // not kept sorted.
                    if (s1.Von < s1.Bis) spannen.Insert(idx, s1);
                    if (s2.Von < s2.Bis) spannen.Insert(idx, s2);
                }
            }
            dauer = null;
        }


        /// <summary>
        /// Beschreibt die Instanz neu.
        /// </summary>
        public void Set(SpanneCollection SpanneCollection)
        {
            // Takes a copy of the other instance's list, so the two instances do not share it
            // afterwards.
            spannen = SpanneCollection.spannen.ToList();
            dauer = null;
        }


        /// <summary>
        /// Schnittmenge der Spannen zweier Sammlungen bilden
        /// </summary>
        public static SpanneCollection GetSchnittmenge(SpanneCollection SpanneCollection1, SpanneCollection SpanneCollection2)
        {
            var ergebnis = new SpanneCollection();
            foreach (var s1 in SpanneCollection1.spannen)
                foreach (var s2 in SpanneCollection2.spannen)
                    ergebnis.spannen.Add(Spanne.GetSchnittmenge(s1, s2));
            return ergebnis;
        }

        #endregion Methods


        #region Operators

        /// <summary>Fügt die Spannen beider Instanzen zu einer neuen Instanz zusammen</summary>
        public static SpanneCollection operator +(SpanneCollection a, SpanneCollection b)
        {
            // The spans are only joined, not merged. Overlaps stay in the list until GetCleaned
            // runs.
            return new SpanneCollection(a.spannen.Concat(b.spannen));
        }

        /// <summary>Entfernt Spannen der zweiten Instanz aus der ersten und gibt eine neue Instanz zurück</summary>
        public static SpanneCollection operator -(SpanneCollection a, SpanneCollection b)
        {
            // The result is built on a copy, so operand a itself is not changed.
            var ergebnis = a.Clone();
            foreach (var s in b.spannen)
                ergebnis.Remove(s);
            return ergebnis;
        }
        #endregion Operators

    }
}
