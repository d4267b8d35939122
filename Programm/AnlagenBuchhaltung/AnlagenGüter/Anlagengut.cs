/*
 * Represents one fixed asset row of the Anlagegut table. It loads the asset by ID or inventory
 * number, holds its purchase, usage and depreciation data, and writes it back in a transaction
 * together with its picture blob. Related AbZuschreibung and AnlageTeil rows are read on first
 * access and then cached for the life of the object, so later database changes are not seen.
 * GetAbschreibungsMethode and GetAfaSatz derive the method and rate for a booking year, and Save
 * checks the stored degressive rate against caps that depend on the start date. Save inserts new
 * objects, which then receive their generated ID; it updates loaded ones in place. Delete removes
 * dependent rows before the asset row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using AnlagenBuchhaltung.AbZuschreibungen;
using AnlagenBuchhaltung.AnlageTeile;
using AnlagenBuchhaltung.Kategorien;
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Geschäftspartner;
using WindowsControlLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;


namespace AnlagenBuchhaltung.AnlagenGüter {
    public class Anlagengut : DatabaseLibrary.IDatabaseRow, IDatensatz, ILockableDatensatz
    {
        private AnlagenKategorie kategorie;
        private NutzerTyp nutzerTyp;
        private AbschreibungsMethode abschreibungsMethode;
        private Lieferant lieferant;
        private User user;
        private DbConnection dbConn;

        /// <summary>
        /// Starting running number for new inventory numbers, placed after the KategorieNr and a
        /// dot. SortByDate also uses it as the multiplier for the day of year.
        /// </summary>
        const int fortlfd = 10000;

        /// <summary>
        /// Cache behind AbZuschreibungen. It stays null until the first read, and SortByDate needs
        /// it filled.
        /// </summary>
        private List<AbZuschreibung> abZuschreibung;

        private IList bestandteile;
        private IList veränderungen;
        /// <summary>
        /// Cache behind Veränderungen. The setter also copies the assigned list into veränderungen.
        /// </summary>
        private IList veränderungenAkListe;

        private ZephirDate dateAbschreibung;
        private ZephirDate dateBaubeginn;
        private ZephirDate dateBauende;
        private ZephirDate dateKaufdatum;
        private ZephirDate dateVerkaufsdatum;

        /// <summary>
        /// Every read of EndeAbschreibung overwrites this, so a value assigned through the setter
        /// or by Load lasts only until the next read.
        /// </summary>
        private DateTime endeAbschreibung;
        private ZephirDate vollabgangDatum;

        private bool bErinnerungswert;
        private bool deleted = false;
        private bool direkteAbschr;
        private bool isnew;
        private bool kalkulatorisch;
        private bool modified = false;

        /// <summary>
        /// The array last read from or written to the database. SaveAnlagegutBild compares it with
        /// imageData by reference to decide whether to write.
        /// </summary>
        private byte[] oldImageData;
        private byte[] imageData;

        private decimal abschreibungsbetrag;
        /// <summary>
        /// Degressive rate as a percentage, such as 20 for 20 %. Assign it through AfaSatzDegressiv
        /// or AfaSatzFaktorDegressiv so that afaSatzF stays in step.
        /// </summary>
        public decimal afaSatz;
        /// <summary>
        /// The same rate as a fraction, 0.2 for 20 %.
        /// </summary>
        private decimal afaSatzF;
        private decimal ank;
        private decimal anschaffungskosten;
        private decimal buchwert;
        private decimal einkaufspreis;
        private decimal gesamtleistung;
        private decimal leistungImJahr;
        private decimal preisnachlass;
        private decimal restwert;
        private decimal schrottwert;
        private decimal verkaufspreis;
        private decimal vollabgangWert;
        private decimal wiederbeschaffungswert;

        private int anlagegutID;
        private int arbeitsplatzID;
        private int lieferantID;
        private int nutzerID;
        private int nutzungsdauer;
        private int nutzungsdauerKalkulatorisch;
        private int standortID;
        private int versionHash;
        /// <summary>
        /// Booking year from which a degressive asset is treated as linear; 0 means there is no
        /// switch.
        /// </summary>
        private int wechselJahrDegNachLin;

        /// <summary>
        /// Multipliers for the linear rate and caps in percent for the degressive rate. GetAfaSatz
        /// picks them by booking year, Save by depreciation start.
        /// </summary>
        public const int DegressivAfaFaktorAb2006 = 3;

        public const decimal DegressivAfaFaktorAb2009 = 2.5m;

        public const int DegressivAfaFaktorBis2005 = 2;

        public const int MaxDegressivAfaAb2006 = 30;

        public const int MaxDegressivAfaAb2009 = 25;

        public const int MaxDegressivAfaBis2005 = 20;

        private string aBemerkung = "";
        private string aBezeichnung = "";
        private string aNutzer = "";
        private string aStandort = "";
        private string aInventarNr = "";
        private string belegNr = "";
        private string notizen = "";
        private string raum = "";
        private string seriennummer = "";

        /// <summary>
        /// Builds an unsaved asset dated today by the database clock, with linear depreciation.
        /// IsNew is true, so Save inserts it.
        /// </summary>
        public Anlagengut() {
            this.dbConn = DbConnection.Current;
            this.anlagegutID = 0;
            this.isnew = true;

            dateKaufdatum = new ZephirDate(DbConnection.Current.GetDate());
            // dateAbschreibung references the same ZephirDate object as dateKaufdatum.
            dateAbschreibung = dateKaufdatum;
            AbschreibungsMethode = AbschreibungsMethode.linear;
        }

        /// <summary>
        /// Loads the row with the given ID. With ID 0 nothing is read, every field keeps its
        /// default and IsNew stays false; the static Load also returns such an object for an
        /// unknown number.
        /// </summary>
        public Anlagengut(int ID) {
            this.user = User.Current;
            this.dbConn = DbConnection.Current;

            if (ID != 0) Load(ID);
        }

        /// <summary>
        /// Copy for a new asset. It takes over category, description, price, date and depreciation
        /// values from Original but draws a fresh inventory number, so Original.Kategorie must not
        /// be null. ID stays 0 and IsNew ends true, so Save inserts a new row.
        /// </summary>
        public Anlagengut(Anlagengut Original) {
            this.dbConn = DbConnection.Current;
            this.anlagegutID = 0;
            this.kategorie = Original.Kategorie;
            this.InventarNr = this.InventarNr_Bestimmen(Original.Kategorie);
            this.aBezeichnung = Original.Bezeichnung;
            this.standortID = Original.StandortID;
            this.arbeitsplatzID = Original.ArbeitsplatzID;
            this.aNutzer = Original.Nutzer;
            this.nutzerID = Original.NutzerID;
            this.nutzerTyp = Original.nutzerTyp;
            this.aBemerkung = Original.Bemerkung;
            this.einkaufspreis = Original.Einkaufspreis;
            this.ank = Original.Anschaffungsnebenkosten;
            this.preisnachlass = Original.Preisnachlass;
            this.verkaufspreis = Original.Verkaufspreis;
            this.dateKaufdatum = Original.dateKaufdatum;
            this.dateVerkaufsdatum = Original.dateVerkaufsdatum;
            this.nutzungsdauer = Original.Nutzungsdauer;
            this.dateBaubeginn = Original.dateBaubeginn;
            this.dateBauende = Original.dateBauende;
            this.bErinnerungswert = Original.bErinnerungswert;
            this.BelegNr = Original.BelegNr;
            this.versionHash = Original.VersionHash;
            this.dateAbschreibung = Original.dateAbschreibung;

            // Assigned through the property so that the fraction afaSatzF is set as well.
            this.AfaSatzDegressiv = Original.afaSatz;
            this.abschreibungsbetrag = Original.abschreibungsbetrag;
            this.buchwert = Original.buchwert;
            this.abschreibungsMethode = Original.abschreibungsMethode;
            this.restwert = Original.restwert;
            this.gesamtleistung = Original.gesamtleistung;
            this.leistungImJahr = Original.LeistungImJahr;
            this.direkteAbschr = Original.direkteAbschr;


            // Neither image field is assigned in this constructor, so both are null and this call
            // writes nothing.
            SaveAnlagegutBild();
            this.isnew = true;
        }

        public Lieferant Lieferant {
            get {
                // The Lieferant object is built from lieferantID on the first read and then
                // cached; an invalid ID leaves it null.
                if (lieferant == null && DatensatzToolkit.IsValidID(lieferantID)) {
                    lieferant = new Lieferant(lieferantID);
                }
                return lieferant;
            }
            set {
                lieferant = value;
                lieferantID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        public AbschreibungsMethode AbschreibungsMethode {
            get { return abschreibungsMethode; }
            set { abschreibungsMethode = value; }
        }

        public NutzerTyp NutzerTyp {
            get { return nutzerTyp; }
            set { nutzerTyp = value; }
        }

        public AnlagenKategorie Kategorie {
            get { return kategorie; }
            set { kategorie = value; }
        }

        /// <summary>
        /// Depreciation starts at the construction end date when one is set, otherwise at the
        /// purchase date, with the time part dropped. Without a Bauende, DateKaufdatum must not be
        /// null.
        /// </summary>
        public DateTime BeginnAbschreibung {
            get {
                if (DateBauende != null) {
                    return DateBauende.Datum.Date;
                } else {
                    return DateKaufdatum.Datum.Date;
                }
            }
        }

        public ZephirDate DateBaubeginn {
            get { return dateBaubeginn; }
            set { dateBaubeginn = value; }
        }

        public ZephirDate DateBauende {
            get { return dateBauende; }
            set { dateBauende = value; }
        }

        public ZephirDate DateKaufdatum {
            get { return dateKaufdatum; }
            set { dateKaufdatum = value; }
        }

        public ZephirDate DateVerkaufsdatum {
            get { return dateVerkaufsdatum; }
            set { dateVerkaufsdatum = value; }
        }

        /// <summary>
        /// Last month of depreciation: the start moved forward by Nutzungsdauer years minus one
        /// month. A start of 15.03.2010 with Nutzungsdauer 5 moves 59 months to 15.02.2015. With
        /// Nutzungsdauer 0 the result lies one month before the start.
        /// </summary>
        public DateTime EndeAbschreibung {
            get {
                DateTime end = BeginnAbschreibung.AddMonths((nutzungsdauer * 12) - 1);
                endeAbschreibung = end;
                return endeAbschreibung;
            }
            set { endeAbschreibung = value; }
        }

        public DateTime KaufDatum { get { return dateKaufdatum.Datum; } }

        public ZephirDate VollabgangDatum {
            get { return vollabgangDatum; }
            set { vollabgangDatum = value; }
        }

        /// <summary>
        /// On first access, reads the IDs of this asset's AbZuschreibung rows ordered by date and
        /// builds one object per row. The list is then cached, so rows added elsewhere later are
        /// not included.
        /// </summary>
        public List<AbZuschreibung> AbZuschreibungen {
            get {
                if (abZuschreibung == null) {
                    abZuschreibung = new List<AbZuschreibung>();
                    foreach (string i in DbConnection.Current.getSingleColumn("SELECT abZuschreibungID FROM abZuschreibung WHERE anlagegutID = " + anlagegutID + " ORDER BY dateAbZuschreibung")) {
                        AbZuschreibung a = new AbZuschreibung(int.Parse(i));
                        abZuschreibung.Add(a);
                    }
                }
                return abZuschreibung;
            }
        }

        public IList Bestandteile {
            get {
                if (bestandteile == null) {
                    bestandteile = new ArrayList();
                    // Includes only parts whose change type is Bestandteil or Zugang, ordered by
                    // construction end or, when that is null, by purchase date.
                    foreach (string i in DbConnection.Current.getSingleColumn("SELECT AnlageTeileID FROM anlageTeile WHERE AnlagegutID = " + anlagegutID
                        + " AND ArtAkVeraenderungID IN (" + AkVeränderung.Bestandteil.ID + "," + AkVeränderung.Zugang.ID + ") ORDER BY COALESCE(dateBauende, dateKaufdatum)")) {
                        AnlageTeil a = new AnlageTeil(int.Parse(i));
                        bestandteile.Add(a);
                    }
                }
                return bestandteile;
            }
        }

        /// <summary>
        /// Every AnlageTeil row of the asset, whatever its change type, loaded once in the same
        /// order as Bestandteile. Assigning a list replaces the cache, and later reads return that
        /// list.
        /// </summary>
        public IList Veränderungen {
            get {
                if (veränderungenAkListe == null) {
                    veränderungenAkListe = new ArrayList();
                    string query = "SELECT AnlageTeileID FROM anlageTeile WHERE AnlagegutID =" + anlagegutID.ToString() + " ORDER BY COALESCE(dateBauende, dateKaufdatum)";

                    using (IDataReaderEx ra = DbConnection.Current.getResultReaderEx(query)) {
                        while (ra.Read()) {
                            AnlageTeil a = new AnlageTeil(ra.GetInt32("AnlageTeileID"));
                            veränderungenAkListe.Add(a);
                        }
                    }
                }
                return veränderungenAkListe;
            }
            set {
                veränderungenAkListe = value;
                veränderungen = value;
            }
        }

        public bool Deleted { get { return deleted; } }

        public bool DirekteAbschreibung {
            get { return direkteAbschr; }
            set { direkteAbschr = value; }
        }

        public bool Editiermodus { get { return false; } }

        public bool Erinnerungswert {
            get { return bErinnerungswert; }
            set { bErinnerungswert = value; }
        }

        public bool IsNew { get { return isnew; } }

        public bool Kalkulatorisch {
            get { return kalkulatorisch; }
            set { kalkulatorisch = value; }
        }

        /// <summary>
        /// Set only by SetModified; cleared by Discard and by a successful Save.
        /// </summary>
        public bool Modified { get { return modified; } }

        public byte[] ImageData {
            get { return imageData; }
            set { imageData = value; }
        }

        /// <summary>
        /// Percentage form: setting 25 stores 0.25 as the factor.
        /// </summary>
        public decimal AfaSatzDegressiv {
            get { return afaSatz; }
            set {
                afaSatz = value;
                afaSatzF = value / 100;
            }
        }

        /// <summary>
        /// Fraction form: setting 0.3 stores 30 as the percentage.
        /// </summary>
        public decimal AfaSatzFaktorDegressiv {
            get { return afaSatzF; }
            set {
                afaSatzF = value;
                afaSatz = value * 100;
            }
        }

        /// <summary>
        /// Last value computed by AnschaffungskostenBerechnen, not rounded. For a new asset it
        /// stays 0 until that method runs.
        /// </summary>
        public decimal Anschaffungskosten { get { return anschaffungskosten; } }

        public decimal Anschaffungsnebenkosten {
            get { return ank; }
            set { ank = value; }
        }

        public decimal Buchwert {
            get { return buchwert; }
            set { buchwert = value; }
        }

        public decimal Einkaufspreis {
            get { return einkaufspreis; }
            set { einkaufspreis = value; }
        }

        public decimal Gesamtleistung {
            get { return gesamtleistung; }
            set { gesamtleistung = value; }
        }

        public decimal LeistungImJahr {
            get { return leistungImJahr; }
            set { leistungImJahr = value; }
        }

        public decimal Preisnachlass {
            get { return preisnachlass; }
            set { preisnachlass = value; }
        }

        public decimal Restwert {
            get { return restwert; }
            set { restwert = value; }
        }

        public decimal Schrottwert {
            get { return schrottwert; }
            set { schrottwert = value; }
        }

        public decimal Verkaufspreis {
            get { return verkaufspreis; }
            set { verkaufspreis = value; }
        }

        public decimal Vollabgangwert {
            get { return vollabgangWert; }
            set { vollabgangWert = value; }
        }

        public decimal Wiederbeschaffungswert {
            get { return wiederbeschaffungswert; }
            set { wiederbeschaffungswert = value; }
        }

        public int ArbeitsplatzID {
            get { return arbeitsplatzID; }
            set { arbeitsplatzID = value; }
        }

        public int ID {
            get { return anlagegutID; }
            set { anlagegutID = value; }
        }

        public int NutzerID {
            get { return nutzerID; }
            set { nutzerID = value; }
        }

        public int Nutzungsdauer {
            get { return nutzungsdauer; }
            set { nutzungsdauer = value; }
        }

        public int NutzungsdauerKalkulatorisch {
            get { return nutzungsdauerKalkulatorisch; }
            set { nutzungsdauerKalkulatorisch = value; }
        }

        /// <summary>
        /// Nutzungsdauer is in years, so 5 gives 60.
        /// </summary>
        public int NutzungsdauerMonate {
            get { return nutzungsdauer * 12; }
        }

        public int StandortID {
            get { return standortID; }
            set { standortID = value; }
        }

        public int VersionHash {
            get { return versionHash; }
            set { versionHash = value; }
        }

        public int WechseljahrDegNachLin {
            get { return wechselJahrDegNachLin; }
            set { wechselJahrDegNachLin = value; }
        }

        public string BelegNr {
            get { return belegNr; }
            set { belegNr = value; }
        }

        public string Bemerkung {
            get { return aBemerkung; }
            set { aBemerkung = value; }
        }

        public string Bezeichnung {
            get { return aBezeichnung; }
            set { aBezeichnung = value; }
        }

        public string InventarNr {
            get { return aInventarNr; }
            set { aInventarNr = value; }
        }

        public string Notizen {
            get { return notizen; }
            set { notizen = value; }
        }

        public string Nutzer {
            get { return aNutzer; }
            set { aNutzer = value; }
        }

        public string Raum {
            get { return raum; }
            set { raum = value; }
        }

        public string Seriennummer {
            get { return seriennummer; }
            set { seriennummer = value; }
        }

        public string Standort {
            get { return aStandort; }
            set { aStandort = value; }
        }

        /// <summary>
        /// Purchase price plus incidental costs minus discount, e.g. 1000 + 50 - 20 = 1030. The
        /// field keeps the unrounded sum, which Save writes; only the return value goes through
        /// FMath.Round.
        /// </summary>
        public decimal AnschaffungskostenBerechnen() {
            anschaffungskosten = this.Einkaufspreis + this.Anschaffungsnebenkosten - this.Preisnachlass;
            return FMath.Round(anschaffungskosten);
        }

        /// <summary>
        /// Removes the asset in one transaction: each AbZuschreibung, then all AnlageTeile rows,
        /// then the picture, and last the Anlagegut row. Only ApplicationException is caught; it
        /// rolls back and leaves Deleted false.
        /// </summary>
        public void Delete() {
            dbConn.BeginTransaction_OBSOLETE();
            // Always returns false, and the result is not used here.
            QueryEditmode();
            try {
                // Goes through the property, so the related rows are loaded first if they were not
                // read yet.
                foreach (AbZuschreibung i in this.AbZuschreibungen) {
                    i.Delete();
                }

                dbConn.DeleteMultipleRows("AnlageTeile", "AnlagegutID = " + this.ID);

                dbConn.DeleteRow("AnlagegutBild", "AnlagegutID = " + this.ID);
                dbConn.DeleteRow("Anlagegut", "AnlagegutID = " + this.ID);
                dbConn.Commit_OBSOLETE();
                deleted = true;
            } catch (System.ApplicationException) {
                dbConn.Rollback_OBSOLETE();
                deleted = false;
            }
        }

        /// <summary>
        /// Both GWG methods apply in every year. Otherwise a positive WechseljahrDegNachLin splits
        /// the life, whatever the stored method: with 2012, the year 2011 gives degressiv and 2012
        /// onward gives linear. Without a switch year the stored method is returned.
        /// </summary>
        public AbschreibungsMethode GetAbschreibungsMethode(int Jahr) {
            if (this.AbschreibungsMethode == AbschreibungsMethode.SofortabschreibungGWG) {
                return AbschreibungsMethode.SofortabschreibungGWG;
            }

            if (this.AbschreibungsMethode == AbschreibungsMethode.AbschreibungGWGseit2008) {
                return AbschreibungsMethode.AbschreibungGWGseit2008;
            }

            if (this.WechseljahrDegNachLin > 0) {
                if (Jahr < this.WechseljahrDegNachLin) {
                    return AbschreibungsMethode.degressiv;
                }

                return AbschreibungsMethode.linear;
            }

            return this.AbschreibungsMethode;
        }

        /// <summary>
        /// Gibt den für das angegebene Buchungsjahr gültigen Afa-Satz zurück. (Entspricht linearer AfA)
        /// </summary>
        /// <param name="Jahr">Buchungsjar für das der Afa-Satz ermittelt werden soll.</param>
        /// <returns>Aktueller Afa-Satz.</returns>
        public decimal GetAfaSatz(int Jahr) {
            AbschreibungsMethode afaMethode = GetAbschreibungsMethode(Jahr);
            // This is decimal division, so Nutzungsdauer 0 throws DivideByZeroException below
            // before any method is checked.
            decimal linearAfaSatz = 0;
            //Linearer Afa-Satz.
            linearAfaSatz = 100m / this.Nutzungsdauer;

            //Bis zum Jahr 2005
            //Um das maximal doppelte der linearen Afa – höchstens jedoch um 20 %.
            //Nach dem 01.01.2006
            // Um das maximal 3fache der linearen Afa – höchstens jedoch um 30 %
            //Nach dem 01.01.2009 angeschafft (BMFSchr.v. 13.05.2009)
            //Neu: Herabsetzung von 2,5-Fache auf 25% iStv. 25% statt 30%
            if (afaMethode == AbschreibungsMethode.degressiv) {
                // The degressive branch returns a fraction, while the linear branch returns a
                // percentage. With Nutzungsdauer 10: Jahr 2005 gives min(20, 20) / 100 = 0.2, Jahr
                // 2007 gives 0.3, Jahr 2010 gives 0.25. With Nutzungsdauer 5 and Jahr 2010 the cap
                // decides: min(50, 25) / 100 = 0.25.
                if (Jahr <= 2005) {
                    //Um das maximal doppelte der linearen Afa – höchstens jedoch um 20 %.
                    return (Math.Min(linearAfaSatz * 2, MaxDegressivAfaBis2005)) / 100;
                }

                // Booking years 2006 to 2008 share the threefold factor and the 30 % cap. The
                // choice rests on the year passed in, not on BeginnAbschreibung as in Save.
                if (Jahr <= 2008) {
                    // Um das maximal 3fache der linearen Afa – höchstens jedoch um 30 %
                    return (Math.Min(linearAfaSatz * DegressivAfaFaktorAb2006, MaxDegressivAfaAb2006)) / 100;
                }
                //Nach dem 01.01.2009 angeschafft (BMFSchr.v. 13.05.2009)
                //Herabsetzung von 2,5-Fache auf 25%
                return (Math.Min(linearAfaSatz * DegressivAfaFaktorAb2009, MaxDegressivAfaAb2009)) / 100;
            }

            // Both methods return 100 / Nutzungsdauer as a percentage, e.g. 20 for five years.
            if (afaMethode == AbschreibungsMethode.linear || afaMethode == AbschreibungsMethode.AbschreibungGWGseit2008) {
                return linearAfaSatz;
            }

            // Immediate write-off returns the full 100 % in one year.
            if (afaMethode == AbschreibungsMethode.SofortabschreibungGWG) {
                return 100m;
            }

            // Any other method, such as nachLeistung, gets 0.
            return 0m;
        }

        /// <summary>
        /// Bestimmt eine eindeutige InventarNr.
        /// </summary>
        public string InventarNr_Bestimmen(AnlagenKategorie kategorie)
        {
            // The candidate starts as KategorieNr, a dot and 10000, e.g. 3.10000.
            string I1 = kategorie.KategorieNr.ToString() + ".";
            string InventarNr = I1 + fortlfd.ToString();
            // All inventory numbers already used in this category, compared as strings.
            IList ii = DbConnection.Current.getSingleColumn("SELECT aInventarNr FROM anlagegut WHERE KategorieID =" + kategorie.ID.ToString());
            int z = 0;
            for (z = 0; z < ii.Count; z++) {
                // On a match the number goes up by 0.00001, and setting z to -1 makes the scan
                // restart at the first entry. The dot becomes a comma because double.Parse and
                // ToString use the current culture. Under a comma culture, 3.10000 is read as 3,1,
                // plus 0,00001 gives 3,10001, written back as 3.10001.
                if (ii[z].ToString() == InventarNr) {
                    InventarNr = InventarNr.Replace(".", ",");
                    InventarNr = (double.Parse(InventarNr) + 0.00001).ToString();
                    InventarNr = InventarNr.Replace(",", ".");
                    z = -1;
                }
            }
            return InventarNr;
        }

        public void LeaveEditmode() {
        }

        /// <summary>
        /// Fills the fields from the Anlagegut row and throws ApplicationException when no row
        /// matches. The dependent lists are not read here but on first access.
        /// </summary>
        private void Load(int ID) {
            if (this.dbConn != null) {
                string query = "Select * from Anlagegut where AnlagegutID =" + ID.ToString();

                using (IDataReaderEx dataReader = dbConn.getResultReaderEx(query)) {
                    if (!dataReader.Read()) throw new System.ApplicationException(Sprachtools.Translate("Anlagegut wurde nicht gefunden!"));

                    this.anlagegutID = ID;
                    // When the column is null, category ID 0 is passed on.
                    this.kategorie = new AnlagenKategorie(User.Current, dataReader.GetNullsafeInt("kategorieID", 0));
                    this.aInventarNr = dataReader.GetString("aInventarNr");
                    this.aBezeichnung = dataReader.GetString("aBezeichnung");
                    this.arbeitsplatzID = dataReader.GetNullsafeInt("ArbeitsplatzID", 0);
                    this.standortID = dataReader.GetNullsafeInt("StandortID", 0);
                    this.aNutzer = dataReader.GetString("aNutzer");
                    this.nutzerID = dataReader.GetNullsafeInt("NutzerID", 0);
                    this.nutzerTyp = NutzerTyp.GetByID(dataReader.GetInt32("NutzerTypID"));
                    this.aBemerkung = dataReader.GetString("aBemerkung");
                    this.raum = dataReader.GetString("aRaum");
                    this.einkaufspreis = dataReader.GetDecimal("fpEinkaufspreis");
                    this.ank = dataReader.GetDecimal("fpANK");
                    this.preisnachlass = dataReader.GetDecimal("fpPreisnachlass");
                    this.verkaufspreis = dataReader.GetDecimal("fpVerkaufspreis");
                    this.dateKaufdatum = dataReader.GetZephirDate("dateKaufdatum");
                    this.dateVerkaufsdatum = dataReader.GetZephirDate("dateVerkaufsdatum");
                    this.nutzungsdauer = dataReader.GetInt32("Nutzungsdauer");
                    this.dateBaubeginn = dataReader.GetZephirDate("dateBaubeginn");
                    this.dateBauende = dataReader.GetZephirDate("dateBauende");
                    this.bErinnerungswert = dataReader.GetBoolean("bErinnerungswert");
                    this.BelegNr = dataReader.GetString("BelegNr");
                    this.versionHash = dataReader.GetInt32("VersionHash");
                    this.dateAbschreibung = dataReader.GetZephirDate("dateAbschreibung");

                    // Set through the property so that the fraction is derived as well.
                    this.AfaSatzDegressiv = dataReader.GetDecimal("fpAfaSatz");
                    this.abschreibungsMethode = AbschreibungsMethode.GetByID(dataReader.GetInt32("AbschreibungsMethodeID"));
                    this.restwert = dataReader.GetDecimal("fpRestwert");
                    this.gesamtleistung = dataReader.GetDecimal("fpGesamtleistung");
                    this.leistungImJahr = dataReader.GetDecimal("fpLeistungImJahr");
                    this.direkteAbschr = dataReader.GetBoolean("bDirekteAbschr");
                    this.wechselJahrDegNachLin = dataReader.GetInt32("wechseljahrDegNachLin");

                    this.kalkulatorisch = dataReader.GetBoolean("bKalkulatorisch");
                    this.wiederbeschaffungswert = dataReader.GetDecimal("fpWiederbeschaffungswert");
                    this.schrottwert = dataReader.GetDecimal("fpSchrottwert");
                    this.nutzungsdauerKalkulatorisch = dataReader.GetInt32("NutzungsdauerKalkulatorisch");
                    this.lieferantID = dataReader.GetNullsafeInt("lieferantID", 0);
                    this.seriennummer = dataReader.GetString("aSeriennummer");
                    // The EndeAbschreibung getter overwrites this stored end date on its next
                    // read.
                    this.EndeAbschreibung = dataReader.GetDateTime("dateEndeAbschreibung");
                    this.Notizen = dataReader.GetString("aNotizen");
                    // The book value starts as the acquisition costs, so a loaded asset's Buchwert
                    // equals Anschaffungskosten until it is changed.
                    this.buchwert = AnschaffungskostenBerechnen();

                    this.LoadAnlagegutBild();
                }
            }

            // Runs even when dbConn is null; then all prices are 0 and the asset still counts as
            // not new.
            this.anschaffungskosten = this.AnschaffungskostenBerechnen();
            this.isnew = false;
        }

        /// <summary>
        /// Keeps oldImageData on the same array so that Save does not rewrite an unchanged picture.
        /// When no blob is found, imageData becomes null and oldImageData keeps its earlier value.
        /// </summary>
        private void LoadAnlagegutBild() {
            byte[] ImageData = dbConn.ReadBlob("AnlagegutBild", "blobAnlagegutBild", "AnlagegutID", ID);

            if (ImageData == null) {
                imageData = null;
            } else {
                imageData = ImageData;
                oldImageData = ImageData;
            }
        }

        /// <summary>
        /// Always returns false, and LeaveEditmode does nothing.
        /// </summary>
        public bool QueryEditmode() {
            return false;
        }

        /// <summary>
        /// Only clears the flag; no field values are reloaded.
        /// </summary>
        public void Discard() {
            modified = false;
        }

        /// <summary>
        /// First checks AfaSatzDegressiv against the caps for the year depreciation starts,
        /// whatever the method; these checks only send a message and never stop the save. The
        /// checks that follow throw ZephirIllegalOperationException and do stop it. After that the
        /// row is inserted or updated and the picture is written in one transaction.
        /// </summary>
        public void Save() {
            // Nutzungsdauer 0 throws DivideByZeroException here.
            decimal lin = 100m / Nutzungsdauer;
            DateTime datBeginn = BeginnAbschreibung;

            // Before 2006 the rate may be at most twice the linear rate and at most 20. Only the
            // first broken rule is reported.
            if (datBeginn < new DateTime(2006, 1, 1)) {
                if (AfaSatzDegressiv > lin * 2.0m) {
                    VerweisManager.SendMessage(Sprachtools.Translate("Bei degressiver Abschreibung für vor dem 01.01.2006 angeschafften Anlagegüter darf die Afa höchstens " +
                        "das doppelte der linearen Afa betragen."));
                }

                else if (AfaSatzDegressiv > MaxDegressivAfaBis2005) {
                    VerweisManager.SendMessage(Sprachtools.Translate("Bei degressiver Abschreibung für vor dem 01.01.2006 angeschafften Anlagegüter darf die Afa 20% nicht übersteigen."));
                }
            }

            else if (datBeginn <= new DateTime(2007, 12, 31)) {
                // Start 01.06.2007 with Nutzungsdauer 10: lin is 10, so a rate of 35 exceeds 3 ×
                // 10 and gets the threefold message. With Nutzungsdauer 20, lin is 5 and a rate of
                // 15 passes both tests.
                if (AfaSatzDegressiv > lin * DegressivAfaFaktorAb2006) {
                    VerweisManager.SendMessage(Sprachtools.Translate("Bei degressiver Abschreibung für ab dem 01.01.2006 angeschafften Anlagegüter darf die Afa höchstens " +
                        "das dreifache der linearen Afa betragen."));
                } else if (AfaSatzDegressiv > MaxDegressivAfaAb2006) {
                    VerweisManager.SendMessage(Sprachtools.Translate("Bei degressiver Abschreibung für ab dem 01.01.2006 angeschafften Anlagegüter darf die Afa 30% nicht übersteigen."));
                }
            }

            //degr. Afa im Jahr 2008 nicht zulässig (BMFSchr.v. 05.01.2008)
            else if (datBeginn <= new DateTime(2008, 12, 31)) {
                // Start dates in 2008 allow no degressive rate at all, so any non-zero value is
                // reported.
                if (AfaSatzDegressiv != 0m) {
                    VerweisManager.SendMessage(Sprachtools.Translate("Die degressive Abschreibung für im Jahr 2008 angeschafften Anlagegüter ist nicht zulässig."));
                }
            }

            //Herabsetzung von 3,0-Fache auf 2,5-Fache (BMFSchr.v. 13.05.2009)
            else {
                // From 2009 on, the limits are 2.5 times the linear rate and 25.
                if (AfaSatzDegressiv > lin * DegressivAfaFaktorAb2009) {
                    VerweisManager.SendMessage(Sprachtools.Translate("Bei degressiver Abschreibung für ab dem 01.01.2009 angeschafften Anlagegüter " +
                        "darf die Afa höchstens das zweieinhalbfache der linearen Afa betragen."));
                } else if (AfaSatzDegressiv > MaxDegressivAfaAb2009) {
                    VerweisManager.SendMessage(Sprachtools.Translate("Bei degressiver Abschreibung für ab dem 01.01.2009 angeschafften Anlagegüter darf die Afa 25% nicht übersteigen."));
                }
            }

            // These hard checks abort the save before any database access.
            if (this.Kategorie == null) {
                throw new DatabaseLibrary.Base.ZephirIllegalOperationException(Sprachtools.Translate("Bitte wählen Sie eine Kategorie aus."));
            }
            if (this.DateBaubeginn > this.DateBauende) {
                throw new DatabaseLibrary.Base.ZephirIllegalOperationException(Sprachtools.Translate("Bauende darf nicht vor Baubeginn liegen."));
            }
            if (this.DateKaufdatum > this.DateVerkaufsdatum) {
                throw new DatabaseLibrary.Base.ZephirIllegalOperationException(Sprachtools.Translate("Verkaufsdatum darf nicht vor Kaufdatum liegen."));
            }
            // Output-based depreciation needs both the total output and the yearly output to be
            // non-zero.
            if (this.abschreibungsMethode == AnlagenGüter.AbschreibungsMethode.nachLeistung && this.gesamtleistung == 0m) {
                throw new DatabaseLibrary.Base.ZephirIllegalOperationException(Sprachtools.Translate("Gesamtleistungvorrat darf nicht Null sein."));
            }
            if (this.abschreibungsMethode == AnlagenGüter.AbschreibungsMethode.nachLeistung && this.leistungImJahr == 0m) {
                throw new DatabaseLibrary.Base.ZephirIllegalOperationException(Sprachtools.Translate("Gesamtleistung im Jahr darf nicht Null sein."));
            }

            // dateAbschreibung is set to the purchase date when the two differ. A null
            // dateAbschreibung stays null, and without a purchase date startdatum is
            // DateTime.MinValue.
            DateTime startdatum = DateTime.MinValue;
            if (this.dateKaufdatum != null) startdatum = dateKaufdatum.Datum;
            if (this.dateBauende != null && (startdatum > this.dateBauende.Datum)) startdatum = dateKaufdatum.Datum;
            if (this.dateAbschreibung != null && startdatum != this.dateAbschreibung.Datum) this.dateAbschreibung = (ZephirDate)startdatum;

            // Takes the current connection again, so the write goes through DbConnection.Current.
            this.dbConn = DbConnection.Current;
            // fpAnschaffungskosten comes from the field last set by AnschaffungskostenBerechnen,
            // and the EndeAbschreibung getter recomputes dateEndeAbschreibung.
            Parameter[] Parameters = {
 new Parameter("KategorieID",DatensatzToolkit.GetNullSafeID(this.Kategorie)),
 new Parameter("aInventarNr",this.aInventarNr),
 new Parameter("aBezeichnung",this.aBezeichnung),
 new Parameter("aSeriennummer",this.Seriennummer),
 new Parameter("aRaum",this.Raum),
 new Parameter("StandortID", DbConnection.NullsafeInt(standortID)),
 new Parameter("ArbeitsplatzID", DbConnection.NullsafeInt(arbeitsplatzID)),
 new Parameter("aNutzer",this.aNutzer),
 new Parameter("NutzerID",DbConnection.NullsafeInt(this.nutzerID)),
 new Parameter("NutzerTypID",this.nutzerTyp),
 new Parameter("aBemerkung",this.aBemerkung),
 new Parameter("fpEinkaufspreis",this.einkaufspreis),
 new Parameter("fpANK",this.ank),
 new Parameter("fpPreisnachlass",this.preisnachlass),
 new Parameter("fpAnschaffungskosten",this.anschaffungskosten),
 new Parameter("fpVerkaufspreis",this.verkaufspreis),
 new Parameter("lieferantID", DbConnection.NullsafeInt(lieferantID)),
 new Parameter("dateKaufdatum",this.dateKaufdatum),
 new Parameter("dateVerkaufsdatum",this.dateVerkaufsdatum),
 new Parameter("Nutzungsdauer",this.nutzungsdauer),
 new Parameter("dateBaubeginn",this.dateBaubeginn),
 new Parameter("dateBauende",this.dateBauende),
 new Parameter("bErinnerungswert",this.bErinnerungswert),
 new Parameter("BelegNr",this.belegNr),
 new Parameter("dateAbschreibung",this.dateAbschreibung),
 new Parameter("fpAfaSatz",this.afaSatz),
 new Parameter("AbschreibungsMethodeID",this.AbschreibungsMethode),
 new Parameter("fpRestwert",this.restwert),
 new Parameter("fpGesamtleistung",this.gesamtleistung),
 new Parameter("fpLeistungImJahr",this.leistungImJahr),
 new Parameter("bDirekteAbschr",this.direkteAbschr),
 new Parameter("wechseljahrDegNachLin", this.wechselJahrDegNachLin),
 new Parameter("bKalkulatorisch", this.kalkulatorisch),
 new Parameter("fpWiederbeschaffungswert", this.wiederbeschaffungswert),
 new Parameter("fpSchrottwert", this.schrottwert),
 new Parameter("NutzungsdauerKalkulatorisch", this.nutzungsdauerKalkulatorisch),
 new Parameter("dateEndeAbschreibung", this.EndeAbschreibung),
 new Parameter("aNotizen", this.Notizen)
                        };

            // tok becomes true only after Commit, so the finally block rolls back on every path
            // that throws.
            bool tok = false;

            try {
                dbConn.BeginTransaction_OBSOLETE();
                // An insert returns the new key, which becomes ID before the picture is written,
                // so the blob row refers to it.
                if (this.IsNew)
                    this.anlagegutID = dbConn.InsertValues_ID("Anlagegut", Parameters);
                else
                    dbConn.UpdateValues("Anlagegut", "AnlagegutID =" + this.ID.ToString(), Parameters);

                this.SaveAnlagegutBild();
                dbConn.Commit_OBSOLETE();

                // These flags change only after a successful Commit.
                this.isnew = false;
                this.modified = false;
                tok = true;
            } catch (ZephirDuplicateEntryException exeption) {
                throw new ZephirDuplicateEntryException(Sprachtools.Translate("Es existiert bereits ein Anlagegut mit dieser Nummer"), exeption);
            } catch (System.Exception exeption) {
                throw new System.ApplicationException(exeption.Message);
            } finally {
                if (!tok) this.dbConn.Rollback_OBSOLETE();
            }
        }

        /// <summary>
        /// Writes only when the array reference differs from the last one read or written. A new
        /// array with equal bytes is therefore written again, and assigning null after a picture
        /// also triggers a write.
        /// </summary>
        private void SaveAnlagegutBild() {
            if (oldImageData != imageData) {
                oldImageData = imageData;
                dbConn.WriteBlob("AnlagegutBild", "blobAnlagegutBild", "AnlagegutID", this.ID, imageData);
            }
        }

        /// <summary>
        /// Only sets the flag; nothing is saved.
        /// </summary>
        public void SetModified() {
            modified = true;
        }

        /// <summary>
        /// Liste sortieren nach Datum
        /// </summary>
        public void SortByDate() {
            // Reorders the cached AbZuschreibung list by date. The list must first be filled
            // through AbZuschreibungen, because the field is used directly.
            long i;
            int j = 0;
            DateTime Date;

            // SortedList throws on a duplicate key, and the running counter j keeps the keys
            // apart.
            SortedList tmp = new SortedList(abZuschreibung.Count);
            foreach (AbZuschreibung sel in abZuschreibung) {
                j++;
                Date = sel.dateAbZuschr.Datum;
                // The key packs year, day of year, AbZuschrArt and a running counter into one long;
                // for 15 March 2010, Art 2, third entry it is 2010*10000000 + 74*10000 + 2*1000 +
                // 3 = 20100742003. The key is computed in long arithmetic, so it follows date order.
                i = Date.Year * 10000000L + Date.DayOfYear * fortlfd + (int)sel.AbZuschrArt * 1000 + j;
                tmp.Add(i, sel);
            }
            // Removing each entry and appending it again in key order leaves the list in that
            // order.
            foreach (AbZuschreibung k in tmp.Values) {
                abZuschreibung.Remove(k);
                abZuschreibung.Add(k);
            }
        }

        /// <summary>
        /// Net cost change from all AnlageTeil rows. Types 0 to 2 add price plus incidental costs
        /// minus discount, types 3 to 5 subtract it, and other types are ignored. A Zugang of 500 +
        /// 20 and an Abgang of 200 give 520 - 200 = 320.
        /// </summary>
        public decimal ZusatzkostenBerechnen() {
            decimal returnValue=0m;

            if (this.Veränderungen.Count > 0) {
                foreach (AnlageTeil ak in Veränderungen) {
                    switch (ak.AkVeränderung.ID) {
                        case 0:
                        case 1:
                        case 2:
                            // Bestandteil hinzugefügt/Zugang/Mängelgewährleistung
                            returnValue = returnValue + (ak.Einkaufspreis + ak.Anschaffungsnebenkosten - ak.Preisnachlass);
                            break;

                        case 3:
                        case 4:
                            // Bestandteil entfernt/Abgang
                            returnValue = returnValue - (ak.Einkaufspreis + ak.Anschaffungsnebenkosten - ak.Preisnachlass);
                            break;

                        case 5:
                            //Verkauf
                            returnValue = returnValue - (ak.Einkaufspreis + ak.Anschaffungsnebenkosten - ak.Preisnachlass);
                            break;
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Finds the asset by inventory number using a bound parameter. A null result gives ID 0
        /// and so an unloaded object with default fields; a non-numeric result makes int.Parse
        /// throw.
        /// </summary>
        public static Anlagengut Load(string Nummer) {
            string s = DbConnection.Current.gettext(
			 "select AnlagegutID from Anlagegut where aInventarNr=?",
              new Parameter("aInventarNr", Nummer)
            );
            int id;
            if (s == null) id = 0; else id = int.Parse(s);
            return new Anlagengut(id);
        }
    }
}
