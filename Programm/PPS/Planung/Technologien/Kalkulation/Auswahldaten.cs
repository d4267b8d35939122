/*
 * Holds three calculation choices (basis, procedure and time reference) as plain get/set
 * properties over private fields. Nothing here validates the values or sets defaults beyond each
 * enum's zero value.
 */
using PPS.Enumerations;

namespace PPS.Planung.Technologien.Kalkulation
{
    public class Auswahldaten
    {
        #region backing fields

        /// <summary>
        /// Each field keeps its enum's default until a caller assigns it, and no check is made that
        /// an assigned value is a defined member.
        /// </summary>
        private KalkBasis kalkulationsbasis;
        private Kalkulationsverfahren kalkulationsverfahren;
        private Kalkulationszeitbezug kalkulationszeitbezug;

        #endregion

        #region properties

        public KalkBasis Kalkulationsbasis
        {
            get { return this.kalkulationsbasis; }
            set { this.kalkulationsbasis = value; }
        }
        public Kalkulationsverfahren Kalkulationsverfahren
        {
            get { return this.kalkulationsverfahren; }
            set { this.kalkulationsverfahren = value; }
        }

        public Kalkulationszeitbezug Kalkulationszeitbezug
        {
            get { return this.kalkulationszeitbezug; }
            set { this.kalkulationszeitbezug = value; }
        }

        #endregion 
    }
}
