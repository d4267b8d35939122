using System;
using System.Collections.Generic;

namespace Mgmt.EinsatzPlanung
{
    /// <summary>
    /// Kapazität, z.B. für eine Ressource zu einem Zeitpunkt
    /// </summary>
    public class Kapazität
    {
        #region Constructors

        /// <summary>Initialisiert die Instance.</summary>
        public Kapazität(DateTime StartDatum, DateTime EndeDatum)
        {
            // The time part is cut off, so the capacity always covers whole days.
            this.StartDatum = StartDatum.Date;
            this.EndeDatum = EndeDatum.Date;
            // The end is exclusive. Example: EndeDatum 3.5. gives EndeZeitpunkt 4.5. 00:00, so the
            // last day is fully included.
            EndeZeitpunkt = EndeDatum.Date.AddDays(1);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Anwesenheiten. Sollten nicht überlappen, ggf. <see cref="GetAnwesenheitenVereinigt"/> zum Vereinigen verwenden.
        /// </summary>
        public List<Zeitspanne> Anwesenheiten { get; protected set; } = new List<Zeitspanne>();


        /// <summary>
        /// Abwesenheiten. Sollten nicht überlappen, ggf. <see cref="GetAbwesenheitenVereinigt"/> zum Vereinigen verwenden.
        /// </summary>
        public List<Zeitspanne> Abwesenheiten { get; protected set; } = new List<Zeitspanne>();


        /// <summary>
        /// Datum (ohne Uhrzeit) für den Beginn der Kapazität
        /// </summary>
        public DateTime StartDatum { get; }


        /// <summary>
        /// Datum (ohne Uhrzeit) für das Ende der Kapazität
        /// </summary>
        public DateTime EndeDatum { get; }


        /// <summary>
        /// Ende der letzten Zeitspanne (Datum = EndeDatum, Zeit = 00:00 Uhr), d.h. exklusiv
        /// </summary>
        public DateTime EndeZeitpunkt { get; }

        #endregion Properties


        #region Methods

        /// <summary>
        /// Setzt die Anwesenheiten und Abwesenheiten der Instanz direkt aus der Vorlage.
        /// Die Methode <see cref="GetAnwesenheitenVereinigt"/> entfernt Überschneidungen.
        /// </summary>
        public void SetAnAbwesenheiten(Kapazität Kapazität)
        {
            // The lists are shared with the template, not copied. Changes in one instance show up
            // in the other.
            Anwesenheiten = Kapazität.Anwesenheiten;
            Abwesenheiten = Kapazität.Abwesenheiten;
        }
        

        /// <summary>
        /// Gibt die Zeitspannen als Kopien zurück und vereinigt überlappende Zeitspannen innerhalb der Kapazität
        /// </summary>
        public List<Zeitspanne> GetAnwesenheitenVereinigt()
        {
            // Copies cut to the capacity window, so merging and removing do not change the stored
            // lists.
            var anwes = Zeitspanne.Merge(Zeitspanne.Copy(Anwesenheiten, StartDatum, EndeZeitpunkt));
            var abwes = Zeitspanne.Merge(Zeitspanne.Copy(Abwesenheiten, StartDatum, EndeZeitpunkt));

            foreach (var abwesenheit in abwes)
                Zeitspanne.RemoveZeitspanne(anwes, abwesenheit);

            return anwes;
        }


        /// <summary>
        /// Gibt die Zeitspannen als Kopien zurück und vereinigt überlappende Zeitspannen innerhalb der Kapazität
        /// </summary>
        public List<Zeitspanne> GetAbwesenheitenVereinigt()
        {
            var anwes = GetAnwesenheitenVereinigt();
            // Absence is everything in the window that is not presence, including stored absences.
            return Zeitspanne.Invertieren(anwes, StartDatum, EndeZeitpunkt);
        }


        /// <summary>
        /// Vereinigt Abwesenheiten für mehrere Kapazitäten. Anwesenheiten werden ignoriert.
        /// </summary>
        public static List<Zeitspanne> AbwesenheitenVereinigen(IEnumerable<Kapazität> Kapazitäten, DateTime VonZeitpunkt, DateTime BisZeitpunkt)
        {
            var ergebnis = new List<Zeitspanne>();
            foreach (var k in Kapazitäten)
            {
                // Time without presence counts as absence for each capacity. Example: presence
                // 8-16 in window 0-24 gives absences 0-8 and 16-24.
                ergebnis.AddRange(Zeitspanne.Invertieren(Zeitspanne.Merge(Zeitspanne.Copy(k.Anwesenheiten, VonZeitpunkt, BisZeitpunkt)), VonZeitpunkt, BisZeitpunkt));
                ergebnis.AddRange(Zeitspanne.Merge(Zeitspanne.Copy(k.Abwesenheiten, VonZeitpunkt, BisZeitpunkt)));
            }
            // The result covers every time any capacity is absent.
            return Zeitspanne.Merge(ergebnis);
        }

        #endregion Methods
    }
}
