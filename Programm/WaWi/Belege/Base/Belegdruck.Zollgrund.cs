namespace WaWi.Belege.Base {
    public partial class Belegdruck {
        /// <summary>
        /// Explicit values 0–4 fix each reason's number, so keep them unchanged.
        /// </summary>
        public enum Zollgrund{
            keiner = 0,
            Verkauf =1,
            Rücksendung=2,
            Muster=3,
            etc=4,
            // Belegart, aus der ein Zolldokument gedruckt wird (Belegdruck.Drucken); nur im Speicher, nirgends gelesen oder gespeichert
            Auftrag=5,
            Angebot=6,
            Bestellung=7
        }
    }
}
