/*
 * Maps ecoDMS barcode type names in JSON to the EcoDmsBarcodeType enum and back, writing the enum
 * member's name as the JSON string.
 */
using Newtonsoft.Json;
using System;

namespace Daten.Basis.Dms.ecoDms.Converter
{
	/// <summary>
	/// Reading matches names exactly, so "QRCODE" gives EcoDmsBarcodeType.QRCODE while "qrcode" or
	/// any unlisted name yields null instead of an error.
	/// </summary>
	public class StringBarcodetypConverter : JsonConverter
	{
		/// <inheritdoc />
		public override bool CanConvert(Type ObjektTyp) => ObjektTyp == typeof(string);

		/// <inheritdoc />
		public override object ReadJson(JsonReader Reader, Type ObjektTyp, object ExistierendeWert, JsonSerializer Serializer)
			=> Reader.Value.ToString() switch
			{
				"CODE128" => DTOs.EcoDmsBarcodeType.CODE128,
				"CODE39" => DTOs.EcoDmsBarcodeType.CODE39,
				"DMTX" => DTOs.EcoDmsBarcodeType.DMTX,
				"EAN13" => DTOs.EcoDmsBarcodeType.EAN13,
				"EAN8" => DTOs.EcoDmsBarcodeType.EAN8,
				"EAN138" => DTOs.EcoDmsBarcodeType.EAN138,
				"I25" => DTOs.EcoDmsBarcodeType.I25,
				"I2N" => DTOs.EcoDmsBarcodeType.I2N,
				"ISBN10" => DTOs.EcoDmsBarcodeType.ISBN10,
				"ISBN13" => DTOs.EcoDmsBarcodeType.ISBN13,
				"PDF417" => DTOs.EcoDmsBarcodeType.PDF417,
				"QRCODE" => DTOs.EcoDmsBarcodeType.QRCODE,
				"UPCA" => DTOs.EcoDmsBarcodeType.UPCA,
				"UPCE" => DTOs.EcoDmsBarcodeType.UPCE,
				_ => null,
			};

		/// <inheritdoc />
		public override void WriteJson(JsonWriter Writer, object Value, JsonSerializer Serializer)
		{
			// Writing unboxes Value to the enum, so a null value or a value of another type throws
			// here.
			var Barcodetyp = (DTOs.EcoDmsBarcodeType)Value;
			Writer.WriteValue(Barcodetyp.ToString());
		}
	}
}
