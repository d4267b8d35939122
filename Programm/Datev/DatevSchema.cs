/*
 * Defines a fixed set of schema values, each pairing a numeric ID with a translated label, and
 * looks them up by ID or as a full list through the EnumWrapper base, which receives this type to
 * resolve them.
 */
namespace Datev
{
    public class DatevSchema : WindowsControlLibrary.Base.EnumWrapper
    {
        /// <summary>
        /// Private, so the four static fields below are the only instances.
        /// </summary>
        private DatevSchema(int ID, string Bez)
            : base(ID, Bez, null) { }

        public static DatevSchema GetByID(int Val)
        {
            return (DatevSchema)GetByID(typeof(DatevSchema), Val);
        }

        /// <summary>
        /// Only 0 maps to 11; every other value, e.g. 5 or -1, maps to 13.
        /// </summary>
        public static int GetAbrechnungsNr(int Val)
        {
            if (Val == 0)
                return 11;
            return 13;
        }
        public static DatevSchema[] GetValues()
        {
            return (DatevSchema[])GetValues(typeof(DatevSchema));
        }

        public static readonly DatevSchema Bewegungsdaten = new DatevSchema(21, WindowsControlLibrary.Globalization.Sprachtools.Translate("Buchungsstapel"));
        public static readonly DatevSchema StammKonten = new DatevSchema(20, WindowsControlLibrary.Globalization.Sprachtools.Translate("Kontenbeschriftungen"));
        public static readonly DatevSchema StammDebKred = new DatevSchema(16, WindowsControlLibrary.Globalization.Sprachtools.Translate("Debitoren/Kreditoren"));
        public static readonly DatevSchema Zahlungsbedingungen = new DatevSchema(46, WindowsControlLibrary.Globalization.Sprachtools.Translate("Zahlungsbedingungen"));
    }
}
