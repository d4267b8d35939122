using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Geschäftspartner
{
	/// <summary>
	/// Wie Rechnungen des Geschäftspartners im Schnelldruck ausgegeben werden (Spalte kunden.eRechnungsSchnelldruck).
	/// Die IDs werden gespeichert und dürfen sich nicht ändern.
	/// </summary>
	public class RechnungsSchnelldruck : EnumWrapper
	{
		public static readonly RechnungsSchnelldruck Drucken = new RechnungsSchnelldruck(0, Sprachtools.Translate("Drucken"));
		public static readonly RechnungsSchnelldruck Email = new RechnungsSchnelldruck(1, Sprachtools.Translate("E-Mail"));
		public static readonly RechnungsSchnelldruck Fax = new RechnungsSchnelldruck(2, Sprachtools.Translate("Fax"));

		private RechnungsSchnelldruck(int ID, string Bez) : base(ID, Bez) { }

		/// <summary>
		/// Unbekannte IDs ergeben Drucken.
		/// </summary>
		public static RechnungsSchnelldruck GetByID(int Val)
		{
			return (RechnungsSchnelldruck)GetByID(typeof(RechnungsSchnelldruck), Val) ?? Drucken;
		}
	}
}
