/*
 * Maps an ecoDMS document status from JSON, and equality, hashing and ToString all derive from ID
 * and Name, with Equals comparing the hash codes from ZHashCode.Combine.
 */
using System;
using Newtonsoft.Json;
using Tools._Datentypen;

namespace Daten.Basis.Dms.ecoDms.DTOs
{
    [JsonObject]
    public class EcoDmsDocumentStatus
    {
        [JsonProperty("id")]
        public int ID { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }

        public override Boolean Equals(Object Obj) => (Obj != null && GetHashCode() == Obj.GetHashCode());
        public override int GetHashCode() => ZHashCode.Combine(ID, Name);
        public override String ToString() => String.Format("[ID: {0}, Name: {1}]", ID, Name);
    }
}
