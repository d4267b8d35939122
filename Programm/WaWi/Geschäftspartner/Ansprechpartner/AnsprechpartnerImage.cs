using WindowsControlLibrary.Misc;

namespace WaWi.Geschäftspartner.Ansprechpartner
{
	/// <summary>
	/// Das Bild eines Ansprechpartners (Spalte blobBild der Zeile mit der AnspID).
	/// </summary>
	public class AnsprechpartnerImage : ZephirImage
	{
		public AnsprechpartnerImage(int ID) : base("ansprechpartner", "AnspID", "blobBild", ID)
		{
		}
	}
}
