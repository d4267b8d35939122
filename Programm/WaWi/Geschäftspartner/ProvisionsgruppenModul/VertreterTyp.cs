/*
 * Closed set of three representative kinds (Lieferant 0, Kunde 1, Personal 2) as EnumWrapper
 * instances, with labels translated once at type initialization. GetByID turns a stored integer
 * back into its instance, and GetValues lists all three.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Geschäftspartner.ProvisionsgruppenModul
{
	public class VertreterTyp : EnumWrapper
	{
		private VertreterTyp(int ID, string Bez) : base(ID, Bez) { }

		public static VertreterTyp GetByID(int Val)
		{
			return (VertreterTyp)EnumWrapper.GetByID(typeof(VertreterTyp), Val);
		}

		public static VertreterTyp[] GetValues()
		{
			return (VertreterTyp[])GetValues(typeof(VertreterTyp));
		}

		public static readonly VertreterTyp Lieferant = new VertreterTyp(0, Sprachtools.Translate("Lieferant"));
		public static readonly VertreterTyp Kunde = new VertreterTyp(1, Sprachtools.Translate("Kunde"));
		public static readonly VertreterTyp Personal = new VertreterTyp(2, Sprachtools.Translate("Personal"));
	}
}
