using WindowsControlLibrary.Misc;

namespace WaWi.Geschäftspartner
{
	/// <summary>
	/// Das Bild eines Geschäftspartners (Spalte blobBild der Zeile mit der KundenID).
	/// </summary>
	public class GeschäftspartnerImage : ZephirImage
	{
		public GeschäftspartnerImage(int ID) : base("kunden", "KundenID", "blobBild", ID)
		{
		}
	}
}
