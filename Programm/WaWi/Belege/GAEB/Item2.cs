/*
 * Maps an XML bill-of-quantities document onto plain classes that System.Xml.Serialization reads
 * and writes. Each property is bound by an attribute to an element or XML attribute name, so
 * XmlSerializer builds the object graph on read and emits the same names on write. Positions
 * (Item2) sit below categories (LVKategorie) through BoQBody, and party and site records share
 * Adresse and Zusatztext. Yes/no elements are kept as raw strings and read through XmlIgnore'd
 * bool getters. Elements that may appear under several names are stored as object values, paired
 * with an enum member named by XmlChoiceIdentifier.
 */
namespace WaWi.Belege.GAEB
{
    using System.Xml.Serialization;

    /// <summary>
    /// One position of the document, holding its texts, prices, quantities, flags and references.
    /// Every decimal and uint here is a non-nullable value type, so a missing element leaves 0
    /// after reading and cannot be told apart from an explicit 0.
    /// </summary>
    public class Item2
    {
        private Beschreibung beschreibung;

        [XmlElement("CtlgAssign")]
        public KatalogZuordnung[] KatalogZuordnung { get; set; }
        [XmlElement("RefBaseItem")]
        public VerweisBezugsposition VerbindungGrundeinsatzposition { get; set; }
        [XmlElement("HourIt")]
        public StundenlohnarbeitItem StundenlohnarbeitItem { get; set; }
        [XmlElement("Description")]
        public Beschreibung Beschreibung
        {
            get => this.beschreibung;
            set => this.beschreibung = value;
        }
        [XmlElement("BidComm")]
        public MLText[] BieterKommentar { get; set; }
        [XmlElement("Product")]
        public Produkt Produkt { get; set; }
        [XmlElement("CostApproach")]
        public Kostenansatz[] Kostenansätze { get; set; }

        /// <summary>
        /// Each Is... getter in this group follows one rule: null or empty raw text gives false,
        /// and otherwise the text is lower-cased and compared to "yes". For example "Yes" and "YES"
        /// give true, while "no", "1" or "yes " with a trailing space give false. XmlIgnore keeps
        /// these computed values out of the XML, so only the raw ...XML strings round-trip.
        /// </summary>
        [XmlIgnore()]
        public bool IsBedarfspositionBeauftragt => !string.IsNullOrEmpty(this.IsBedarfspositionBeauftragtXML) && this.IsBedarfspositionBeauftragtXML.ToLower() == "yes";
        /// <summary>
        /// Same pattern as the yes/no flags, but it compares against "ref". "Ref" gives true, and
        /// any other RefDescr text, such as another description kind, gives false.
        /// </summary>
        [XmlIgnore()]
        public bool IsBezugsbeschreibung => !string.IsNullOrEmpty(this.IsBezugsOderWiederholungsbeschreibung) && this.IsBezugsOderWiederholungsbeschreibung.ToLower() == "ref";
        /// <summary>
        /// The raw RefDescr text is kept as is, so a value other than "ref" is preserved on write
        /// even though IsBezugsbeschreibung reports false for it.
        /// </summary>
        [XmlElement("RefDescr")]
        public string IsBezugsOderWiederholungsbeschreibung { get; set; }
        [XmlIgnore()]
        public bool IsEPAufgliederung => !string.IsNullOrEmpty(this.IsEPAufgliederungXML) && this.IsEPAufgliederungXML.ToLower() == "yes";
        [XmlIgnore()]
        public bool IsLeitbeschreibung => !string.IsNullOrEmpty(this.IsLeitbeschreibungXML) && this.IsLeitbeschreibungXML.ToLower() == "yes";
        [XmlIgnore()]
        public bool IsNebenHauptbelegZugelassen => !string.IsNullOrEmpty(this.IsNebenHauptbelegZugelassenXML) && this.IsNebenHauptbelegZugelassenXML.ToLower() == "yes";
        [XmlIgnore()]
        public bool IsPauschalposition => !string.IsNullOrEmpty(this.IsPauschalpositionXML) && this.IsPauschalpositionXML.ToLower() == "yes";
        [XmlIgnore()]
        public bool IsPositionEntfällt => !string.IsNullOrEmpty(this.IsPositionEntfälltXML) && this.IsPositionEntfälltXML.ToLower() == "yes";
        [XmlIgnore()]
        public bool IsPositionNichtAngeboten => !string.IsNullOrEmpty(this.IsPositionNichtAngebotenXML) && this.IsPositionNichtAngebotenXML.ToLower() == "yes";
        [XmlIgnore()]
        public bool IsZuBeschlagen => !string.IsNullOrEmpty(this.IsZuBeschlagenXML) && this.IsZuBeschlagenXML.ToLower() == "yes";
        [XmlIgnore()]
        public bool IsSchwerpunktposition => !string.IsNullOrEmpty(this.IsSchwerpunktpositionXML) && this.IsSchwerpunktpositionXML.ToLower() == "yes";
        /// <summary>
        /// The ...From, ...To and ...Avg pairs are independent elements. Nothing here checks that a
        /// From value lies below its To value or that an average lies between them.
        /// </summary>
        [XmlElement("UPTo")]
        public decimal BisEinheitspreis { get; set; }
        [XmlElement("UPWgTo")]
        public decimal BisLohnanteil { get; set; }
        [XmlElement("UP")]
        public decimal Einheitspreis { get; set; }
        [XmlElement("UP110")]
        public decimal Einheitspreis110 { get; set; }
        [XmlElement("UPComp1")]
        public decimal Einheitspreis1 { get; set; }
        [XmlElement("UPComp2")]
        public decimal Einheitspreis2 { get; set; }
        [XmlElement("UPComp3")]
        public decimal Einheitspreis3 { get; set; }
        [XmlElement("UPComp4")]
        public decimal Einheitspreis4 { get; set; }
        [XmlElement("UPComp5")]
        public decimal Einheitspreis5 { get; set; }
        [XmlElement("UPComp6")]
        public decimal Einheitspreis6 { get; set; }
        [XmlElement("UseDur")]
        public decimal Einsatzdauer { get; set; }
        /// <summary>
        /// Read as stored. It is not recomputed from Menge, Einheitspreis or ProzentualerNachlass,
        /// so changing those leaves this total unchanged until it is set again.
        /// </summary>
        [XmlElement("IT")]
        public decimal GesamtbetragMitNachlass { get; set; }
        [XmlElement("VAT")]
        public decimal Mehrwertsteuer { get; set; }
        [XmlElement("Qty")]
        public decimal Menge { get; set; }
        [XmlElement("UPAvg")]
        public decimal MittelEinheitspreis { get; set; }
        [XmlElement("UPWgAvg")]
        public decimal MittelLohnanteil { get; set; }
        [XmlElement("DiscountPcnt")]
        public decimal ProzentualerNachlass { get; set; }
        [XmlElement("UPFrom")]
        public decimal VonEinheitspreis { get; set; }
        [XmlElement("UPWgFrom")]
        public decimal VonLohnanteil { get; set; }
        [XmlElement("TimeQu")]
        public decimal Zeitansatz { get; set; }
        /// <summary>
        /// Holds either the BidUpDownReq text (string) or the BidUpDownPct number (decimal).
        /// Because the two CLR types differ, reading fills it unambiguously, and ItemBidChoiceType
        /// records which element name was seen.
        /// </summary>
        [XmlElement("BidUpDownReq", typeof(string))]
        [XmlElement("BidUpDownPct", typeof(decimal))]
        [XmlChoiceIdentifier("ItemBidChoiceType")]
        public object ItemBidChoice { get; set; }
        /// <summary>
        /// PredQty and BillQty both map to decimal, so the CLR type alone cannot say which one was
        /// read. ItemQtyChoiceType must be set to match before writing, or the value goes out under
        /// whichever element name the enum currently holds.
        /// </summary>
        [XmlElement("PredQty", typeof(decimal))]
        [XmlElement("BillQty", typeof(decimal))]
        [XmlChoiceIdentifier("ItemQtyChoiceType")]
        public object ItemQtyChoice { get; set; }
        /// <summary>
        /// Both reference elements carry a Positionsverweis. ItemRefChoiceType is the only record
        /// of whether the reference came from RefRNo or RefPerfNo.
        /// </summary>
        [XmlElement("RefRNo", typeof(Positionsverweis))]
        [XmlElement("RefPerfNo", typeof(Positionsverweis))]
        [XmlChoiceIdentifier("ItemRefChoiceType")]
        public object ItemRefChoice { get; set; }
        /// <summary>
        /// These three enum fields are the discriminators named by the XmlChoiceIdentifier
        /// attributes above. Each must stay in step with its object property whenever code assigns
        /// that property directly.
        /// </summary>
        public ItemRefChoiceTypes ItemRefChoiceType;
        public ItemQtyChoiceTypes ItemQtyChoiceType;
        public ItemBidChoiceTypes ItemBidChoiceType;
        /// <summary>
        /// Repeated CheckNote elements, with no wrapper element, collect into this array in
        /// document order. It stays null when none are present.
        /// </summary>
        [XmlElement("CheckNote")]
        public string[] Prüfvermerk { get; set; }
        [XmlElement("Accepted")]
        public string Beauftragt { get; set; }
        [XmlElement("Provis")]
        public string Bedarfsposition { get; set; }
        /// <summary>
        /// Written as an XML attribute on the position element, not as a child element, as are
        /// RNoIndex and RNoPart below.
        /// </summary>
        [XmlAttribute("ID")]
        public string ID { get; set; }
        [XmlElement("ProvisAccpt")]
        public string IsBedarfspositionBeauftragtXML { get; set; }
        [XmlElement("UPBkdn")]
        public string IsEPAufgliederungXML { get; set; }
        [XmlElement("SumDescr")]
        public string IsLeitbeschreibungXML { get; set; }
        [XmlElement("AlterBidPerm")]
        public string IsNebenHauptbelegZugelassenXML { get; set; }
        [XmlElement("LumpSumItem")]
        public string IsPauschalpositionXML { get; set; }
        [XmlElement("NotAppl")]
        public string IsPositionEntfälltXML { get; set; }
        [XmlElement("MarkupIt")]
        public string IsZuBeschlagenXML { get; set; }
        [XmlElement("NotOffered")]
        public string IsPositionNichtAngebotenXML { get; set; }
        [XmlElement("KeyIt")]
        public string IsSchwerpunktpositionXML { get; set; }
        [XmlElement("QU")]
        public string Mengeneinheit { get; set; }
        [XmlElement("COStatus")]
        public string NachtragStatus { get; set; }
        [XmlElement("PriceInfo")]
        public string PreisInfo { get; set; }
        [XmlAttribute("RNoIndex")]
        public string RNoIndex { get; set; }
        [XmlAttribute("RNoPart")]
        public string TeilOZ { get; set; }
        [XmlElement("HoldOutType")]
        public string VorhalteleistungsArt { get; set; }
        [XmlElement("UseDurLblTime")]
        public string ZeiteinheitBezeichnung { get; set; }
        /// <summary>
        /// Unsigned fields: a negative or non-numeric text in these elements makes deserialization
        /// throw rather than yield a value.
        /// </summary>
        [XmlElement("ALNGroupNo")]
        public uint GruppennummerOZ { get; set; }
        [XmlElement("ALNSerNo")]
        public uint LaufendeNummerOZ { get; set; }
        [XmlElement("CONo")]
        public uint Nachtragsnummer { get; set; }
    }

    /// <summary>
    /// A cost line keyed by its Key attribute. Quantity, unit and value are separate elements with
    /// no derived total.
    /// </summary>
    public class Kostenansatz
    {
        [XmlElement("Performance")]
        public decimal Leistung { get; set; }
        [XmlElement("CostApproachQty")]
        public decimal Menge { get; set; }
        [XmlElement("Value")]
        public decimal WertLV { get; set; }
        [XmlAttribute("Key")]
        public string Key { get; set; }
        [XmlElement("CostApproachQU")]
        public string Mengeneinheit { get; set; }
    }

    /// <summary>
    /// Product data for a position: an optional address, free texts and any number of articles,
    /// each repeated element appearing directly under Product.
    /// </summary>
    public class Produkt
    {
        [XmlElement("Address")]
        public Adresse Address { get; set; }
        [XmlElement("AddText")]
        public Zusatztext[] AddText { get; set; }
        [XmlElement("Article")]
        public Artikel[] Artikel { get; set; }
    }

    public class Artikel
    {
        [XmlElement("ArtOutline")]
        public MLText ArtikelBeschreibung { get; set; }
        [XmlElement("AddText")]
        public Zusatztext[] Zusatztext { get; set; }
        [XmlElement("Qty")]
        public decimal Menge { get; set; }
        [XmlElement("ArtNo")]
        public string Artikelnummer { get; set; }
        [XmlElement("Brand")]
        public string Markenname { get; set; }
        [XmlElement("QU")]
        public string Mengeneinheit { get; set; }
    }

    /// <summary>
    /// An absent VersDate leaves DateTime.MinValue, and an absent Group leaves 0.
    /// </summary>
    public class STLBBauKatalog
    {
        [XmlElement("VersDate")]
        public System.DateTime VersionsDatum { get; set; }
        [XmlElement("Group")]
        public int GruppenIdentifikator { get; set; }
        [XmlElement("CostGrp")]
        public string Kostengruppe { get; set; }
        [XmlElement("WCtg")]
        public string Leistungsbereich { get; set; }
        [XmlElement("CtlgName")]
        public string Name { get; set; }
    }

    /// <summary>
    /// The three identifiers are ints, so a missing element reads as 0. IsOutlTextPart applies the
    /// same null-or-empty-then-"yes" rule as the position flags.
    /// </summary>
    public class STLBBauID
    {
        [XmlElement("ChVIdent")]
        public int AusprägungID { get; set; }
        [XmlElement("ArtChrIdent")]
        public int BeschreibungsmerkmalID { get; set; }
        [XmlElement("ArtChIdx")]
        public int BeschreibungsmerkmalIndex { get; set; }
        [XmlIgnore()]
        public bool IsOutlTextPart => !string.IsNullOrEmpty(this.OutlTextPartXML) && this.OutlTextPartXML.ToLower() == "yes";
        [XmlElement("OutlTextPart")]
        public string OutlTextPartXML { get; set; }
    }

    /// <summary>
    /// Pairs long text (DetailTxt) and outline text. ComplTSA and ComplTSB are raw yes/no strings,
    /// each read through its own XmlIgnore'd getter.
    /// </summary>
    public class CompleteText
    {
        [XmlElement("DetailTxt")]
        public DetailText DetailTxt { get; set; }
        [XmlElement("OutlineText")]
        public OutlineText OutlineText { get; set; }
        [XmlIgnore()]
        public bool IsComplTSA => !string.IsNullOrEmpty(this.ComplTSAXML) && this.ComplTSAXML.ToLower() == "yes";
        [XmlIgnore()]
        public bool IsComplTSB => !string.IsNullOrEmpty(this.ComplTSBXML) && this.ComplTSBXML.ToLower() == "yes";
        [XmlElement("ComplTSA")]
        public string ComplTSAXML { get; set; }
        [XmlElement("ComplTSB")]
        public string ComplTSBXML { get; set; }
    }

    /// <summary>
    /// The long text is a mixed sequence of Text, TextComplement and attachment elements kept in
    /// document order. DetailTextChoiceType is a parallel array whose entry at index i names the
    /// element kind of DetailTextChoice[i], so both arrays need the same length when written.
    /// </summary>
    public class DetailText
    {
        [XmlElement("Text", typeof(FText))]
        [XmlElement("TextComplement", typeof(Textergänzung[]))]
        [XmlElement("attachment", typeof(string[]))]
        [XmlChoiceIdentifier("DetailTextChoiceType")]
        public object[] DetailTextChoice { get; set; }
        /// <summary>
        /// The lower-case "style" XML attribute and the "Style" child element below are separate
        /// nodes, and each is read and written independently.
        /// </summary>
        [XmlAttribute("style")]
        public string AttributStyle { get; set; }
        [XmlElement("Style")]
        public string Style { get; set; }
        public DetailTextChoiceTypes[] DetailTextChoiceType;
    }

    /// <summary>
    /// A text complement inside long or short text. Its body is one of two typed forms chosen by
    /// TextComplementChoice, and the caption, body and tail texts are separate optional elements.
    /// </summary>
    public class Textergänzung
    {
        public KatalogZuordnung[] KatalogZuordnung;
        [XmlElement("ComplCaption")]
        public MLText TextergänzungAnfang { get; set; }
        [XmlElement("ComplBody")]
        public MLText TextergänzungHauptteil { get; set; }
        /// <summary>
        /// Holds a ComplBodyDec or a ComplBodyInt. The two types differ, so reading resolves the
        /// element, and TextergänzungChoiceType names which one was present.
        /// </summary>
        [XmlElement("ComplBodyDec", typeof(ComplBodyDec))]
        [XmlElement("ComplBodyInt", typeof(ComplBodyInt))]
        [XmlChoiceIdentifier("TextergänzungChoiceType")]
        public object TextComplementChoice { get; set; }
        [XmlElement("ComplTail")]
        public MLText TextergänzungSchluss { get; set; }
        public TextergänzungChoiceTypes TextergänzungChoiceType;
        [XmlAttribute("ArtChrIdent")]
        public string ArtChrIdent { get; set; }
        /// <summary>
        /// Kept as raw attribute text. No flag getter interprets it here.
        /// </summary>
        [XmlAttribute("Empty")]
        public string Empty { get; set; }
        [XmlAttribute("ID")]
        public string ID { get; set; }
        [XmlAttribute("Kind")]
        public string Kind { get; set; }
        [XmlAttribute("MarkLbl")]
        public string MarkLbl { get; set; }
    }

    /// <summary>
    /// Decimal variant of a complement body. Its number is carried in the Value attribute rather
    /// than in element text.
    /// </summary>
    public class ComplBodyDec
    {
        [XmlAttribute("Value")]
        public decimal Value { get; set; }
    }

    /// <summary>
    /// Integer variant of a complement body. Non-integer text in Value makes deserialization throw.
    /// </summary>
    public class ComplBodyInt
    {
        [XmlAttribute("Value")]
        public int Value { get; set; }
    }

    /// <summary>
    /// Wraps the short text. IsOutlTSA applies the same yes/no rule as the other flag getters.
    /// </summary>
    public class OutlineText
    {
        [XmlElement("OutlTxt")]
        public Kurztext Kurztext { get; set; }
        [XmlIgnore()]
        public bool IsOutlTSA => !string.IsNullOrEmpty(this.OutlTSAXML) && this.OutlTSAXML.ToLower() == "yes";
        [XmlElement("OutlTSA")]
        public string OutlTSAXML { get; set; }
    }

    /// <summary>
    /// Short text made of MLText runs and text complements interleaved in document order.
    /// KurztextChoiceType is a parallel array giving, for each index of KurztextChoice, whether
    /// that entry came from TextOutlTxt or TextComplement.
    /// </summary>
    public class Kurztext
    {
        [XmlElement("TextOutlTxt", typeof(MLText))]
        [XmlElement("TextComplement", typeof(Textergänzung))]
        [XmlChoiceIdentifier("KurztextChoiceType")]
        public object[] KurztextChoice { get; set; }
        [XmlAttribute("style")]
        public string Style { get; set; }
        public KurztextChoiceTypes[] KurztextChoiceType;
    }

    /// <summary>
    /// A category of positions. Its body holds either further categories or an item list, and the
    /// getters below forward into that body.
    /// </summary>
    public class LVKategorie
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances while
        /// reading.
        /// </summary>
        public LVKategorie()
        {
        }
        /// <summary>
        /// Forwards to BoQBody.Kategorien with no null check, so it throws NullReferenceException
        /// when BoQBody is null. Test HasSubKategorien first. XmlIgnore stops the serializer from
        /// treating this getter as a second copy of the child categories.
        /// </summary>
        [XmlIgnore()]
        public System.Collections.Generic.List<LVKategorie> SubKategorien
        {
            get
            {
                return this.BoQBody.Kategorien;
            }
        }

        [XmlElement("CtlgAssign")]
        public KatalogZuordnung[] KatalogZuordnung { get; set; }
        [XmlElement("BoQBody")]
        public LVHauptteil BoQBody { get; set; }
        [XmlElement("Totals")]
        public Totals Totals { get; set; }
        [XmlElement("LblTx")]
        public MLText BezeichnungLVBereich { get; set; }
        /// <summary>
        /// Forwards to BoQBody.Itemlist. As with SubKategorien, a null BoQBody throws, so callers
        /// check HasItemlist first.
        /// </summary>
        public Itemlist Itemlist
        {
            get
            {
                return this.BoQBody.Itemlist;
            }
        }

        /// <summary>
        /// Walks the chain step by step and stops at the first null. It is true only when BoQBody,
        /// its Itemlist and the Items collection all exist and Items holds at least one entry, so
        /// an empty list gives false.
        /// </summary>
        public bool HasItemlist
        {
            get
            {
                return (this.BoQBody != null) && (this.BoQBody.Itemlist != null) && (this.BoQBody.Itemlist.Items != null) && (this.BoQBody.Itemlist.Items.Count > 0);
            }
        }

        /// <summary>
        /// True only when BoQBody exists and its Kategorien list is non-null and non-empty, so a
        /// category whose body has only an item list reports false.
        /// </summary>
        [XmlIgnore()]
        public bool HasSubKategorien
        {
            get
            {
                return (this.BoQBody != null) && (this.BoQBody.Kategorien != null) && (this.BoQBody.Kategorien.Count > 0);
            }
        }

        /// <summary>
        /// Repeated CPVCode elements become this array. Unlike the position fields, numbers such as
        /// CONo are kept as strings here, so no numeric parsing happens on read.
        /// </summary>
        [XmlElement("CPVCode")]
        public string[] CPVCode { get; set; }
        [XmlElement("Accepted")]
        public string Accepted { get; set; }
        [XmlElement("ALNBGroupNo")]
        public string ALNBGroupNo { get; set; }
        [XmlElement("ALNBSerNo")]
        public string ALNBSerNo { get; set; }
        [XmlElement("AlterBidStatus")]
        public string AlterBidStatus { get; set; }
        [XmlElement("CONo")]
        public string CONo { get; set; }
        [XmlElement("COStatus")]
        public string COStatus { get; set; }
        [XmlAttribute("ID")]
        public string ID { get; set; }
        [XmlElement("NotApplBoQ")]
        public string NotApplBoQ { get; set; }
        [XmlAttribute("RNoPart")]
        public string TeilOZ { get; set; }
    }

    /// <summary>
    /// A lot group: its reference, totals and catalogue assignments, identified by its ID
    /// attribute.
    /// </summary>
    public class Losgruppe
    {
        [XmlElement("RefGrNo")]
        public Losverweis Losverweis { get; set; }
        [XmlElement("Totals")]
        public Totals LosgruppenSumme { get; set; }
        [XmlElement("CtlgAssign")]
        public KatalogZuordnung[] KatalogZuordnung { get; set; }
        [XmlAttribute("ID")]
        public string ID { get; set; }
        [XmlElement("LotGrNo")]
        public string LosgruppenNummer { get; set; }
    }

    /// <summary>
    /// Carries only the IDRef attribute, exposed under the name ID.
    /// </summary>
    public class Losverweis
    {
        [XmlAttribute("IDRef")]
        public string ID { get; set; }
    }

    public class CPVNomenklatur
    {
        [XmlElement("CPVNo")]
        public string Schlüsselnummer { get; set; }
        [XmlElement("CPVText")]
        public string Text { get; set; }
    }

    public class AuftraggeberInfo
    {
        [XmlElement("Address")]
        public Adresse Adresse { get; set; }
        [XmlElement("AddText")]
        public Zusatztext[] Zusatztext { get; set; }
        [XmlElement("AcctRecNo")]
        public string DebitorNummer { get; set; }
        [XmlElement("DPNo")]
        public string DVNummer { get; set; }
        [XmlElement("CntryName")]
        public string Land { get; set; }
        [XmlElement("CntryType")]
        public string LandTyp { get; set; }
        [XmlElement("AwardNo")]
        public string Vergabenummer { get; set; }
    }

    /// <summary>
    /// Contact and bank data shared by client, bidder, product and site records. Any number of ILN
    /// and CtlgAssign elements may appear in any order.
    /// </summary>
    public class Adresse
    {
        /// <summary>
        /// The two element kinds have different CLR types. The ItemTypes array still has to list,
        /// index for index, which element each entry of AdressChoices is, because the serializer
        /// writes each entry's element name from it.
        /// </summary>
        [XmlElement("ILN", typeof(string))]
        [XmlElement("CtlgAssign", typeof(KatalogZuordnung))]
        [XmlChoiceIdentifier("ItemTypes")]
        public object[] AdressChoices { get; set; }
        [XmlElement("Bank")]
        public Bank Bank { get; set; }
        [XmlElement("Contact")]
        public string Ansprechpartner { get; set; }
        [XmlElement("Email")]
        public string EmailAdresse { get; set; }
        [XmlElement("Fax")]
        public string Faxnummer { get; set; }
        [XmlElement("Country")]
        public string Land { get; set; }
        [XmlElement("Name1")]
        public string Name1 { get; set; }
        [XmlElement("Name2")]
        public string Name2 { get; set; }
        [XmlElement("Name3")]
        public string Name3 { get; set; }
        [XmlElement("Name4")]
        public string Name4 { get; set; }
        [XmlElement("PCode")]
        public string PLZ { get; set; }
        [XmlElement("City")]
        public string Stadt { get; set; }
        [XmlElement("Street")]
        public string Straße { get; set; }
        [XmlElement("Phone")]
        public string Telefonnummer { get; set; }
        [XmlElement("VATID")]
        public string UmsatzsteuerID { get; set; }
        /// <summary>
        /// Parallel discriminator array for AdressChoices, and its length must match. The enum
        /// names below match the element names ILN and CtlgAssign, which is how the serializer
        /// links them.
        /// </summary>
        public AdressChoiceTypes[] ItemTypes;

        public enum AdressChoiceTypes
        {
            ILN,

            CtlgAssign,
        }
    }

    public class Bank
    {
        [XmlElement("BRNo")]
        public string Bankleitzahl { get; set; }
        [XmlElement("BIC")]
        public string BIC { get; set; }
        [XmlElement("IBAN")]
        public string IBAN { get; set; }
        [XmlElement("AcctNo")]
        public string Kontonummer { get; set; }
        [XmlElement("LblBank")]
        public string Name { get; set; }
    }

    /// <summary>
    /// No XmlElement attributes are set, so the serializer uses the property names themselves as
    /// element names.
    /// </summary>
    public class BedarfsträgerInfo
    {
        public Zusatztext[] Zusatztext { get; set; }
        public string Adresse { get; set; }
        public string RequestName { get; set; }
        public string RequestNo { get; set; }
    }

    /// <summary>
    /// The bidder's record, sharing Adresse and Zusatztext with the other party types. Its
    /// professional-association data sits under the InsAs element.
    /// </summary>
    public class BieterInfo
    {
        [XmlElement("Address")]
        public Adresse Adresse { get; set; }
        [XmlElement("InsAs")]
        public BerufsgenossenschaftInfo BerufsgenossenschaftInfo { get; set; }
        [XmlElement("AddText")]
        public Zusatztext[] Zusatztext { get; set; }
        [XmlElement("PrefBidType")]
        public string BevorzugterBewerber { get; set; }
        [XmlElement("BidderNo")]
        public string BieterNummer { get; set; }
        [XmlElement("SectorType")]
        public string Branche { get; set; }
        [XmlElement("DPNo")]
        public string DVNummer { get; set; }
        [XmlElement("AcctsPayNo")]
        public string KreditorNummer { get; set; }
        [XmlElement("CntryName")]
        public string Land { get; set; }
        [XmlElement("CntryType")]
        public string LandTyp { get; set; }
        [XmlElement("SCType")]
        public string Leistungsart { get; set; }
        [XmlElement("AwardNo")]
        public string Vergabenummer { get; set; }
    }

    /// <summary>
    /// Element names default to the property names. An absent MitgliedSeit reads as
    /// DateTime.MinValue.
    /// </summary>
    public class BerufsgenossenschaftInfo
    {
        public System.DateTime MitgliedSeit { get; set; }
        public string Bezeichnung { get; set; }
        public string MitgliedNummer { get; set; }
    }

    /// <summary>
    /// Site identity and name are plain strings, and the address and free texts reuse the shared
    /// types.
    /// </summary>
    public class AusführungsortInfo
    {
        [XmlElement("AddText")]
        public Zusatztext[] Zusatztext { get; set; }
        [XmlElement("Address")]
        public Adresse Adresse { get; set; }
        [XmlElement("CnstSiteIDNo")]
        public string ID { get; set; }
        [XmlElement("CnstSiteName")]
        public string Name { get; set; }
    }

    public class BenachrichtigungsortInfo
    {
        [XmlElement("Address")]
        public Adresse Adresse { get; set; }
        [XmlElement("AddText")]
        public Zusatztext[] Zusatztext { get; set; }
        [XmlElement("NotifSiteIDNo")]
        public string ID { get; set; }
        [XmlElement("NotifSiteName")]
        public string Name { get; set; }
    }

    /// <summary>
    /// The site location is multi-language text, and the two persons are plain strings.
    /// </summary>
    public class EinzelauftragInfo
    {
        [XmlElement("CnstSiteLoc")]
        public MLText CnstSiteLoc { get; set; }
        [XmlElement("AttestPerson")]
        public string AttestPerson { get; set; }
        [XmlElement("InfoPerson")]
        public string InfoPerson { get; set; }
    }

    /// <summary>
    /// A wage change that applies to referenced parts of the document, holding a factor and a price
    /// reduction. A missing factor or reduction reads as 0.
    /// </summary>
    public class Lohnänderung
    {
        /// <summary>
        /// Three of the four reference kinds share the Positionsverweis type. For those entries
        /// only the RefType array says whether each one was a RefLotNo, RefLotGrNo or RefItem, and
        /// its order must mirror RefChoices.
        /// </summary>
        [XmlElement("RefBoQ", typeof(LeistungsverzeichnisVerweis))]
        [XmlElement("RefLotNo", typeof(Positionsverweis))]
        [XmlElement("RefLotGrNo", typeof(Positionsverweis))]
        [XmlElement("RefItem", typeof(Positionsverweis))]
        [XmlChoiceIdentifier("RefType")]
        public object[] RefChoices { get; set; }
        [XmlElement("WgChangeRate")]
        public decimal Lohnänderungsfaktor { get; set; }
        [XmlElement("RedPriceComp")]
        public decimal Preisminderung { get; set; }
        [XmlElement("LblRefWage")]
        public string MaßgebenderLohnBezeichnung { get; set; }
        /// <summary>
        /// Parallel discriminator for RefChoices. XmlIgnore keeps the array itself from being
        /// written as an element of its own.
        /// </summary>
        [XmlIgnore()]
        public RefTypeChoices[] RefType;
    }

    /// <summary>
    /// Points to another part of the document through the IDRef attribute, stored here as RefID.
    /// </summary>
    public class LeistungsverzeichnisVerweis
    {
        [XmlAttribute("IDRef")]
        public string RefID { get; set; }
    }

}
