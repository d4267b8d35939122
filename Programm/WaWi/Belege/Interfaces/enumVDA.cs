/*
 * Defines seven closed sets of named values, each a subclass of EnumWrapper whose only instances
 * are its static readonly fields. Every instance hands an integer id and a description, already
 * passed through Translate, to the base constructor. Lookup by id and listing all values go
 * through the base's type-based GetByID and GetValues, and each class adds a typed cast. For
 * GetByID each class also adds its own fallback member, returned when the lookup throws. ToString
 * passes the stored Bezeichnung through TranslateVar, and the last two classes also carry a short
 * code kept outside the base.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Belege.Interfaces {
    public class VDAversandart : EnumWrapper {
        /// <summary>
        /// Ids run 0 to 11 and then jump to 20 for Paketdienst, so code that stores or maps these
        /// values must use the id numbers, not a member's position.
        /// </summary>
        public static readonly VDAversandart Kein = new VDAversandart(0, "nicht gesetzt".Translate());
        public static readonly VDAversandart LKWuli = new VDAversandart(1, "LKW Unterlieferant".Translate());
        public static readonly VDAversandart LKWkunde = new VDAversandart(2, "LKW Kunde".Translate());
        public static readonly VDAversandart LKWsped = new VDAversandart(3, "LKW Spedition".Translate());
        public static readonly VDAversandart LKWbahn = new VDAversandart(4, "LKW Bahn".Translate());
        public static readonly VDAversandart LKWeigen = new VDAversandart(5, "LKW eigen".Translate());
        public static readonly VDAversandart BahnFracht = new VDAversandart(6, "Bahn Fracht".Translate());
        public static readonly VDAversandart BahnExpress = new VDAversandart(7, "Bahn Express".Translate());
        public static readonly VDAversandart BahnWaggon = new VDAversandart(8, "Bahn Waggon".Translate());
        public static readonly VDAversandart Postsendung = new VDAversandart(9, "Postsendung".Translate());
        public static readonly VDAversandart Luftfracht = new VDAversandart(10, "Luftfracht".Translate());
        public static readonly VDAversandart Seefracht = new VDAversandart(11, "Seefracht".Translate());
        public static readonly VDAversandart Paketdienst = new VDAversandart(20, "Paketdienst".Translate());

        /// <summary>
        /// Being private, the constructor lets only the static fields above create instances, so
        /// the set of values is fixed; the third base argument is always null here.
        /// </summary>
        private VDAversandart(int id, string bez) : base(id, bez, null) { }
        /// <summary>
        /// The catch takes any exception, from the base lookup or from the cast, and returns Kein;
        /// so GetByID(15) yields Kein whenever the base throws for that id, and an unknown id
        /// cannot be told apart from a stored 0.
        /// </summary>
        public static VDAversandart GetByID(int val) {
            try { return (VDAversandart)GetByID(typeof(VDAversandart), val); } catch { return VDAversandart.Kein; }
        }
        /// <summary>
        /// Unlike GetByID there is no fallback here, so any exception from the base call or the
        /// array cast reaches the caller.
        /// </summary>
        public static VDAversandart[] GetValues() {
            return (VDAversandart[])GetValues(typeof(VDAversandart));
        }
        /// <summary>
        /// The description was translated once during static initialization and is run through
        /// TranslateVar again on every call, so the text shown is produced at call time.
        /// </summary>
        public override string ToString() {
            return Bezeichnung.TranslateVar();
        }
    }
    public class VDAdatumSchlüssel : EnumWrapper {
        public static readonly VDAdatumSchlüssel Normal = new VDAdatumSchlüssel(0, "Normal".Translate());
        public static readonly VDAdatumSchlüssel Zeitraum = new VDAdatumSchlüssel(1, "Zeitraum".Translate());
        public static readonly VDAdatumSchlüssel Rückstand = new VDAdatumSchlüssel(2, "Rückstand".Translate());
        public static readonly VDAdatumSchlüssel Sofort = new VDAdatumSchlüssel(3, "sofort".Translate());
        public static readonly VDAdatumSchlüssel Vorschau = new VDAdatumSchlüssel(4, "Vorschau".Translate());

        private VDAdatumSchlüssel(int id, string bez) : base(id, bez, null) { }
        /// <summary>
        /// On any failed lookup the result is Normal, the id 0 member.
        /// </summary>
        public static VDAdatumSchlüssel GetByID(int val) {
            try { return (VDAdatumSchlüssel)GetByID(typeof(VDAdatumSchlüssel), val); } catch { return VDAdatumSchlüssel.Normal; }
        }
        public static VDAdatumSchlüssel[] GetValues() {
            return (VDAdatumSchlüssel[])GetValues(typeof(VDAdatumSchlüssel));
        }
        public override string ToString() {
            return Bezeichnung.TranslateVar();
        }
    }
    public class VDAlabelkennung : EnumWrapper {
        public static readonly VDAlabelkennung automatisch = new VDAlabelkennung(0, "automatisch".Translate());
        /// <summary>
        /// The dimensions exist only inside the description text; no numeric property carries them.
        /// </summary>
        public static readonly VDAlabelkennung groß = new VDAlabelkennung(1, "groß (210 x 148)".Translate());
        public static readonly VDAlabelkennung klein = new VDAlabelkennung(2, "klein (210 x 74)".Translate());
        public static readonly VDAlabelkennung keine = new VDAlabelkennung(3, "kein Label".Translate());

        private VDAlabelkennung(int id, string bez) : base(id, bez, null) { }
        public static VDAlabelkennung GetByID(int val) {
            // A failed lookup falls back to automatisch, id 0.
            try { return (VDAlabelkennung)GetByID(typeof(VDAlabelkennung), val); } catch { return VDAlabelkennung.automatisch; }
        }
        public static VDAlabelkennung[] GetValues() {
            return (VDAlabelkennung[])GetValues(typeof(VDAlabelkennung));
        }
        public override string ToString() {
            return Bezeichnung.TranslateVar();
        }
    }
    public class VDApackkennung : EnumWrapper {
        public static readonly VDApackkennung kein = new VDApackkennung(0, "keine Angabe".Translate());
        public static readonly VDApackkennung E = new VDApackkennung(1, "Einweg-Verpackung".Translate());
        public static readonly VDApackkennung MK = new VDApackkennung(2, "Mehrweg (Eigentum K)".Translate());
        public static readonly VDApackkennung ML = new VDApackkennung(3, "Mehrweg (Eigentum L)".Translate());
        public static readonly VDApackkennung MD = new VDApackkennung(4, "Mehrweg (Eigentum D)".Translate());

        private VDApackkennung(int id, string bez) : base(id, bez, null) { }
        public static VDApackkennung GetByID(int val) {
            // A failed lookup falls back to kein, id 0.
            try { return (VDApackkennung)GetByID(typeof(VDApackkennung), val); } catch { return VDApackkennung.kein; }
        }
        public static VDApackkennung[] GetValues() {
            return (VDApackkennung[])GetValues(typeof(VDApackkennung));
        }
        public override string ToString() {
            return Bezeichnung.TranslateVar();
        }
    }
    public class VDApackmittel : EnumWrapper {
        public static readonly VDApackmittel Ladungsträger = new VDApackmittel(0, "Ladungsträger".Translate());
        public static readonly VDApackmittel Packmittelträger = new VDApackmittel(1, "Packmittelträger".Translate());
        public static readonly VDApackmittel vereinfachteLadeeinheit = new VDApackmittel(2, "vereinfachte Ladeeinheit".Translate());
        public static readonly VDApackmittel Packhilfsmittel = new VDApackmittel(3, "Packhilfsmittel".Translate());

        private VDApackmittel(int id, string bez) : base(id, bez, null) { }
        public static VDApackmittel GetByID(int val) {
            // The fallback here is vereinfachteLadeeinheit with id 2, not the id 0 member
            // Ladungsträger; a failed lookup therefore returns a real packaging value, and a
            // caller checking for id 0 will not notice the failure.
            try { return (VDApackmittel)GetByID(typeof(VDApackmittel), val); } catch { return VDApackmittel.vereinfachteLadeeinheit; }
        }
        public static VDApackmittel[] GetValues() {
            return (VDApackmittel[])GetValues(typeof(VDApackmittel));
        }
        public override string ToString() {
            return Bezeichnung.TranslateVar();
        }
    }
    public class VDAlagerhalterSchlüssel : EnumWrapper {
        /// <summary>
        /// The code for this member is a literal single space that is not passed through Translate,
        /// while the codes of the other two members are.
        /// </summary>
        public static readonly VDAlagerhalterSchlüssel DurchLieferant = new VDAlagerhalterSchlüssel(0, "Lieferant".Translate(), " ");
        public static readonly VDAlagerhalterSchlüssel DurchEDL = new VDAlagerhalterSchlüssel(1, "EDL".Translate(), "1".Translate());
        public static readonly VDAlagerhalterSchlüssel DurchSpedition = new VDAlagerhalterSchlüssel(2, "Spedition".Translate(), "S".Translate());

        /// <summary>
        /// The code goes into this class's own field and is not given to the base, whose third
        /// argument is null, so it can only be read through VDAcode.
        /// </summary>
        private VDAlagerhalterSchlüssel(int id, string bez, string vdaCode) : base(id, bez, null) { this.vdaCode = vdaCode; }
        public static VDAlagerhalterSchlüssel GetByID(int val) {
            // A failed lookup returns DurchLieferant, whose VDAcode is the single space.
            try { return (VDAlagerhalterSchlüssel)GetByID(typeof(VDAlagerhalterSchlüssel), val); } catch { return VDAlagerhalterSchlüssel.DurchLieferant; }
        }
        public static VDAlagerhalterSchlüssel[] GetValues() {
            return (VDAlagerhalterSchlüssel[])GetValues(typeof(VDAlagerhalterSchlüssel));
        }
        public override string ToString() {
            return Bezeichnung.TranslateVar();
        }
        private string vdaCode;
        /// <summary>
        /// Read-only; the value is set once by the private constructor and never changes
        /// afterwards.
        /// </summary>
        public string VDAcode { get { return vdaCode; } }
    }
    public class VDAlieferungskennung : EnumWrapper {
        /// <summary>
        /// As with DurchLieferant, the default member's code is an untranslated single space.
        /// </summary>
        public static readonly VDAlieferungskennung Standard = new VDAlieferungskennung(0, "Standard".Translate(), " ");
        public static readonly VDAlieferungskennung JIT = new VDAlieferungskennung(1, "Just in time".Translate(), "J".Translate());
        public static readonly VDAlieferungskennung Express = new VDAlieferungskennung(2, "Express".Translate(), "E".Translate());

        private VDAlieferungskennung(int id, string bez, string vdaCode) : base(id, bez, null) { this.vdaCode = vdaCode; }
        public static VDAlieferungskennung GetByID(int val) {
            // The fallback is Standard, so any failed lookup yields a member whose VDAcode is the
            // single space.
            try { return (VDAlieferungskennung)GetByID(typeof(VDAlieferungskennung), val); } catch { return VDAlieferungskennung.Standard; }
        }
        public static VDAlieferungskennung[] GetValues() {
            return (VDAlieferungskennung[])GetValues(typeof(VDAlieferungskennung));
        }
        public override string ToString() {
            return Bezeichnung.TranslateVar();
        }
        private string vdaCode;
        /// <summary>
        /// Read-only; for JIT and Express it returns the Translate result computed at static
        /// initialization, not a fresh translation.
        /// </summary>
        public string VDAcode { get { return vdaCode; } }
    }
}
