/*
 * Holds the data of one stock item for the inventory as plain settable properties behind the
 * ILagerObjekt interface. Most members are auto-properties with no logic. The derived values are
 * the manufacturer and supplier IDs and the stock-unit quantity text. The IDs prefer an explicitly
 * set value and otherwise fall back to the ID of the assigned object. Several interface members
 * return fixed values: no storage place for a preceding position, and empty quantity texts for
 * purchase and production units.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Serials;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Misc;

namespace WaWi.Artikel.Inventur
{
    public class LagerArtikelObjekt : ILagerObjekt
    {        
        /// <summary>
        /// Explicitly set IDs; while a value fails IsValidID (for example 0), the getters fall back
        /// to the Hersteller or Lieferant object.
        /// </summary>
        private int herstellerID = 0;
        private int lieferantID = 0;

        #region Eigenschaften

        /// <summary>
        /// Always null here; this object carries no storage place of a preceding position.
        /// </summary>
        public LagerPlatz LagerplatzVgPos => null;
                                                
        /// <summary>
        /// Typed as Lieferant, so a manufacturer is held as a supplier object; HerstellerID reads
        /// its ID when no valid explicit ID is set.
        /// </summary>
        public Lieferant Hersteller
        {
            get;
            set;
        }

        /// <summary>
        /// Exposes the same object as Lieferant through the general business-partner type the
        /// interface asks for.
        /// </summary>
        public Geschäftspartner.Geschäftspartner Geschäftspartner => Lieferant;

        public Lieferant Lieferant
        {
            get;
            set;
        }

        public Kunde Verkaufskonsignationskunde
        {
            get;
            set;
        }

        /// <summary>
        /// die aktuell zugeordneter Kunden nummer
        /// </summary>
        public Kunde Beistellkunde { get; set; }

        public ZephirDate EinkaufsDatum
        {
            get;
            set;
        }

        public ZephirDate HerstellungsDatum
        {
            get;
            set;
        }

        public ZephirDate MHD
        {
            get;
            set;
        }

        public ZephirDate VerfallsDatum
        {
            get;
            set;
        }

        public bool Towerausgelagert
        {
            get;
            set;
        }

        public decimal EKP
        {
            get;
            set;
        }

        public decimal Menge
        {
            get;
            set;
        }

        public int EtikettenProCharge
        {
            get;
            set;
        }

        /// <summary>
        /// An ID set explicitly wins when it is valid. Otherwise the ID falls back to the Hersteller
        /// object, and to 0 when that is null.
        /// </summary>
        public int HerstellerID
        {
            get
            {
                if (herstellerID.IsValidID())
                {
                    return herstellerID;
                }
                return Hersteller != null ? Hersteller.ID : 0;
            }                        
            set
            {
                herstellerID = value;
            }
        }

        public int LagerplatzID
        {
            get;
            set;
        }

        /// <summary>
        /// Resolved like HerstellerID: a valid explicit ID wins, else Lieferant.ID, else 0.
        /// Assigning a Lieferant object later does not clear an earlier valid explicit ID, which
        /// still wins.
        /// </summary>
        public int LieferantID
        {
            get
            {
                if (lieferantID.IsValidID())
                {
                    return lieferantID;
                }
                return Lieferant != null ? Lieferant.ID : 0;
            }
            set
            {
                lieferantID = value;
            }
        }

        public int VerkaufskonsignationskundeID
        {
            get;
            set;
        }
        
        public string Bemerkungen
        {
            get;
            set;
        }

        public string Bezeichnung
        {
            get;
            set;
        }
                                
        public string Charge
        {
            get;
            set;
        }

        /// <summary>
        /// Only the stock-unit quantity has a display text, formatted from Menge; the purchase-unit
        /// and production-unit texts are always empty.
        /// </summary>
        public string MengeEinkaufseinheitAnzeige => "";

        public string MengeLagereinheitAnzeige => Format.NKSMinAnzeige(Menge);

        public string MengePPSeinheitAnzeige => "";

        public string Serial
        {
            get;
            set;
        }

        public string Version
        {
            get;
            set;
        }

        public string Zeichnungsnummer
        {
            get;
            set;
        }

        #endregion
    }
}
