using System.Collections.Generic;
using Newtonsoft.Json;

namespace Daten.Basis.Dms.ecoDms.DTOs
{
    /// <summary>
    /// Barcode list of a document as returned by the archive.
    /// </summary>
    [JsonObject]
    public class EcoDmsDocumentBarcodes
    {
        /// <summary>
        /// Both properties use the JSON name "barcodeCount".
        /// </summary>
        [JsonProperty("barcodeCount")]
        public List<Daten.Basis.Dms.ecoDMS.DTOs.EcoDmsBarcode> Barcodes { get; set; }
        [JsonProperty("barcodeCount")]
        public int Count { get; set; }
    }
}
