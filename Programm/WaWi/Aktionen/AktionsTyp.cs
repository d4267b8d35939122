/*
 * Enumeration-like class of action types. Each instance registers itself under its number in a
 * static table, which GetByID and GetValues read.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using System.Collections.Generic;
using System.Linq;

namespace WaWi.Aktionen
{
    public class AktionsTyp : EnumWrapper
    {
        /// <summary>
        /// This table must be declared before the instances, because static fields initialise in
        /// text order and the constructors would otherwise write into a null table.
        /// </summary>
        private static Dictionary<int, AktionsTyp> table = new Dictionary<int, AktionsTyp>();

        public static readonly AktionsTyp EMail = new AktionsTyp(1, Sprachtools.Translate("E-Mail"));
        public static readonly AktionsTyp Brief = new AktionsTyp(2, Sprachtools.Translate("Brief"));

        private AktionsTyp(int Val, string Bez): base(Val, Bez, null)
        {
            // Assigning through the indexer means that a second instance with the same number
            // replaces the first.
            table[Val] = this;
        }

        public static AktionsTyp GetByID(int val)
        {
            // Throws KeyNotFoundException for a number that no instance registered, such as 3.
            return table[val];
        }

        public static AktionsTyp[] GetValues()
        {
            return table.Values.ToArray();
        }
    }
}
