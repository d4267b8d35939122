namespace Daten
{
    /// <summary>
    /// QR-Code eines Belegs (aus dem UBL-2.1-XML-Export gelesen) als Bild für den Belegdruck.
    /// </summary>
    public class QRKodierung
    {
        /// <summary>
        /// Bilddaten des QR-Codes; der Belegdruck legt sie in die Tabelle DruckBelegStamm (Spalte blobBild).
        /// </summary>
        public byte[] BildListe { get; set; }
    }
}
