/*
 * Defines the three ways numbers can be assigned, with IDs 0 to 2, as Nummervergabe instances on
 * EnumWrapper with translated labels. GetByID and GetValues cast the base lookups for
 * typeof(Nummervergabe) back to this type.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.LaufendeNummern
{
	/// <summary>
	/// Bestimmt, wie Nummern vergeben werden sollen.
	/// </summary>
	public class Nummervergabe : EnumWrapper
	{
        public static readonly Nummervergabe LaufendeNummer = new Nummervergabe(0, Sprachtools.Translate("laufende Nummer"));
        public static readonly Nummervergabe Fragen = new Nummervergabe(1, Sprachtools.Translate("immer fragen"));
        public static readonly Nummervergabe FreieNummer = new Nummervergabe(2, Sprachtools.Translate("freie Nummer"));


        /// <summary>
        /// The constructor is private, so these three fields are the only instances.
        /// </summary>
        private Nummervergabe(int id, string bez)
            : base(id, bez)
		{
		}

        public static new Nummervergabe GetByID(int val)
        {
            return (Nummervergabe)GetByID(typeof(Nummervergabe), val);
        }

        public static new Nummervergabe[] GetValues()
        {
            return (Nummervergabe[])GetValues(typeof(Nummervergabe));
        }
    }
}
