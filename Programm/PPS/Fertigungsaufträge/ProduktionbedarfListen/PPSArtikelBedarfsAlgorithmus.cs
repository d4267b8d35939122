/*
 * Declares a closed set of four named values with IDs 1 to 4 and translated labels, built on
 * EnumWrapper. Typed helpers look a value up by ID or list all values by delegating to the base
 * class.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PPS.Fertigungsaufträge.ProduktionbedarfListen
{
    public class PPSArtikelBedarfsAlgorithmus : EnumWrapper
    {
        /// <summary>
        /// Private, so no values can exist beyond the static fields below.
        /// </summary>
        private PPSArtikelBedarfsAlgorithmus(int ID, string Bez) : base(ID, Bez) { }

        /// <summary>
        /// Labels are translated once, when the class is first initialised.
        /// </summary>
        public static readonly PPSArtikelBedarfsAlgorithmus NormBestand = new PPSArtikelBedarfsAlgorithmus(1, "Normbestand".Translate());
        public static readonly PPSArtikelBedarfsAlgorithmus MinBestand = new PPSArtikelBedarfsAlgorithmus(2, "Mindestbestand".Translate());
        public static readonly PPSArtikelBedarfsAlgorithmus NullBestand = new PPSArtikelBedarfsAlgorithmus(3, "Nullbestand".Translate());
        public static readonly PPSArtikelBedarfsAlgorithmus NurNachAufträgen = new PPSArtikelBedarfsAlgorithmus(4, "Nur nach Aufträgen".Translate());

        #region Static
        /// <summary>
        /// Casts the base class's type-based lookup; what an unknown ID returns depends on that
        /// base method.
        /// </summary>
        public static PPSArtikelBedarfsAlgorithmus GetByID(int val) { return (PPSArtikelBedarfsAlgorithmus)PPSArtikelBedarfsAlgorithmus.GetByID(typeof(PPSArtikelBedarfsAlgorithmus), val); }
        public static PPSArtikelBedarfsAlgorithmus[] GetValues() { return (PPSArtikelBedarfsAlgorithmus[])PPSArtikelBedarfsAlgorithmus.GetValues(typeof(PPSArtikelBedarfsAlgorithmus)); }
        #endregion

    }
}
