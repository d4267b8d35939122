/*
 * Models a Shopware media entity, its folder and its default-folder records as JSON-mapped objects
 * for the Admin API. ShopwareMedium can be created, patched and deleted through HttpHelper. Neu
 * builds a medium from a local file name, derives its extension and MIME type, and can save it
 * right away. LadenNachDateiname finds an existing medium with a search request and then loads it
 * by ID. Some JSON values arrive through private write-only properties that forward into public
 * ones, so fileSize lands in Dateigröße and uploadedAt in HochgeladenLocal. The two folder classes
 * are read-only: their save and delete overrides return false, and loading goes through Cacher.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Json;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using Shopware_6.Data.Plural;
using System.Net;

namespace Shopware_6.Data.Singular
{
    public class ShopwareMedium : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region Constructors
        [JsonIgnore]
        public const string className = "ShopwareMedium";

        static ShopwareMedium()
        {
            // Registers the type with the cacher using CacheMode.None and -1, once before the
            // class is first used; the Cache override below also reports None.
            Cacher<ShopwareMedium>.AddUpdateCachedType(typeof(ShopwareMedium), CacheMode.None, -1);
        }

        public ShopwareMedium() { }
        /// <summary>
        /// Writing through the private setters sets Dateigröße to 0 and HochgeladenLocal to
        /// DateTime.MinValue; the bool argument itself is not read.
        /// </summary>
        ShopwareMedium(bool b) { _fileSize = 0; _uploadedAt = DateTime.MinValue; }
        #endregion

        #region Fields
        [JsonProperty("fileExtension")]
        public string Dateierweiterung;
        [JsonProperty("fileName")]
        public string Dateiname;
        [JsonProperty("fileHash")]
        public string FileHash;
        [JsonProperty("mediaFolderId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid MediaOrdnerId;
        [JsonProperty("mimeType")]
        public string MimeType = "";
        [JsonProperty("hasFile")]
        public bool? HatDatei;
        [JsonProperty("path")]
        public string Pfad;
        [JsonProperty("private")]
        public bool Privat = false;

        public new const string StaticApiAlias = "media";
        public new const string StaticOid = "mediaId";
        #endregion

        #region Properties

        /// <summary>
        /// Write-only: Newtonsoft fills it from "uploadedAt" during deserialization, and the value
        /// is forwarded to HochgeladenLocal, which is the only readable copy.
        /// </summary>
        [JsonProperty("uploadedAt")]
        private DateTime? _uploadedAt
        {
            set { HochgeladenLocal = value; }
        }

        [JsonIgnore]
        public DateTime? HochgeladenLocal
        { get; set; }

        /// <summary>
        /// Null stays null; otherwise the value is converted with ToUniversalTime, whose result
        /// depends on the DateTime's Kind.
        /// </summary>
        [JsonIgnore]
        public DateTime? HochgeladenUtc => HochgeladenLocal?.ToUniversalTime();

        [JsonIgnore]
        public override CacheMode Cache => CacheMode.None;
        [JsonProperty("mediaType")]
        public JObject MedienType
        { get; set; }
        [JsonProperty("metaData")]
        public JObject MetaData
        { get; set; }

        /// <summary>
        /// Receives "fileSize" as int? and widens it into the long? Dateigröße, keeping null as
        /// null.
        /// </summary>
        [JsonProperty("fileSize")]
        private int? _fileSize { set => Dateigröße = value==null ? null : value; }

        [JsonIgnore]
        public int CacheRefresh => ShopwareMedien.CacheRefresh;


        public long? Dateigröße       // [Byte], size - Byte
        { get; set; }

        [JsonProperty("alt")]
        public string AlternateText
        { get; set; }

        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;

        /// <summary>
        /// Get joins name and extension with a dot, so "bild" and "png" give "bild.png". Set splits
        /// at the last dot, so "a.tar.gz" gives Dateiname "a.tar" and Dateierweiterung "gz". A
        /// value without an extension leaves the extension empty, and the getter then returns
        /// "name.".
        /// </summary>
        [JsonIgnore]
        public string Filename
        {
            get { return Dateiname + "." + Dateierweiterung; }
            set { Dateiname = Path.GetFileNameWithoutExtension(value); Dateierweiterung = Path.GetExtension(value).TrimStart('.'); }
        }

        [JsonProperty("title")]
        public string Title
        { get; set; }
        [JsonProperty("url")]
        public string Url
        { get; set; }

        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;
        #endregion

        #region Array-Definitions
        /// <summary>
        /// Lookup tables for GetMimeType. Entries are lower case and matched case-sensitively, so
        /// callers pass lowercased extensions, as Neu does.
        /// </summary>
        public static readonly string[] Audio_Extensions = new[] { "m4a", "flac", "ogg", "wav" };
        public static readonly string[] Application_Extensions = new[] { "doc", "docx", "pdf", "rtf", "txt", "xls", "xlsx" };
        public static readonly string[] Image_Extensions = new[] { "gif", "jpg", "jpeg", "png", "ps", "webp" };
        public static readonly string[] Video_Extensions = new[] { "avi", "flv", "mpg", "mpeg" };
        #endregion

        #region Methods
        bool delete()
        { return Löschen(Id, StaticApiAlias, out _); }
        public override bool Löschen()
        { return delete(); }
        /// <summary>
        /// A NoContent result counts as success and an Error result as failure. Any other result
        /// succeeds only if the returned object carries the same Id as this medium.
        /// </summary>
        protected override bool Speichern_Modifizieren()
        {
            // PATCH /api/media/{mediaId}
            string JsonStr = SwSerializer(true);
            var t = HttpHelper.GetHttpResponseMessage_and_ObjectJAH(HttpHelper.CreateHttpRequestMessage(HttpRequest.PATCH, "media/" + Id.ToHexString(), JsonStr, out HttpRequestMessage requestMessage), requestMessage, out ShopwareArtikel value, out string content, out HttpStatusCode httpStatusCode, true);
            return t == HttpHelper.ResultCode.NoContent ? true : (t == HttpHelper.ResultCode.Error ? false : (value != null && Id == value.Id));
        }

        /// <summary>
        /// After a successful create, the server's copy supplies Url, the other fields and the
        /// timestamps, so this instance reflects what Shopware stored.
        /// </summary>
        protected override bool Speichern_Neu()
        {
            var b = HttpHelper.Speichern_Neu<ShopwareMedium>(StaticApiAlias, this, out ShopwareMedium pObj);
            if (b && pObj != null) { Url = pObj.Url; UpdateFields(pObj); UpdateTimestamps(pObj); }
            return b;
        }

        public ShopwareMedium Speichern_Neu_Obj()
        {
            // POST /api	           Create a new API resource
            return BaseObject<ShopwareMedium>.Speichern_Neu_Obj(StaticApiAlias, this);
        }

        /// <summary>
        /// Never returns null: a failed search gives an empty list. Filter is sent unchanged as the
        /// JSON body of the search request.
        /// </summary>
        public static List<Guid> GetAlleMedienIDs(string Filter = "")
        {
            var a = getMedienIDs_Dfh(Filter);
            var l = new List<Guid> {};
            if (a?.Count > 0) l.AddRange(a.Select(x => x.Guid));
            return l;
        }

        /// <summary>
        /// Returns null unless the response is classified as Content.
        /// </summary>
        private static List<DataFilterHelper> getMedienIDs_Dfh(string Filter = "")
        {
            // search/media
            if (HttpHelper.GetHttpResponseMessage_and_ObjectJAH(HttpHelper.CreateHttpRequestMessage(HttpRequest.POST, "search/media", Filter, out HttpRequestMessage r), r, out List<DataFilterHelper> value, out string Content, out HttpStatusCode httpStatusCode, true) != HttpHelper.ResultCode.Content) return null;
            return value;
        }

        /// <summary>
        /// Checks the groups in the order audio, application, image, video and returns the first
        /// match with its type prefix, so "png" gives "image/png" and "pdf" gives
        /// "application/pdf". An extension found in no group and not equal to "txt" yields
        /// "image/unknown".
        /// </summary>
        public static string GetMimeType(string Value)
        {
            if (Audio_Extensions.Contains(Value))
                return "audio/" + Value;

            if (Application_Extensions.Contains(Value))
                return "application/" + Value;

            if (Image_Extensions.Contains(Value))
                return "image/" + Value;

            if (Video_Extensions.Contains(Value))
                return "video/" + Value;

            if (Value == "txt")
                return "text/plain";

            return "image/unknown";
        }


        public static ShopwareMedium Laden(Guid ID) { return AdminApi_Loader.Load<ShopwareMedium>(ID); }

        /// <summary>
        /// Only the base name is compared, so the extension of the argument is ignored. Limit 2 is
        /// enough to tell one hit from several: no hit returns null, more than one throws, and
        /// exactly one is loaded by its ID.
        /// </summary>
        public static ShopwareMedium LadenNachDateiname(string Dateiname)
        {
            var dn = Path.GetFileNameWithoutExtension(Dateiname);
            var f = new WilderFilter() { Feld = "fileName", Parameter_Equals = new WfParameter_Equals { Wert = dn } };
            // JssIgnoreNull leaves null members of the filter header out of the request JSON.
            var a = GetAlleMedienIDs(JsonConvert.SerializeObject( new DataFilterHelper.SwFilterHeader() { Filter = new List<WilderFilter>(1) { f }, Limit = 2, Page = 1}, DataFilterHelper.JssIgnoreNull));
            if (a == null || a.Count == 0) return null;
            if (a.Count > 1) throw new Exception($"Der Dateiname '{Dateiname}' ist in Shopware nicht eindeutig.");

            return Laden(a[0]);
        }

        /// <summary>
        /// Example: "C:\in\Foto.JPG" gives Dateiname "Foto", Dateierweiterung "jpg" and MimeType
        /// "image/jpg"; GetFileName strips the directories first.
        /// </summary>
        public static ShopwareMedium Neu(string Dateiname, Guid MediaFolderId, bool AutoSave = true)
        {
            var fn = Path.GetFileName(Dateiname);
            var n = Path.GetFileNameWithoutExtension(fn);
            var e = Path.GetExtension(fn).ToLower().TrimStart('.');
            var m = new ShopwareMedium()
            {
                Dateiname = n,
                Dateierweiterung = e,
                MediaOrdnerId = MediaFolderId,
                MimeType = GetMimeType(e),
                Pfad = $"media/3c/2e/62/1758016249/{n}"
            };

            // The return value of Speichern is not checked; the new object is returned either way.
            if (AutoSave) m.Speichern();

            return m;
        }
        #endregion
    }

    /// <summary>
    /// Read-only folder record: saving and deleting return false without contacting the API.
    /// </summary>
    public class ShopwareMediumOrdner : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region Constructors
        [JsonIgnore]
        public const string className = "ShopwareMediumOrdner";
        #endregion

        #region Fields
        [JsonProperty("configurationId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? ConfigurationId;
        [JsonProperty("defaultFolderId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? DefaultFolderId;
        [JsonProperty("parentId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? ParentId;
        [JsonProperty("childCount")]
        public int ChildCount;
        [JsonProperty("name")]
        public string Name;
        [JsonProperty("path")]
        public string Pfad;

        public new const string StaticApiAlias = "media-folder";
        public new const string StaticOid = "mediaFolderId";
        #endregion

        #region Properties
        [JsonIgnore]
        public override CacheMode Cache => ShopwareMedienOrdner.CacheMode;
        [JsonIgnore]
        public int CacheRefresh => ShopwareMedienOrdner.CacheRefresh;
        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;
        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;
        #endregion

        #region Array-Definitions
        #endregion

        #region Methods
        public override bool Löschen() { return false; }
        public override bool Speichern() { return false; }
        protected override bool Speichern_Modifizieren() { return false; }
        protected override bool Speichern_Neu() { return false; }

        /// <summary>
        /// Served from the cacher when possible and reloaded otherwise, using
        /// ShopwareMedienOrdner.CacheRefresh.
        /// </summary>
        public static ShopwareMediumOrdner Laden(Guid? ID) { return Cacher<ShopwareMediumOrdner>.GetCachedValue_or_Reload(ID, ShopwareMedienOrdner.CacheRefresh); }
        #endregion
    }

    /// <summary>
    /// Links an entity name to its default media folder. It is also read-only, and Laden works the
    /// same way as for ShopwareMediumOrdner.
    /// </summary>
    public class ShopwareMediumStdOrdner : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region Constructors
        [JsonIgnore]
        public const string className = "ShopwareMediumStdOrdner";
        #endregion

        #region Fields
        [JsonProperty("entity")]
        public string Entität;
        [JsonProperty("folder")]
        public ShopwareMediumOrdner Folder;

        public new const string StaticApiAlias = "media-default-folder";
        public new const string StaticOid = "mediaDefaultFolderId";
        #endregion

        #region Properties
        [JsonIgnore]
        public int CacheRefresh => ShopwareMedienStdOrdner.CacheRefresh;
        [JsonIgnore]
        public override CacheMode Cache => ShopwareMedienStdOrdner.CacheMode;
        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;
        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;
        #endregion

        #region Array-Definitions
        #endregion

        #region Methods
        public override bool Löschen() { return false; }
        public override bool Speichern() { return false; }
        protected override bool Speichern_Modifizieren() { return false; }
        protected override bool Speichern_Neu() { return false; }

        public static ShopwareMediumStdOrdner Laden(Guid? ID) { return Cacher<ShopwareMediumStdOrdner>.GetCachedValue_or_Reload(ID, ShopwareMedienOrdner.CacheRefresh); }
        #endregion
    }
}
