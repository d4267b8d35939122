using System.Xml.Serialization;

namespace WaWi.Belege.GAEB
{
    /// <summary>
    /// Vergabeangaben (AwardInfo) einer GAEB-Vergabe: Kategorie, Währung und Eröffnungstermin, wie GAEB_AwardInfo sie liest.
    /// </summary>
    public class VergabeInfo
    {
        [XmlElement("Cat")]
        public string Kategorie { get; set; }

        [XmlElement("Cur")]
        public string WährungKurz { get; set; }

        [XmlElement("CurLbl")]
        public string WährungLang { get; set; }

        [XmlElement("OpenDate")]
        public string Eröffnungsdatum { get; set; }

        [XmlElement("OpenTime")]
        public string Eröffnungszeit { get; set; }

        [XmlElement("EvalEnd")]
        public string Zuschlagsfrist { get; set; }
    }
}
