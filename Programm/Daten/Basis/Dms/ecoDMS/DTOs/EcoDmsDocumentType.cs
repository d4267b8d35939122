/*
 * Holds one ecoDMS document type read from the JSON fields frist, id and name, and compares
 * instances by a hash combined from ID, Name and Ablauf.
 */
using Newtonsoft.Json;
using System;
using Tools._Datentypen;

namespace Daten.Basis.Dms.ecoDms.DTOs
{
    [JsonObject]
    public class EcoDmsDocumentType
    {
        #region Properties

        [JsonProperty("frist")]
        public EcoDmsAblauf Ablauf { get; set; }

        public int DokArtIDZephir { get; set; }

        [JsonProperty("id")]
        public int ID { get; set; }

        [JsonProperty("name")]
        public String Name { get; set; }
        /// <summary>
        /// Removes every "ZA-" in Name, so "ZA-Rechnung" gives "Rechnung".
        /// </summary>
        public String NameOhneZA { get => Name.Replace("ZA-", ""); }
        #endregion

        #region Public Methods

        public override Boolean Equals(Object Obj)
        {
            if (!(Obj is EcoDmsDocumentType k)) return false;
            // Equal hashes count as equal, so Equals and GetHashCode always agree.
            return this.GetHashCode() == k.GetHashCode();
        }

        public override Int32 GetHashCode()
        {
            return ZHashCode.Combine(this.ID, this.Name, this.Ablauf);
        }

        public override String ToString()
        {
            return Name;
        }

        #endregion
    }
}
