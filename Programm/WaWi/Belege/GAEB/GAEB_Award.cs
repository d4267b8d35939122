/*
 * Builds an object tree from the award part of an XML exchange file by streaming through one
 * XmlTextReader that all classes share. Each class has a static Read that is entered while the
 * reader sits on that class's start element. It reads forward to the matching end tag and passes
 * child elements to the Read of the class that models them, so the call stack mirrors the nesting
 * from award through bill, body, categories and items down to texts. The depth counter Level is
 * passed by reference through every call: it is raised for each non-empty start element before
 * that element is handled, and lowered on end tags. A reader stops on its own end tag without
 * lowering Level; its caller lowers it when it sees that same end tag after the call returns.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

namespace WaWi.Belege.GAEB {
    /// <summary>
    /// Reads an award block, which holds award info and one bill of quantities; a later BoQ
    /// replaces an earlier one.
    /// </summary>
    public class GAEB_Award {
        /// <summary>
        /// Null until an AwardInfo element is read; a second AwardInfo replaces the first.
        /// </summary>
        public GAEB_AwardInfo AwardInfo;
        /// <summary>
        /// Null when the award holds no BoQ element.
        /// </summary>
        public GAEB_BoQ BoQ;

        /// <summary>
        /// Expects the reader on the Award start element, with Level already raised for it by the
        /// caller. Returns the award once the matching end tag is reached or the input ends. Child
        /// elements other than AwardInfo and BoQ are passed over but still counted in Level.
        /// </summary>
        public static GAEB_Award Read(XmlTextReader RD, string EndElement, ref int Level) {
            // The depth at entry. Only an end tag named EndElement at this depth or shallower ends
            // the loop.
            int EndLevel = Level;
            GAEB_Award Award = new GAEB_Award();

            while (RD.Read()) {
                if (RD.NodeType == XmlNodeType.Element) {
                    // Counting before dispatch makes a child reader's EndLevel include its own
                    // start element, so its end tag finds Level back at that value.
                    if (RD.IsEmptyElement == false) Level++;

                    if (RD.Name == "AwardInfo") {
                        Award.AwardInfo = GAEB_AwardInfo.Read(RD, RD.Name, ref Level);
                    }
                    else if (RD.Name == "BoQ") {
                        Award.BoQ = GAEB_BoQ.Read(RD, RD.Name, ref Level);
                    }
                }

                // Also reached right after a child Read returns, because the reader then sits on
                // the child's end tag. The Level-- here undoes the increment made for that child's
                // start element.
                if (RD.NodeType == XmlNodeType.EndElement) {
                    if (RD.Name == EndElement && Level <= EndLevel) break;
                    Level--;
                }
            }

            return Award;
        }
    }

    /// <summary>
    /// OpenDate and OpenTime are merged into OpenDateTime in the same way as Date and Time in the
    /// file info.
    /// </summary>
    public class GAEB_AwardInfo {
        /// <summary>
        /// DateTime.MinValue means EvalEnd was missing or could not be parsed.
        /// </summary>
        public DateTime EvalEnd = System.DateTime.MinValue;
        /// <summary>
        /// Stays DateTime.MinValue while neither OpenDate nor OpenTime has been read. With only
        /// OpenTime, its date part is that of DateTime.MinValue.
        /// </summary>
        public DateTime OpenDateTime = System.DateTime.MinValue;

        /// <summary>
        /// Text fields keep the element content exactly as ReadString returns it, without trimming.
        /// </summary>
        public string Cat = "";
        public string Cur = "";
        public string CurLbl = "";


        /// <summary>
        /// Same entry rules as GAEB_Award.Read. Leaf elements are read with ReadString inside a
        /// do-loop, and unknown children are only counted in Level.
        /// </summary>
        public static GAEB_AwardInfo Read(XmlTextReader RD, string EndElement, ref int Level) {
            int EndLevel = Level;
            GAEB_AwardInfo Info = new GAEB_AwardInfo();

            while (RD.Read()) {
                if (RD.NodeType == XmlNodeType.Element) {
                    // Set after a leaf was read from a non-empty element. Together with the
                    // NodeType test at the bottom, it lets this loop handle a start element that
                    // ReadString stopped on.
                    bool weiter = false;

                    do {
                        if (RD.IsEmptyElement == false) Level++;
                        weiter = false;

                        if (RD.Name == "Cat") {
                            Info.Cat = RD.ReadString();
                            // For <Cat>X</Cat>, ReadString returns X and stops on </Cat>. That end
                            // tag is not empty, so weiter is true, but the loop condition fails on
                            // a non-element and the end-tag branch below lowers Level. For <Cat/>,
                            // ReadString returns an empty string without moving, so weiter is
                            // false.
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "Cur") {
                            Info.Cur = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "CurLbl") {
                            Info.CurLbl = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "OpenDate") {
                            try {
                                // Only the date part of the parsed value is used; its time part is
                                // dropped by the constructor below. A parse failure leaves
                                // OpenDateTime as it was.
                                DateTime DT = DateTime.Parse(RD.ReadString(), CultureInfo.InvariantCulture);

                                weiter = RD.IsEmptyElement == false;

                                // Keeps any time already set by an earlier OpenTime, so the order
                                // of the two elements does not matter.
                                Info.OpenDateTime = new DateTime(DT.Year, DT.Month, DT.Day, Info.OpenDateTime.Hour, Info.OpenDateTime.Minute, Info.OpenDateTime.Second);
                            }
                            catch {
                            }
                        }
                        else if (RD.Name == "OpenTime") {
                            try {
                                DateTime DT = DateTime.Parse(RD.ReadString(), CultureInfo.InvariantCulture);

                                weiter = RD.IsEmptyElement == false;

                                // Only hours, minutes and seconds are taken. Fractional seconds
                                // are dropped, and the date that DateTime.Parse fills in for a
                                // time-only string is ignored.
                                Info.OpenDateTime = new DateTime(Info.OpenDateTime.Year, Info.OpenDateTime.Month, Info.OpenDateTime.Day, DT.Hour, DT.Minute, DT.Second);
                            }
                            catch {
                            }
                        }
                        else if (RD.Name == "EvalEnd") {
                            try {
                                // Unlike the opening pair, EvalEnd takes the whole parsed value
                                // from one element.
                                Info.EvalEnd = DateTime.Parse(RD.ReadString(), CultureInfo.InvariantCulture);
                                weiter = RD.IsEmptyElement == false;

                            } catch {
                            }
                        }
                        
                    } while (weiter && RD.NodeType == XmlNodeType.Element);
                }

                if (RD.NodeType == XmlNodeType.EndElement) {
                    if (RD.Name == EndElement && Level <= EndLevel) break;
                    Level--;
                }
            }

            return Info;
        }
    }

    /// <summary>
    /// A bill of quantities, made of header info and a body, and keyed by its ID attribute.
    /// </summary>
    public class GAEB_BoQ {
        /// <summary>
        /// Null when the BoQ element has no BoQInfo child.
        /// </summary>
        public GAEB_BoQInfo BoQInfo;
        /// <summary>
        /// Null when the BoQ element has no BoQBody child.
        /// </summary>
        public GAEB_BoQBody BoQBody;
        
        /// <summary>
        /// Taken from the ID attribute; stays empty when there is none.
        /// </summary>
        public string ID = "";

        public static GAEB_BoQ Read(XmlTextReader RD, string EndElement, ref int Level) {
            int EndLevel = Level;
            GAEB_BoQ BoQ = new GAEB_BoQ();

            // Attributes are read before the first RD.Read(), while the reader is still on the BoQ
            // start element.
            if (RD.HasAttributes) {
                // The loop stops at the first ID attribute, so later attributes are not visited.
                // The next RD.Read() continues with the node after the start element even though
                // the reader was left on an attribute.
                while (RD.MoveToNextAttribute()) {
                    if (RD.Name == "ID") {
                        BoQ.ID = RD.Value;
                        break;
                    }
                }
            }
            
            // Level was already raised for the BoQ element by the caller, so moving through its
            // attributes does not change the count.
            while (RD.Read()) {
                if (RD.NodeType == XmlNodeType.Element) {
                    if (RD.IsEmptyElement == false) Level++;
                    
                    if (RD.Name == "BoQInfo") {
                        BoQ.BoQInfo = GAEB_BoQInfo.Read(RD, RD.Name, ref Level);
                    }
                    else if (RD.Name == "BoQBody") {
                        // A later BoQBody replaces an earlier one, as with BoQInfo.
                        BoQ.BoQBody = GAEB_BoQBody.Read(RD, RD.Name, ref Level);
                    }
                }

                if (RD.NodeType == XmlNodeType.EndElement) {
                    if (RD.Name == EndElement && Level <= EndLevel) break;
                    Level--;
                }
            }
            return BoQ;
        }
    }

    /// <summary>
    /// Header of a bill of quantities: its breakdown levels and the catalogues it refers to.
    /// </summary>
    public class GAEB_BoQInfo {
        /// <summary>
        /// One entry per BoQBkdn element, in the order they appear.
        /// </summary>
        public List<GAEB_BoQBkdn> BoQBkdn = new List<GAEB_BoQBkdn>();
        /// <summary>
        /// Keyed by CtlgID. When an ID repeats, only the first catalogue is kept.
        /// </summary>
        public SortedList<string, GAEB_Ctlg> Ctlg = new SortedList<string, GAEB_Ctlg>();

        /// <summary>
        /// DateTime.MinValue when Date is missing or fails to parse.
        /// </summary>
        public DateTime Date = System.DateTime.MinValue;

        public string LblBoQ = "";
        public string LblTime = "";
        public string Name = "";
        public string OutlCompl = "";

        /// <summary>
        /// Same pattern as GAEB_AwardInfo.Read. BoQBkdn and Ctlg children go to their own readers,
        /// which leave weiter false, so the do-loop ends on their end tag.
        /// </summary>
        public static GAEB_BoQInfo Read(XmlTextReader RD, string EndElement, ref int Level) {
            int EndLevel = Level;
            GAEB_BoQInfo Info = new GAEB_BoQInfo();

            while (RD.Read()) {
                if (RD.NodeType == XmlNodeType.Element) {
                    bool weiter = false;

                    do {
                        if (RD.IsEmptyElement == false) Level++;
                        weiter = false;

                        if (RD.Name == "Name") {
                            Info.Name = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "LblBoQ") {
                            Info.LblBoQ = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "Date") {
                            try {
                                Info.Date = DateTime.Parse(RD.ReadString(), System.Globalization.CultureInfo.InvariantCulture);
                                weiter = RD.IsEmptyElement == false;
                            } catch {
                            }
                        }
                        else if (RD.Name == "OutlCompl") {
                            Info.OutlCompl = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "BoQBkdn") {
                            // Appended without any check, so the list keeps the order of the
                            // BoQBkdn elements, including repeats.
                            Info.BoQBkdn.Add(GAEB_BoQBkdn.Read(RD, RD.Name, ref Level));
                        }
                        else if (RD.Name == "Ctlg") {
                            // The catalogue is read in full even when its ID repeats, so the
                            // reader still moves past it. SortedList orders entries by key, so
                            // iterating Ctlg yields them sorted by CtlgID, not in file order.
                            GAEB_Ctlg C = GAEB_Ctlg.Read(RD, RD.Name, ref Level);
                            // Checking first keeps SortedList.Add from throwing on a duplicate ID.
                            if (Info.Ctlg.ContainsKey(C.CtlgID) == false) {
                                Info.Ctlg.Add(C.CtlgID, C);
                            }
                        }
                        else if (RD.Name == "LblTime") {
                            Info.LblTime = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                    } while (weiter && RD.NodeType == XmlNodeType.Element);
                }

                if (RD.NodeType == XmlNodeType.EndElement) {
                    if (RD.Name == EndElement && Level <= EndLevel) break;
                    Level--;
                }
            }
            return Info;
        }
    }

    /// <summary>
    /// A body holds either categories or an item list. Categories nest their own bodies, which
    /// makes the tree recursive.
    /// </summary>
    public class GAEB_BoQBody {
        /// <summary>
        /// Items of this body's Itemlist, in document order. Items of nested categories are held in
        /// those categories' own bodies.
        /// </summary>
        public List<GAEB_Item> Itemlist = new List<GAEB_Item>();
        /// <summary>
        /// Categories found directly in this body, in document order. Both lists are filled from
        /// whatever the body contains, so both can hold entries.
        /// </summary>
        public List<GAEB_BoQCtgy> BoQCtgy = new List<GAEB_BoQCtgy>();

        /// <summary>
        /// Same entry rules as the other readers. Nested categories are read through
        /// GAEB_BoQCtgy.Read, which calls back into this method for their bodies.
        /// </summary>
        public static GAEB_BoQBody Read(XmlTextReader RD, string EndElement, ref int Level) {
            int EndLevel = Level;
            // True between an Itemlist start tag and its end tag.
            bool Itemlist = false;
            GAEB_BoQBody Body = new GAEB_BoQBody();

            while (RD.Read()) {
                if (RD.NodeType == XmlNodeType.Element) {
                    if (RD.IsEmptyElement == false) Level++;


                    // BoQCtgy is only read as a category outside an Itemlist.
                    if (RD.Name == "BoQCtgy" && Itemlist == false) {
                        // The category reader consumes the whole category, nested body included,
                        // so the Item and BoQCtgy elements inside it never reach this loop.
                        Body.BoQCtgy.Add(GAEB_BoQCtgy.Read(RD, RD.Name, ref Level));
                    }
                    if (RD.Name == "Itemlist") {
                        // The Itemlist element adds nothing itself; it only opens the span in
                        // which Item elements are collected.
                        Itemlist = true;
                    }
                    // Only Item elements inside an open Itemlist are collected. The flag is
                    // cleared again when the Itemlist closes.
                    if (RD.Name == "Item" & Itemlist) {
                        // Item.Read returns on </Item>, and the end-tag branch below then lowers
                        // Level for it.
                        Body.Itemlist.Add(GAEB_Item.Read(RD, RD.Name, ref Level));
                    }
                }

                if (RD.NodeType == XmlNodeType.EndElement) {
                    if (RD.Name == "Itemlist") {
                        Itemlist = false;
                    }
                    if (RD.Name == EndElement && Level <= EndLevel) break;
                    Level--;
                }
            }
            return Body;
        }
    }

    /// <summary>
    /// A catalogue definition. Items refer to it through CtlgAssign.CtlgID.
    /// </summary>
    public class GAEB_Ctlg {
        /// <summary>
        /// Used as the key in GAEB_BoQInfo.Ctlg.
        /// </summary>
        public string CtlgID = "";
        public string CtlgName = "";
        public string CtlgType = "";

        /// <summary>
        /// Reads CtlgID, CtlgType and CtlgName as untrimmed text; a repeated child overwrites the
        /// earlier value.
        /// </summary>
        public static GAEB_Ctlg Read(XmlTextReader RD, string EndElement, ref int Level) {
            int EndLevel = Level;
            GAEB_Ctlg Info = new GAEB_Ctlg();

            while (RD.Read()) {
                if (RD.NodeType == XmlNodeType.Element) {
                    bool weiter = false;

                    do {
                        if (RD.IsEmptyElement == false) Level++;
                        weiter = false;

                        if (RD.Name == "CtlgID") {
                            Info.CtlgID = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "CtlgType") {
                            Info.CtlgType = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "CtlgName") {
                            Info.CtlgName = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                    } while (weiter && RD.NodeType == XmlNodeType.Element);
                }

                if (RD.NodeType == XmlNodeType.EndElement) {
                    if (RD.Name == EndElement && Level <= EndLevel) break;
                    Level--;
                }
            }
            return Info;
        }
    }

    /// <summary>
    /// Links an item to a catalogue code. Only the last CtlgAssign of an item is kept.
    /// </summary>
    public class GAEB_CtlgAssign {
        /// <summary>
        /// Text of the CtlgID child. Nothing in this reader checks it against the catalogues in
        /// GAEB_BoQInfo.Ctlg.
        /// </summary>
        public string CtlgID = "";
        public string CtlgCode = "";


        /// <summary>
        /// Same pattern as GAEB_Ctlg.Read, filling CtlgID and CtlgCode.
        /// </summary>
        public static GAEB_CtlgAssign Read(XmlTextReader RD, string EndElement, ref int Level) {
            int EndLevel = Level;
            GAEB_CtlgAssign Info = new GAEB_CtlgAssign();

            while (RD.Read()) {
                if (RD.NodeType == XmlNodeType.Element) {
                    bool weiter = false;

                    do {
                        if (RD.IsEmptyElement == false) Level++;
                        weiter = false;

                        if (RD.Name == "CtlgID") {
                            Info.CtlgID = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "CtlgCode") {
                            Info.CtlgCode = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                    } while (weiter && RD.NodeType == XmlNodeType.Element);
                }

                if (RD.NodeType == XmlNodeType.EndElement) {
                    if (RD.Name == EndElement && Level <= EndLevel) break;
                    Level--;
                }
            }
            return Info;
        }
    }

    /// <summary>
    /// One position in the bill: its quantity, unit, catalogue link and texts.
    /// </summary>
    public class GAEB_Item {
        /// <summary>
        /// Null when the item has no CtlgAssign child.
        /// </summary>
        public GAEB_CtlgAssign CtlgAssign;
        /// <summary>
        /// Null when the item has no Description child.
        /// </summary>
        public GAEB_Description Description;

        public decimal Qty = 0;
        public decimal TimeQu = 0;
        /// <summary>
        /// UP and TimeQu, like Qty, stay 0 when missing or unparsable, so a stored 0 cannot be told
        /// apart from an absent value.
        /// </summary>
        public decimal UP = 0;

        /// <summary>
        /// ID and RNoPart stay empty when the Item element lacks that attribute.
        /// </summary>
        public string ID = "";
        public string QU = "";
        public string RNoPart = "";
        
        /// <summary>
        /// Same entry rules as the other readers. Numeric leaves are parsed with the invariant
        /// culture after commas are removed; CtlgAssign and Description go to their own readers.
        /// </summary>
        public static GAEB_Item Read(XmlTextReader RD, string EndElement, ref int Level) {
            int EndLevel = Level;
            GAEB_Item Item = new GAEB_Item();

            // ID and RNoPart come from attributes. They are read while the reader still sits on
            // the Item start element.
            if (RD.HasAttributes) {
                // Unlike GAEB_BoQ.Read, this loop visits every attribute so that it picks up both
                // ID and RNoPart.
                while (RD.MoveToNextAttribute()) {
                    if (RD.Name == "ID") {
                        Item.ID = RD.Value;
                    }
                    else if (RD.Name == "RNoPart") {
                        Item.RNoPart = RD.Value;
                    }
                }
            }
            
            // From here the reader moves past the attributes into the item's children.
            while (RD.Read()) {
                if (RD.NodeType == XmlNodeType.Element) {
                    bool weiter = false;

                    do {
                        if (RD.IsEmptyElement == false) Level++;
                        weiter = false;

                        if (RD.Name == "Qty") {
                            try {
                                // Commas are removed before parsing with the invariant culture, so
                                // a comma is taken as a thousands separator: "1,250.5" becomes
                                // 1250.5. On a parse failure Qty stays 0.
                                Item.Qty = decimal.Parse(RD.ReadString().Replace(",", "").Trim(), System.Globalization.CultureInfo.InvariantCulture);
                                weiter = RD.IsEmptyElement == false;
                            } catch {
                            }
                        }
                        else if (RD.Name == "UP") {
                            try {
                                // Same comma removal and parsing as Qty. "12.50" gives 12.50, and
                                // decimal keeps the trailing zero as part of its scale.
                                Item.UP = decimal.Parse(RD.ReadString().Replace(",", "").Trim(), System.Globalization.CultureInfo.InvariantCulture);
                                weiter = RD.IsEmptyElement == false;
                            } catch {
                            }
                        }
                        else if (RD.Name == "TimeQu") {
                            try {
                                // Same parsing rule as Qty and UP.
                                Item.TimeQu = decimal.Parse(RD.ReadString().Replace(",", "").Trim(), System.Globalization.CultureInfo.InvariantCulture);
                                weiter = RD.IsEmptyElement == false;
                            } catch {
                            }
                        }
                        else if (RD.Name == "QU") {
                            // Whitespace is trimmed so the unit can be compared directly.
                            Item.QU = RD.ReadString().Trim();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "CtlgAssign") {
                            // The sub-reader returns on </CtlgAssign> with weiter still false, so
                            // the do-loop ends and the end-tag branch lowers Level.
                            Item.CtlgAssign = GAEB_CtlgAssign.Read(RD, RD.Name, ref Level);
                        }
                        else if (RD.Name == "Description") {
                            Item.Description = GAEB_Description.Read(RD, RD.Name, ref Level);
                        }
                    } while (weiter && RD.NodeType == XmlNodeType.Element);
                }

                if (RD.NodeType == XmlNodeType.EndElement) {
                    if (RD.Name == EndElement && Level <= EndLevel) break;
                    Level--;
                }
            }
            return Item;
        }
    }


    /// <summary>
    /// A category (section) of the bill. Its label text is flattened into LblTxFormatiert, and its
    /// children sit in a nested BoQBody.
    /// </summary>
    public class GAEB_BoQCtgy {
        /// <summary>
        /// Null when the category has no BoQBody child.
        /// </summary>
        public GAEB_BoQBody BoQBody;

        public string ID = "";
        /// <summary>
        /// Trimmed texts of the label's child elements, each followed by a space, with "\r\n" after
        /// each closing p.
        /// </summary>
        public string LblTxFormatiert = "";
        public string RNoPart = "";

        /// <summary>
        /// Same entry rules as the other readers. ID and RNoPart attributes are read first, then
        /// label text and the nested body are collected.
        /// </summary>
        public static GAEB_BoQCtgy Read(XmlTextReader RD, string EndElement, ref int Level) {
            int EndLevel = Level;
            // True between the LblTx start tag and its end tag.
            bool LblTx = false;
            GAEB_BoQCtgy Ctgy = new GAEB_BoQCtgy();

            if (RD.HasAttributes) {
                while (RD.MoveToNextAttribute()) {
                    if (RD.Name == "ID") {
                        Ctgy.ID = RD.Value;
                    }
                    else if (RD.Name == "RNoPart") {
                        Ctgy.RNoPart = RD.Value;
                    }
                }
            }

            while (RD.Read()) {
                if (RD.NodeType == XmlNodeType.Element) {
                    bool weiter = false;

                    do {
                        if (RD.IsEmptyElement == false) Level++;

                        // Checking LblTx stops a BoQBody tag inside the label from being taken as
                        // the child body.
                        if (RD.Name == "BoQBody" && LblTx == false) {
                            // Calls back into GAEB_BoQBody.Read, so categories nest to whatever
                            // depth the file has.
                            Ctgy.BoQBody = GAEB_BoQBody.Read(RD, RD.Name, ref Level);
                        }
                        else if (RD.Name == "LblTx") {
                            // LblTx itself is not read with ReadString. Only its child elements
                            // add text, so text directly inside LblTx, outside any child, is
                            // passed over by the outer RD.Read().
                            LblTx = true;
                        }
                        else if (LblTx) {
                            // For <p>A<span>B</span></p>, ReadString at p returns "A" and stops on
                            // the span start tag. weiter then repeats the loop for span, which
                            // adds "B", and the closing p adds a line break, giving "A B \r\n".
                            string S = RD.ReadString().Trim();
                            if (S != "") {
                                Ctgy.LblTxFormatiert += S + " ";
                            }
                            weiter = RD.IsEmptyElement == false;
                        }
                    } while (weiter && RD.NodeType == XmlNodeType.Element);
                }

                if (RD.NodeType == XmlNodeType.EndElement) {
                    if (RD.Name == "LblTx") {
                        LblTx = false;
                    } 
                    // Each closing paragraph inside the label adds a line break, so
                    // "<p>A</p><p>B</p>" becomes "A \r\nB \r\n".
                    if (RD.Name == "p" & LblTx) {
                        Ctgy.LblTxFormatiert += "\r\n";
                    }
                    if (RD.Name == EndElement && Level <= EndLevel) break;
                    Level--;
                }
            }
            return Ctgy;
        }
    }

    /// <summary>
    /// Item texts. Every element nested in DetailTxt or OutlineText adds its trimmed text, and each
    /// closing paragraph adds a line break.
    /// </summary>
    public class GAEB_Description {
        /// <summary>
        /// Trimmed texts of the elements inside DetailTxt, each followed by a space, with "\r\n"
        /// after each closing p.
        /// </summary>
        public string DetailTxt = "";
        /// <summary>
        /// Built the same way from the elements inside OutlineText.
        /// </summary>
        public string OutlineText = "";

        /// <summary>
        /// Same entry rules as the other readers. The two flags mark which text block is open;
        /// elements outside both are only counted in Level.
        /// </summary>
        public static GAEB_Description Read(XmlTextReader RD, string EndElement, ref int Level) {
            int EndLevel = Level;
            bool DetailTxt = false;
            bool OutlineText = false;

            GAEB_Description D = new GAEB_Description();
            while (RD.Read()) {
                if (RD.NodeType == XmlNodeType.Element) {
                    bool weiter = false;

                    do {
                        if (RD.IsEmptyElement == false) Level++;
                        // The block names are tested before the flags, and DetailTxt before
                        // OutlineText, so an element inside both open blocks adds its text only to
                        // DetailTxt.
                        if (RD.Name == "DetailTxt") {
                            DetailTxt = true;
                        }
                        else if (RD.Name == "OutlineText") {
                            OutlineText = true;
                        }
                        else if (DetailTxt) {
                            string S = RD.ReadString().Trim();
                            if (S != "")
                            {
                                // For <DetailTxt><p>One</p><p>Two</p></DetailTxt> this gives "One
                                // \r\nTwo \r\n".
                                D.DetailTxt = D.DetailTxt + S + " ";
                            }
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (OutlineText) {
                            string S = RD.ReadString().Trim();
                            if (S != "") {
                                D.OutlineText = D.OutlineText + S + " ";
                            }
                            weiter = RD.IsEmptyElement == false;
                        }
                    } while (weiter && RD.NodeType == XmlNodeType.Element);
                }

                if (RD.NodeType == XmlNodeType.EndElement) {
                    // Each flag is cleared on its own end tag, so a p that closes after its block
                    // has ended adds nothing.
                    if (RD.Name == "DetailTxt") {
                        DetailTxt = false;
                    } else if (RD.Name == "OutlineText") {
                        OutlineText = false;
                    } 
                    // A closing paragraph only adds a line break to the text block that is
                    // currently open.
                    if (RD.Name == "p") {
                        if (DetailTxt) {
                            D.DetailTxt += "\r\n";
                        } else if (OutlineText) {
                            D.OutlineText += "\r\n";
                        }
                    }
                    if (RD.Name == EndElement && Level <= EndLevel) break;
                    Level--;
                }
            }
            return D;
        }
    }

    /// <summary>
    /// One level of the numbering breakdown. Length defaults to 2 when it is missing or not an
    /// integer.
    /// </summary>
    public class GAEB_BoQBkdn {
        public bool Num = false;

        public int Length = 2;

        public string LblBoQBkdn = "";
        public string Type = "";
        
        /// <summary>
        /// Same entry rules as the other readers; each child value overwrites the previous one.
        /// </summary>
        public static GAEB_BoQBkdn Read(XmlTextReader RD, string EndElement, ref int Level) {
            int EndLevel = Level;
            GAEB_BoQBkdn BoQBkdn = new GAEB_BoQBkdn();

            while (RD.Read()) {
                if (RD.NodeType == XmlNodeType.Element) {
                    bool weiter = false;

                    do {
                        if (RD.IsEmptyElement == false) Level++;
                        weiter = false;

                        if (RD.Name == "Type") {
                            BoQBkdn.Type = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "LblBoQBkdn") {
                            BoQBkdn.LblBoQBkdn = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "Length") {
                            int V;
                            // int.TryParse with its default style accepts surrounding whitespace
                            // and a sign, so " 3 " gives 3, while "3.5" or empty text leaves
                            // Length as it was.
                            if (int.TryParse(RD.ReadString(), out V)) {
                                BoQBkdn.Length = V;
                            }
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "Num") {
                            // Only "yes", in any case and with surrounding spaces ignored, sets
                            // Num. Any other value leaves it false.
                            BoQBkdn.Num = RD.ReadString().Trim().ToLower() == "yes";
                            weiter = RD.IsEmptyElement == false;
                        }
                    } while (weiter && RD.NodeType == XmlNodeType.Element);
                }

                if (RD.NodeType == XmlNodeType.EndElement) {
                    if (RD.Name == EndElement && Level <= EndLevel) break;
                    Level--;
                }
            }
            return BoQBkdn;
        }
    }

    /// <summary>
    /// Question and response texts of one Communication element. A repeated Question or Response
    /// child overwrites the earlier text.
    /// </summary>
    public class GAEB_Communication {
        public string Question = "";
        public string Response = "";


        /// <summary>
        /// Same entry rules and do-loop pattern as the other leaf readers; texts are kept
        /// untrimmed.
        /// </summary>
        public static GAEB_Communication Read(XmlTextReader RD, string EndElement, ref int Level) {
            int EndLevel = Level;
            GAEB_Communication Info = new GAEB_Communication();

            while (RD.Read()) {
                if (RD.NodeType == XmlNodeType.Element) {
                    bool weiter = false;

                    do {
                        if (RD.IsEmptyElement == false) Level++;
                        weiter = false;

                        if (RD.Name == "Question") {
                            Info.Question = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "Response") {
                            Info.Response = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                    } while (weiter && RD.NodeType == XmlNodeType.Element);
                }

                if (RD.NodeType == XmlNodeType.EndElement) {
                    if (RD.Name == EndElement && Level <= EndLevel) break;
                    Level--;
                }
            }

            return Info;
        }
    }

    /// <summary>
    /// An extra text block: the outline text is multi-line, the detail text is formatted.
    /// </summary>
    public class GAEB_AddText {
        /// <summary>
        /// Null when no OutlineAddText child is present.
        /// </summary>
        public GAEB_MLText OutlineAddText;
        /// <summary>
        /// Null when no DetailAddText child is present.
        /// </summary>
        public GAEB_FText DetailAddText;


        /// <summary>
        /// Same entry rules as the other readers; a later OutlineAddText or DetailAddText replaces
        /// the earlier one.
        /// </summary>
        public static GAEB_AddText Read(XmlTextReader RD, string EndElement, ref int Level) {
            int EndLevel = Level;
            GAEB_AddText Info = new GAEB_AddText();

            while (RD.Read()) {
                if (RD.NodeType == XmlNodeType.Element) {
                    if (RD.IsEmptyElement == false) Level++;
                    if (RD.Name == "OutlineAddText") {
                        Info.OutlineAddText = GAEB_MLText.Read(RD, RD.Name, ref Level);
                    }
                    else if (RD.Name == "DetailAddText") {
                        Info.DetailAddText = GAEB_FText.Read(RD, RD.Name, ref Level);
                    }
                }

                if (RD.NodeType == XmlNodeType.EndElement) {
                    if (RD.Name == EndElement && Level <= EndLevel) break;
                    Level--;
                }
            }

            return Info;
        }
    }

    /// <summary>
    /// Collects the text of each element inside an outline text block as one line, keeping
    /// textWidth apart.
    /// </summary>
    public class GAEB_MLText {
        public string KurzText = "";
        public string textWidth = "";

        public static GAEB_MLText Read(XmlTextReader RD, string EndElement, ref int Level) {
            int EndLevel = Level;
            GAEB_MLText Info = new GAEB_MLText();

            while (RD.Read()) {
                if (RD.NodeType == XmlNodeType.Element) {
                    bool weiter = false;

                    do {
                        if (RD.IsEmptyElement == false) Level++;

                        if (RD.Name == "textWidth") {
                            Info.textWidth = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else {
                            // Each element adds a line, even when its text is empty, and nothing
                            // is trimmed. For <a><b>X</b></a> inside the block, a adds an empty
                            // line because ReadString stops at the b start tag, then b adds "X",
                            // giving "\r\nX\r\n".
                            Info.KurzText = Info.KurzText + RD.ReadString() + "\r\n";
                            weiter = RD.IsEmptyElement == false;
                        }
                    } while (weiter && RD.NodeType == XmlNodeType.Element);
                }

                if (RD.NodeType == XmlNodeType.EndElement) {
                    if (RD.Name == EndElement && Level <= EndLevel) break;
                    Level--;
                }
            }

            return Info;
        }
    }

    /// <summary>
    /// Same reading as GAEB_MLText, filling LangText instead of KurzText.
    /// </summary>
    public class GAEB_FText {
        public string LangText = "";
        public string textWidth = "";
        
        public static GAEB_FText Read(XmlTextReader RD, string EndElement, ref int Level) {
            int EndLevel = Level;
            GAEB_FText Info = new GAEB_FText();

            while (RD.Read()) {
                if (RD.NodeType == XmlNodeType.Element) {
                    bool weiter = false;

                    do {
                        if (RD.IsEmptyElement == false) Level++;

                        if (RD.Name == "textWidth") {
                            Info.textWidth = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        } else {
                            // Unlike GAEB_Description, texts are neither trimmed nor separated by
                            // spaces, and the line break follows each element rather than each
                            // closing p.
                            Info.LangText = Info.LangText + RD.ReadString() + "\r\n";
                            weiter = RD.IsEmptyElement == false;
                        }
                    } while (weiter && RD.NodeType == XmlNodeType.Element);
                }

                if (RD.NodeType == XmlNodeType.EndElement) {
                    if (RD.Name == EndElement && Level <= EndLevel) break;
                    Level--;
                }
            }
            return Info;
        }
    }
}
