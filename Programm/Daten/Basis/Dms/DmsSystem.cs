/*
 * Defines two enum-like document store values, a file system one and ecoDMS, each with an ID and a
 * translated display name.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace Daten.Basis.Dms
{
	public class DmsSystem : EnumWrapper
	{
		private DmsSystem(int Val, string Bez)
			: base(Val, Bez)
		{
		}

		public static readonly DmsSystem Dateisystem = new DmsSystem(1, Sprachtools.Translate("ZEPHIR - Dateisystem"));
		public static readonly DmsSystem EcoDMS = new DmsSystem(2, Sprachtools.Translate("ecoDMS"));
	}
}
