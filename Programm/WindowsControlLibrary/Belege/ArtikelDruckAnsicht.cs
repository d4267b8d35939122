/*
 * Defines the print options for article positions on documents as a closed set of bit-flag values.
 * Each option instance carries one power-of-two ID and a translated label. Combinations travel as
 * plain ints through the two implicit conversions: a combined mask becomes an unregistered
 * instance labelled "combined", and IsFlagSet tests one option against it with a bitwise AND. For
 * display, BelegSpezifischeBezeichnungIntern swaps the label of some options by document type, and
 * the two public label methods wrap it. A null result there means the option is not offered for
 * that document type.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Belege
{
    public class ArtikelDruckAnsicht : EnumWrapper
    {
        /// <summary>
        /// Bit 30 lies above the highest option bit 0x1000_0000 (Abmaße), so it can share one mask
        /// with the options below without clashing with any of them.
        /// </summary>
        public const int DruckflagsInPosÜbertragungAusstehend = 0x4000_0000;
        /// <summary>
        /// Two-argument form used by every listed option; it passes AutoAdd true on to the base.
        /// </summary>
        private ArtikelDruckAnsicht(int ID, string Bez)
            : this(ID, Bez, true)
        { }

        /// <summary>
        /// AutoAdd false is used for the empty mask, for masks converted from an int and for the
        /// copies relabelled per document type.
        /// </summary>
        private ArtikelDruckAnsicht(int ID, string Bez, bool AutoAdd)
            : base(ID, Bez, AutoAdd)
        { }

        public static ArtikelDruckAnsicht GetByID(int Val)
        { return (ArtikelDruckAnsicht)GetByID(typeof(ArtikelDruckAnsicht), Val); }

        public static ArtikelDruckAnsicht[] GetValues()
        { return (ArtikelDruckAnsicht[])GetValues(typeof(ArtikelDruckAnsicht)); }

        /// <summary>
        /// Every ID is a distinct single bit, so any set of options ORs into one int and is read
        /// back with IsFlagSet. The declaration order is not ascending by bit; 65536 sits between
        /// 32 and 256.
        /// </summary>
        public static readonly ArtikelDruckAnsicht 
            Kurztext = new ArtikelDruckAnsicht(1, Sprachtools.Translate("Kurztext")), 
            Langtext = new ArtikelDruckAnsicht(2, Sprachtools.Translate("Langtext")), 
            Bild = new ArtikelDruckAnsicht(4, Sprachtools.Translate("Bild")),
            Bezeichnung2 = new ArtikelDruckAnsicht(8, Sprachtools.Translate("Bezeichnung 2")),
            DruckUnterdrücken = new ArtikelDruckAnsicht(16, Sprachtools.Translate("Unterdrücken")), 
            Artikelnummer = new ArtikelDruckAnsicht(32, Sprachtools.Translate("Artikelnummer")), 
            Artikelnummer2 = new ArtikelDruckAnsicht(65536, Sprachtools.Translate("Artikelnummer 2")), 
            Bestellnummer = new ArtikelDruckAnsicht(256, Sprachtools.Translate("Bestellnummer Art.")), 
            QuellzeileBD = new ArtikelDruckAnsicht(128, Sprachtools.Translate("Quellzeile + BD")), 
            Kundenposition = new ArtikelDruckAnsicht(512, Sprachtools.Translate("Kundenauftrag")),
            Fälligkeitsdatum = new ArtikelDruckAnsicht(1024, Sprachtools.Translate("Fällig am")),
            Fälligkeitsdatum2 = new ArtikelDruckAnsicht(32768, Sprachtools.Translate("Fälligkeitsdatum2")),
            Zusammenhalten = new ArtikelDruckAnsicht(64, Sprachtools.Translate("Zusammenhalten")), 
            Projekt = new ArtikelDruckAnsicht(2048, Sprachtools.Translate("Projekt/Aufgabe")),
            Objekt = new ArtikelDruckAnsicht(4096, Sprachtools.Translate("Objektbez.")), 
            Lieferanschrift = new ArtikelDruckAnsicht(8192, Sprachtools.Translate("Lieferanschrift")), 
            Versand = new ArtikelDruckAnsicht(524288, Sprachtools.Translate("Versand")), 
            Seriennummern = new ArtikelDruckAnsicht(16384, Sprachtools.Translate("S/N+C/N+Z/N")), 
            Zeichnungsnummer = new ArtikelDruckAnsicht(131072, Sprachtools.Translate("Stamm-Z/N")), 
            ZugeordneterGeschäftspartner = new ArtikelDruckAnsicht(262144, Sprachtools.Translate("Geschäftspartner")), 
            Angebotsnummer = new ArtikelDruckAnsicht(1048576, Sprachtools.Translate("Angebotsnr.")), 
            Teillieferung = new ArtikelDruckAnsicht(2097152, Sprachtools.Translate("Teillieferung")), 
            Kundenartikelnummer = new ArtikelDruckAnsicht(4194304, Sprachtools.Translate("Kunden Art. Nr.")), 
            QuellzeileLT = new ArtikelDruckAnsicht(8388608, Sprachtools.Translate("Quellzeile + LT")), 
            PositionsgewichtGesamt = new ArtikelDruckAnsicht(16777216, Sprachtools.Translate("Gesamtgewicht")),
            Proformabezug = new ArtikelDruckAnsicht(33554432, Sprachtools.Translate("Proformabezug")),
            PositionsgewichtEinzel = new ArtikelDruckAnsicht(67108864, Sprachtools.Translate("Einzelgewicht")),
            MHD = new ArtikelDruckAnsicht(134217728,Sprachtools.Translate("MHD")),
            Abmaße = new ArtikelDruckAnsicht(268435456, Sprachtools.Translate("Abmaße"));

        /// <summary>
        /// Keine Zusatzzeile: die Position nur in ihren Spalten. Die leere Maske 0 (alle Bits bis 0x1000_0000 sind
        /// Optionen); Startwert neuer Belege und Belegtyp-Druckparameter, nicht in der Optionsliste (AutoAdd false).
        /// </summary>
        public static readonly ArtikelDruckAnsicht SpaltenAnsicht = new ArtikelDruckAnsicht(0, Sprachtools.Translate("Spaltenansicht"), false);
           
        /// <summary>
        /// A null option converts to 0, the same as SpaltenAnsicht, so IsFlagSet(null) is always
        /// false.
        /// </summary>
        public static implicit operator int(ArtikelDruckAnsicht A)
        {
            return A == null ? 0 : A.ID;
        }

        /// <summary>
        /// Wraps any mask in a new unregistered instance, e.g. Kurztext | Bild = 1 | 4 = 5. Each
        /// call makes a fresh object, so two such values with equal masks are distinct instances
        /// sharing one ID.
        /// </summary>
        public static implicit operator ArtikelDruckAnsicht(int A)
        {
            return new ArtikelDruckAnsicht(A, "combined", false);
        }

        /// <summary>
        /// Original must not be null. Returns an unregistered copy with the same ID and the label
        /// for that document type. It returns null where the option does not apply, e.g.
        /// Kundenartikelnummer on a purchase document.
        /// </summary>
        public static ArtikelDruckAnsicht ArtikelDruckAnsichtMitBelegSpezifischeBezeichnung(ArtikelDruckAnsicht Original, BelegTyp Belegtyp)
        {
            var Bez = Original.BelegSpezifischeBezeichnungIntern(Belegtyp);
            return Bez == null ? null : new ArtikelDruckAnsicht(Original.ID, Bez, false);
        }

        /// <summary>
        /// Same lookup, but returns only the text, passed through Sprachtools.TranslateVar; a null
        /// result is passed on unchanged.
        /// </summary>
        public string BelegSpezifischeBezeichnung(BelegTyp BelegTyp)
        {
            var Bez = BelegSpezifischeBezeichnungIntern(BelegTyp);
            return Bez == null ? null : Sprachtools.TranslateVar(Bez);
        }

        /// <summary>
        /// Options not handled below keep the label given at construction (Bezeichnung), as does
        /// Proformabezug on invoice or credit documents.
        /// </summary>
        string BelegSpezifischeBezeichnungIntern(BelegTyp BelegTyp)
        {
            if (this == Fälligkeitsdatum)
            {
                // Example: Fälligkeitsdatum reads "Gültig bis" on an Angebot or Preisanfrage and
                // "Liefertermin" on every other type.
                if (BelegTyp == BelegTyp.Angebot || BelegTyp == BelegTyp.Preisanfrage)
                    return Sprachtools.Translate("Gültig bis");
                return Sprachtools.Translate("Liefertermin");
            }
            else if (this == Fälligkeitsdatum2)
            {
                // Only these six document types get a label for the second date; for every other
                // type the result is null and the option is dropped.
                switch (BelegTyp)
                {
                    case BelegTyp.Angebot:
                    case BelegTyp.Preisanfrage:
                        return Sprachtools.Translate("Liefertermin");
                    case BelegTyp.Auftrag:
                    case BelegTyp.Bestellung:
                        return Sprachtools.Translate("bestätigt zum");
                    case BelegTyp.AbrufAuftrag:
                    case BelegTyp.AbrufBestellung:
                        return Sprachtools.Translate("Ablaufdatum");
                    default:
                        return null;
                }
            }
            else if (this == ZugeordneterGeschäftspartner)
            {
                // Purchase documents label the assigned partner "Für Kunde", all others "Bestellen
                // bei".
                if (BelegTypen.IstEinkaufbeleg(BelegTyp))
                    return Sprachtools.Translate("Für Kunde");
                return Sprachtools.Translate("Bestellen bei");
            }
            else if (this == Angebotsnummer)
            {
                // Purchase documents show "Angebotsnr.", all others "Anfragenr.".
                if (BelegTypen.IstEinkaufbeleg(BelegTyp))
                    return Sprachtools.Translate("Angebotsnr.");
                return Sprachtools.Translate("Anfragenr.");
            }
            else if (ID == (int)Lieferanschrift)
            {
                // This branch and the ones after it compare by ID rather than by instance, so they
                // also match a value built from an int. The six return document types label the
                // address "Absender".
                if (BelegTyp == BelegTyp.Warenrückgabe ||
                    BelegTyp == BelegTyp.Warenrücknahme ||
                    BelegTyp == BelegTyp.RückgabeauftragHB ||
                    BelegTyp == BelegTyp.RückgabeauftragFB ||
                    BelegTyp == BelegTyp.RücknahmeauftragHB ||
                    BelegTyp == BelegTyp.RücknahmeauftragFB)
                    return Sprachtools.Translate("Absender");
                return Sprachtools.Translate("Lieferanschrift");
            }
            else if (ID == (int)Kundenposition)
            {
                // Bestellung and Beistelllieferschein show this reference as "Ref. Lieferant"
                // instead of "Kundenauftrag".
                if (BelegTyp == BelegTyp.Bestellung || BelegTyp == BelegTyp.Beistelllieferschein)
                    return Sprachtools.Translate("Ref. Lieferant");
                return Sprachtools.Translate("Kundenauftrag");
            }
            else if (ID == (int)Kundenartikelnummer)
            {
                // Returns null on purchase documents, so the option is hidden there.
                if (BelegTypen.IstEinkaufbeleg(BelegTyp))
                    return null;
                return Sprachtools.Translate("Kunden Art. Nr.");
            }
            else if (ID == (int)Proformabezug)
            {
                // Proformabezug is offered only on invoice and credit documents; elsewhere it gets
                // null.
                if (!BelegTypen.IstRechnungsbeleg(BelegTyp) && !BelegTypen.IstGutschriftbeleg(BelegTyp))
                    return null;
                return Bezeichnung;
            }
            else return Bezeichnung;
        }

        /// <summary>
        /// ANDs this mask with the given option's ID. Example: mask 5 with Bild (4) gives 4, which
        /// is true; with Langtext (2) it gives 0, which is false.
        /// </summary>
        public bool IsFlagSet(ArtikelDruckAnsicht ArtikelDruckAnsicht)
        { return (ID & ArtikelDruckAnsicht) != 0; }
    }
}
