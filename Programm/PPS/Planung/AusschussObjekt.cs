using WindowsControlLibrary.SpecialControls.Einheiten;


namespace PPS.Planung
{
    /// <summary>
    /// Ausschuss einer Rüst- und/oder Bearbeitungszeit, bestehend aus einem fixen Ausschuss und einer Ausschussquote.
    /// </summary>
    public class AusschussObjekt
    {
        private WertEinheit ausschussFix = null;
        private decimal ausschussQuote = 0.0m;

        /// <summary>
        /// Two objects with no fixed scrap count as equal in that part; the quota is compared
        /// exactly as a decimal.
        /// </summary>
        public bool IsIdentical(AusschussObjekt ao)
        {
            if (ao == null)
                return false;

            if (this.ausschussFix == null)
            {
                if (ao.ausschussFix != null)
                    return false;
            }
            else if (!this.ausschussFix.IsIdentical(ao.ausschussFix))
                return false;

            return (this.ausschussQuote == ao.ausschussQuote);
        }

        /// <summary>
        /// Starts with no fixed scrap (null) and a quota of zero.
        /// </summary>
        public AusschussObjekt()
        {
        }

        /// <summary>
        /// Copy-Konstruktor.
        /// </summary>
        /// <param name="ao">zu kopierendes Objekt.</param>
        public AusschussObjekt(AusschussObjekt ao)
        {
            // The fixed scrap is copied into a new WertEinheit, so changing the copy leaves the
            // source untouched; ao must not be null.
            if (ao.ausschussFix != null)
                this.ausschussFix = new WertEinheit(ao.ausschussFix);
            this.ausschussQuote = ao.ausschussQuote;
        }

        /// <summary>
        /// Getter/Setter für den fixen Ausschuss.
        /// </summary>
        public WertEinheit AusschussFix
        {
            get
            {
                return this.ausschussFix;
            }
            set
            {
                // Stores the given instance itself, so later changes by the caller show up here.
                this.ausschussFix = value;
            }
        }

        /// <summary>
        /// Getter/Setter für die Ausschußquote in Prozent.
        /// </summary>
        public decimal AusschussQuote
        {
            get
            {
                return this.ausschussQuote;
            }
            set
            {
                this.ausschussQuote = value;
            }
        }
    }
}
