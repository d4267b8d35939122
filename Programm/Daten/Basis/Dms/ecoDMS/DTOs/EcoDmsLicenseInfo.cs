/*
 * JSON array of license strings, deserialized directly into a string list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;


namespace Daten.Basis.Dms.ecoDms.DTOs
{
	[JsonArray]
	public class EcoDmsLicenseInfo : List<string> { }
}
