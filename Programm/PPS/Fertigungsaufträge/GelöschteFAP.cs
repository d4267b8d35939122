/*
 * Keeps a snapshot of a deleted production-order position as one row of the fapgeloescht table, so
 * that its planning, cost and material data can be put back later. ErzeugeGFAPausFAP fills a
 * snapshot from a live FertigungsauftragPosition, choosing the fields by the position's type. Save
 * inserts or updates the row, and GetGelöschteFAPDatenFürAuftrag reads all snapshots of one order
 * back into a Hashtable. CopyTo rebuilds a work step into a TechnologiePosition, then replays the
 * snapshots of the position's hidden sub-positions as resources, materials or assemblies. The Fap
 * link and the attrib bit field are the state these steps share.
 */
using System;
using System.Collections;
using System.Data;
using DatabaseLibrary;
using PPS;
using PPS.Enumerations;
using PPS.Planung;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using PPS.Ressourcen;
using PPS.Ressourcen.Mitarbeiter;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Geschäftspartner;

namespace PPS.Fertigungsaufträge
{
    /// <summary>
    /// Each instance holds one deleted position, and the private constructor means instances come
    /// only from the database loader or the snapshot factory. Which fields carry data depends on
    /// the position type. Work steps fill the time, scrap and quantity fields, resources fill the
    /// header, flags and cost rates, and materials and assemblies fill the variant or technology,
    /// price, supplier and storage fields.
    /// </summary>
    public class GelöschteFAPDaten
    {
        /// <summary>
        /// Row key PositionID. Zero means the snapshot has not been stored yet: Save then inserts
        /// instead of updating, and Delete does nothing.
        /// </summary>
        private int id;
        private int auftragID;
        /// <summary>
        /// Each of these IDs uses zero for "none". Save writes them through
        /// DbConnection.NullsafeInt, and the loader turns a null column back into zero.
        /// </summary>
        private int stammArbeitsgangID;
        private int ressourcenHeaderID;
        private int variantenID;
        private int technologieID;
        private int lieferantID;

        private string nummer = "";
        private string bezeichnung1 = "";
        private string bezeichnung2 = "";

        /// <summary>
        /// Work-step times are filled only from the Eigenleistung time object when the position
        /// allows own work. CopyTo turns each one back into a time unit with
        /// WertEinheit.MinimierteZeitEinheit.
        /// </summary>
        private decimal elTA_InSekunden;
        private decimal elTSBearb_InSekunden;
        private decimal elTSMasch_InSekunden;
        /// <summary>
        /// Net machine-time ratios per day type default to 1. In the table they are stored as
        /// integers scaled by 1,000,000, so 0.85 becomes 850000 and reads back as 0.85, keeping six
        /// decimal places. CopyTo turns net machine time on only when the sum of the four ratios is
        /// below 4, so the defaults leave it off.
        /// </summary>
        private decimal elTSMaschNettoRatioWerktag = 1M;
        private decimal elTSMaschNettoRatioSamstag = 1M;
        private decimal elTSMaschNettoRatioSonntag = 1M;
        private decimal elTSMaschNettoRatioFeiertag = 1M;
        private decimal elTW_InSekunden;
        private decimal elTT_InSekunden;

        /// <summary>
        /// The pool factor defaults to 1, so a snapshot that never went through the resource branch
        /// saves a neutral factor.
        /// </summary>
        private decimal res_PoolFaktor = 1M;
        private bool res_IstPersonal;
        private bool res_IstEinrichter;
        private bool res_IstBearbeiter;

        /// <summary>
        /// Bit field in which bit 1 mirrors kalkulationssperre and bit 2 mirrors kundenbeistellung.
        /// Attrib2Bool expands it after loading, and Bool2Attrib folds the two booleans back in
        /// before saving; all other bits stay as they are.
        /// </summary>
        private short attrib;


        /// <summary>
        /// Purchase price per PPS unit. mat_IstBaugruppe and mat_TrotzdemAnzeigen share one column,
        /// MateIstBaugruppe: 1 means assembly, 2 means the display flag, and 3 means both.
        /// </summary>
        private decimal mat_EKPproPPSEinheit = 1M;
        private bool mat_IstBaugruppe;
        private bool mat_TrotzdemAnzeigen;

        private bool ag_IstEL;

        /// <summary>
        /// Resource cost rates. kostenVarBearb holds the processing rate, which
        /// EigenleistungRessourceAnfügen sends to either the labour or the machine column depending
        /// on the resource type. kostenVarRüst holds the setup rate.
        /// </summary>
        private decimal kostenFix;
        private decimal kostenVarBearb;
        private decimal kostenVarRüst;

        private string kurzText = "";

        private MatBgBezug matBgBezug = MatBgBezug.BezugAufDurchführungen;

        /// <summary>
        /// Each instance gets its own WertEinheit objects with value 0 in Stück. The work-step
        /// branch of erzeugeGFAPausFAP can therefore set their Wert without touching another
        /// snapshot.
        /// </summary>
        private WertEinheit ausbringmenge = new WertEinheit(0, EinheitenTabelle.GetEinheitByID(32)/*Stück*/);
        private WertEinheit ausschussFix = new WertEinheit(0, EinheitenTabelle.GetEinheitByID(32)/*Stück*/);
        private WertEinheit mengeVar = new WertEinheit(0,EinheitenTabelle.GetEinheitByID(32)/*Stück*/);
        /// <summary>
        /// Private wrapper around mengeFix_; every read and write of the fixed quantity in this
        /// class goes through it.
        /// </summary>
        private WertEinheit mengeFix
        {
            get { return mengeFix_; }
            set { mengeFix_ = value; }
        }

        private WertEinheit mengeFix_ = new WertEinheit(0, EinheitenTabelle.GetEinheitByID(32)/*Stück*/);

        /// <summary>
        /// The delivery time defaults to 0 Tage. The loader and TechPosDatenZuweisen replace it
        /// only with a non-null value.
        /// </summary>
        private WertEinheit lieferzeit = new WertEinheit(0, EinheitenTabelle.GetEinheitByID(14)/*Tage*/);

        private bool kalkulationssperre;
        private bool kundenbeistellung;

        private decimal ausschuss;

        /// <summary>
        /// Storage place ID, with zero meaning none. The attach methods apply it only when the
        /// place's customer-supplied status matches kundenbeistellung.
        /// </summary>
        private int lagerplatzid;
        private decimal materialFaktor;

        /// <summary>
        /// Link to the live position the snapshot was made from. erzeugeGFAPausFAP sets it, but the
        /// loader does not. CopyTo and the attach methods dereference it, so it must be assigned
        /// before they run.
        /// </summary>
        internal FertigungsauftragPosition Fap;

        #region Get/Setter
        /// <summary>
        /// There are no setters. Fields are filled by the loader and by erzeugeGFAPausFAP, and Save
        /// only adjusts attrib and replaces missing units.
        /// </summary>
        public int ID => id;
        public int AuftragID => auftragID;
        public int StammArbeitsgangID => stammArbeitsgangID;
        public int RessourcenHeaderID => ressourcenHeaderID;
        public int VariantenID => variantenID;
        public int TechnologieID => technologieID;
        public int LieferantID => lieferantID;
        public string Nummer => nummer;
        public string Bezeichnung1 => bezeichnung1;
        public string Bezeichnung2 => bezeichnung2;

        public decimal ELTA_InSekunden => elTA_InSekunden;

        public decimal ELTSBearb_InSekunden => elTSBearb_InSekunden;
        public decimal ELTSMasch_InSekunden => elTSMasch_InSekunden;
        public decimal ELTW_InSekunden => elTW_InSekunden;
        public decimal ELTT_InSekunden => elTT_InSekunden;
        public decimal Res_PoolFaktor => res_PoolFaktor;
        public bool Res_IstPersonal => res_IstPersonal;
        public bool Res_IstEinrichter => res_IstEinrichter;
        public bool Res_IstBearbeiter => res_IstBearbeiter;
        public short Attrib => attrib;
        public decimal Mat_EKPproPPSEinheit => mat_EKPproPPSEinheit;
        public bool Mat_IstBaugruppe => mat_IstBaugruppe;
        public bool Mat_TrotzdemAnzeigen => mat_TrotzdemAnzeigen;

        public bool AG_IstEL => ag_IstEL;

        public decimal KostenFix => kostenFix;
        public decimal KostenVarBearb => kostenVarBearb;

        public decimal KostenVarRüst => kostenVarRüst;

        public WertEinheit MengeVar => mengeVar;

        public WertEinheit MengeFix => mengeFix;

        public decimal Ausschuss => ausschuss;
        public bool Kalkulationssperre => kalkulationssperre;
        public string KurzText => kurzText;
        public decimal MaterialFaktor => materialFaktor;
        public MatBgBezug MatBgBezug => matBgBezug;
        public WertEinheit AusschussFix => ausschussFix;
        public WertEinheit Ausbringmenge => ausbringmenge;
        public WertEinheit Lieferzeit => lieferzeit;
        #endregion //Get/Setter

        private GelöschteFAPDaten() { }

        /// <summary>
        /// Reads every snapshot row of the given order and returns a Hashtable keyed by the boxed
        /// PositionID. An order with no rows yields an empty table. Hashtable.Add throws if two
        /// rows share the same PositionID.
        /// </summary>
        internal static Hashtable GetGelöschteFAPDatenFürAuftrag(int fertigungsauftragsID)
        {
            var gfapd = new Hashtable();

            var reader = DbConnection.Current.getResultReaderEx("SELECT * FROM fapgeloescht WHERE auftragID = " + fertigungsauftragsID, new Parameter[0]);
            while (reader.Read())
            {
                var gfap = new GelöschteFAPDaten();

                // Nullable ID columns fall back to zero, matching the NullsafeInt conversion that
                // Save applies when writing.
                gfap.id = reader.GetInt32("PositionID");
                gfap.auftragID = reader.GetInt32("AuftragID");
                gfap.stammArbeitsgangID = reader.GetNullsafeInt("ArbeitsgangID", 0);
                gfap.ressourcenHeaderID = reader.GetNullsafeInt("ressourcenHeaderID", 0);
                gfap.variantenID = reader.GetNullsafeInt("variantenID", 0);
                gfap.technologieID = reader.GetNullsafeInt("technologieID", 0);
                gfap.lieferantID = reader.GetNullsafeInt("lieferantID", 0);

                gfap.nummer = reader.GetNullsafeString("aNummer");
                gfap.bezeichnung1 = reader.GetNullsafeString("aBezeichnung1");
                gfap.bezeichnung2 = reader.GetNullsafeString("aBezeichnung2");

                gfap.elTA_InSekunden = reader.GetDecimal("EigenleistungTAinSekunden");

                gfap.elTSBearb_InSekunden = reader.GetDecimal("EigenleistungTSBearbinSekunden");
                gfap.elTSMasch_InSekunden = reader.GetDecimal("EigenleistungTSMaschinSekunden");
                // The integer column is scaled back by 0.000001: 1000000 gives 1.0 and 250000
                // gives 0.25.
                gfap.elTSMaschNettoRatioWerktag = reader.GetInt32("tsmaschNettoRatioWerktag") * 0.000001M;
                gfap.elTSMaschNettoRatioSamstag = reader.GetInt32("tsmaschNettoRatioSamstag") * 0.000001M;
                gfap.elTSMaschNettoRatioSonntag = reader.GetInt32("tsmaschNettoRatioSonntag") * 0.000001M;
                gfap.elTSMaschNettoRatioFeiertag = reader.GetInt32("tsmaschNettoRatioFeiertag") * 0.000001M;

                gfap.elTW_InSekunden = reader.GetDecimal("EigenleistungTWinSekunden");
                gfap.elTT_InSekunden = reader.GetDecimal("EigenleistungTTinSekunden");
                gfap.res_PoolFaktor = reader.GetDecimal("ResPoolFaktor");
                // These flag columns hold 1 for true; any other value reads as false.
                gfap.res_IstPersonal = reader.GetInt16("ReseIstPersonal") == 1;
                gfap.res_IstEinrichter = reader.GetInt16("ReseIstEinrichter") == 1;
                gfap.res_IstBearbeiter = reader.GetInt16("ReseIstBearbeiter") == 1;
                gfap.attrib = reader.GetInt16("eAttrib");
                // The price is read as decimal, matching what Save writes.
                gfap.mat_EKPproPPSEinheit = reader.GetDecimal("MatEKPproPPSEinheit");
                // One column encodes two flags. A value of 1 sets only the assembly flag, 2 only
                // the display flag, 3 both, and 0 neither.
                gfap.mat_IstBaugruppe = reader.GetInt16("MateIstBaugruppe") == 1 || reader.GetInt16("MateIstBaugruppe") == 3;
                gfap.mat_TrotzdemAnzeigen = reader.GetInt16("MateIstBaugruppe") == 2 || reader.GetInt16("MateIstBaugruppe") == 3;
                gfap.ag_IstEL = reader.GetInt16("ageIstEL") == 1;

                // The cost fields and the scrap rate are likewise read as decimal.
                gfap.kostenFix = reader.GetDecimal("fpKostenFix");
                gfap.kostenVarBearb = reader.GetDecimal("fpKostenVarBearb");
                gfap.kostenVarRüst = reader.GetDecimal("fpKostenVarRuest");
                gfap.ausschuss = reader.GetDecimal("fpAusschuss");
                gfap.kurzText = reader.GetNullsafeString("aKurzText");

                gfap.lagerplatzid = reader.GetNullsafeInt("lagerplatzid", 0);
                gfap.materialFaktor = reader.GetDecimal("fpMaterialFaktor");
                // Save writes this value as (int)matBgBezug, and MatBgBezug.GetByID turns the
                // stored number back into the reference kind.
                gfap.matBgBezug = MatBgBezug.GetByID(reader.GetInt32("MatBgBezug"));

                // A null quantity column keeps the field's default of 0 Stück (0 Tage for the
                // delivery time), so these fields never become null.
                var w = reader.GetWertEinheit("fpAG");
                if (w != null)
                {
                    gfap.ausbringmenge = w;
                }
                w = reader.GetWertEinheit("fpAusschussFix");
                if (w != null)
                {
                    gfap.ausschussFix = w;
                }
                w = reader.GetWertEinheit("fpLieferzeit");
                if (w != null)
                {
                    gfap.lieferzeit = w;
                }
                w = reader.GetWertEinheit("fpMengeVar");
                if (w != null)
                {
                    gfap.mengeVar = w;
                }
                w = reader.GetWertEinheit("fpMengeFix");
                if (w != null)
                {
                    gfap.mengeFix = w;
                }

                // Expands the attrib bits into kalkulationssperre and kundenbeistellung, so it
                // must run after attrib has been read above.
                gfap.Attrib2Bool();

                gfapd.Add(gfap.id, gfap);
            }

            return gfapd;
        }

        /// <summary>
        /// Builds a new, unsaved snapshot (id 0) of a position about to be deleted. The caller must
        /// still call Save to write the row.
        /// </summary>
        internal static GelöschteFAPDaten ErzeugeGFAPausFAP(FertigungsauftragPosition zuLöschendeFAP)
        {
            var re = new GelöschteFAPDaten();
            re.erzeugeGFAPausFAP(zuLöschendeFAP);
            return re;
        }

        /// <summary>
        /// The common fields are copied first, then the position type decides which further group
        /// is filled. A type outside the listed ones keeps only the common fields and the defaults.
        /// </summary>
        private void erzeugeGFAPausFAP(FertigungsauftragPosition zuLöschendeFAP)
        {
            this.Fap = zuLöschendeFAP;
            this.auftragID = zuLöschendeFAP.AuftragID;
            this.nummer = zuLöschendeFAP.KomponentenNummer;
            this.bezeichnung1 = zuLöschendeFAP.Bezeichnung;
            this.bezeichnung2 = zuLöschendeFAP.Bezeichnung2;
            this.kurzText = zuLöschendeFAP.KurzTextCache;

            

            if (zuLöschendeFAP.Typ == FapTyp.Arbeitsgang)
            {
                // Work-step branch: quantities and fixed costs come from the technology position
                // and its work step. Times and scrap are copied only when own work is allowed and
                // the time object exists; otherwise the times stay zero and the ratios stay 1.
                stammArbeitsgangID = Arbeitsgang.GetStammArbeitsgangID(zuLöschendeFAP.KomponentenID);
                var techpos = zuLöschendeFAP.TechPosition;
                var ag = techpos.Arbeitsgang;
                var el = ag.Eigenleistung;
                this.kalkulationssperre = techpos.Kalkulationssperre;
                // Sets the Wert of this snapshot's own default objects, which keep their Stück
                // unit.
                this.mengeFix.Wert = techpos.MengeFix;
                this.mengeVar.Wert = techpos.MengeVar;
                this.ausbringmenge = ag.Bearbeitungsmenge;
                this.kostenFix = ag.FixeKosten;
                if (techpos.CanEigenleistung && el != null && el.Zeitobjekt != null)
                {
                    // TS, TWP, TMP, TQ and TT go into the TA, TS processing, TS machine, TW and TT
                    // fields. CopyTo writes them back to the same properties with the same
                    // pairing.
                    this.elTA_InSekunden = el.Zeitobjekt.TS.GetNullsafeWerteinheit(11).Wert;
                    this.elTSBearb_InSekunden = el.Zeitobjekt.TWP.GetNullsafeWerteinheit(11).Wert;
                    this.elTSMasch_InSekunden = el.Zeitobjekt.TMP.GetNullsafeWerteinheit(11).Wert;
                    this.elTSMaschNettoRatioWerktag = el.Zeitobjekt.GetTPmaschNettoRating(LEFzeitmodellTyp.WOCHENTAG);
                    this.elTSMaschNettoRatioSamstag = el.Zeitobjekt.GetTPmaschNettoRating(LEFzeitmodellTyp.SAMSTAG);
                    this.elTSMaschNettoRatioSonntag = el.Zeitobjekt.GetTPmaschNettoRating(LEFzeitmodellTyp.SONNTAG);
                    this.elTSMaschNettoRatioFeiertag = el.Zeitobjekt.GetTPmaschNettoRating(LEFzeitmodellTyp.FEIERTAG);
                    this.elTW_InSekunden = el.Zeitobjekt.TQ.GetNullsafeWerteinheit(11).Wert;
                    this.elTT_InSekunden = el.Zeitobjekt.TT.GetNullsafeWerteinheit(11).Wert;
                    if (el.AusschussObjekt.AusschussFix != null)
                    {
                        this.ausschussFix = el.AusschussObjekt.AusschussFix;
                    }
                    this.ausschuss = el.AusschussObjekt.AusschussQuote;
                }
                // The own-work flag is the negation of the external-work flag. CopyTo sets
                // CanEigen/CanFremd and CanEigenleistung/CanFremdleistung from it as exact
                // opposites.
                this.ag_IstEL = !techpos.CanFremdleistung;

                // As part of taking the snapshot, each cached discount entry of the position is
                // turned into an archived entry.
                foreach (FLRabattCache flRabattCache in zuLöschendeFAP.FlRabattCache)
                {
                    flRabattCache.InArchiviertenEintragUmwandeln();
                }
            }
            else if (zuLöschendeFAP.Typ == FapTyp.Technologie)
            {
                // Assembly branch: the price comes from the order's preliminary costing. A missing
                // costing or a price of zero falls back to the position's cached purchase price.
                this.technologieID = zuLöschendeFAP.StammtechnologieID;
                mat_IstBaugruppe = true;
                this.mat_EKPproPPSEinheit = 0M;
                var kal = zuLöschendeFAP.Auftrag.Vorkalkulation;
                if (kal != null)
                {
                    this.mat_EKPproPPSEinheit = kal.GetPreisBaugruppe(zuLöschendeFAP.TechPosMatZuordnungID);
                }
                if (mat_EKPproPPSEinheit == 0)
                {
                    mat_EKPproPPSEinheit = zuLöschendeFAP.KostenCacheEKP;
                }

                this.TechPosDatenZuweisen(zuLöschendeFAP);
            }
            else if (zuLöschendeFAP.Typ == FapTyp.Material)
            {
                // Material branch: EigenleistungMaterialAnfügen treats variant ID 1 as a direct
                // article, so its price is taken straight from the cached purchase price.
                this.variantenID = zuLöschendeFAP.KomponentenID;
                this.mat_IstBaugruppe = false;
                if (variantenID == 1)
                {
                    mat_EKPproPPSEinheit = zuLöschendeFAP.KostenCacheEKP;
                }
                else
                {
                    this.mat_EKPproPPSEinheit = 0M;
                    var kal = zuLöschendeFAP.Auftrag.Vorkalkulation;
                    if (kal != null)
                    {
                        this.mat_EKPproPPSEinheit = kal.GetPreisMaterial(zuLöschendeFAP.OberPosition.TechPosID, variantenID);
                    }
                    // Second fallback: the variant's purchase price times the base article's
                    // stock-to-PPS factor. For example, EKP 2.50 with a factor of 0.1 gives 0.25.
                    // Without a variant or a base article the price stays 0.
                    if (mat_EKPproPPSEinheit == 0)
                    {
                        var v = WaWi.Artikel.Artikelstamm.Variante.Load(zuLöschendeFAP.KomponentenID);
                        if (v != null && v.BasisArtikel != null)
                        {
                            mat_EKPproPPSEinheit = v.EKP * v.BasisArtikel.FaktorLagerZuPPS;
                        }                        
                    }
                }

                this.TechPosDatenZuweisen(zuLöschendeFAP);
            }
            else if (zuLöschendeFAP.Typ == FapTyp.Arbeitskraftgruppe
                     || zuLöschendeFAP.Typ == FapTyp.Arbeitskraftpool
                     || zuLöschendeFAP.Typ == FapTyp.Arbeitskraft
                     || zuLöschendeFAP.Typ == FapTyp.Maschine
                     || zuLöschendeFAP.Typ == FapTyp.Maschinenpool)
            {
                // Resource branch: every type except machine and machine pool counts as personnel,
                // and that choice picks the labour or the machine cost column.
                this.ressourcenHeaderID = zuLöschendeFAP.GetRessourcenHeaderID();
                this.res_PoolFaktor = zuLöschendeFAP.GetPoolFaktorRessource();
                this.res_IstPersonal = !(zuLöschendeFAP.Typ == FapTyp.Maschine || zuLöschendeFAP.Typ == FapTyp.Maschinenpool);
                // The chosen column is aliased to fpKostenTS, so the reader below reads a single
                // name in both cases.
                var colKosten = res_IstPersonal ? "fpKostenTSLohn" : "fpKostenTSMasch";
                try
                {
                    // Only the first matching row is used. Any exception, whether from walking the
                    // parent chain or from reading, leaves the flags, attrib, costs and short text
                    // at their earlier values; the short text keeps the cached one.
                    var sqlStr = "SELECT fpKostenFix, fpKostenTA, " + colKosten + " AS fpKostenTS, eAttrib, beinrichter, bbearbeiter, akurztext FROM eigenleistungresszuo WHERE ressourcenHeaderID = " + this.ressourcenHeaderID + " AND eigenleistungid = " + zuLöschendeFAP.OberPosition.TechPosition.Arbeitsgang.Eigenleistung.EigenleistungID;
                    using (var reader = DbConnection.Current.getResultReaderEx(sqlStr, new Parameter[0]))
                    {
                        if (reader.Read())
                        {
                            this.res_IstEinrichter = reader.GetInt16("beinrichter") == 1;
                            this.res_IstBearbeiter = reader.GetInt16("bbearbeiter") == 1;
                            this.attrib = reader.GetInt16("eAttrib");
                            this.kostenFix = reader.GetDecimal("fpKostenFix");
                            this.kostenVarBearb = reader.GetDecimal("fpKostenTS");
                            this.kostenVarRüst = reader.GetDecimal("fpKostenTA");
                            this.kurzText = reader.GetNullsafeString("akurztext");
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Writes the snapshot: folds the flags into attrib, fills in missing units and encodes the
        /// two material flags. It then inserts when id is 0, storing the new key so that a later
        /// call updates, or updates the row whose PositionID equals id.
        /// </summary>
        internal void Save()
        {
            this.Bool2Attrib();

            // Missing units get the defaults Tage and Stück. ausbringmenge.AktEinheit.ID is read
            // directly further down, so a null unit there would throw.
            if (lieferzeit.AktEinheit == null)
            {
                lieferzeit.AktEinheit = EinheitenTabelle.GetEinheitByID(14);
            }
            if (ausschussFix.AktEinheit == null)
            {
                ausschussFix.AktEinheit = EinheitenTabelle.GetEinheitByID(32);
            }
            if (ausbringmenge.AktEinheit == null)
            {
                ausbringmenge.AktEinheit = EinheitenTabelle.GetEinheitByID(32);
            }
            if (mengeVar.AktEinheit == null)
            {
                mengeVar.AktEinheit = EinheitenTabelle.GetEinheitByID(32);
            }
            if (mengeFix.AktEinheit == null)
            {
                mengeFix.AktEinheit = EinheitenTabelle.GetEinheitByID(32);
            }

            // For example, an assembly with the display flag gives 1 + 2 = 3, and the display flag
            // alone gives 2; the loader decodes the same values.
            var baugruppe = this.mat_IstBaugruppe ? 1 : 0;
            if (mat_TrotzdemAnzeigen)
            {
                baugruppe += 2;
            }
            

            // Quantities, fixed scrap and delivery time are written as a value column plus a unit
            // column with the suffix WE. The output quantity is written the same way by hand, from
            // its Wert and unit ID.
            var parms = new[]
            {
                new Parameter("AuftragID", auftragID),
                new Parameter("ArbeitsgangID", DbConnection.NullsafeInt(stammArbeitsgangID)),
                new Parameter("ressourcenHeaderID", DbConnection.NullsafeInt(ressourcenHeaderID)),
                new Parameter("variantenID", DbConnection.NullsafeInt(variantenID)),
                new Parameter("technologieID", DbConnection.NullsafeInt(technologieID)),
                new Parameter("lieferantID", DbConnection.NullsafeInt(lieferantID)),

                new Parameter("aNummer", nummer),
                new Parameter("aBezeichnung1", bezeichnung1),
                new Parameter("aBezeichnung2", bezeichnung2),

                new Parameter("EigenleistungTAinSekunden", elTA_InSekunden),
                new Parameter("EigenleistungTSBearbinSekunden", elTSBearb_InSekunden),
                new Parameter("EigenleistungTSMaschinSekunden", elTSMasch_InSekunden),
                new Parameter("tsmaschNettoRatioWerktag", Convert.ToInt32(decimal.Round(elTSMaschNettoRatioWerktag * 1000000M))),
                new Parameter("tsmaschNettoRatioSamstag", Convert.ToInt32(decimal.Round(elTSMaschNettoRatioSamstag * 1000000M))),
                new Parameter("tsmaschNettoRatioSonntag", Convert.ToInt32(decimal.Round(elTSMaschNettoRatioSonntag * 1000000M))),
                new Parameter("tsmaschNettoRatioFeiertag", Convert.ToInt32(decimal.Round(elTSMaschNettoRatioFeiertag * 1000000M))),
                new Parameter("EigenleistungTWinSekunden", elTW_InSekunden),
                new Parameter("EigenleistungTTinSekunden", elTT_InSekunden),
                new Parameter("ResPoolFaktor", res_PoolFaktor),
                new Parameter("ReseIstPersonal", res_IstPersonal ? 1 : 0),
                new Parameter("ReseIstEinrichter", res_IstEinrichter ? 1 : 0),
                new Parameter("ReseIstBearbeiter", res_IstBearbeiter ? 1 : 0),
                new Parameter("eAttrib", attrib),
                new Parameter("MatEKPproPPSEinheit", mat_EKPproPPSEinheit),
                new Parameter("MateIstBaugruppe", baugruppe),
                new Parameter("ageIstEL", ag_IstEL ? 1 : 0),

                new Parameter("fpKostenFix", kostenFix),
                new Parameter("fpKostenVarBearb", kostenVarBearb),
                new Parameter("fpKostenVarRuest", kostenVarRüst),

                new WertParameter("fpMengeVar", mengeVar),
                new EinheitParameter("fpMengeVarWE", mengeVar),

                new WertParameter("fpMengeFix", mengeFix),
                new EinheitParameter("fpMengeFixWE", mengeFix),

                new WertParameter("fpAusschussFix", ausschussFix),
                new EinheitParameter("fpAusschussFixWE", ausschussFix),

                new Parameter("fpAusschuss", ausschuss),
                
                new Parameter("fpAG", ausbringmenge.Wert),
                new Parameter("fpAGWE", ausbringmenge.AktEinheit.ID),

                new Parameter("MatBgBezug", (int) matBgBezug),
                new Parameter("fpMaterialfaktor", materialFaktor),

                new WertParameter("fpLieferzeit", lieferzeit),
                new EinheitParameter("fpLieferzeitWE", lieferzeit),

                new Parameter("aKurztext", kurzText),
                new Parameter("lagerplatzid", lagerplatzid)
            };

            if (id == 0)
            {
                id = DbConnection.Current.InsertValues_ID("fapgeloescht", parms);
            }
            else
            {
                DbConnection.Current.UpdateValues("fapgeloescht", "PositionID = " + id, parms);
            }
        }

        /// <summary>
        /// Deletes the row only if the snapshot was saved; id keeps its value afterwards.
        /// </summary>
        internal void Delete()
        {
            if (id > 0)
            {
                DbConnection.Current.nonquery("DELETE FROM fapgeloescht WHERE positionID = " + id, new Parameter[0]);
            }
        }

        /// <summary>
        /// Restores a work step in five steps. It copies times, net ratios, the own/external flags,
        /// output quantity and scrap into ag, then attaches ag to techPos and copies the
        /// quantities. It then calls DeleteMaterialBaugruppenRessourcen and replays the snapshots
        /// of the hidden sub-positions. Fap, ag.Eigenleistung and its Zeitobjekt must not be null.
        /// </summary>
        public void CopyTo(Arbeitsgang ag, TechnologiePosition techPos)
        {
            ag.Eigenleistung.Zeitobjekt.TS = WertEinheit.MinimierteZeitEinheit(elTA_InSekunden);
            ag.Eigenleistung.Zeitobjekt.TMP = WertEinheit.MinimierteZeitEinheit(elTSMasch_InSekunden);
            ag.Eigenleistung.Zeitobjekt.TWP = WertEinheit.MinimierteZeitEinheit(elTSBearb_InSekunden);
            ag.Eigenleistung.Zeitobjekt.TT = WertEinheit.MinimierteZeitEinheit(elTT_InSekunden);
            ag.Eigenleistung.Zeitobjekt.TQ = WertEinheit.MinimierteZeitEinheit(elTW_InSekunden);
            ag.Eigenleistung.Zeitobjekt.NettoRatioWerktagTMP = elTSMaschNettoRatioWerktag;
            ag.Eigenleistung.Zeitobjekt.NettoRatioSonntagTMP = elTSMaschNettoRatioSonntag;
            ag.Eigenleistung.Zeitobjekt.NettoRatioSamstagTMP = elTSMaschNettoRatioSamstag;
            ag.Eigenleistung.Zeitobjekt.NettoRatioFeiertagTMP = elTSMaschNettoRatioFeiertag;
            // For example, Werktag 0.8 with the other three at 1 sums to 3.8, so net machine time
            // is turned on; all four at 1 sum to 4 and leave it off.
            ag.Eigenleistung.Zeitobjekt.NettoEnabledTMP = elTSMaschNettoRatioWerktag + elTSMaschNettoRatioSonntag + elTSMaschNettoRatioSamstag + elTSMaschNettoRatioFeiertag < 4M;
            ag.CanEigen = ag_IstEL;
            ag.CanFremd = !ag_IstEL;
            ag.Bearbeitungsmenge = this.Ausbringmenge;
            // Scrap is restored only when the target already has a scrap object.
            if (ag.Eigenleistung.AusschussObjekt != null)
            {
                ag.Eigenleistung.AusschussObjekt.AusschussFix = this.AusschussFix;
                ag.Eigenleistung.AusschussObjekt.AusschussQuote = this.Ausschuss;
            }

            techPos.Arbeitsgang = ag;
            techPos.KomponentID = ag.ID;
            techPos.BeschreibungRTF = ag.BeschreibungRTF;

            techPos.MengeFix = this.mengeFix.Wert;
            techPos.MengeVar = this.mengeVar.Wert;
            techPos.OptionalSelected = OptionalSelected.NonOptional;
            techPos.Kalkulationssperre = this.kalkulationssperre;
            // The required quantity is reset to 1 Stück instead of being taken from the snapshot.
            techPos.BenötigteMenge = new WertEinheit(1M, EinheitenTabelle.GetEinheitByID(32) /*Stück*/);
            techPos.CanEigenleistung = ag_IstEL;
            techPos.CanFremdleistung = !ag_IstEL;

            // Runs before the replay, so the entries the loop below adds come after this call.
            techPos.DeleteMaterialBaugruppenRessourcen();

            // Sub-positions without a snapshot are skipped. The attach methods' results are
            // ignored, so a rejected or failed entry is simply not restored.
            foreach (FertigungsauftragPosition fap in this.Fap.VerdeckteUnterPositionen)
            {
                var gfap = fap.GelöschteFAPDaten;

                if (gfap != null)
                {
                    if (fap.Typ == FapTyp.Arbeitskraft
                        || fap.Typ == FapTyp.Arbeitskraftpool
                        || fap.Typ == FapTyp.Arbeitskraftgruppe
                        || fap.Typ == FapTyp.Maschine
                        || fap.Typ == FapTyp.Maschinenpool)
                    {
                        gfap.EigenleistungRessourceAnfügen(techPos);
                    }
                    else if (fap.Typ == FapTyp.Material)
                    {
                        gfap.EigenleistungMaterialAnfügen(techPos);
                    }
                    else if (fap.Typ == FapTyp.Technologie)
                    {
                        gfap.EigenleistungBaugruppeAnfügen(techPos);
                    }
                }
            }
        }

        /// <summary>
        /// Bit 1 becomes kalkulationssperre and bit 2 becomes kundenbeistellung. For example,
        /// attrib 3 sets both, and attrib 2 sets only kundenbeistellung.
        /// </summary>
        private void Attrib2Bool()
        {
            this.kalkulationssperre = (attrib & 1) == 1;
            this.kundenbeistellung = (attrib & 2) == 2;
        }

        /// <summary>
        /// Sets or clears only bits 1 and 2. For example, attrib 6 with kalkulationssperre true and
        /// kundenbeistellung false becomes 6|1 = 7, then 7&amp;~2 = 5.
        /// </summary>
        private void Bool2Attrib()
        {
            if (kalkulationssperre)
            {
                attrib = (short)(attrib | 1);
            }
            else
            {
                attrib = (short)(attrib & ~1);
            }
            if (kundenbeistellung)
            {
                attrib = (short)(attrib | 2);
            }
            else
            {
                attrib = (short)(attrib & ~2);
            }
        }

        /// <summary>
        /// Rebuilds a resource entry. It records the target technology position on the
        /// sub-position, looks up the resource ID by header and type, creates the matching resource
        /// object, copies costs and flags, then saves and adds the entry if the work step validates
        /// it. It returns false only when no header row is found, no type matches or an exception
        /// is thrown; otherwise it returns true, whether or not validation accepted the entry.
        /// </summary>
        private bool EigenleistungRessourceAnfügen(TechnologiePosition techPos)
        {
            Arbeitsgang ag = techPos.Arbeitsgang;
            this.Fap.TechPosID = techPos.ID;
            // The type ID is part of the filter, so a header of a different resource type yields
            // no row and the method returns false.
            string sql = "SELECT ressourcenid FROM ressourcenheader WHERE ressourcenheaderid = " + this.ressourcenHeaderID + " AND typid = " + this.Fap.Typ.ID;
            IDataReaderEx reader = DbConnection.Current.getResultReaderEx(sql, new Parameter[0]);

            if (!reader.Read())
            {
                return false;
            }
            Ressource r = null;
            if (this.Fap.Typ == FapTyp.Arbeitskraft)
            {
                r = new Arbeitskraft(reader.GetInt32 ("ressourcenid"));
            }
            else if (this.Fap.Typ == FapTyp.Maschine)
            {
                r = new PPS.Ressourcen.Maschinen.Maschine (reader.GetInt32 ("ressourcenid"));
            }
            else if (this.Fap.Typ == FapTyp.Arbeitskraftpool)
            {
                r = new PPS.Ressourcen.Pool.ArbeitskraftPool (reader.GetInt32 ("ressourcenid"));
            }
            else if (this.Fap.Typ == FapTyp.Maschinenpool)
            {
                r = new PPS.Ressourcen.Pool.Maschinenpool (reader.GetInt32 ("ressourcenid"));
            }
            else if (this.Fap.Typ == FapTyp.Arbeitskraftgruppe)
            {
                r = new ArbeitskraftGruppe (reader.GetInt32 ("ressourcenid"));
            }

            if (r == null)
            {
                return false;
            }
            var er = new EigenleistungRessourcen (ag, ag.Eigenleistung.EigenleistungID);
            er.Ressource = r;
            er.KostenTAmin = kostenVarRüst;
            er.KurzText = this.kurzText;
            er.Bearbeiter = this.res_IstBearbeiter;
            er.Einrichter = this.res_IstEinrichter;
            er.eattrib = this.attrib;
            er.KostenFix = this.kostenFix;
            // The processing rate goes to the labour column for labour types and to the machine
            // column for machines and machine pools; the other column is set to 0.
            if (this.Fap.Typ == FapTyp.Arbeitskraft || this.Fap.Typ == FapTyp.Arbeitskraftpool || this.Fap.Typ == FapTyp.Arbeitskraftgruppe)
            {
                er.KostenTSminLohn = this.kostenVarBearb;
                er.KostenTSminMasch = 0M;
            }
            else
            {
                er.KostenTSminLohn = 0M;
                er.KostenTSminMasch = this.kostenVarBearb;
            }
            try
            {
                // Save runs before AddEigenleistungRessource, so the entry is added to the work
                // step only after it has been written.
                if (ag.ArbeitsgangValidateRessource(er, true))
                {
                    er.Save();
                    ag.AddEigenleistungRessource(er);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Rebuilds a material entry. It returns false and adds nothing when the variant ID is 0 or
        /// the position already holds the same material.
        /// </summary>
        private bool EigenleistungMaterialAnfügen(TechnologiePosition techPos)
        {
            if (this.variantenID == 0)
            {
                return false;
            }
            // An existing entry with the same variant blocks the add if it is not a direct
            // article, or if it is a direct article with the same name. For example, a direct
            // article named A is still added next to a direct article named B of the same variant.
            foreach (MaterialPosition mp in techPos.MaterialCollection)
            {
                if ((mp.Artikel != null) && (mp.VariantenID == this.variantenID))
                {
                    if (!mp.IsDirektArtikel || (mp.DirektArtikelBezeichnung == this.bezeichnung1))
                    {
                        return false;
                    }
                }
            }
            EigenleistungMaterial em = new EigenleistungMaterial();
            em.EigenleistungID = techPos.Arbeitsgang.Eigenleistung.EigenleistungID;
            em.MengeVar = this.mengeVar;
            em.MengeFix = this.mengeFix;
            em.MaterialBaugruppenBezug = matBgBezug;
            em.Bemerkung = this.kurzText;
            em.IsOptional = false;
            em.VariantenID = this.variantenID;
            em.DirektArtikelBezeichnung = this.bezeichnung1;
            // Variant 1 marks a direct article, which is identified by bezeichnung1 rather than by
            // the article master.
            em.IsDirektArtikel = this.variantenID == 1;
            em.Lieferzeit = lieferzeit;

            try
            {
                // Supplier ID 0 means no supplier, and a failed lookup also leaves no supplier.
                em.Lieferant = this.lieferantID == 0 ? null : Lieferant.GetLieferant(this.lieferantID);
            }
            catch
            {
                em.Lieferant = null;
            }
            em.EKP = this.mat_EKPproPPSEinheit;
            em.MaterialFaktor = materialFaktor;

            if (this.kundenbeistellung)
            {
                em.IsKundenbeistellung = true;
            }

            try
            {
                // This reads as (store type is customer-supplied) == kundenbeistellung, so the
                // place is kept only when its customer-supplied status matches the flag. Any
                // exception, for example from an unknown place, leaves it unset.
                if (this.lagerplatzid != 0 && LagerManager.GetLagerPlatz(this.lagerplatzid).LagerBereich.LagerTyp == LagerTyp.Kundenbeistelllager == kundenbeistellung)
                {
                    em.LagerplatzID = this.lagerplatzid;
                }
            }
            catch { }

            em.Save();
            techPos.Arbeitsgang.Eigenleistung.AddEigenleistungMaterial(em);
            // The new material position is built after the entry has been saved and added. Its
            // taken quantity is the sub-position's actual quantity.
            var mpos = new MaterialPosition(techPos, em);
            mpos.EntnommeneMenge = this.Fap.IstMenge;
            return true;
        }

        /// <summary>
        /// Rebuilds an assembly entry. It returns false and adds nothing when the technology ID is
        /// 0, when an assembly with the same technology number already exists, or when
        /// BaugruppenCheck finds t within the order's technology.
        /// </summary>
        private bool EigenleistungBaugruppeAnfügen(TechnologiePosition techPos)
        {
            if (this.technologieID == 0)
            {
                return false;
            }
            PPS.Planung.Technologien.Technologie t = new PPS.Planung.Technologien.Technologie(this.technologieID);
            Eigenleistung eig = techPos.Arbeitsgang.Eigenleistung;
            foreach (Object o in techPos.BaugruppenCollection)
            {
                if (((BaugruppenPosition)o).Technologie.Nummer == t.Nummer)
                {
                    return false;
                }
            }
            if (BaugruppenCheck.IsTechInBGTech(this.Fap.Auftrag.Technologie, t))
            {
                return false;
            }
            EigenleistungBaugruppe el = new EigenleistungBaugruppe(new PPS.Betriebsmittel.Baugruppe(t), eig.EigenleistungID);
            el.MengeVar = this.mengeVar;
            el.MengeFix = this.mengeFix;
            el.Bemerkung = this.kurzText;
            el.IsOptional = false;
            // Restored assemblies are marked as coming from stock, not from own production.
            el.CanEigen = false;
            el.CanLager = true;
            el.MaterialBaugruppenBezug = matBgBezug;

            try
            {
                // The same storage-place rule applies as for materials: the place is kept only
                // when its customer-supplied status matches kundenbeistellung.
                if (this.lagerplatzid != 0 && LagerManager.GetLagerPlatz(this.lagerplatzid).LagerBereich.LagerTyp == LagerTyp.Kundenbeistelllager == kundenbeistellung)
                {
                    el.LagerplatzID = lagerplatzid;
                }
            }
            catch { }

            el.Save();
            eig.AddEigenleistungBaugruppe(el);
            var bpos = new BaugruppenPosition(techPos, el);
            bpos.EntnommeneMenge = this.Fap.IstMenge;
            return true;
        }

        /// <summary>
        /// Copies material and assembly data from the position's cached material assignment. Null
        /// quantities, remark or delivery time keep their current values, while reference,
        /// supplier, storage place and the customer-supplied flag are always overwritten. Without a
        /// cache nothing changes.
        /// </summary>
        private void TechPosDatenZuweisen(FertigungsauftragPosition zuLöschendeFAP)
        {
            if (zuLöschendeFAP.TechPosMatZuoCache != null)
            {
                this.matBgBezug = zuLöschendeFAP.TechPosMatZuoCache.Bezug;
                this.lieferantID = zuLöschendeFAP.TechPosMatZuoCache.LieferantenID;

                if (zuLöschendeFAP.TechPosMatZuoCache.MengeFix != null)
                {
                    this.mengeFix = zuLöschendeFAP.TechPosMatZuoCache.MengeFix;
                }
                if (zuLöschendeFAP.TechPosMatZuoCache.MengeVar != null)
                {
                    this.mengeVar = zuLöschendeFAP.TechPosMatZuoCache.MengeVar;
                }
                if (zuLöschendeFAP.TechPosMatZuoCache.Bemerkung != null)
                {
                    this.kurzText = zuLöschendeFAP.TechPosMatZuoCache.Bemerkung;
                }
                if (zuLöschendeFAP.TechPosMatZuoCache.Lieferzeit != null)
                {
                    this.lieferzeit = zuLöschendeFAP.TechPosMatZuoCache.Lieferzeit;
                }
                this.lagerplatzid = zuLöschendeFAP.TechPosMatZuoCache.LagerplatzID;
                this.kundenbeistellung = zuLöschendeFAP.TechPosMatZuoCache.IsKundenbeistellung;
            }
        }
    }
}
