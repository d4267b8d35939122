/*
 * Declares the correction kinds as a closed set of EnumWrapper instances with consecutive IDs 0 to
 * 4 and labels translated once at type initialization. The private constructor keeps callers from
 * adding values, and GetByID and GetValues narrow the base lookups to this type.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
namespace WindowsControlLibrary.Belege
{
	public class BerichtigungsArt : EnumWrapper
	{
		public static readonly BerichtigungsArt KeineBerichtigung = new BerichtigungsArt(0, "Keine Berichtigung".Translate());
		public static readonly BerichtigungsArt Privatdeklaration = new BerichtigungsArt(1, "Privatdeklaration".Translate());
		public static readonly BerichtigungsArt BerichtigungnachGesetz = new BerichtigungsArt(2, "Berichtigung nach Gesetz 962 von 2005".Translate());
		public static readonly BerichtigungsArt BerichtigungnachVersendung = new BerichtigungsArt(3, "Berichtigung nach Versendung".Translate());
		public static readonly BerichtigungsArt Entwurfskorrektur = new BerichtigungsArt(4, "Entwurfskorrektur nach Artikel 589 der TE".Translate());

		private BerichtigungsArt(int id, string bez) : base(id, bez)
		{
		}

		/// <summary>
		/// Hides the untyped base lookup; the cast only changes the static type of what the base
		/// returns.
		/// </summary>
		public static new BerichtigungsArt GetByID(int val)
		{
			return (BerichtigungsArt)EnumWrapper.GetByID(typeof(BerichtigungsArt), val);
		}
		public static new BerichtigungsArt[] GetValues()
		{
			return (BerichtigungsArt[])EnumWrapper.GetValues(typeof(BerichtigungsArt));
		}
	}
}
