using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DatabaseLibrary.Tools
{
    /// <summary>
    /// Zeitmessung von Programmabschnitten. Ein Abschnitt (<see cref="UsingSpan"/>) ohne offenen
    /// Abschnitt im selben Thread beginnt eine Folge; die darin geöffneten werden seine Kinder. Ist
    /// die Folge zu Ende, erhält <see cref="SequenceFinished"/> ihre Wurzel. Ohne
    /// <see cref="Enable"/> wird nichts gemessen.
    /// </summary>
    public static class Measure
    {
        /// <summary>Ein gemessener Abschnitt.</summary>
        public sealed class Span : IDisposable
        {
            private readonly List<Span> kinder = new List<Span>();

            internal Span(string Key, string Description1, string Description2, Span Elter)
            {
                this.Key = Key;
                this.Description1 = Description1;
                this.Description2 = Description2;
                this.Elter = Elter;
                StartTime = DateTime.Now;
                Stopwatch = Stopwatch.StartNew();
            }

            public string Key { get; }

            /// <summary>Die Angabe des Aufrufers zum Abschnitt.</summary>
            public string Description1 { get; }

            /// <summary>Bei der Wurzel: wer misst (aus <see cref="Enable"/>).</summary>
            public string Description2 { get; }

            /// <summary>Die mit <see cref="AddInfo"/> hinzugefügten Angaben.</summary>
            public string Description3 { get; internal set; }

            public DateTime StartTime { get; }

            public Stopwatch Stopwatch { get; }

            internal Span Elter { get; }

            /// <summary>Die Dauer dieses Abschnitts (die Kinder laufen in ihm, sind also enthalten).</summary>
            public long ElapsedTicksRecursive => Stopwatch.ElapsedTicks;

            /// <summary>Die Anzahl der Abschnitte der Folge, dieser eingeschlossen.</summary>
            public int CountRecursive => 1 + kinder.Sum(k => k.CountRecursive);

            /// <summary>Alle Abschnitte unter diesem (Kinder, Kindeskinder, …).</summary>
            public IEnumerable<Span> GetChildrenRecursive() => kinder.SelectMany(k => new[] { k }.Concat(k.GetChildrenRecursive()));

            internal void Hinzufügen(Span Kind) => kinder.Add(Kind);

            public void Dispose()
            {
                if (!Stopwatch.IsRunning)
                    return;
                Stopwatch.Stop();

                // Ein Abschnitt, der nicht der innerste ist, schließt die inneren mit.
                if (aktuell == this || Elter == null)
                {
                    aktuell = Elter;
                    if (Elter == null)
                        SequenceFinished?.Invoke(this);
                }
            }
        }

        private sealed class Leer : IDisposable
        {
            public static readonly Leer Instanz = new Leer();
            public void Dispose() { }
        }

        private static Func<string> beschreibung;

        [ThreadStatic]
        private static Span aktuell;

        [ThreadStatic]
        private static int ausgelassen;

        /// <summary>Eine Folge von Abschnitten ist zu Ende (die Wurzel wird übergeben).</summary>
        public static event Action<Span> SequenceFinished;

        private static bool Aktiv => beschreibung != null && ausgelassen == 0;

        /// <summary>Schaltet die Messung ein; die Funktion beschreibt, wer misst (Benutzer, Server, …).</summary>
        public static void Enable(Func<string> Beschreibung)
        {
            beschreibung = Beschreibung ?? (() => null);
        }

        public static void Disable()
        {
            beschreibung = null;
        }

        /// <summary>Misst bis zum Dispose; Info liefert eine Angabe zum Abschnitt (nur bei Messung ausgewertet).</summary>
        public static IDisposable UsingSpan(string Key, Func<string> Info = null)
        {
            if (!Aktiv)
                return Leer.Instanz;

            Span elter = aktuell;
            Span span = new Span(Key, Info?.Invoke(), elter == null ? beschreibung() : null, elter);
            elter?.Hinzufügen(span);
            aktuell = span;
            return span;
        }

        /// <summary>Misst die Funktion als Abschnitt und liefert ihr Ergebnis.</summary>
        public static T MeasureSpan<T>(Func<T> Funktion, string Key)
        {
            using (UsingSpan(Key))
                return Funktion();
        }

        /// <summary>Führt die Funktion aus, ohne darin zu messen.</summary>
        public static T WithOmit<T>(Func<T> Funktion)
        {
            ausgelassen++;
            try
            {
                return Funktion();
            }
            finally
            {
                ausgelassen--;
            }
        }

        /// <summary>Führt die Aktion aus, ohne darin zu messen.</summary>
        public static void WithOmit(Action Aktion)
        {
            WithOmit<object>(() => { Aktion(); return null; });
        }

        /// <summary>Hängt an den offenen Abschnitt eine Angabe (z. B. "FormShow" und das Fenster).</summary>
        public static void AddInfo(string Key, params object[] Objekte)
        {
            Span span = aktuell;
            if (!Aktiv || span == null)
                return;

            string info = Key + ": " + string.Join(", ", (Objekte ?? new object[0]).Select(o => o?.ToString() ?? "null"));
            span.Description3 = span.Description3 == null ? info : span.Description3 + "; " + info;
        }
    }
}
