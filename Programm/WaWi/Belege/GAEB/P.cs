using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace WaWi.Belege.GAEB
{
    /// <summary>
    /// Textelement &lt;p&gt; der GAEB-Langtexte (HTML-ähnlich): ein Absatz aus &lt;span&gt;-Stücken; freier Text,
    /// andere Unterelemente und Attribute bleiben unverändert erhalten.
    /// </summary>
    public class P
    {
        [XmlElement("span")]
        public List<Span> Spans { get; set; } = new List<Span>();

        [XmlText]
        public string[] Text { get; set; }

        [XmlAttribute("style")]
        public string Style { get; set; }

        [XmlAnyElement]
        public XmlElement[] Elemente { get; set; }

        [XmlAnyAttribute]
        public XmlAttribute[] Attribute { get; set; }
    }
}
