/*
 * Defines a closed set of four margin bases (invoice line, invoice, order line, order) as
 * EnumWrapper instances, each pairing a fixed integer ID with a label translated once when the
 * static fields initialize. GetByID maps a stored integer back to its instance.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Geschäftspartner.ProvisionsgruppenModul
{
	public class Margenbasis : EnumWrapper
	{
		/// <summary>
		/// The private constructor keeps the set closed, so only the four static fields below ever
		/// exist.
		/// </summary>
		private Margenbasis(int ID, string Bez) : base(ID, Bez) { }

		public static Margenbasis GetByID(int Val)
		{
			return (Margenbasis)EnumWrapper.GetByID(typeof(Margenbasis), Val);
		}

		public static Margenbasis[] GetValues()
		{
			return (Margenbasis[])GetValues(typeof(Margenbasis));
		}

		public static readonly Margenbasis Rechnungsposition = new Margenbasis(0, Sprachtools.Translate("Rechnungsposition"));
		public static readonly Margenbasis Rechnung = new Margenbasis(1, Sprachtools.Translate("Rechnung"));
		public static readonly Margenbasis Auftragsposition = new Margenbasis(2, Sprachtools.Translate("Auftragsposition"));
		public static readonly Margenbasis Auftrag = new Margenbasis(3, Sprachtools.Translate("Auftrag"));
	}
}
