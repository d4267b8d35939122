/*
 * Holds the shared state and construction logic of a business document (Beleg): header fields,
 * totals, default accounts and cost centres, positions, and links to main documents. One
 * constructor path loads an existing document by ID: it registers the document with a
 * BelegController and reads the header. The other creates a new document inside a database
 * transaction: it applies purchase or sales defaults from the WaWi setup, draws a running document
 * number, saves, registers with the controller and logs the creation in the history. Positions,
 * main-document IDs, statistics, history and setup are loaded on first access and then cached in
 * fields. Setters of tracked fields pass the old and new values to the DatensatzHistory before
 * storing.
 */
#pragma warning disable RCS1029

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Misc;
using FiBuModul;
using FiBuModul.Base;
using FiBuModul.Kostenstelle;
using FiBuModul.Sachkonto;
using FiBuModul.Steuerschlüssel;
using FiBuModul.Zahlungsbedingungen;
using PersonalModul;
using ProjektModul;
using Stammdaten.Rohstoffpreise;
using Tools;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Artikel.Serials;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Base;
using WaWi.Belege.BaseGUI;
using WaWi.Belege.GAEB;
using WaWi.Belege.Interfaces;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Geschäftspartner;
using WaWi.Geschäftspartner.Ansprechpartner;
using WaWi.Geschäftspartner.ProvisionsgruppenModul;
using WindowsControlLibrary;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.BankenControls.KontenControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Währungen;
using WindowsControlLibrary.Änderungsverfolgung;
using Fenvito.Dal.Schema;

namespace WaWi.Belege.Base;

public abstract partial class BelegBase : BelegExt, IBeleg, ILockableDatensatz2, ILagerbewegung, IDisposable
{
    public static readonly string abr_tsr;

    /// <summary>
    /// Created empty in the private base constructor, so every instance, new or loaded, starts with
    /// a non-null list.
    /// </summary>
    private readonly ZSortedList<int> gesperrteHauptBelege;

    internal BelegStatistik[] stats;
    private readonly DbConnection dbConn;
    private readonly User user;
    private DatensatzHistory history;
    /// <summary>
    /// Created together with artikelPositionen, which the PositionsCollection constructor fills
    /// through its out parameter. This happens either at once in the new-document constructor or
    /// lazily in the Positionen getter.
    /// </summary>
    private PositionsCollection positionen;
    private PositionsCollection positionenKumuliert;
    private ArtikelPositionsCollection artikelPositionen;
    private HauptbelegeHelper hauptBelege;

    /// <summary>
    /// Taken from a static counter in the private constructor, so it numbers instances in this
    /// process and is independent of the database BelegID.
    /// </summary>
    public readonly int UID;

    private BelegTyp belegTyp;

    /// <summary>
    /// Bezeichnung
    /// </summary>
    public abstract string GeschäftspartnerBez { get; }

    protected abstract WaWi.Geschäftspartner.Geschäftspartner GeschäftspartnerLaden(int ID);

    private WaWi.Geschäftspartner.Geschäftspartner firma;
    private Bankverbindung bankverbindung;

    /// <summary>
    /// Only the load-by-ID constructor creates a locker here; the new-document constructor leaves
    /// it null.
    /// </summary>
    private DataRowLocker2 rowLocker = null;
    private Anschrift anschrift;

    private Zahlungsbedingung zahlungsbedingung;

    private readonly Steuerschlüsselwrapper stSchl = new();
    private User bearbeiter;

    private WertEinheit gesamtGewicht = WertEinheit.GetWertEinheit(0, 19);

    private LagerPlatz defaultLagerplatz;
    private SachKonto defaultkonto;
    private Kostenstelle defaultKostenstelle, defaultKostenstelle2, defaultKostenstelle3, defaultKostenträger, defaultKostenträger2, defaultKostenträger3;

    private LieferanschriftCollection lieferAnschriften;
    private Lieferanschrift lieferanschriftÜbernahme = null;
    private Vertreter defaultVertreter1, defaultVertreter2;

    private Projekt projekt;

    private KonsistenzFehlerTyp fehlerTypen;

    private readonly IList konsistenzfehler = new ArrayList();
    /// <summary>
    /// Exposed as a plain IEnumerable over the internal list, so callers can read the consistency
    /// errors but cannot add to them through this property.
    /// </summary>
    public IEnumerable Konsistenzfehler
    {
        get { return konsistenzfehler; }
    }

    public KonsistenzFehlerTyp KonsistenzFehlerTypen
    {
        get { return fehlerTypen; }
    }

    private Ansprechpartner ansp;
    private Mitarbeiter betreuer;

    /// <summary>
    /// Public mutable flags; the code here sets none of them except neuladen's initial value.
    /// </summary>
    public bool CacheDataFromDB;

    public bool ZumLöschenMarkiert;

    private BelegController belegController = null;

    private Form belegeForm;

    /// <summary>
    /// Belegcontroller
    /// </summary>
    public BelegController Belegcontroller
    {
        get
        {
            // Creates a weak controller if the field is null. The private constructor already
            // assigns one, so this fallback only matters once the field has been cleared.
            return belegController ?? (belegController = BelegController.CreateBelegControllerWeak());
        }
    }

    /// <summary>
    /// Belegstatistiken
    /// </summary>
    private BelegStatistik[] belegStat = null;

    private int kontoID = -1;

    private WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung wawieinrichtung;

    public WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung Wawieinrichtung
    {
        get
        {
            // Cached after the first call. The new-document constructor reads the setup through
            // its own GetEinrichtung call instead, so it does not fill this cache.
            return wawieinrichtung ?? (wawieinrichtung = WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung());
        }
    }

    private Ansprechpartner rechnungansp;
    private WaWi.Geschäftspartner.Geschäftspartner rechnunggeschäftspartner;

    private ChargenVorgabe chargenVorgabe = ChargenVorgabe.Keine;

    private SerialVorgabe serialVorgabe = SerialVorgabe.Keine;

    private ZeichnungsnummerVorgabe zeichnungsnummerVorgabe = ZeichnungsnummerVorgabe.Keine;

    /// <summary>
    /// Belegnummer Druck
    /// </summary>
    private string belegnummerdruck = "";

    private string belegnummer2 = "";

    private ZephirDate aUBestätigtAm;
    private ZephirDate belegDatum;
    private ZephirDate leistungsDatum;
    private ZephirDate erstellt;
    private ZephirDate fälligkeitsDatum;
    private ZephirDate fälligkeitsDatumBestätigt;
    private ZephirDate fälligkeitsDatum2;
    private ZephirDate geändert;
    private ZephirDate kursDatum;
    private ZephirDate letzteZahlung;
    private ZephirDate mhd;

    public bool buchungsmodus;
    public bool IstKassenbeleg;
    private bool deleted;
    /// <summary>
    /// While true, every read of HauptbelegeIDs runs its lookup again and appends any new IDs; when
    /// false, the list built so far is returned unchanged.
    /// </summary>
    public bool neuladen = true;
    /// <summary>
    /// The same Tables.Einkaufbeleg table is used for every document type, purchase and sales
    /// alike; the number allocation in the constructor and the SQL in the main-document queries
    /// also use it.
    /// </summary>
    private readonly EinkaufbelegTable table = Tables.Einkaufbeleg;

    private bool abgeschlossen;
    private bool archiv;
    private decimal belegRabatt;
    private bool ausgedruckt;
    private bool barzahlung;
    private bool bestätigt;
    private bool bezahlt;
    private decimal bereitsBezahlt;
    private decimal bruttoGesamtwert;
    private decimal[] stSchlGesamtWert = new decimal[3];
    private decimal bruttoGesamtWertGaeb;
    private bool datevAusgelagert;
    private bool direktLieferung;
    private bool disposed;
    private decimal energiekostenZuschlag;
    private bool fakturaWerteGeschützt;

    /// <summary>
    /// FiBu-Konsistenzprüfung Toleranz
    /// </summary>
    private static decimal konsistenzprüfungstoleranz;

    private bool verschiedenebeleg;
    private int angebotsstatusID = -1;
    private bool gaebModus;
    private bool geschützt = false;
    private DatabaseLibrary.Misc.eTriState bestellungAuftrag = DatabaseLibrary.Misc.eTriState.Unchecked;
    public ZList<int> BsArtIDs = new();
    public ZList<int> LfKatIDs = new();
    private bool initialisiereBeleg;
    private bool istFremdwährung;
    private bool isnew;
    private bool istFix;
    private bool komplettLieferung;
    private bool konsignation;
    private bool modified;
    private bool needStatsUpdate;
    private int chargenAddon = 1;
    private int serialAddon = 1;
    private int zeichnungsAddon = 1;
    private int geschäftspartnerID = -1;
    private int kostenstelleID = -1;
    private int kostenstelleID2 = -1;
    private int kostenstelleID3 = -1;
    private int kostenträgerID = -1;
    private int kostenträgerID2 = -1;
    private int kostenträgerID3 = -1;
    private int rechnungansprID = -1;
    private int rechnunggeschäftspartnerID = -1;

    /// <summary>
    /// RechnungsBezeichnung
    /// </summary>
    private string rechnungAnspBez = "";

    private WindowsControlLibrary.Belege.ArtikelDruckAnsicht defaultArtikelDruckAnsicht = ArtikelDruckAnsicht.SpaltenAnsicht;
    private WindowsControlLibrary.Belege.ArtikelDruckAnsicht defaultArtikelDruckAnsichtVorbeleg = ArtikelDruckAnsicht.SpaltenAnsicht;

    private decimal marge;
    private decimal margeGaeb;
    private decimal nettoGesamtwert;
    private decimal[] stSchlGesamtWertGaeb = new decimal[3];
    private decimal nettoGesamtWertGaeb;
    private decimal proformarechnungBetrag;
    private decimal qStGewinnBetrag;
    private decimal qStGwStBetrag;
    private decimal qStMwStBetrag;
    private bool rechnungErhalten;
    private bool rechnungexportiert;
    private decimal bruttoGesamtwertRoh, bruttoGesamtwertRohGaeb, nettoGesamtwertRoh, nettoGesamtwertRohGaeb, rohgewinn, rohgewinnGaeb;
    private int nks_Währung = 2;
    private decimal wechselgeld;
    private bool repariert;
    private bool umgerechnet;
    private bool verbucht;
    private bool vertreterAbgerechnet;
    private bool vorgangAbgeschlossen;
    private bool wareErhalten;
    private bool wasChanged;
    private int anspID;
    private int artikelpositionsAnzahl;
    private int bankverbindungID;
    private int bearbeiterID;
    private int betreuerID;
    private int chance;
    private decimal skontiert1;
    private decimal skontiert1Gaeb;
    private decimal skontiert2;
    private decimal skontiert2Gaeb;
    private decimal skontoBetrag1;
    private decimal skontoBetrag1Gaeb;
    private decimal skontoBetrag2;
    private decimal skontoBetrag2Gaeb;
    private decimal steuerBetrag;
    private decimal steuerBetragGaeb;
    private decimal[] stSchlSteuerBeträge = new decimal[3];
    private decimal[] stSchlSteuerBeträgeGaeb = new decimal[3];
    private decimal[] stSchlSteuerBeträgeGaebOhneKurs = new decimal[3];
    private decimal[] stSchlGesamtWertGaebOhneKurs = new decimal[3];
    private int defaultLieferanschriftID;
    private int defaultVertreterAnteil2;
    private int defaultVertreterID1;
    private int defaultVertreterID2;
    private int fixeLieferanschriftID;
    private int formularID;
    private int lieferantennummer;
    private int ortID;
    private string ortName;
    private int positionsnummernSchrittweite;
    private int preisliste;
    private int projektID;
    private int version;
    private int vertragid;
    private long belegnummer;
    private long orignummer;
    private string fakturahinweis = "";
    private string lieferantenAnsp = "";
    private string lieferantenBez = "";
    private string lieferantenBez2 = "";
    private string lieferantenBez3 = "";
    private string notizen = "";
    private string objektBezeichnung = "";
    private string warningMessage = "";
    private GAEBInfo.GAEBversion gaebVersion = GAEBInfo.GAEBversion.NO_GAEB;

    private readonly List<Stammdaten.Rohstoffpreise.Rohstoffpreis> tempRohstoffpreiseList = new();

    /// <summary>
    /// Returns the document's own list instance, so callers that add or remove entries change this
    /// document's list directly.
    /// </summary>
    public List<Stammdaten.Rohstoffpreise.Rohstoffpreis> TempRohstoffpreiseList
    {
        get
        {
            return tempRohstoffpreiseList;
        }
    }

    /// <summary>
    /// Common base of every constructor through this(...) chaining. It runs before the chained
    /// constructor's body and sets the UID, the weight, the address-dialog flag, the controller and
    /// the locked-main-document list.
    /// </summary>
    private BelegBase(BelegController Belegcontroller)
    {
        lock (locker)
        {
            // The increment is done under the lock so that two threads constructing documents at
            // the same time cannot receive the same UID.
            UID = ++counter;
        }

        Gesamtgewicht = WertEinheit.GetWertEinheit(0, 19);
        AnschriftÄnderungsDialogAktiv = true;
        // A null controller argument is replaced by a weak controller, so belegController is never
        // null after construction.
        belegController = Belegcontroller ?? BelegController.CreateBelegControllerWeak();

        gesperrteHauptBelege = new ZSortedList<int>();
    }

    /// <summary>
    /// Dummy-Konstruktor für Cloning()
    /// </summary>
    /// <param name="BelegTyp"></param>
    protected BelegBase(BelegTyp BelegTyp) : this(BelegTyp, null, null, TypSchlüssel.Standard)
    {
    }

    /// <summary>
    /// Created eine Referenz auf einen existierenden Beleg
    /// </summary>
    /// <param name="BelegID"></param>
    protected BelegBase(int BelegID) : this(BelegID, null)
    {
    }

    /// <summary>
    /// Created eine Referenz auf einen existierenden Beleg
    /// </summary>
    /// <param name="BelegID"></param>
    /// <param name="Belegcontoller"></param>
    /// <param name="PrüfungGaebModus"></param>
    protected BelegBase(int BelegID, BelegController Belegcontoller, bool PrüfungGaebModus = false) : this(Belegcontoller)
    {
        // The user is read first because the database connection is taken from it.
        user = User.Current;
        dbConn = user.Datenbankverbindung;
        belegID = BelegID;
        // The locker is created only after belegID is assigned.
        rowLocker = CreateDataRowLocker();
        // The document is registered with the controller before the header is read, so other code
        // that asks the controller can already find it while it loads.
        belegController.Add_or_Replace_Beleg(this, false);
        // Marks the totals as outdated; they are recomputed from the positions later rather than
        // at this point.
        needStatsUpdate = true;
        LadeBelegkopf(true, PrüfungGaebModus);
    }

    /// <summary>
    /// Erzeugt einen neuen Beleg
    /// </summary>
    /// <param name="BelegTyp"></param>
    /// <param name="Belegcontoller"></param>
    protected BelegBase(BelegTyp BelegTyp, BelegController Belegcontoller) : this(BelegTyp, Belegcontoller, null, TypSchlüssel.Standard)
    {
    }

    /// <summary>
    /// Erzeugt einen neuen Beleg
    /// </summary>
    /// <param name="belegTyp"></param>
    /// <param name="Belegcontoller"></param>
    /// <param name="Token"></param>
    protected BelegBase(BelegTyp belegTyp, BelegController Belegcontoller, Token Token, [Optional] TypSchlüssel Typschlüssel) : this(Belegcontoller)
    {
        // isnew makes the Positionen getter skip LadePositionen and UpdateStats, since a new
        // document has no stored positions to load.
        isnew = true;
        // History logging is off while the defaults below (payment terms, cost centres, dates,
        // store) are assigned, so they are not recorded as user edits. It is switched back on just
        // before the creation entry is logged.
        History.Enabled = false;
        user = User.Current;
        this.belegTyp = belegTyp;
        dbConn = user.Datenbankverbindung;
        // The position collections are created empty right away instead of lazily, because there
        // is nothing to load for a new document.
        positionen = new PositionsCollection(this, out artikelPositionen);

        IDbTransaction transaction = null;
        try
        {
            // A single transaction covers number allocation, the possible setup change, the first
            // Save and the default delivery address. Any exception rolls all of them back in the
            // catch block.
            transaction = dbConn.BeginTransaction_OBSOLETE();
            var w = WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung();//hole die Standardeinstellungen

            // Purchase documents take the EK payment and cost-centre defaults; every other type
            // takes the VK defaults.
            if (BelegTypen.IstEinkaufbeleg(this.belegTyp))//das ist ein Einkaufsbeleg
            {
                Zahlungsart = w.EKZahlungsart;
                Zahlungsbedingung = w.EKZahlungsbedingung;
                DefaultKostenstelle = w.DefaultKSTEK;
                DefaultKostenträger = w.DefaultKTREK;
            }
            else//das ist ein Verkaufsbeleg
            {
                Zahlungsart = w.VKZahlungsart;
                Zahlungsbedingung = w.VKZahlungsbedingung;
                DefaultKostenstelle = w.DefaultKSTVK;
                DefaultKostenträger = w.DefaultKTRVK;
            }

            // Every date is taken from the database server's clock, not the local machine, so all
            // clients stamp new documents consistently.
            ZephirDate servertime = new(dbConn.GetDateTime());

            BelegDatum = servertime;
            FälligkeitsDatum = servertime;
            // Runs after Zahlungsbedingung has been assigned above and the due date has been set
            // to the server date, so the calculation starts from those values.
            FälligkeitsDatumBerechnen();
            erstellt = servertime;
            geändert = servertime;
            Bearbeiter = User.Current;
            anschrift = new Anschrift(true);

            // Both variables start with the same ID. GetLaufendeNummer gets newVergabeart by ref
            // and may change it. If it returns a different ID, the setup is switched to that
            // allocation method and saved. For example, setup ID 1 and a returned ID 2 store
            // method 2 in the setup.
            int oldVergabeart = w.Nummernvergabeart.ID;
            int newVergabeart = w.Nummernvergabeart.ID;

            // The running number is returned as a string. If it is not numeric, long.Parse throws,
            // and the catch block rolls the transaction back.
            belegnummer = long.Parse(WindowsControlLibrary.LaufendeNummern.Laufnummer.GetLaufendeNummer(GetNummernBez(), Tables.Einkaufbeleg, Tables.Einkaufbeleg.BelegNummer, Tables.Einkaufbeleg.BelegTyp, (int)this.belegTyp, servertime, ref newVergabeart));
            if (oldVergabeart != newVergabeart)
            {
                // The setup must be put into edit mode before its field is changed and saved, and
                // it leaves edit mode afterwards.
                w.QueryEditmode();
                w.Nummernvergabeart = WindowsControlLibrary.LaufendeNummern.Nummervergabe.GetByID(newVergabeart);
                w.Save();
                w.LeaveEditmode();
            }
            // orignummer keeps the number first allocated, separately from belegnummer.
            orignummer = belegnummer;

            // A Kassenbon created by the controller named KassenBelegEditFormular uses the print
            // parameters of KASSENBELEG_Employee_Verkauf; every other type uses its own.
            var setting = w.GetBelegtypDruckparameter(this.belegTyp == BelegTyp.Kassenbon && belegController.Name == "KassenBelegEditFormular" ? BelegTyp.KASSENBELEG_Employee_Verkauf : this.belegTyp, false);

            DefaultArtikelDruckAnsicht = setting.ArtikelDruckAnsicht;
            DefaultArtikelDruckAnsichtVorbeleg = setting.ArtikelDruckAnsichtVorbeleg;
            BelegDruckeinstellungen = setting.BelegDruckeinstellungen;
            TypSchlüssel = Typschlüssel;
            // Down-payment invoices that are not pro forma get the Abschlagsrechnung type key. The
            // bitwise OR adds manual position numbers while keeping the other print flags loaded
            // from the setup.
            if (IsAbschlagsrechnung(this) && !BelegTypen.IstProformarechnung(BelegTyp))
            {
                TypSchlüssel = TypSchlüssel.Abschlagsrechnung;
                belegDruckeinstellungen |= BelegDruckeinstellungen.ManuellePositionsnummern;
            }


            var le = LagerEinrichtung.GetEinrichtung();
            // The store setup is reloaded so the standard store comes from current data rather
            // than from an earlier cached copy.
            le.Reload();
            if (this.belegTyp == BelegTyp.REPARATUR_VORGANG || this.belegTyp == BelegTyp.REPARATUR_ARBEITSBERICHT)
            {
                // Repair documents use the setup's repair store and fall back to the standard
                // store when none is set.
                DefaultLagerplatz = w.ReparaturLager ?? le.Standardlager;
            }
            else
            {
                DefaultLagerplatz = le.Standardlager;
            }

            PositionsnummernSchrittweite = w.PositionsnummernSchrittweite;
            // The exchange rate starts at 1, which matches the client's own currency assigned
            // next.
            Kurs = 1;

            Währung = Mandant.Current.Währung;
            // Evaluated after Währung is assigned, so it reflects the currency just set from the
            // client.
            IstFremdwährung = !(währungID == Mandant.Current.WährungID);

            // The first Save writes the document inside the transaction. It must come before the
            // controller registration and the delivery address below, because both refer to this
            // document.
            Save(Token);

            Trace.WriteLine("CREATE BELEG " + this.TRACE_Kennung() + " : " + belegController.TRACE_Kennung(), "><<°>");
            // When registration returns 2, the controller is synchronised right away.
            if (belegController.Add_or_Replace_Beleg(this, false) == 2)
            {
                belegController.SYNC();
            }

            // Purchase main documents other than return orders receive a default delivery address
            // built from the client's own address and named after the client's Firma1.
            if (BelegTypen.IstHauptbeleg(this.belegTyp) && BelegTypen.IstEinkaufbeleg(this.belegTyp) && !BelegTypen.IstRückgabeauftrag(this.belegTyp))
            {
                new Lieferanschrift(this, Mandant.Current.Anschrift)
                {
                    Bezeichnung = Mandant.Current.Firma1,
                    IsDefault = true
                }.Save();
            }

            History.Enabled = true;
            // Logged only after History is re-enabled; while it is disabled, the creation entry
            // would not be written.
            History.LogDatensatzErstellt(null);

            transaction.Commit();

            // Set after the commit, so the currency's decimal places are applied outside the
            // transaction.
            NksBelegwährung = Währung.Nachkommastellen;
        }
        catch (Exception ex)
        {
            // The null check covers a failure inside BeginTransaction_OBSOLETE itself, before any
            // transaction exists to roll back.
            transaction?.Rollback();
            throw ex;
        }
    }

    /// <summary>
    /// The history object is created on first access and reused afterwards.
    /// </summary>
    public DatensatzHistory History => history ?? (history = new DatensatzHistory(HistoryModul.Belege, this));


    public Preisbasis PreisbasisÜberführung
    {
        get => preisbasisÜberführung;
        set => preisbasisÜberführung = value;
    }
    private BruttoNetto bruttoNetto = BruttoNetto.Netto;
    private ZahlungsArt zahlungsart = FiBuModul.Base.ZahlungsArt.Kein;
    /// <summary>
    /// Brutto/Netto
    /// </summary>
    public override BruttoNetto BruttoNetto
    {
        get
        {
            return bruttoNetto;
        }
        set
        {
            // Records the change under the translated label "Bezug" with the old and new values
            // before storing.
            History.OnUpdateValue(Sprachtools.Translate("Bezug"), bruttoNetto, value);
            bruttoNetto = value;
        }
    }
    /// <summary>
    /// Belegart
    /// </summary>
    public override BelegTyp BelegTyp
    {
        get
        {
            return belegTyp;
        }
        set
        {
            // Unlike most setters here, changing the type is not logged in the history.
            belegTyp = value;
        }
    }

    public HauptbelegeHelper HauptBelege
    {
        get
        {
            // Called first so that the positions are loaded before the main documents are
            // collected.
            GetArtikelCollection();

            // The helper is built once from HauptbelegeIDs. Later changes to neuladen or to the ID
            // list do not rebuild it.
            if (hauptBelege == null)
            {
                hauptBelege = new HauptbelegeHelper(this);
                hauptBelege.AddRange(HauptbelegeIDs);
            }

            return hauptBelege;
        }
    }

    public ArtikelPositionsCollection ArtikelPositionen
    {
        get
        {
            return GetArtikelCollection();
        }
    }

    public PositionsCollection Positionen
    {
        get
        {
            // Created on first access. For a stored document, the positions are loaded and the
            // totals recomputed. If that fails, the exception text is recorded as a warning of
            // type Anderes and the exception is rethrown.
            if (positionen == null)
            {
                try
                {
                    positionen = new PositionsCollection(this, out artikelPositionen);
                    if (!isnew)
                    {
                        LadePositionen();
                        UpdateStats(true);
                    }
                }
                catch (Exception ex)
                {
                    AddWarning(ex.ToString(), KonsistenzFehlerTyp.Anderes);
                    throw;
                }
            }

            return positionen;
        }
    }

    private readonly List<int> list = new();
    public List<int> HauptbelegeIDs
    {
        get
        {
            // A return document counts as a main document only when IstRetoureHauptbeleg returns
            // 1; other types follow BelegTypen.IstHauptbeleg. A main document lists itself. Any
            // other document lists the distinct BestellungIDs reached through its positions. The
            // list is never cleared, and Contains keeps duplicates out across repeated reads.
            if (neuladen)
            {
                bool haupt = BelegTypen.IstRetourebeleg(belegTyp)
                    ? IstRetoureHauptbeleg() == 1
                    : BelegTypen.IstHauptbeleg(belegTyp);

                if (haupt)
                {
                    if (!list.Contains(ID))
                        list.Add(ID);
                }
                else
                {
                    // Rows with eFolgeverarbeitungsTyp 3 are excluded; IFNULL treats NULL as 0, so
                    // those rows are kept.
                    string commandstring =
                        "SELECT DISTINCT bap.BestellungID\n FROM einkaufbeleg eb\n JOIN einkaufartikelpositionen eap ON eb.BelegID=eap.BelegID\n JOIN bestellungartikelpositionen bap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID AND IFNULL(bap.eFolgeverarbeitungsTyp,0)<>3\n WHERE eb.BelegID="
                        + belegID.ToString();

                    using (DataReaderEx dri = dbConn.getResultReaderEx(commandstring))
                    {
                        while (dri.Read())
                        {
                            // This local ID shadows the document's own ID property inside the
                            // loop.
                            int ID = dri.GetInt32(0);
                            if (!list.Contains(ID))
                                list.Add(ID);
                        }
                    }
                }
            }

            return list;
        }
    }

    public List<int> HauptbelegeIDs_Komplett
    {
        get
        {
            // Follows each linked position up to three predecessor levels through
            // VorgaengerArtikelPositionenID. Each row holds the order IDs from the nearest level
            // to the farthest. The result is built fresh on every read, without caching.
            string cs =
                "SELECT DISTINCT bap1.BestellungID,bap2.BestellungID,bap3.BestellungID,bap4.BestellungID\n FROM einkaufbeleg eb\n";

            bool haupt = BelegTypen.IstRetourebeleg(belegTyp)
                ? IstRetoureHauptbeleg() == 1
                : BelegTypen.IstHauptbeleg(belegTyp);

            if (haupt)
            {
                cs +=
                    " JOIN bestellungartikelpositionen bap1 ON eb.BelegID=bap1.BestellungID AND IFNULL(bap1.eFolgeverarbeitungsTyp,0)<>3\n";
            }
            else
            {
                cs +=
                    " JOIN einkaufartikelpositionen eap ON eb.BelegID=eap.BelegID\n JOIN bestellungartikelpositionen bap1 ON eap.BestellungArtikelPositionenID=bap1.BestellungArtikelPositionenID AND IFNULL(bap1.eFolgeverarbeitungsTyp,0)<>3\n";
            }

            cs +=
                " LEFT JOIN bestellungartikelpositionen bap2 ON bap1.VorgaengerArtikelPositionenID=bap2.BestellungArtikelPositionenID AND IFNULL(bap2.eFolgeverarbeitungsTyp,0)<>3\n LEFT JOIN bestellungartikelpositionen bap3 ON bap2.VorgaengerArtikelPositionenID=bap3.BestellungArtikelPositionenID AND IFNULL(bap3.eFolgeverarbeitungsTyp,0)<>3\n LEFT JOIN bestellungartikelpositionen bap4 ON bap3.VorgaengerArtikelPositionenID=bap4.BestellungArtikelPositionenID AND IFNULL(bap4.eFolgeverarbeitungsTyp,0)<>3\n WHERE eb.BelegID="
                + belegID.ToString();

            List<int> l = new();

            using (DataReaderEx dr = dbConn.getResultReaderEx(cs))
            {
                while (dr.Read())
                {
                    int cur;

                    // For a main document, column 0 is its own ID, because bap1 is joined on its
                    // own BelegID, so only the predecessors from column 1 on are added. Reading
                    // stops at the first NULL column, since a broken chain has no further levels.
                    // For example, a non-main row (10, 7, NULL, NULL) adds 10 and 7.
                    for (int i = haupt ? 1 : 0; i < 4; i++)
                    {
                        if (dr.IsDBNull(i))
                            break;

                        cur = dr.GetInt32(i);
                        if (!l.Contains(cur))
                            l.Add(cur);
                    }
                }
            }

            return l;
        }
    }

    /// <summary>
    /// Prints in the document currency when DruckInBelegwährung is set; otherwise in the client's
    /// currency.
    /// </summary>
    public Währung AnzeigeWährung => DruckInBelegwährung ? Währung : Währung.GetByID(Mandant.Current.WährungID);

    public BelegStatistik BelegStat_BW
    {
        get
        {
            // Both statistics properties share one cached array computed from the article
            // positions, so the first read of either fills it. This property returns element 0,
            // BelegStat_MW element 1.
            if (belegStat == null)
                belegStat = GesamtWerteAktualisieren(ArtikelPositionen.Items, Steuerschlüssel, Währung, user, false);

            return belegStat[0];
        }
    }
    public Form BelegeForm
    {
        set
        {
            belegeForm = value;
        }
        get
        {
            return belegeForm;
        }
    }

    public Lieferanschrift LieferanschriftÜbernahme
    {
        set
        {
            lieferanschriftÜbernahme = value;
        }
        get
        {
            return lieferanschriftÜbernahme;
        }
    }
    public BelegStatistik BelegStat_MW
    {
        get
        {
            if (belegStat == null)
            {
                belegStat = GesamtWerteAktualisieren(ArtikelPositionen.Items, Steuerschlüssel, Währung, user, false);
            }

            return belegStat[1];
        }
    }
    public DatabaseLibrary.Misc.eTriState BestellungAuftrag => bestellungAuftrag;

    public ArtikelDruckAnsicht DefaultArtikelDruckAnsicht
    {
        set
        {
            // A history entry is written only when the ID actually changes, so assigning the same
            // print view again is not logged.
            if (defaultArtikelDruckAnsicht.ID != value.ID)
                History.LogFeldGeändertUnbekannt(Sprachtools.Translate("Druckeinstellung"));
            defaultArtikelDruckAnsicht = value;
        }
        get
        {
            return defaultArtikelDruckAnsicht;
        }
    }

    public ArtikelDruckAnsicht DefaultArtikelDruckAnsichtVorbeleg
    {
        set
        {
            if (defaultArtikelDruckAnsichtVorbeleg.ID != value.ID)
                History.LogFeldGeändertUnbekannt(Sprachtools.Translate("Druckeinstellung"));
            defaultArtikelDruckAnsichtVorbeleg = value;
        }
        get
        {
            return defaultArtikelDruckAnsichtVorbeleg;
        }
    }

    public BelegDruckeinstellungen BelegDruckeinstellungen
    {
        set
        {
            if (belegDruckeinstellungen.ID != value.ID)
                History.LogFeldGeändertUnbekannt(Sprachtools.Translate("Druckeinstellung"));
            belegDruckeinstellungen = value;
        }
        get
        {
            return belegDruckeinstellungen;
        }
    }


    /// <summary>
    /// PositionenKumuliert
    /// </summary>
    public PositionsCollection PositionenKumuliert
    {
        get
        {
            if (positionenKumuliert == null)
            {
                // A new collection is created on first access and explicitly cleared, so the
                // cumulated list starts empty.
                positionenKumuliert = new PositionsCollection(this);
                positionenKumuliert.Clear();
            }

            return positionenKumuliert;
        }
        set
        {
            positionenKumuliert = value;
            // The setter dereferences value immediately, so assigning null throws. IsTempKumuliert
            // is set on each entry returned by ToCloneArray.
            positionenKumuliert.ToCloneArray().ToList().ForEach(p =>
            {
                p.IsTempKumuliert = true;
            });
        }
    }

    public ChargenVorgabe ChargenVorgabe
    {
        set
        {
            chargenVorgabe = value;
        }
        get
        {
            return chargenVorgabe;
        }
    }
    public SerialVorgabe SerialVorgabe
    {
        set
        {
            serialVorgabe = value;
        }
        get
        {
            return serialVorgabe;
        }
    }
    public ZeichnungsnummerVorgabe ZeichnungsnummerVorgabe
    {
        set
        {
            zeichnungsnummerVorgabe = value;
        }
        get
        {
            return zeichnungsnummerVorgabe;
        }
    }
    /// <summary>
    /// DefaultProjekt
    /// </summary>
    public Projekt DefaultProjekt
    {
        set
        {
            History.OnUpdateValue(Sprachtools.Translate("Projekt"), projekt, value);
            projekt = value;
            // GetNullSafeID lets null be assigned without throwing, and it keeps projektID in step
            // with the object.
            projektID = DatensatzToolkit.GetNullSafeID(value);
        }
        get
        {
            // The project is loaded lazily when an ID is set. Its Bezeichnung is then replaced
            // with the plain text of the RTF translation that matches the contact's language,
            // skipping texts whose TexteID is 0; if several match, the last one wins.
            if (projekt == null && projektID != 0)
            {
                projekt = new Projekt(projektID);

                if (projekt.BezeichnungSprachText != null && Ansprechpartner != null)
                    foreach (var t in projekt.BezeichnungSprachText.Texte)
                        if (t.SprachID == Ansprechpartner.SprachID)
                            if (t.TexteID != 0)
                                projekt.Bezeichnung = RichTextConverter.ConvertRtfToText(t.Rtf);
            }
            return projekt;
        }
    }
    /// <summary>
    /// Defaultlagerplatz
    /// </summary>
    public WaWi.Artikel.Lagerverwaltung.LagerPlatz DefaultLagerplatz
    {
        set
        {
            // Logged under the translated label "Lager" with the old and new store.
            History.OnUpdateValue(Sprachtools.Translate("Lager"), defaultLagerplatz, value);
            defaultLagerplatz = value;
        }
        get
        {
            return defaultLagerplatz;
        }
    }

    private bool anschriftÄnderungsDialogAktiv = true;

    /// <summary>
    /// The finalizer disposes the document and then detaches it from its controller if a controller
    /// is still set.
    /// </summary>
    ~BelegBase()
    {
        Trace.WriteLine("FINALIZE " + this.TRACE_Kennung(), "><<°>");
        Dispose();
        if (belegController != null)
            _RemoveBelegController_();
    }
}
