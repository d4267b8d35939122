/*
 * Turns a demand for an article into a production proposal and then into a saved production order.
 * One constructor takes an article stock condition and the other an explicit technology, document
 * and customer. Each sets the default storage location, the quantities and the dates, and starts
 * the list of document assignments with one entry. AddBelegZuordungForProduktionsvorschlag merges
 * further demand into the same proposal. It appends an assignment and moves the offer or delivery
 * date forward to the earliest future date, depending on the isAngebot flag fixed at construction.
 * CreateFertigungsauftrag checks the technology, lets the user confirm it in a chooser dialog, and
 * builds, saves and splits the order. While it runs, four static cache flags are switched on and
 * then restored.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PPS.Fertigungsaufträge;
using Daten;
using DatabaseLibrary.Base;
using PPS.Einrichtung;
using PPS.Enumerations;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.Kalkulation;
using PPS.Ressourcen;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.SpecialControls.Einheiten;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.Globalization;
using static WindowsControlLibrary.Globalization.Sprachtools;


namespace PPS.Fertigungsaufträge.ProduktionbedarfListen
{
    /// <summary>
    /// Holds one production proposal: the article and technology to produce, the quantities, the
    /// dates and the list of documents whose demand it covers.
    /// </summary>
    public class Produktionsvorschlag
    {
        /// <summary>
        /// Set to true only in a constructor that receives a second date. From then on, merged
        /// demand shifts Angebotsfrist rather than Lieferfrist. Being readonly, it cannot change
        /// after construction.
        /// </summary>
        private readonly bool isAngebot;
        /// <summary>
        /// Cache behind Artikel. It is filled by the setter or loaded on first read from ArtikelID.
        /// </summary>
        private Variante artikel;

        /// <summary>
        /// Reads DbConnection.Current on each access instead of keeping its own connection.
        /// </summary>
        protected DatabaseLibrary.DbConnection dbConn
        {
            get
            {
                return DatabaseLibrary.DbConnection.Current;
            }
        }

        public decimal Menge { get; set; } = 1;

        /// <summary>
        /// GewTechnologie, welche produziert wird
        /// </summary>
        public PPS.Planung.Technologien.Technologie ProduzierteTechnologie
        {
            get;
            set;
        }

        public int ID { get; }

        /// <summary>
        /// Written by CreateFertigungsauftrag with the ID of the order it saved, so the proposal
        /// can be traced to its order.
        /// </summary>
        public int FaID { get; set; }

        public int InterneID { get; set; }

        /// <summary>
        /// Kunde
        /// </summary>
        public WaWi.Geschäftspartner.Geschäftspartner Kunde { get; }

        /// <summary>
        /// May be null. CreateFertigungsauftrag replaces a null with zero in the unit of the
        /// technology's lot size, unless ZusatzMenge is null as well, which is rejected.
        /// </summary>
        public WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit ProduzierendeMenge { get; set; }

        /// <summary>
        /// May be null. CreateFertigungsauftrag replaces a null with zero in the unit of
        /// ProduzierendeMenge, so both quantities share one unit.
        /// </summary>
        public WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit ZusatzMenge { get; set; }

        /// <summary>
        /// Fertigungsvorschlagsart.
        /// </summary>
        public ProduktionvorschlagArt PVArt { get; set; }

        /// <summary>
        /// Bedarf, welche zu diesem Produktionsvorschlag führte.
        /// </summary>
        public ArtikelBestandsbedingung ArtikelBestandsbedingung { get; }

        /// <summary>
        /// Der Produktionsvorschlag kann erweitert werden bei neuen Zuordnungen
        /// </summary>
        public bool ExtendsVorschlag { get; set; } = false;

        /// <summary>
        /// Lieferdatum des Fertigungsvorschlages.
        /// </summary>
        public ZephirDate Angebotsfrist { get; set; }

        /// <summary>
        /// Lieferdatum des Fertigungsvorschlages.
        /// </summary>
        public ZephirDate Lieferfrist { get; set; }

        /// <summary>
        /// Starts from the constructor argument. Outside offer mode it is overwritten whenever
        /// merged demand brings an earlier future delivery date. It is copied to the order as
        /// IstLieferterminFix.
        /// </summary>
        public bool IstLieferfristFix { get; set; }

        /// <summary>
        /// Produzierter Bestand
        /// </summary>
        public decimal Produziert { get; set; } = 0;

        /// <summary>
        /// Menge die in Produktionsvorschlägen verfügt wurde
        /// </summary>
        public decimal Verfügt { get; set; } = 0;

        /// <summary>
        /// Grösse der normalen Losgrösse innerhalb des Bestandes
        /// </summary>
        public decimal NormBestand { get; set; } = 0;

        /// <summary>
        /// Bestandsmenge
        /// </summary>
        public decimal Bestand { get; set; } = 0;

        /// <summary>
        /// Kleinste noch zu fertigende Menge, wird diese unterschritten wird der Produktionsvorschlag erweitert.
        /// </summary>
        public decimal MinBestand { get; set; } = 0;

        /// <summary>
        /// Grösste fertigbare Menge, bei überschreiten erfolgt neuer Produktionsvorschlag.
        /// </summary>
        public decimal MaxBestand { get; set; } = 0;

        /// <summary>
        /// Fertigungauftrag, der Änderungsauftrag des Produktionsvorschlages
        /// </summary>
        public Fertigungsauftrag ÄnderungsAuftrag { get; set; }

        /// <summary>
        /// Bemerkungen zum Produktionsvorschlag
        /// </summary>
        public string Bemerkungen { get; set; } = null;

        /// <summary>
        /// Lager, welchem dieser Artilkel zugeordnet ist.
        /// </summary>
        public WaWi.Artikel.Lagerverwaltung.LagerPlatz Lager { get; set; }
        /// <summary>
        /// Filled by the Artikel setter only when a non-null variant is assigned. Otherwise it
        /// keeps whatever value it had before.
        /// </summary>
        public string Artikelnummer { get; set; }
        public string Bez1 { get; set; }
        public string Bez2 { get; set; }
        /// <summary>
        /// Key for the lazy load in Artikel. The Artikel setter keeps it in step with the cached
        /// object.
        /// </summary>
        public int ArtikelID { get; set; }

        public Variante Artikel
        {
            get
            {
                // Loads only when the ID is valid and nothing is cached yet. Once a variant is
                // cached, changing ArtikelID directly still returns the cached object.
                if (ArtikelID.IsValidID() && artikel == null)
                {
                    artikel = Variante.Load(ArtikelID);
                }

                return artikel;
            }
            set
            {
                // A null value also passes through here and clears the cache. Artikelnummer is
                // left untouched in that case.
                ArtikelID = value.GetNullSafeID();
                artikel = value;

                if (value != null)
                {
                    this.Artikelnummer = value.Artikelnummer;
                }
            }
        }

        /// <summary>
        /// Created with one entry by each constructor and only appended to afterwards.
        /// CreateFertigungsauftrag hands this same list to the order as its
        /// BelegZuordnungCollection.
        /// </summary>
        public List<BelegZuordnung> BelegZuordnungen { get; }

        /// <summary>
        /// Constructor 2
        /// </summary>
        /// <param name="ArtikelBestandsbedingung"></param>
        /// <param name="Menge"></param>
        /// <param name="Zusatz"></param>
        public Produktionsvorschlag(ArtikelBestandsbedingung ArtikelBestandsbedingung,
            WertEinheit Menge, WertEinheit Zusatz, int BestellArtikelPositionID)
        {
            // Later used by CreateFertigungsauftrag to decide whether the position name replaces
            // the technology name.
            this.ArtikelBestandsbedingung = ArtikelBestandsbedingung;

            // The storage location is always the configured default, whatever the demand says.
            LagerEinrichtung LagerEinrichtung = LagerEinrichtung.GetEinrichtung();
            this.Lager = LagerEinrichtung.Standardlager;

            this.ProduzierendeMenge = Menge;
            this.Kunde = ArtikelBestandsbedingung.Geschäftspartner;
            // Goes through the Artikel setter, so ArtikelID and Artikelnummer are filled as well.
            this.Artikel = ArtikelBestandsbedingung.Artikel;

            // A technology is preset only for the default variant. For any other variant it stays
            // null, and CreateFertigungsauftrag derives a copy from the base article's default
            // variant.
            if (ArtikelBestandsbedingung.Artikel.IsDefault)
            {
                this.ProduzierteTechnologie = new Technologie(ArtikelBestandsbedingung.Artikel.TechnologieID);
            }

            this.ZusatzMenge = Zusatz;

            //-- Lieferfrist
            if (ArtikelBestandsbedingung.Lieferfrist2 == null)
            {
                // Only one date is known, so it becomes the delivery date and the proposal stays
                // in delivery mode.
                this.Lieferfrist = ArtikelBestandsbedingung.Lieferfrist;
            }
            else
            {
                // With two dates, the first is treated as the offer deadline and the second as the
                // delivery date. The proposal switches to offer mode for later merges.
                this.Angebotsfrist = ArtikelBestandsbedingung.Lieferfrist;
                this.Lieferfrist = ArtikelBestandsbedingung.Lieferfrist2;
                this.isAngebot = true;
            }
            this.IstLieferfristFix = ArtikelBestandsbedingung.IstFix;

            //-- Belegzuordnungen --
            this.BelegZuordnungen = new List<BelegZuordnung>();
            // Three cases lead to three kinds of assignment. A document with no business partner
            // gets zero partner fields and an empty name. A document with a partner gets the
            // partner's data and status NichtBegonnen. Demand without a document gets document
            // number and ID zero.
            if (ArtikelBestandsbedingung.BelegID != 0)
            {
                if (ArtikelBestandsbedingung.Geschäftspartner == null)
                {
                    BelegZuordnungen.Add(new BelegZuordnung(BestellArtikelPositionID,
                                                            Menge,
                                                            Zusatz,
                                                            ArtikelBestandsbedingung.Beleg.BelegNummer,
                                                            ArtikelBestandsbedingung.Beleg.ID,
                                                            ArtikelBestandsbedingung.Artikel.ID,
                                                            0,
                                                            0,
                                                            "",
                                                            0,
                                                            ArtikelBestandsbedingung.Lieferfrist));
                }
                else
                {
                    BelegZuordnungen.Add(new BelegZuordnung(BestellArtikelPositionID,
                                                            Menge,
                                                            Zusatz,
                                                            ArtikelBestandsbedingung.Beleg.BelegNummer,
                                                            ArtikelBestandsbedingung.Beleg.ID,
                                                            ArtikelBestandsbedingung.Artikel.ID,
                                                            ArtikelBestandsbedingung.Geschäftspartner.ID,
                                                            ArtikelBestandsbedingung.Geschäftspartner.Nummer,
                                                            ArtikelBestandsbedingung.Geschäftspartner.FirmBez1,
                                                            EFertigungsstatus.NichtBegonnen,
                                                            ArtikelBestandsbedingung.Lieferfrist));
                }
            }
            else
            {
                // Because its document number is 0, CreateFertigungsauftrag does not count this
                // entry as a customer link.
                BelegZuordnungen.Add(new BelegZuordnung(BestellArtikelPositionID,
                                                        Menge,
                                                        Zusatz,
                                                        0,
                                                        0,
                                                        ArtikelBestandsbedingung.Artikel.ID,
                                                        0,
                                                        0,
                                                        "",
                                                        0,
                                                        ArtikelBestandsbedingung.Lieferfrist));

            }
        }

        /// <summary>
        /// Konstruktor 1
        /// </summary>
        /// <param name="Menge"></param>
        /// <param name="GewTechnologie"></param>
        /// <param name="VariantenID"></param>
        /// <param name="Kunde"></param>
        /// <param name="Lieferfrist"></param>
        public Produktionsvorschlag(Technologie GewTechnologie, int VariantenID,
            WertEinheit Menge, IBeleg Beleg, Geschäftspartner Kunde, ZephirDate Lieferfrist,
            ZephirDate Lieferfrist2, bool IstFix, int BestellArtikelPositionID)
        {
            // As in the other constructor, the storage location comes from the storage settings.
            LagerEinrichtung LagerEinrichtung = LagerEinrichtung.GetEinrichtung();
            this.Lager = LagerEinrichtung.Standardlager;
            // The technology is taken as given. Artikel is not set here, so ArtikelID stays at its
            // default.
            this.ProduzierteTechnologie = GewTechnologie;
            this.ProduzierendeMenge = Menge;
            this.Kunde = Kunde;

            //-- Belegzuordnungen --
            this.BelegZuordnungen = new List<BelegZuordnung>();

            // Same date rule as the other constructor: one date is the delivery date, and two
            // dates mean offer deadline plus delivery date and switch on offer mode.
            if (Lieferfrist2 == null)
            {
                this.Lieferfrist = Lieferfrist;
            }
            else
            {
                this.Angebotsfrist = Lieferfrist;
                this.Lieferfrist = Lieferfrist2;
                this.isAngebot = true;
            }
            this.IstLieferfristFix = IstFix;

            // The single assignment has no extra quantity (null) and carries the first date, even
            // when Lieferfrist2 is set. Beleg and Kunde are dereferenced, so both must be non-null
            // here.
            BelegZuordnungen.Add(new BelegZuordnung(BestellArtikelPositionID,
                                                    Menge,
                                                    null,
                                                    Beleg.BelegNummer,
                                                    Beleg.ID,
                                                    VariantenID,
                                                    Kunde.ID,
                                                    Kunde.Nummer,
                                                    Kunde.FirmBez1,
                                                    EFertigungsstatus.NichtBegonnen,
                                                    Lieferfrist));
        }

        /// <summary>
        /// fügt eine Belegzuordnung zum Produktionsvorschlag hinzu
        /// </summary>
        /// <param name="Bed"></param>
        public void AddBelegZuordungForProduktionsvorschlag(ArtikelBestandsbedingung Bed, WertEinheit Menge, WertEinheit Mengezusatz, int BestellArtikelPositionID)
        {
            //-- Lieferfrist überprüfen und ggf. ersetzen / erstmalige zuordnung / Fixierungs-Flag überschreiben
            if (this.isAngebot)
            {
                // Only dates in the future are considered, and the earliest one wins. Example:
                // with a current Angebotsfrist on the 10th, a future demand date on the 5th
                // replaces it, one on the 20th is ignored, and a past date is ignored as well.
                if (Bed.Lieferfrist != null)
                {
                    if (Bed.Lieferfrist.Datum > DateTime.Now)
                    {
                        if ((this.Angebotsfrist == null || this.Angebotsfrist.Datum > Bed.Lieferfrist.Datum))
                        {
                            // A new ZephirDate is created from the date value instead of sharing
                            // the demand's object.
                            this.Angebotsfrist = new ZephirDate(Bed.Lieferfrist.Datum);
                        }
                    }
                }
            }
            else
            {
                if (Bed.Lieferfrist != null)
                {
                    if (Bed.Lieferfrist.Datum > DateTime.Now)
                    {
                        if ((this.Lieferfrist == null || this.Lieferfrist.Datum > Bed.Lieferfrist.Datum))
                        {
                            this.Lieferfrist = new ZephirDate(Bed.Lieferfrist.Datum);
                            // The fix flag follows whichever demand supplied the winning date. In
                            // offer mode the flag is never changed here.
                            this.IstLieferfristFix = Bed.IstFix;
                        }
                    }
                }
            }

            //-- Liste testen 
            if (this.BelegZuordnungen != null)
            {
              

                // Same three-way choice as in the stock-condition constructor: document without
                // partner, document with partner, or no document.
                if (Bed.BelegID != 0)
                {
                    if (Bed.Geschäftspartner == null)
                    {
                        BelegZuordnungen.Add(new BelegZuordnung(BestellArtikelPositionID,
                                                                Menge,
                                                                Mengezusatz,
                                                                Bed.Beleg.BelegNummer,
                                                                Bed.Beleg.ID,
                                                                Bed.Artikel.ID,
                                                                0,
                                                                0,
                                                                "",
                                                                0,
                                                                Bed.Lieferfrist));
                    }
                    else
                    {
                        BelegZuordnungen.Add(new BelegZuordnung(BestellArtikelPositionID,
                                                                Menge,
                                                                Mengezusatz,
                                                                Bed.Beleg.BelegNummer,
                                                                Bed.Beleg.ID,
                                                                Bed.Artikel.ID,
                                                                Bed.Geschäftspartner.ID,
                                                                Bed.Geschäftspartner.Nummer,
                                                                Bed.Geschäftspartner.FirmBez1,
                                                                EFertigungsstatus.NichtBegonnen,
                                                                Bed.Lieferfrist));
                    }
                }
                else
                {
                    BelegZuordnungen.Add(new BelegZuordnung(BestellArtikelPositionID,
                                                            Menge,
                                                            Mengezusatz,
                                                            0,
                                                            0,
                                                            Bed.Artikel.ID,
                                                            0,
                                                            0,
                                                            "",
                                                            0,
                                                            Bed.Lieferfrist));
                }
            }
        }

        /// <summary>
        /// Erstellt aus einem Produktionsvorschlag einen Fertigungsauftrag
        /// </summary>
        public Fertigungsauftrag CreateFertigungsauftrag(FertigungsauftragTyp Typ, bool AllowPositionsnameStattArtikelname = true)
        {
            // Every failure, including validation errors and a cancelled dialog, is passed to
            // SendException and makes the method return null instead of throwing.
            try
            {
                Fertigungsauftrag auftrag = null;
                // Stays true when the proposal already had a technology. It is set to false when a
                // copy is made below, and it is passed to the chooser dialog.
                bool neueTechnologie = true;

                if (this.ProduzierteTechnologie == null)
                {
                    // With no technology preset, the technology of the base article's default
                    // variant is loaded as a template.
                    Technologie technologie = new Technologie(this.Artikel.BasisArtikel.DefaultVariante.TechnologieID);

                    // The template is copied for this article only for a non-default variant whose
                    // template has positions. Every other case is reported as an article without a
                    // technology.
                    if (!this.Artikel.IsDefault && technologie.Positioncollection.Count > 0)
                    {
                        this.ProduzierteTechnologie = technologie.CopyForAuftrag(this.Artikel);
                        neueTechnologie = false;
                    }
                    else
                    {
                        throw new ApplicationException(Translate("Der Artikel '{0}-{1}' hat keine Technologie.", this.Artikel.Nummer, this.Artikel.Bezeichnung));
                    }
                }
                else if (this.ProduzierteTechnologie.Positioncollection.Count == 0)
                {
                    // A preset technology with an empty position list cannot produce an order.
                    throw new ApplicationException(Translate("Die Technologie '{0} - {1}' hat keine Positionen.\r\n" +
                                                                 "Fertigungsauftrag kann nicht erstellt werden.", this.ProduzierteTechnologie.TechnologieNummer, this.ProduzierteTechnologie.Bezeichnung));
                }

                // Applies to both preset and copied technologies. Anything not Zertifiziert is
                // rejected before the dialog opens.
                if (this.ProduzierteTechnologie.Status != TechnologieStatus.Zertifiziert)
                {
                    throw new ApplicationException(Translate("Die Technologie zur Herstellung des Produktionsartikels ist nicht zertifiziert!"));
                }

                // At least one of the two quantities must be present. The missing one is then
                // filled with zero below.
                if (this.ProduzierendeMenge == null && this.ZusatzMenge == null)
                {
                    throw new ApplicationException(Translate("Es muss wenigstens eine Menge für den zu fertigenden Auftrag angegeben werden!"));
                }

                // Zero is expressed in the current unit of the technology's lot size.
                if (this.ProduzierendeMenge == null)
                {
                    this.ProduzierendeMenge = new WertEinheit(0, this.ProduzierteTechnologie.Losgröße.AktEinheit);
                }

                if (this.ZusatzMenge == null)
                {
                    // Uses the unit of ProduzierendeMenge, which is already guaranteed to be
                    // non-null at this point.
                    this.ZusatzMenge = new WertEinheit(0, this.ProduzierendeMenge.AktEinheit);
                }

                // The dialog is disposed by the using block, whether the order is built or an
                // exception is thrown.
                using (ITechnologieChoozerDialog fakdial = Daten.Pps.VerweisManager.Instanz.GetTechnologieChoozerDialog(this.ProduzierteTechnologie, neueTechnologie))
                {
                    if (fakdial.ShowDialog() != DialogResult.OK)
                    {
                        // On cancel, the dialog's technology is deleted before aborting.
                        fakdial.Technologie.Delete();

                        throw new ApplicationException(Sprachtools.S_Abbruch_durch_Benutzer);
                    }

                        // Saves the four static cache flags so the finally block can restore each
                        // one to the exact flag it came from.
                        Boolean tmpCacheDataFromDB_Arbeitsgänge = PPS.Planung.Arbeitsgänge.Arbeitsgang.CacheDataFromDB_Arbeitsgänge;
                        Boolean tmpCacheDataFromDB_Artikel = PPS.Ressourcen.RessourcenFactory.CacheDataFromDB;
                        Boolean tmpCacheDataFromDB_Ressource = WaWi.Artikel.Artikelstamm.Variante.CacheDataFromDB;
                        Boolean tmpCacheDataFromDB_Lieferant = WaWi.Geschäftspartner.Lieferant.CacheDataFromDB_Lieferanten;
     

                        // The caches are switched on only while the order and its sub-orders are
                        // built, and switched back afterwards.
                        PPS.Planung.Arbeitsgänge.Arbeitsgang.CacheDataFromDB_Arbeitsgänge = true;
                        WaWi.Artikel.Artikelstamm.Variante.CacheDataFromDB = true;
                        PPS.Ressourcen.RessourcenFactory.CacheDataFromDB = true;
                        WaWi.Geschäftspartner.Lieferant.CacheDataFromDB_Lieferanten = true;

                        // The technology's name is replaced by the document position's name, or an
                        // empty string, only when the caller allows it, the proposal came from a
                        // stock condition, and the PPS settings ask for it.
                        if (AllowPositionsnameStattArtikelname && this.ArtikelBestandsbedingung != null && PPSEinrichtung.GetEinrichtung().IsPositionsnameStattArtikelname)
                        {
                            fakdial.Technologie.Bezeichnung = this.ArtikelBestandsbedingung.BelegPosBezeichnung ?? "";
                        }

                        try
                        {
                            Fertigungsauftrag a = new Fertigungsauftrag();
                            // The original technology always comes from the base article's default
                            // variant, even when a preset or copied technology is produced.
                            a.OriginalTechnologieID = this.Artikel.BasisArtikel.DefaultVariante.TechnologieID;  //-- Artikel dieser Variante wird produziert 
                            a.Technologie = fakdial.Technologie;
                            a.Werkbereich = fakdial.Technologie.Werkbereich;
                            a.WerkbereichID = fakdial.Technologie.WerkbereichID;
                            a.RestriktiveBDE = fakdial.Technologie.RestriktiveBDE;

                            a.AusschussStrategie = a.Technologie.AusschussStrategie;
                            a.Sollmenge = this.ProduzierendeMenge;
                            a.Zusatzmenge = this.ZusatzMenge;
                            a.IstLieferterminFix = this.IstLieferfristFix;
                            a.Bearbeiter = User.Current;
                            // The proposal's own list is assigned, not a copy, so both refer to
                            // the same collection.
                            a.BelegZuordnungCollection = this.BelegZuordnungen;
                            a.Druckoptionen = PPSEinrichtung.GetEinrichtung().FAPrintOptions.ID;

                            // Opens a progress display that the finally block always closes.
                            Daten.VerweisManager.Instanz.StartProgressbar_OBSOLETE(null, Translate("Fertigungsauftrag {0} wird erstellt...", a.VolleNummer));

                            //-- Hier wird die Auftragslistung geändert
                            Boolean hatBelegZuordnung = false;
                            // A single assignment with a nonzero document number is enough.
                            // Example: one entry without a document (0) plus one with a document
                            // number makes the order a Kundenauftrag, while only zero entries make
                            // it a Lagerauftrag.
                            foreach (BelegZuordnung bz in this.BelegZuordnungen)
                            {
                                if (bz.BelegNummer != 0)
                                {
                                    hatBelegZuordnung = true;
                                    break;
                                }
                            }

 
                            if(a.Technologie!=null)
                            {
                                // Copies the long and short descriptions from
                                // ProduzierteTechnologie into new MehrsprachenText objects on the
                                // dialog's technology.
                                a.Technologie.LangBeschreibung = new MehrsprachenText(this.ProduzierteTechnologie.LangBeschreibung);
                                a.Technologie.KurzBeschreibung = new MehrsprachenText(this.ProduzierteTechnologie.KurzBeschreibung);
                            }

                            a.Art = hatBelegZuordnung ? FertigungsauftragArt.Kundenauftrag : FertigungsauftragArt.Lagerauftrag;
                            // The requested end date is the delivery date, never the offer
                            // deadline.
                            a.WunschEnde = this.Lieferfrist;
                            a.ParentFaID = -1;
                            a.FertigungsauftragTyp = Typ;

                            // The technology is adopted into the order before its first save.
                            // Quantities are computed on the main position after that save, and
                            // sub-orders are created last.
                            a.TechnologieÜbernehmen();

                            a.Save(false, true, true, true);
                            a.MengenVerrechnen(a.HauptPosition, Fertigungsauftrag.NUR_POSITIONEN_SPEICHERN);

                            a.CreateUnteraufträge(false, false);
                            // Recorded only when everything above has succeeded.
                            this.FaID = a.ID;
                            auftrag = a;
                        }
                        finally
                        {
                            // Runs even on failure, so the progress display closes and the four
                            // cache flags regain their saved values.
                            Daten.VerweisManager.Instanz.DisposeProgressbar_OBSOLETE();

                            PPS.Planung.Arbeitsgänge.Arbeitsgang.CacheDataFromDB_Arbeitsgänge = tmpCacheDataFromDB_Arbeitsgänge;
                            PPS.Ressourcen.RessourcenFactory.CacheDataFromDB = tmpCacheDataFromDB_Artikel;
                            WaWi.Artikel.Artikelstamm.Variante.CacheDataFromDB = tmpCacheDataFromDB_Ressource;
                            WaWi.Geschäftspartner.Lieferant.CacheDataFromDB_Lieferanten = tmpCacheDataFromDB_Lieferant;
                     
                        }
                }

                // Saves the order once more with default arguments after the sub-orders exist. If
                // building failed, the catch block is reached and this save never runs.
                auftrag.Save();

                return auftrag;
            }
            catch (Exception ex)
            {
                // Reports the exception centrally, and the caller receives null instead.
                Daten.VerweisManager.SendException(ex);
                return null;
            }
        }
    }
}
