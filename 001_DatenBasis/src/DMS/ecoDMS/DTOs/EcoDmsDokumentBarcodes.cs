using System.Collections.Generic;
using Daten.Basis.Dms.ecoDMS.DTOs;
using Newtonsoft.Json;

namespace Daten.Basis.Dms.ecoDms.DTOs
{
	[JsonObject]
	public class EcoDmsDokumentBarcodes
	{
		/// <summary>
		/// Both properties are mapped to the same JSON name "barcodeCount".
		/// </summary>
		[JsonProperty("barcodeCount")]
		public List<EcoDmsBarcode> Barcodes { get; set; }

		[JsonProperty("barcodeCount")]
		public int Count { get; set; }
	}
}
