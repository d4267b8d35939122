/*
 * Holds the header data of a document together with one of its positions: the constructor passes
 * the document values on to BelegInfo and keeps the position number, text, quantity, unit and
 * article number as read-only properties.
 */
using System;
using DatabaseLibrary;
using WaWi.Belege.Interfaces;

namespace WaWi.Belege.Base
{
    public class BelegPosInfo : BelegInfo
	{
        public decimal Menge { get; }

        public string Mengeneinheit { get; }

        public string Artikelnummer { get; }

        public string PosBezeichnung { get; }

        public string PosNummer { get; }

        /// <summary>
        /// The properties are set only here, so a BelegPosInfo cannot change after construction.
        /// </summary>
        public BelegPosInfo(int BelegID, WindowsControlLibrary.Belege.BelegTypenEnum Belegtyp, long BelegNummer, DateTime BelegDatum, string PosNummer, string PosBezeichnung, decimal Menge, string Mengeneinheit, int VorgängerBelegID, string GeschäftspartnerBez, 
            string Anschrift, IBeleg Beleg, string Artikelnummer) : base(BelegID, Belegtyp, BelegNummer, BelegDatum, VorgängerBelegID, GeschäftspartnerBez, Anschrift, Beleg)
        {
            this.PosNummer = PosNummer;
            this.PosBezeichnung = PosBezeichnung;
            this.Menge = Menge;
            this.Mengeneinheit = Mengeneinheit;
            this.Artikelnummer = Artikelnummer;
        }
	}
}
