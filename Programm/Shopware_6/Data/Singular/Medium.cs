/*
 * Represents one media entry of the shop's Admin API and moves it between JSON and the REST
 * endpoint under the alias "media". JSON-mapped fields and write-only private properties receive
 * the server data on deserialization, while Filename and Neu split a file name into a bare name
 * and a dotless extension. Neu builds an instance, derives MimeType from the extension through
 * GetMimeType and can save it at once. Speichern_Neu copies the server's URL, fields and
 * timestamps back into the instance, and Speichern_Modifizieren sends a PATCH to media/{id}. Laden
 * reads one entry through the Admin API loader, and the type is registered with the cacher with
 * caching switched off.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Base;
using Shopware_6.Base.DatenbankVerbindungs;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using static Shopware_6.Base.HttpHelper;

namespace Shopware_6.Data.Singular
{
    public class Medium : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region field

        [JsonIgnore] public const string className = nameof(Medium);
        /// <summary>
        /// Common audio file extensions.
        /// </summary>
        public static readonly string[] Audio_Extensions = { "m4a", "flac", "ogg", "wav" };

        /// <summary>
        /// Common document and application file extensions.
        /// </summary>
        public static readonly string[] Application_Extensions = { "doc", "docx", "pdf", "rtf", "txt", "xls", "xlsx" };

        /// <summary>
        /// Common image file extensions.
        /// </summary>
        public static readonly string[] Image_Extensions = { "gif", "jpg", "jpeg", "png", "ps", "webp" };

        /// <summary>
        /// Common video file extensions.
        /// </summary>
        public static readonly string[] Video_Extensions = { "avi", "flv", "mpg", "mpeg" };

        [JsonProperty("fileExtension")] public string Dateierweiterung;

        [JsonProperty("fileName")] public string Dateiname;

        [JsonProperty("fileHash")] public string FileHash;

        [JsonProperty("hasFile")] public bool? HasFile;

        [JsonProperty("mediaFolderId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid MediaFolderId;
        /// <summary>
        /// Starts as an empty string rather than null, so an instance built with the parameterless
        /// constructor still holds a string here; Neu overwrites it.
        /// </summary>
        [JsonProperty("mimeType")] public string MimeType = "";
        [JsonProperty("path")] public string Pfad;

        [JsonProperty("private")] public bool Privat;

        public const string StaticApiAlias = "media";

        public const string StaticOid = "mediaId";

        #endregion

        #region Constructor

        /// <summary>
        /// Neu uses this constructor, and the JSON serializer uses it to create instances.
        /// </summary>
        public Medium()
        {
        }

        /// <summary>
        /// Sets the upload time to DateTime.MinValue and the file size to 0 through the write-only
        /// private properties, so HochgeladenLocal and Dateigröße hold values instead of null.
        /// </summary>
        private Medium(bool b)
        {
            _fileSize = 0;
            _uploadedAt = DateTime.MinValue;
        }

        /// <summary>
        /// Runs once before the type is first used and registers Medium with the cacher in
        /// CacheMode.None, which matches the Cache override below.
        /// </summary>
        static Medium()
        {
            Cacher<Medium>.AddUpdateCachedType(typeof(Medium), CacheMode.None, -1);
        }

        #endregion

        #region properties

        /// <summary>
        /// Only a setter exists, so the JSON value uploadedAt flows one way into HochgeladenLocal;
        /// the upload time is read through HochgeladenLocal or HochgeladenUtc.
        /// </summary>
        [JsonProperty("uploadedAt")]
        private DateTime? _uploadedAt
        {
            set => HochgeladenLocal = value;
        }

        [JsonIgnore] public DateTime? HochgeladenLocal { get; set; }

        /// <summary>
        /// Converted on each read; null stays null, and ToUniversalTime treats a value of Kind
        /// Unspecified as local time.
        /// </summary>
        [JsonIgnore] public DateTime? HochgeladenUtc => HochgeladenLocal?.ToUniversalTime();

        [JsonIgnore] public override CacheMode Cache => CacheMode.None;

        [JsonProperty("mediaType")] public JObject MedienType { get; set; }

        [JsonProperty("metaData")] public JObject MetaData { get; set; }

        /// <summary>
        /// Uses the same one-way pattern as _uploadedAt: the JSON int is widened into the long?
        /// Dateigröße.
        /// </summary>
        [JsonProperty("fileSize")]
        private int? _fileSize
        {
            set => Dateigröße = value;
        }

        [JsonIgnore] public int CacheRefresh => Medien.CacheRefresh;

        /// <summary>
        /// Ruft die Dateigröße ab oder legt die Dateigröße fest.
        /// </summary>
        /// <value>The size.</value>
        public long? Dateigröße { get; set; }

        /// <summary>
        /// Alt-Text for the first existing image.
        /// </summary>
        [JsonProperty("alt")]
        public string AlternateText { get; set; }

        [JsonIgnore] public override string ApiAlias => StaticApiAlias;

        [JsonIgnore]
        public string Filename
        {
            // The dot is added even without an extension, so Dateiname "bild" with a null
            // Dateierweiterung yields "bild.".
            get => Dateiname + "." + Dateierweiterung;
            // Unlike Neu, the setter keeps the extension's case, so "Foto.JPG" stores "JPG", and
            // GetMimeType's lowercase lists would not match that.
            set
            {
                Dateiname = Path.GetFileNameWithoutExtension(value);
                // The leading dot from Path.GetExtension is dropped, so "bild.png" stores "png",
                // the dotless form that Neu also stores.
                Dateierweiterung = Path.GetExtension(value).TrimStart('.');
            }
        }

        [JsonProperty("title")] public string Title { get; set; }

        [JsonProperty("url")] public string Url { get; set; }

        [JsonIgnore] public string UrlTerm => StaticApiAlias;

        #endregion

        #region methode

        private bool delete()
        {
            // The out value of the base delete call is discarded, so the caller only gets its
            // bool.
            return Löschen(Id, StaticApiAlias, out _);
        }

        public override bool Löschen()
        {
            return delete();
        }

        protected override bool Speichern_Modifizieren()
        {
            // The body is sent as a PATCH to media/{Id as hex}, so Id must already come from an
            // earlier create or load.
            var json = SwSerializer(true);
            var request = CreateHttpRequestMessage(HttpRequest.PATCH, $"{UrlTerm}/{Id.ToHexString()}", json, out var message, false, null);
            var res = GetHttpResponseMessage_and_ObjectJAH(request, message, out Artikel jobj, out _, out _, true);
            // Success always counts. Any other result except Error also counts when the response
            // object carries this instance's Id.
            if (res == ResultCode.Success || (res != ResultCode.Error && jobj != null && Id == jobj.Id))
                return true;
            return false;
        }

        protected override bool Speichern_Neu()
        {
            var erg = Speichern_Neu<Medium>(StaticApiAlias, this, out var obj);

            // Only when the call succeeded and returned an object are Url, fields and timestamps
            // copied into this instance, so callers holding it see the server's values.
            if (erg && obj != null)
            {
                Url = obj.Url;
                UpdateFields(obj);
                UpdateTimestamps(obj);
            }

            return erg;
        }

        /// <summary>
        /// Returns the object from the base create call instead of a bool, for callers that need
        /// the created instance.
        /// </summary>
        public Medium Speichern_Neu_Obj()
        {
            return BaseObject<Medium>.Speichern_Neu_Obj(StaticApiAlias, this);
        }

        /// <summary>
        /// Creates a new new Medium object based on the provided values.
        /// </summary>
        /// <param name="Dateiname">The file name.</param>
        /// <param name="MediaFolderId">The media folder ID.</param>
        /// <param name="AutoSave">Set to true to automatically save the new file to the shop.</param>
        /// <returns></returns>
        public static Medium Neu(string Dateiname, Guid MediaFolderId, bool AutoSave = true)
        {
            // Example: "bilder/Foto.JPG" gives fname "Foto.JPG", fn "Foto" and fx "jpg", so
            // MimeType becomes "image/jpg".
            var fname = Path.GetFileName(Dateiname);
            var fn = Path.GetFileNameWithoutExtension(fname);
            var fx = Path.GetExtension(fname).ToLower().TrimStart('.');

            Medium m = new Medium
            {
                Dateiname = fn,
                Dateierweiterung = fx,
                MediaFolderId = MediaFolderId,
                MimeType = GetMimeType(fx),
                Pfad = $"media/3c/2e/62/1758016249/{fn}"
            };

            // With AutoSave true the instance goes to the shop through Speichern before it is
            // returned; with false the caller decides when to save.
            if (AutoSave)
                m.Speichern();

            return m;
        }

        /// <summary>
        /// Expects a lowercase, dotless extension as Neu produces it. For example, "png" yields
        /// "image/png" and "docx" yields "application/docx", while "mp3", found in no list, falls
        /// through to "image/unknown".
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

        public static Medium Laden(Guid ID)
        {
            // Goes straight to the Admin API loader rather than through the cacher that the folder
            // types use.
            return AdminApi_Loader.Load<Medium>(ID);
        }

        #endregion
    }
}
