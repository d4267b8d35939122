/*
 * Maps an ecoDMS document's JSON, with its IDs, archive name, classification values and read and
 * edit roles, and compares two such documents field by field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Daten.Basis.Dms.ecoDms.DTOs
{
    [JsonObject]
    public class EcoDmsDocumentInfo : IEquatable<EcoDmsDocumentInfo>
    {
        [JsonProperty("classifyAttributes")]
        public Dictionary<string, object> KlassifizierungsWerte { get; set; }
        [JsonProperty("editRoles")]
        public HashSet<String> EditRoles { get; set; }
        [JsonProperty("readRoles")]
        public HashSet<String> ReadRoles { get; set; }
        [JsonProperty("clDocId")]
        public int ClassifyDocID { get; set; }
        [JsonProperty("docId")]
        public int ID { get; set; }
        [JsonProperty("archiveName")]
        public string ArchiveName { get; set; }
        /// <summary>
        /// Needs non-null dictionaries and role sets on both sides. Classification values are
        /// compared per key with their own Equals, so only types that override Equals match by
        /// content. The role sets are compared without regard to order.
        /// </summary>
        public Boolean Equals(EcoDmsDocumentInfo Anderes) { return
                Anderes != null &&
                ID == Anderes.ID &&
                ClassifyDocID == Anderes.ClassifyDocID &&
                ArchiveName == Anderes.ArchiveName &&
                KlassifizierungsWerte.Keys.Count == Anderes.KlassifizierungsWerte.Keys.Count &&
                KlassifizierungsWerte.Keys.All(k => Anderes.KlassifizierungsWerte.ContainsKey(k) && EqualityComparer<object>.Default.Equals(KlassifizierungsWerte[k], Anderes.KlassifizierungsWerte[k])) &&
                ReadRoles.SetEquals(Anderes.ReadRoles) &&
                EditRoles.SetEquals(Anderes.EditRoles);
        }
    }
}
