/*
 * Maps an XML document whose root is DATA to classes for XmlSerializer: a customer address and a
 * document that holds its properties, an object address, a list of positions, service data and
 * machine data. Discounts and the article price are stored as the raw element text, and read-only
 * properties marked XmlIgnore turn that text into numbers. Dates, times and durations use the
 * XmlDateOnly, XmlTimeOnly and XmlTimeSpan types, which the model does not parse itself.
 */
using System.Globalization;
using System.Xml.Serialization;
using Daten._Datentypen.XmlSerialization;
using Daten._Datentypen.XmlSerialization.IReport;

namespace Daten.Wawi.ImportExport.IReport
{
    /// <summary>
    /// Entspricht dem Wurzelelement.
    /// </summary>
    [XmlRoot(ElementName = "DATA"), XmlType("DATA")]
    public class IReportModel
    {
        /// <summary>
        /// Das untergeordnete Kunden-Element, entspricht den Adress-Daten (Adressdatenmodell)
        /// </summary>
        [XmlElement("Kunde")]
        public IReportKunde Kunde { get; set; }

        /// <summary>
        /// Das untergeordnete Beleg-Element
        /// </summary>
        [XmlElement("Beleg")]
        public IReportBeleg Beleg { get; set; }
    }

    /// <summary>
    /// Entspricht den Adressdaten
    /// </summary>
    public class IReportKunde
    {
        /// <summary>
        /// Kundennummer, auch genannt die Geschäftspartner-ID.
        /// </summary>
        [XmlElement(ElementName = "KDnummer")]
        public int Kundennummer { get;  set; }

        /// <summary>
        /// Each property binds to the child element named in its attribute, so the C# name and the
        /// XML name differ. An element that is absent leaves its property at the default value.
        /// </summary>
        [XmlElement(ElementName = "KDName")]
        public string Kundenname { get;  set; }

        [XmlElement("KDStrasse")]
        public string StraßennameUndHausnummer { get;  set; }

        [XmlElement("KDPLZ")]
        public string PLZ { get;  set; }

        [XmlElement("KDOrt")]
        public string Ort { get;  set; }

        [XmlElement("KDemail")]
        public string Email { get;  set; }

        [XmlElement("KDTel")]
        public string Telefonnummer { get;  set; }
    }
    
    /// <summary>
    /// Entspricht dem eigentlichen Beleg
    /// </summary>
    public class IReportBeleg
    {
        [XmlElement("Belegeigenschaften")]
        public IReportBelegeigenschaften Eigenschaften { get; set; }

        [XmlElement("Objekt")]
        public IReportObjekt Objekt { get;  set; }
        
        /// <summary>
        /// Expects a Positionen wrapper element with one Position child per entry. If the wrapper
        /// is absent, the array stays null.
        /// </summary>
        [XmlArray("Positionen"), XmlArrayItem("Position")]
        public IReportPosition[] Positionen { get;  set; }

        [XmlElement("Service")]
        public IReportService Service { get;  set; }

        [XmlElement("MaschinenDaten")]
        public IReportMaschinendaten Maschinendaten { get; set; }
        
    }

    public class IReportBelegeigenschaften
    {
        [XmlElement("BelegTyp")]
        public string Belegtyp { get;  set; }

        [XmlElement("Belegdatum")]
        public XmlDateOnly Belegdatum { get;  set; }

        [XmlElement("BelegBenutzer")]
        public string BelegBenutzername { get;  set; }

        /// <summary>
        /// Kept as a string so that text which is not a valid number does not stop deserialization.
        /// BelegRabatt interprets it.
        /// </summary>
        [XmlElement("BelegRabatt")]
        public string BelegRabattString { get;  set; }

        /// <summary>
        /// Not serialized. The value is parsed again from BelegRabattString on each read.
        /// </summary>
        [XmlIgnore]
        public float BelegRabatt
        {
            get
            {
                CultureInfo invariantCulture = CultureInfo.InvariantCulture;
                // Invariant culture means "." is the decimal mark and "," groups thousands, so
                // "1,250.5" gives 1250.5. NumberStyles.Number also allows a leading sign and
                // surrounding whitespace.
                if (float.TryParse(this.BelegRabattString, System.Globalization.NumberStyles.Number, invariantCulture, out var result))
                {
                    return result;
                }
                // A null, empty or unparsable text gives 0, so a missing discount reads the same
                // as a discount of zero.
                return 0f;
            }
        }

        [XmlElement("AuftragVom")]
        public XmlDateOnly AuftragVom { get;  set; }

        [XmlElement("AuftragsNrKunde")]
        public string AuftragsnummerKunde { get;  set; }

        /// <summary>
        /// Declared as int, so element text that is not an integer makes XmlSerializer throw
        /// instead of skipping the value.
        /// </summary>
        [XmlElement("ServicetechnikerNr")]
        public int ServicetechnikerNummer { get;  set; }
    }

    /// <summary>
    /// Zeigt die "Objektadresse" im erweiterten Beleg an, also die Adresse des Verwendungszweckes / Einsatzes des Produktes.
    /// </summary>
    public class IReportObjekt
    {
        [XmlElement("OBName")]
        public string Bezeichnung { get;  set; }

        [XmlElement("OBStrasse")]
        public string Straßenname { get;  set; }

        [XmlElement("OBPLZ")]
        public string PLZ { get;  set; }

        [XmlElement("OBOrt")]
        public string Ort { get;  set; }

        [XmlElement("OBemail")]
        public string Email { get;  set; }

        [XmlElement("OBTel")]
        public string Telefonnummer { get;  set; }
    }

    /// <summary>
    /// Eine Position
    /// </summary>
    public class IReportPosition
    {
        [XmlElement("Positionsnummer")]
        public int Positionsnummer { get;  set; }

        [XmlElement("AlterPositionsnummer")]
        public string AlternativePositionsnummer { get;  set; }

        [XmlElement("Positionsart")]
        public IReportPositionsart Positionsart { get;  set; }

        [XmlElement("Artikelnummer")]
        public string Artikelnummer { get;  set; }

        [XmlElement("ArtikelBez")]
        public string Artikelbezeichnung { get;  set; }

        [XmlElement("Artikelpreis")]
        public string ArtikelpreisString { get;  set; }

        /// <summary>
        /// Nullable, unlike the discounts: a missing or unparsable price gives null rather than 0,
        /// so callers can tell "no price" from a price of zero.
        /// </summary>
        [XmlIgnore]
        public float? Artikelpreis
        {
            get
            {
                CultureInfo invariantCulture = CultureInfo.InvariantCulture;
                // Parses with the same rules as the discounts, for example "19.99" gives 19.99.
                if (float.TryParse(this.ArtikelpreisString, System.Globalization.NumberStyles.Number, invariantCulture, out var result))
                {
                    return result;
                }
                return null;
            }
        }

        [XmlElement("Positionstyp")]
        public IReportPositionstyp Positionstyp { get;  set; }

        [XmlElement("PositionsRabatt")]
        public string PositionsRabattString { get;  set; }

        /// <summary>
        /// Parsed from PositionsRabattString each time it is read, with 0 as the fallback, in the
        /// same way as BelegRabatt.
        /// </summary>
        [XmlIgnore]
        public float Positionsrabatt
        {
            get
            {
                CultureInfo invariantCulture = CultureInfo.InvariantCulture;
                if (float.TryParse(this.PositionsRabattString, System.Globalization.NumberStyles.Number, invariantCulture, out var result))
                {
                    return result;
                }
                return 0f;
            }
        }

        [XmlElement("Textfeld")]
        public string Textfeld { get;  set; }

        /// <summary>
        /// The initializer runs before deserialization. A position without an ArtikelAnzahl element
        /// therefore keeps quantity 1, while an element that is present overwrites it.
        /// </summary>
        [XmlElement("ArtikelAnzahl")]
        public float Menge { get;  set; } = 1f;
    }

    public class IReportService
    {
        [XmlElement("Arbeitsumfang")]
        public string Arbeitsumfang { get;  set; }

        [XmlElement("EinsatzDatum")]
        public XmlDateOnly Einsatzdatum { get;  set; }
        
        [XmlElement("Einsatzdauer")]
        public XmlTimeSpan Einsatzdauer { get;  set; }
        
        [XmlElement("EinsatzBeginn")]
        public XmlTimeOnly EinsatzbeginnUhrzeit { get;  set; }
        
        [XmlElement("EinsatzEnde")]
        public XmlTimeOnly EinsatzendeUhrzeit { get;  set; }
        
        /// <summary>
        /// XmlSerializer reads this as xs:boolean, which accepts true, false, 1 and 0. Other text
        /// fails deserialization.
        /// </summary>
        [XmlElement("AnfahrtPauschale")]
        public bool Anfahrtpauschale { get;  set; }
        
        [XmlElement("LeistungsPauschale")]
        public bool Leistungspauschale { get;  set; }

        [XmlElement("Reisezeit")]
        public XmlTimeSpan Reisezeit { get;  set; }

        /// <summary>
        /// Distanz in Kilometer zum Ort
        /// </summary>
        [XmlElement("Distanz")]
        public int DistanzInKilometer { get;  set; }
    }

    public class IReportMaschinendaten
    {
        [XmlElement("Typ")]
        public string Maschinentyp { get;  set; }

        [XmlElement("SN")]
        public SpacelessString Seriennummer { get;  set; }

        [XmlElement("StandOrt")]
        public string Standort { get;  set; }

        /// <summary>
        /// Any fraction or other non-integer text in ZaehlerStand makes deserialization fail.
        /// </summary>
        [XmlElement("ZaehlerStand")]
        public int Zählerstand { get;  set; }

        [XmlElement("Inbetriebnahme")]
        public XmlDateOnly InbetriebnahmeDatum { get;  set; }
    }
}
