/*
 * Maps the same header for XmlSerializer, pairing German property names with the GAEB element
 * names.
 */
using System;
using System.Xml.Serialization;

namespace WaWi.Belege.GAEB {
    public class Info {
        /// <summary>
        /// Version is not serialized itself; the getter parses VersionXML on every call, so a
        /// missing or malformed string makes it fail.
        /// </summary>
        [XmlIgnore]
        public Version Version { get { return new Version(VersionXML); } set { VersionXML = value.ToString(); } }

        [XmlElement("Date")]
        public DateTime Erstellungsdatum { get; set; }

        [XmlElement("Time")]
        public DateTime Erstellungszeit { get; set; }

        [XmlElement("VersDate")]
        public DateTime VersionsDatum { get; set; }


        [XmlElement("ProgName")]
        public string ProgrammName { get; set; }

        [XmlElement("ProgSystem")]
        public string ProgrammSystem { get; set; }

        [XmlElement("Version")]
        public string VersionXML { get; set; }


        [XmlElement("Certific")]
        public string Zertifikat { get; set; }
    }
}
