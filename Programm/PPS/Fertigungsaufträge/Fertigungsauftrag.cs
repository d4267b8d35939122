/*
 * Models one production order: a new order gets its number reserved at construction, while an
 * existing one is loaded by database ID or by order number and then gets a row locker that decides
 * whether it may be edited. Related objects such as the technology, the calculation, the long
 * text, sub-orders and the work area are stored only as IDs until first read, then built and kept.
 * Time totals are summed over the Arbeitsgang positions under HauptPosition; callers can switch on
 * a counted cache of Eigenleistung objects around bulk calculations and must switch it off as many
 * times as they switched it on. The LangText setter writes to the database at once, and the Status
 * setter writes a history entry at once, instead of waiting for a save. The scrap strategy is one
 * enum, which two bool properties set and read along independent axes.
 */
#pragma warning disable 0168
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Data.Odbc;
using WindowsControlLibrary;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.Customizing;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

using PPS.Planung.Technologien;
using PPS.Fertigungsaufträge.Steuerung;
using PPS.Planung.Terminierung;
using PPS.Planung.Disposition;
using PPS.Planung;
using PPS.Planung.Arbeitsgänge;
using PPS.Fertigungsaufträge.Lagerverwaltung;
using PPS.Fertigungsaufträge.ProduktionbedarfListen;
using PPS.Fertigungsaufträge;
using PPS.Organisationseinheiten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.LaufendeNummern;

namespace PPS.Fertigungsaufträge
{
#pragma warning disable 1591

    public partial class Fertigungsauftrag : ILockableDatensatz, ICustomizedRecord
    {
        private WindowsControlLibrary.Benutzerverwaltung.User user = null;
        /// <summary>
        /// Reads the connection from user on every access, so user must be assigned before anything
        /// touches dbConn; both constructors set user first for that reason, before they create the
        /// managers that take the connection.
        /// </summary>
        private DbConnection dbConn { get { return user.Datenbankverbindung; } }
        private WindowsControlLibrary.Benutzerverwaltung.User bearbeiter = null;
        private WindowsControlLibrary.Benutzerverwaltung.User erstelltVon = null;

        /// <summary>
        /// The three quantity fields stay null until they are assigned; MengeGesamt adds Sollmenge
        /// and Zusatzmenge through the WertEinheit + operator.
        /// </summary>
        private WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit fpMinSollmenge = null; // Minmale-Losgröße
        private WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit fpSollmenge = null; // Gefordert Menge
        private WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit fpZusatzmenge = null;

        private WindowsControlLibrary.Interfaces.FertigungsauftragStatus eStatus;

        private List<Fertigungsauftrag> unterAufträge = null;
        private PPS.Planung.Technologien.Technologie technologie = null;

        /// <summary>
        /// Starts as an empty WertEinheit rather than null, so Ausschuss returns an object even
        /// before anything is assigned.
        /// </summary>
        private WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit mAusschuss = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit();
        /// <summary>
        /// The unit held here is the one that AKZeit, FAZeit and MaschZeit start their totals in,
        /// and every time object is converted into it before it is added.
        /// </summary>
        private WindowsControlLibrary.SpecialControls.Einheiten.Einheit sekunde = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(11);

        private FreieLaufendeNummer laufendeNummer;

        private List<BelegZuordnung> belegZuordnungCollection = null;
        private List<BelegZuordnung> belegZuordnungCollectionRootauftrag = null;
        private WindowsControlLibrary.SpecialControls.MehrsprachenText langText = null;
        private PPS.Planung.Technologien.Kalkulation.Kalkulation vorkalkulation;

        private PPS.Organisationseinheiten.Werkbereich werkbereich;

        private List<Unterpositionen> oldBau = null;
        private List<Unterpositionen> oldMat = null;
        private List<Unterpositionen> oldRes = null;
        private Unterpositionen oldAG = null;

        private StringBuilder message = new StringBuilder();

        /// <summary>
        /// Holds a Materialentnahmeschein only while IsLoading is true; MaterialEntnahmeSchein
        /// clears it again once loading has finished.
        /// </summary>
        private Materialentnahmeschein cachedEntnahmeSchein;

        private const int TECHNOLOGIE_GEÄNDERT_WARNUNG = 1;
        private const int GROBTERMINIERUNG_AS_LAST = 2;

        /// <summary>
        /// While IsLoading is true, repeated reads of MaterialEntnahmeSchein with the same ID
        /// return the cached instance instead of building a new one.
        /// </summary>
        public bool IsLoading;
        public bool VorSynchronisation;

        /// <summary>
        /// Creates a new, unsaved order that is created by the current user, is a Lagerauftrag with
        /// status Erstellt, and takes the next free order number.
        /// </summary>
        public Fertigungsauftrag()
        {
            // Demo-Version: Anzahl der Fertigungsaufträge begrenzen
            if (CallaTia.Lizenzen.IsZephirDemoDongle)
            {
                // In the demo licence the number of orders is capped at 500, counted over all rows
                // of the fertigungsauftrag table.
                int maxAnzahl = 500;
                string bezeichnung = Sprachtools.Translate("Fertigungsauftrag");
                // gettext returns the count as text; when it returns null the limit check is
                // skipped and construction goes on.
                string anzahl = DbConnection.Current.gettext("SELECT COUNT(*) FROM fertigungsauftrag");
                Trace.WriteLine(anzahl, "Neuer Fertigungsauftrag");
                if (anzahl != null && Convert.ToInt32(anzahl) >= maxAnzahl)
                {
                    Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Sie können in der Demo-Version nur {0} {1} verwalten.", maxAnzahl, bezeichnung), Sprachtools.Translate("Zephir Avenue Demo"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    // Returns before user, the managers, the flags and the order number are set,
                    // so this object keeps all of its field defaults.
                    return;
                }
            }

            user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            erstelltVonID = WindowsControlLibrary.Benutzerverwaltung.User.Current.ID;
            erstelltVon = WindowsControlLibrary.Benutzerverwaltung.User.Current;

            // Each manager gets this order and the connection taken from user, which the lines
            // above have just assigned.
            TerminierungManager = new PPS.Planung.Terminierung.TerminierungManager(this, dbConn);
            DispositionManager = new PPS.Planung.Disposition.DispositionManager(this, dbConn);
            SteuerungManager = new PPS.Fertigungsaufträge.Steuerung.SteuerungManager(this, dbConn);

            // neu is set before Status on purpose, because the Status setter writes history only
            // for orders that are not new; a freshly created order therefore logs no status
            // change.
            neu = true;
            geaendert = true;
            techKopie = true;
            bArchiv = false;
            Art = FertigungsauftragArt.Lagerauftrag;
            Status = FertigungsauftragStatus.Erstellt;
            langText = new WindowsControlLibrary.SpecialControls.MehrsprachenText(true);

            // Reserves a free running number in column aAuftragnummer of table fertigungsauftrag
            // and stores it as the new order number.
            laufendeNummer = new FreieLaufendeNummer("fertigungsauftrag", "Fertigungsauftrag", "aAuftragnummer");
            auftragNummer = (int)laufendeNummer.Nummer;
        }

        /// <summary>
        /// Loads an existing order; with IsDBID true, ID is the AuftragID, otherwise it is the
        /// order number, and Load gets the same flag so it knows which key to use.
        /// </summary>
        public Fertigungsauftrag(int ID, bool IsDBID = true)
        {
            user = WindowsControlLibrary.Benutzerverwaltung.User.Current;

            TerminierungManager = new PPS.Planung.Terminierung.TerminierungManager(this, dbConn);
            DispositionManager = new PPS.Planung.Disposition.DispositionManager(this, dbConn);
            SteuerungManager = new PPS.Fertigungsaufträge.Steuerung.SteuerungManager(this, dbConn);

            if (IsDBID)
                auftragID = ID;
            else
                AuftragNummer = ID;

            // Load runs only after the managers exist, and the row locker is created after Load,
            // so it is based on the loaded record; Editiermodus uses this locker.
            Load(IsDBID);
            rowVersionInfo = CreateDataRowLocker();
        }

        #region Properties

        /// <summary>
        /// The four strategies form a 2×2 grid of Simple or Absolute and TopDown or BottomUp; the
        /// default is SimpleBottomUp.
        /// </summary>
        public PPS.Planung.AusschussStrategie AusschussStrategie { get; set; } = PPS.Planung.AusschussStrategie.SimpleBottomUp;

        /// <summary>
        /// Gibt an, ob sich der Ausschuss auf die Produktionsmenge bezieht
        /// </summary>
        public bool AusschussNachProduktionsmenge
        {
            get
            {
                return AusschussStrategie == PPS.Planung.AusschussStrategie.AbsoluteTopDown || AusschussStrategie == PPS.Planung.AusschussStrategie.AbsoluteBottomUp;
            }
            // Moves only along the Simple/Absolute axis and keeps the direction. Example:
            // SimpleBottomUp with true becomes AbsoluteBottomUp, and false turns it back. Any
            // value outside the four strategies stays unchanged.
            set
            {
                if (value)
                {
                    if (AusschussStrategie == PPS.Planung.AusschussStrategie.SimpleTopDown)
                        AusschussStrategie = PPS.Planung.AusschussStrategie.AbsoluteTopDown;
                    else if (AusschussStrategie == PPS.Planung.AusschussStrategie.SimpleBottomUp)
                        AusschussStrategie = PPS.Planung.AusschussStrategie.AbsoluteBottomUp;
                }
                else
                {
                    if (AusschussStrategie == PPS.Planung.AusschussStrategie.AbsoluteTopDown)
                        AusschussStrategie = PPS.Planung.AusschussStrategie.SimpleTopDown;
                    else if (AusschussStrategie == PPS.Planung.AusschussStrategie.AbsoluteBottomUp)
                        AusschussStrategie = PPS.Planung.AusschussStrategie.SimpleBottomUp;
                }
            }
        }

        /// <summary>
        /// Gibt an, ob der Ausschuss von unten nach oben berechnet wird
        /// </summary>
        public bool BottomUp
        {
            get
            {
                return AusschussStrategie == PPS.Planung.AusschussStrategie.SimpleBottomUp || AusschussStrategie == PPS.Planung.AusschussStrategie.AbsoluteBottomUp;
            }
            // Moves only along the direction axis and keeps Simple or Absolute. Example:
            // AbsoluteBottomUp with false becomes AbsoluteTopDown. Used together with
            // AusschussNachProduktionsmenge, the two setters can reach all four strategies.
            set
            {
                if (value)
                {
                    if (AusschussStrategie == PPS.Planung.AusschussStrategie.SimpleTopDown)
                        AusschussStrategie = PPS.Planung.AusschussStrategie.SimpleBottomUp;
                    else if (AusschussStrategie == PPS.Planung.AusschussStrategie.AbsoluteTopDown)
                        AusschussStrategie = PPS.Planung.AusschussStrategie.AbsoluteBottomUp;
                }
                else
                {
                    if (AusschussStrategie == PPS.Planung.AusschussStrategie.SimpleBottomUp)
                        AusschussStrategie = PPS.Planung.AusschussStrategie.SimpleTopDown;
                    else if (AusschussStrategie == PPS.Planung.AusschussStrategie.AbsoluteBottomUp)
                        AusschussStrategie = PPS.Planung.AusschussStrategie.AbsoluteTopDown;
                }
            }
        }

        /// <summary>
        /// Gebe die Liste aller Belegzuordnungen in denen dieser Fertigungsauftrag als Beleg vorkommt
        /// </summary>
        public List<BelegZuordnung> BelegZuordnungCollection
        {
            get
            {
                //Lazy Loading
                if (belegZuordnungCollection == null)
                {
                    // Loaded by this order's ID on first read; assigning null through the setter
                    // makes the next read load it again.
                    belegZuordnungCollection = BelegZuordnung.Load(ID);
                }

                return belegZuordnungCollection;
            }
            set
            {
                belegZuordnungCollection = value;
            }
        }

        /// <summary>
        /// Returns the document assignments of the topmost root order for sub-orders; other kinds
        /// of order get an empty list. The result is built once and, with no setter, kept for the
        /// life of this object.
        /// </summary>
        public List<BelegZuordnung> BelegZuordnungCollectionRootauftrag
        {
            get
            {
                if (belegZuordnungCollectionRootauftrag == null)
                {
                    if (this.Art != FertigungsauftragArt.Unterauftrag)
                    {
                        belegZuordnungCollectionRootauftrag = new List<BelegZuordnung>();
                    }
                    else
                    {
                        // Goes up from ParentFaID to the absolute root, so nested sub-orders all
                        // share the root order's assignments.
                        belegZuordnungCollectionRootauftrag = BelegZuordnung.Load(LoadAbsoluteRootID(this.ParentFaID));
                    }
                }
                return belegZuordnungCollectionRootauftrag;
            }
        }

        private int leveleigenleistungcache = 0;

        /// <summary>
        /// Liste der Eigenleistungen, key= FAP.ID
        /// CacheEigenleistungen vor einer Terminierung / vor einer Berechung aller AK/Ma in der FA-Tabelle aktiveren!
        /// </summary>
        public Dictionary<int, Eigenleistung> DictEigenleistungenCache { get; set; }

        /// <summary>
        /// Reference-counted switch. Example: setting true twice fills the dictionary once and
        /// brings the level to 2; the first false brings it to 1 and keeps the cache; the second
        /// false brings it to 0 and drops it. Every true must be matched by one false.
        /// </summary>
        public bool CacheEigenleistungen
        {
            get { return (DictEigenleistungenCache != null); }

            set
            {
                    
                // On
                if (value == true)
                {

                    // es kann sein, dass es schon aktiv ist
                    if (DictEigenleistungenCache == null)
                    {
                            leveleigenleistungcache = 0;
                            DictEigenleistungenCache = new Dictionary<int, Eigenleistung>();


                        // ArbeitsGang - AK/Ma Dictionary füllen
                        try
                        {
                            // TechPositionCaching is on only while the dictionary is filled and is
                            // turned off in finally, so it is reset even when an access throws; in
                            // that case the level is not raised.
                            this.TechPositionCaching = true;
                            
                            // Bestimme alle Arbeitsgänge und geben sie im Dictionary preis
                            foreach (FertigungsauftragPosition fap in this.HauptPosition.UnterPositionen)
                            {
                                // Only own-production Arbeitsgang positions with a loaded
                                // TechPosition and Arbeitsgang are cached; entries are keyed by
                                // position ID, and a duplicate ID keeps its first entry.
                                if (fap.Typ == FapTyp.Arbeitsgang && fap.IstEigenfertigung && (fap.TechPosition != null) && (fap.TechPosition.Arbeitsgang != null))
                                {
                                    Eigenleistung eigenleistung = fap.TechPosition.Arbeitsgang.Eigenleistung;
                                    if (!DictEigenleistungenCache.ContainsKey(fap.ID))
                                        DictEigenleistungenCache.Add(fap.ID, eigenleistung);
                                }
                            }
                            
                        }
                        finally
                        {
                                this.TechPositionCaching = false;
                        }
                    }

                    leveleigenleistungcache++;

                }
                else  // Off
                {
                    leveleigenleistungcache--;

                    // Once the level reaches zero or below, the cache is dropped and
                    // CacheEigenleistungen reads false again, so the time getters go back to
                    // reading through TechPosition.
                    if (leveleigenleistungcache <= 0)
                    {
                        DictEigenleistungenCache = null;
                    }
                }
            }
        }

        private int left;
        private int right;

        /// <summary>
        /// The value 0 means no work area; the getter then returns null without building an object.
        /// </summary>
        private int werkbereichID = 0;

        /// <summary>
        /// Id des Werkbereich auf dem der Fertigungsauftrag eingesteuert ist.
        /// </summary>
        public PPS.Organisationseinheiten.Werkbereich Werkbereich
        {
            get
            {
                if( this.werkbereichID == 0)
                {
                    return null;
                }

                if (this.werkbereich == null)
                {
                    // Built once from the ID and then kept; the setter replaces the object and
                    // sets werkbereichID to match.
                    this.werkbereich = new PPS.Organisationseinheiten.Werkbereich(this.werkbereichID);
                }

                return this.werkbereich;
            }
            set
            {
                this.werkbereich = value;
                this.werkbereichID = value == null ? 0 : value.ID;
            }
        }

        /// <summary>
        /// AuftragsTyp
        /// </summary>
        public WindowsControlLibrary.Interfaces.FertigungsauftragTyp FertigungsauftragTyp
        {
            get;
            set;
        }

        /// <summary>
        /// Mateiralentnahmeschein, der zu diesem Fertigungsauftrag gehört.
        /// </summary>
        public Materialentnahmeschein MaterialEntnahmeSchein
        {
            get
            {
                // An ID of 0 means no withdrawal slip, and the getter returns null.
                int id = GetMaterialEntnahmeScheinID();
                if (id != 0)
                {
                    if (this.IsLoading && this.cachedEntnahmeSchein != null && this.cachedEntnahmeSchein.ID == id)
                        return this.cachedEntnahmeSchein;

                    Materialentnahmeschein scheinFromDb = new Materialentnahmeschein(id, this);
                    // Outside loading, the cache is cleared and every read builds a new object
                    // from the database.
                    this.cachedEntnahmeSchein = this.IsLoading ? scheinFromDb : null;
                    return scheinFromDb;
                }
                return null;
            }
        }

        /// <summary>
        /// Die mutterkalkulation zu diesem Fertigungsauftrag.
        /// </summary>
        public PPS.Planung.Technologien.Kalkulation.Kalkulation Vorkalkulation
        {
            // Built once from vorkalkulationID and kept; exceptions other than
            // ZephirRecordNotFoundException reach the caller.
            get
            {
                if (this.vorkalkulation != null)
                    return this.vorkalkulation;
                else
                {
                    if (this.vorkalkulation == null && this.vorkalkulationID != 0)
                    {
                        try
                        {
                            this.vorkalkulation = new PPS.Planung.Technologien.Kalkulation.Kalkulation(this.vorkalkulationID);
                            return this.vorkalkulation;

                        }
                        catch (ZephirRecordNotFoundException zex)
                        {
                            // A missing record resets the ID to 0, so later reads return null at
                            // once without trying the database again.
                            this.vorkalkulationID = 0;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Technologie, mit der dieser Fertigungsauftrag assoziiert ist.
        /// </summary>
        public PPS.Planung.Technologien.Technologie Technologie
        {
            // An ID of 0 gives null. If the build fails, null is returned but technologieID is
            // kept, so the next read tries to load again.
            get
            {
                if (this.technologie == null)
                {
                    try
                    {
                        if (this.technologieID == 0)
                        {
                            technologie = null;
                            return technologie;
                        }
                        this.technologie = new PPS.Planung.Technologien.Technologie(this.technologieID);
                    }
                    catch (System.Exception ex)
                    {
                        this.technologie = null;
                    }

                }
                return this.technologie;
            }

            set
            {
                // The setter keeps technologieID in step with the object; null maps to 0.
                technologie = value;
                if (technologie == null)
                    technologieID = 0;
                else technologieID = technologie.ID;
            }
        }

        public WindowsControlLibrary.SpecialControls.MehrsprachenText LangText
        {
            get
            {
                if ((langText == null) &&
                    (langtextID != 0))
                    langText = new WindowsControlLibrary.SpecialControls.MehrsprachenText(langtextID);

                return langText;
            }

            // Writes to the database at once, by AuftragID. Example: when the old text has ID 7
            // and a new unsaved text is assigned, the column is set to NULL, text 7 is deleted,
            // the new text is saved to get its ID, and that ID is written into the column.
            set
            {
                // Reads through the getter, which may first load the current text from langtextID
                // before the comparison.
                if ((LangText != null))
                {
                    if (((value != null) &&
                          (langText != null) &&
                          (value.ID != langText.ID)) ||
                        (value == null))
                    {
                        DbConnection.Current.nonquery("UPDATE fertigungsauftrag SET langtextID = NULL WHERE auftragid = " + this.ID.ToString());
                        if (langText != null) langText.Delete();
                    }
                    else if (value != null && langText != null && value.ID == langText.ID) return;
                }

                langText = value;

                if (langText == null)
                    langtextID = 0;
                else
                {
                    // A text without an ID is saved first, because only a saved text has an ID
                    // that the row can refer to.
                    if (langText.ID == 0)
                        langText.Save();
                    langtextID = langText.ID;
                }

                DbConnection.Current.nonquery("UPDATE fertigungsauftrag SET LangtextID=" + (langtextID != 0 ? langtextID.ToString() : "NULL") + " WHERE AuftragID=" + ID.ToString());
            }
        }
        #endregion
        #region Virtuelle Felder

        /// <summary>
        /// Tatsächliche Akturstenzeit
        /// </summary>
        public WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit AKZeit
        {
            // Adds up labour time in the unit held in sekunde over all own-production Arbeitsgang
            // positions; at most one labour child per Arbeitsgang is counted, because of the break
            // below.
            get
            {
                WertEinheit weAKZeit = new WertEinheit(sekunde);


                if (this.HauptPosition == null)

                    return weAKZeit;


                // ArbeitsGängen
                foreach (FertigungsauftragPosition fapAG in this.HauptPosition.UnterPositionen)
                {
                    if (fapAG.Typ == FapTyp.Arbeitsgang && fapAG.IstEigenfertigung)
                    {
                        var zeitobjekt = new Planung.Zeitobjekt();

                        // speed up
                        if (this.CacheEigenleistungen == true && this.DictEigenleistungenCache.ContainsKey(fapAG.ID))
                        {
                            zeitobjekt = this.DictEigenleistungenCache[fapAG.ID].Zeitobjekt;

                        }
                        else
                        {
                            zeitobjekt = fapAG.TechPosition.Arbeitsgang.Eigenleistung.Zeitobjekt;
                        }

                        // Bestimme die Arbeitskräfte/-gruppen
                        foreach (FertigungsauftragPosition fapAK in fapAG.UnterPositionen)
                        {
                            // Fertigungsauftragsposition hat u.U. mehr als eine Arbeitskraft
                            // Es fallen doch nur die reinen Arbeitskraftzeiten an. (Weil: 1 Std Arbeit in einem AG entspricht   1 Std im FA)
                            // Ausnahme: Eine AK an einer Arbeitsgruppe hat eine Effizienz != 1 dann passt das m:n-Verhältnis zwischen
                            //           FAP und ZeitS nicht mehr.   In diesem Fall entfällt die Filterung !!!
                            // Mit TechPosition.Arbeitsgang.Menge deckt sich der  fapAG.SollAgDurchlaeufe * ZeitS   als dann
                            // Mit TechPosition.AuftragsMenge deckt sich der SollOut dann.
                            // SollAgDurchlaeufe * Effizienz * Leistungsgrad * Zeit * Verfahrensfaktor ist die Zeit eines AgGangs


                            if (fapAK.Typ == FapTyp.Arbeitskraftgruppe ||
                                fapAK.Typ == FapTyp.Arbeitskraftpool ||
                                fapAK.Typ == FapTyp.Arbeitskraft)
                            {

                                // Time per run times the number of runs per MengeVar. Example:
                                // SollAgDurchläufe 20, MengeVar 4, TWP 30 s gives 5 × 30 = 150 s.
                                // When TWP is null or MengeVar is 0, nothing is added for this
                                // Arbeitsgang.
                                if (zeitobjekt.TWP != null && fapAG.TechPosition.MengeVar != 0)
                                    weAKZeit.Wert += (fapAG.SollAgDurchläufe / fapAG.TechPosition.MengeVar) * zeitobjekt.TWP.Convert(sekunde).Wert;

                                break; // Filter
                            }
                        }
                    }
                }

                return weAKZeit;
            }
        }
        private Unterpositionen unterpos = new Unterpositionen();

        public WertEinheit Ausschuss
        {
            get
            {
                return mAusschuss;
            }
            set
            {
                mAusschuss = value;
            }
        }

        /// <summary>
        /// Tatsächliche Zeit, gemessen von der ersten Position dieses Fertigungsauftrags,
        /// bis zum Ende eines Fertigungsauftrags. (Betrachtung auf einer Zeitachse)
        /// </summary>
        public WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit FAZeit
        {
            // Adds up, per own-production Arbeitsgang, the time TS once plus a run-dependent
            // share; unlike AKZeit and MaschZeit it does not look at the child positions.
            get
            {
                WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit zeit = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(sekunde);

                // Like AKZeit and MaschZeit, this getter returns zero seconds without a main position.
                if (HauptPosition == null)
                    return zeit;

                foreach (FertigungsauftragPosition fapAG in HauptPosition.UnterPositionen)
                {
                    if (fapAG.Typ == FapTyp.Arbeitsgang && fapAG.IstEigenfertigung)
                    {
                        Planung.Zeitobjekt zeitobjekt;

                        if (this.CacheEigenleistungen == true && this.DictEigenleistungenCache.ContainsKey(fapAG.ID))
                        {
                            zeitobjekt = this.DictEigenleistungenCache[fapAG.ID].Zeitobjekt;

                        }
                        else
                        {
                            zeitobjekt = fapAG.TechPosition.Arbeitsgang.Eigenleistung.Zeitobjekt;
                        }

                        // TS counts once per Arbeitsgang, whatever the number of runs; a null TS
                        // adds nothing.
                        if (zeitobjekt.TS != null)
                            zeit.Wert += zeitobjekt.TS.Convert(sekunde).Wert;

                        // Example: SollAgDurchläufe 10 and TPMax 45 s add 450 s; together with a
                        // TS of 600 s the Arbeitsgang contributes 1050 s.
                        if (zeitobjekt.TMP != null && fapAG.TechPosition.MengeVar != 0)
                            zeit.Wert += fapAG.SollAgDurchläufe * zeitobjekt.TPMax.Convert(sekunde).Wert;
                    }
                }
                return zeit;
            }
        }



        /// <summary>
        /// Tatsächliche Maschinenzeit
        /// </summary>
        public WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit MaschZeit
        {
            // Works like AKZeit, but counts the first machine or machine-pool child of each
            // own-production Arbeitsgang and uses TMP instead of TWP.
            get
            {
                WertEinheit weMaschZeit = new WertEinheit(sekunde);

                if (HauptPosition == null)

                    return weMaschZeit;

                // Fertigungsauftragsposiitonen (ArbeitsGänge) 
                foreach (FertigungsauftragPosition fapAG in HauptPosition.UnterPositionen)
                {
                    if (fapAG.Typ == FapTyp.Arbeitsgang && fapAG.IstEigenfertigung)
                    {
                        var zeitobjekt = new Planung.Zeitobjekt();

                        if (this.CacheEigenleistungen == true && this.DictEigenleistungenCache.ContainsKey(fapAG.ID))
                        {
                            zeitobjekt = this.DictEigenleistungenCache[fapAG.ID].Zeitobjekt;

                        }
                        else
                        {
                            zeitobjekt = fapAG.TechPosition.Arbeitsgang.Eigenleistung.Zeitobjekt;
                        }

                        // Ab da Filter zwischen Maschine und SonderMaschine mit Verfahrensfaktor
                        foreach (FertigungsauftragPosition fapMa in fapAG.UnterPositionen)
                        {
                            if (fapMa.Typ == FapTyp.Maschine ||
                                fapMa.Typ == FapTyp.Maschinenpool)
                            {
                                // Bestimme einfach die gesamte Zeit für die Maschine,
                                // SollAgDurchlaeufe * ZeitP *  Effizienz * Verfahrensfaktor

                                // fapMa.SollAgDurchlaeufe = Technologie.AuftragsMenge * fapAG.TechPosition.MengeVar
                                // fapAG.TechPosition.AuftragsMenge = Technologie.AuftragsMenge
                                // fapAG.TPMax => zeitP * effizienz


                                if (zeitobjekt.TMP != null && fapAG.TechPosition.MengeVar != 0)
                                    weMaschZeit.Wert += (fapAG.SollAgDurchläufe / fapAG.TechPosition.MengeVar) * zeitobjekt.TMP.Convert(sekunde).Wert;

                                break; // Filter
                            }
                        }
                    }
                }

                return weMaschZeit;
            }
        }

        /// <summary>
        /// Mehrmenge, die geliefert werden kann.
        /// </summary>
        public WertEinheit Mehrmenge
        {
            get
            {
                // Without a technology there is no surplus quantity; otherwise HauptPosition must
                // be set, because its SollGesamtmenge provides the unit.
                if (this.Technologie == null)
                    return null;

                if (Technologie.Positioncollection.Count == 0)
                {
                    return new WertEinheit(0, HauptPosition.SollGesamtmenge.AktEinheit);
                }
                else
                {
                    // Takes the number from IstMehrmenge and puts it in the unit of
                    // SollGesamtmenge; the value is not converted between units.
                    return new WertEinheit(HauptPosition.IstMehrmenge.Wert, HauptPosition.SollGesamtmenge.AktEinheit);
                }

                
            }
        }

        /// <summary>
        /// Gesamtmenge, Summe aus Sollmenge und Zusatzmenge
        /// </summary>
        public WertEinheit MengeGesamt
        {
            get
            {
                return ((fpSollmenge + fpZusatzmenge));
            }
        }

        /// <summary>
        /// Die minimale menge wie sie vom Benutzer eingegeben werden muss
        /// </summary>
        public WertEinheit MinSollmenge
        {
            get
            {
                return fpMinSollmenge;
            }
            set
            {
                fpMinSollmenge = value;
            }
        }

        /// <summary>
        /// Die menge an Material, die allein für diesen FA benötigt wird
        /// </summary>
        public WertEinheit Sollmenge
        {
            get
            {
                return fpSollmenge;
            }
            set
            {
                fpSollmenge = value;
            }
        }

        public WertEinheit Zusatzmenge
        {
            get
            {
                return fpZusatzmenge;
            }
            set
            {
                fpZusatzmenge = value;
            }
        }

        /// <summary>
        /// Die Art des Auftrags (i.d.R. Fertigungsauftrag, Surplusauftrag, Lagerauftrag)
        /// </summary>
        public WindowsControlLibrary.Interfaces.FertigungsauftragArt Art
        {
            get;
            set;
        }

        /// <summary>
        /// Der derzeitige Status dieses Fertigungsauftrags.
        /// </summary>
        public WindowsControlLibrary.Interfaces.FertigungsauftragStatus Status
        {
            get
            {
                return eStatus;
            }
            // For orders that are not new, each assignment writes a history entry with the
            // translated status name, even when the value does not change.
            set
            {
                eStatus = value;
                // Eintrag in der Historie
                if (!this.IsNew)
                    PPS.Planung.Technologien.Logging.History.SaveLogInfo(this.VolleNummer + ": " + Sprachtools.Translate("Status wurde geändert zu") + ": " + Sprachtools.TranslateVar(this.Status.Bezeichnung), this, PPS.Planung.Technologien.Logging.HistoryTables.Fertigungsauftrag);
            }
        }

        /// <summary>
        /// Datum, bis zu dem ein Angebot erfolgen muss.
        /// </summary>
        public ZephirDate AngebotsFrist
        {
            get;
            set;
        }

        /// <summary>
        /// Datum, an dem der Fertigungsauftrag angelegt wurde
        /// </summary>
        public ZephirDate AngelegtAm
        {
            get;
            set;
        }

        /// <summary>
        /// Datum, an dem der Fertigungsauftrag eingesteuert wurde
        /// </summary>
        public ZephirDate EingesteuertAm
        {
            get;
            set;
        }

        /// <summary>
        /// Datum, bis zu dem der Auftrag fertiggestellt werden soll
        /// </summary>
        public ZephirDate EinzusteuernBis
        {
            get;
            set;
        }

        /// <summary>
        /// Datum, an dem der Fertigungsauftrag fertiggestellt wurde
        /// </summary>
        public ZephirDate FertiggestelltAm
        {
            get;
            set;
        }

        /// <summary>
        /// Errechnete FA-Endzeit
        /// </summary>
        public DateTime? FaEnde
        {
            get;
            set;
        }

        /// <summary>
        /// Errechnete FA-Startzeit
        /// </summary>
        public System.DateTime? FaStart
        {
            get;
            set;
        }

        /// <summary>
        /// Datum, an dem der Fertigungsauftrag geliefert wird.
        /// </summary>
        public ZephirDate LieferFrist
        {
            get;
            set;
        }

        private ZephirDate mhd = null;

        /// <summary>
        /// MHD bezogen auf diesen Auftrag
        /// </summary>
        public ZephirDate MHD
        {
            get
            {
                return mhd;
            }
            set
            {
                mhd = value;
            }
        }

        public WindowsControlLibrary.Benutzerverwaltung.User ErstelltVon
        {
            get
            {
                // Built once from erstelltVonID on first read; for new orders the constructor has
                // already set it to the current user.
                if (erstelltVon == null)
                {
                    erstelltVon = new WindowsControlLibrary.Benutzerverwaltung.User(this.erstelltVonID, false);
                }
                return erstelltVon;
            }
        }

        /// <summary>
        /// Alle Unteraufträge dieses Fertigungsauftrags
        /// bzw. alle Fertigungsaufträge dessen ParentFa dieser Fertigungsauftrag ist.
        /// </summary>
        public List<Fertigungsauftrag> UnterAufträge
        {
            get
            {
                // A null list and an empty list both count as not loaded, so an order without
                // sub-orders runs the query again on every read.
                if (unterAufträge.IstNullOderEmpty())
                {
                    unterAufträge = new List<Fertigungsauftrag>();
                    // Sub-orders are the rows whose root column holds this order's ID.
                    string statement = "SELECT AuftragID FROM Fertigungsauftrag WHERE root=" + this.ID.ToString();
                    DataReaderEx reader = dbConn.getResultReaderEx(statement);
                    try
                    {
                        while (reader.Read())
                        {
                            int auftragsid = reader.GetNullsafeInt("AuftragID", 0);

                            // Ungültige IDs (z.B. direkt in der DB gelöschte Aufträge) werden übersprungen
                            if (!auftragsid.IsValidID())
                                continue;

                            // Each sub-order goes through the loading constructor, so it is fully
                            // loaded and gets its own row locker.
                            Fertigungsauftrag unterauftrag = new Fertigungsauftrag(auftragsid);
                            unterAufträge.Add(unterauftrag);
                        }
                    }
                    finally
                    {
                        // The reader is disposed in finally, so it is closed even when loading a
                        // sub-order throws.
                        if (reader != null)
                            reader.Dispose();
                    }
                }

                return unterAufträge;
            }
        }

        /// <summary>
        /// Set only by the loading constructor; while it is null, Editiermodus reports true.
        /// </summary>
        private WindowsControlLibrary.Base.Helper.DataRowLocker rowVersionInfo;

        private int vorkalkulationID = 0;
        private int technologieID = 0;
        private int auftragID;
        private int auftragNummer = 0;
        private int erstelltVonID = 0;
        private int langtextID = 0;
        private string bez2 = "";
        private string version;
        private string zeichnungsNummer = "";
        private bool neu = false;
        private bool geaendert = false;
        private bool inEditFormGeladen = false;
        private bool techPositionCaching = false;
        // HISTORY
        private List<string> history = new List<string>();
        private bool bArchiv = false;
        private bool techKopie = false;
        private bool restriktiveBDE = false;
        private bool bDurchlauf = false;
        private bool bLohnschein = false;
        private bool bMaterialschein = false;
        private bool bKooperation = false;
        private bool bQualitaetskontrollkarte = false;
        private bool bFehlersammelkarte = false;
        private bool bPackanweisung = false;
        private bool bLieferTerminFix = false;
        private bool bMuster = false;

        /// <summary>
        /// Die beiden Felder "DruckoptionsID" und  "Optionen"
        /// beinhalten ebenso wie "Version 1,2,3"  Teilbelegungen von Fertigungsaufträgen.
        /// Zusätzlich wird pro Bit über 4 Stellen die Anzahl der Eigenleistungen (min 0 max 15 möglich!)
        /// für den Fertigungsauftrag abgelegt. Dies dient der Beschleunigung der Anzeige von Fertigungsaufträgen.
        /// </summary>
        private int iDruckoption = 0;
        private int iOptionen = 0;

        /// <summary>
        /// Zeigt an, ob der Fertigungsauftrag bereits gedruckt wurde.
        /// </summary>
        public bool MaterialGedruckt
        {
            get
            {
                return bMaterialschein;
            }
            set
            {
                bMaterialschein = value;
            }
        }

        /// <summary>
        /// Zeigt an, ob der Fertigungsauftrag bereits gedruckt wurde.
        /// </summary>
        public bool LohnscheinGedruckt
        {
            get
            {
                return bLohnschein;
            }
            set
            {
                bLohnschein = value;
            }
        }

        /// <summary>
        /// Zeigt an, ob der Fertigungsauftrag bereits gedruckt wurde.
        /// </summary>
        public bool QualitaetsKontrollGedruckt
        {
            get
            {
                return bQualitaetskontrollkarte;
            }
            set
            {
                bQualitaetskontrollkarte = value;
            }
        }

        /// <summary>
        /// Zeigt an, ob der Fertigungsauftrag bereits gedruckt wurde.
        /// </summary>
        public bool FehlerSammelGedruckt
        {
            get
            {
                return bFehlersammelkarte;
            }
            set
            {
                bFehlersammelkarte = value;
            }
        }

        /// <summary>
        /// Zeigt an, ob der Fertigungsauftrag bereits gedruckt wurde.
        /// </summary>
        public bool DurchlaufGedruckt
        {
            get
            {
                return bDurchlauf;
            }
            set
            {
                bDurchlauf = value;
            }
        }

        /// <summary>
        /// Zeigt an, ob der Fertigungsauftrag bereits gedruckt wurde.
        /// </summary>
        public bool PackanweisungGedruckt
        {
            get
            {
                return bPackanweisung;
            }
            set
            {
                bPackanweisung = value;
            }
        }

        /// <summary>
        /// Zeigt an, ob der Fertigungsauftrag bereits gedruckt wurde.
        /// </summary>
        public bool KooperationGedruckt
        {
            get
            {
                return bKooperation;
            }
            set
            {
                bKooperation = value;
            }
        }

        /// <summary>
        /// Zeigt an, ob der Fertigungsauftrag bereits gedruckt wurde.
        /// </summary>
        public bool AllesGedruckt
        {
            // Only four of the print flags count; the quality-control, defect-collection and
            // cooperation flags are left out.
            get
            {
                return MaterialGedruckt && LohnscheinGedruckt && DurchlaufGedruckt && PackanweisungGedruckt;
            }
        }

        public bool AbbruchWegenArtikelsperre
        {
            get;
            set;
        }

        /// <summary>
        /// Mutterposition des Fertigungsauftrags.
        /// </summary>
        public FertigungsauftragPosition HauptPosition
        {
            get;
            set;
        }

        /// <summary>
        /// Die erste Position des Fertigungsauftrags bezogen auf die Liste.
        /// Sortiert wird dabei nach der Standardsortierung der Fertigungsauftragspositionen.
        /// siehe: Fertigungsauftragsposition.GenericFertigungsauftragPositionComparer
        /// </summary>
        public FertigungsauftragPosition ErstePosition
        {
            // Finds the smallest sub-position under the comparer in one pass; the strict > keeps
            // the earliest of equal positions. Returns null when there are no sub-positions, and
            // HauptPosition must be set.
            get
            {
                GenericFertigungsauftragPositionComparer gvc = new GenericFertigungsauftragPositionComparer();
                FertigungsauftragPosition first = null;

                foreach (FertigungsauftragPosition fap in this.HauptPosition.UnterPositionen)
                {
                    if (first == null)
                    {
                        first = fap;
                        continue;
                    }
                    if (gvc.Compare(first, fap) > 0)
                        first = fap;
                }
                return first;
            }
        }

        /// <summary>
        /// Die letzte Position des Fertigungsauftrags bezogen auf die Liste.
        /// Sortiert wird dabei nach der Standardsortierung der Fertigungsauftragspositionen.
        /// siehe: Fertigungsauftragsposition.GenericFertigungsauftragPositionComparer
        /// </summary>
        public FertigungsauftragPosition LetztePosition
        {
            // Finds the largest sub-position in one pass; the strict < keeps the earlier of equal
            // positions, so with ties the first in list order wins.
            get
            {
                GenericFertigungsauftragPositionComparer gvc = new GenericFertigungsauftragPositionComparer();
                FertigungsauftragPosition last = null;

                foreach (FertigungsauftragPosition fap in this.HauptPosition.UnterPositionen)
                {
                    if (last == null)
                    {
                        last = fap;
                        continue;
                    }
                    if (gvc.Compare(last, fap) < 0)
                        last = fap;
                }

                return last;
            }
        }

        /// <summary>
        /// Gibt an, ob der Fertigungsauftrag geändert wurde
        /// </summary>
        public bool Modified
        {
            [DebuggerStepThrough()]
            get
            {
                return geaendert;
            }
            set
            {
                geaendert = value;
            }
        }

        public bool Editiermodus
        {
            // Orders without a row locker, such as newly created ones, count as editable;
            // otherwise the locker decides.
            get
            {
                if (rowVersionInfo != null)
                    return rowVersionInfo.Editiermodus;
                else return true;
            }
        }

        public bool IsNew
        {
            get
            {
                return neu;
            }
        }

        /// <summary>
        /// Bearbeiter, der diesen Fertigungsauftrag bearbeitet.
        /// </summary>
        public WindowsControlLibrary.Benutzerverwaltung.User Bearbeiter
        {
            get
            {
                return bearbeiter;
            }
            // null is rejected with a translated ApplicationException, so a set Bearbeiter can
            // never be cleared back to null through this setter.
            set
            {
                if (value == null) throw new ApplicationException(Sprachtools.Translate("Geben Sie bitte einen Bearbeiter ein."));
                bearbeiter = value;
            }
        }

        public bool IstLieferterminFix
        {
            get
            {
                return bLieferTerminFix;
            }

            set
            {
                bLieferTerminFix = value;
            }
        }

        public bool IstMuster
        {
            get
            {
                return bMuster;
            }

            set
            {
                bMuster = value;
            }
        }

        public bool InEditFormGeladen
        {
            get
            {
                return inEditFormGeladen;
            }
            // Can become true only while the order is in edit mode; a request for true outside
            // edit mode stores false.
            internal set
            {
                if (value)
                {
                    if (Editiermodus)
                        inEditFormGeladen = true;
                    else
                        inEditFormGeladen = false;
                }
                else
                    inEditFormGeladen = false;
            }
        }

        public bool IstArchiviert
        {
            get
            {
                return bArchiv;
            }
            // Assigning the current value does nothing; otherwise the flag is first passed on to
            // HauptPosition, if there is one, and then stored.
            set
            {
                if (this.bArchiv == value)
                    return;
                if (this.HauptPosition != null)
                    this.HauptPosition.IstArchiviert = value;
                this.bArchiv = value;
            }
        }

        public bool HatOffeneMaterialPositionen
        {
            get
            {
                // true as soon as any position directly under HauptPosition reports open material
                // positions; false without HauptPosition.
                if (this.HauptPosition != null)
                    return this.HauptPosition.UnterPositionen.Any(fapAG => fapAG.HatOffeneMaterialPositionen);

                else return false;
            }

        }

        #endregion

        #region Interface ICustomizedRecord

        WindowsControlLibrary.Customizing.Datensatz _customizing;
        public WindowsControlLibrary.Interfaces.IDaten Data
        {
            get
            {
                // Created once on first read and bound to this record and the Fertigungsauftrag
                // table schema; later reads return the same instance.
                if (this._customizing == null)

                    this._customizing = new WindowsControlLibrary.Customizing.Datensatz(this, Fenvito.Dal.Schema.Tables.Fertigungsauftrag);

                return this._customizing;
            }
        }

        #endregion

        /// <summary>
        /// Fertigungsauftrag max. Plandatenversion
        /// </summary>
        public ZephirDate VersionVon
        {
            get;
            set;
        }

        /// <summary>
        /// Fertigungsauftrag Wunsch Ende
        /// </summary>
        public ZephirDate WunschEnde
        {
            get;
            set;
        }

        /// <summary>
        /// Fertigungsauftrag Wunsch Anfang
        /// </summary>
        public ZephirDate WunschStart
        {
            get;
            set;
        }
    }
}
