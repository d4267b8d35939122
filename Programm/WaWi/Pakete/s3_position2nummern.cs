/*
 * Links shipment positions to serial, batch and drawing numbers with their quantities, and
 * prepares moving a delivery or picking note into a loading. Sendung3Position2Nummer holds one
 * number set with quantity and best-before date. It is built from stock objects, packaging stock
 * records, database rows or copies, and it loads and saves rows of sendung3position2nummer.
 * MengenZuordnungen reads which quantities of a follow-up document position sit in which shipment
 * and loading, and sums the moved quantities per position. BelegVerladungÜbernahme checks a
 * document against a target shipment position, then caches per-position quantities, conversion
 * factors and number lists that callers fill and read; it writes nothing to the database itself.
 */
using DatabaseLibrary;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using WaWi.Artikel.Lagerverwaltung;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WaWi.Pakete
{
    public class Sendung3Position2Nummer
    {
        public string ZeichnNr;
        public string ChargenNr;
        public string SerienNr;
        /// <summary>
        /// Set only by the constructor taking a LagerEinzelobjekt; the other constructors leave it
        /// null.
        /// </summary>
        public LagerEinzelobjekt Leo;
        /// <summary>
        /// Filled by the packaging and stock-object constructors; the string-based and copy
        /// constructors leave it null.
        /// </summary>
        public LagerPlatz Lagerplatz;
        public decimal Menge;
        public int Sendung3PositionID;
        public ZephirDate MHD;
        /// <summary>
        /// Per-unit purchase price, set only by the packaging constructor; all other constructors
        /// leave it 0.
        /// </summary>
        public decimal EKP;
        /// <summary>
        /// kopiert die angegebene Nummer
        /// </summary>
        public Sendung3Position2Nummer(Sendung3Position2Nummer Src)
        {
            // Leo, Lagerplatz and EKP are not taken over, so the copy holds null for the first two
            // and 0 for EKP.
            SerienNr = Src.SerienNr;
            ChargenNr = Src.ChargenNr;
            ZeichnNr = Src.ZeichnNr;
            Menge = Src.Menge;
            Sendung3PositionID = Src.Sendung3PositionID;
            MHD = Src.MHD;
        }
        public Sendung3Position2Nummer(PackmittelLagerverwaltung Plv, ZephirDate MHD)
        {
            SerienNr = Plv.SerienNr;
            ChargenNr = Plv.ChargenNr;
            ZeichnNr = Plv.ZeichNr;
            Menge = Plv.Menge;
            Lagerplatz = Plv.Lagerplatz;
            // Divides the record's total price by its quantity; a quantity of 0 divides by 1
            // instead. Example: Gesamtpreis 12.50 and Menge 5 give 2.50, while Menge 0 leaves EKP
            // at 12.50.
            EKP = Plv.Gesamtpreis / (Menge != 0 ? Menge : 1);
            // ID 0 marks a number not yet bound to a stored position; Save overwrites it with the
            // real position ID.
            Sendung3PositionID = 0;
            this.MHD = MHD;
        }
        public Sendung3Position2Nummer(LagerEinzelobjekt Leo)
        {
            SerienNr = Leo.Serial;
            ChargenNr = Leo.Charge;
            ZeichnNr = Leo.Zeichnungsnummer;
            Menge = Leo.Menge;
            Sendung3PositionID = 0;
            this.Leo = Leo;
            MHD = Leo.MHD;
            // The location is looked up only for a positive ID, and any lookup error is swallowed,
            // which leaves Lagerplatz null.
            if (Leo.LagerplatzID > 0)
            {
                try { Lagerplatz = LagerManager.GetLagerPlatz(Leo.LagerplatzID); } catch { }
            }
        }
        /// <summary>
        /// neue Vecsendungsnummer mit leerem Lagerplatz
        /// </summary>
        public Sendung3Position2Nummer(string Sn, string Cn, string Zn, decimal Menge, int Sendung3PositionID, ZephirDate MHD)
        {
            SerienNr = Sn;
            ChargenNr = Cn;
            ZeichnNr = Zn;
            this.Menge = Menge;
            this.Sendung3PositionID = Sendung3PositionID;
            this.MHD = MHD;
        }
        public bool IsEmpty
        {
            get
            {
                // Counts as empty only when all three numbers equal "" exactly; a null number
                // compares unequal to "", so such an entry is not empty.
                return (SerienNr == "" && ChargenNr == "" && ZeichnNr == "");
            }
        }
        /// <summary>
        /// Serien-, Chargen- und Zeichnungsnummer gleich (beachtet die LPlatzID nicht)
        /// </summary>
        public bool IsNummernGleich(Sendung3Position2Nummer S3p2n)
        {
            // Compares the three strings by ordinal, case-sensitive equality; quantity, MHD, EKP
            // and location play no part.
            return (SerienNr == S3p2n.SerienNr && ChargenNr == S3p2n.ChargenNr && ZeichnNr == S3p2n.ZeichnNr);
        }
        /// <summary>
        /// Serien-, Chargen- und Zeichnungsnummer gleich (beachtet die LPlatzID nicht)
        /// </summary>
        public bool IsNummernGleich(WaWi.Belege.Serials.IPositionsEinzelObjekt Peo)
        {
            return (SerienNr == Peo.Serial && ChargenNr == Peo.Charge && ZeichnNr == Peo.Zeichnungsnummer);
        }
        public bool IsNummernGleich(PackmittelLagerverwaltung Plv)
        {
            // Same test against a packaging stock record, using its ZeichNr as the drawing number.
            return (SerienNr == Plv.SerienNr && ChargenNr == Plv.ChargenNr && ZeichnNr == Plv.ZeichNr);
        }
        /// <summary>
        /// With Zugeordnet true, reads numbers already stored for shipment positions that belong to
        /// the follow-up position. With false, reads the numbers from purchase objects joined to
        /// their order objects, with position ID 0. Entries where all three numbers are empty are
        /// dropped in both cases.
        /// </summary>
        public static List<Sendung3Position2Nummer> LadeNummern(int FolgeBelegPositionID, bool Zugeordnet)
        {
            List<Sendung3Position2Nummer> ret = new List<Sendung3Position2Nummer>();
            // The second query renames the order-object columns to the column names of
            // sendung3position2nummer, so that one reader loop serves both branches.
            string query = Zugeordnet ? @"SELECT spn.* FROM sendung3position2nummer spn JOIN sendung3position s3p ON s3p.sendung3positionid=spn.sendung3positionid AND s3p.einkaufartikelpositionenid="
                + FolgeBelegPositionID.ToString() :
               @"SELECT 0 AS sendung3positionid,bao.aserial AS aseriennummer,bao.acharge AS achargennummer, bao.azeichnungsnummer AS azeichnungsnummer,eao.fpmenge, eao.dateMHD FROM einkaufartikelobjekt eao JOIN bestellungartikelobjekt bao ON bao.bestellungartikelobjektid=eao.bestellungartikelobjektid AND eao.einkaufartikelpositionenid=" + FolgeBelegPositionID.ToString();
            using (IDataReaderEx R = DbConnection.Current.getResultReaderEx(query))
            {
                while (R.Read())
                {
                    Sendung3Position2Nummer s3p2n = new Sendung3Position2Nummer(R.GetString("aseriennummer"), R.GetString("achargennummer"), R.GetString("azeichnungsnummer"), R.GetDecimal("fpmenge"), R.GetInt32("sendung3positionid"), R.GetZephirDate("dateMHD"));
                    // Rows where all three numbers are empty are skipped and do not reach the
                    // caller.
                    if (!s3p2n.IsEmpty)
                        ret.Add(s3p2n);
                }
            }
            return ret;
        }
        /// <summary>  lädt aus der Datenbank alle  preexisting-Nummern der Sendungspositionen
        /// </summary>
        public static void LadeNummern(SortedList<int, Sendung3Position> Positionen)
        {
            // Reads the numbers of many positions with IN queries of at most 500 IDs each. Each
            // row is added to the Nummern list of the position whose ID it carries.
            string query;
            query = "SELECT * FROM sendung3position2nummer WHERE sendung3positionid IN (";
            string ids = "";
            for (int i = 0; i < Positionen.Count; i++)
            {
                ids += "," + Positionen.Keys[i].ToString();
                // Runs a query after every 500th ID and after the last one. Example: 1200
                // positions run three queries, with 500, 500 and 200 IDs. An empty list runs no
                // query at all.
                if ((i + 1) % 500 == 0 || i == Positionen.Count - 1)
                {
                    // Substring(1) strips the leading comma that every ID is prefixed with.
                    using (IDataReaderEx R = DbConnection.Current.getResultReaderEx(query + ids.Substring(1) + ")"))
                    {
                        while (R.Read())
                        {
                            Sendung3Position2Nummer s3p2n = new Sendung3Position2Nummer(
                                R.GetString("aseriennummer"),
                                R.GetString("achargennummer"),
                                R.GetString("azeichnungsnummer"),
                                R.GetDecimal("fpmenge"),
                                R.GetInt32("sendung3positionid"),
                                R.GetZephirDate("dateMHD"));
                            if (!s3p2n.IsEmpty)
                                Positionen[R.GetInt32("sendung3positionid")].Nummern.Add(s3p2n);
                        }
                    }
                    // Starts the next batch with an empty ID string.
                    ids = "";
                }
            }
        }
        /// <summary>
        /// Replaces every stored number row of the position inside one transaction: delete first,
        /// then insert each entry of Position.Nummern. An empty list therefore only deletes.
        /// </summary>
        public static void Save(Sendung3Position Position)
        {
            User U = User.Current;
            try
            {
                U.Datenbankverbindung.BeginTransaction_OBSOLETE();
                DbConnection.Current.nonquery("DELETE FROM sendung3position2nummer WHERE sendung3positionid=" + Position.ID);
                foreach (Sendung3Position2Nummer s3p2n in Position.Nummern)
                {
                    // Binds each in-memory number to the position, so the objects match what has
                    // been written.
                    s3p2n.Sendung3PositionID = Position.ID;
                    U.Datenbankverbindung.InsertValues(
                        "sendung3position2nummer",
                        new Parameter("sendung3positionid", Position.ID),
                        new Parameter("azeichnungsnummer", s3p2n.ZeichnNr),
                        new Parameter("achargennummer", s3p2n.ChargenNr),
                        new Parameter("aseriennummer", s3p2n.SerienNr),
                        new Parameter("fpmenge", s3p2n.Menge),
                        new Parameter("dateMHD", s3p2n.MHD));
                }
                U.Datenbankverbindung.Commit_OBSOLETE();
            }
            catch (Exception)
            {
                // On any failure the delete and any inserts made so far are rolled back, and the
                // exception is passed on.
                U.Datenbankverbindung.Rollback_OBSOLETE();
                throw;
            }
        }
    }
    public class MengenZuordnungen
    {
        public int Sendung3ID;
        public decimal Menge;
        public int Sendung3PositionID;
        public bool Geliefert;
        public int VerladungID;
        public long VerladungNummer;
        public string VollePositionsnummer;
        public string Sendung3Nummer;
        /// <summary>
        /// Private, so instances come only from GetZuordnungen.
        /// </summary>
        private MengenZuordnungen() { }
        /// <summary>
        /// Returns one entry per shipment position that belongs to the follow-up position, together
        /// with its shipment, loading, quantity and delivered flag.
        /// </summary>
        public static List<MengenZuordnungen> GetZuordnungen(int FolgeBelegPositionID)
        {
            List<MengenZuordnungen> ret = new List<MengenZuordnungen>();
            string query =
 @"SELECT s3p.avolleposition,s3p.sendung3positionid,s3.slbnummerpostfix,s3.sendung3id,v.verladungid, s3p.fpmengeinsendung,v.nummer,v.sendungsnummer,v.bgeliefert FROM sendung3position s3p JOIN sendung3 s3 ON s3p.einkaufartikelpositionenid=" + FolgeBelegPositionID.ToString() + " AND s3.sendung3id=s3p.sendung3id JOIN verladung v ON v.verladungid = s3.verladungid";
            // A follow-up position ID of 0 or less returns an empty list without querying.
            if (FolgeBelegPositionID > 0)
            {
                using (IDataReaderEx R = DbConnection.Current.getResultReaderEx(query))
                {
                    while (R.Read())
                    {
                        MengenZuordnungen mz = new MengenZuordnungen();
                        mz.Menge = R.GetDecimal("fpmengeinsendung");
                        mz.VerladungID = R.GetInt32("verladungid");
                        mz.VerladungNummer = R.GetInt64("nummer");
                        // The shipment number is the loading's shipment number times 100 plus the
                        // postfix, left-padded with zeros to 8 digits. Example: 1234 and postfix 5
                        // give 123405, which becomes "00123405". Longer results are kept as they
                        // are.
                        mz.Sendung3Nummer = (100 * R.GetInt32("sendungsnummer") + R.GetInt32("slbnummerpostfix")).ToString();
                        while (mz.Sendung3Nummer.Length < 8)
                        {
                            mz.Sendung3Nummer = "0" + mz.Sendung3Nummer;
                        }
                        mz.Sendung3PositionID = R.GetInt32("sendung3positionid");
                        mz.Sendung3ID = R.GetInt32("sendung3id");
                        mz.VollePositionsnummer = R.GetString("avolleposition");
                        // Only the value 1 counts as delivered; any other value gives false.
                        mz.Geliefert = (R.GetInt16("bgeliefert") == 1);
                        ret.Add(mz);
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// gibt Sortedlist mit der Folgebelegpositions-ID als Key und der Menge (in VKE) als Value zurück
        /// </summary>
        public static SortedList<int, decimal> InVerladungÜberführteMengenVKE(int Belegid)
        {
            SortedList<int, decimal> ret = new SortedList<int, decimal>();
            string query = "SELECT belegtyp FROM einkaufbeleg WHERE belegid=" + Belegid.ToString();
            using (IDataReaderEx R = DbConnection.Current.getResultReaderEx(query))
            {
                if (R.Read())
                {

                    if (WindowsControlLibrary.Belege.BelegTypen.IstHauptbeleg((WindowsControlLibrary.Belege.BelegTyp)R.GetInt32("belegtyp")))
                        query = @"SELECT SUM(sp.fpmengeinsendung) AS menge, p.bestellungartikelpositionenid AS id FROM sendung3position sp JOIN einkaufartikelpositionen e ON e.einkaufartikelpositionenid=sp.einkaufartikelpositionenid JOIN bestellungartikelpositionen p ON p.bestellungartikelpositionenid=e.bestellungartikelpositionenid AND p.bestellungid=" + Belegid.ToString() +
                    " GROUP BY p.bestellungartikelpositionenid";
                    else
                        query = @"SELECT SUM(sp.fpmengeinsendung) AS menge, e.einkaufartikelpositionenid AS id FROM sendung3position sp JOIN einkaufartikelpositionen e ON e.einkaufartikelpositionenid=sp.einkaufartikelpositionenid AND e.belegid=" + Belegid.ToString() +
               " GROUP BY e.einkaufartikelpositionenid";
                }
                else return ret;
            }
            using (IDataReaderEx R = DbConnection.Current.getResultReaderEx(query))
            {
                while (R.Read())
                {
                    // GROUP BY yields each ID once, so Add never meets a duplicate key.
                    ret.Add(R.GetInt32("id"), R.GetNullsafeDecimal("menge"));
                }
            }
            return ret;
        }
    }
    public class BelegVerladungÜbernahme
    {
        private IVersendungPosition ziel;
        private WaWi.Belege.Interfaces.IBeleg beleg;
        /// <summary>
        /// Mutable holder, so SetZuÜberführendeMenge can change a stored quantity in place without
        /// replacing the list entry.
        /// </summary>
        private class DecimalWrapper
        {
            public decimal Value;
            public DecimalWrapper(decimal Value)
            {
                this.Value = Value;
            }
        }
        private SortedList<int, DecimalWrapper> zuÜberführendeMengen = new SortedList<int, DecimalWrapper>();
        private SortedList<int, decimal> mengenInVerladungVKE;
        /// <summary>
        /// Both factor caches are always filled together, so a factor and its reciprocal are
        /// fetched from the catalogue only once per article.
        /// </summary>
        private Hashtable faktorLagerZuEk = new Hashtable();//int: LieferantenArtikelID, decimal: faktor
        private Hashtable faktorEkZuLager = new Hashtable();//int: LieferantenArtikelID, decimal: faktor
        /// <summary>
        /// Per follow-up position ID: numbers already in the loading (Alt) and numbers the caller
        /// collects for the move (Neu). Both are filled lazily.
        /// </summary>
        private SortedList<int, List<Sendung3Position2Nummer>> nummernInVerladungAlt = new SortedList<int, List<Sendung3Position2Nummer>>();
        private SortedList<int, List<Sendung3Position2Nummer>> nummernInVerladungNeu = new SortedList<int, List<Sendung3Position2Nummer>>();
        public BelegVerladungÜbernahme(WaWi.Belege.Interfaces.IBeleg Beleg, IVersendungPosition Ziel)
        {
            if (Beleg == null || Ziel == null)
            {
                throw new ZephirException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Beleg zu Verladung: Überführung von oder aus NULL-Objekt nicht möglich."));

            }
            // The business partner must match, unless the target shipment has customer ID 0, which
            // accepts any partner.
            if (Beleg.GeschäftspartnerID != Ziel.Sendung.SendungKundenID && Ziel.Sendung.SendungKundenID != 0)
            {
                throw new ZephirException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Beleg zu Verladung: Beleg und Verladung haben unterschiedliche Geschäftspartner."));

            }
            // Only delivery notes and picking notes are accepted as source documents.
            if (Beleg.BelegTyp != WindowsControlLibrary.Belege.BelegTyp.Lieferschein &&
                Beleg.BelegTyp != WindowsControlLibrary.Belege.BelegTyp.Rüstschein
                )
            {
                throw new ZephirException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Beleg zu Verladung: Es kann nur aus Liefer- oder Rüstscheinen übernommen werden."));
            }
            ziel = Ziel;
            beleg = Beleg;
            // The shipment quantities are read once here; later changes in the database are not
            // seen by this instance.
            mengenInVerladungVKE = MengenZuordnungen.InVerladungÜberführteMengenVKE(Beleg.ID);
        }
        /// <summary>
        /// der Lieferschein bzw. Rüstschein
        /// </summary>
        public WaWi.Belege.Interfaces.IBeleg Beleg
        {
            get
            {
                return beleg;
            }
        }
        /// <summary>
        /// Returns a fresh copy, so changes to the returned list do not reach the stored
        /// quantities.
        /// </summary>
        public SortedList<int, decimal> ZuÜberführendeMengen
        {
            get
            {
                SortedList<int, decimal> ret = new SortedList<int, decimal>();
                foreach (KeyValuePair<int, DecimalWrapper> kv in zuÜberführendeMengen)
                {
                    ret.Add(kv.Key, kv.Value.Value);
                }
                return ret;
            }
        }
        public string Sendungsnummer
        {
            get
            {
                return ziel.Sendung.ColNummer;
            }
        }
        /// <summary>Holt den EK-Faktor
        /// </summary>
        public decimal GetFaktorEkZuLager(int LieferantenArtikelID)
        {
            // ID 0 returns factor 1 without touching the catalogue or the caches.
            if (LieferantenArtikelID == 0) return 1;
            if (faktorEkZuLager.ContainsKey(LieferantenArtikelID))
            {
                return (decimal)faktorEkZuLager[LieferantenArtikelID];
            }
            else
            {
                // Fetches the factor once and stores it together with its reciprocal. Example: a
                // factor of 12 caches 12 and 1/12 (about 0.0833).
                decimal faktor = Artikel.Lieferantenkatalog.Lieferantenkatalog.GetFaktorEkZuLager(LieferantenArtikelID);
                faktorEkZuLager.Add(LieferantenArtikelID, faktor);
                faktorLagerZuEk.Add(LieferantenArtikelID, 1 / faktor);
                return faktor;
            }
        }
        /// <summary>
        /// Holt den EK-Faktor
        /// </summary>
        public decimal GetFaktorLagerZuEk(int LieferantenArtikelID)
        {
            if (LieferantenArtikelID == 0) return 1;
            if (faktorLagerZuEk.ContainsKey(LieferantenArtikelID))
            {
                return (decimal)faktorLagerZuEk[LieferantenArtikelID];
            }
            else
            {
                // Reads the same EK-to-stock factor as GetFaktorEkZuLager and returns its
                // reciprocal, filling both caches.
                decimal faktor = Artikel.Lieferantenkatalog.Lieferantenkatalog.GetFaktorEkZuLager(LieferantenArtikelID);
                faktorEkZuLager.Add(LieferantenArtikelID, faktor);
                faktorLagerZuEk.Add(LieferantenArtikelID, 1 / faktor);
                return 1 / faktor;
            }
        }
        /// <summary>
        /// gibt die Menge der Position innerhalb der Sendung zurück. 
        /// </summary>
        public decimal MengeInSendungenVKE(WaWi.Belege.Base.FolgeArtikelPosition Pos)
        {
            // Looks up the snapshot taken in the constructor by position ID; a position with
            // nothing in shipments yields 0.
            if (mengenInVerladungVKE.ContainsKey(Pos.ID))
            {
                return mengenInVerladungVKE[Pos.ID];
            }
            return 0;
        }
        /// <summary>
        /// gibt alle Nummern zurück, die bereits der aktuellen Ziel-Verladung zugeordnet sind.
        /// </summary>
        public List<Sendung3Position2Nummer> SchonÜberführteNummern(WaWi.Belege.Base.FolgeArtikelPosition Pos)
        {
            // Loads the stored numbers of the position on the first call only. Later calls return
            // the same list instance, so edits to it by the caller stay in the cache.
            if (!nummernInVerladungAlt.ContainsKey(Pos.ID))
            {
                nummernInVerladungAlt.Add(Pos.ID, Sendung3Position2Nummer.LadeNummern(Pos.ID, true));
            }
            return nummernInVerladungAlt[Pos.ID];
        }

        /// <summary>
        /// gibt alle nach Ausführen des Überführens an der aktuellen Ziel-Verlg zugeordnenten Serien-, Chargen- und Zeichnungsnummern und Mengen  zurück
        /// </summary>
        public List<Sendung3Position2Nummer> ZuÜberführendeNummern(WaWi.Belege.Base.FolgeArtikelPosition Pos)
        {
            // Creates an empty list on the first call and then always hands back that same
            // instance, which callers fill with the numbers to move.
            if (!nummernInVerladungNeu.ContainsKey(Pos.ID))
            {
                nummernInVerladungNeu.Add(Pos.ID, new List<Sendung3Position2Nummer>());
            }
            return nummernInVerladungNeu[Pos.ID];
        }

        /// <summary>
        /// Adds the quantity for a new position or overwrites the existing value in place.
        /// </summary>
        public void SetZuÜberführendeMenge(int Posid, decimal Menge)
        {
            if (zuÜberführendeMengen.ContainsKey(Posid))
            {
                zuÜberführendeMengen[Posid].Value = Menge;
            }
            else
            {
                zuÜberführendeMengen.Add(Posid, new DecimalWrapper(Menge));
            }
        }
        public bool TryGetValue(int Posid, out decimal Menge)
        {
            // Menge is 0 when the position is missing, so the return value is what separates a
            // missing position from a quantity explicitly set to 0.
            Menge = 0;
            DecimalWrapper dw;
            if (zuÜberführendeMengen.TryGetValue(Posid, out dw))
            {
                Menge = dw.Value;
                return true;
            }
            else return false;
        }
    }
}
