using DatabaseLibrary;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace WindowsControlLibrary.Misc
{
	/// <summary>
	/// Werteinheit einer Ergebniszeile direkt am Reader lesen: Wert in der Spalte Name, Einheit in Name+"WE"
	/// (wie <see cref="WE.GetWertEinheit(IDataReaderEx, string)"/>; ohne Einheit <see langword="null"/>).
	/// </summary>
	public static class WertEinheitExtensions
	{
		public static WertEinheit GetWertEinheit(this IDataReaderEx Reader, string Name) => WE.GetWertEinheit(Reader, Name);

		/// <summary>
		/// Werteinheit in der Einheit EinheitID (null gilt als 0), wie <see cref="WertEinheit.GetNullsafeWerteinheit(WertEinheit, int)"/>.
		/// </summary>
		public static WertEinheit GetNullsafeWerteinheit(this WertEinheit Wert, int EinheitID) => WertEinheit.GetNullsafeWerteinheit(Wert, EinheitID);
	}
}
