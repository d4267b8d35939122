/*
 * Position types and kinds for IReport data. The XmlEnum attributes fix the XML text written for
 * each member, whatever the member is named.
 */
using System.Xml.Serialization;

namespace Daten.Wawi.ImportExport.IReport
{
    public enum IReportPositionstyp
    {
        [XmlEnum("Normal")]
        Normal,
        [XmlEnum("Optional")]
        Optional,
        [XmlEnum("Alternativ")]
        Alternativ
    }

    public enum IReportPositionsart
    {
        [XmlEnum("Artikel")]
        Artikel,
        [XmlEnum("Text")]
        Text,
        [XmlEnum("Direktartikel")]
        Direktartikel
    }
}
