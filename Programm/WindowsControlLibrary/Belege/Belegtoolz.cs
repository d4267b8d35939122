/*
 * Defines fixed sets of named instances for VAT calculation modes, tax key kinds, tax
 * identification and taxpayer categories, weekdays, months and e-invoice formats. Each set derives
 * from EnumWrapper and gives every instance a numeric ID and a display label. A set is created
 * once, when its type is first used, and its labels are passed through the translation helpers at
 * that moment. Weekday and month names come from the current user's culture instead. Lookups by ID
 * and lists of all values go through EnumWrapper's static helpers, and each type casts the result
 * to itself. The extension methods at the end map DateTime and DayOfWeek values onto the Wochentag
 * and Monat instances by ID.
 */
using System;
using System.Globalization;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Belege {
    /// <summary>
    /// Ways VAT is applied to an amount, with IDs 0 to 3. The labels are translated once, when the
    /// type is initialized, so a later language switch does not change them.
    /// </summary>
    public class MwStBerechungsart : EnumWrapper {
        private MwStBerechungsart(int ID, string Bez) : base(ID, Bez) { }

        public static MwStBerechungsart GetByID(int Val) {
            return (MwStBerechungsart)GetByID(typeof(MwStBerechungsart), Val);
        }

        public static MwStBerechungsart[] GetValues() {
            // The cast succeeds only if EnumWrapper builds an array whose runtime type is
            // MwStBerechungsart[]; every sibling type below relies on the same pattern.
            return (MwStBerechungsart[])GetValues(typeof(MwStBerechungsart));
        }

        public static readonly MwStBerechungsart Zuzüglich = new MwStBerechungsart(0, "Zuzüglich".Translate());
        public static readonly MwStBerechungsart Inklusive = new MwStBerechungsart(1, "Inklusive".Translate());
        public static readonly MwStBerechungsart Ohne = new MwStBerechungsart(2, "Ohne".Translate());
        public static readonly MwStBerechungsart P13bUStG = new MwStBerechungsart(3, "§ 13b UStG".Translate());

        /// <summary>
        /// Returns true for the two modes treated as tax-free: Ohne (ID 2) and § 13b UStG (ID 3).
        /// Zuzüglich and Inklusive return false. The check compares against the shared static
        /// instances, so Art should come from these fields or from GetByID.
        /// </summary>
        public static bool IstOhneSteuern(MwStBerechungsart Art) {
            return Art == Ohne || Art == P13bUStG;
        }
    }

    /// <summary>
    /// Kinds of tax keys with IDs 0 to 5: ID 0 is the null key, and IDs 3 to 5 are the three
    /// Quellensteuer kinds.
    /// </summary>
    public class SchlüsselArt : EnumWrapper {
        private SchlüsselArt(int id, string bez) : base(id, bez) { }

        public static SchlüsselArt GetByID(int val) {
            return (SchlüsselArt)GetByID(typeof(SchlüsselArt), val);
        }

        /// <summary>
        /// The only label here given as a literal without a Translate call.
        /// </summary>
        public static readonly SchlüsselArt NullSchlüssel = new SchlüsselArt(0, "");
        public static readonly SchlüsselArt Mehrwertsteuer = new SchlüsselArt(1, "Mehrwertsteuer".Translate());
        public static readonly SchlüsselArt Vorsteuer = new SchlüsselArt(2, "Vorsteuer".Translate());
        public static readonly SchlüsselArt QuellensteuerGewinn = new SchlüsselArt(3, "Quellensteuer Gewinn".Translate());
        public static readonly SchlüsselArt QuellensteuerMwSt = new SchlüsselArt(4, "Quellensteuer MwSt".Translate());
        public static readonly SchlüsselArt QuellensteuerGwSt = new SchlüsselArt(5, "Quellensteuer GwSt".Translate());
        /// <summary>
        /// Not readonly, so other code may change it. The parameterless GetValues passes it as
        /// Anzahl; it defaults to 3, which matches the three Quellensteuer entries from ID 3 to ID
        /// 5.
        /// </summary>
        public static int Quellensteuerindex = 3;


        /// <summary>
        /// Passes QuellensteuerGewinn.ID (3) as Trennindex and Quellensteuerindex (3 unless
        /// changed) as Anzahl. Its result therefore follows whatever value Quellensteuerindex holds
        /// at the time of the call.
        /// </summary>
        public static SchlüsselArt[] GetValues() {
            return GetValues(QuellensteuerGewinn.ID, Quellensteuerindex);
        }

        /// <summary>
        /// Forwards both numbers unchanged to EnumWrapper's three-argument GetValues for this type
        /// and casts the returned array. How the index and count select entries is decided there.
        /// </summary>
        public static SchlüsselArt[] GetValues(int Trennindex, int Anzahl) {
            return (SchlüsselArt[])GetValues(typeof(SchlüsselArt), Trennindex, Anzahl);
        }
    }

    public class SteuerNrArt : EnumWrapper {
        private SteuerNrArt(int ID, string Bez) : base(ID, Bez) { }

        public static SteuerNrArt GetByID(int Val) {
            return (SteuerNrArt)GetByID(typeof(SteuerNrArt), Val);
        }

        public static SteuerNrArt[] GetValues() {
            return (SteuerNrArt[])GetValues(typeof(SteuerNrArt));
        }

        public static readonly SteuerNrArt Steuernummer = new SteuerNrArt(0, "Steuernummer".Translate());
        public static readonly SteuerNrArt Sonstiges = new SteuerNrArt(1, "Sonstige".Translate());
    }

    /// <summary>
    /// Kinds of tax identification with IDs 0 to 5. Only ID 0 takes its label from the Fibu
    /// translation domain; IDs 1 to 5 use the plain Translate call.
    /// </summary>
    public class UmsatzsteuerIDArt : EnumWrapper {
        private UmsatzsteuerIDArt(int ID, string Bez) : base(ID, Bez) { }

        public static UmsatzsteuerIDArt GetByID(int Val) {
            return (UmsatzsteuerIDArt)GetByID(typeof(UmsatzsteuerIDArt), Val);
        }

        public static UmsatzsteuerIDArt[] GetValues() {
            return (UmsatzsteuerIDArt[])GetValues(typeof(UmsatzsteuerIDArt));
        }

        public static readonly UmsatzsteuerIDArt UmsatzsteuerID = new UmsatzsteuerIDArt(0, Sprachtools.TranslateDom(Domain.Fibu, "UST ID"));
        public static readonly UmsatzsteuerIDArt NIT = new UmsatzsteuerIDArt(1, "NIT".Translate());
        public static readonly UmsatzsteuerIDArt Ausweis = new UmsatzsteuerIDArt(2, "Ausweis".Translate());
        public static readonly UmsatzsteuerIDArt AusländerKarte = new UmsatzsteuerIDArt(3, "Ausländerkarte".Translate());
        public static readonly UmsatzsteuerIDArt Reisepass = new UmsatzsteuerIDArt(4, "Reisepass".Translate());
        public static readonly UmsatzsteuerIDArt Sonstige = new UmsatzsteuerIDArt(5, "Sonstige".Translate());
    }


    /// <summary>
    /// Tax regimes with IDs 0 to 2, from large taxpayer to simplified regime.
    /// </summary>
    public class Steuerregelung : EnumWrapper {
        private Steuerregelung(int id, string bez) : base(id, bez) { }

        public static Steuerregelung GetByID(int val) {
            return (Steuerregelung)GetByID(typeof(Steuerregelung), val);
        }

        public static Steuerregelung[] GetValues() {
            return (Steuerregelung[])GetValues(typeof(Steuerregelung));
        }

        public static readonly Steuerregelung GroßerSteuerzahler = new Steuerregelung(0, "großer Steuerzahler".Translate());
        public static readonly Steuerregelung AllgemeineRegelung = new Steuerregelung(1, "allgemeine Regelung".Translate());
        public static readonly Steuerregelung VereinfachteRegelung = new Steuerregelung(2, "vereinfachte Regelung".Translate());
    }

    /// <summary>
    /// Taxpayer kinds: legal person (0), natural person (1) and other (2).
    /// </summary>
    public class SteuerzahlerTyp : EnumWrapper {
        private SteuerzahlerTyp(int id, string bez) : base(id, bez) { }

        public static SteuerzahlerTyp GetByID(int val) {
            return (SteuerzahlerTyp)GetByID(typeof(SteuerzahlerTyp), val);
        }

        public static SteuerzahlerTyp[] GetValues() {
            return (SteuerzahlerTyp[])GetValues(typeof(SteuerzahlerTyp));
        }

        public static readonly SteuerzahlerTyp JuristischePerson = new SteuerzahlerTyp(0, "juristische Person".Translate());
        public static readonly SteuerzahlerTyp NatürlichePerson = new SteuerzahlerTyp(1, "natürliche Person".Translate());
        public static readonly SteuerzahlerTyp Sonstige = new SteuerzahlerTyp(2, "Sonstige".Translate());
    }

    /// <summary>
    /// Branch kinds with IDs 0 to 2. The field Unterniederlassung carries the label translated from
    /// "Zweigniederlassung".
    /// </summary>
    public class NiederlassungsTyp : EnumWrapper {
        private NiederlassungsTyp(int id, string bez) : base(id, bez) { }

        public static NiederlassungsTyp GetByID(int val) {
            return (NiederlassungsTyp)GetByID(typeof(NiederlassungsTyp), val);
        }

        public static NiederlassungsTyp[] GetValues() {
            return (NiederlassungsTyp[])GetValues(typeof(NiederlassungsTyp));
        }

        public static readonly NiederlassungsTyp KeineNiederlassung = new NiederlassungsTyp(0, "Keine Niederlassung".Translate());
        public static readonly NiederlassungsTyp Unterniederlassung = new NiederlassungsTyp(1, "Zweigniederlassung".Translate());
        public static readonly NiederlassungsTyp Hauptniederlassung = new NiederlassungsTyp(2, "Hauptniederlassung".Translate());
    }

    /// <summary>
    /// Kinds of correction entry, IDs 0 to 2: declaration, correction and payment.
    /// </summary>
    public class BerichtigungsArtQStGwSt : EnumWrapper {
        private BerichtigungsArtQStGwSt(int id, string bez) : base(id, bez) { }

        public static BerichtigungsArtQStGwSt GetByID(int val) {
            return (BerichtigungsArtQStGwSt)GetByID(typeof(BerichtigungsArtQStGwSt), val);
        }

        public static BerichtigungsArtQStGwSt[] GetValues() {
            return (BerichtigungsArtQStGwSt[])GetValues(typeof(BerichtigungsArtQStGwSt));
        }

        public static readonly BerichtigungsArtQStGwSt Erklärung = new BerichtigungsArtQStGwSt(0, "Erklärung".Translate());
        public static readonly BerichtigungsArtQStGwSt Korrektur = new BerichtigungsArtQStGwSt(1, "Korrektur".Translate());
        public static readonly BerichtigungsArtQStGwSt Zahlung = new BerichtigungsArtQStGwSt(2, "Zahlung".Translate());
    }

    /// <summary>
    /// Sanction kinds with IDs 0 to 3. Ohne has ID 0 here but ID 2 in MwStBerechungsart; the two
    /// are separate types and cannot be swapped.
    /// </summary>
    public class SanktionQStGwSt : EnumWrapper {
        private SanktionQStGwSt(int id, string bez) : base(id, bez) { }

        public static SanktionQStGwSt GetByID(int val) {
            return (SanktionQStGwSt)GetByID(typeof(SanktionQStGwSt), val);
        }

        public static SanktionQStGwSt[] GetValues() {
            return (SanktionQStGwSt[])GetValues(typeof(SanktionQStGwSt));
        }

        public static readonly SanktionQStGwSt Ohne = new SanktionQStGwSt(0, "Ohne".Translate());
        public static readonly SanktionQStGwSt Korrektur = new SanktionQStGwSt(1, "Korrektur".Translate());
        public static readonly SanktionQStGwSt Verspätung = new SanktionQStGwSt(2, "Verspätung".Translate());
        public static readonly SanktionQStGwSt Ungenauigkeit = new SanktionQStGwSt(3, "Ungenauigkeit (Verringerung)".Translate());
    }

    /// <summary>
    /// Identity document kinds. Some overlap UmsatzsteuerIDArt entries but use different IDs:
    /// Ausländerkarte is 2 here and 3 there.
    /// </summary>
    public class DokArt : EnumWrapper {
        private DokArt(int id, string bez) : base(id, bez) { }

        public static DokArt GetByID(int val) {
            return (DokArt)GetByID(typeof(DokArt), val);
        }

        public static DokArt[] GetValues() {
            return (DokArt[])GetValues(typeof(DokArt));
        }

        public static readonly DokArt Personalausweis = new DokArt(0, "Personalausweis".Translate());
        public static readonly DokArt Pass = new DokArt(1, "Pass".Translate());
        public static readonly DokArt Ausländerkarte = new DokArt(2, "Ausländerkarte".Translate());
        public static readonly DokArt Sonstige = new DokArt(3, "Sonstige".Translate());
    }

    /// <summary>
    /// Days of the week numbered 1 (Montag) to 7 (Sonntag), in Monday-first order. The navigation
    /// properties and the extension methods below rely on this numbering, and each day carries a
    /// full and an abbreviated culture-specific name.
    /// </summary>
    public class Wochentag : EnumWrapper {
        private Wochentag(int id, string bez, string BezeichnungKurz) : base(id, bez) {
            this.BezeichnungKurz = BezeichnungKurz;
        }

        public string BezeichnungKurz { get; }
        /// <summary>
        /// Steps back one day with wrap-around: Montag (ID 1) yields Sonntag (ID 7), and any other
        /// day yields ID minus 1, e.g. Mittwoch (3) gives Dienstag (2).
        /// </summary>
        public Wochentag Vorheriger => GetByID<Wochentag>(ID == 1 ? Sonntag.ID : ID - 1);
        /// <summary>
        /// Steps forward with wrap-around: Sonntag (7) yields Montag (1), and any other day yields
        /// ID plus 1, e.g. Freitag (5) gives Samstag (6).
        /// </summary>
        public Wochentag Nächster => GetByID<Wochentag>(ID == Sonntag.ID ? Montag.ID : ID + 1);
        public bool IsWochenende => this == Samstag || this == Sonntag;

        /// <summary>
        /// These readonly fields are assigned in the static constructor rather than by
        /// initializers, because their names depend on the culture resolved there.
        /// </summary>
        public static readonly Wochentag Montag;
        public static readonly Wochentag Dienstag;
        public static readonly Wochentag Mittwoch;
        public static readonly Wochentag Donnerstag;
        public static readonly Wochentag Freitag;
        public static readonly Wochentag Samstag;
        public static readonly Wochentag Sonntag;

        /// <summary>
        /// Runs once, on first use of Wochentag, so the names reflect the user's culture at that
        /// moment and stay fixed afterwards.
        /// </summary>
        static Wochentag() {
            // Asks DbTools for the culture named in the current user's settings. If that returns
            // null, the process's current culture supplies both the full and the abbreviated
            // names.
            var Gebietsschema = DbTools.GetCurrentCulture(Benutzerverwaltung.User.Current.CultureName, "");
            string[] TagNamen = Gebietsschema != null ? Gebietsschema.DateTimeFormat.DayNames : CultureInfo.CurrentCulture.DateTimeFormat.DayNames;
            string[] TagNamenKurz = Gebietsschema != null ? Gebietsschema.DateTimeFormat.AbbreviatedDayNames : CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames;

            // .NET day-name arrays hold Sunday at index 0 and Monday at index 1, so indices 1 to 6
            // line up directly with IDs 1 to 6.
            Montag = new Wochentag(1, TagNamen[1], TagNamenKurz[1]);
            Dienstag = new Wochentag(2, TagNamen[2], TagNamenKurz[2]);
            Mittwoch = new Wochentag(3, TagNamen[3], TagNamenKurz[3]);
            Donnerstag = new Wochentag(4, TagNamen[4], TagNamenKurz[4]);
            Freitag = new Wochentag(5, TagNamen[5], TagNamenKurz[5]);
            Samstag = new Wochentag(6, TagNamen[6], TagNamenKurz[6]);
            // Sunday gets ID 7 but reads index 0, where the culture arrays keep Sunday.
            Sonntag = new Wochentag(7, TagNamen[0], TagNamenKurz[0]);
        }
    }

    /// <summary>
    /// Months with IDs 1 to 12, the same numbering as DateTime.Month, so MonatExtension looks them
    /// up without conversion.
    /// </summary>
    public class Monat : EnumWrapper {
        private Monat(int id, string bez, string BezeichnungKurz) : base(id, bez) {
            this.BezeichnungKurz = BezeichnungKurz;
        }

        public string BezeichnungKurz { get; }

        /// <summary>
        /// Unlike the Wochentag fields these are not readonly. They are assigned in the static
        /// constructor from the user's culture.
        /// </summary>
        public static Monat Januar;
        public static Monat Februar;
        public static Monat März;
        public static Monat April;
        public static Monat Mai;
        public static Monat Juni;
        public static Monat Juli;
        public static Monat August;
        public static Monat September;
        public static Monat Oktober;
        public static Monat November;
        public static Monat Dezember;

        /// <summary>
        /// Resolves the culture the same way as Wochentag, once on first use of Monat, and falls
        /// back to the current culture when DbTools returns null.
        /// </summary>
        static Monat() {
            var Gebietsschema = DbTools.GetCurrentCulture(Benutzerverwaltung.User.Current.CultureName, "");
            string[] MonatNamen = Gebietsschema != null ? Gebietsschema.DateTimeFormat.MonthNames : CultureInfo.CurrentCulture.DateTimeFormat.MonthNames;
            string[] MonatNamenKurz = Gebietsschema != null ? Gebietsschema.DateTimeFormat.AbbreviatedMonthNames : CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedMonthNames;

            // The array index is ID minus 1, and only indices 0 to 11 are read, so the thirteenth
            // slot of the month-name arrays is never used. Full names are upper-cased with the
            // current culture's casing rules; short names keep their case.
            Januar = new Monat(1, MonatNamen[0].ToUpper(), MonatNamenKurz[0]);
            Februar = new Monat(2, MonatNamen[1].ToUpper(), MonatNamenKurz[1]);
            März = new Monat(3, MonatNamen[2].ToUpper(), MonatNamenKurz[2]);
            April = new Monat(4, MonatNamen[3].ToUpper(), MonatNamenKurz[3]);
            Mai = new Monat(5, MonatNamen[4].ToUpper(), MonatNamenKurz[4]);
            Juni = new Monat(6, MonatNamen[5].ToUpper(), MonatNamenKurz[5]);
            Juli = new Monat(7, MonatNamen[6].ToUpper(), MonatNamenKurz[6]);
            August = new Monat(8, MonatNamen[7].ToUpper(), MonatNamenKurz[7]);
            September = new Monat(9, MonatNamen[8].ToUpper(), MonatNamenKurz[8]);
            Oktober = new Monat(10, MonatNamen[9].ToUpper(), MonatNamenKurz[9]);
            November = new Monat(11, MonatNamen[10].ToUpper(), MonatNamenKurz[10]);
            Dezember = new Monat(12, MonatNamen[11].ToUpper(), MonatNamenKurz[11]);
        }
    }

    /// <summary>
    /// Electronic invoice formats: UBL-XML has ID 0 and ZUGFeRD has ID 1.
    /// </summary>
    public class ElektronischeRechnungArt : EnumWrapper {
        private ElektronischeRechnungArt(int ID, string Bez) : base(ID, Bez) { }

        public static ElektronischeRechnungArt GetByID(int Val) {
            return (ElektronischeRechnungArt)GetByID(typeof(ElektronischeRechnungArt), Val);
        }

        public static ElektronischeRechnungArt[] GetValues() {
            return (ElektronischeRechnungArt[])GetValues(typeof(ElektronischeRechnungArt));
        }

        public static readonly ElektronischeRechnungArt UBLXML = new ElektronischeRechnungArt(0, "UBL-XML".Translate());
        public static readonly ElektronischeRechnungArt Zugferd = new ElektronischeRechnungArt(1, "ZUGFeRD".Translate());
    }

    // Extensions
    public static class WochentagExtension {
        /// <summary>
        /// DayOfWeek numbers Sunday as 0 and Monday to Saturday as 1 to 6, so only Sunday needs
        /// remapping to ID 7. For example, Wednesday (3) gives Mittwoch (3), and Sunday (0) gives
        /// Sonntag (7).
        /// </summary>
        public static Wochentag Wochentag(this DayOfWeek DayOfWeek) {
            int ID = (int)DayOfWeek;

            if (ID == 0) {
                ID = 7;
            }

            return EnumWrapper.GetByID<Wochentag>(ID);
        }

        /// <summary>
        /// Goes through the date's DayOfWeek and the overload above, so Sunday gets the same
        /// remapping.
        /// </summary>
        public static Wochentag Wochentag(this DateTime Datum) {
            return Datum.DayOfWeek.Wochentag();
        }
    }

    public static class MonatExtension {
        /// <summary>
        /// The month number is passed unchanged as the ID, e.g. a date in March yields März (3).
        /// </summary>
        public static Monat Monat(this DateTime Datum) {
            return EnumWrapper.GetByID<Monat>(Datum.Month);
        }
    }
}
