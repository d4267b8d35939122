/*
 * Holds the address header of a document: business partner, address, contact person, contact name
 * and three company name lines. It is either built for a partner with every other field blank, or
 * copied from a source document by BelegAdressKopf_Hauptbeleg. That factory's object initializer
 * relies on the private parameterless constructor.
 */
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.AnschriftControls;

namespace WaWi.Belege.Base
{
    public class BelegAdressKopf
    {

        public WaWi.Geschäftspartner.Geschäftspartner Geschäftspartner;
        public Anschrift Anschrift;
        public WaWi.Geschäftspartner.Ansprechpartner.Ansprechpartner Ansprechpartner;
        public string ApName;
        public string Firma1;
        public string Firma2;
        public string Firma3;

        BelegAdressKopf() { }
        public BelegAdressKopf(WaWi.Geschäftspartner.Geschäftspartner Geschäftspartner)
        {
            this.Geschäftspartner = Geschäftspartner;
            this.Ansprechpartner = null;
            this.Anschrift = null;
            this.ApName = "";
            this.Firma1 = "";
            this.Firma2 = "";
            this.Firma3 = "";
        }

        public static BelegAdressKopf BelegAdressKopf_Hauptbeleg(IBeleg QuellBeleg)
        {
            // With no article positions the source itself supplies the header. Otherwise the
            // document behind the first position's BestellungsPosition does, and later positions
            // are not consulted.
            IBeleg quelleKopf = QuellBeleg.ArtikelPositionen.Count == 0 ? QuellBeleg : QuellBeleg.ArtikelPositionen[0].BestellungsPosition.Beleg;
            return new BelegAdressKopf()
            {
                Geschäftspartner = quelleKopf.Geschäftspartner,
                Ansprechpartner = quelleKopf.Ansprechpartner,
                ApName = quelleKopf.LieferantenAnsp,
                Anschrift = quelleKopf.Anschrift,
                Firma1 = quelleKopf.LieferantenBez,
                Firma2 = quelleKopf.LieferantenBez2,
                Firma3 = quelleKopf.LieferantenBez3,
            };
        }




    }
}
