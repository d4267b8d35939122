/*
 * Three enum-like option sets built on EnumWrapper: when to apply a calculation scheme, whether to
 * add or subtract a percentage or an amount, and whether to use article-master or catalog
 * articles. Each class has a private constructor, so only its static instances exist, and its
 * GetByID and GetValues pass its own type to the base and cast the result. EkpKalkulationsArt
 * builds its amount labels from a currency name queried from the database when the type
 * initializes.
 */
namespace WaWi.Artikel.Kalkulation
{
	/// <summary>
	/// The four IDs start at 1; the labels read as no recalculation, always the default scheme, the
	/// article's own scheme or none, and the article's own scheme or else the default.
	/// </summary>
	public class KalkulationsSchemaAnwendung : WindowsControlLibrary.Base.EnumWrapper
	{
		/// <summary>
		/// Private, so no instances can exist beyond the four static fields.
		/// </summary>
		private KalkulationsSchemaAnwendung(int id, string bez) : base(id, bez)
		{
		}

		/// <summary>
		/// Passes this type so the base looks up only among this class's instances, then casts the
		/// result back.
		/// </summary>
		public static KalkulationsSchemaAnwendung GetByID(int val)
		{
			return (KalkulationsSchemaAnwendung)WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(KalkulationsSchemaAnwendung), val);
		}

		/// <summary>
		/// Casts the base result to this class's array type.
		/// </summary>
		public static KalkulationsSchemaAnwendung[] GetValues()
		{
			return (KalkulationsSchemaAnwendung[])WindowsControlLibrary.Base.EnumWrapper.GetValues(typeof(KalkulationsSchemaAnwendung));
		}
		
		public static readonly KalkulationsSchemaAnwendung NichtAnwenden = new KalkulationsSchemaAnwendung(1,WindowsControlLibrary.Globalization.Sprachtools.Translate("Keine Neukalkulation",new object[]{}));
		public static readonly KalkulationsSchemaAnwendung ImmerVorgabe = new KalkulationsSchemaAnwendung(2,WindowsControlLibrary.Globalization.Sprachtools.Translate("Immer Vorgabekalkulationsschema",new object[]{}));
		public static readonly KalkulationsSchemaAnwendung ImmerEigenes = new KalkulationsSchemaAnwendung(3,WindowsControlLibrary.Globalization.Sprachtools.Translate("Kalkulationsschema des Artikels wenn vorhanden, sonst nicht kalkulieren",new object[]{}));
		public static readonly KalkulationsSchemaAnwendung NurVorgabeWennKeinEigenes = new KalkulationsSchemaAnwendung(4,WindowsControlLibrary.Globalization.Sprachtools.Translate("Kalkulationsschema des Artikels wenn vorhanden, sonst Vorgabe",new object[]{}));
	}

	public class EkpKalkulationsArt : WindowsControlLibrary.Base.EnumWrapper
	{
		private EkpKalkulationsArt(int id, string bez) : base(id, bez)
		{
		}

		public static EkpKalkulationsArt GetByID(int val)
		{
			return (EkpKalkulationsArt)WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(EkpKalkulationsArt), val);
		}

		public static EkpKalkulationsArt[] GetValues()
		{
			return (EkpKalkulationsArt[])WindowsControlLibrary.Base.EnumWrapper.GetValues(typeof(EkpKalkulationsArt));
		}

		/// <summary>
		/// Static initializers run in textual order, so this field must stay above EuroAufschlagen
		/// and EuroAbschlagen, or their labels would be built before it is set. The query runs at
		/// type initialization, so DbConnection.Current and Mandant.Current must be available by
		/// then.
		/// </summary>
		private static string währung = WindowsControlLibrary.Globalization.Sprachtools.TranslateVar(DatabaseLibrary.DbConnection.Current.gettext("SELECT aWaehrung FROM waehrung WHERE WaehrungID="+WindowsControlLibrary.Mandanten.Mandant.Current.WährungID.ToString()));
		/// <summary>
		/// IDs 1 and 2 adjust by a percentage, and 3 and 4 by an amount; the amount labels are the
		/// currency text, a space and the translated verb.
		/// </summary>
		public static readonly EkpKalkulationsArt ProzentAufschlagen = new EkpKalkulationsArt(1, WindowsControlLibrary.Globalization.Sprachtools.Translate("Prozent aufschlagen",new object[]{}));
		public static readonly EkpKalkulationsArt ProzentAbschlagen = new EkpKalkulationsArt(2, WindowsControlLibrary.Globalization.Sprachtools.Translate("Prozent abschlagen",new object[]{}));
		public static readonly EkpKalkulationsArt EuroAufschlagen = new EkpKalkulationsArt(3, währung + " "+ WindowsControlLibrary.Globalization.Sprachtools.Translate("aufschlagen",new object[]{}));
		public static readonly EkpKalkulationsArt EuroAbschlagen = new EkpKalkulationsArt(4, währung + " "+ WindowsControlLibrary.Globalization.Sprachtools.Translate("abschlagen",new object[]{}));
	}

	
	/// <summary>
	/// Two choices: articles in the article master (ID 1) and catalog articles (ID 2).
	/// </summary>
	public class ArtikelListe : WindowsControlLibrary.Base.EnumWrapper
	{
		private ArtikelListe(int id, string bez) : base(id, bez){}

		public static ArtikelListe GetByID(int val)
		{
			return (ArtikelListe)WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(ArtikelListe), val);
		}

		public static ArtikelListe[] GetValues()
		{
			return (ArtikelListe[])WindowsControlLibrary.Base.EnumWrapper.GetValues(typeof(ArtikelListe));
		}

		public static readonly ArtikelListe Artikelstamm = new ArtikelListe(1,WindowsControlLibrary.Globalization.Sprachtools.Translate("Artikel im Artikelstamm",new object[]{}));
		public static readonly ArtikelListe Katalogartikel = new ArtikelListe(2, WindowsControlLibrary.Globalization.Sprachtools.Translate("Katalogartikel",new object[]{}));
	}
}
