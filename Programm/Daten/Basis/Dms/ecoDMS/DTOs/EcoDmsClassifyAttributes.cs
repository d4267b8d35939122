/*
 * String-to-string dictionary that Json.NET reads and writes as a JSON object.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Daten.Basis.Dms.ecoDms.DTOs
{
	[JsonDictionary]
	public class EcoDmsClassifyAttributes : Dictionary<string, string>
	{
	}
}
