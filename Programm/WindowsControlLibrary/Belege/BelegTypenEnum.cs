/*
 * Defines a fixed set of document-type instances, one per BelegTyp value, each with a translated
 * singular label, a plural label and a gender letter that picks German article and adjective
 * forms. Only the static readonly fields create instances, at type initialization. Callers reach
 * an instance by field, by numeric ID or BelegTyp through the EnumWrapper lookups, or by the
 * BelegTyp name string. GetEKBelege and GetVKBelege filter the full set into purchase and sales
 * lists, and the QuickSort helpers order such lists by their plural label. BelegTypenEnumDeutsch
 * repeats the same IDs with untranslated German literals and offers only ID lookup.
 */
using System.Collections.Generic;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Belege {
    public class BelegTypenEnum : EnumWrapper {
        /// <summary>
        /// Gender letter: 'm' and 'f' select the masculine and feminine forms in EinString and
        /// NeuString; any other letter, such as the 's' given to Angebot, falls through to the
        /// neuter forms.
        /// </summary>
        private char gender;
        /// <summary>
        /// Plural label as already passed through Sprachtools.Translate by the field initializers;
        /// Plural passes it through Sprachtools.TranslateVar again on every read.
        /// </summary>
        private string plural;
        public string Plural { get { return Sprachtools.TranslateVar(plural); } }
        /// <summary>
        /// Indefinite article matching the gender: 'm' gives "einen", 'f' gives "eine", anything
        /// else gives "ein"; the chosen word is passed through Sprachtools.Translate on every read.
        /// </summary>
        public string EinString { get {
                if (gender == 'm')
                    return Sprachtools.Translate("einen");
                if (gender == 'f')
                    return Sprachtools.Translate("eine");
                return Sprachtools.Translate("ein");
            } }
        /// <summary>
        /// Adjective form paired with EinString, so Auftrag ('m') yields "einen" + "neuen" and
        /// Angebot ('s') yields "ein" + "neues".
        /// </summary>
        public string NeuString { get {
                if (gender == 'm')
                    return Sprachtools.Translate("neuen");
                if (gender == 'f')
                    return Sprachtools.Translate("neue");
                return Sprachtools.Translate("neues");
            } }
        /// <summary>
        /// Casts the base ID back to the enum; the constructor stored (int)Typ as that ID, so the
        /// BelegTyp passed in comes back out unchanged.
        /// </summary>
        public BelegTyp BelegTyp { get { return (BelegTyp)ID; } }

        /// <summary>
        /// Private, so the static readonly fields below are the only instances; the BelegTyp
        /// becomes the base ID, Bez the base label, and the third base argument is null.
        /// </summary>
        private BelegTypenEnum(BelegTyp Typ, string Bez, string Plural, char Gender)
              : base((int)Typ, Bez, null) {
            plural = Plural;
            gender = Gender;
        }

        /// <summary>
        /// Converts the enum to its int value and delegates to the int overload.
        /// </summary>
        public static BelegTypenEnum GetByID(BelegTyp Typ) {
            return GetByID((int)Typ);
        }
        /// <summary>
        /// Looks up under this class's type; the as cast yields null instead of throwing if the
        /// base returns an object that is not a BelegTypenEnum.
        /// </summary>
        public static BelegTypenEnum GetByID(int Val) {
            return GetByID(typeof(BelegTypenEnum), Val) as BelegTypenEnum;
        }

        /// <summary>
        /// Matches against the BelegTyp enum name, not the field name or the label, using
        /// case-sensitive ordinal string equality; e.g. "GutschriftEK" finds Eingangsgutschrift,
        /// while "Eingangsgutschrift" or "gutschriftEK" match nothing.
        /// </summary>
        public static BelegTypenEnum GetByBelegtyp(string Belegtyp) {
            foreach (BelegTypenEnum btyp in GetValues()) {
                if (btyp.BelegTyp.ToString() == Belegtyp)
                    return btyp;
            }
            // No match, including a null argument, yields AlleBelege rather than null, so a miss
            // looks the same to the caller as asking for "Unknown".
            return AlleBelege;
        }

        /// <summary>
        /// Returns this class's registered instances from the base lookup; the as cast gives null
        /// if the base result is not a BelegTypenEnum[].
        /// </summary>
        public static BelegTypenEnum[] GetValues() {
            return GetValues(typeof(BelegTypenEnum)) as BelegTypenEnum[];
        }

        /// <summary>
        /// Builds a new array on each call, in GetValues order, keeping the types
        /// BelegTypen.IstEinkaufbeleg accepts but dropping AbrufBestellung and Stornobestellung
        /// even when that check accepts them.
        /// </summary>
        public static BelegTypenEnum[] GetEKBelege() {
            List<BelegTypenEnum> typen = new List<BelegTypenEnum>();
            foreach (var typ in GetValues()) {
                if (BelegTypen.IstEinkaufbeleg(typ.BelegTyp) && typ.ID != (int)BelegTyp.AbrufBestellung && typ.ID != (int)BelegTyp.Stornobestellung)
                    typen.Add(typ);
            }
            return typen.ToArray();
        }
        /// <summary>
        /// Sales counterpart of GetEKBelege: keeps what BelegTypen.IstVerkaufbeleg accepts and
        /// drops AbrufAuftrag and Stornoauftrag, again as a new array in GetValues order.
        /// </summary>
        public static BelegTypenEnum[] GetVKBelege() {
            List<BelegTypenEnum> typen = new List<BelegTypenEnum>();
            foreach (var typ in GetValues()) {
                if (BelegTypen.IstVerkaufbeleg(typ.BelegTyp) && typ.ID != (int)BelegTyp.AbrufAuftrag && typ.ID != (int)BelegTyp.Stornoauftrag)
                    typen.Add(typ);
            }
            return typen.ToArray();
        }

        /// <summary>
        /// Copies the array into a new list first, so the caller's array is never reordered and a
        /// fresh array is returned even for zero or one element.
        /// </summary>
        public static BelegTypenEnum[] QuickSortArrayAlphabetisch(BelegTypenEnum[] Input) {
            List<BelegTypenEnum> Typen = new List<BelegTypenEnum>();
            Typen.AddRange(Input);
            return QuickSortAlphabetisch(Typen).ToArray();
        }
        /// <summary>
        /// Three-way quicksort on the Plural text with current-culture, case-insensitive
        /// comparison. Each bucket is filled in input order and the buckets are concatenated, so
        /// the sort is stable: entries with equal plurals, such as RückgabeauftragHB and
        /// RückgabeauftragFB, keep their input order. Input itself is not modified, but a list of
        /// fewer than two items is returned as the same instance rather than a copy.
        /// </summary>
        public static List<BelegTypenEnum> QuickSortAlphabetisch(List<BelegTypenEnum> Input) {
            if (Input.Count < 2)
                return Input;
            List<BelegTypenEnum> less = new List<BelegTypenEnum>();
            List<BelegTypenEnum> equal = new List<BelegTypenEnum>();
            List<BelegTypenEnum> more = new List<BelegTypenEnum>();
            // The pivot text is the middle element's plural: for 5 items, 5 >> 1 = 2 picks the
            // third. The pivot element always lands in equal, so less and more are each strictly
            // smaller than Input and the recursion ends.
            string test = Input[Input.Count >> 1].Plural;
            int vergleich;
            for (int i = 0; i < Input.Count; i++) {
                // Plural is re-read for each element, so it passes through TranslateVar on every
                // comparison, while the pivot text is fetched once; the culture is the thread's
                // current one at call time.
                vergleich = System.StringComparer.CurrentCultureIgnoreCase.Compare(Input[i].Plural, test);
                if (vergleich < 0)
                    less.Add(Input[i]);
                else if (vergleich > 0)
                    more.Add(Input[i]);
                else
                    equal.Add(Input[i]);
            }
            // A one-element list is already sorted, so the recursive call is skipped; the callee's
            // own Count < 2 check would return it unchanged anyway.
            if (less.Count > 1)
                less = QuickSortAlphabetisch(less);
            // Reuses less as the result list: appending equal and then the sorted more gives the
            // order less, equal, more without another allocation.
            less.AddRange(equal);
            if (more.Count > 1)
                more = QuickSortAlphabetisch(more);
            less.AddRange(more);
            return less;
        }

        /// <summary>
        /// Fallback returned by GetByBelegtyp on no match. Its base label is "Unbekannt" while its
        /// plural reads as all documents, so the text shown depends on whether a caller uses the
        /// label or Plural. All labels in these fields are computed once, when the static fields
        /// initialize in declaration order.
        /// </summary>
        public readonly static BelegTypenEnum AlleBelege = new BelegTypenEnum(BelegTyp.Unknown, Sprachtools.Translate("Unbekannt"), Sprachtools.Translate("Alle Belege"), 'f');
        //EK
        public readonly static BelegTypenEnum Abrufbestellung = new BelegTypenEnum(BelegTyp.AbrufBestellung, Sprachtools.Translate("Abrufbestellung"), Sprachtools.Translate("Abrufbestellungen"), 'f');
        public readonly static BelegTypenEnum Beistelllieferschein = new BelegTypenEnum(BelegTyp.Beistelllieferschein, Sprachtools.Translate("Beistelllieferschein"), Sprachtools.Translate("Beistelllieferscheine"), 'm');
        public readonly static BelegTypenEnum Bestellung = new BelegTypenEnum(BelegTyp.Bestellung, Sprachtools.Translate("Bestellung"), Sprachtools.Translate("Bestellungen"), 'f');
        /// <summary>
        /// Shares label and plural with Ausgangsgutschrift; only the BelegTyp (GutschriftEK vs
        /// GutschriftVK) tells them apart. The same holds for the Rechnung, Proformarechnung,
        /// Verschrottung and Vorlagebeleg pairs.
        /// </summary>
        public readonly static BelegTypenEnum Eingangsgutschrift = new BelegTypenEnum(BelegTyp.GutschriftEK, Sprachtools.Translate("Gutschrift"), Sprachtools.Translate("Gutschriften"), 'f');
        public readonly static BelegTypenEnum Eingangsrechnung = new BelegTypenEnum(BelegTyp.Eingangsrechnung, Sprachtools.Translate("Rechnung"), Sprachtools.Translate("Rechnungen"), 'f');
        public readonly static BelegTypenEnum Einlagerung = new BelegTypenEnum(BelegTyp.Einlagerung, Sprachtools.Translate("Einlagerung"), Sprachtools.Translate("Einlagerungen"), 'f');
        public readonly static BelegTypenEnum Preisanfrage = new BelegTypenEnum(BelegTyp.Preisanfrage, Sprachtools.Translate("Preisanfrage"), Sprachtools.Translate("Preisanfragen"), 'f');
        public readonly static BelegTypenEnum Proformarechnung = new BelegTypenEnum(BelegTyp.ProformarechnungEK, Sprachtools.Translate("Proformarechnung"), Sprachtools.Translate("Proformarechnungen"), 'f');
        /// <summary>
        /// The HB and FB variants carry identical texts, so the QuickSort helpers keep them in
        /// their input order relative to each other.
        /// </summary>
        public readonly static BelegTypenEnum RückgabeauftragHB = new BelegTypenEnum(BelegTyp.RückgabeauftragHB, Sprachtools.Translate("Rückgabeauftrag"), Sprachtools.Translate("Rückgabeaufträge"), 'm');
        public readonly static BelegTypenEnum RückgabeauftragFB = new BelegTypenEnum(BelegTyp.RückgabeauftragFB, Sprachtools.Translate("Rückgabeauftrag"), Sprachtools.Translate("Rückgabeaufträge"), 'm');
        /// <summary>
        /// Field name and BelegTyp name differ here and in the next field, so GetByBelegtyp needs
        /// "RüstscheinWR" or "RüstscheinLBS" to find them.
        /// </summary>
        public readonly static BelegTypenEnum RüstscheinRA = new BelegTypenEnum(BelegTyp.RüstscheinWR, Sprachtools.Translate("Rüstschein WG"), Sprachtools.Translate("Rüstscheine WG"), 'm');
        public readonly static BelegTypenEnum RüstscheinLB = new BelegTypenEnum(BelegTyp.RüstscheinLBS, Sprachtools.Translate("Rüstschein LB"), Sprachtools.Translate("Rüstscheine LB"), 'm');
        /// <summary>
        /// Excluded from GetEKBelege by its ID.
        /// </summary>
        public readonly static BelegTypenEnum Stornobestellung = new BelegTypenEnum(BelegTyp.Stornobestellung, Sprachtools.Translate("Stornierung"), Sprachtools.Translate("Stornierungen"), 'f');
        public readonly static BelegTypenEnum VerbrauchsmeldungLKL = new BelegTypenEnum(BelegTyp.VerbrauchsmeldungLKL, Sprachtools.Translate("Konsignationsverbrauch"), Sprachtools.Translate("Konsignationsverbräuche"), 'm');
        public readonly static BelegTypenEnum VerbrauchsmeldungLBS = new BelegTypenEnum(BelegTyp.VerbrauchsmeldungLBS, Sprachtools.Translate("Verbrauchsmeldung"), Sprachtools.Translate("Verbrauchsmeldungen"), 'f');
        public readonly static BelegTypenEnum VerschrottungEK = new BelegTypenEnum(BelegTyp.VerschrottungEK, Sprachtools.Translate("Verschrottung"), Sprachtools.Translate("Verschrottungen"), 'f');
        public readonly static BelegTypenEnum VorlageBelegEK = new BelegTypenEnum(BelegTyp.VorlageBelegEK, Sprachtools.Translate("Vorlagebeleg"), Sprachtools.Translate("Vorlagebelege"), 'm');
        public readonly static BelegTypenEnum Wareneingang = new BelegTypenEnum(BelegTyp.Wareneingang, Sprachtools.Translate("Wareneingang"), Sprachtools.Translate("Wareneingänge"), 'm');
        public readonly static BelegTypenEnum Warenrückgabe = new BelegTypenEnum(BelegTyp.Warenrückgabe, Sprachtools.Translate("Warenrückgabe"), Sprachtools.Translate("Warenrückgaben"), 'f');
        //VK
        public readonly static BelegTypenEnum Abrufauftrag = new BelegTypenEnum(BelegTyp.AbrufAuftrag, Sprachtools.Translate("Abrufauftrag"), Sprachtools.Translate("Abrufaufträge"), 'm');
        public readonly static BelegTypenEnum AbrufKKL = new BelegTypenEnum(BelegTyp.AbrufKKL, Sprachtools.Translate("Abruf KKL"), Sprachtools.Translate("Abrufe KKL"), 'm');
        /// <summary>
        /// The only entry given gender 's', so EinString and NeuString return the neuter forms
        /// "ein" and "neues".
        /// </summary>
        public readonly static BelegTypenEnum Angebot = new BelegTypenEnum(BelegTyp.Angebot, Sprachtools.Translate("Angebot"), Sprachtools.Translate("Angebote"), 's');
        public readonly static BelegTypenEnum Auftrag = new BelegTypenEnum(BelegTyp.Auftrag, Sprachtools.Translate("Auftrag"), Sprachtools.Translate("Aufträge"), 'm');
        public readonly static BelegTypenEnum Ausgangsgutschrift = new BelegTypenEnum(BelegTyp.GutschriftVK, Sprachtools.Translate("Gutschrift"), Sprachtools.Translate("Gutschriften"), 'f');
        public readonly static BelegTypenEnum Ausgangsrechnung = new BelegTypenEnum(BelegTyp.Ausgangsrechnung, Sprachtools.Translate("Rechnung"), Sprachtools.Translate("Rechnungen"), 'f');
        public readonly static BelegTypenEnum Beistelleingang = new BelegTypenEnum(BelegTyp.Beistelleingang, Sprachtools.Translate("Beistelleingang"), Sprachtools.Translate("Beistelleingänge"), 'm');
        public readonly static BelegTypenEnum EinlagerungKBS = new BelegTypenEnum(BelegTyp.EinlagerungKBS, Sprachtools.Translate("Einlagerung KB"), Sprachtools.Translate("Einlagerungen KB"), 'f');
        public readonly static BelegTypenEnum EinlagerungWR = new BelegTypenEnum(BelegTyp.EinlagerungWR, Sprachtools.Translate("Einlagerung WN"), Sprachtools.Translate("Einlagerungen WN"), 'f');
        public readonly static BelegTypenEnum Kassenbon = new BelegTypenEnum(BelegTyp.Kassenbon, Sprachtools.Translate("Kassenbon"), Sprachtools.Translate("Kassenbons"), 'f');
        public readonly static BelegTypenEnum Lieferschein = new BelegTypenEnum(BelegTyp.Lieferschein, Sprachtools.Translate("Lieferschein"), Sprachtools.Translate("Lieferscheine"), 'm');
        public readonly static BelegTypenEnum RücknahmeauftragHB = new BelegTypenEnum(BelegTyp.RücknahmeauftragHB, Sprachtools.Translate("Rücknahmeauftrag"), Sprachtools.Translate("Rücknahmeaufträge"), 'm');
        public readonly static BelegTypenEnum RücknahmeauftragFB = new BelegTypenEnum(BelegTyp.RücknahmeauftragFB, Sprachtools.Translate("Rücknahmeauftrag"), Sprachtools.Translate("Rücknahmeaufträge"), 'm');
        public readonly static BelegTypenEnum Rüstschein = new BelegTypenEnum(BelegTyp.Rüstschein, Sprachtools.Translate("Rüstschein")  , Sprachtools.Translate("Rüstscheine"), 'm');
        public readonly static BelegTypenEnum Stornoauftrag = new BelegTypenEnum(BelegTyp.Stornoauftrag, Sprachtools.Translate("Stornierung"), Sprachtools.Translate("Stornierungen"), 'm');
        public readonly static BelegTypenEnum VerbrauchsmeldungKBS = new BelegTypenEnum(BelegTyp.VerbrauchsmeldungKBS, Sprachtools.Translate("Verbrauchsmeldung"), Sprachtools.Translate("Verbrauchsmeldungen"), 'f');
        public readonly static BelegTypenEnum VerschrottungVK = new BelegTypenEnum(BelegTyp.VerschrottungVK, Sprachtools.Translate("Verschrottung"), Sprachtools.Translate("Verschrottungen"), 'f');
        public readonly static BelegTypenEnum VorlageBelegVK = new BelegTypenEnum(BelegTyp.VorlageBelegVK, Sprachtools.Translate("Vorlagebeleg"), Sprachtools.Translate("Vorlagebelege"), 'm');
        /// <summary>
        /// Maps to BelegTyp.ProformarechnungVK, which is the name GetByBelegtyp expects, not
        /// "VKProformarechnung".
        /// </summary>
        public readonly static BelegTypenEnum VKProformarechnung = new BelegTypenEnum(BelegTyp.ProformarechnungVK, Sprachtools.Translate("Proformarechnung"), Sprachtools.Translate("Proformarechnungen"), 'f');
        public readonly static BelegTypenEnum Warenrücknahme = new BelegTypenEnum(BelegTyp.Warenrücknahme, Sprachtools.Translate("Warenrücknahme"), Sprachtools.Translate("Warenrücknahmen"), 'f');
    }
    /// <summary>
    /// Parallel set to BelegTypenEnum with the same BelegTyp IDs and texts, but the labels are
    /// plain German literals used as written, without passing through Sprachtools.
    /// </summary>
    public class BelegTypenEnumDeutsch : EnumWrapper {
        private readonly char gender;
        private readonly string plural;
        /// <summary>
        /// Private, so only the static fields below create instances; the BelegTyp becomes the base
        /// ID.
        /// </summary>
        private BelegTypenEnumDeutsch(BelegTyp Typ, string Bez, string Plural, char Gender)
              : base((int)Typ, Bez, null) {
            plural = Plural;
            gender = Gender;
        }

        public static BelegTypenEnumDeutsch GetByID(BelegTyp Typ) {
            return GetByID((int)Typ);
        }
        /// <summary>
        /// Same lookup as BelegTypenEnum.GetByID but under this class's type, returning a
        /// BelegTypenEnumDeutsch, or null through the as cast when the result is not one.
        /// </summary>
        public static BelegTypenEnumDeutsch GetByID(int Val) {
            return GetByID(typeof(BelegTypenEnumDeutsch), Val) as BelegTypenEnumDeutsch;
        }

        /// <summary>
        /// Entry for BelegTyp.Unknown; this class has no GetByBelegtyp, so it is reached only
        /// through the field or by ID.
        /// </summary>
        public readonly static BelegTypenEnumDeutsch AlleBelege = new BelegTypenEnumDeutsch(BelegTyp.Unknown, "Unbekannt", "Alle Belege", 'f');
        //EK
        public readonly static BelegTypenEnumDeutsch Abrufbestellung = new BelegTypenEnumDeutsch(BelegTyp.AbrufBestellung, "Abrufbestellung", "Abrufbestellungen", 'f');
        public readonly static BelegTypenEnumDeutsch Beistelllieferschein = new BelegTypenEnumDeutsch(BelegTyp.Beistelllieferschein, "Beistelllieferschein", "Beistelllieferscheine", 'm');
        public readonly static BelegTypenEnumDeutsch Bestellung = new BelegTypenEnumDeutsch(BelegTyp.Bestellung, "Bestellung", "Bestellungen", 'f');
        public readonly static BelegTypenEnumDeutsch Eingangsgutschrift = new BelegTypenEnumDeutsch(BelegTyp.GutschriftEK, "Gutschrift", "Gutschriften", 'f');
        public readonly static BelegTypenEnumDeutsch Eingangsrechnung = new BelegTypenEnumDeutsch(BelegTyp.Eingangsrechnung, "Rechnung", "Rechnungen", 'f');
        public readonly static BelegTypenEnumDeutsch Einlagerung = new BelegTypenEnumDeutsch(BelegTyp.Einlagerung, "Einlagerung", "Einlagerungen", 'f');
        public readonly static BelegTypenEnumDeutsch Preisanfrage = new BelegTypenEnumDeutsch(BelegTyp.Preisanfrage, "Preisanfrage", "Preisanfragen", 'f');
        public readonly static BelegTypenEnumDeutsch Proformarechnung = new BelegTypenEnumDeutsch(BelegTyp.ProformarechnungEK, "Proformarechnung", "Proformarechnungen", 'f');
        public readonly static BelegTypenEnumDeutsch RückgabeauftragHB = new BelegTypenEnumDeutsch(BelegTyp.RückgabeauftragHB, "Rückgabeauftrag", "Rückgabeaufträge", 'm');
        public readonly static BelegTypenEnumDeutsch RückgabeauftragFB = new BelegTypenEnumDeutsch(BelegTyp.RückgabeauftragFB, "Rückgabeauftrag", "Rückgabeaufträge", 'm');
        public readonly static BelegTypenEnumDeutsch RüstscheinRA = new BelegTypenEnumDeutsch(BelegTyp.RüstscheinWR, "Rüstschein WG", "Rüstscheine WG", 'm');
        public readonly static BelegTypenEnumDeutsch RüstscheinLB = new BelegTypenEnumDeutsch(BelegTyp.RüstscheinLBS, "Rüstschein LB", "Rüstscheine LB", 'm');
        public readonly static BelegTypenEnumDeutsch Stornobestellung = new BelegTypenEnumDeutsch(BelegTyp.Stornobestellung, "Stornierung", "Stornierungen", 'f');
        public readonly static BelegTypenEnumDeutsch VerbrauchsmeldungLKL = new BelegTypenEnumDeutsch(BelegTyp.VerbrauchsmeldungLKL, "Konsignationsverbrauch", "Konsignationsverbräuche", 'm');
        public readonly static BelegTypenEnumDeutsch VerbrauchsmeldungLBS = new BelegTypenEnumDeutsch(BelegTyp.VerbrauchsmeldungLBS, "Verbrauchsmeldung", "Verbrauchsmeldungen", 'f');
        public readonly static BelegTypenEnumDeutsch VerschrottungEK = new BelegTypenEnumDeutsch(BelegTyp.VerschrottungEK, "Verschrottung", "Verschrottungen", 'f');
        public readonly static BelegTypenEnumDeutsch VorlageBelegEK = new BelegTypenEnumDeutsch(BelegTyp.VorlageBelegEK, "Vorlagebeleg", "Vorlagebelege", 'm');
        public readonly static BelegTypenEnumDeutsch Wareneingang = new BelegTypenEnumDeutsch(BelegTyp.Wareneingang, "Wareneingang", "Wareneingänge", 'm');
        public readonly static BelegTypenEnumDeutsch Warenrückgabe = new BelegTypenEnumDeutsch(BelegTyp.Warenrückgabe, "Warenrückgabe", "Warenrückgaben", 'f');
        //VK
        public readonly static BelegTypenEnumDeutsch Abrufauftrag = new BelegTypenEnumDeutsch(BelegTyp.AbrufAuftrag, "Abrufauftrag", "Abrufaufträge", 'm');
        public readonly static BelegTypenEnumDeutsch AbrufKKL = new BelegTypenEnumDeutsch(BelegTyp.AbrufKKL, "Abruf KKL", "Abrufe KKL", 'm');
        public readonly static BelegTypenEnumDeutsch Angebot = new BelegTypenEnumDeutsch(BelegTyp.Angebot, "Angebot", "Angebote", 's');
        public readonly static BelegTypenEnumDeutsch Auftrag = new BelegTypenEnumDeutsch(BelegTyp.Auftrag, "Auftrag", "Aufträge", 'm');
        public readonly static BelegTypenEnumDeutsch Ausgangsgutschrift = new BelegTypenEnumDeutsch(BelegTyp.GutschriftVK, "Gutschrift", "Gutschriften", 'f');
        public readonly static BelegTypenEnumDeutsch Ausgangsrechnung = new BelegTypenEnumDeutsch(BelegTyp.Ausgangsrechnung, "Rechnung", "Rechnungen", 'f');
        public readonly static BelegTypenEnumDeutsch Beistelleingang = new BelegTypenEnumDeutsch(BelegTyp.Beistelleingang, "Beistelleingang", "Beistelleingänge", 'm');
        public readonly static BelegTypenEnumDeutsch EinlagerungKBS = new BelegTypenEnumDeutsch(BelegTyp.EinlagerungKBS, "Einlagerung KB", "Einlagerungen KB", 'f');
        public readonly static BelegTypenEnumDeutsch EinlagerungWR = new BelegTypenEnumDeutsch(BelegTyp.EinlagerungWR, "Einlagerung WN", "Einlagerungen WN", 'f');
        public readonly static BelegTypenEnumDeutsch Kassenbon = new BelegTypenEnumDeutsch(BelegTyp.Kassenbon, "Kassenbon", "Kassenbons", 'f');
        public readonly static BelegTypenEnumDeutsch Lieferschein = new BelegTypenEnumDeutsch(BelegTyp.Lieferschein, "Lieferschein", "Lieferscheine", 'm');
        public readonly static BelegTypenEnumDeutsch RücknahmeauftragHB = new BelegTypenEnumDeutsch(BelegTyp.RücknahmeauftragHB, "Rücknahmeauftrag", "Rücknahmeaufträge", 'm');
        public readonly static BelegTypenEnumDeutsch RücknahmeauftragFB = new BelegTypenEnumDeutsch(BelegTyp.RücknahmeauftragFB, "Rücknahmeauftrag", "Rücknahmeaufträge", 'm');
        public readonly static BelegTypenEnumDeutsch Rüstschein = new BelegTypenEnumDeutsch(BelegTyp.Rüstschein, "Rüstschein", "Rüstscheine", 'm');
        public readonly static BelegTypenEnumDeutsch Stornoauftrag = new BelegTypenEnumDeutsch(BelegTyp.Stornoauftrag, "Stornierung", "Stornierungen", 'm');
        public readonly static BelegTypenEnumDeutsch VerbrauchsmeldungKBS = new BelegTypenEnumDeutsch(BelegTyp.VerbrauchsmeldungKBS, "Verbrauchsmeldung", "Verbrauchsmeldungen", 'f');
        public readonly static BelegTypenEnumDeutsch VerschrottungVK = new BelegTypenEnumDeutsch(BelegTyp.VerschrottungVK, "Verschrottung", "Verschrottungen", 'f');
        public readonly static BelegTypenEnumDeutsch VorlageBelegVK = new BelegTypenEnumDeutsch(BelegTyp.VorlageBelegVK, "Vorlagebeleg", "Vorlagebelege", 'm');
        public readonly static BelegTypenEnumDeutsch VKProformarechnung = new BelegTypenEnumDeutsch(BelegTyp.ProformarechnungVK, "Proformarechnung", "Proformarechnungen", 'f');
        public readonly static BelegTypenEnumDeutsch Warenrücknahme = new BelegTypenEnumDeutsch(BelegTyp.Warenrücknahme, "Warenrücknahme", "Warenrücknahmen", 'f');
    }
}
