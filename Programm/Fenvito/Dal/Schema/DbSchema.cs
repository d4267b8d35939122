/*
 * Describes database tables as C# objects. Each sealed class derives from Table and passes a fixed
 * table name plus a caller-chosen alias to the base constructor. It then builds one TableColumn
 * per column, giving it a reference to the owning table and the column's name as a string. Most
 * constructors also mark one column as PrimaryKey and set AutoIncrement on the base. Every column
 * field is readonly and created inside the constructor, so a table instance's columns are fixed
 * once built, and each new instance (for example one per alias) gets its own column objects.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Column set for "globaleoptionen", keyed by OptionenID with AutoIncrement turned on.
    /// </summary>
    public sealed class GlobaleoptionenTable : Table
    {
        public readonly TableColumn OptionenID;
        public readonly TableColumn aBez;
        public readonly TableColumn aBemerkung;
        public readonly TableColumn WarengruppeID;
        public readonly TableColumn HerstellerID;
        public readonly TableColumn FolgeOptionenID;
        public readonly TableColumn aNummer;
        public readonly TableColumn Position;
        public readonly TableColumn Stellen;
        public readonly TableColumn VersionHash;
        /// <summary>
        /// The alias is forwarded unchanged alongside the literal "globaleoptionen", so only the
        /// alias can differ between instances of this class; the table name cannot.
        /// </summary>
        public GlobaleoptionenTable(string alias) : base("globaleoptionen", alias)
        {
            // OptionenID must be created before it is assigned to PrimaryKey, because the readonly
            // field is still null until this line runs. Every table below follows the same
            // create-then-assign order.
            OptionenID = new TableColumn(this, "OptionenID");
            PrimaryKey = OptionenID;
            AutoIncrement = true;
            aBez = new TableColumn(this, "aBez");
            aBemerkung = new TableColumn(this, "aBemerkung");
            WarengruppeID = new TableColumn(this, "WarengruppeID");
            HerstellerID = new TableColumn(this, "HerstellerID");
            FolgeOptionenID = new TableColumn(this, "FolgeOptionenID");
            aNummer = new TableColumn(this, "aNummer");
            // The database column name is the string argument, not the field name: Position maps
            // to "position" and Stellen to "stellen". Renaming a field leaves its target column
            // unchanged, while editing the string retargets it.
            Position = new TableColumn(this, "position");
            Stellen = new TableColumn(this, "stellen");
            VersionHash = new TableColumn(this, "VersionHash");
        }
    }
    /// <summary>
    /// Column set for "globalewerte", keyed by WerteID with AutoIncrement. OptionenID and
    /// FolgeOptionenID share names with columns in GlobaleoptionenTable, but here they are separate
    /// TableColumn objects bound to this table.
    /// </summary>
    public sealed class GlobalewerteTable : Table
    {
        public readonly TableColumn WerteID;
        public readonly TableColumn OptionenID;
        public readonly TableColumn OptionswertIconID;
        public readonly TableColumn FolgeOptionenID;
        public readonly TableColumn aWert;
        public readonly TableColumn aBeschreibung;
        public readonly TableColumn aKuerzel;
        public readonly TableColumn aNummer;
        /// <summary>
        /// fpEK and fpPL1 through fpPL6 are seven separate fields. Extending the series needs both
        /// a declaration here and an assignment in the constructor, since a readonly field that is
        /// never assigned stays null.
        /// </summary>
        public readonly TableColumn fpEK;
        public readonly TableColumn fpPL1;
        public readonly TableColumn fpPL2;
        public readonly TableColumn fpPL3;
        public readonly TableColumn fpPL4;
        public readonly TableColumn fpPL5;
        public readonly TableColumn fpPL6;
        public readonly TableColumn AufschlagInProzent;
        public readonly TableColumn bStandard;
        /// <summary>
        /// Only WerteID is marked as key here. Every other column, including OptionenID, is passed
        /// to TableColumn like any plain column.
        /// </summary>
        public GlobalewerteTable(string alias) : base("globalewerte", alias)
        {
            WerteID = new TableColumn(this, "WerteID");
            PrimaryKey = WerteID;
            AutoIncrement = true;
            OptionenID = new TableColumn(this, "OptionenID");
            OptionswertIconID = new TableColumn(this, "OptionswertIconID");
            FolgeOptionenID = new TableColumn(this, "FolgeOptionenID");
            aWert = new TableColumn(this, "aWert");
            aBeschreibung = new TableColumn(this, "aBeschreibung");
            aKuerzel = new TableColumn(this, "aKuerzel");
            aNummer = new TableColumn(this, "aNummer");
            fpEK = new TableColumn(this, "fpEK");
            fpPL1 = new TableColumn(this, "fpPL1");
            fpPL2 = new TableColumn(this, "fpPL2");
            fpPL3 = new TableColumn(this, "fpPL3");
            fpPL4 = new TableColumn(this, "fpPL4");
            fpPL5 = new TableColumn(this, "fpPL5");
            fpPL6 = new TableColumn(this, "fpPL6");
            AufschlagInProzent = new TableColumn(this, "AufschlagInProzent");
            bStandard = new TableColumn(this, "bStandard");
        }
    }
    /// <summary>
    /// Column set for "globalregistry", keyed by RegistryID with AutoIncrement. The remaining five
    /// columns are plain columns with no key role.
    /// </summary>
    public sealed class GlobalregistryTable : Table
    {
        public readonly TableColumn RegistryID;
        public readonly TableColumn aName;
        public readonly TableColumn aValue;
        public readonly TableColumn eGroup;
        public readonly TableColumn UserID;
        public readonly TableColumn DateTimeChanged;
        public GlobalregistryTable(string alias) : base("globalregistry", alias)
        {
            RegistryID = new TableColumn(this, "RegistryID");
            PrimaryKey = RegistryID;
            AutoIncrement = true;
            aName = new TableColumn(this, "aName");
            aValue = new TableColumn(this, "aValue");
            eGroup = new TableColumn(this, "eGroup");
            UserID = new TableColumn(this, "UserID");
            DateTimeChanged = new TableColumn(this, "DateTimeChanged");
        }
    }
    /// <summary>
    /// Column set for "grobplanung", keyed by GrplID with AutoIncrement.
    /// </summary>
    public sealed class GrobplanungTable : Table
    {
        public readonly TableColumn GrplID;
        public readonly TableColumn AuftragID;
        public readonly TableColumn dateErstelltan;
        public readonly TableColumn dateVon;
        public readonly TableColumn dateBis;
        public readonly TableColumn eTyp;
        public readonly TableColumn dateGeandertan;
        public GrobplanungTable(string alias) : base("grobplanung", alias)
        {
            // Here the column strings are written in upper case, such as "GRPLID", while the
            // fields use mixed case. TableColumn receives only the strings.
            GrplID = new TableColumn(this, "GRPLID");
            PrimaryKey = GrplID;
            AutoIncrement = true;
            AuftragID = new TableColumn(this, "AUFTRAGID");
            dateErstelltan = new TableColumn(this, "DATEERSTELLTAN");
            dateVon = new TableColumn(this, "DATEVON");
            dateBis = new TableColumn(this, "DATEBIS");
            eTyp = new TableColumn(this, "ETYP");
            dateGeandertan = new TableColumn(this, "DATEGEANDERTAN");
        }
    }
    /// <summary>
    /// Column set for "grobplanungabhaengigepositionen", with two columns, PosID and TechposID.
    /// Unlike most tables in this document, its constructor does not set AutoIncrement.
    /// </summary>
    public sealed class GrobplanungabhaengigepositionenTable : Table
    {
        public readonly TableColumn PosID;
        public readonly TableColumn TechposID;
        public GrobplanungabhaengigepositionenTable(string alias) : base("grobplanungabhaengigepositionen", alias)
        {
            // PrimaryKey is assigned twice, first PosID and then TechposID. What the base keeps
            // from the two assignments depends on how Table handles PrimaryKey.
            PosID = new TableColumn(this, "POSID");
            PrimaryKey = PosID;
            TechposID = new TableColumn(this, "TECHPOSID");
            PrimaryKey = TechposID;
        }
    }
    /// <summary>
    /// Column set for "grobplanungpositionen", keyed by PosID with AutoIncrement. PosID and
    /// TechposID use the same strings, "POSID" and "TECHPOSID", as in
    /// GrobplanungabhaengigepositionenTable.
    /// </summary>
    public sealed class GrobplanungpositionenTable : Table
    {
        public readonly TableColumn PosID;
        public readonly TableColumn Posnr;
        public readonly TableColumn GrplID;
        public readonly TableColumn dateStart;
        public readonly TableColumn dateEnde;
        public readonly TableColumn dateRzende;
        public readonly TableColumn dateDzstart;
        public readonly TableColumn TechposID;
        public readonly TableColumn TechPosKomponentenID;
        public GrobplanungpositionenTable(string alias) : base("grobplanungpositionen", alias)
        {
            PosID = new TableColumn(this, "POSID");
            PrimaryKey = PosID;
            AutoIncrement = true;
            Posnr = new TableColumn(this, "POSNR");
            GrplID = new TableColumn(this, "GRPLID");
            dateStart = new TableColumn(this, "DATESTART");
            dateEnde = new TableColumn(this, "DATEENDE");
            dateRzende = new TableColumn(this, "DATERZENDE");
            dateDzstart = new TableColumn(this, "DATEDZSTART");
            TechposID = new TableColumn(this, "TECHPOSID");
            // Unlike the upper-case names before it, this string is "techPosKomponentenID" in
            // lower camel case.
            TechPosKomponentenID = new TableColumn(this, "techPosKomponentenID");
        }
    }
    /// <summary>
    /// Column set for "grobplanungressourcen", keyed by GrplreID with AutoIncrement. GrplposID
    /// holds a separate string, "GRPLPOSID", rather than the "POSID" used by the positions tables.
    /// </summary>
    public sealed class GrobplanungressourcenTable : Table
    {
        public readonly TableColumn GrplreID;
        public readonly TableColumn bEzeichnung;
        public readonly TableColumn Nummer;
        public readonly TableColumn dateVon;
        public readonly TableColumn dateBis;
        public readonly TableColumn GrplposID;
        public readonly TableColumn RessourcenID;
        public GrobplanungressourcenTable(string alias) : base("grobplanungressourcen", alias)
        {
            GrplreID = new TableColumn(this, "GRPLREID");
            PrimaryKey = GrplreID;
            AutoIncrement = true;
            bEzeichnung = new TableColumn(this, "BEZEICHNUNG");
            Nummer = new TableColumn(this, "NUMMER");
            dateVon = new TableColumn(this, "DATEVON");
            dateBis = new TableColumn(this, "DATEBIS");
            GrplposID = new TableColumn(this, "GRPLPOSID");
            // Unlike the upper-case strings above, this one is passed as "RessourcenID".
            RessourcenID = new TableColumn(this, "RessourcenID");
        }
    }
    /// <summary>
    /// Column set for "grobplanungressourcenunterbrechungen", keyed by GrplreunID. GrplreID here
    /// uses the same "GRPLREID" string as GrobplanungressourcenTable's key, but in this table it is
    /// a plain column.
    /// </summary>
    public sealed class GrobplanungressourcenunterbrechungenTable : Table
    {
        public readonly TableColumn GrplreunID;
        public readonly TableColumn GrplreID;
        public readonly TableColumn dateVon;
        public readonly TableColumn dateBis;
        public GrobplanungressourcenunterbrechungenTable(string alias) : base("grobplanungressourcenunterbrechungen", alias)
        {
            GrplreunID = new TableColumn(this, "GRPLREUNID");
            PrimaryKey = GrplreunID;
            AutoIncrement = true;
            GrplreID = new TableColumn(this, "GRPLREID");
            dateVon = new TableColumn(this, "DATEVON");
            dateBis = new TableColumn(this, "DATEBIS");
        }
    }
    /// <summary>
    /// Column set for "grobplanungunterbrechungen", keyed by UnterbrID with AutoIncrement. PosID is
    /// a plain column here, passed as "POSID".
    /// </summary>
    public sealed class GrobplanungunterbrechungenTable : Table
    {
        public readonly TableColumn UnterbrID;
        public readonly TableColumn PosID;
        public readonly TableColumn dateStart;
        public readonly TableColumn dateEnde;
        public GrobplanungunterbrechungenTable(string alias) : base("grobplanungunterbrechungen", alias)
        {
            UnterbrID = new TableColumn(this, "UNTERBRID");
            PrimaryKey = UnterbrID;
            AutoIncrement = true;
            PosID = new TableColumn(this, "POSID");
            dateStart = new TableColumn(this, "DATESTART");
            dateEnde = new TableColumn(this, "DATEENDE");
        }
    }
    /// <summary>
    /// Column set for "grobterminierungposition", keyed by GtPositionID with AutoIncrement.
    /// </summary>
    public sealed class GrobterminierungpositionTable : Table
    {
        public readonly TableColumn GtPositionID;
        public readonly TableColumn DateStart;
        public readonly TableColumn DateEnde;
        public readonly TableColumn Fapid;
        public readonly TableColumn ArbeitsgangID;
        public readonly TableColumn AuftragID;
        public readonly TableColumn fpDauer;
        public readonly TableColumn fpDauerWE;
        public GrobterminierungpositionTable(string alias) : base("grobterminierungposition", alias)
        {
            // Three strings differ from their field names only in casing: "gtPositionID", "fapid"
            // and "auftragID". Keep these strings as they are when renaming the fields.
            GtPositionID = new TableColumn(this, "gtPositionID");
            PrimaryKey = GtPositionID;
            AutoIncrement = true;
            DateStart = new TableColumn(this, "DateStart");
            DateEnde = new TableColumn(this, "DateEnde");
            Fapid = new TableColumn(this, "fapid");
            ArbeitsgangID = new TableColumn(this, "ArbeitsgangID");
            AuftragID = new TableColumn(this, "auftragID");
            fpDauer = new TableColumn(this, "fpDauer");
            fpDauerWE = new TableColumn(this, "fpDauerWE");
        }
    }
    /// <summary>
    /// Column set for "guv", with only two columns. This constructor assigns neither PrimaryKey nor
    /// AutoIncrement, so both keep whatever values Table gives them when unset.
    /// </summary>
    public sealed class GuvTable : Table
    {
        public readonly TableColumn aBezeichnung;
        public readonly TableColumn fpBetrag;
        public GuvTable(string alias) : base("guv", alias)
        {
            aBezeichnung = new TableColumn(this, "aBezeichnung");
            fpBetrag = new TableColumn(this, "fpBetrag");
        }
    }
    /// <summary>
    /// Column set for "guvpositionen", keyed by GuVPositionID with AutoIncrement. The numbered
    /// GruppeID1 to GruppeID5 and fpWert1 to fpWert2 are each a separate field, each with its own
    /// constructor assignment.
    /// </summary>
    public sealed class GuvpositionenTable : Table
    {
        public readonly TableColumn GuVPositionID;
        public readonly TableColumn aBezeichnung;
        public readonly TableColumn GuVPosition;
        public readonly TableColumn aDetailliert;
        public readonly TableColumn aGuVZeile;
        public readonly TableColumn GruppeID1;
        public readonly TableColumn GruppeID2;
        public readonly TableColumn GruppeID3;
        public readonly TableColumn GruppeID4;
        public readonly TableColumn GruppeID5;
        public readonly TableColumn fpWert1;
        public readonly TableColumn fpWert2;
        public readonly TableColumn VersionHash;
        public GuvpositionenTable(string alias) : base("guvpositionen", alias)
        {
            GuVPositionID = new TableColumn(this, "GuVPositionID");
            PrimaryKey = GuVPositionID;
            AutoIncrement = true;
            aBezeichnung = new TableColumn(this, "aBezeichnung");
            GuVPosition = new TableColumn(this, "GuVPosition");
            aDetailliert = new TableColumn(this, "aDetailliert");
            aGuVZeile = new TableColumn(this, "aGuVZeile");
            GruppeID1 = new TableColumn(this, "GruppeID1");
            GruppeID2 = new TableColumn(this, "GruppeID2");
            GruppeID3 = new TableColumn(this, "GruppeID3");
            GruppeID4 = new TableColumn(this, "GruppeID4");
            GruppeID5 = new TableColumn(this, "GruppeID5");
            fpWert1 = new TableColumn(this, "fpWert1");
            fpWert2 = new TableColumn(this, "fpWert2");
            VersionHash = new TableColumn(this, "VersionHash");
        }
    }
    /// <summary>
    /// Column set for "handy". HandyID becomes the key but AutoIncrement is not set.
    /// </summary>
    public sealed class HandyTable : Table
    {
        public readonly TableColumn aVorwahl;
        public readonly TableColumn HandyID;
        public HandyTable(string alias) : base("handy", alias)
        {
            aVorwahl = new TableColumn(this, "aVorwahl");
            // The key column can be built after another column, as here after aVorwahl. The only
            // ordering need is that HandyID exists before PrimaryKey is given it.
            HandyID = new TableColumn(this, "HandyID");
            PrimaryKey = HandyID;
        }
    }
    /// <summary>
    /// Column set for "history", keyed by HistoryID with AutoIncrement. The other five columns are
    /// passed to TableColumn without any key role.
    /// </summary>
    public sealed class HistoryTable : Table
    {
        public readonly TableColumn HistoryID;
        public readonly TableColumn UserID;
        public readonly TableColumn dateZeit;
        public readonly TableColumn eStatus;
        public readonly TableColumn aFeld;
        public readonly TableColumn aWert;
        public HistoryTable(string alias) : base("history", alias)
        {
            HistoryID = new TableColumn(this, "HistoryID");
            PrimaryKey = HistoryID;
            AutoIncrement = true;
            UserID = new TableColumn(this, "UserID");
            dateZeit = new TableColumn(this, "dateZeit");
            eStatus = new TableColumn(this, "eStatus");
            aFeld = new TableColumn(this, "aFeld");
            aWert = new TableColumn(this, "aWert");
        }
    }
    /// <summary>
    /// Column set for "importexportpfad", keyed by ImportExportPfadID with AutoIncrement.
    /// </summary>
    public sealed class ImportexportpfadTable : Table
    {
        public readonly TableColumn ImportExportPfadID;
        public readonly TableColumn ePfadTyp;
        public readonly TableColumn aPfad;
        public readonly TableColumn aBezeichnung;
        public ImportexportpfadTable(string alias) : base("importexportpfad", alias)
        {
            ImportExportPfadID = new TableColumn(this, "ImportExportPfadID");
            PrimaryKey = ImportExportPfadID;
            AutoIncrement = true;
            ePfadTyp = new TableColumn(this, "ePfadTyp");
            aPfad = new TableColumn(this, "aPfad");
            aBezeichnung = new TableColumn(this, "aBezeichnung");
        }
    }
    /// <summary>
    /// Column set for "importiertedateien", with just a key and a single aDateiname column.
    /// </summary>
    public sealed class ImportiertedateienTable : Table
    {
        public readonly TableColumn ImportierteDateienID;
        public readonly TableColumn aDateiname;
        public ImportiertedateienTable(string alias) : base("importiertedateien", alias)
        {
            ImportierteDateienID = new TableColumn(this, "ImportierteDateienID");
            PrimaryKey = ImportierteDateienID;
            AutoIncrement = true;
            aDateiname = new TableColumn(this, "aDateiname");
        }
    }
    /// <summary>
    /// Column set for "importsperre", keyed by ImportSperreID with AutoIncrement. MandConnID is a
    /// plain column here.
    /// </summary>
    public sealed class ImportsperreTable : Table
    {
        public readonly TableColumn ImportSperreID;
        public readonly TableColumn aDateiPfad;
        public readonly TableColumn MandConnID;
        public ImportsperreTable(string alias) : base("importsperre", alias)
        {
            ImportSperreID = new TableColumn(this, "ImportSperreID");
            PrimaryKey = ImportSperreID;
            AutoIncrement = true;
            aDateiPfad = new TableColumn(this, "aDateiPfad");
            MandConnID = new TableColumn(this, "MandConnID");
        }
    }
    /// <summary>
    /// Column set for "intrastatgeschaftsart", keyed by IntraGeschArtID with AutoIncrement.
    /// GeschArtNr is a separate plain column, not the key.
    /// </summary>
    public sealed class IntrastatgeschaftsartTable : Table
    {
        public readonly TableColumn IntraGeschArtID;
        public readonly TableColumn GeschArtNr;
        public readonly TableColumn aGeschArtBeschreibung;
        public IntrastatgeschaftsartTable(string alias) : base("intrastatgeschaftsart", alias)
        {
            IntraGeschArtID = new TableColumn(this, "IntraGeschArtID");
            PrimaryKey = IntraGeschArtID;
            AutoIncrement = true;
            GeschArtNr = new TableColumn(this, "GeschArtNr");
            aGeschArtBeschreibung = new TableColumn(this, "aGeschArtBeschreibung");
        }
    }
    /// <summary>
    /// Column set for "intrastatmasseinheit", holding a key and aBez. The aBez string matches the
    /// one in GlobaleoptionenTable, but the TableColumn object belongs to this table.
    /// </summary>
    public sealed class IntrastatmasseinheitTable : Table
    {
        public readonly TableColumn IntrastatMassEinheitID;
        public readonly TableColumn aBez;
        public IntrastatmasseinheitTable(string alias) : base("intrastatmasseinheit", alias)
        {
            IntrastatMassEinheitID = new TableColumn(this, "IntrastatMassEinheitID");
            PrimaryKey = IntrastatMassEinheitID;
            AutoIncrement = true;
            aBez = new TableColumn(this, "aBez");
        }
    }
    /// <summary>
    /// Column set for "intrastatmeldungen", keyed by IntraMeldungsID with AutoIncrement. Like
    /// GlobaleoptionenTable and GuvpositionenTable, it includes a VersionHash column passed as
    /// "VersionHash".
    /// </summary>
    public sealed class IntrastatmeldungenTable : Table
    {
        public readonly TableColumn IntraMeldungsID;
        public readonly TableColumn Datum;
        public readonly TableColumn aBemerkungen;
        public readonly TableColumn bAbgeschlossen;
        public readonly TableColumn dateMeldungVon;
        public readonly TableColumn dateMeldungBis;
        public readonly TableColumn VersionHash;
        public IntrastatmeldungenTable(string alias) : base("intrastatmeldungen", alias)
        {
            IntraMeldungsID = new TableColumn(this, "IntraMeldungsID");
            PrimaryKey = IntraMeldungsID;
            AutoIncrement = true;
            Datum = new TableColumn(this, "Datum");
            aBemerkungen = new TableColumn(this, "aBemerkungen");
            bAbgeschlossen = new TableColumn(this, "bAbgeschlossen");
            dateMeldungVon = new TableColumn(this, "dateMeldungVon");
            dateMeldungBis = new TableColumn(this, "dateMeldungBis");
            VersionHash = new TableColumn(this, "VersionHash");
        }
    }
}
