/*
 * Defines the fixed set of field types as FeldTyp instances on top of EnumWrapper. Each instance
 * is built from a numeric ID and a label passed through Sprachtools.Translate. The IDs fall into
 * bands: plain value types use 0 to 5, a second set with the same labels uses 11 to 15, 99 means
 * unknown, object types start at 100, object-list types at 500, enum types at 1000, and BLOB is
 * 2000. GetByID and GetValues pass typeof(FeldTyp) to the EnumWrapper base and cast the result
 * back. GetByID throws when no instance matches.
 */
namespace WindowsControlLibrary.Berichtsgenerator
{
    using System;
	using WindowsControlLibrary.Base;
	using WindowsControlLibrary.Globalization;
	using DatabaseLibrary.Base;

	/// <summary>
	/// The constructor is private, so no code outside this class can create more FeldTyp values.
	/// Because the labels are set in static initializers, each label is translated only once, when
	/// the type is first initialized, in whatever language Sprachtools is using at that moment.
	/// </summary>
	public class FeldTyp : EnumWrapper
	{
        public static readonly FeldTyp Kein                  = new FeldTyp(0, Sprachtools.Translate("Kein"));
        /// <summary>
        /// String and StringEx share one label, as do Decimal and DecimalEx and the others, so the
        /// label alone cannot tell the two sets apart. Each Ex ID is the plain ID plus 10, so 1
        /// becomes 11 and 5 becomes 15.
        /// </summary>
        public static readonly FeldTyp String                = new FeldTyp(1, Sprachtools.Translate("Text"));
        public static readonly FeldTyp Decimal               = new FeldTyp(2, Sprachtools.Translate("Numerisch"));
        public static readonly FeldTyp Datum                 = new FeldTyp(3, Sprachtools.Translate("Datum"));
        public static readonly FeldTyp Boolean               = new FeldTyp(4, Sprachtools.Translate("Ja/Nein"));
        public static readonly FeldTyp Integer               = new FeldTyp(5, Sprachtools.Translate("Ganzzahl"));

		public static readonly FeldTyp StringEx              = new FeldTyp(11, Sprachtools.Translate("Text"));
		public static readonly FeldTyp DecimalEx             = new FeldTyp(12, Sprachtools.Translate("Numerisch"));
		public static readonly FeldTyp DatumEx               = new FeldTyp(13, Sprachtools.Translate("Datum"));
		public static readonly FeldTyp BooleanEx             = new FeldTyp(14, Sprachtools.Translate("Ja/Nein"));
		public static readonly FeldTyp IntegerEx             = new FeldTyp(15, Sprachtools.Translate("Ganzzahl"));

        /// <summary>
        /// 99 sits between the value-type IDs and MinObjectType, so it lies outside every Min/Max
        /// band declared below.
        /// </summary>
        public static readonly FeldTyp Unbekannt             = new FeldTyp(99, Sprachtools.Translate("Unbekannt"));

        // Objekte
        public static int MinObjectType                      = 100;
        /// <summary>
        /// MinObjectType and MaxObjectType bound this band to 100 through 499. The declared object
        /// types use 100 to 118, so new object types fit up to 499 without leaving the band.
        /// </summary>
        public static readonly FeldTyp Artikel               = new FeldTyp(100, Sprachtools.Translate("Artikel"));
        public static readonly FeldTyp Geschäftspartner      = new FeldTyp(101, Sprachtools.Translate("Geschäftspartner"));
        public static readonly FeldTyp Kategorie             = new FeldTyp(102, Sprachtools.Translate("Kategorie"));
        public static readonly FeldTyp Benutzer              = new FeldTyp(103, Sprachtools.Translate("Benutzer"));
        public static readonly FeldTyp Vertreter             = new FeldTyp(104, Sprachtools.Translate("Vertreter"));
        public static readonly FeldTyp Kostenstelle          = new FeldTyp(105, Sprachtools.Translate("Kostenstelle"));
        public static readonly FeldTyp Kostenträger          = new FeldTyp(106, Sprachtools.Translate("Kostenträger"));
        public static readonly FeldTyp Fibukonto             = new FeldTyp(107, Sprachtools.Translate("Fibukonto"));
        public static readonly FeldTyp Steuerschlüssel       = new FeldTyp(108, Sprachtools.Translate("Steuerschlüssel"));
        public static readonly FeldTyp Projekt               = new FeldTyp(109, Sprachtools.Translate("Projekt"));
        public static readonly FeldTyp Personal              = new FeldTyp(110, Sprachtools.Translate("Personal"));
        public static readonly FeldTyp Lagerbereich          = new FeldTyp(111, Sprachtools.Translate("Lagerbereich"));
        public static readonly FeldTyp Anschrift             = new FeldTyp(112, Sprachtools.Translate("Anschrift"));
        public static readonly FeldTyp Beleg                 = new FeldTyp(113, Sprachtools.Translate("Beleg"));
        public static readonly FeldTyp Land                  = new FeldTyp(114, Sprachtools.Translate("Land"));
        public static readonly FeldTyp LieferantenArtikel    = new FeldTyp(115, Sprachtools.Translate("Lieferantenartikel"));
        public static readonly FeldTyp Verkaufsgebiet        = new FeldTyp(116, Sprachtools.Translate("Verkaufsgebiet"));
        public static readonly FeldTyp Einheiten             = new FeldTyp(117, Sprachtools.Translate("Einheiten"));
        public static readonly FeldTyp Aufgabe               = new FeldTyp(118, Sprachtools.Translate("Aufgabe"));
        public static int MaxObjectType                      = 499;

        // Object Listen
        public static int MinObjectListType                  = 500;
        /// <summary>
        /// Object-list types lie between MinObjectListType (500) and MaxObjectListType (999). Only
        /// 500 and 501 are used.
        /// </summary>
        public static readonly FeldTyp Kontaktart             = new FeldTyp(500, Sprachtools.Translate("Kontaktart"));
        public static readonly FeldTyp Sprachetyp             = new FeldTyp(501, Sprachtools.Translate("Sprache"));
        public static int MaxObjectListType                  = 999;

        // Enum
        public static int MinEnumType                        = 1000;
        /// <summary>
        /// Enum-backed types use IDs from MinEnumType (1000) up to MaxEnumType (1999). The declared
        /// ones run without gaps from 1000 to 1015.
        /// </summary>
        public static readonly FeldTyp GeschäftspartnerTyp    = new FeldTyp(1000, Sprachtools.Translate("Geschäftspartnertyp"));
        public static readonly FeldTyp GeschäftspartnerStatus = new FeldTyp(1001, Sprachtools.Translate("Geschäftspartnerstatus"));
        public static readonly FeldTyp LieferantenTyp        = new FeldTyp(1002, Sprachtools.Translate("Lieferantentyp"));
        public static readonly FeldTyp Zahlungsart           = new FeldTyp(1003, Sprachtools.Translate("Zahlungsart"));
        public static readonly FeldTyp Mehrwertsteuerberechnungsart = new FeldTyp(1004, Sprachtools.Translate("Mehrwertsteuerberechnungsart"));
        public static readonly FeldTyp Belegtyp              = new FeldTyp(1005, Sprachtools.Translate("Belegtyp"));
        public static readonly FeldTyp BruttoNetto           = new FeldTyp(1006, Sprachtools.Translate("Brutto/Netto"));
        public static readonly FeldTyp SerienNrVerw          = new FeldTyp(1007, Sprachtools.Translate("Seriennummern"));
        public static readonly FeldTyp ChargenNrVerw         = new FeldTyp(1008, Sprachtools.Translate("Chargennummern"));
        public static readonly FeldTyp ArtikelTyp            = new FeldTyp(1009, Sprachtools.Translate("Artikeltyp"));
        public static readonly FeldTyp BuchungsperiodenStatus = new FeldTyp(1010, Sprachtools.Translate("BuchungsperiodenStatus"));
        public static readonly FeldTyp TeilnehmerTyp         = new FeldTyp(1011, Sprachtools.Translate("TeilnehmerTyp"));
        public static readonly FeldTyp EKPSchema             = new FeldTyp(1012, Sprachtools.Translate("EKP Schema"));
        public static readonly FeldTyp NiederlassungTyp      = new FeldTyp(1013, Sprachtools.Translate("NiederlassungTyp"));
        public static readonly FeldTyp FertigungsauftragStatus = new FeldTyp(1014, Sprachtools.Translate("Fertigungsauftragstatus"));
        public static readonly FeldTyp FertigungsauftragPositionstyp = new FeldTyp(1015, Sprachtools.Translate("Fertigungsauftragpositionstyp"));
        public static int MaxEnumType                        = 1999;

        // BLOB
        public static readonly FeldTyp Blob                  = new FeldTyp(2000, Sprachtools.Translate("BLOB"));
        #region statische Methoden
        // Statics
        public static new FeldTyp GetByID(int Val)
        {
            // The base lookup runs once just to test for null. An ID that no field uses, such as
            // 7, raises ZephirIllegalOperationException with a translated message instead of
            // returning null. Because this method hides the base one with new, callers of
            // FeldTyp.GetByID get this check.
            if (EnumWrapper.GetByID(typeof(FeldTyp), Val) == null)
                throw new ZephirIllegalOperationException(Sprachtools.Translate("FeldTyp nicht gefunden"));

            // This calls the two-argument base overload, not this method, so there is no
            // recursion.
            return (FeldTyp)GetByID(typeof(FeldTyp), Val);
        }

        /// <summary>
        /// The cast succeeds only if the base returns an array whose runtime element type is
        /// FeldTyp. Array covariance does not allow a plain EnumWrapper[] to be cast down.
        /// </summary>
        public static new FeldTyp[] GetValues()
        {
            return (FeldTyp[])GetValues(typeof(FeldTyp));
        }
        #endregion

        #region private Methoden
        /// <summary>
        /// ID and Bez are handed to EnumWrapper unchanged.
        /// </summary>
        private FeldTyp(int ID, string Bez)
            : base(ID, Bez)
		{
		}
		#endregion

	}
}
