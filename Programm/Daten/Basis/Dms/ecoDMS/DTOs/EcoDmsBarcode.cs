using Newtonsoft.Json;

namespace Daten.Basis.Dms.ecoDMS.DTOs
{
	/// <summary>
	/// Ein Barcode eines Dokuments in der Barcode-Liste (EcoDmsDocumentBarcodes/EcoDmsDokumentBarcodes). Kein Aufrufer im
	/// Baum liest einen Barcode; seine Felder sind darum nicht angegeben.
	/// </summary>
	[JsonObject]
	public class EcoDmsBarcode
	{
	}
}
