using System;

namespace PPS.Planung.Technologien.Kalkulation
{
    /// <summary>
    /// Welchen "Bearbeitungsstand" hat die Technologie bzw. eine in KalkHF geöffnete Technologie-Version?
    /// </summary>
    public enum KalkFormModus
    {
        /// <summary>
        /// NurAnzeigen is 0, so an unset value of this type means NurAnzeigen.
        /// </summary>
        NurAnzeigen,
        WarnenBeiNeuerKalkulation,
        KalkulierenErlauben,
        KalkulierenUndStatusänderungErlauben
    }
}
