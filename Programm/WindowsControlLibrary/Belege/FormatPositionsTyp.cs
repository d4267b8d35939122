/*
 * Defines the position format kinds as EnumWrapper values with consecutive IDs 0 to 16, each
 * pairing a label with a short code, and exposes typed GetByID and GetValues over the base
 * lookups. The IDs are plain sequence numbers rather than bits: Teilsumme3 is 3 = 1 | 2, so ORing
 * two values yields another member's ID instead of a combination.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Belege
{
	public class FormatPositionsTyp : EnumWrapper
	{
		/// <summary>
		/// Untranslated short code, e.g. "TS1" for Teilsumme1 and "FF" for Seitenumbruch; it is
		/// empty for NurText.
		/// </summary>
		public readonly string KurzBez;

		/// <summary>
		/// ID 0 gets an empty label and an empty code, passed as literals without Translate().
		/// </summary>
		public static readonly FormatPositionsTyp NurText = new FormatPositionsTyp((0), "", "");
		public static readonly FormatPositionsTyp Teilsumme1 = new FormatPositionsTyp((1), "Teilsumme 1".Translate(), "TS1");
		public static readonly FormatPositionsTyp Teilsumme2 = new FormatPositionsTyp((2), "Teilsumme 2".Translate(), "TS2");
		public static readonly FormatPositionsTyp Teilsumme3 = new FormatPositionsTyp((3), "Teilsumme 3".Translate(), "TS3");
		public static readonly FormatPositionsTyp Teilsumme4 = new FormatPositionsTyp((4), "Teilsumme 4".Translate(), "TS4");
		public static readonly FormatPositionsTyp Teilsumme5 = new FormatPositionsTyp((5), "Teilsumme 5".Translate(), "TS5");
		public static readonly FormatPositionsTyp Teilsumme6 = new FormatPositionsTyp((6), "Teilsumme 6".Translate(), "TS6");
		public static readonly FormatPositionsTyp Teilsumme7 = new FormatPositionsTyp((7), "Teilsumme 7".Translate(), "TS7");
		public static readonly FormatPositionsTyp Teilsumme8 = new FormatPositionsTyp((8), "Teilsumme 8".Translate(), "TS8");
		public static readonly FormatPositionsTyp Teilsumme9 = new FormatPositionsTyp((9), "Teilsumme 9".Translate(), "TS9");
		public static readonly FormatPositionsTyp Zwischensumme = new FormatPositionsTyp((10), "Zwischensumme".Translate(), "ZS");
		public static readonly FormatPositionsTyp ZwischensummeRücksetzen = new FormatPositionsTyp((11), "Zwischensumme rücksetzen".Translate(), "ZR");
		public static readonly FormatPositionsTyp Laufendesumme = new FormatPositionsTyp((12), "Laufende Summe".Translate(), "LS");
		public static readonly FormatPositionsTyp Seitenumbruch = new FormatPositionsTyp((13), "Seitenumbruch".Translate(), "FF");
		public static readonly FormatPositionsTyp Linie = new FormatPositionsTyp((14), "Linie".Translate(), "LI");
		/// <summary>
		/// These two labels come from Domain.Belege.TranslateDom instead of Translate(); like the
		/// others, they are evaluated once when the type is initialized.
		/// </summary>
		public static readonly FormatPositionsTyp Vorabinformation = new FormatPositionsTyp((15), Domain.Belege.TranslateDom("Vorabinformation"), "VI");
		public static readonly FormatPositionsTyp Schlussbemerkung = new FormatPositionsTyp((16), Domain.Belege.TranslateDom("Schlussbemerkung"), "SB");

		#region Konstruktoren
		private FormatPositionsTyp(int ID, string Bez, string KurzBez) : base(ID, Bez)
		{
			this.KurzBez = KurzBez;
		}
		#endregion
		#region Statische Member
		/// <summary>
		/// Typed wrapper over the base lookup by ID; the cast narrows whatever the base returns to
		/// this type.
		/// </summary>
		public static new FormatPositionsTyp GetByID(int Val)
		{
			return (FormatPositionsTyp)EnumWrapper.GetByID(typeof(FormatPositionsTyp), Val);
		}
		public static new FormatPositionsTyp[] GetValues()
		{
			return (FormatPositionsTyp[])EnumWrapper.GetValues(typeof(FormatPositionsTyp));
		}
		#endregion
	}
}
