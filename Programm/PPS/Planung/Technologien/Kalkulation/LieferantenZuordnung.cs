namespace PPS.Planung.Technologien.Kalkulation
{
    using global::WaWi.Artikel.Lieferantenkatalog;
    using global::Daten;

    /// <summary>
    /// Class to relate the Artikel or Artikel group of customers with a specific amount of Artikelsartikel/Supplier (Lieferantenkatalog)
    /// and their specific EKP and other stuff	relevant for the correct price calculations.
    /// </summary>
    public class LieferantenZuordnung
    {
        /// <summary>
        /// EKP
        /// </summary>
        public decimal Ekp;
        private decimal menge;
        /// <summary>
        /// The default true means a "from quantity" tier; false means "up to quantity". Both bounds
        /// are inclusive.
        /// </summary>
        private bool mengeAb = true;

        /// <summary>
        /// Katalogartikel (Zuordnung Artikel/Lieferant)
        /// </summary>
        public int KatalogartikelID;

        /// <summary>
        /// Lieferant
        /// </summary>
        public int LieferantID;

        /// <summary>
        /// CTor
        /// </summary>
        public LieferantenZuordnung()
        {
        }

        /// <summary>
        /// CTor
        /// </summary>
        /// <param name="LieferantID"></param>
        /// <param name="KatalogartikelID"></param>
        /// <param name="RabattID"></param>
        /// <param name="EKP"></param>
        public LieferantenZuordnung(int LieferantID, int KatalogartikelID, int RabattID, decimal EKP)
        {
            this.LieferantID = LieferantID;
            this.KatalogartikelID = KatalogartikelID;
            this.RabattID = RabattID;
            this.Ekp = EKP;
        }

        /// <summary>
        /// CTor
        /// </summary>
        /// <param name="LieferantID"></param>
        /// <param name="KatalogartikelID"></param>
        /// <param name="RabattID"></param>
        /// <param name="EKP"></param>
        /// <param name="MengeAb"></param>
        /// <param name="Menge"></param>
        public LieferantenZuordnung(int LieferantID, int KatalogartikelID, int RabattID, decimal EKP, bool MengeAb, decimal Menge)
            : this(LieferantID, KatalogartikelID, RabattID, EKP)
        {
            this.mengeAb = MengeAb;
            this.menge = Menge;
        }

        /// <summary>
        /// RabattID
        /// </summary>
        public int RabattID;

        /// <summary>
        /// Checks whether this supplier item is valid within given order quantity, or whether its staffeleintrag (order quantity quts) is not within given quantity. 
        /// </summary>
        /// <param name="PPSMenge"></param>
        /// <returns></returns>
        public bool GetStaffelPasst(decimal PPSMenge)
        {
            // A tier quantity of 0 means no tier, so the entry fits any quantity.
            if (this.menge == 0)
            {
                // keine Staffelboundary
                return true;
            }

            if (this.mengeAb)
            {
                // For example, a tier "from 100" fits an order of 100 or more.
                if (this.menge <= PPSMenge)
                {
                    return true;
                }
            }
            else if (!this.mengeAb)
            {
                // For example, a tier "up to 100" fits an order of 100 or less.
                if (this.menge >= PPSMenge)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Don't use the staffeleintrag anymore.
        /// </summary>
        public void SetStaffelPasst()
        {
            // Resetting the tier quantity to 0 makes GetStaffelPasst always return true
            // afterwards.
            this.menge = 0;
        }
    }
}
