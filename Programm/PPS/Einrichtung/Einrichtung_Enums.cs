using DatabaseLibrary;

namespace PPS.Einrichtung
{
    /// <summary>
    /// MANUELL is 0, so an unset field of this type has this value.
    /// </summary>
    public enum AutoFertistellenStrategie
    {
        MANUELL = 0,
        GUTMENGE = 1,
        GESAMT_GUTMENGE = 2,
        SOLLMENGE = 3,

        /// <summary>
        /// Nicht automatisch fertigstellen: the name some callers use for MANUELL.
        /// </summary>
        NICHT = MANUELL
    }

    /// <summary>
    /// Kalkulationsschema für die Berechnung des Preises für Bausgruppen
    /// Einkaufspreis manuell
    /// Einkaufspreis eingestellt
    /// Einkaufspreis kalkuliert
    /// </summary>
    public enum BGKalkschema
    {
        /// <summary>
        /// EKPManuell is 0 here but 7 in PPSEinrichtungKalkSchema, so an integer cast between the
        /// two enums mismatches.
        /// </summary>
        EKPManuell = 0,
        EKPEingestellt = 1,
        EKPKalkuliert = 2,

        /// <summary>
        /// Name the costing uses for EKPManuell (price entered by hand).
        /// </summary>
        EKPManuellEingestellt = EKPManuell
    }

    public enum PPSEinrichtungKalkSchema
    {

        /// <summary>
        /// Unbekannt is 0 and therefore the default value of this type.
        /// </summary>
        Unbekannt = 0,
        BilligsterAnbieter = 1,
        FesterAnbieter = 2,
        Lagerdurchschnitt = 3,
        Hauptlieferant = 4,
        MinimaleLieferzeit = 5,
        EKPDurchschnitt = 6,
        EKPManuell = 7,
        EKP = 8
    }
}
