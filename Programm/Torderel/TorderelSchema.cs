namespace Torderel
{
    /// <summary>
    /// Record types offered for the export, each carrying a numeric ID and a label translated once
    /// when the class is first used.
    /// </summary>
    public class TorderelSchema : WindowsControlLibrary.Base.EnumWrapper
    {
        private TorderelSchema(int ID, string Bez)
            : base(ID, Bez, null) { }

        /// <summary>
        /// Returns null when the base lookup finds nothing, because the cast passes null through.
        /// </summary>
        public static TorderelSchema GetByID(int Val)
        {
            return (TorderelSchema)GetByID(typeof(TorderelSchema), Val);
        }

        /// <summary>
        /// Only 0 maps to 11; every other value, including negatives, maps to 13.
        /// </summary>
        public static int GetAbrechnungsNr(int Val)
        {
            if (Val == 0)
                return 11;
            return 13;
        }
        public static TorderelSchema[] GetValues()
        {
            return (TorderelSchema[])GetValues(typeof(TorderelSchema));
        }

        /// <summary>
        /// The IDs are not in ascending order; keep them unique so a lookup by ID resolves to one
        /// entry.
        /// </summary>
        public static readonly TorderelSchema Bewegungsdaten = new TorderelSchema(21, WindowsControlLibrary.Globalization.Sprachtools.Translate("Buchungsstapel"));
        public static readonly TorderelSchema StammKonten = new TorderelSchema(20, WindowsControlLibrary.Globalization.Sprachtools.Translate("Kontenbeschriftungen"));
        public static readonly TorderelSchema StammDebKred = new TorderelSchema(16, WindowsControlLibrary.Globalization.Sprachtools.Translate("Debitoren/Kreditoren"));
        public static readonly TorderelSchema Zahlungsbedingungen = new TorderelSchema(46, WindowsControlLibrary.Globalization.Sprachtools.Translate("Zahlungsbedingungen"));
    }
}
