/*
 * Maps a GAEB DA XML exchange document onto plain classes for
 * System.Xml.Serialization.XmlSerializer. Each member's attribute names the element or attribute
 * it is read from and written to, and the serializer walks the tree; no code here does that.
 * Vergabe holds the parties, the award data and the Leistungsverzeichnis. That leads through
 * LVInfo and LVHauptteil to BoQCtgy entries, an Itemlist, markup positions and framework-agreement
 * entries. Elements whose content may be one of several kinds are read into object arrays, each
 * paired with a choice-identifier enum that records which element name filled each slot. A few
 * getter-only helpers turn "yes" strings into bools or filter those mixed arrays; they hold no
 * state of their own.
 */
using System;
using System.Linq;

namespace WaWi.Belege.GAEB
{
    /// <summary>
    /// Project header data. Flag elements such as BidCommPerm are kept as their raw strings, which
    /// are what gets written back, and are exposed as bools only through the read-only properties.
    /// </summary>
    public class ProjektInfo {
        /// <summary>
        /// XmlElement on an array makes each CtlgAssign a direct repeated child with no wrapper
        /// element, one array entry per occurrence in document order.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("CtlgAssign")]
        public KatalogZuordnung[] KatalogZuordnung { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("AddText")]
        public Zusatztext[] AddText { get; set; }

        /// <summary>
        /// XmlIgnore keeps this out of the XML; its value is derived from the raw BidCommPerm
        /// string each time it is read.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool IsBieterKommentarZugelassen
        {
            // The null-or-empty test runs first, so ToLower is never called on null. Lowering
            // makes the match case-insensitive: "Yes" or "YES" give true, while null, "", "no" or
            // "true" give false.
            get { return !String.IsNullOrEmpty(IsBieterKommentarZugelassenXML) && IsBieterKommentarZugelassenXML.ToLower() == "yes"; }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public bool IsNebenHauptbelegZugelassen
        {
            // Same rule applied to the AlterBidPerm text: only a case-insensitive "yes" counts as
            // permitted.
            get { return !String.IsNullOrEmpty(IstNebenHauptbelegZugelassenXML) && IstNebenHauptbelegZugelassenXML.ToLower() == "yes"; }
        }

        /// <summary>
        /// Being an int with no Specified companion, a missing UPFracDig element reads as 0 and is
        /// written back as 0, so absent and zero cannot be told apart.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("UPFracDig")]
        public int UPFracDig { get; set; }

        //---------------------------------- Einzelfelder ------------------------------------------------------------------
        [System.Xml.Serialization.XmlElementAttribute("BidCommPerm")]
        public string IsBieterKommentarZugelassenXML { get; set; }
        
               
        /// <summary>
        /// Raw AlterBidPerm text. Change this string, not IsNebenHauptbelegZugelassen, to change
        /// what is written, since the bool has no setter.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("AlterBidPerm")]
        public string IstNebenHauptbelegZugelassenXML { get; set; }


        /// <summary>
        /// Descrip is read as FText, so only the p, div, span and br children declared there are
        /// mapped into it.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Descrip")]
        public FText Beschreibung { get; set; }


        [System.Xml.Serialization.XmlElementAttribute("NamePrj")]
        public string Bezeichnung { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("PrjID")]
        public string ProjektID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("LblPrj")]
        public string ProjektLabel { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Cur")]
        public string WährungKurz{ get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CurLbl")]
        public string WährungLang { get; set; }
    }

    /// <summary>
    /// Award part of the document. Every member carries an explicit element name, so renaming a C#
    /// property does not change the XML it reads or writes.
    /// </summary>
    public class Vergabe {
        [System.Xml.Serialization.XmlElementAttribute("OWN")]
        public AuftraggeberInfo AuftraggeberInfo { get; set; }

        /// <summary>
        /// Requester may repeat; each occurrence becomes one array entry, in document order.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Requester")]
        public BedarfsträgerInfo[] BedarfsträgerInfos { get; set; }

        /// <summary>
        /// Maps to a single object rather than an array, so one CTR element is expected here
        /// despite the plural property name.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("CTR")]
        public BieterInfo BieterInfos { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CnstSite")]
        public AusführungsortInfo AusführungsortInfos{ get; set; }

        [System.Xml.Serialization.XmlElementAttribute("NotifSite")]
        public BenachrichtigungsortInfo BenachrichtigungsortInfos { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("AddText")]
        public Zusatztext[] Zusatztext { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("IndivAgrInfo")]
        public EinzelauftragInfo EinzelauftragInfo { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("AwardInfo")]
        public VergabeInfo VergabeInfo { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("WgChange")]
        public Lohnänderung Lohnänderung{ get; set; }

        /// <summary>
        /// Entry into the bill of quantities; Leistungsverzeichnis splits it into header info, body
        /// and lot groups.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("BoQ")]
        public Leistungsverzeichnis Leistungsverzeichnis { get; set; }

        /// <summary>
        /// DP is kept as the raw element text with no conversion.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("DP")]
        public string Austauschphase { get; set; }
    }


    /// <summary>
    /// One additional text pairs an OutlineAddText read as MLText, which admits lists, tables and
    /// images, with a DetailAddText read as FText, which is limited to p, div, span and br.
    /// </summary>
    public class Zusatztext {

        [System.Xml.Serialization.XmlElementAttribute("OutlineAddText")]
        public MLText OutlineAddText { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("DetailAddText")]
        public FText DetailAddText { get; set; }
    }

    /// <summary>
    /// Mixed-content holder. OutlineTextChoices and ItemTypes are parallel arrays, so ItemTypes[i]
    /// tells which element name produced OutlineTextChoices[i].
    /// </summary>
    public class FText {
        /// <summary>
        /// XmlIgnore keeps the identifier array out of the XML. The serializer fills it while
        /// reading and consults it while writing.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public HTMLChoiceType[] ItemTypes;

        
        /// <summary>
        /// A br element arrives as a string entry. When writing, both arrays must have the same
        /// length, and each entry's type must match the element that ItemTypes names at the same
        /// index, or serialization fails.
        /// </summary>
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute(MemberName = "ItemTypes")]
        [System.Xml.Serialization.XmlElementAttribute("p", typeof(P))]
        [System.Xml.Serialization.XmlElementAttribute("div", typeof(Div))]
        [System.Xml.Serialization.XmlElementAttribute("span", typeof(Span))]
        [System.Xml.Serialization.XmlElementAttribute("br", typeof(string))]
        public object[] OutlineTextChoices { get; set; }

    }

    /// <summary>
    /// Wider form of FText that also admits ul, ol, table, page, Image and TextComplement children.
    /// </summary>
    public class FTextTC {
        [System.Xml.Serialization.XmlIgnore()]
        public HTMLChoiceType[] ItemTypes;

        /// <summary>
        /// br and page both map to string, so only ItemTypes tells a line break from a page break.
        /// For example, two empty strings whose identifiers name br then page are written as a br
        /// element followed by a page element.
        /// </summary>
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute(MemberName = "ItemTypes")]
        [System.Xml.Serialization.XmlElementAttribute("p", typeof(P))]
        [System.Xml.Serialization.XmlElementAttribute("div", typeof(Div))]
        [System.Xml.Serialization.XmlElementAttribute("span", typeof(Span))]
        [System.Xml.Serialization.XmlElementAttribute("br", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("ul", typeof(UL[]))]
        [System.Xml.Serialization.XmlElementAttribute("ol", typeof(OL[]))]
        [System.Xml.Serialization.XmlElementAttribute("table", typeof(Table2[]))]
        [System.Xml.Serialization.XmlElementAttribute("page", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Image", typeof(Image))]
        [System.Xml.Serialization.XmlElementAttribute("TextComplement", typeof(Textergänzung))]
        public object[] OutlineTextChoices { get; set; }
    }

    /// <summary>
    /// Multiline text: mixed block content with optional textWidth and style attributes on the
    /// enclosing element.
    /// </summary>
    public class MLText {
        /// <summary>
        /// Parallel to DetailTextChoices: entry i records which element name produced
        /// DetailTextChoices[i], which is needed above all to tell br from page, since both are
        /// strings.
        /// </summary>
        public HTMLChoiceType[] ItemTypes;

        [System.Xml.Serialization.XmlChoiceIdentifierAttribute(MemberName = "ItemTypes")]
        [System.Xml.Serialization.XmlElementAttribute("p", typeof(P))]
        [System.Xml.Serialization.XmlElementAttribute("div", typeof(Div))]
        [System.Xml.Serialization.XmlElementAttribute("span", typeof(Span))]
        [System.Xml.Serialization.XmlElementAttribute("ul", typeof(UL))]
        [System.Xml.Serialization.XmlElementAttribute("ol", typeof(OL))]
        [System.Xml.Serialization.XmlElementAttribute("table", typeof(Table2))]
        [System.Xml.Serialization.XmlElementAttribute("br", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("page", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Image", typeof(Image))]
        public object[] DetailTextChoices { get; set; }

        /// <summary>
        /// An int attribute, so a missing textWidth reads as 0; with no Specified companion it is
        /// always written, even when 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "textWidth")]
        public int TextWidth { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "style")]
        public string Style { get; set; }
    }

    /// <summary>
    /// Short text form that admits only span and br children, with the same textWidth and style
    /// attributes as MLText.
    /// </summary>
    public class MLTextKurz {
        public HTMLChoiceType[] ItemTypes;


        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "textWidth")]
        public int TextWidth { get; set; }

        /// <summary>
        /// Only span maps to an object class here; br entries arrive as strings, and the identifier
        /// array says which is which.
        /// </summary>
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute(MemberName = "ItemTypes")]
        [System.Xml.Serialization.XmlElementAttribute("span", typeof(Span))]
        [System.Xml.Serialization.XmlElementAttribute("br", typeof(string))]
        public object[] DetailTextChoices { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "style")]
        public string Style { get; set; }
    }

    /// <summary>
    /// These properties carry no XmlElement attributes, so the serializer uses the property names
    /// as element names, and the XML must spell Menge, KatalogCode and KatalogID exactly.
    /// </summary>
    public class KatalogZuordnung {

        public Zuordnungsmenge Menge { get; set; }

        public string KatalogCode { get; set; }

        public string KatalogID { get; set; }
    }

    /// <summary>
    /// Menge is read from element content, while Typ comes from the Type attribute; a missing Menge
    /// reads as 0.
    /// </summary>
    public class Zuordnungsmenge {
        public decimal Menge { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Type")]
        public string Typ{ get; set; }
    }

    /// <summary>
    /// Bill of quantities: BoQInfo carries header data and totals, BoQBody the content and LotGrp
    /// the lot groups, while the ID attribute identifies this bill.
    /// </summary>
    public class Leistungsverzeichnis{
        [System.Xml.Serialization.XmlElementAttribute("BoQInfo")]
        public LVInfo LVInfo { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("BoQBody")]
        public LVHauptteil Hauptteil { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("LotGrp")]
        public Losgruppe[] Losgruppen { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "ID")]
        public string ID { get; set; }
    }

        
    /// <summary>
    /// Header of the bill: catalogs, totals, cost type, quantity-determination info, CPV codes,
    /// breakdown levels and labels.
    /// </summary>
    public class LVInfo {
        [System.Xml.Serialization.XmlElementAttribute("CtlgAssign")]
        public KatalogZuordnung[] KatalogZuordnung { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Totals")]
        public Totals Totals { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Ctlg")]
        public Katalog Katalog { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CostType")]
        public Kostenart Kostenart { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("QtyDetermInfo")]
        public MengenermittlungsInfo MengenermittlungsInfo { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CPVCode")]
        public CPVNomenklatur[] CPVCode { get; set; }

        /// <summary>
        /// Each BoQBkdn element describes one breakdown level, kept in document order, so index 0
        /// is the first level listed.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("BoQBkdn")]
        public GliederungsInfo[] GliederungsInfo { get; set; }

        /// <summary>
        /// A missing Date element leaves the property at DateTime.MinValue, which then stands for
        /// "no date".
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Date")]
        public DateTime Datum { get; set; }

        /// <summary>
        /// NoUPComps reads as 0 when missing. The LblUPComp1 to LblUPComp6 labels below are
        /// independent strings that nothing here checks against this count.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("NoUPComps")]
        public int AnzahlEinheitspreisAnteile { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("LblBoQ")]
        public string Bezeichnung { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("LblTime")]
        public string BezeichnungZeiteinheit { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("LblUPComp1")]
        public string EPAnteil1 { get; set; }

        //EP-Anteil2
        [System.Xml.Serialization.XmlElementAttribute("LblUPComp2")]
        public string EPAnteil2 { get; set; }

        //EP-Anteil3
        [System.Xml.Serialization.XmlElementAttribute("LblUPComp3")]
        public string EPAnteil3 { get; set; }

        //EP-Anteil4
        [System.Xml.Serialization.XmlElementAttribute("LblUPComp4")]
        public string EPAnteil4 { get; set; }

        //EP-Anteil5
        [System.Xml.Serialization.XmlElementAttribute("LblUPComp5")]
        public string EPAnteil5 { get; set; }


        //EP-Anteil6
        [System.Xml.Serialization.XmlElementAttribute("LblUPComp6")]
        public string EPAnteil6 { get; set; }

        //Kurz-Langtexte
        [System.Xml.Serialization.XmlElementAttribute("OutlCompl")]
        public string KurzLangtexte { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("COStatus")]
        public string NachtragStatus { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Being a uint, CONo cannot hold a negative value; a negative or non-numeric CONo makes
        /// deserialization fail rather than being stored.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("CONo")]
        public uint Nachtragsnummer { get; set; }
    }

    /// <summary>
    /// One breakdown level: alignment, label, numeric flag, type and length, all read as strings.
    /// </summary>
    public class GliederungsInfo {
        [System.Xml.Serialization.XmlElementAttribute("Alignment")]
        public string Alignment { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("LblBoQBkdn")]
        public string BezeichnungLVStufe { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Num")]
        public string IsNumerischXML { get; set; }

        [System.Xml.Serialization.XmlIgnore()]
        public bool IsNumerisch
        {
            // Same case-insensitive "yes" test: for Num, "Yes" gives true, while null, "" or "1"
            // give false.
            get { return !String.IsNullOrEmpty(IsNumerischXML) && IsNumerischXML.ToLower() == "yes"; }
        }


        [System.Xml.Serialization.XmlElementAttribute("Type")]
        public string TeilschlüsselEbene { get; set; }

        /// <summary>
        /// Length is kept as a string, so it must be parsed before it is used as a number.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Length")]
        public string TeilschlüsselLänge { get; set; }
    }

    /// <summary>
    /// Quantity-determination header: catalog assignments, two addresses, the service period and
    /// descriptive texts, plus an ID attribute.
    /// </summary>
    public class MengenermittlungsInfo {
        [System.Xml.Serialization.XmlElementAttribute("CtlgAssign")]
        public KatalogZuordnung[] KatalogZuordnung { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Profiler")]
        public Adresse Profiler { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Creator")]
        public Adresse Creator { get; set; }

        /// <summary>
        /// Both dates are DateTime elements; when absent they stay DateTime.MinValue, which then
        /// marks a missing date.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ServiceProvisionEndDate")]
        public DateTime ServiceProvisionEndDate { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("ServiceProvisionStartDate")]
        public DateTime ServiceProvisionStartDate { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("OrdDescr")]
        public string AuftragsBeschreibung { get; set; }

        /// <summary>
        /// ID is an attribute of QtyDetermInfo, not a child element.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("ID")]
        public string ID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("ProjDescr")]
        public string ProjektBeschreibung { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("MethodDescription")]
        public string Verfahrensbeschreibung { get; set; }
    }

    /// <summary>
    /// Totals of the bill. Each amount is a separate decimal element that reads as 0 when absent,
    /// and nothing here computes one amount from another.
    /// </summary>
    public class Totals {
        [System.Xml.Serialization.XmlElementAttribute("Total")]
        public decimal Summe{ get; set; }

        [System.Xml.Serialization.XmlElementAttribute("VAT")]
        public decimal Umsatzsteuer{ get; set; }

        /// <summary>
        /// Records which of TotAfterDisc or Discount was read into TotalChoice; it is a single
        /// value, not an array, because TotalChoice holds one object.
        /// </summary>
        public DiscountChoiceTypes TotalsType;

        /// <summary>
        /// TotalChoice holds either a decimal from TotAfterDisc or a DiscountChoiceObj from
        /// Discount. Test TotalsType or the runtime type before casting; for example, a boxed
        /// decimal 950 with TotalsType naming TotAfterDisc.
        /// </summary>
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute(MemberName = "TotalsType")]
        [System.Xml.Serialization.XmlElementAttribute("TotAfterDisc", typeof(decimal))]
        [System.Xml.Serialization.XmlElementAttribute("Discount", typeof(DiscountChoiceObj))]
        public object TotalChoice { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("TotalNetUpComp")]
        public decimal EinheitspreisanteileNetto{ get; set; }

        /// <summary>
        /// Gross total, after discounts and with VAT.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("TotalGross")]
        public decimal Gesamtsumme { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("TotalNet")]
        public decimal Nettosumme { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("VATAmount")]
        public decimal Umsatzsteuerbetrag { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("VATPart")]
        public decimal Umsatzsteuersatz { get; set; }
    }

    /// <summary>
    /// Discount holder. Both choices are decimals, so the choice identifier is the only record of
    /// whether a value such as 5 means a percentage or an amount.
    /// </summary>
    public class DiscountChoiceObj {
        public TotalsTmpChoiceTypes TotalsTmpChoiceType;

        /// <summary>
        /// When writing, TotalsTmpChoiceType must name the element to emit, because the boxed
        /// decimal alone does not decide between DiscountPcnt and DiscountAmt.
        /// </summary>
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute(MemberName = "TotalsTmpChoiceType")]
        [System.Xml.Serialization.XmlElementAttribute("DiscountPcnt", typeof(decimal))]
        [System.Xml.Serialization.XmlElementAttribute("DiscountAmt", typeof(decimal))]
        public object DiscountChoice { get; set; }
    }

    /// <summary>
    /// Beschreibung, Einheit and Zuschlag use their property names as element names; only Value is
    /// remapped, to the Key attribute.
    /// </summary>
    public class Kostenart {
        public MLTextKurz Beschreibung { get; set; }

        public string Einheit { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("Key")]
        public string Value { get; set; }

        public decimal Zuschlag { get; set; }
    }

    /// <summary>
    /// Catalog header read from CtlgID, CtlgName, CtlgType and CtlgAssignType, all as plain
    /// strings.
    /// </summary>
    public class Katalog {

        [System.Xml.Serialization.XmlElementAttribute("CtlgID")]
        public string ID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CtlgName")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CtlgType")]
        public string Typ { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CtlgAssignType")]
        public string Zuordnungstyp { get; set; }
    }

    /// <summary>
    /// Body of a bill: an Itemlist plus a mixed sequence of Remark, PerfDescr and BoQCtgy entries
    /// held in LvChoices, with LvChoiceType as the parallel identifier array.
    /// </summary>
    public class LVHauptteil {

        /// <summary>
        /// Identifier array parallel to LvChoices; entry i records which of Remark, PerfDescr or
        /// BoQCtgy produced LvChoices[i].
        /// </summary>
        public LvChoiceTypes[] LvChoiceType;


        [System.Xml.Serialization.XmlElementAttribute("Itemlist", typeof(Itemlist))]
        public Itemlist Itemlist { get; set; }

        [System.Xml.Serialization.XmlIgnore()]
        public System.Collections.Generic.List<LVKategorie> Kategorien
        {
            get {
                // A null or empty LvChoices gives null rather than an empty list, so callers must
                // check for null; entries that include no BoQCtgy give an empty list.
                if (LvChoices != null && LvChoices.Length > 0)
                {
                    // Where plus Cast keeps document order and builds a new list on each call. For
                    // example, [Remark, category A, PerfDescr, category B] gives [A, B], and
                    // adding to that list does not change LvChoices.
                    return LvChoices.Where(choice => choice is LVKategorie).Cast<LVKategorie>().ToList();
                }
                return null;
            }
        }

        [System.Xml.Serialization.XmlChoiceIdentifierAttribute(MemberName = "LvChoiceType")]
        [System.Xml.Serialization.XmlElementAttribute("Remark", typeof(Remark))]
        [System.Xml.Serialization.XmlElementAttribute("PerfDescr", typeof(Ausführungsbeschreibung))]
        [System.Xml.Serialization.XmlElementAttribute("BoQCtgy", typeof(LVKategorie))]
        public object[] LvChoices { get; set; }
    }

    public class Itemlist {
        /// <summary>
        /// Identifier array parallel to ItemChoice, matched by the name given in the
        /// XmlChoiceIdentifier below.
        /// </summary>
        public ItemChoiceTypes[] ItemChoiceType { get; set; }
        [System.Xml.Serialization.XmlIgnore()]
        public System.Collections.Generic.List<Item2> Items
        {
            get
            {
                // Where throws ArgumentNullException when ItemChoice is null, so read Items only
                // after ItemChoice is set. Other entry kinds are dropped in order; for example,
                // [Item a, MarkupItem, Item b] gives [a, b].
                return ItemChoice.Where(choice => choice is Item2).Cast<Item2>().ToList();
            }
        }

        /// <summary>
        /// Each of the five element names maps to its own type, but the serializer still needs
        /// ItemChoiceType filled with matching values, of the same length, to write the entries.
        /// </summary>
        [System.Xml.Serialization.XmlChoiceIdentifier("ItemChoiceType")]
        [System.Xml.Serialization.XmlElementAttribute("Remark", typeof(Remark))]
        [System.Xml.Serialization.XmlElementAttribute("PerfDescr", typeof(Ausführungsbeschreibung))]
        [System.Xml.Serialization.XmlElementAttribute("Item", typeof(Item2))]
        [System.Xml.Serialization.XmlElementAttribute("MarkupItem", typeof(MarkupItem))]
        [System.Xml.Serialization.XmlElementAttribute("MastAgrItems", typeof(RahmenvertragItem))]
        public object[] ItemChoice { get; set; }
    }

    public class Remark {

        /// <summary>
        /// Description is read as a full Beschreibung, carrying its own choice of CompleteText or
        /// OutlineText.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Description")]
        public Beschreibung Beschreibung { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CtlgAssign")]
        public KatalogZuordnung[] KatalogZuordnung { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("AlterBidStatus")]
        public string AlterBidStatus { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("ID")]
        public string ID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CONo")]
        public uint Nachtragsnummer { get; set; }
    }

    public class Beschreibung {

        [System.Xml.Serialization.XmlElementAttribute("SubmissionComment")]
        public MLText SubmissionComment { get; set; }

        [System.Xml.Serialization.XmlIgnore()]
        public STLChoiceTypes STLChoiceType;
        /// <summary>
        /// Single identifier for the single TextChoice value; XmlIgnore keeps it out of the XML
        /// while the serializer still sets and reads it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public TextChoiceTypes TextChoiceType;

        /// <summary>
        /// TextChoice holds either a CompleteText or an OutlineText; check TextChoiceType or the
        /// runtime type before casting.
        /// </summary>
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("TextChoiceType")]
        [System.Xml.Serialization.XmlElementAttribute("CompleteText", typeof(CompleteText))]
        [System.Xml.Serialization.XmlElementAttribute("OutlineText", typeof(OutlineText))]
        public object TextChoice { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("ID")]
        public string ID { get; set; }


        /// <summary>
        /// WICNo is kept as a string, so leading zeros such as "007" survive reading and writing.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("WICNo")]
        public string Katalognummer { get; set; }
    }

    /// <summary>
    /// Adds CtlgAssign to the base description; used as the Description of
    /// Ausführungsbeschreibung, into which a PerfDescr element is read.
    /// </summary>
    public class BeschreibungAusführung : Beschreibung {
        /// <summary>
        /// The serializer writes inherited members first, so this CtlgAssign follows the members of
        /// Beschreibung inside Description on output.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("CtlgAssign")]
        public KatalogZuordnung[] KatalogZuordnung { get; set; }
    }

    /// <summary>
    /// A PerfDescr entry. Its Description uses the derived BeschreibungAusführung, so catalog
    /// assignments may appear both inside Description and directly under PerfDescr.
    /// </summary>
    public class Ausführungsbeschreibung {

        [System.Xml.Serialization.XmlElementAttribute("Description")]
        public BeschreibungAusführung Beschreibung { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CtlgAssign")]
        public KatalogZuordnung[] KatalogZuordnung { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("AlterBidStatus")]
        public string AlterBidStatus { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("PerfLbl")]
        public string Bezeichnung { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("ID")]
        public string ID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CONo")]
        public uint Nachtragsnummer { get; set; }

        /// <summary>
        /// PerfNo is a uint, so a missing element reads as 0 and a negative value makes reading
        /// fail.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("PerfNo")]
        public uint Nummer { get; set; }
    }

    /// <summary>
    /// Markup position: references, subquantity markups, percentages and amounts, plus yes/no flags
    /// that are kept as raw strings and exposed through bool views.
    /// </summary>
    public class MarkupItem {       
        //---------------------------------- Klassen ------------------------------------------------
        [System.Xml.Serialization.XmlElementAttribute("RefPerfNo")]
        public VerweisBezugsposition VerweisAusführungsbeschreibung { get; set; }

        /// <summary>
        /// RefPerfNo and RefRNo both map to VerweisBezugsposition and read only its IDRef
        /// attribute. Nothing here resolves that ID to the referenced object.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("RefRNo")]
        public VerweisBezugsposition VerweisBezugsposition { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("MarkupSubQty")]
        public TeilmengenZuschläge ZuschlagTeilmengen { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CtlgAssign")]
        public KatalogZuordnung[] KatalogZuordnung { get; set; }
        //---------------------------------- Wahr/Falsch ------------------------------------------------


        [System.Xml.Serialization.XmlIgnore()]
        public bool EnfälltKennzeichen
        {
            // Reads the raw NotAppl text; true only for a case-insensitive "yes", so null or ""
            // give false.
            get { return !String.IsNullOrEmpty(EnfälltKennzeichenXML) && EnfälltKennzeichenXML.ToLower() == "yes"; }
        }

        /// <summary>
        /// Get-only, so XmlSerializer neither reads nor writes it; it mirrors the HourIt string,
        /// which is what gets serialized.
        /// </summary>
        public bool KennzeichenStundenlohnarbeiten
        {
            get { return !String.IsNullOrEmpty(KennzeichenStundenlohnarbeitenXML) && KennzeichenStundenlohnarbeitenXML.ToLower() == "yes"; }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public bool IsKennzeichenBedarfsprovisionBeauftragt
        {
            get { return !String.IsNullOrEmpty(IsKennzeichenBedarfsprovisionBeauftragtXML) && IsKennzeichenBedarfsprovisionBeauftragtXML.ToLower() == "yes"; }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public bool SchwerpunktpositionKennzeichen
        {
            get { return !String.IsNullOrEmpty(SchwerpunktpositionKennzeichenXML) && SchwerpunktpositionKennzeichenXML.ToLower() == "yes"; }
        }


        [System.Xml.Serialization.XmlElementAttribute("DiscountPcnt")]
        public decimal ProzentualerNachlass { get; set; }

        /// <summary>
        /// ITMarkup, IT and Markup are separate decimals, each 0 when absent; nothing here computes
        /// one from another.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ITMarkup")]
        public decimal SummeGesamtbeträge { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Markup")]
        public decimal Zuschlagsprozentsatz { get; set; }

        /// <summary>
        /// Provis is kept as raw text and, unlike ProvisAccpt, has no bool view.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Provis")]
        public string Bedarfsprovision { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("NotAppl")]
        public string EnfälltKennzeichenXML { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("IT")]
        public decimal GesamtbetragMitNachlass { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("ProvisAccpt")]
        public string IsKennzeichenBedarfsprovisionBeauftragtXML { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("RefDescr")]
        public string KennzeichenBezugsbeschreibung { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("HourIt")]
        public string KennzeichenStundenlohnarbeitenXML { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("COStatus")]
        public string NachtragStatus { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("AlterBidStatus")]
        public string NebenHauptbelegstatus { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CheckNote")]
        public string Prüfvermerk { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("KeyIt")]
        public string SchwerpunktpositionKennzeichenXML { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Description")]
        public string Textorganisation { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("MarkupType")]
        public string Zuschlagsart { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CONo")]
        public uint Nachtragsnummer { get; set; }
    }

    /// <summary>
    /// Subquantity markup data: RefItem and SubQty are each read as a single string element.
    /// </summary>
    public class TeilmengenZuschläge {

        [System.Xml.Serialization.XmlElementAttribute("RefItem")]
        public string RefItem { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("SubQty")]
        public string SubQty { get; set; }
    }

    /// <summary>
    /// Carries only the IDRef attribute; any content of the referencing element is not mapped.
    /// </summary>
    public class VerweisBezugsposition {
        [System.Xml.Serialization.XmlAttributeAttribute("IDRef")]
        public string ID { get; set; }
    }

    /// <summary>
    /// Framework-agreement items: a mixed sequence of hourly work, material and markup positions,
    /// with the kind of each entry held in the parallel identifier array.
    /// </summary>
    public class RahmenvertragItem {
        public RahmenvertragItemChoiceTypes[] RahmenvertragItemChoiceType;

        /// <summary>
        /// MarkupItemOWN and MarkupItemCTR both map to Zuschlagsposition, so
        /// RahmenvertragItemChoiceType is the only record of which element an entry came from and
        /// which name is written back.
        /// </summary>
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute(MemberName = "RahmenvertragItemChoiceType")]
        [System.Xml.Serialization.XmlElementAttribute("HourItem", typeof(StundenlohnarbeitItem))]
        [System.Xml.Serialization.XmlElementAttribute("MaterialItem", typeof(MaterialpositionItem))]
        [System.Xml.Serialization.XmlElementAttribute("MarkupItemOWN", typeof(Zuschlagsposition))]
        [System.Xml.Serialization.XmlElementAttribute("MarkupItemCTR", typeof(Zuschlagsposition))]
        public object[] RahmenvertragItemChoice { get; set; }
    }

    /// <summary>
    /// Hourly work entry: description, catalog assignments, unit price, amount, actual and
    /// predicted quantity, quantity unit and a markup flag.
    /// </summary>
    public class StundenlohnarbeitItem{
        [System.Xml.Serialization.XmlElementAttribute("Description")]
        public Beschreibung Beschreibung { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CtlgAssign")]
        public KatalogZuordnung[] KatalogZuordnung { get; set; }

        [System.Xml.Serialization.XmlIgnore()]
        public bool IsZuBezuschlagen
        {
            // MarkupIt is true only for a case-insensitive "yes"; a missing element gives false.
            get { return !String.IsNullOrEmpty(IsZuBezuschlagenXML) && IsZuBezuschlagenXML.ToLower() == "yes"; }
        }

        [System.Xml.Serialization.XmlElementAttribute("UP")]
        public decimal Einheitspreis { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("IT")]
        public decimal GesamtbetragMitNachlass { get; set; }

        /// <summary>
        /// Qty and PredQty are separate decimals, each 0 when absent, so a real zero quantity looks
        /// the same as a missing one.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Qty")]
        public decimal Menge { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("PredQty")]
        public decimal VorraussichtlicheMenge { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("MarkupIt")]
        public string IsZuBezuschlagenXML { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("QU")]
        public string Mengeneinheit { get; set; }
    }

    /// <summary>
    /// Material entry identified by the ID, RNoPart and RNoIndex attributes, with description,
    /// catalog assignments, up/down percentage and predicted amount.
    /// </summary>
    public class MaterialpositionItem{

        [System.Xml.Serialization.XmlElementAttribute("Description")]
        public Beschreibung Beschreibung { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CtlgAssign")]
        public KatalogZuordnung[] KatalogZuordnung { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("BidUpDownPct")]
        public decimal Auf_Abgebot { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("PredIT")]
        public decimal VorraussichtlicherGesamtbetrag { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("ID")]
        public string ID { get; set; }

        /// <summary>
        /// RNoPart and RNoIndex stay strings, so values such as "01" keep their leading zero.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("RNoPart")]
        public string TeilOZ { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("RNoIndex")]
        public string TeilOZIndex { get; set; }
    }

    /// <summary>
    /// Used for both MarkupItemOWN and MarkupItemCTR; the class itself does not record which of the
    /// two it came from.
    /// </summary>
    public class Zuschlagsposition{
        [System.Xml.Serialization.XmlElementAttribute("Description")]
        public Beschreibung Beschreibung { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CtlgAssign")]
        public KatalogZuordnung[] KatalogZuordnung { get; set; }

        /// <summary>
        /// Each RefItem element becomes one Positionsverweis entry, in document order.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("RefItem")]
        public Positionsverweis[] Positionsverweis { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Markup")]
        public decimal Zuschlagsprozentsatz { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("ID")]
        public string ID { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("RNoPart")]
        public string TeilOZ { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("RNoIndex")]
        public string TeilOZIndex { get; set; }
    }
}
