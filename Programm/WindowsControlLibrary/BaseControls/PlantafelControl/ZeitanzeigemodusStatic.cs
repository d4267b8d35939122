/*
 * Defines the selectable time display modes of the planning board and the named planning board
 * dimensions. Each mode pairs a minimum pixels-per-day density with a step length in minutes; each
 * dimension carries a plural and a singular label. Both are EnumWrapper instances created as
 * static fields, and FromAnsichtBreite maps a pixel width to the densest fitting mode.
 */
using System.Linq;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Base;
using System;

namespace WindowsControlLibrary.BaseControls.PlantafelControl
{
    public class Zeitanzeigemodus : EnumWrapper
    {
        /// <summary>
        /// The modes are declared from the densest to the sparsest MinPixelPerDay.
        /// </summary>
        public static readonly Zeitanzeigemodus Stunde_groß = new Zeitanzeigemodus(0, "Stunde_groß", 2880, 60);
        public static readonly Zeitanzeigemodus Stunde_klein = new Zeitanzeigemodus(1, "Stunde_klein", 1440, 120);
        public static readonly Zeitanzeigemodus Tag_groß = new Zeitanzeigemodus(2, "Tag_groß", 432, 360);
        public static readonly Zeitanzeigemodus Tag_klein = new Zeitanzeigemodus(3, "Tag_klein", 96, 1440);
        public static readonly Zeitanzeigemodus Woche_groß = new Zeitanzeigemodus(4, "Woche_groß", 48, 5040);
        public static readonly Zeitanzeigemodus Woche_klein = new Zeitanzeigemodus(6, "Woche_klein", 12, 10080);
        public static readonly Zeitanzeigemodus Monat_groß = new Zeitanzeigemodus(7, "Monat_groß", 6, 75600);
        public static readonly Zeitanzeigemodus Monat_klein = new Zeitanzeigemodus(8, "Monat_klein", 3, 302400);

        public int MinPixelPerDay { get; set; }
        public int SchrittweiteMinuten { get; set; }

        private Zeitanzeigemodus(int val, string bez, int MinPixelPerDay, int SchrittweiteMinuten) : base(val, bez, null)
        {
            this.MinPixelPerDay = MinPixelPerDay;
            this.SchrittweiteMinuten = SchrittweiteMinuten;
        }

        /// <summary>
        /// Liefert die Schrittweite eines Zeitanzeigemodus in Bildpunkten
        /// </summary>
        /// <param name="BreitePixelPerDay">Bildpunkte pro Tag</param>
        /// <returns>Anzahl BildPunkte in der Schrittweite</returns>
        public int SchrittweiteWidth(int BreitePixelPerDay)
        {
            // Converts the step from minutes to days, scales it by the pixel density and truncates
            // the result. Example for Woche_groß at 48 px/day: 5040 * 48 / 60 / 24 = 168.
            return (int)(SchrittweiteMinuten * BreitePixelPerDay / 60.0 / 24.0);
        }

        public static Zeitanzeigemodus FromAnsichtBreite(int BreitePixelPerDay)
        {
            // Picks the mode with the largest MinPixelPerDay not above the given width. For
            // example, 100 px/day yields Tag_klein (96). Below 3 px/day nothing matches and
            // Woche_klein is returned.
            return GetValues<Zeitanzeigemodus>().Where(w => BreitePixelPerDay >= w.MinPixelPerDay).OrderBy(o => o.MinPixelPerDay).LastOrDefault() ?? Zeitanzeigemodus.Woche_klein;
        }
    }

    public class PlantafelDimension : EnumWrapper
    {
        /// <summary>
        /// The numeric values match the ids of the static instances below.
        /// </summary>
        public enum Enum : byte
        {
            FlsFertigungsauftrag = 0,
            FlsTechnologie = 1,
            FlsArbeitsgang = 2,
            FlsRessourceBeauftragt = 3,
            FlsRessourceReserviert = 4,

            ProjektplanProjekt = 10,
            ProjektplanAufgabe = 11,
            ProjektplanRessource = 12,
        }

        public string BezeichnungSingular { get; }

        private PlantafelDimension(int val, string bez, string BezeichnungSingular) : base(val, bez, null)
        {
            this.BezeichnungSingular = BezeichnungSingular;
        }

        /// <summary>
        /// Labels are translated when the static fields initialise, so they follow the language
        /// active at that moment; the plural form is passed as the base label.
        /// </summary>
        public static readonly PlantafelDimension FlsFertigungsauftrag = new PlantafelDimension(0, "Fertigungsaufträge".Translate(), "Fertigungsauftrag".Translate());
        public static readonly PlantafelDimension FlsTechnologie = new PlantafelDimension(1, "Technologien".Translate(), "Technologie".Translate());
        public static readonly PlantafelDimension FlsArbeitsgang = new PlantafelDimension(2, "Arbeitsgänge".Translate(), "Arbeitsgang".Translate());
        public static readonly PlantafelDimension FlsRessourceBeauftragt = new PlantafelDimension(3, "Beauft. Ressourcen".Translate(), "Beauft. Ressource".Translate());
        public static readonly PlantafelDimension FlsRessourceReserviert = new PlantafelDimension(4, "Reserv. Ressourcen".Translate(), "Reserv. Ressource".Translate());

        public static readonly PlantafelDimension ProjektplanProjekt = new PlantafelDimension(10, "Projekte".Translate(), "Projekt".Translate());
        public static readonly PlantafelDimension ProjektplanAufgabe = new PlantafelDimension(11, "Aufgaben".Translate(), "Aufgabe".Translate());
        public static readonly PlantafelDimension ProjektplanRessource = new PlantafelDimension(12, "Ressourcen".Translate(), "Ressource".Translate());


    }
}
