/*
 * Represents one single object of a follow-up article position as a row in the position
 * collection's serials table. Most identification data, such as name, Charge, dates, serial, EKP
 * and partners, is read from and written to a linked source object. The row itself holds the
 * quantity, the storage place and the order, purchase and predecessor object IDs. Each of those
 * IDs is taken from either the Gebinde or the Artikel column, depending on the position type. One
 * constructor attaches to an existing row and looks up its source in the order position. The other
 * creates a new row from a source object and derives the quantity, place and predecessor.
 */
using Daten.Rewe.Fibu;
using Daten.Wawi;
using DatabaseLibrary;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Serials;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Konsignation;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Misc;
using Fenvito.Dal.Schema;


namespace WaWi.Belege.Serials
{
    using Geschäftspartner = WaWi.Geschäftspartner.Geschäftspartner;
    public class FolgePositionsObjekt : IPositionsEinzelObjekt_Ex, IPositionsEinzelObjekt, ILagerObjektEx, ILagerObjekt
    {
        /// <summary>
        /// Row in the position collection's serials table. Both constructors store this instance in
        /// the row's ObjektIndex column, so the row leads back to its object.
        /// </summary>
        private ZephirDataRow zdr;
        /// <summary>
        /// Owning position. Its PositionsTyp decides whether the Gebinde or the Artikel columns of
        /// the row are used.
        /// </summary>
        private FolgeArtikelPosition pos;
        /// <summary>
        /// Source object that every delegating property forwards to. From the row constructor it is
        /// the BestellungsPosition object with the matching order ID; otherwise it is the object
        /// passed in.
        /// </summary>
        private IPositionsEinzelObjekt objekt;
        /// <summary>
        /// Held in memory only, not in the row. The object-based constructor takes it over from a
        /// FolgePositionsObjekt source.
        /// </summary>
        private VerbrauchsobjektListe verbrauchsliste;
        /// <summary>
        /// This customer, the flag and the customer ID below live only in fields. They are not
        /// written to the row and are not kept in step with one another.
        /// </summary>
        private Kunde verkaufskonsignationskunde;
        private bool towerausgelagert;
        private int verkaufskonsignationskundeID;

        public string Bezeichnung
        {
            get
            {
                return objekt.Bezeichnung;
            }
            set
            {
                objekt.Bezeichnung = value;
            }
        }

        public Geschäftspartner Geschäftspartner
        {
            get
            {
                return objekt.Geschäftspartner;
            }
        }

        public Lieferant Hersteller
        {
            get
            {
                return objekt.Hersteller;
            }
            set
            {
                objekt.Hersteller = value;
            }
        }

        public Lieferant Lieferant
        {
            get
            {
                return objekt.Lieferant;
            }
            set
            {
                objekt.Lieferant = value;
            }
        }

        public Kunde Verkaufskonsignationskunde
        {
            get
            {
                return verkaufskonsignationskunde;
            }
            set
            {
                verkaufskonsignationskunde = value;
            }
        }

        public VerbrauchsobjektListe Verbrauchsliste
        {
            get
            {
                return verbrauchsliste;
            }
            set
            {
                verbrauchsliste = value;
            }
        }

        /// <summary>
        /// Reads null both for a database null and for ID 0. The setter stores null for a null
        /// place or a place with ID 0, so 0 and null both mean no storage place.
        /// </summary>
        public LagerPlatz Lagerplatz
        {
            get
            {
                if (zdr.IsDBNull("LagerplatzID"))
                    return null;
                int lagerplatzID = zdr.GetInt32("LagerplatzID");
                if (lagerplatzID != 0)
                    return LagerManager.GetLagerPlatz(lagerplatzID);
                return  null;
            }
            set
            {
                zdr["LagerplatzID"] =  value == null || value.ID == 0 ? null : value.ID;
            }
        }

        public LagerPlatz LagerplatzVgPos
        {
            get
            {
                IPositionsEinzelObjekt vorgängerObjekt = VorgängerObjekt;
                if (vorgängerObjekt == null)
                    return  null;
                return vorgängerObjekt.Lagerplatz;
            }
        }

        public string Charge
        {
            get
            {
                return objekt.Charge;
            }
            set
            {
                objekt.Charge = value;
            }
        }

        /// <summary>
        /// Subtracts from Menge the quantity that the Mengenabfrage query sums for the Gebinde or
        /// Artikel purchase object ID. For example, Menge 10 and a query result of 4 give 6; a null
        /// result leaves the full Menge.
        /// </summary>
        public decimal RestMenge
        {
            get
            {
                bool isGebinde = pos != null && pos.PositionsTyp == PositionsTyp.Gebindeträger;
                string mengen = PositionsEinzelObjekt.Mengenabfrage(isGebinde, false, isGebinde ? EinkaufGebindeObjektID : EinkaufArtikelObjektID, true);
                object obj = DbConnection.Current.getScalar(mengen);
                if (obj != null)
                    return Menge - Convert.ToDecimal(obj);
                return Menge;
            }
        }

        /// <summary>
        /// Computed like RestMenge; the only difference is true instead of false as the second
        /// argument of Mengenabfrage.
        /// </summary>
        public decimal RechnungsrestMenge
        {
            get
            {
                bool isPositionsTypGebinde = pos != null && pos.PositionsTyp == PositionsTyp.Gebindeträger;
                string mengen = PositionsEinzelObjekt.Mengenabfrage(isPositionsTypGebinde, true, isPositionsTypGebinde ? EinkaufGebindeObjektID : EinkaufArtikelObjektID, true);
                object obj = DbConnection.Current.getScalar(mengen);
                if (obj != null)
                    return Menge - Convert.ToDecimal(obj);
                return Menge;
            }
        }

        public IArtikelPosition Position
        {
            [DebuggerStepThrough] get
            {
                return  pos;
            }
        }

        public decimal ÜberführungsMenge
        {
            get
            {
                return objekt.ÜberführungsMenge;
            }
            set
            {
                objekt.ÜberführungsMenge = value;
            }
        }

        /// <summary>
        /// When the predecessor position is itself a FolgeArtikelPosition, searches its objects for
        /// the one whose purchase object ID equals this row's VorgängerID. Each of those objects
        /// must be a FolgePositionsObjekt for the foreach cast, and the Gebinde or Artikel ID is
        /// chosen by that object's own position type. Returns null if none matches. For any other
        /// predecessor position, the source object itself counts as the predecessor.
        /// </summary>
        public IPositionsEinzelObjekt VorgängerObjekt
        {
            get
            {
                if (pos.VorgängerPosition is FolgeArtikelPosition)
                {
                    foreach (FolgePositionsObjekt einzelObjekt in pos.VorgängerPosition.EinzelObjekte)
                    {
                        if (einzelObjekt.Position.PositionsTyp == PositionsTyp.Gebindeträger)
                        {
                            if (einzelObjekt.EinkaufGebindeObjektID == VorgängerID)
                                return einzelObjekt;
                        }
                        else if (einzelObjekt.EinkaufArtikelObjektID == VorgängerID)
                            return einzelObjekt;
                    }
                }
                else
                    return objekt;
                return  null;
            }
        }

        public Variante Artikel
        {
            get
            {
                return objekt.Artikel;
            }
        }

        public ZephirDate EinkaufsDatum
        {
            get
            {
                return objekt.EinkaufsDatum;
            }
            set
            {
                objekt.EinkaufsDatum = value;
            }
        }

        public ZephirDate HerstellungsDatum
        {
            get
            {
                return objekt.HerstellungsDatum;
            }
            set
            {
                objekt.HerstellungsDatum = value;
            }
        }

        public ZephirDate MHD
        {
            get
            {
                return objekt.MHD;
            }
            set
            {
                objekt.MHD = value;
            }
        }

        public ZephirDate VerfallsDatum
        {
            get
            {
                return objekt.VerfallsDatum;
            }
            set
            {
                objekt.VerfallsDatum = value;
            }
        }

        public decimal Menge
        {
            get
            {
                return zdr.GetDecimal("fpMenge");
            }
            set
            {
                zdr["fpMenge"] = value;
            }
        }

        public bool Towerausgelagert
        {
            get
            {
                return towerausgelagert;
            }
            set
            {
                towerausgelagert = value;
            }
        }

        /// <summary>
        /// Only the storage-unit display carries the quantity; the purchase-unit and PPS-unit
        /// displays are always empty.
        /// </summary>
        public string MengeEinkaufseinheitAnzeige
        {
            get
            {
                return "";
            }
        }

        public string MengeLagereinheitAnzeige
        {
            get
            {
                return Format.NKSMinAnzeige(Menge);
            }
        }

        public string MengePPSeinheitAnzeige
        {
            get
            {
                return "";
            }
        }

        public decimal EKP
        {
            get
            {
                return objekt.EKP;
            }
            set
            {
                objekt.EKP = value;
            }
        }

        /// <summary>
        /// The order and purchase object IDs are read straight from the row, without the 0 default
        /// that LagerplatzID and VorgängerID use for null.
        /// </summary>
        public int BestellungArtikelObjektID
        {
            get
            {
                return zdr.GetInt32("BestellungArtikelObjektID");
            }
        }

        public int BestellungGebindeObjektID
        {
            get
            {
                return zdr.GetInt32("BestellungGebindeObjektID");
            }
        }

        public int EinkaufArtikelObjektID
        {
            get
            {
                return zdr.GetInt32("EinkaufArtikelObjektID");
            }
        }

        public int EinkaufGebindeObjektID
        {
            get
            {
                return zdr.GetInt32("EinkaufGebindeObjektID");
            }
        }

        public int EtikettenProCharge
        {
            get
            {
                return objekt.EtikettenProCharge;
            }
            set
            {
                objekt.EtikettenProCharge = value;
            }
        }

        public int HerstellerID
        {
            get
            {
                return objekt.HerstellerID;
            }
            set
            {
                objekt.HerstellerID = value;
            }
        }

        /// <summary>
        /// Same convention as Lagerplatz, in ID form: a null column reads as 0, and assigning 0
        /// writes null.
        /// </summary>
        public int LagerplatzID
        {
            get
            {
                return zdr.GetNullsafeInt("LagerplatzID", 0);
            }
            set
            {
                if (value == 0)
                    zdr["LagerplatzID"] = null;
                else
                    zdr["LagerplatzID"] = value;
            }
        }

        public int LieferantID
        {
            get
            {
                return objekt.LieferantID;
            }
            set
            {
                objekt.LieferantID = value;
            }
        }

        public int VerkaufskonsignationskundeID
        {
            get
            {
                return verkaufskonsignationskundeID;
            }
            set
            {
                verkaufskonsignationskundeID = value;
            }
        }

        /// <summary>
        /// Reads and writes the Gebinde or Artikel predecessor column according to this position's
        /// type; a missing value reads as 0. With no position, the Artikel column is used.
        /// </summary>
        private int VorgängerID
        {
            get
            {
                if (pos != null && pos.PositionsTyp == PositionsTyp.Gebindeträger)
                    return zdr.GetNullsafeInt("VorgaengerGebindeObjektID", 0);
                return zdr.GetNullsafeInt("VorgaengerArtikelObjektID", 0);
            }
            set
            {
                if (pos != null && pos.PositionsTyp == PositionsTyp.Gebindeträger)
                    zdr["VorgaengerGebindeObjektID"] = value;
                else
                    zdr["VorgaengerArtikelObjektID"] = value;
            }
        }

        public string Bemerkungen
        {
            get
            {
                return objekt.Bemerkungen;
            }
            set
            {
                objekt.Bemerkungen = value;
            }
        }


        public string Serial
        {
            get
            {
                return objekt.Serial;
            }
            set
            {
                objekt.Serial = value;
            }
        }

        public string Version
        {
            get
            {
                return objekt.Version;
            }
            set
            {
                objekt.Version = value;
            }
        }

        public string Zeichnungsnummer
        {
            get
            {
                return objekt.Zeichnungsnummer;
            }
            set
            {
                objekt.Zeichnungsnummer = value;
            }
        }

        /// <summary>
        /// Attaches to an existing row. zdr must be set before the loop because the order object
        /// IDs compared there are read from it. The first object of the order position with the
        /// same Gebinde or Artikel order ID becomes the source. Without a match, objekt stays null,
        /// and every delegating member relies on it.
        /// </summary>
        public FolgePositionsObjekt(FolgeArtikelPosition Pos, ZephirDataRow ZDR)
        {
            pos = Pos;
            zdr = ZDR;
            zdr[zdr.ObjektIndex] = this;
            foreach (PositionsEinzelObjekt einzelObjekt in pos.BestellungsPosition.EinzelObjekte)
            {
                if (pos.PositionsTyp == PositionsTyp.Gebindeträger)
                {
                    if (einzelObjekt.BestellungGebindeObjektID == BestellungGebindeObjektID)
                    {
                        objekt = einzelObjekt;
                        break;
                    }
                }
                else if (einzelObjekt.BestellungArtikelObjektID == BestellungArtikelObjektID)
                {
                    objekt = einzelObjekt;
                    break;
                }
            }
        }

        /// <summary>
        /// Creates a new row for the source object and fills it in a fixed order: identifying IDs,
        /// back reference, quantity, optional updates of the source, storage place, and finally the
        /// predecessor ID.
        /// </summary>
        public FolgePositionsObjekt(FolgeArtikelPosition Pos, IPositionsEinzelObjekt Objekt)
        {
            pos = Pos;
            objekt = Objekt;
            // A FolgePositionsObjekt source passes its list on to this follow-up object.
            if (objekt is FolgeArtikelPosition || objekt is FolgePositionsObjekt)
                verbrauchsliste = ((FolgePositionsObjekt) objekt).verbrauchsliste;
            // New row in the serials table of this position's FolgePositionsObjektCollection,
            // which pos.EinzelObjekte must be. The row receives the source's order object ID and
            // this position's ID, in the Gebinde or Artikel columns according to the position
            // type.
            zdr = (pos.EinzelObjekte as FolgePositionsObjektCollection).SerialsTable.AddDataRow();
            if (pos != null && pos.PositionsTyp == PositionsTyp.Gebindeträger)
            {
                zdr["BestellungGebindeObjektID"] = objekt.BestellungGebindeObjektID;
                zdr["EinkaufGebindePositionenID"] = pos.ID;
            }
            else
            {
                zdr["BestellungArtikelObjektID"] = objekt.BestellungArtikelObjektID;
                zdr["EinkaufArtikelPositionenID"] = pos.ID;
            }
            zdr[zdr.ObjektIndex] = this;
            // Starts with the quantity that the source marked for transfer.
            Menge = objekt.ÜberführungsMenge;
            // For an outgoing invoice, the source object itself is updated and saved. After a
            // Konsignationsrechnung it takes the position's net unit EKP, and outside the two
            // return position types its purchase date becomes the database's current date.
            if (pos.Beleg.BelegTyp == BelegTyp.Ausgangsrechnung)
            {
                if (pos.VorgängerPosition.Beleg.BelegTyp == BelegTyp.Konsignationsrechnung)
                    objekt.EKP = pos.EinzelNettoEKP;
                if (pos.PositionsTyp != PositionsTyp.Retourebestellung && pos.PositionsTyp != PositionsTyp.Retoureeingang)
                    objekt.EinkaufsDatum = (ZephirDate) DbConnection.Current.GetDate();
                objekt.Save();
            }
            // A target place flagged as Zwischenlager, Reparaturlager, virtual or
            // Kundenkonsignationslager is taken directly; otherwise the place is inherited from an
            // earlier object.
            LagerPlatz zielLager = pos.ZielLager;
            if (zielLager != null && (zielLager.IsZwischenlager || zielLager.IsReparaturlager || zielLager.IstVirtuell || zielLager.IsKundenkonsignationsnlager))
            {
                Lagerplatz = zielLager;
            }
            else
            {
                IPositionsEinzelObjekt einzelObjekt = null;
                // For a Retoureauftrag source, the source itself supplies the place. Otherwise the
                // predecessor chain is walked from the source's predecessor and stops at the first
                // PositionsEinzelObjekt, at an object on a Rücknahmeauftrag document, or at null.
                if (BelegTypen.IstRetoureauftrag(objekt.Position.Beleg.BelegTyp))
                {
                    einzelObjekt = objekt;
                }
                else
                {
                    einzelObjekt = objekt.VorgängerObjekt;
                    while (!(einzelObjekt is PositionsEinzelObjekt) && einzelObjekt != null && !BelegTypen.IstRücknahmeauftrag(einzelObjekt.Position.Beleg.BelegTyp))
                        einzelObjekt = einzelObjekt.VorgängerObjekt;
                }
                if (einzelObjekt != null)
                {
                    // The document type matters only when the found object sits on the chaotic
                    // store's default place. Then Inventur uses the target place, Bestand uses the
                    // source's place, and any other type still uses the found place. With no
                    // object found, the source's place is used.
                    if (einzelObjekt.Lagerplatz == LagerManager.GetChaotischesLagerDefaultPlatz())
                    {
                        if (Pos.Beleg.BelegTyp == BelegTyp.Inventur)
                            Lagerplatz = Pos.ZielLager;
                        else if (Pos.Beleg.BelegTyp == BelegTyp.Bestand)
                            Lagerplatz = objekt.Lagerplatz;
                        else
                            Lagerplatz = einzelObjekt.Lagerplatz;
                    }
                    else
                        Lagerplatz = einzelObjekt.Lagerplatz;
                }
                else
                    Lagerplatz = objekt.Lagerplatz;
            }
            // Only a FolgePositionsObjekt source yields a predecessor ID. Its purchase object ID,
            // chosen by its own position type, goes into the predecessor column chosen by this
            // position's type.
            FolgePositionsObjekt folgePositionsObjekt = objekt as FolgePositionsObjekt;
            if (folgePositionsObjekt == null)
                return;
            if (folgePositionsObjekt.Position.PositionsTyp == PositionsTyp.Gebindeträger)
                VorgängerID = folgePositionsObjekt.EinkaufGebindeObjektID;
            else
                VorgängerID = folgePositionsObjekt.EinkaufArtikelObjektID;
        }

        /// <summary>
        /// Acts on the row only; Save is where Update is called on the row's table.
        /// </summary>
        public void Delete()
        {
            zdr.Delete();
        }

        public void Save()
        {
            zdr.Table.Update();
        }

        /// <summary>
        /// Returns an empty list unless this object belongs to a Gebindeträger position. Otherwise
        /// it collects, without duplicates, the Artikel purchase object IDs linked to this Gebinde
        /// purchase object in GebindeEinkaufArtikelObjektZuordnung. It returns those
        /// FolgePositionsObjekt entries of the given position whose EinkaufArtikelObjektID is among
        /// them, in that position's order. For example, linked IDs 5 and 7 against objects 5, 6 and
        /// 7 yield 5 and 7.
        /// </summary>
        public List<IPositionsEinzelObjekt> LadeArtikelObjekteAusGebindeObjekt(IArtikelPosition artikelposition)
        {
            List<IPositionsEinzelObjekt> list = new List<IPositionsEinzelObjekt>();
            if (Position.PositionsTyp != PositionsTyp.Gebindeträger)
                return list;
            FolgePositionsObjekt folgePositionsObjekt = this;
            string abfrage = "SELECT EinkaufArtikelObjektID AS ID FROM GebindeEinkaufArtikelObjektZuordnung " + "WHERE EinkaufGebindeObjektID = " + folgePositionsObjekt.EinkaufGebindeObjektID.ToString();
            List<int> objektIDs = new List<int>();
            using (IDataReaderEx resultReaderEx = DbConnection.Current.getResultReaderEx(abfrage))
            {
                while (resultReaderEx.Read())
                {
                    int objektID = resultReaderEx.GetInt32("ID");
                    if (!objektIDs.Contains(objektID))
                        objektIDs.Add(objektID);
                }
            }
            foreach (IPositionsEinzelObjekt einzelObjekt in artikelposition.EinzelObjekte)
            {
                if (einzelObjekt is FolgePositionsObjekt && objektIDs.Contains(((FolgePositionsObjekt) einzelObjekt).EinkaufArtikelObjektID))
                    list.Add(einzelObjekt);
            }
            return list;
        }

        /// <summary>
        /// True only when every listed identification property matches by ==, including the owning
        /// position and the computed predecessor object. Menge, Bezeichnung, Bemerkungen, the
        /// Gebinde order ID and the purchase object IDs take no part in the match.
        /// </summary>
        public bool EntsprichtIdentifikationsdaten(IPositionsEinzelObjekt vergleichsobjekt)
        {
            if (Charge == vergleichsobjekt.Charge && Artikel == vergleichsobjekt.Artikel && (EinkaufsDatum == vergleichsobjekt.EinkaufsDatum && EKP == vergleichsobjekt.EKP) && Geschäftspartner == vergleichsobjekt.Geschäftspartner && Hersteller == vergleichsobjekt.Hersteller && (HerstellungsDatum == vergleichsobjekt.HerstellungsDatum && MHD == vergleichsobjekt.MHD) && Lagerplatz == vergleichsobjekt.Lagerplatz && Lieferant == vergleichsobjekt.Lieferant && Position == vergleichsobjekt.Position && Serial == vergleichsobjekt.Serial && (VerfallsDatum == vergleichsobjekt.VerfallsDatum && Version == vergleichsobjekt.Version) && (Zeichnungsnummer == vergleichsobjekt.Zeichnungsnummer && BestellungArtikelObjektID == vergleichsobjekt.BestellungArtikelObjektID && VorgängerObjekt == vergleichsobjekt.VorgängerObjekt))
                return true;
            else
                return false;
        }
    }
}
