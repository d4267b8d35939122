/*
 * Models one tax key as a row in the steuerschluessel table, and covers reading, inserting,
 * updating, deleting and number allocation for it. A new key is written to the database at once as
 * a placeholder row by InsertNew, then edited through the properties and written in full by Save;
 * Discard deletes the row again while isNew is set. Accounts, cost centres and cost units are held
 * as IDs and only turned into objects when a property is first read. Numbers 1–499 count as value
 * added tax (Mehrwertsteuer) and 500–999 as input tax (Vorsteuer) in SchlüsselCheck and
 * FreieNummernSuchen. Static helpers find keys by number in the chart of accounts that row 1 of
 * fibuparameter points to, manage withholding tax article assignments, create import keys and run
 * an optional process-wide cache.
 */
#region using ...
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Steuerschlüssel.Quellensteuerschlüssel;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using System.Diagnostics;
using Stammdaten.Orte;

namespace FiBuModul.Steuerschlüssel {
    #endregion

    public class Steuerschlüssel : IDatensatz, IDatabaseRow {

        #region Instanzvariablen

        /// <summary>
        /// Static cache shared by all instances; null means caching is off. CacheDataFromDB creates
        /// and drops it, and LoadSpeicherobjekt is the only shown reader.
        /// </summary>
        static private ZDictionary<int, Steuerschlüssel> dictCacheStSchl = null;
        /// <summary>
        /// Number range for value added tax keys. SchlüsselCheck maps 1–499 to Mehrwertsteuer, and
        /// FreieNummernSuchen searches this range for that art.
        /// </summary>
        public const int MwStMax = 499;
        public const int MwStMin = 1;

        /// <summary>
        /// Overall key number bounds. SchlüsselCheck uses Min as the lower bound of the value added
        /// tax range.
        /// </summary>
        public const int Max = 999;
        public const int Min = 1;
        
        public static int NullSchlüsselNummer = 0;
        static int nullSchlüsselSKR = -1;
        /// <summary>
        /// Number range for input tax keys. SchlüsselCheck and GetFreiNummerBackwards use 500 as
        /// the start of the Vorsteuer block.
        /// </summary>
        public const int VStMin = 500;
        public const int VStMax = 999;

        /// <summary>
        /// Connection taken from the user in the constructors and shared by Clone. The static
        /// helpers use DbConnection.Current or the passed user's connection instead.
        /// </summary>
        DbConnection dbConn;

        User user;
        #region Schlüsseldaten

        QuellenSteuerschlüsselKategorie quellenkategorie;
        /// <summary>
        /// Number object drawn in InsertNew and shared by Clone. The reading constructor leaves it
        /// null, so Save only calls its Save for keys created in this session.
        /// </summary>
        FreieLaufendeNummer stSchlNr;
        /// <summary>
        /// Number the key had before an import. It stays null for new keys until StSchlNrOriginal
        /// is set.
        /// </summary>
        LaufendeNummer stSchlNrOriginal = null;

        #endregion

        #region Verknüpfungen

        Kostenstelle.Kostenstelle kostenstelle;
        /// <summary>
        /// Loads the cost centre on first read, but only if DatensatzToolkit.IsValidID accepts
        /// kostenstelleID. Setting null stores ID 0, so the getter then returns null without a
        /// lookup whenever IsValidID rejects 0.
        /// </summary>
        public Kostenstelle.Kostenstelle Kostenstelle {
            get {
                if (kostenstelle == null && DatensatzToolkit.IsValidID(kostenstelleID))
                    kostenstelle = new Kostenstelle.Kostenstelle(user, kostenstelleID);
                return kostenstelle;
            }
            set {
                kostenstelleID = (value == null ? 0 : value.ID);
                kostenstelle = value;
            }
        }

        Kostenstelle.Kostenstelle kostenträger;
        /// <summary>
        /// Same lazy pattern as Kostenstelle. It uses the same Kostenstelle type, with its own ID
        /// field.
        /// </summary>
        public Kostenstelle.Kostenstelle Kostenträger {
            get {
                if (kostenträger == null && DatensatzToolkit.IsValidID(kostenträgerID))
                    kostenträger = new Kostenstelle.Kostenstelle(user, kostenträgerID);
                return kostenträger;
            }
            set {
                kostenträgerID = (value == null ? 0 : value.ID);
                kostenträger = value;
            }
        }

        SchlüsselArt schlüsselart;
        public SchlüsselArt Schlüsselart {
            get { return schlüsselart; }
            set { schlüsselart = value; }
        }
        Berechnungsbasis berechnungsbasis = Berechnungsbasis.Nettobetrag;
        public Berechnungsbasis Berechnungsbasis {
            get { return berechnungsbasis; }
            set { berechnungsbasis = value; }
        }
        #endregion

        #region Konten

        IKontoInterface befreiungsKonto = null;
        /// <summary>
        /// All account properties below follow this pattern. The getter builds a SachKonto from the
        /// stored ID once and caches it, and the setter keeps the ID and the object in step,
        /// writing 0 for null. Clone and the reading constructor only fill the ID fields, so the
        /// objects are rebuilt on demand.
        /// </summary>
        public IKontoInterface Befreiungskonto {
            get {
                if (befreiungsKonto == null && DatensatzToolkit.IsValidID(befreiungsKontoID))
                    befreiungsKonto = new Sachkonto.SachKonto(befreiungsKontoID);

                return befreiungsKonto;
            }
            set {
                befreiungsKontoID = (value == null ? 0 : value.ID);
                befreiungsKonto = value;
            }
        }
        IKontoInterface einkaufsKonto = null;
        public IKontoInterface EinkaufsKonto {
            get {
                if (einkaufsKonto == null && DatensatzToolkit.IsValidID(einkaufsKontoID))
                    einkaufsKonto = new Sachkonto.SachKonto(einkaufsKontoID);

                return einkaufsKonto;
            }
            set {
                einkaufsKontoID = (value == null ? 0 : value.ID);
                einkaufsKonto = value;
            }
        }
        IKontoInterface erlöskonto = null;
        public IKontoInterface Erlöskonto {
            get {
                if (erlöskonto == null && DatensatzToolkit.IsValidID(erlöskontoID))
                    erlöskonto = new Sachkonto.SachKonto(erlöskontoID);

                return erlöskonto;
            }
            set {
                erlöskontoID = (value == null ? 0 : value.ID);
                erlöskonto = value;
            }
        }
        IKontoInterface kostenkonto = null;
        public IKontoInterface Kostenkonto {
            get {
                if (kostenkonto == null && DatensatzToolkit.IsValidID(kostenkontoID))
                    kostenkonto = new Sachkonto.SachKonto(kostenkontoID);

                return kostenkonto;
            }
            set {
                kostenkontoID = (value == null ? 0 : value.ID);
                kostenkonto = value;
            }
        }
        IKontoInterface mwStKonto = null;
        public IKontoInterface MwStKonto {
            get {
                if (mwStKonto == null && DatensatzToolkit.IsValidID(mwStKontoID))
                    mwStKonto = new Sachkonto.SachKonto(mwStKontoID);

                return mwStKonto;
            }
            set {
                mwStKontoID = (value == null ? 0 : value.ID);
                mwStKonto = value;
            }
        }
        IKontoInterface mwStNFKonto = null;
        public IKontoInterface MwStNFKonto {
            get {
                if (mwStNFKonto == null && DatensatzToolkit.IsValidID(mwStNFKontoID))
                    mwStNFKonto = new Sachkonto.SachKonto(mwStNFKontoID);

                return mwStNFKonto;
            }
            set {
                mwStNFKontoID = (value == null ? 0 : value.ID);
                mwStNFKonto = value;
            }
        }
        IKontoInterface skontoKonto = null;
        public IKontoInterface SkontoKonto {
            get {
                if (skontoKonto == null && DatensatzToolkit.IsValidID(skontoKontoID))
                    skontoKonto = new Sachkonto.SachKonto(skontoKontoID);

                return skontoKonto;
            }
            set {
                skontoKontoID = (value == null ? 0 : value.ID);
                skontoKonto = value;
            }
        }
        IKontoInterface verkaufsKonto = null;
        public IKontoInterface VerkaufsKonto {
            get {
                if (verkaufsKonto == null && DatensatzToolkit.IsValidID(verkaufsKontoID))
                    verkaufsKonto = new Sachkonto.SachKonto(verkaufsKontoID);

                return verkaufsKonto;
            }
            set {
                verkaufsKontoID = (value == null ? 0 : value.ID);
                verkaufsKonto = value;
            }
        }
        /// <summary>
        /// Liefert je nach Quellensteuergruppe das zu buchende Konto:
        /// 
        ///  Quellensteuer Gewinn - Hat der Mandant keine Gewinnfreistellung so soll der Verkauf-Konto verwendet werden
        ///  Hat der Mandant dagegen die Gewinnbefreiung für die Quellensteuer, dann muss das Befreiungs-Konto in
        ///  der Eigenschaft geliefert werden.
        ///  
        ///  Quellensteuer MwSt  -  Hier muss jegt nach der Mandanteneinstellung QStMwStBefreit geprüft werden
        ///  entsprechend der Einstellung muss das Befreiungs-Konto (wenn Befreiung) oder Verkauf-Konto geliefert werden.
        ///  
        ///  Quellensteuer GwSt  -  Hier muss jegt nach der Mandanteneinstellung QStGwStBefreit geprüft werden
        ///  entsprechend der Einstellung muss das Befreiungs-Konto (wenn Befreiung) oder Verkauf-Konto geliefert werden.
        /// </summary>
        public IKontoInterface VerkaufsKontozumBuchen {
            // Returns null for any art other than the three withholding tax arts. If the client is
            // flagged exempt but no Befreiungskonto is set, it falls back to VerkaufsKonto.
            get {
                IKontoInterface Konto = null;

                // Compares arts by ID here, while other members compare the SchlüsselArt objects
                // directly.
                if (Schlüsselart.ID == SchlüsselArt.QuellensteuerGewinn.ID) {
                    if (WindowsControlLibrary.Mandanten.Mandant.Current.QStGewinnBefreit && Befreiungskonto != null) {
                        Konto = Befreiungskonto;
                    }
                    else {
                        Konto = VerkaufsKonto;
                    }
                }
                else if (Schlüsselart.ID == SchlüsselArt.QuellensteuerMwSt.ID) {
                    if (WindowsControlLibrary.Mandanten.Mandant.Current.QStMwStBefreit && Befreiungskonto != null) {
                        Konto = Befreiungskonto;
                    }
                    else {
                        Konto = VerkaufsKonto;
                    }
                }
                else if (Schlüsselart.ID == SchlüsselArt.QuellensteuerGwSt.ID) {
                    if (WindowsControlLibrary.Mandanten.Mandant.Current.QStGwStBefreit && Befreiungskonto != null) {
                        Konto = Befreiungskonto;
                    }
                    else {
                        Konto = VerkaufsKonto;
                    }
                }
                
                return Konto;
            }
        }
        IKontoInterface vstKonto = null;
        public IKontoInterface VstKonto {
            get {
                if (vstKonto == null && DatensatzToolkit.IsValidID(vstKontoID))
                    vstKonto = new Sachkonto.SachKonto(vstKontoID);

                return vstKonto;
            }
            set {
                vstKontoID = (value == null ? 0 : value.ID);
                vstKonto = value;
            }
        }
        #endregion

        #region Variablen

        int befreiungsKontoID;
        bool isNew;
        bool modified;
        decimal maxBetrag;
        decimal minBetrag;
        decimal minBetragsFaktor;
        int datevID;
        int einkaufsKontoID;
        int erlöskontoID; // Konto-ID
        int kostenkontoID;
        /// <summary>
        /// Starts at -1 rather than 0. A new key therefore carries -1 until a cost centre is
        /// assigned or cleared.
        /// </summary>
        int kostenstelleID = -1;
        int kostenträgerID = -1;
        int mwStKontoID;
        int mwStNFKontoID;
        int ortID;
        int skontoKontoID;
        int skrNummer;
        int stSchlID;
        /// <summary>
        /// vom Anwender vergebener Schlüssel - Database: Nummer
        /// </summary>
        int schlNr;
        decimal steuersatz;
        decimal steuersatz2;
        int verkaufsKontoID;
        int vstKontoID;

        string beschreibung;
        string bezeichnung;
        bool sperre;
        string ortsbezeichnung;

        #endregion

        #endregion

        #region Konstruktoren

        /// <summary>
        /// Used only by Clone in this class. It leaves user and dbConn null and touches no
        /// database, so the caller must fill those fields before any database member is used.
        /// </summary>
        public Steuerschlüssel() {
        }

        /// <summary>
        /// Neuanlage eines Steuerschlüssels
        /// </summary>
        public Steuerschlüssel(User User) {
            // Creates a key by inserting a placeholder row immediately. From here on ID refers to
            // a real row, and IsNew tells Discard to delete it.
            user = User;
            dbConn = user.Datenbankverbindung;
            // InsertNew needs dbConn, so the two assignments above must run first.
            InsertNew();
        }

        /// <summary>
        /// Neuanlage eines Steuerschlüssels durch Klonen
        /// Neue Nummer wird vergeben
        /// </summary>
        public Steuerschlüssel(Steuerschlüssel AktSteuerschlüssel) {
            // Copy constructor. It copies the values through the property setters, so account and
            // cost centre objects are shared with the source, not reloaded.
            user = AktSteuerschlüssel.user;
            dbConn = AktSteuerschlüssel.dbConn;

            Bezeichnung = AktSteuerschlüssel.Bezeichnung;
            Beschreibung = AktSteuerschlüssel.Beschreibung;
            Steuersatz = AktSteuerschlüssel.Steuersatz;
            Steuersatz2 = AktSteuerschlüssel.Steuersatz2;
            Schlüsselart = AktSteuerschlüssel.Schlüsselart;
            Berechnungsbasis = AktSteuerschlüssel.Berechnungsbasis;
            MinBetrag = AktSteuerschlüssel.MinBetrag;
            MinBetragsFaktor = AktSteuerschlüssel.MinBetragsFaktor;
            MaxBetrag = AktSteuerschlüssel.MaxBetrag;

            // DATEV
            DatevID = AktSteuerschlüssel.DatevID;

            // Quellensteuer
            OrtID = AktSteuerschlüssel.OrtID;
            Ortsbezeichnung = AktSteuerschlüssel.Ortsbezeichnung;

            // Konten
            Erlöskonto = AktSteuerschlüssel.Erlöskonto;
            MwStKonto = AktSteuerschlüssel.MwStKonto;
            MwStNFKonto = AktSteuerschlüssel.MwStNFKonto;
            SkontoKonto = AktSteuerschlüssel.SkontoKonto;
            Kostenkonto = AktSteuerschlüssel.Kostenkonto;
            VstKonto = AktSteuerschlüssel.VstKonto;
            VerkaufsKonto = AktSteuerschlüssel.VerkaufsKonto;
            EinkaufsKonto = AktSteuerschlüssel.EinkaufsKonto;
            Befreiungskonto = AktSteuerschlüssel.Befreiungskonto;
            Kostenstelle = AktSteuerschlüssel.Kostenstelle;
            Kostenträger = AktSteuerschlüssel.Kostenträger;
            // Reads through the SKRNummer property, so a source with an unresolved 0 gets its
            // chart of accounts number from the FiBu parameters first.
            skrNummer = AktSteuerschlüssel.SKRNummer;

            // Inserts the new row only after the copying. InsertNew reads SKRNummer, which is
            // already set at this point.
            InsertNew();

            // Free numbers are computed from the source's art and chart of accounts. If no number
            // is free, the list is empty and the [0] index below throws.
            List<int> FreieNummern = AktSteuerschlüssel.FreieNummernSuchen();
            StSchlNr = FreieNummern[0];
        }

        /// <summary>
        /// Lesen eines Steuerschlüssels aus der Datenbank
        /// </summary>
        public Steuerschlüssel(User User, int StSchlID) {
            // Loads one key by its primary key. The LEFT JOIN brings in the place name for
            // withholding tax keys and gives null when no place is linked.
            user = User;
            dbConn = user.Datenbankverbindung;
            stSchlID = StSchlID;
            using (var Reader = dbConn.getResultReaderEx("SELECT s.*, o.aOrt FROM steuerschluessel s LEFT JOIN ort o ON o.OrtID = s.OrtID " +
                "WHERE s.SteuerschluesselID=" + stSchlID.ToString())) {
                // No matching row, for example ID -1 as passed by the lookup helpers when nothing
                // is found, ends in an ApplicationException.
                if (!Reader.Read())
                    throw new ApplicationException(Sprachtools.Translate("Der Steuerschlüssel für die ID={0} existiert nicht!", stSchlID));

                // Load Data
                schlNr = Reader.GetInt32("Nummer");
                bezeichnung = Reader.GetString("aBezeichnung");
                beschreibung = Reader.GetNullsafeString("aBeschreibung");
                steuersatz = Reader.GetDecimal("fpSteuersatz");
                steuersatz2 = Reader.GetDecimal("fpSteuersatz2");
                minBetrag = Reader.GetDecimal("fpMinBetrag");
                minBetragsFaktor = Reader.GetDecimal("fpMinBetragsFaktor");
                maxBetrag = Reader.GetDecimal("fpMaxBetrag");
                schlüsselart = SchlüsselArt.GetByID(Reader.GetInt32("eSchluesselart"));
                berechnungsbasis = Berechnungsbasis.GetByID(Reader.GetInt32("eBerechnungsbasis"));

                // Konten
                erlöskontoID = Reader.GetNullsafeInt("Erloeskonto");
                mwStKontoID = Reader.GetNullsafeInt("MwStKonto");
                mwStNFKontoID = Reader.GetNullsafeInt("MwStNFKonto");
                kostenkontoID = Reader.GetNullsafeInt("KostenKonto");
                vstKontoID = Reader.GetNullsafeInt("VStKonto");
                skontoKontoID = Reader.GetNullsafeInt("SkontoKonto");
                verkaufsKontoID = Reader.GetNullsafeInt("SteuerVerkaufskonto");
                einkaufsKontoID = Reader.GetNullsafeInt("SteuerEinkaufskonto");
                befreiungsKontoID = Reader.GetNullsafeInt("Befreiungskonto");

                // DATEV
                datevID = Reader.GetNullsafeInt("Datev");

                // Quellensteuer
                ortID = Reader.GetNullsafeInt("OrtID");
                ortsbezeichnung = Reader.GetNullsafeString("aOrt");

                // A NULL column turns into an empty string through ToString. StSchlNrOriginal then
                // fails int.Parse and reports -1.
                stSchlNrOriginal = new LaufendeNummer(Reader["NummerOriginal"].ToString());
                kostenstelleID = Reader.GetNullsafeInt("KostenstelleID");
                kostenträgerID = Reader.GetNullsafeInt("KostentraegerID");
                // Unlike the account columns, SKRNummer and Nummer are read without null handling,
                // so those columns must hold a value.
                skrNummer = Reader.GetInt32("SKRNummer");

                // The table stores an active flag, and the class stores the inverse as Sperre.
                sperre = !Reader.GetBoolean("bAktiv");
            }
        }

        #endregion Konstruktoren

        #region Properties

        public QuellenSteuerschlüsselKategorie Quellenkategorie {
            get { return quellenkategorie; }
            set { quellenkategorie = value; }
        }

        /// <summary>
        /// Steuerschlüssel wird per ZDictionary zwischengespeichert
        /// </summary>
        public static bool CacheDataFromDB {
            // Setting true creates an empty cache if none exists, and setting false throws the
            // whole cache away. Repeating the same value changes nothing.
            get { return (dictCacheStSchl != null); }
            set {
                if (value == false && dictCacheStSchl != null)
                    dictCacheStSchl = null;

                if (value == true && dictCacheStSchl == null)
                    dictCacheStSchl = new ZDictionary<int, Steuerschlüssel>();
            }
        }

        /// <summary>
        /// Liefert Folgebuchung true oder false 
        /// Anhand Mehrwertst- bzw. VSt- Konto
        /// Property gibt nur Sinn bei Schlüsselart Mehrwst / VSt
        /// </summary>
        public bool Folgebuchung {
            // Only Mehrwertsteuer keys, which look at the Erlöskonto, and Vorsteuer keys, which
            // look at the Kostenkonto, can give true. The account is cast to SachKonto to read its
            // flag.
            get {
                bool Folgebuch = false;
                if (Schlüsselart == SchlüsselArt.Mehrwertsteuer) {
                    if (Erlöskonto != null)
                        if (((Sachkonto.SachKonto)Erlöskonto).Folgebuchung == true)
                            Folgebuch = true;
                }
                else if (Schlüsselart == SchlüsselArt.Vorsteuer) {
                    if (Kostenkonto != null)
                        if (((Sachkonto.SachKonto)Kostenkonto).Folgebuchung == true)
                            Folgebuch = true;
                }
                return Folgebuch;
            }
        }
        public bool IsNew {
            get { return isNew; }
            set { isNew = value; }
        }
        /// <summary>
        /// True for the three withholding tax arts, which share number ranges by art instead of the
        /// 1–499 and 500–999 split.
        /// </summary>
        public bool IstQuellensteuerschlüssel => schlüsselart == SchlüsselArt.QuellensteuerGewinn ||
                schlüsselart == SchlüsselArt.QuellensteuerGwSt || schlüsselart == SchlüsselArt.QuellensteuerMwSt;
        public bool Modified {
            get { return modified; }
            set { modified = value; }
        }
        public bool Sperre {
            get { return sperre; }
            set { sperre = value; }
        }
        /// <summary>
        /// Queries the table each time it is read. A row counts as present when it matches number,
        /// chart of accounts and art, and once this key is saved its own row matches too.
        /// </summary>
        public bool Vorhanden => dbConn.getScalar("SELECT Nummer FROM steuerschluessel WHERE Nummer=" + StSchlNr.ToString() 
            + " AND SKRNummer=" + this.SKRNummer.ToString() 
            + " AND eSchluesselart =" + this.schlüsselart.ID.ToString()) != null;

        public decimal MaxBetrag {
            get { return maxBetrag; }
            set { maxBetrag = value; }
        }
        public decimal MinBetrag {
            get { return minBetrag; }
            set { minBetrag = value; }
        }
        public decimal MinBetragsFaktor {
            get { return minBetragsFaktor; }
            set { minBetragsFaktor = value; }
        }
        public decimal Steuersatz {
            get { return steuersatz; }
            set { steuersatz = value; }
        }
        public decimal Steuersatz2 {
            get { return steuersatz2; }
            set { steuersatz2 = value; }
        }
        public int DatevID {
            get { return datevID; }
            set { datevID = value; }
        }
        /// <summary>
        /// Primary key, set only by the reading constructor, by InsertNew and by Clone.
        /// </summary>
        public int ID {
            [DebuggerStepThrough]
            get { return stSchlID; }
        }
        /// <summary>
        /// Liefert die OrtID des Ortes an dem die Leistung erbracht wird
        /// </summary>
        public int OrtID {
            get { return ortID; }
            // Every valid ID also loads the place to fill Ortsbezeichnung. An invalid ID such as 0
            // leaves the old name in place, so Save clears both fields itself.
            set {
                ortID = value;
                if (DatensatzToolkit.IsValidID(ortID))
                    ortsbezeichnung = new Ort(ortID).Ortsname;
            }
        }

        public int SKRNummer {
            // Resolves 0 lazily from the FiBu parameters and writes the result back into the
            // field. Later reads then skip the lookup.
            get { return (skrNummer != 0 ? skrNummer : skrNummer = FiBuParameter.GetFibuParameter().SKR.ID); }
        }
        /// <summary>
        /// NPR für den Schlüssel, hier kann auch die 0 stecken!!!
        /// </summary>
        public int StSchlNr {
            get {
                // A number of 0 is reloaded from the database unless this is the null key itself,
                // whose real number is 0. The query uses DbConnection.Current, not dbConn.
                if (schlNr == 0 && stSchlID != FiBuParameter.NullSteuerschlüssel.ID) {
                    try {
                        object o = DbConnection.Current.getScalar("SELECT Nummer FROM steuerschluessel WHERE SteuerschluesselID=" + stSchlID.ToString());
                        if (o != null)
                            schlNr = Convert.ToInt32(o);
                    } catch { ; }
                }
                return schlNr;
            }
            set {
                schlNr = value;
            }
        }

        /// <summary>
        /// Originale NPR nach dem Import
        /// </summary>
        public int StSchlNrOriginal {
            // Returns -1 both when no original number exists and when the stored text is not an
            // integer, for example the empty string produced from a NULL column.
            get {
                if (stSchlNrOriginal != null)
                    try {
                        return int.Parse(stSchlNrOriginal.Nummer);
                    } catch (FormatException) { ; return -1; }
                else
                    return -1;
            }
            set {
                // Stores the value as text. Save writes it only when that text is not empty.
                stSchlNrOriginal = new LaufendeNummer(value.ToString());
            }
        }
        public string Beschreibung {
            get { return beschreibung; }
            set { beschreibung = value; }
        }
        public string Bezeichnung {
            get { return bezeichnung; }
            set { bezeichnung = value; }
        }
        public string Ortsbezeichnung {
            get { return ortsbezeichnung; }
            set { ortsbezeichnung = value; }
        }

        #endregion

        #region Methoden

        public void AbweichendesKontoValidieren(IKontoInterface Konto) {
            // Rejects a missing account, an account without a tax key, and an account whose tax
            // key has number 0.
            if (Konto == null || Konto.Steuerschlüssel == null || Konto.Steuerschlüssel.StSchlNr == 0) {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Konten mit Nullschlüssel sind für diesen Steuerschlüssel nicht zulässig."));
            }
            // The account's Funktion must match the art of this key: Mehrwertst for Mehrwertsteuer
            // and Vorst for Vorsteuer. Other arts skip both checks.
            if (Schlüsselart == SchlüsselArt.Mehrwertsteuer && Konto.Funktion != KontoFunktion.Mehrwertst) {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Im Konto {0} {1} ist der falsche Steuerschlüssel {2} {3} hinterlegt. Es sind nur Vorsteuerschlüssel zulässig.", Konto.KontoNr, Konto.Bezeichnung, StSchlNr, Bezeichnung));
            }
            if (Schlüsselart == SchlüsselArt.Vorsteuer && Konto.Funktion != KontoFunktion.Vorst) {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Im Konto {0} {1} ist der falsche Steuerschlüssel {2} {3} hinterlegt. Es sind nur Mehrwertsteuerschlüssel zulässig.", Konto.KontoNr, Konto.Bezeichnung, StSchlNr, Bezeichnung));
            }
        }

        /// <summary>
        /// Before the row is deleted, every Sachkonto pointing at this key is moved to the null
        /// key's ID inside one transaction.
        /// </summary>
        public void Delete() {
            try {
                dbConn.BeginTransaction_OBSOLETE();
                // Moving the accounts first stops the sachkonto references from blocking the
                // delete. A ZephirConstraintException from the delete is turned into an "in use"
                // message.
                dbConn.nonquery("UPDATE sachkonto SET StSchl=" + FiBuParameter.NullSteuerschlüssel.ID.ToString() + " WHERE StSchl=" + stSchlID.ToString());
                dbConn.nonquery("DELETE FROM steuerschluessel WHERE SteuerschluesselID=" + stSchlID.ToString());
                dbConn.Commit_OBSOLETE();
            } catch (ZephirConstraintException me) {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Der Steuerschlüssel kann nicht gelöscht werden, da er bereits verwendet wird."), me);
            }
        }

        /// <summary>
        /// Returns the numbers in this key's range that no row of the same chart of accounts uses.
        /// For withholding tax keys only rows of the same art count as used.
        /// </summary>
        public List<int> FreieNummernSuchen() {
            int Start, Ende;

            List<int> Nummern = new List<int>();

            if (Schlüsselart == SchlüsselArt.Mehrwertsteuer) { Start = 1; Ende = MwStMax; }
            else if (Schlüsselart == SchlüsselArt.Vorsteuer) { Start = VStMin; Ende = 999; }
            else { Start = 1; Ende = 999; }

            // Sorted ascending, because the merge loop below walks this list and the number range
            // side by side.
            List<int> l = dbConn.getSingleColumn_Int32("SELECT Nummer FROM steuerschluessel WHERE Nummer>=" + Start.ToString()
                    + " AND Nummer<=" + Ende.ToString()
                    + " AND SKRNummer=" + SKRNummer.ToString()
                    + (IstQuellensteuerschlüssel ? " AND eSchluesselart =" + this.schlüsselart.ID.ToString() : "")
                    + " ORDER BY Nummer");

            // Nummer für Schleife verbraten
            int j = 0;
            // Walks i through the range and j through the used numbers, adding every i below the
            // next used number. Example: range 1–499 with used numbers 1, 2 and 5 gives 3 and 4
            // from this loop, then the tail adds 6 up to 498.
            int i = Start;
            for (; i <= Ende && j < l.Count; i++) {
                while (i < l[j])
                    Nummern.Add(i++);
                j++;
            }
            // Leere Nummern am Ende hinzufügen
            for (; i < Ende; i++)
                Nummern.Add(i);


            return Nummern;
        }

        /// <summary>
        /// Holt die nächste Freie Nummer von Hinten zurück.
        /// </summary>
        public int GetFreiNummerBackwards(int Typ) {
            // Finds the highest key number of the given art, at least the art's minimum, whose
            // predecessor number exists in no row of the table. The predecessor check ignores art
            // and chart of accounts.
            object result = DatabaseLibrary.DbConnection.Current.getScalar("SELECT t1.Nummer FROM steuerschluessel AS t1 " +
                " LEFT JOIN Steuerschluessel t2 ON t2.Nummer=t1.Nummer-1 " +
                "WHERE t1.Nummer>=" + (Typ == SchlüsselArt.Mehrwertsteuer.ID ? MwStMin : VStMin).ToString() +
                " AND t1.eSchluesselart=" + Typ.ToString() +
                " AND t2.Nummer IS NULL " +
                " AND t1.SKRNummer=" + SKRNummer +
                " ORDER BY t1.nummer DESC LIMIT 1");
            // Returns the number just below that gap. Example: with keys 500–510 and 512–520 it
            // finds 512 and returns 511. With no match it returns -1.
            return (result == null ? 0 : Convert.ToInt32(result)) - 1;
        }

        /// <summary>
        /// Einen neuen Datensatz in die Datenbank einfügen
        /// </summary>
        public void InsertNew() {
            // Inserts a placeholder row marked as null key with the text "Nullschlüssel" and rate
            // 0. Save later overwrites these values with the real ones.
            try {
                dbConn.BeginTransaction_OBSOLETE();
                modified = true;

                // Draws the next number from the number counter, keyed by the given name, table
                // and column.
                stSchlNr = new FreieLaufendeNummer("Mehrwertsteuer", "steuerschluessel", "Nummer");

                // The new primary key is kept in stSchlID, which every later update and delete of
                // this record relies on.
                stSchlID = dbConn.InsertValues_ID("steuerschluessel", new DatabaseLibrary.Parameter[] { 
                    new DatabaseLibrary.Parameter("Nummer", stSchlNr.Nummer),
                    new DatabaseLibrary.Parameter("NummerOriginal", null),
                    new DatabaseLibrary.Parameter("eSchluesselart", SchlüsselArt.NullSchlüssel),
                    new DatabaseLibrary.Parameter("aBezeichnung", "Nullschlüssel"),
                    new DatabaseLibrary.Parameter("fpSteuersatz", 0),
                    new DatabaseLibrary.Parameter("Kostenkonto", null),
                    new DatabaseLibrary.Parameter("Erloeskonto", null),
                    new DatabaseLibrary.Parameter("MwStkonto", null),
                    new DatabaseLibrary.Parameter("Vstkonto", null),
                    new DatabaseLibrary.Parameter("Skontokonto", null),
                    new DatabaseLibrary.Parameter("MwStNFkonto", null),
                    new DatabaseLibrary.Parameter("KostenstelleID", null),
                    new DatabaseLibrary.Parameter("KostentraegerID", null),
                    new DatabaseLibrary.Parameter("DATEV", null),
                    new DatabaseLibrary.Parameter("SKRNummer", SKRNummer) });

                // Copies the drawn number into schlNr so that StSchlNr no longer reports 0 for the
                // new row.
                StSchlNr = (int)stSchlNr.Nummer;

                dbConn.Commit_OBSOLETE();
                // Set only after a successful commit, so Discard deletes only rows that really
                // exist.
                isNew = true;
            }
            catch (ZephirDuplicateEntryException) {
                // A duplicate number rolls back the insert and is reported as a number already in
                // use.
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Achtung! Die Steuerschlüsselnummer ist bereits vergeben. Bitte wählen Sie eine andere Nummer."));
            }
            catch (Exception ex) {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }

        /// <summary>
        /// Returns true when two accounts of the key point to the same account ID. Example: a
        /// Vorsteuer key with Kostenkonto and VstKonto both ID 42 gives true. Arts not listed
        /// always give false.
        /// </summary>
        public bool KontoNummerCheck() {
            if (schlüsselart == SchlüsselArt.Mehrwertsteuer) {
                return MwStKonto != null && Erlöskonto != null && MwStKonto.ID == Erlöskonto.ID;
            }
            if (schlüsselart == SchlüsselArt.Vorsteuer) {
                return Kostenkonto != null && VstKonto != null && Kostenkonto.ID == VstKonto.ID;
            }
            else if (schlüsselart == SchlüsselArt.QuellensteuerGewinn ||
                    schlüsselart == SchlüsselArt.QuellensteuerGwSt ||
                    schlüsselart == SchlüsselArt.QuellensteuerMwSt) {
                return (VerkaufsKonto != null && EinkaufsKonto != null && VerkaufsKonto.ID == EinkaufsKonto.ID) ||
                        (VerkaufsKonto != null && Befreiungskonto != null && VerkaufsKonto.ID == Befreiungskonto.ID) ||
                        (EinkaufsKonto != null && Befreiungskonto != null && EinkaufsKonto.ID == Befreiungskonto.ID);
            }

            return false;
        }

        /// <summary>
        /// Validates first, so an account that is not allowed leaves both account fields unchanged.
        /// </summary>
        public void KontoÜberschreiben(IKontoInterface Konto) {
            AbweichendesKontoValidieren(Konto);

            if (Schlüsselart == SchlüsselArt.Mehrwertsteuer) {
                Erlöskonto = Konto;// Bei Mehrwertsteuerschlüsseln wird das Konto in Erlöskonto abgelegt
            }
            else {
                Kostenkonto = Konto;
            }
        }

        /// <summary>
        /// Verwirft die Änderungen
        /// </summary>
        public void Discard() {
            // A key created in this session has its placeholder row deleted. A loaded key only
            // loses its modified flag, while its in-memory values stay as they are.
            if (isNew) // wenn neu erzeugt wird es gelöscht
                Delete();

            modified = false;
        }
        /// <summary>
        /// Writes every field of the record to its existing row. It needs the row from InsertNew or
        /// the reading constructor, because it only updates and never inserts.
        /// </summary>
        public void Save() {
            try {
                // Number 0 is reserved for the null key and can never be saved.
                if (StSchlNr == 0)
                    throw new ZephirIllegalOperationException(Sprachtools.Translate("Der Steuerschlüssel '0' ist schreibgeschützt und kann nicht gespeichert werden."));

                // The left operand is read before SchlüsselCheck runs, and SchlüsselCheck also
                // overwrites the art with the one derived from the number. Example: a Vorsteuer
                // key with number 12 fails here and keeps Mehrwertsteuer as its art afterwards.
                if (!IstQuellensteuerschlüssel && schlüsselart != SchlüsselCheck()) {
                    throw new ZephirIllegalOperationException(Sprachtools.Translate("Die Schlüsselnummer passt nicht zur Schlüsselart."));
                }

                // Quellensteuer - Ortsbezeichnung
                if (Schlüsselart.ID != SchlüsselArt.QuellensteuerGwSt.ID) {
                    // Only the GwSt withholding tax key keeps a place. Every other art saves with
                    // no place and an empty place name.
                    OrtID = 0;
                    Ortsbezeichnung = "";
                }

                // Account, cost centre and art objects are handed to Parameter directly, and DATEV
                // and place IDs go through NullsafeInt. skrNummer is written from the field, not
                // through the property.
                dbConn.UpdateValues("steuerschluessel", "SteuerschluesselID = " + stSchlID.ToString(),
                    new DatabaseLibrary.Parameter("Nummer", StSchlNr),
                    new DatabaseLibrary.Parameter("NummerOriginal", stSchlNrOriginal != null && !string.IsNullOrEmpty(stSchlNrOriginal.Nummer) ? stSchlNrOriginal : null),
                    new DatabaseLibrary.Parameter("eSchluesselart", Schlüsselart),
                    new DatabaseLibrary.Parameter("eBerechnungsbasis", Berechnungsbasis),
                    new DatabaseLibrary.Parameter("aBezeichnung", Bezeichnung),
                    new DatabaseLibrary.Parameter("aBeschreibung", DbConnection.NullsafeString(Beschreibung)),
                    new DatabaseLibrary.Parameter("fpSteuersatz", Steuersatz),
                    new DatabaseLibrary.Parameter("fpSteuersatz2", Steuersatz2),
                    new DatabaseLibrary.Parameter("fpMaxBetrag", MaxBetrag),
                    new DatabaseLibrary.Parameter("fpMinBetrag", MinBetrag),
                    new DatabaseLibrary.Parameter("fpMinBetragsFaktor", MinBetragsFaktor),

                    new DatabaseLibrary.Parameter("Kostenkonto", Kostenkonto),
                    new DatabaseLibrary.Parameter("Erloeskonto", Erlöskonto),
                    new DatabaseLibrary.Parameter("MwStkonto", MwStKonto),
                    new DatabaseLibrary.Parameter("Vstkonto", VstKonto),
                    new DatabaseLibrary.Parameter("Skontokonto", SkontoKonto),
                    new DatabaseLibrary.Parameter("MwStNFkonto", MwStNFKonto),
                    new DatabaseLibrary.Parameter("SteuerVerkaufskonto", VerkaufsKonto),
                    new DatabaseLibrary.Parameter("SteuerEinkaufskonto", EinkaufsKonto),
                    new DatabaseLibrary.Parameter("Befreiungskonto", Befreiungskonto),

                    new DatabaseLibrary.Parameter("KostenstelleID", Kostenstelle),
                    new DatabaseLibrary.Parameter("KostentraegerID", Kostenträger),
                    new DatabaseLibrary.Parameter("DATEV", DbConnection.NullsafeInt(DatevID)),
                    new DatabaseLibrary.Parameter("OrtID", DbConnection.NullsafeInt(OrtID)),
                    new DatabaseLibrary.Parameter("SKRNummer", skrNummer),
                    new DatabaseLibrary.Parameter("bAktiv", !sperre));

                // Null for keys loaded by ID, so only keys drawn through InsertNew reach this
                // call.
                if (stSchlNr != null)
                    stSchlNr.Save();
            }
            catch (ZephirDuplicateEntryException) {
                // Duplicate numbers from the unique key surface here with a user-facing message.
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Achtung die Steuerschlüsselnummer ist bereits vergeben. Bitte wählen Sie eine andere Nummer."));
            }
            catch (Exception ex) {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }

        /// <summary>
        /// Derives the art from the number only. 1–499 gives Mehrwertsteuer, 500–999 gives
        /// Vorsteuer, and anything else, such as 0 or -1, gives NullSchlüssel. The result is also
        /// stored in the field.
        /// </summary>
        public SchlüsselArt SchlüsselCheck() {
            int n = StSchlNr;

            if (n >= Min && n <= MwStMax)
                schlüsselart = SchlüsselArt.Mehrwertsteuer;
            else if (n >= VStMin && n <= 999)
                schlüsselart = SchlüsselArt.Vorsteuer;
            else
                schlüsselart = SchlüsselArt.NullSchlüssel;

            return schlüsselart;
        }

        public void SetModified() {
            modified = true;
        }

        /// <summary>
        /// Shows the key as its number, which means StSchlNr may run its reload query.
        /// </summary>
        public override string ToString() => StSchlNr.ToString();

        #endregion

        #region Statische Funktionen

        /// <summary>
        /// Removes the link between one withholding tax key and one base article in its own
        /// transaction. Any failure is rolled back and rethrown with the original message appended.
        /// </summary>
        public static void ArtikelzuordnungLöschen(int QStID, int BasisArtikelID) {
            DatabaseLibrary.DbConnection Conn = DatabaseLibrary.DbConnection.Current;

            try {
                Conn.BeginTransaction_OBSOLETE();
                Conn.nonquery("DELETE FROM qstartikelzuordnung WHERE QStID = " + QStID.ToString() +
                    " AND BasisArtikelID = " + BasisArtikelID.ToString());
                Conn.Commit_OBSOLETE();
            }
            catch (Exception ex) {
                Conn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Zuordnen der Quellenkategorie aufgetreten.") + "\r\n\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Adds the link between a withholding tax key and a base article. Errors, including a
        /// repeated pair if the table rejects it, come back as ApplicationException.
        /// </summary>
        public static void ArtikelzuordnungSpeichern(int QStID, int BasisArtikelID) {
            DatabaseLibrary.DbConnection Conn = DatabaseLibrary.DbConnection.Current;

            try {
                Conn.BeginTransaction_OBSOLETE();
                Conn.InsertValues("qstartikelzuordnung",
                                    new DatabaseLibrary.Parameter("QStID", QStID),
                                    new DatabaseLibrary.Parameter("BasisArtikelID", BasisArtikelID));
                Conn.Commit_OBSOLETE();
            }
            catch (Exception ex) {
                Conn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Zuordnen der Quellenkategorie aufgetreten.") + "\r\n\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Builds an import key from an existing key with new rates. The copy constructor inserts
        /// the row, then the initializer sets the number below the highest gap for the source's art
        /// and records the source's number as the original number.
        /// </summary>
        public static Steuerschlüssel CreateImportSchlüssel(int SchlüsselID, decimal SteuerSatz1, decimal SteuerSatz2 = 0) {
            try {
                Steuerschlüssel stSchl = new Steuerschlüssel(User.Current, SchlüsselID);

                // Object initializers run after the constructor, so the number chosen there from
                // FreieNummernSuchen is replaced by the GetFreiNummerBackwards result before Save.
                Steuerschlüssel NeuerSchlüssel = new Steuerschlüssel(stSchl) {
                    Bezeichnung = "Importschlüssel " + stSchl.Steuersatz.ToString() + "% aus Originalschlüssel " + stSchl.StSchlNr,
                    StSchlNr = stSchl.GetFreiNummerBackwards((int)stSchl.Schlüsselart),
                    StSchlNrOriginal = stSchl.StSchlNr,
                    Steuersatz = SteuerSatz1,
                    Steuersatz2 = SteuerSatz2
                };

                // Save may still reject the number, for example when GetFreiNummerBackwards
                // returned -1 or when the number is taken. That failure reaches the catch below.
                NeuerSchlüssel.Save();
                return NeuerSchlüssel;
            }
            catch (ApplicationException) {
                throw new ApplicationException(Sprachtools.Translate("Importschlüssel konnte nicht erzeugt werden!"));
            }
        }

        /// <summary>
        /// Makes a second object for the same row. ID, number objects and chart of accounts are
        /// copied, so saving the copy updates the source's row. Accounts are copied as IDs only and
        /// reload lazily.
        /// </summary>
        public static Steuerschlüssel Clone(Steuerschlüssel AktSteuerschlüssel) {
            // Uses the parameterless constructor, so no row is inserted, and sets the private
            // fields directly in the initializer.
            Steuerschlüssel NeuesSteuerschlüssel = new Steuerschlüssel() {
                user = AktSteuerschlüssel.user,
                dbConn = AktSteuerschlüssel.dbConn,

                Bezeichnung = AktSteuerschlüssel.Bezeichnung,
                Beschreibung = AktSteuerschlüssel.Beschreibung,
                Steuersatz = AktSteuerschlüssel.Steuersatz,
                Steuersatz2 = AktSteuerschlüssel.Steuersatz2,
                Schlüsselart = AktSteuerschlüssel.Schlüsselart,
                Berechnungsbasis = AktSteuerschlüssel.Berechnungsbasis,
                MinBetrag = AktSteuerschlüssel.MinBetrag,
                MinBetragsFaktor = AktSteuerschlüssel.MinBetragsFaktor,
                MaxBetrag = AktSteuerschlüssel.MaxBetrag,

                // DATEV
                DatevID = AktSteuerschlüssel.DatevID,

                // Quellensteuer
                OrtID = AktSteuerschlüssel.OrtID,
                Ortsbezeichnung = AktSteuerschlüssel.Ortsbezeichnung,

                // Konten
                erlöskontoID = AktSteuerschlüssel.erlöskontoID,
                mwStKontoID = AktSteuerschlüssel.mwStKontoID,
                mwStNFKontoID = AktSteuerschlüssel.mwStNFKontoID,
                skontoKontoID = AktSteuerschlüssel.skontoKontoID,
                kostenkontoID = AktSteuerschlüssel.kostenkontoID,
                vstKontoID = AktSteuerschlüssel.vstKontoID,
                verkaufsKontoID = AktSteuerschlüssel.verkaufsKontoID,
                einkaufsKontoID = AktSteuerschlüssel.einkaufsKontoID,
                befreiungsKontoID = AktSteuerschlüssel.befreiungsKontoID,
                kostenstelleID = AktSteuerschlüssel.kostenstelleID,
                kostenträgerID = AktSteuerschlüssel.kostenträgerID,

                // Schlüssel Duplikation
                stSchlNr = AktSteuerschlüssel.stSchlNr,
                stSchlID = AktSteuerschlüssel.stSchlID,
                stSchlNrOriginal = AktSteuerschlüssel.stSchlNrOriginal,
                skrNummer = AktSteuerschlüssel.SKRNummer,
                isNew = false,
                modified = false
            };
            // isNew is false, so Discard on a clone never deletes the shared row.
            return NeuesSteuerschlüssel;
        }

        /// <summary>
        /// Without a cache every call reads the database again.
        /// </summary>
        public static Steuerschlüssel LoadSpeicherobjekt(int ID) {
            if (!CacheDataFromDB)
                return new Steuerschlüssel(User.Current, ID);
            
            // The code treats a null from the indexer as a cache miss.
            Steuerschlüssel Speicher = dictCacheStSchl[ID];
            if (Speicher == null) {
                // On a miss the freshly read object is both cached and returned itself. Only later
                // hits get a Clone, so the first caller's changes show up in the cached entry.
                Speicher = new Steuerschlüssel(User.Current, ID);
                if (!dictCacheStSchl.ContainsKey(ID))
                    dictCacheStSchl.Add(ID, Speicher);

                return Speicher;
            }
            else {
                // Later callers get a separate object for the same row, so their edits leave the
                // cached entry untouched.
                return Clone(Speicher);
            }
        }

        /// <summary>
        /// Looks up the number 0 key in the chart of accounts of FiBu parameter row 1.
        /// </summary>
        private static Steuerschlüssel NullSteuerschlüsselLaden(User User) {
            object _StSchlID = User.Datenbankverbindung.getScalar("SELECT s.SteuerschluesselID FROM steuerschluessel s JOIN fibuparameter fb ON s.SKRNummer=fb.eSKR AND fb.FiBuParameterID=1 WHERE Nummer=0");

            // With no such row it asks for ID -1, and the reading constructor throws unless a row
            // with that ID exists.
            if (_StSchlID == null)
                return new Steuerschlüssel(User, -1);

            return new Steuerschlüssel(User, Convert.ToInt32(_StSchlID));
        }

        /// <summary>
        /// Loads every withholding tax key linked to a base article, each through its own reading
        /// query. Any failure is reported with a general loading message.
        /// </summary>
        public static List<Steuerschlüssel> QuellensteuerschlüsselLadenArtikel(int BasisartikelID) {
            DatabaseLibrary.DbConnection Conn = DatabaseLibrary.DbConnection.Current;
            List<Steuerschlüssel> QStSchlüssel = new List<Steuerschlüssel>();

            try {
                String Query =
                    "SELECT ss.SteuerschluesselID FROM steuerschluessel ss " +
                    "JOIN qstartikelzuordnung qka ON qka.QStID = ss.SteuerschluesselID " +
                    "WHERE qka.BasisArtikelID = " + BasisartikelID.ToString();

                using (var Reader = Conn.getResultReaderEx(Query)) {
                    while (Reader.Read()) {
                        // Uses User.Current even though the query ran on DbConnection.Current.
                        Steuerschlüssel stSchl = new Steuerschlüssel(User.Current, Reader.GetInt32("SteuerschluesselID"));

                        QStSchlüssel.Add(stSchl);
                    }
                }
            }
            catch (Exception) {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden des Steuerschlüssels ist aufgetreten."));
            }

            return QStSchlüssel;
        }

        /// <summary>
        /// Finds a key by rate in the current chart of accounts. It matches art code 1 when Verkauf
        /// is true and 2 otherwise, and returns null when nothing matches.
        /// </summary>
        public static Steuerschlüssel SteuerschlüsselSuchenNachSteuersatz(decimal Steuersatz, bool Verkauf) {
            int intSKR = FiBuParameter.GetFibuParameter().SKR.ID;
            // LIMIT 1 with no ORDER BY means the code does not fix which key comes back when
            // several share a rate.
            object _SchlüsselID = DbConnection.Current.getScalar("SELECT s.SteuerschluesselID FROM steuerschluessel s " +
                "WHERE SKRNummer = " + intSKR.ToString() + " AND eSchluesselart = " + (Verkauf ? "1" : "2") + " AND fpSteuersatz = " + DbTools.ValueToDBValue(Steuersatz) + " LIMIT 1");

            if (_SchlüsselID == null)
                return null;

            return new Steuerschlüssel(User.Current, Convert.ToInt32(_SchlüsselID));
        }

        /// <summary>
        /// Finds a key by number in the chart of accounts of FiBu parameter row 1. Any art can
        /// match.
        /// </summary>
        public static Steuerschlüssel SteuerschlüsselLaden(User User, int Nummer) {
            // Number 0 returns the shared null key object without a query, but only once
            // FiBuParameter reports it as loaded.
            if (Nummer == 0 && FiBuParameter.NullSteuerschlüsselgeladen) {
                return FiBuParameter.NullSteuerschlüssel;
            }
            object _SchlüsselID = User.Datenbankverbindung.getScalar("SELECT s.SteuerschluesselID " +
                "FROM steuerschluessel s JOIN fibuparameter fb ON s.SKRNummer=fb.eSKR AND fb.FiBuParameterID=1 " +
                "WHERE Nummer=" + Nummer.ToString());

            // A number that is not found leads to ID -1, which the reading constructor turns into
            // an ApplicationException unless a row with that ID exists.
            if (_SchlüsselID == null)
                return new Steuerschlüssel(User, -1);

            return new Steuerschlüssel(User, Convert.ToInt32(_SchlüsselID));
        }
        /// <summary>
        /// Lädt einen Steuerschlüsselbasierend auf der Nummer und der Schlüsselart
        /// </summary>
        public static Steuerschlüssel SteuerschlüsselLaden(User User, int Nummer, SchlüsselArt Art) {
            // Unlike the overload above, number 0 always returns the shared null key, whatever the
            // art and whether or not it has been loaded.
            if (Nummer == 0) {
                return FiBuParameter.NullSteuerschlüssel;
            }
            // The art filter sits in the JOIN condition. Because the join is inner, it still drops
            // keys of other arts.
            object _SchlüsselID = User.Datenbankverbindung.getScalar("SELECT s.SteuerschluesselID " +
                "FROM steuerschluessel s JOIN fibuparameter fb ON s.SKRNummer=fb.eSKR AND fb.FiBuParameterID=1 AND s.eSchluesselart =" + Art.ID.ToString() +
                " WHERE Nummer=" + Nummer.ToString());

            if (_SchlüsselID == null)
                return new Steuerschlüssel(User, -1);

            return new Steuerschlüssel(User, Convert.ToInt32(_SchlüsselID));
        }
        /// <summary>
        /// Liefert den Steuerschlüssel unter dem der Mandant einkauft
        /// </summary>
        public static Steuerschlüssel GetStandardSchlüsselEK(User User) {
            try {
                Steuerschlüssel Schlüssel = FiBuParameter.GetFibuParameter(User).SteuerschlüsselEinkauf;
                // A locked purchase key is refused with an ApplicationException instead of being
                // returned.
                if (Schlüssel.Sperre)
                    throw new ApplicationException(Sprachtools.Translate("Der Steuerschlüssel Einkauf in der FiBu-Einrichtung ist gesperrt!"));
                return Schlüssel;
            }
            catch (ApplicationException ex) { throw ex; }
        }

        /// <summary>
        /// Liefert den Steuerschlüssel unter dem der Mandant verkauft
        /// </summary>
        public static Steuerschlüssel GetStandardSchlüsselVK(User User) {
            try {
                Steuerschlüssel Schlüssel = FiBuParameter.GetFibuParameter(User).SteuerschlüsselVerkauf;
                // Same check as GetStandardSchlüsselEK, for the sales key.
                if (Schlüssel.Sperre)
                    throw new ApplicationException(Sprachtools.Translate("Der Steuerschlüssel Verkauf in der FiBu-Einrichtung ist gesperrt!"));
                return Schlüssel;
            }
            catch (ApplicationException ex) { throw ex; }
        }

        #endregion
    }
}
