using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
namespace WaWi {
	namespace Geschäftspartner.ProvisionsgruppenModul {
		/// <summary> 
		/// Klasse für Kondidtionenverknüpfungstypen
		/// </summary>
		public class KonditionenVerknüpfungsTyp:EnumWrapper {
			/// <summary>
			/// These IDs are persisted as the link type of conditions; the numbers must stay
			/// stable, while the translated names are for display only.
			/// </summary>
			public static readonly KonditionenVerknüpfungsTyp Und = new KonditionenVerknüpfungsTyp(0, Sprachtools.Translate("Und"));
			public static readonly KonditionenVerknüpfungsTyp Nicht = new KonditionenVerknüpfungsTyp(1, Sprachtools.Translate("Nicht"));
			public static readonly KonditionenVerknüpfungsTyp Vorrang = new KonditionenVerknüpfungsTyp(2, Sprachtools.Translate("Vorrang"));
			public static readonly KonditionenVerknüpfungsTyp Nachrang = new KonditionenVerknüpfungsTyp(3, Sprachtools.Translate("Nachrang"));

			/// <summary>
			/// Konstrüjerer
			/// </summary>
			private KonditionenVerknüpfungsTyp(int ID, string Bez) : base(ID, Bez, null) { }

			/// <summary>
			/// Gibt ein Objekt des Wrappers zurück
			/// </summary>
			/// <param name="Val">Geforderte ID</param>
			public static KonditionenVerknüpfungsTyp GetByID(int Val) {
				// The cast assumes the base lookup returns a registered instance of this type.
				return (KonditionenVerknüpfungsTyp)GetByID(typeof(KonditionenVerknüpfungsTyp), Val);
			}
			/// <summary>
			/// Gibt alle Objekte des Wrappers zurück
			/// </summary>
			public static KonditionenVerknüpfungsTyp[] GetValues() {
				return (KonditionenVerknüpfungsTyp[])GetValues(typeof(KonditionenVerknüpfungsTyp));
			}
		}
	}
}
