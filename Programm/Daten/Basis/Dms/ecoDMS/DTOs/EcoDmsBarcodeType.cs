namespace Daten.Basis.Dms.ecoDms.DTOs
{
	/// <summary>
	/// Barcode-Arten des Archivs, wie StringBarcodetypConverter sie aus den Namen der API liest und als Namen schreibt.
	/// </summary>
	public enum EcoDmsBarcodeType
	{
		CODE128,
		CODE39,
		DMTX,
		EAN13,
		EAN8,
		EAN138,
		I25,
		I2N,
		ISBN10,
		ISBN13,
		PDF417,
		QRCODE,
		UPCA,
		UPCE,
	}
}
