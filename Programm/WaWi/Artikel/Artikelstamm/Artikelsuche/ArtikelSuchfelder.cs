/*
 * Enumeration-like set of the fields an article search can target. Each field has a fixed number
 * and a translated display text, and lookup by number and the full list go through the EnumWrapper
 * base, given this type.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Artikelstamm.Artikelsuche
{
    public class ArtikelSuchfelder : EnumWrapper
    {
        /// <summary>
        /// The numbers 0 to 15 are consecutive and unique, and 0 stands for a search over all
        /// fields. Each text is translated once, when the static fields initialise, and stays fixed
        /// after that.
        /// </summary>
        public static readonly ArtikelSuchfelder AlleFelder = new ArtikelSuchfelder(0, Sprachtools.Translate("Alle Felder"));
        public static readonly ArtikelSuchfelder ArtikelNummer = new ArtikelSuchfelder(1, Sprachtools.Translate("Artikelnummer"));
        public static readonly ArtikelSuchfelder ArtikelNummer2 = new ArtikelSuchfelder(2, Sprachtools.Translate("Artikelnummer 2"));
        public static readonly ArtikelSuchfelder Bezeichnung = new ArtikelSuchfelder(3, Sprachtools.Translate("Bezeichnung"));
        public static readonly ArtikelSuchfelder Bezeichnung2 = new ArtikelSuchfelder(4, Sprachtools.Translate("Bezeichnung 2"));
        public static readonly ArtikelSuchfelder HerstellerNummer = new ArtikelSuchfelder(5, Sprachtools.Translate("Hersteller Art.-Nr."));
        public static readonly ArtikelSuchfelder Hersteller = new ArtikelSuchfelder(6, Sprachtools.Translate("Hersteller"));
        public static readonly ArtikelSuchfelder VariantenNummer = new ArtikelSuchfelder(7, Sprachtools.Translate("Varianten-Suffix"));
        public static readonly ArtikelSuchfelder Zeichnungsnr_Vers = new ArtikelSuchfelder(8, Sprachtools.Translate("Zchng.-Nr. / Vers."));
        public static readonly ArtikelSuchfelder Matchcode = new ArtikelSuchfelder(9, Sprachtools.Translate("Matchcode"));
        public static readonly ArtikelSuchfelder BarCode = new ArtikelSuchfelder(10, Sprachtools.Translate("Barcode"));
        public static readonly ArtikelSuchfelder Lieferant = new ArtikelSuchfelder(11, Sprachtools.Translate("Lieferant"));
        public static readonly ArtikelSuchfelder KundenartikelNr = new ArtikelSuchfelder(12, Sprachtools.Translate("Kundenartikel-Nr."));
        /// <summary>
        /// A combined search field, separate from Zeichnungsnr_Vers (8) and ArtikelNummer (1).
        /// </summary>
        public static readonly ArtikelSuchfelder ArtNr_Zeichnungsnr_Vers = new ArtikelSuchfelder(13, Sprachtools.Translate("Art.Nr./Zchng.Nr./Vers."));
        public static readonly ArtikelSuchfelder Kurztext = new ArtikelSuchfelder(14, Sprachtools.Translate("Kurztext"));
        public static readonly ArtikelSuchfelder Langtext = new ArtikelSuchfelder(15, Sprachtools.Translate("Langtext"));

        /// <summary>
        /// The constructor is private, so the sixteen static fields above are the only instances.
        /// The null third argument is passed unchanged to EnumWrapper.
        /// </summary>
        private ArtikelSuchfelder(int id, string bez)
            : base(id, bez, null) { }

        public static ArtikelSuchfelder GetByID(int val)
        {
            // Delegates to the base lookup with this type and casts the result to
            // ArtikelSuchfelder.
            return (ArtikelSuchfelder)GetByID(typeof(ArtikelSuchfelder), val);
        }

        public static ArtikelSuchfelder[] GetValues()
        {
            // The array cast succeeds only if the base returns an array created as
            // ArtikelSuchfelder[]; an object[] holding the same instances would throw
            // InvalidCastException.
            return (ArtikelSuchfelder[])GetValues(typeof(ArtikelSuchfelder));
        }
    }
}
