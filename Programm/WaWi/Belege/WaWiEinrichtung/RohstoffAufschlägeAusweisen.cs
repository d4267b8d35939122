/*
 * Lists four display choices (purchase and sale, purchase only, sale only, never) as typed
 * instances of the shared enum wrapper, each pairing a numeric id with a label translated at
 * static initialisation.
 */
using System.Windows.Forms;

using static WindowsControlLibrary.Globalization.Sprachtools;

namespace WaWi.Belege.WaWiEinrichtung {
    public class RohstoffAufschlägeAusweisen : WindowsControlLibrary.Base.EnumWrapper {

		private RohstoffAufschlägeAusweisen(int id, string bez) : base(id, bez, null) { }

		public static RohstoffAufschlägeAusweisen GetByID(int val) { return (RohstoffAufschlägeAusweisen) WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(RohstoffAufschlägeAusweisen), val); }

		//! Werteliste !//

		public static readonly RohstoffAufschlägeAusweisen EinkaufUndVerkauf = new RohstoffAufschlägeAusweisen(0, Translate("Ein- und Verkauf"));
		public static readonly RohstoffAufschlägeAusweisen Einkauf = new RohstoffAufschlägeAusweisen(1, Translate("Einkauf"));
		public static readonly RohstoffAufschlägeAusweisen Verkauf = new RohstoffAufschlägeAusweisen(2, Translate("Verkauf"));
		public static readonly RohstoffAufschlägeAusweisen NichtAusweisen = new RohstoffAufschlägeAusweisen(3, Translate("Nie ausweisen"));

		/// <summary>
		/// Passes this type to the base class and casts the array it returns to this typed array.
		/// </summary>
		public static RohstoffAufschlägeAusweisen[] GetValues() { return (RohstoffAufschlägeAusweisen[])WindowsControlLibrary.Base.EnumWrapper.GetValues(typeof(RohstoffAufschlägeAusweisen)); }
    }

}
