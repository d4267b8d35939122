using WindowsControlLibrary.Misc;

namespace WaWi.Artikel.Lieferantenkatalog
{
	/// <summary>
	/// Das Bild eines Lieferantenartikels (Spalte blobBild der Zeile mit der LieferantenArtikelstammID).
	/// </summary>
	public class LieferantenArtikelImage : ZephirImage
	{
		/// <summary>
		/// ID 0 steht für einen noch nicht gespeicherten Datensatz; die ID wird dann mit SetID gesetzt.
		/// </summary>
		public LieferantenArtikelImage() : this(0)
		{
		}

		public LieferantenArtikelImage(int ID) : base("lieferantenartikelstamm", "LieferantenArtikelstammID", "blobBild", ID)
		{
		}
	}
}
