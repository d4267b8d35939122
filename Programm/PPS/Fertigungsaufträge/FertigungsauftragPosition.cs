/*
 * Represents one position in a production order's tree of positions, holding its planned, actual,
 * extra and stock quantities as value-and-unit pairs. Most linked objects (the order, the
 * technology position, the inventory article, the storage place, material assignments) are
 * resolved lazily on first access. For outsourced positions, the outsourced-service records are
 * read from the database on every access to derive the ordered and delivered quantities. The
 * constructors that take a parent append the new position to that parent's children, so the parent
 * must already have its child list. A static stock cache shared by all instances can be switched
 * on to avoid repeated stock queries.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PPS.Betriebsmittel;
using PPS.Einrichtung;
using PPS.Fertigungsaufträge.Enum;
using PPS.Fertigungsaufträge.Fremdleistung;
using PPS.Fertigungsaufträge.Lagerverwaltung;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using PPS.Produktionsartikel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Gebindeverwaltung;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Belege.Allgemein;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace PPS.Fertigungsaufträge
{
    public partial class FertigungsauftragPosition : ILockableDatensatz, IFertigungsauftragPosition, IFertigungsauftragPositionLight, IFertigungsauftragPositionWCL
    
    {
        #region Felder

        /// <summary>
        /// One list instance reused by Fremdleistungen, which clears and refills it on every
        /// access, so any list handed out earlier changes its contents on the next read.
        /// </summary>
        private readonly List<PPS.Fertigungsaufträge.Fremdleistung.Fremdleistung> fremdleistungen =
            new List<PPS.Fertigungsaufträge.Fremdleistung.Fremdleistung>();

        private readonly WindowsControlLibrary.Benutzerverwaltung.User user;

        /// <summary>
        /// Only assigned when a current user exists; the database queries in Fremdleistungen use
        /// it.
        /// </summary>
        private readonly DbConnection dbConn;

        /// <summary>
        /// Set by the constructors that receive an order; otherwise Auftrag loads the order from
        /// AuftragID on first access.
        /// </summary>
        private Fertigungsauftrag feAuftrag = null;

        /// <summary>
        /// The EinlagerVorschlag getter clamps a negative value in this object to zero before
        /// returning it.
        /// </summary>
        private WertEinheit einlagerVorschlag;

        private WertEinheit fpIstMenge;

        /// <summary>
        /// Value IstMenge returns unchanged while the order is loading; the IstMenge setter clears
        /// it so the next read recomputes.
        /// </summary>
        private WertEinheit istMengeCached;

        /// <summary>
        /// Only read and written through SollGutmenge, and only for Arbeitsgang positions without
        /// an outsourced service.
        /// </summary>
        private WertEinheit fpSollMengeOhneGeplantenAusschuss;

        private WertEinheit fpIstMehrmenge;

        private List<EntnahmeEinlagerungZuo> nummern;

        private MatZuordnungBaseDaten techPosMatZuoCache = null;

        private Variante wawiArtikel;

        private DataRowLocker rowVersionInfo;

        private LagerPlatz lagerPlatz;

        private PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition techPosition;

        private bool techPosCanFremdleistung = true;

        /// <summary>
        /// Holds the first entry of the last non-empty Fremdleistungen read and keeps that value
        /// when the list later comes back empty.
        /// </summary>
        private PPS.Fertigungsaufträge.Fremdleistung.Fremdleistung fremdleistung;

        /// <summary>
        /// Static and shared by every position, keyed by inventory article ID; non-null only while
        /// CacheLagerBestandFromDB is true.
        /// </summary>
        private static Hashtable htLagerBestand = null;

        private PPSEinrichtung ppseinrichtung = null;

        #region DB-Felder

        private bool bArchiv;

        public bool ZumLöschenVormerken = false;

        private int fremdleistungID = 0;

        public const int ISTMENGE = 1;
        private int komponentenID = 0;
        /// <summary>
        /// Kept in step with lagerPlatz by the Lagerplatz setter; 0 means no storage place.
        /// </summary>
        private int lagerPlatzID = 0;

        public const int MEHRMENGE = 2;

        public const int SOLLMENGE = 0;

        private string aPositionsNummer;
        private string bezeichnung = null;
        private string bezeichnung2 = null;
        private string komponentenNummer = null;

        #endregion

        #endregion

        #region Konstruktoren

        /// <summary>
        /// Only sets up the user, connection and PPS settings; child, history and number lists stay
        /// null, so the other constructors chain here and then create them.
        /// </summary>
        public FertigungsauftragPosition()
        {
            user = WindowsControlLibrary.Benutzerverwaltung.User.Current;

            if (user != null)
                dbConn = user.Datenbankverbindung;

            ppseinrichtung = PPSEinrichtung.GetEinrichtung();
        }

        /// <summary>
        /// Creates a new, modified position with no parent, using the unit of the order's planned
        /// quantity for its empty quantities.
        /// </summary>
        public FertigungsauftragPosition(Fertigungsauftrag Auftrag)
            : this()
        {
            // Kopf
            IsNew = true;
            Modified = true;

            // Auftrag
            feAuftrag = Auftrag;
            AuftragID = Auftrag.ID;

            UnterPositionen = new List<FertigungsauftragPosition>();
            VerdeckteUnterPositionen = new List<FertigungsauftragPosition>();
            History = new List<BdeHistorie>();
            nummern = new List<EntnahmeEinlagerungZuo>();
            NummernArchiv = new List<EntnahmeEinlagerungZuoArchiviert>();
            FüllemitLeerenDaten(Auftrag.Sollmenge.AktEinheit);
        }

        /// <summary>
        /// Creates an Arbeitsgang child from a technology position; the empty quantities take the
        /// unit of the operation's processing quantity, and the fixed costs are copied from the
        /// operation.
        /// </summary>
        public FertigungsauftragPosition(
            Fertigungsauftrag Auftrag,
            PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition TP,
            FertigungsauftragPosition FAPParent)
            : this()
        {
            // Kopf
            IsNew = true;
            Modified = true;

            // Auftrag
            feAuftrag = Auftrag;
            AuftragID = Auftrag.ID;

            // Eltern
            FAPParent.UnterPositionen.Add(this);
            OberPosition = FAPParent;
            // The parent's ID is copied at construction time, not read from OberPosition later.
            OberPositionID = FAPParent.ID;

            // Technologie
            TechnologiePositionZuweisen(TP);
            Typ = FapTyp.Arbeitsgang;

            UnterPositionen = new List<FertigungsauftragPosition>();
            VerdeckteUnterPositionen = new List<FertigungsauftragPosition>();
            History = new List<BdeHistorie>();
            nummern = new List<EntnahmeEinlagerungZuo>();
            NummernArchiv = new List<EntnahmeEinlagerungZuoArchiviert>();
            FüllemitLeerenDaten(TP.Arbeitsgang.Bearbeitungsmenge.AktEinheit);

            // Fixkosten berechnen
            this.FixeKosten = TP.Arbeitsgang.FixeKosten;
        }

        /// <summary>
        /// Creates a resource child: the type comes from the resource, the resource ID is stored as
        /// the component ID, and the technology position ID is taken from the parent.
        /// </summary>
        public FertigungsauftragPosition(Fertigungsauftrag Auftrag, EigenleistungRessourcen ELR, FertigungsauftragPosition FAPElter)
            : this()
        {
            // Kopf
            IsNew = true;
            Modified = true;

            // Auftrag
            feAuftrag = Auftrag;
            AuftragID = Auftrag.ID;
            Typ = ELR.Ressource.FapTyp;

            // Eltern
            FAPElter.UnterPositionen.Add(this);
            OberPosition = FAPElter;
            OberPositionID = FAPElter.ID;

            // KomponentenID/ArtikelID = Ressourcen-ID
            komponentenID = ELR.Ressource.ID;
            // The parent's TechPosition must resolve to an object here, otherwise construction
            // throws.
            TechPosID = FAPElter.TechPosition.PosID;
            bezeichnung = ELR.Ressource.Bezeichnung;
            komponentenNummer = ELR.Ressource.Nummer;

            UnterPositionen = new List<FertigungsauftragPosition>();
            VerdeckteUnterPositionen = new List<FertigungsauftragPosition>();
            History = new List<BdeHistorie>();
            nummern = new List<EntnahmeEinlagerungZuo>();
            NummernArchiv = new List<EntnahmeEinlagerungZuoArchiviert>();
            FüllemitLeerenDaten(feAuftrag.Sollmenge.AktEinheit);
        }

        /// <summary>
        /// Creates a material-assignment child; the assignment is applied before the parent link
        /// and lists are set up.
        /// </summary>
        public FertigungsauftragPosition(Fertigungsauftrag Auftrag, MatZuordnungBase Mbasis, FertigungsauftragPosition FAPElter)
        : this()
        {
            // Kopf
            IsNew = true;
            Modified = true;

            // Auftrag
            feAuftrag = Auftrag;
            AuftragID = Auftrag.ID;

            MaterialZuordnungZuweisen(Mbasis);
            // Eltern
            FAPElter.UnterPositionen.Add(this);
            OberPosition = FAPElter;
            OberPositionID = FAPElter.ID;

            UnterPositionen = new List<FertigungsauftragPosition>();
            VerdeckteUnterPositionen = new List<FertigungsauftragPosition>();
            History = new List<BdeHistorie>();
            nummern = new List<EntnahmeEinlagerungZuo>();
            NummernArchiv = new List<EntnahmeEinlagerungZuoArchiviert>();
            // Uses the unit of the fixed quantity when present, otherwise the unit loaded from the
            // units table with ID 32.
            FüllemitLeerenDaten(Mbasis.MengeFix != null ? Mbasis.MengeFix.AktEinheit : EinheitenTabelle.GetEinheitByID(32));
        }

        #endregion

        #region Properties

        #region DB-Felder

        internal List<FLRabattCache> FlRabattCache { get; set; } = new List<FLRabattCache>();

        /// <summary>
        /// Both Ausschuss fields default to the text "nichts" rather than null.
        /// </summary>
        public string AusschussgrundCode { get; set; } = "nichts";

        public string AusschussgrundSVBez { get; set; } = "nichts";

        internal string KurzTextCache { get; set; } = string.Empty;

        #endregion

        #endregion

        #region Movements

        /// <summary>
        /// For outsourced positions, sums each service's ordered quantity converted to PPS units;
        /// other positions give zero. With a supplier article and its article set, menge 10,
        /// purchase-to-stock factor 0.5 and stock-to-PPS factor 4 give 10 × 0.5 × 4 = 20. Without a
        /// supplier article, the article's own two factors apply only if its ID is above 0. Each
        /// Fremdleistungen access runs a new query.
        /// </summary>
        public WertEinheit BestellteMenge
        {
            get {
                var tmp = new decimal();
                if (this.IstFremdfertigung == true)
                {
                    if (Fremdleistungen.Count > 0)
                    {
                        foreach (PPS.Fertigungsaufträge.Fremdleistung.Fremdleistung fl in this.Fremdleistungen)
                        {
                            var flAbsMenge = new decimal(0);
                            if (fl.BestellArtikelPosition != null)
                            {
                                flAbsMenge += fl.BestellArtikelPosition.Menge;
                                if (fl.BestellArtikelPosition.Lieferantenartikel != null)
                                {
                                    // When the supplier article has no article, only the
                                    // purchase-to-stock factor is applied.
                                    flAbsMenge *= fl.BestellArtikelPosition.Lieferantenartikel.FaktorEkZuLagerZurBerechnung;
                                    if (fl.BestellArtikelPosition.Lieferantenartikel.Artikel != null)
                                    {
                                        flAbsMenge *= fl.BestellArtikelPosition.Lieferantenartikel.Artikel.BasisArtikel.FaktorLagerZuPPS;
                                    }
                                }
                                else if (fl.BestellArtikelPosition.Artikel != null && fl.BestellArtikelPosition.Artikel.ID > 0)
                                {
                                    flAbsMenge *= fl.BestellArtikelPosition.Artikel.BasisArtikel.FaktorEkZuLagerZurBerechnung * 
                                        fl.BestellArtikelPosition.Artikel.BasisArtikel.FaktorLagerZuPPS;
                                }
                            }
                            tmp += flAbsMenge;
                        }
                    }
                    else
                        tmp = new decimal(0);
                }
                // Reads IstMenge for the unit, which can itself recompute and save the actual
                // quantity.
                return new WertEinheit(tmp, this.IstMenge.AktEinheit);
            }
        }

        public WertEinheit Eingelagert { get; set; }

        public WertEinheit EinlagerVorschlag
        {
            get {
                if (einlagerVorschlag.Wert < 0)
                {
                    einlagerVorschlag.Wert = 0.0m;
                }

                return einlagerVorschlag;
            }
            set => einlagerVorschlag = value;
        }

        public WertEinheit Entnahme { get; set; }

        /// <summary>
        /// Adds each service's follow-up positions, converted by their purchase-to-PPS factor and
        /// rounded to 3 decimals, and subtracts the follow-up positions of cancellation documents.
        /// Example: follow-up 12 × 0.25 = 3.000 and cancellation 2 × 0.25 = 0.500 give 2.5. Returns
        /// null when there are no services, which includes every non-outsourced position.
        /// </summary>
        public WertEinheit FremdleistungsMenge {
            get
            {
                List<PPS.Fertigungsaufträge.Fremdleistung.Fremdleistung> flCollectionTMP = Fremdleistungen;
                if (flCollectionTMP.Count > 0)
                {
                    // The result takes the unit of fpIstMenge, so this field must be set when
                    // services exist.
                    var bestellte = new WertEinheit(0, this.fpIstMenge.AktEinheit);

                    foreach (PPS.Fertigungsaufträge.Fremdleistung.Fremdleistung fremdleistung in flCollectionTMP)
                    {
                        foreach (WaWi.Belege.Base.FolgeArtikelPosition fap in fremdleistung.FolgeArtikelPositionen)
                        {
                            bestellte += new WertEinheit(Math.Round(fap.Menge * fap.GetFaktorEkZuPPS(), 3), this.fpIstMenge.AktEinheit);
                        }
                        foreach (WaWi.Belege.Base.FolgeArtikelPosition fap in
                            BelegSuche.FolgeBelegPositionenFinden(fremdleistung.BestellArtikelPosition.ID, BelegTyp.Streichung))
                        {
                            bestellte -= new WertEinheit(Math.Round(fap.Menge * fap.GetFaktorEkZuPPS(), 3), this.fpIstMenge.AktEinheit);
                        }
                    }

                    return bestellte;
                }
                return null;
            }
        }

        public WertEinheit IstAusschuss { get; set; }

        /// <summary>
        /// Reads the backing fields directly, so unlike IstMenge it never triggers synchronisation.
        /// Example: actual 90 plus extra 5 gives 95; with no extra quantity a copy of the actual
        /// quantity is returned. Null when the actual quantity is missing or its unit category
        /// differs from the planned total or the extra quantity.
        /// </summary>
        public WertEinheit IstGutmenge {
            get 
            {
                if ((this.fpIstMenge != null) 
                    && (this.fpIstMenge.AktEinheit.Kategorie == this.SollGesamtmenge.AktEinheit.Kategorie))
                {
                    if (this.fpIstMehrmenge == null)
                        return new WertEinheit(this.fpIstMenge);
                    else if (this.fpIstMenge.AktEinheit.Kategorie == this.fpIstMehrmenge.AktEinheit.Kategorie)
                        return (this.fpIstMenge + this.fpIstMehrmenge);
                }

                return null;
            }
        }

        /// <summary>
        /// When no extra quantity is stored, reports zero in the planned total's unit instead of
        /// null.
        /// </summary>
        public WertEinheit IstMehrmenge
        {
            get {
                if (fpIstMehrmenge != null)
                    return fpIstMehrmenge;
                else if (SollGesamtmenge != null)
                    return new WertEinheit(0, SollGesamtmenge.AktEinheit);
                else
                    return null;
            }
            set => fpIstMehrmenge = value;
        }

        /// <summary>
        /// Good quantity minus the capped actual quantity: good 105 against planned 100 gives 5,
        /// good 95 gives 0.
        /// </summary>
        internal WertEinheit IstMehrmengeKorrigiert => new WertEinheit(IstGutmenge - IstMengeKorrigiert);

        /// <summary>
        /// While the order is loading the cached value wins. Otherwise, for outsourced positions
        /// with services on an order that is not completed, the actual quantity is recomputed as
        /// delivered quantity minus scrap; if it differs, it is stored, marked modified and saved
        /// at once, so reading this property can write to the database.
        /// </summary>
        public WertEinheit IstMenge
        {
            get {
                if (feAuftrag.IsLoading && istMengeCached != null)
                    return istMengeCached;

                if ((IstFremdfertigung == true) && (Fremdleistungen.Count > 0) && (Auftrag.Status != FertigungsauftragStatus.Abgeschlossen))
                {
                    WertEinheit menge = FremdleistungsMenge;
                    menge -= IstAusschuss;

                    if (fpIstMenge != menge)
                    {
                        fpIstMenge = menge;
                        SetModified();
                        Save(feAuftrag.ID, true); //Fapmenge mit Wert des Fremdleistungsbelege synchronisieren
                    }
                }
                istMengeCached = fpIstMenge;
                return fpIstMenge;
            }
            set {
                fpIstMenge = value;
                istMengeCached = null;
            }
        }

        /// <summary>
        /// Caps the good quantity at the planned total, e.g. good 105 and planned 100 give 100.
        /// </summary>
        internal WertEinheit IstMengeKorrigiert => new WertEinheit(WertEinheit.Min(IstGutmenge, SollGesamtmenge));

        public WertEinheit IstzeitTMP { get; set; }

        public WertEinheit IstzeitTS { get; set; }

        public WertEinheit IstzeitTWP { get; set; }

        /// <summary>
        /// Stock of the inventory article converted from sales units to PPS units; null without an
        /// article. With the shared cache enabled, the first query per article ID is stored and
        /// reused by every position until the cache is switched off, so later stock changes are not
        /// seen.
        /// </summary>
        public WertEinheit Lagerbestand
        {
            get {
                var tmp = 0.0m;
                if (WaWiArtikel != null)
                {
                    if (htLagerBestand != null)
                    {
                        if (htLagerBestand.ContainsKey(WaWiArtikel.ID))
                        {
                            tmp = (decimal)htLagerBestand[WaWiArtikel.ID];
                        }
                        else
                        {
                            tmp = WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.Bestand(WaWiArtikel, null);
                            if (!htLagerBestand.ContainsKey(WaWiArtikel.ID))
                            {
                                htLagerBestand.Add(WaWiArtikel.ID, tmp);
                            }
                        }
                    }
                    else
                    {
                        tmp = WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.Bestand(WaWiArtikel, null);
                    }
                }
                return WaWiArtikel == null ? null : new WertEinheit(WaWiArtikel.BasisArtikel.VkEinheitZuPpsEinheit(tmp), WaWiArtikel.BasisArtikel.PPSEinheit);
            }
        }

        /// <summary>
        /// Null unless both a storage place and an article exist; otherwise the lookup is delegated
        /// to GetLagerbestandPlatz.
        /// </summary>
        public WertEinheit LagerbestandPlatz
        {
            get {
                if (this.Lagerplatz == null || this.WaWiArtikel == null)
                    return null;

                return this.GetLagerbestandPlatz(this.Lagerplatz);
            }
        }

        public WertEinheit Nacharbeit { get; set; }

        public WertEinheit SeriennrMenge { get; set; }

        public WertEinheit SollGesamtmenge { get; set; }

        /// <summary>
        /// Arbeitsgang positions without an outsourced service keep a separate planned good
        /// quantity; every other position reports its planned total, and the setter ignores values
        /// for them. Checking Fremdleistung runs a database query.
        /// </summary>
        public WertEinheit SollGutmenge
        {
            get {
                if (this.Typ != FapTyp.Arbeitsgang || this.Fremdleistung != null)
                    return this.SollGesamtmenge;

                return this.fpSollMengeOhneGeplantenAusschuss;
            }
            set
            {
                if (this.Typ == FapTyp.Arbeitsgang && Fremdleistung == null)
                    this.fpSollMengeOhneGeplantenAusschuss = value;
            }
        }

        public WertEinheit SollMengeEF { get; set; }

        public WertEinheit SollMengeFF { get; set; }

        /// <summary>
        /// Scales this position's planned total by how far the preceding position got: predecessor
        /// actual 90 plus extra 2 over planned good 100 gives 0.92, rounded to 6 decimals, so a
        /// planned total of 200 becomes 184. Hidden and non-Arbeitsgang positions return their
        /// planned total unchanged.
        /// </summary>
        public WertEinheit SollMengeLautVorhergehendemAG
        {
            get {
                if (IsHidden)
                    return this.SollGesamtmenge;

                if (this.Typ != FapTyp.Arbeitsgang)
                    return this.SollGesamtmenge;

                var comp = new GenericFertigungsauftragPositionComparer();
                FertigungsauftragPosition vorgängerAG = null;

                // Among the main position's direct children, keeps the greatest one that the
                // comparer orders before this position.
                foreach (FertigungsauftragPosition fap in Auftrag.HauptPosition.UnterPositionen)
                {
                    if (vorgängerAG == null && comp.Compare(fap, this) < 0)
                        vorgängerAG = fap;
                    else if (comp.Compare(vorgängerAG, fap) < 0 && comp.Compare(fap, this) < 0)
                        vorgängerAG = fap;
                }

                // Wenn die Referenzierung von letztem und diesem, VorgängerAG nicht klar bestimmt werden kann.
                if (vorgängerAG == null || vorgängerAG.SollGutmenge == null || vorgängerAG.SollGutmenge.Wert == 0)
                    return null;

                WertEinheit quotient = (vorgängerAG.IstMenge + vorgängerAG.IstMehrmenge) / vorgängerAG.SollGutmenge;

                return this.SollGesamtmenge * Math.Round(quotient.Wert, 6);
            }
        }

        public WertEinheit SollMengeLager { get; set; }

        public WertEinheit SollzeitTMP { get; set; }

        public WertEinheit SollzeitTS { get; set; }

        public WertEinheit SollzeitTWP { get; set; }

        /// <summary>
        /// The main position returns its planned total; others return how far SollMengeEF exceeds
        /// the planned total, e.g. 120 against 100 gives 20, or zero when it does not exceed it.
        /// </summary>
        public WertEinheit SollZusatzmenge
        {
            get
            {
                if (IstHauptPosition)
                    return this.SollGesamtmenge;

                if (!(this.SollMengeEF > this.SollGesamtmenge))
                    return new WertEinheit(0, this.SollGesamtmenge.AktEinheit);

                return this.SollMengeEF - this.SollGesamtmenge;
            }
        }

        /// <summary>
        /// While the order is loading or caching technology positions, a cached value or the
        /// parent's position (when both share the same TechPosID) is reused. Otherwise the order's
        /// technology positions are scanned for a matching PosID; when none matches, the previously
        /// cached value is returned unchanged.
        /// </summary>
        public TechnologiePosition TechPosition
        {
            get {
                if (feAuftrag.IsLoading || feAuftrag.TechPositionCaching)
                {
                    if (techPosition != null)
                        return techPosition;

                    if (this.OberPosition != null && this.OberPosition.TechPosID == this.TechPosID)
                    {
                        techPosition = OberPosition.TechPosition;
                        return techPosition;
                    }
                }

                if (TechPosID != 0)
                {
                    // Quell verweis der Technologieposition
                    foreach (PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition t in feAuftrag.Technologie.Positioncollection)
                    {
                        if (t.PosID == TechPosID)
                        {
                            techPosition = t;
                            break;
                        }
                    }
                }

                return techPosition;
            }
            // Hidden positions never keep a technology position through this setter.
            set => this.techPosition = IsHidden ? null : value;
        }

        #endregion // Movements

        /// <summary>
        /// Refreshed from the database on each access; returns the first service or, if none
        /// remain, the last one seen.
        /// </summary>
        public PPS.Fertigungsaufträge.Fremdleistung.Fremdleistung Fremdleistung
        {
            get
            {
                if (Fremdleistungen.Count > 0)
                {
                    fremdleistung = Fremdleistungen[0];
                }
                return fremdleistung;
            }
        }

        /// <summary>
        /// Non-outsourced positions get an empty list without a query; outsourced ones load every
        /// service row whose fapid equals this position's ID.
        /// </summary>
        public List<PPS.Fertigungsaufträge.Fremdleistung.Fremdleistung> Fremdleistungen
        {
            get
            {
                fremdleistungen.Clear();
                if (!IstFremdfertigung)
                {
                    return fremdleistungen;
                }

                using (DataReaderEx dr = dbConn.getResultReaderEx("SELECT flid FROM fremdleistung WHERE fapid = @fapId", new Parameter("fapId", ID)))
                {
                    while (dr.Read())
                    {
                        PPS.Fertigungsaufträge.Fremdleistung.Fremdleistung fapfl = new PPS.Fertigungsaufträge.Fremdleistung.Fremdleistung(this, dr.GetInt32("flid"));
                        fremdleistungen.Add(fapfl);
                    }
                }

                return fremdleistungen;
            }
        }

        /// <summary>
        /// Loaded once, only for Technologie and Material positions with an assignment ID above 0;
        /// other positions always get null unless set explicitly.
        /// </summary>
        internal MatZuordnungBaseDaten TechPosMatZuoCache
        {
            get {
                if (this.techPosMatZuoCache == null && this.TechPosMatZuordnungID > 0)
                {
                    if (this.Typ == FapTyp.Technologie || this.Typ == FapTyp.Material)
                    {
                        var tmp = MatZuordnungBaseDaten.Load(this.TechPosMatZuordnungID);
                        this.techPosMatZuoCache = tmp;
                    }
                }

                return this.techPosMatZuoCache;
            }
            set => this.techPosMatZuoCache = value;
        }
        
        #region Props
        /// <summary>
        /// Constructs the order from AuftragID on first access when no order was passed in.
        /// </summary>
        public Fertigungsauftrag Auftrag
        {
            get {
                if (feAuftrag == null)
                {
                    feAuftrag = new Fertigungsauftrag(AuftragID, true);
                }
                return feAuftrag;
            }
        }

        public GelöschteFAPDaten GelöschteFAPDaten { get; set; }

        public PPS.Fertigungsaufträge.Enum.FapStatus Status { get; set; }

        /// <summary>
        /// Returns a new empty list on every access.
        /// </summary>
        public List<Gebinde> Gebinde { get => new List<Gebinde>(); }

        /// <summary>
        /// Queries the single stock objects of this position on every access and returns them in a
        /// read-only wrapper.
        /// </summary>
        public ArrayList LagerEinzelObjekte
        {
            get {
                var tmp = new ArrayList();
                tmp.AddRange(LagerEinzelobjekt.GetLagereinzelobjekteByFAP(this.ID));

                return ArrayList.ReadOnly(tmp);
            }
        }

        /// <summary>
        /// In diesem Bezug ist mit dem Vorgänger eigentlich immer der letzte Vorgänger gemeint (<see cref="SollMengeLautVorhergehendemAG" />).
        /// </summary>
        public FertigungsauftragPosition VorgängerArbeitsgangFAP
        {
            // Uses the same predecessor search as SollMengeLautVorhergehendemAG and returns null
            // for hidden positions, non-Arbeitsgang positions, or when no child orders before this
            // one.
            get {
                if (IsHidden)
                    return null;

                if (this.Typ != FapTyp.Arbeitsgang)
                    return null;

                var comp = new GenericFertigungsauftragPositionComparer();
                FertigungsauftragPosition vorgängerAG = null;

                foreach (FertigungsauftragPosition fap in Auftrag.HauptPosition.UnterPositionen)
                {
                    if (vorgängerAG == null && comp.Compare(fap, this) < 0)
                        vorgängerAG = fap;
                    else if (comp.Compare(vorgängerAG, fap) < 0 && comp.Compare(fap, this) < 0)
                        vorgängerAG = fap;
                }

                return vorgängerAG;
            }
        }

        public FapTyp Typ { get; set; }

        /// <summary>
        /// Only Material and Technologie positions with an assignment ID and a parent ID can
        /// resolve an assignment; material positions search the technology position's materials and
        /// technology positions its assemblies, matching on the assignment ID.
        /// </summary>
        public MatZuordnungBase TechPosMatzuordnung
        {
            get {
                if (this.TechPosMatZuordnungID == 0 || this.OberPositionID == 0 || (this.Typ != FapTyp.Material && this.Typ != FapTyp.Technologie))
                    return null;

                // The cached field is tried first so the getter's scan of the order's technology
                // positions is skipped when possible.
                TechnologiePosition find = techPosition ?? TechPosition;

                if (find != null)
                {
                    if (this.Typ == FapTyp.Material)
                        foreach (MaterialPosition mp in find.MaterialCollection)
                            if (mp.MatZuOrdnungID == this.TechPosMatZuordnungID
                                || (TechPosMatZuordnungID == 0 && this.TechPosID == mp.TechPosID
                                && (this.WaWiArtikel != null && this.WaWiArtikel.ID == mp.VariantenID)))
                                return mp;

                    if (this.Typ == FapTyp.Technologie)
                        foreach (BaugruppenPosition bp in find.BaugruppenCollection)
                            if (bp.MatZuOrdnungID == this.TechPosMatZuordnungID ||
                                (TechPosMatZuordnungID == 0 && this.TechPosID == bp.TechPosID && (this.WaWiArtikel != null && this.WaWiArtikel.ID == bp.VariantenID)))
                                return bp;
                }

                return null;
            }
        }

        public FertigungsauftragPosition OberPosition { get; set; }

        public List<FertigungsauftragPosition> UnterPositionen { get; set; }

        /// <summary>
        /// Builds a new list of the children on each call, so adding to the result does not change
        /// UnterPositionen.
        /// </summary>
        List<IFertigungsauftragPositionLight> IFertigungsauftragPositionLight.UnterPositionen => UnterPositionen.Cast<IFertigungsauftragPositionLight>().ToList();

        public List<FertigungsauftragPosition> VerdeckteUnterPositionen { get; set; }

        public List<BdeHistorie> History { get; set; }

        /// <summary>
        /// Exposes the same list instance that the constructors create, typed as a non-generic
        /// IList.
        /// </summary>
        public IList Nummern => nummern;

        public List<EntnahmeEinlagerungZuoArchiviert> NummernArchiv { get; set; }

        /// <summary>
        /// Material positions resolve the article through the material with KomponentenID;
        /// Technologie positions look up the production variant by component number and the order's
        /// technology abbreviation, fall back to loading the variant by number, and end with null
        /// if both throw. Other types stay null, and a null result is retried on the next access.
        /// </summary>
        public Variante WaWiArtikel
        {
            get {
                if (wawiArtikel == null)
                {
                    if (Typ == FapTyp.Material)
                    {
                        var m = new Material(this.KomponentenID);
                        wawiArtikel = m.WaWiArtikel;
                    }
                    else if (Typ == FapTyp.Technologie)
                    {
                        try
                        {
                            var vkartikel = Produktionsartikel.Produktionsartikel.LoadVarianteByTech(new Technologie(this.KomponentenNummer, this.Auftrag.Technologie.Kürzel));
                            wawiArtikel = vkartikel;
                        }
                        catch (Exception)
                        {
                            try
                            {
                                wawiArtikel = Variante.Load(this.KomponentenNummer);
                            }
                            catch (Exception)
                            {
                                wawiArtikel = null;
                            }
                        }
                    }
                }
                return wawiArtikel;
            }
            internal set => wawiArtikel = value;
        }

        public ZephirDate Bestelldatum { get; set; }

        /// <summary>
        /// Loaded from the storage manager on first access when an ID is set; the setter keeps the
        /// ID in step, storing 0 for null.
        /// </summary>
        public LagerPlatz Lagerplatz
        {
            get {
                if (lagerPlatz == null && lagerPlatzID != 0)
                {
                    lagerPlatz = LagerManager.GetLagerPlatz(lagerPlatzID);
                }

                return lagerPlatz;
            }
            set {
                if (value == null)
                {
                    lagerPlatzID = 0;
                }
                else
                {
                    lagerPlatzID = value.ID;
                }

                lagerPlatz = value;
            }
        }

        /// <summary>
        /// Switching on creates the shared table only if absent, keeping existing entries;
        /// switching off discards all cached stock for every position.
        /// </summary>
        public static bool CacheLagerBestandFromDB
        {
            get => htLagerBestand != null;
            set {
                if (value == true)
                {
                    if (htLagerBestand == null)
                    {
                        htLagerBestand = new System.Collections.Hashtable();
                    }
                    return;
                }
                htLagerBestand = null;
            }
        }
        
        public bool Deleted { get; set; }

        /// <summary>
        /// Reads the row lock information, which must have been set before this is called.
        /// </summary>
        public bool Editiermodus => this.rowVersionInfo.Editiermodus;

        public bool FLAbgeschloßen { get; set; }

        #endregion
    }
}
