using System.Xml;
using System.Xml.Serialization;

namespace WaWi.Belege.GAEB
{
    /// <summary>
    /// Textelement &lt;span&gt; der GAEB-Langtexte (HTML-ähnlich): ein Textstück mit seinem CSS-Stil (z. B.
    /// "text-decoration:line-through" für gestrichenen Text); Unterelemente und andere Attribute bleiben erhalten.
    /// </summary>
    public class Span
    {
        [XmlText]
        public string Text { get; set; }

        [XmlAttribute("style")]
        public string Style { get; set; }

        [XmlAnyElement]
        public XmlElement[] Elemente { get; set; }

        [XmlAnyAttribute]
        public XmlAttribute[] Attribute { get; set; }
    }
}
