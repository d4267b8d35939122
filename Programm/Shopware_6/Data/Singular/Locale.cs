namespace Shopware_6.Data.Singular
{
    using Base;
    using Interfaces;

    /// <summary>
    /// Storefront-Api locale.
    /// </summary>
    public class Locale : Timestamps_CU
    {
        /// <summary>
        /// ApiAlias: locale - "locale".
        /// </summary>
        public const string StaticApiAlias = "locale";

        /// <summary>
        /// className: locale - default FROM - "locale".
        /// </summary>
        public const string StaticKeyAlias = "locale";

        /// <summary>
        /// OidAlias: localeId - *const string StaticOid* - "localeId".
        /// </summary>
        public const string StaticOid = "localeId";

        /// <summary>
        /// Field.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("code")]
        public string IetfLanguageTag = "";

        /// <inheritdoc/>
        public override Base.CacheMode Cache => CacheMode.Permanent;

        /// <inheritdoc/>
        public override bool Löschen()
        {
            // Locales are never deleted or saved through this class; all such calls return false.
            return false;
        }

        /// <inheritdoc/>
        protected override bool Speichern_Modifizieren()
        {
            return false;
        }

        /// <inheritdoc/>
        protected override bool Speichern_Neu()
        {
            return false;
        }
    }
}
