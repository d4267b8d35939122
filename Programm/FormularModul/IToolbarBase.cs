using System;
using System.Collections.Generic;
using Daten;
using System.Windows.Forms;
using Tools;
using System.Xml.Serialization;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Interfaces;


namespace FormularModul
{
    /// <summary>
    /// Extends IDisposable, so every toolbar implementation must be disposed by its holder.
    /// </summary>
    public interface IToolbarBase : IDisposable
    {

        String DokPfadERechnungExport { get; set; }

        Boolean ElektronischeRechnungMöglich { get; set; }

        Boolean XRechnungMöglich { get; set; }

        Boolean EmailModalÖffnen { get; set; }
        /// <summary>
        /// Get-only and typed as Object. Callers must cast it to the concrete header type.
        /// </summary>
        Object GenericEmailHeader { get;}
        Boolean WaWiSchnelldruck { get; set; }

        Boolean IstXRechnungBeimKundenAktiviert { get; set; }
        String LeitwegID { get; set; }
        String XML { get; set; }
        /// <summary>
        /// XML and XRechnungXML are separate strings with separate file names, XMLPDFName and
        /// XRechnungXMLName. The MachineID rule below is stated only for XMLPDFName.
        /// </summary>
        String XRechnungXML { get; set; }
        
        /// <summary>Wird zum Namen der erzeugten XML-Datei von Fusion2PDF verfügbar gemacht. Muss mit dem zugehörigen PDF übereinstimmen (gleiche MachineID)</summary>
        String XMLPDFName { get; set; }
        String XRechnungXMLName { get; set; }
        Boolean SendMail();
        Boolean FaxValidierung();
        void LöscheTempDateien();

        ///<summary>Legt die PDF im PDFTempPath ab, headless im Fall vom Webshop, anderenfalls im PDFPath mit Suchbegriffen für den DMS-Prozess. Übernahme des 
        ///Dokuments in den DMS muss danach explizit erfolgen</summary>
        KeyValuePair<String, IEcoDmsDokument> SpeicherePDF();

    }
}
