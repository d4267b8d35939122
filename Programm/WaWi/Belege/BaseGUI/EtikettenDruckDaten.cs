/*
 * Carries the data for printing labels for one document position. The constructor fills in the
 * article, serial number, batch number, drawing number, version and labels per batch, and reads
 * the goods number from the article's base article. Callers set all other public fields after
 * construction. The fields initialised to "" start as empty strings, while the other string fields
 * start as null.
 */
using System;
using CrystalDecisions.Shared;
using System.Windows.Forms;
using WaWi.Artikel.Artikelstamm;
using WaWi;

namespace WaWi.Belege.BaseGUI
{
	public class EtikettenDruckDaten
    {
		public int PositionNummer;
		public Variante Artikel;
		public bool IstEinkaufBeleg;
		public string Einheit = "";
        public string LieferTermin;
		public decimal Menge;
        public int BelegNummer;
		public string Kundenaufragsnummer = "";
        public int EtikettenProCharge;
        public int GeschäftspartnerNummer;
        public int KundenNummerbeleg;
        public string KundenPositionsNummer = "";
        public string Artikelnummer2;
        public string ArtikelWarenNummer;
        public string Belegdatum;
        public string Bestellnummer = "";
        public string Bezeichnung1;
        public string Bezeichnung2;
        public string Chargennr;
        public string Herstellungsdatum;
        public string GeschäftspartnerBezeichnung;
        public string Kundenartikelbezeichnung;
        public string Kundenartikelnummer;
        public string Kundenbezeichnungbeleg;
        public string MHD;
        public string Objektbezeichnung = "";
        public string Projektbezeichnung = "";
        public string Projektnummer = "";
        public string Seriennr;
        public string Stammartikelbezeichnung = "";
        public string Stammartikelbezeichnung2 = "";
        public string Stammartikelnummer = "";
        public string Zeichnungsnr;
        public string Version;
		/// <summary>
		/// Artikel and its BasisArtikel must be non-null, because the constructor reads
		/// Artikel.BasisArtikel.WarenNummer.
		/// </summary>
		public EtikettenDruckDaten (Variante Artikel, string Seriennr, string Chargennr,
            string Zeichnungsnr, string Version, int EtikettenProCharge)
		{
			this.Artikel = Artikel;
			this.Seriennr = Seriennr;
            this.Chargennr = Chargennr;
            this.Zeichnungsnr = Zeichnungsnr;
            this.Version = Version;
            this.EtikettenProCharge = EtikettenProCharge;
            // The goods number is read once, here. If the Artikel field is later reassigned,
            // ArtikelWarenNummer keeps the old value.
            this.ArtikelWarenNummer = Artikel.BasisArtikel.WarenNummer;
		}

	}

}
