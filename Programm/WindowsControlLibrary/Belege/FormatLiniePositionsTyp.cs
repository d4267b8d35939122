/*
 * Defines five line kinds as EnumWrapper values with IDs 0 to 4, each pairing a translated label
 * with a fixed short code, and exposes typed GetByID and GetValues over the base lookups.
 */
using System;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Belege
{
	public class FormatLiniePositionsTyp : EnumWrapper
	{
		/// <summary>
		/// Short code kept untranslated, unlike the label, e.g. "LBD" for BreiteDunn; it is set
		/// once in the constructor and cannot change afterwards.
		/// </summary>
		public readonly string KurzBez;

		public static readonly FormatLiniePositionsTyp BreiteDunn = new FormatLiniePositionsTyp((0), "fein".Translate(), "LBD");
		public static readonly FormatLiniePositionsTyp BreiteMittel = new FormatLiniePositionsTyp((1), "mittel".Translate(), "LBM");
		public static readonly FormatLiniePositionsTyp BreiteStark = new FormatLiniePositionsTyp((2), "fett".Translate(), "LBS");
		public static readonly FormatLiniePositionsTyp Gestrichelt = new FormatLiniePositionsTyp((3), "gestrichelt".Translate(), "LFG");
		public static readonly FormatLiniePositionsTyp Punktiert = new FormatLiniePositionsTyp((4), "punktiert".Translate(), "LFP");

		#region Konstruktoren
		/// <summary>
		/// The label goes to the base while the short code stays on this class, so the base never
		/// sees it.
		/// </summary>
		private FormatLiniePositionsTyp(Int32 ID, string Bez, string KurzBez) : base(ID, Bez)
		{
			this.KurzBez = KurzBez;
		}
		#endregion
		#region Statische Member
		public static new FormatLiniePositionsTyp GetByID(Int32 Val)
		{
			return (FormatLiniePositionsTyp)EnumWrapper.GetByID(typeof(FormatLiniePositionsTyp), Val);
		}
		public static new FormatLiniePositionsTyp[] GetValues()
		{
			return (FormatLiniePositionsTyp[])EnumWrapper.GetValues(typeof(FormatLiniePositionsTyp));
		}
		#endregion
	}
}
