/*
 * Defines the three absence categories as EnumWrapper instances with database IDs 0, 1 and 2 and
 * translated labels. Because the constructor is private, no other instances can be created outside
 * this class.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PersonalModul.PersonalEinrichtung.Fehlzeitart
{
    /// <summary>Zuordnung der Fehlzeitart-Auswertung bzgl. Personalbogen.</summary>
    public class FehlzeitartTyp : EnumWrapper
    {
        public static FehlzeitartTyp Unentschuldigt = new FehlzeitartTyp(0, Sprachtools.Translate("Unentschuldigt"));
        public static FehlzeitartTyp Entschuldigt = new FehlzeitartTyp(1, Sprachtools.Translate("Entschuldigt"));
        public static FehlzeitartTyp Stundenabbau = new FehlzeitartTyp(2, Sprachtools.Translate("Stundenabbau"));
        private FehlzeitartTyp(int id, string bez) : base(id, bez) { }
    }
}
