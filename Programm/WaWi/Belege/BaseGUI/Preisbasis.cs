/*
 * Defines a closed set of four price bases in the EnumWrapper style. Each one pairs a fixed
 * integer ID from 0 to 3 with a label translated when the type is initialised. GetByID and
 * GetValues resolve instances through EnumWrapper by type.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Belege.BaseGUI
{
	public class Preisbasis : EnumWrapper
	{
		/// <summary>
		/// The constructor is private, so only the static instances below exist.
		/// </summary>
		private Preisbasis(int ID, string Bez)
			: base(ID, Bez)
		{
		}
		public static Preisbasis GetByID(int Val)
		{
			return (Preisbasis)EnumWrapper.GetByID(typeof(Preisbasis), Val);
		}
		public static Preisbasis[] GetValues()
		{
			return (Preisbasis[])EnumWrapper.GetValues(typeof(Preisbasis));
		}

		public static readonly Preisbasis Katalogartikel = new Preisbasis(0, Sprachtools.Translate("Katalogartikel"));
		public static readonly Preisbasis Stammartikel = new Preisbasis(1, Sprachtools.Translate("Stammartikel"));
        public static readonly Preisbasis Selbstkostenpreis = new Preisbasis(2, Sprachtools.Translate("Selbstkostenpreis"));
        public static readonly Preisbasis Automatisch = new Preisbasis(3, Sprachtools.Translate("Automatisch"));
    }
}
