/*
 * Models labelled DateTime intervals and offers static set operations on lists of them. Copy clips
 * spans to a window, Merge sorts them and joins overlapping or touching spans, RemoveZeitspanne
 * cuts a gap out of a list, and Invertieren returns the gaps within a window. Merge and
 * RemoveZeitspanne change the passed span objects in place. Kapazität therefore always runs Copy
 * first and then Merge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace Mgmt.EinsatzPlanung
{
    /// <summary>
    /// Zeitsspanne
    /// </summary>
    public class Zeitspanne
    {
        #region Constructors

        /// <summary>
        /// Initialisiert die Instanz
        /// </summary>
        /// <param name="Von">Beginn der Zeitspanne</param>
        /// <param name="Bis">Ende der Zeitspanne</param>
        /// <param name="Bezeichnung">Bezeichnung/Beschreibung</param>
        public Zeitspanne(DateTime Von, DateTime Bis, string Bezeichnung = null)
        {
            this.Von = Von;
            this.Bis = Bis;
            this.Bezeichnung = Bezeichnung;
        }

        /// <summary>
        /// Initialisiert die Instanz
        /// </summary>
        /// <param name="Vorlage">Zu kopierende Zeitspanne</param>
        public Zeitspanne(Zeitspanne Vorlage)
        {
            Von = Vorlage.Von;
            Bis = Vorlage.Bis;
            Bezeichnung = Vorlage.Bezeichnung;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Beginn der Zeitspanne
        /// </summary>
        public DateTime Von { get; protected set; }

        /// <summary>
        /// Ende der Zeitspanne
        /// </summary>
        public DateTime Bis { get; protected set; }

        /// <summary>
        /// Bezeichnung/Beschreibung für die Sitzung
        /// </summary>
        public string Bezeichnung { get; set; }

        /// <summary>
        /// Gibt die Dauer der Zeitspanne in Minuten an
        /// </summary>
        public int DauerMinuten { get => Math.Max(0, (int)(Bis - Von).TotalMinutes); }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Überlappende Spannen fassen
        /// </summary>
        public static List<Zeitspanne> Merge(IEnumerable<Zeitspanne> Zeitspannen)
        {
            // OrderBy is needed because the loop compares only neighbours. The returned list is
            // sorted by Von.
            var ergebnis = Zeitspannen.OrderBy(o => o.Von).ToList(); // wichtig, damit die Sortierung später noch verwertbar ist

            for (int i = 1; i < ergebnis.Count; i++)
            {
                var s1 = ergebnis[i - 1];
                var s2 = ergebnis[i];
                // Spans that only touch are joined too. For example, 08:00-10:00 and 10:00-12:00
                // become 08:00-12:00.
                if (s1.Bis >= s2.Von)
                {
                    // This widens the s1 object itself, which is an element of the caller's
                    // sequence. Pass copies if the originals must stay unchanged.
                    s1.Bis = Util.Max(s1.Bis, s2.Bis);
                    ergebnis.RemoveAt(i);
                    // Stepping i back compares the widened span with the next one again. This way
                    // a chain such as 08-10, 09-11, 11-12 collapses into a single span, 08-12.
                    i--;
                }
            }
            return ergebnis;
        }


        /// <summary>
        /// Kopie der angegebenen Zeitspannen
        /// </summary>
        public static IEnumerable<Zeitspanne> Copy(IEnumerable<Zeitspanne> Zeitspannen)
        {
            // Select runs lazily, so each enumeration of the result creates new copies.
            return Zeitspannen.Select(s => new Zeitspanne(s));
        }


        /// <summary>
        /// Kopie der angegebenen Zeitspannen, begrenzt auf einen bestimmten Zeitraum
        /// </summary>
        public static IEnumerable<Zeitspanne> Copy(IEnumerable<Zeitspanne> Zeitspannen, DateTime VonZeitpunkt, DateTime BisZeitpunkt)
        {
            // Each span is clipped to the window, and spans that end up empty drop out. With a
            // window of 08:00-16:00, 06:00-09:00 becomes 08:00-09:00, and 17:00-18:00 becomes
            // 17:00-16:00, which is removed.
            return Zeitspannen
                .Select(s => new Zeitspanne(Util.Max(s.Von, VonZeitpunkt), Util.Min(s.Bis, BisZeitpunkt), s.Bezeichnung))
                .Where(w => w.Von < w.Bis);
        }


        /// <summary>
        /// Zeitspanne entfernen
        /// </summary>
        public static void RemoveZeitspanne(List<Zeitspanne> Zeitspannen, Zeitspanne Lücke)
        {
            // The loop iterates over a snapshot because spans are removed from and added to the
            // list during it.
            foreach (var s in Zeitspannen.ToList())
            {
                // A span that ends exactly where the gap starts, or starts where it ends, stays
                // untouched.
                if (s.Bis <= Lücke.Von) continue;
                if (s.Von >= Lücke.Bis) continue;
                if (s.Von >= Lücke.Von && s.Bis <= Lücke.Bis)
                    Zeitspannen.Remove(s);
                else if (s.Von < Lücke.Von && s.Bis > Lücke.Bis)
                {
                    // If the gap lies strictly inside a span, the span is split. For 08:00-16:00
                    // minus 12:00-13:00, the span itself becomes 08:00-12:00 and 13:00-16:00 is
                    // appended at the end, so the list is no longer sorted by Von.
                    Zeitspannen.Add(new Zeitspanne(Lücke.Bis, s.Bis, s.Bezeichnung));
                    s.Bis = Lücke.Von;
                }
                else if (s.Von < Lücke.Von)
                    s.Bis = Lücke.Von;
                else if (s.Bis > Lücke.Bis)
                    s.Von = Lücke.Bis;
            }
        }

        /// <summary>
        /// Zeitspannen entfernen
        /// </summary>
        public static void RemoveZeitspannen(List<Zeitspanne> Zeitspannen, IEnumerable<Zeitspanne> Lücken)
        {
            // The gaps are applied one after another, each to the list the previous one left.
            foreach (var l in Lücken)
                RemoveZeitspanne(Zeitspannen, l);
        }


        /// <summary>
        /// Gibt die Zeitspannen so zurück, dass diese zwischen zwei Zeitspannen liegen
        /// </summary>
        public static List<Zeitspanne> Invertieren(List<Zeitspanne> Zeitspannen, DateTime VonZeitpunkt, DateTime BisZeitpunkt)
        {
            var ergebnis = new List<Zeitspanne>();
            // An empty list yields the whole window as a single gap.
            if (Zeitspannen.Count == 0)
                ergebnis.Add(new Zeitspanne(VonZeitpunkt, BisZeitpunkt));
            else
            {
                // Sorting into a new list leaves the caller's order as it is. Gaps are taken
                // between neighbours, so the input is expected to be merged, as Kapazität passes
                // it.
                Zeitspannen = Zeitspannen.OrderBy(o => o.Von).ToList();
                // The loop runs Count + 1 times: i = 0 gives the leading gap, i = Count the
                // trailing gap, and the steps in between give the inner gaps. For a window of
                // 00:00-24:00 and spans 08-12 and 13-17, the result is 00-08, 12-13 and 17-24, all
                // without a Bezeichnung.
                for (int i = 0; i <= Zeitspannen.Count; i++)
                {
                    if (i == 0)
                    {
                        Zeitspanne s = Zeitspannen[i];
                        if (s.Von > VonZeitpunkt) ergebnis.Add(new Zeitspanne(VonZeitpunkt, s.Von));
                    }
                    else if (i == Zeitspannen.Count)
                    {
                        Zeitspanne s = Zeitspannen[Zeitspannen.Count - 1];
                        if (s.Bis < BisZeitpunkt) ergebnis.Add(new Zeitspanne(s.Bis, BisZeitpunkt));
                    }
                    else
                    {
                        // Inner gaps are added without a length check, so touching spans would
                        // yield a zero-length gap. Merged input has no touching spans.
                        ergebnis.Add(new Zeitspanne(Zeitspannen[i - 1].Bis, Zeitspannen[i].Von));
                    }


                }
            }
            return ergebnis;
        }


        /// <summary>
        /// Gibt einen Text für eine Zeitspanne zurück
        /// </summary>
        public static string GetZeitspanneString(DateTime? Von, DateTime? Bis, bool IsDatum = true, string VonZusatz = null, string BisZusatz = null)
        {

            // Bounds on the day of DateTime.MinValue or DateTime.MaxValue count as open ends.
            Von = Von?.Date == DateTime.MinValue.Date ? null : Von;
            Bis = Bis?.Date == DateTime.MaxValue.Date ? null : Bis;
            // A suffix is appended only when its bound is present. If IsDatum is set, only the
            // short date is shown.
            string s = Von == null ? null : (IsDatum ? Von.Value.ToShortDateString() : Von.Value.ToString()) + VonZusatz;
            string e = Bis == null ? null : (IsDatum ? Bis.Value.ToShortDateString() : Bis.Value.ToString()) + BisZusatz;

            // The four cases give translated "immer", "von-bis", "bis …" and "ab …" texts.
            if (Von == null && Bis == null) return Sprachtools.Translate("immer");
            if (Von != null && Bis != null) return s + "-" + e;
            if (Bis != null) return Sprachtools.Translate("bis ") + e;
            return Sprachtools.Translate("ab ") + s;
        }

        #endregion Methods
    }
}
