/*
 * Defines three kinds of person as enum-like values with IDs 0, 1 and 2, each with a translated
 * name and a translated name with article; Arbeitshistorie stores the ID in eArt.
 */
using static WindowsControlLibrary.Globalization.Sprachtools;
using DatabaseLibrary;

namespace PersonalModul
{
    public class PersonalArt : WindowsControlLibrary.Base.EnumWrapper
    {
        public PersonalArt( int Val, string Bez, string BezeichnungMitArtikel ) : base( Val, Bez )
        {
            this.BezeichnungMitArtikel = BezeichnungMitArtikel;
        }

        public string BezeichnungMitArtikel { get; }

        public static PersonalArt Mitarbeiter = new PersonalArt( 0, Translate( "Mitarbeiter" ), Translate( "Der Mitarbeiter" ) );
        public static PersonalArt Bewerber = new PersonalArt( 1, Translate( "Bewerber" ), Translate( "Der Bewerber" ) );
        /// <summary>
        /// Arbeitshistorie compares against this instance to choose the LeiharbID column instead of
        /// PersID.
        /// </summary>
        public static PersonalArt Leiharbeiter = new PersonalArt( 2, Translate( "Fremdpersonal" ), Translate( "Das Fremdpersonal" ) );
    }
}
