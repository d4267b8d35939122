/*
 * Carries the values of one GAEB-related position, such as amounts, prices, rebates and the IDs
 * that link it to a document and a purchase position, as public fields. On construction it
 * captures the current database connection. SchlussrechnungsbetragMengeSpeichernInABRoderSTv later
 * uses that connection to write back the final-invoice total, the installment quantity and the
 * installment value. Callers must set ABRPositonsID and these values before calling it.
 */
using WindowsControlLibrary.Belege;
using DatabaseLibrary.Base;
using WaWi.Belege;
using WaWi.Belege.Interfaces;
using DatabaseLibrary;

namespace WaWi.Belege.Base
{
    public class GaebPosition
    {
        public BelegTyp Belegtyp;
        public TypSchlüssel Schlüssel;
        /// <summary>
        /// Taken from DbConnection.Current when the object is created. Later changes to the current
        /// connection do not affect this instance.
        /// </summary>
        DbConnection dbConn;
        public ZephirDate BelegDatum;
        public decimal Abschlagsmenge;
        public decimal Abschlagswert;
        public decimal Belegrabatt;
        public decimal EinzelpreisRabattiert;
        public decimal Energiekonstenzuschlag;
        public decimal Gesamtpreis;
        public decimal GesamtpreisSchlussrechnung;
        public decimal GesamtpreisNetto;
        /// <summary>
        /// Reads the negated net total; the setter negates the given value before storing it, so
        /// writing and then reading back returns the same value.
        /// </summary>
        public decimal GesamtpreisNettoNegativ
        {
            get
            {
                // Example: GesamtpreisNetto 100 reads as -100 here.
                return GesamtpreisNetto * -1;
            }
            set
            {
                GesamtpreisNetto = value * -1;
            }
        }
        public decimal gesamtpreisNettoGaeb;
        /// <summary>
        /// Wraps the public field gesamtpreisNettoGaeb without adding logic, so the field and the
        /// property always hold the same value.
        /// </summary>
        public decimal GesamtpreisNettoGaeb
        {
            get
            {
                return gesamtpreisNettoGaeb;
            }
            set
            {
                gesamtpreisNettoGaeb = value;
            }
        }
        public decimal Menge;
        public decimal Prozent;
        public int ABRBelegID;
        public int ABRPositonsID;
        public int BestellungartikelPositonenID;
        public long BelegNummer;
        public string BelegNummerText;
        /// <summary>
        /// Konstruktor .
        /// </summary>
        public GaebPosition()
        {
            dbConn = DbConnection.Current;
        }

        public void SchlussrechnungsbetragMengeSpeichernInABRoderSTv() {
            // Updates einkaufartikelpositionen where EinkaufArtikelPositionenID equals
            // ABRPositonsID. Any of the three written values that was never assigned is written as
            // 0.
            dbConn.UpdateValues("einkaufartikelpositionen", "EinkaufArtikelPositionenID=" + ABRPositonsID.ToString(),
                new Parameter("fpGesamtpreisSchlussrechnung", GesamtpreisSchlussrechnung), 
                new Parameter("fpAbschlagMenge", Abschlagsmenge ), 
                new Parameter("fpAbschlagsWert", Abschlagswert));
        }
    }
}
