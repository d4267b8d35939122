/*
 * Turns document types (BelegTyp) and position types (PositionsTyp) into short codes and label
 * texts for display. Each kind of lookup comes in two forms. One form passes a German key through
 * Globalization.Sprachtools, so the result depends on the active language. The "Ext" form returns
 * fixed codes that stay the same in every language. The due-date label methods test types in a
 * fixed order of branches, and the first match wins. The class holds no state, so its methods can
 * be called in any order.
 */
namespace WindowsControlLibrary.Belege
{
    /// <summary>
    /// Static lookup helpers only; the class has no fields and nothing to initialise.
    /// </summary>
    public class BelegeToolkit
    {
        /// <summary>
        /// Returns a translated abbreviation by passing a German key to TranslateDom in the Belege
        /// domain. Several types share a key: both VorlageBeleg types give "VO", both
        /// Proformarechnung types "PR", both Verschrottung types "VS", and the HB/FB pairs "RnA"
        /// and "RgA". So the result cannot tell those types apart.
        /// </summary>
        public static string BelegTypKurzzeichen(BelegTyp BelegTyp)
        {
            switch (BelegTyp)
            {
                case BelegTyp.Angebot: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "AN");
                case BelegTyp.Auftrag: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "AU");
                // RücknahmeauftragHB uses the same key as RücknahmeauftragFB further down, so both
                // display identically.
                case BelegTyp.RücknahmeauftragHB: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "RnA");
                case BelegTyp.VorlageBelegVK: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "VO");
                case BelegTyp.AbrufAuftrag: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "AA");
                case BelegTyp.AbrufBestellung: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "AB");
                case BelegTyp.Preisanfrage: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "PA");
                case BelegTyp.Bestellung: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "BE");
                case BelegTyp.RückgabeauftragHB: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "RgA");
                // Same key as VorlageBelegVK, so purchase and sales templates get the same
                // translated abbreviation.
                case BelegTyp.VorlageBelegEK: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "VO");

                case BelegTyp.Wareneingang: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "WE");
                case BelegTyp.Einlagerung: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "EL");
                case BelegTyp.Eingangsrechnung: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "ER");
                case BelegTyp.RückgabeauftragFB: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "RgA");
                // The lowercase suffix is part of the translation key, so RSwg, RSlb and plain RS
                // are looked up as three separate entries.
                case BelegTyp.RüstscheinWR: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "RSwg");
                case BelegTyp.RüstscheinLBS: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "RSlb");
                case BelegTyp.Warenrückgabe: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "WG");
                case BelegTyp.GutschriftEK: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "EG");
                case BelegTyp.ProformarechnungEK: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "PR");
                case BelegTyp.VerbrauchsmeldungLKL: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "VMlk");
                case BelegTyp.VerbrauchsmeldungLBS: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "VMlb");
                case BelegTyp.VerschrottungEK: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "VS");
                case BelegTyp.Stornobestellung: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "STek");
                case BelegTyp.AbrufKKL: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "AK");
                case BelegTyp.Rüstschein: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "RS");
                case BelegTyp.Lieferschein: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "LS");
                case BelegTyp.Ausgangsrechnung: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "RE");
                case BelegTyp.RücknahmeauftragFB: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "RnA");
                case BelegTyp.Warenrücknahme: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "WN");
                case BelegTyp.EinlagerungWR: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "ELwn");
                case BelegTyp.EinlagerungKBS: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "ELkb");
                case BelegTyp.GutschriftVK: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "GU");
                // Shares "PR" with ProformarechnungEK; only the Ext variant keeps them apart with
                // PRek and PRvk.
                case BelegTyp.ProformarechnungVK: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "PR");
                case BelegTyp.Beistelleingang: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "BS");
                case BelegTyp.Beistelllieferschein: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "BL");
                case BelegTyp.Stornoauftrag: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "STvk");
                case BelegTyp.VerbrauchsmeldungKBS: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "VMkb");
                case BelegTyp.VerschrottungVK: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "VS");
                case BelegTyp.Kassenbon: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "BN");
                // Any value not listed, including enum members added later, gets "??". This
                // fallback is returned as is and is not translated.
                default: return "??";
            }
        }

        /// <summary>
        /// Returns fixed codes that do not depend on the language. Each code equals the translation
        /// key used above, except for three purchase/sales pairs that get suffixes: VOvk/VOek,
        /// PRek/PRvk and VSek/VSvk. The HB/FB pairs still share "RnA" and "RgA", so even these
        /// codes do not identify every type.
        /// </summary>
        public static string BelegTypKurzzeichenExt(BelegTyp BelegTyp)
        {
            switch (BelegTyp)
            {
                case BelegTyp.Angebot: return "AN";
                case BelegTyp.Auftrag: return "AU";
                case BelegTyp.RücknahmeauftragHB: return "RnA";
                // Differs from the translated key "VO" so that sales and purchase templates can be
                // told apart in fixed-code contexts.
                case BelegTyp.VorlageBelegVK: return "VOvk";
                case BelegTyp.AbrufAuftrag: return "AA";
                case BelegTyp.AbrufBestellung: return "AB";
                case BelegTyp.Preisanfrage: return "PA";
                case BelegTyp.Bestellung: return "BE";
                case BelegTyp.RückgabeauftragHB: return "RgA";
                case BelegTyp.VorlageBelegEK: return "VOek";

                case BelegTyp.Wareneingang: return "WE";
                case BelegTyp.Einlagerung: return "EL";
                case BelegTyp.Eingangsrechnung: return "ER";
                case BelegTyp.RückgabeauftragFB: return "RgA";
                case BelegTyp.RüstscheinWR: return "RSwg";
                case BelegTyp.RüstscheinLBS: return "RSlb";
                case BelegTyp.Warenrückgabe: return "WG";
                case BelegTyp.GutschriftEK: return "EG";
                case BelegTyp.ProformarechnungEK: return "PRek";
                case BelegTyp.VerbrauchsmeldungLKL: return "VMlk";
                case BelegTyp.VerbrauchsmeldungLBS: return "VMlb";
                // Suffixed here, whereas the translated method uses plain "VS" for both
                // Verschrottung types.
                case BelegTyp.VerschrottungEK: return "VSek";
                case BelegTyp.Stornobestellung: return "STek";
                case BelegTyp.AbrufKKL: return "AK";
                case BelegTyp.Rüstschein: return "RS";
                case BelegTyp.Lieferschein: return "LS";
                case BelegTyp.Ausgangsrechnung: return "RE";
                case BelegTyp.RücknahmeauftragFB: return "RnA";
                case BelegTyp.Warenrücknahme: return "WN";
                case BelegTyp.EinlagerungWR: return "ELwn";
                case BelegTyp.EinlagerungKBS: return "ELkb";
                case BelegTyp.GutschriftVK: return "GU";
                case BelegTyp.ProformarechnungVK: return "PRvk";
                case BelegTyp.Beistelleingang: return "BS";
                case BelegTyp.Beistelllieferschein: return "BL";
                case BelegTyp.Stornoauftrag: return "STvk";
                case BelegTyp.VerbrauchsmeldungKBS: return "VMkb";
                case BelegTyp.VerschrottungVK: return "VSvk";
                case BelegTyp.Kassenbon: return "BN";
                // Same untranslated "??" fallback as the translated method.
                default: return "??";
            }
        }

        /// <summary>
        /// Picks a singular label with its German article for a document's date field. The branches
        /// run in order: the IstRechnungsbeleg check comes first, so any type it accepts gets "Das
        /// Zahlungsziel" even if a later condition would also match. Example: Auftrag, when not an
        /// invoice type, gets "Der Liefertermin"; Wareneingang, when the earlier checks reject it,
        /// gets "Der Einlagerungstermin".
        /// </summary>
        public static string FälligkeitsdatumMitArtikelBez(BelegTyp BelegTyp)
        {
            if (BelegTypen.IstRechnungsbeleg(BelegTyp))
                return Globalization.Sprachtools.Translate("Das Zahlungsziel");
            else if (BelegTyp == BelegTyp.Auftrag || BelegTyp == BelegTyp.Bestellung || BelegTypen.IstWarenrücknahme(BelegTyp) || BelegTypen.IstRückgabeauftrag(BelegTyp) || BelegTypen.IstRücknahmeauftrag(BelegTyp))
                return Globalization.Sprachtools.Translate("Der Liefertermin");
            else if (BelegTyp == BelegTyp.Wareneingang || BelegTyp == BelegTyp.Einlagerung)
                return Globalization.Sprachtools.Translate("Der Einlagerungstermin");
            else
                return Globalization.Sprachtools.Translate("Das Fälligkeitsdatum");
        }

        /// <summary>
        /// The plural counterpart, but its branches are kept separately from the singular method.
        /// Auftrag gets "Lieferfristen" here, while Bestellung and the return types get
        /// "Liefertermine". Beistelllieferschein has its own plural "Rücksendetermine", whereas the
        /// singular method has no branch for it and falls to "Das Fälligkeitsdatum". A change to
        /// one method does not carry over to the other.
        /// </summary>
        public static string FälligkeitsdatumPluralBez(BelegTyp BelegTyp)
        {
            if (BelegTypen.IstRechnungsbeleg(BelegTyp))
                return Globalization.Sprachtools.Translate("Zahlungsziele");
            else if (BelegTyp == BelegTyp.Auftrag)
                return Globalization.Sprachtools.Translate("Lieferfristen");
            else if (BelegTyp == BelegTyp.Bestellung || BelegTypen.IstWarenrücknahme(BelegTyp) || BelegTypen.IstRückgabeauftrag(BelegTyp) || BelegTypen.IstRücknahmeauftrag(BelegTyp))
                return Globalization.Sprachtools.Translate("Liefertermine");
            else if (BelegTyp == BelegTyp.Wareneingang || BelegTyp == BelegTyp.Einlagerung)
                return Globalization.Sprachtools.Translate("Einlagerungstermine");
            else if (BelegTyp == BelegTyp.Beistelllieferschein)
                return Globalization.Sprachtools.Translate("Rücksendetermine");
            else
                return Globalization.Sprachtools.Translate("Fälligkeitsdaten");
        }


        /// <summary>
        /// Returns the full translated name of a position type via Translate without a domain,
        /// unlike the short codes, which use the Belege domain. Some labels differ from the enum
        /// names: MetaPosition shows as "Formatposition" and Lieferantenartikel as
        /// "Katalogartikel". An unknown value gives "?", which is not translated.
        /// </summary>
        public static string PositionsTypBezeichnung(PositionsTyp Typ)
        {
            switch (Typ)
            {
                case PositionsTyp.Artikel: return Globalization.Sprachtools.Translate("Artikelposition");
                case PositionsTyp.MetaPosition: return Globalization.Sprachtools.Translate("Formatposition");
                case PositionsTyp.Text: return Globalization.Sprachtools.Translate("Text");
                case PositionsTyp.Stückliste: return Globalization.Sprachtools.Translate("Stücklistenposition");
                // "Katalogartikel" is the label here; the matching short code is "K", not a code
                // derived from the enum name.
                case PositionsTyp.Lieferantenartikel: return Globalization.Sprachtools.Translate("Katalogartikel");
                case PositionsTyp.Folgeartikel: return Globalization.Sprachtools.Translate("Folgeartikel");
                case PositionsTyp.Kundenbeistellung: return Globalization.Sprachtools.Translate("Kundenbeistellung");
                case PositionsTyp.Lieferantenbeistellung: return Globalization.Sprachtools.Translate("Lieferantenbeistellung");
                case PositionsTyp.Gebindeträger: return Globalization.Sprachtools.Translate("Gebindeträger");
                default: return "?";
            }
        }

        /// <summary>
        /// Translated short code for a position type, looked up in the Belege domain like the
        /// document abbreviations. Most codes are one letter; the two Beistellung types use two
        /// letters so they do not clash with "K" for Lieferantenartikel.
        /// </summary>
        public static string PositionsTypKürzel(PositionsTyp Typ)
        {
            switch (Typ)
            {
                case PositionsTyp.Artikel: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "A");
                case PositionsTyp.MetaPosition: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "M");
                case PositionsTyp.Text: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "T");
                case PositionsTyp.Stückliste: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "S");
                case PositionsTyp.Lieferantenartikel: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "K");
                case PositionsTyp.Folgeartikel: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "F");
                // "KB" is only the translation key; the fixed code for this type is "KBS".
                case PositionsTyp.Kundenbeistellung: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "KB");
                case PositionsTyp.Lieferantenbeistellung: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "LB");
                case PositionsTyp.Gebindeträger: return Globalization.Sprachtools.TranslateDom(Globalization.Domain.Belege, "G");
                // Untranslated "?" for unlisted position types, one character where the document
                // lookups use "??".
                default: return "?";
            }
        }

        /// <summary>
        /// Fixed, language-independent position codes. They match the translation keys above except
        /// for Kundenbeistellung, "KBS" instead of "KB", and Lieferantenbeistellung, "LBS" instead
        /// of "LB".
        /// </summary>
        public static string PositionsTypKürzelExt(PositionsTyp Typ)
        {
            switch (Typ)
            {
                case PositionsTyp.Artikel: return "A";
                case PositionsTyp.MetaPosition: return "M";
                case PositionsTyp.Text: return "T";
                case PositionsTyp.Stückliste: return "S";
                case PositionsTyp.Lieferantenartikel: return "K";
                case PositionsTyp.Folgeartikel: return "F";
                // The three-letter form is used only in this fixed variant; the translated lookup
                // passes "KB".
                case PositionsTyp.Kundenbeistellung: return "KBS";
                case PositionsTyp.Lieferantenbeistellung: return "LBS";
                case PositionsTyp.Gebindeträger: return "G";
                default: return "?";
            }
        }
    }
}
