using DatabaseLibrary;
using WindowsControlLibrary.Misc;

namespace AuswertungModul.Kennzahlen
{
	/// <summary>
	/// Deutsches Bild einer Kennzahl: Spalte blobBild der Zeile in kennzahlen_bilder (Schlüssel KennzahlenBildID).
	/// </summary>
	public class KennzahlenDeutschImage : ZephirImage
	{
		/// <summary>
		/// Übernimmt das Bild aus der Zeile, die der Leser gerade hält (Kennzahlen LEFT JOIN kennzahlen_bilder);
		/// ohne Bildzeile bleibt die ID 0, bis die Bilderliste die Zeile anlegt.
		/// </summary>
		public KennzahlenDeutschImage(int KZID, IDataReaderEx dr)
			: base("kennzahlen_bilder", "KennzahlenBildID", "blobBild", dr.GetNullsafeInt("KennzahlenBildID", 0))
		{
			this.Bildsetzen(dr.GetBlob("blobBild"));
		}
	}
}
