using System.Collections.Generic;
using Daten.Basis.Dms.ecoDMS.DTOs;
using Newtonsoft.Json;

namespace Daten.Basis.Dms.ecoDms.DTOs
{
	[JsonObject]
	public class EcoDmsDokumentBarcodes
	{
		/// <summary>
		/// The count is mapped to the JSON name "barcodeCount".
		/// </summary>
		[JsonProperty("barcodes")]
		public List<EcoDmsBarcode> Barcodes { get; set; }

		[JsonProperty("barcodeCount")]
		public int Count { get; set; }
	}
}
