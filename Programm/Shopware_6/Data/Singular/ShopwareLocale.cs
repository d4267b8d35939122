using Newtonsoft.Json;
using Shopware_6.Data.Base;

namespace Shopware_6.Data.Singular
{
    public class ShopwareLocale : Timestamps_CU
    {
        #region Felder

        #region JSON-Mapping

        /// <summary>
        /// Locale code as the shop sends it, e.g. "de-DE".
        /// </summary>
        [JsonProperty("code")]
        public string IetfLanguageTag = "";

        #endregion JSON-Mapping

        #region Klasseneigene Felder
        public const string StaticApiAlias = "locale";

        /// <summary>Bezeichnung des Datenbank-Tabellen-Feldes, über welches sich das Objekt identifiziert</summary>
        /// <value>locale</value>
        public const string StaticKeyAlias = "locale";

        public const string StaticOid = "localeId";

        #endregion Klasseneigene Felder

        #endregion Felder

        #region Eigenschaften

        /// <summary>
        /// Locales are kept for the whole run and never refreshed.
        /// </summary>
        public override CacheMode Cache => CacheMode.Permanent;

        #endregion Eigenschaften

        #region Überschreibbare Methoden

        /// <summary>
        /// Locales are managed by the shop; deleting and saving always report false.
        /// </summary>
        public override bool Löschen() => false;

        /// <summary>Wird noch nicht unterstützt von Shopware<br></br></summary>
        protected override bool Speichern_Modifizieren() => false;

        /// <summary>Wird noch nicht unterstützt, da Sprachen bei Shopware Intern angelegt werden</summary>
        protected override bool Speichern_Neu() => false;

        #endregion Überschreibbare Methoden
    }
}
