/*
 * Two plain data holders with no behaviour of their own. DruckBelegInfo, visible only inside the
 * assembly, carries a document's type, dates, numbers, pro-forma amount and currency short name.
 * Steuerdatensatz carries one tax line: rate, amounts, a receipt-print flag with its abbreviation,
 * and a key number.
 */
using System.Windows.Forms;
using DatabaseLibrary;
using WindowsControlLibrary.Belege;

namespace Daten.Wawi.Belege.Base
{
    internal class DruckBelegInfo
    {
        #region Konstrukturen

        public DruckBelegInfo()
        {
        }

        #endregion Konstrukturen

        #region Eigenschaften

        public BelegTyp BelegTyp { get; set; }
        public ZephirDate Belegdatum { get; set; }
        public ZephirDate Faelligkeitsdatum { get; set; }
        public long Belegnummer { get; set; }
        /// <summary>
        /// Defaults to an empty string rather than null; the other values start at their type
        /// defaults.
        /// </summary>
        public string Belegnummer2 { get; set; } = string.Empty;
        public decimal Proformabetrag { get; set; }
        /// <summary>
        /// This is a public field, not a property, so anything that reads only properties through
        /// reflection does not see it.
        /// </summary>
        public string WährungKurzbezeichnung;

        #endregion Eigenschaften
    }

    public class Steuerdatensatz
    {
        #region konstruktoren

        /// <summary>
        /// Sets all six properties from the arguments without checks.
        /// </summary>
        public Steuerdatensatz(decimal steuersatz, bool bondruck, string bondruckAbkürzung, decimal steuerBetrag, decimal steuerGesamtbetrag, int stSchlNr)
        {
            this.Steuersatz = steuersatz;
            this.Bondruck = bondruck;
            this.Bondruckabkürzung = bondruckAbkürzung;
            this.Steuerbetrag = steuerBetrag;
            this.Steuergesamtbetrag = steuerGesamtbetrag;
            this.StSchlNr = stSchlNr;
        }

        #endregion
        #region Eigenschaften

        public bool Bondruck { get; set; }
        public decimal Steuerbetrag { get; set; }
        public decimal Steuergesamtbetrag { get; set; }
        public decimal Steuersatz { get; set; }
        public int StSchlNr { get; set; }
        public string Bondruckabkürzung { get; set; }
        #endregion Eigenschaften
    }
}
