/*
 * Pairs each personnel-table kind with the Benutzertyp of its users, on top of the EnumWrapper ID
 * and translated label. The constructor is public, so further instances can be created outside
 * this class.
 */
namespace PersonalModul {
    using WindowsControlLibrary.Base;
    using WindowsControlLibrary.Benutzerverwaltung;
    using WindowsControlLibrary.Globalization;

    public class PersonalTable : EnumWrapper {
        public PersonalTable(int Val, string Bez, Benutzertyp Benutzertyp) : base(Val, Bez) {
            this.Benutzertyp = Benutzertyp;
        }

        public static PersonalTable Mitarbeiter = new PersonalTable(0, Sprachtools.Translate("Mitarbeiter"), Benutzertyp.Mitarbeiter);
        public static PersonalTable Leiharbeiter = new PersonalTable(2, Sprachtools.Translate("Fremdpersonal"), Benutzertyp.Leiharbeiter);

        public Benutzertyp Benutzertyp { get; set; }
    }
}
