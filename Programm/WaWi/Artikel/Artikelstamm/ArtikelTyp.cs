/*
 * Provides the fixed set of article types as EnumWrapper instances with ids 0, 1, 3, 4 and 7 and
 * translated labels, and resolves stored ids back to them; GetByID also accepts ids 5 and 6, which
 * have no instance of their own.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Artikelstamm
{
	public class ArtikelTyp : EnumWrapper
	{
		ArtikelTyp(int id, string bez):base(id,bez)
		{

		}
		public static readonly ArtikelTyp Warenartikel = new
		ArtikelTyp(0,Sprachtools.Translate("Warenartikel"));

		public static readonly ArtikelTyp Dienstleistung = new
		ArtikelTyp(1,Sprachtools.Translate("Dienstleistung"));

		public static readonly ArtikelTyp Produktionsartikel = new
		ArtikelTyp(3,Sprachtools.Translate("Produktionsartikel"));

		public static readonly ArtikelTyp EinmalArtikel = new
		ArtikelTyp(4,Sprachtools.Translate("Einmalartikel"));

        /// <summary>
        /// Werkzeugartikel sind wie Dienstleistungsartikel, nur dass sie im Bestellwesen angezeigt werden.
        /// </summary>
        public static readonly ArtikelTyp Werkzeugartikel = new
        ArtikelTyp(7, Sprachtools.Translate("Werkzeugartikel"));


		public static ArtikelTyp GetByID(int val)
        {
         	// Ids 6 and 5 are answered with existing instances, so GetByID(6) returns
         	// Warenartikel, whose own id is 0; every other id goes to the EnumWrapper lookup for
         	// this type.
         	switch(val)
			{
			case 6:
				return Warenartikel;
			case 5:
				return Dienstleistung;
				default:
         	return (ArtikelTyp)EnumWrapper.GetByID(typeof(ArtikelTyp),val);
			}
        }
		public static ArtikelTyp[] GetValues()
        {
         	return (ArtikelTyp[])EnumWrapper.GetValues(typeof(ArtikelTyp));
        }


	}


}
