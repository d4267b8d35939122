/*
 * Lists five methods for calculating article demand in the EnumWrapper style. Their IDs run from 1
 * to 5, so 0 is not among the defined values. Each label is translated once, when the type is
 * initialised. GetByID and GetValues look instances up through EnumWrapper by type and cast the
 * result to this class.
 */
using DatabaseLibrary;
using WaWi.Artikel.Artikelstamm;
using Tools;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Belege.Bedarfsliste
{
    public class ArtikelBedarfsAlgorithmus : EnumWrapper
    {
        /// <summary>
        /// The constructor is private, so the static fields below are the only instances.
        /// </summary>
        private ArtikelBedarfsAlgorithmus(int id, string bez) : base(id, bez) { }

        /// <summary>
        /// These IDs are what GetByID maps back to an instance. Reusing an ID would make two
        /// instances share one key.
        /// </summary>
        public static readonly ArtikelBedarfsAlgorithmus NormBestand = new ArtikelBedarfsAlgorithmus(1, 
            Sprachtools.Translate("Normbestand"));
        public static readonly ArtikelBedarfsAlgorithmus MinBestand = new ArtikelBedarfsAlgorithmus(2, 
            Sprachtools.Translate("Mindestbestand"));
        public static readonly ArtikelBedarfsAlgorithmus NullBestand = new ArtikelBedarfsAlgorithmus(3, 
            Sprachtools.Translate("Nullbestand"));
        public static readonly ArtikelBedarfsAlgorithmus NurNachAufträgen = new ArtikelBedarfsAlgorithmus(4, 
            Sprachtools.Translate("Nur nach Aufträgen"));
        public static readonly ArtikelBedarfsAlgorithmus MinMaxBestand = new ArtikelBedarfsAlgorithmus(5,
            Sprachtools.Translate("Min. zu Maximalbestand"));
        /// <summary>
        /// Looks up an instance by its integer ID, for example 4 gives NurNachAufträgen.
        /// </summary>
        public static ArtikelBedarfsAlgorithmus GetByID(int val)
        {
            return (ArtikelBedarfsAlgorithmus)EnumWrapper.GetByID(typeof(ArtikelBedarfsAlgorithmus), val);
        }

        /// <summary>
        /// Returns the defined instances as an array of this type.
        /// </summary>
        public static ArtikelBedarfsAlgorithmus[] GetValues()
        {
            return (ArtikelBedarfsAlgorithmus[])EnumWrapper.GetValues(typeof(ArtikelBedarfsAlgorithmus));
        }
    }
}
