using System.Xml.Serialization;

namespace WaWi.Belege.GAEB
{
    /// <summary>
    /// Verweis auf eine andere Position des Leistungsverzeichnisses (RefRNo, RefPerfNo, RefItem, ...): nur das Attribut IDRef.
    /// </summary>
    public class Positionsverweis
    {
        [XmlAttribute("IDRef")]
        public string ID { get; set; }
    }
}
