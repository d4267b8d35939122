using DatabaseLibrary;
using DatabaseLibrary.Base;

namespace WindowsControlLibrary.Misc
{
	/// <summary>
	/// Das Standardbild eines Basisartikels (Tabelle basisartikel_bilder).
	/// </summary>
	public class BasisartikelImage : ZephirImage
	{
		private readonly int position;

		/// <summary>
		/// Lädt die Kopfdaten des Standardbildes des Basisartikels; hat der Artikel noch keins (oder ist
		/// die ID noch ungültig), wird beim Speichern ein neues Standardbild angelegt.
		/// </summary>
		/// <param name="BasisArtikelID">ID des Basisartikels.</param>
		public BasisartikelImage(int BasisArtikelID) : this(BasisArtikelID, LadeStandardbild(BasisArtikelID))
		{
		}

		private BasisartikelImage(int BasisArtikelID, (int BildID, string Name, string Typ, int? Flags, int? RahmenID, int Position) Zeile)
			: base("basisartikel_bilder", "BasisArtikelBildID", "BasisArtikelID", "BLOBBILD", Zeile.BildID, BasisArtikelID,
				Zeile.Name, true, Zeile.RahmenID, Zeile.Typ)
		{
			if (Zeile.Flags.HasValue)
				Flags = Zeile.Flags.Value;
			position = Zeile.Position;
		}

		/// <summary>
		/// Position des Bildes unter den Bildern des Artikels.
		/// </summary>
		public int Position
		{
			get { return position; }
		}

		private static (int, string, string, int?, int?, int) LadeStandardbild(int BasisArtikelID)
		{
			if (!DatensatzToolkit.IsValidID(BasisArtikelID))
				return (0, null, null, null, null, 0);

			using (DataReaderEx dr = DbConnection.Current.getResultReaderEx(
				"SELECT BasisArtikelBildID, aName, aTyp, bStandard, RahmenID, Position FROM basisartikel_bilder" +
				" WHERE BasisArtikelID=@id AND (bStandard & 1)=1 ORDER BY Position LIMIT 1",
				new Parameter("id", BasisArtikelID)))
			{
				if (!dr.Read())
					return (0, null, null, null, null, 0);
				return (dr.GetInt32("BasisArtikelBildID"), dr.GetNullsafeString("aName", null), dr.GetNullsafeString("aTyp", null),
					dr.GetNullsafeInt("bStandard"), dr.GetNullableInt("RahmenID"), dr.GetNullsafeInt("Position"));
			}
		}
	}
}
