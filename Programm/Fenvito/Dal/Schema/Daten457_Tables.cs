/*
 * Describes eight database tables as sealed classes derived from Table, one class per table, so
 * data-access code can name columns through typed fields instead of loose strings. Each
 * constructor passes a fixed table name and a caller-chosen alias to the Table base, then creates
 * one TableColumn per field, giving it the owning instance and the column name exactly as written
 * in the string. Key columns are assigned to the inherited PrimaryKey property right after they
 * are created, and some tables also set AutoIncrement. The classes share no state: every instance
 * builds its own column objects, so instances made with different aliases never hold the same
 * TableColumn.
 */
using DatabaseLibrary;
using DatabaseLibrary.Dal;
using System.Windows.Forms;

namespace Fenvito.Dal.Schema
{
    #region Tabellen Basisartikel
    /// <summary>
    /// Maps the basisartikel table with 72 columns. The field list and the constructor follow the
    /// same order, so a new column needs both a readonly field here and a matching assignment in
    /// the constructor, or the field stays null.
    /// </summary>
    public sealed class BasisartikelTable : Table
    {
        /// <summary>
        /// Key column of the table; the constructor creates it before every other column and then
        /// makes it the auto-incremented PrimaryKey.
        /// </summary>
        public readonly TableColumn BasisArtikelID;
        public readonly TableColumn DefaultLieferantID;
        public readonly TableColumn DefaultHerstellerID;
        public readonly TableColumn StSchlVkID;
        public readonly TableColumn StSchlEkID;
        public readonly TableColumn KostenkontoID;
        public readonly TableColumn ErloeskontoID;
        public readonly TableColumn KostenstelleID;
        public readonly TableColumn KostentraegerID;
        public readonly TableColumn KurzBeschrID;
        public readonly TableColumn LangbeschrID;
        public readonly TableColumn aMatchCode;
        public readonly TableColumn aZeichnungsnummer;
        public readonly TableColumn aVersion;
        public readonly TableColumn dateVersionVon;
        public readonly TableColumn fpVKMenge;
        public readonly TableColumn fpFaktorVKzuPPS;
        public readonly TableColumn PPSEinheitID;
        public readonly TableColumn VersionHash;
        public readonly TableColumn eSerienNrVerw;
        public readonly TableColumn eChargenNrVerw;
        public readonly TableColumn eZeichnungsNrVerw;
        public readonly TableColumn eEKPSchema;
        public readonly TableColumn bArchiv;
        public readonly TableColumn bLoeschsperre;
        public readonly TableColumn bAendersperre;
        public readonly TableColumn bLoeschmarke;
        public readonly TableColumn bNegativbestandWarnung;
        public readonly TableColumn bNegativbestandZulassen;
        public readonly TableColumn bVerfuegtbestandueberschreitenZulassen;
        public readonly TableColumn bBestandfuehrung;
        public readonly TableColumn bMLFuehrung;
        public readonly TableColumn bLagerplatzfuehrung;
        public readonly TableColumn eBruttoNetto;
        public readonly TableColumn dateAngelegt;
        public readonly TableColumn dateGeaendert;
        public readonly TableColumn bArtikelsperreEK;
        public readonly TableColumn bArtikelsperreVK;
        public readonly TableColumn bProvision;
        public readonly TableColumn bPositionsrabatt;
        public readonly TableColumn bSkonto;
        public readonly TableColumn bBoni;
        public readonly TableColumn aFakturahinweis;
        public readonly TableColumn GarantieEK;
        public readonly TableColumn GarantieVK;
        public readonly TableColumn IntraLandID;
        public readonly TableColumn IntraRegionID;
        public readonly TableColumn aWarenNr;
        public readonly TableColumn eArtikelTyp;
        public readonly TableColumn aBauform;
        public readonly TableColumn aLetztesKalkulationsschema;
        public readonly TableColumn aLetztesKalkulationsschemaHerstellkosten;
        public readonly TableColumn aLetztesKalkulationsschemaEinkaufsstaffeln;
        public readonly TableColumn bKalksperre;
        public readonly TableColumn DeziLohnminuten;
        public readonly TableColumn EKFaktorID;
        public readonly TableColumn bWebshop;
        public readonly TableColumn aInfofeld;
        public readonly TableColumn bLebenslauf;
        public readonly TableColumn bFaktorPPSzuVK;
        public readonly TableColumn bVerkaufKonsignation;
        public readonly TableColumn bEinkaufKonsignation;
        public readonly TableColumn dateLtzEinkauf;
        public readonly TableColumn dateLtzVerkauf;
        public readonly TableColumn QStGewinnJurPersID;
        public readonly TableColumn QStGewinnNatPersID;
        public readonly TableColumn SammelkontoEK;
        public readonly TableColumn SammelkontoVK;
        public readonly TableColumn eEkEinheitModus;
        public readonly TableColumn VkEinheitID;
        public readonly TableColumn eVkEinheitModus;
        public readonly TableColumn bROHS;

        /// <summary>
        /// The alias is the only thing a caller chooses; the table name is fixed to basisartikel.
        /// Two instances built with different aliases describe the same table but carry separate
        /// column objects.
        /// </summary>
        public BasisartikelTable(string alias )
            : base("basisartikel" , alias)
        {
            // Each TableColumn gets this instance as its owner, so a column belongs to the alias
            // of the object that built it. The fields are readonly, so these assignments can only
            // happen inside a constructor.
            BasisArtikelID = new TableColumn(this, "BasisArtikelID");
            // PrimaryKey is set only after the column object exists. Setting it before the
            // assignment above would pass null, because the field has not been filled yet.
            PrimaryKey = BasisArtikelID;
            // Marks the key as auto-incremented. BasisartikelBilderTable,
            // BelegdruckeinstellungenTable, BelegfeauftragzuordnungTable and
            // BenutzerdefiniertenormDateinameTable do the same. BedarfslisteTable and the two
            // tables with double key assignments do not.
            AutoIncrement = true;
            DefaultLieferantID = new TableColumn(this, "DefaultLieferantID");
            DefaultHerstellerID = new TableColumn(this, "DefaultHerstellerID");
            StSchlVkID = new TableColumn(this, "StSchlVkID");
            StSchlEkID = new TableColumn(this, "StSchlEkID");
            // The field names start upper-case but these column strings start lower-case, as in
            // kostenkontoID through langbeschrID. TableColumn receives the string, not the field
            // name, so text searches for the column must use the string as written.
            KostenkontoID = new TableColumn(this, "kostenkontoID");
            ErloeskontoID = new TableColumn(this, "erloeskontoID");
            KostenstelleID = new TableColumn(this, "kostenstelleID");
            KostentraegerID = new TableColumn(this, "kostentraegerID");
            KurzBeschrID = new TableColumn(this, "kurzBeschrID");
            LangbeschrID = new TableColumn(this, "langbeschrID");
            aMatchCode = new TableColumn(this, "aMatchCode");
            aZeichnungsnummer = new TableColumn(this, "aZeichnungsnummer");
            aVersion = new TableColumn(this, "aVersion");
            dateVersionVon = new TableColumn(this, "dateVersionVon");
            fpVKMenge = new TableColumn(this, "fpVKMenge");
            fpFaktorVKzuPPS = new TableColumn(this, "fpFaktorVKzuPPS");
            PPSEinheitID = new TableColumn(this, "PPSEinheitID");
            VersionHash = new TableColumn(this, "VersionHash");
            eSerienNrVerw = new TableColumn(this, "eSerienNrVerw");
            eChargenNrVerw = new TableColumn(this, "eChargenNrVerw");
            eZeichnungsNrVerw = new TableColumn(this, "eZeichnungsNrVerw");
            eEKPSchema = new TableColumn(this, "eEKPSchema");
            bArchiv = new TableColumn(this, "bArchiv");
            bLoeschsperre = new TableColumn(this, "bLoeschsperre");
            bAendersperre = new TableColumn(this, "bAendersperre");
            bLoeschmarke = new TableColumn(this, "bLoeschmarke");
            bNegativbestandWarnung = new TableColumn(this, "bNegativbestandWarnung");
            bNegativbestandZulassen = new TableColumn(this, "bNegativbestandZulassen");
            bVerfuegtbestandueberschreitenZulassen = new TableColumn(this, "bVerfuegtbestandueberschreitenZulassen");
            bBestandfuehrung = new TableColumn(this, "bBestandfuehrung");
            bMLFuehrung = new TableColumn(this, "bMLFuehrung");
            bLagerplatzfuehrung = new TableColumn(this, "bLagerplatzfuehrung");
            eBruttoNetto = new TableColumn(this, "eBruttoNetto");
            dateAngelegt = new TableColumn(this, "dateAngelegt");
            dateGeaendert = new TableColumn(this, "dateGeaendert");
            bArtikelsperreEK = new TableColumn(this, "bArtikelsperreEK");
            bArtikelsperreVK = new TableColumn(this, "bArtikelsperreVK");
            bProvision = new TableColumn(this, "bProvision");
            bPositionsrabatt = new TableColumn(this, "bPositionsrabatt");
            bSkonto = new TableColumn(this, "bSkonto");
            bBoni = new TableColumn(this, "bBoni");
            aFakturahinweis = new TableColumn(this, "aFakturahinweis");
            GarantieEK = new TableColumn(this, "GarantieEK");
            GarantieVK = new TableColumn(this, "GarantieVK");
            IntraLandID = new TableColumn(this, "IntraLandID");
            IntraRegionID = new TableColumn(this, "IntraRegionID");
            aWarenNr = new TableColumn(this, "aWarenNr");
            eArtikelTyp = new TableColumn(this, "eArtikelTyp");
            aBauform = new TableColumn(this, "aBauform");
            aLetztesKalkulationsschema = new TableColumn(this, "aLetztesKalkulationsschema");
            aLetztesKalkulationsschemaHerstellkosten = new TableColumn(this, "aLetztesKalkulationsschemaHerstellkosten");
            aLetztesKalkulationsschemaEinkaufsstaffeln = new TableColumn(this, "aLetztesKalkulationsschemaEinkaufsstaffeln");
            bKalksperre = new TableColumn(this, "bKalksperre");
            // Another case difference: the field is DeziLohnminuten while the string passed to
            // TableColumn is deziLohnminuten.
            DeziLohnminuten = new TableColumn(this, "deziLohnminuten");
            EKFaktorID = new TableColumn(this, "EKFaktorID");
            bWebshop = new TableColumn(this, "bWebshop");
            aInfofeld = new TableColumn(this, "aInfofeld");
            bLebenslauf = new TableColumn(this, "bLebenslauf");
            bFaktorPPSzuVK = new TableColumn(this, "bFaktorPPSzuVK");
            bVerkaufKonsignation = new TableColumn(this, "bVerkaufKonsignation");
            bEinkaufKonsignation = new TableColumn(this, "bEinkaufKonsignation");
            dateLtzEinkauf = new TableColumn(this, "dateLtzEinkauf");
            dateLtzVerkauf = new TableColumn(this, "dateLtzVerkauf");
            QStGewinnJurPersID = new TableColumn(this, "QStGewinnJurPersID");
            QStGewinnNatPersID = new TableColumn(this, "QStGewinnNatPersID");
            SammelkontoEK = new TableColumn(this, "SammelkontoEK");
            SammelkontoVK = new TableColumn(this, "SammelkontoVK");
            eEkEinheitModus = new TableColumn(this, "eEkEinheitModus");
            VkEinheitID = new TableColumn(this, "VkEinheitID");
            eVkEinheitModus = new TableColumn(this, "eVkEinheitModus");
            // Last column of the table. Its position at the end of both the field list and the
            // constructor keeps the two lists in step, which makes a missing assignment easy to
            // spot.
            bROHS = new TableColumn(this, "bROHS");
        }
    }
    #endregion
    #region Tabellen BasisartikelBilder
    /// <summary>
    /// Maps basisartikel_bilder with its own auto-incremented key. It also has a BasisArtikelID
    /// column with the same column name as the key of BasisartikelTable, though no link between the
    /// two classes is declared here.
    /// </summary>
    public sealed class BasisartikelBilderTable : Table
    {
        public readonly TableColumn BasisArtikelBildID;
        public readonly TableColumn BasisArtikelID;
        public readonly TableColumn bLobbild;

        /// <summary>
        /// Like every class in this file, it takes only the alias; the table name
        /// basisartikel_bilder is fixed inside the base call.
        /// </summary>
        public BasisartikelBilderTable(string alias )
            : base("basisartikel_bilder" , alias)
        {
            BasisArtikelBildID = new TableColumn(this, "BasisArtikelBildID");
            PrimaryKey = BasisArtikelBildID;
            AutoIncrement = true;
            BasisArtikelID = new TableColumn(this, "BasisArtikelID");
            // The field is bLobbild but the string passed to TableColumn is all upper-case,
            // BLOBBILD.
            bLobbild = new TableColumn(this, "BLOBBILD");
        }
    }
    #endregion
    #region Tabellen Bedarfsliste
    /// <summary>
    /// Maps the bedarfsliste table. BedarfslisteID is set as PrimaryKey, but unlike
    /// BasisartikelTable the constructor does not set AutoIncrement.
    /// </summary>
    public sealed class BedarfslisteTable : Table
    {
        public readonly TableColumn BedarfslisteID;
        public readonly TableColumn VariantenID;
        public readonly TableColumn LieferantenArtikelstammID;
        public readonly TableColumn LagerplatzID;
        public readonly TableColumn LieferantID;
        public readonly TableColumn KundenID;
        public readonly TableColumn dateLieferfrist;
        public readonly TableColumn aBez1;
        public readonly TableColumn aBez2;
        public readonly TableColumn aEinheit;
        public readonly TableColumn aBemerkungen;
        public readonly TableColumn fpEKP;
        public readonly TableColumn fpMenge;
        public readonly TableColumn fpRabatt;
        public readonly TableColumn bPreisanfrageErstellt;
        public readonly TableColumn Fremdleistungfapid;

        public BedarfslisteTable(string alias )
            : base("bedarfsliste" , alias)
        {
            BedarfslisteID = new TableColumn(this, "BedarfslisteID");
            // Only the key is flagged here; the reference columns that follow, such as
            // VariantenID, LieferantID and KundenID, are plain columns with no key role set by
            // this class.
            PrimaryKey = BedarfslisteID;
            VariantenID = new TableColumn(this, "VariantenID");
            LieferantenArtikelstammID = new TableColumn(this, "LieferantenArtikelstammID");
            LagerplatzID = new TableColumn(this, "LagerplatzID");
            LieferantID = new TableColumn(this, "LieferantID");
            KundenID = new TableColumn(this, "KundenID");
            dateLieferfrist = new TableColumn(this, "dateLieferfrist");
            aBez1 = new TableColumn(this, "aBez1");
            aBez2 = new TableColumn(this, "aBez2");
            aEinheit = new TableColumn(this, "aEinheit");
            aBemerkungen = new TableColumn(this, "aBemerkungen");
            fpEKP = new TableColumn(this, "fpEKP");
            fpMenge = new TableColumn(this, "fpMenge");
            fpRabatt = new TableColumn(this, "fpRabatt");
            bPreisanfrageErstellt = new TableColumn(this, "bPreisanfrageErstellt");
            // The field is Fremdleistungfapid while the column string is all lower-case,
            // fremdleistungfapid.
            Fremdleistungfapid = new TableColumn(this, "fremdleistungfapid");
        }
    }
    #endregion
    #region Tabellen BedarfslisteZuo
    /// <summary>
    /// Maps bedarfsliste_zuo. It is the only class in this file that assigns neither PrimaryKey nor
    /// AutoIncrement. Its five columns are only created and attached to this instance.
    /// </summary>
    public sealed class BedarfslistezuoTable : Table
    {
        public readonly TableColumn AU_BID;
        public readonly TableColumn BE_BID;
        public readonly TableColumn AU_BAP;
        public readonly TableColumn BE_BAP;
        public readonly TableColumn Status;

        /// <summary>
        /// The field names here, such as AU_BID and BE_BAP, are used exactly as the column strings,
        /// with no change in case.
        /// </summary>
        public BedarfslistezuoTable(string alias )
            : base("bedarfsliste_zuo" , alias)
        {
            AU_BID = new TableColumn(this, "AU_BID");
            BE_BID = new TableColumn(this, "BE_BID");
            AU_BAP = new TableColumn(this, "AU_BAP");
            BE_BAP = new TableColumn(this, "BE_BAP");
            Status = new TableColumn(this, "Status");
        }
    }
    #endregion
    #region Tabellen BeistellpositionsZuo
    /// <summary>
    /// Maps beistellpositionszuo, whose constructor passes two different columns to PrimaryKey and
    /// sets no AutoIncrement.
    /// </summary>
    public sealed class BeistellpositionszuoTable : Table
    {
        public readonly TableColumn BestellungArtikelPositionID;
        public readonly TableColumn EinkaufArtikelPositionID;
        public readonly TableColumn fpMenge;

        public BeistellpositionszuoTable(string alias )
            : base("beistellpositionszuo" , alias)
        {
            BestellungArtikelPositionID = new TableColumn(this, "BestellungArtikelPositionID");
            // BestellungArtikelPositionID goes to PrimaryKey first and EinkaufArtikelPositionID
            // second. What PrimaryKey holds after both assignments is decided by the Table setter,
            // so their order should be kept.
            PrimaryKey = BestellungArtikelPositionID;
            EinkaufArtikelPositionID = new TableColumn(this, "EinkaufArtikelPositionID");
            PrimaryKey = EinkaufArtikelPositionID;
            // fpMenge is created after both key assignments and is a plain column.
            fpMenge = new TableColumn(this, "fpMenge");
        }
    }
    #endregion
    #region Tabellen BelegdruckEinstellungen
    /// <summary>
    /// Maps belegdruckeinstellungen with DruckAnsichtsOptionenID as its auto-incremented
    /// PrimaryKey. The remaining ten columns are created in the same order as their fields.
    /// </summary>
    public sealed class BelegdruckeinstellungenTable : Table
    {
        public readonly TableColumn DruckAnsichtsOptionenID;
        public readonly TableColumn BelegTyp;
        public readonly TableColumn DruckParameter;
        public readonly TableColumn Belegfuss;
        public readonly TableColumn ArtikelDruckAnsicht;
        public readonly TableColumn ArtikelDruckAnsichtVorbeleg;
        public readonly TableColumn Belegdruckbezeichnung;
        public readonly TableColumn aAbsenderName;
        public readonly TableColumn aAbsenderEMail;
        public readonly TableColumn BelegfussTextID;
        public readonly TableColumn BelegBezTextID;

        public BelegdruckeinstellungenTable(string alias )
            : base("belegdruckeinstellungen" , alias)
        {
            DruckAnsichtsOptionenID = new TableColumn(this, "DruckAnsichtsOptionenID");
            PrimaryKey = DruckAnsichtsOptionenID;
            // AutoIncrement is set right after the key, in the same order as the other
            // auto-incremented tables in this file.
            AutoIncrement = true;
            BelegTyp = new TableColumn(this, "BelegTyp");
            DruckParameter = new TableColumn(this, "DruckParameter");
            Belegfuss = new TableColumn(this, "Belegfuss");
            ArtikelDruckAnsicht = new TableColumn(this, "ArtikelDruckAnsicht");
            ArtikelDruckAnsichtVorbeleg = new TableColumn(this, "ArtikelDruckAnsichtVorbeleg");
            Belegdruckbezeichnung = new TableColumn(this, "Belegdruckbezeichnung");
            aAbsenderName = new TableColumn(this, "aAbsenderName");
            aAbsenderEMail = new TableColumn(this, "aAbsenderEMail");
            // BelegfussTextID and BelegBezTextID are plain columns. No link to another table class
            // is declared for them here.
            BelegfussTextID = new TableColumn(this, "BelegfussTextID");
            BelegBezTextID = new TableColumn(this, "BelegBezTextID");
        }
    }
    #endregion
    #region Tabellen BelegFeAuZuordnung
    /// <summary>
    /// Maps belegfeauftragzuordnung with BelegFEAUZuoID as its auto-incremented key. Note the
    /// different casing between the class, the field FeAUID and the table string.
    /// </summary>
    public sealed class BelegfeauftragzuordnungTable : Table
    {
        public readonly TableColumn BelegFEAUZuoID;
        public readonly TableColumn BelegID;
        public readonly TableColumn FeAUID;
        public readonly TableColumn KundenID;
        public readonly TableColumn aBelegNr;
        public readonly TableColumn aKundenBez;
        public readonly TableColumn aKundenNr;
        public readonly TableColumn fpMenge;
        public readonly TableColumn fpMengeWE;

        public BelegfeauftragzuordnungTable(string alias )
            : base("belegfeauftragzuordnung" , alias)
        {
            // The key string BelegFEAUZuoID matches its field name exactly. The constructor
            // creates it first, sets PrimaryKey, then sets AutoIncrement.
            BelegFEAUZuoID = new TableColumn(this, "BelegFEAUZuoID");
            PrimaryKey = BelegFEAUZuoID;
            AutoIncrement = true;
            BelegID = new TableColumn(this, "BelegID");
            FeAUID = new TableColumn(this, "FeAUID");
            KundenID = new TableColumn(this, "KundenID");
            aBelegNr = new TableColumn(this, "aBelegNr");
            aKundenBez = new TableColumn(this, "aKundenBez");
            aKundenNr = new TableColumn(this, "aKundenNr");
            // fpMenge and fpMengeWE are two separate columns. Each needs its own TableColumn
            // because both fields are readonly and can be filled only here.
            fpMenge = new TableColumn(this, "fpMenge");
            fpMengeWE = new TableColumn(this, "fpMengeWE");
        }
    }
    #endregion
    #region Tabellen BelegnummernPool
    /// <summary>
    /// Maps belegnummern_pool. Like BeistellpositionszuoTable, it assigns two columns to PrimaryKey
    /// in turn and sets no AutoIncrement.
    /// </summary>
    public sealed class BelegnummernPoolTable : Table
    {
        public readonly TableColumn Belegnummer;
        public readonly TableColumn Belegtyp;
        public readonly TableColumn DateAusgang;

        public BelegnummernPoolTable(string alias )
            : base("belegnummern_pool" , alias)
        {
            Belegnummer = new TableColumn(this, "Belegnummer");
            // Belegnummer is assigned to PrimaryKey first and Belegtyp second. The sequence
            // matters to whatever the Table setter does with repeated assignments.
            PrimaryKey = Belegnummer;
            Belegtyp = new TableColumn(this, "Belegtyp");
            PrimaryKey = Belegtyp;
            // DateAusgang is the only column not passed to PrimaryKey. Its field starts with an
            // upper-case D, unlike the date-prefixed fields in BasisartikelTable.
            DateAusgang = new TableColumn(this, "DateAusgang");
        }
    }
    #endregion
    #region Tabellen BenutzerdefiniertenormDateiname
    /// <summary>
    /// Maps benutzerdefiniertenorm_dateiname with DateinameID as its auto-incremented key, followed
    /// by five plain columns.
    /// </summary>
    public sealed class BenutzerdefiniertenormDateinameTable : Table
    {
        public readonly TableColumn DateinameID;
        public readonly TableColumn aDateiname;
        public readonly TableColumn aTrennzeichen;
        public readonly TableColumn bPreisformat;
        public readonly TableColumn bRabattformat;
        public readonly TableColumn bSatztypen;

        /// <summary>
        /// The alias is passed through unchanged, together with the fixed table name
        /// benutzerdefiniertenorm_dateiname.
        /// </summary>
        public BenutzerdefiniertenormDateinameTable(string alias )
            : base("benutzerdefiniertenorm_dateiname" , alias)
        {
            DateinameID = new TableColumn(this, "DateinameID");
            PrimaryKey = DateinameID;
            AutoIncrement = true;
            aDateiname = new TableColumn(this, "aDateiname");
            aTrennzeichen = new TableColumn(this, "aTrennzeichen");
            bPreisformat = new TableColumn(this, "bPreisformat");
            bRabattformat = new TableColumn(this, "bRabattformat");
            // Last column of the last class. Every column in this class is created after the key
            // setup, so PrimaryKey and AutoIncrement are already set when these are built.
            bSatztypen = new TableColumn(this, "bSatztypen");
        }
    }
    #endregion
}
