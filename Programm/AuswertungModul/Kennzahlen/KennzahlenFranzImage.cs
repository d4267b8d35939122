using DatabaseLibrary;
using WindowsControlLibrary.Misc;

namespace AuswertungModul.Kennzahlen
{
	/// <summary>
	/// Französisches Bild einer Kennzahl: Spalte blobBildFRE der Zeile in kennzahlen_bilder (Schlüssel KennzahlenBildID).
	/// </summary>
	public class KennzahlenFranzImage : ZephirImage
	{
		/// <summary>
		/// Übernimmt das Bild aus der Zeile, die der Leser gerade hält (Kennzahlen LEFT JOIN kennzahlen_bilder);
		/// ohne Bildzeile bleibt die ID 0, bis die Bilderliste die Zeile anlegt.
		/// </summary>
		public KennzahlenFranzImage(int KZID, IDataReaderEx dr)
			: base("kennzahlen_bilder", "KennzahlenBildID", "blobBildFRE", dr.GetNullsafeInt("KennzahlenBildID", 0))
		{
			this.Bildsetzen(dr.GetBlob("blobBildFRE"));
		}
	}
}
