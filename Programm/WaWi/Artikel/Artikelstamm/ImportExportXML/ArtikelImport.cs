/*
 * Reads an article import DataSet whose tables hold base articles, variants, prices, scale
 * discounts, language texts, images and units, and links the rows into an in-memory graph keyed by
 * the import IDs. It then writes the selected entries into the article master data. LadeXML must
 * run before Importieren: it fills the shared sorted lists, drops base articles without a variant
 * and flags those whose article number already exists. Importieren handles each selected base
 * article in its own transaction and lets ImportiereUndSpeichereBasisartikel copy fields according
 * to the bit masks optionen and preisOptionen. The loaders delete rows from the DataSet as they
 * read them, so the geladen flag keeps a second load from running.
 */
using Daten;
using DatabaseLibrary;
using FiBuModul.FiBuEinrichtung;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using WaWi.Artikel.Rabatte;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace WaWi.Artikel.Artikelstamm.ImportExportXML
{
    /// <summary>
    /// Holds the DataSet given at construction and the lists derived from it. One instance serves
    /// one import run, because loading empties the source tables.
    /// </summary>
    public class ArtikelImport
    {
        /// <summary>
        /// Source data. The Lade methods remove rows from the tables they read, so after LadeXML
        /// only tables not read here, such as the Mandant table, keep their rows.
        /// </summary>
        private DataSet ds;
        /// <summary>
        /// Base articles keyed by import BasisArtikelID. After LadeXML every entry has a linked
        /// ArtikelXML, and the ascending key order is the import order.
        /// </summary>
        private SortedList<int, BasisArtikelXML> listBasisArtikel = new SortedList<int, BasisArtikelXML>();
        /// <summary>
        /// Variants keyed by import VariantenID. LadeRabatte uses it to attach scale discounts, and
        /// for a duplicate ID the first row read, the one nearest the table end, is kept.
        /// </summary>
        private SortedList<int, ArtikelXML> listArtikel = new SortedList<int, ArtikelXML>();
        /// <summary>
        /// Language texts grouped by TexteID, which base articles reference through KurzBeschrID
        /// and LangBeschrID.
        /// </summary>
        private SortedList<int, List<SprachTextXML>> listListSprachtext = new SortedList<int, List<SprachTextXML>>();
        /// <summary>
        /// Language IDs of the target database keyed by the value found in SprachTextXML.Sprache.
        /// It is filled at the end of LadeXML, and AddSprachtext uses it to skip texts in unknown
        /// languages.
        /// </summary>
        private SortedList<string, int> listSprachen = new SortedList<string, int>();
        /// <summary>
        /// Target database units keyed by the unit ID used inside the import file. It only holds
        /// units that could be matched, so its indexer throws KeyNotFoundException for any other
        /// import ID.
        /// </summary>
        private SortedList<int, Einheit> listEinheitenNachImportIDs = new SortedList<int, Einheit>();
        /// <summary>
        /// Set while reading prices and discounts when a row carries a positive value of that kind.
        /// They stay false until LadeXML has run.
        /// </summary>
        private bool hatEKP, hatVKP, hatVKPstaffeln, hatAktionspreis;
        /// <summary>
        /// Guards LadeXML against a second run, which would find the source tables already emptied.
        /// </summary>
        private bool geladen = false;

        public SortedList<int, BasisArtikelXML> ListBasisArtikel
        {
            get { return listBasisArtikel; }
        }

        public bool HatEKP
        {
            get { return hatEKP; }
        }

        public bool HatVKP
        {
            get { return hatVKP; }
        }

        /// <summary>
        /// Set by any discount row, even one whose VariantenID matches no loaded variant.
        /// </summary>
        public bool HatVKPstaffeln
        {
            get { return hatVKPstaffeln; }
        }

        public bool HatAktionspreis
        {
            get { return hatAktionspreis; }
        }

        /// <summary>
        /// Only stores the DataSet. Nothing is read until LadeXML.
        /// </summary>
        public ArtikelImport(DataSet ds)
        {
            this.ds = ds;
        }

        /// <summary>
        /// Reads the version column from the first row of the Mandant table. It throws if that
        /// table is missing or empty, and the `as` cast yields null when the cell is DBNull or not
        /// a string.
        /// </summary>
        public string ZephirVersionQuellmandant()
        {
            DataTable dt = ds.Tables[MandantXML.TableName];
            return dt.Rows[0][dt.Columns[MandantXML.ColName_aZephirVersion]] as string;
        }

        /// <summary>
        /// Lädt Inhalte aus der Import-XML
        /// </summary>
        /// <returns>Gibt zurück, ob Einträge im DataSet existieren</returns>
        public bool LadeXML()
        {
            // Loads all tables once and returns whether any importable base article remains. A
            // repeated call skips loading and returns the result for the lists as they stand.
            if (!geladen)
            {
                // Base articles come first, because LadeArtikel and LadeBasisartikelImage attach
                // to listBasisArtikel. LadeArtikel must precede LadeRabatte, which attaches
                // discounts to listArtikel.
                LadeBasisArtikel();
                LadeArtikel();
                LadeRabatte();
                LadeSprachtext();
                LadeBasisartikelImage();
                LadeEinheit();

                // Base articles without a variant row are dropped, iterating backwards so RemoveAt
                // does not shift indices still to be visited. Later code dereferences ArtikelXML
                // without a null check.
                for (int i = listBasisArtikel.Count - 1; i >= 0; i--)
                    if (listBasisArtikel[listBasisArtikel.Keys[i]].ArtikelXML == null)
                        listBasisArtikel.RemoveAt(i);

                // Must follow the cleanup above because it reads ArtikelXML of every remaining
                // entry.
                MarkiereVorhandeneArtikel();

                listSprachen = Sprache.LadeSprachIDs();
            }

            geladen = true;
            return listBasisArtikel.Count > 0;
        }

        /// <summary>
        /// Sets NeuerArtikel to false for each base article whose article number already exists in
        /// varianten. The checks are batched: one SELECT per article, joined by UNION and sent
        /// after every 50th article and after the last. Each SELECT returns the import key as the
        /// constant column id, so result rows map straight back to list entries. For example, 120
        /// articles send queries at i = 49, 99 and 119.
        /// </summary>
        private void MarkiereVorhandeneArtikel()
        {
            string query = "";
            for (int i = 0; i < listBasisArtikel.Count; i++)
            {
                int k = listBasisArtikel.Keys[i];
                BasisArtikelXML b = listBasisArtikel[k];
                if (query != "")
                    query += " UNION ";
                query += "SELECT " + k.ToString() + " AS id FROM varianten WHERE aartikelnummer='" + DbTools.Escape(b.ArtikelXML.aArtikelNummer) + "'";
                if (i + 1 == listBasisArtikel.Count || (i + 1) % 50 == 0)
                {
                    using (DataReaderEx rr = DbConnection.Current.getResultReaderEx(query))
                    {
                        while (rr.Read())
                        {
                            listBasisArtikel[rr.GetInt32("id")].NeuerArtikel = false;
                        }
                    }
                    query = "";
                }
            }
        }

        /// <summary>
        /// Maps each unit of the import file to a target unit, first by its unit symbol and, only
        /// if that fails, by the same numeric ID. Units matching neither are left out, and for a
        /// duplicate EinheitID the first match read wins.
        /// </summary>
        private void LadeEinheit()
        {
            DataTable dt = ds.Tables[EinheitXML.TableName];
            if (dt != null)
            {
                while (dt.Rows.Count > 0)
                {
                    EinheitXML e = new EinheitXML(dt, dt.Rows.Count - 1);
                    Einheit ein = EinheitenTabelle.GetEinheitByMatchCodeAndNothingMore(e.aEinheitenzeichen);
                    if (ein == null)
                        ein = EinheitenTabelle.GetEinheitByID(e.EinheitID);
                    if (ein != null && !listEinheitenNachImportIDs.ContainsKey(e.EinheitID))
                        listEinheitenNachImportIDs.Add(e.EinheitID, ein);
                    dt.Rows.RemoveAt(dt.Rows.Count - 1);
                }
            }
        }

        /// <summary>
        /// Attaches image rows to their base articles and drops rows for unknown IDs. With several
        /// rows per base article, the one read last, nearest the table top, stays.
        /// </summary>
        private void LadeBasisartikelImage()
        {
            DataTable dt = ds.Tables[BasisartikelImageXML.TableName];
            if (dt != null)
            {
                while (dt.Rows.Count > 0)
                {
                    BasisartikelImageXML bild = new BasisartikelImageXML(dt, dt.Rows.Count - 1);
                    if (listBasisArtikel.ContainsKey(bild.BasisArtikelID))
                    {
                        listBasisArtikel[bild.BasisArtikelID].BasisartikelImageXML = bild;
                    }
                    dt.Rows.RemoveAt(dt.Rows.Count - 1);
                }
            }
        }

        /// <summary>
        /// Groups language texts by TexteID. Each list holds its rows in reverse table order.
        /// </summary>
        private void LadeSprachtext()
        {
            DataTable dt = ds.Tables[SprachTextXML.TableName];
            if (dt != null)
            {
                while (dt.Rows.Count > 0)
                {
                    SprachTextXML sText = new SprachTextXML(dt, dt.Rows.Count - 1);
                    if (!listListSprachtext.ContainsKey(sText.TexteID))
                    {
                        List<SprachTextXML> l = new List<SprachTextXML>();
                        listListSprachtext.Add(sText.TexteID, l);
                    }
                    listListSprachtext[sText.TexteID].Add(sText);
                    dt.Rows.RemoveAt(dt.Rows.Count - 1);
                }
            }
        }

        /// <summary>
        /// Reads base articles keyed by BasisArtikelID. With duplicate IDs, the row nearest the
        /// table end is kept.
        /// </summary>
        private void LadeBasisArtikel()
        {
            DataTable dt = ds.Tables[BasisArtikelXML.TableName];
            if (dt != null)
            {
                while (dt.Rows.Count > 0)
                {
                    // Every loader reads the last row and then removes it, so index Count - 1
                    // always points at an unread row and the loop ends when the table is empty.
                    BasisArtikelXML basart = new BasisArtikelXML(dt, dt.Rows.Count - 1);
                    if (!listBasisArtikel.ContainsKey(basart.BasisArtikelID))
                        listBasisArtikel.Add(basart.BasisArtikelID, basart);
                    dt.Rows.RemoveAt(dt.Rows.Count - 1);
                }
            }
        }

        /// <summary>
        /// First indexes the price rows by VariantenID and records which price kinds occur. It then
        /// reads the variants, links each to its prices and to its base article, and indexes them
        /// for LadeRabatte. A base article keeps one variant: when several rows name the same
        /// BasisArtikelID, the one read last, nearest the table top, overwrites the others.
        /// </summary>
        private void LadeArtikel()
        {
            SortedList<int, ArtikelPreiseXML> listArtikelPreise = new SortedList<int, ArtikelPreiseXML>();

            DataTable dt = ds.Tables[ArtikelPreiseXML.TableName];
            if (dt != null)
            {
                while (dt.Rows.Count > 0)
                {
                    ArtikelPreiseXML ap = new ArtikelPreiseXML(dt, dt.Rows.Count - 1);
                    if (!listArtikelPreise.ContainsKey(ap.VariantenID))
                        listArtikelPreise.Add(ap.VariantenID, ap);
                    dt.Rows.RemoveAt(dt.Rows.Count - 1);

                    // The flags look at every price row, including duplicates and rows no variant
                    // references. A value of 0 or less does not set a flag.
                    if (ap.fpAktionspreis > 0)
                        hatAktionspreis = true;
                    if (ap.fpPL1 > 0)
                        hatVKP = true;
                    if (ap.fpPL2 > 0)
                        hatVKP = true;
                    if (ap.fpPL3 > 0)
                        hatVKP = true;
                    if (ap.fpPL4 > 0)
                        hatVKP = true;
                    if (ap.fpPL5 > 0)
                        hatVKP = true;
                    if (ap.fpPL6 > 0)
                        hatVKP = true;
                    if (ap.fpEKPManuell > 0)
                        hatEKP = true;
                }
            }

            dt = ds.Tables[ArtikelXML.TableName];
            if (dt != null)
            {
                while (dt.Rows.Count > 0)
                {
                    ArtikelXML art = new ArtikelXML(dt, dt.Rows.Count - 1);
                    if (listArtikelPreise.ContainsKey(art.VariantenID))
                        art.ArtikelPreiseXML = listArtikelPreise[art.VariantenID];
                    if (listBasisArtikel.ContainsKey(art.BasisArtikelID))
                        listBasisArtikel[art.BasisArtikelID].ArtikelXML = art;
                    if (!listArtikel.ContainsKey(art.VariantenID))
                        listArtikel.Add(art.VariantenID, art);
                    dt.Rows.RemoveAt(dt.Rows.Count - 1);
                }
            }
        }

        /// <summary>
        /// Adds each discount row to the StaffelPreiseXML list of its variant and drops rows for
        /// unknown variants. Any row, matched or not, sets hatVKPstaffeln.
        /// </summary>
        private void LadeRabatte()
        {
            DataTable dt = ds.Tables[RabattXML.TableName];
            if (dt != null)
            {
                while (dt.Rows.Count > 0)
                {
                    RabattXML rabatt = new RabattXML(dt, dt.Rows.Count - 1);
                    if (listArtikel.ContainsKey(rabatt.VariantenID))
                        listArtikel[rabatt.VariantenID].StaffelPreiseXML.Add(rabatt);
                    dt.Rows.RemoveAt(dt.Rows.Count - 1);
                    hatVKPstaffeln = true;
                }
            }
        }

        /// <summary>
        /// Importiert die Artikel aus der Import-XML
        /// </summary>
        public string Importieren(IProgressDialog ProgressManager, int optionen, int preisOptionen)
        {
            // Imports every selected base article (Ausgewählt) in its own transaction. An article
            // found by its number is loaded in edit mode, otherwise a new one is created; the
            // fields are then copied and the transaction is committed. Any exception rolls back
            // that article, counts it as failed and lets the loop go on. The result holds a counts
            // line, then the error lines, then the info lines, each block separated by a blank
            // line when present.
            int importiert = 0, fehler = 0;
            string fehlerString = "", infoString = "", text = "";
            bool neu = false;
            Basisartikel artikel = null;

            // The progress total counts all base articles, unselected ones included. The abort
            // check comes after BeginIncrement, so an abort stops before the next article and
            // keeps those already committed.
            using (IProgressIncrement dlg = ProgressManager.UseIncrement(listBasisArtikel.Count, Sprachtools.Translate("Artikel"), Sprachtools.Translate("werden importiert"), 0))
            {
                foreach (BasisArtikelXML basart in listBasisArtikel.Values)
                {
                    dlg.BeginIncrement(basart.ArtikelXML.aArtikelNummer);
                    if (ProgressManager.HasAborted)
                    {
                        fehlerString = Sprachtools.Translate("Abbruch durch Benutzer") + "\r\n" + fehlerString;
                        break;
                    }
                    if (basart.Ausgewählt)
                    {
                        text = "";
                        DbConnection.Current.BeginTransaction_OBSOLETE();
                        try
                        {
                            // Existence is checked again inside the transaction instead of using
                            // NeuerArtikel. If several variants share the number, the first row
                            // returned decides which base article is updated.
                            using (DataReaderEx rr = DbConnection.Current.getResultReaderEx("SELECT variantenID FROM varianten WHERE aartikelnummer='" + DbTools.Escape(basart.ArtikelXML.aArtikelNummer) + "'"))
                            {
                                if (rr.Read())
                                {
                                    neu = false;
                                    artikel = Variante.Load(rr.GetInt32("variantenID")).BasisArtikel;
                                    artikel.QueryEditmode();
                                }
                                else
                                {
                                    neu = true;
                                    artikel = new Basisartikel(User.Current);
                                }
                            }

                            text = ImportiereUndSpeichereBasisartikel(artikel, basart, optionen, preisOptionen, neu);

                            artikel.LeaveEditmode();

                            if (neu)
                                infoString += text + Sprachtools.Translate("Artikel") + " " + basart.ArtikelXML.aArtikelNummer + " " + Sprachtools.Translate("neu angelegt.") + "\r\n";
                            else
                                infoString += text + Sprachtools.Translate("Artikel") + " " + basart.ArtikelXML.aArtikelNummer + " " + Sprachtools.Translate("aktualisiert.") + "\r\n";
                            importiert++;
                            DbConnection.Current.Commit_OBSOLETE();
                        }
                        catch (Exception exc)
                        {
                            // The exception message goes into the error text, and the next article
                            // starts a fresh transaction.
                            DbConnection.Current.Rollback_OBSOLETE();
                            fehlerString += Sprachtools.Translate("Artikel") + " " + basart.ArtikelXML.aArtikelNummer + " :" + Sprachtools.Translate("Fehler beim Import") + " :" + exc.Message + "\r\n";
                            fehler++;
                        }
                    }
                }
            }
            if (fehlerString == "")
                fehlerString = Sprachtools.Translate("{0} erfolgreich", importiert.ToString()) + ", " + Sprachtools.Translate("{0} fehlgeschlagen", fehler.ToString()) + "\r\n";
            else
                fehlerString = Sprachtools.Translate("{0} erfolgreich", importiert.ToString()) + ", " + Sprachtools.Translate("{0} fehlgeschlagen", fehler.ToString()) + "\r\n\r\n" + fehlerString;

            if (infoString == "")
                return fehlerString;
            else
                return fehlerString + "\r\n" + infoString;
        }

        private string ImportiereUndSpeichereBasisartikel(Basisartikel basisartikel, BasisArtikelXML b, int optionen, int preisOptionen, bool neu)
        {
            // Copies one import record onto the base article and its default variant and saves it.
            // It then replaces scale prices and may overwrite the creation and change dates
            // directly in the table. For a new article almost every group is written; for an
            // existing one only the groups whose optionen bit is set. Returns the notes from the
            // unit assignment.
            string s = "";
            Variante var = basisartikel.DefaultVariante;
            ArtikelXML a = b.ArtikelXML;
            List<SprachTextXML> liste = null;
            // Each price kind has two bits: 16, 32, 64 and 128 apply to new articles, 1, 2, 4 and
            // 8 to existing ones. For example, preisOptionen = 34 (32 + 2) updates selling prices
            // for new and existing articles and nothing else.
            bool updatePreiseEK = neu && (preisOptionen & 16) > 0 || !neu && (preisOptionen & 1) > 0;
            bool updatePreiseVK = neu && (preisOptionen & 32) > 0 || !neu && (preisOptionen & 2) > 0;
            bool updatePreiseStaffel = neu && (preisOptionen & 64) > 0 || !neu && (preisOptionen & 4) > 0;
            bool updatePreiseAktion = neu && (preisOptionen & 128) > 0 || !neu && (preisOptionen & 8) > 0;

            // The number is only written for new articles, since existing ones were found by it.
            if (neu)
                var.Artikelnummer = a.aArtikelNummer;
            // Bits used in this method: 131072 second number, 65536 name, 32768 description, 1024
            // lock flags, 256 stock flags, 512 condition flags, 8192 match code, 4096 drawing
            // number and version, 16384 dimensions. Bits 2, 4 and 262144 to 8388608 govern texts
            // and dates further down.
            if (neu || (optionen & 131072) > 0)
                var.Artikelnummer2 = a.aArtikelNummer2;
            if (neu || (optionen & 65536) > 0)
                var.Bezeichnung = a.aBez;
            if (neu || (optionen & 32768) > 0)
                var.Beschreibung = a.aBeschr;
            if (neu || (optionen & 1024) > 0)
            {
                var.Löschsperre = a.bLoeschsperre;
                basisartikel.Löschsperre = b.bLoeschsperre;
                basisartikel.Änderungssperre = b.bAendersperre;
                basisartikel.Löschmarke = b.bLoeschmarke;
                basisartikel.ArtikelSperreEK = b.bArtikelsperreEK;
                basisartikel.ArtikelSperreVK = b.bArtikelsperreVK;
                basisartikel.Archiv = b.bArchiv;
                basisartikel.Kalkulationssperre = b.bKalksperre;
                basisartikel.Webshop = b.bWebshop;
            }
            if (neu || (optionen & 256) > 0)
            {
                basisartikel.NegativbestandZulassen = b.bNegativbestandZulassen;
                basisartikel.Negativbestandwarnung = b.bNegativbestandWarnung;
                basisartikel.VerfügtbestandüberschreitenZulassen = b.bVerfuegtbestandueberschreitenZulassen;
                basisartikel.Bestandführung = b.bBestandfuehrung;
                basisartikel.MLFührung = b.bMLFuehrung;
                basisartikel.MHD = b.bMHD;
                basisartikel.LagerplatzFührung = b.bLagerplatzfuehrung;
                var.Gebindeverwaltung = a.bGebinde;
            }
            if (neu || (optionen & 512) > 0)
            {
                basisartikel.Provision = b.bProvision;
                basisartikel.PositionsRabatt = b.bPositionsrabatt;
                basisartikel.Skonto = b.bSkonto;
                basisartikel.KonditionenVerwenden = b.bKondition;
            }
            if (neu || (optionen & 8192) > 0)
                basisartikel.Matchcode = b.aMatchCode;
            if (neu || (optionen & 4096) > 0)
            {
                basisartikel.Zeichnungsnummer = b.aZeichnungsnummer;
                basisartikel.Version = b.aVersion;
                if (b.dateVersionVon != DateTime.MinValue)
                    basisartikel.VersionVon = new ZephirDate(b.dateVersionVon);
            }
            // These IDs are only applied inside their known range (0 to 2, or 0 to 1 for
            // BruttoNetto), so a value such as -1 keeps the current setting. They ignore optionen.
            if (b.eSerienNrVerw >= 0 && b.eSerienNrVerw <= 2)
                basisartikel.SerienNrVerw = SerienNrVerw.GetByID(b.eSerienNrVerw);
            if (b.eChargenNrVerw >= 0 && b.eChargenNrVerw <= 2)
                basisartikel.ChargenNrVerw = ChargenNrVerw.GetByID(b.eChargenNrVerw);
            if (b.eZeichnungsNrVerw >= 0 && b.eZeichnungsNrVerw <= 2)
                basisartikel.ZeichnungsNrVerw = ZeichnungsNrVerw.GetByID(b.eZeichnungsNrVerw);
            if (b.eBruttoNetto >= 0 && b.eBruttoNetto <= 1)
                basisartikel.BruttoNetto = BruttoNetto.GetByID(b.eBruttoNetto);
            // An empty Fakturahinweis leaves the current text untouched.
            if (b.aFakturahinweis != "")
                basisartikel.Fakturahinweis = b.aFakturahinweis;
            if (b.BasisartikelImageXML != null)
            {
                basisartikel.ImageData = b.BasisartikelImageXML.bLobbild;
            }

            // These fields and the barcode are written for existing articles too, regardless of
            // optionen.
            basisartikel.GarantieEK = b.GarantieEK;
            basisartikel.GarantieVK = b.GarantieVK;
            basisartikel.WarenNummer = b.aWarenNr;
            basisartikel.Bauform = b.aBauform;
            var.Barcode = a.aBarcode;
            if (a.ArtikelPreiseXML != null)
            {
                // A purchase price of 0 or less is not written, keeping the current price.
                if (updatePreiseEK && a.ArtikelPreiseXML.fpEKPManuell > 0)
                    var.EKPmanuell = a.ArtikelPreiseXML.fpEKPManuell;
                // All six price lists are written together once any one is positive, so zero
                // entries overwrite the other lists. For example, PL1 = 10 with the rest 0 sets
                // list 1 to 10 and lists 2 to 6 to 0.
                if (updatePreiseVK && (a.ArtikelPreiseXML.fpPL1 > 0 || a.ArtikelPreiseXML.fpPL2 > 0 || a.ArtikelPreiseXML.fpPL3 > 0 ||
                    a.ArtikelPreiseXML.fpPL4 > 0 || a.ArtikelPreiseXML.fpPL5 > 0 || a.ArtikelPreiseXML.fpPL6 > 0))
                {
                    var.PreisListe[0] = a.ArtikelPreiseXML.fpPL1;
                    var.PreisListe[1] = a.ArtikelPreiseXML.fpPL2;
                    var.PreisListe[2] = a.ArtikelPreiseXML.fpPL3;
                    var.PreisListe[3] = a.ArtikelPreiseXML.fpPL4;
                    var.PreisListe[4] = a.ArtikelPreiseXML.fpPL5;
                    var.PreisListe[5] = a.ArtikelPreiseXML.fpPL6;
                }
                // DateTime.MinValue marks an absent validity date, which leaves the variant's
                // current date in place.
                if (updatePreiseAktion && a.ArtikelPreiseXML.fpAktionspreis > 0)
                {
                    var.Aktionspreis = a.ArtikelPreiseXML.fpAktionspreis;
                    if (a.ArtikelPreiseXML.dateAPGueltigVon != DateTime.MinValue)
                        var.AktionspreisGültigVon = new ZephirDate(a.ArtikelPreiseXML.dateAPGueltigVon);
                    if (a.ArtikelPreiseXML.dateAPGueltigBis != DateTime.MinValue)
                        var.AktionspreisGültigBis = new ZephirDate(a.ArtikelPreiseXML.dateAPGueltigBis);

                }
            }
            try
            {
                // Any exception from the schema lookup is caught, leaving the schema as it was.
                basisartikel.EkpSchema = EkpSchema.GetByID(b.eEKPSchema);
            }
            catch { }
            // Unit assignment runs before Save, so its changes are stored together with the rest.
            s += EinheitenZuweisen(basisartikel, b, optionen, neu);

            // -1 means no rate was given. Otherwise a purchase tax key with the same rate in the
            // current SKR is searched, excluding the key already set, so a match is always a
            // different key. Its cost account is taken only when not NULL. The rate is formatted
            // invariantly so the decimal separator is a point.
            if (b.StSchlEk != -1)
            {
                using (DataReaderEx rr = DbConnection.Current.getResultReaderEx("SELECT steuerschluesselid,kostenkonto FROM steuerschluessel WHERE eschluesselart=" + (int)SchlüsselArt.Vorsteuer + " AND fpsteuersatz='" + b.StSchlEk.ToString(CultureInfo.InvariantCulture) + "' AND steuerschluesselid != " + basisartikel.SteuerschlüsselEKID + " AND SKRNummer =" + FiBuParameter.GetFibuParameter().SKR.ID))
                {
                    if (rr.Read())
                    {
                        basisartikel.SteuerschlüsselEKID = rr.GetInt32("steuerschluesselid");
                        if (!rr.IsDBNull("kostenkonto"))
                            basisartikel.KostenkontoID = rr.GetInt32("kostenkonto");
                    }
                }
            }
            // Same lookup for the selling tax key, taking its revenue account.
            if (b.StSchlVk != -1)
            {
                using (DataReaderEx rr = DbConnection.Current.getResultReaderEx("SELECT steuerschluesselid,erloeskonto FROM steuerschluessel WHERE eschluesselart=" + (int)SchlüsselArt.Mehrwertsteuer + " AND fpsteuersatz='" + b.StSchlVk.ToString(CultureInfo.InvariantCulture) + "' AND steuerschluesselid != " + basisartikel.SteuerschlüsselVKID + " AND SKRNummer =" + FiBuParameter.GetFibuParameter().SKR.ID))
                {
                    if (rr.Read())
                    {
                        basisartikel.SteuerschlüsselVKID = rr.GetInt32("steuerschluesselid");
                        if (!rr.IsDBNull("erloeskonto"))
                            basisartikel.ErlöskontoID = rr.GetInt32("erloeskonto");
                    }
                }
            }

            // A dimension is only built when its import unit ID is positive and its value nonzero.
            // An unknown unit ID (the lookup throws) or a wrong category (weight must be a weight,
            // height, length and width must be lengths) discards it, and the variant keeps its
            // current value.
            if (neu || (optionen & 16384) > 0)
            {
                WertEinheit weGewicht = null, weHöhe = null, weLänge = null, weBreite = null;
                if (a.fpGewichtWE > 0 && a.fpGewicht != 0)
                {
                    try
                    {
                        weGewicht = new WertEinheit(a.fpGewicht, listEinheitenNachImportIDs[a.fpGewichtWE]);
                    }
                    catch { }
                }
                if (weGewicht != null && weGewicht.AktEinheit.Kategorie != EinheitKategorie.Gewicht)
                    weGewicht = null;
                if (a.fpHoeheWE > 0 && a.fpHoehe != 0)
                {
                    try
                    {
                        weHöhe = new WertEinheit(a.fpHoehe, listEinheitenNachImportIDs[a.fpHoeheWE]);
                    }
                    catch { }
                }
                if (weHöhe != null && weHöhe.AktEinheit.Kategorie != EinheitKategorie.Länge)
                    weHöhe = null;
                if (a.fpLaengeWE > 0 && a.fpLaenge != 0)
                {
                    try
                    {
                        weLänge = new WertEinheit(a.fpLaenge, listEinheitenNachImportIDs[a.fpLaengeWE]);
                    }
                    catch { }
                }
                if (weLänge != null && weLänge.AktEinheit.Kategorie != EinheitKategorie.Länge)
                    weLänge = null;

                if (a.fpBreiteWE > 0 && a.fpBreite != 0)
                {
                    try
                    {
                        weBreite = new WertEinheit(a.fpBreite, listEinheitenNachImportIDs[a.fpBreiteWE]);
                    }
                    catch { }
                }
                if (weBreite != null && weBreite.AktEinheit.Kategorie != EinheitKategorie.Länge)
                    weBreite = null;

                //Zuweisen
                if (weGewicht != null)
                    var.GewichtEinzel = weGewicht;
                if (weLänge != null)
                    var.Länge = weLänge;
                if (weHöhe != null)
                    var.Höhe = weHöhe;
                if (weBreite != null)
                    var.Breite = weBreite;
            }
            // Texts are merged per language through AddSprachtext when the matching bit is set:
            // 2097152 (short) or 1048576 (long) for new articles, 4 or 2 for existing ones.
            // Languages absent from the import stay as they are.
            if (listListSprachtext.TryGetValue(b.KurzBeschrID, out liste) && basisartikel.KurzBeschreibung != null)
            {
                if (neu && (optionen & 2097152) > 0 || !neu && (optionen & 4) > 0)
                {
                    foreach (SprachTextXML stxml in liste)
                    {
                        AddSprachtext(basisartikel.KurzBeschreibung, stxml);
                    }
                }
            }
            if (listListSprachtext.TryGetValue(b.LangBeschrID, out liste) && basisartikel.LangBeschreibung != null)
            {
                if (neu && (optionen & 1048576) > 0 || !neu && (optionen & 2) > 0)
                {
                    foreach (SprachTextXML stxml in liste)
                    {
                        AddSprachtext(basisartikel.LangBeschreibung, stxml);
                    }
                }
            }

            // Everything after this call works on separate Rabatt records or directly on the
            // table, after the article has been saved.
            basisartikel.Save();

            //Staffelpreise setzen (die alten müssen erst gelöscht werden)
            if (updatePreiseStaffel && a.StaffelPreiseXML.Count > 0)
            {
                // With the option set and at least one imported row, all existing selling scale
                // prices of the default variant are deleted and each import row becomes a new
                // Rabatt. Without import rows the existing ones stay.
                RabattCollection rabattCol = RabattCollection.VerkaufArtikelStaffelpreise(basisartikel.DefaultVariante);
                foreach (Rabatt r in rabattCol.Rabatte)
                {
                    r.Delete();
                }

                foreach (RabattXML rabXML in a.StaffelPreiseXML)
                {
                    Rabatt rab = new Rabatt(rabattCol);
                    rab.TechnologiePositionsID = rabXML.TechposID;
                    try
                    {
                        // An unknown delivery time unit makes the lookup throw; the exception is
                        // caught and Lieferzeit is left unset.
                        rab.Lieferzeit = new WertEinheit(rabXML.Lieferzeit, listEinheitenNachImportIDs[rabXML.LieferzeitWE]);
                    }
                    catch { }
                    rab.VariantenID = basisartikel.DefaultVariante.ID;
                    rab.Preisliste[0] = rabXML.fpPL1;
                    rab.Preisliste[1] = rabXML.fpPL2;
                    rab.Preisliste[2] = rabXML.fpPL3;
                    rab.Preisliste[3] = rabXML.fpPL4;
                    rab.Preisliste[4] = rabXML.fpPL5;
                    rab.Preisliste[5] = rabXML.fpPL6;
                    rab.Menge = rabXML.fpAbMenge;
                    rab.Bemerkung = rabXML.aBemerkung;
                    if (rabXML.dateVon != DateTime.MinValue)
                        rab.DateVon = new ZephirDate(rabXML.dateVon);
                    if (rabXML.dateBis != DateTime.MinValue)
                        rab.DateBis = new ZephirDate(rabXML.dateBis);
                    rab.WaWiBereich = rabXML.eWaWiBereich;
                    // A missing currency is stored as ID 0.
                    rab.WährungID = rabXML.Waehrung == null ? 0 : rabXML.Waehrung.ID;
                    rab.MindestBestellwert = rabXML.fpMinBestellwert;
                    rab.Save();
                }
            }
            // Dates are only written when present and their bit is set: 524288 and 262144 for new
            // articles, 8388608 and 4194304 for existing ones.
            if (b.dateAngelegt > DateTime.MinValue)
            {
                if (neu && (optionen & 524288) > 0 || !neu && (optionen & 8388608) > 0)
                    DbConnection.Current.nonquery("UPDATE basisartikel SET dateAngelegt='" + DbTools.DateTimeToDBValue(b.dateAngelegt) + "' WHERE basisartikelid=" + basisartikel.ID.ToString());
            }
            if (b.dateGeaendert > DateTime.MinValue)
            {
                if (neu && (optionen & 262144) > 0 || !neu && (optionen & 4194304) > 0)
                    DbConnection.Current.nonquery("UPDATE basisartikel SET dateGeaendert='" + DbTools.DateTimeToDBValue(b.dateGeaendert) + "' WHERE basisartikelid=" + basisartikel.ID.ToString());
            }
            return s;
        }

        private void AddSprachtext(MehrsprachenText msText, SprachTextXML stxml)
        {
            // Empty texts and languages unknown to the target database are ignored. An existing
            // entry for the language is overwritten; otherwise a SprachText is constructed with
            // msText and the language ID. The text is converted to RTF when it is not RTF already.
            int sid; SprachText st = null;
            if (stxml.aText.Length > 0 && listSprachen.TryGetValue(stxml.Sprache, out sid))
            {
                foreach (SprachText o in msText.Texte)
                {
                    if (o.SprachID == sid)
                    {
                        st = o;
                        break;
                    }
                }
                if (st == null)
                {
                    st = new SprachText(msText, sid);
                }
                st.Rtf = RichTextConverter.ConvertToRtfIfNot(stxml.aText);
            }
        }

        private string EinheitenZuweisen(Basisartikel basisartikel, BasisArtikelXML bai, int optionen, bool neu)
        {
            // Sets quantities, units, conversion factors and the PPS unit. For new articles all
            // come from the import, with 0 or less replaced by 1 and an empty unit by the piece
            // unit. For existing articles this only happens with bits 8, 16, 32, 64 or 128. There,
            // a change is refused with a note in the result when stock, orders or technology
            // assignments depend on the current value.
            bool updateEKFaktor = true, updateEK = true, updatePPS = true;
            string s = "";
            Variante var = basisartikel.DefaultVariante;
            if (neu)
            {
                basisartikel.EKMenge = bai.fpEKMenge <= 0 ? 1 : bai.fpEKMenge;
                basisartikel.VKMenge = bai.fpVKMenge <= 0 ? 1 : bai.fpVKMenge;
                basisartikel.EkEinheit = bai.aEKEinheit == "" ? WaWiEinheit.StückEinheit : new WaWiEinheit(bai.aEKEinheit);
                basisartikel.VkEinheit = bai.aVKEinheit == "" ? WaWiEinheit.StückEinheit : new WaWiEinheit(bai.aVKEinheit);
                basisartikel.FaktorLagerZuPPS = bai.fpFaktorVkZuPPS <= 0 ? 1 : bai.fpFaktorVkZuPPS;
                basisartikel.FaktorEkZuLager = bai.fpFaktorEkZuVk <= 0 ? 1 : bai.fpFaktorEkZuVk;
                basisartikel.bFaktorLagerZuEk = bai.bFaktorLagerZuEk;

                // An unknown PPS unit import ID adds a note instead of failing the article.
                if (bai.PPSEinheitID > 0)
                {
                    try
                    {
                        basisartikel.PPSEinheit = listEinheitenNachImportIDs[bai.PPSEinheitID];
                    }
                    catch
                    {
                        s += Sprachtools.Translate("Artikel") + " " + bai.ArtikelXML.aArtikelNummer + ": " + Sprachtools.Translate("PPS-Einheit nicht gefunden.") + "\r\n";
                    }

                }
            }
            else if((optionen & (8|16|32|64|128))>0)
            {
                // Returns at most two rows. Type 1 appears when a lagervariante row of the variant
                // has any nonzero stock, ordered, allocated or reserved quantity, and carries the
                // largest ordered value. Type 2 appears when techposmatzuordnung uses the variant.
                // HAVING COUNT(*)>0 suppresses an aggregate row when nothing matches. For example,
                // stock 5 and ordered 0 give one type 1 row with wert 0: updateEKFaktor becomes
                // false and updateEK stays true.
                using (DataReaderEx rr =
                    DbConnection.Current.getResultReaderEx(
                    "SELECT MAX(fpBestellt) AS wert, 1 AS typ FROM lagervariante "
                    + "WHERE variantenid=" + var.ID.ToString()
                    + " AND (fpbestand!=0 OR fpbestellt!=0 OR fpVerfuegt!=0 OR fpReserviert!=0) HAVING COUNT(*)>0 "
                    + "UNION SELECT MIN(fpMengeVar), 2 FROM techposmatzuordnung WHERE variantenid=" + var.ID.ToString() + " HAVING COUNT(*)>0"
                    )
                    )
                {
                    while (rr.Read())
                    {
                        updateEKFaktor = false;
                        if (rr.GetInt32("typ") == 1 && rr.GetNullsafeDecimal("wert") > 0) //bestellt-Wert von lagervariante
                            updateEK = false;
                        if (rr.GetInt32("typ") == 2)
                            updatePPS = false;
                    }
                    // Bit 16: the purchase-to-stock factor is blocked only by a positive ordered
                    // quantity. An equal value writes neither a change nor a note.
                    if((optionen & 16)>0)
                    {
                        if (basisartikel.FaktorEkZuLagerZurAnzeige != (bai.fpFaktorEkZuVk <= 0 ? 1 : bai.fpFaktorEkZuVk))
                        {
                            if (updateEK)
                                basisartikel.FaktorEkZuLager = bai.fpFaktorEkZuVk <= 0 ? 1 : bai.fpFaktorEkZuVk;
                            else
                                s += Sprachtools.Translate("Artikel") + " " + bai.ArtikelXML.aArtikelNummer + ": " + Sprachtools.Translate("Faktor EK zu VK wegen Bestellungen nicht geändert.") + "\r\n";
                        }
                    }
                    // Bit 8: the stock-to-PPS factor is blocked by technology assignments.
                    if ((optionen & 8) > 0)
                    {
                        if (basisartikel.FaktorLagerZuPPS != (bai.fpFaktorVkZuPPS <= 0 ? 1 : bai.fpFaktorVkZuPPS))
                        {
                            if (updatePPS)
                                basisartikel.FaktorLagerZuPPS = bai.fpFaktorVkZuPPS <= 0 ? 1 : bai.fpFaktorVkZuPPS;
                            else
                                s += Sprachtools.Translate("Artikel") + " " + bai.ArtikelXML.aArtikelNummer + ": " + Sprachtools.Translate("Faktor VK zu PPS wegen Technologien nicht geändert.") + "\r\n";
                        }
                    }
                    // Bit 64: selling unit and quantity are blocked by any stock row. The unit is
                    // compared as text, against the import text or the piece unit's Bezeichnung.
                    if((optionen & 64)>0)
                    {
                        if (basisartikel.VKEinheit != (bai.aVKEinheit == "" ? WaWiEinheit.StückEinheit.Bezeichnung : bai.aVKEinheit)
                            || basisartikel.VKMenge != (bai.fpVKMenge <= 0 ? 1 : bai.fpVKMenge))
                        {
                            if (updateEKFaktor)
                            {
                                basisartikel.VkEinheit = bai.aVKEinheit == "" ? WaWiEinheit.StückEinheit : new WaWiEinheit(bai.aVKEinheit);
                                basisartikel.VKMenge = bai.fpVKMenge <= 0 ? 1 : bai.fpVKMenge;
                            }
                            else
                                s += Sprachtools.Translate("Artikel") + " " + bai.ArtikelXML.aArtikelNummer + ": " + Sprachtools.Translate("Lagereinheit wegen Bestand nicht geändert.") + "\r\n";
                        }
                    }
                    // Bit 128: purchase unit and quantity are blocked by a positive ordered
                    // quantity.
                    if((optionen & 128)>0)
                    {
                        if (basisartikel.EKEinheit != (bai.aEKEinheit == "" ? WaWiEinheit.StückEinheit.Bezeichnung : bai.aEKEinheit)
                            || basisartikel.EKMenge != (bai.fpEKMenge <= 0 ? 1 : bai.fpEKMenge))
                        {
                            if (updateEK)
                            {
                                basisartikel.EkEinheit = bai.aEKEinheit == "" ? WaWiEinheit.StückEinheit : new WaWiEinheit(bai.aEKEinheit);
                                basisartikel.EKMenge = bai.fpEKMenge <= 0 ? 1 : bai.fpEKMenge;
                            }
                            else
                                s += Sprachtools.Translate("Artikel") + " " + bai.ArtikelXML.aArtikelNummer + ": " + Sprachtools.Translate("Einkaufseinheit wegen Bestellungen nicht geändert.") + "\r\n";
                        }
                    }
                    // Bit 32: the PPS unit is blocked by technology assignments. When the article
                    // already has a PPS unit, an unknown import ID throws in this comparison,
                    // outside the try below, and Importieren rolls the article back.
                    if ((optionen& 32) > 0 && bai.PPSEinheitID > 0)
                    {
                        if (basisartikel.PPSEinheit == null
                            || listEinheitenNachImportIDs[bai.PPSEinheitID].Einheitenzeichen != basisartikel.PPSEinheit.Einheitenzeichen)
                        {

                            if (updatePPS)
                            {
                                try
                                {
                                    basisartikel.PPSEinheit = listEinheitenNachImportIDs[bai.PPSEinheitID];
                                }
                                catch
                                {
                                    s += Sprachtools.Translate("Artikel") + " " + bai.ArtikelXML.aArtikelNummer + ": " + Sprachtools.Translate("PPS-Einheit nicht gefunden.") + "\r\n";
                                }
                            }
                            else
                                s += Sprachtools.Translate("Artikel") + " " + bai.ArtikelXML.aArtikelNummer + ": " + Sprachtools.Translate("PPS-Einheit wegen Technologien nicht geändert.") + "\r\n";
                        }
                    }
                }
            }
            // Importieren puts these notes before the article's info line.
            return s;
        }
    }
}
