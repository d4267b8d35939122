/*
 * Builds the item selection for a stock-taking run and writes its count lines. The caller sets the
 * public range fields and calls Selektion once per criterion, passing a logical link. Each call
 * adds rows of variant ID and stock-variant ID to ArtikelIDList and ArtikelOhneLagerplatz (Und),
 * to the exclusion lists (Nicht) or to ArtikelIDlistmindestwert (Mindestwert). SelektionenTrennen
 * keeps only entries that are also in the minimum-value set, and SelektionVereinen removes the
 * Nicht entries. Save then reads ArtikelIDList and ArtikelOhneLagerplatz inside one transaction
 * and creates InventurVariante objects, stopping if stock and storage objects disagree. It finally
 * sets bInventur on the affected stock variants; static helpers find already flagged items and
 * clear the flags again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DatabaseLibrary;
using Daten;
using VerweisManager = Daten.VerweisManager;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.SpecialControls.ProgressDialoge;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Konsistenzcheck;
using Daten.Wawi.Artikel.Artikelstamm;
using WindowsControlLibrary;
using WindowsControlLibrary.Globalization;
using Daten.Mgmt.Projekt;
using System.Data;
using Daten.Wawi.Artikel.Inventur;
using WindowsControlLibrary.Misc;
using Daten.Mgmt.Personal;
using Daten.Basis;

namespace WaWi.Artikel.Inventur
{
    /// <summary>
    /// Selection settings are public fields filled by the caller, and the results of Selektion
    /// build up in the list fields across calls until Save consumes them.
    /// </summary>
    public class InventurAuswahl
    {
        /// <summary>
        /// Picks which branch of Selektion builds the SQL condition; without a change by the caller
        /// it filters by article number.
        /// </summary>
        public SelektionsArt AuswahlArt = SelektionsArt.Artikelnummer;
        protected DbConnection dbConn;
        protected User user;

        public Inventur AktInventur;

        /// <summary>
        /// The numeric bounds serve Lieferant, Mindestmenge and Mindestwert, Warengruppe (Von only,
        /// as KategorienID) and Einlagerungszeitpunkt (read as OLE Automation dates); the string
        /// bounds serve Artikelnummer and carry the translated "unendlich" marker that drops an
        /// upper bound.
        /// </summary>
        public decimal AuswahlBisInt;
        public decimal AuswahlVonInt;
        public string AuswahlBisString;
        public string AuswahlVonString;

        public decimal Differenz;
        public decimal IstMenge;
        public decimal ISTWert;
        public decimal SollMenge;
        public decimal SollWert;

        public string Artikelnummer;
        public int InventurauswahlID;
        public int zuordnungID;

        public string NameVorgabe;

        public WaWi.Artikel.Artikelstamm.Variante artikel;

        public LagerVariante lagerVariante;

        /// <summary>
        /// Filled only by Selektion under Nicht with whole result rows; SelektionVereinen uses the
        /// second column (LagervarianteID) to remove matching entries from ArtikelIDList.
        /// </summary>
        public List<IList> ArtikelIDlistnot = new List<IList>();
        /// <summary>
        /// Keyed by LagervarianteID; filled under Mindestwert and used by SelektionenTrennen to cut
        /// ArtikelIDList down to entries present in both.
        /// </summary>
        public Dictionary<int, IList> ArtikelIDlistmindestwert = new Dictionary<int, IList>();
        /// <summary>
        /// When false, Selektion restricts storage places through lagerzuordnungen; when true
        /// together with InventurBeiNullbestand, the lagervariante join becomes a LEFT join.
        /// </summary>
        public bool alleLager = false;
        /// <summary>
        /// Selektion sets this to true whenever the inventory does not include zero stock and never
        /// sets it back, so later calls keep joining lagereinzelobjekte.
        /// </summary>
        public bool lagereinzelobjektBool = false;
        public SelektionsVorgabe aktSelektionsVorgaben = null;
        /// <summary>
        /// Both default IDs are looked up once, when the type is first used, and are then shared by
        /// all instances; AbfrageNachStandardlager compares storage places against them.
        /// </summary>
        public static int standardinventurlagerid = LagerManager.GetInventurLagerDefaultPlatz().ID; 
        public static int standardwareneingangid = LagerManager.GetWarenausgangsLagerDefaultPlatz().ID;
        /// <summary>
        /// Set by the loop in Selektion to each storage assignment in turn, so after a call it
        /// holds the last entry of lagerzuordnungen.
        /// </summary>
        public ZuordnungLagerselektion aktuelleLagerZuordnung = null;
        /// <summary>
        /// Filled only by AbfrageNachStandardlager, and only with one or both of the two default
        /// storage place IDs, each at most once.
        /// </summary>
        private List<int> lagerplatzIDList = new List<int>();
        /// <summary>
        /// Cleared by Delete, set by SetModified and exposed through Modified.
        /// </summary>
        public bool modified;
        /// <summary>
        /// query holds the condition for the current AuswahlArt; whereString is that condition
        /// prefixed with AND plus the bBestandfuehrung filter.
        /// </summary>
        public string notString;
        protected LEOList LEOList = new LEOList();
        public string query;
        public string whereString;
        /// <summary>
        /// Selektion fills these join clauses only while they are null and does not clear them, so
        /// once set they stay in every later query of this instance.
        /// </summary>
        public string joinStringLieferant;
        public string joinStringWarengruppe;
        /// <summary>
        /// Returns the list instance itself, so callers can change its contents.
        /// </summary>
        public List<InventurLagerbuchung> InventurVarianteList
        {
            get
            {
                return inventurVarianteList;
            }
        }
        /// <summary>
        /// Keyed by LagervarianteID; each value is the query row [VariantenID, LagervarianteID],
        /// from which SaveNormalinventur parses both IDs.
        /// </summary>
        public Dictionary<int, IList> ArtikelIDList = new Dictionary<int, IList>();
        /// <summary>
        /// Liste von VariantenIDs zu den Dictionary von Lagerplatz_ID und Mengen 
        /// </summary>
        public Dictionary<int, Dictionary<int, Dictionary<int, decimal>>> dictVariantenIDDict = new Dictionary<int, Dictionary<int, Dictionary<int, decimal>>>();
        /// <summary>
        /// Variant IDs whose selection row had no stock variant; Save creates a count line for each
        /// with stock-variant ID 0.
        /// </summary>
        public List<int> ArtikelOhneLagerplatz = new List<int>();
        /// <summary>
        /// Variants without a stock variant found under Nicht, removed from ArtikelOhneLagerplatz
        /// by SelektionVereinen.
        /// </summary>
        private List<int> ArtikelOhneLagerplatznot = new List<int>();
        protected List<InventurLagerbuchung> inventurVarianteList = new List<InventurLagerbuchung>();
        /// <summary>
        /// Raised in SaveNormalinventur for each further consignment customer beyond the first
        /// among the storage objects of one stock variant; it is never reset here, so it adds up
        /// over all records of a run.
        /// </summary>
        public int AnzahlVerkaufsKonsignationspositionen = 0;
        /// <summary>
        /// Every entry becomes one OR branch of the storage-place condition in Selektion, unless
        /// alleLager is true.
        /// </summary>
        public List<ZuordnungLagerselektion> lagerzuordnungen = new List<ZuordnungLagerselektion>();

        /// <summary>
        /// Leaves dbConn, user and AktInventur null, so instance methods that query the database
        /// need them set another way first.
        /// </summary>
        public InventurAuswahl()
        {
        }

        /// <summary>
        /// Takes the user and that user's database connection from the given inventory, so all
        /// instance queries run on the inventory user's connection.
        /// </summary>
        public InventurAuswahl(Inventur AktInventur)
        {
            this.dbConn = AktInventur.user.Datenbankverbindung;
            this.user   = AktInventur.user;
            this.AktInventur = AktInventur;
        }
        public bool Modified
        {
            get { return modified; }
        }

        /// <summary>
        /// Reads the storage place of every storage object of the variant that has no FapID and
        /// records it only if it matches the default incoming or stock-taking place; any failure is
        /// replaced by a translated ApplicationException, which drops the original exception.
        /// </summary>
        private void AbfrageNachStandardlager(int VariantenID)
        {
            try
            {
                //LagerplatzID 
                int lagerplatzID;

                using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT LagerplatzID FROM lagereinzelobjekte WHERE leo.FapID IS NULL AND VariantenID=" + VariantenID.ToString()))
                {
                    while (reader.Read())
                    {
                        lagerplatzID = reader.GetInt32("LagerplatzID");

                        if (lagerplatzID == standardwareneingangid || lagerplatzID == standardinventurlagerid)
                            if (!this.lagerplatzIDList.Contains(lagerplatzID))
                                lagerplatzIDList.Add(lagerplatzID);
                    }
                }
            }
            catch (System.Exception)
            {
                throw new System.ApplicationException(Sprachtools.Translate("Fehler beim Ermitteln des Lagerplatzes aufgetreten."));
            }
        }

        /// <summary>
        /// Returns "article number / description" of the variant for the inconsistency message in
        /// SaveNormalinventur.
        /// </summary>
        private string ArtikelName(int VariantenID)
        {
            string name;
            name = dbConn.gettext("SELECT CONCAT(aArtikelnummer, ' / ', aBez) FROM varianten WHERE VariantenID=" + VariantenID.ToString());

            return name;
        }

        /// <summary>
        /// Removes all count lines of the current inventory in one transaction and resets modified;
        /// on failure it rolls back and rethrows. The bInventur flags on stock variants are not
        /// touched here; LöschenFlags clears them.
        /// </summary>
        public void Delete()
        {
            try
            {
                this.dbConn.BeginTransaction_OBSOLETE();
                this.dbConn.nonquery("DELETE FROM inventurvariante WHERE InventurID=" + AktInventur.InventurID.ToString());
                this.dbConn.Commit_OBSOLETE();
                modified = false;
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }

        /// <summary>
        /// Runs one count query per ArtikelIDList entry, joining its stock variant through storage
        /// place and variant to storage objects without FapID, adds one for each result row read,
        /// then adds the number of items without a storage place.
        /// </summary>
        protected int ErmittleAnzahlArtikel()
        {
            int count = 0;
            foreach (IList CurrentRecord in ArtikelIDList.Values)
            {
                int _lagervarianteID = int.Parse(CurrentRecord[1].ToString());
                try
                {
                    using (IDataReaderEx reader = this.dbConn.getResultReaderEx("SELECT COUNT(leo.LagerObjektID) AS anzahl " +
                                      "FROM Lagereinzelobjekte leo, " +
                                      "LagerPlatz lp, " +
                                      "LagerVariante lv " +
                                      "WHERE lv.LagerVarianteID = " + _lagervarianteID + " " +
                                      "AND lv.LagerplatzID = lp.LagerplatzID " +
                                      "AND lp.LagerplatzID = leo.LagerplatzID " +
                                      "AND lv.VariantenID = leo.VariantenID " +
                                      "AND leo.fapid IS NULL"))
                    {
                        while (reader.Read())
                        {
                            count++;
                        }
                    }
                }
                catch (Exception)
                {
                    throw new System.ApplicationException(Sprachtools.Translate("Es wurde kein Lagereinzelobjekt zu den angegebenen Parametern gefunden."));
                }
            }
            if (ArtikelOhneLagerplatz != null) count += ArtikelOhneLagerplatz.Count;
            return count;
        }

        /// <summary>
        /// Refills LEOList for one stock variant with its storage objects that have no FapID and
        /// xNullMengeFlag 0, largest fpMenge first; the list keeps that order.
        /// </summary>
        protected void ErmittleLEOList(int LagervarianteID)
        {
            int lagerobjektID;
            IList idList = new ArrayList();

            this.LEOList.Clear();
            LagerEinzelobjekt tmpLagerEinzelobjekt;
            try
            {
                // All IDs are read and the reader is disposed before any LagerEinzelobjekt is
                // built from them.
                using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT DISTINCT leo.LagerObjektID " +
                                    "FROM lagereinzelobjekte leo " +
                                    "JOIN lagervariante lv " +
                                    "ON leo.VariantenID=lv.VariantenID " +
                                    "AND leo.LagerplatzID=lv.LagerplatzID " +
                                    "AND lv.LagerVarianteID=" + LagervarianteID + " " +
                                    "WHERE leo.fapid IS NULL " +
                                    "AND leo.xNullMengeFlag=0 " +
                                     "ORDER BY leo.fpMenge DESC"))
                {
                    while (reader.Read())
                    {
                        lagerobjektID = reader.GetInt32(0);
                        idList.Add(lagerobjektID);
                    }
                }
            }
            catch (System.Exception)
            {
                // Any failure of the query, not only an empty result, ends up as this message; an
                // empty result simply leaves LEOList empty.
                throw new System.ApplicationException(Sprachtools.Translate("Es wurde kein Lagereinzelobjekt zu den angegebenen Parametern gefunden."));
            }
            foreach (int id in idList)
            {
                tmpLagerEinzelobjekt = new LagerEinzelobjekt(id);
                this.LEOList.Add(tmpLagerEinzelobjekt);
            }
        }

        /// <summary>
        /// Replaces dbConn with the user's connection, then returns the storage place of the given
        /// stock variant, or 0 when the stock variant has no matching storage place.
        /// </summary>
        private int ErmittleStandardLagerplatz(int LagervarianteID)
        {
            dbConn = user.Datenbankverbindung;
            try
            {
                using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT DISTINCT lp.LagerplatzID FROM lagerplatz lp, lagervariante lv WHERE lv.LagerVarianteID=" + LagervarianteID + " AND lv.LagerplatzID=lp.LagerplatzID"))
                {
                    if (reader.Read())
                    {
                        return reader.GetInt32("LagerplatzID");
                    }
                }
            }
            catch
            {
                throw new System.ApplicationException(Sprachtools.Translate("Es wurde kein Lagereinzelobjekt zu den angegebenen Parametern gefunden."));
            }
            return 0;
        }

        /// <summary>
        /// Sets bInventur to 1 on a single stock variant, which keeps Selektion from picking it
        /// again; errors become a translated ApplicationException.
        /// </summary>
        protected void Inventursperre(int LagervarianteID)
        {
            try
            {
                dbConn.UpdateValues("LagerVariante lv", "lv.LagerVarianteID =" + LagervarianteID, new Parameter("bInventur", 1));
            }
            catch (System.Exception)
            {
                throw new System.ApplicationException(Sprachtools.Translate("Fehler beim Setzen des Inventurflags aufgetreten."));
            }
        }

        /// <summary>
        /// Always runs the normal stock-taking save; the worker drives progress, messages, cancel
        /// and the result flag.
        /// </summary>
        public bool Save(IZephirBackgroundWorker_OBSOLETE IPD)
        {
            return SaveNormalinventur(IPD);
        }

        /// <summary>
        /// Everything from the first count line to the bInventur update runs in one transaction, so
        /// any return false or exception discards the lines already created in this run.
        /// </summary>
        private bool SaveNormalinventur(IZephirBackgroundWorker_OBSOLETE IPD)
        {
            if (IPD == null)
            {
                throw new System.ArgumentNullException("Es wurde kein ProgressDialog übergeben.");
            }

            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                int count = 0;
                // One progress step per stock variant plus one per item without a storage place;
                // with 40 and 3 entries the dialog ends at "43 von 43".
                int maxcount = ArtikelIDList.Count + ArtikelOhneLagerplatz.Count;

                IPD.SetMaximum(maxcount);

                // Records variants whose per-place check found differences, keyed by variant ID,
                // so each is entered only once.
                Dictionary<int, Dictionary<int, decimal>> artikelIDDictLagerplatzMenge = new Dictionary<int, Dictionary<int, decimal>>();
                // Several stock variants can belong to one variant, so this list makes the total
                // quantity check run once per variant.
                List<int> variantenIDliste = new List<int>();

                foreach (IList CurrentRecord in ArtikelIDList.Values)
                {
                    int _variantenid = int.Parse(CurrentRecord[0].ToString());
                    int _lagervarianteID = int.Parse(CurrentRecord[1].ToString());

                    //Lagerkonsistenz pruefen
                    if (!variantenIDliste.Contains(_variantenid))
                    {
                        variantenIDliste.Add(_variantenid);

                        // The difference between storage objects and stock per variant is compared
                        // against a tolerance of 0.0001; a difference of 0.00005 passes, 0.001
                        // stops the whole save.
                        decimal Diff = Lagerkonsistenz.LEO_LV_MengenChecker(_variantenid);
                        //Artikel ist inkonsistent
                        if (Diff > 0.0001m)
                        {
                            IPD.ShowMessageBox(
                                Sprachtools.Translate("Die Menge der Lagerobjekte und der Lagerbestand sind unterschiedlich!\r\n" +
                                                            "Bitte starten sie zur Fehlerkorrektur die\r\n" +
                                                            "Lageranalyse (Menü: Datei/Dienste).\r\n\r\n" +
                                                            "Artikel: {0}\r\nVariantenID: {1}\r\nDifferenz: {2}",
                                                            this.ArtikelName(_variantenid), _variantenid, Diff.ToString("N4")),
                                Sprachtools.S_Fehler,
                                MessageBoxIcon.Warning);

                            // Setting Cancel stops the worker, and the rollback drops all count
                            // lines written so far.
                            IPD.Cancel = true;
                            this.dbConn.Rollback_OBSOLETE();
                            return false;
                        }
                    }

                    // Returns the storage places whose storage-object quantity differs from stock
                    // by more than the same tolerance, keyed by place ID; an empty result means
                    // this variant is consistent per place.
                    Dictionary<int, decimal> LagerplatzIDDictMenge = Lagerkonsistenz.LEO_LV_Checker(_variantenid, 0.0001m);

                    if (LagerplatzIDDictMenge.Count > 0 && !artikelIDDictLagerplatzMenge.ContainsKey(_variantenid))
                    {
                        artikelIDDictLagerplatzMenge.Add(_variantenid, LagerplatzIDDictMenge);
                        
                        #region Informationen f. Messagebox
                        // Collects one "LP / Diff" line per inconsistent place for the two
                        // messages below.
                        string strInfo = "";
                        foreach (KeyValuePair<int, decimal> kvp in LagerplatzIDDictMenge)//Für jeden im Bestand vorhandenen Lagerplatz die LEO-Mengen berechnen
                        {
                            strInfo += Sprachtools.Translate("\r\nLP: {0} / Diff: {1}", kvp.Key, kvp.Value.ToString("N4"));
                        }
                        #endregion

                        // The count lines already written in this run are discarded first, so the
                        // cleanup runs in a transaction of its own. A return of 0 from the cleaner
                        // is taken as success. Its corrections are committed, every open
                        // transaction level is closed, and the run still stops so the user can
                        // check stock and start again.
                        this.dbConn.Rollback_OBSOLETE();
                        if (Lagerkonsistenz.LEO_LV_Cleaner(_variantenid) == 0)
                        {
                            IPD.ShowMessageBox(
                                Sprachtools.Translate("Die automatische Lagerkorrektur (LEO/LV) hat die Lagerkonsistenz erfolgreich wieder hergestellt.\r\n" +
                                    "Bitte überprüfen sie nun, ob die gewünschten Umbuchungsmengen noch zur Verfügung stehen,\r\n" +
                                    "da sich ggf. die Lagerbestände verschoben haben\r\n\r\n" +
                                    "Artikel: {0}{1}\n\n" +
                                    "Die Inventur kann anschließend neugestartet werden.", artikel, strInfo),
                                Sprachtools.Translate("Lagerkonsistenz"),
                                MessageBoxIcon.Information);

                            IPD.Cancel = true;
                            while (this.dbConn.InTransaction)
                            {
                                this.dbConn.Commit_OBSOLETE();
                            }
                            return false;
                        }

                        // A non-zero return from the cleaner is treated as failure: the user is
                        // warned, the transaction is rolled back and the save ends without result.
                        IPD.ShowMessageBox(
                            Sprachtools.Translate("Die automatische Lagerkorrektur (LEO/LV) konnte die Lagerkonsistenz nicht wieder herstellen.\r\n" +
                                                    "Bitte starten sie zur Korrektur den Dienst 'Lageranalyse'.\r\n\r\n" +
                                                    "Artikel: {0}{1}\n\n" +
                                                    "Die Inventur kann anschließend neugestartet werden.", artikel, strInfo),
                            Sprachtools.Translate("Lagerkonsistenz"),
                            MessageBoxIcon.Warning);

                        IPD.Cancel = true;
                        dbConn.Rollback_OBSOLETE();
                        return false;
                    }

                    // Refills the shared LEOList with this stock variant's storage objects before
                    // they are turned into count lines.
                    ErmittleLEOList(_lagervarianteID);

                    // Rebuilt for each stock variant, so the consignment customer count below is
                    // per stock variant, not per run.
                    Dictionary<int, string> verkaufsKonsignationsKundenListe = new Dictionary<int, string>();
                    if (this.LEOList.Count > 0)
                    {
                        foreach (LagerEinzelobjekt leo in this.LEOList)
                        {
                            // Es wird nur sofern der Lagereinträge mit null
                            // berücksichtigt, wenn auch ein Nullbestand inventiert 
                            // werden soll.
                            if (!AktInventur.InventurBeiNullbestand && leo.Menge == 0) continue;
                            new InventurVariante(AktInventur, leo);
                            // Only storage objects on the customer consignment place count; with
                            // customers 5, 5, 7 and 9 the dictionary grows to 1, stays 1, then
                            // reaches 2 and 3, adding 2 to AnzahlVerkaufsKonsignationspositionen.
                            if (leo.LagerplatzID == InventurVariante.Kundenkonsignationslagerplatz.ID)
                            {                                
                                if (!verkaufsKonsignationsKundenListe.ContainsKey(leo.VerkaufskonsignationskundeID))
                                {
                                    verkaufsKonsignationsKundenListe.Add(leo.VerkaufskonsignationskundeID, "");
                                    if (verkaufsKonsignationsKundenListe.Count > 1)
                                        AnzahlVerkaufsKonsignationspositionen++;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A stock variant without matching storage objects still gets one count
                        // line built from its variant and stock-variant IDs.
                        new InventurVariante(AktInventur, _variantenid, _lagervarianteID);
                    }
                    // The abort request is checked after each record; a rollback then discards
                    // every count line of the run.
                    if (IPD.Aborted)
                    {
                        dbConn.Rollback_OBSOLETE();
                        return false;
                    }
                    count++;
                    IPD.Increment(1);
                    IPD.SetText(Sprachtools.Translate("{0} von {1} Artikel geladen.", count, maxcount));
                } // Ende ArtikelIDList foreach

                #region Artikel ohne Lagerplatzbestand
                // Items without a storage place get a count line with stock-variant ID 0, and they
                // count towards the same progress maximum.
                foreach (int Artikel_ID in this.ArtikelOhneLagerplatz)
                {
                    new InventurVariante(this.AktInventur, Artikel_ID, 0);

                    if (IPD.Aborted)
                    {
                        dbConn.Rollback_OBSOLETE();
                        return false;
                    }
                    count++;
                    IPD.Increment(1);
                    IPD.SetText(Sprachtools.Translate("{0} von {1} Artikel geladen.", count, maxcount));
                }
                #endregion Artikel ohne Lagerplatzbestand

                #region Setze InventurFlag für Lagervarianten
                // Joins only by VariantenID, so every stock variant of a variant in this inventory
                // is flagged, not just the selected storage places; Selektion skips flagged stock
                // variants.
                dbConn.nonquery("UPDATE lagervariante lv,inventurvariante iv SET lv.bInventur=1 WHERE lv.VariantenID=iv.VariantenID AND iv.InventurID=" + this.AktInventur.InventurID.ToString());
                #endregion

                // The commit happens only after all records and the flag update succeeded;
                // IPD.Result tells the caller the run finished.
                dbConn.Commit_OBSOLETE();
                IPD.Result = true;
                return true;
            }
            catch (Exception ex)
            {
                // Any error rolls back the whole run, including the flag update, and is rethrown.
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }

        /// <summary>
        /// Builds the SQL condition for the current AuswahlArt and range fields, adds storage,
        /// storage-object and stock filters, queries variant and stock-variant IDs, and files the
        /// rows according to the logical link.
        /// </summary>
        public void Selektion(LogischeVerknüfpung Verknüpfung)
        {
            whereString = null;
            query = null;
            // True only for a zero-stock inventory over all stores; it makes the lagervariante
            // join LEFT, so variants with no stock variant come back with a null second column.
            bool innerjoinOnLagerplatz = (AktInventur.InventurBeiNullbestand && alleLager);
            if (AuswahlArt == SelektionsArt.Artikelnummer)
            {
                // When article numbers are not alphanumeric, "0 + column" makes MySQL compare them
                // as numbers, so a range 5 to 12 includes 9 and 10 instead of comparing as text
                // where "12" sorts before "5".
                LaufnummerAlpha NummernBasisartikel = new LaufnummerAlpha(NummerTyp.Artikelnummer.ToString(), "varianten", "aArtikelnummer");

                string BasisArtikelSpalte = NummernBasisartikel.IsAlpha ? "v.aBasisartikelArtikelnummer" : "(0 + v.aBasisartikelArtikelnummer)";
                string VarianteArtikelSpalte = NummernBasisartikel.IsAlpha ? "v.aArtikelNummer" : "(0 + v.aArtikelNummer)";

                // The decision uses the numeric bounds but the SQL uses the string bounds; Bis 0
                // with Von above 0 means an open upper end, matched against base-article or
                // variant number.
                if ((AuswahlBisInt == 0) && (AuswahlVonInt > 0))
                {
                    query = " ("
                            + BasisArtikelSpalte + ">=" + DbTools.ValueToDBValue(AuswahlVonString)
                            + " OR " + VarianteArtikelSpalte + ">=" + DbTools.ValueToDBValue(AuswahlVonString) + ") ";
                }
                else
                {
                    query = " ("
                            + BasisArtikelSpalte + " BETWEEN " + DbTools.ValueToDBValue(AuswahlVonString) + " AND " + DbTools.ValueToDBValue(AuswahlBisString) + ""
                            + " OR " + VarianteArtikelSpalte + " BETWEEN " + DbTools.ValueToDBValue(AuswahlVonString) + " AND " + DbTools.ValueToDBValue(AuswahlBisString) + ") ";
                }
            }
            else if (AuswahlArt == SelektionsArt.Warengruppe)
            {
                // Uses only AuswahlVonInt as the category ID; the akz and k aliases come from
                // joinStringWarengruppe added below.
                query = " akz.KategorienID = k.KategorienID AND k.KategorienID=" + AuswahlVonInt.ToString();
            }
            else if (AuswahlArt == SelektionsArt.Lieferant)
            {
                // Relies on the la alias from joinStringLieferant, which is added below for this
                // selection type.
                query = " la.LieferantID BETWEEN " + DbTools.ValueToDBValue(AuswahlVonInt) + " AND " + DbTools.ValueToDBValue(AuswahlBisInt) + " ";
            }
            else if (AuswahlArt == SelektionsArt.Mindestmenge)
            {
                // The upper bound is dropped only when AuswahlBisString equals the translated
                // word, so the caller must pass the same translated text.
                if (AuswahlBisString == Sprachtools.Translate("unendlich"))
                {
                    query = " lv.fpBestand>=" + DbTools.ValueToDBValue(AuswahlVonInt) + " ";
                }
                else
                {
                    query = " lv.fpBestand>=" + DbTools.ValueToDBValue(AuswahlVonInt) + " "
                          + "AND lv.fpBestand<=" + DbTools.ValueToDBValue(AuswahlBisInt) + " ";
                }
            }
            else if (AuswahlArt == SelektionsArt.Mindestwert)
            {
                // Same open-end rule as Mindestmenge, but on the variant's fpInventurwert.
                if (AuswahlBisString == Sprachtools.Translate("unendlich"))
                {
                    query = " v.fpInventurwert>=" + DbTools.ValueToDBValue(AuswahlVonInt) + " ";
                }
                else
                {
                    query = " v.fpInventurwert>=" + DbTools.ValueToDBValue(AuswahlVonInt) + " "
                          + "AND v.fpInventurwert<=" + DbTools.ValueToDBValue(AuswahlBisInt) + " ";
                }
            }

            if (AuswahlArt == SelektionsArt.AlleArtikel)
            {
                // Kein Einfluß auf die Query.
            }
            else if (AuswahlArt == SelektionsArt.Einlagerungszeitpunkt)
            {
                // Both bounds are OLE Automation dates held in decimals; the fractional part is
                // the time of day, so .5 means 12:00.
                DateTime fromDate = DateTime.FromOADate(Convert.ToDouble(AuswahlVonInt));
                DateTime toDate = DateTime.FromOADate(Convert.ToDouble(AuswahlBisInt));

                // The parts are joined without zero padding, so a single-digit month or minute
                // appears as one digit.
                string fromDateString = fromDate.Year + "-" + fromDate.Month + "-" + fromDate.Day + " "
                        + fromDate.Hour + ":" + fromDate.Minute + ":" + fromDate.Second;

                string toDateString = toDate.Year + "-" + toDate.Month + "-" + toDate.Day + " "
                        + toDate.Hour + ":" + toDate.Minute + ":" + toDate.Second;

                query = " v.VariantenID=LEinlagerung.VariantenID AND LEinlagerung.LetzteEinlagerung>="
                        + DbTools.ValueToDBValue(fromDateString) + " AND LEinlagerung.LetzteEinlagerung<="
                        + DbTools.ValueToDBValue(toDateString) + " ";
                // Die fiktive Tabelle LEinlagerung ist in abfrageLetzteAuslagerung zusammengesetzt.
            }

            if ((AuswahlArt == SelektionsArt.Lieferant) && (joinStringLieferant == null))
            {
                joinStringLieferant = " LEFT JOIN lieferantenartikelstamm la ON v.VariantenID=la.VariantenID";
            }
            if ((AuswahlArt == SelektionsArt.Warengruppe) && (joinStringWarengruppe == null))
            {
                joinStringWarengruppe = " LEFT JOIN artikelkategorienzuordnung akz ON v.BasisArtikelID=akz.BasisArtikelID LEFT JOIN kategorien k ON k.kategorienid=akz.kategorienid ";
            }

            whereString = query;

            // query stays null when AuswahlArt adds no condition of its own, for example
            // AlleArtikel. Only the general conditions below then apply.
            if (whereString != null)
            {
                whereString = " AND" + whereString;
            }

            // Always appended, so whereString is never null after this point and only items with
            // bBestandfuehrung=1 are selected; for AlleArtikel it is just this filter.
            whereString += " AND ba.bBestandfuehrung=1 ";

            // Es dürfen nur Artikel genommen werden, die noch nicht in einer Inventur sind, die aktiv ist.
            // Es soll auch keine Umbuchungsinventur und Neulagerinventur 
            //  sein, für den gleichen Artikel gleichzeitig im Gang sein. 
            // Deswegen wird auch nicht zwischen den InventurenTypen unterschieden.

            string leoAbfrage = "";

            #region Ermitteln LEO-SQL
            if (this.AktInventur.InventurBeiNullbestand == false)
            {
                this.lagereinzelobjektBool = true;
            }
            if (this.lagereinzelobjektBool == true)
            {
                // Without zero stock this is an inner join, so only variants with storage objects
                // on that place remain; with zero stock it is a LEFT join and DISTINCT in the main
                // query removes the repeated rows.
                leoAbfrage = (this.AktInventur.InventurBeiNullbestand ? " LEFT" : "") + " JOIN lagereinzelobjekte leo ON v.VariantenID=leo.VariantenID AND lp.LagerplatzID=leo.LagerplatzID";
            }
            else
            {
                leoAbfrage = "";
            }
            #endregion

            string lagerzuordnungabfrage = "";
            // Each assignment becomes one condition: LagerBereichID 0 filters by store, else
            // lagerplatzID 0 filters by area, else by place. Store 3 plus area 4 gives " AND (
            // lp.LagerortID=3 OR  lp.LagerbereichID=4 ) "; an empty list gives "1=1".
            if (!alleLager)
            {
                lagerzuordnungabfrage = " AND (";

                if ((lagerzuordnungen != null && lagerzuordnungen.Count != 0))
                {
                    for (int i = 0; i < lagerzuordnungen.Count; i++)
                    {
                        aktuelleLagerZuordnung = lagerzuordnungen[i];

                        if (i != lagerzuordnungen.Count - 1)
                        {
                            if (aktuelleLagerZuordnung.LagerBereichID == 0)
                            {
                                lagerzuordnungabfrage += " lp.LagerortID=" + aktuelleLagerZuordnung.LagerID + " OR ";
                            }
                            else
                            {
                                if (aktuelleLagerZuordnung.lagerplatzID == 0)
                                {
                                    lagerzuordnungabfrage += " lp.LagerbereichID=" + aktuelleLagerZuordnung.LagerBereichID + " OR ";
                                }
                                else
                                {
                                    lagerzuordnungabfrage += " lp.LagerplatzID=" + aktuelleLagerZuordnung.lagerplatzID + " OR ";
                                }
                            }
                        }
                        else
                        {
                            if (aktuelleLagerZuordnung.LagerBereichID == 0)
                            {
                                lagerzuordnungabfrage += " lp.LagerortID=" + aktuelleLagerZuordnung.LagerID;
                            }
                            else
                            {
                                if (aktuelleLagerZuordnung.lagerplatzID == 0)
                                {
                                    lagerzuordnungabfrage += " lp.LagerbereichID=" + aktuelleLagerZuordnung.LagerBereichID;
                                }
                                else
                                {
                                    lagerzuordnungabfrage += " lp.LagerplatzID=" + aktuelleLagerZuordnung.lagerplatzID;
                                }
                            }
                        }
                    }
                }
                else
                {
                    lagerzuordnungabfrage += " 1=1";
                }

                lagerzuordnungabfrage += " ) ";
            }

            String abfrageLetzteAuslagerung = "";

            if (AuswahlArt == SelektionsArt.Einlagerungszeitpunkt)
            {
                // Derived table with the latest movement date of type 1 per variant, joined
                // through the LEinlagerung condition built above.
                abfrageLetzteAuslagerung = ",(SELECT MAX(dateBewegDatum) AS LetzteEinlagerung, VariantenID FROM lagerbewegung WHERE LagerBewegung.bBewegungTyp=1 GROUP BY VariantenID) LEinlagerung ";
            }

            if ((AuswahlArt == SelektionsArt.Artikelnummer) || (AuswahlArt == SelektionsArt.AlleArtikel))
            {
                // Only for these two types, and its result is not used here; it only tells the
                // user that items already in a running inventory are left out of the lists.
                ArtikelBereitsInInventurVorhanden(joinStringWarengruppe, abfrageLetzteAuslagerung, innerjoinOnLagerplatz, leoAbfrage, joinStringLieferant, whereString, lagerzuordnungabfrage, this.AktInventur.InventurBeiNullbestand);
            }

            //Selektierte Artikel ermitteln, die noch nicht in einer aktiven Inventur sind
            // Menge des Lagerbereichs muß auch noch ermittelt werden.
            // Falls auch Lagereinzelobjekte dann muss entsprechend auch hierauf eingeschränkt und
            // bei der obligatorischen Ware ZE und VK nicht in der Liste erscheinen!
            // Es wird grundsätzlich mit Lagerplätzen gearbeitet, das heißt LEFT JOIN mit Lagerplatz.
            IList artikelIDListe = dbConn.getmore("SELECT DISTINCT v.VariantenID,lv.LagervarianteID FROM varianten v"
                            + abfrageLetzteAuslagerung
                            + " JOIN basisartikel ba ON v.BasisArtikelID=ba.BasisArtikelID "
                            + (innerjoinOnLagerplatz ? "LEFT" : "")
                            + " JOIN lagervariante lv ON v.VariantenID=lv.VariantenID LEFT JOIN lagerplatz lp ON lv.LagerplatzID = lp.LagerplatzID "
                            + leoAbfrage + joinStringWarengruppe + " " + joinStringLieferant
                            + " WHERE v.BasisArtikelID<>1"
                            + " AND (lv.bInventur=0 OR lv.bInventur IS NULL) "
                            + whereString + lagerzuordnungabfrage
                            + ((AktInventur.InventurBeiNullbestand) ? "" : " AND lv.fpBestand<>0"));

            switch (Verknüpfung)
            {
                case LogischeVerknüfpung.Und:
                    {
                        // Und adds to what earlier calls collected; keys already present are
                        // skipped, so repeated calls build a union.
                        foreach (IList IDfromDB in artikelIDListe)
                        {
                            if (innerjoinOnLagerplatz)
                            {
                                // Only in the LEFT-join case can the stock-variant column be null;
                                // such variants go to ArtikelOhneLagerplatz by variant ID.
                                if (IDfromDB[1] == null)
                                {
                                    if (!this.ArtikelOhneLagerplatz.Contains(((int)IDfromDB[0])))
                                    {
                                        this.ArtikelOhneLagerplatz.Add(((int)IDfromDB[0]));
                                    }
                                }
                                else
                                {
                                    int LagervariantenID;
                                    if (int.TryParse(IDfromDB[1].ToString(), out LagervariantenID))
                                    {
                                        if (!ArtikelIDList.ContainsKey(LagervariantenID))
                                        {
                                            ArtikelIDList.Add(LagervariantenID, IDfromDB);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                int LagervariantenID;
                                if (int.TryParse(IDfromDB[1].ToString(), out LagervariantenID))
                                {
                                    if (!ArtikelIDList.ContainsKey((LagervariantenID)))
                                    {
                                        ArtikelIDList.Add(LagervariantenID, IDfromDB);
                                    }
                                }
                            }
                        }
                    } break;
                case LogischeVerknüfpung.Nicht:
                    {
                        // Rows without a stock variant are noted separately as well, because
                        // SelektionVereinen can remove them only by variant ID.
                        foreach (IList newID in artikelIDListe)
                        {
                            if (newID[1] == null)
                            {
                                if (!this.ArtikelOhneLagerplatznot.Contains(((int)newID[0])))
                                {
                                    this.ArtikelOhneLagerplatznot.Add(((int)newID[0]));
                                }
                            }
                            if (!ArtikelIDlistnot.Contains(newID))
                            {
                                ArtikelIDlistnot.Add(newID);
                            }
                        }
                    } break;
                case LogischeVerknüfpung.Mindestwert:
                    {
                        foreach (IList newID in artikelIDListe)
                        {
                            int LagervariantenID;
                            // Rows without a stock variant or with an unparsable ID are skipped,
                            // so items without a storage place never enter the minimum-value set.
                            if (newID[1] != null && int.TryParse(newID[1].ToString(), out LagervariantenID) && !ArtikelIDlistmindestwert.ContainsKey(LagervariantenID))
                            {
                                ArtikelIDlistmindestwert.Add(LagervariantenID, newID);
                            }
                        }
                    } break;
            }
        }

        /// <summary>
        /// Does nothing while the minimum-value set is empty; otherwise ArtikelIDList becomes its
        /// intersection with that set. With {1,2,3} against {2,3,4,5} the first branch runs and
        /// leaves {2,3}.
        /// </summary>
        public void SelektionenTrennen()
        {
            if (ArtikelIDlistmindestwert.Count > 0)
            {
                Dictionary<int, IList> newAIDL = new Dictionary<int, IList>();

                if (ArtikelIDlistmindestwert.Count < ArtikelIDList.Count)
                {
                    foreach (KeyValuePair<int, IList> pair in ArtikelIDlistmindestwert)
                    {
                        if (ArtikelIDList.ContainsKey(pair.Key))
                        {
                            newAIDL.Add(pair.Key, pair.Value);
                        }
                    }
                }
                else if (ArtikelIDList.Count > 0)
                {
                    foreach (KeyValuePair<int, IList> pair in ArtikelIDList)
                    {
                        if (ArtikelIDlistmindestwert.ContainsKey(pair.Key))
                        {
                            newAIDL.Add(pair.Key, pair.Value);
                        }
                    }
                }
                else
                {
                    // With nothing selected otherwise, the minimum-value set is taken whole only
                    // when the inventory has exactly one assignment; in all other cases
                    // ArtikelIDList ends up empty.
                    if (AktInventur.ZuordList.Count == 1)
                    {
                        // Both fields then point to the same dictionary instance, so later changes
                        // to one show in the other.
                        newAIDL = ArtikelIDlistmindestwert;
                    }
                }

                // Empties the old dictionary instance before the field is replaced, so any other
                // holder of that instance also sees it empty.
                ArtikelIDList.Clear();
                ArtikelIDList = newAIDL;
            }
        }

        /// <summary>
        /// Removes everything collected under Nicht from the Und selection: stock variants by
        /// LagervarianteID, items without a storage place by variant ID.
        /// </summary>
        public void SelektionVereinen()
        {
            foreach (IList ID in ArtikelIDlistnot)
            {
                int LagervariantenID;
                // Rows without a stock variant are skipped here and handled through
                // ArtikelOhneLagerplatznot below.
                if (ID[1] != null && int.TryParse(ID[1].ToString(), out LagervariantenID))
                {
                    if (ArtikelIDList.ContainsKey(LagervariantenID))
                    {
                        ArtikelIDList.Remove(LagervariantenID);
                    }
                }
            }

            // ArtikelOhneLagerplatznot holds the items without a storage place gathered under
            // Nicht; they are removed from ArtikelOhneLagerplatz.
            foreach (int ID in this.ArtikelOhneLagerplatznot)
            {
                if (this.ArtikelOhneLagerplatz.Contains(ID))
                {
                    this.ArtikelOhneLagerplatz.Remove(ID);
                }
            }
        }

        /// <summary>
        /// Marks the selection as changed; Delete clears the mark again.
        /// </summary>
        public void SetModified()
        {
            modified = true;
        }

        /// <summary>
        /// gibt false zurück, wenn Artikel gefunden wurden, die bereits in Inventur sind
        /// , gibt true zurück, wenn keine Artikel gefunden wurden, die bereits in Inventur sind.
        /// </summary>
        /// <returns></returns>
        public static bool ArtikelBereitsInInventurVorhanden(String abfrageKategorien, String abfrageLetzteEinlagerung, bool lagerlos, String leoAbfrage, String lieferantenkatalogArtikelabfrage, String where, String lagerabfrage, bool inventurNullbestand)
        {
            // Mirrors the main query of Selektion with the same joins and filters but requires
            // lv.bInventur<>0, so it finds selected items whose stock variants are already
            // flagged; it uses DbConnection.Current, not an instance connection.
            IList artikelIDListe = DbConnection.Current.getmore("SELECT DISTINCT v.VariantenID FROM varianten v "
                            + abfrageLetzteEinlagerung
                            + " JOIN basisartikel ba ON v.BasisArtikelID=ba.BasisArtikelID "
                            + (lagerlos ? "LEFT" : "")
                            + " JOIN lagervariante lv ON v.VariantenID=lv.VariantenID LEFT JOIN lagerplatz lp ON lv.LagerplatzID=lp.LagerplatzID "
                            + leoAbfrage + " " + abfrageKategorien + " " + lieferantenkatalogArtikelabfrage
                            + " WHERE v.BasisArtikelID<>1"
                            + " AND lv.bInventur<>0 "
                            + where + lagerabfrage + ((inventurNullbestand) ? "" : " AND lv.fpBestand<>0"));
            if (artikelIDListe != null && artikelIDListe.Count > 0)
            {
                Daten.VerweisManager.SendMessage(Sprachtools.Translate("In den Zähllisten werden nicht alle Artikel aus Ihrer Auswahl angezeigt, da diese sich bereits in laufenden Inventuren befinden."), Sprachtools.S_Hinweis);
                return false;
            }

            return true;
        }

        /// <summary>
        /// gibt false zurück, wenn Artikel gefunden wurden, die bereits in Inventur sind
        /// , gibt true zurück, wenn keine Artikel gefunden wurden, die bereits in Inventur sind.
        /// </summary>
        /// <returns></returns>
        public static bool ArtikelBereitsInInventurBereichVorhanden(String abfrageKategorien, String abfrageLetzteEinlagerung, bool lagerlos, String leoAbfrage, String lieferantenkatalogArtikelabfrage, String where, String lagerabfrage, bool inventurNullbestand, String artNrVon, String artNrBis)
        {
            // Same query as ArtikelBereitsInInventurVorhanden; artNrVon and artNrBis are only used
            // in the message, where an empty upper bound shows as the translated "unendlich".
            IList artikelIDListe = DbConnection.Current.getmore("SELECT DISTINCT v.VariantenID FROM varianten v "
                            + abfrageLetzteEinlagerung
                            + " JOIN basisartikel ba ON v.BasisArtikelID=ba.BasisArtikelID "
                            + (lagerlos ? "LEFT" : "")
                            + " JOIN lagervariante lv ON v.VariantenID=lv.VariantenID LEFT JOIN lagerplatz lp ON lv.LagerplatzID=lp.LagerplatzID "
                            + leoAbfrage + " " + abfrageKategorien + " " + lieferantenkatalogArtikelabfrage
                            + " WHERE v.BasisArtikelID<>1"
                            + " AND lv.bInventur<>0 "
                            + where + lagerabfrage + ((inventurNullbestand) ? "" : " AND lv.fpBestand<>0"));
            if (artikelIDListe != null && artikelIDListe.Count > 0)
            {
                VerweisManager.SendMessage(
                    Sprachtools.Translate(
                        "Einige Artikel der Selektion von Artikelnummer {0} bis Artikelnummer {1} sind bereits in anderen Inventuren vorhanden.",
                        artNrVon,
                        String.IsNullOrEmpty(artNrBis) ? Sprachtools.Translate("unendlich") : artNrBis
                        ), Sprachtools.S_Hinweis);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finds the stock variant that matches variant and storage place of one count line and
        /// clears its bInventur flag; without a match nothing changes. It runs on the user's
        /// connection without its own transaction.
        /// </summary>
        public static void LöscheEinzelFlag(User User, int IVid)
        {
            int LVid = 0;
            DbConnection conn = User.Datenbankverbindung;
            using (IDataReaderEx reader = conn.getResultReaderEx("SELECT lv.LagerVarianteID FROM inventurvariante iv,lagervariante lv WHERE lv.VariantenID=iv.VariantenID AND lv.LagerplatzID=iv.LagerplatzID AND iv.InventurVarianteID=" + IVid.ToString()))
            {
                if (reader.Read())
                {
                    LVid = reader.GetInt32("LagerVarianteID");
                }
            }
            if (LVid > 0)
            {
                try
                {
                    conn.UpdateValues("LagerVariante", "LagerVarianteID=" + LVid.ToString(), new Parameter("bInventur", false));
                }
                catch (System.Exception)
                {
                    throw new System.ApplicationException(Sprachtools.Translate("Fehler beim Löschen des InventurFlags aufgetreten."));
                }
            }
        }
        /// <summary>
        /// Clears bInventur on every stock variant of every variant in the given inventory, the
        /// opposite of the flag update in SaveNormalinventur, inside one transaction on
        /// DbConnection.Current.
        /// </summary>
        public static void LöschenFlags(int INvid)
        {
            try
            {
                DbConnection.Current.BeginTransaction_OBSOLETE();
                DbConnection.Current.nonquery("UPDATE lagervariante lv, inventurvariante iv SET lv.bInventur=0 WHERE lv.VariantenID=iv.VariantenID AND iv.InventurID=" + INvid.ToString());
                DbConnection.Current.Commit_OBSOLETE();
            }
            catch (System.Exception)
            {
                DbConnection.Current.Rollback_OBSOLETE();
                // Any failure rolls back and ends as a translated ApplicationException naming the
                // inventory ID; the original exception is not passed on.
                throw new System.ApplicationException(Sprachtools.Translate("Fehler beim Laden der LagerVariantenID's zur Inventur#{0} aufgetreten.", INvid));
            }
        }
    }
}
