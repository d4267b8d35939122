/*
 * Closed EnumWrapper set of target-day statuses with IDs 1 to 10. The absence-related statuses
 * reuse the translated names from AbwesenheitTyp. The two absence-time statuses append a
 * FehlzeitartTyp name to the Fehlzeit name, separated by a space. All names are fixed when the
 * type is first initialized.
 */
using PersonalModul.PersonalEinrichtung.Fehlzeitart;

using WindowsControlLibrary.Base;
using Globalization = WindowsControlLibrary.Globalization;

namespace Mgmt.EinsatzPlanung
{
    // Aus der älteren Fassung Kopien/EinsatzplanungListe.cs übernommen (nur dort definiert).
    public class SollStatus : EnumWrapper
    {

        /// <summary>
        /// Private, so no values can exist besides the fields below.
        /// </summary>
        private SollStatus(int Val, string Bez) : base(Val, Bez) {}

        public static readonly SollStatus RessourceInaktiv = new SollStatus(1, Globalization.Sprachtools.Translate(@"Ressource inaktiv"));
        public static readonly SollStatus KeinSchichtplan = new SollStatus(2, Globalization.Sprachtools.Translate(@"Kein Schichtplan"));
        public static readonly SollStatus KeineSchicht = new SollStatus(3, Globalization.Sprachtools.Translate(@"Keine Schicht"));
        public static readonly SollStatus Schichttag = new SollStatus(4, Globalization.Sprachtools.Translate(@"Schichttag"));
        /// <summary>
        /// Feiertag (6) is declared before FreierTag (5), so declaration order differs from ID
        /// order. Anything that sorts or compares must use the ID.
        /// </summary>
        public static readonly SollStatus Feiertag = new SollStatus(6, Globalization.Sprachtools.Translate(@"Feiertag"));
        public static readonly SollStatus FreierTag = new SollStatus(5, Globalization.Sprachtools.Translate(@"Freier Tag"));
        /// <summary>
        /// Reading AbwesenheitTyp.Krankmeldung initializes that type first, so its name is already
        /// set when this field is built.
        /// </summary>
        public static readonly SollStatus Krankmeldung = new SollStatus(7, AbwesenheitTyp.Krankmeldung.Bezeichnung);
        /// <summary>
        /// The name joins two borrowed names with a space, so it follows the language those types
        /// were translated into.
        /// </summary>
        public static readonly SollStatus FehlzeitEntschuldigt = new SollStatus(8, AbwesenheitTyp.Fehlzeit.Bezeichnung + @" " + FehlzeitartTyp.Entschuldigt.Bezeichnung);
        public static readonly SollStatus FehlzeitStundenabbau = new SollStatus(9, AbwesenheitTyp.Fehlzeit.Bezeichnung + @" " + FehlzeitartTyp.Stundenabbau.Bezeichnung);
        public static readonly SollStatus Urlaub = new SollStatus(10, AbwesenheitTyp.Urlaub.Bezeichnung);

    }
}
