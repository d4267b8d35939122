/*
 * Two-value enumeration choosing gross or net amounts: Brutto has ID 0 and Netto ID 1, each
 * labelled through Sprachtools.Translate once at type initialization, with lookups by ID or full
 * list going through EnumWrapper.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Belege { 
	public class BruttoNetto : EnumWrapper {
		private BruttoNetto(int ID, string Bez)
			  : base(ID, Bez, null) {
		}

		public static BruttoNetto GetByID(int Val) {
			return GetByID(typeof(BruttoNetto), Val) as BruttoNetto;
		}

		public static BruttoNetto[] GetValues() {
			return GetValues(typeof(BruttoNetto)) as BruttoNetto[];
		}

		public readonly static BruttoNetto Brutto = new BruttoNetto(0, Sprachtools.Translate("Brutto"));
		public readonly static BruttoNetto Netto = new BruttoNetto(1, Sprachtools.Translate("Netto"));
	}
}
