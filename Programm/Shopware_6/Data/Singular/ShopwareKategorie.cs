/*
 * Maps a Shopware category record to and from JSON and adds read-only views over it: parent ids
 * parsed from the path, parent names from the breadcrumb, type checks and a child count. Path,
 * level, breadcrumb and childCount arrive only through write-only JSON setters, and UpdateFields
 * copies them between instances through the same setters. New categories are created by
 * Neue_Produktkategorie through the base Speichern_Neu_Obj. Renaming and repositioning go through
 * the private ShopwareKategorieUpdate helper, which sends a small patch and refreshes the cached
 * copy when it succeeds.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using System;
using System.Collections.Generic;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// Shopware Kategorie
    /// https://developer.shopware.com/docs/resources/admin-openapi/#tag/category
    /// </summary>
    public class ShopwareKategorie : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region Felder
        #region JSON Mapping

        /// <summary>
        /// Read and written with CompressedGuidConverter; Neue_Produktkategorie leaves it null when
        /// given a null or empty id.
        /// </summary>
        [JsonProperty("afterCategoryId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? AfterCategoryId;

        /// <summary>
        /// Starts as an empty string, but a JSON null overwrites it with null, and only then does
        /// Bezeichnung fall back to the translated name.
        /// </summary>
        [JsonProperty("name")]
        public string s_name = "";

        [JsonProperty("parentId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? ParentId;

        [JsonProperty("translated")]
        internal ShopwareProdukteinheit.ShopwareTranslateD? Translated;

        [JsonProperty("products")]
        public JArray? Products;

        #region BOOL

        [JsonProperty("active")]
        public bool Aktiv;

        [JsonProperty("displayNestedProducts")]
        public bool DisplayNestedProducts;

        [JsonProperty("visible")]
        public bool Visible;

        #endregion BOOL

        #endregion JSON Mapping

        #region Klasseneigene Felder

        /// <summary>
        /// Filled only through the write-only _childCount setter; AnzahlSubKats reports 0 while it
        /// is null.
        /// </summary>
        [JsonIgnore]
        private long? _anzahlSubKats;

        /// <summary>ClassName</summary>
        /// <value>"ShopwareKategorie"</value>
        [JsonIgnore]
        public const string className = "ShopwareKategorie";

        [JsonProperty("linkType")]
        public string? LinkType;

        /// <summary>
        /// JsonRequired makes deserialization fail when the JSON lacks this property or holds null
        /// for it; Neue_Produktkategorie sets it before saving.
        /// </summary>
        [JsonProperty("productAssignmentType"), JsonRequired]
        public string ProductAssignmentType;

        /// <summary>API-ALIAS von Shopware für die Sicht</summary>
        /// <value>category</value>
        public const string StaticApiAlias = "category";

        /// <summary>Bezeichnung des Datenbank-Tabellen-Feldes, über welches sich das Objekt identifiziert</summary>
        public const string StaticKeyAlias = "category";

        public const string StaticOid = "categoryId";

        /// <summary>
        /// Also JsonRequired, so a missing or null type fails deserialization; IsFolder, IsLink and
        /// IsPage compare against this string.
        /// </summary>
        [JsonProperty("type"), JsonRequired]
        public string Type;

        #endregion Klasseneigene Felder

        #endregion Felder

        #region Eigenschaften

        [JsonIgnore]
        public override CacheMode Cache => CacheMode.None;

        [JsonIgnore]
        public Guid[]? ParentCategoriesIds
        {
            // Trims pipes at both ends, splits on the rest and parses each piece in Path order,
            // e.g. a Path of |X|Y| with X and Y as GUID strings gives [X, Y]. A piece that is not
            // a GUID makes Guid.Parse throw, and a null Path gives null.
            get
            {
                if (Path != null)
                {
                    string[] tmp = Path.Trim(new[] { '|' }).Split(new[] { '|' });

                    if (tmp.Length > 0)
                    {
                        Guid[] res = new Guid[tmp.Length];

                        for (int i = 0; i < tmp.Length; i++)
                        {
                            res[i] = Guid.Parse(tmp[i]);
                        }

                        return res;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Write-only, so Json.NET fills Breadcrumb on reading but never writes breadcrumb back on
        /// serialization; _level, _childCount and _path follow the same pattern.
        /// </summary>
        [JsonProperty("breadcrumb")]
        private JArray _breadcrumb { set => Breadcrumb = value; }

        [JsonIgnore]
        public JArray Breadcrumb { get; set; } = new JArray();

        /// <summary>
        /// Exact, case-sensitive comparison; Neue_Produktkategorie sets the type from
        /// ShopwareKategorieTyp.page, so IsPage is true for categories it creates.
        /// </summary>
        [JsonIgnore]
        public bool IsFolder => Type == "folder";

        [JsonIgnore]
        public bool IsLink => Type == "link";

        [JsonIgnore]
        public bool IsPage => Type == "page";

        [JsonProperty("level")]
        private int _level { set => Level = value; }

        [JsonIgnore]
        public int CacheRefresh => ShopwareKategorien.CacheRefresh;

        [JsonIgnore]
        public int Level { get; set; }

        [JsonProperty("childCount")]
        private long? _childCount { set => _anzahlSubKats = value; }

        [JsonIgnore]
        public long AnzahlSubKats => _anzahlSubKats ?? 0;

        /// <summary>
        /// Get parent Categories Names/bezeichnungen from Breadcrumb
        /// </summary>
        public string[] ParentCategories
        {
            // Converts the breadcrumb to strings and drops its last entry, e.g. [Home, Shoes,
            // Boots] gives [Home, Shoes]; a single entry or an empty breadcrumb gives an empty
            // array.
            get
            {
                var t = Breadcrumb.ToObject<List<string>>() ?? new List<string>();

                if (t.Count > 0)
                {
                    t.RemoveAt(t.Count - 1);
                }

                return t.ToArray();
            }
        }

        [JsonProperty("path")]
        private string _path { set => Path = value; }

        #endregion Eigenschaften

        #region Methoden

        /// <value>category</value>
        [JsonIgnore]
        public override string ApiAlias => "category";

        [JsonIgnore]
        public string? Bezeichnung
        {
            // The fallback applies only when s_name is null, not when it is an empty string.
            get => s_name ?? Translated?.Bezeichnung;
            set => s_name = value;
        }

        [JsonIgnore]
        public string? Path { get; set; }

        /// <summary>
        /// API Sicht
        /// </summary>
        [JsonIgnore]
        public string UrlTerm => "category";

        #endregion Methoden

        #region Überschreibbare Methoden

        /// <summary>
        /// Deleting is not supported and throws NotImplementedException.
        /// </summary>
        public override bool Löschen() => throw new NotImplementedException();

        /// <summary>
        ///   Standardverhalten für Neue und zu Modifizierende Objekte
        /// </summary>
        public override bool Speichern() => base.Speichern();

        /// <summary>
        ///   +2.) Bei einem existierenden Objekte für die OID, für alle , nur noch Änderungen an die Webshop-API
        /// </summary>
        protected override bool Speichern_Modifizieren()
        {
            // Stamps the local update time and reports false.
            AkualisiertLocal = DateTime.Now;

            return false;
        }

        /// <summary>
        ///   +1.) Bei einem neuen Objekte, für alle, Anlegen, komplett an Api Übertragen
        /// </summary>
        protected override bool Speichern_Neu() => false;

        /// <summary>
        /// Passes the API alias and this instance to the generic base helper and returns the
        /// category it gives back.
        /// </summary>
        protected ShopwareKategorie Speichern_Neu_Obj() => BaseObject<ShopwareKategorie>.Speichern_Neu_Obj(StaticApiAlias, this);

        /// <summary>
        /// Builds a patch carrying the new name. s_name and the cached entry change only after
        /// Update reports success, so a failed call leaves the local object as it was.
        /// </summary>
        public void Update_AfterCategoryId(string Name)
        {
            ShopwareKategorieUpdate pu = new(this, Name);

            if (pu.Update())
            {
                s_name = Name;
                Cacher<ShopwareKategorie>.AddUpdateCachedItem(this);
            }
        }

        public void Update_AfterCategoryId(Guid AfterCategoryId)
        {
            // Passing default gives a null name, so the helper fills in the current Bezeichnung
            // and the patch repeats the existing name next to the new AfterCategoryId.
            ShopwareKategorieUpdate pu = new(this, default, AfterCategoryId);

            if (pu.Update())
            {
                this.AfterCategoryId = AfterCategoryId;
                Cacher<ShopwareKategorie>.AddUpdateCachedItem(this);
            }
        }

        /// <summary>
        /// Value must be a ShopwareKategorie or the cast throws InvalidCastException. Path, level
        /// and breadcrumb are copied through the private setters before the base class update runs.
        /// </summary>
        protected override void UpdateFields(IBaseObject Value)
        {
            ShopwareKategorie x = (ShopwareKategorie)Value;

            _path = x.Path;
            _level = x.Level;
            _breadcrumb = x.Breadcrumb;

            base.UpdateFields(Value);
        }

        #endregion Überschreibbare Methoden

        #region Statische Methoden

        /// <summary>
        /// Neue Produktkategorie anlegen
        /// </summary>
        /// <param name="AfterKatId">ID der vorhergehenden Kategorie</param>
        public static ShopwareKategorie Neue_Produktkategorie(string Bezeichnung, Guid ParentId, Guid? AfterKatId = null)
        {
            // New categories are active, visible, of type page and use the product assignment
            // type. For example, Neue_Produktkategorie("Boots", parent) creates such a page under
            // parent with no AfterCategoryId.
            ShopwareKategorie Kat = new()
            {
                Aktiv = true,
                Visible = true,
                ParentId = ParentId,
                Bezeichnung = Bezeichnung,
                ProductAssignmentType = ShopwareProduktZuweisung.product.ToString(),
                Type = ShopwareKategorieTyp.page.ToString()
            };

            // Guid.Empty is treated like null, so only a real id ends up in afterCategoryId.
            if (AfterKatId != null && AfterKatId != Guid.Empty)
            {
                Kat.AfterCategoryId = AfterKatId;
            }

            return Kat.Speichern_Neu_Obj();
        }

        #endregion Statische Methoden

        public ShopwareKategorie() : base() { }

        #region Hilfsklassen

        /// <summary>
        /// Hilfsklasse zum Aktualisieren einer Kategorie
        /// </summary>
        private class ShopwareKategorieUpdate : IObjectId
        {
            /// <summary>
            /// The Order values fix the JSON property sequence as id, name, afterCategoryId,
            /// updatedAt.
            /// </summary>
            [JsonProperty("afterCategoryId", Order = 3), JsonConverter(typeof(CompressedGuidConverter))]

            public Guid? AfterCategoryId;

            [JsonProperty("id", Order = 1), JsonConverter(typeof(CompressedGuidConverter))]

            public Guid Id { get; set; }

            private DateTime akualisiertLocal = DateTime.MinValue;

            [JsonProperty("updatedAt", Order = 4)]
            public DateTime AkualisiertLocal
            {
                get => akualisiertLocal;
                set
                {
                    // UTC values are converted to local time, so the stored value is never of UTC
                    // kind; local and unspecified values are kept as given.
                    akualisiertLocal = value.Kind == DateTimeKind.Utc ? value.ToLocalTime() : value;
                }
            }

            [JsonProperty("name", Order = 2)]
            public string Bezeichnung = "";

            public ShopwareKategorieUpdate()
            {
            }

            /// <summary>
            /// A null Name falls back to the category's current Bezeichnung; AfterCategoryId is
            /// assigned only when one is given, otherwise it stays null.
            /// </summary>
            public ShopwareKategorieUpdate(ShopwareKategorie Kat, string? Name = null, Guid? AfterCategoryId = null)
            {
                Id = Kat.Id;
                Bezeichnung = Name ?? Kat.Bezeichnung;
                AkualisiertLocal = DateTime.Now;

                if (AfterCategoryId != null)
                {
                    this.AfterCategoryId = AfterCategoryId;
                }
            }

            /// <summary>
            /// Führt das Update aus
            /// </summary>
            public bool Update()
            {
                var json = HttpHelper.Object2Json(this);
                // Success is decided by whether a ShopwareKategorieUpdate came back in r.
                HttpHelper.ResultCode rt = HttpHelper.Speichern_Modifizieren(Id, json, StaticApiAlias, out ShopwareKategorieUpdate? r, out _, out _);

                return r != null;
            }

            public void SetEmptyId() => throw new NotImplementedException();

            public void SetId(Guid Value) => throw new NotImplementedException();
        }

        #endregion Hilfsklassen
    }
}
