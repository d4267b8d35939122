/*
 * Contract for a stored item with its partners, dates, purchase price, quantity, batch, serial,
 * drawing data and location. ILagerObjektEx extends it with a settable location and Save.
 */
using System;
using System.Windows.Forms;
using WaWi.Artikel.Lagerverwaltung; //  Notwendig für Qualitätsmanagement

using WaWi.Geschäftspartner;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WindowsControlLibrary.Base;

namespace WaWi.Artikel.Serials
{
    public interface ILagerObjekt
    {
        /// <summary>
        /// Ist abhängig von Geschäftspartner- bzw Ansprechpartnerfunktion schreibgeschützt.
        /// Standardimplementierung aus IHasGeschäftspartnerAnsprechpartner
        /// </summary>
        Geschäftspartner.Geschäftspartner Geschäftspartner { get; }
        /// <summary>
        /// Hersteller, Lieferant and Verkaufskonsignationskunde each have a matching ID property
        /// below, but this interface does not tie the two together.
        /// </summary>
        Lieferant Hersteller { get; set; }
        Lieferant Lieferant { get; set; }
        Kunde Verkaufskonsignationskunde { get; set; }

        ZephirDate EinkaufsDatum { get; set; }
        ZephirDate HerstellungsDatum { get; set; }
        ZephirDate MHD { get; set; }
        ZephirDate VerfallsDatum { get; set; }
        /// <summary>
        /// Read-only, and separate both from LagerplatzID and from the settable Lagerplatz of
        /// ILagerObjektEx.
        /// </summary>
        LagerPlatz LagerplatzVgPos { get; }

        bool Towerausgelagert { get; set; }
        decimal EKP { get; set; }
        decimal Menge { get; set; }

        int EtikettenProCharge { get; set; }
        int HerstellerID { get; set; }
        int LagerplatzID { get; set; }
        int LieferantID { get; set; }
        int VerkaufskonsignationskundeID { get; set; }

        string Bemerkungen { get; set; }
        string Bezeichnung { get; set; }
        string Charge { get; set; }
        /// <summary>
        /// Read-only display strings of the quantity in purchase, storage and PPS units.
        /// </summary>
        string MengeEinkaufseinheitAnzeige { get; }
        string MengeLagereinheitAnzeige { get; }
        string MengePPSeinheitAnzeige { get; }
        string Serial { get; set; }
        string Version { get; set; }
        string Zeichnungsnummer { get; set; }
    }

    public interface ILagerObjektEx : ILagerObjekt
    {
        LagerPlatz Lagerplatz { get; set; }
        /// <summary>
        /// Only the extended interface declares Save, so an object seen only as ILagerObjekt cannot
        /// be saved through it.
        /// </summary>
        void Save();

    }
}
