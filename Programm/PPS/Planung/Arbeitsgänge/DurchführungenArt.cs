/*
 * Enum-like set of three execution kinds, 0, 1 and 2, each labelled with a translated text;
 * GetValues and GetByID pass this type to the base lookups and cast the result.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PPS.Planung.Arbeitsgänge
{
	public class DurchführungenArt:EnumWrapper
	{
		private DurchführungenArt(int val, string bez):base(val, bez, null)
		{}

		public static DurchführungenArt[] GetValues()
		{
			return (DurchführungenArt[])GetValues(typeof(DurchführungenArt));
		}

		public static DurchführungenArt GetByID(int val)
		{
			return (DurchführungenArt)GetByID(typeof(DurchführungenArt),val);
		}

		public static DurchführungenArt Beliebig = new DurchführungenArt(0, Sprachtools.Translate("variabel / fix"));
			public static DurchführungenArt Variabel = new DurchführungenArt(1, Sprachtools.Translate("variabel"));
			public static DurchführungenArt Fix= new DurchführungenArt(2, Sprachtools.Translate("fix"));
	}
}
