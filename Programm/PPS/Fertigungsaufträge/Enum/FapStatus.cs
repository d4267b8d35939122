/*
 * Declares two enum-like EnumWrapper types, each with fixed numeric IDs and translated labels.
 * FapStatus provides three status values. BdeHistorieArt names the kinds of shop-floor history
 * entries, ranging from quantity, rework and scrap reports to time capture. It also has two filter
 * values, 1015 and 1016, and typed GetValues/GetByID wrappers that cast the base class results.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PPS.Fertigungsaufträge.Enum
{
	/// <summary>
	/// 
	/// </summary>
	public class FapStatus : EnumWrapper
	{
		/// <summary>
		/// 
		/// </summary>
		/// <param name="val"></param>
		/// <param name="bez"></param>
		public FapStatus(int val, string bez) : base(val, bez, null)
		{
		}

		/// <summary>
		/// 
		/// </summary>
		public static FapStatus
			Erstellt = new FapStatus(6, Sprachtools.Translate("Erstellt")),
			Abgeschlossen = new FapStatus(14, Sprachtools.Translate("Abgeschlossen")),
			Ausschuss = new FapStatus(5, Sprachtools.Translate("Ausschuss gemeldet"));
	}

	/// <summary>
	/// 
	/// </summary>
	public class BdeHistorieArt : EnumWrapper
	{
		/// <summary>
		/// 
		/// </summary>
		/// <param name="val"></param>
		/// <param name="bez"></param>
		public BdeHistorieArt(int val, string bez) : base(val, bez, null)
		{
		}

		/// <summary>
		/// 
		/// </summary>
		public static BdeHistorieArt
			Mengenerfassung = new BdeHistorieArt(1, Sprachtools.Translate("Menge gemeldet")),
			Nacharbeit = new BdeHistorieArt(4, Sprachtools.Translate("Nacharbeit gemeldet")),
			Ausschuss = new BdeHistorieArt(5, Sprachtools.Translate("Ausschuss gemeldet")),
			ZeiterfassungTP = new BdeHistorieArt(7, Sprachtools.Translate("Zeiterfassung (TP)")),
			ZeiterfassungTS = new BdeHistorieArt(12, Sprachtools.Translate("Rüstzeiterfassung (TS)")),
			Mehrarbeit = new BdeHistorieArt(13, Sprachtools.Translate("Mehrmenge gemeldet")),
			nurPositionen = new BdeHistorieArt(1015, Sprachtools.Translate("nur Positionen")),
			nurZeiten = new BdeHistorieArt(1016, Sprachtools.Translate("nur Zeiten"));

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public static BdeHistorieArt[] GetValues()
		{
			// The cast succeeds only when the base returns an array whose runtime type is
			// BdeHistorieArt[].
			return (BdeHistorieArt[])(EnumWrapper.GetValues(typeof(BdeHistorieArt)));
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static BdeHistorieArt GetByID(int val)
		{
			// Looks up by this type and the given ID through the base class, then casts the result
			// back to BdeHistorieArt.
			return (BdeHistorieArt)(EnumWrapper.GetByID(typeof(BdeHistorieArt), val));
		}
	}
}
