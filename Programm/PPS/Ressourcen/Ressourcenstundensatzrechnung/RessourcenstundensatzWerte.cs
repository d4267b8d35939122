/*
 * Plain data holder for the inputs of a resource hourly-rate calculation. Every property has a
 * public getter and setter and no checks, so a caller fills in money, rates, times, area and power
 * values as decimals and the periods and acquisition year as whole numbers.
 */
namespace PPS.Ressourcen.Ressourcenstundensatzrechnung
{
    public class RessourcenstundensatzWerte
    {
        public decimal Ts { get; set; }
        public decimal Ta { get; set; }

        /// <summary>
        /// Whole numbers of years; GetAbschreibungKalkulatorisch and GetRestnutzungsdauer in
        /// RessourcenstundensatzrechnungFormeln take these values as int.
        /// </summary>
        public int NutzungsdauerKalkulatorisch { get; set; }
        public int NutzungsdauerBilanziell { get; set; }
        public int Anschaffungsjahr { get; set; }

        public decimal Anschaffungskosten { get; set; }
        public decimal Wiederbeschaffungskosten { get; set; }
        public decimal Schrottwert { get; set; }
        public decimal Zinssatz { get; set; }
        public decimal Laufzeit { get; set; }
        public decimal Rüstzeit { get; set; }
        public decimal Bearbeitungszeit { get; set; }
        public decimal InstandhaltungskostenProJahr { get; set; }
        public decimal Flächenbedarf { get; set; }
        public decimal SonstigeKostenProJahr { get; set; }
        public decimal StromverbrauchRüsten { get; set; }
        public decimal StromverbrauchBearbeiten { get; set; }
        public decimal SonstigeKostenProStundeRüsten { get; set; }
        public decimal SonstigeKostenProStundeBearbeiten { get; set; }

        public RessourcenstundensatzWerte()
        {

        }

        public RessourcenstundensatzWerte(IKostenRessource r)
        {
            var ra = new RessourcenstundensatzrechnungDaten(r);
        }
    }
}
