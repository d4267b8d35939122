/*
 * Holds the display data for one document (type, number, date, predecessor, business partner)
 * together with the document object itself. All values except Beleg are set once through the
 * constructor and can only be read afterwards. Beleg is the only property that can be replaced
 * later. BelegBezeichnung builds a display label from the stored values.
 */
using System;

namespace WaWi.Belege.Base
{
    public class BelegInfo
    {
        /// <summary>
        /// The Anschrift argument is stored in GeschäftspartnerAnschrift. The other arguments go to
        /// the properties with the same names.
        /// </summary>
        public BelegInfo(int BelegID, WindowsControlLibrary.Belege.BelegTypenEnum Belegtyp, long BelegNummer, DateTime BelegDatum, int VorgängerBelegID, string GeschäftspartnerBez, string Anschrift, WaWi.Belege.Interfaces.IBeleg Beleg)
        {
            this.BelegID = BelegID;
            this.Belegtyp = Belegtyp;
            this.BelegNummer = BelegNummer;
            this.BelegDatum = BelegDatum;
            this.VorgängerBelegID = VorgängerBelegID;
            this.GeschäftspartnerBez = GeschäftspartnerBez;
            this.GeschäftspartnerAnschrift = Anschrift;
            this.Beleg = Beleg;
        }

        /// <summary>
        /// Das "harte" Beleg-Objekt
        /// </summary>
        public WaWi.Belege.Interfaces.IBeleg Beleg { get; set; }

        public DateTime BelegDatum { get; }

        /// <summary>
        /// Zusammengesetzte Bezeichnung, soll der Anzeige des Beleges in UI-Controls dienen
        /// </summary>
        public string BelegBezeichnung
        {
            get
            {
                // Example: a type named "Rechnung", number 1234 and a date give "Rechnung 1234 " +
                // translated "vom" + " " + the date in the current culture's short format.
                return Belegtyp.Bezeichnung + " " + BelegNummer.ToString() + " " + WindowsControlLibrary.Globalization.Sprachtools.Translate("vom") + " " + BelegDatum.ToShortDateString();
            }
        }

        public WindowsControlLibrary.Belege.BelegTypenEnum Belegtyp { get; }

        public int BelegID { get; }

        public int VorgängerBelegID { get; }

        public string GeschäftspartnerAnschrift { get; }

        public long BelegNummer { get; }

        public string GeschäftspartnerBez { get; }
    }
}
