namespace PPS.Planung.Technologien.Kalkulation
{
    using global::System;
    using global::Daten.Wawi;
    using global::Daten;
    using global::WindowsControlLibrary.SpecialControls.Einheiten;

    /// <summary>
    /// Zuschlagssatz für allgemeine Zuschläge.
    /// </summary>
    public class Zuschlagssatz
    {
        /// <summary>
        /// This starts as an empty string rather than null, but the setter accepts null.
        /// </summary>
        private string bezeichnung = "";
        private decimal satz;

        /// <summary>
        /// CTor
        /// </summary>
        public Zuschlagssatz()
        {
        }

        /// <summary>
        /// Satz in Prozent (ggf. auch negativ)
        /// </summary>
        public decimal Satz
        {
            get { return this.satz; }
            // The value is stored unchecked, so negative values act as discounts.
            set { this.satz = value; }
        }

        /// <summary>
        /// Bezeichnung
        /// </summary>
        public string Bezeichnung
        {
            get { return this.bezeichnung; }
            set { this.bezeichnung = value; }
        }
    }
}
