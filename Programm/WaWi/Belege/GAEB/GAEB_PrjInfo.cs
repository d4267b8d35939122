/*
 * Reads the project-info block of an exchange file with the same shared-reader pattern as the
 * other readers in this namespace. Simple children are copied as untrimmed text and UPFracDig is
 * parsed as an integer. Communication and AddText children go to their own readers and are
 * appended. Level is raised for each non-empty start element and lowered on end tags, and reading
 * stops on the end tag named EndElement at the entry depth.
 */
using System.Collections.Generic;
using System.Xml;

namespace WaWi.Belege.GAEB {
    /// <summary>
    /// Reads project info. Communication and AddText can repeat and are collected in order.
    /// </summary>
    public class GAEB_PrjInfo {
        /// <summary>
        /// One entry per Communication element, in file order; empty when there is none.
        /// </summary>
        public List<GAEB_Communication> Communication = new List<GAEB_Communication>();
        /// <summary>
        /// One entry per AddText element, in file order.
        /// </summary>
        public List<GAEB_AddText> AddText = new List<GAEB_AddText>();
        /// <summary>
        /// Stays 2 when UPFracDig is missing or is not an integer.
        /// </summary>
        public int UPFracDig = 2;

        /// <summary>
        /// Text fields keep the element content as ReadString returns it, without trimming.
        /// </summary>
        public string AlterBidPerm = "";
        public string BidCommPerm = "";
        public string Cur = "";
        public string CurLbl = "";
        public string Descrip = "";
        public string LblPrj = "";
        public string NamePrj = "";


        /// <summary>
        /// Expects the reader on the project-info start element with Level already raised for it by
        /// the caller. A repeated simple child overwrites the earlier value, and unknown children
        /// are only counted in Level.
        /// </summary>
        public static GAEB_PrjInfo Read(XmlTextReader RD, string EndElement, ref int Level) {
            int EndLevel = Level;
            GAEB_PrjInfo Info = new GAEB_PrjInfo();

            while (RD.Read()) {
                if (RD.NodeType == XmlNodeType.Element) {
                    bool weiter = false;
                    do {
                        if (RD.IsEmptyElement == false) Level++;
                        weiter = false;

                        if (RD.Name == "NamePrj") {
                            Info.NamePrj = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "LblPrj") {
                            Info.LblPrj = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "Descrip") {
                            Info.Descrip = RD.ReadString();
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
                        else if (RD.Name == "BidCommPerm") {
                            Info.BidCommPerm = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "AlterBidPerm") {
                            Info.AlterBidPerm = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "Communication") {
                            // Sub-readers consume up to their own end tag and then return. weiter
                            // stays false, so the outer loop calls RD.Read() again.
                            Info.Communication.Add(GAEB_Communication.Read(RD, RD.Name, ref Level));
                        } 
                        else if (RD.Name == "AddText") {
                            // After the AddText reader returns on its end tag, the end-tag check
                            // below lowers Level for it before the next RD.Read().
                            Info.AddText.Add(GAEB_AddText.Read(RD, RD.Name, ref Level));
                        } 
                        else if (RD.Name == "UPFracDig") {
                            int V;
                            // int.TryParse accepts surrounding whitespace, so " 3 " gives 3, while
                            // "2.5" or empty text keeps the previous value.
                            if (int.TryParse(RD.ReadString(), out V)) {
                                Info.UPFracDig = V;
                            }
                            weiter = RD.IsEmptyElement == false;
                        }
                    } while (weiter && RD.NodeType == XmlNodeType.Element);
                }
                if (RD.NodeType == XmlNodeType.EndElement) {
                    // A nested element named like EndElement sits deeper than EndLevel, so it only
                    // lowers Level and reading goes on.
                    if (RD.Name == EndElement && Level <= EndLevel) break;
                    Level--;
                }
            }

            return Info;
        }
    }
}
