/*
 * Defines the period units days, weeks, months and years as typed instances of the shared enum
 * wrapper, each pairing a numeric id with a label translated once at static initialisation.
 */
using System.Windows.Forms;

using static WindowsControlLibrary.Globalization.Sprachtools;

namespace WaWi.Belege.Verträge {
    public class PeriodenTyp : WindowsControlLibrary.Base.EnumWrapper {

		/// <summary>
		/// Private, so the static fields below are the only instances this class creates.
		/// </summary>
		private PeriodenTyp(int id, string bez) : base(id, bez, null) { }

		public static PeriodenTyp GetByID(int val) { return (PeriodenTyp) WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(PeriodenTyp), val); }

		//! Werteliste !//

		public static readonly PeriodenTyp Täglich = new PeriodenTyp(1, Translate("Tage"));
		public static readonly PeriodenTyp Wöchentlich = new PeriodenTyp(2, Translate("Wochen"));
		public static readonly PeriodenTyp Monatlich = new PeriodenTyp(3, Translate("Monate"));
		public static readonly PeriodenTyp Jährlich = new PeriodenTyp(4, Translate("Jahre"));

		public static PeriodenTyp[] GetValues() { return (PeriodenTyp[])WindowsControlLibrary.Base.EnumWrapper.GetValues(typeof(PeriodenTyp)); }
    }

}
