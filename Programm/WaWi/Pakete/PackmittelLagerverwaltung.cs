/*
 * Records stock movements of packaging material for shipment positions. Each movement first gets a
 * header row in packmittellagerentnahme. That row's generated ID is passed as the movement
 * reference to the general stock-out or stock-in routine, so lagerbewegung rows point back to it
 * through packmittelid. The static factory methods create these headers inside a transaction. The
 * objects they return, and those built by GetLagerBewegungen, expose the movement data, and most
 * getters load it lazily through LoadBewegung on first access. Static queries total net withdrawn
 * quantities and costs, and the nested VerladungLagerobjekt lets a shipment number entry stand in
 * as a stock object when packaging goes back into stock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;

namespace WaWi.Pakete
{
    using Artikel.Lagerverwaltung;
    using Geschäftspartner;

    public class PackmittelLagerverwaltung
    {
        #region Verladungslagerobjekt
        /// <summary>
        /// Adapts a Sendung3Position2Nummer to ILagerObjekt so that ErzeugeLagerrückgabe can pass
        /// returned packaging to the stock-in routine as an ordinary stock object.
        /// </summary>
        private class VerladungLagerobjekt : Artikel.Serials.ILagerObjekt
        {
            private decimal menge, vkp, ekp;
            private int lagerplatzID, etikettenProCharge, verkaufskonsignationskundeID;
            private string bezeichnung, bemerkungen, charge, serial, version, zeichnungsnummer;
            private bool towerausgelagert;
            private Kunde verkaufskonsignationskunde;
            private ZephirDate mhd;

            /// <summary>
            /// Copies quantity, purchase price, serial, batch and drawing number from the number
            /// entry. Description and remarks come from the caller. VKP, storage place ID, label
            /// count and consignment customer stay at their defaults until set.
            /// </summary>
            public VerladungLagerobjekt(Sendung3Position2Nummer S3p2n, string Bezeichnung, string Bemerkungen, ZephirDate MHD)
            {
                ekp = S3p2n.EKP;
                menge = S3p2n.Menge;
                bezeichnung = Bezeichnung;
                bemerkungen = Bemerkungen;
                serial = S3p2n.SerienNr;
                charge = S3p2n.ChargenNr;
                zeichnungsnummer = S3p2n.ZeichnNr;
                // Version starts as an empty string, not null, because the number entry has no
                // version.
                version = "";
                mhd = MHD;
            }

            /// <summary>
            /// This member and the others that return null, 0 or an empty string and discard
            /// assigned values give the returned object no supplier, manufacturer or dates, apart
            /// from MHD.
            /// </summary>
            [Obsolete("Wird von ILagerObjekt NICHT mehr verwendet, gibt stattdessen immer NULL zurück")]
            public LagerPlatz LagerplatzVgPos
            {
                get { return null; }
            }

            [Obsolete("Wird von ILagerObjekt NICHT mehr verwendet, gibt stattdessen immer NULL zurück")]
            public Lieferant Hersteller
            {
                get { return null; }
                set { }
            }

            [Obsolete("Wird von ILagerObjekt NICHT mehr verwendet, gibt stattdessen immer NULL zurück")]
            public Lieferant Lieferant
            {
                get { return null; }
                set { }
            }

            public WaWi.Geschäftspartner.Geschäftspartner Geschäftspartner
            {
                get { return null; }
            }

            public Kunde Verkaufskonsignationskunde
            {
                get { return verkaufskonsignationskunde; }
                set { verkaufskonsignationskunde = value; }
            }

            public ZephirDate EinkaufsDatum
            {
                get { return null; }
                set { }
            }

            public ZephirDate HerstellungsDatum
            {
                get { return null; }
                set { }
            }

            public ZephirDate MHD
            {
                get { return mhd; }
                set { mhd = value; }
            }

            public ZephirDate VerfallsDatum
            {
                get { return null; }
                set { }
            }

            public bool Towerausgelagert
            {
                get { return towerausgelagert; }
                set { towerausgelagert = value; }
            }

            public decimal EKP
            {
                get { return ekp; }
                set { ekp = value; }
            }


            public decimal Menge
            {
                get { return menge; }
                set { menge = value; }
            }


            public decimal VKP
            {
                get { return vkp; }
                set { vkp = value; }
            }

            public int EtikettenProCharge
            {
                get { return etikettenProCharge; }
                set { etikettenProCharge = value; }
            }


            public int HerstellerID
            {
                get { return 0; }
                set { }
            }


            public int LagerplatzID
            {
                get { return lagerplatzID; }
                set { lagerplatzID = value; }
            }


            public int LieferantID
            {
                get { return 0; }
                set { }
            }


            public int VerkaufskonsignationskundeID
            {
                get { return verkaufskonsignationskundeID; }
                set { verkaufskonsignationskundeID = value; }
            }


            public string Bemerkungen
            {
                get { return bemerkungen; }
                set { bemerkungen = value; }
            }

            public string Bezeichnung
            {
                get { return bezeichnung; }
                set { bezeichnung = value; }
            }


            public string Charge
            {
                get { return charge; }
                set { charge = value; }
            }

            public string MengeEinkaufseinheitAnzeige
            {
                get { return ""; }
            }

            public string MengeLagereinheitAnzeige
            {
                // Formats the stored quantity for display; the purchase and production unit
                // displays always return an empty string.
                get { return WindowsControlLibrary.Misc.Format.NKSMinAnzeige(Menge); }
            }

            public string MengePPSeinheitAnzeige
            {
                get { return ""; }
            }


            public string Serial
            {
                get { return serial; }
                set { serial = value; }
            }


            public string Version
            {
                get { return version; }
                set { version = value; }
            }


            public string Zeichnungsnummer
            {
                get { return zeichnungsnummer; }
                set { zeichnungsnummer = value; }
            }

        }
        #endregion

        private LagerPlatz lp;
        private bool einlagerung;
        private decimal menge, gesamtpreis;
        private int id, sendung3positionID, variantenID, verladungID;
        private string chargenNr,serienNr,zeichNr;
        /// <summary>
        /// DateTime.MaxValue means the movement data has not been loaded yet. The getters that test
        /// it call LoadBewegung on first use.
        /// </summary>
        private DateTime zeitpunkt = DateTime.MaxValue;

        /// <summary>
        /// Instances can only come from the static factory methods or GetLagerBewegungen, so id or
        /// the loaded fields are always set by one of them.
        /// </summary>
        private PackmittelLagerverwaltung()
        { }

        /// <summary>
        /// If LoadBewegung finds no movement row, zeitpunkt stays MaxValue, and every later access
        /// queries the database again.
        /// </summary>
        public DateTime Zeitpunkt
        {
            get 
            {
                if (zeitpunkt == DateTime.MaxValue)
                    LoadBewegung();                
                return zeitpunkt;
            }
        }

        /// <summary>
        /// Lagerplatz uses its own null check instead of the timestamp sentinel, so it can trigger
        /// a separate load even when the other fields are already filled.
        /// </summary>
        public LagerPlatz Lagerplatz
        {
            get
            {
                if (lp == null)
                    LoadBewegung();
                return lp;
            }
        }

        public bool Einlagerung
        {
            get 
            {
                if (zeitpunkt == DateTime.MaxValue)
                    LoadBewegung();
                return einlagerung; 
            }
        }

        public decimal Menge
        {
            get 
            {
                if (zeitpunkt == DateTime.MaxValue)
                    LoadBewegung();
                return menge; 
            }
        }

        public decimal Gesamtpreis
        {
            get 
            {
                if (zeitpunkt == DateTime.MaxValue)
                    LoadBewegung();
                return gesamtpreis; 
            }
        }

        public int ID
        {
            get { return id; }
        }

        public int Sendung3positionID
        {
            get { return sendung3positionID; }
        }

        public int VariantenID
        {
            get
            {
                if (zeitpunkt == DateTime.MaxValue)
                    LoadBewegung();
                return variantenID;
            }
        }

        public int VerladungID
        {
            get { return verladungID; }
        }

        /// <summary>
        /// ChargenNr and SerienNr also decide lazily by their own field being null, independently
        /// of the timestamp sentinel.
        /// </summary>
        public string ChargenNr
        {
            get
            {
                if (chargenNr == null)
                    LoadBewegung();
                return chargenNr;
            }
        }

        public string SerienNr
        {
            get
            {
                if (serienNr == null)
                    LoadBewegung();
                return serienNr;
            }
        }

        /// <summary>
        /// Not lazy: ZeichNr is only set by the factory methods or GetLagerBewegungen, never by
        /// LoadBewegung.
        /// </summary>
        public string ZeichNr
        {
            get { return zeichNr; }
        }

        /// <summary>
        /// Loads the first lagerbewegung row whose packmittelid equals this header's id, joined to
        /// the header for its stored total purchase price. Needs id to be set.
        /// </summary>
        private void LoadBewegung()
        {
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(
                "SELECT lb.fpmenge,lb.dateBewegdatum,lb.bbewegungtyp,lb.aseriennummer,lb.achargennummer,lb.variantenid,lb.lagerplatzid,p.* FROM lagerbewegung lb JOIN packmittellagerentnahme p ON p.packmittellagerentnahmeid=lb.packmittelid WHERE lb.packmittelid=" + id.ToString()))
            {
                if (reader.Read())
                {
                    // fpekpgesamt comes from the header columns selected through p.*.
                    gesamtpreis = reader.GetDecimal("fpekpgesamt");
                    chargenNr = reader.GetNullsafeString("achargennummer");
                    serienNr = reader.GetNullsafeString("aseriennummer");
                    // Movement type 1 is taken as a stock-in; any other value counts as a
                    // withdrawal.
                    einlagerung = reader.GetInt16("bbewegungtyp") == 1;
                    menge = reader.GetDecimal("fpmenge");
                    zeitpunkt = reader.GetDateTime("dateBewegdatum");
                    variantenID = reader.GetInt32("variantenid");
                    lp = LagerManager.GetLagerPlatz(reader.GetInt32("lagerplatzid"));
                }
            }
        }

        /// <summary>
        /// Moves every header row of the old position to the new position. The number of affected
        /// rows is not checked.
        /// </summary>
        public static void ÄnderePositionID(int AltPositionID, int NeuePositionID)
        {
            DbConnection.Current.nonquery(
                "UPDATE packmittellagerentnahme SET Sendung3PositionID=" + NeuePositionID.ToString() + " WHERE Sendung3PositionID=" + AltPositionID.ToString());
        }

        /// <summary>
        /// Hat Sendung3Position einen Artikel vom Typ VERPACKUNG, so kann dieser nicht aus der 
        /// Tabelle "SendungPosition3" ausgelagert werden. Für die Auslagerung einer Verpackung
        /// bzw. allgemein für Packmittel wurde in der 3 Version extra eine Tabelle namens 
        /// "packmittellagerentnahme" erzeugt.
        /// </summary>
        /// <param name="Pos">Verladungsposition</param>
        /// <param name="Leo">Lagerobjekt - wenn, dann mit Mengenunit Lager !!!</param>
        /// <param name="Menge">
        /// Falls Leo NULL ist, gibt man hier die conv. Menge bezogen auf 
        /// die Mengeneinheit des Artikels im Lager an.
        /// </param>
        /// <param name="Artikel">Muss angegeben werden, wenn Leo NULL ist, ansonsten NULL</param>
        /// <param name="Lp">Muss angegeben werden, wenn Leo NULL ist, ansonsten NULL</param>
        /// <returns>Liefert das erzeugte Objekt als Parameter zurück.</returns>
        public static PackmittelLagerverwaltung ErzeugeLagerentnahme(Sendung3Position Pos, Artikel.Lagerverwaltung.LagerEinzelobjekt Leo, decimal Menge,
            Artikel.Artikelstamm.Variante Artikel, LagerPlatz Lp, Lagerhaltungsstrategien LHS)
        {
            // The doc comment above describes the parameters. The result carries only id,
            // position, shipment and drawing number; the remaining getters fetch the rest lazily.
            DbConnection DBC = DbConnection.Current;
            PackmittelLagerverwaltung PLV = new PackmittelLagerverwaltung();

            PLV.verladungID = Pos.Sendung.Verladung.ID;
            PLV.sendung3positionID = Pos.ID;

            ArtikelObjekt AO = new ArtikelObjekt();
            AO.Artikel = Artikel;
            AO.LagerObjekt = Leo;
            AO.EKP = 0.0m;
            // Without Leo, the quantity and storage place come from the arguments. With Leo, both
            // come from the stock object, and the storage place is looked up by its LagerplatzID.
            if (Leo == null)
            {
                AO.Menge = Menge;
                AO.LagerPlatz = Lp;
                PLV.zeichNr = "";
            }
            else
            {
                AO.Menge = Leo.Menge;
                AO.LagerPlatz = LagerManager.GetLagerPlatz(Leo.LagerplatzID);
                PLV.zeichNr = Leo.Zeichnungsnummer;
            }

            // Both checks run before the transaction starts, so a rejected call writes nothing.
            // Only storage places whose area is of type Normal are accepted.
            if (AO.Menge < 0m) throw new ApplicationException(Sprachtools.Translate("Menge darf nicht negativ sein."));
            if (AO.LagerPlatz.LagerBereich.LagerTyp != LagerTyp.Normal)
                throw new ApplicationException(Sprachtools.Translate("Hilfslager dürfen nicht verwendet werden."));

            // The rollback flag is cleared only after a successful commit. Any exception from the
            // insert, the stock-out or the update rolls everything back in finally and is then
            // passed on to the caller.
            bool rollback = true;
            DBC.BeginTransaction_OBSOLETE();
            try
            {
                // The header must be inserted first, because GetBewegungsObjekt passes PLV.id as
                // the movement reference and the stock movements point to it.
                PLV.id = DBC.InsertValues_ID("packmittellagerentnahme", new Parameter[] {
                    new Parameter("Sendung3PositionID", PLV.sendung3positionID),
                    new Parameter("VerladungID", PLV.verladungID),
                    new Parameter("aZeichnungsnummer", PLV.zeichNr) });

                // The stock-out runs with LEOTyp.Bestand. Leo's MHD is passed when a stock object
                // is given, otherwise null.
                WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.Aus_lagern_AO(AO, null,
                    PLV.GetBewegungsObjekt(Pos.Sendung.Verladung.Nummer.ToString()), null, Option.Normal, LEOTyp.Bestand, (Leo == null ? null : Leo.MHD), LHS, false);

                // The cumulative purchase value that the stock-out computed is stored on the
                // header. GetEKPentnommen later sums it, and a return can reuse it as the price.
                DBC.nonquery("UPDATE packmittellagerentnahme SET fpEKPGesamt=" + DbTools.ValueToDBValue(AO.KummulierterEKPentnahme) +
                    " WHERE PackmittellagerentnahmeID=" + PLV.id.ToString());
                PLV.gesamtpreis = AO.KummulierterEKPentnahme;

                DBC.Commit_OBSOLETE();
                rollback = false;
            }
            finally
            {
                if (rollback)
                    DBC.Rollback_OBSOLETE();
            }

            return PLV;
        }

        /// <summary>
        /// Returns the quantity of one number entry to stock. Quantity, purchase price and storage
        /// place come from S3p2n, and the MHD comes from the position.
        /// </summary>
        public static PackmittelLagerverwaltung ErzeugeLagerrückgabe(Sendung3Position Pos, Sendung3Position2Nummer S3p2n, Lagerhaltungsstrategien LHS)
        {
            DbConnection DBC = DbConnection.Current;
            PackmittelLagerverwaltung PLV = new PackmittelLagerverwaltung();

            PLV.verladungID = Pos.Sendung.Verladung.ID;
            PLV.sendung3positionID = Pos.ID;

            ArtikelObjekt AO = new ArtikelObjekt();
            AO.Artikel = Pos.Artikel;
            // Wraps the number entry so the stock-in receives its serial, batch and drawing number
            // together with the article's description text and the position's MHD.
            AO.LagerObjekt = new VerladungLagerobjekt(S3p2n, Pos.Artikel.Bezeichnung, Pos.Artikel.Beschreibung, Pos.MHD);
            AO.EKP = S3p2n.EKP;
            AO.Menge = S3p2n.Menge;
            AO.LagerPlatz = S3p2n.Lagerplatz;
            PLV.zeichNr = S3p2n.ZeichnNr;

            if (AO.Menge < 0m) throw new ApplicationException(Sprachtools.Translate("Menge darf nicht negativ sein."));
            if (AO.LagerPlatz.LagerBereich.LagerTyp != LagerTyp.Normal)
                throw new ApplicationException(Sprachtools.Translate("Hilfslager dürfen nicht verwendet werden."));

            bool rollback = true;
            DBC.BeginTransaction_OBSOLETE();
            try
            {
                PLV.id = DBC.InsertValues_ID("packmittellagerentnahme", new Parameter[] {
                    new Parameter("Sendung3PositionID", PLV.sendung3positionID),
                    new Parameter("VerladungID", PLV.verladungID),
                    new Parameter("aZeichnungsnummer", PLV.zeichNr) });

                // Unlike a withdrawal, no cost is written back to the header, so fpEKPGesamt keeps
                // whatever value the insert gives it.
                Artikel.Lagerverwaltung.Lagerverwaltung.Ein_lagern_AO(AO, null,
                    PLV.GetBewegungsObjekt(Pos.Sendung.Verladung.Nummer.ToString()), null, Option.Normal, LEOTyp.Bestand, false, false, Pos.MHD, LHS, false);

                DBC.Commit_OBSOLETE();
                rollback = false;
            }
            finally
            {
                if (rollback)
                    DBC.Rollback_OBSOLETE();
            }

            return PLV;
        }

        /// <summary>
        /// Returns packaging to stock either from a stock object or from an explicit quantity,
        /// storage place and article.
        /// </summary>
        public static PackmittelLagerverwaltung ErzeugeLagerrückgabe(Sendung3Position Pos, Artikel.Serials.ILagerObjekt Leo, 
            decimal Menge, decimal Ekp, bool EkpÜbergeben, Artikel.Artikelstamm.Variante Artikel, LagerPlatz Lp, Lagerhaltungsstrategien LHS)
        {
            DbConnection DBC = DbConnection.Current;
            PackmittelLagerverwaltung PLV = new PackmittelLagerverwaltung();

            PLV.verladungID = Pos.Sendung.Verladung.ID;
            PLV.sendung3positionID = Pos.ID;

            ArtikelObjekt AO = new ArtikelObjekt();
            AO.Artikel = Artikel;
            AO.LagerObjekt = Leo;
            // Without EkpÜbergeben, the price is the net withdrawn cost of this position and
            // variant from GetEKPentnommen. It is narrowed to Lp when Lp is given, and taken over
            // all places when Lp is null (0).
            AO.EKP = (EkpÜbergeben ? Ekp : GetEKPentnommen(Pos.ID, Pos.VariantenID, (Lp == null ? 0 : Lp.ID)));
            if (Leo == null)
            {
                AO.Menge = Menge;
                AO.LagerPlatz = Lp;
                PLV.zeichNr = "";
            }
            else
            {
                AO.Menge = Leo.Menge;
                // The storage place is taken from Lp even when Leo is given, so Lp is needed in
                // both branches.
                AO.LagerPlatz = LagerManager.GetLagerPlatz(Lp.ID);
                PLV.zeichNr = Leo.Zeichnungsnummer;
            }

            if (AO.Menge < 0m) throw new ApplicationException(Sprachtools.Translate("Menge darf nicht negativ sein."));
            if (AO.LagerPlatz.LagerBereich.LagerTyp != LagerTyp.Normal)
                throw new ApplicationException(Sprachtools.Translate("Hilfslager dürfen nicht verwendet werden."));

            bool rollback = true;
            DBC.BeginTransaction_OBSOLETE();
            try
            {
                PLV.id = DBC.InsertValues_ID("packmittellagerentnahme", new Parameter[] {
                    new Parameter("Sendung3PositionID", PLV.sendung3positionID),
                    new Parameter("VerladungID", PLV.verladungID),
                    new Parameter("aZeichnungsnummer", PLV.zeichNr) });

                WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.Ein_lagern_AO(AO, null,
                    PLV.GetBewegungsObjekt(Pos.Sendung.Verladung.Nummer.ToString()), null, Option.Normal, LEOTyp.Bestand, false, false, (Leo == null ? null : Leo.MHD), LHS, false);

                DBC.Commit_OBSOLETE();
                rollback = false;
            }
            finally
            {
                if (rollback)
                    DBC.Rollback_OBSOLETE();
            }

            return PLV;
        }

        /// <summary>
        /// Builds the history reference for a movement: category VERLADUNG, the shipment number as
        /// text, this header's id and the shipping area. It must be called only after id has been
        /// assigned.
        /// </summary>
        private Artikel.Lagerverwaltung.Lagerhistory.Bewegungsobjekt GetBewegungsObjekt(string VerladungNummer)
        {
            return new Artikel.Lagerverwaltung.Lagerhistory.Bewegungsobjekt(Artikel.Lagerverwaltung.Lagerhistory.Bewegungsobjekt.VERLADUNG, VerladungNummer, 0, id, Artikel.Lagerverwaltung.Lagerhistory.Bewegungsbereich.Versand);
        }

        /// <summary>
        /// Sums movement quantities for one position and variant, optionally narrowed to one
        /// storage place when LpID is not 0. Entries subtract and withdrawals add. It totals the
        /// stored cost fpekpgesamt of the linked withdrawal rows.
        /// </summary>
        public static decimal GetEKPentnommen(int S3pID, int VarID, int LpID)
        {
            decimal EK = 0.0m;
            // Each joined movement row contributes the fpekpgesamt of its header row, filtered by
            // position and variant and, when LpID is not 0, by storage place.
            using (IDataReaderEx re = DbConnection.Current.getResultReaderEx(
                "SELECT lb.bbewegungtyp,lb.fpmenge,p.fpekpgesamt FROM lagerbewegung lb JOIN packmittellagerentnahme p ON p.packmittellagerentnahmeid=lb.packmittelid AND p.sendung3positionid=" +
                S3pID.ToString() + " AND lb.variantenid=" + VarID.ToString() + (LpID == 0 ? "" : " AND lb.lagerplatzid=" + LpID.ToString())))
            {
                // For example, a withdrawal header with 12.50 and a stock-in header with 4.00 give
                // 12.50 − 4.00 = 8.50.
                while (re.Read())
                    if (re.GetInt16("bbewegungtyp") == 1)
                        EK -= re.GetDecimal("fpekpgesamt");
                    else
                        EK += re.GetDecimal("fpekpgesamt");
            }
            return EK;
        }

        /// <summary>
        /// Returns the net quantity taken from stock for the position across all its packaging
        /// headers. An empty result gives 0.
        /// </summary>
        public static decimal GetEntnommeneMenge(Sendung3Position Position)
        {
            decimal Menge = 0.0m;
            using (IDataReaderEx re = DbConnection.Current.getResultReaderEx(
                "SELECT lb.bbewegungtyp,lb.fpmenge FROM lagerbewegung lb JOIN packmittellagerentnahme p ON p.packmittellagerentnahmeid=lb.packmittelid AND p.sendung3positionid=" + Position.ID.ToString()))
            {
                // Withdrawals add and stock-ins (type 1) subtract. For example, withdrawing 10 and
                // returning 3 gives 7.
                while (re.Read())
                    if (re.GetInt16("bbewegungtyp") == 1)
                        Menge -= re.GetDecimal("fpmenge");
                    else
                        Menge += re.GetDecimal("fpmenge");
            }
            return Menge;
        }

        /// <summary>
        /// Builds one object per movement row of the position, sorted by movement date, with every
        /// lazily loaded field already filled, so reading them does not query again.
        /// </summary>
        public static List<PackmittelLagerverwaltung> GetLagerBewegungen(Sendung3Position Position)
        {
            List<PackmittelLagerverwaltung> plv = new List<PackmittelLagerverwaltung>();

            IDataReaderEx reader = DbConnection.Current.getResultReaderEx(
                "SELECT lb.fpMenge,lb.dateBewegdatum,lb.bBewegungtyp,lb.aSeriennummer,lb.aChargennummer,lb.VariantenID,lb.LagerplatzID,p.* FROM lagerbewegung lb JOIN packmittellagerentnahme p ON p.PackmittellagerentnahmeID=lb.PackmittelID AND p.Sendung3positionID=" + Position.ID.ToString() + " ORDER BY lb.dateBewegdatum");
            // The try/finally disposes the reader the same way a using block would, even when a
            // row fails to convert.
            try
            {
                while (reader.Read())
                {
                    PackmittelLagerverwaltung pItem = new PackmittelLagerverwaltung();
                    pItem.gesamtpreis = reader.GetDecimal("fpekpgesamt");
                    pItem.zeichNr = reader.GetNullsafeString("azeichnungsnummer");
                    pItem.chargenNr = reader.GetNullsafeString("achargennummer");
                    pItem.serienNr = reader.GetNullsafeString("aseriennummer");
                    pItem.einlagerung = reader.GetInt16("bbewegungtyp") == 1;
                    pItem.menge = reader.GetDecimal("fpmenge");
                    pItem.zeitpunkt = reader.GetDateTime("dateBewegdatum");
                    pItem.variantenID = reader.GetInt32("variantenid");
                    pItem.lp = LagerManager.GetLagerPlatz(reader.GetInt32("lagerplatzid"));
                    plv.Add(pItem);
                }
            }
            finally
            {
                if (reader != null)
                    reader.Dispose();
            }

            return plv;
        }

        /// <summary>
        /// Gibt die VerladungsID zurück die zu der Entnahme gehört.
        /// </summary>
        /// <param name="PackmittelLagerentnahmeID">Kommt von der Variable SendungPosition2Nummer.PackmittelLagerentnahmeID</param>
        public static int GetVerladungID(int PackmittelLagerentnahmeID)
        {
            // Matches the argument against the movement's lagerbewegungid and reads the linked
            // header's VerladungID. Returns 0 when there is no row or the column is null.
            using (IDataReaderEx re = DbConnection.Current.getResultReaderEx(
                "SELECT p.VerladungID FROM packmittellagerentnahme p JOIN lagerbewegung l ON l.packmittelid=p.packmittellagerentnahmeid AND l.lagerbewegungid=" + PackmittelLagerentnahmeID.ToString()))
            {
                if (re.Read())
                    return re.GetNullsafeInt("VerladungID", 0);
            }
            return 0;
        }

        /// <summary>
        /// Fehler is always set to an empty string before the loop runs.
        /// </summary>
        public static decimal LagerentnahmeMitNummern(Sendung3Position Pos, out string Fehler)
        {
            Fehler = "";
            List<Sendung3Position2Nummer> lposn = new List<Sendung3Position2Nummer>();
            decimal GesMenge = 0.0m;

            // Entries whose numbers are equal according to IsNummernGleich are folded into one
            // earlier entry of lposn by adding their quantity. GesMenge adds up the quantity of
            // every entry.
            foreach (Sendung3Position2Nummer pos2nr in Pos.Nummern)
            {
                bool gefunden = false;
                // The search runs backwards, so an entry merges into the most recently collected
                // matching one, and the break stops after the first match.
                for (int i = lposn.Count - 1; i >= 0; i--)
                    if (lposn[i].IsNummernGleich(pos2nr))
                    {
                        lposn[i].Menge += pos2nr.Menge;
                        gefunden = true;
                        break;
                    }
                
                if (!gefunden)
                    lposn.Add(pos2nr);
                GesMenge += pos2nr.Menge;
            }
            return 0.0m;
        }

    }
}
