/*
 * Wraps one stored row of the einkaufbeleg table (joined with its ort row) as a document object,
 * loaded once in the constructor, and reads its positions on demand from the
 * einkaufartikelpositionen and bestellungartikelpositionen tables. Most header values are read
 * lazily from that row and cached in fields. Money values are divided by the stored rate and
 * rounded to two places when the document currency differs from the client currency.
 * ArtikelPositionenladen builds the position objects, registers up to three tax keys and computes
 * the discount totals. UpdateStats copies computed totals into the GAEB caches and can compare
 * them with the stored totals, collecting warnings. Editing goes through a DataRowLocker2:
 * QueryEditmode locks the row and related main documents, LeaveEditmode releases them, and Save
 * writes the row, lock version and history in one transaction.
 */
using Daten.Basis.Dms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Kostenstelle;
using FiBuModul.Sachkonto;
using FiBuModul.Steuerschlüssel;
using FiBuModul.Steuerschlüssel.Quellensteuerschlüssel;
using FiBuModul.Zahlungsbedingungen;
using PersonalModul;
using ProjektModul;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Forms;
using WaWi.Artikel;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Artikel.Serials;
using WaWi.Belege.Allgemein;
using WaWi.Belege.BaseGUI;
using WaWi.Belege.Interfaces;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Belege.Zugferd;
using WaWi.Geschäftspartner;
using WaWi.Geschäftspartner.Ansprechpartner;
using WaWi.Geschäftspartner.ProvisionsgruppenModul;
using WindowsControlLibrary;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.BankenControls.KontenControls;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Änderungsverfolgung;
using Benutzerverwaltung = WindowsControlLibrary.Benutzerverwaltung;
using Einheiten = WindowsControlLibrary.SpecialControls.Einheiten;
using Mandanten = WindowsControlLibrary.Mandanten;
using Misc = WindowsControlLibrary.Misc;
using Währungen = WindowsControlLibrary.Währungen;

namespace WaWi.Belege.Base
{
  /// <summary>
  /// Document object built from an existing header row. Its getters read columns of zdt, and the
  /// few setters that work write either into zdt, recording the change in History first, or only
  /// into a cached field that is never persisted. Totals come in three flavours: converted by the
  /// rate (plain names), taken as stored (_FW and Fremdwährung variants in the same currency case),
  /// and GAEB values that UpdateStats fills. In GAEB mode most plain totals redirect to their GAEB
  /// counterparts.
  /// </summary>
  public class Beleg_aus_DB : BelegExt, IBeleg, IDatensatzExt, IDatensatz, IDatabaseRow, ILockableDatensatz2, ILockableDatensatz, ILagerbewegung
  {
    /// <summary>
    /// User current at construction time. Supplies the database connection, is handed to the row
    /// locker, and is passed when tax keys, cost centres and the payment terms are created, so
    /// every object built here uses this user even if the current user changes later.
    /// </summary>
    private readonly Benutzerverwaltung.User user;
    /// <summary>
    /// The single header row, keyed by BelegID. Column getters read it on every access unless a
    /// field caches the value, the working setters write into it, and Save pushes it back with
    /// zdt.Update() inside a transaction.
    /// </summary>
    private readonly ZephirDataTable zdt;
    /// <summary>
    /// Position objects built by ArtikelPositionenladen in reading order, purchase positions first
    /// and order positions after them. They are copied into apc at the end of loading. Loading runs
    /// only while apc is null, so the list is filled once per instance.
    /// </summary>
    private readonly List<IArtikelPosition> myArtikel = new List<IArtikelPosition>();
    /// <summary>
    /// Main documents that QueryEditmode tried to lock. A non-empty list makes the shorter
    /// LeaveEditmode overloads ask for the main documents to be unlocked too, and the full
    /// LeaveEditmode removes each main document from the list as it unlocks it.
    /// </summary>
    private readonly List<IBeleg> gesperrteHauptBelege = new List<IBeleg>();
    /// <summary>
    /// Fixed in the constructor by comparing the document currency with the client currency. When
    /// true, every converted getter divides stored amounts by kurs and rounds to two places. It is
    /// not recomputed if the currency data changes later.
    /// </summary>
    private readonly bool belegInFremdwährung;
    private readonly DbConnection dbConn;
    /// <summary>
    /// Row lock on einkaufbeleg for this BelegID. Edit-mode flags, token, version and CheckEditmode
    /// all delegate to it, and Save calls Modify on it inside the transaction.
    /// </summary>
    private readonly DataRowLocker2 rowLocker;
    /// <summary>
    /// Zero means the type has not been read yet. The BelegTyp getter reads the column while this
    /// is zero, so a stored type of 0 is read again on every access.
    /// </summary>
    private BelegTyp belegtyp;
    private DatensatzHistory history;
    private Anschrift anschrift;
    private Steuerschlüsselwrapper stSchl;
    private Zahlungsbedingung zahlungsbedingung;
    /// <summary>
    /// Position collection. It stays null until ArtikelPositionenladen creates it, and the null
    /// check is what ArtikelPositionen, BelegPosition and UpdateStats use to trigger loading.
    /// </summary>
    private ArtikelPositionsCollection apc;
    private ZephirDate belegDatum;
    private ZephirDate leistungsDatum;
    private Ansprechpartner ansp;
    private Geschäftspartner.Geschäftspartner geschäftspartner;
    private Geschäftspartner.Geschäftspartner rechnungsgeschäftspartner;
    private HauptbelegeHelper hauptBelege;
    private readonly BelegController belegcontroller;
    private KonsistenzFehlerTyp fehlerTypen;
    private ZahlungsArt zahlungsart;
    private Bankverbindung bankverbindung;
    /// <summary>
    /// GAEB mode switches most total getters to the GAEB fields. The constructor sets it for final
    /// invoices when asked to; otherwise it starts false.
    /// </summary>
    private bool gaebModus;
    /// <summary>
    /// The three-slot arrays follow the order of the tax-key slots StSchlID1..3. The plain and
    /// Fremdwährung arrays are filled lazily from the row. The Gaeb and GaebOhneKurs arrays start
    /// as zeros and are replaced wholesale by UpdateStats.
    /// </summary>
    private decimal[] steuerschlüsselGesamtWert;
    private decimal[] steuerschlüsselGesamtWertGaeb;
    private decimal[] steuerschlüsselGesamtWertGaebOhneKurs;
    private decimal[] steuerschlüsselSteuerBetrag;
    private decimal[] steuerschlüsselSteuerBetragGaeb;
    private decimal[] steuerschlüsselSteuerBetragGaebOhneKurs;
    private decimal[] steuerschlüsselGesamtWertFremdwährung;
    private decimal[] steuerschlüsselSteuerBetragFremdwährung;
    private decimal marge;
    private decimal nettoGesamtwertGaeb;
    private decimal rohGewinnGaeb;
    /// <summary>
    /// Discount values in stored amounts, not yet divided by the rate. ArtikelPositionenladen
    /// resets and computes skontoBetrag1, skontoBetrag2 and skontoGesamtwert. UpdateStats sets
    /// skontoBetrag1Gaeb and skontoBetrag2Gaeb. Until those methods run, all of them are zero.
    /// </summary>
    private decimal skontoBetrag1;
    private decimal skontoBetrag1Gaeb;
    private decimal skontoBetrag2;
    private decimal skontoBetrag2Gaeb;
    private decimal skontoGesamtwert;
    private decimal skontoGesamtwertGaeb;
    /// <summary>
    /// Last values returned by the QSt getters. Each getter overwrites its field on every access,
    /// so these hold only the most recent read. The local of the same name in
    /// ArtikelPositionenladen is a separate variable.
    /// </summary>
    private decimal qStGewinnBetrag;
    private decimal qStGwStBetrag;
    private decimal qStMwStBetrag;
    private decimal steuerBetragGaeb;
    /// <summary>
    /// Cached bank account ID. The getter replaces it from the row whenever the cached value is not
    /// a valid ID.
    /// </summary>
    private int bankverbindungID;
    private int belegPositionID;
    /// <summary>
    /// Decimal places of the document currency. The Währung getter sets it on first load and
    /// NksBelegwährung refreshes it from Währung each time it is read.
    /// </summary>
    private int nks_Währung;
    private int ortID;
    /// <summary>
    /// Print number held only in memory. It is never read from or written to the row, so it stays
    /// null until a caller sets it.
    /// </summary>
    private string belegnummerDruck;
    private string ortName;
    /// <summary>
    /// Warning text built by AddWarning, one line per warning ending with CRLF. UpdateStats(true)
    /// clears it before collecting new warnings.
    /// </summary>
    private string warningMessage;

    /// <summary>
    /// Loads the header row at once; positions, partners, tax keys and most other details load
    /// later on first access. BelegPositionID, when valid, limits position loading to that single
    /// position and changes what Marge returns.
    /// </summary>
    public Beleg_aus_DB(int BelegID, bool PrüfungGaebModus = true, int BelegPositionID = 0)
    {
      // belegID and user must be set before CreateDataRowLocker2 runs two lines below, because the
      // locker is built from both. Reordering these assignments would give the locker an unset ID
      // or user.
      belegID = BelegID;
      user = Benutzerverwaltung.User.Current;
      belegPositionID = BelegPositionID;
      dbConn = user.Datenbankverbindung;
      rowLocker = CreateDataRowLocker2();
      belegcontroller = BelegController.CreateBelegControllerWeak();

      // The query joins the ort row so that the aOrt column is available to OrtName without a
      // second query. BelegID is an int, so the concatenated filter holds only digits.
      zdt = new ZephirDataTable(dbConn, "einkaufbeleg", "SELECT * FROM einkaufbeleg LEFT JOIN ort ON ort.OrtID = einkaufbeleg.OrtID WHERE BelegID=" + BelegID.ToString(), null, "BelegID");

      // The rate is read once here and used as the divisor by every converted getter. For a
      // foreign-currency record a stored rate of zero makes those getters throw
      // DivideByZeroException.
      kurs = zdt.GetDecimal("fpKurs");
      belegDruckeinstellungen = (BelegDruckeinstellungen)zdt.GetInt32("xBelegDruckeinstellungen");

      // TypSchlüssel has to be set before the GAEB check below, because IstSchlussrechnung derives
      // its answer from it.
      TypSchlüssel = (TypSchlüssel)zdt.GetInt32("eTypSchluessel");

      // Reading Währung here loads the currency from WaehrungID and sets nks_Währung as a side
      // effect. The result is fixed for the life of the object; for example, a document in the
      // client currency gets false and all its amounts are returned as stored.
      belegInFremdwährung = !(Mandanten.Mandant.Current.WährungID == Währung.ID);
      // Only final invoices switch to GAEB mode, and only when the caller leaves PrüfungGaebModus
      // at true. Passing false keeps a final invoice in normal mode, so its totals come from the
      // fp* columns instead of the GAEB fields.
      if (PrüfungGaebModus && IstSchlussrechnung)
      {
        GaebModus = true;
      }
    }

    /// <summary>
    /// Change history for this document, created on first use. The working setters call
    /// OnUpdateValue on it before writing, and Save persists it inside the same transaction as the
    /// row.
    /// </summary>
    public DatensatzHistory History
    {
      get
      {
        return history ?? (history = new DatensatzHistory(HistoryModul.Belege, this));
      }
    }

    public decimal SkontierbarSumme { get;}
    public Einheiten.WertEinheit Gesamtgewicht
    {
      get { throw new NotImplementedException("Get Gesamtgewicht in Beleg_aus_DB ist noch nicht implementiert"); }
      set { throw new NotImplementedException("Set Gesamtgewicht in Beleg_aus_DB ist noch nicht implementiert"); }
    }
    /// <summary>
    /// Created on first access from AnschriftID, with 0 used when the column is null, and cached
    /// afterwards.
    /// </summary>
    public Anschrift Anschrift
    {
      get
      {
        return anschrift ?? (anschrift = new Anschrift(zdt.GetNullsafeInt("AnschriftID", 0), null));
      }
    }
    public Lieferanschrift LieferanschriftÜbernahme
    {
      get { throw new NotImplementedException("Get LieferanschriftÜbernahme in Beleg_aus_DB ist noch nicht implementiert"); }
      set { throw new NotImplementedException("Set LieferanschriftÜbernahme in Beleg_aus_DB ist noch nicht implementiert"); }
    }
    public List<int> HauptbelegeIDs { get { throw new NotImplementedException("GetHauptbelegeIDs() in Beleg_aus_DB ist noch nicht implementiert"); } }
    public List<Stammdaten.Rohstoffpreise.Rohstoffpreis> TempRohstoffpreiseList { get { throw new NotImplementedException("Get TempRohstoffpreiseList in Beleg_aus_DB ist noch nicht implementiert"); } }
    public Form BelegeForm
    {
      get { throw new NotImplementedException("Get BelegeForm in Beleg_aus_DB ist noch nicht implementiert"); }
      set { throw new NotImplementedException("Set BelegeForm in Beleg_aus_DB ist noch nicht implementiert"); }
    }
    /// <summary>
    /// Finds the main documents linked to this document and caches them in a helper, even when the
    /// result is empty, so the query runs once per instance.
    /// </summary>
    public HauptbelegeHelper HauptBelege
    {
      get
      {
        if (hauptBelege != null)
          return hauptBelege;
        hauptBelege = new HauptbelegeHelper(this);
        // Walks a chain of up to three purchase positions linked by VorgaengerPositionID and
        // collects the distinct BestellungID of the order position joined to the first one,
        // whenever this document is any link of the chain. For example, if this document holds e2
        // and e1 points to order position 55 of order 9, the result contains 9. The IDs come
        // sorted ascending.
        using (var dr = dbConn.getResultReaderEx($@"SELECT DISTINCT b.BestellungID FROM einkaufartikelpositionen e1
JOIN bestellungartikelpositionen b ON b.BestellungArtikelPositionenID=e1.BestellungArtikelPositionenID
LEFT JOIN einkaufartikelpositionen e2 ON e2.VorgaengerPositionID=e1.EinkaufArtikelPositionenID
LEFT JOIN einkaufartikelpositionen e3 ON e3.VorgaengerPositionID=e2.EinkaufArtikelPositionenID
WHERE {belegID.ToString()} IN (e1.BelegID,e2.BelegID,e3.BelegID) ORDER BY 1"))
          while (dr.Read())
            hauptBelege.Add(dr.GetInt32(0));
        return hauptBelege;
      }
    }
    public ReadOnlyCollection<int> GesperrteHauptBelegeIDs_List { get { throw new NotImplementedException("Get GesperrteHauptBelegeIDs_List in Beleg_aus_DB ist noch nicht implementiert"); } }
    public Bankverbindung Bankverbindung
    {
      get
      {
        // Muss so, sonst gibt das zweite if bei nicht existierender Bankverbindung -1 zurück und ein erneuter Versuch die BV zu laden wird unterdrückt
        if (bankverbindung == null && BankverbindungID.IsValidID())
          bankverbindung = new Bankverbindung(BankverbindungID);

        // Stays null when BankverbindungID is not a valid ID. The setter writes only the cached
        // fields, not the row, so Save does not persist a changed bank account.
        return bankverbindung;
      }
      set { bankverbindung = value; BankverbindungID = bankverbindung != null ? bankverbindung.BankverbindungID : -1; }
    }
    public ZahlungsArt Zahlungsart
    {
      // Cached after the first read of eZahlungsart; later changes to the row do not refresh it.
      get { return zahlungsart ?? (zahlungsart = ZahlungsArt.GetByID(zdt.GetInt32("eZahlungsart"))); }
      set { throw new NotImplementedException("Set Geschäftspartner in Beleg_aus_DB ist noch nicht implementiert"); }
    }
    /// <summary>
    /// A new Ansprechpartner is built on every access while AnspID is valid, using the
    /// Geschäftspartner getter and so possibly loading the partner. With no valid ID it returns the
    /// last value built, which is null if none was ever built.
    /// </summary>
    public Ansprechpartner Ansprechpartner { get {
        int AnspId = zdt.GetNullsafeInt("AnspID", 0);
        if (AnspId.IsValidID())
          ansp = new Ansprechpartner(Geschäftspartner, AnspId);
        return ansp;
      } set { throw new NotImplementedException("Set GesperrteHauptBelegeIDs_List in Beleg_aus_DB ist noch nicht implementiert"); } }
    public ChargenVorgabe ChargenVorgabe { get { throw new NotImplementedException("Get ChargenVorgabe in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set ChargenVorgabe in Beleg_aus_DB ist noch nicht implementiert"); } }
    public ZeichnungsnummerVorgabe ZeichnungsnummerVorgabe { get { throw new NotImplementedException("Get ZeichnungsnummerVorgabe in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set ZeichnungsnummerVorgabe in Beleg_aus_DB ist noch nicht implementiert"); } }
    public override BruttoNetto BruttoNetto
    {
      // Read from the row on each access with no cache. Gesamtwert, GesamtwertGaeb and the
      // discount-base calculation in ArtikelPositionenladen all branch on it.
      get { return BruttoNetto.GetByID(zdt.GetInt32("eBruttoNetto")); }
      set { throw new NotImplementedException("Set BruttoNetto in Beleg_aus_DB ist noch nicht implementiert"); }
    }
    public Benutzerverwaltung.User Bearbeiter { get { throw new NotImplementedException("Get Bearbeiter in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Bearbeiter in Beleg_aus_DB ist noch nicht implementiert"); } }
    public Mitarbeiter Betreuer { get { throw new NotImplementedException("Get Betreuer in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Betreuer in Beleg_aus_DB ist noch nicht implementiert"); } }
    public override BelegTyp BelegTyp
    {
      get
      {
        if (belegtyp == 0)
          belegtyp = (BelegTyp)zdt.GetInt32("BelegTyp");
        return belegtyp;
      }
      // The setter changes only the cached type; the row keeps its stored value.
      set { belegtyp = value; }
    }
    public SerialVorgabe SerialVorgabe { get { throw new NotImplementedException("Get SerialVorgabe in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set SerialVorgabe in Beleg_aus_DB ist noch nicht implementiert"); } }
    public PositionsCollection Positionen { get { throw new NotImplementedException("Get Positionen in Beleg_aus_DB ist noch nicht implementiert"); } }
    public PositionsCollection PositionenKumuliert { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
    /// <summary>
    /// First access runs the whole position load, including both position queries and the discount
    /// calculation, and later accesses return the same collection.
    /// </summary>
    public ArtikelPositionsCollection ArtikelPositionen
    {
      get
      {
        if (apc == null)
        {
          ArtikelPositionenladen();
        }
        return apc;
      }
    }
    /// <summary>
    /// Reading ArtikelPositionen triggers loading, so the null check on the property is there to
    /// load first. The result is the first loaded position or null when there are none, which makes
    /// sense chiefly when the constructor received a single BelegPositionID.
    /// </summary>
    public IArtikelPosition BelegPosition
    {
      get
      {
        if (ArtikelPositionen != null && apc != null && apc.Count > 0)
          return apc[0];
        return null;
      }
    }
    public SachKonto DefaultKonto { get { throw new NotImplementedException("Get DefaultKonto in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set DefaultKonto in Beleg_aus_DB ist noch nicht implementiert"); } }
    public Kostenstelle DefaultKostenstelle { get { throw new NotImplementedException("Get DefaultKostenstelle in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set DefaultKostenstelle in Beleg_aus_DB ist noch nicht implementiert"); } }
    public Kostenstelle DefaultKostenstelle2 { get { throw new NotImplementedException("Get DefaultKostenstelle2 in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set DefaultKostenstelle2 in Beleg_aus_DB ist noch nicht implementiert"); } }
    public Kostenstelle DefaultKostenstelle3 { get { throw new NotImplementedException("Get DefaultKostenstelle3 in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set DefaultKostenstelle3 in Beleg_aus_DB ist noch nicht implementiert"); } }
    public Kostenstelle DefaultKostenträger { get { throw new NotImplementedException("Get DefaultKostenträger in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set DefaultKostenträger in Beleg_aus_DB ist noch nicht implementiert"); } }
    public Kostenstelle DefaultKostenträger2 { get { throw new NotImplementedException("Get DefaultKostenträger2 in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set DefaultKostenträger2 in Beleg_aus_DB ist noch nicht implementiert"); } }
    public Kostenstelle DefaultKostenträger3 { get { throw new NotImplementedException("Get DefaultKostenträger3 in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set DefaultKostenträger3 in Beleg_aus_DB ist noch nicht implementiert"); } }
    public Geschäftspartner.ProvisionsgruppenModul.Vertreter DefaultVertreter1 { get { throw new NotImplementedException("Get DefaultVertreter1 in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set DefaultVertreter1 in Beleg_aus_DB ist noch nicht implementiert"); } }
    public Geschäftspartner.ProvisionsgruppenModul.Vertreter DefaultVertreter2 { get { throw new NotImplementedException("Get DefaultVertreter2 in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set DefaultVertreter2 in Beleg_aus_DB ist noch nicht implementiert"); } }
    public Preisbasis PreisbasisÜberführung { get { throw new NotImplementedException("Get PreisbasisÜberführung in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set PreisbasisÜberführung in Beleg_aus_DB ist noch nicht implementiert"); } }
    public KonsistenzFehlerTyp KonsistenzFehlerTypen { get { throw new NotImplementedException("Get KonsistenzFehlerTypen in Beleg_aus_DB ist noch nicht implementiert"); } }
    public LieferanschriftCollection Lieferanschriften { get { throw new NotImplementedException("Get Lieferanschriften in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Lieferanschriften in Beleg_aus_DB ist noch nicht implementiert"); } }

    public override Zahlungsbedingung Zahlungsbedingung
    {
      get
      {
        // Built once from ZahlungsBedID with the constructor's user. Its SkontoSatz and
        // SkontoSatz2 drive the two discount amounts computed in ArtikelPositionenladen.
        return zahlungsbedingung ?? (zahlungsbedingung = new Zahlungsbedingung(user, zdt.GetInt32("ZahlungsBedID")));
      }
      set { throw new NotImplementedException("Set Zahlungsbedingung in Beleg_aus_DB ist noch nicht implementiert"); }
    }
    public WindowsControlLibrary.Belege.ArtikelDruckAnsicht DefaultArtikelDruckAnsicht { get { throw new NotImplementedException("Get DefaultArtikelDruckAnsicht in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set DefaultArtikelDruckAnsicht in Beleg_aus_DB ist noch nicht implementiert"); } }
    public WindowsControlLibrary.Belege.ArtikelDruckAnsicht DefaultArtikelDruckAnsichtVorbeleg { get { throw new NotImplementedException("Get DefaultArtikelDruckAnsichtVorbeleg in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set DefaultArtikelDruckAnsichtVorbeleg in Beleg_aus_DB ist noch nicht implementiert"); } }
    public BelegDruckeinstellungen BelegDruckeinstellungen { get { throw new NotImplementedException("Get BelegDruckeinstellungen in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set BelegDruckeinstellungen in Beleg_aus_DB ist noch nicht implementiert"); } }
    public override Steuerschlüsselwrapper Steuerschlüssel
    {
      // Fills three slots from StSchlID1..3 on first access. A null column or the value -1 leaves
      // the slot empty, and any other ID loads that tax key. SteuerschlüsselTest may later fill
      // empty slots, so the slot contents can grow while positions load.
      get
      {
        if (stSchl == null)
        {
          stSchl = new Steuerschlüsselwrapper();
          for (int i = 0; i < 3; i++)
          {
            string myCol = "StSchlID" + (i + 1).ToString();
            if (zdt.IsDBNull(myCol))
              stSchl[i] = null;
            else
            {
              int id = zdt.GetInt32(myCol);
              stSchl[i] = id == -1 ? null : FiBuModul.Steuerschlüssel.Steuerschlüssel.LoadSpeicherobjekt(id);
            }
          }
        }
        return stSchl;
      }
    }
    public Token RowLockerToken
    {
      get { return rowLocker.Token; }
    }
    public LagerPlatz DefaultLagerplatz { get { throw new NotImplementedException("Get DefaultLagerplatz in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set DefaultLagerplatz in Beleg_aus_DB ist noch nicht implementiert"); } }
    public Geschäftspartner.Geschäftspartner Geschäftspartner
    {
      get
      {
        // Loaded on first access by GeschäftspartnerID and cached. Once loaded, GeschäftspartnerID
        // returns this object's ID instead of the column.
        return geschäftspartner ?? (geschäftspartner = WaWi.Geschäftspartner.Geschäftspartner.GetGeschäftspartner(GeschäftspartnerID));
      }
      set { throw new NotImplementedException("Set Geschäftspartner in Beleg_aus_DB ist noch nicht implementiert"); }
    }
    public BelegController Belegcontroller
    {
      get { return belegcontroller; }
    }
    public Projekt DefaultProjekt { get { throw new NotImplementedException("Get DefaultProjekt in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set DefaultProjekt in Beleg_aus_DB ist noch nicht implementiert"); } }
    public BelegStatistik BelegStat_BW { get { throw new NotImplementedException("BelegStat_BW in Beleg_aus_DB ist noch nicht implementiert"); } }
    public BelegStatistik BelegStat_MW { get { throw new NotImplementedException("BelegStat_MW in Beleg_aus_DB ist noch nicht implementiert"); } }
    public ZephirDate AUbestätigtAm { get { throw new NotImplementedException("Get AUbestätigtAm in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set AUbestätigtAm in Beleg_aus_DB ist noch nicht implementiert"); } }
    public override ZephirDate BelegDatum
    {
      // Falls back to today's date taken from the database server when dateAusgang is null, and
      // that fallback is cached, so a record without a date keeps the date of its first read.
      get
      { return belegDatum ?? (belegDatum = zdt.GetZephirDate("dateAusgang") ?? new ZephirDate(dbConn.GetDateTime().Date)); }
      set { throw new NotImplementedException("Set BelegDatum in Beleg_aus_DB ist noch nicht implementiert"); }
    }
    public ZephirDate Erstellt { get { return zdt.GetZephirDate("dateErstellung"); } }
    public ZephirDate FälligkeitsDatum { get { return zdt.GetZephirDate("dateFaellig"); } set { throw new NotImplementedException("Set FälligkeitsDatum in Beleg_aus_DB ist noch nicht implementiert"); } }
    public ZephirDate FälligkeitsDatum2 { get { return zdt.GetZephirDate("dateFaellig2"); } set { throw new NotImplementedException("Set FälligkeitsDatum2 in Beleg_aus_DB ist noch nicht implementiert"); } }
    public ZephirDate FälligkeitsDatumBestätigt { get { return zdt.GetZephirDate("dateBestFaellig"); } set { throw new NotImplementedException("Set FälligkeitsDatumBestätigt in Beleg_aus_DB ist noch nicht implementiert"); } }
    public ZephirDate Geändert { get { return zdt.GetZephirDate("dateLetzteAenderung"); } }
    public ZephirDate KursDatum { get { return zdt.GetZephirDate("dateKursVom"); } set { throw new NotImplementedException("Set KursDatum in Beleg_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// The first read derives the date from the document through
    /// Artikel_aus_DB.LeistungsdatumFiltern. The setter only replaces the cached value, and setting
    /// null makes the next read derive it again.
    /// </summary>
    public ZephirDate LeistungsDatum
    {
      get
      {
        if (leistungsDatum == null)
          leistungsDatum = Artikel_aus_DB.LeistungsdatumFiltern(this);
        return leistungsDatum;
      }
      set
      {
        leistungsDatum = value;
      }
    }

    public ZephirDate LetzteZahlung
    {
      get { return zdt.GetZephirDate("dateLetzteZahlung"); }
      // Records the old and new value in the history before writing to the row. Both become
      // permanent only when Save runs.
      set { History.OnUpdateValue(Sprachtools.Translate("Datum letzte Zahlung"), LetzteZahlung, value); zdt["dateLetzteZahlung"] = value; }
    }
    public ZephirDate MHD { get { return zdt.GetZephirDate("dateMHD"); } set { throw new NotImplementedException("Set MHD in Beleg_aus_DB ist noch nicht implementiert"); } }
    public TypSchlüssel TypSchlüssel { get { return base.TypSchlüssel; } set { base.TypSchlüssel = value; } }
    public Währungen.Währung AnzeigeWährung { get { throw new NotImplementedException("Get AnzeigeWährung in Beleg_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// First access loads the currency from WaehrungID and records its decimal places. This
    /// property is already touched by the constructor, so the field is set from then on.
    /// </summary>
    public override Währungen.Währung Währung
    {
      get
      {
        if (währung == null)
        {
          währung = Währungen.Währung.GetByID(zdt.GetInt32("WaehrungID"));
          nks_Währung = währung.Nachkommastellen;
        }
        return währung;
      }
      set { throw new NotImplementedException("Set Währung in Beleg_aus_DB ist noch nicht implementiert"); }
    }
    public WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung Wawieinrichtung { get { throw new NotImplementedException("Get Wawieinrichtung in Beleg_aus_DB ist noch nicht implementiert"); } }
    public WaWi.Belege.GAEB.GAEBInfo.GAEBversion GaebVersion { get { throw new NotImplementedException("Beleg_aus_DB::get_GaebVersion ist noch nicht implementiert"); } set { throw new NotImplementedException("Beleg_aus_DB::set_GaebVersion ist noch nicht implementiert"); } }
    public Ansprechpartner RechnungAnsp { get { throw new NotImplementedException("Get RechnungAnsp in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set RechnungAnsp in Beleg_aus_DB ist noch nicht implementiert"); } }
    public Geschäftspartner.Geschäftspartner RechnungGeschäftspartner
    {
      get
      {
        return rechnungsgeschäftspartner ?? (rechnungsgeschäftspartner = WaWi.Geschäftspartner.Geschäftspartner.GetGeschäftspartner(RechnungsGeschäftspartnerID));
      }
      set { throw new NotImplementedException("Set RechnungGeschäftspartner in Beleg_aus_DB ist noch nicht implementiert"); }
    }
    /// <summary>
    /// Writes the row directly without a history entry, unlike LetzteZahlung, Verbucht and
    /// BereitsBezahlt.
    /// </summary>
    public bool Abgeschlossen { get { return zdt.GetBoolean("bGebucht"); } set => zdt["bGebucht"] = value; }
    public bool AnschriftÄnderungsDialogAktiv { get { throw new NotImplementedException("Get AnschriftÄnderungsDialogAktiv in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set AnschriftÄnderungsDialogAktiv in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool Archiv { get { return zdt.GetBoolean("bArchiv"); } set { throw new NotImplementedException("Set Archiv in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool Ausgedruckt { get { return zdt.GetBoolean("Druckstatus"); } set { throw new NotImplementedException("Set Ausgedruckt in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool Barzahlung { get { throw new NotImplementedException("Get Barzahlung in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Barzahlung in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool Bestätigt { get { return zdt.GetBoolean("bBestaetigt"); } set { throw new NotImplementedException("Set Bestätigt in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool Bezahlt
    {
      get
      {
        return zdt.GetBoolean("bBezahlt");
      }
      set { zdt["bBezahlt"] = value; }
    }
    public bool DatevAusgelagert { get { return zdt.GetBoolean("bDatevAusgelagert"); } set { throw new NotImplementedException("Set DatevAusgelagert in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool DirektLieferung { get { throw new NotImplementedException("Get DirektLieferung in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set DirektLieferung in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool DruckAsAUBestätigung { get { throw new NotImplementedException("Get DruckAsAUBestätigung in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set DruckAsAUBestätigung in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool Editiermodus { get { return rowLocker.Editiermodus; } }
    public bool EinlagerungErzeugen { get { throw new NotImplementedException("Get EinlagerungErzeugen in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool FakturawerteGeschützt { get { throw new NotImplementedException("Get FakturawerteGeschützt in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool GaebModus
    {
      get { return gaebModus; }
      set
      {
        gaebModus = value;
      }
    }
    public bool Geschützt { get { return zdt.GetBoolean("bGeschuetzt"); } set { throw new NotImplementedException("Set Geschützt in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool IsDeleted { get { throw new NotImplementedException("Get IsDeleted in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool IstFremdwährung
    {
      get
      {
        // True when the stored flag is set or the document currency differs from the client
        // currency. This can differ from belegInFremdwährung, which ignores the flag.
        return zdt.GetBoolean("bIsFremdwaehrung") || Währung.ID != Mandanten.Mandant.Current.WährungID;
      }
      set { throw new NotImplementedException("Set IsFtremdwährung in Beleg_aus_DB ist noch nicht implementiert"); }
    }
    public bool IstAbschlagsrechnung { get { return TypSchlüssel == TypSchlüssel.Abschlagsrechnung; } }
    public bool IstFix { get { return zdt.GetBoolean("bFix"); } set { throw new NotImplementedException("Set IstFix in Beleg_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Relies on the enum values of all GAEB types lying between GAEB_90_Leistungsverzeichnis and
    /// GAEB_Datenträgerzuordnung. A new type placed outside that range would not count, and a
    /// non-GAEB type numbered inside it would.
    /// </summary>
    public bool IstGaebBeleg { get { return TypSchlüssel >= TypSchlüssel.GAEB_90_Leistungsverzeichnis && TypSchlüssel <= TypSchlüssel.GAEB_Datenträgerzuordnung; } }
    public bool IstGaebLock { get { throw new NotImplementedException("Beleg_aus_DB::IstGaebLock ist noch nicht implementiert"); } }
    public bool IstGaebRechnung { get { return BelegTypen.IstGAEB_Rechnung(TypSchlüssel); } }
    public bool IsNew { get { throw new NotImplementedException("Get IsNew in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool IstSchlussrechnung { get { return BelegTypen.IstGAEB_RechnungOhneABR(TypSchlüssel); } }
    /// <summary>
    /// Applies only to progress invoices. Reading ArtikelPositionen loads the positions, and the
    /// loop stops at the first position whose predecessor belongs to a main document type. Any
    /// other document type, or an invoice without positions, gives false.
    /// </summary>
    public bool IstVersteuerung
    {
      get
      {
        bool isVersteuerung = false;
        if (IstAbschlagsrechnung && ArtikelPositionen.Count > 0)
        {
          foreach (IArtikelPosition item in ArtikelPositionen)
          {
            if (item.VorgängerPosition != null && BelegTypen.IstHauptbeleg(item.VorgängerPosition.Beleg.BelegTyp))
            {
              isVersteuerung = true;
              break;
            }
          }
        }
        return isVersteuerung;
      }
    }
    public bool KomplettLieferung { get { throw new NotImplementedException("Get KomplettLieferung in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set KomplettLieferung in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool Konsignation { get { throw new NotImplementedException("Get Konsignation in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Konsignation in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool LagerpflegeBeleg { get { throw new NotImplementedException("Get LagerpflegeBeleg in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool Modified { get { throw new NotImplementedException("Get Modified in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool RealEditiermodus { get { return rowLocker.RealEditiermodus; } }
    public bool RechnungErhalten { get { return zdt.GetBoolean("bRechnungErhalten"); } set { throw new NotImplementedException("Set RechnungErhalten in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool Repariert { get { throw new NotImplementedException("Get Repariert in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Repariert in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool RowLockerVersionChanged { get { return rowLocker.VersionChanged; } }
    public bool TempEditiermodus
    {
      get { return rowLocker.TempEditiermodus; }
    }
    public bool Rechnungexportiert { get { return zdt.GetBoolean("eUBLXMLExportstatus"); } set { throw new NotImplementedException("Set Rechnungexportiert in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool Umgerechnet { get { throw new NotImplementedException("Get Umgerechnet in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Umgerechnet in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool Verbucht
    {
      get
      {
        return zdt.GetBoolean("bVerbucht");
      }
      // The history entry receives the old value, read before the write.
      set { History.OnUpdateValue(Sprachtools.Translate("Verbucht"), Verbucht, value); zdt["bVerbucht"] = value; }
    }
    public bool VertreterAbgerechnet { get { throw new NotImplementedException("Get VertreterAbgerechnet in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set VertreterAbgerechnet in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool VorgangAbgeschlossen { get { return zdt.GetBoolean("bVorgangabgeschlossen"); } set { throw new NotImplementedException("Set VorgangAbgeschlossen in Beleg_aus_DB ist noch nicht implementiert"); } }
    public bool WareErhalten { get { return zdt.GetBoolean("bWareErhalten"); } set { throw new NotImplementedException("Set WareErhalten in Beleg_aus_DB ist noch nicht implementiert"); } }
    public decimal[] SteuerschlüsselGesamtWert
    {
      get
      {
        // In GAEB mode the values computed by UpdateStats are returned instead of the stored ones.
        // Otherwise each stored slot value is converted once and cached. Example: 119.00 with a
        // rate of 1.1 gives 108.1818…, stored as 108.18.
        if (this.GaebModus)
          return this.SteuerschlüsselGesamtWertGaeb;
        if (steuerschlüsselGesamtWert == null)
        {
          steuerschlüsselGesamtWert = new decimal[3];
          for (int i = 0; i < 3; i++)
          {
            if (belegInFremdwährung)
              steuerschlüsselGesamtWert[i] = Misc.FMath.Round(zdt.GetDecimal("fpStSchlWert" + (i + 1).ToString()) / kurs, 2);
            else
              steuerschlüsselGesamtWert[i] = zdt.GetDecimal("fpStSchlWert" + (i + 1).ToString());
          }
        }
        return steuerschlüsselGesamtWert;
      }
    }
    public decimal[] SteuerschlüsselGesamtWertGaeb
    {
      get
      {
        // Zero for all slots until UpdateStats replaces the array. A GAEB read before any
        // UpdateStats call therefore shows zero totals.
        if (steuerschlüsselGesamtWertGaeb == null)
        {
          steuerschlüsselGesamtWertGaeb = new decimal[3];
          for (int i = 0; i < 3; i++)
          {
            steuerschlüsselGesamtWertGaeb[i] = 0.0M;
          }
        }
        return steuerschlüsselGesamtWertGaeb;
      }
    }
    public decimal[] SteuerschlüsselGesamtWertGaebOhneKurs
    {
      get
      {
        // Same zero default as the Gaeb array, and likewise replaced by UpdateStats.
        if (steuerschlüsselGesamtWertGaebOhneKurs == null)
        {
          steuerschlüsselGesamtWertGaebOhneKurs = new decimal[3];
          for (int i = 0; i < 3; i++)
          {
            steuerschlüsselGesamtWertGaebOhneKurs[i] = 0.0M;
          }
        }
        return steuerschlüsselGesamtWertGaebOhneKurs;
      }
    }
    public decimal[] SteuerschlüsselGesamtWertBrutto { get { throw new NotImplementedException("Get SteuerschlüsselGesamtWertBrutto in Beleg_aus_DB ist noch nicht implementiert"); } }
    public decimal[] SteuerschlüsselGesamtWertBruttoGaeb { get { throw new NotImplementedException("Get SteuerschlüsselGesamtWertBruttoGaeb in Beleg_aus_DB ist noch nicht implementiert"); } }
    public decimal[] SteuerschlüsselGesamtWertFremdwährung
    {
      get
      {
        // Outside GAEB mode this computes the same values as SteuerschlüsselGesamtWert but in its
        // own cache. In GAEB mode it returns the rate-free GAEB values, whereas
        // SteuerschlüsselGesamtWert returns the rate-adjusted ones. UpdateStats compares against
        // this property.
        if (this.GaebModus)
          return this.SteuerschlüsselGesamtWertGaebOhneKurs;
        if (steuerschlüsselGesamtWertFremdwährung == null)
        {
          steuerschlüsselGesamtWertFremdwährung = new decimal[3];
          for (int i = 0; i < 3; i++)
          {
            if (belegInFremdwährung)
              steuerschlüsselGesamtWertFremdwährung[i] = Misc.FMath.Round(zdt.GetDecimal("fpStSchlWert" + (i + 1).ToString()) / kurs, 2);
            else
              steuerschlüsselGesamtWertFremdwährung[i] = zdt.GetDecimal("fpStSchlWert" + (i + 1).ToString());
          }
        }
        return steuerschlüsselGesamtWertFremdwährung;
      }
    }
    public decimal[] SteuerschlüsselGesamtWertNetto { get { throw new NotImplementedException("Get SteuerschlüsselGesamtWertNetto in Beleg_aus_DB ist noch nicht implementiert"); } }
    public decimal[] SteuerschlüsselGesamtWertNettoGaeb { get { throw new NotImplementedException("Get SteuerschlüsselGesamtWertNettoGaeb in Beleg_aus_DB ist noch nicht implementiert"); } }
    public decimal[] SteuerschlüsselSteuerBetrag
    {
      get
      {
        // Same pattern as SteuerschlüsselGesamtWert, but reading the fpStSchlSteuerBetrag columns.
        if (this.GaebModus)
          return this.SteuerschlüsselSteuerBetragGaeb;
        if (steuerschlüsselSteuerBetrag == null)
        {
          steuerschlüsselSteuerBetrag = new decimal[3];
          for (int i = 0; i < 3; i++)
          {
            if (belegInFremdwährung)
              steuerschlüsselSteuerBetrag[i] = Misc.FMath.Round(zdt.GetDecimal("fpStSchlSteuerBetrag" + (i + 1).ToString()) / kurs, 2);
            else
              steuerschlüsselSteuerBetrag[i] = zdt.GetDecimal("fpStSchlSteuerBetrag" + (i + 1).ToString());
          }
        }
        return steuerschlüsselSteuerBetrag;
      }
    }
    public decimal[] SteuerschlüsselSteuerBetragFremdwährung
    {
      get
      {
        // GAEB mode returns the rate-free GAEB tax amounts. Otherwise the stored tax amounts are
        // converted like the other non-GAEB arrays. UpdateStats checks the computed tax per slot
        // against this.
        if (this.GaebModus)
          return this.SteuerschlüsselSteuerBetragGaebOhneKurs;
        if (steuerschlüsselSteuerBetragFremdwährung == null)
        {
          steuerschlüsselSteuerBetragFremdwährung = new decimal[3];
          for (int i = 0; i < 3; i++)
          {
            if (belegInFremdwährung)
              steuerschlüsselSteuerBetragFremdwährung[i] = Misc.FMath.Round(zdt.GetDecimal("fpStSchlSteuerBetrag" + (i + 1).ToString()) / kurs, 2);
            else
              steuerschlüsselSteuerBetragFremdwährung[i] = zdt.GetDecimal("fpStSchlSteuerBetrag" + (i + 1).ToString());
          }
        }
        return steuerschlüsselSteuerBetragFremdwährung;
      }
    }
    public decimal[] SteuerschlüsselSteuerBetragGaeb
    {
      get
      {
        // Zero until UpdateStats stores the computed GAEB tax per slot.
        if (steuerschlüsselSteuerBetragGaeb == null)
        {
          steuerschlüsselSteuerBetragGaeb = new decimal[3];
          for (int i = 0; i < 3; i++)
          {
            steuerschlüsselSteuerBetragGaeb[i] = 0.0M;
          }
        }
        return steuerschlüsselSteuerBetragGaeb;
      }
    }
    public decimal[] SteuerschlüsselSteuerBetragGaebOhneKurs
    {
      get
      {
        // Zero until UpdateStats stores the rate-free computed GAEB tax per slot.
        if (steuerschlüsselSteuerBetragGaebOhneKurs == null)
        {
          steuerschlüsselSteuerBetragGaebOhneKurs = new decimal[3];
          for (int i = 0; i < 3; i++)
          {
            steuerschlüsselSteuerBetragGaebOhneKurs[i] = 0.0M;
          }
        }
        return steuerschlüsselSteuerBetragGaebOhneKurs;
      }
    }
    /// <summary>
    /// The discount base is the gross total minus all three withholding amounts. Example: gross
    /// 1190.00 with 50.00 withholding gives 1140.00. Both parts are already converted by the rate
    /// for foreign-currency records.
    /// </summary>
    public decimal BasisBetragSkonto
    {
      get
      {
        decimal result;
        result = (BruttoGesamtWert - QStGesamtBetrag);

        return result;
      }
    }
    public decimal BasisBetragSkontoGaeb
    {
      get
      {
        decimal result;
        // Uses the GAEB gross total but the same withholding total as the normal base, since the
        // withholding getters have no GAEB variant.
        result = (BruttoGesamtWertGaeb - QStGesamtBetrag);

        return result;
      }
    }
    public override decimal BelegRabatt
    {
      get
      {
        return zdt.GetDecimal("fpRabatt");
      }
      set {
        throw new NotImplementedException("Set BelegRabatt in Beleg_aus_DB ist noch nicht implementiert");
      }
    }
    public decimal BereitsBezahlt
    {
      get { return zdt.GetNullsafeDecimal("fpBezahlt"); }
      // The history entry is written first. The row receives the value passed through
      // NullSafeDecimal.
      set { History.OnUpdateValue(Sprachtools.Translate("Bereits bezahlt"), BereitsBezahlt, value); zdt["fpBezahlt"] = value.NullSafeDecimal();  }
    }
    public decimal BruttoGesamtWert
    {
      get
      {
        // In normal mode net plus tax, both taken from the row and each converted on its own, so
        // the rounding happens per part: 1000.00 net and 190.00 tax give 1190.00 gross.
        if (this.GaebModus)
          return this.BruttoGesamtWertGaeb;
        else
          return NettoGesamtWert + SteuerBetrag;
      }
    }
    public decimal BruttoGesamtWertGaeb
    {
      // The GAEB net total plus the GAEB tax, each divided by the rate when the record is in a
      // foreign currency.
      get { return NettoGesamtWertGaeb + SteuerBetragGaeb; }
    }
    public decimal BruttoGesamtWert_FW
    {
      // Adds the stored values without dividing by the rate. In GAEB mode both parts come from the
      // Schlussrechnung columns.
      get { return NettoGesamtWert_FW + SteuerBetrag_FW; }
    }
    public override decimal EnergiekostenZuschlag
    {
      get
      {
        return zdt.GetDecimal("fpEnergieZuschlag");
      }
      set { throw new NotImplementedException("Set EnergiekostenZuschlag in Beleg_aus_DB ist noch nicht implementiert"); }
    }
    public decimal Gesamtwert
    {
      get
      {
        // Chooses net for every BruttoNetto value except Brutto. GAEB mode delegates the same
        // choice to GesamtwertGaeb.
        if (this.GaebModus)
          return this.GesamtwertGaeb;
        if (this.BruttoNetto != WindowsControlLibrary.Belege.BruttoNetto.Brutto)
          return NettoGesamtWert;
        else
          return BruttoGesamtWert;
      }
    }
    public decimal GesamtwertGaeb
    {
      get
      {
        if (this.BruttoNetto != WindowsControlLibrary.Belege.BruttoNetto.Brutto)
          return this.NettoGesamtWertGaeb;
        else
          return this.BruttoGesamtWertGaeb;
      }
    }
    public decimal Kurs { get { return kurs; } set { throw new NotImplementedException("Set Kurs in Beleg_aus_DB ist noch nicht implementiert"); } }
    public decimal Marge
    {
      get
      {
        // With a single-position load the first position's margin is returned. Otherwise
        // UpdateStats(false) runs on every access and recomputes all totals, so reading Marge in a
        // loop is costly.
        if (belegPositionID.IsValidID() && ArtikelPositionen.Count > 0)
          return ArtikelPositionen[0].Marge;
        else
        {
          UpdateStats(false);
          return marge;
        }
      }
    }
    public decimal NettoGesamtWert
    {
      get
      {
        // GAEB mode returns the value set by UpdateStats or the setter. Otherwise fpGesamtWert is
        // returned as stored, or divided by the rate and rounded to two places for
        // foreign-currency records.
        if (this.GaebModus)
          return this.NettoGesamtWertGaeb;
        var z = zdt.GetDecimal("fpGesamtWert");
        if (!belegInFremdwährung)
          return z;
        return Misc.FMath.Round(z / kurs, 2);
      }
    }
    public decimal NettoGesamtWertGaeb
    {
      get
      {
        // The field holds the unconverted amount, as set by UpdateStats or the setter. The rate is
        // applied only when reading.
        if (!belegInFremdwährung)
          return this.nettoGesamtwertGaeb;
        return Misc.FMath.Round(this.nettoGesamtwertGaeb / kurs, 2);
      }
      set { this.nettoGesamtwertGaeb = value;  }
    }
    public decimal NettoGesamtWert_FW
    {
      get
      {
        decimal result;
        // Returns stored values without applying the rate. GAEB mode reads the final-invoice
        // column instead of fpGesamtWert.
        if (GaebModus)
        {
          result = zdt.GetDecimal("fpGesamtwertSchlussrechnung");
        }
        else
        {
          result = zdt.GetDecimal("fpGesamtWert");
        }
        return result;
      }
    }
    public decimal NettoGesamtWertFremdwährung
    {
      get
      {
        decimal z;
        // Like NettoGesamtWert_FW in its column choice, but divided by the rate for
        // foreign-currency records. UpdateStats compares the computed net total against this
        // value.
        if (this.GaebModus)
          z = zdt.GetDecimal("fpGesamtwertSchlussrechnung");
        else
          z = zdt.GetDecimal("fpGesamtWert");

        if (!belegInFremdwährung)
          return z;
        return Misc.FMath.Round(z / kurs, 2);
      }
    }
    public decimal NettoGesamtWertFremdwährungOhneGaeb
    {
      get
      {
        // Always reads fpGesamtWert regardless of GAEB mode and converts it like the other
        // getters. UpdateStats shows it as the found value in its net-total warning.
        decimal z = zdt.GetDecimal("fpGesamtWert");

        if (!belegInFremdwährung)
          return z;
        return Misc.FMath.Round(z / kurs, 2);
      }
    }
    public decimal ProformarechnungBetrag { get { throw new NotImplementedException("Get ProformarechnungBetrag in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set ProformarechnungBetrag in Beleg_aus_DB ist noch nicht implementiert"); } }
    public decimal QStGesamtBetrag
    {
      // Sum of the three withholding getters. Each of them reads its column again, so every access
      // re-reads the row.
      get { return QStGewinnBetrag + QStMwStBetrag + QStGwStBetrag; }
    }
    public decimal QStGewinnBetrag
    {
      get
      {
        // Null columns count as zero. The converted result overwrites the field on each read.
        if (belegInFremdwährung)
          qStGewinnBetrag = Misc.FMath.Round(zdt.GetNullsafeDecimal("fpBetragQStGewinn") / kurs, 2);
        else
          qStGewinnBetrag = zdt.GetNullsafeDecimal("fpBetragQStGewinn");
        return qStGewinnBetrag;
      }
    }
    public decimal QStGwStBetrag
    {
      get
      {
        // Same conversion and null handling as QStGewinnBetrag, for the fpBetragQStGwSt column.
        if (belegInFremdwährung)
          qStGwStBetrag = Misc.FMath.Round(zdt.GetNullsafeDecimal("fpBetragQStGwSt") / kurs, 2);
        else
          qStGwStBetrag = zdt.GetNullsafeDecimal("fpBetragQStGwSt");
        return qStGwStBetrag;
      }
    }
    public decimal QStMwStBetrag
    {
      get
      {
        // Same conversion and null handling as QStGewinnBetrag, for the fpBetragQStMwSt column.
        if (belegInFremdwährung)
          qStMwStBetrag = Misc.FMath.Round(zdt.GetNullsafeDecimal("fpBetragQStMwSt") / kurs, 2);
        else
          qStMwStBetrag = zdt.GetNullsafeDecimal("fpBetragQStMwSt");
        return qStMwStBetrag;
      }
    }
    public decimal RabattAbsolutRohgesamtwertNetto { get { throw new NotImplementedException("Get RabattAbsolutRohgesamtwertNetto in Beleg_aus_DB ist noch nicht implementiert"); } }
    public decimal RabattAbsolutRohgesamtwertNettoGaeb { get { throw new NotImplementedException("Get RabattAbsolutRohgesamtwertNettoGaeb in Beleg_aus_DB ist noch nicht implementiert"); } }
    public decimal RohGesamtWert { get { throw new NotImplementedException("Get RohGesamtWert in Beleg_aus_DB ist noch nicht implementiert"); } }
    public decimal RohGesamtWertBrutto { get { throw new NotImplementedException("Get RohGesamtWertBrutto in Beleg_aus_DB ist noch nicht implementiert"); } }
    public decimal RohGesamtWertBruttoGaeb { get { throw new NotImplementedException("Get RohGesamtWertBruttoGaeb in Beleg_aus_DB ist noch nicht implementiert"); } }
    public decimal RohGesamtWertNetto { get { throw new NotImplementedException("Get RohGesamtWertNetto in Beleg_aus_DB ist noch nicht implementiert"); } }
    public decimal RohGesamtWertNettoGaeb { get { throw new NotImplementedException("Get RohGesamtWertNettoGaeb in Beleg_aus_DB ist noch nicht implementiert"); } }
    public decimal Rohgewinn { get { return zdt.GetDecimal("fpRohgewinn"); } }
    public decimal Skontiert1
    {
      get
      {
        // Amount due after the first discount. It depends on ArtikelPositionenladen having run;
        // until then both fields are zero. Example: 1153.11 minus a 2 % discount of 23.06 gives
        // 1130.05, then divided by the rate if needed.
        var z = skontoGesamtwert - skontoBetrag1;
        if (!belegInFremdwährung)
          return z;
        return Misc.FMath.Round(z / kurs, 2);
      }
    }
    public decimal Skontiert1GAEB
    {
      get
      {
        // GAEB variant. skontoBetrag1Gaeb comes from UpdateStats; the result is converted by the
        // rate like the normal variant.
        var z = skontoGesamtwertGaeb - skontoBetrag1Gaeb;
        if (!belegInFremdwährung)
          return z;
        return Misc.FMath.Round(z / kurs, 2);
      }
    }
    public decimal Skontiert2
    {
      get
      {
        // Amount due after the second discount, built from SkontoSatz2 with the same rules as
        // Skontiert1.
        var z = skontoGesamtwert - skontoBetrag2;
        if (!belegInFremdwährung)
          return z;
        return Misc.FMath.Round(z / kurs, 2);
      }
    }
    public decimal Skontiert2GAEB
    {
      get
      {
        // GAEB variant of the second discount, with skontoBetrag2Gaeb taken from UpdateStats.
        var z = skontoGesamtwertGaeb - skontoBetrag2Gaeb;
        if (!belegInFremdwährung)
          return z;
        return Misc.FMath.Round(z / kurs, 2);
      }
    }
    public decimal Skontobetrag1
    {
      get
      {
        // Returns the first discount amount, converted by the rate only for foreign-currency
        // records.
        var z = skontoBetrag1;
        if (!belegInFremdwährung)
          return z;
        return Misc.FMath.Round(z / kurs, 2);
      }
    }
    public decimal Skontobetrag1GAEB
    {
      get
      {
        // Returns the GAEB first discount amount set by UpdateStats, converted like the normal
        // one.
        var z = skontoBetrag1Gaeb;
        if (!belegInFremdwährung)
          return z;
        return Misc.FMath.Round(z / kurs, 2);
      }
    }
    public decimal Skontobetrag2
    {
      get
      {
        // Returns the second discount amount, converted by the rate only for foreign-currency
        // records.
        var z = skontoBetrag2;
        if (!belegInFremdwährung)
          return z;
        return Misc.FMath.Round(z / kurs, 2);
      }
    }
    public decimal Skontobetrag2GAEB
    {
      get
      {
        // Returns the GAEB second discount amount set by UpdateStats, converted like the normal
        // one.
        var z = skontoBetrag2Gaeb;
        if (!belegInFremdwährung)
          return z;
        return Misc.FMath.Round(z / kurs, 2);
      }
    }
    public override decimal SteuerBetrag
    {
      get
      {
        // GAEB mode returns the computed GAEB tax. Otherwise fpSteuerBetrag is converted like the
        // net total.
        if (GaebModus)
          return SteuerBetragGaeb;
        decimal result;

        result = zdt.GetDecimal("fpSteuerBetrag");

        if (!belegInFremdwährung)
          return result;
        return Misc.FMath.Round(result / kurs, 2);
      }
    }
    public override decimal SteuerBetragGaeb
    {
      // The setter stores an unconverted amount. The getter applies the rate on every read, so the
      // stored field is never divided twice.
      get { var z = steuerBetragGaeb; if (!belegInFremdwährung) return z; return Misc.FMath.Round(z / kurs, 2); }
      set { this.steuerBetragGaeb = value; }
    }
    public decimal SteuerBetrag_FW
    {
      get
      {
        decimal result;
        // Rate-free tax; GAEB mode reads the final-invoice tax column instead of fpSteuerBetrag.
        if (GaebModus)
        {
          result = zdt.GetDecimal("fpSteuerBetragSchlussrechnung");
        }
        else
        {
          result = zdt.GetDecimal("fpSteuerBetrag");
        }
        return result;
      }
    }
    public decimal SteuerBetragFremdwährung
    {
      get
      {
        decimal z;
        // Same column choice as SteuerBetrag_FW, then converted. UpdateStats checks the computed
        // tax against this.
        if (GaebModus)
          z = zdt.GetDecimal("fpSteuerBetragSchlussrechnung");
        else
          z = zdt.GetDecimal("fpSteuerBetrag");

        if (!belegInFremdwährung)
          return z;
        return Misc.FMath.Round(z / kurs, 2);
      }
    }
    public decimal SteuerBetragFremdwährungOhneGaeb
    {
      get
      {
        // Always the normal tax column, converted. Used as the found value in UpdateStats' tax
        // warning.
        decimal z = zdt.GetDecimal("fpSteuerBetrag");

        if (!belegInFremdwährung)
          return z;
        return Misc.FMath.Round(z / kurs, 2);
      }
    }
    /// <summary>
    /// A null column reads as zero. The setter records the history entry before writing.
    /// </summary>
    public decimal Wechselgeld { get { return zdt.GetNullsafeDecimal("fpRueckgeld"); } set { History.OnUpdateValue(Sprachtools.Translate("Wechselgeld"), Wechselgeld, value); zdt["fpRueckgeld"] = value; } }
    public decimal Zahlbetrag
    {
      // Amount still open: 1190.00 gross with 400.00 already paid leaves 790.00. An overpayment
      // gives a negative value.
      get { return BruttoGesamtWert - BereitsBezahlt; }
    }
    public decimal ZahlbetragGaeb
    {
      // Open amount based on the GAEB gross total, with the same paid amount.
      get { return BruttoGesamtWertGaeb - BereitsBezahlt; }
    }
    public decimal ZuschlagAbsolutRohgesamtwertNetto { get { throw new NotImplementedException("Get ZuschlagAbsolutRohgesamtwertNetto in Beleg_aus_DB ist noch nicht implementiert"); } }
    public int AngebotsStatusID { get { throw new NotImplementedException("Get AngebotsStatusID in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set AngebotsStatusID in Beleg_aus_DB ist noch nicht implementiert"); } }
    public int BankverbindungID
    {
      get
      {
        // Re-reads BankVerbindungID, with 0 for null, whenever the cached value is not a valid ID.
        // A value set to an invalid ID is therefore replaced by the stored one on the next read.
        if (!bankverbindungID.IsValidID())
          bankverbindungID = zdt.GetNullsafeInt("BankVerbindungID", 0);
        return bankverbindungID;
      }
      set { bankverbindungID = value; }
    }
    public int Chance { get { throw new NotImplementedException("Get Chance in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Chance in Beleg_aus_DB ist noch nicht implementiert"); } }
    public int ChargenAddon { get { throw new NotImplementedException("Get ChargenAddon in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set ChargenAddon in Beleg_aus_DB ist noch nicht implementiert"); } }
    public int DefaultLieferanschriftID { get { throw new NotImplementedException("Get DefaultLieferanschriftID in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set DefaultLieferanschriftID in Beleg_aus_DB ist noch nicht implementiert"); } }
    public int DefaultVertreterAnteil2 { get { throw new NotImplementedException("Get DefaultVertreterAnteil2 in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set DefaultVertreterAnteil2 in Beleg_aus_DB ist noch nicht implementiert"); } }
    public int FixeLieferanschriftID { get { throw new NotImplementedException("Get Lieferanschriften in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Lieferanschriften in Beleg_aus_DB ist noch nicht implementiert"); } }
    public int FormularID { get { return zdt.GetNullsafeInt("FormularID", 0); } set { throw new NotImplementedException("Set FormularID in Beleg_aus_DB ist noch nicht implementiert"); } }
    public int GeschäftspartnerID
    {
      get
      {
        // Prefers the loaded partner's ID so that both stay consistent once the partner object
        // exists.
        if (geschäftspartner != null)
          return geschäftspartner.ID;
        else
          return zdt.GetInt32("GeschaeftspartnerID");
      }
    }
    public int ID { get { return belegID; } }
    public int Lieferantennummer { get { throw new NotImplementedException("Get Lieferantennummer in Beleg_aus_DB ist noch nicht implementiert"); } }
    public override int NksBelegwährung
    {
      get
      {
        // Refreshes the decimal places from the currency on each read, so a value set through the
        // setter is overwritten whenever a currency is present.
        if (Währung != null)
          nks_Währung = Währung.Nachkommastellen;
        return nks_Währung;
      }
      set { nks_Währung = value; }
    }
    public int OrtID
    {
      get
      {
        // Reads OrtID from the row, with 0 for null, whenever the cached value is not a valid ID.
        if (!ortID.IsValidID())
          ortID = zdt.GetNullsafeInt("OrtID", 0);
        return ortID;
      }
      set { ortID = value; }
    }
    public int PositionsnummernSchrittweite { get { throw new NotImplementedException("Get PositionsnummernSchrittweite in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set PositionsnummernSchrittweite in Beleg_aus_DB ist noch nicht implementiert"); } }
    public int PreisListe { get { throw new NotImplementedException("Get PreisListe in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set PreisListe in Beleg_aus_DB ist noch nicht implementiert"); } }
    public int RechnungsGeschäftspartnerID
    {
      get
      {
        // Prefers the loaded billing partner's ID; otherwise the column, with 0 when it is null.
        if (rechnungsgeschäftspartner != null)
          return rechnungsgeschäftspartner.ID;
        else
          return zdt.GetNullsafeInt("RechnungGeschaeftspartnerID", 0);
      }
    }
    public int RowLockerVersion { get { return rowLocker.Version; } }
    public int SerialAddon { get { throw new NotImplementedException("Get SerialAddon in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set SerialAddon in Beleg_aus_DB ist noch nicht implementiert"); } }
    public int Version { get { return zdt.GetInt32("Version"); } set { throw new NotImplementedException("Set Version in Beleg_aus_DB ist noch nicht implementiert"); } }
    public int VertragID { get { throw new NotImplementedException("Get VertragID in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set VertragID in Beleg_aus_DB ist noch nicht implementiert"); } }
    public int ZeichnungsAddon { get { throw new NotImplementedException("Get ZeichnungsAddon in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set ZeichnungsAddon in Beleg_aus_DB ist noch nicht implementiert"); } }
    public long BelegNummer { get { return zdt.GetInt64("BelegNummer"); } set { throw new NotImplementedException("Set BelegNummer in Beleg_aus_DB ist noch nicht implementiert"); } }

    public string BelegNummerDruck
    {
      get
      {
        return belegnummerDruck;

      }
      set
      {
        belegnummerDruck = value;
      }
    }

    public string BelegNummer2 { get { return zdt.GetString("BelegNummer2"); } set { throw new NotImplementedException("Set BelegNummer2 in Beleg_aus_DB ist noch nicht implementiert"); } }
    public string FälligkeitsDatumBez { get { throw new NotImplementedException("FälligkeitsDatumBez in Beleg_aus_DB ist noch nicht implementiert"); } }
    public string Fakturahinweis { get { return zdt.GetString("aFakturahinweis"); } set { throw new NotImplementedException("Set Fakturahinweis in Beleg_aus_DB ist noch nicht implementiert"); } }
    public string GeschäftspartnerBez { get { throw new NotImplementedException("GeschäftspartnerBez in Beleg_aus_DB ist noch nicht implementiert"); } }
    public string LieferantenAnsp { get { return zdt.GetString("aLieferantenAnsp"); } set { throw new NotImplementedException("Set LieferantenAnsp in Beleg_aus_DB ist noch nicht implementiert"); } }
    public string LieferantenBez { get { throw new NotImplementedException("Get LieferantenBez in Beleg_aus_DB ist noch nicht implementiert"); } }
    public string LieferantenBez2 { get { throw new NotImplementedException("Get LieferantenBez2 in Beleg_aus_DB ist noch nicht implementiert"); } }
    public string LieferantenBez3 { get { throw new NotImplementedException("Get LieferantenBez3 in Beleg_aus_DB ist noch nicht implementiert"); } }
    public string Notizen { get { throw new NotImplementedException("Get Notizen in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Notizen in Beleg_aus_DB ist noch nicht implementiert"); } }
    public string ObjektBezeichnung { get { throw new NotImplementedException("Get ObjektBezeichnung in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set ObjektBezeichnung in Beleg_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// An empty or null cached name triggers a fresh read of aOrt from the joined ort row, so
    /// setting an empty string restores the stored name.
    /// </summary>
    public string OrtName { get { if (string.IsNullOrEmpty(ortName)) ortName = zdt.GetNullsafeString("aOrt"); return ortName; } set { ortName = value; } }
    public string RechnungAnspBezeichnung { get { throw new NotImplementedException("Get RechnungAnspBezeichnung in Beleg_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set RechnungAnspBezeichnung in Beleg_aus_DB ist noch nicht implementiert"); } }
    public string VolleNummer
    {
      get

      {
        // Prefix for the document type followed by the stored number, for example a prefix "B" and
        // number 1001 give "B1001".
        return BelegeToolkit.BelegTypKurzzeichen(BelegTyp) + zdt.GetInt64("BelegNummer").ToString();
      }
    }
    public string WarningMessage
    {
      get
      {
        return warningMessage;
      }
    }
    public string ZahlungsbedingungMatchcode
    {
      get
      {
        // Reading this loads the payment terms on first use.
        return Zahlungsbedingung.Matchcode;
      }
    }

    #region public methods
    /// <summary>
    /// A null text adds only the error type, leaving the message unchanged. Types are combined with
    /// bitwise OR, so repeated warnings of one type keep a single flag.
    /// </summary>
    public void AddWarning(string S, KonsistenzFehlerTyp Typ)
    {
      if (S != null)
        warningMessage = warningMessage + S + "\r\n";
      fehlerTypen |= Typ;
    }

    /// <summary>
    /// Builds all positions of this document from two queries and, in the same pass, the discount
    /// totals. Each position's tax key is registered through SteuerschlüsselTest, which throws once
    /// a fourth distinct key appears. Discountable net values are summed per tax key ID and later
    /// combined with the header discount, energy surcharge and withholding amounts to give
    /// skontoGesamtwert and the two discount amounts.
    /// </summary>
    private void ArtikelPositionenladen()
    {
      // Resetting first keeps the totals from mixing with values left by an earlier run.
      skontoBetrag1 = 0.0M;
      skontoBetrag2 = 0.0M;
      skontoGesamtwert = 0.0M;

      // Einkaufartikelpositionen zur Belegid
      Artikel_aus_DB artikel = null;
      AlternativPosition alternativpos;
      int sachkontoID;
      int kostenstelleID;
      int kostenstelleTrID;
      int steuerschlüsselID;
      int vorgängerID;
      int vgBelegTyp;
      int qstIdGewinn;
      int qstIdMwSt;
      int qstIdGwSt;
      int sammelkontoEK;
      int sammelkontoVK;
      bool vkKonsi;
      bool ekKonsi;
      string positionsNummer;
      // Discountable net value per tax key ID, filled from both queries. Keys are IDs, not slot
      // numbers, and are later matched against the header slots.
      Dictionary<int, decimal> stSchlWerte = new Dictionary<int, decimal>(3);
      decimal nettogesamtWert;
      decimal nettogesamtWertGaeb;
      decimal gwabschlagswert;
      EinkaufsFaktor eKFaktor;
      // Running total of every withholding amount computed for positions, across all three kinds
      // and both queries. It shadows the field of the same name.
      decimal qStGewinnBetrag = 0.0M;
      decimal ergebnis = 0.0M;

      // Reads the purchase positions of this document with their order position data, the
      // predecessor position's document, and the place name. When a valid BelegPositionID was
      // given, only that position is read.
      using (var dr = dbConn.getResultReaderEx($@"SELECT e.fpGesamtpreis,b.bSkonto,b.KostenstelleID,b.KostentraegerID,e.KostenkontoID, e.SteuerschluesselID," +
        $@"e.EinkaufArtikelPositionenID,b.ePositionstyp, b.QStGwStID, b.QStMwStID, b.QStGewinnStID, b.OrtID, o.aOrt, e.SammelkontoEK, e.SammelkontoVK,b.bEinkauf,b.eAlternativPosition," +
        $@" e.VorgaengerPositionID, b.bVerkaufKonsignation, b.bEinkaufKonsignation, e.aBelegPositionsNummer, e.fpMenge, e.fpAbschlagMenge, e.fpVKPreis, b.EKFaktorID, b.ArtikelID, b.LieferantenArtikelstammID, b.aLieferantennummer, b.eEinheitModus, e.fpAbschlagswert,e.fpGesamtpreisSchlussrechnung, eapv.BelegID AS VgBelegID, b.BestellungartikelpositionenID, b.BestellungID, e.fpEKP, b.aBelegPositionsNummerAlternativ " +
       $@" FROM einkaufartikelpositionen e
                JOIN bestellungartikelpositionen b ON b.BestellungArtikelPositionenID=e.BestellungArtikelPositionenID
                LEFT JOIN einkaufartikelpositionen eapv ON e.VorgaengerPositionID=eapv.EinkaufArtikelPositionenID
				LEFT JOIN ort o ON o.OrtID = b.OrtID " +
       $@" WHERE e.BelegID={ belegID.ToString()}" + (belegPositionID.IsValidID() ? " AND e.EinkaufArtikelPositionenID =" + belegPositionID.ToString() : "") + ""))
      {
        while (dr.Read())
        {
          nettogesamtWert = dr.GetDecimal("fpGesamtpreis");
          nettogesamtWertGaeb = dr.GetDecimal("fpGesamtpreisSchlussrechnung");
          gwabschlagswert = dr.GetDecimal("fpAbschlagswert");
          sachkontoID = dr.GetNullsafeInt("KostenkontoID", 0);
          kostenstelleID = dr.GetNullsafeInt("KostenstelleID", 0);
          kostenstelleTrID = dr.GetNullsafeInt("KostentraegerID", 0);
          steuerschlüsselID = dr.GetNullsafeInt("SteuerschluesselID", 0);
          // Registers the position's key in a free header slot if it is not there yet. The return
          // value is not needed; only the slot filling matters.
          SteuerschlüsselTest(steuerschlüsselID);
          qstIdGewinn = dr.GetNullsafeInt("QStGewinnStID", 0);
          qstIdMwSt = dr.GetNullsafeInt("QStMwStID", 0);
          qstIdGwSt = dr.GetNullsafeInt("QStGwStID", 0);
          sammelkontoEK = dr.GetNullsafeInt("SammelkontoEK", 0);
          sammelkontoVK = dr.GetNullsafeInt("SammelkontoVK", 0);
          alternativpos = AlternativPosition.GetByID(dr.GetInt32("eAlternativPosition"));
          vorgängerID = dr.GetNullsafeInt("VorgaengerPositionID", 0);
          vgBelegTyp = dr.GetNullsafeInt("VgBelegID", 0);
          vkKonsi = dr.GetBoolean("bEinkaufKonsignation");
          ekKonsi = dr.GetBoolean("bVerkaufKonsignation");
          positionsNummer = dr.GetString("aBelegPositionsNummer");
          eKFaktor = EinkaufsFaktor.GetEinkaufsFaktor(dr.GetInt32("EKFaktorID"));
          // Zero IDs become null for account, cost centre and cost bearer. The NullSteuerschlüssel
          // ID becomes a null tax key, and invalid withholding IDs become null withholding keys.
          artikel = new Artikel_aus_DB(this, dr.GetInt32("EinkaufArtikelPositionenID"),
            dr.GetBoolean("bSkonto"), nettogesamtWert,
            sachkontoID == 0 ? null : new SachKonto(sachkontoID),
            kostenstelleID == 0 ? null : new Kostenstelle(user, kostenstelleID), kostenstelleTrID == 0 ? null : new Kostenstelle(user, kostenstelleTrID),
            steuerschlüsselID == FiBuParameter.NullSteuerschlüssel.ID ? null : new FiBuModul.Steuerschlüssel.Steuerschlüssel(user, steuerschlüsselID),
            (PositionsTyp)dr.GetInt32("ePositionsTyp"),
            !qstIdGewinn.IsValidID() ? null : new FiBuModul.Steuerschlüssel.Steuerschlüssel(user, qstIdGewinn),
            !qstIdMwSt.IsValidID() ? null : new FiBuModul.Steuerschlüssel.Steuerschlüssel(user, qstIdMwSt),
            !qstIdGwSt.IsValidID() ? null : new FiBuModul.Steuerschlüssel.Steuerschlüssel(user, qstIdGwSt),
            dr.GetNullsafeInt("OrtID", 0),
            dr.GetNullsafeString("aOrt"),
            sammelkontoEK, sammelkontoVK, dr.GetBoolean("bEinkauf"), alternativpos, vorgängerID, vkKonsi, ekKonsi, positionsNummer,
            dr.GetDecimal("fpMenge"), dr.GetNullsafeDecimal("fpAbschlagMenge"), dr.GetDecimal("fpVKPreis"),
            eKFaktor,
            dr.GetNullsafeInt("ArtikelID", 0),
            dr.GetNullsafeInt("LieferantenArtikelstammID", 0),
            dr.GetString("aLieferantennummer"),
            dr.GetInt32("eEinheitModus"),
            nettogesamtWertGaeb,
            vgBelegTyp,
            dr.GetInt32("BestellungID"),
            dr.GetInt32("BestellungartikelpositionenID"),
            dr.GetDecimal("fpEKP"),
            dr.GetNullsafeString("aBelegPositionsNummerAlternativ"),
            gwabschlagswert);

          // Only discountable positions count towards the discount base. In GAEB mode the
          // final-invoice net is added instead of the normal net. Example: two positions of 500
          // and 300 under key 7 give stSchlWerte[7] = 800.
          if (artikel.Skontierbar)
          {
            if (stSchlWerte.ContainsKey(steuerschlüsselID))
              stSchlWerte[steuerschlüsselID] += this.GaebModus?nettogesamtWertGaeb:nettogesamtWert;
            else
              stSchlWerte.Add(steuerschlüsselID, this.GaebModus ? nettogesamtWertGaeb : nettogesamtWert);
          }

          if (artikel.QStSchlüsselGewinn != null)
          {
            ergebnis = 0.0M;

            // The withholding base is computed from the position's net price as a net value with
            // the header discount and surcharge applied, then the tax is derived from that base
            // and stored on the position.
            ergebnis = QuellenSteuerschlüsselRestriktion.BasisbetragAusgeben(artikel.QStSchlüsselGewinn, artikel.GesamtPreisNetto,
                                                                                                                BruttoNetto.Netto, BelegRabatt,
                                                                                                                EnergiekostenZuschlag,
                                                                                                                artikel.Steuerschlüssel.Steuersatz,
                                                                                                                NksBelegwährung);
            artikel.QStGewinnBetrag = QuellenSteuerschlüsselRestriktion.Steuerbetragausgeben(ergebnis, artikel.QStSchlüsselGewinn);
            qStGewinnBetrag = qStGewinnBetrag + artikel.QStGewinnBetrag;
            ergebnis = 0.0M;
          }
          if (artikel.QStSchlüsselMwSt != null)
          {
            ergebnis = 0.0M;

            ergebnis = QuellenSteuerschlüsselRestriktion.BasisbetragAusgeben(artikel.QStSchlüsselMwSt, artikel.GesamtPreisNetto,
                                                                                                                BruttoNetto.Netto, BelegRabatt,
                                                                                                                EnergiekostenZuschlag,
                                                                                                                artikel.Steuerschlüssel.Steuersatz,
                                                                                                                NksBelegwährung);
            artikel.QStMwStBetrag = QuellenSteuerschlüsselRestriktion.Steuerbetragausgeben(ergebnis, artikel.QStSchlüsselMwSt);
            // The VAT withholding amount is added to the same running total as the profit
            // withholding.
            qStGewinnBetrag = qStGewinnBetrag + artikel.QStMwStBetrag;
            ergebnis = 0.0M;
          }
          if (artikel.QStSchlüsselGwSt != null)
          {
            ergebnis = 0.0M;

            ergebnis = QuellenSteuerschlüsselRestriktion.BasisbetragAusgeben(artikel.QStSchlüsselGwSt, artikel.GesamtPreisNetto,
                                                                                                                BruttoNetto.Netto, BelegRabatt,
                                                                                                                EnergiekostenZuschlag,
                                                                                                                artikel.Steuerschlüssel.Steuersatz,
                                                                                                                NksBelegwährung);
            artikel.QStGwStBetrag = QuellenSteuerschlüsselRestriktion.Steuerbetragausgeben(ergebnis, artikel.QStSchlüsselGwSt);
            // The trade-tax withholding amount joins the same total, so the local ends up holding
            // all withholding amounts of the positions.
            qStGewinnBetrag = qStGewinnBetrag + artikel.QStGwStBetrag;
            ergebnis = 0.0M;
          }

          myArtikel.Add(artikel);
        }
      }

      // Reads the order positions whose BestellungID equals this document's ID, with the tax key
      // of their predecessor order position, again narrowed to one position when a valid
      // BelegPositionID was given.
      using (var dr = dbConn.getResultReaderEx($@"SELECT b.fpGesamtpreis,b.bSkonto,b.KostenstelleID,b.KostentraegerID,b.KostenkontoID,
b.SteuerschluesselID,bapv.SteuerschluesselID AS bapvStSchlID,
b.BestellungArtikelPositionenID,b.ePositionstyp,b.QStGwStID,
b.QStMwStID,b.QStGewinnStID,b.OrtID,o.aOrt,b.SammelkontoEK,b.SammelkontoVK,b.bEinkauf,
b.eAlternativPosition, b.bVerkaufKonsignation, b.bEinkaufKonsignation, b.aBelegPositionsNummer, b.fpMenge, b.fpAbschlagMenge, b.fpVKPreis, b.EKFaktorID, b.ArtikelID, b.LieferantenArtikelstammID, b.aLieferantennummer,
b.eEinheitModus, b.fpAbschlagswert,
b.fpGesamtpreisSchlussrechnung, b.BestellungartikelpositionenID, b.BestellungID, b.fpEKP, b.aBelegPositionsNummerAlternativ
FROM bestellungartikelpositionen b
LEFT JOIN bestellungartikelpositionen bapv ON b.VorgaengerArtikelPositionenID=bapv.BestellungArtikelPositionenID
LEFT JOIN ort o ON o.OrtID=b.OrtID
WHERE b.BestellungID={ belegID.ToString()}" + (belegPositionID.IsValidID() ? " AND b.BestellungArtikelPositionenID =" + belegPositionID.ToString() : "") + ""))
      {
        while (dr.Read())
        {
          nettogesamtWert = dr.GetDecimal("fpGesamtpreis");
          nettogesamtWertGaeb = dr.GetDecimal("fpGesamtpreisSchlussrechnung");
          gwabschlagswert = dr.GetDecimal("fpAbschlagswert");
          sachkontoID = dr.GetNullsafeInt("KostenkontoID", 0);
          kostenstelleID = dr.GetNullsafeInt("KostenstelleID", 0);
          kostenstelleTrID = dr.GetNullsafeInt("KostentraegerID", 0);
          steuerschlüsselID = dr.GetNullsafeInt("SteuerschluesselID", 0);
          // Tax key fallback chain: the position's own key, then the predecessor position's key,
          // then header slot 0, and finally the standard purchase or sales key depending on the
          // document type. Example: no own key and no predecessor key, with slot 0 empty, on a
          // purchase document gives the standard purchase key.
          if (steuerschlüsselID == 0)
            steuerschlüsselID = dr.GetNullsafeInt("bapvStSchlID", 0);
          if (!steuerschlüsselID.IsValidID())
          {
            steuerschlüsselID = this.Steuerschlüssel[0] != null ? this.Steuerschlüssel[0].ID : 0;
            if (!steuerschlüsselID.IsValidID())
            {
              if (BelegTypen.IstEinkaufbeleg(BelegTyp))
                steuerschlüsselID = FiBuModul.Steuerschlüssel.Steuerschlüssel.GetStandardSchlüsselEK(Benutzerverwaltung.User.Current).ID;
              else
                steuerschlüsselID = FiBuModul.Steuerschlüssel.Steuerschlüssel.GetStandardSchlüsselVK(Benutzerverwaltung.User.Current).ID;
            }
          }
          SteuerschlüsselTest(steuerschlüsselID);
          qstIdGewinn = dr.GetNullsafeInt("QStGewinnStID", 0);
          qstIdMwSt = dr.GetNullsafeInt("QStMwStID", 0);
          qstIdGwSt = dr.GetNullsafeInt("QStGwStID", 0);
          sammelkontoEK = dr.GetNullsafeInt("SammelkontoEK", 0);
          sammelkontoVK = dr.GetNullsafeInt("SammelkontoVK", 0);
          alternativpos = AlternativPosition.GetByID(dr.GetInt32("eAlternativPosition"));
          vkKonsi = dr.GetBoolean("bEinkaufKonsignation");
          ekKonsi = dr.GetBoolean("bVerkaufKonsignation");
          positionsNummer = dr.GetString("aBelegPositionsNummer");
          var eKFaktor1 = EinkaufsFaktor.GetEinkaufsFaktor(dr.GetInt32("EKFaktorID"));

          // Built like the purchase positions, but with 0 passed for the predecessor position ID.
          artikel = new Artikel_aus_DB(this, dr.GetInt32("BestellungArtikelPositionenID"),
            dr.GetBoolean("bSkonto"), nettogesamtWert,
            sachkontoID == 0 ? null : new SachKonto(sachkontoID),
            kostenstelleID == 0 ? null : new Kostenstelle(user, kostenstelleID), kostenstelleTrID == 0 ? null : new Kostenstelle(user, kostenstelleTrID),
            steuerschlüsselID == FiBuParameter.NullSteuerschlüssel.ID ? null : new FiBuModul.Steuerschlüssel.Steuerschlüssel(user, steuerschlüsselID),
            (PositionsTyp)dr.GetInt32("ePositionsTyp"),
            !qstIdGewinn.IsValidID() ? null : new FiBuModul.Steuerschlüssel.Steuerschlüssel(user, qstIdGewinn),
            !qstIdMwSt.IsValidID() ? null : new FiBuModul.Steuerschlüssel.Steuerschlüssel(user, qstIdMwSt),
            !qstIdGwSt.IsValidID() ? null : new FiBuModul.Steuerschlüssel.Steuerschlüssel(user, qstIdGwSt),
            dr.GetNullsafeInt("OrtID", 0),
            dr.GetNullsafeString("aOrt"),
            sammelkontoEK, sammelkontoVK, dr.GetBoolean("bEinkauf"), alternativpos, 0, vkKonsi, ekKonsi, positionsNummer,
            dr.GetDecimal("fpMenge"), dr.GetNullsafeDecimal("fpAbschlagMenge"), dr.GetDecimal("fpVKPreis"),
            eKFaktor1,
            dr.GetNullsafeInt("ArtikelID", 0),
            dr.GetNullsafeInt("LieferantenArtikelstammID", 0),
            dr.GetString("aLieferantennummer"),
            dr.GetInt32("eEinheitModus"),
            nettogesamtWertGaeb,
            0, // Wird von Bestellungartikelposition als VgBelegID gelesen
            dr.GetInt32("BestellungID"),
            dr.GetInt32("BestellungartikelpositionenID"),
            dr.GetDecimal("fpEKP"),
            dr.GetNullsafeString("aBelegPositionsNummerAlternativ"),
            gwabschlagswert);

          // Here the withholding amounts are computed inside the discountable branch, with the
          // same formula as for the purchase positions.
          if (artikel.Skontierbar)
          {
            if (stSchlWerte.ContainsKey(steuerschlüsselID))
              stSchlWerte[steuerschlüsselID] += this.GaebModus ? nettogesamtWertGaeb : nettogesamtWert;
            else
              stSchlWerte.Add(steuerschlüsselID, this.GaebModus ? nettogesamtWertGaeb : nettogesamtWert);

            if (artikel.QStSchlüsselGewinn != null)
            {
              ergebnis = 0.0M;

              ergebnis = QuellenSteuerschlüsselRestriktion.BasisbetragAusgeben(artikel.QStSchlüsselGewinn, artikel.GesamtPreisNetto,
                                                                                                                  BruttoNetto.Netto, BelegRabatt,
                                                                                                                  EnergiekostenZuschlag,
                                                                                                                  artikel.Steuerschlüssel.Steuersatz,
                                                                                                                  NksBelegwährung);
              artikel.QStGewinnBetrag = QuellenSteuerschlüsselRestriktion.Steuerbetragausgeben(ergebnis, artikel.QStSchlüsselGewinn);
              qStGewinnBetrag = qStGewinnBetrag + artikel.QStGewinnBetrag;
              ergebnis = 0.0M;
            }
            if (artikel.QStSchlüsselMwSt != null)
            {
              ergebnis = 0.0M;

              ergebnis = QuellenSteuerschlüsselRestriktion.BasisbetragAusgeben(artikel.QStSchlüsselMwSt, artikel.GesamtPreisNetto,
                                                                                                                  BruttoNetto.Netto, BelegRabatt,
                                                                                                                  EnergiekostenZuschlag,
                                                                                                                  artikel.Steuerschlüssel.Steuersatz,
                                                                                                                  NksBelegwährung);
              artikel.QStMwStBetrag = QuellenSteuerschlüsselRestriktion.Steuerbetragausgeben(ergebnis, artikel.QStSchlüsselMwSt);
              qStGewinnBetrag = qStGewinnBetrag + artikel.QStMwStBetrag;
              ergebnis = 0.0M;
            }
            if (artikel.QStSchlüsselGwSt != null)
            {
              ergebnis = 0.0M;

              ergebnis = QuellenSteuerschlüsselRestriktion.BasisbetragAusgeben(artikel.QStSchlüsselGwSt, artikel.GesamtPreisNetto,
                                                                                                                  BruttoNetto.Netto, BelegRabatt,
                                                                                                                  EnergiekostenZuschlag,
                                                                                                                  artikel.Steuerschlüssel.Steuersatz,
                                                                                                                  NksBelegwährung);
              artikel.QStGwStBetrag = QuellenSteuerschlüsselRestriktion.Steuerbetragausgeben(ergebnis, artikel.QStSchlüsselGwSt);
              qStGewinnBetrag = qStGewinnBetrag + artikel.QStGwStBetrag;
              ergebnis = 0.0M;
            }
          }

          myArtikel.Add(artikel);
        }
      }

      // The constructor hands back the new collection through the out parameter into apc. Setting
      // apc is what marks positions as loaded for the other members.
      new PositionsCollection(this, out apc);
      foreach (IArtikelPosition i in myArtikel)
        apc.Add(i);

      // Example of the factors: a 5 % document discount gives 0.95 and a 2 % energy surcharge
      // gives 1.02, so 1000 discountable net becomes 969 before tax.
      int nks = NksBelegwährung;
      var rabFaktor = (1 - BelegRabatt / 100m);
      var energieFaktor = (1 + EnergiekostenZuschlag / 100m);

      // Walks the header slots in order. A key found in the slots but absent from stSchlWerte adds
      // nothing. If no slot contributes, the withholding total is never subtracted.
      for (int i = 0; i < Steuerschlüssel.Length; i++)
      {
        var ss = Steuerschlüssel[i];
        if (ss != null && stSchlWerte.ContainsKey(ss.ID))
        {
          // For net documents the tax is added on top of the discountable value. For gross
          // documents it is taken out. The whole withholding total is subtracted once, with the
          // first tax key that contributes.
          if (BruttoNetto == WindowsControlLibrary.Belege.BruttoNetto.Netto)
            skontoGesamtwert += Misc.FMath.Round(Misc.FMath.NettoSteuernAufschlagen(stSchlWerte[ss.ID] * rabFaktor * energieFaktor, ss.Steuersatz) - qStGewinnBetrag, nks);
          else
            skontoGesamtwert += Misc.FMath.Round(Misc.FMath.BruttoSteuernAbschlagen(stSchlWerte[ss.ID] * rabFaktor * energieFaktor, ss.Steuersatz) - qStGewinnBetrag, nks);
          qStGewinnBetrag = 0.0M;
        }
      }
      // Both discount amounts are taken from the same base with the two rates of the payment terms
      // and rounded to the currency's decimal places.
      skontoBetrag1 = Misc.FMath.Round(Misc.FMath.SkontoBerechnen(skontoGesamtwert, Zahlungsbedingung.SkontoSatz), nks);
      skontoBetrag2 = Misc.FMath.Round(Misc.FMath.SkontoBerechnen(skontoGesamtwert, Zahlungsbedingung.SkontoSatz2), nks);
      nks = NksBelegwährung;
      // Both discount amounts stay unconverted here, like skontoGesamtwert. The Skontobetrag and
      // Skontiert getters apply the rate when the record is in a foreign currency.
      skontoBetrag1 = Misc.FMath.Round(skontoBetrag1, nks);
      skontoBetrag2 = Misc.FMath.Round(skontoBetrag2, nks);
    }
    public IArtikelPosition ArtikelPositionsÜberführung(IArtikelPosition QuellPos, decimal Abrufmenge) { throw new NotImplementedException("ArtikelPositionsÜberführung(IArtikelPosition quellPos, decimal abrufmenge) in Beleg_aus_DB ist noch nicht implementiert"); }
    public void BelegVerifizieren() { throw new NotImplementedException("BelegVerifizieren() in Beleg_aus_DB ist noch nicht implementiert"); }
    public Einheiten.WertEinheit BerechneGesamtGewicht(Einheiten.Einheit einheit) { throw new NotImplementedException("BerechneGesamtGewicht in Beleg_aus_DB ist noch nicht implementiert"); }
    public void ChangeBelegController(BelegController Belegcontroller) { throw new System.Exception("The method or operation is not implemented."); }
    public void ChangeBelegController(BelegController Belegcontroller, bool InklHauptbelege) { throw new System.Exception("The method or operation is not implemented."); }
    public void ChangeBelegController(BelegController BelegcontrollerOld, BelegController BelegcontrollerNew) { throw new System.Exception("The method or operation is not implemented."); }
    /// <summary>
    /// Returns the row locker's result unchanged; SetRowLockerToken treats any nonzero value
    /// outside edit mode as a failure.
    /// </summary>
    public sbyte CheckEditmode() { return rowLocker.CheckEditmode(); }
    public sbyte CheckEditmode(int BelegID) { return rowLocker.CheckEditmode(BelegID); }

    /// <summary>
    /// erzeugt einen neuen Datenbankzugriff für die einkaufsbelege
    /// </summary>
    /// <returns>framework objekt für datenbankzugriffe</returns>
    private DataRowLocker2 CreateDataRowLocker2()
    {
      // Locks the einkaufbeleg row identified by BelegID. The constructor calls this only after
      // user and belegID are assigned.
      return new DataRowLocker2(this.user, "einkaufbeleg", "BelegID", this.belegID);
    }
    public void Delete() { throw new NotImplementedException("Delete() in Beleg_aus_DB ist noch nicht implementiert"); }
    public void Delete(bool Bestandzurücksetzen) { throw new NotImplementedException("Get Delete(bool bestandzurücksetzen) in Beleg_aus_DB ist noch nicht implementiert"); }
    public void Delete(bool Bestandzurücksetzen, bool IgnorePPSconstraints) { throw new NotImplementedException("Delete(bool bestandzurücksetzen, bool ignorePPSconstraints) in Beleg_aus_DB ist noch nicht implementiert"); }
    public List<WindowsControlLibrary.Interfaces.IEcoDmsDokument> EcodmsDokumenteLaden()
    {
      List<WindowsControlLibrary.Interfaces.IEcoDmsDokument> list = new List<WindowsControlLibrary.Interfaces.IEcoDmsDokument>();
      // Without ecoDMS configured, the empty list is returned. Otherwise only documents filed for
      // this record under the Belege table ID that have no FolgeDmsID are loaded.
      if (VerweisManager.Instanz.EcoDMSEingestellt)
      {
        list = Daten.Basis.Dms.ecoDMS.EcoDmsDokument.DokumenteLaden(string.Format("WHERE eTabellenname = {0} AND DatensatzID = {1} AND FolgeDmsID IS NULL",
            DmsOrdnerEnum.Belege.ID, this.ID
        ));
      }
      return list;
    }
    public bool ERechnungenvorhanden()
    {
      bool vorhanden = false;

      // The export file name is forced to end in .pdf, so "RE1001" is looked up as "RE1001.pdf"
      // while "RE1001.pdf" stays as it is.
      string xmldateiname = ZugferdXMLExport.DateinamenAusgeben(this);
      if (!xmldateiname.EndsWith(".pdf"))
        xmldateiname += ".pdf";

      // Single quotes in the file name are doubled for the SQL literal. The count is made over DMS
      // rows of this record and table.
      var abfrage = $"SELECT COUNT(*) FROM ecodmsdokumente WHERE eTabellenname = {DmsOrdnerEnum.Belege.ID} AND DatensatzID =" + this.ID + " AND aDateiname = '" + xmldateiname.Replace("'", "''") + "'";

      IList ids = this.dbConn.getSingleColumn_Int32(abfrage, new Parameter[0]);
      // A null or empty result counts as no document found.
      if (ids != null && ids.Count > 0)
      {
        vorhanden = ((int)ids[0]) > 0;
      }

      return vorhanden;
    }
    public bool ExistierenSchlussoderTeilschlussrechnungen() { throw new NotImplementedException("ExistierenSchlussoderTeilschlussrechnungen in Beleg_aus_DB ist noch nicht implementiert"); }
    public void FälligkeitsDatumBerechnen()
    {
      throw new NotImplementedException("FälligkeitsDatumBerechnen() in Beleg_aus_DB ist noch nicht implementiert");
    }
    public BasisArtikelPosition GetBasisArtikelPositionByID(int ArtikelPositionID) { throw new NotImplementedException("GetBasisArtikelPositionByID(int artikelPositionID) in Beleg_aus_DB ist noch nicht implementiert"); }
    public Bewegungsobjekt GetBewegungsObjekt(Bewegungsbereich bereich) { throw new NotImplementedException("GetBewegungsObjekt() in Beleg_aus_DB ist noch nicht implementiert"); }
    public Lieferanschrift GetDefaultLieferanschrift() { throw new NotImplementedException("GetDefaultLieferanschrift() in Beleg_aus_DB ist noch nicht implementiert"); }
    public FolgeArtikelPosition GetFolgeArtikelPositionByID(int ArtikelPositionID) { throw new NotImplementedException("GetFolgeArtikelPositionByID(int artikelPositionID) in Beleg_aus_DB ist noch nicht implementiert"); }
    public IBeleg GetGesperrtenBeleg(int BelegID) { throw new NotImplementedException("GetGesperrtenBeleg(int BelegID) in Beleg_aus_DB ist noch nicht implementiert"); }
    public Lieferanschrift GetLieferanschriftFromID(int LieferanschriftID) { throw new NotImplementedException("GetLieferanschriftFromID(int lieferanschriftID) in Beleg_aus_DB ist noch nicht implementiert"); }
    public string GetNewPosNumber(int EinfügenBeiIndex) { throw new NotImplementedException("GetNewPosNumber(int einfügenBeiIndex) in Beleg_aus_DB ist noch nicht implementiert"); }
    public void HauptBelege_KomplettPrüfung() { throw new NotImplementedException("HauptBelege_KomplettPrüfung() in Beleg_aus_DB ist noch nicht implementiert"); }
    public bool HauptbelegeInRechnungStornierungÜberführt() { throw new NotImplementedException("HauptbelegeInRechnungVollständigÜberführt() in Beleg_aus_DB ist noch nicht implementiert"); }
    public void InitBelegÜberführung(IBeleg QuellBeleg, BelegAdressKopf BelegAdressKopf, HauptbelegeHelper HauptBelege, Belegüberführung Überführung, bool Belegübernahme) { throw new NotImplementedException("InitBelegÜberführung(IBeleg quellBeleg, BelegAdressKopf BelegAdressKopf) in Beleg_aus_DB ist noch nicht implementiert"); }
    public bool IstFolgeBelegVon(IBeleg Beleg) { throw new NotImplementedException("IstFolgeBelegVon(IBeleg beleg) in Beleg_aus_DB ist noch nicht implementiert"); }
    public bool IstStandardRechnung() { throw new NotImplementedException("IstStandardRechnung() in Beleg_aus_DB ist noch nicht implementiert"); }
    public void KomplettPrüfung() { throw new NotImplementedException("KomplettPrüfung() in Beleg_aus_DB ist noch nicht implementiert"); }
    public void Kunde_AP_ermitteln(IBeleg QuellBeleg, BelegAdressKopf BelegAdressKopf) { throw new NotImplementedException("Kunde_AP_ermitteln(IBeleg quellBeleg, BelegAdressKopf BelegAdressKopf) in Beleg_aus_DB ist noch nicht implementiert"); }
    public Ansprechpartner AP_für_Belegtyp_ermitteln(BelegTyp Belegtyp, Geschäftspartner.Geschäftspartner TempGP) { throw new NotImplementedException("Ansprechpartner AP_für_Belegtyp_ermitteln(BelegTyp Belegtyp, Geschäftspartner.Geschäftspartner TempGP) in Beleg_aus_DB ist noch nicht implementiert"); }
    public void LadeBelegkopf(bool PositionenZurücksetzen, bool PrüfungGaebModus = false) { throw new NotImplementedException("LadeBelegkopf(bool PositionenZurücksetzen) in Beleg_aus_DB ist noch nicht implementiert"); }
    public int LadeBuchungID() { throw new NotImplementedException("LadeBuchungID() in Beleg_aus_DB ist noch nicht implementiert"); }
    public void LadePositionen() { throw new NotImplementedException("LadePositionen() in Beleg_aus_DB ist noch nicht implementiert"); }

    public void LeaveEditmode()
    {
      // Unlocks main documents only if this instance locked some, using its own token and itself
      // as master.
      LeaveEditmode(gesperrteHauptBelege.Count != 0, rowLocker.Token, this);
    }
    public void LeaveEditmode(IBeleg MasterBeleg)
    {
      LeaveEditmode(gesperrteHauptBelege.Count != 0, rowLocker.Token, MasterBeleg);
    }
    public void LeaveEditmode(BelegController Belegcontroller, Token Token, IBeleg MasterBeleg)
    {
      // Passes on only the master document; the token used further down is the row locker's own.
      LeaveEditmode(gesperrteHauptBelege.Count != 0, MasterBeleg);
    }
    public void LeaveEditmode(bool HauptbelegeEntsperren, IBeleg MasterBeleg)
    {
      LeaveEditmode(HauptbelegeEntsperren, rowLocker.Token, MasterBeleg);
    }
    public void LeaveEditmode(bool HauptbelegeEntsperren, Token Token, IBeleg MasterBeleg)
    {
      // Delegates to the full overload with NurHauptbelegeEntsperren false and the row locker's
      // own token.
      LeaveEditmode(HauptbelegeEntsperren, false, rowLocker.Token, MasterBeleg);
    }
    public void LieferanschriftenNeuladen() { throw new NotImplementedException("LieferanschriftenNeuladen() in Beleg_aus_DB ist noch nicht implementiert"); }
    public void LieferanschriftenLöschen(bool StandardlieferanschriftNeusetzen = false) { throw new NotImplementedException("LieferanschriftenLöschen() in Beleg_aus_DB ist noch nicht implementiert"); }
    public void LeaveEditmode(bool HauptbelegeEntsperren, bool NurHauptbelegeEntsperren, Token Token, IBeleg MasterBeleg, bool WeitereBelegSperren = true, bool ZwischenBelegSperren = false)
    {
      // Each main document is removed from the lock list and asked to leave edit mode, with the
      // flag passed as true. The main documents come from the HauptBelege property, which runs its
      // query if it has not run yet. The own row lock is released after them.
      if (HauptbelegeEntsperren)
      {
        foreach (IBeleg item in HauptBelege.Belege)
        {
          gesperrteHauptBelege.Remove(item);
          item.LeaveEditmode(true, Token, MasterBeleg);
        }
      }

      rowLocker.LeaveEditmode();
    }
    public void LeaveEditmode(bool HauptbelegeEntsperren, BelegController Belegcontroller, Token Token, IBeleg MasterBeleg)
    {
      // Passes on flag, token and master; the controller argument is not passed on.
      LeaveEditmode(HauptbelegeEntsperren, Token, MasterBeleg);
    }

    public bool MarkiereHauptbelegAlsGesperrt(int HauptbelegID) { throw new NotImplementedException("MarkiereHauptbelegAlsGesperrt(int hauptbelegID) in Beleg_aus_DB ist noch nicht implementiert"); }
    public decimal MaxRückführungsmenge(IArtikelPosition Pos) { throw new NotImplementedException("MaxRückführungsmenge(IArtikelPosition pos) in Beleg_aus_DB ist noch nicht implementiert"); }
    public decimal MaxÜberführungsmenge(IArtikelPosition Pos) { throw new NotImplementedException("MaxÜberführungsmenge(IArtikelPosition pos) in Beleg_aus_DB ist noch nicht implementiert"); }
    public void NeuBerechnen() { throw new NotImplementedException("NeuBerechnen() in Beleg_aus_DB ist noch nicht implementiert"); }
    public bool NeueLieferfristBerechnen() { throw new NotImplementedException("NeueLieferfristBerechnen() in Beleg_aus_DB ist noch nicht implementiert"); }
    public bool NeueLieferfristBerechnen(bool Override) { throw new NotImplementedException("NeueLieferfristBerechnen(Override) in Beleg_aus_DB ist noch nicht implementiert"); }
    /// <summary>
    /// Delegates to the shared proforma search, which fills the three out values.
    /// </summary>
    public bool ProformarechnungFinden(out bool IstBezahlt, out decimal GezahlterBetrag, out List<ProformaRechnungen> ProformaRechnung)
    {
      return BelegBase.Finde_Proformarechnungen(this, out IstBezahlt, out GezahlterBetrag, out ProformaRechnung);
    }
    public bool ProformarechnungFinden(out bool IstBezahlt, out decimal GezahlterBetrag, int PosID) { throw new NotImplementedException("ProformarechnungFinden(out bool istBezahlt, out decimal gezahlterBetrag, int posID) in Beleg_aus_DB ist noch nicht implementiert"); }
    public bool QueryEditmode()
    {
      // Default request: lock the main documents too, with the row locker's own token and no
      // pre-locked IDs.
      return QueryEditmode(true, rowLocker.Token, new List<int>().AsReadOnly());
    }
    public bool QueryEditmode(bool HauptbelegeSperren)
    {
      return QueryEditmode(HauptbelegeSperren, rowLocker.Token, new List<int>().AsReadOnly());
    }
    public bool QueryEditmode(bool HauptbelegeSperren, Token Token)
    {
      return QueryEditmode(HauptbelegeSperren, Token, new List<int>().AsReadOnly());
    }
    public bool QueryEditmode(bool HauptbelegeSperren, Token Token, ref HauptbelegeHelper GesperrteHauptbelegePool)
    {
      // Copies the pool's IDs into a read-only list before delegating.
      return QueryEditmode(HauptbelegeSperren, Token, new List<int>(GesperrteHauptbelegePool.BelegIDs).AsReadOnly());
    }
    public bool QueryEditmode(bool HauptbelegeSperren, Token Token, ReadOnlyCollection<int> GesperrteHauptBelegeIDs_List)
    {
      // Without a token, the locker's token is used; if the locker has none, a new one is created
      // and set first.
      if (Token == null)
      {
        if (RowLockerToken == null)
        {
          rowLocker.SetToken(new Token());
        }
        Token = rowLocker.Token;
      }

      // Only documents that are not themselves main documents lock their main documents. Each one
      // is added to gesperrteHauptBelege before its own lock attempt, so LeaveEditmode also
      // unlocks those that were added before a failure.
      if (!BelegTypen.IstHauptbeleg(this.BelegTyp) & HauptbelegeSperren)
      {
        try
        {
          foreach (var beleg in HauptBelege.Belege)
          {
            this.gesperrteHauptBelege.Add(beleg);
            beleg.QueryEditmode(false, Token);
          }
        }
        catch (ApplicationException ex)
        {
          // A failure on a main document is rethrown with a translated message naming this
          // document and the user who holds the main document.
          WindowsControlLibrary.Base.EditmodeFailedException inner = (EditmodeFailedException)ex.InnerException;
          throw new ApplicationException(Sprachtools.Translate("Der Beleg {0} kann nicht bearbeitet werden, da ein dazugehöriger Hauptbeleg bereits von {1} bearbeitet wird.", (BelegeToolkit.BelegTypKurzzeichen(BelegTyp) + BelegNummer.ToString()), inner.User.VollName));
        }
      }

      try
      {
        if (rowLocker.QueryEditmode(Token))
          throw new NotImplementedException($"Die Ladenfunktion in BelegeBase ist noch nicht implementiert und der Beleg {belegtyp} {BelegNummer} befand sich noch im Bearbeitungsmodus");
        return false;
      }
      catch (EditmodeFailedException ex)
      {
        // A lock conflict on this row is turned into an ApplicationException naming the document
        // and the user who holds it, keeping the original exception as the inner one.
        throw new ApplicationException(Sprachtools.Translate("Der Beleg {0} kann nicht bearbeitet werden, da er bereits von {1} bearbeitet wird.", (BelegeToolkit.BelegTypKurzzeichen(BelegTyp) + BelegNummer.ToString()), ex.User.VollName), ex);
      }
    }
    public BasisArtikelPosition QueryHauptBelegPos(int BestellungID, int BestellungsPositionID) { throw new NotImplementedException("QueryHauptBelegPos(int bestellungID, int bestellungsPositionID)in Beleg_aus_DB ist noch nicht implementiert"); }
    public void QuickSave(QuickSaveEnumBeleg Param)
    {
      // The parameter does not change anything; this is the full save.
      Save();
    }
    public void RegisterArtikelPosition(IArtikelPosition Pos) { throw new NotImplementedException("RegisterArtikelPosition in Beleg_aus_DB ist noch nicht implementiert"); }
    public void Discard() { throw new NotImplementedException("Reject() in Beleg_aus_DB ist noch nicht implementiert"); }
    public void ResetModified() { throw new NotImplementedException("ResetModified() in Beleg_aus_DB ist noch nicht implementiert"); }
    public void Save()
    {
      // Row update, lock version and history are written in one transaction so they commit
      // together. On any failure the transaction is rolled back when it was started, and the
      // exception is rethrown unchanged.
      System.Data.IDbTransaction ta = null;
      try
      {
        ta = dbConn.BeginTransaction_OBSOLETE();
        zdt.Update();
        rowLocker.Modify();
        History.Save();
        ta.Commit();
      }
      catch
      {
        if (ta != null) ta.Rollback();
        throw;
      }
    }
    public void SetGedruckt(bool Gedruckt) { throw new NotImplementedException("SetGedruckt(bool gedruckt) in Beleg_aus_DB ist noch nicht implementiert"); }
    public void SetModified() { throw new NotImplementedException("SetModified() in Beleg_aus_DB ist noch nicht implementiert"); }
    public void SetModifiedExt() { throw new NotImplementedException("SetModifiedExt() in Beleg_aus_DB ist noch nicht implementiert"); }
    public bool SetRowLockerToken(Token Token)
    {
      return SetRowLockerToken(rowLocker.Token, Token);
    }
    public bool SetRowLockerToken(Token TokenOld, Token TokenNew)
    {
      // Outside edit mode the token may change only when CheckEditmode for this BelegID reports 0.
      // The current token must also equal TokenOld, otherwise nothing changes and false is
      // returned.
      if (!this.Editiermodus && this.rowLocker.CheckEditmode(this.belegID) != 0)
      {
        Trace.WriteLine("SetRowLockerToken: CheckEditmode() FAIL!");
        return false;
      }

      if (!object.Equals(rowLocker.Token, TokenOld))
      {
        Trace.WriteLine("SetRowLockerToken: Token sind abweichend!");
        return false;
      }

      bool returnValue = rowLocker.SetToken(TokenNew);

      // The controller is told about the new token even when the locker's SetToken reported false.
      belegcontroller.SetRowLockerToken(belegID, TokenNew);

      return returnValue;
    }
    /// <summary>
    /// Finds or assigns a header slot for a tax key ID. 0 and the NullSteuerschlüssel ID give null.
    /// An ID already in a slot returns that key. Otherwise the key is loaded into the first empty
    /// slot. With three different keys present, a fourth throws ArgumentOutOfRangeException.
    /// Example: slots {7, null, null} and ID 9 give {7, 9, null}.
    /// </summary>
    public FiBuModul.Steuerschlüssel.Steuerschlüssel SteuerschlüsselTest(int StSchlID)
    {
      if (StSchlID == 0 || StSchlID == FiBuParameter.NullSteuerschlüssel.ID)
      {
        return null;
      }
      for (int i = 0; i < Steuerschlüssel.Length; i++)
      {
        if (Steuerschlüssel[i] != null && Steuerschlüssel[i].ID == StSchlID)
          return Steuerschlüssel[i];
      }

      // stSchl is already set here because the loop above read Steuerschlüssel, which creates the
      // wrapper.
      for (int i = 0; i < stSchl.Length; i++)
      {
        if (Steuerschlüssel[i] == null)
        {
          Steuerschlüssel[i] = FiBuModul.Steuerschlüssel.Steuerschlüssel.LoadSpeicherobjekt(StSchlID);
          return Steuerschlüssel[i];
        }
      }
      throw new ArgumentOutOfRangeException(Sprachtools.Translate("Es dürfen maximal {0} Steuerschlüssel pro Beleg existieren!", 3));
    }
    public void SynchronisiereLieferanschriften(LieferanschriftCollection lanschriften) { throw new NotImplementedException("ynchronisiereLieferanschriften(LieferanschriftCollection lanschriften) in Beleg_aus_DB ist noch nicht implementiert"); }
    public IPosition TextPositionsÜberführung(ITextPosition QuellPos) { throw new NotImplementedException("TextPositionsÜberführung(ITextPosition quellPos) in Beleg_aus_DB ist noch nicht implementiert"); }
    public FiBuModul.Steuerschlüssel.Steuerschlüssel TrySteuerschlüsselHinzufügen(int stSchlID, int variantenid) { throw new NotImplementedException("TrySteuerschlüsselHinzufügen(int stSchlID, int variantenid) in Beleg_aus_DB ist noch nicht implementiert"); }

    public void UpdateStats(bool Verify)
    {
      try
      {
        // Positions are loaded first because the computed totals are built from them.
        if (apc == null)
        {
          ArtikelPositionenladen();
        }

        // Only the first computed result set is used, both for the GAEB caches below and for every
        // check. Replacing the GAEB arrays here is what makes the GAEB getters return non-zero
        // values.
        var z = GesamtWerteAktualisieren(ArtikelPositionen.Items, Steuerschlüssel, Währung, user, GaebModus);
        marge = z[0].Marge;
        nettoGesamtwertGaeb = z[0].NettoGesamtWertGaeb;
        steuerBetragGaeb = z[0].SteuerBetragGaeb;
        skontoBetrag1Gaeb = z[0].Skontobetrag1Gaeb;
        skontoBetrag2Gaeb = z[0].Skontobetrag2Gaeb;
        steuerschlüsselSteuerBetragGaeb = z[0].StSchlSteuerBetragGaeb;
        steuerschlüsselSteuerBetragGaebOhneKurs = z[0].StSchlSteuerBetragGaebOhneKurs;
        steuerschlüsselGesamtWertGaeb = z[0].StSchlGesamtWertGaeb;
        steuerschlüsselGesamtWertGaebOhneKurs = z[0].StSchlGesamtWertGaebOhneKurs;
        rohGewinnGaeb = z[0].RohgewinnGaeb;

        // With Verify the stored totals are compared against the computed ones, first per tax slot
        // for value and tax, then for the net total and the total tax, and each mismatch adds a
        // translated warning showing both values with the currency's decimal places. Error types
        // gathered by AddWarning are kept in fehlerTypen across calls.
        if (Verify)
        {
          warningMessage = "";
          int szid = 0;
          for (int i = 0; i < stSchl.Length; i++)
          {
            KonsistenzFehlerTyp typ = BelegBase.WertÜberprüfen(z[szid].StSchlGesamtWert[i], SteuerschlüsselGesamtWertFremdwährung[i], KonsistenzFehlerTyp.Anderes);
            if (typ != KonsistenzFehlerTyp.KeineFehler)
            {
              AddWarning(Sprachtools.Translate("Die Steuerschl.-Gesamtwerte stimmen nicht. Errechnet: ") + z[szid].StSchlGesamtWert[i].ToString("n" + NksBelegwährung.ToString()) + Sprachtools.Translate(" Gefunden: ") + SteuerschlüsselGesamtWertFremdwährung[i].ToString("n" + NksBelegwährung.ToString()), typ);
            }
          }
          for (int i = 0; i < stSchl.Length; i++)
          {
            KonsistenzFehlerTyp typ = BelegBase.WertÜberprüfen(z[szid].StSchlSteuerBetrag[i], SteuerschlüsselSteuerBetragFremdwährung[i], KonsistenzFehlerTyp.Anderes);
            if (typ != KonsistenzFehlerTyp.KeineFehler)
            {
              AddWarning(Sprachtools.Translate("Die Steuerbeträge für Steuerschl. {0} stimmen nicht. Errechnet: ", (i + 1)) + z[szid].StSchlSteuerBetrag[i].ToString("n" + NksBelegwährung.ToString()) + Sprachtools.Translate(" Gefunden: ") + SteuerschlüsselSteuerBetragFremdwährung[i].ToString("n" + NksBelegwährung.ToString()), typ);
            }
          }
          KonsistenzFehlerTyp fehlerTyp = BelegBase.WertÜberprüfen(z[szid].NettoGesamtWert, NettoGesamtWertFremdwährung, KonsistenzFehlerTyp.Anderes);
          if (fehlerTyp != KonsistenzFehlerTyp.KeineFehler)
          {
            AddWarning(Sprachtools.Translate("Der Nettogesamtwert stimmt nicht. Errechnet: ") + z[szid].NettoGesamtWert.ToString("n" + NksBelegwährung.ToString()) + Sprachtools.Translate(" Gefunden: ") + NettoGesamtWertFremdwährungOhneGaeb.ToString("n" + NksBelegwährung.ToString()), fehlerTyp);
          }
          fehlerTyp = BelegBase.WertÜberprüfen(z[szid].SteuerBetrag, SteuerBetragFremdwährung, KonsistenzFehlerTyp.Anderes);
          if (fehlerTyp != KonsistenzFehlerTyp.KeineFehler)
          {
            AddWarning(Sprachtools.Translate("Der Steuerbetrag stimmt nicht. Errechnet: ") + z[szid].SteuerBetrag.ToString("n" + NksBelegwährung.ToString()) + Sprachtools.Translate(" Gefunden: ") + SteuerBetragFremdwährungOhneGaeb.ToString("n" + NksBelegwährung.ToString()), fehlerTyp);
          }
        }
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }
    public BelegTyp[] VorgängerBelegTypen() { throw new NotImplementedException("VorgängerBelegTypen() in Beleg_aus_DB ist noch nicht implementiert"); }
    public decimal WertAnzeigen(decimal Wert) { throw new NotImplementedException("WertAnzeigen(decimal wert) in Beleg_aus_DB ist noch nicht implementiert"); }
    public decimal WertAnzeigen(decimal Wert, int AnzNKS) { throw new NotImplementedException("WertAnzeigen(decimal wert, int anzNKS) in Beleg_aus_DB ist noch nicht implementiert"); }
    public decimal WertAnzeigen(decimal Wert, Währungen.Währung Währung) { throw new NotImplementedException("WertAnzeigen(decimal wert, Währung währung) in Beleg_aus_DB ist noch nicht implementiert"); }
    public decimal WertAnzeigen(decimal Wert, int AnzNKS, Währungen.Währung Währung) { throw new NotImplementedException("WertAnzeigen(decimal wert, int anzNKS, Währung währung) in Beleg_aus_DB ist noch nicht implementiert"); }
    public decimal WertAnzeigen2(decimal Wert) { throw new NotImplementedException("WertAnzeigen2(decimal wert) in Beleg_aus_DB ist noch nicht implementiert"); }
    public decimal WertAnzeigen2(decimal Wert, int AnzNKS) { throw new NotImplementedException("WertAnzeigen2(decimal wert, int anzNKS) in Beleg_aus_DB ist noch nicht implementiert"); }
    public decimal WertEingeben(decimal Wert) { throw new NotImplementedException("WertEingeben(decimal wert) in Beleg_aus_DB ist noch nicht implementiert"); }
    public decimal WertEingeben(decimal Wert, int AnzNKS) { throw new NotImplementedException("WertEingeben(decimal wert, int anzNKS) in Beleg_aus_DB ist noch nicht implementiert"); }
    public IArtikelPosition GetVerknüpftePosition(IArtikelPosition ausgangsposition)
    { throw new NotImplementedException("GetVerknüpftePosition(IPosition ausgangsposition) in Beleg_aus_DB ist noch nicht implementiert"); }

    #endregion
  }
}
