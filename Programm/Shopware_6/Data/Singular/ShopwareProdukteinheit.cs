/*
 * Models a product unit, made of a name and a short code, under the API alias "unit". The name and
 * short code are read from JSON into private fields. A translated sub-object serves as fallback
 * when those fields are null. Units can be created and modified but not deleted: Speichern creates
 * a new unit while the id is still Guid.Empty and otherwise updates the existing one. Neu builds a
 * unit and by default saves it at once.
 */
using System;
using Newtonsoft.Json;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;

namespace Shopware_6.Data.Singular
{
    public class ShopwareProdukteinheit : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        public const string className = nameof(ShopwareProdukteinheit);

        public const string StaticApiAlias = "unit";      // statt Unit wird Produkteinheit verwendet
        public const string StaticKeyAlias = "unit";
        public const string StaticOid = "unitId";

        [JsonProperty("shortCode")]
        private string kurzzeichen;

        [JsonProperty("name")]
        private string name;

        /// <summary>
        /// Filled from the "translated" JSON object and read only when the matching plain field is
        /// null.
        /// </summary>
        [JsonProperty("translated")]
        internal ShopwareTranslateD Translated;
        internal class ShopwareTranslateD
        {
            [JsonProperty("shortCode")]
            internal string Kurzzeichen;
            [JsonProperty("name")]
            internal string Bezeichnung;
        }

        [JsonIgnore]
        public override CacheMode Cache { get => ShopwareProdukteinheiten.CacheMode; }


        [JsonIgnore]
        public int CacheRefresh { get => ShopwareProdukteinheiten.CacheRefresh; }

        [JsonIgnore]
        public override string ApiAlias { get => "unit"; }

        [JsonIgnore]
        public string Bezeichnung
        {
            // Only null falls back to the translation; an empty string is returned as it is, and
            // with no translation the result can be null.
            get { return name == null ? Translated?.Bezeichnung : name; }
            set { this.name = value; }
        }
        [JsonIgnore]
        public string Kurzzeichen
        {
            get { return kurzzeichen == null ? Translated?.Kurzzeichen : kurzzeichen; }
            set { this.kurzzeichen = value; }
        }
        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;

        public override bool Löschen()
            => false; // Es kann keine Einheit gelöscht werden.
        /// <summary>
        /// With AutoSave, a failed save returns null instead of the unsaved unit; without it, the
        /// unit comes back with an empty id and nothing is sent.
        /// </summary>
        static public ShopwareProdukteinheit Neu(string Bezeichnung, string Kurzzeichen, bool AutoSave = true)
        {
            var pe = new ShopwareProdukteinheit()
            {
                Bezeichnung = Bezeichnung,
                Kurzzeichen = Kurzzeichen
            };
            if (AutoSave)
                if (!pe.Speichern())
                    return null;

            return pe;
        }
        public override bool Speichern()
        {
            // wenn Guid.Empty dann muss die Entität neu erzeugt werden.
            if (this.Id == Guid.Empty)
            {
                return Speichern_Neu();
            }

            return Speichern_Modifizieren();
        }



        protected override bool Speichern_Modifizieren()
        {
            // Counts as success only when the call did not report Error, an object came back and
            // its id equals this id.
            var result = HttpHelper.Speichern_Modifizieren(Id, SwSerializer(true), StaticApiAlias, out ShopwareProdukteinheit res, out _, out _);

            if (result != HttpHelper.ResultCode.Error && res != null)
            {
                UpdateFields(res);
                UpdateTimestamps(res);

                return Id == res.Id;
            }

            return false;
        }

        protected override bool Speichern_Neu()
        {
            // The call's flag is returned even when no object came back; fields and timestamps are
            // copied only when one did.
            var result = HttpHelper.Speichern_Neu(StaticApiAlias, this, out ShopwareProdukteinheit resV);

            if (result && resV != null)
            {
                UpdateFields(resV);
                UpdateTimestamps(resV);
            }

            return result;
        }
        /// <summary>
        /// Never returns null, so a unit without any name shows as an empty string.
        /// </summary>
        public override string ToString()
            => Bezeichnung ?? "";
        public static ShopwareProdukteinheit Laden(Guid? ID)
            => Cacher<ShopwareProdukteinheit>.GetCachedValue_or_Reload(ID, ShopwareProdukteinheiten.CacheRefresh);
    }
}
