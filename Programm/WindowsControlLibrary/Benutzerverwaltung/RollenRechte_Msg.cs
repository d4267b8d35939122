/*
 * Maps a Msg value to a translated notice that the user lacks permission to activate (Akt) or
 * deactivate (Deakt) a function, and returns an empty string for any other value.
 */
using Logik;

namespace WindowsControlLibrary.Benutzerverwaltung
{
    public class RollenRechte_Msg
    {
        public enum Msg
        {
            Akt, Deakt
        }

        public static string Message(Msg M)
        {
            switch (M)
            {
                case Msg.Akt: return Globalization.Sprachtools.Translate("Sie besitzen nicht die nötige Berechtigung, um diese Funktion zu aktivieren.");
                case Msg.Deakt: return Globalization.Sprachtools.Translate("Sie besitzen nicht die nötige Berechtigung, um diese Funktion zu deaktivieren.");
                default: return "";
            }
        }


    }
}
