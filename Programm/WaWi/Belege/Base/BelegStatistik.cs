/*
 * Stores the totals of a document as public decimal fields with no logic. Most values come in
 * pairs: one plain and one with the Gaeb suffix. Tax, cash discount and margin figures sit next to
 * gross and net totals. The per-tax-key amounts are kept in arrays. Callers fill and read these
 * fields directly.
 */
namespace WaWi.Belege.Base
{
    public class BelegStatistik
    {
        public decimal BruttoGesamtWert;
        public decimal BruttoGesamtWertGaeb;
        public decimal EkpTotal;
        public decimal EkpTotalGaeb;
        public decimal Marge;
        public decimal MargeGaeb;
        public decimal NettoGesamtWert;
        public decimal NettoGesamtWertGaeb;
        public decimal QStGewinnBasisBetrag;
        public decimal QStGewinnSteuerBetrag;
        public decimal QStGwStBasisBetrag;
        public decimal QStGwStSteuerBetrag;
        public decimal QStMwStBasisBetrag;
        public decimal QStMwStSteuerBetrag;
        public decimal RohGesamtWertBrutto;
        public decimal RohGesamtWertBruttoGaeb;
        public decimal RohGesamtWertNetto;
        public decimal RohGesamtWertNettoGaeb;
        public decimal Rohgewinn;
        public decimal RohgewinnGaeb;
        public decimal Skontiert1;
        public decimal Skontiert1Gaeb;
        public decimal Skontiert2;
        public decimal Skontiert2Gaeb;
        public decimal Skontobetrag1;
        public decimal Skontobetrag1Gaeb;
        public decimal Skontobetrag2;
        public decimal Skontobetrag2Gaeb;
        public decimal SteuerBetrag;
        public decimal SteuerBetragGaeb;
        /// <summary>
        /// Each per-tax-key array has exactly three entries, so only indexes 0 to 2 are valid. A
        /// larger index throws IndexOutOfRangeException. The Gaeb arrays have separate variants
        /// with and without the OhneKurs suffix.
        /// </summary>
        public decimal[] StSchlGesamtWert = new decimal[3];
        public decimal[] StSchlGesamtWertGaeb = new decimal[3];
        public decimal[] StSchlGesamtWertGaebOhneKurs = new decimal[3];
        public decimal[] StSchlSteuerBetrag = new decimal[3];
        public decimal[] StSchlSteuerBetragGaeb = new decimal[3];
        public decimal[] StSchlSteuerBetragGaebOhneKurs = new decimal[3];

    }
}
