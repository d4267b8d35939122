/*
 * Defines a closed set of condition types as static instances of an EnumWrapper subclass, each
 * pairing an integer ID with a translated label. The private constructor keeps other code from
 * creating new values. GetByID and GetValues hand the type to the EnumWrapper lookups and cast the
 * results back to KonditionenTyp.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi {
	namespace Geschäftspartner.ProvisionsgruppenModul {
		/// <summary> 
		/// Klasse für alle Kontitionentypen
		/// </summary>
		public class KonditionenTyp:EnumWrapper {
			/// <summary>
			/// IDs run 0 to 8 in declaration order, and GetByID resolves by this number, so
			/// changing an ID changes what a given number maps to.
			/// </summary>
			public static readonly KonditionenTyp Kunde = new KonditionenTyp(0, Sprachtools.Translate("Kunde"));
			/// <summary>
			/// The label differs from the field name here: Kundengruppe shows "Kundenkategorie",
			/// and Warengruppe likewise shows "Artikelkategorie".
			/// </summary>
			public static readonly KonditionenTyp Kundengruppe = new KonditionenTyp(1, Sprachtools.Translate("Kundenkategorie"));
			public static readonly KonditionenTyp Artikel = new KonditionenTyp(2, Sprachtools.Translate("Artikel"));
			public static readonly KonditionenTyp Warengruppe = new KonditionenTyp(3, Sprachtools.Translate("Artikelkategorie"));
			public static readonly KonditionenTyp Verkaufsgebiet = new KonditionenTyp(4, Sprachtools.Translate("Verkaufsgebiet"));
			public static readonly KonditionenTyp Stückliste = new KonditionenTyp(5, Sprachtools.Translate("Stückliste"));
			public static readonly KonditionenTyp Kostenstelle = new KonditionenTyp(6, Sprachtools.Translate("Kostenstelle"));
			public static readonly KonditionenTyp Projekt = new KonditionenTyp(7, Sprachtools.Translate("Projekt"));
			public static readonly KonditionenTyp Betreuer = new KonditionenTyp(8, Sprachtools.Translate("Betreuer"));

			/// <summary>
			/// Konstrüjerer
			/// </summary>
			private KonditionenTyp(int ID, string BEZ) : base(ID, BEZ, null) { }

			/// <summary>
			/// Gibt ein Objekt des Wrappers zurück
			/// </summary>
			/// <param name="Val">Geforderte ID</param>
			public static KonditionenTyp GetByID(int Val) {
				// Passing typeof(KonditionenTyp) limits the lookup to this wrapper's values, which
				// makes the downcast valid.
				return (KonditionenTyp)GetByID(typeof(KonditionenTyp), Val);
			}
			/// <summary>
			/// Gibt alle Objekte des Wrappers zurück
			/// </summary>
			public static KonditionenTyp[] GetValues() {
				return (KonditionenTyp[])GetValues(typeof(KonditionenTyp));
			}
		}
	}
}
