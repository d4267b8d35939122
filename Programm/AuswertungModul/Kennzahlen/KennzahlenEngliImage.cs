using DatabaseLibrary;
using WindowsControlLibrary.Misc;

namespace AuswertungModul.Kennzahlen
{
	/// <summary>
	/// Englisches Bild einer Kennzahl: Spalte blobBildENG der Zeile in kennzahlen_bilder (Schlüssel KennzahlenBildID).
	/// </summary>
	public class KennzahlenEngliImage : ZephirImage
	{
		/// <summary>
		/// Übernimmt das Bild aus der Zeile, die der Leser gerade hält (Kennzahlen LEFT JOIN kennzahlen_bilder);
		/// ohne Bildzeile bleibt die ID 0, bis die Bilderliste die Zeile anlegt.
		/// </summary>
		public KennzahlenEngliImage(int KZID, IDataReaderEx dr)
			: base("kennzahlen_bilder", "KennzahlenBildID", "blobBildENG", dr.GetNullsafeInt("KennzahlenBildID", 0))
		{
			this.Bildsetzen(dr.GetBlob("blobBildENG"));
		}
	}
}
