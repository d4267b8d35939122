using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using ProjektModul;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Belege;
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;


namespace WaWi.Artikel.Rabatte
{
    public class RabattCollection
    {
        #region Variablen/Properties

        private string baseQuery = " FROM rabatte r ";
        private Rabatt defaultWerte;
        internal List<Rabatt> liste = new List<Rabatt>();
        private List<Rabatt> aussortiertePreiseMitFalscherMenge = new List<Rabatt>();
        private int matEingenleistungID = 0;
        private int techPosID = 0;
        private string query;
        public string artikelBezeichnung = "";
        private string joins = "";
        private string limit = "";
        private string selectFields = "SELECT DISTINCT r.*";

        #endregion

        public RabattCollection()
        {
            this.defaultWerte = new Rabatt();
        }

        /// <summary>
        ///     Liefert die Standardwerte für einen neuen Rabatt.
        /// </summary>
        internal Rabatt DefaultWerte
        {
            get
            {
                return this.defaultWerte;
            }
        }

        /// <summary>
        ///     Liefert ein Array aller Rabatte, die zu der Artikelstammnummer (VariantenID) auf diesem Preisblatt
        ///     gefunden wurden.
        /// </summary>
        public Rabatt[] Rabatte
        {
            get
            {
                return liste.ToArray();
            }
        }
        /// <summary>
        ///     Liefert ein Array aller Rabatte, die trotz zugehöriger Artikelnummer aufgrund der Mengen-Bedingung
        ///     nicht gültig sind.
        /// </summary>
        public Rabatt[] AussortiertePreiseMitFalscherMenge
        {
            get
            {
                return this.aussortiertePreiseMitFalscherMenge.ToArray();
            }
        }
        /// <summary>
        ///     Liefert ein sortiertes Array aller Rabatte.
        /// </summary>
        public Rabatt[] RabatteSortiertNachMenge
        {
            get
            {
                // Sorts the internal list in place, so later reads of Rabatte see the sorted order
                // too.
                liste.Sort();
                return liste.ToArray();
            }
        }
        #region Methoden

        /// <summary>
        ///     Findet das letzte Datum einer gültigen Rabattobjekts vor einer gegebenen Datumsgrenze.
        /// </summary>
        /// <param name="Datumsgrenze">Die Datumsgrenze</param>
        /// <returns>Das gesuchte Datum</returns>
        public ZephirDate GetLetztesRabattDatumAb(ZephirDate Datumsgrenze)
        {
            ZephirDate res = null;

            // Checks only the main list; tiers set aside for quantity are not considered.
            foreach (Rabatt r in Rabatte)
            {
                // Only tiers that have both a start and an end date, and that start before the
                // limit, count. The latest such start date wins, and null is returned if none
                // exists.
                if ((r.DateVon != null) && (r.DateVon.Datum != DateTime.MinValue) && (r.DateBis != null) && (r.DateBis.Datum != DateTime.MinValue) && !(r.DateVon >= Datumsgrenze) && ((res == null) || (r.DateVon > res)))
                    res = r.DateVon;
            }

            return res;
        }
        /// <summary>
        /// 	Löscht alle alten Rabatte vor dem gegebenen Vordatum LÖSCHEN 
        /// </summary>
        /// <param name="Vordatum"></param>
        public void LöscheRabatteVorDatum(ZephirDate Vordatum)
        {
            // A null date deletes nothing.
            if (Vordatum == null)
                return;

            try
            {
                // All deletions run in one transaction. If any of them fails, every deletion is
                // rolled back and the error is raised again as a cancel exception carrying the
                // original message.
                DbConnection.Current.BeginTransaction_OBSOLETE();

                foreach (Rabatt r in Rabatte)
                {
                    // Only tiers with an end date are removed; open-ended tiers stay even when
                    // they started before the date.
                    if ((r.DateBis != null) && (r.DateBis.Datum != DateTime.MinValue) && (r.DateVon < Vordatum))
                        r.Delete();
                }

                DbConnection.Current.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                DbConnection.Current.Rollback_OBSOLETE();
                throw new DatabaseLibrary.Base.ZephirCancelOperationException(Sprachtools.Translate("Rabatte konnten nicht gelöscht werden: {0}", ex.Message));
            }
        }

        private void LoadArtikelData()
        {
            // An article counts as known only with a non-zero ID; a new, unsaved article is
            // treated as unknown.
            bool Artikelbekannt = defaultWerte != null && defaultWerte.Artikel != null && defaultWerte.Artikel.ID != 0;

            // Leading comma: these fields are appended to the "SELECT DISTINCT r.*" list. Each
            // Load…Data method may be called only once per query, or the join aliases would be
            // duplicated.
            selectFields += ",vd.aBez AS Artikelbez,vd.aArtikelNummer AS ArtikelNr,ba.aZeichnungsnummer AS ZeichnungsNr," +
                "ekef.fpEKmenge AS ekfEKmenge,ekef2.fpEKmenge AS ekfEKLAmenge,ba.fpFaktorVkZuPPS,ekef.fpFaktorekzuvk AS ekfEKzuVK," +
                "ekef.bFaktorVkZuEk AS ekfbFaktorVkZuEk,ekef2.fpFaktorekzuvk AS ekfEKLAzuVK, ekef2.bFaktorVkZuEk AS ekf2bFaktorVkZuEk ";
            // The variant join matches either the tier's own variant or the variant of its
            // catalogue article, so tiers that hold only a catalogue article still get article
            // data.
            joins += " LEFT JOIN lieferantenartikelstamm katart ON katart.LieferantenartikelstammID=r.LieferantenartikelID LEFT JOIN einkauffaktor ekef2 ON katart.ekFaktorID=ekef2.ekFaktorID " +
                " " + (Artikelbekannt ? "LEFT" : "LEFT") + " JOIN varianten vd ON (r.VariantenID=vd.VariantenID OR vd.VariantenID=katart.VariantenID)";
            // With a known article the join is narrowed to that variant, so rows of other variants
            // get NULL article fields and are not repeated.
            if (Artikelbekannt)
                joins += " AND vd.VariantenID=" + defaultWerte.Artikel.ID.ToString();
            joins += " LEFT JOIN basisartikel ba ON ba.BasisartikelID=vd.BasisartikelID LEFT JOIN einkauffaktor ekef ON ba.ekFaktorID=ekef.ekFaktorID";
        }
        private void LoadArtikelgruppeData()
        {
            selectFields += ",xakat.aBez AS Artikelkategorienbezeichnung";
            joins += " LEFT JOIN kategorien xakat ON r.ArtikelKategorieID=xakat.KategorienID";
        }
        private void LoadHerstellerData()
        {
            selectFields += ",hd.aFirm1 AS Herstellerbez,hd.Nummer AS HerstellerNr";
            joins += " LEFT JOIN kunden hd ON r.HerstellerID=hd.KundenID";
        }
        private void LoadKundenData()
        {
            selectFields += ",kd.aFirm1 AS Kundenbez,kd.Nummer AS KundenNr,kd.Preisliste AS Kundenpreisliste";
            joins += " LEFT JOIN kunden kd ON r.KundenID=kd.KundenID";
        }
        private void LoadKundengruppeData()
        {
            selectFields += ",xkkat.aBez AS kundenkategorienbezeichnung";
            joins += " LEFT JOIN kategorien xkkat ON r.KundenKategorieID=xkkat.KategorienID";
        }
        private void LoadLieferantenData()
        {
            selectFields += ",ld.aFirm1 AS Lieferantenbez,ld.Nummer AS LieferantenNr";
            joins += " LEFT JOIN kunden ld ON r.LieferantID=ld.KundenID";
        }
        private void LoadProjektData()
        {
            selectFields += ",au.aBezeichnung AS Projektbezeichnung";
            // The project name comes from the project's main task, so this needs two joins.
            joins += " LEFT JOIN projekte proj ON r.ProjektID=proj.ProjektID";
            joins += " LEFT JOIN aufgaben au ON au.AufgabenID = proj.HauptaufgabenID";
        }
        private void LoadRabatte(decimal Menge, MengenBezug Bezug)
        {
            LoadRabatte(Menge, Bezug, true);
        }
        private void LoadRabatte(decimal Menge, MengenBezug Bezug, bool Sortieren)
        {
            #region Limitierungen

            // Technology position scope: with a valid ID only its tiers are read, otherwise only
            // tiers that belong to no technology position. Every query built by this class has
            // this condition appended.
            if (DatensatzToolkit.IsValidID(techPosID))
                query += " AND techposID=" + techPosID;
            else
                query += " AND techposID IS NULL";

            // Material position scope: tiers are then narrowed either to the known variant or,
            // with no variant, to the stored article name, which must match exactly.
            if (DatensatzToolkit.IsValidID(matEingenleistungID))
            {
                query += " AND MatEigenleistungID=" + matEingenleistungID;
                if (defaultWerte.Artikel != null && defaultWerte.Artikel.ID > 0)
                    query += " AND r.VariantenID=" + defaultWerte.Artikel.ID.ToString();
                else
                    query += " AND r.VariantenID IS NULL AND r.aArtikelBez='" + DbTools.Escape(artikelBezeichnung) + "'";
            }
            else
                query += " AND MatEigenleistungID IS NULL";
            #endregion

            LoadArtikelData();
            LoadKundenData();
            LoadHerstellerData();
            LoadLieferantenData();
            LoadKundengruppeData();
            LoadArtikelgruppeData();
            LoadProjektData();

            // Sortierung am Ende, damit er danach suchen kann, ob es schon eines gibt
            if (Sortieren)
            {
                // Sort key: every unset filter column adds a penalty (3 for article, customer or
                // supplier, 2 for project or manufacturer, 1 for either category), so the most
                // specific tiers come first. A row bound to article and customer but to nothing
                // else scores 3+2+2+1+1 = 9, a row with nothing bound scores 19.
                query += " ORDER BY IF(r.VariantenID IS NULL,3,0)+IF(r.kundenid IS NULL,3,0)+IF(r.lieferantid IS NULL,3,0)+IF(r.projektid IS NULL,2,0)+IF(r.herstellerid IS NULL,2,0)+IF(r.artikelkategorieid IS NULL,1,0)+IF(r.kundenkategorieid IS NULL,1,0)";
                // Second sort key: for type IDs above 6 the start quantity sorts ascending,
                // otherwise descending (multiplied by -1), so within equal specificity the tier
                // that fits best comes first.
                query += ",r.fpAbMenge*IF(r.eRabatttyp>6,1,-1)";
            }

            // The SELECT list, the joins and the WHERE text are built separately. The joins must
            // sit between FROM and the WHERE text, so the order here is fixed: fields, FROM,
            // joins, conditions, ordering, limit.
            string sqlSelect = selectFields.TrimEnd(new char[] { ',', ' ' }) + this.baseQuery + joins + query + limit;
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(sqlSelect))
            {
                while (reader.Read())
                {
                    #region Mengenbedingung prüfen

                    bool mengeZuBeachten = false;
                    // A requested amount of 0 means "no quantity condition": every row lands in
                    // the main list and no conversion is computed.
                    if (Menge != 0)
                    {
                        decimal dbMenge = reader.GetDecimal("fpAbMenge");
                        RabattTyp typ = RabattTyp.GetByID(reader.GetInt32("eRabattTyp"));

                        decimal dbfpEKzuVK = reader.GetNullsafeDecimal("ekfEKLAzuVK");//fpFaktorekzuvkLA
                        decimal dbfpEKzuVKEK = reader.GetNullsafeDecimal("ekfEKzuVK");//fpFaktorekzuvkEK
                        bool ekfbFaktorVkZuEk = false;
                        bool ekff2bFaktorVkZuEk = false;
                        if (!reader.IsDBNull("ekfbFaktorVkZuEk"))
                            ekfbFaktorVkZuEk = reader.GetBoolean("ekfbFaktorVkZuEk");
                        if (!reader.IsDBNull("ekf2bFaktorVkZuEk"))
                            ekff2bFaktorVkZuEk = reader.GetBoolean("ekf2bFaktorVkZuEk");

                        bool istEk = (reader.GetInt16("eWaWiBereich") == WaWiBereich.Einkauf.ID);
                        // A missing or zero factor is treated as 1. This keeps the divisions below
                        // from hitting zero and leaves the threshold unchanged.
                        if (dbfpEKzuVK == 0)
                            dbfpEKzuVK = 1;
                        if (dbfpEKzuVKEK == 0)
                            dbfpEKzuVKEK = 1;

                        if (Bezug == MengenBezug.VK)
                        {
                            if (!reader.IsDBNull("ekfEKLAzuVK"))
                            {
                                // Converts the stored threshold by the supplier catalogue factor;
                                // the flag decides between multiplying and dividing. Example:
                                // factor 12 with the flag off turns a threshold of 2 into 24.
                                dbMenge *= ((ekff2bFaktorVkZuEk == false) ? dbfpEKzuVK : 1 / dbfpEKzuVK);
                                if (istEk && !reader.IsDBNull("ekfEKzuVK")) // wenn Artikel Einkaufsbereich, dann nur mit Faktor aus Einkaufsvorlage umrechnen, da ja die Mengenfields in WaWiBereichEinkauf vom Artikelstamm sind.
                                    dbMenge /= ((ekfbFaktorVkZuEk == false) ? dbfpEKzuVKEK : 1 / dbfpEKzuVKEK);
                            }
                        }
                        else if (Bezug == MengenBezug.EKstamm)
                        {
                            if (!reader.IsDBNull("ekfEKLAzuVK")) // if im EKstamm selektiert soll der Faktor aus Lieferantenkatalog mitgerechnet werden.
                            {
                                dbMenge *= ((ekff2bFaktorVkZuEk == false) ? dbfpEKzuVK : (1 / dbfpEKzuVK));
                                if (!reader.IsDBNull("ekfEKzuVK"))
                                    dbMenge /= ((ekfbFaktorVkZuEk == false) ? dbfpEKzuVKEK : 1 / dbfpEKzuVKEK);
                            }
                            else if (!istEk && !reader.IsDBNull("ekfEKzuVK")) // wenn Wert vorhanden, hier nur mit Faktor aus Basisartikel umrechnen
                                dbMenge /= ekfbFaktorVkZuEk ? 1 / dbfpEKzuVKEK : dbfpEKzuVKEK;
                        }
                        else
                        {
                            if (!reader.IsDBNull("ekfEKLAzuVK"))
                                dbMenge *= ((ekff2bFaktorVkZuEk == false) ? dbfpEKzuVK : 1 / dbfpEKzuVK);
                            else if (istEk && !reader.IsDBNull("ekfEKzuVK"))
                                dbMenge *= ((ekfbFaktorVkZuEk == false) ? dbfpEKzuVKEK : 1 / dbfpEKzuVKEK);
                            // For the production context the converted threshold is multiplied by
                            // the base article factor; a stored 0 counts as missing.
                            if (Bezug == MengenBezug.PPS && !reader.IsDBNull("fpFaktorVkZuPPS"))   //Zuschlagsfaktor
                            {
                                decimal faktorPPS = reader.GetDecimal("fpFaktorVkZuPPS");
                                if (faktorPPS != 0)
                                    dbMenge *= faktorPPS;
                            }
                        }
                        if (typ == RabattTyp.NachlassFestAbMenge || typ == RabattTyp.FestpreisAbMenge || typ == RabattTyp.RabattAbMenge)
                        {
                            // "From quantity" types are set aside when the tier threshold lies
                            // more than 0.001 above the requested amount, or when the request is
                            // below 1 and the threshold is 1 or more. Example: threshold 10,
                            // request 9.9999 is kept; request 9 is set aside.
                            if ((dbMenge - 0.001M) > Menge || Menge < 1 && dbMenge >= 1)
                                mengeZuBeachten = true;
                        }
                        else if (typ == RabattTyp.FestpreisBisMenge || typ == RabattTyp.AufschlagProzentBisMenge || typ == RabattTyp.AufschlagFestBisMenge)
                        {
                            // "Up to quantity" types are set aside only when the request lies more
                            // than 0.001 above the threshold. Example: threshold 100, request
                            // 100.0005 is kept; 101 is set aside.
                            if ((dbMenge + 0.001M) < Menge)
                                mengeZuBeachten = true;
                        }
                    }

                    #endregion

                    // Rows that fail the quantity test still become Rabatt objects; they go into
                    // the set-aside list instead of the main list, so callers can show them as
                    // well.
                    new Rabatt(this, reader, mengeZuBeachten ? aussortiertePreiseMitFalscherMenge : liste);
                }
            }
        }
        private void QuickLoadRabatteLieferantenArtikel(WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog Lieferantenartikel)
        {
            // Fast path: reads rows straight from the table with no joins and no quantity check,
            // only purchasing tiers of this catalogue article with no technology position. The
            // query text built in the calling method is not used here.
            string sqlSelect = "SELECT * FROM rabatte WHERE eWaWiBereich=1 AND LieferantenartikelID=" +
                               Lieferantenartikel.ID.ToString() + " AND TechposID IS NULL";

            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(sqlSelect))
            {
                while (reader.Read())
                {
                    new Rabatt(this, reader, WindowsControlLibrary.Interfaces.ImportModus.AnlageAktualisierung);
                }
            }
        }

        /// <summary>
        ///     Ändert die Bezeichnung einer gesteckten Artikelnummer
        /// </summary>
        /// <param name="EigenleistungID"></param>
        /// <param name="AltBez"></param>
        /// <param name="NeuBez"></param>
        public static void AktualisiereArtikelBezVonDirektArtikel(int EigenleistungID, string AltBez, string NeuBez)
        {
            // Renames only the tiers of this material position that have the old name; the names
            // must match exactly.
            string query = "UPDATE rabatte SET aArtikelBez='" + DbTools.Escape(NeuBez) + "' WHERE MateigenleistungID=" + EigenleistungID + " AND aArtikelBez='" + DbTools.Escape(AltBez) + "'";
            DbConnection.Current.nonquery(query);
        }
        /// <summary>
        ///     Kopiert alle Rabatte eines Artikels auf einem neuen Artikel
        ///     ACHTUNG: Es werden nur Rabatte kopiert, die von der Artikelnummer abhängig sind, eine Lieferantenartikelnummer wird nicht
        ///     mitkopiert!
        /// </summary>
        /// <param name="OriginalArtikelID"></param>
        /// <param name="NewArtikelID"></param>
        public static void ArtikelRabatteKopieren(int OriginalArtikelID, int NewArtikelID)
        {
            // Kopieren ohne LieferantenArtikelID
            DbConnection.Current.nonquery("INSERT INTO rabatte (VariantenID,ArtikelKategorieID,KundenID,KundenKategorieID,LieferantID,HerstellerID,ProjektID,fpPL1,fpPL2,fpPL3,fpPL4,fpPL5,fpPL6,fpAbMenge,aBemerkung,dateVon,dateBis,eRabattTyp,eWaWiBereich,waehrungid,lieferzeit,lieferzeitWE,fpMinBestellwert, bKalkulationsSperre)" +
                                          "SELECT " + NewArtikelID.ToString() + ",ArtikelKategorieID,KundenID,KundenKategorieID,LieferantID,HerstellerID,ProjektID,fpPL1,fpPL2,fpPL3,fpPL4,fpPL5,fpPL6,fpAbMenge,aBemerkung,dateVon,dateBis,eRabattTyp,eWaWiBereich,waehrungid,lieferzeit,lieferzeitWE,fpMinBestellwert, bKalkulationsSperre FROM rabatte WHERE LieferantenartikelID IS NULL AND VariantenID=" + OriginalArtikelID);
        }
        public static void ArtikelRabatteZuMaterialPositionKopieren(int Artikelid, string Bezeichnung, int Neweigenleistungid, int Originaleigenleistungid)
        {
            // Vorhandene Rabatte dieser Lieferanten auf der Zielposition zuerst löschen
            try
            {
                // The type and area values are taken from the parameter conversion, so the ID text
                // matches what the database stores.
                string festabmenge = new Parameter("eRabattTyp", RabattTyp.FestpreisAbMenge).odbcparm.Value.ToString();
                string festbismenge = new Parameter("eRabattTyp", RabattTyp.FestpreisBisMenge).odbcparm.Value.ToString();
                string eWaWiB = new Parameter("eWawibereich", WaWiBereich.Einkauf).odbcparm.Value.ToString();
                string str = "";
                // Collects the suppliers that have fixed-price tiers on the source article. Their
                // tiers already on the target position are removed first, so the copy below does
                // not create duplicates.
                using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx("SELECT DISTINCT LieferantID FROM rabatte WHERE VariantenID=" + Artikelid + " AND (eRabattTyp=" + festabmenge + " OR eRabattTyp=" + festbismenge + ") AND eWaWiBereich=" + eWaWiB))
                {
                    while (reader.Read())
                        str += "," + reader.GetInt32("LieferantID").ToString();
                }
                // An empty list would give "IN ()"; the delete runs only when at least one
                // supplier was found. Substring(1) drops the leading comma.
                if (str.Length > 1)
                {
                    DbConnection.Current.nonquery("DELETE FROM rabatte WHERE LieferantID IN (" + str.Substring(1) + ") AND MatEigenleistungID = " + Neweigenleistungid + " AND VariantenID=" + Artikelid);
                }
            }
            catch { }
            // Copies only the purchasing fixed-price tiers (from and up to quantity) that have no
            // technology position, from the source position (or from none when its ID is 0) onto
            // the new one. The new rows take the given name, and an article ID of 0 becomes NULL.
            DbConnection.Current.nonquery("INSERT INTO rabatte (VariantenID,LieferantenartikelID,techposID,ArtikelKategorieID,KundenID,KundenKategorieID,LieferantID,HerstellerID,ProjektID,fpPL1,fpPL2,fpPL3,fpPL4,fpPL5,fpPL6,fpAbMenge,aBemerkung,dateVon,dateBis,eRabattTyp,eWaWiBereich,waehrungid,lieferzeit,lieferzeitWE,fpMinBestellwert,bKalkulationsSperre,MatEigenleistungID,aArtikelBez, belegnr, belegtyp, aangebotnummer ) " +
                                       "SELECT DISTINCT " + (Artikelid != 0 ? Artikelid.ToString() : "NULL") + ",LieferantenartikelID,NULL,ArtikelKategorieID,KundenID,KundenKategorieID,LieferantID,HerstellerID,ProjektID,fpPL1,fpPL2,fpPL3,fpPL4,fpPL5,fpPL6,fpAbMenge,aBemerkung,dateVon,dateBis,eRabattTyp,eWaWiBereich,waehrungid,lieferzeit,lieferzeitWE,fpMinBestellwert, bKalkulationsSperre, " + Neweigenleistungid + ", '" + DbTools.Escape(Bezeichnung) + "' , belegnr, belegtyp, aangebotnummer " +
                                       " FROM rabatte WHERE VariantenID " + (Artikelid != 0 ? "=" + Artikelid.ToString() : "IS NULL") + " AND techposID IS NULL AND (eRabattTyp=" + RabattTyp.FestpreisAbMenge.ID.ToString() + " OR eRabattTyp=" + RabattTyp.FestpreisBisMenge.ID.ToString() + ") AND eWaWiBereich=" + WaWiBereich.Einkauf.ID.ToString() + " " + (Originaleigenleistungid != 0 ? " AND MatEigenleistungID=" + Originaleigenleistungid : " AND MatEigenleistungID IS NULL"));

            //suche alle Lieferanten des Artikels die noch kein Rabatt haben und trage falls vorhanden deren Preis in die Einkaufpreise der MaterialEigenleistung ein
            try
            {
                // Suppliers in the catalogue that have no tier at all on this article get a single
                // fixed tier from quantity 1. All six price levels use the catalogue price, the
                // tier is valid from today with no end, and any error is swallowed.
                using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx("SELECT DISTINCT l.LieferantID,l.fpPreis,l.LieferantenartikelstammID,l.fpLieferzeit,l.fpLieferzeitWE,WaehrungID FROM lieferantenartikelstamm l WHERE VariantenID=" + Artikelid + " " +
                                                                                     "AND LieferantID NOT IN(SELECT DISTINCT r.LieferantID FROM Rabatte r WHERE VariantenID=" + Artikelid + " AND r.LieferantID IS NOT NULL)"))
                {
                    while (reader.Read())
                    {
                        decimal preis = reader.GetDecimal("fpPreis");
                        int lieferantenId = reader.GetInt32("LieferantID");
                        ZephirDate laDate = new ZephirDate(DateTime.Now.Date);
                        decimal lieferzeit = reader.GetDecimal("fpLieferzeit");
                        int lieferzeitWE = reader.GetInt32("fpLieferzeitWE");
                        int LieferantenartikelID = reader.GetInt32("LieferantenartikelstammID");
                        Parameter waehrung = new Parameter("WaehrungID", reader.IsDBNull("WaehrungID") ? null : reader.GetInt32("WaehrungID")); 
                        DbConnection.Current.InsertValues_ID("rabatte", new Parameter("VariantenID", Artikelid),
                                                   new Parameter("LieferantID", lieferantenId),
                                                   new Parameter("fpPL1", preis), new Parameter("fpPL2", preis), new Parameter("fpPL3", preis),
                        new Parameter("fpPL4", preis), new Parameter("fpPL5", preis), new Parameter("fpPL6", preis),
                        new Parameter("fpAbMenge", 1M), new Parameter("eWaWiBereich", 1), new Parameter("eRabattTyp", 4),
                        new Parameter("lieferzeit", lieferzeit), new Parameter("LieferzeitWE", lieferzeitWE), new Parameter("TechPosID", null),
                        new Parameter("MatEigenleistungID", Neweigenleistungid), new Parameter("BelegNr", -1), new Parameter("BelegTyp", 0),
                        new Parameter("LieferantenartikelID", LieferantenartikelID), new Parameter("dateVon", laDate), new Parameter("dateBis", null), waehrung);

                    }
                }
            }
            catch { }
        }
        public static void ArtikelRabatteZuTechnologiePositionsRabattenKopieren(int OriginalArtikelID, int NewTechposID, bool Technologiespeziefischignorieren)
        {
            // Vorhandene Rabatte dieser Lieferanten auf der Zielposition zuerst löschen
            try
            {
                string festabmenge = new Parameter("eRabattTyp", RabattTyp.FestpreisAbMenge).odbcparm.Value.ToString();
                string festbismenge = new Parameter("eRabattTyp", RabattTyp.FestpreisBisMenge).odbcparm.Value.ToString();
                string eWaWiB = new Parameter("eWawibereich", WaWiBereich.Einkauf).odbcparm.Value.ToString();
                string str = "";
                // With the flag set, only tiers not marked as technology-specific are considered,
                // and the same filter applies to the delete, so technology-specific tiers on the
                // target stay.
                using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx("SELECT DISTINCT LieferantID FROM rabatte WHERE VariantenID=" + OriginalArtikelID + " AND (eRabattTyp=" + festabmenge + " OR eRabattTyp=" + festbismenge + ") AND eWaWiBereich=" + eWaWiB + (Technologiespeziefischignorieren ? " AND  bTechnologiespezifisch = 0" : "")))
                {
                    while (reader.Read())
                        str += "," + reader.GetInt32("LieferantID").ToString();
                }
                if (str.Length > 1)
                {
                    DbConnection.Current.nonquery("DELETE FROM rabatte WHERE LieferantID IN (" + str.Substring(1) + ") AND techposID = " + NewTechposID + (Technologiespeziefischignorieren ? " AND  bTechnologiespezifisch = 0" : ""));
                }
            }
            catch { }

            // Copies only fixed-price purchasing tiers that are bound to neither a technology
            // position nor a material position. Type and area are passed as parameters here.
            DbConnection.Current.nonquery("insert into rabatte (VariantenID, LieferantenartikelID,techposID,ArtikelKategorieID,KundenID,KundenKategorieID,LieferantID,HerstellerID,ProjektID,fpPL1,fpPL2,fpPL3,fpPL4,fpPL5,fpPL6,fpAbMenge,aBemerkung,dateVon,dateBis,eRabattTyp,eWaWiBereich,waehrungid,lieferzeit,lieferzeitWE,fpMinBestellwert,bKalkulationsSperre,BelegNr,BelegTyp,aAngebotNummer)" +
                                       "SELECT DISTINCT " + OriginalArtikelID.ToString() + ",LieferantenartikelID," + NewTechposID + ",ArtikelKategorieID,KundenID,KundenKategorieID,LieferantID,HerstellerID,ProjektID,fpPL1,fpPL2,fpPL3,fpPL4,fpPL5,fpPL6,fpAbMenge,aBemerkung,dateVon,dateBis,eRabattTyp,eWaWiBereich,waehrungid,lieferzeit,lieferzeitWE,fpMinBestellwert,bKalkulationsSperre,BelegNr,BelegTyp,aAngebotNummer " +
                                       "FROM rabatte WHERE VariantenID=" + OriginalArtikelID.ToString() + " AND techposID IS NULL AND MatEigenleistungID IS NULL AND (eRabattTyp=? OR eRabattTyp=?)and eWaWiBereich=?"
                                       , new Parameter("eRabattTyp", RabattTyp.FestpreisAbMenge), new Parameter("eRabattTyp", RabattTyp.FestpreisBisMenge), new Parameter("eWawibereich", WaWiBereich.Einkauf));

            //suche alle Lieferanten des Artikels die noch kein Rabatt haben und trage falls vorhanden deren Preis in die Einkaufpreise der Technologieposition ein

            try
            {
                // Same fallback as for material positions, but the new single tier is bound to the
                // technology position.
                using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx("SELECT DISTINCT l.LieferantID,l.fpPreis,l.LieferantenartikelstammID,l.fpLieferzeit,l.fpLieferzeitWE,WaehrungID FROM lieferantenartikelstamm l WHERE VariantenID=" + OriginalArtikelID.ToString() + " " +
                                                                                 "AND LieferantID NOT IN(SELECT DISTINCT r.LieferantID FROM Rabatte r WHERE VariantenID=" + OriginalArtikelID.ToString() + " AND r.LieferantID IS NOT NULL)"))
                {
                    while (reader.Read())
                    {
                        decimal preis = reader.GetDecimal("fpPreis");
                        int lieferantenId = reader.GetInt32("LieferantID");
                        ZephirDate laDate = new ZephirDate(DateTime.Now.Date);
                        decimal lieferzeit = reader.GetDecimal("fpLieferzeit");
                        int lieferzeitWE = reader.GetInt32("fpLieferzeitWE");
                        int LieferantenartikelID = reader.GetInt32("LieferantenartikelstammID");
                        Parameter waehrung = new Parameter("WaehrungID", reader.IsDBNull("WaehrungID") ? null : reader.GetInt32("WaehrungID"));
                        DbConnection.Current.InsertValues_ID("rabatte", new Parameter("LieferantID", lieferantenId), new Parameter("VariantenID", OriginalArtikelID),
                                                   new Parameter("fpPL1", preis), new Parameter("fpPL2", preis), new Parameter("fpPL3", preis),
                        new Parameter("fpPL4", preis), new Parameter("fpPL5", preis), new Parameter("fpPL6", preis),
                        new Parameter("fpAbMenge", 1M), new Parameter("eWaWiBereich", 1), new Parameter("eRabattTyp", 4),
                        new Parameter("lieferzeit", lieferzeit), new Parameter("LieferzeitWE", lieferzeitWE), new Parameter("TechPosID", NewTechposID),
                        new Parameter("BelegNr", -1), new Parameter("BelegTyp", 0), new Parameter("LieferantenartikelID", LieferantenartikelID), new Parameter("dateVon", laDate), new Parameter("dateBis", null), waehrung);
                    }
                }
            }
            catch { }

        }

        /// <summary>
        /// 	Liefert ein RabattCollection-Objekt aller Rabatte für die gegebene Artikelposition in Belegen.
        /// </summary>
        /// <param name="Pos">Die Artikelposition, auf welche Rabatte gesucht werden sollen.</param>
        /// <param name="Menge">Die Menge, anhand der die Rabatte gesucht werden sollen.</param>
        /// <param name="ZugeordneterGeschäftspartner">Wenn es sich bei dem Artikel um einen Kundenartikel handelt, so gilt der gegebene Geschäftspartner als eigentlicher Lieferant, ansonsten als Kunde.</param>
        /// <param name="Datum">Nur Rabatte berücktichtigen, die an diesem Datum gültig sind</param>
        /// <returns></returns>
        public static RabattCollection BelegPositionsrabatte(IArtikelPosition Pos, decimal Menge, Geschäftspartner.Geschäftspartner ZugeordneterGeschäftspartner, DateTime Datum)
        {
            // The area follows the document type: purchase documents read purchasing tiers, all
            // others read sales tiers.
            return BelegPositionsrabatte(Pos, Menge, ZugeordneterGeschäftspartner, BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp) ? WaWiBereich.Einkauf : WaWiBereich.Verkauf, Datum, true);
        }
        /// <summary>
        ///     Liefert ein RabattCollection-Objekt aller Rabatte für die gegebene Artikelposition in Belegen.
        /// </summary>
        /// <param name="Pos">Die Artikelposition, auf welche Rabatte gesucht werden sollen.</param>
        /// <param name="Menge">Die Menge, anhand der die Rabatte gesucht werden sollen.</param>
        /// <param name="ZugeordneterGeschäftspartner">Wenn es sich bei dem Artikel um einen Kundenartikel handelt, so gilt der gegebene Geschäftspartner als eigentlicher Lieferant, ansonsten als Kunde.</param>
        /// <param name="Datum">Nur Rabatte berücktichtigen, die an diesem Datum gültig sind</param>
        /// <param name="AlleRabatte">Wenn true, dann werden alle Rabatte geholt, auch die, die an Datum nicht gültig sind.</param>
        /// <returns></returns>
        public static RabattCollection BelegPositionsrabatte(IArtikelPosition Pos, decimal Menge, Geschäftspartner.Geschäftspartner ZugeordneterGeschäftspartner, DateTime Datum, bool AlleRabatte)
        {
            return BelegPositionsrabatte(Pos, Menge, ZugeordneterGeschäftspartner, BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp) ? WaWiBereich.Einkauf : WaWiBereich.Verkauf, Datum, AlleRabatte);
        }
        /// <summary>
        ///     Liefert ein RabattCollection-Objekt aller Rabatte für die gegebene Artikelposition in Belegen.
        /// </summary>
        /// <param name="Pos">Die Artikelposition, auf welche Rabatte gesucht werden sollen.</param>
        /// <param name="Menge">Die Menge, anhand der die Rabatte gesucht werden sollen.</param>
        /// <param name="ZugeordneterGeschäftspartner">Wenn es sich bei dem Artikel um einen Kundenartikel handelt, so gilt der gegebene Geschäftspartner als eigentlicher Lieferant, ansonsten als Kunde.</param>
        /// <param name="WawiBereich">Worauf bezieht sich die Preisberechnung explizit (Einkauf/Verkauf)?</param>
        /// <param name="Datum">Nur Rabatte berücktichtigen, die an diesem Datum gültig sind</param>
        /// <param name="AlleRabatte">Wenn true, dann werden alle Rabatte geholt, auch die, die an Datum nicht gültig sind.</param>
        /// <returns></returns>
        public static RabattCollection BelegPositionsrabatte(IArtikelPosition Pos, decimal Menge, Geschäftspartner.Geschäftspartner ZugeordneterGeschäftspartner, WaWiBereich WawiBereich, DateTime Datum, bool AlleRabatte)
        {
            // Sales pricing on purchase documents is rejected, and the area must be exactly
            // purchasing or sales.
            if (BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp) && WawiBereich == WaWiBereich.Verkauf)
                throw new ArgumentException(Sprachtools.Translate("Verkaufspreisberechnung für Einkaufsbelege noch nicht unterstützt."));
            if (WawiBereich == WaWiBereich.EinkaufUndVerkauf || WawiBereich == null)
                throw new ArgumentException(Sprachtools.Translate("Darf nicht null sein und muß entweder Einkauf oder Verkauf sein"), Sprachtools.Translate("WaWiBereich"));
            Kunde Kunde;
            Lieferant Lieferant;
            // A customer document makes the given partner the supplier; otherwise the document
            // partner is the supplier and the given partner is the customer.
            if (Pos.Beleg.Geschäftspartner is Kunde)
            {
                Kunde = Pos.Beleg.Geschäftspartner as Kunde;
                Lieferant = ZugeordneterGeschäftspartner as Lieferant;
            }
            else
            {
                Kunde = ZugeordneterGeschäftspartner as Kunde;
                Lieferant = Pos.Beleg.Geschäftspartner as Lieferant;
            }
            RabattCollection res = new RabattCollection();
            res.defaultWerte.WaWiBereich = WawiBereich;
            res.defaultWerte.Artikel = Pos.Artikel;
            res.defaultWerte.Katalogartikel = Pos.Lieferantenartikel;
            res.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            res.defaultWerte.Kunde = Kunde;
            res.defaultWerte.Lieferant = Lieferant;
            // These joins sit in the WHERE text but are placed after the fixed joins, because they
            // refer to the category aliases joined there. The lft/rgt/root comparison also matches
            // tiers set on a parent category.
            if (Pos.Artikel != null)
                res.query += " LEFT JOIN artikelkategorienzuordnung akz ON akz.BasisArtikelID=" + Pos.Artikel.BasisArtikel.ID.ToString() +
                                        " LEFT JOIN kategorien akat ON akat.KategorienID=akz.KategorienID LEFT JOIN kategorien rakat ON xakat.lft<=rakat.lft AND xakat.rgt>=rakat.rgt AND xakat.root=rakat.root ";
            if (Kunde != null)
                res.query += " LEFT JOIN kundenkategorienzuordnung kkz ON kkz.KundenID=" + Pos.Beleg.Geschäftspartner.ID.ToString() +
                                        " LEFT JOIN kategorien kkat ON kkat.KategorienID=kkz.KategorienID LEFT JOIN kategorien rkkat ON xkkat.lft<=rkkat.lft AND xkkat.rgt>=rkkat.rgt AND xkkat.root=rkkat.root";
            // Archived catalogue articles are excluded; tiers with no catalogue article pass
            // through the IS NULL branch.
            res.query += " WHERE eWaWiBereich=" + ((int)WawiBereich).ToString() + " AND (katart.barchiv=0 OR katart.barchiv IS NULL)";

            // Each partner, project or article filter also lets through tiers where that column is
            // empty, so general tiers are found together with the specific ones.
            if (Kunde != null)
                res.query += " AND (r.KundenID IS NULL OR r.KundenID=" + Kunde.ID.ToString() + ")";
            if (Lieferant != null)
                res.query += " AND (r.LieferantID IS NULL OR r.LieferantID=" + Lieferant.ID.ToString() + ")";
            // With no project on the position, only tiers without a project apply.
            if (Pos.Projekt == null)
                res.query += " AND r.projektID IS NULL";
            else
                res.query += " AND (r.projektID IS NULL OR r.projektID=" + Pos.Projekt.ID.ToString() + ")";
            res.query += " AND (r.VariantenID IS NULL OR r.VariantenID=" + Pos.ArtikelID.ToString() + ")";
            if (Pos.Artikel != null)
                res.query += " AND (akat.kategorienid=rakat.kategorienid OR r.ArtikelKategorieID IS NULL)";
            if (Kunde != null)
                res.query += " AND (kkat.kategorienid=rkkat.kategorienid OR r.KundenKategorieID IS NULL)";
            // Unless all tiers are wanted, only those valid on the given date are read.
            if (!AlleRabatte)
                res.query += GültigkeitsBedingung(Datum);
            res.LoadRabatte(Menge, MengenBezug.Automatisch);
            return res;
        }


        public static RabattCollection EinkaufArtikelAnhandVonRabattID(Variante Artikel, int RabattID)
        {
            RabattCollection res = new RabattCollection();
            res.defaultWerte.Artikel = Artikel;
            res.defaultWerte.WaWiBereich = WaWiBereich.Einkauf;
            res.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            res.query += " WHERE r.RabattID = " + RabattID.ToString();
            // Filters on the supplier's order block, so rows without a supplier are also dropped,
            // because the NULL from the join fails the test.
            res.query += " AND ld.bAuftragssperre=0 AND eWaWiBereich=" + WaWiBereich.Einkauf.ID.ToString();
            res.LoadRabatte(0, MengenBezug.Automatisch);
            return res;
        }
        public static RabattCollection EinkaufArtikelAnhandVonRabattID(int RabattID, int TechPosID)
        {
            RabattCollection res = new RabattCollection();
            res.defaultWerte.WaWiBereich = WaWiBereich.Einkauf;
            res.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            res.defaultWerte.TechnologiePositionsID = TechPosID;
            res.query += " WHERE ld.bAuftragssperre=0 AND eWaWiBereich=" + WaWiBereich.Einkauf.ID.ToString();
            res.query += " AND r.rabattID = " + RabattID.ToString();
            // Also sets the collection's position scope, so LoadRabatte adds the
            // technology-position condition.
            res.techPosID = TechPosID;
            res.LoadRabatte(0, MengenBezug.Automatisch);
            return res;
        }

        /// <summary>
        ///     Liefert Preisanalysefelder für Lieferantenartikelkatalog
        ///     Es sollen alle Rabatte herausgesucht werden, die einem Variantenstammartikel zugeordnet sind und im Einkauf hinterlegt sind
        /// </summary>
        /// <param name="Artikel"></param>
        /// <returns></returns>
        public static RabattCollection EinkaufArtikelMitLieferantenStaffelpreise(Variante Artikel)
        {
            RabattCollection res = new RabattCollection();
            res.defaultWerte.Artikel = Artikel;
            res.defaultWerte.WaWiBereich = WaWiBereich.Einkauf;
            res.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            // Only tiers tied to a catalogue article of this variant that are valid today.
            res.query += " WHERE lieferantenartikelid is NOT NULL AND r.VariantenID=" + Artikel.ID.ToString();
            res.query += " AND ld.bAuftragssperre=0 AND eWaWiBereich=" + WaWiBereich.Einkauf.ID.ToString();
            res.query += GültigkeitsBedingung();
            res.LoadRabatte(0, MengenBezug.Automatisch);
            return res;
        }
        /// <summary>
        ///     Liefert ein RabattCollection-Objekt aller EINKAUFSrabatte für den gegebenen Artikel.
        /// </summary>
        /// <param name="Artikel">Der zu prüfende Artikel</param>
        /// <returns></returns>
        public static RabattCollection EinkaufArtikelStaffelpreise(Variante Artikel)
        {
            return EinkaufArtikelStaffelpreise(Artikel, decimal.Zero);
        }
        /// <summary>
        ///     Liefert ein RabattCollection-Objekt aller EINKAUFSrabatte für den gegebenen Artikel.
        /// </summary>
        /// <param name="Artikel">Der zu prüfende Artikel</param>
        /// <param name="Menge">Die Menge, ab der die Rabatte gelten sollen.</param>
        /// <returns></returns>
        public static RabattCollection EinkaufArtikelStaffelpreise(Variante Artikel, decimal Menge)
        {
            return EinkaufArtikelStaffelpreise(Artikel, Menge, true);
        }
        /// <summary>
        ///     Liefert ein RabattCollection-Objekt aller EINKAUFSrabatte für den gegebenen Artikel.
        /// </summary>
        /// <param name="Artikel">Der zu prüfende Artikel</param>
        /// <param name="Menge">Die Menge, ab der die Rabatte gelten sollen.</param>
        /// <param name="MitAuftragssperre">Geben Sie bitte false an, wenn Sie nur eindeutige Rabatte wünschen, also bei dem Geschäftspartner auch zu kaufen ist.</param>
        /// <returns></returns>
        public static RabattCollection EinkaufArtikelStaffelpreise(Variante Artikel, decimal Menge, bool MitAuftragssperre)
        {
            return EinkaufArtikelStaffelpreise(Artikel, Menge, MitAuftragssperre, 0, 0, true, true, -1);
        }
        /// <summary>
        ///     Liefert ein RabattCollection-Objekt aller EINKAUFSrabatte für den gegebenen Artikel.
        /// </summary>
        /// <param name="Artikel">Der zu prüfende Artikel</param>
        /// <param name="Menge">Die Menge, ab der die Rabatte gelten sollen. <see cref="MengenBezug" /></param>
        /// <param name="MitAuftragssperre">Geben Sie bitte false an, wenn Sie nur eindeutige Rabatte wünschen, also bei dem Geschäftspartner auch zu kaufen ist.</param>
        /// <param name="LieferantenID">Wenn eine Zahl größer 0 angegeben, dann nur für einen bestimmten Lieferanten holen</param>
        /// <param name="Belegnummer">Wenn der Rabatt einem bestimmten Angebot zugeordent ist, diese Belegnummer angeben</param>
        /// <returns></returns>
        public static RabattCollection EinkaufArtikelStaffelpreise(Variante Artikel, decimal Menge, bool MitAuftragssperre, int LieferantenID, long Belegnummer = -1)
        {
            return EinkaufArtikelStaffelpreise(Artikel, Menge, MitAuftragssperre, LieferantenID, 0, true, true, Belegnummer);
        }
        /// <summary>
        ///     Liefert ein RabattCollection-Objekt aller EINKAUFSrabatte für den gegebenen Artikel.
        /// </summary>
        /// <param name="Artikel">Der zu prüfende Artikel</param>
        /// <param name="MitAuftragssperre">Geben Sie bitte false an, wenn Sie nur eindeutige Rabatte wünschen, also bei dem Geschäftspartner auch zu kaufen ist.</param>
        /// <param name="LieferantenID">Optional: hier können Sie noch nach einem bestimmten Lieferanten filtern.</param>
        /// <returns></returns>
        public static RabattCollection EinkaufArtikelStaffelpreise(Variante Artikel, bool MitAuftragssperre, int LieferantenID)
        {
            return EinkaufArtikelStaffelpreise(Artikel, decimal.Zero, MitAuftragssperre, LieferantenID, 0, false, true, -1);
        }
        /// <summary>
        ///     Liefert ein RabattCollection-Objekt aller EINKAUFSrabatte für den gegebenen Artikel.
        /// </summary>
        /// <param name="Artikel">Der zu prüfende Artikel</param>
        /// <param name="Menge">Die Menge, ab der die Rabatte gelten sollen.</param>
        /// <param name="MitAuftragssperre">Geben Sie bitte false an, wenn Sie nur eindeutige Rabatte wünschen, also bei dem Geschäftspartner auch zu kaufen ist.</param>
        /// <param name="LieferantenID">Optional: hier können Sie noch nach einem bestimmten Nachweslieferanten filtern.</param>
        /// <param name="KatalogartikelID">Optional: hier können Sie noch nach einem bestimmten Eintrag im Lieferantenartikelkatalog filtern.</param>
        /// <param name="MengeBerücksichtigen">Geben Sie hier an, ob die Menge mit berücksichtigt werden soll, oder alle Rabatte des Artikels ber liegen sollen.</param>
        /// <param name="NurGültigePreise">Geben Sie hier an, ob die Preise nur innerhlab der Gültigkeit berücksichtigt werden sollen.</param>
        /// <param name="Belegnummer">Wenn der Rabatt einem bestimmten Angebot zugeordent ist, diese Belegnummer angeben</param>
        /// <returns></returns>
        public static RabattCollection EinkaufArtikelStaffelpreise(Variante Artikel, decimal Menge, bool MitAuftragssperre, int LieferantenID, int KatalogartikelID, bool MengeBerücksichtigen, bool NurGültigePreise, long Belegnummer = -1)
        {
            RabattCollection res = new RabattCollection();
            res.defaultWerte.Artikel = Artikel;
            res.defaultWerte.WaWiBereich = WaWiBereich.Einkauf;
            res.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            // With an invalid article ID, only tiers without a variant are read.
            res.query += " WHERE" + (DatensatzToolkit.IsValidID(Artikel.ID) ? " r.VariantenID=" + Artikel.ID.ToString() : " r.VariantenID IS NULL");
            res.query += " AND (katart.barchiv=0 OR katart.barchiv IS NULL) ";
            res.query += Belegnummer != -1 ? " AND r.BelegNr=" + Belegnummer.ToString() : "";
            // Despite its name, true here means order-blocked suppliers are kept; false adds the
            // block filter.
            if (MitAuftragssperre)
                res.query += " AND eWaWiBereich=" + WaWiBereich.Einkauf.ID.ToString();
            else
                res.query += " AND ld.bAuftragssperre=0 AND eWaWiBereich=" + WaWiBereich.Einkauf.ID.ToString();
            if (LieferantenID != 0)
                res.query += " AND r.LieferantID =" + LieferantenID.ToString();
            // With a catalogue article the quantity is filtered in SQL, and LoadRabatte then gets
            // 0, so no row is set aside. Without one the quantity check happens while reading.
            if (KatalogartikelID != 0)
            {
                res.query += " AND r.LieferantenartikelID =" + KatalogartikelID.ToString();
                if (MengeBerücksichtigen)
                    res.query += MengenBedingung(Menge);
            }
            if (NurGültigePreise)
                res.query += GültigkeitsBedingung();
            res.LoadRabatte(MengeBerücksichtigen && KatalogartikelID == 0 ? Menge : 0, MengenBezug.Automatisch);
            return res;
        }
        /// <summary>
        ///     Liefert ein RabattCollection-Objekt aller EINKAUFSrabatte für den gegebenen Artikel.
        /// </summary>
        /// <param name="Artikel">Der zu prüfende Artikel</param>
        /// <param name="Menge">Die Menge, ab der die Rabatte gelten sollen.</param>
        /// <param name="MitAuftragssperre">Geben Sie bitte false an, wenn Sie nur eindeutige Rabatte wünschen, also bei dem Geschäftspartner auch zu kaufen ist.</param>
        /// <param name="KatalogartikelID">Optional: hier können Sie noch nach einem bestimmten Eintrag im Lieferantenartikelkatalog filtern.</param>
        /// <returns></returns>
        public static RabattCollection EinkaufArtikelStaffelpreiseByKatalogartikel(Variante Artikel, decimal Menge, bool MitAuftragssperre, int KatalogartikelID)
        {
            return EinkaufArtikelStaffelpreise(Artikel, Menge, MitAuftragssperre, 0, KatalogartikelID, true, true);
        }
        public static RabattCollection EinkaufArtikelStaffelpreiseNachTechpos(int TechposID, decimal Menge, MengenBezug MengenBezug, bool MitAuftragssperre, int LieferantenID = 0)
        {
            RabattCollection res = new RabattCollection();
            res.defaultWerte.TechnologiePositionsID = TechposID;
            res.defaultWerte.WaWiBereich = WaWiBereich.Einkauf;
            res.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            res.techPosID = TechposID;
            res.query += " WHERE eWaWiBereich=" + WaWiBereich.Einkauf.ID.ToString();
            res.query += " AND (katart.barchiv=0 OR katart.barchiv IS NULL)";
            if (!MitAuftragssperre)
                res.query += " AND ld.bAuftragssperre=0";
            if (LieferantenID != 0)
                res.query += " AND r.LieferantID =" + LieferantenID.ToString();

            res.query += GültigkeitsBedingung();
            res.LoadRabatte(Menge, MengenBezug);
            return res;
        }
        /// <summary>
        ///     Liefert ein RabattCollection-Objekt aller EINKAUFSrabatte für den gegebenen Artikel.
        /// </summary>
        /// <param name="Lieferantenartikel">Der zu prüfende Katalogartikel</param>
        /// <returns></returns>
        public static RabattCollection EinkaufKatalogartikelStaffelpreise(WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog Lieferantenartikel)
        {
            return EinkaufKatalogartikelStaffelpreise(Lieferantenartikel, true);
        }
        /// <summary>
        ///     Liefert ein RabattCollection-Objekt aller EINKAUFSrabatte für den gegebenen Artikel.
        /// </summary>
        /// <param name="Lieferantenartikel">Der zu prüfende Katalogartikel</param>
        /// <param name="MitAuftragssperre">Geben Sie bitte false an, wenn Sie nur eindeutige Rabatte wünschen, also bei dem Geschäftspartner auch zu kaufen ist.</param>
        /// <returns></returns>
        public static RabattCollection EinkaufKatalogartikelStaffelpreise(WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog Lieferantenartikel, bool MitAuftragssperre)
        {
            RabattCollection res = new RabattCollection();
            res.defaultWerte.WaWiBereich = WaWiBereich.Einkauf;
            res.defaultWerte.Katalogartikel = Lieferantenartikel;
            res.defaultWerte.Artikel = Lieferantenartikel.Artikel;
            res.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            res.defaultWerte.Lieferant = Lieferantenartikel.Lieferant;
            res.defaultWerte.Lieferzeit = Lieferantenartikel.Lieferzeit;
            res.query += $" WHERE eWaWiBereich={WaWiBereich.Einkauf.ID} AND ";
            if (!MitAuftragssperre)
                res.query += "ld.bAuftragssperre=0 AND ";
            // Tiers of the catalogue article itself, plus tiers of the same supplier that have no
            // catalogue article.
            res.query += $"(r.LieferantenartikelID={Lieferantenartikel.ID} OR (r.lieferantenartikelID IS NULL AND r.LieferantID={Lieferantenartikel.LieferantenID}))";

            res.LoadRabatte(0, MengenBezug.Automatisch);
            return res;
        }
        /// <summary>
        ///     Liefert ein RabattCollection-Objekt aller EINKAUFSrabatte für den gegebenen Artikel.
        /// </summary>
        /// <param name="Lieferantenartikel">Der zu prüfende Katalogartikel</param>
        /// <param name="Menge">Die Menge, ab der die Rabatte gelten sollen.</param>
        /// <returns></returns>
        public static RabattCollection EinkaufKatalogartikelStaffelpreise(WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog Lieferantenartikel, decimal Menge)
        {
            return EinkaufKatalogartikelStaffelpreise(Lieferantenartikel, Menge, true);
        }
        /// <summary>
        ///     Liefert ein RabattCollection-Objekt aller EINKAUFSrabatte für den gegebenen Artikel.
        /// </summary>
        /// <param name="Lieferantenartikel">Der zu prüfende Katalogartikel</param>
        /// <param name="Menge">Die Menge, ab der die Rabatte gelten sollen.</param>
        /// <param name="MitAuftragssperre">Geben Sie bitte false an, wenn Sie nur eindeutige Rabatte wünschen, also bei dem Geschäftspartner auch zu kaufen ist.</param>
        /// <returns></returns>
        public static RabattCollection EinkaufKatalogartikelStaffelpreise(WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog Lieferantenartikel, decimal Menge, bool MitAuftragssperre)
        {
            RabattCollection res = new RabattCollection();
            res.defaultWerte.WaWiBereich = WaWiBereich.Einkauf;
            res.defaultWerte.Katalogartikel = Lieferantenartikel;
            res.defaultWerte.Artikel = Lieferantenartikel.Artikel;
            res.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            res.defaultWerte.Lieferant = Lieferantenartikel.Lieferant;
            res.defaultWerte.Lieferzeit = Lieferantenartikel.Lieferzeit;
            // This overload reads sales tiers (area Verkauf), restricted to the catalogue
            // article's article number.
            res.query += " WHERE (r.LieferantenartikelID=" + Lieferantenartikel.ID.ToString() + " OR r.LieferantenartikelID IS NULL) AND eWaWiBereich=" + WaWiBereich.Verkauf.ID.ToString();
            res.query += $" AND (r.VariantenID IS NULL OR r.VariantenID={Lieferantenartikel.Artikel.ID})";
            res.query += $" AND vd.aArtikelNummer='{DbTools.Escape(Lieferantenartikel.Artikel.Nummer)}'";
            if (!MitAuftragssperre)
                res.query += " AND ld.bAuftragssperre=0";

            res.query += GültigkeitsBedingung();
            res.LoadRabatte(Menge, MengenBezug.Automatisch);
            return res;
        }
        /// <summary>
        /// 	Liefert das RabattCollection-Objekt aller EINKAUFSrabatte.
        /// </summary>
        /// <param name="Lieferantenartikel">Der zu prüfende Katalogartikel</param>
        /// <returns></returns>
        public static RabattCollection EinkaufKatalogartikelStaffelpreiseQuickLoad(WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog Lieferantenartikel)
        {
            RabattCollection res = new RabattCollection();
            res.defaultWerte.WaWiBereich = WaWiBereich.Einkauf;
            res.defaultWerte.Katalogartikel = Lieferantenartikel;
            res.defaultWerte.Artikel = Lieferantenartikel.Artikel;
            res.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            res.defaultWerte.Lieferzeit = Lieferantenartikel.Lieferzeit;
            res.defaultWerte.LieferantID = Lieferantenartikel.LieferantenID;
            // This condition is built but never read; QuickLoad runs its own query.
            res.query += $" WHERE eWaWiBereich={WaWiBereich.Einkauf.ID} AND (r.LieferantenartikelID={Lieferantenartikel.ID} OR r.LieferantenartikelID IS NULL) AND r.LieferantID={Lieferantenartikel.LieferantenID}";

            res.QuickLoadRabatteLieferantenArtikel(Lieferantenartikel);
            return res;
        }
        /// <summary>
        ///     Liefert ein RabattCollection-Objekt aller EINKAUFSrabatte, die direkt dem gegebenen Lieferanten zugeordent sind.
        /// </summary>
        /// <param name="Lieferant">Der zu prüfende Lieferant</param>
        /// <returns></returns>
        public static RabattCollection EinkaufLieferantenArtikelpreise(Lieferant Lieferant)
        {
            return EinkaufLieferantenArtikelpreise(Lieferant, true);
        }
        /// <summary>
        ///     Liefert ein RabattCollection-Objekt aller EINKAUFSrabatte, die direkt dem gegebenen Lieferanten zugeordent sind.
        /// </summary>
        /// <param name="Lieferant">Der zu prüfende Lieferant</param>
        /// <param name="MitAuftragssperre">Hier den Auftragssperre-Zustand einstellen</param>
        /// <returns></returns>
        public static RabattCollection EinkaufLieferantenArtikelpreise(Lieferant Lieferant, bool MitAuftragssperre)
        {
            RabattCollection res = new RabattCollection();
            res.defaultWerte.Lieferant = Lieferant;
            res.defaultWerte.WaWiBereich = WaWiBereich.Einkauf;
            res.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            res.query += " WHERE r.LieferantID=" + Lieferant.ID.ToString() + " AND eWaWiBereich=" + WaWiBereich.Einkauf.ID.ToString();
            if (!MitAuftragssperre)
                res.query += " AND ld.bAuftragssperre=0";
            res.LoadRabatte(0, MengenBezug.Automatisch);
            return res;
        }
        /// <summary>
        ///     Liefert die RabattCollection aller EINKAUFSrabatte, die direkt dem gegebenen Projekt zugeordent sind.
        /// </summary>
        /// <param name="Projekt">Das zu prüfende Projekt</param>
        /// <returns></returns>
        public static RabattCollection EinkaufProjektArtikelpreise(Projekt Projekt)
        {
            RabattCollection res = new RabattCollection();
            res.defaultWerte.Projekt = Projekt;
            res.defaultWerte.WaWiBereich = WaWiBereich.Einkauf;
            res.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            res.query += " WHERE r.projektID=" + Projekt.ID.ToString() + " AND eWaWiBereich=" + WaWiBereich.Einkauf.ID.ToString();
            res.LoadRabatte(0, MengenBezug.Automatisch);
            return res;
        }
        /// <summary>
        /// 	Sucht nach dem EK-Staffelpreis zum Lieferantenartikel anhand der Menge.
        /// </summary>
        public static Rabatt GetStaffelPreis(WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog Kat, decimal Menge, long Belegnummer = -1)
        {
            RabattCollection col = new RabattCollection();

            // Only the highest applicable fixed tier is wanted: threshold at most the quantity,
            // with no category, project or manufacturer set. With ordering and LIMIT 1 the first
            // row is the most specific one.
            col.query += " WHERE r.LieferantID=" + Kat.LieferantenID.ToString() + " AND r.LieferantenartikelID=" + Kat.ID.ToString() +
                         " AND r.fpAbMenge<=" + DbTools.ValueToDBValue(Menge) + " AND r.eRabatttyp=" + RabattTyp.FestpreisAbMenge.ID + " AND r.eWaWiBereich=" + WaWiBereich.Einkauf.ID +
                         (Belegnummer != -1 ? " AND r.BelegNr=" + Belegnummer : "") + SonstigeFelderLeerBedingung();
            col.limit = " LIMIT 1 ";
            col.LoadRabatte(decimal.Zero, MengenBezug.Automatisch);

            if (col.Rabatte.Length > 0)
                return col.Rabatte[0];
            return null;
        }

        private static string GültigkeitsBedingung()
        {
            return GültigkeitsBedingung(DateTime.Now);
        }
        private static string GültigkeitsBedingung(DateTime Datum)
        {
            // An empty start or end date means no limit on that side; both bounds are inclusive.
            return " AND (r.dateVon IS NULL OR r.dateVon<=" + DbTools.DateToDBValue(Datum) + ") AND (r.dateBis IS NULL OR r.dateBis>=" + DbTools.DateToDBValue(Datum) + ")";
        }
        /// <summary>
        ///     Überträgt die Rabatte vom gegebenen Lieferantenartikel zum gegebenen Lieferanten.
        /// </summary>
        /// <param name="KatalogartikelID">Der Katalogartikel, wo die Rabatte herkommen</param>
        /// <param name="LieferantID"></param>
        public static void KatalogartikelLieferantSetzen(int KatalogartikelID, int LieferantID)
        {
            // Moves every tier of the catalogue article to the given supplier.
            DbConnection.Current.nonquery("UPDATE rabatte SET LieferantID = " + LieferantID.ToString() + " WHERE lieferantenartikelID = " + KatalogartikelID.ToString());
        }
        public static void KatalogartikelRabatteKopieren(int OriginalKatalogartikelID, int NewKatalogartikelID, int NewArtikelID)
        {
            // Copies the tiers of one catalogue article onto a new catalogue article and a new
            // variant.
            DbConnection.Current.nonquery("insert into rabatte (VariantenID,LieferantenartikelID,ArtikelKategorieID,KundenID,KundenKategorieID,LieferantID,HerstellerID,ProjektID,fpPL1,fpPL2,fpPL3,fpPL4,fpPL5,fpPL6,fpAbMenge,aBemerkung,dateVon,dateBis,eRabattTyp,eWaWiBereich,waehrungid,lieferzeit,lieferzeitWE,fpMinBestellwert, bKalkulationsSperre)" +
                                          "SELECT " + NewArtikelID.ToString() + "," + NewKatalogartikelID.ToString() + ",ArtikelKategorieID,KundenID,KundenKategorieID,LieferantID,HerstellerID,ProjektID,fpPL1,fpPL2,fpPL3,fpPL4,fpPL5,fpPL6,fpAbMenge,aBemerkung,dateVon,dateBis,eRabattTyp,eWaWiBereich,waehrungid,lieferzeit,lieferzeitWE,fpMinBestellwert,bKalkulationsSperre FROM rabatte WHERE LieferantenartikelID=" + OriginalKatalogartikelID.ToString());
        }
        /// <summary>
        /// 	Liefert die Rabatte vom gegebenen Kunden auf dem gegebenen Preis zurück.
        /// </summary>
        /// <param name="Artikel">Der angefragte Artikel</param>
        /// <param name="Kunde">Der gegebene Kunde</param>
        /// <param name="Menge">Die angefragte Menge.</param>
        public static Rabatt KundenArtikelPreis(Variante Artikel, Kunde Kunde, decimal Menge)
        {
            RabattCollection col = new RabattCollection();
            col.query += " WHERE r.KundenID=" + Kunde.ID.ToString() + (Artikel != null ? " AND r.VariantenID=" + Artikel.ID.ToString() : "") +
                         " AND r.fpAbMenge<=" + DbTools.ValueToDBValue(Menge) + " AND r.eRabatttyp=" + RabattTyp.FestpreisAbMenge.ID + " AND r.eWaWiBereich=" + WaWiBereich.Verkauf.ID;
            col.query += SonstigeFelderLeerBedingung();
            col.limit = " LIMIT 1 ";
            col.LoadRabatte(decimal.Zero, MengenBezug.Automatisch);

            if (col.Rabatte.Length > 0)
                return col.Rabatte[0];
            return null;
        }

        /// <summary>
        /// 	Liefert den Rabatt vom gegebenen Kunden auf dem gegebenen Preis zurück.
        /// </summary>
        /// <param name="Artikel">Der angefragte Artikel</param>
        /// <param name="Kunde">Der gegebene Kunde</param>
        /// <param name="Menge">Die angefragte Menge.</param>
        public static Rabatt KundenArtikelRabatt(Variante Artikel, Kunde Kunde, decimal Menge)
        {
            RabattCollection col = new RabattCollection();
            col.query += " WHERE r.KundenID=" + Kunde.ID.ToString() + " AND r.VariantenID=" + Artikel.ID.ToString() +
                         " AND r.fpAbMenge<=" + DbTools.ValueToDBValue(Menge) + " AND r.eRabatttyp=" + RabattTyp.RabattAbMenge.ID + " AND r.eWaWiBereich=" + WaWiBereich.Verkauf.ID;
            col.query += SonstigeFelderLeerBedingung();
            col.limit = " LIMIT 1 ";
            col.LoadRabatte(decimal.Zero, MengenBezug.Automatisch);

            if (col.Rabatte.Length > 0)
                return col.Rabatte[0];
            return null;
        }
        /// <summary>
        /// 	Liefert den Rabatt vom gegebenen Lieferanten auf dem gegebenen Preis zurück.
        /// </summary>
        /// <param name="Artikel">Der angefragte Artikel</param>
        /// <param name="Lieferant">Der gegebene Lieferant</param>
        /// <param name="Menge">Die angefragte Menge.</param>
        public static Rabatt LieferantenArtikelPreis(Variante Artikel, Lieferant Lieferant, decimal Menge)
        {
            RabattCollection col = new RabattCollection();
            col.query += " WHERE r.LieferantID=" + Lieferant.ID.ToString() + " AND r.VariantenID=" + Artikel.ID.ToString() +
                         " AND r.fpAbMenge<=" + DbTools.ValueToDBValue(Menge) + " AND r.eRabatttyp=" + RabattTyp.FestpreisAbMenge.ID + " AND r.eWaWiBereich=" + WaWiBereich.Einkauf.ID;
            col.query += SonstigeFelderLeerBedingung();
            col.limit = " LIMIT 1 ";
            col.LoadRabatte(decimal.Zero, MengenBezug.Automatisch);

            if (col.Rabatte.Length > 0)
                return col.Rabatte[0];
            return null;
        }

        /// <summary>
        /// 	Liefert an allen Lieferanten des Artikels die im Einkauf-Artikelstamm Staffelpreise hinterlegt sind und Lieferant=NULL ist
        ///     ACHTUNG: Keine kompletten Staffelpreise sondern nur den Einkaufspreis der MaterialEigenleistung
        /// </summary>
        /// <param name="EigenleistungID"> Die Eigenleistung</param>
        /// <param name="VariantenID"> Der Artikel</param>
        /// <param name="Menge"> Die angefragte Menge -> 0=keine Menge</param>
        /// <param name="ArtikelBezeichnung"> angefragte Artikelbezeichnung des Artikels</param>
        /// <param name="LieferantenID"></param>
        public static RabattCollection materialPositionLieferantenStaffelpreise(int EigenleistungID, int VariantenID, decimal Menge, string ArtikelBezeichnung, int LieferantenID)
        {
            RabattCollection col = new RabattCollection();
            col.defaultWerte.MaterialEigenleistungID = EigenleistungID;
            col.defaultWerte.WaWiBereich = WaWiBereich.Einkauf;
            col.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            col.matEingenleistungID = EigenleistungID;
            col.query += " WHERE eWaWiBereich=" + WaWiBereich.Einkauf.ID.ToString();
            col.query += " AND (katart.barchiv=0 OR katart.barchiv IS NULL) ";
            // Variant IDs of 1 or less count as "no article", so the tiers are found by name.
            if (VariantenID > 1)
            {
                col.artikelBezeichnung = ArtikelBezeichnung;
                col.defaultWerte.VariantenID = VariantenID;
            }
            else
            {
                col.artikelBezeichnung = ArtikelBezeichnung;
                col.defaultWerte.Artikelbezeichnung = ArtikelBezeichnung;
                col.defaultWerte.VariantenID = 0;
            }
            if (LieferantenID != 0)
                col.query += " AND r.LieferantID =" + LieferantenID.ToString();
            col.query += GültigkeitsBedingung();
            // Converted through the purchase master, and left unsorted, so rows keep database
            // order.
            col.LoadRabatte(Menge, MengenBezug.EKstamm, false);
            return col;
        }
        /// <summary>
        /// 	Liefert an das Material die gegebene RabattID.
        /// </summary>
        /// <param name="EigenleistungID">Eigenleistung</param>
        /// <param name="Material">Die MaterialPauschale. Wenn artikelbekannt, dann übergeben, sonst null</param>
        /// <param name="ArtikelBez">Wenn null, dann ist die Position direkt an einen Artikel gesteckt - sonst ohne Artikel auf diesen Namen zugeordnet</param>
        /// <param name="RabattID">Die gegebene RabattID</param>
        /// <returns></returns>
        public static RabattCollection materialPositionRabatteVonRabattID(int EigenleistungID, Variante Material, string ArtikelBez, int RabattID)
        {
            RabattCollection col = new RabattCollection();
            col.defaultWerte.MaterialEigenleistungID = EigenleistungID;
            col.defaultWerte.WaWiBereich = WaWiBereich.Einkauf;
            col.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            col.matEingenleistungID = EigenleistungID;
            if (Material != null && Material.VariantenID > 1)
            {
                col.artikelBezeichnung = Material.Bezeichnung;
                col.defaultWerte.VariantenID = Material.VariantenID;
            }
            else
            {
                col.artikelBezeichnung = ArtikelBez;
                col.defaultWerte.Artikelbezeichnung = ArtikelBez;
                col.defaultWerte.VariantenID = 0;
            }
            col.query += " WHERE r.RabattID=" + RabattID.ToString();
            col.LoadRabatte(decimal.Zero, MengenBezug.Automatisch);
            return col;
        }

        /// <summary>
        /// 	Liefert an allen Lieferanten des Artikels die im Einkauf-Artikelstamm Staffelpreise hinterlegt sind 
        /// </summary>
        /// <param name="EigenleistungID"> Die Eigenleistung</param>
        /// <param name="ArtikelBez"> angefragte Artikelbezeichnung des Artikels</param>
        /// <param name="Material">Die MaterialPauschale. Wenn artikelbekannt, dann übergeben, sonst null</param>
        public static RabattCollection materialPositionStaffelpreise(int EigenleistungID, Variante Material, string ArtikelBez)
        {
            RabattCollection col = new RabattCollection();
            col.defaultWerte.MaterialEigenleistungID = EigenleistungID;
            col.defaultWerte.WaWiBereich = WaWiBereich.Einkauf;
            col.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            col.matEingenleistungID = EigenleistungID;
            if (Material != null && Material.VariantenID > 1)
            {
                col.artikelBezeichnung = Material.Bezeichnung;
                col.defaultWerte.VariantenID = Material.VariantenID;
            }
            else
            {
                col.artikelBezeichnung = ArtikelBez;
                col.defaultWerte.Artikelbezeichnung = ArtikelBez;
                col.defaultWerte.VariantenID = 0;
            }
            col.query += " WHERE 1=1 ";
            col.query += " AND (katart.barchiv=0 OR katart.barchiv IS NULL)";
            col.LoadRabatte(decimal.Zero, MengenBezug.EKstamm);
            return col;
        }

        /// <summary>
        /// 	Liefert an allen Lieferanten krit der gegbenen LieferantenID des Artikels die im Einkauf-Artikelstamm Staffelpreise hinterlegt sind 
        /// </summary>
        /// <param name="EigenleistungID"> Die Eigenleistung</param>
        /// <param name="ArtikelBez"> angefragte Artikelbezeichnung des Artikels</param>
        /// <param name="Material">Die MaterialPauschale. Wenn artikelbekannt, dann übergeben, sonst null</param>
        /// <param name="LieferantenID">Die gegebene LieferantenID</param>
        public static RabattCollection materialPositionStaffelpreiseByLieferanten(int EigenleistungID, Variante Material, string ArtikelBez, int LieferantenID)
        {
            RabattCollection col = new RabattCollection();
            col.defaultWerte.MaterialEigenleistungID = EigenleistungID;
            col.defaultWerte.WaWiBereich = WaWiBereich.Einkauf;
            col.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            col.defaultWerte.lieferantenartikelID = LieferantenID;
            col.matEingenleistungID = EigenleistungID;
            if (Material != null && Material.VariantenID > 1)
            {
                col.artikelBezeichnung = Material.Bezeichnung;
                col.defaultWerte.VariantenID = Material.VariantenID;
            }
            else
            {
                col.artikelBezeichnung = ArtikelBez;
                col.defaultWerte.Artikelbezeichnung = ArtikelBez;
                col.defaultWerte.VariantenID = 0;
            }
            col.query += " WHERE 1=1 ";
            col.query += " AND (katart.barchiv=0 OR katart.barchiv IS NULL)";
            col.LoadRabatte(decimal.Zero, MengenBezug.EKstamm);
            return col;
        }

        /// <summary>
        ///     Entfernt alle Rabatte auf der gegebenen Eigenleistung
        /// </summary>
        /// <param name="Eigenleistungid">Die verwendete Eigenleistung</param>
        public static void MatPositionRabatteLöschen(int Eigenleistungid)
        {
            DbConnection.Current.nonquery("DELETE FROM rabatte WHERE MatEigenleistungID=" + Eigenleistungid);
        }
        /// <summary>
        ///     Entfernt alle Rabatte auf den gegebenen Daten
        /// </summary>
        /// <param name="Eigenleistungid">Die gegebene Eigenleistung</param>
        /// <param name="Variantenid">Der MaterialStammArtikel. Wenn artikelunbekannt, dann 0 übergeben</param>
        /// <param name="Bez">Wenn Variantenid=0 =>Artikelsteck => ansonsten nur den gegebenen Namen löschen</param>
        public static void MatPositionRabatteLöschen(int Eigenleistungid, int Variantenid, string Bez)
        {
            string query = "DELETE FROM rabatte WHERE MatEigenleistungID=" + Eigenleistungid;
            // Variant IDs of 1 or less delete by name and leave linked tiers alone.
            if (Variantenid > 1)
                query += " AND VariantenID=" + Variantenid;
            else
                query += " AND VariantenID IS NULL AND aArtikelBez='" + DbTools.Escape(Bez) + "'";
            DbConnection.Current.nonquery(query);
        }
        private static string MengenBedingung(decimal Menge)
        {
            // 0 adds no condition. Below 1, "from quantity" tiers also need a threshold under 1.
            // The tolerance is 0.0001. Example: 0.5 accepts thresholds up to 0.5001.
            if (Menge == 0)
                return "";
            else if (Menge < 1)
            {
                string folge = " AND ((eRabattTyp=" + RabattTyp.NachlassFestAbMenge.ID.ToString() + " OR eRabattTyp=" + RabattTyp.FestpreisAbMenge.ID.ToString() + " OR eRabattTyp=" + RabattTyp.RabattAbMenge.ID.ToString() + ") AND r.fpAbMenge<=" + DbTools.ValueToDBValue(Menge + 0.0001M) + " AND r.fpAbMenge<1";
                folge += " OR (eRabattTyp=" + RabattTyp.AufschlagFestBisMenge.ID.ToString() + " OR eRabattTyp=" + RabattTyp.FestpreisBisMenge.ID.ToString() + " OR eRabattTyp=" + RabattTyp.AufschlagProzentBisMenge.ID.ToString() + ") AND r.fpAbMenge>=" + DbTools.ValueToDBValue(Menge - 0.0001M) + ")";
                return folge;
            }
            else
            {
                string str = " AND ((eRabattTyp=" + RabattTyp.NachlassFestAbMenge.ID.ToString() + " OR eRabattTyp=" + RabattTyp.FestpreisAbMenge.ID.ToString() + " OR eRabattTyp=" + RabattTyp.RabattAbMenge.ID.ToString() + ") AND r.fpAbMenge<=" + DbTools.ValueToDBValue(Menge + 0.0001M);
                str += " OR (eRabattTyp=" + RabattTyp.AufschlagFestBisMenge.ID.ToString() + " OR eRabattTyp=" + RabattTyp.FestpreisBisMenge.ID.ToString() + " OR eRabattTyp=" + RabattTyp.AufschlagProzentBisMenge.ID.ToString() + ") AND r.fpAbMenge>=" + DbTools.ValueToDBValue(Menge - 0.0001M) + ")";
                return str;
            }
        }
        private static string SonstigeFelderLeerBedingung()
        {
            // Category columns may hold only NULL or the base value of their category type;
            // project and manufacturer must be empty.
            return " AND (r.ArtikelKategorieID IS NULL OR r.ArtikelKategorieID=" + (int)WindowsControlLibrary.KategorienControls.KategorieTyp.Artikel + ") AND (r.KundenKategorieID IS NULL OR r.KundenKategorieID=" + (int)WindowsControlLibrary.KategorienControls.KategorieTyp.Kunden + ") AND r.ProjektID IS NULL  AND r.HerstellerID IS NULL ";
        }
        /// <summary>
        ///     Kopiert alle Rabatte eines Technologiepositioin auf eine neue Technologiepositions
        /// </summary>
        /// <param name="OriginalTechposID">Die originale Technologiepositioins</param>
        /// <param name="NewTechposID">Die neue Technologiepositions</param>
        public static void TechnologiePositionsRabatteKopieren(int OriginalTechposID, int NewTechposID)
        {
            // Copies every tier of one technology position, including the technology-specific
            // flag; no variant is set on the copies.
            DbConnection.Current.nonquery("insert into rabatte (techposID,ArtikelKategorieID,KundenID,KundenKategorieID,LieferantenartikelID,LieferantID,HerstellerID,ProjektID,fpPL1,fpPL2,fpPL3,fpPL4,fpPL5,fpPL6,fpAbMenge,aBemerkung,dateVon,dateBis,eRabattTyp,eWaWiBereich,waehrungid,lieferzeit,lieferzeitWE,fpMinBestellwert, bKalkulationsSperre,bTechnologiespezifisch, aAngebotNummer) SELECT " + NewTechposID.ToString() + ",ArtikelKategorieID,KundenID,KundenKategorieID,LieferantenartikelID,LieferantID,HerstellerID,ProjektID,fpPL1,fpPL2,fpPL3,fpPL4,fpPL5,fpPL6,fpAbMenge,aBemerkung,dateVon,dateBis,eRabattTyp,eWaWiBereich,waehrungid,lieferzeit,lieferzeitWE,fpMinBestellwert, bKalkulationsSperre,bTechnologiespezifisch, aAngebotNummer FROM rabatte WHERE techposID=" + OriginalTechposID.ToString());
        }
        /// <summary>
        ///     Löscht alle Rabatte einer Technologiepositions
        /// </summary>
        /// <param name="TechposID">Die Technologiepositions</param>
        public static void TechnologiePositionsRabatteLöschen(int TechposID)
        {
            DbConnection.Current.nonquery("DELETE FROM rabatte WHERE TechposID=" + TechposID);
        }

        /// <summary>
        ///     Liefert an alle Lieferanten des Artikels die im Technologiepositions im Positionssteckrabatte hinterlegt sind
        /// </summary>
        /// <param name="TechnologiePositionID"></param>
        /// <param name="Technologiespezifisch"></param>
        public static RabattCollection TechnologiePositionStaffelpreise(int TechnologiePositionID, bool Technologiespezifisch)
        {
            RabattCollection col = new RabattCollection();
            col.defaultWerte.TechnologiePositionsID = TechnologiePositionID;
            col.defaultWerte.WaWiBereich = WaWiBereich.Einkauf;
            col.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            col.techPosID = TechnologiePositionID;
            col.query += " WHERE 1=1 ";
            col.query += " AND (katart.barchiv=0 OR katart.barchiv IS NULL) ";
            // Limits to tiers marked as technology-specific; with false, all tiers of the position
            // are read, unsorted.
            if (Technologiespezifisch)
                col.query += "AND btechnologiespezifisch = 1 ";
            col.LoadRabatte(decimal.Zero, MengenBezug.Automatisch, false);
            return col;
        }
        /// <summary>
        ///     Liefert ein RabattCollection-Objekt aller VERKAUFSrabatte für den gegebenen Artikel.
        /// </summary>
        /// <param name="Artikel">Der zu prüfende Artikel</param>
        /// <param name="Menge">Die Menge, ab der die Rabatte gelten sollen.</param>
        /// <param name="Belegnummer">Wenn der Rabatt einem bestimmten Angebot zugeordent ist, diese Belegnummer angeben</param>
        /// <returns></returns>
        public static RabattCollection VerkaufArtikelKundenpreise(Variante Artikel, decimal Menge, long Belegnummer = -1)
        {
            RabattCollection res = new RabattCollection();
            res.defaultWerte.Artikel = Artikel;
            res.defaultWerte.WaWiBereich = WaWiBereich.Verkauf;
            res.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            // Only tiers tied to a customer or a customer category.
            res.query += " WHERE r.VariantenID=" + Artikel.ID.ToString() + " AND eWaWiBereich=" + WaWiBereich.Verkauf.ID.ToString() + " AND NOT (r.KundenID IS NULL AND r.KundenKategorieID IS NULL)";
            res.query += Belegnummer != -1 ? " AND r.BelegNr=" + Belegnummer.ToString() : "";
            res.LoadRabatte(Menge, MengenBezug.Automatisch);
            return res;
        }
        /// <summary>
        /// 	Liefert ein RabattCollection-Objekt aller VERKAUFSrabatte auf dem gegebenen Artkel, die direkt für den gegebenen Kunden gemacht werden.
        /// </summary>
        /// <param name="Artikel">Der zu prüfende Artikel</param>
        /// <param name="Kunde">Der gegebene Kunde, für den die Rabatte gelten.</param>
        /// <returns></returns>
        public static RabattCollection VerkaufArtikelKundenpreise(Variante Artikel, Kunde Kunde)
        {
            RabattCollection res = new RabattCollection();
            res.defaultWerte.Artikel = Artikel;
            res.defaultWerte.Kunde = Kunde;
            res.defaultWerte.WaWiBereich = WaWiBereich.Verkauf;
            res.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            res.query += " WHERE r.VariantenID=" + Artikel.ID.ToString() + " AND r.KundenID=" + Kunde.ID.ToString() + " AND eWaWiBereich=" + WaWiBereich.Verkauf.ID.ToString();
            res.LoadRabatte(decimal.Zero, MengenBezug.Automatisch);
            return res;
        }
        /// <summary>
        /// 	Liefert ein RabattCollection-Objekt aller VERKAUFSrabatte für den gegebenen Artikel.
        /// </summary>
        /// <param name="Artikel">Der zu prüfende Artikel</param>
        /// <returns></returns>
        public static RabattCollection VerkaufArtikelStaffelpreise(Variante Artikel)
        {
            RabattCollection res = new RabattCollection();
            res.defaultWerte.Artikel = Artikel;
            res.defaultWerte.WaWiBereich = WaWiBereich.Verkauf;
            res.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            // Only general tiers, with neither customer nor customer category.
            res.query += " WHERE r.VariantenID=" + Artikel.ID.ToString() + " AND eWaWiBereich=" + WaWiBereich.Verkauf.ID.ToString() + " AND r.KundenID IS NULL AND KundenKategorieID IS NULL";
            res.LoadRabatte(decimal.Zero, MengenBezug.Automatisch);
            return res;
        }
        /// <summary>
        ///     Liefert das RabattCollection-Objekt aller VERKAUFSrabatte, die direkt dem gegebenen Kunden zugeordent sind.
        /// </summary>
        /// <param name="Kunde">Der zu prüfende Kunde</param>
        /// <param name="Sortieren">ob nach Rabattop/abmenge sortiert werden soll</param>
        public static RabattCollection VerkaufKundenArtikelpreise(Kunde Kunde, bool Sortieren)
        {
            RabattCollection res = new RabattCollection();
            res.defaultWerte.Kunde = Kunde;
            res.defaultWerte.WaWiBereich = WaWiBereich.Verkauf;
            res.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            res.query += " WHERE r.KundenID=" + Kunde.ID.ToString() + " AND eWaWiBereich=" + WaWiBereich.Verkauf.ID.ToString();
            res.LoadRabatte(decimal.Zero, MengenBezug.Automatisch, Sortieren);
            return res;
        }
        /// <summary>
        ///     Liefert das RabattCollection-Objekt aller VERKAUFSrabatte, die direkt dem gegebenen Projekt zugeordent sind.
        /// </summary>
        /// <param name="Projekt">Das zu prüfende Projekt</param>
        /// <returns></returns>
        public static RabattCollection VerkaufProjektArtikelpreise(Projekt Projekt)
        {
            RabattCollection res = new RabattCollection();
            res.defaultWerte.Projekt = Projekt;
            res.defaultWerte.WaWiBereich = WaWiBereich.Verkauf;
            res.defaultWerte.RabattTyp = RabattTyp.FestpreisAbMenge;
            res.query += " WHERE r.projektID=" + Projekt.ID.ToString() + " AND eWaWiBereich=" + WaWiBereich.Verkauf.ID.ToString();
            res.LoadRabatte(decimal.Zero, MengenBezug.Automatisch);
            return res;
        }

        #endregion
    }
}
