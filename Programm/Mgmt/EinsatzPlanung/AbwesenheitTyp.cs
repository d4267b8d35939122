/*
 * Closed set of absence types as EnumWrapper instances, each with a numeric ID and a translated
 * name. The private constructor prevents any other values.
 */
using PersonalModul.PersonalEinrichtung;

using WindowsControlLibrary.Base;
using Globalization = WindowsControlLibrary.Globalization;

namespace Mgmt.EinsatzPlanung
{
    // Aus der älteren Fassung Kopien/EinsatzplanungListe.cs übernommen (nur dort definiert).
    public class AbwesenheitTyp : EnumWrapper
    {
        private AbwesenheitTyp(int val, string bez) : base(val, bez) {}

        /// <summary>
        /// Each name is translated once, when the type is first initialized, so a later change of
        /// language does not affect it.
        /// </summary>
        public static readonly AbwesenheitTyp Urlaub = new AbwesenheitTyp(0, Globalization.Sprachtools.Translate(@"Urlaub"));
        public static readonly AbwesenheitTyp Krankmeldung = new AbwesenheitTyp(1, Globalization.Sprachtools.Translate(@"Krankmeldung"));
        public static readonly AbwesenheitTyp Fehlzeit = new AbwesenheitTyp(2, Globalization.Sprachtools.Translate(@"Fehlzeit"));
        /// <summary>
        /// The IDs are not consecutive. Code that compares or looks up by ID must use these exact
        /// numbers.
        /// </summary>
        public static readonly AbwesenheitTyp Maschinenmeldung = new AbwesenheitTyp(10, Globalization.Sprachtools.Translate(@"Maschinenmeldung"));
    }
}
