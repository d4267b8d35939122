using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
namespace WaWi {
	namespace Geschäftspartner.ProvisionsgruppenModul {
		/// <summary> 
		/// Klasse für Abrechnungsquellen
		/// </summary>
		public class Abrechnungsquelle : EnumWrapper {

			/// <summary>
			/// The numeric IDs are what gets stored and passed to GetByID, so changing them breaks
			/// the mapping of existing values; only the displayed text may change.
			/// </summary>
			public static readonly Abrechnungsquelle Verkauf = new Abrechnungsquelle(0, Sprachtools.Translate("im Rechnungsausgangsbuch gebuchte Belege"));
			public static readonly Abrechnungsquelle FiBu = new Abrechnungsquelle(1, Sprachtools.Translate("in der Finanzbuchhaltung verbuchte Belege"));



			/// <summary>
			/// Konstrüjerer
			/// </summary>
			private Abrechnungsquelle(int ID, string Bez) : base(ID, Bez, null) { }

			/// <summary>
			/// Gibt ein Objekt des Wrappers zurück
			/// </summary>
			/// <param name="Val">Geforderte ID</param>
			public static Abrechnungsquelle GetByID(int Val) {
				// The cast assumes the base lookup returns an instance registered for this type.
				return (Abrechnungsquelle)GetByID(typeof(Abrechnungsquelle), Val);
			}
			/// <summary>
			/// Gibt alle Objekte des Wrappers zurück
			/// </summary>
			public static Abrechnungsquelle[] GetValues() {
				return (Abrechnungsquelle[])GetValues(typeof(Abrechnungsquelle));
			}
		}
	}
}
