/*
 * Holds one discount in memory that fits the IRabatt contract but reports no record ID, so ID is
 * always -1. The related article variant, catalog article, customer and supplier are each kept as
 * an object plus its ID. Setters store both, and getters load the object from the ID on first
 * access and keep it. Unit and quantity per price come from the catalog article first, then from
 * the article, then from defaults. The price sits in a six-slot list that Wert fills uniformly and
 * reads by the customer's price list.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace WaWi.Artikel.Rabatte {
    public class DummyRabatt : IRabatt {
        private RabattTyp rabattTyp = RabattTyp.FestpreisAbMenge;
        private WaWiBereich wawiBereich = WaWiBereich.EinkaufUndVerkauf;
        /// <summary>
        /// Six price slots, one per price list. Slot 0 is used when no valid customer ID is set;
        /// otherwise the customer's price list number picks the slot.
        /// </summary>
        private readonly decimal[] preisliste = new decimal[6];
        private Artikelstamm.Variante artikel;
        private Lieferantenkatalog.Lieferantenkatalog lieferantartikel;
        private Kunde kunde;
        private Lieferant lieferant;
        /// <summary>
        /// Price list of the current customer, or -1 with no customer. Only the Kunde setter
        /// changes it, together with kundenID.
        /// </summary>
        private int kundenpreisliste = -1;
        private ArtikelfaktorenInfo artikelfaktorenInfo;
        private string angebotnr = "";
        private bool kalkulationsperre = false;
        private decimal menge = 0;
        private decimal mMindestBestellwert;
        private int artikelID;
        private int kundenID;
        private int lieferantenartikelID;
        private int lieferantID;
        private int matEigenleistungID;
        private int techPosID;
        private int währungID;

        public Artikelstamm.Variante Artikel {
            get {
                // The variant is loaded once from a valid artikelID when nothing is cached. It
                // stays cached until the Artikel or VariantenID setter replaces or clears it.
                if (artikel == null && DatensatzToolkit.IsValidID(artikelID)) {
                    artikel = Artikelstamm.Variante.Load(artikelID);
                }
                return artikel;
            }
            set {
                artikel = value;
                artikelID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        public ZephirDate DateBis { get; set; }

        public ZephirDate DateVon { get; set; }

        public WaWiEinheit Einheit {
            get {
                // Calling the Katalogartikel getter makes it load the catalog object, so the field
                // read on the next line is filled. The same holds for Artikel and artikel below.
                if (Katalogartikel != null) {
                    return lieferantartikel.WaWiEinheit;
                }
                if (Artikel != null) {
                    return artikel.BasisArtikel.EkEinheit;
                }
                return WaWiEinheit.StandardEinheit;
            }
        }

        public Kunde Kunde {
            get {
                if (kunde == null && DatensatzToolkit.IsValidID(kundenID)) {
                    kunde = new Kunde(kundenID);
                }
                return kunde;
            }
            set {
                kunde = value;
                kundenID = DatensatzToolkit.GetNullSafeID(value);
                // Keeps the price list in step with the customer, so Wert reads this customer's
                // slot. With no customer it becomes -1.
                kundenpreisliste = kunde == null ? -1 : kunde.Preisliste;
            }
        }

        public Lieferant Lieferant {
            get {
                if (lieferant == null && DatensatzToolkit.IsValidID(lieferantID)) {
                    lieferant = new Lieferant(lieferantID);
                }
                return lieferant;
            }
            set {
                lieferant = value;
                lieferantID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        public Lieferantenkatalog.Lieferantenkatalog Katalogartikel {
            get {
                if (lieferantartikel == null && DatensatzToolkit.IsValidID(lieferantenartikelID)) {
                    lieferantartikel =
                      new Lieferantenkatalog.Lieferantenkatalog(lieferantenartikelID);
                }
                return lieferantartikel;
            }
            set {
                lieferantartikel = value;
                lieferantenartikelID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        public WertEinheit Lieferzeit { get; set; }

        #region IRabatt Member

        public RabattTyp RabattTyp {
            get {
                return rabattTyp;
            }
            set {
                rabattTyp = value;
            }
        }

        public WaWiBereich WaWiBereich {
            get {
                return wawiBereich;
            }
            set {
                wawiBereich = value;
            }
        }

        public bool KalkulationSperre {
            get {
                return kalkulationsperre;
            }
            set {
                kalkulationsperre = value;
            }
        }

        /// <summary>
        /// True for the three quantity-threshold types. Because the default type is
        /// FestpreisAbMenge, it is true until RabattTyp is changed.
        /// </summary>
        public bool RabattTypMengeAb {
            get {
                return rabattTyp == RabattTyp.NachlassFestAbMenge || rabattTyp == RabattTyp.RabattAbMenge || rabattTyp == RabattTyp.FestpreisAbMenge;
            }
        }

        public decimal[] Preisliste {
            get {
                return preisliste;
            }
        }

        public decimal Menge {
            get {
                return menge;
            }
            set {
                menge = value;
            }
        }

        public decimal MindestBestellwert {
            get {
                return mMindestBestellwert;
            }
            set {
                mMindestBestellwert = value;
            }
        }

        public decimal MengeProPreis {
            get {
                if (Katalogartikel != null) {
                    return lieferantartikel.MengeProPreis;
                }
                if (Artikel != null) {
                    // Only the Verkauf area uses the article's sales quantity. Every other area,
                    // including the default EinkaufUndVerkauf, uses the purchase quantity.
                    return wawiBereich == WaWiBereich.Verkauf ? artikel.BasisArtikel.VKMenge : artikel.BasisArtikel.EKMenge;
                }
                return 1;
            }
        }

        public decimal Wert {
            get {
                return DatensatzToolkit.IsValidID(kundenID) ? preisliste[kundenpreisliste] : preisliste[0];
            }
            // Writes the same value into all six slots. After Wert = 12.5, the getter returns 12.5
            // whichever price list the customer has.
            set {
                for (int i = 0; i < preisliste.Length; i++) {
                    preisliste[i] = value;
                }
            }
        }

        public int ArtikelID {
            get {
                return artikelID;
            }
        }

        public int ID {
            get {
                return -1;
            }
        }

        public int KatalogartikelID {
            get {
                return lieferantenartikelID;
            }
        }

        public int MatEigenleistungID {
            get {
                return matEigenleistungID;
            }
            set {
                matEigenleistungID = value;
            }
        }

        public int TechnologiePositionsID {
            get {
                return techPosID;
            }
            set {
                techPosID = value;
            }
        }

        public int VariantenID {
            // Stores only the ID and drops the cached article, so the next Artikel read loads the
            // new variant. ArtikelID returns the new value at once.
            set {
                artikelID = value;
                artikel = null;
            }
        }

        public int WährungID {
            get {
                return währungID;
            }
            set {
                währungID = value;
            }
        }

        public string AngebotNr {
            get {
                return angebotnr;
            }
            set {
                angebotnr = value;
            }
        }

        public ArtikelfaktorenInfo
          ArtikelfaktorenInfo(bool NeuLaden) {
            // The info is built from the catalog and variant IDs in effect at the first call and
            // is reused afterwards. Pass true to rebuild it after those IDs change.
            if (NeuLaden || artikelfaktorenInfo == null) {
                artikelfaktorenInfo = Rabatt.ArtikelfaktorenInfo(lieferantenartikelID, artikelID);
            }
            return artikelfaktorenInfo;
        }

        #endregion

        public override int GetHashCode() {
            // The hash combines quantity, type and the four record IDs. Prices, dates, unit and
            // currency do not affect it, so discounts that differ only there hash the same.
            return Rabatt.GetHash(menge, rabattTyp, artikelID, lieferantenartikelID, kundenID, lieferantID);
        }
    }
}
