/*
 * Holds a payment term's values (discount days and rates, net days, label, description and flags)
 * as plain public fields, detached from the database-bound Zahlungsbedingung. One constructor
 * reads them from a Zahlungsbedingung, and the copy constructor duplicates another snapshot for
 * Clone.
 */
using System;
using WindowsControlLibrary;
using WindowsControlLibrary.Misc;

namespace FiBuModul.Zahlungsbedingungen
{
    public class ZahlungsbedingungXML : ICloneable
    {
        public int SkontoTage = 0;
        public decimal fpSkonto = 0;
        public int SkontoTage2 = 0;
        public decimal fpSkonto2 = 0;
        public int NettoTage = 0;
        public String aBezeichnung = "";
        public String aBeschreibung = "";
        public bool bFixTermine = false;
        public bool bDatevsperre = false;
        public bool bFolgemonat = false;

        public ZahlungsbedingungXML()
        {
        }
        public ZahlungsbedingungXML(ZahlungsbedingungXML XML)
        {
            SkontoTage = XML.SkontoTage;
            fpSkonto = XML.fpSkonto;
            SkontoTage2 = XML.SkontoTage2;
            fpSkonto2 = XML.fpSkonto2;
            NettoTage = XML.NettoTage; 
            aBezeichnung= XML.aBezeichnung;
            aBeschreibung= XML.aBeschreibung;
            bFixTermine = XML.bFixTermine;
            bFolgemonat = XML.bFolgemonat;
            bDatevsperre= XML.bDatevsperre;
        }

        /// <summary>
        /// SkontoSatz and SkontoSatz2 go into fpSkonto and fpSkonto2.
        /// </summary>
        public ZahlungsbedingungXML(Zahlungsbedingung Zahlungsbedingung)
        {
            SkontoTage =  Zahlungsbedingung.SkontoTage;
            fpSkonto = Zahlungsbedingung.SkontoSatz;
            SkontoTage2 =  Zahlungsbedingung.SkontoTage2;
            fpSkonto2 = Zahlungsbedingung.SkontoSatz2;
            NettoTage = Zahlungsbedingung.NettoTage; 
            // The label is passed through ConvertToTextIfNot.
            // LadenOderErstellen(ZahlungsbedingungXML) later looks up a stored record by this
            // aBezeichnung value.
            aBezeichnung= RichTextConverter.ConvertToTextIfNot(Zahlungsbedingung.Bezeichnung); 
            aBeschreibung= Zahlungsbedingung.Beschreibung;
            bFixTermine = Zahlungsbedingung.FixeTermine;
            bFolgemonat = Zahlungsbedingung.Folgemonat;
            bDatevsperre= Zahlungsbedingung.Datevsperre;     
        }

        /// <summary>
        /// The two strings are shared, but they are immutable, so changing either object never
        /// affects the other.
        /// </summary>
        public object Clone()
        {
            return new ZahlungsbedingungXML(this);
        }
    }
}
