using WindowsControlLibrary.Misc;

namespace WaWi.Geschäftspartner.VerkaufsgebieteModul
{
	/// <summary>
	/// Das Bild eines Verkaufsgebiets (Spalte blobBild der Zeile mit der verkaufsgebietID).
	/// </summary>
	public class VerkaufsgebieteImage : ZephirImage
	{
		public VerkaufsgebieteImage(int ID) : base("verkaufsgebiete", "verkaufsgebietID", "blobBild", ID)
		{
		}
	}
}
