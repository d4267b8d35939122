/*
 * Represents one stock record of an article variant at one storage place, backed by a row of the
 * lagervariante table. Constructors look up or insert that row and then fill the object through
 * the shared static Load, which is also used to list all records of a variant. Stock changes go
 * through BestandAnpassen2, which adjusts the row (and optionally the variant row) inside a
 * transaction and then refreshes the in-memory stock and its unit conversions. Production
 * quantities still to come are computed lazily from open production orders on first access to the
 * two LoadOnDemand properties.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Artikel.Artikelstamm;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.ZephirEinrichtung;

namespace WaWi.Artikel.Lagerverwaltung
{
    /// <summary>
    /// Summary for Lagervariante.
    /// </summary>
    public class LagerVariante : IDatabaseRow
    {
        readonly User user;
        readonly DbConnection dbConn;
        /// <summary>
        /// Set through the Artikel property, so the three unit fields and their signs are filled
        /// whenever a non-null variant is assigned.
        /// </summary>
        private Variante artikel;
        private Basisartikel basisArtikel;
        private LagerPlatz lagerPlatz;
        private WaWiEinheit ekEinheit;
        private WaWiEinheit vkEinheit;
        /// <summary>
        /// Unit used for production quantities; the real production amounts are converted into this
        /// unit's base-article counterpart.
        /// </summary>
        private Einheit ppsEinheit;
        private bool gesperrt;
        public bool Inventursperre;
        private bool isnew;
        /// <summary>
        /// Guards the lazy production calculation: once true, the two LoadOnDemand properties
        /// return cached values without querying again.
        /// </summary>
        private bool realeProduktionsmengenGeladen;
        /// <summary>
        /// Stock in purchase units, derived in the Bestand setter from the storage-unit stock and
        /// not read from the database.
        /// </summary>
        private decimal bestandEKeinheit;
        private decimal bestandlagereinheit;
        private decimal bestandPPSeinheit;
        private decimal bestellt;
        private decimal inProduktionAlt;
        /// <summary>
        /// Open production quantity over all matching orders, divided by the VK-to-PPS factor when
        /// that factor is neither 0 nor 1.
        /// </summary>
        private decimal inProduktionReal;
        /// <summary>
        /// Same as inProduktionReal but counting only orders whose status is Eingesteuert.
        /// </summary>
        private decimal inProduktionRealNurEing;
        public decimal Min;
        public decimal Max;
        public decimal Norm;
        private decimal reserviert;
        private decimal retoureEK;
        private decimal retoureVK;
        private decimal verfügt;
        private int lagerVarianteID;
        /// <summary>
        /// Filled by RealeProduktionsmengeBestimmen, where the stored value is the already stored
        /// quantity divided by the VK-to-PPS factor, or taken as is when that factor is 0 or 1.
        /// </summary>
        public Dictionary<int, decimal> auftrag2eingelagert = new Dictionary<int, decimal>();//FAid,Eingelagert {Liste aller Aufträge und bereits eingelagerter Mengen}
        public string Bemerkung = "";
        private string bestandEinkaufseinheitAnzeige = "";
        private string bestandLagereinheitAnzeige = "";
        private string bestandPPSeinheitAnzeige = "";
        private string ekEinheitBez = "";
        private string ppsEinheitBez = "";
        private string vkEinheitBez = "";


        /// <summary>
        /// Shared base for every constructor: fixes the user and takes that user's connection,
        /// which all instance database calls use.
        /// </summary>
        private LagerVariante(User User)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
        }

        /// <summary>
        /// Article is still null here, so Load creates the variant from the VariantenID column of
        /// the row.
        /// </summary>
        public LagerVariante(User User, int LagerVarianteID) : this(User)
        {
            lagerVarianteID = LagerVarianteID;
            this.Load();
        }


        /// <summary>
        /// Assigning Artikel before Load lets Load keep this variant instead of loading a new one
        /// from the database.
        /// </summary>
        public LagerVariante(Variante Artikel, int LagerVarianteID) : this(User.Current)
        {
            lagerVarianteID = LagerVarianteID;
            this.Artikel = Artikel;
            basisArtikel = artikel.BasisArtikel;
            this.Load();
        }

        /// <summary>
        /// Finds or creates the record for this variant and storage place; a new row starts with
        /// Min, Max and Norm at zero, an empty remark and not locked.
        /// </summary>
        public LagerVariante(Variante Variante, LagerPlatz Lagerplatz) : this(User.Current)
        {
            if (Variante == null)
            {
                throw new ArgumentNullException("Variante");
            }
            if (Lagerplatz == null)
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Sie müssen ein Lager/einen Lagerplatz angeben."));
            }

            Artikel = Variante;
            basisArtikel = artikel.BasisArtikel;

            // The first storage place of a variant, or any place when the base article has no
            // default yet, becomes the default, except for auxiliary stores.
            if (artikel.LagerVarianten.Count == 0 || basisArtikel.DefaultLager == null)
            {
                if (Lagerplatz == null || !Lagerplatz.IsHilfslager)
                {
                    basisArtikel.DefaultLager = Lagerplatz;
                }
            }
            lagerPlatz = Lagerplatz;

            // Looks for an existing row with the same variant and storage place so that no second
            // record is inserted for the pair.
            object id = dbConn.getScalar("SELECT LagerVarianteID FROM lagervariante WHERE VariantenID=" + artikel.VariantenID + " AND LagerplatzID=" + lagerPlatz.ID);

            if (id == null)
            {
                lagerVarianteID = dbConn.InsertValues_ID("lagervariante",
                                                    new Parameter("VariantenID", artikel.VariantenID),
                                                    new Parameter("LagerplatzID", lagerPlatz.ID),
                                                    new Parameter("fpMinbestand", Min),
                                                    new Parameter("fpMaxbestand", Max),
                                                    new Parameter("fpNormbestand", Norm),
                                                    new Parameter("aBemerkung", Bemerkung),
                                                    new Parameter("bGesperrt", gesperrt)
                                                    );
                // Only freshly inserted records are marked new and added to the variant's list; an
                // existing row is loaded instead.
                isnew = true;
                artikel.LagerVarianten.Add(this);
            }
            else
            {
                lagerVarianteID = Convert.ToInt32(id);
                this.Load();

            }
        }

        /// <summary>
        /// Zur schnellen Vervollständigung der Lagervariante anhand einer bestehenden Lagervariante
        /// </summary>
        /// <param name="Lagervariante"></param>
        /// <param name="Lagerplatz"></param>
        public LagerVariante(LagerVariante Lagervariante, LagerPlatz Lagerplatz) : this(User.Current)
        {
            if (Lagervariante == null)
            {
                throw new ArgumentNullException("Lagervariante");
            }
            if (Lagerplatz == null)
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Sie müssen ein Lager/einen Lagerplatz angeben."));
            }

            Artikel = Lagervariante.artikel;
            basisArtikel = artikel.BasisArtikel;

            if (artikel.LagerVarianten.Count == 0 || basisArtikel.DefaultLager == null)
            {
                basisArtikel.DefaultLager = Lagerplatz;
            }
            lagerPlatz = Lagerplatz;
            // These copied values are written only when a new row is inserted; for an existing row
            // Load replaces them with the stored values.
            Min = Lagervariante.Min;
            Max = Lagervariante.Max;
            Norm = Lagervariante.Norm;
            Bemerkung = Lagervariante.Bemerkung;

            object id = dbConn.getScalar("SELECT LagerVarianteID FROM lagervariante WHERE VariantenID=" + artikel.VariantenID + " AND LagerplatzID=" + lagerPlatz.ID);

            if (id == null)
            {
                lagerVarianteID = dbConn.InsertValues_ID("lagervariante",
                                                    new Parameter("VariantenID", artikel.VariantenID),
                                                    new Parameter("LagerplatzID", lagerPlatz.ID),
                                                    new Parameter("fpMinbestand", Min),
                                                    new Parameter("fpMaxbestand", Max),
                                                    new Parameter("fpNormbestand", Norm),
                                                    new Parameter("aBemerkung", Bemerkung),
                                                    new Parameter("bGesperrt", gesperrt)
                                                    );
                isnew = true;
                artikel.LagerVarianten.Add(this);
            }
            else
            {
                lagerVarianteID = Convert.ToInt32(id);
                this.Load();

            }
        }

        /// <summary>
        /// Setting a variant also takes over purchase, sales and production units from its base
        /// article, which refreshes the cached unit signs.
        /// </summary>
        public Variante Artikel
        {
            get { return artikel; }
            set { artikel = value;
                if (artikel != null)
                {
                    EkEinheit = artikel.BasisArtikel.EkEinheit;
                    VkEinheit = artikel.BasisArtikel.VkEinheit;
                    PPSEinheit = artikel.BasisArtikel.PPSEinheit;
                }
            }
        }

        /// <summary>
        /// Depends on the storage place being set; with no place this getter fails.
        /// </summary>
        public LagerBereich LagerBereich
        {
            get { return lagerPlatz.LagerBereich; }
        }

        public LagerPlatz LagerPlatz
        {
            get { return lagerPlatz; }
            set { lagerPlatz = value; }
        }

        public WaWiEinheit EkEinheit
        {
            get { return ekEinheit; }
            // Caches the unit sign so the display strings need not look it up; a null unit gives
            // an empty sign.
            set { ekEinheit = value; ekEinheitBez = ekEinheit == null ? "" : ekEinheit.Einheitenzeichen; }
        }
        public WaWiEinheit VkEinheit
        {
            get { return vkEinheit; }
            set { vkEinheit = value; vkEinheitBez = vkEinheit == null ? "" : vkEinheit.Einheitenzeichen; }
        }
        public Einheit PPSEinheit
        {
            get { return ppsEinheit; }
            set { ppsEinheit = value; ppsEinheitBez = ppsEinheit == null ? "" : ppsEinheit.Einheitenzeichen; }
        }

        public bool Gesperrt
        {
            get { return gesperrt; }
            set { gesperrt = value; }
        }

        /// <summary>
        /// Compares the variant's default store with this record's place; setting false clears the
        /// default only when this place is currently the default.
        /// </summary>
        public bool IsDefault
        {
            get { return DatensatzToolkit.Vergleich(artikel.DefaultLager, lagerPlatz); }
            set
            {
                if (value)
                    artikel.DefaultLager = lagerPlatz;
                else if (IsDefault)
                    artikel.DefaultLager = null;
            }
        }

        public bool IsNew { get { return isnew; } }

        /// <summary>
        /// The stock in storage units, as read from fpBestand or returned after an adjustment.
        /// </summary>
        public decimal Bestand
        {
            get { return bestandlagereinheit; }
            set
            {
                // Every assignment recalculates the purchase and production unit stocks when a
                // variant is known, so those two values stay in step with this one.
                bestandlagereinheit = value;

                if (Artikel != null)
                {
                    BestandEKEinheit = WaWiEinheit.MengeUmrechnenMitFaktor(bestandlagereinheit, artikel.BasisArtikel.FaktorEkZuLagerZurAnzeige);
                    // The reciprocal of the storage-to-PPS factor is passed, e.g. a factor of 4
                    // passes 0.25; the factor must not be zero, as decimal division by zero
                    // throws.
                    BestandPPSEinheit = WaWiEinheit.MengeUmrechnenMitFaktor(bestandlagereinheit, 1 / artikel.BasisArtikel.FaktorLagerZuPPS);
                }
            }
        }

        public decimal BestandEKEinheit
        {
            get { return bestandEKeinheit; }
            set { bestandEKeinheit = value; }
        }

        public decimal BestandPPSEinheit
        {
            get { return bestandPPSeinheit; }
            set { bestandPPSeinheit = value; }
        }

        public decimal Bestellt
        {
            get { return bestellt; }
        }

        /// <summary>
        /// Reads the stored fpInProduktion column, in contrast to the computed real quantities
        /// below.
        /// </summary>
        public decimal InProduktion { get { return inProduktionAlt; } }

        /// <summary>
        /// Load on demand: Wird die Eigenschaft das erste Mal aufgerufen, dann wird die reale Produktionsmenge berechnet
        /// </summary>
        public decimal InProduktionReal_LoadOnDemand
        {
            get
            {
                // The first access triggers the query for both real quantities at once, so the
                // sibling property then reads the same cached result.
                if (!realeProduktionsmengenGeladen)
                {
                    RealeProduktionsmengeBestimmen(artikel.ID, lagerPlatz.ID);
                }

                return inProduktionReal;
            }
        }

        /// <summary>
        /// Load on demand: Wird die Eigenschaft das erste Mal aufgerufen, dann wird die reale Produktionsmenge berechnet
        /// </summary>
        public decimal InProduktionRealNurEingesteuert_LoadOnDemand
        {
            get
            {
                if (!realeProduktionsmengenGeladen)
                {
                    RealeProduktionsmengeBestimmen(artikel.ID, lagerPlatz.ID);
                }

                return inProduktionRealNurEing;
            }
        }

        /// <summary>
        /// The following planning values are set only by Load; Delete refuses to remove a record
        /// while any of them is non-zero.
        /// </summary>
        public decimal Reserviert { get { return reserviert; } }
        public decimal Rückgabe { get { return retoureEK; } }
        public decimal Rücknahme { get { return retoureVK; } }
        public decimal Verfügt { get { return verfügt; } }
        public int ID { get { return lagerVarianteID; } }

        public string BestandEinkaufseinheitAnzeige
        {
            get
            {
                // Rebuilt on every read from the current purchase stock and unit sign, e.g. a
                // stock of 12.5 with sign "kg" gives the formatted number followed by " kg".
                bestandEinkaufseinheitAnzeige = Format.NKSMinAnzeige(bestandEKeinheit) + " " + ekEinheitBez;
                return bestandEinkaufseinheitAnzeige;
            }
        }

        public string BestandLagereinheitAnzeige
        {
            get
            {
                // Uses the stock in storage units together with the sales unit's sign.
                bestandLagereinheitAnzeige = Format.NKSMinAnzeige(Bestand) + " " + vkEinheitBez;
                return bestandLagereinheitAnzeige;
            }
        }

        public string BestandPPSeinheitAnzeige
        {
            get
            {
                bestandPPSeinheitAnzeige = Format.NKSMinAnzeige(bestandPPSeinheit) + " " + ppsEinheitBez;
                return bestandPPSeinheitAnzeige;
            }
        }

        /// <summary>
        /// Bestand anpassen
        /// </summary>
        /// <param name="Menge">Vorzeichenbehafteter Betrag</param>
        internal bool BestandAnpassen(decimal Menge)
        {
            // Always updates the variant row as well as the storage row.
            return BestandAnpassen2(Menge, true);
        }
        /// <param name="BasisartikelAnpassen">Übergabe false nur von LagerKorrigierenForm bei Basisartikel[14.06.2017]</param>
        internal bool BestandAnpassen2(decimal Menge, bool BasisartikelAnpassen)//Aufruf von LagerKorrigierenForm mit basisArtikelAnpassen=false
        {
            // Set to true only when the variant row is also adjusted; the method returns false
            // when only the storage row changed or the base article keeps no stock.
            bool maxUeberschritten = false;

            // Base articles without stock keeping ignore the change entirely and nothing is
            // written.
            if (!basisArtikel.Bestandführung)
            {
                return false;
            }

            IDbTransaction dbTransAction = null;
            try
            {
                dbTransAction = dbConn.BeginTransaction_OBSOLETE();
                // The resulting quantity is checked before any write, e.g. a stock of 10 with
                // Menge -3 checks 7; if the check throws, the transaction is rolled back.
                ZephirEinrichtung.GetEinrichtung().TestMengenangabe(bestandlagereinheit + Menge);
                // Adds the signed Menge to fpBestand of this row and returns the resulting value,
                // which becomes the new in-memory stock after the commit.
                decimal neuerBestand = dbConn.Datenbankverbindung.Select_Update_mit_Differenzwert("fpBestand", "lagervariante", "LagerVarianteID=" + lagerVarianteID, Menge);
                if (BasisartikelAnpassen == true)
                {
                    // The variant's overall stock is changed by the same signed amount, in the
                    // same transaction as the storage row.
                    dbConn.Datenbankverbindung.Select_Update_mit_Differenzwert("fpBestand", "varianten", "variantenid=" + Artikel.VariantenID, Menge);
                    maxUeberschritten = true;
                }

                //und Lagerort Bestand neu holen
                dbTransAction.Commit();//bei getscalar setzt DatabaseLibrary alles zurück

                // The in-memory stock is updated only after a successful commit, so a failure
                // leaves the old value and the unit conversions unchanged.
                Bestand = neuerBestand;
            }
            catch (Exception)
            {
                // The transaction is null only if BeginTransaction itself failed; the exception is
                // rethrown after the rollback.
                if (dbTransAction != null)
                {
                    dbTransAction.Rollback();
                }
                throw;
            }

            return maxUeberschritten;
        }

        /// <summary>
        /// Wird von Import aufgerufen, wo bei einigen Artikel wird der Bestand nicht im Basisartikel gebaucht
        /// </summary>
        public bool ImportOnly_BestandAnpassen2(decimal Menge, bool BasisartikelAnpassen)
        {
            // Public entry for the import so it can skip the variant row update while reusing the
            // same checks and transaction.
            return BestandAnpassen2(Menge, BasisartikelAnpassen);
        }


        /// <summary>
        /// Removes the record from the variant's list and then deletes the row; any remaining stock
        /// or planned quantity throws a translated error instead of deleting.
        /// </summary>
        public void Delete()
        {
            if (artikel != null)
                artikel.LagerVarianten.Remove(this);
            if (Bestand != 0)
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Die Lagervariante kann nicht gelöscht werden, weil noch ein Bestand vorliegt."));
            if (Bestellt != 0 || Reserviert != 0 || retoureEK != 0 || retoureVK != 0 || Verfügt != 0)
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Die Lagervariante kann nicht gelöscht werden, weil noch Lagerplanungen vorliegen."));
            // A record that is the default store clears the base article's default before its row
            // is removed.
            if (IsDefault)
                basisArtikel.DefaultLager = null;

            dbConn.nonquery("delete from LagerVariante where LagerVarianteID=" + lagerVarianteID);
        }

        bool LagerInfoInBasisartikelUpdaten()
        {
            // True for normal stores and goods-receipt stores; other store types give false.
            return LagerBereich.LagerTyp == LagerTyp.Normal || LagerBereich.LagerTyp == LagerTyp.Wareneingangslager;
        }

        public void Load()
        {
            // Reloads this record by its ID, keeping the current variant; throws when the row no
            // longer exists.
            Load(this, null,artikel);
        }

        /// <summary>
        /// Writes only the master data (limits, place, remark, lock), not the stock values.
        /// </summary>
        public void RahmendatenSpeichern()
        {
            try
            {
                dbConn.UpdateValues("lagervariante", "LagerVarianteID=" + lagerVarianteID,
                                    new Parameter("fpMinbestand", Min),
                                    new Parameter("fpMaxbestand", Max),
                                    new Parameter("fpNormbestand", Norm),
                                    new Parameter("LagerplatzID", lagerPlatz),
                                    new Parameter("aBemerkung", Bemerkung),
                                    new Parameter("bGesperrt", gesperrt)
                                    );
            }
            catch (Exception ex)
            {
                // Errors are not rethrown: the connection is rolled back and the message is passed
                // on through the reference manager.
                dbConn.Rollback_OBSOLETE();
                Daten.VerweisManager.SendMessage(ex.Message);
            }
        }

        /// <summary>
        /// Sums the open quantities of production orders that will deliver into this storage place
        /// and stores them in the real production fields.
        /// </summary>
        void RealeProduktionsmengeBestimmen(int VariantenID, int LagerplatzID)
        {
            int abgeschlossen = (int)FertigungsauftragStatus.Abgeschlossen;
            int eingesteuert = (int)FertigungsauftragStatus.Eingesteuert;
            Variante variante = Variante.Load(VariantenID);
            // Selects non-archived, not completed production orders of type 1 whose original
            // technology belongs to any variant of the same base article, limited to top-level
            // positions at the given place and to technologies with the variant's addon.
            string sqlrealebestimmung = "SELECT fe.AuftragID AS FEAuftragID,fe.aauftragnummer, ba.fpFaktorVKzuPPS,ba.ppsEinheitID,fe.eStatus,fe.fpSollMenge AS FASollMenge,fe.fpSollMengeWE AS FASollMengeWE,fe.fpZusatzMenge AS FAZusatzMenge,fe.fpZusatzMengeWE AS FAZusatzMengeWE,fap.fpEingelagert,fap.fpEingelagertWE FROM varianten v" +
                                        " JOIN basisartikel ba ON v.basisartikelid=ba.basisartikelid" +
                                        " JOIN varianten v2 ON ba.basisartikelid=v2.basisartikelid" +
                                        " JOIN fertigungsauftrag fe ON fe.barchiv=0 AND v2.TechnologieID=fe.OriginalTechnologieID" +
                                        " JOIN technologie tech ON tech.technologieid=fe.technologieid" +
                                        " JOIN fertigungsauftragsposition fap ON fap.barchiv=0 AND fe.AuftragID=fap.AuftragID" +
                                        " WHERE fe.eStatus<>" + abgeschlossen
                                        + " AND fe.bFertigungsauftragTyp=1"
                                        + " AND fap.OberpositionID IS NULL"
                                        + " AND fap.LagerplatzID=" + LagerplatzID
                                        + " AND v.VariantenID=" + VariantenID
                                        + " AND tech.aaddon=@Addon"
                                        ;
            // A variant without addon is matched against the empty string.
            using (IDataReaderEx aufträge = dbConn.getResultReaderEx(sqlrealebestimmung, new Parameter("Addon", variante.Addon ?? "")))
            {

                WertEinheit inProduktionReal = null;
                WertEinheit inProduktionRealNurEing = null;
                auftrag2eingelagert.Clear();//: Kann nur passieren, wenn Artikel in mehreren Fertigungsaufträgen vorkommt
                decimal faktorVKzuPPS = 0;
                while (aufträge.Read())
                {
                    // One order can come back in several rows; only its first row is counted, and
                    // rows with no order ID are never skipped this way.
                    if (!aufträge.IsDBNull("FEAuftragID") && auftrag2eingelagert.ContainsKey(aufträge.GetInt32("FEAuftragID")))
                        continue;
                    // The conversion factor is taken from the first row that gives a non-zero one
                    // and is then used for all orders.
                    if (faktorVKzuPPS == 0) faktorVKzuPPS = aufträge.GetDecimal("fpFaktorVKzuPPS");

                    // The running total starts at zero in the production unit of the first row.
                    if (inProduktionReal == null)
                        inProduktionReal = new WertEinheit(0, EinheitenTabelle.GetEinheitByID(aufträge.GetInt32("ppsEinheitID")));

                    // Open quantity of one order: target plus additional minus already stored,
                    // e.g. 100 + 10 - 30 = 80.
                    WertEinheit mengedesauftrag = WE.GetWertEinheit(aufträge, "FASollMenge");//bezogen auf FA
                    if (mengedesauftrag != null)
                    {
                        mengedesauftrag += WE.GetWertEinheit(aufträge, "FAZusatzMenge");
                        mengedesauftrag -= WE.GetWertEinheit(aufträge, "fpEingelagert");//wenn was Eingelagert wurde, spielt dessen Wert keine Rolle mehr
                    }
                    decimal faTeileingelagertinVK = 0;
                    // Orders with nothing left to produce add nothing and are recorded with a
                    // stored value of 0.
                    if (mengedesauftrag != null && mengedesauftrag.Wert > 0)
                    {
                        if (aufträge.GetInt16("eStatus") == eingesteuert)
                            inProduktionRealNurEing += mengedesauftrag;

                        inProduktionReal += mengedesauftrag;

                        WertEinheit teileingelagert = WE.GetWertEinheit(aufträge, "fpEingelagert");
                        if (faktorVKzuPPS != 0 && faktorVKzuPPS != 1)
                        {
                            // With a factor of 4 and 30 already stored, the dictionary receives 30
                            // / 4 = 7.5.
                            faTeileingelagertinVK = teileingelagert.Wert / faktorVKzuPPS;
                        }
                        else
                            faTeileingelagertinVK = teileingelagert.Wert;
                    }
                    // Recording the order ID here is what makes later rows of the same order be
                    // skipped.
                    if (!aufträge.IsDBNull("FEAuftragID"))
                        auftrag2eingelagert.Add(aufträge.GetInt32("FEAuftragID"), faTeileingelagertinVK);
                }

                // When no row matched, both real quantities keep their previous values and only
                // the loaded flag is set.
                if (inProduktionReal != null)
                {
                    // Conversion into the base article's production unit is attempted; if it fails
                    // the totals stay in the unit of the first row.
                    try
                    {
                        Einheit zieleinheitPPS = artikel.BasisArtikel.PPSEinheit;
                        inProduktionReal.ConvertTo(zieleinheitPPS);
                        if (inProduktionRealNurEing != null)
                            inProduktionRealNurEing.ConvertTo(zieleinheitPPS);
                    }
                    catch (Exception)
                    { }

                    // A factor of 0 or 1 means no scaling; otherwise, e.g. 80 open with factor 4
                    // stores 20.
                    if (faktorVKzuPPS == 0 || faktorVKzuPPS == 1)
                    {
                        this.inProduktionReal = inProduktionReal.Wert;
                        if (inProduktionRealNurEing != null)
                            this.inProduktionRealNurEing = inProduktionRealNurEing.Wert;
                    }
                    else
                    {
                        this.inProduktionReal = inProduktionReal.Wert / faktorVKzuPPS;
                        if (inProduktionRealNurEing != null)
                            this.inProduktionRealNurEing = inProduktionRealNurEing.Wert / faktorVKzuPPS;
                    }
                }
            }
            // Set even when no orders were found, so an empty result is not queried again.
            realeProduktionsmengenGeladen = true;
        }

        public static int EnsureLagerVarianteExist(int VariantenID, LagerPlatz Lagerplatz)
        {
            // A missing storage place yields 0 without touching the database.
            return Lagerplatz == null ? 0 : EnsureLagerVarianteExist(VariantenID, Lagerplatz.ID);
        }

        /// <summary>
        /// Returns the ID of the row for this variant and place, inserting a row with only these
        /// two columns when none exists.
        /// </summary>
        public static int EnsureLagerVarianteExist(int VariantenID, int LagerPlatzID)
        {
            DbConnection conn = DbConnection.Current;
            object id = conn.getScalar("SELECT LagerVarianteID FROM lagervariante WHERE VariantenID=" + VariantenID + " AND LagerplatzID=" + LagerPlatzID);
            if (id == null)
                return conn.InsertValues_ID("lagervariante",
                    new Parameter("LagerplatzID", LagerPlatzID),
                    new Parameter("VariantenID", VariantenID)
                    );
            return Convert.ToInt32(id);
        }

        /// <summary>
        /// Lädt alle Lagerpläze für die angegebene Variante
        /// </summary>
        public static List<LagerVariante> GetByArtikel(Variante Artikel)
        {
            // The text is appended directly after the join, so it must start with WHERE.
            return Load(null, "WHERE l.VariantenID=" + Artikel.ID, Artikel);
        }

        /// <summary>
        /// Prüfen ob zu einer Variante und einem Lagertyp bzw. zu einer Variante und Lagerplatz eine Lagervariante angelegt wurde.
        /// </summary>
        /// <param name="VariantenID">Variantenid</param>
        /// <param name="Lagerplatzid">Lagerplatzid</param>
        /// <param name="Typ">Lagertyp</param>
        /// <returns></returns>
        public static bool LagerEingerichtet(int Variantenid, int Lagerplatzid, LagerTyp Typ)
        {
            // IDs below these limits return false without querying.
            if (Variantenid < 2 || Lagerplatzid < 1)
                return false;
            // The count is returned as text and compared with "0", so any matching row of the
            // given store type gives true.
            return "0" != DbConnection.Current.gettext("SELECT COUNT(lv.lagervarianteid) FROM lagervariante lv " +
                                                        "JOIN lagerplatz lp ON lv.LagerplatzID=" + Lagerplatzid +
                                                        " AND lv.VariantenID=" + Variantenid +
                                                        " AND lv.LagerplatzID=lp.LagerplatzID " +
                                                        "JOIN lagerbereich lb ON lp.LagerbereichID=lb.LagerbereichID" +
                                                        " AND lb.eTyp=" + (int)Typ);
        }

        /// <param name="LV">Lagervariante die zu aktualisieren ist</param>
        /// <param name="Where">Ganzer Where-Ausdruck</param>
        /// <param name="Artikel">Falls angegeben wird sicher dieser und nicht einer direkt aus der DB erstellt</param>
        static List<LagerVariante> Load(LagerVariante LV, string Where, Variante Artikel)
        {
            List<LagerVariante> ret = new List<LagerVariante>();
            string queryText = "SELECT l.* FROM lagervariante l JOIN varianten v USING (VariantenID)";
            // A given record takes precedence: its ID replaces the Where text entirely.
            queryText += LV == null ? Where : " WHERE l.LagerVarianteID=" + LV.ID;

            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(queryText))
            {
                bool dataFound = false;

                while (reader.Read())
                {
                    // The given record is filled in place, so existing references to it see the
                    // new values.
                    LagerVariante lag = LV == null ? new LagerVariante(User.Current) : LV;
                    dataFound = true;
                    int vaid = -1, laid = -1;
                    lag.lagerVarianteID = reader.GetInt32("LagerVarianteID");
                    lag.Min = reader.GetDecimal("fpMinbestand");
                    lag.Max = reader.GetDecimal("fpMaxbestand");
                    lag.Norm = reader.GetDecimal("fpNormbestand");
                    lag.Bemerkung = reader.GetString("aBemerkung");
                    lag.Gesperrt = reader.GetBoolean("bGesperrt");
                    lag.Inventursperre = reader.GetBoolean("bInventur");
                    vaid = reader.GetInt32("VariantenID");
                    // A record that already has a variant keeps it; otherwise the passed variant
                    // is used when its ID matches the row, else the variant is loaded.
                    if (lag.artikel == null)
                    {
                        lag.Artikel = Artikel == null || Artikel.ID != vaid ? Variante.Load(vaid) : Artikel;
                        lag.basisArtikel = lag.artikel.BasisArtikel;
                    }
                    // Assigned through the property after the variant is set, so the purchase and
                    // production stocks are converted as well.
                    lag.Bestand = reader.GetDecimal("fpBestand");
                    lag.verfügt = reader.GetDecimal("fpVerfuegt");
                    lag.bestellt = reader.GetDecimal("fpBestellt");
                    lag.retoureEK = reader.GetNullsafeDecimal("fpRetoureEK");
                    lag.retoureVK = reader.GetNullsafeDecimal("fpRetoureVK");
                    lag.reserviert = reader.GetNullsafeDecimal("fpReserviert");
                    lag.inProduktionAlt = reader.GetDecimal("fpInProduktion");
                    laid = reader.GetNullsafeInt("LagerplatzID");//nur für Select Lagerbest
                    ret.Add(lag);
                    // A record that already has a place keeps it; only records without one resolve
                    // the place from the row's LagerplatzID.
                    if (lag.lagerPlatz == null)
                        lag.lagerPlatz = LagerManager.GetLagerPlatz(laid);
                    // Reloading a single record stops after the first row.
                    if (LV != null)
                        break;
                }
                // An empty result is an error only when a specific record was to be reloaded;
                // listing a variant with no rows returns an empty list.
                if (!dataFound)
                {
                    if (LV != null)
                        throw new ApplicationException(Sprachtools.Translate("Lagervariante wurde nicht gefunden"));
                }
            }
            return ret;
        }
    }
}
