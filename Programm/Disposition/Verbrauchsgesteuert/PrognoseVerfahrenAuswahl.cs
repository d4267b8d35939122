/*
 * Defines the four forecast methods as fixed instances with IDs 0 to 3 and translated display
 * names, built on EnumWrapper. Berechnungsgrundlage compares its setting against these static
 * fields to pick array sizes and formulas.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace Disposition.Verbrauchsgesteuert
{
	public class PrognoseVerfahrenAuswahl : EnumWrapper
	{
		public static readonly PrognoseVerfahrenAuswahl GleitMittelwert = new PrognoseVerfahrenAuswahl(0, Sprachtools.Translate("gleitender Mittelwert"));
		public static readonly PrognoseVerfahrenAuswahl GewogGleitMittelwert = new PrognoseVerfahrenAuswahl(1, Sprachtools.Translate("gewogener gleitender Mittelwert"));
		public static readonly PrognoseVerfahrenAuswahl ExpGlaetErstOrdnung = new PrognoseVerfahrenAuswahl(2, Sprachtools.Translate("exponentielle Glättung erster Ordnung"));
		public static readonly PrognoseVerfahrenAuswahl ExpGlaetZweitOrdnung = new PrognoseVerfahrenAuswahl(3, Sprachtools.Translate("exponentielle Glättung zweiter Ordnung"));

		/// <summary>
		/// Private, so instances come only from the static fields above; the third base argument is
		/// passed as null.
		/// </summary>
		private PrognoseVerfahrenAuswahl(int id, string bez) : base(id, bez, null)
		{
		}

		/// <summary>
		/// Typed wrappers that pass this type to the base lookups and cast the results.
		/// </summary>
		public static PrognoseVerfahrenAuswahl GetByID(int val)
		{
			return (PrognoseVerfahrenAuswahl)GetByID(typeof(PrognoseVerfahrenAuswahl), val);
		}

		public static PrognoseVerfahrenAuswahl[] GetValues()
		{
			return (PrognoseVerfahrenAuswahl[])GetValues(typeof(PrognoseVerfahrenAuswahl));
		}
	}
}
