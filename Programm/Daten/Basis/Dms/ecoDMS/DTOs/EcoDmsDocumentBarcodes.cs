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
        /// The list uses the JSON name "barcodes", the count "barcodeCount".
        /// </summary>
        [JsonProperty("barcodes")]
        public List<Daten.Basis.Dms.ecoDMS.DTOs.EcoDmsBarcode> Barcodes { get; set; }
        [JsonProperty("barcodeCount")]
        public int Count { get; set; }
    }
}
