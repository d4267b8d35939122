/*
 * Represents one stored article line of a document as plain values taken from a database row, so
 * that code reading totals, tax and postings can treat it as an IArtikelPosition. The constructor
 * copies every column value into a field, and the working properties return those fields, some of
 * them settable. A few values are worked out when read: the unit is built once from the EK factor
 * and unit mode, BelegID is read from the owning document, the withholding total is a sum, and the
 * collective accounts are new SachKonto objects. Two static helpers find a service date for a
 * whole document or for one position by following predecessor chains through SuperPosition, and
 * they work on any IArtikelPosition.
 */
using System;
using System.Collections.ObjectModel;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using FiBuModul.Kostenstelle;
using FiBuModul.Sachkonto;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Gebindeverwaltung;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Serials;
using WaWi.Geschäftspartner.ProvisionsgruppenModul;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.SpecialControls.Einheiten;
using Steuerschlüssel = FiBuModul.Steuerschlüssel.Steuerschlüssel;

namespace WaWi.Belege.Base
{
  /// <summary>
  /// Artikelposition eines <see cref="Beleg_aus_DB"/>: nur die Werte, die Beleg_aus_DB für Summen, Steuern, Quellensteuer
  /// und Buchung aus einkaufartikelpositionen/bestellungartikelpositionen liest. Wie Beleg_aus_DB wird sie nicht
  /// bearbeitet oder gespeichert; alles andere ist nicht implementiert.
  /// </summary>
  public class Artikel_aus_DB : IArtikelPosition
  {
    /// <summary>
    /// Owning document, set once and never replaced. BelegID reads its ID on every call, so a null
    /// document makes BelegID throw a NullReferenceException. LeistungsdatumNachPositionFiltern
    /// also reads the BelegTyp through the Beleg property.
    /// </summary>
    private readonly IBeleg beleg;
    /// <summary>
    /// Row ID of this position, returned unchanged by ID and never changed after construction.
    /// </summary>
    private readonly int id;
    /// <summary>
    /// Cash-discount flag from the row. Unlike the readonly fields, it can be changed later through
    /// Skontierbar.
    /// </summary>
    private bool skontierbar;
    /// <summary>
    /// Net line total as stored. It is readonly and has a get-only property, so later changes to
    /// Menge, VKpreis or EKP never recompute it.
    /// </summary>
    private readonly decimal gesamtPreisNetto;
    /// <summary>
    /// Posting account, cost centre, cost unit and tax key keep the objects the caller passed in,
    /// which may be null. Their setters only swap the reference.
    /// </summary>
    private IKontoInterface fiBuKonto;
    private Kostenstelle kostenstelle;
    private Kostenstelle kostenträger;
    private Steuerschlüssel steuerschlüssel;
    /// <summary>
    /// Backs both PositionsTyp, which can change it, and the read-only Positionstyp, so the two
    /// always report the same value.
    /// </summary>
    private PositionsTyp positionsTyp;
    /// <summary>
    /// Withholding-tax keys for the profit, VAT and trade-tax parts. They come from the
    /// constructor, but the matching amounts below do not.
    /// </summary>
    private Steuerschlüssel qStSchlüsselGewinn;
    private Steuerschlüssel qStSchlüsselMwSt;
    private Steuerschlüssel qStSchlüsselGwSt;
    /// <summary>
    /// Withholding-tax amounts are never set by the constructor. They start at zero, change only
    /// through their setters, and QStGesamtBetrag adds all three on each read.
    /// </summary>
    private decimal qStGewinnBetrag;
    private decimal qStMwStBetrag;
    private decimal qStGwStBetrag;
    /// <summary>
    /// Location ID and name are separate fields, so setting one never updates the other.
    /// </summary>
    private int ortID;
    private string ortName;
    /// <summary>
    /// Collective account IDs for purchase and sales. The account objects are built from them only
    /// when SammelkontoEK or SammelkontoVK is read, and a new object is built on each read.
    /// </summary>
    private readonly int sammelkontoEKID;
    private readonly int sammelkontoVKID;
    /// <summary>
    /// Alternative-position marker from the row, passed through unchanged and settable.
    /// </summary>
    private AlternativPosition alternativPosition;
    /// <summary>
    /// Predecessor position ID. LeistungsdatumNachPositionFiltern reads it through
    /// VorgängerPositionID and hands it to SuperPosition.LeistungsdatumFiltern as the start of the
    /// chain.
    /// </summary>
    private readonly int vorgängerPositionID;
    /// <summary>
    /// Sales and purchase consignment flags. LeistungsdatumNachPositionFiltern picks one of the two
    /// depending on whether the owning document is a purchase document.
    /// </summary>
    private bool verkaufKonsignation;
    private bool einkaufKonsignation;
    private string belegPositionsNummer;
    /// <summary>
    /// Quantity and partial-invoice quantity as stored. Both are plain fields, and changing them
    /// recalculates nothing else in this class.
    /// </summary>
    private decimal menge;
    private decimal abschlagsmenge;
    private decimal vkPreis;
    private readonly int artikelID;
    private readonly int lieferantenartikelID;
    private string bestellnummer;
    /// <summary>
    /// Null when the constructor got no EK factor, so readers of WaWiEinheit must allow for a
    /// missing unit.
    /// </summary>
    private WaWiEinheit wawiEinheit;
    private readonly int vorgängerBelegID;
    private readonly int bestellungsPositionID;
    private decimal ekp;
    private string belegPositionsNummerAlternativ;
    /// <summary>
    /// One stored GAEB total serves both GesamtPreisGaeb and GesamtPreisNettoGaeb, so the two
    /// always return the same number.
    /// </summary>
    private readonly decimal gesamtPreisGaeb;
    /// <summary>
    /// Partial-invoice value, readonly and returned by Abschlagswert. Its companion Abschlagsmenge,
    /// by contrast, is a settable field.
    /// </summary>
    private readonly decimal abschlagswert;

    /// <summary>
    /// Die Reihenfolge der Werte ist die der Spalten, die Beleg_aus_DB.ArtikelPositionenladen liest.
    /// </summary>
    public Artikel_aus_DB(IBeleg Beleg, int ID, bool Skontierbar, decimal GesamtPreisNetto, IKontoInterface FiBuKonto,
      Kostenstelle Kostenstelle, Kostenstelle Kostenträger, Steuerschlüssel Steuerschlüssel, PositionsTyp PositionsTyp,
      Steuerschlüssel QStSchlüsselGewinn, Steuerschlüssel QStSchlüsselMwSt, Steuerschlüssel QStSchlüsselGwSt,
      int OrtID, string OrtName, int SammelkontoEKID, int SammelkontoVKID, bool Einkaufbedarfsliste,
      AlternativPosition AlternativPosition, int VorgängerPositionID, bool VerkaufKonsignation, bool EinkaufKonsignation,
      string BelegPositionsNummer, decimal Menge, decimal Abschlagsmenge, decimal VKpreis, EinkaufsFaktor EKFaktor,
      int ArtikelID, int LieferantenartikelID, string Bestellnummer, int EinheitModus, decimal GesamtPreisGaeb,
      int VorgängerBelegID, int BestellungID, int BestellungsPositionID, decimal EKP,
      string BelegPositionsNummerAlternativ, decimal Abschlagswert)
    {
      // Every argument is stored as given, with no checks. Nulls, zero IDs and negative amounts
      // are kept, and they only take effect when a property that uses them is read; for example, a
      // null Beleg fails first at BelegID.
      beleg = Beleg;
      id = ID;
      skontierbar = Skontierbar;
      gesamtPreisNetto = GesamtPreisNetto;
      fiBuKonto = FiBuKonto;
      kostenstelle = Kostenstelle;
      kostenträger = Kostenträger;
      steuerschlüssel = Steuerschlüssel;
      positionsTyp = PositionsTyp;
      qStSchlüsselGewinn = QStSchlüsselGewinn;
      qStSchlüsselMwSt = QStSchlüsselMwSt;
      qStSchlüsselGwSt = QStSchlüsselGwSt;
      ortID = OrtID;
      ortName = OrtName;
      sammelkontoEKID = SammelkontoEKID;
      sammelkontoVKID = SammelkontoVKID;
      // The parameter has the same name as the property, so this. is needed to reach the get-only
      // property. Without it the parameter would be assigned to itself and the property would stay
      // false.
      this.Einkaufbedarfsliste = Einkaufbedarfsliste;
      alternativPosition = AlternativPosition;
      vorgängerPositionID = VorgängerPositionID;
      verkaufKonsignation = VerkaufKonsignation;
      einkaufKonsignation = EinkaufKonsignation;
      belegPositionsNummer = BelegPositionsNummer;
      // Quantity, partial quantity and sales price are stored independently. No total is derived
      // from them here, and GesamtPreisNetto is taken as passed in.
      menge = Menge;
      abschlagsmenge = Abschlagsmenge;
      vkPreis = VKpreis;
      artikelID = ArtikelID;
      lieferantenartikelID = LieferantenartikelID;
      bestellnummer = Bestellnummer;
      // wie BasisArtikelPosition.LoadFields: Einheit aus der Einkaufseinheit des EK-Faktors und dem Einheitenmodus
      wawiEinheit = EKFaktor != null ? new WaWiEinheit(EKFaktor.EkEinheit, (WaWiEinheitModus)EinheitModus) : null;
      gesamtPreisGaeb = GesamtPreisGaeb;
      vorgängerBelegID = VorgängerBelegID;
      // Same shadowing as above: the BestellungID parameter hides the get-only property. Without
      // this. the property would keep its default of 0.
      this.BestellungID = BestellungID;
      bestellungsPositionID = BestellungsPositionID;
      ekp = EKP;
      belegPositionsNummerAlternativ = BelegPositionsNummerAlternativ;
      abschlagswert = Abschlagswert;
    }

    /// <summary>
    /// Die Position stammt aus der Einkaufsbedarfsliste (bEinkauf).
    /// </summary>
    public bool Einkaufbedarfsliste { get; }

    /// <summary>
    /// Returns the same stored value as GesamtPreisNettoGaeb.
    /// </summary>
    public decimal GesamtPreisGaeb { get { return gesamtPreisGaeb; } set { throw new NotImplementedException("Set GesamtPreisGaeb in Artikel_aus_DB ist noch nicht implementiert"); } }

    public decimal Abschlagswert { get { return abschlagswert; } set { throw new NotImplementedException("Set Abschlagswert in Artikel_aus_DB ist noch nicht implementiert"); } }

    /// <summary>
    /// Get-only; its value is set once in the constructor. It is separate from
    /// BestellungsPositionID, which names the order line rather than the order.
    /// </summary>
    public int BestellungID { get; }

    /// <summary>
    /// Leistungsdatum eines Belegs: das erste Leistungsdatum seiner Artikelpositionen (Text- und Gliederungspositionen
    /// zählen nicht); null, wenn keine Position eines hat.
    /// </summary>
    public static ZephirDate LeistungsdatumFiltern(IBeleg Beleg)
    {
      // Positions are visited in the order the collection yields them, and the first hit ends the
      // loop, so an earlier position's date wins over later ones. An empty collection goes
      // straight to the null return. A null document or a null collection throws here.
      foreach (IArtikelPosition pos in Beleg.ArtikelPositionen)
      {
        // Only these two types are skipped. Every other type goes on to the date lookup, including
        // any type not named here.
        if (pos.PositionsTyp == PositionsTyp.Gliederung || pos.PositionsTyp == PositionsTyp.Text)
          continue;
        // Example: for the positions Text, article A without a date, and article B with date D,
        // Text is skipped, A gives null and the loop continues, and B gives D, which is returned.
        ZephirDate datum = LeistungsdatumNachPositionFiltern(pos);
        if (datum != null)
          return datum;
      }
      return null;
    }

    /// <summary>
    /// Leistungsdatum einer Position: das Ausgangsdatum des Lieferscheins bzw. Wareneingangs in ihrer Vorgängerkette
    /// (siehe <see cref="SuperPosition.LeistungsdatumFiltern(BelegTyp, int, bool)"/>).
    /// </summary>
    public static ZephirDate LeistungsdatumNachPositionFiltern(IArtikelPosition Pos)
    {
      // The document is read through the position, so a position without a document throws here
      // before any lookup runs.
      BelegTyp typ = Pos.Beleg.BelegTyp;
      // Purchase documents use the purchase consignment flag, and every other type uses the sales
      // flag. For example, a purchase document with EinkaufKonsignation true and
      // VerkaufKonsignation false passes true.
      bool konsignation = BelegTypen.IstEinkaufbeleg(typ) ? Pos.EinkaufKonsignation : Pos.VerkaufKonsignation;
      // The chain walk and the choice of date happen entirely in SuperPosition. This method only
      // supplies the document type, the predecessor ID and the chosen flag.
      return SuperPosition.LeistungsdatumFiltern(typ, Pos.VorgängerPositionID, konsignation);
    }

    /// <summary>
    /// Setting this also changes Positionstyp, which reads the same field. LeistungsdatumFiltern
    /// reads this property to skip Gliederung and Text positions.
    /// </summary>
    public PositionsTyp PositionsTyp { get { return positionsTyp; } set { positionsTyp = value; } }
    public int BelegPosition { get { throw new NotImplementedException("Get BelegPosition in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set BelegPosition in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Alternative position number as stored; it is independent of BelegPositionsNummer.
    /// </summary>
    public string BelegPositionsNummerAlternativ { get { return belegPositionsNummerAlternativ; } set { belegPositionsNummerAlternativ = value; } }
    public string BelegPositionsNummerAlternativGaeb { get { throw new NotImplementedException("Get BelegPositionsNummerAlternativGaeb in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set BelegPositionsNummerAlternativGaeb in Artikel_aus_DB ist noch nicht implementiert"); } }
    public string BelegPositionsNummerAngezeigt { get { throw new NotImplementedException("Get BelegPositionsNummerAngezeigt in Artikel_aus_DB ist noch nicht implementiert"); } }
    public ArtikelDruckAnsicht ArtikelDruckAnsicht { get { throw new NotImplementedException("Get ArtikelDruckAnsicht in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set ArtikelDruckAnsicht in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// The document given to the constructor. LeistungsdatumNachPositionFiltern reads its BelegTyp
    /// through this property.
    /// </summary>
    public IBeleg Beleg => beleg;
    public IPosition GaebHauptPos { get { throw new NotImplementedException("Get GaebHauptPos in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set GaebHauptPos in Artikel_aus_DB ist noch nicht implementiert"); } }
    public string GaebHauptPosNr { get { throw new NotImplementedException("Get GaebHauptPosNr in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set GaebHauptPosNr in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool IsTempKumuliert { get { throw new NotImplementedException("Get IsTempKumuliert in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set IsTempKumuliert in Artikel_aus_DB ist noch nicht implementiert"); } }
    public decimal OriginalMenge { get { throw new NotImplementedException("Get OriginalMenge in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set OriginalMenge in Artikel_aus_DB ist noch nicht implementiert"); } }
    public string QuellZeileABR { get { throw new NotImplementedException("Get QuellZeileABR in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set QuellZeileABR in Artikel_aus_DB ist noch nicht implementiert"); } }
    public SuperPosition GehörtZuSuperPosition { get { throw new NotImplementedException("Get GehörtZuSuperPosition in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set GehörtZuSuperPosition in Artikel_aus_DB ist noch nicht implementiert"); } }
    public SuperPosTagEnum SuperPosTag { get { throw new NotImplementedException("Get SuperPosTag in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set SuperPosTag in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool IstSuperPosition { get { throw new NotImplementedException("Get IstSuperPosition in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool NichtEnthalten { get { throw new NotImplementedException("Get NichtEnthalten in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set NichtEnthalten in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool WirdGelöscht { get { throw new NotImplementedException("Get WirdGelöscht in Artikel_aus_DB ist noch nicht implementiert"); } }
    public decimal TempÜberführungsMenge { get { throw new NotImplementedException("Get TempÜberführungsMenge in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set TempÜberführungsMenge in Artikel_aus_DB ist noch nicht implementiert"); } }
    public int VertragsPeriode { get { throw new NotImplementedException("Get VertragsPeriode in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set VertragsPeriode in Artikel_aus_DB ist noch nicht implementiert"); } }
    public void Delete() { throw new NotImplementedException("Delete in Artikel_aus_DB ist noch nicht implementiert"); }
    public void Delete(bool Bestandzurücksetzen, bool DeletingBeleg, bool IgnorePPSconstraints) { throw new NotImplementedException("Delete in Artikel_aus_DB ist noch nicht implementiert"); }
    public void Save() { throw new NotImplementedException("Save in Artikel_aus_DB ist noch nicht implementiert"); }
    public void SetPosition() { throw new NotImplementedException("SetPosition in Artikel_aus_DB ist noch nicht implementiert"); }
    public void SetPosition(bool BelegversionErhöhen) { throw new NotImplementedException("SetPosition in Artikel_aus_DB ist noch nicht implementiert"); }
    public int ConstraintPreisanfrageFremdleistungID() { throw new NotImplementedException("ConstraintPreisanfrageFremdleistungID in Artikel_aus_DB ist noch nicht implementiert"); }
    public int ConstraintFremdleistungID() { throw new NotImplementedException("ConstraintFremdleistungID in Artikel_aus_DB ist noch nicht implementiert"); }
    public decimal AbgerufeneMenge { get { throw new NotImplementedException("Get AbgerufeneMenge in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set AbgerufeneMenge in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// A plain settable field, while the related Abschlagswert above is readonly.
    /// </summary>
    public decimal Abschlagsmenge { get { return abschlagsmenge; } set { abschlagsmenge = value; } }
    /// <summary>
    /// Returns the marker passed to the constructor; the setter replaces it with no other effect.
    /// </summary>
    public AlternativPosition AlternativPosition { get { return alternativPosition; } set { alternativPosition = value; } }
    public Variante Artikel { get { throw new NotImplementedException("Get Artikel in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Artikel in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Only the stored ID; no article object is loaded for it.
    /// </summary>
    public int ArtikelID => artikelID;
    public string ArtikelNummer { get { throw new NotImplementedException("Get ArtikelNummer in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set ArtikelNummer in Artikel_aus_DB ist noch nicht implementiert"); } }
    public string ArtikelNummer2 { get { throw new NotImplementedException("Get ArtikelNummer2 in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set ArtikelNummer2 in Artikel_aus_DB ist noch nicht implementiert"); } }
    public string Artikelbezeichnung2Sprachvariante { get { throw new NotImplementedException("Get Artikelbezeichnung2Sprachvariante in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Artikelbezeichnung2Sprachvariante in Artikel_aus_DB ist noch nicht implementiert"); } }
    public string ArtikelbezeichnungSprachvariante { get { throw new NotImplementedException("Get ArtikelbezeichnungSprachvariante in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set ArtikelbezeichnungSprachvariante in Artikel_aus_DB ist noch nicht implementiert"); } }
    public LagerPlatz Ausgangslager { get { throw new NotImplementedException("Get Ausgangslager in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Ausgangslager in Artikel_aus_DB ist noch nicht implementiert"); } }
    public Basisartikel BasisArtikel { get { throw new NotImplementedException("Get BasisArtikel in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Not stored: it is read from the owning document on each call, so it follows that document's
    /// current ID and throws if the document is null.
    /// </summary>
    public int BelegID => beleg.ID;
    /// <summary>
    /// Position number as stored. The alternative number is a separate field and does not follow
    /// changes here.
    /// </summary>
    public string BelegPositionsNummer { get { return belegPositionsNummer; } set { belegPositionsNummer = value; } }
    public WertEinheit BerechneStücklistenGewicht(WaWi.Stückliste.Stückliste SL, decimal Menge) { throw new NotImplementedException("BerechneStücklistenGewicht in Artikel_aus_DB ist noch nicht implementiert"); }
    public bool Bestandsführung { get { throw new NotImplementedException("Get Bestandsführung in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Order number string as passed in, which may be null; it is settable.
    /// </summary>
    public string Bestellnummer { get { return bestellnummer; } set { bestellnummer = value; } }
    public BasisArtikelPosition BestellungsPosition { get { throw new NotImplementedException("Get BestellungsPosition in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Readonly ID of the order line. BestellungID holds the order itself, and both come straight
    /// from the constructor.
    /// </summary>
    public int BestellungsPositionID => bestellungsPositionID;
    public string Bezeichnung1 { get { throw new NotImplementedException("Get Bezeichnung1 in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Bezeichnung1 in Artikel_aus_DB ist noch nicht implementiert"); } }
    public string Bezeichnung2 { get { throw new NotImplementedException("Get Bezeichnung2 in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Bezeichnung2 in Artikel_aus_DB ist noch nicht implementiert"); } }
    public ChargenBehandlung ChargenBehandlung { get { throw new NotImplementedException("Get ChargenBehandlung in Artikel_aus_DB ist noch nicht implementiert"); } }
    public ChargenNrVerw ChargenNrVerw { get { throw new NotImplementedException("Get ChargenNrVerw in Artikel_aus_DB ist noch nicht implementiert"); } }
    public ChargenNrVerw ChargenNrVerwOhneArtikelLaden { get { throw new NotImplementedException("Get ChargenNrVerwOhneArtikelLaden in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set ChargenNrVerwOhneArtikelLaden in Artikel_aus_DB ist noch nicht implementiert"); } }
    public int[] ConstraintFeAuftragBelegZuordnungIDs() { throw new NotImplementedException("ConstraintFeAuftragBelegZuordnungIDs in Artikel_aus_DB ist noch nicht implementiert"); }
    public bool Direktlieferung { get { throw new NotImplementedException("Get Direktlieferung in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Direktlieferung in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Purchase price as stored. Changing it does not touch GesamtPreisNetto.
    /// </summary>
    public decimal EKP { get { return ekp; } set { ekp = value; } }
    public decimal EinheitUmrechnungsFaktor { set { throw new NotImplementedException("Set EinheitUmrechnungsFaktor in Artikel_aus_DB ist noch nicht implementiert"); } }
    public decimal EinheitUmrechnungsFaktorZurAnzeige { get { throw new NotImplementedException("Get EinheitUmrechnungsFaktorZurAnzeige in Artikel_aus_DB ist noch nicht implementiert"); } }
    public decimal EinheitUmrechnungsFaktorZurBerechnung { get { throw new NotImplementedException("Get EinheitUmrechnungsFaktorZurBerechnung in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Read by LeistungsdatumNachPositionFiltern when the owning document is a purchase document.
    /// Changing it alters which date that lookup can return.
    /// </summary>
    public bool EinkaufKonsignation { get { return einkaufKonsignation; } set { einkaufKonsignation = value; } }
    public bool EinlagerungErzeugen { get { throw new NotImplementedException("Get EinlagerungErzeugen in Artikel_aus_DB ist noch nicht implementiert"); } }
    public decimal EinzelNettoEKP { get { throw new NotImplementedException("Get EinzelNettoEKP in Artikel_aus_DB ist noch nicht implementiert"); } }
    public IPositionsObjektCollection EinzelObjekte { get { throw new NotImplementedException("Get EinzelObjekte in Artikel_aus_DB ist noch nicht implementiert"); } }
    public decimal EinzelPreis { get { throw new NotImplementedException("Get EinzelPreis in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set EinzelPreis in Artikel_aus_DB ist noch nicht implementiert"); } }
    public decimal EinzelPreisInEinkaufsEinheit { get { throw new NotImplementedException("Get EinzelPreisInEinkaufsEinheit in Artikel_aus_DB ist noch nicht implementiert"); } }
    public decimal EinzelPreisInEinkaufsEinheitNetto { get { throw new NotImplementedException("Get EinzelPreisInEinkaufsEinheitNetto in Artikel_aus_DB ist noch nicht implementiert"); } }
    public decimal EinzelPreisNettoNachRabatt { get { throw new NotImplementedException("Get EinzelPreisNettoNachRabatt in Artikel_aus_DB ist noch nicht implementiert"); } }
    public string FLNotiz { get { throw new NotImplementedException("Get FLNotiz in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set FLNotiz in Artikel_aus_DB ist noch nicht implementiert"); } }
    public decimal FaktorEkZuLagerZurBerechnung { get { throw new NotImplementedException("Get FaktorEkZuLagerZurBerechnung in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Returns the account object passed in, which may be null; the setter only replaces the
    /// reference.
    /// </summary>
    public IKontoInterface FiBuKonto { get { return fiBuKonto; } set { fiBuKonto = value; } }
    public int FolgeverarbeitungsParentID { get { throw new NotImplementedException("Get FolgeverarbeitungsParentID in Artikel_aus_DB ist noch nicht implementiert"); } }
    public ZephirDate FälligkeitsDatum { get { throw new NotImplementedException("Get FälligkeitsDatum in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set FälligkeitsDatum in Artikel_aus_DB ist noch nicht implementiert"); } }
    public ZephirDate FälligkeitsDatum2 { get { throw new NotImplementedException("Get FälligkeitsDatum2 in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set FälligkeitsDatum2 in Artikel_aus_DB ist noch nicht implementiert"); } }
    public ZephirDate FälligkeitsDatumBestätigt { get { throw new NotImplementedException("Get FälligkeitsDatumBestätigt in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set FälligkeitsDatumBestätigt in Artikel_aus_DB ist noch nicht implementiert"); } }
    public decimal GesamtPreis { get { throw new NotImplementedException("Get GesamtPreis in Artikel_aus_DB ist noch nicht implementiert"); } }
    public decimal GesamtPreisBrutto { get { throw new NotImplementedException("Get GesamtPreisBrutto in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Fixed at construction with no setter, so changes to Menge, VKpreis or EKP leave it as it
    /// was.
    /// </summary>
    public decimal GesamtPreisNetto => gesamtPreisNetto;
    public decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ) { throw new NotImplementedException("GetMaxLieferMenge in Artikel_aus_DB ist noch nicht implementiert"); }
    public decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ, decimal Benötigt) { throw new NotImplementedException("GetMaxLieferMenge in Artikel_aus_DB ist noch nicht implementiert"); }
    public decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ, bool WarnungenAnzeigen, bool NegativZulässigeAlsLieferbarAnzeigen) { throw new NotImplementedException("GetMaxLieferMenge in Artikel_aus_DB ist noch nicht implementiert"); }
    public decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ, bool WarnungenAnzeigen, bool NegativZulässigeAlsLieferbarAnzeigen, decimal Benötigt) { throw new NotImplementedException("GetMaxLieferMenge in Artikel_aus_DB ist noch nicht implementiert"); }
    public void GetVorgängerPositionID(out int HauptBelegPositionID, out int FolgeBelegPositionID) { throw new NotImplementedException("GetVorgängerPositionID in Artikel_aus_DB ist noch nicht implementiert"); }
    public WertEinheit GewichtEinzel { get { throw new NotImplementedException("Get GewichtEinzel in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set GewichtEinzel in Artikel_aus_DB ist noch nicht implementiert"); } }
    public WertEinheit GewichtGesamt { get { throw new NotImplementedException("Get GewichtGesamt in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set GewichtGesamt in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool HatFolgeposition { get { throw new NotImplementedException("Get HatFolgeposition in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Row ID as given to the constructor; readonly.
    /// </summary>
    public int ID => id;
    public decimal InRechnung { get { throw new NotImplementedException("Get InRechnung in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set InRechnung in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool IstDirektartikel { get { throw new NotImplementedException("Get IstDirektartikel in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool IstRetourePos { get { throw new NotImplementedException("Get IstRetourePos in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set IstRetourePos in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Cost centre and cost unit share the Kostenstelle type but are independent fields, so setting
    /// one leaves the other unchanged.
    /// </summary>
    public FiBuModul.Kostenstelle.Kostenstelle Kostenstelle { get { return kostenstelle; } set { kostenstelle = value; } }
    public FiBuModul.Kostenstelle.Kostenstelle Kostenträger { get { return kostenträger; } set { kostenträger = value; } }
    public WaWi.Artikel.Kundenkatalog.Kundenkatalog Kundenartikel { get { throw new NotImplementedException("Get Kundenartikel in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Kundenartikel in Artikel_aus_DB ist noch nicht implementiert"); } }
    public string KundenPositionsNummer { get { throw new NotImplementedException("Get KundenPositionsNummer in Artikel_aus_DB ist noch nicht implementiert"); } }
    public string Kundenartikelnummer { get { throw new NotImplementedException("Get Kundenartikelnummer in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Kundenartikelnummer in Artikel_aus_DB ist noch nicht implementiert"); } }
    public string KurzText { get { throw new NotImplementedException("Get KurzText in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set KurzText in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool Lagerbebucht { get { throw new NotImplementedException("Get Lagerbebucht in Artikel_aus_DB ist noch nicht implementiert"); } }
    public IDatensatz LagerführungsDatensatz { get { throw new NotImplementedException("Get LagerführungsDatensatz in Artikel_aus_DB ist noch nicht implementiert"); } }
    public void Lagerplanung_buchen(bool Planung, bool Negiert = false) { throw new NotImplementedException("Lagerplanung_buchen in Artikel_aus_DB ist noch nicht implementiert"); }
    public string LangText { get { throw new NotImplementedException("Get LangText in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set LangText in Artikel_aus_DB ist noch nicht implementiert"); } }
    public Lieferanschrift Lieferanschrift { get { throw new NotImplementedException("Get Lieferanschrift in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Lieferanschrift in Artikel_aus_DB ist noch nicht implementiert"); } }
    public WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog Lieferantenartikel { get { throw new NotImplementedException("Get Lieferantenartikel in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Lieferantenartikel in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Readonly supplier-article ID; no supplier-catalogue object is loaded for it.
    /// </summary>
    public int LieferantenartikelID => lieferantenartikelID;
    public decimal Lieferantenrabatt { get { throw new NotImplementedException("Get Lieferantenrabatt in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Lieferantenrabatt in Artikel_aus_DB ist noch nicht implementiert"); } }
    public ZephirDate MappedLieferfrist { get { throw new NotImplementedException("Get MappedLieferfrist in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set MappedLieferfrist in Artikel_aus_DB ist noch nicht implementiert"); } }
    public decimal Marge { get { throw new NotImplementedException("Get Marge in Artikel_aus_DB ist noch nicht implementiert"); } }
    public decimal MaxMenge { get { throw new NotImplementedException("Get MaxMenge in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set MaxMenge in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Plain field: setting it neither rescales GesamtPreisNetto nor checks the value, so zero or
    /// negative quantities are kept as given.
    /// </summary>
    public decimal Menge { get { return menge; } set { menge = value; } }
    public decimal MengeProPreis { get { throw new NotImplementedException("Get MengeProPreis in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set MengeProPreis in Artikel_aus_DB ist noch nicht implementiert"); } }
    public string Notizen { get { throw new NotImplementedException("Get Notizen in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Notizen in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// OrtID and OrtName are stored separately. When setting either one, the caller must keep the
    /// pair consistent.
    /// </summary>
    public int OrtID { get { return ortID; } set { ortID = value; } }
    public string OrtName { get { return ortName; } set { ortName = value; } }
    public decimal PosMengeImHB { get { throw new NotImplementedException("Get PosMengeImHB in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set PosMengeImHB in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool PositionReservieren { get { throw new NotImplementedException("Get PositionReservieren in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set PositionReservieren in Artikel_aus_DB ist noch nicht implementiert"); } }
    public ProjektModul.Projekt Projekt { get { throw new NotImplementedException("Get Projekt in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Projekt in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool Provisionierbar { get { throw new NotImplementedException("Get Provisionierbar in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Provisionierbar in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Summed from the three amounts on every read; for example, 10 + 19 + 5 gives 34. It stays 0
    /// until the amounts are set, because the constructor leaves them at zero.
    /// </summary>
    public decimal QStGesamtBetrag => qStGewinnBetrag + qStMwStBetrag + qStGwStBetrag;
    /// <summary>
    /// The three amount setters store values as given. Nothing checks them against the matching
    /// withholding-tax keys.
    /// </summary>
    public decimal QStGewinnBetrag { get { return qStGewinnBetrag; } set { qStGewinnBetrag = value; } }
    public decimal QStGwStBetrag { get { return qStGwStBetrag; } set { qStGwStBetrag = value; } }
    public decimal QStMwStBetrag { get { return qStMwStBetrag; } set { qStMwStBetrag = value; } }
    /// <summary>
    /// The keys come from the constructor and can be replaced. Nothing ties a key to its amount, so
    /// changing a key does not recompute any amount.
    /// </summary>
    public FiBuModul.Steuerschlüssel.Steuerschlüssel QStSchlüsselGewinn { get { return qStSchlüsselGewinn; } set { qStSchlüsselGewinn = value; } }
    public FiBuModul.Steuerschlüssel.Steuerschlüssel QStSchlüsselGwSt { get { return qStSchlüsselGwSt; } set { qStSchlüsselGwSt = value; } }
    public FiBuModul.Steuerschlüssel.Steuerschlüssel QStSchlüsselMwSt { get { return qStSchlüsselMwSt; } set { qStSchlüsselMwSt = value; } }
    public string QuellBelegIdOhneQuellbeleg { get { throw new NotImplementedException("Get QuellBelegIdOhneQuellbeleg in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set QuellBelegIdOhneQuellbeleg in Artikel_aus_DB ist noch nicht implementiert"); } }
    public void QuickSave(QuickSaveEnumPos Param, Token Token) { throw new NotImplementedException("QuickSave in Artikel_aus_DB ist noch nicht implementiert"); }
    public void QuickSave(QuickSaveEnumPos[] Params, Token Token) { throw new NotImplementedException("QuickSave in Artikel_aus_DB ist noch nicht implementiert"); }
    public decimal Rabatt { get { throw new NotImplementedException("Get Rabatt in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Rabatt in Artikel_aus_DB ist noch nicht implementiert"); } }
    public decimal RetoureMenge { get { throw new NotImplementedException("Get RetoureMenge in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set RetoureMenge in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool RohstoffpreisAbfragen { get { throw new NotImplementedException("Get RohstoffpreisAbfragen in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set RohstoffpreisAbfragen in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool RüstscheinErzeugen { get { throw new NotImplementedException("Get RüstscheinErzeugen in Artikel_aus_DB ist noch nicht implementiert"); } }
    public IKontoInterface Sammelkonto { get { throw new NotImplementedException("Get Sammelkonto in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Sammelkonto in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// When IsValidID accepts the stored ID, a new SachKonto is created on every read, so two reads
    /// give two different objects. Otherwise this returns null.
    /// </summary>
    public IKontoInterface SammelkontoEK { get { return sammelkontoEKID.IsValidID() ? new SachKonto(sammelkontoEKID) : null; } set { throw new NotImplementedException("Set SammelkontoEK in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Same pattern as SammelkontoEK, using the sales collective account ID: a new SachKonto on
    /// each read, or null.
    /// </summary>
    public IKontoInterface SammelkontoVK { get { return sammelkontoVKID.IsValidID() ? new SachKonto(sammelkontoVKID) : null; } set { throw new NotImplementedException("Set SammelkontoVK in Artikel_aus_DB ist noch nicht implementiert"); } }
    public SerialBehandlung SerialBehandlung { get { throw new NotImplementedException("Get SerialBehandlung in Artikel_aus_DB ist noch nicht implementiert"); } }
    public SerienNrVerw SerienNrVerw { get { throw new NotImplementedException("Get SerienNrVerw in Artikel_aus_DB ist noch nicht implementiert"); } }
    public SerienNrVerw SerienNrVerwOhneArtikelLaden { get { throw new NotImplementedException("Get SerienNrVerwOhneArtikelLaden in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set SerienNrVerwOhneArtikelLaden in Artikel_aus_DB ist noch nicht implementiert"); } }
    public void SetzeParameterFürGebindePosition(IArtikelPosition GebindeträgerPosition, Gebindedefinition gebdef) { throw new NotImplementedException("SetzeParameterFürGebindePosition in Artikel_aus_DB ist noch nicht implementiert"); }
    /// <summary>
    /// Plain field from the constructor; changing it affects only what later readers see.
    /// </summary>
    public bool Skontierbar { get { return skontierbar; } set { skontierbar = value; } }
    public decimal Steuerbetrag { get { throw new NotImplementedException("Get Steuerbetrag in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Tax key as passed in, which may be null; the setter replaces the reference.
    /// </summary>
    public FiBuModul.Steuerschlüssel.Steuerschlüssel Steuerschlüssel { get { return steuerschlüssel; } set { steuerschlüssel = value; } }
    public WaWi.Stückliste.Stückliste Stückliste { get { throw new NotImplementedException("Get Stückliste in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Stückliste in Artikel_aus_DB ist noch nicht implementiert"); } }
    public byte TeilsummenZugehörigkeit { get { throw new NotImplementedException("Get TeilsummenZugehörigkeit in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set TeilsummenZugehörigkeit in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Sales price as stored. Changing it does not recompute GesamtPreisNetto.
    /// </summary>
    public decimal VKpreis { get { return vkPreis; } set { vkPreis = value; } }
    /// <summary>
    /// Read by LeistungsdatumNachPositionFiltern for every document type that is not a purchase
    /// document.
    /// </summary>
    public bool VerkaufKonsignation { get { return verkaufKonsignation; } set { verkaufKonsignation = value; } }
    public IArtikelPosition VerknuepftePosition { get { throw new NotImplementedException("Get VerknuepftePosition in Artikel_aus_DB ist noch nicht implementiert"); } }
    public int VerknuepftePositionID { get { throw new NotImplementedException("Get VerknuepftePositionID in Artikel_aus_DB ist noch nicht implementiert"); } }
    public string Version { get { throw new NotImplementedException("Get Version in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Version in Artikel_aus_DB ist noch nicht implementiert"); } }
    public Vertreter Vertreter1 { get { throw new NotImplementedException("Get Vertreter1 in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Vertreter1 in Artikel_aus_DB ist noch nicht implementiert"); } }
    public Vertreter Vertreter2 { get { throw new NotImplementedException("Get Vertreter2 in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Vertreter2 in Artikel_aus_DB ist noch nicht implementiert"); } }
    public int VertreterAnteil2 { get { throw new NotImplementedException("Get VertreterAnteil2 in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set VertreterAnteil2 in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Readonly predecessor document ID. The date lookup uses the predecessor position ID below
    /// instead.
    /// </summary>
    public int VorgängerBelegID => vorgängerBelegID;
    public IArtikelPosition VorgängerPosition { get { throw new NotImplementedException("Get VorgängerPosition in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Passed to SuperPosition.LeistungsdatumFiltern as the start of the predecessor chain. It is
    /// readonly, so the chain is fixed for this object.
    /// </summary>
    public int VorgängerPositionID => vorgängerPositionID;
    /// <summary>
    /// Null when no EK factor reached the constructor. The setter can replace the unit at any time.
    /// </summary>
    public WaWiEinheit WaWiEinheit { get { return wawiEinheit; } set { wawiEinheit = value; } }
    public ZeichnungsNrVerw ZeichnungsNrVerw { get { throw new NotImplementedException("Get ZeichnungsNrVerw in Artikel_aus_DB ist noch nicht implementiert"); } }
    public string Zeichnungsnummer { get { throw new NotImplementedException("Get Zeichnungsnummer in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Zeichnungsnummer in Artikel_aus_DB ist noch nicht implementiert"); } }
    public ZeichnungsnummerBehandlung ZeichnungsnummerBehandlung { get { throw new NotImplementedException("Get ZeichnungsnummerBehandlung in Artikel_aus_DB ist noch nicht implementiert"); } }
    public LagerPlatz ZielLager { get { throw new NotImplementedException("Get ZielLager in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set ZielLager in Artikel_aus_DB ist noch nicht implementiert"); } }
    public WaWi.Geschäftspartner.Geschäftspartner ZugeordneterGeschäftspartner { get { throw new NotImplementedException("Get ZugeordneterGeschäftspartner in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set ZugeordneterGeschäftspartner in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool bEkVkEinheitenUnterschiedlich { get { throw new NotImplementedException("Get bEkVkEinheitenUnterschiedlich in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool bFaktorLagerZuEk { get { throw new NotImplementedException("Get bFaktorLagerZuEk in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set bFaktorLagerZuEk in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool bVerkaufseinheitAusgewählt { get { throw new NotImplementedException("Get bVerkaufseinheitAusgewählt in Artikel_aus_DB ist noch nicht implementiert"); } }
    public ReadOnlyCollection<WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung> Lagerplanungen { get { throw new NotImplementedException("Get Lagerplanungen in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Read-only view of the same field as PositionsTyp, so it changes whenever PositionsTyp is
    /// set.
    /// </summary>
    public PositionsTyp Positionstyp => positionsTyp;
    public void Lagerplanen(LagerplanungsTyp Typ, decimal Menge, DateTime Datum, IBeleg Beleg, int PosID, ArtikelObjekt ArtikelObjekt, LagerPlatz Ziellager, Option Option, bool Reservieren, bool Negiert) { throw new NotImplementedException("Lagerplanen in Artikel_aus_DB ist noch nicht implementiert"); }
    public bool BeistellungOhneHilfslagerVerkauf { get { throw new NotImplementedException("Get BeistellungOhneHilfslagerVerkauf in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set BeistellungOhneHilfslagerVerkauf in Artikel_aus_DB ist noch nicht implementiert"); } }
    public System.Collections.Generic.List<ArtikelObjekt> listPositionsCache { get { throw new NotImplementedException("Get listPositionsCache in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool LebenslaufErzeugen { get { throw new NotImplementedException("Get LebenslaufErzeugen in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set LebenslaufErzeugen in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool PositionsCache { get { throw new NotImplementedException("Get PositionsCache in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set PositionsCache in Artikel_aus_DB ist noch nicht implementiert"); } }
    public IArtikelPosition GaebABRPos { get { throw new NotImplementedException("Get GaebABRPos in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set GaebABRPos in Artikel_aus_DB ist noch nicht implementiert"); } }
    public decimal Überlieferungsmenge { get { throw new NotImplementedException("Get Überlieferungsmenge in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Überlieferungsmenge in Artikel_aus_DB ist noch nicht implementiert"); } }
    public System.Collections.Generic.List<int> VorgängerpositionenIDs { get { throw new NotImplementedException("Get VorgängerpositionenIDs in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set VorgängerpositionenIDs in Artikel_aus_DB ist noch nicht implementiert"); } }
    /// <summary>
    /// Returns the same stored value as GesamtPreisGaeb.
    /// </summary>
    public decimal GesamtPreisNettoGaeb => gesamtPreisGaeb;
    public bool ExistiertSRE { get { throw new NotImplementedException("Get ExistiertSRE in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set ExistiertSRE in Artikel_aus_DB ist noch nicht implementiert"); } }
    public ZephirDate MHD { get { throw new NotImplementedException("Get MHD in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set MHD in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool IsBedarfsposition { get { throw new NotImplementedException("Get IsBedarfsposition in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set IsBedarfsposition in Artikel_aus_DB ist noch nicht implementiert"); } }
    public bool Folgeartikel { get { throw new NotImplementedException("Get Folgeartikel in Artikel_aus_DB ist noch nicht implementiert"); } set { throw new NotImplementedException("Set Folgeartikel in Artikel_aus_DB ist noch nicht implementiert"); } }
  }
}
