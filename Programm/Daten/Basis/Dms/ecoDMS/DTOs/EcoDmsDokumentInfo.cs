/*
 * Json.NET binding for one document's metadata: classification values keyed by attribute name,
 * read and edit role sets, both document IDs and the archive name, plus a value-based comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Daten.Basis.Dms.ecoDms.DTOs
{
	[JsonObject]
	public class EcoDmsDokumentInfo : IEquatable<EcoDmsDokumentInfo>
	{
		[JsonProperty("classifyAttributes")]
		public Dictionary<string, object> KlassifizierungsWerte { get; set; }

		[JsonProperty("editRoles")]
		public HashSet<string> EditRoles { get; set; }

		[JsonProperty("readRoles")]
		public HashSet<string> ReadRoles { get; set; }

		[JsonProperty("clDocId")]
		public int ClassifyDocID { get; set; }

		[JsonProperty("docId")]
		public int ID { get; set; }

		[JsonProperty("archiveName")]
		public string ArchiveName { get; set; }

		/// <summary>
		/// Role sets are compared ignoring order, and classification values with object default
		/// equality, so a boxed int 1 and a boxed long 1 count as different. A null Anderes, or a
		/// null dictionary or set on either side, throws NullReferenceException.
		/// </summary>
		public bool Equals(EcoDmsDokumentInfo Anderes)
		{
			return ID == Anderes.ID &&
				   ClassifyDocID == Anderes.ClassifyDocID &&
				   ArchiveName == Anderes.ArchiveName &&
				   KlassifizierungsWerte.Keys.Count == Anderes.KlassifizierungsWerte.Keys.Count &&
				   KlassifizierungsWerte.Keys.All(k => Anderes.KlassifizierungsWerte.ContainsKey(k) && EqualityComparer<object>.Default.Equals(KlassifizierungsWerte[k], Anderes.KlassifizierungsWerte[k])) &&
				   ReadRoles.SetEquals(Anderes.ReadRoles) && EditRoles.SetEquals(Anderes.EditRoles);
		}
	}
}
