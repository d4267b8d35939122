/*
 * JSON array of ecoDMS role names, deserialized as a plain string list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;


namespace Daten.Basis.Dms.ecoDms.DTOs
{
	[JsonArray]
	public class EcoDmsRoles : List<string> { }
}
