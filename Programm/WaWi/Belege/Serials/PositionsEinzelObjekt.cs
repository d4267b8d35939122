using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseLibrary;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Misc;

namespace WaWi.Belege.Serials
{
    using Geschäftspartner = WaWi.Geschäftspartner.Geschäftspartner;

    /// <summary>
    /// Einzelobjekt (Serie, Charge, Zeichnungsnummer) einer Auftrags-/Bestellposition, gespeichert in
    /// bestellungartikelobjekt (bei Gebindepositionen bestellunggebindeobjekt). Die Objekte der Folgebelege
    /// (FolgePositionsObjekt) verweisen über BestellungArtikelObjektID bzw. BestellungGebindeObjektID darauf und
    /// übernehmen Serie, Charge, Daten, Preis und Partner von hier.
    /// </summary>
    public class PositionsEinzelObjekt : IPositionsEinzelObjekt
    {
        private readonly ZephirDataRow zdr;
        private readonly IArtikelPosition pos;
        private decimal überführungsMenge;
        private ZephirDate mhd;
        private bool towerausgelagert;
        private int verkaufskonsignationskundeID;

        /// <summary>
        /// Objekt zu einer vorhandenen Zeile; es trägt sich in die Objektspalte der Zeile ein.
        /// </summary>
        public PositionsEinzelObjekt(IArtikelPosition Pos, ZephirDataRow ZDR)
        {
            pos = Pos;
            zdr = ZDR;
            zdr[zdr.ObjektIndex] = this;
            überführungsMenge = Menge;
        }

        /// <summary>
        /// Neues, leeres Objekt der Position: hängt eine Zeile an die Objekttabelle der Position an.
        /// </summary>
        public PositionsEinzelObjekt(IArtikelPosition Pos)
        {
            pos = Pos;
            zdr = ((BasisPositionsObjektCollection)pos.EinzelObjekte).SerialsTable.AddDataRow();
            if (IstGebinde)
                zdr["BestellungGebindePositionenID"] = pos.ID;
            else
            {
                zdr["BestellungArtikelPositionenID"] = pos.ID;
                if (pos.Artikel != null)
                    zdr["VariantenID"] = pos.Artikel.ID;
            }
            zdr[zdr.ObjektIndex] = this;
        }

        /// <summary>
        /// Neues Objekt der Position als Kopie von Quelle (Identifikationsdaten, Preis, Partner, Lagerplatz);
        /// die Menge ist die Überführungsmenge der Quelle.
        /// </summary>
        public PositionsEinzelObjekt(IArtikelPosition Pos, PositionsEinzelObjekt Quelle) : this(Pos)
        {
            Serial = Quelle.Serial;
            Charge = Quelle.Charge;
            Zeichnungsnummer = Quelle.Zeichnungsnummer;
            Version = Quelle.Version;
            Bezeichnung = Quelle.Bezeichnung;
            Bemerkungen = Quelle.Bemerkungen;
            EinkaufsDatum = Quelle.EinkaufsDatum;
            HerstellungsDatum = Quelle.HerstellungsDatum;
            VerfallsDatum = Quelle.VerfallsDatum;
            MHD = Quelle.MHD;
            EKP = Quelle.EKP;
            EtikettenProCharge = Quelle.EtikettenProCharge;
            HerstellerID = Quelle.HerstellerID;
            LieferantID = Quelle.LieferantID;
            Lagerplatz = Quelle.Lagerplatz;
            Menge = Quelle.ÜberführungsMenge;
            überführungsMenge = Menge;
        }

        private bool IstGebinde => pos != null && pos.PositionsTyp == PositionsTyp.Gebindeträger;

        public IArtikelPosition Position => pos;

        public Variante Artikel => pos.Artikel;

        /// <summary>
        /// Das Objekt der Auftrags-/Bestellposition ist der Anfang der Kette und hat keinen Vorgänger.
        /// </summary>
        public IPositionsEinzelObjekt VorgängerObjekt => null;

        public LagerPlatz LagerplatzVgPos => null;

        public int BestellungArtikelObjektID => IstGebinde ? 0 : zdr.GetNullsafeInt("BestellungArtikelObjektID", 0);

        public int BestellungGebindeObjektID => IstGebinde ? zdr.GetNullsafeInt("BestellungGebindeObjektID", 0) : 0;

        public decimal ÜberführungsMenge
        {
            get => überführungsMenge;
            set => überführungsMenge = value;
        }

        public Geschäftspartner Geschäftspartner => pos.Beleg.Geschäftspartner;

        public Lieferant Hersteller
        {
            get => HerstellerID != 0 ? new Lieferant(HerstellerID) : null;
            set => HerstellerID = value?.ID ?? 0;
        }

        public Lieferant Lieferant
        {
            get => LieferantID != 0 ? new Lieferant(LieferantID) : null;
            set => LieferantID = value?.ID ?? 0;
        }

        public Kunde Verkaufskonsignationskunde
        {
            get => verkaufskonsignationskundeID != 0 ? new Kunde(verkaufskonsignationskundeID) : null;
            set => verkaufskonsignationskundeID = value?.ID ?? 0;
        }

        public int VerkaufskonsignationskundeID
        {
            get => verkaufskonsignationskundeID;
            set => verkaufskonsignationskundeID = value;
        }

        public ZephirDate EinkaufsDatum
        {
            get => zdr.GetZephirDate("dateEinkauf");
            set => zdr["dateEinkauf"] = value?.Datum;
        }

        public ZephirDate HerstellungsDatum
        {
            get => zdr.GetZephirDate("dateHerstellung");
            set => zdr["dateHerstellung"] = value?.Datum;
        }

        public ZephirDate VerfallsDatum
        {
            get => zdr.GetZephirDate("dateVerfall");
            set => zdr["dateVerfall"] = value?.Datum;
        }

        /// <summary>
        /// bestellungartikelobjekt hat keine MHD-Spalte; das MHD gilt nur im Speicher und wird von den Objekten der
        /// Folgebelege (einkaufartikelobjekt.dateMHD) gespeichert.
        /// </summary>
        public ZephirDate MHD
        {
            get => mhd;
            set => mhd = value;
        }

        public bool Towerausgelagert
        {
            get => towerausgelagert;
            set => towerausgelagert = value;
        }

        public decimal EKP
        {
            get => zdr.GetNullsafeDecimal("fpEKP");
            set => zdr["fpEKP"] = value;
        }

        public decimal Menge
        {
            get => zdr.GetNullsafeDecimal("fpMenge");
            set => zdr["fpMenge"] = value;
        }

        public int EtikettenProCharge
        {
            get => zdr.GetNullsafeInt("EtikettenProCharge", 0);
            set => zdr["EtikettenProCharge"] = value;
        }

        public int HerstellerID
        {
            get => zdr.GetNullsafeInt("HerstellerID", 0);
            set => zdr["HerstellerID"] = value == 0 ? null : value;
        }

        public int LieferantID
        {
            get => zdr.GetNullsafeInt("LieferantID", 0);
            set => zdr["LieferantID"] = value == 0 ? null : value;
        }

        public int LagerplatzID
        {
            get => zdr.GetNullsafeInt("LagerplatzID", 0);
            set => zdr["LagerplatzID"] = value == 0 ? null : value;
        }

        /// <summary>
        /// Wie beim FolgePositionsObjekt: DB-NULL und die ID 0 bedeuten "kein Lagerplatz".
        /// </summary>
        public LagerPlatz Lagerplatz
        {
            get => LagerplatzID != 0 ? LagerManager.GetLagerPlatz(LagerplatzID) : null;
            set => LagerplatzID = value?.ID ?? 0;
        }

        public string Bemerkungen
        {
            get => zdr.GetNullsafeString("aBemerkungen");
            set => zdr["aBemerkungen"] = value;
        }

        public string Bezeichnung
        {
            get => zdr.GetNullsafeString("aBezeichnung");
            set => zdr["aBezeichnung"] = value;
        }

        public string Charge
        {
            get => zdr.GetNullsafeString("aCharge");
            set => zdr["aCharge"] = value;
        }

        public string Serial
        {
            get => zdr.GetNullsafeString("aSerial");
            set => zdr["aSerial"] = value;
        }

        public string Version
        {
            get => zdr.GetNullsafeString("aVersion");
            set => zdr["aVersion"] = value;
        }

        public string Zeichnungsnummer
        {
            get => zdr.GetNullsafeString("aZeichnungsnummer");
            set => zdr["aZeichnungsnummer"] = value;
        }

        // Wie beim FolgePositionsObjekt wird nur die Lagereinheit angezeigt.
        public string MengeEinkaufseinheitAnzeige => "";

        public string MengeLagereinheitAnzeige => Format.NKSMinAnzeige(Menge);

        public string MengePPSeinheitAnzeige => "";

        public void Delete()
        {
            zdr.Delete();
        }

        /// <summary>
        /// Schreibt die ganze Objekttabelle der Position.
        /// </summary>
        public void Save()
        {
            zdr.Table.Update();
        }

        /// <summary>
        /// Vergleicht wie FolgePositionsObjekt.EntsprichtIdentifikationsdaten; Menge und IDs außer
        /// BestellungArtikelObjektID zählen nicht.
        /// </summary>
        public bool EntsprichtIdentifikationsdaten(IPositionsEinzelObjekt vergleichsobjekt)
        {
            return Charge == vergleichsobjekt.Charge && Artikel == vergleichsobjekt.Artikel
                && EinkaufsDatum == vergleichsobjekt.EinkaufsDatum && EKP == vergleichsobjekt.EKP
                && Geschäftspartner == vergleichsobjekt.Geschäftspartner
                && Hersteller == vergleichsobjekt.Hersteller
                && HerstellungsDatum == vergleichsobjekt.HerstellungsDatum && MHD == vergleichsobjekt.MHD
                && Lagerplatz == vergleichsobjekt.Lagerplatz && Lieferant == vergleichsobjekt.Lieferant
                && Position == vergleichsobjekt.Position && Serial == vergleichsobjekt.Serial
                && VerfallsDatum == vergleichsobjekt.VerfallsDatum && Version == vergleichsobjekt.Version
                && Zeichnungsnummer == vergleichsobjekt.Zeichnungsnummer
                && BestellungArtikelObjektID == vergleichsobjekt.BestellungArtikelObjektID
                && VorgängerObjekt == vergleichsobjekt.VorgängerObjekt;
        }

        /// <summary>
        /// SQL für die Menge, die aus einem Objekt schon in Folgebelege überführt ist: Summe von fpMenge der Objekte
        /// in einkaufartikelobjekt (einkaufgebindeobjekt), die auf ObjektID verweisen. Für ein Objekt der
        /// Auftrags-/Bestellposition (Folgeobjekt = false) zählen die direkt daraus überführten Objekte (ohne eigenen
        /// Vorgänger), für ein Objekt eines Folgebelegs die Objekte mit ihm als Vorgänger. NurRechnung zählt nur
        /// Objekte in Rechnungsbelegen.
        /// </summary>
        public static string Mengenabfrage(bool Gebinde, bool NurRechnung, int ObjektID, bool Folgeobjekt)
        {
            string art = Gebinde ? "Gebinde" : "Artikel";
            string sql = "SELECT SUM(o.fpMenge) FROM einkauf" + art.ToLower() + "objekt o";
            if (NurRechnung)
            {
                IEnumerable<int> rechnungstypen = Enum.GetValues(typeof(BelegTyp)).Cast<BelegTyp>()
                    .Where(BelegTypen.IstRechnungsbeleg).Select(t => (int)t).Distinct();
                sql += " JOIN einkauf" + art.ToLower() + "positionen p ON p.Einkauf" + art + "PositionenID=o.Einkauf" + art + "PositionenID"
                    + " JOIN einkaufbeleg eb ON eb.BelegID=p.BelegID AND eb.BelegTyp IN (" + string.Join(",", rechnungstypen) + ")";
            }
            if (Folgeobjekt)
                sql += " WHERE o.Vorgaenger" + art + "ObjektID=" + ObjektID.ToString();
            else
                sql += " WHERE o.Bestellung" + art + "ObjektID=" + ObjektID.ToString() + " AND IFNULL(o.Vorgaenger" + art + "ObjektID,0)=0";
            return sql;
        }

        /// <summary>
        /// Höchstmenge, die aus Objekt noch in einen Beleg des Typs ZielTyp überführt werden kann: seine Menge abzüglich
        /// der schon überführten (bei Rechnungen nur der schon berechneten) Menge.
        /// </summary>
        public static decimal MaxÜberführungsmenge(IPositionsEinzelObjekt Objekt, BelegTyp ZielTyp)
        {
            bool gebinde = Objekt.Position != null && Objekt.Position.PositionsTyp == PositionsTyp.Gebindeträger;
            bool nurRechnung = BelegTypen.IstRechnungsbeleg(ZielTyp);
            FolgePositionsObjekt folgeobjekt = Objekt as FolgePositionsObjekt;
            int id = folgeobjekt != null
                ? (gebinde ? folgeobjekt.EinkaufGebindeObjektID : folgeobjekt.EinkaufArtikelObjektID)
                : (gebinde ? Objekt.BestellungGebindeObjektID : Objekt.BestellungArtikelObjektID);
            object überführt = DbConnection.Current.getScalar(Mengenabfrage(gebinde, nurRechnung, id, folgeobjekt != null));
            return überführt == null || überführt is DBNull ? Objekt.Menge : Objekt.Menge - Convert.ToDecimal(überführt);
        }
    }
}
