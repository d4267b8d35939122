using DatabaseLibrary;
using WindowsControlLibrary.Misc;

namespace AuswertungModul.Kennzahlen
{
	/// <summary>
	/// Spanisches Bild einer Kennzahl: Spalte blobBildSPA der Zeile in kennzahlen_bilder (Schlüssel KennzahlenBildID).
	/// </summary>
	public class KennzahlenSpanImage : ZephirImage
	{
		/// <summary>
		/// Übernimmt das Bild aus der Zeile, die der Leser gerade hält (Kennzahlen LEFT JOIN kennzahlen_bilder);
		/// ohne Bildzeile bleibt die ID 0, bis die Bilderliste die Zeile anlegt.
		/// </summary>
		public KennzahlenSpanImage(int KZID, IDataReaderEx dr)
			: base("kennzahlen_bilder", "KennzahlenBildID", "blobBildSPA", dr.GetNullsafeInt("KennzahlenBildID", 0))
		{
			this.Bildsetzen(dr.GetBlob("blobBildSPA"));
		}
	}
}
