namespace Shopware_6.Data.Singular
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Shopware_6.Base;
    using Shopware_6.Data.Base;
    using Shopware_6.Data.Interfaces;
    using Shopware_6.Data.Plural;

    /// <summary>
    /// Storefront api/search/category.
    /// </summary>
    public class Kategorie : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        /// <summary>
        /// **className: category** - *const string StaticOid* - "categoryId".
        /// </summary>
        public const string StaticOid = "categoryId";

        /// <summary>
        /// **ApiAlias: category** - *const string StaticApiAlias* - "category".
        /// </summary>
        public const string StaticApiAlias = "category";

        /// <summary>
        /// **ApiAlias: category** - *const string StaticKeyAlias* - "category".
        /// </summary>
        public const string StaticKeyAlias = "category";

        /// <summary>
        /// **className: Kategorie** - *const string className* - "Kategorie".
        /// </summary>
        [JsonIgnore]
        public const string className = "Kategorie";

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("afterCategoryId")]
        [Newtonsoft.Json.JsonConverter(typeof(Shopware_6.Json.CompressedGuidConverter))]
        public Guid? AfterCategoryId;

        /// <summary>
        /// Field.
        /// Feld: 'name' - Bezeichnung der Kategorie.
        /// </summary>
        [JsonProperty("name")]
        public string s_name = "";

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("parentId")]
        [Newtonsoft.Json.JsonConverter(typeof(Shopware_6.Json.CompressedGuidConverter))]
        public Guid? ParentId;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("translated")]
        internal TranslateD? Translated;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("products")]
        public JArray? Products;

        /// <summary>
        /// <c>Aktiv = true</c>: Kategorie ist aktiv.
        /// </summary>
        [JsonProperty("active")]
        public bool Aktiv;

        /// <summary>
        /// Lt. Doku soll das Standard True sein, ist aber False.
        /// </summary>
        [JsonProperty("displayNestedProducts")]
        public bool DisplayNestedProducts;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("linkType")]
        public string? LinkType;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("productAssignmentType")]
        [JsonRequired]
        public string ProductAssignmentType;

        /// <summary>
        /// <c>Visible = true</c>: Die Kategorie ist sichtbar.
        /// </summary>
        [JsonProperty("visible")]
        public bool Visible;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("type")]
        [JsonRequired]
        public string Type;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonIgnore]
        private long? _anzahlSubKats;

        /// <summary>
        /// Liefert die Anzahl unter-unterKategorien.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public long AnzahlSubKats => this._anzahlSubKats.GetValueOrDefault();

        /// <summary>
        /// Liefert den Cache-Type dieses Objektes.
        /// </summary>
        [JsonIgnore]
        public override CacheMode Cache => CacheMode.None;

        /// <summary>
        /// Gibt ein Guid-Array mit den Ids von der obersten Kategorie bis zur Kategorie oberhalb der aktuellen Kategorie.
        /// </summary>
        [JsonIgnore]
        public Guid[]? ParentCategoriesIds
        {
            // Path holds the ids from the root down to the parent, separated and framed by '|',
            // e.g. "|a1..|b2..|" gives two Guids; null when the category has no Path.
            get
            {
                if (this.Path is null)
                {
                    return null;
                }
                else
                {
                    // Trimming the outer '|' first keeps Split from producing empty leading and
                    // trailing entries that Guid.Parse would reject.
                    string[] ids = this.Path.Trim('|').Split('|');

                    // Split never returns an empty array, so this branch always runs; an empty
                    // Path still yields one empty entry and Guid.Parse throws on it.
                    if (ids.Length > 0)
                    {
                        Guid[] guids = new Guid[ids.Length];

                        for (int i = 0; i < ids.Length; i++)
                        {
                            // Guid.Parse throws FormatException for any segment that is not a
                            // Guid, so a malformed Path fails the whole getter.
                            guids[i] = Guid.Parse(ids[i]);
                        }

                        return guids;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets die Kategoriebezeichnungen bis zur Stammkategorie - jeweils mit Pfeilen getrennt.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("breadcrumb")]
        private JArray _breadcrumb
        {
            // Write-only alias so Newtonsoft fills the public Breadcrumb from "breadcrumb" while
            // Breadcrumb itself stays out of serialized output.
            set { this.Breadcrumb = value; }
        }

        /// <summary>
        /// Gets a value indicating whether gibt an, ob die Kategorie eine Ordnerkategorie ist.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsFolder => this.Type == KategorieTyp.folder.ToString();

        /// <summary>
        /// Gets a value indicating whether gibt an, ob die Kategorie eine Linkkategorie ist.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsLink => this.Type == KategorieTyp.link.ToString();

        /// <summary>
        /// Gets a value indicating whether gibt an, ob die Kategorie eine normale zu anzeigende Kategorie ist.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsPage => this.Type == KategorieTyp.page.ToString();

        /// <summary>
        /// Sets die Ebene der Kategoriestruktur.
        /// </summary>
        [JsonProperty("level")]
        private int _level
        {
            // Write-only sink for "level"; Level is JsonIgnore, so the value is read from JSON but
            // never written back.
            set { this.Level = value; }
        }

        /// <summary>
        /// Liefert die Dauer im Cache.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int CacheRefresh => Kategorien.CacheRefresh;

        /// <summary>
        /// Gets or sets die Ebene der Kategoriestruktur auf der die Kategorie liegt.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int Level { get; set; }

        /// <summary>
        /// Gets or sets field.
        /// </summary>
        [JsonProperty("childCount")]
        private long? _childCount
        {
            // childCount only feeds AnzahlSubKats; a missing or null value reads back as 0.
            set { this._anzahlSubKats = value; }
        }

        /// <summary>
        /// Gibt ein Stringarray mit den Alias von der obersten Kategorie bis zur Kategorie oberhalb der aktuellen Kategorie.
        /// </summary>
        public string[] ParentCategories
        {
            get
            {
                // The breadcrumb runs from the root down to this category, so dropping the last
                // entry leaves only the ancestors; with ["A","B","C"] this returns ["A","B"].
                List<string> list = (((JToken)this.Breadcrumb).ToObject<List<String>>() ?? new List<string>());

                if (list.Count > 0)
                {
                    list.RemoveAt(list.Count - 1);
                }

                return list.ToArray();
            }
        }

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("path")]
        private string? _path
        {
            // Write-only sink for "path" so Path is filled on load but not sent when the object is
            // serialized.
            set { this.Path = value; }
        }

        /// <inheritdoc/>
        [Newtonsoft.Json.JsonIgnore]
        public override string ApiAlias => StaticApiAlias;

        /// <summary>
        /// Gets or sets feld: 'name' - Bezeichnung der Kategorie.
        /// </summary>
        [JsonIgnore]
        public string? Bezeichnung
        {
            // s_name starts as "" and is only null when set so, so the translated name is used
            // only after an explicit null.
            get => this.s_name ?? this.Translated?.Bezeichnung;
            set => this.s_name = value;
        }

        /// <summary>
        /// Gets or sets the Breadcrumb.
        /// </summary>
        [JsonIgnore]
        public JArray Breadcrumb { get; set; } = new JArray();

        /// <summary>
        /// Gets or sets the Path.
        /// </summary>
        [JsonIgnore]
        public string? Path { get; set; }

        /// <summary>
        /// Liefert die Abrufphrase.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string UrlTerm => StaticApiAlias;

        /// <inheritdoc/>
        public override bool Speichern()
        {
            return base.Speichern();
        }

        /// <inheritdoc/>
        protected override bool Speichern_Modifizieren()
        {
            // Only the local timestamp changes; the method still reports false, so nothing is sent
            // to the server here.
            AkualisiertLocal = DateTime.Now;
            return false;
        }

        /// <inheritdoc/>
        protected override bool Speichern_Neu()
        {
            return false;
        }

        /// <summary>
        /// Speichert ein neues Objekt in Shopware.
        /// </summary>
        /// <returns>Bei erfolg kehrt die Funktion mit einer Instanz des gespeicherten Objektes zurück.</returns>
        protected Kategorie? Speichern_Neu_Obj()
        {
            // Posts this object under the "category" alias and returns the instance that was
            // stored, or null.
            return BaseObject<Kategorie>.Speichern_Neu_Obj(StaticApiAlias, this);
        }

        /// <summary>
        /// Aktualisiert den Namen der Kategorie.
        /// </summary>
        /// <param name="Name">Der neue Name.</param>
        public void Update_AfterCategoryId(string Name)
        {
            // Only the name is sent; the update keeps the current AfterCategoryId out of the
            // payload.
            KategorieUpdate k = new KategorieUpdate(this, Name);

            if (k.Update())
            {
                // Local state and cache change only after the server confirms, so a failed update
                // leaves both untouched.
                s_name = Name;
                Cacher<Kategorie>.AddUpdateCachedItem(this);
            }
        }

        /// <summary>
        /// Aktualisiert die Sortierung (AfterCategoryId) der Kategorie.
        /// </summary>
        /// <param name="AfterCategoryId">Die neue Sort-Id.</param>
        public void Update_AfterCategoryId(Guid AfterCategoryId)
        {
            // Passing null for the name makes the update fall back to the current Bezeichnung, so
            // the name is resent unchanged.
            KategorieUpdate k = new KategorieUpdate(this, null, AfterCategoryId);

            if (k.Update())
            {
                this.AfterCategoryId = AfterCategoryId;
                Cacher<Kategorie>.AddUpdateCachedItem(this);
            }
        }

        /// <inheritdoc/>
        protected override void UpdateFields(IBaseObject Value)
        {
            // Path, Level and Breadcrumb go through the write-only setters because those values
            // are not handled by the base copy.
            Kategorie value = (Kategorie)Value;

            this._path = value.Path;
            this._level = value.Level;
            this._breadcrumb = value.Breadcrumb;
            base.UpdateFields(Value);
        }

        /// <summary>
        /// Bei Wert "" kommt die Exception 'Could not convert string to UUID'.
        /// </summary>
        public static Kategorie Neue_Produktkategorie(string Bezeichnung, Guid ParentId, Guid? AfterKatId = null)
        {
            // Every new category is created active, visible, as a page with product assignment;
            // ProductAssignmentType and Type are JsonRequired.
            var kat = new Kategorie()
            {
                Aktiv = true,
                Visible = true,
                ParentId = ParentId,
                Bezeichnung = Bezeichnung,
                ProductAssignmentType = ProduktZuweisung.product.ToString(),
                Type = KategorieTyp.page.ToString()
            };

            // Guid.Empty is skipped so no empty id is sent, which the server rejects as an invalid
            // UUID; the category is then placed without a predecessor.
            if (AfterKatId.HasValue && AfterKatId != Guid.Empty)
            {
                kat.AfterCategoryId = AfterKatId;
            }

            return kat.Speichern_Neu_Obj();
        }

        /// <summary>
        /// Wird zur Aktualisierung von Kategoriebezeichnung benötigt.
        /// {"customFields":null,"productAssignmentType":"product","name":"Test-Verzeichnis - umbenennen","active":true,"visible":true,"type":"folder","id":"33f0fa1fb2de485985623fb4930eff95","createdAt":"2023-10-11T07:46:32.263+00:00","updatedAt":"2024-02-13T10:11:44.530+00:00"}
        /// </summary>
        private class KategorieUpdate : IObjectId
        {
            /// <summary>
            /// Field.
            /// </summary>
            [JsonProperty("afterCategoryId", Order = 3)]
            [Newtonsoft.Json.JsonConverter(typeof(Shopware_6.Json.CompressedGuidConverter))]
            public Guid? AfterCategoryId;

            /// <summary>
            /// Field.
            /// </summary>
            [JsonProperty("name", Order = 2)]
            public string Bezeichnung = "";

            /// <summary>
            /// Field.
            /// </summary>
            private DateTime akualisiertLocal = DateTime.MinValue;

            /// <summary>
            /// Initializes a new instance of the <see cref="KategorieUpdate"/> class.
            /// Standard Json-Deserialisierungskonstruktor.
            /// </summary>
            public KategorieUpdate()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="KategorieUpdate"/> class.
            /// Konstruktor für Serialisierung und Änderung.
            /// </summary>
            /// <param name="Kat">Die Kategorie.</param>
            /// <param name="Name">Wenn "null", wird die hier eingetragene Bezeichnung verwendet.</param>
            /// <param name="AfterCategoryId">[optional] Die Nachfolger-Kategorie.</param>
            public KategorieUpdate(Kategorie Kat, string? Name = null, Guid? AfterCategoryId = null)
            {
                // Json Order puts id first, then name, afterCategoryId and updatedAt in the
                // request body.
                this.Id = Kat.Id;
                this.Bezeichnung = Name ?? Kat.Bezeichnung;
                this.AkualisiertLocal = DateTime.Now;

                // afterCategoryId stays null unless given, so a rename does not move the category.
                if (AfterCategoryId.HasValue)
                {
                    this.AfterCategoryId = AfterCategoryId;
                }
            }

            /// <summary>
            /// Gets or sets field.
            /// </summary>
            [JsonProperty("id", Order = 1)]
            [Newtonsoft.Json.JsonConverter(typeof(Shopware_6.Json.CompressedGuidConverter))]
            public Guid Id { get; set; }

            /// <summary>
            /// Gets or sets akualisiert am.
            /// </summary>
            [JsonProperty("updatedAt", Order = 4)]
            public DateTime AkualisiertLocal
            {
                get
                {
                    return this.akualisiertLocal;
                }

                set
                {
                    // UTC values are stored as local time so updatedAt always holds local time
                    // whatever Kind was supplied.
                    this.akualisiertLocal = value.Kind == DateTimeKind.Utc ? value.ToLocalTime() : value;
                }
            }

            /// <summary>
            /// Führt das Update aus.
            /// </summary>
            public bool Update()
            {
                string json = HttpHelper.Object2Json(this);

                // Https-Antwort holen
                HttpHelper.Speichern_Modifizieren(this.Id, json, StaticApiAlias, out KategorieUpdate? UpdatedObj, out _, out _);

                // Success means only that a response object could be deserialized; the status
                // codes are discarded.
                return UpdatedObj != null;
            }
        }
    }
}
