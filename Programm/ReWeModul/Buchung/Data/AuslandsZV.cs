/*
 * Defines enum-like value types for foreign payment orders, plus two database-backed records that
 * edit them. The records are one order per open item (table opauslandszv, keyed by OPID) and its
 * report rows (table opmeldedatensatz). Weisungsschlüssel values use power-of-two IDs, so several
 * keys can be OR-ed into one int; AuslandsZV stores that int and tests bits against it.
 * Kostenverrechnung and Belegart are stored by ID in the rows and turned back into objects with
 * GetByID when loading. Both record classes read or insert their row in the constructor, keep the
 * columns in fields, and write them back only when Save is called.
 */
using System;
using System.Data;
using System.Text;
using WindowsControlLibrary.Base;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;

namespace ReWeModul.Buchung.Data
{
    /// <summary>
    /// Instruction keys for a foreign payment. The ID is a single bit so keys can be combined into
    /// a mask, while Nummer carries the two-digit key text.
    /// </summary>
    public class Weisungsschlüssel :EnumWrapper
    {
        /// <summary>
        /// Used only for the named keys below; it chains to the private constructor with autoAdd
        /// set to true, then stores the two-digit number.
        /// </summary>
        private Weisungsschlüssel(int id, string bez, string nummer): this(id, bez, true) 
        {
            this.Nummer = nummer;
        }

        /// <summary>
        /// The autoAdd flag is passed straight to the EnumWrapper base; the named keys pass true
        /// and the int conversion operator passes false.
        /// </summary>
        private Weisungsschlüssel(int id, string bez, bool autoAdd):base(id, bez, autoAdd) { }

        /// <summary>
        /// IDs double from key to key (1, 2, 4, 8 … 4096), so each key owns one bit of the mask
        /// held by AuslandsZV.
        /// </summary>
        public static readonly Weisungsschlüssel WS01 = new Weisungsschlüssel(1, Sprachtools.Translate("01- Nur an Begünstigten zahlen"), "01");
        public static readonly Weisungsschlüssel WS02 = new Weisungsschlüssel(2, Sprachtools.Translate("02- Nur mittels Scheck zahlen"), "02");
        public static readonly Weisungsschlüssel WS04 = new Weisungsschlüssel(4, Sprachtools.Translate("04- Nur nach Identifikation zahlen"), "04");
        /// <summary>
        /// From here on the ID no longer matches the key number: "06" has ID 8, "07" has ID 16, and
        /// so on. Use Nummer for the key text and ID only as the bit.
        /// </summary>
        public static readonly Weisungsschlüssel WS06 = new Weisungsschlüssel(8, Sprachtools.Translate("06- Bank des Begünstigten per Telefon avisieren"), "06");
        public static readonly Weisungsschlüssel WS07 = new Weisungsschlüssel(16, Sprachtools.Translate("07- Bank des Begünstigten auf effektivste Weise per Telekommunikation avisieren"), "07");
        public static readonly Weisungsschlüssel WS09 = new Weisungsschlüssel(32, Sprachtools.Translate("09- Begünstigten per Telefon avisieren"), "09");
        public static readonly Weisungsschlüssel WS10 = new Weisungsschlüssel(64, Sprachtools.Translate("10- Begünstigten auf effektivste Weise per Telekommunikation avisieren"), "10");
        public static readonly Weisungsschlüssel WS11 = new Weisungsschlüssel(128, Sprachtools.Translate("11- Deckung z.B für Devisen- oder Wertpapier-Geschäft"), "11");
        public static readonly Weisungsschlüssel WS12 = new Weisungsschlüssel(256, Sprachtools.Translate("12- Konzern-interne Zahlung"), "12");
        public static readonly Weisungsschlüssel WS13 = new Weisungsschlüssel(512, Sprachtools.Translate("13- Zwischengeschaltetes Institut per Telefon avisieren"), "13");
        public static readonly Weisungsschlüssel WS14 = new Weisungsschlüssel(1024, Sprachtools.Translate("14- Zwischengeschaltetes Institut auf effektivste Weise per Telekommunikation avisieren"), "14");
        public static readonly Weisungsschlüssel WS91 = new Weisungsschlüssel(2048, Sprachtools.Translate("91- Euro-Gegenwertzahlung"), "91");
        public static readonly Weisungsschlüssel WS95 = new Weisungsschlüssel(4096, Sprachtools.Translate("95- Beträge in Meldedatensätzen in Auftragswährung (empfohlen)"), "95");
        /// <summary>
        /// Two-digit key text; it is null on instances made by the int conversion, because that
        /// path skips the constructor that sets it.
        /// </summary>
        public readonly string Nummer;

        #region static- Methods
        /// <summary>
        /// Liefert den Weisungsschlüssel für die angegebene ID.
        /// </summary>
        public static Weisungsschlüssel GetByID(int val)
        {
            // The lookup is delegated to EnumWrapper by type and ID; the result is cast back to
            // this class.
            return (Weisungsschlüssel)EnumWrapper.GetByID(typeof(Weisungsschlüssel), val);
        }

        /// <summary>
        /// Liefert alle bekannten Weisungsschlüssel.
        /// </summary>
        public static Weisungsschlüssel[] GetValues()
        {
            // EURO_Gegenwert loops over this list to test which bits of a stored mask are set.
            return (Weisungsschlüssel[])EnumWrapper.GetValues(typeof(Weisungsschlüssel));
        }


        /// <summary>
        /// liefert den int-Wert
        /// </summary>
        public static implicit operator int(Weisungsschlüssel a)
        {
            // A null key converts to 0, the empty mask, so (int)key is usable without a null
            // check.
            if (a == null) return 0;
            else return a.ID;
            
        }

        /// <summary>
        /// Liefert das zum int-Wert passende EnumWert-Objekt.
        /// </summary>
        public static implicit operator Weisungsschlüssel(int a)
        {
            // Wraps any int, including a combination such as 2049 (WS01 | WS91), in a new object
            // labelled "combined" with no Nummer. It does not look up one of the named keys.
            return new Weisungsschlüssel(a, "combined", false);
        }

        #endregion

    }

    /// <summary>
    /// Fee settlement choice with IDs 0 to 2. A new AuslandsZV defaults to Entgelt00.
    /// </summary>
    public class Kostenverrechnung : EnumWrapper
    {
        private Kostenverrechnung(int id, string bez, string nummer)
            : base(id, bez)
        { 
            this.Nummer = nummer; 
        }

        /// <summary>
        /// ID 0 is a real value here, unlike Weisungsschlüssel, where 0 means no key set.
        /// </summary>
        public static readonly Kostenverrechnung Entgelt00 = new Kostenverrechnung(0, Sprachtools.Translate("Entgelt00"), "00");
        public static readonly Kostenverrechnung Entgelt01 = new Kostenverrechnung(1, Sprachtools.Translate("Entgelt01"), "01");
        public static readonly Kostenverrechnung Entgelt02 = new Kostenverrechnung(2, Sprachtools.Translate("Entgelt02"), "02");

        public readonly string Nummer;

        #region static- Methods
        /// <summary>
        /// Liefert die Kostenverrechnung für die angegebene ID.
        /// </summary>
        public static Kostenverrechnung GetByID(int val)
        {
            return (Kostenverrechnung)EnumWrapper.GetByID(typeof(Kostenverrechnung), val);
        }


        #endregion
    }

    /// <summary>
    /// Report document type. The stored ID (0 or 1) differs from the Nummer text ("4" or "2"), so
    /// code that needs the type code must read Nummer.
    /// </summary>
    public class Belegart : EnumWrapper
    {
        private Belegart(int id, string bez, string nummer): base(id, bez) 
        { 
            this.Nummer = nummer; 
        }

        public static readonly Belegart Kapital  = new  Belegart(0, Sprachtools.Translate("Kapitalverkehr und Kapitalerträge"), "4");
        public static readonly Belegart Sonstige = new  Belegart(1, Sprachtools.Translate("Dienstleistungen, Übertragungen, sonstige Ausgaben"), "2");

        public readonly string Nummer;

        #region static- Methods
        /// <summary>
        /// Liefert die Belegart für die angegebene ID.
        /// </summary>
        public static Belegart GetByID(int val)
        {
            return (Belegart)EnumWrapper.GetByID(typeof(Belegart), val);
        }

        /// <summary>
        /// Liefert alle bekannten Belegarten.
        /// </summary>
        public static Belegart[] GetValues()
        {
            return (Belegart[])EnumWrapper.GetValues(typeof(Belegart));
        }

        #endregion
    }

    /// <summary>
    /// Auslands/UK-Zahlungsanweisung
    /// </summary>
    public class AuslandsZV
    {
        /// <summary>
        /// Loaded from the eKostenverrechnung column by ID and written back as the object in Save.
        /// </summary>
        private Kostenverrechnung kostenverrechnung;
        private bool angabenBeschränken;
        private bool istZahlungspflichtig;

        private int auslandsZVID;
        private int opID;
        /// <summary>
        /// Bit mask of Weisungsschlüssel IDs, not a single key. For example 1 | 2048 = 2049 means
        /// key 01 plus key 91.
        /// </summary>
        private int weisungsschlüssel;

        private string ansprechpartner;
        private string bundesland;
        private string firmennummer;
        private string zahlungsartschlüssel;
        private string zusatzInfo;

        /// <summary>
        /// Loads the order row for this open item, or creates it. Constructing an AuslandsZV
        /// therefore may write to the database even if Save is never called.
        /// </summary>
        public AuslandsZV(int OpID)
        {
            this.opID = OpID;

            // Only the first matching row is read; the row is looked up by OPID, not by its own
            // ID.
            using (IDataReaderEx reader= DbConnection.Current.getResultReaderEx("SELECT * FROM opauslandszv WHERE OPID="+OpID))
            {
                if (!reader.Read())
                {
                    // No row exists yet, so an empty row with only OPID is inserted and its new ID
                    // kept. The defaults below exist only in memory until Save writes them.
                    auslandsZVID = DbConnection.Current.InsertValues_ID("OPAuslandsZV",
                        new Parameter("OPID", opID));
                    // 0 is the empty mask, so EURO_Gegenwert returns false for a fresh order.
                    this.weisungsschlüssel = 0;
                    this.kostenverrechnung = Kostenverrechnung.Entgelt00;
                    this.angabenBeschränken = true;
                    this.ansprechpartner = "";
                    this.bundesland ="";
                    this.firmennummer = "";
                    this.zusatzInfo = "";
                    this.zahlungsartschlüssel = "";
                    this.istZahlungspflichtig=true;
                }
                else
                {
                    // This ID, not OPID, is the key Save uses to update the row.
                    auslandsZVID = reader.GetInt32("OPauslandsZVID");
                    this.weisungsschlüssel = reader.GetInt32("WeisungsSchluessel");
                    this.kostenverrechnung = Kostenverrechnung.GetByID(reader.GetInt32("eKostenverrechnung"));
                    this.angabenBeschränken = reader.GetBoolean("bAngabenBeschraenken");
                    this.ansprechpartner = reader.GetString("aAnsprechpartner");
                    this.bundesland = reader.GetString("aBundesland");
                    this.firmennummer = reader.GetString("aFirmennummer");
                    this.zusatzInfo = reader.GetString("aZusatzInfo");
                    this.zahlungsartschlüssel = reader.GetString("aZahlungsartschluessel");
                    this.istZahlungspflichtig = reader.GetBoolean("bZahlungspflichtig");
                }
            }            
        }

        public Kostenverrechnung Kostenverrechnung
        {
            get { return kostenverrechnung; }
            set { kostenverrechnung = value; }
        }
        /// <summary>
        /// Each get runs a new query and builds a new table. Changes made through Meldedatensatz
        /// objects show up on the next access, and repeated reads repeat the query.
        /// </summary>
        public ZephirDataTable Meldedatensätze
        {
            get { return new ZephirDataTable(DbConnection.Current, "select * from opmeldedatensatz where opid = " + opID); }
        }
        public bool AngabenBeschränken
        {
            get { return angabenBeschränken; }
            set { angabenBeschränken = value; }
        }
        /// <summary>
        /// True when the WS91 bit is set in the stored mask. It walks all known keys, tests each
        /// key's bit, and returns on the first match that is WS91; with mask 2049 the WS01 bit
        /// matches first but is skipped, then WS91 gives true.
        /// </summary>
        public bool EURO_Gegenwert
        {
            get
            {
                foreach (Weisungsschlüssel sc in ReWeModul.Buchung.Data.Weisungsschlüssel.GetValues())
                {
                    // (int)sc uses the implicit conversion, giving the key's bit value.
                    if ((weisungsschlüssel & (int)sc) != 0)
                    {
                        if (sc == ReWeModul.Buchung.Data.Weisungsschlüssel.WS91)
                        {
                            return true;
                        }
                    }
                }
                
                return false;
            }
        }
        public bool IstZahlungspflichtig
        {
            get { return istZahlungspflichtig; }
            set { istZahlungspflichtig = value; }
        }
        /// <summary>
        /// Counts rows by loading the full report table through Meldedatensätze, so every call
        /// queries the database.
        /// </summary>
        public int AnzahlMeldedatensätze
        {
            get { return this.Meldedatensätze.RowCount; }
        }

        public int ID
        {
            get { return auslandsZVID;}
        }

        /// <summary>
        /// The raw mask is exposed as int. To add a key, OR its ID into the current value rather
        /// than assigning it, or earlier keys are lost.
        /// </summary>
        public int Weisungsschlüssel
        {
            get { return weisungsschlüssel; }
            set { weisungsschlüssel = value; }
        }
        public string Ansprechpartner
        {
            get { return ansprechpartner; }
            set { ansprechpartner = value; }
        }
        public string Bundesland
        {
            get { return bundesland; }
            set { bundesland = value; }
        }
        public string Firmennummer
        {
            get { return firmennummer; }
            set { firmennummer = value; }
        }
        public string Zahlungsartschlüssel
        {
            get { return zahlungsartschlüssel; }
            set { zahlungsartschlüssel = value; }
        }
        public string ZusatzInfo
        {
            get { return zusatzInfo; }
            set { zusatzInfo = value; }
        }
        /// <summary>
        /// Updates every editable column of the row found by ID in one call. OPID and the row ID
        /// are never changed.
        /// </summary>
        public void Save()
        {
            DbConnection.Current.UpdateValues("opauslandszv", "OPauslandsZVID="+auslandsZVID,
                new Parameter("WeisungsSchluessel", weisungsschlüssel),
                new Parameter("eKostenverrechnung", kostenverrechnung),
                new Parameter("bAngabenBeschraenken", angabenBeschränken),
                new Parameter("aAnsprechpartner", ansprechpartner),
                new Parameter("aBundesland", bundesland),
                new Parameter("aFirmennummer", firmennummer),
                new Parameter("aZusatzInfo", zusatzInfo),
                new Parameter("aZahlungsartschluessel", zahlungsartschlüssel),
                new Parameter("bZahlungspflichtig", istZahlungspflichtig));
        }
    }

    /// <summary>
    /// One report row for an open item's foreign payment. It is either loaded by its own ID, or
    /// inserted with only OPID and the transit flag; the other columns are filled on Save.
    /// </summary>
    public class Meldedatensatz
    {
        private Belegart belegart;
        private ZephirDate fällig;

        private bool bLagerAusland;
        private bool bTransithandel;
        private bool bVerkaufAnAnsaessige;
        private bool bVerkaufAnFremde;

        private decimal betrag;
        private decimal verkaufspreis;

        private int datensatzID;
        private int kapitelNrE;
        private int kapitelNrV;
        private int kennzahl;

        private string angaben;
        private string bezeichnungE;
        private string bezeichnungV;
        private string länderschlüssel1;
        private string länderschlüssel2;
        private string land1;
        private string land2;
        /// <summary>
        /// Loads an existing report row by its own ID and throws if the row is not found.
        /// </summary>
        public Meldedatensatz(int ID)
        {
            this.datensatzID = ID;

            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx("SELECT * FROM opmeldedatensatz WHERE OPMeldedatensatzID=" + datensatzID))
            {
                if (!reader.Read())
                {
                    // The message is passed through Sprachtools.Translate before being thrown.
                    throw new ApplicationException(Sprachtools.Translate("Der Datensatz konnte nicht gefunden werden."));
                }

                bezeichnungE = reader.GetString("aWarenbezeichnungE");
                bezeichnungV = reader.GetString("aWarenbezeichnungV");
                // Reads the column dateFallig into Fällig through the reader's ZephirDate
                // accessor.
                fällig = reader.GetZephirDate("dateFallig");
                kapitelNrE = reader.GetInt32("KapitelNrE");
                kapitelNrV = reader.GetInt32("KapitelNrV");
                land1 = reader.GetString("aLand1");
                länderschlüssel1 = reader.GetString("aLaenderschluessel1");
                betrag = reader.GetDecimal("fpBetrag");
                bVerkaufAnFremde = reader.GetBoolean("bVerkaufAnFremde");
                bTransithandel = reader.GetBoolean("bTransithandel");
                bVerkaufAnAnsaessige = reader.GetBoolean("bVerkaufAnAnsaessige");
                bLagerAusland = reader.GetBoolean("bLagerAusland");
                land2 = reader.GetString("aLand2");
                länderschlüssel2 = reader.GetString("aLaenderschluessel2");
                verkaufspreis = reader.GetDecimal("fpVerkaufspreis");
                angaben = reader.GetString("aAngaben");
                // The stored ID is turned back into a Belegart object; Save passes that object as
                // the eBelegart parameter.
                belegart = Belegart.GetByID(reader.GetInt32("eBelegart"));
            }
        }
        /// <summary>
        /// Creates a new row right away, storing only OPID and the transit flag. Every other field
        /// keeps its type default (null strings, 0, no Belegart, no date) until set and saved.
        /// </summary>
        public Meldedatensatz(int OpID, bool IstTransithandel)
        {
            bTransithandel = IstTransithandel;
            // VerkaufAnFremde starts equal to the transit flag but is not in the insert; it
            // reaches the database only through Save.
            bVerkaufAnFremde = IstTransithandel;

            datensatzID = DbConnection.Current.InsertValues_ID("opmeldedatensatz",
                new Parameter("OPID", OpID),
                new Parameter("bTransithandel", bTransithandel));
        }

        public Belegart Belegart
        {
            get { return belegart; }
            set { belegart = value; }
        }

        public ZephirDate Fällig
        {
            get { return fällig; }
            set { fällig = value; }
        }


        public bool LagerAusland
        {
            get { return bLagerAusland; }
            set { bLagerAusland = value; }
        }
        /// <summary>
        /// Read-only. The transit flag is written only at insert time and is not part of Save, so
        /// it cannot change for an existing row.
        /// </summary>
        public bool Transithandel
        {
            get { return bTransithandel; }
        }

        public bool VerkaufAnAnsaessige
        {
            get { return bVerkaufAnAnsaessige; }
            set { bVerkaufAnAnsaessige = value; }
        }
        public bool VerkaufAnFremde
        {
            get { return bVerkaufAnFremde; }
            set { bVerkaufAnFremde = value; }
        }

        public decimal Betrag
        {
            get { return betrag; }
            set { betrag = value; }
        }
        public decimal Verkaufspreis
        {
            get { return verkaufspreis; }
            set { verkaufspreis = value; }
        }

        public int ID
        {
            get { return datensatzID; }
        }
        /// <summary>
        /// The setter rejects 0 as a required chapter number. Loading from the database assigns the
        /// field directly, so a stored 0 is still accepted when reading.
        /// </summary>
        public int KapitelNrE
        {
            get { return kapitelNrE; }
            set 
            {
                if (value == 0)
                    throw new ArgumentException(Sprachtools.Translate("Kapitel-Nummer des Warenverzeichnisses ist Pflicht."));
                else
                    kapitelNrE = value; 
            }
        }
        public int KapitelNrV
        {
            get { return kapitelNrV; }
            set { kapitelNrV = value; }
        }
        public int Kennzahl
        {
            get { return kennzahl; }
            set { kennzahl = value; }
        }

        public string Angaben
        {
            get { return angaben; }
            set { angaben = value; }
        }
        public string BezeichnungE
        {
            get { return bezeichnungE; }
            set { bezeichnungE = value; }
        }
        public string BezeichnungV
        {
            get { return bezeichnungV; }
            set { bezeichnungV = value; }
        }
        public string Länderschlüssel1
        {
            get { return länderschlüssel1; }
            set { länderschlüssel1 = value; }
        }
        public string Länderschlüssel2
        {
            get { return länderschlüssel2; }
            set { länderschlüssel2 = value; }
        }
        public string Land1
        {
            get { return land1; }
            set { land1 = value; }
        }
        public string Land2
        {
            get { return land2; }
            set { land2 = value; }
        }

        /// <summary>
        /// Removes the row by its own ID. The object keeps its values in memory afterwards.
        /// </summary>
        public void Delete()
        {
            DbConnection.Current.DeleteRow("opmeldedatensatz", "OPMeldedatensatzID=" + this.datensatzID);
        }

        /// <summary>
        /// Writes all editable columns back, keyed by the row's own ID. The transit flag and OPID
        /// are left unchanged.
        /// </summary>
        public void Save()
        {
            DbConnection.Current.UpdateValues("opmeldedatensatz", "OPMeldedatensatzID=" + datensatzID,
                new Parameter("aWarenbezeichnungE", this.BezeichnungE),
                new Parameter("aWarenbezeichnungV", this.BezeichnungV),
                new Parameter("dateFallig", this.Fällig),
                new Parameter("KapitelNrE", this.KapitelNrE),
                new Parameter("KapitelNrV", this.KapitelNrV),
                new Parameter("aLand1", this.Land1),
                new Parameter("aLaenderschluessel1", this.Länderschlüssel1),
                new Parameter("fpBetrag", this.Betrag),
                new Parameter("bVerkaufAnFremde", bVerkaufAnFremde),
                new Parameter("bVerkaufAnAnsaessige", bVerkaufAnAnsaessige),
                new Parameter("bLagerAusland", bLagerAusland),
                new Parameter("aLand2", this.Land2),
                new Parameter("aLaenderschluessel2", this.Länderschlüssel2),
                new Parameter("fpVerkaufspreis", this.Verkaufspreis),
                new Parameter("aAngaben", this.Angaben),
                new Parameter("eBelegart", this.Belegart));
        }
    }
}
