/*
 * Loads open positions of documents of type Auftrag from the database into a picking list, lets
 * the caller adjust per-position delivery quantities, and turns the checked positions of one
 * delivery address into a Rüstschein or Lieferschein. Auslesen fills the positionen dictionary,
 * keyed by position ID, through SelectErstellen, FromErstellen, WhereErstellen and
 * NeuePositionErstellen. Every derived ID list and quantity sum is recomputed on each access from
 * CheckedPositions, the positions whose IsChecked flag is set. The Mehrlieferung and
 * Minderlieferung methods shift Liefermenge between positions before documents are created.
 * VerkaufsbelegErzeugen runs inside a database transaction, needs Belegcontroller to be set first,
 * and on a negative-stock abort restores quantities, rolls back and records the reason in
 * AbortMessage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using Daten;
using FiBuModul.Steuerschlüssel;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Base;
using WaWi.Belege.BaseGUI;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Verkauf;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Geschäftspartner;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace WaWi.Belege.Kommissionierlisten
{
    /// <summary>
    /// Holds the filter values given to the constructor, the positions read for them and the list
    /// of affected documents. Positions are added with Dictionary.Add, so one instance serves one
    /// reading run: a second Auslesen on the same instance would meet the same position IDs again
    /// and Add would throw.
    /// </summary>
    public class Kommissionierliste
    {
        #region Variablen

        /// <summary>
        /// Optional filters: a null kunde, artikel, datumVon or datumBis leaves that condition out
        /// of WhereErstellen.
        /// </summary>
        private Kunde kunde;
        private Variante artikel;
        private ZephirDate datumBis;
        private ZephirDate datumVon;
        /// <summary>
        /// All read positions keyed by ArtikelpositionID, the BestellungArtikelPositionenID of the
        /// row. Nothing in this class removes entries, so unchecked positions stay available for
        /// the later passes of the surplus distribution.
        /// </summary>
        private Dictionary<int, KommissionierlistenPosition> positionen;
        /// <summary>
        /// Set by VerkaufsbelegErzeugen to the position currently being transferred, so after a
        /// negative-stock abort it refers to the position that failed.
        /// </summary>
        private KommissionierlistenPosition aktPosition;
        private WaWiEinrichtung.WaWiEinrichtung einrichtung;
        private User user;
        private DbConnection dbConn;
        /// <summary>
        /// Documents the caller registers through BetroffeneBelege; NeueAuftragspositionEinfügen
        /// takes its target document from here and DatensatzsperrenAufheben leaves edit mode on
        /// each of them.
        /// </summary>
        private List<IBeleg> betroffeneBelege;
        /// <summary>
        /// Creates the Rüstschein or Lieferschein in VerkaufsbelegErzeugen and is handed to the
        /// Komplettüberführung; it has to be set through Belegcontroller before either is used,
        /// because Erzeuge_Beleg is called on it without a null check.
        /// </summary>
        private BelegController belegcontroller;
        private Token token;
        /// <summary>
        /// Collects abort reasons from VerkaufsbelegErzeugen; successive aborts are separated by
        /// '#'. It starts empty and keeps growing until the caller resets it through AbortMessage.
        /// </summary>
        private string abortMessage;

        #endregion Variablen

        #region Konstruktoren

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="Kunde"></param>
        /// <param name="Artikel"></param>
        public Kommissionierliste(Kunde Kunde, Variante Artikel, ZephirDate DatumVon, ZephirDate DatumBis, Token Token)
        {
            // Stores the filters as given; each of them may be null. The current user and database
            // connection are captured once here, so the queries and transactions of this instance
            // run on the connection that was current at construction.
            kunde = Kunde;
            artikel = Artikel;
            datumVon = DatumVon;
            datumBis = DatumBis;
            positionen = new Dictionary<int, KommissionierlistenPosition>();
            user = User.Current;
            dbConn = DbConnection.Current;
            token = Token;
            abortMessage = string.Empty;
        }

        #endregion Konstruktoren

        #region Properties

        public BelegController Belegcontroller { get { return belegcontroller; } set { belegcontroller = value; } }
        /// <summary>
        /// Distinct article IDs of the checked positions, in the order they are first met; for
        /// example checked positions for articles 7, 3, 7 give [7, 3]. Built anew on each access,
        /// so it reflects later changes of the check marks.
        /// </summary>
        public List<int> ArtikelIdList
        {
            get
            {
                List<int> artikelidlist = new List<int>();
                foreach (KommissionierlistenPosition position in CheckedPositions.Values)
                {
                    if (!artikelidlist.Contains(position.ArtikelID))
                    {
                        artikelidlist.Add(position.ArtikelID);
                    }
                }
                return artikelidlist;
            }
        }

        /// <summary>
        /// Distinct document IDs of the checked positions, built the same way as ArtikelIdList.
        /// </summary>
        public List<int> BelegIdList
        {
            get
            {
                List<int> belegidlist = new List<int>();
                foreach (KommissionierlistenPosition position in CheckedPositions.Values)
                {
                    if (!belegidlist.Contains(position.BelegID))
                    {
                        belegidlist.Add(position.BelegID);
                    }
                }
                return belegidlist;
            }
        }

        /// <summary>
        /// Created on first access and then kept; the same list instance is returned every time, so
        /// callers add documents to it directly.
        /// </summary>
        public List<IBeleg> BetroffeneBelege
        {
            get
            {
                if (betroffeneBelege == null)
                {
                    betroffeneBelege = new List<IBeleg>();
                }
                return betroffeneBelege;
            }
        }

        /// <summary>
        /// Distinct customer IDs of the checked positions; GetKundeFürÜberführung and
        /// ÜberprüfeKundenZahl decide by its count.
        /// </summary>
        public List<int> KundenIdList
        {
            get
            {
                List<int> kundenidlist = new List<int>();
                foreach (KommissionierlistenPosition position in CheckedPositions.Values)
                {
                    if (!kundenidlist.Contains(position.KundenID))
                    {
                        kundenidlist.Add(position.KundenID);
                    }
                }
                return kundenidlist;
            }
        }

        /// <summary>
        /// Distinct delivery address IDs exactly as stored on the checked positions, without the
        /// equality merge of LiefAnIdListzumVergleich; once that property has run, merged positions
        /// carry the surviving ID and appear under it here.
        /// </summary>
        public List<int> LiefAnIdList
        {
            get
            {
                List<int> liefanidlist = new List<int>();
                foreach (KommissionierlistenPosition position in CheckedPositions.Values)
                {
                    if (!liefanidlist.Contains(position.LiefAnschrID))
                    {
                        liefanidlist.Add(position.LiefAnschrID);
                    }
                }
                return liefanidlist;
            }
        }

        /// <summary>
        /// Distinct delivery addresses where addresses judged equal by LieferanschriftenGleich
        /// count as one. Reading this property changes data: a position whose address equals one
        /// already listed gets the listed ID written into LiefAnschrID, so later grouping by
        /// address merges them. Example: checked positions with addresses 5, 7, 5 where 7 equals 5
        /// give [5], and the second position's LiefAnschrID becomes 5.
        /// </summary>
        public List<int> LiefAnIdListzumVergleich
        {
            get
            {
                List<int> liefanidlist = new List<int>();
                bool treffer = true;
                bool treffer2 = true;
                foreach (KommissionierlistenPosition position in CheckedPositions.Values)
                {
                    //Vgl mit jeder Position
                    //wenn noch nicht in Liste dann hinzufügen
                    treffer2 = true;
                    // Compares the current position with every address collected so far; an exact
                    // ID match or an equal address keeps it from being added.
                    foreach (int liefanid in liefanidlist)
                    {
                        // treffer stays true only while the list is still empty, so the first
                        // position's address is always added. treffer2 is reset to true per
                        // position and set to false when the position matches an address already
                        // in the list.
                        treffer = false;
                        Lieferanschrift liefan = null;
                        if (liefanid != position.LiefAnschrID)
                        {
                            // Two Lieferanschrift objects are built by ID for each comparison of
                            // different IDs, so the work grows with the number of positions times
                            // the number of listed addresses.
                            Lieferanschrift liefanbasis = new Lieferanschrift(liefanid);
                            liefan = new Lieferanschrift(position.LiefAnschrID);
                            //Übereinstimmung Vdacode
                            //Übereinstimmung Kundennr
                            if (liefanbasis.LieferanschriftenGleich(liefan))
                            {
                                // The position now points at the listed address; later iterations,
                                // LiefAnIdList and GetArtikelMenge all see this rewritten ID.
                                position.LiefAnschrID = liefanid;
                                treffer2 = false;
                            }
                        }
                        else
                        {
                            treffer2 = false;
                        }
                    }

                    if (treffer == true) liefanidlist.Add(position.LiefAnschrID);
                    else if (treffer2 == true)
                    {
                        liefanidlist.Add(position.LiefAnschrID);
                    }
                }
                return liefanidlist;
            }
        }

        /// <summary>
        /// Packing plan assignments per checked article, loaded afresh on every access with one
        /// Variante.Load and one PackplanZuordnung.Load per distinct article ID.
        /// </summary>
        public Dictionary<int, List<PackplanZuordnung>> PackplanZuordnungen
        {
            get
            {
                //aus Artikelids holen
                Dictionary<int, List<PackplanZuordnung>> dic = new Dictionary<int, List<PackplanZuordnung>>();
                foreach (int artikelid in ArtikelIdList)
                {
                    if (!(dic.ContainsKey(artikelid)))
                    {
                        List<PackplanZuordnung> pl = PackplanZuordnung.Load(Variante.Load(artikelid));
                        dic.Add(artikelid, pl);
                    }
                }
                return dic;
            }
        }

        public Token Token
        {
            get
            {
                return token;
            }
        }

        /// <summary>
        /// Kunde der Kundenliste
        /// </summary>
        public Kunde Kunde
        {
            get
            {
                return kunde;
            }
        }

        /// <summary>
        /// Artikel der Kundenliste
        /// </summary>
        public Variante Artikel
        {
            get
            {
                return artikel;
            }
        }

        /// <summary>
        /// Enddatum der Kundenliste
        /// </summary>
        public ZephirDate DatumBis
        {
            get
            {
                return datumBis;
            }
        }

        /// <summary>
        /// Startdatum der Kundenliste
        /// </summary>
        public ZephirDate DatumVon
        {
            get
            {
                return datumVon;
            }
        }

        /// <summary>
        /// Positionen der Kundenliste
        /// </summary>
        public Dictionary<int, KommissionierlistenPosition> Positionen
        {
            get
            {
                if (positionen == null)
                {
                    positionen = new Dictionary<int, KommissionierlistenPosition>();
                }
                return positionen;
            }
        }

        /// <summary>
        /// Die aktuelle ausgewählte Position
        /// </summary>
        public KommissionierlistenPosition AktPosition
        {
            get
            {
                return aktPosition;
            }
        }

        /// <summary>
        /// AKtuell ausgewählte Positionen
        /// </summary>
        public Dictionary<int, KommissionierlistenPosition> CheckedPositions
        {
            // Builds a new dictionary of the positions with IsChecked set, keyed like Positionen,
            // on every access. The dictionary is a copy but the position objects are shared, so
            // Liefermenge changes made through it land in Positionen too. Many members call it,
            // some more than once per call, and each call rescans all positions.
            get
            {
                Dictionary<int, KommissionierlistenPosition> ls = new Dictionary<int, KommissionierlistenPosition>();
                foreach (KommissionierlistenPosition position in Positionen.Values)
                {
                    if (position.IsChecked)
                    {
                        ls.Add(position.ArtikelpositionID, position);
                    }
                }
                return ls;
            }
        }

        /// <summary>
        /// Einrichtung
        /// </summary>
        public WaWiEinrichtung.WaWiEinrichtung Einrichtung
        {
            // Loaded once through GetEinrichtung on first access and then reused for the lifetime
            // of this instance.
            get
            {
                if (einrichtung == null)
                {
                    einrichtung = WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung();
                }

                return einrichtung;
            }
        }

        public string AbortMessage { get { return abortMessage; } set { abortMessage = value; } }

        #endregion Properties

        #region Methoden

        /// <summary>
        /// Inhalte der Kundenliste auslesen
        /// </summary>
        public void Auslesen(IProgressDialog dlg)
        {
            // The four parts are built separately so the count query can reuse FROM and WHERE
            // without the column list and ORDER BY; both queries therefore select the same rows.
            string selectstatement = SelectErstellen();
            string fromstatement = FromErstellen();
            string wherestatement = WhereErstellen();
            string orderstatement = OrderByErstellen();
            string anzstatement = selectstatement + fromstatement + wherestatement + orderstatement;

            try
            {
                // The count only sizes the progress increment; it is parsed with int.Parse from
                // the text that gettext returns.
                int anzds = int.Parse(dbConn.gettext("SELECT COUNT(bap.BestellungArtikelPositionenID) " + fromstatement + wherestatement));

                using (IDataReaderEx RD = dbConn.getResultReaderEx(anzstatement))
                {
                    // Positions read before a failure or a user abort stay in positionen; the
                    // failure is rethrown below with a translated prefix and the original
                    // exception as inner exception.
                    ErstellePosition(RD, dlg, anzds);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Auslesen der Auftragspositionen\n\n\r") + ex.Message, ex);
            }
        }

        /// <summary>
        /// True as soon as one checked position belongs to the given document; the BelegID is read
        /// through the position's Artikelposition, not from the BelegID stored on the position.
        /// </summary>
        public bool BelegpositionChecked(int Belegid)
        {
            foreach (KommissionierlistenPosition position in CheckedPositions.Values)
            {
                if (position.Artikelposition.BelegID == Belegid)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Third pass of MehrlieferungBestehendePositionenAnpassen: for each open order position ID
        /// not yet in the list, it reads that single row, adds it to positionen through
        /// NeuePositionErstellen and fills it up to its Restbedarf from Differenz. IDs already in
        /// Positionen are skipped because the earlier passes handled them and a second Add with the
        /// same key would throw. Returns the amount no position could take.
        /// </summary>
        public decimal BestehendeAuftragspositionenEinfügen(List<int> Posidlist, decimal Differenz)
        {
            try
            {
                string vdacode;
                foreach (int posid in Posidlist)
                {
                    // Stops as soon as the whole surplus is placed, leaving the remaining IDs
                    // unread.
                    if (Differenz == 0) break;
                    string idstatement;
                    if (!Positionen.ContainsKey(posid))
                    {
                        // Only the ID restricts this query; the customer, article and date filters
                        // of WhereErstellen do not apply to rows added here.
                        idstatement = SelectErstellen() + FromErstellen() +
                                          " WHERE BestellungArtikelPositionenID = " + posid.ToString();

                        using (IDataReaderEx RD = dbConn.getResultReaderEx(idstatement))
                        {
                            if (RD.Read())
                            {
                                vdacode = VdaCodeAuslesen(RD);
                                KommissionierlistenPosition position = NeuePositionErstellen(RD, vdacode);

                                if (position != null)
                                {
                                    Differenz = MehrLieferungDifferenzAnpassen(posid, position, Posidlist, Differenz);
                                }
                            }
                        }
                    }
                }
                return Differenz;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Fehler beim Auslesen der Auftragspositions-IDs:\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Calls LeaveEditmode on every document in BetroffeneBelege; the list itself is kept.
        /// </summary>
        public void DatensatzsperrenAufheben()
        {
            foreach (IBeleg beleg in BetroffeneBelege)
            {
                beleg.LeaveEditmode();
            }
        }

        /// <summary>
        /// Reads every row of the open reader; each row advances the progress increment once,
        /// including rows NeuePositionErstellen rejects for null keys, so the increment matches the
        /// count query.
        /// </summary>
        private void ErstellePosition(IDataReaderEx RD, IProgressDialog Dlg, int Anzds)
        {
            using (IProgressIncrement inc = Dlg.UseIncrement(Anzds, Sprachtools.Translate("Auftragspositionen"), Sprachtools.Translate("werden ausgelesen"), 0))
            {
                string vdacode;
                while (RD.Read())
                {
                    // On abort the method returns early; rows read so far remain in positionen and
                    // the caller's using block disposes the reader.
                    if (Dlg.HasAborted)
                    {
                        return;
                    }
                    inc.BeginIncrement();
                    vdacode = VdaCodeAuslesen(RD);
                    NeuePositionErstellen(RD, vdacode);
                }
            }
        }

        /// <summary>
        /// Shared by the count, list and single-row queries so all of them see the same joins. The
        /// inner joins drop positions lacking a delivery address, variant, base article or sales
        /// unit; the contact is joined with LEFT JOIN, so Werk may be NULL.
        /// </summary>
        private string FromErstellen()
        {
            return " FROM bestellungartikelpositionen bap JOIN Einkaufbeleg b ON bap.BestellungID=b.BelegID JOIN bestellunglieferanschriften bla ON bap.LieferanschriftID = bla.BestellungLieferanschriftenID LEFT JOIN ansprechpartner ansp ON ansp.AnspID = bla.AnsprechpartnerID JOIN varianten va ON bap.ArtikelID = va.VariantenID JOIN basisartikel ba ON va.BasisArtikelID = ba.BasisArtikelID JOIN ppseinheit eh ON eh.EinheitID=ba.VkEinheitID";
        }

        /// <summary>
        /// Sum of Liefermenge over the checked positions of the article at the given address; for
        /// example two such positions with 4 and 6 give 10, and no match gives 0. Positions merged
        /// by LiefAnIdListzumVergleich count under the surviving address ID.
        /// </summary>
        public decimal GetArtikelMenge(int ArtikelID, int LiefansID)
        {
            decimal sum = new decimal();
            foreach (KommissionierlistenPosition koli in GetCheckedPositionsByArtikelID(ArtikelID))
            {
                if (koli.LiefAnschrID == LiefansID)
                {
                    sum += koli.Liefermenge;
                }
            }
            return sum;
        }

        /// <summary>
        /// Looks the article up in a freshly built PackplanZuordnungen; pl stays null when the
        /// article is not among the checked positions.
        /// </summary>
        internal List<PackplanZuordnung> GetArtikelPackplanZuordnung(int ArtikelID)
        {
            //PackplanZuordnung liste zurückgeben
            List<PackplanZuordnung> pl = null;
            PackplanZuordnungen.TryGetValue(ArtikelID, out pl);
            return pl;
        }

        /// <summary>
        /// Liefert einen Beleg aus der Liste der betroffenen Belege
        /// mit der übergebenen ID zurück (oder null)
        /// </summary>
        /// <param name="Belegid"></param>
        /// <returns></returns>
        public IBeleg GetBetroffenenBeleg(int Belegid)
        {
            // Linear search; the first document with a matching ID wins, and null means the
            // document was never added to BetroffeneBelege.
            foreach (IBeleg beleg in BetroffeneBelege)
            {
                if (beleg.ID == Belegid)
                {
                    return beleg;
                }
            }
            return null;
        }

        /// <summary>
        /// Checked positions of one article in CheckedPositions order; basis for the per-address
        /// and per-storage sums.
        /// </summary>
        public List<KommissionierlistenPosition> GetCheckedPositionsByArtikelID(int ArtikelID)
        {
            List<KommissionierlistenPosition> ls = new List<KommissionierlistenPosition>();
            foreach (KommissionierlistenPosition position in CheckedPositions.Values)
            {
                if (position.ArtikelID == ArtikelID)
                {
                    ls.Add(position);
                }
            }
            return ls;
        }

        public List<KommissionierlistenPosition> GetCheckedPositionsByArtikelLiefanschriftID(int ArtikelID, int LiefansID)
        {
            List<KommissionierlistenPosition> ls = new List<KommissionierlistenPosition>();
            foreach (KommissionierlistenPosition position in GetCheckedPositionsByArtikelID(ArtikelID))
            {
                if (position.LiefAnschrID == LiefansID)
                {
                    ls.Add(position);
                }
            }
            return ls;
        }

        /// <summary>
        /// Compares the BelegID stored on the position itself, unlike BelegpositionChecked.
        /// </summary>
        public List<KommissionierlistenPosition> GetCheckedPositionsByBelegID(int BelegID)
        {
            List<KommissionierlistenPosition> ls = new List<KommissionierlistenPosition>();
            foreach (KommissionierlistenPosition position in CheckedPositions.Values)
            {
                if (position.BelegID == BelegID)
                {
                    ls.Add(position);
                }
            }
            return ls;
        }

        /// <summary>
        /// Liefert ggf. den Kunden der Aufträge zurück als Parameter der Überführung
        /// </summary>
        /// <returns></returns>
        public Kunde GetKundeFürÜberführung()
        {
            // Only a single customer among the checked positions yields a Kunde, built by ID; with
            // zero or several customers the result is null. Example: customers 12, 12 give Kunde
            // 12; customers 12, 15 give null.
            return KundenIdList.Count != 1 ? null : new Kunde(KundenIdList[0]);
        }

        /// <summary>
        /// Wenn der Artikel ein Bestandsartikel ist, so wird die max. Überführungsmenge geliefert.
        /// Wenn der Artikel KEIN Bestandsartikel ist, so wird die Überführungsmenge als max. Überführungsmenge geliefert.
        /// </summary>
        /// <param name="Überführungsmenge"></param>
        /// <param name="Artikel"></param>
        /// <param name="LP"></param>
        /// <returns></returns>
        private decimal GetMaximaleÜberführungeMengeProLagerplatzByArtikel(decimal Überführungsmenge,
                                                                                          Variante Artikel,
                                                                                          LagerPlatz LP)
        {
            // A null article yields 0; an article without stock keeping returns the requested
            // quantity, so the caller's comparison never flags it; otherwise the available stock
            // of the article at the storage place from Lagerplanung is the limit.
            decimal vbest = new decimal();
            if (Artikel == null)
            {
                return vbest;
            }
            if (!Artikel.BasisArtikel.Bestandführung)
            {
                return Überführungsmenge;
            }
            vbest = Lagerplanung.VerfügbarerLagerbestand(Artikel.ID, LP);
            return vbest;
        }

        /// <summary>
        /// Number of packing units needed, rounded up: 25 units with 10 per pack give ceiling(2.5)
        /// = 3. A pack size of 0 returns 0 instead of dividing by zero; Convert.ToInt32 throws
        /// OverflowException when the result lies outside the int range.
        /// </summary>
        public int GetPackplanAnzahl(decimal ArtikelmengeListe, decimal ArtikelmengePackplan)
        {
            if (ArtikelmengePackplan == 0) return 0;
            return Convert.ToInt32(Math.Ceiling(ArtikelmengeListe / ArtikelmengePackplan));
        }

        /// <summary>
        /// Sums Liefermenge of the checked positions per target storage place (ZielLager);
        /// positions without one are left out. Example: two positions to the same place with 4 and
        /// 6 give one entry of 10. For an article without stock keeping the result is empty, so
        /// PrüfeArtikelAufNegativenLagerbestand finds nothing to check. Grouping depends on how
        /// LagerPlatz compares as a dictionary key.
        /// </summary>
        private Dictionary<LagerPlatz, decimal> GetÜberführungsMengenProLagerplatzByArtikelID(int ArtikelID)
        {
            Dictionary<LagerPlatz, decimal> ls = new Dictionary<LagerPlatz, decimal>();
            //Noch alle Artikelpositionen
            Variante av = Variante.Load(ArtikelID);
            if (!av.BasisArtikel.Bestandführung)
            {
                return ls;
            }

            foreach (KommissionierlistenPosition position in GetCheckedPositionsByArtikelID(ArtikelID))
            {
                BasisArtikelPosition bap = position.Artikelposition;
                if (bap.ZielLager == null) continue;
                if (!ls.ContainsKey(bap.ZielLager))
                {
                    ls.Add(bap.ZielLager, position.Liefermenge);
                }
                else
                {
                    ls[bap.ZielLager] += position.Liefermenge;
                }
            }
            return ls;
        }

        /// <summary>
        /// Creates the Lieferschein directly, without a Rüstschein, for the checked positions of
        /// one delivery address; the gross sum from ZusatzwertBerechnen goes to the credit limit
        /// test. False means a negative-stock abort with the reason in AbortMessage; other
        /// exceptions from VerkaufsbelegErzeugen pass through.
        /// </summary>
        public bool LieferscheinErzeugen(int Liefansid, Kunde Kunde)
        {
            decimal zusatzwert = ZusatzwertBerechnen(Liefansid);
            VerkaufsBeleg ls = VerkaufsbelegErzeugen(Liefansid, Kunde, zusatzwert, BelegTyp.Lieferschein);
            if (ls == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Picks the checked position with the latest date among those with a delivery quantity
        /// above zero. The first position in the list is taken as the starting value; if its
        /// quantity is zero, any position with a quantity above zero replaces it. Returns null when
        /// no checked position matches.
        /// </summary>
        private KommissionierlistenPosition MaxLieferterminMitLiefermenge(int ArtikelID, int LiefanschrID)
        {
            KommissionierlistenPosition koli = null;
            foreach (KommissionierlistenPosition position in
                GetCheckedPositionsByArtikelLiefanschriftID(ArtikelID, LiefanschrID))
            {
                if (koli == null)
                {
                    koli = position;
                    continue;
                }

                // Example with positions in list order A (quantity 0, day 1), B (5, day 2), C (3,
                // day 3): A is the start, B replaces it because A has quantity 0, and C replaces B
                // by its later Termin. When no other position has a quantity above zero, the start
                // value is returned even with quantity 0.
                if (position.Liefermenge > 0 && (koli.Liefermenge <= 0 || position.Termin > koli.Termin))
                {
                    koli = position;
                }
            }
            return koli;
        }

        /// <summary>
        /// Mehrmenge is the new total for the article at the address, and Differenz = Mehrmenge
        /// minus the current sum is the extra to place; for example sum 20 and Mehrmenge 30 give
        /// Differenz 10. The extra goes to open order positions of that article and address in
        /// ascending dateLieferfrist order, each filled at most to its Restbedarf: first checked
        /// positions, then all listed positions, then positions read from the database. The return
        /// value is what no position could take.
        /// </summary>
        public decimal MehrlieferungBestehendePositionenAnpassen(int ArtikelID, int LiefanID, decimal Mehrmenge)
        {
            decimal summenge = GetArtikelMenge(ArtikelID, LiefanID);
            decimal Differenz = Mehrmenge - summenge;

            // Same open-quantity conditions as the list query, but without the customer, date,
            // booked or archive filters; article and address IDs are integers formatted into the
            // SQL text.
            string statement = "SELECT bap.BestellungArtikelPositionenID AS ID FROM bestellungartikelpositionen bap JOIN einkaufbeleg b ON bap.BestellungID = b.BelegID WHERE bap.ArtikelID="
                + ArtikelID.ToString() + " AND bap.LieferanschriftID=" + LiefanID.ToString() + " AND "
                + WhereAufträgeMengenErstellen() + " ORDER BY dateLieferfrist ASC";

            try
            {
                List<int> Posidlist = new List<int>();

                using (IDataReaderEx RD = dbConn.getResultReaderEx(statement))
                {
                    while (RD.Read())
                    {
                        if (!RD.IsDBNull("ID"))
                        {
                            Posidlist.Add(RD.GetInt32("ID"));
                        }
                    }
                }
                //Erst Liste der Kommissionierungspositionen, dann sämtliche Kommissionierungspositionen durchlaufen
                Differenz = PositionsMehrlieferungAnpassen(Posidlist, CheckedPositions, Differenz);
                //Bei Differenz = 0 aufhören
                if (Differenz == decimal.Zero) { return Differenz; }
                // The second pass covers all listed positions; checked positions filled to
                // Restbedarf in the first pass have no room left, so unchecked positions receive
                // the rest. Quantities put on unchecked positions count in GetArtikelMenge and in
                // the documents only once those positions are checked.
                Differenz = PositionsMehrlieferungAnpassen(Posidlist, Positionen, Differenz);
                //Bei Differenz = 0 aufhören
                if (Differenz == decimal.Zero) { return Differenz; }
                //Wenn bis hierhin die Differenz nicht gleich Null kommt, Auftragspositionen die auch noch nicht in der Liste vorhanden sind hinzufügen
                //Neue Kommissionierungsposition erstellen
                Differenz = BestehendeAuftragspositionenEinfügen(Posidlist, Differenz);
                return Differenz;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Fehler beim Auslesen der Auftragspositions-IDs:\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Fills one position up to its Restbedarf and takes that amount from Differenz. Example
        /// with Restbedarf 10 and Liefermenge 4, so room 6: Differenz 9 gives Liefermenge 10 and
        /// returns 3; Differenz 6 gives 10 and returns 0; Differenz 2 gives 6 and returns 0. A
        /// position without room returns Differenz unchanged.
        /// </summary>
        private decimal MehrLieferungDifferenzAnpassen(int ID, KommissionierlistenPosition Pos, List<int> Posidlist, decimal Differenz)
        {
            decimal posdifferenz = Pos.Restbedarf - Pos.Liefermenge;
            if (posdifferenz == decimal.Zero)
            {
                return Differenz;
            }
            if (posdifferenz < Differenz)
            {
                Pos.Liefermenge += posdifferenz;
                Differenz -= posdifferenz;
            }
            else if (posdifferenz == Differenz)
            {
                Pos.Liefermenge += posdifferenz;
                Differenz = 0;
            }
            else if (posdifferenz > Differenz)
            {
                Pos.Liefermenge += Differenz;
                Differenz = 0;
            }
            return Differenz;
        }

        public void MinderlieferungAnpassen(int ArtikelID, int LiefanschrID, decimal Mindermenge)
        {
            // Mindermenge is the new total for article and address, and summenge is the amount to
            // remove. Example: positions with 4 (day 1) and 5 (day 2), target 3: summenge is 6;
            // the day-2 position covers only 5 and is set to 0, then the recursion recomputes 4 -
            // 3 = 1 and takes it from the day-1 position, leaving 3.
            decimal summenge = GetArtikelMenge(ArtikelID, LiefanschrID) - Mindermenge;

            //koli mit höchstem Termin
            KommissionierlistenPosition koli = MaxLieferterminMitLiefermenge(ArtikelID, LiefanschrID);
            if (koli == null)
            {
                return;
            }
            // A target above the current sum makes summenge negative; this branch then raises the
            // position's Liefermenge by the shortfall.
            if (koli.Liefermenge >= summenge)
            {
                //Liefermenge
                koli.Liefermenge -= summenge;
                return;
            }

            summenge -= koli.Liefermenge;
            koli.Liefermenge = 0.000m;
            // The recursion recomputes the remaining amount from the lowered sum rather than from
            // summenge, and each level zeroes one more position until one can cover the rest.
            MinderlieferungAnpassen(ArtikelID, LiefanschrID, Mindermenge);
        }

        /// <summary>
        /// Adds a new order position for the extra quantity to the document of the latest-dated
        /// position with quantity, built from that position's article position with automatic price
        /// basis. Saving the position, booking stock planning, renumbering and saving the document
        /// run in one transaction that an ApplicationException rolls back. Afterwards a list
        /// position built from the template is registered under the new ID with Bedarf and
        /// Liefermenge equal to Menge and nothing delivered. False with Message set means no
        /// template position or a failure.
        /// </summary>
        public bool NeueAuftragspositionEinfügen(int ArtikelID, int LiefanschrID, decimal Menge, ref string Message)
        {
            Message = string.Empty;
            KommissionierlistenPosition koli = MaxLieferterminMitLiefermenge(ArtikelID, LiefanschrID);
            if (koli == null)
            {
                Message = Sprachtools.Translate("Für den Artikel {0} und die Lieferanschrift {1} konnte in der Kommissionierliste keine Auftragsposition mit passenden Liefertermin gefunden werden.", ArtikelID, LiefanschrID);
                return false;
            }
            try
            {
                // The template's document has to be in BetroffeneBelege; GetBetroffenenBeleg
                // returns null otherwise.
                IBeleg beleg = GetBetroffenenBeleg(koli.BelegID);
                Variante v = Variante.Load(ArtikelID);
                BasisArtikelPosition bap = koli.Artikelposition;
                BasisArtikelPosition newbap = new BasisArtikelPosition(beleg, bap, Menge, Preisbasis.Automatisch);
                // The position is added to the document in memory before the transaction starts,
                // so renumbering and beleg.Save include it.
                beleg.Positionen.Add(newbap);
                try
                {
                    dbConn.BeginTransaction_OBSOLETE();
                    newbap.Save();
                    newbap.Lagerplanung_buchen(true, false);
                    WaWi.Belege.Base.Belege.PositionenNeuNummerieren(beleg, PosNummerierungsOptionen.Alle);
                    beleg.Save();
                    dbConn.Commit_OBSOLETE();
                }
                catch (ApplicationException ex)
                {
                    dbConn.Rollback_OBSOLETE();
                    Message = ex.Message;
                    return false;
                }
                //Kommissionierliste aktualisieren
                KommissionierlistenPosition kolinew = new KommissionierlistenPosition(koli);
                kolinew.Kommissionierliste = this;
                kolinew.ArtikelpositionID = newbap.ID;
                kolinew.Bedarf = Menge;
                kolinew.Bereitsgeliefert = decimal.Zero;
                kolinew.Liefermenge = Menge;
                Positionen.Add(kolinew.ArtikelpositionID, kolinew);
            }
            catch (ApplicationException ex)
            {
                Message = ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps one reader row, using the aliases from SelectErstellen, to a position and adds it
        /// to positionen; rows lacking any of the key columns yield null. Dictionary.Add throws on
        /// an ID already present, which is why BestehendeAuftragspositionenEinfügen checks
        /// Positionen first.
        /// </summary>
        private KommissionierlistenPosition NeuePositionErstellen(IDataReaderEx RD, string Vdacode)
        {
            // Range Checking
            if (RD == null) { return null; }

            KommissionierlistenPosition position = new KommissionierlistenPosition();
            if (RD.IsDBNull("ID") || RD.IsDBNull("ArtikelID") || RD.IsDBNull("BelegID")
                || RD.IsDBNull("KundenID") || RD.IsDBNull("LieferanschriftID"))
            {
                return null;
            }
            position.Kommissionierliste = this;
            position.BelegID = RD.GetInt32("BelegID");
            position.ArtikelID = RD.GetInt32("ArtikelID");
            position.ArtikelNr = RD.GetNullsafeString("ArtikelNr");
            position.KundenID = RD.GetInt32("KundenID");
            position.LiefAnschrID = RD.GetInt32("LieferanschriftID");
            position.SachNrBesteller = RD.GetNullsafeString("SachNrBesteller");
            position.ArtikelBezeichnung = RD.GetNullsafeString("Bez1");
            position.KundenNr = RD.GetNullsafeInt("KundenNr", 0);
            position.Werk = Vdacode;
            position.Termin = (ZephirDate)RD.GetDateTime("Termin");
            position.Bedarf = RD.GetDecimal("Bedarf");
            position.Bereitsgeliefert = RD.GetDecimal("BereitsGeliefert");
            // The Einheit column holds the text chosen in SQL by ELT from eVkEinheitModus (1
            // symbol, 2 name, 3 plural name, symbol otherwise through IFNULL); it is passed
            // through ZJson with the current user's IsoCode.
            position.Einheit = new ZJson(User.Current.IsoCode, RD.GetNullsafeString("Einheit")).GetString();
            position.AuftragsNr = RD.GetNullsafeString("AuftragsNr");
            position.BelegNr2 = RD.GetNullsafeString("Belegnummer2");
            position.ArtikelpositionID = RD.GetInt32("ID");

            positionen.Add(position.ArtikelpositionID, position);
            return position;
        }

        private string OrderByErstellen()
        {
            // Sorted by article number, then order number, then delivery date, using the SELECT
            // aliases.
            return " ORDER BY ArtikelNr, AuftragsNr, Termin";
        }
        /// <summary>
        /// Mehrmenge immer von unten (von spätestem Termin)
        /// </summary>
        /// <param name="Posidlist"></param>
        /// <param name="Liste"></param>
        /// <param name="Differenz"></param>
        /// <returns></returns>
        private decimal PositionsMehrlieferungAnpassen(List<int> Posidlist, Dictionary<int, KommissionierlistenPosition> Liste, decimal Differenz)
        {
            // Walks the IDs in query order, ascending dateLieferfrist, and fills only positions
            // present in Liste; IDs not in Liste are left for the next pass.
            foreach (int posid in Posidlist)
            {
                if (Differenz == decimal.Zero) break;
                if (Liste.ContainsKey(posid))
                {
                    KommissionierlistenPosition pos = null;
                    Liste.TryGetValue(posid, out pos);
                    if (pos == null)
                    {
                        Posidlist.Remove(posid);
                        continue;
                    }
                    Differenz = MehrLieferungDifferenzAnpassen(posid, pos, Posidlist, Differenz);
                }
            }
            return Differenz;
        }

        /// <summary>
        /// Prüft, ob der Negativbestand eines Artikels, die im Kommissionierungsprozess liefmengen zulässt
        /// </summary>
        /// <param name="Artikel"></param>
        public bool PrüfeArtikelAufNegativenLagerbestand(Variante Artikel, ref string Message)
        {
            //Artikelpositionen des Artikels
            Dictionary<LagerPlatz, decimal> dicÜfMenge = GetÜberführungsMengenProLagerplatzByArtikelID(Artikel.ID);
            // For every storage place the summed target quantity is compared with the maximum from
            // GetMaximaleÜberführungeMengeProLagerplatzByArtikel. Example: 12 requested and 10
            // available: a warning text is added when Negativbestandwarnung is set and checking
            // continues; when NegativbestandZulassen is not set the method returns false at once.
            // Each text is message, '#', caption, and warnings are joined by '#'.
            Message = "";
            foreach (LagerPlatz LP in dicÜfMenge.Keys)
            {
                //Überführungsmenge zum Lagerplatz
                decimal tmpÜfMenge;
                tmpÜfMenge = 0;
                // LP comes from the keys of the same dictionary, so TryGetValue always finds it
                // here.
                dicÜfMenge.TryGetValue(LP, out tmpÜfMenge);
                //Max Überführungsmenge zum Lagerplatz
                decimal maxÜfMenge = GetMaximaleÜberführungeMengeProLagerplatzByArtikel(tmpÜfMenge, Artikel, LP);
                if (maxÜfMenge < tmpÜfMenge)
                {
                    if (Artikel.BasisArtikel.Negativbestandwarnung)
                    {
                        if (Message != string.Empty) Message += "#";
                        Message += Sprachtools.Translate("Es droht ein negativer Lagerbestand für den Artikel {0} im Lagerplatz {1}\r\nSollmenge: {2}\r\nMax. Liefermenge: {3}#", Artikel.Bezeichnung + " (" + Artikel.Artikelnummer + ")", LP.FullName + " (Nr. " + LP.Nummer.ToString() + ")", Format.Menge(tmpÜfMenge), Format.Menge(maxÜfMenge));
                        Message += Sprachtools.Translate("Warnung: Negativer Lagerbestand");
                    }
                    if (!Artikel.BasisArtikel.NegativbestandZulassen)
                    {
                        if (Message != string.Empty) Message += "#";
                        Message = Sprachtools.Translate("Es droht ein negativer Lagerbestand für den Artikel {0} im Lagerplatz {1}\r\nSollmenge: {2}\r\nMax. Liefermenge: {3}#", Artikel.Bezeichnung + " (" + Artikel.Artikelnummer + ")", LP.FullName + " (Nr. " + LP.Nummer.ToString() + ")", Format.Menge(tmpÜfMenge), Format.Menge(maxÜfMenge));
                        Message += Sprachtools.Translate("Sperre: Negativer Lagerbestand");
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same as LieferscheinErzeugen but creates a Rüstschein and hands it back through
        /// Verkaufsbeleg, which stays untouched when false is returned.
        /// </summary>
        public bool RüstscheinErzeugen(int Liefansid, Kunde Kunde, ref VerkaufsBeleg Verkaufsbeleg)
        {
            decimal zusatzwert = ZusatzwertBerechnen(Liefansid);
            VerkaufsBeleg Rs = VerkaufsbelegErzeugen(Liefansid, Kunde, zusatzwert, BelegTyp.Rüstschein);
            if (Rs == null)
            {
                return false;
            }

            Verkaufsbeleg = Rs;
            return true;
        }

        /// <summary>
        /// Transfers a whole Rüstschein into a new Lieferschein through
        /// Belegüberführung.Komplettüberführung, honouring the NurAbgeschlosseneBelegeÜberführbar
        /// setting, and then leaves edit mode on both documents. Variante data caching is switched
        /// on for the transfer and restored in finally, also when the transfer throws.
        /// </summary>
        public bool RüstscheinInLieferscheinÜberführen(VerkaufsBeleg RS)
        {
            Belegüberführung bü = new Belegüberführung();
            bool UseCache = Variante.CacheDataFromDB;
            Variante.CacheDataFromDB = true;
            try
            {
                bool nurabgeschlosseneüberführbar = Einrichtung.NurAbgeschlosseneBelegeÜberführbar;
                BelegBase ls = bü.Komplettüberführung(null, RS, BelegTyp.Lieferschein, nurabgeschlosseneüberführbar,
                                                      Belegcontroller, token);
                RS.LeaveEditmode();
                ls.LeaveEditmode();
                return true;
            }
            catch (ApplicationException ex)
            {
                // An ApplicationException is rethrown as a new exception carrying only its
                // message; other exception types pass through unchanged.
                throw new ApplicationException(ex.Message);
            }
            finally
            {
                Variante.CacheDataFromDB = UseCache;
            }
        }

        private string SelectErstellen()
        {
            // The aliases here are the names NeuePositionErstellen, VdaCodeAuslesen and
            // OrderByErstellen read. Restbedarf is computed as fpMenge - fpAbgerufeneMenge, for
            // example 10 ordered and 4 called off give 6.
            return "SELECT bap.BestellungArtikelPositionenID AS ID, bap.BestellungID AS BelegID, bap.ArtikelID AS ArtikelID,bla.KundenID AS KundenID, bap.LieferanschriftID AS LieferanschriftID, bap.aArtikelNummer AS ArtikelNr, bap.aArtikelNummer2 AS SachNrBesteller, bap.aBez1 AS Bez1 , b.Kundennummer AS KundenNr, ansp.aVdaCode AS Werk, bap.dateLieferfrist AS Termin , bap.fpMenge AS Bedarf, bap.fpAbgerufeneMenge AS BereitsGeliefert, (bap.fpMenge-bap.fpAbgerufeneMenge) AS Restbedarf, IFNULL(ELT(ba.eVkEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS Einheit, b.BelegNummer AS AuftragsNr , b.BelegNummer2 AS Belegnummer2 ";
        }

        /// <summary>
        /// Prüft, ob der Beleg erst komplettgeliefert werden muss
        /// </summary>
        /// <returns></returns>
        public bool ÜberprüfeKomplettlieferung(IBeleg Beleg)
        {
            // A null document throws; the result is false when the document requires complete
            // delivery and true otherwise.
            if (Beleg == null)
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Es wurde kein Beleg zur Überprüfung übergeben."));
            }
            if (Beleg != null && Beleg.KomplettLieferung)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Prüft, ob mehr als 1 Kunde in der Liste vorhanden sind
        /// </summary>
        /// <returns></returns>
        public bool ÜberprüfeKundenZahl()
        {
            // False only with more than one distinct customer; zero or one customer passes.
            if (KundenIdList.Count > 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Prüft, ob der Kunde gesperrt ist
        /// </summary>
        /// <returns></returns>
        public bool ÜberprüfeLiefersperre(IBeleg Beleg)
        {
            // False only when the document is not paid in cash and its business partner has a
            // delivery block; cash payment lets a blocked partner pass.
            if (Beleg == null)
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Es wurde kein Beleg zur Überprüfung übergeben."));
            }
            if (!Beleg.Barzahlung && Beleg.Geschäftspartner.Liefersperre)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Prüft, ob der Be
        /// </summary>
        /// <returns></returns>
        public bool ÜberprüfeNurAbgeschlosseneÜberführbar(IBeleg Beleg)
        {
            if (Beleg == null)
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Es wurde kein Beleg zur Überprüfung übergeben."));
            }
            // False only when the setting allows transferring closed documents only, the document
            // is not closed, and not both Lieferschein and the document's type count as main
            // document types per BelegTypen.IstHauptbeleg.
            if (Einrichtung.NurAbgeschlosseneBelegeÜberführbar && !Beleg.Abgeschlossen)
            {
                if (!(BelegTypen.IstHauptbeleg(BelegTyp.Lieferschein) && BelegTypen.IstHauptbeleg(Beleg.BelegTyp)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Prüft, ob die Belege Proformarechnungen mit dem Status unbezahlt besitzen.
        /// Belege mit dem Status unbezahlt dürfen NICHT überführt werden.
        /// </summary>
        /// <returns></returns>
        public string ÜberprüfeUnbezahlteRechnungen(IBeleg Beleg)
        {
            // Returns an empty string when transfer is allowed, otherwise a translated text, '#',
            // and a caption. First each article position with a predecessor is checked for an
            // unpaid ProformarechnungVK of the predecessor's document, stopping at the first hit;
            // then the document itself is checked. An unpaid proforma of the document itself takes
            // precedence in the returned text.
            if (Beleg == null)
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Es wurde kein Beleg zur Überprüfung übergeben."));
            }
            //Hauptbeleg wird ggf. auf False gestellt, bei irgendeiner unbezahlten Positionsrechnung von Proformarechnung
            string msg = string.Empty;

            //Prüfung: alle Positionerechnungen mit dem Status unbezahlt Bzw. Hauptbeleg nicht bezahlt
            bool hatproformarechnung_hauptbeleg = false; //Wird als True gesetzt, wenn für diesen Auftrag eine unbezahlte Proformarechnung existiert
            bool hatproformarechnung_posbeleg = false; //Wird als True gesetzt, wenn für diesen Auftrag eine unbezahlte Positionsproformarechnung existiert

            //zu Positionen überprüfen, diese sind jeweils den Abrufaufträgen zugeordnet
            foreach (IPosition position in Beleg.Positionen)
            {
                if (position is IArtikelPosition)
                {
                    IArtikelPosition bap = ((IArtikelPosition)position);
                    if (bap.VorgängerPosition != null)
                    {
                        // The query returns bBezahlt of a ProformarechnungVK whose positions refer
                        // to positions of the given order; null means no such invoice was found
                        // and 0 means unpaid. The two values fill the '?' placeholders in order.
                        string posauftragbezahlt = dbConn.gettext("select bBezahlt from einkaufbeleg b,EinkaufArtikelPositionen p,BestellungArtikelPositionen bap where p.BelegID=b.BelegID and b.BelegTyp=? and bap.BestellungArtikelPositionenID=p.BestellungArtikelPositionenID and bap.BestellungID=?", new Parameter("BelegTyp", BelegTyp.ProformarechnungVK), new Parameter("BelegID", bap.VorgängerPosition.BelegID));
                        if (posauftragbezahlt != null)
                        {
                            if (int.Parse(posauftragbezahlt) == 0)
                            {
                                hatproformarechnung_posbeleg = true;
                                break;
                            }
                        }
                    }
                }
            }
            //Haupbeleg prüfen
            string auftragbezahlt = dbConn.gettext("select bBezahlt from einkaufbeleg b,EinkaufArtikelPositionen p,BestellungArtikelPositionen bap where p.BelegID=b.BelegID and b.BelegTyp=? and bap.BestellungArtikelPositionenID=p.BestellungArtikelPositionenID and bap.BestellungID=?", new Parameter("BelegTyp", BelegTyp.ProformarechnungVK), new Parameter("BelegID", Beleg.ID));
            if (auftragbezahlt != null)
            {
                if (int.Parse(auftragbezahlt) == 0)
                {
                    hatproformarechnung_hauptbeleg = true;
                }
            }

            //Prüfung Hauptbeleg
            if (hatproformarechnung_hauptbeleg == true)
            {
                if (msg != string.Empty) msg += "#";
                msg = Sprachtools.Translate("Zu diesem Auftrag ({0}) existiert eine unbezahlte Proformarechnung. Lieferschein kann nicht erstellt werden.#", Beleg.BelegNummer);
                msg += Sprachtools.Translate("Unbezahlte Proformarechnung");
                return msg;
            }

            //Prüfung Positionsbelege
            if (hatproformarechnung_posbeleg == true)
            {
                if (msg != string.Empty) msg += "#";
                msg = Sprachtools.Translate("Es existiert für diesen Auftrag ({0}) eine unbezahlte Proformarechnung, die von einem Abrufauftrag erzeugt wurde. Lieferschein kann nicht erstellt werden.#", Beleg.BelegNummer);
                msg += Sprachtools.Translate("Unbezahlte Proformarechnung");
                return msg;
            }
            return string.Empty;
        }

        private string VdaCodeAuslesen(IDataReaderEx RD)
        {
            // Range Checking
            if (RD == null) { return null; }

            // Werk without surrounding spaces; a null reader gives null.
            return RD.GetNullsafeString("Werk").Trim();
        }

        /// <summary>
        /// Creates one sales document of the given type for the checked positions of one delivery
        /// address, inside one transaction. Each matching position's Liefermenge is transferred
        /// into the document and then set to 0, with the old value remembered. A
        /// LagerbestandWirdNegativException restores every remembered quantity, rolls back, appends
        /// the reason to AbortMessage and returns null; exceptions of other types are not caught
        /// here.
        /// </summary>
        private VerkaufsBeleg VerkaufsbelegErzeugen(int Liefansid, Kunde Kunde, decimal Zusatzwert, BelegTyp Typ)
        {
            dbConn.BeginTransaction_OBSOLETE();
            VerkaufsBeleg verkbeleg = null;
            // The result is cast with 'as', so a controller returning another document type leaves
            // verkbeleg null.
            verkbeleg = belegcontroller.Erzeuge_Beleg(Typ) as VerkaufsBeleg;

            //Bearbeiter einstellen
            verkbeleg.Bearbeiter = User.Current;
            //Kreditlimit Test OHNE Anlegen neuer Beleg
            WaWi.Belege.Base.Belege.KreditlimitTest(verkbeleg, Kunde, Zusatzwert);

            //Kunde setzen
            verkbeleg.Geschäftspartner = Kunde;
            // The partner is assigned after the credit limit test; contact preselection, the
            // standard sales tax key of the editing user and the due date are then set in that
            // order.
            verkbeleg.Ansprechpartner = WaWi.Belege.Base.Belege.AnspVorauswahl(verkbeleg.BelegTyp, Kunde, true);
            verkbeleg.Steuerschlüssel[0] = Steuerschlüssel.GetStandardSchlüsselVK(verkbeleg.Bearbeiter);
            //Fälligkeit berechnen
            verkbeleg.FälligkeitsDatumBerechnen();
            //LieferscheinPositionsÜberführung durchführen
            Dictionary<KommissionierlistenPosition, decimal> überführt = new Dictionary<KommissionierlistenPosition, decimal>();

            foreach (KommissionierlistenPosition position in CheckedPositions.Values)
            {
                aktPosition = position;
                BasisArtikelPosition bap = position.Artikelposition;

                if (position.LiefAnschrID == Liefansid)
                {
                    try
                    {
                        // Only positions of the requested delivery address are transferred;
                        // zeroing the quantity right after makes GetArtikelMenge report 0 for them
                        // afterwards.
                        verkbeleg.ArtikelPositionsÜberführung(bap, position.Liefermenge);
                        //Menge wurde überführt, liefermenge auf 0 setzen
                        überführt[position] = position.Liefermenge;
                        position.Liefermenge = 0.000m;
                    }
                    catch (Artikel.Lagerverwaltung.LagerbestandWirdNegativException)
                    {
                        //Abbruch und Ursache
                        if (AbortMessage != string.Empty) AbortMessage += "#";
                        AbortMessage += Sprachtools.Translate("Der Lagerbestand des Artikels '{0}' ({1}) darf nicht unter Null gehen.", new object[] { bap.Artikel.Bezeichnung, bap.Artikel.Artikelnummer });
                        AbortMessage += Sprachtools.Translate("Lagerbestand droht negativ zu werden.");
                        // Restores the quantities of positions transferred before the failure; the
                        // failing position was never zeroed, so it keeps its value.
                        foreach (KeyValuePair<KommissionierlistenPosition, decimal> eintrag in überführt)
                        {
                            eintrag.Key.Liefermenge = eintrag.Value;
                        }
                        dbConn.Rollback_OBSOLETE();
                        return null;
                    }
                }
            }
            // Save and LeaveEditmode run before the commit so the document is stored within the
            // transaction.
            verkbeleg.Save();
            verkbeleg.LeaveEditmode();
            dbConn.Commit_OBSOLETE();
            //Komplettprüfung nach merkwürdigen Bugs => Änderung der Vorgehensweise: Komplettprüfung der Haupbelege nach Commit der Überführung, da vorher die positionsmenge Problempositionsmenge Probleme bereitete
            foreach (IBeleg Beleg in verkbeleg.HauptBelege.Belege)
            {
                Beleg.KomplettPrüfung();
            }
            return verkbeleg;
        }

        /// <summary>
        /// Open positions of orders: type Auftrag, less called off than ordered and less invoiced
        /// than ordered. Example: 10 ordered and 10 called off is excluded; 10 ordered, 6 called
        /// off and 0 invoiced is included.
        /// </summary>
        private string WhereAufträgeMengenErstellen()
        {
            return " b.BelegTyp = " + ((int)BelegTyp.Auftrag).ToString()
                                     + " AND " + "bap.fpAbgerufeneMenge < bap.fpMenge "
                                     + " AND " + "bap.fpinRechnung < bap.fpMenge " ;
        }

        /// <summary>
        /// Each optional filter opens the clause with WHERE when it comes first and with AND
        /// otherwise; the fixed conditions (not booked, not archived, base article not archived,
        /// open quantity) are always appended, so the result always starts with " WHERE". Both date
        /// bounds are inclusive and converted by DbTools.DateToDBValue.
        /// </summary>
        private string WhereErstellen()
        {
            string wherestatement = string.Empty;

            if (kunde != null)
            {
                if (string.IsNullOrEmpty(wherestatement))
                {
                    wherestatement = " WHERE b.GeschaeftspartnerID = " + kunde.ID.ToString();
                }
                else
                {
                    wherestatement = wherestatement + " AND b.GeschaeftspartnerID = " + kunde.ID.ToString();
                }
            }

            if (artikel != null)
            {
                if (string.IsNullOrEmpty(wherestatement))
                {
                    wherestatement = " WHERE bap.ArtikelID = " + artikel.ID.ToString();
                }
                else
                {
                    wherestatement = wherestatement + " AND bap.ArtikelID = " + artikel.ID.ToString();
                }
            }

            if (datumVon != null)
            {
                if (string.IsNullOrEmpty(wherestatement))
                {
                    wherestatement = " WHERE bap.dateLieferfrist >= " + DbTools.DateToDBValue(datumVon);
                }
                else
                {
                    wherestatement = wherestatement + " AND bap.dateLieferfrist >= " + DbTools.DateToDBValue(datumVon);
                }
            }
            if (datumBis != null)
            {
                if (string.IsNullOrEmpty(wherestatement))
                {
                    wherestatement = " WHERE bap.dateLieferfrist <=" + DbTools.DateToDBValue(datumBis);
                }
                else
                {
                    wherestatement = wherestatement + " AND bap.dateLieferfrist <=" + DbTools.DateToDBValue(datumBis);
                }
            }
            if (string.IsNullOrEmpty(wherestatement))

            {
                wherestatement = " WHERE b.bGebucht=0 AND b.bArchiv=0 AND ba.bArchiv=0 AND " + WhereAufträgeMengenErstellen();
            }
            else
            {
                wherestatement = wherestatement + " AND b.bGebucht=0 AND b.bArchiv=0 AND ba.bArchiv=0 AND " + WhereAufträgeMengenErstellen();
            }
            return wherestatement;
        }

        /// <summary>
        /// Gross total of the checked positions of one delivery address, passed to the credit limit
        /// test as extra value. Example: positions worth 100 and 50 gross, where the 50 one has
        /// HatFolgeposition set, give 100.
        /// </summary>
        private decimal ZusatzwertBerechnen(int Liefansid)
        {
            decimal zusatzwert = new decimal();
            //Zusatzwert berechnet sich aus der Summe der Artikelpositionen (Brutto, ohne ggf enthaltene Folgepositionen einzeln)

            foreach (KommissionierlistenPosition position in CheckedPositions.Values)
            {
                BasisArtikelPosition bap = position.Artikelposition;
                if (position.LiefAnschrID == Liefansid)
                {
                    if (!bap.HatFolgeposition)
                    {
                        zusatzwert += bap.GesamtPreisBrutto;
                    }
                }
            }
            return zusatzwert;
        }

#endregion Methoden
    }
}
