/*
 * Defines the kinds of machine report as id-backed EnumWrapper values, each with a translated
 * label. The six static instances carry ids 0 to 5. GetValues and GetByID forward to the base
 * lookups with this type and cast the result back.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PPS.Enumerations
{
	public class MaschinenmeldungTyp : EnumWrapper
	{
		private MaschinenmeldungTyp(int val, string bez) : base(val, bez, null)
		{
		}

		public static MaschinenmeldungTyp[] GetValues()
		{
			return (MaschinenmeldungTyp[])GetValues(typeof(MaschinenmeldungTyp));
		}

		/// <summary>
		/// Looks up the instance whose id equals val through the base lookup for this type.
		/// </summary>
		public static MaschinenmeldungTyp GetByID(int val)
		{
			return (MaschinenmeldungTyp)GetByID(typeof(MaschinenmeldungTyp), val);
		}

		public static MaschinenmeldungTyp Stillstand = new MaschinenmeldungTyp(0, Sprachtools.Translate("Stillstand"));
		public static MaschinenmeldungTyp Fehler = new MaschinenmeldungTyp(1, Sprachtools.Translate("Fehler"));
		public static MaschinenmeldungTyp Reparatur = new MaschinenmeldungTyp(2, Sprachtools.Translate("Reparatur"));
		public static MaschinenmeldungTyp Wartung = new MaschinenmeldungTyp(3, Sprachtools.Translate("Wartung"));
		public static MaschinenmeldungTyp Inspektion = new MaschinenmeldungTyp(4, Sprachtools.Translate("Inspektion"));
		public static MaschinenmeldungTyp Prüflauf = new MaschinenmeldungTyp(5, Sprachtools.Translate("Prüflauf"));
	}
}
