/*
 * Defines a fixed set of numbered field codes as a typed enumeration on top of
 * WindowsControlLibrary.Base.EnumWrapper, each code paired with a display label passed through the
 * program's translation helper. Each code is a static readonly instance built once through the
 * private constructor, so callers compare and pass these objects rather than raw integers. Lookup
 * by number and listing of all codes go through the base class's type-keyed static helpers, and
 * this class only adds the typed casts. The numbers are not contiguous and run from 1 to 255.
 */
namespace Datev
{
    /// <summary>
    /// The sole constructor is private, so the fields declared below are the only instances that
    /// can exist. No two fields here share an ID, so each number in the set belongs to exactly one
    /// instance.
    /// </summary>
    public class KennzifferOPOS : WindowsControlLibrary.Base.EnumWrapper
    {
        /// <summary>
        /// ID is the code number and Bez the already translated label. Both go straight to the base
        /// constructor, with null as its third argument.
        /// </summary>
        private KennzifferOPOS(int ID, string Bez)
            : base(ID, Bez, null)
        { }

        /// <summary>
        /// Passes this type so the base helper searches only among KennzifferOPOS values, then
        /// casts the result back. For example, 18 corresponds to the Postleitzahl field. The base
        /// helper decides what happens for a number with no declared field, such as 3.
        /// </summary>
        public static KennzifferOPOS GetByID(int Val)
        {
            return (KennzifferOPOS)GetByID(typeof(KennzifferOPOS), Val);
        }

        /// <summary>
        /// Asks the base helper for the values registered under this type and casts them to a typed
        /// array. The cast throws InvalidCastException unless the returned object's runtime type is
        /// KennzifferOPOS[].
        /// </summary>
        public static KennzifferOPOS[] GetValues()
        {
            return (KennzifferOPOS[])GetValues(typeof(KennzifferOPOS));
        }

        /// <summary>
        /// Each label is translated once, while the type's static fields are initialized. A later
        /// change of UI language therefore does not change the text these instances hold.
        /// </summary>
        public static readonly KennzifferOPOS Kontonummer = new KennzifferOPOS(1, WindowsControlLibrary.Globalization.Sprachtools.Translate("Konto"));
        public static readonly KennzifferOPOS Name = new KennzifferOPOS(2, WindowsControlLibrary.Globalization.Sprachtools.Translate("Name (Adressattyp Unternehmen)"));
        public static readonly KennzifferOPOS Kurzbezeichnung = new KennzifferOPOS(8, WindowsControlLibrary.Globalization.Sprachtools.Translate("Kurzbezeichnung"));
        /// <summary>
        /// Field names and labels do not always match. Land (9) carries the label "EU-Land", while
        /// NationalitätsKZ (20) carries "Land". Code that searches by label text must use the
        /// label, not the field name.
        /// </summary>
        public static readonly KennzifferOPOS Land = new KennzifferOPOS(9, WindowsControlLibrary.Globalization.Sprachtools.Translate("EU-Land"));
        public static readonly KennzifferOPOS UStIDNr = new KennzifferOPOS(10, WindowsControlLibrary.Globalization.Sprachtools.Translate("EU-UStID"));
        public static readonly KennzifferOPOS Anrede = new KennzifferOPOS(11, WindowsControlLibrary.Globalization.Sprachtools.Translate("Anrede"));
        public static readonly KennzifferOPOS Straße = new KennzifferOPOS(16, WindowsControlLibrary.Globalization.Sprachtools.Translate("Straße"));
        public static readonly KennzifferOPOS Postfach = new KennzifferOPOS(17, WindowsControlLibrary.Globalization.Sprachtools.Translate("Postfach"));
        public static readonly KennzifferOPOS Postleitzahl = new KennzifferOPOS(18, WindowsControlLibrary.Globalization.Sprachtools.Translate("Postleitzahl"));
        public static readonly KennzifferOPOS Ort = new KennzifferOPOS(19, WindowsControlLibrary.Globalization.Sprachtools.Translate("Ort"));
        public static readonly KennzifferOPOS NationalitätsKZ = new KennzifferOPOS(20, WindowsControlLibrary.Globalization.Sprachtools.Translate("Land"));
        /// <summary>
        /// Contact entries use 29, 33, 35 and 37, not consecutive numbers, so a loop over a numeric
        /// range would hit IDs with no field.
        /// </summary>
        public static readonly KennzifferOPOS Telefon = new KennzifferOPOS(29, WindowsControlLibrary.Globalization.Sprachtools.Translate("Telefon"));
        public static readonly KennzifferOPOS EMail = new KennzifferOPOS(33, WindowsControlLibrary.Globalization.Sprachtools.Translate("E-Mail"));
        public static readonly KennzifferOPOS URL = new KennzifferOPOS(35, WindowsControlLibrary.Globalization.Sprachtools.Translate("Internet"));
        public static readonly KennzifferOPOS Telefax = new KennzifferOPOS(37, WindowsControlLibrary.Globalization.Sprachtools.Translate("Fax"));
        /// <summary>
        /// Bank details repeat in five blocks of eleven numbers. Bankleitzahl n is 41 + 11 × (n −
        /// 1), Bankbezeichnung is that plus 1, Kontonummer plus 2, LänderKZ plus 3, IBAN plus 4 and
        /// SWIFT plus 6. For block 3 this gives 63, 64, 65, 66, 67 and 69. Offset 5 is unused in
        /// every block.
        /// </summary>
        public static readonly KennzifferOPOS Bankleitzahl1 = new KennzifferOPOS(41, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bankleitzahl 1"));
        public static readonly KennzifferOPOS Bankbezeichnung1 = new KennzifferOPOS(42, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bankbezeichnung 1"));
        public static readonly KennzifferOPOS BankKontonummer1 = new KennzifferOPOS(43, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bank-Kontonummer 1"));
        public static readonly KennzifferOPOS LänderKZ1 = new KennzifferOPOS(44, WindowsControlLibrary.Globalization.Sprachtools.Translate("Länderkennzeichen 1"));
        public static readonly KennzifferOPOS IBAN1 = new KennzifferOPOS(45, WindowsControlLibrary.Globalization.Sprachtools.Translate("IBAN-Nr. 1"));
        public static readonly KennzifferOPOS SWIFT1 = new KennzifferOPOS(47, WindowsControlLibrary.Globalization.Sprachtools.Translate("SWIFT-Code 1"));
        public static readonly KennzifferOPOS Bankleitzahl2 = new KennzifferOPOS(52, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bankleitzahl 2"));
        public static readonly KennzifferOPOS Bankbezeichnung2 = new KennzifferOPOS(53, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bankbezeichnung 2"));
        public static readonly KennzifferOPOS BankKontonummer2 = new KennzifferOPOS(54, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bank-Kontonummer 2"));
        public static readonly KennzifferOPOS LänderKZ2 = new KennzifferOPOS(55, WindowsControlLibrary.Globalization.Sprachtools.Translate("Länderkennzeichen 2"));
        public static readonly KennzifferOPOS IBAN2 = new KennzifferOPOS(56, WindowsControlLibrary.Globalization.Sprachtools.Translate("IBAN-Nr. 2"));
        public static readonly KennzifferOPOS SWIFT2 = new KennzifferOPOS(58, WindowsControlLibrary.Globalization.Sprachtools.Translate("SWIFT-Code 2"));
        public static readonly KennzifferOPOS Bankleitzahl3 = new KennzifferOPOS(63, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bankleitzahl 3"));
        public static readonly KennzifferOPOS Bankbezeichnung3 = new KennzifferOPOS(64, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bankbezeichnung 3"));
        public static readonly KennzifferOPOS BankKontonummer3 = new KennzifferOPOS(65, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bank-Kontonummer 3"));
        public static readonly KennzifferOPOS LänderKZ3 = new KennzifferOPOS(66, WindowsControlLibrary.Globalization.Sprachtools.Translate("Länderkennzeichen 3"));
        public static readonly KennzifferOPOS IBAN3 = new KennzifferOPOS(67, WindowsControlLibrary.Globalization.Sprachtools.Translate("IBAN-Nr. 3"));
        public static readonly KennzifferOPOS SWIFT3 = new KennzifferOPOS(69, WindowsControlLibrary.Globalization.Sprachtools.Translate("SWIFT-Code 3"));
        public static readonly KennzifferOPOS Bankleitzahl4 = new KennzifferOPOS(74, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bankleitzahl 4"));
        public static readonly KennzifferOPOS Bankbezeichnung4 = new KennzifferOPOS(75, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bankbezeichnung 4"));
        public static readonly KennzifferOPOS BankKontonummer4 = new KennzifferOPOS(76, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bank-Kontonummer 4"));
        public static readonly KennzifferOPOS LänderKZ4 = new KennzifferOPOS(77, WindowsControlLibrary.Globalization.Sprachtools.Translate("Länderkennzeichen 4"));
        public static readonly KennzifferOPOS IBAN4 = new KennzifferOPOS(78, WindowsControlLibrary.Globalization.Sprachtools.Translate("IBAN-Nr. 4"));
        public static readonly KennzifferOPOS SWIFT4 = new KennzifferOPOS(80, WindowsControlLibrary.Globalization.Sprachtools.Translate("SWIFT-Code 4"));
        public static readonly KennzifferOPOS Bankleitzahl5 = new KennzifferOPOS(85, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bankleitzahl 5"));
        public static readonly KennzifferOPOS Bankbezeichnung5 = new KennzifferOPOS(86, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bankbezeichnung 5"));
        public static readonly KennzifferOPOS BankKontonummer5 = new KennzifferOPOS(87, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bank-Kontonummer 5"));
        public static readonly KennzifferOPOS LänderKZ5 = new KennzifferOPOS(88, WindowsControlLibrary.Globalization.Sprachtools.Translate("Länderkennzeichen 5"));
        public static readonly KennzifferOPOS IBAN5 = new KennzifferOPOS(89, WindowsControlLibrary.Globalization.Sprachtools.Translate("IBAN-Nr. 5"));
        /// <summary>
        /// The label here is "SWIFT 5", not "SWIFT-Code 5" as in blocks 1 to 4, so it is looked up
        /// as a separate text by the translation helper.
        /// </summary>
        public static readonly KennzifferOPOS SWIFT5 = new KennzifferOPOS(91, WindowsControlLibrary.Globalization.Sprachtools.Translate("SWIFT 5"));
        /// <summary>
        /// After the bank blocks the numbers jump from 91 to 99. From there they run in small steps
        /// up to 136.
        /// </summary>
        public static readonly KennzifferOPOS Kundennummer = new KennzifferOPOS(99, WindowsControlLibrary.Globalization.Sprachtools.Translate("Kundennummer"));
        public static readonly KennzifferOPOS Sprache = new KennzifferOPOS(101, WindowsControlLibrary.Globalization.Sprachtools.Translate("Sprache"));
        public static readonly KennzifferOPOS Ansprechpartner = new KennzifferOPOS(102, WindowsControlLibrary.Globalization.Sprachtools.Translate("Ansprechpartner"));
        public static readonly KennzifferOPOS DiverseKonto = new KennzifferOPOS(105, WindowsControlLibrary.Globalization.Sprachtools.Translate("Diverse-Konto"));
        public static readonly KennzifferOPOS Währungssteuerung = new KennzifferOPOS(107, WindowsControlLibrary.Globalization.Sprachtools.Translate("Währungssteuerung"));
        /// <summary>
        /// Of the customer-side entries, 108, 110 and 111 carry "(Debitor)" in their labels. The
        /// label is the only place this side is recorded; nothing in the class groups them.
        /// </summary>
        public static readonly KennzifferOPOS Kreditlimit = new KennzifferOPOS(108, WindowsControlLibrary.Globalization.Sprachtools.Translate("Kreditlimit (Debitor)"));
        /// <summary>
        /// The field is named Zahlungskondition but its label is "Zahlungsbedingung", so the text
        /// shown to users differs from the member name.
        /// </summary>
        public static readonly KennzifferOPOS Zahlungskondition = new KennzifferOPOS(109, WindowsControlLibrary.Globalization.Sprachtools.Translate("Zahlungsbedingung"));
        public static readonly KennzifferOPOS FälligkeitInTagen = new KennzifferOPOS(110, WindowsControlLibrary.Globalization.Sprachtools.Translate("Fälligkeit in Tagen (Debitor)"));
        public static readonly KennzifferOPOS SkontoInProzent = new KennzifferOPOS(111, WindowsControlLibrary.Globalization.Sprachtools.Translate("Skonto in Prozent (Debitor)"));
        /// <summary>
        /// The Kreditoren entries pair a Ziel in days with a Skonto on consecutive numbers for
        /// slots 1, 2, 4 and 5. That gives 112/113, 114/115, 117/118 and 119/120.
        /// </summary>
        public static readonly KennzifferOPOS KreditorenZiel1 = new KennzifferOPOS(112, WindowsControlLibrary.Globalization.Sprachtools.Translate("Kreditoren-Ziel 1 Tg."));
        public static readonly KennzifferOPOS KreditorenSkonto1 = new KennzifferOPOS(113, WindowsControlLibrary.Globalization.Sprachtools.Translate("Kreditoren-Skonto 1"));
        public static readonly KennzifferOPOS KreditorenZiel2 = new KennzifferOPOS(114, WindowsControlLibrary.Globalization.Sprachtools.Translate("Kreditoren-Ziel 2 Tg."));
        public static readonly KennzifferOPOS KreditorenSkonto2 = new KennzifferOPOS(115, WindowsControlLibrary.Globalization.Sprachtools.Translate("Kreditoren-Skonto 2"));
        public static readonly KennzifferOPOS KreditorenZiel4 = new KennzifferOPOS(117, WindowsControlLibrary.Globalization.Sprachtools.Translate("Kreditoren-Ziel 4 Tg."));
        public static readonly KennzifferOPOS KreditorenSkonto4 = new KennzifferOPOS(118, WindowsControlLibrary.Globalization.Sprachtools.Translate("Kreditoren-Skonto 4"));
        public static readonly KennzifferOPOS KreditorenZiel5 = new KennzifferOPOS(119, WindowsControlLibrary.Globalization.Sprachtools.Translate("Kreditoren-Ziel 5 Tg."));
        public static readonly KennzifferOPOS KreditorenSkonto5 = new KennzifferOPOS(120, WindowsControlLibrary.Globalization.Sprachtools.Translate("Kreditoren-Skonto 5"));
        /// <summary>
        /// Mahnschlüssel shows the label "Mahnung". Further down, Lastschriftverfahren shows
        /// "Lastschrift", another field whose label is shorter than its name.
        /// </summary>
        public static readonly KennzifferOPOS Mahnschlüssel = new KennzifferOPOS(121, WindowsControlLibrary.Globalization.Sprachtools.Translate("Mahnung"));
        public static readonly KennzifferOPOS Kontoauszug = new KennzifferOPOS(122, WindowsControlLibrary.Globalization.Sprachtools.Translate("Kontoauszug"));
        /// <summary>
        /// The two dunning limits, an amount and a percentage, take 127 and 128, just ahead of the
        /// three rates.
        /// </summary>
        public static readonly KennzifferOPOS MahnlimitBetrag = new KennzifferOPOS(127, WindowsControlLibrary.Globalization.Sprachtools.Translate("Mahnlimit Betrag"));
        public static readonly KennzifferOPOS MahnlimitInProzent = new KennzifferOPOS(128, WindowsControlLibrary.Globalization.Sprachtools.Translate("Mahnlimit %"));
        /// <summary>
        /// The three dunning interest rates take the consecutive numbers 130 to 132.
        /// </summary>
        public static readonly KennzifferOPOS ZinssatzMahnung1 = new KennzifferOPOS(130, WindowsControlLibrary.Globalization.Sprachtools.Translate("Mahnzinssatz 1"));
        public static readonly KennzifferOPOS ZinssatzMahnung2 = new KennzifferOPOS(131, WindowsControlLibrary.Globalization.Sprachtools.Translate("Mahnzinssatz 2"));
        public static readonly KennzifferOPOS ZinssatzMahnung3 = new KennzifferOPOS(132, WindowsControlLibrary.Globalization.Sprachtools.Translate("Mahnzinssatz 3"));
        public static readonly KennzifferOPOS Lastschriftverfahren = new KennzifferOPOS(133, WindowsControlLibrary.Globalization.Sprachtools.Translate("Lastschrift"));
        /// <summary>
        /// Mandantenbank and Zahlungsträger use 135 and 136, the highest numbers before the last
        /// entry.
        /// </summary>
        public static readonly KennzifferOPOS Mandantenbank = new KennzifferOPOS(135, WindowsControlLibrary.Globalization.Sprachtools.Translate("Mandantenbank"));
        public static readonly KennzifferOPOS Zahlungsträger = new KennzifferOPOS(136, WindowsControlLibrary.Globalization.Sprachtools.Translate("Zahlungsträger"));
        /// <summary>
        /// 255 is the highest number in the set. Like the others it is only a value here; nothing
        /// in this class treats it differently from the other codes.
        /// </summary>
        public static readonly KennzifferOPOS Datensatzende = new KennzifferOPOS(255, WindowsControlLibrary.Globalization.Sprachtools.Translate("Datensatzende"));
    }
}
