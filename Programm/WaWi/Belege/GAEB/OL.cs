using System.Xml;
using System.Xml.Serialization;

namespace WaWi.Belege.GAEB
{
    /// <summary>
    /// Textelement &lt;ol&gt; der GAEB-Langtexte (HTML-ähnlich); Text, Unterelemente und Attribute bleiben unverändert erhalten.
    /// </summary>
    public class OL
    {
        [XmlText]
        public string[] Text { get; set; }

        [XmlAnyElement]
        public XmlElement[] Elemente { get; set; }

        [XmlAnyAttribute]
        public XmlAttribute[] Attribute { get; set; }
    }
}
