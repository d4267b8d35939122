/*
 * Fills a GAEB_GAEBInfo with the header values found in a forward-only XmlTextReader. Read
 * consumes nodes until the end tag named by the caller appears at the caller's depth. Depth is
 * tracked in the shared ref Level counter, so the caller can go on reading from where Read stops.
 */
using System;
using System.Xml;
using System.Globalization;

namespace WaWi.Belege.GAEB {
    public class GAEB_GAEBInfo {

        /// <summary>
        /// Date fills the day part and Time the clock part; it stays MinValue if neither parses.
        /// </summary>
        public DateTime DateTime = System.DateTime.MinValue;
        public DateTime VersDate = System.DateTime.MinValue;

        public string Certific = "";
        public string ProgName = "";
        public string ProgSystem = "";
        public string Version = "";


        public static GAEB_GAEBInfo Read(XmlTextReader RD, string EndElement, ref int Level) {
            // Only an end tag with the caller's name at this depth or shallower ends the loop, so
            // a deeper tag with the same name does not.
            int EndLevel = Level;
            GAEB_GAEBInfo Info = new GAEB_GAEBInfo();

            while (RD.Read()) {
                if (RD.NodeType == XmlNodeType.Element) {
                    bool weiter = false;

                    // ReadString can leave the reader on the next element, which this loop then
                    // handles without another Read; an unknown name or a value that fails to parse
                    // leaves weiter false.
                    do {
                        // Empty elements have no end tag to decrement Level, so they are not
                        // counted.
                        if (RD.IsEmptyElement == false) Level++;
                        weiter = false;

                        if (RD.Name == "Version") {
                            Info.Version = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "VersDate") {
                            try {
                                Info.VersDate = DateTime.Parse(RD.ReadString(), CultureInfo.InvariantCulture);
                                weiter = RD.IsEmptyElement == false;
                            } catch {
                            }
                        }
                        else if (RD.Name == "Date") {
                            try {
                                DateTime DT = DateTime.Parse(RD.ReadString(), CultureInfo.InvariantCulture);
                                weiter = RD.IsEmptyElement == false;

                                // Keeps the stored clock part, so Date and Time combine in either
                                // order.
                                Info.DateTime = new DateTime(DT.Year, DT.Month, DT.Day, Info.DateTime.Hour, Info.DateTime.Minute, Info.DateTime.Second);
                            }
                            catch {
                            }
                        }
                        else if (RD.Name == "Time") {
                            try {
                                DateTime DT = DateTime.Parse(RD.ReadString(), CultureInfo.InvariantCulture);
                                weiter = RD.IsEmptyElement == false;

                                Info.DateTime = new DateTime(Info.DateTime.Year, Info.DateTime.Month, Info.DateTime.Day, DT.Hour, DT.Minute, DT.Second);
                            }
                            catch {
                            }
                        } 
                        else if (RD.Name == "ProgSystem") {
                            Info.ProgSystem = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                        else if (RD.Name == "ProgName") {
                            Info.ProgName = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        } 
                        else if (RD.Name == "Certific") {
                            Info.Certific = RD.ReadString();
                            weiter = RD.IsEmptyElement == false;
                        }
                    } while (weiter && RD.NodeType == XmlNodeType.Element);
                }

                if (RD.NodeType == XmlNodeType.EndElement) {
                    // Breaks without decrementing, so the caller's Level is back at its entry
                    // value.
                    if (RD.Name == EndElement && Level <= EndLevel) break;
                    Level--;
                }
            }
            return Info;
        }
    }
}
