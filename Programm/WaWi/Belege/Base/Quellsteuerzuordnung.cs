using DatabaseLibrary;
using FiBuModul.Base;
using FiBuModul.Steuerschlüssel;
using WindowsControlLibrary.Belege;

namespace WaWi.Belege.Base
{
    /// <summary>
    /// Eine Liste dieser dient zur Ermittlung, ob für einen Beleg, in dem Quellensteuer abgezogen wurde, die Steuerschlüssel für Gewinn, Mwst und Gwst schon zugeordnet sind.
    /// </summary>
    public class Quellsteuerzuordnung
    {
        /// <summary>
        /// Initialisiert eine neue istanz der <see cref="Quellsteuerzuordnung"/>-Klasse.
        /// </summary>
        public Quellsteuerzuordnung(decimal QuellensteuerBetrag, IKontoInterface Quellensteuerkonto, bool Verkauf, SchlüsselArt Art, Steuerschlüssel QStSchlüssel, string OrtName, int OrtID, decimal Basisbetrag)
        {
            // Only one of the three key fields is set, chosen by the ID of Art. The other two stay
            // null, and all three stay null if Art matches none of the three withholding kinds.
            QStArt          = Art;
            IstVerkauf      = Verkauf;
            BasisBetrag     = Basisbetrag;
            Betrag          = QuellensteuerBetrag;
            Konto           = Quellensteuerkonto;
            // Read from Konto right away, so Quellensteuerkonto must not be null.
            KontoID         = Konto.ID;
            this.OrtName    = OrtName;
            this.OrtID      = OrtID;
            // Kinds are compared by ID, not by reference, so an equal kind from another instance
            // still matches.
            if (QStArt.ID == SchlüsselArt.QuellensteuerGewinn.ID)
                QStGewinn = QStSchlüssel;
            else if (QStArt.ID == SchlüsselArt.QuellensteuerMwSt.ID)
                QStMwSt = QStSchlüssel;
            else if (QStArt.ID == SchlüsselArt.QuellensteuerGwSt.ID)
                QStGwSt = QStSchlüssel;
        }

        /// <summary>
        /// Das Konto.
        /// </summary>
        public IKontoInterface Konto;
        /// <summary>
        /// Der Gewinn-Schlüssel.
        /// </summary>
        public Steuerschlüssel QStGewinn;
        /// <summary>
        /// Der MwSt-Schlüssel.
        /// </summary>
        public Steuerschlüssel QStMwSt;
        /// <summary>
        /// Der GwSt-Schlüssel.
        /// </summary>
        public Steuerschlüssel QStGwSt;
        /// <summary>
        /// Was ist der Grund für den Quellensteuerabzug.
        /// </summary>
        public SchlüsselArt QStArt;
        /// <summary>
        /// Gibt an obs sich um einen Verkauf handelt.
        /// </summary>
        public bool IstVerkauf;
        /// <summary>
        /// Der Betrag, von welchem die Quellensteuer berechnet wird.
        /// </summary>
        public decimal BasisBetrag;
        /// <summary>
        /// Der Betrag, welcher abgezogen wird.
        /// </summary>
        public decimal Betrag;
        /// <summary>
        /// Die Konto-ID.
        /// </summary>
        public int KontoID;
        /// <summary>
        /// Der overwrite-Name des Ortes.
        /// </summary>
        public string OrtName = "";
        /// <summary>
        /// Die Orts-ID.
        /// </summary>
        public int OrtID;
    }
}
