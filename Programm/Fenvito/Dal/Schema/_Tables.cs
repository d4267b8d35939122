using DatabaseLibrary;
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Strukturinformationen der Datenbank-Tabelle 'kalkulation'
    /// </summary>
    public sealed class KalkulationTable : Table
    {
        public readonly TableColumn KalkulationsID;
        public readonly TableColumn TechnologieID;
        public readonly TableColumn fpPersonalfaktor;
        public readonly TableColumn fpMaterialfaktor;
        public readonly TableColumn fpMaschinenfaktor;
        public readonly TableColumn fpFremdfaktor;
        public readonly TableColumn BearbeiterID;
        public readonly TableColumn dateLetzteKalk;
        public readonly TableColumn bDefault;
        public readonly TableColumn Nummer;
        public readonly TableColumn aBezeichnung;
        public readonly TableColumn VersionHash;
        public readonly TableColumn bAktuell;
        public readonly TableColumn dateZuletztInWawI;
        public readonly TableColumn Losgroesse;
        public readonly TableColumn LosgroesseWE;
        public readonly TableColumn xDruckoption;
        public readonly TableColumn KostenOptionen;
        public readonly TableColumn Staffelnummer;
        public readonly TableColumn LangTextID;
        public readonly TableColumn bMitTechnologiePreisenKalkulkuliert;

        /// <summary>
        /// Erstellt einen neuen Tabellenzugriff.
        /// </summary>
        /// <param name="alias">Mit dieser Option wird der standardgemäße mit tabellenname#tabellenart, in diesem Fall also kalkulation#kalkulation, belegte
        /// Alias-Bezeichnungsname überschrieben. Er kann beim Abfragen der Daten verwendet werden, um mehrere gleichtabellierte Ads in einer Query
        /// zu differenzieren.</param>
        public KalkulationTable(string alias) : base("kalkulation", alias)
        {
            // The string passed to TableColumn is the name used in generated SQL, and it need not
            // match the field's spelling or case. Here the field is KalkulationsID but the column
            // text is upper case. Renaming the field changes nothing in the database, while
            // editing the string changes what the queries address.
            KalkulationsID = new TableColumn(this, "KALKULATIONSID");
            // PrimaryKey is assigned only after KalkulationsID has been built. Before that line
            // the readonly field still holds null, so moving this assignment above the column
            // construction would leave the table without a key.
            PrimaryKey = KalkulationsID;
            AutoIncrement = true;
            TechnologieID = new TableColumn(this, "TechnologieID");
            // The four factor columns are written in upper case in the database strings, while the
            // fields use the fp prefix in lower case. The same applies to the key column above.
            fpPersonalfaktor = new TableColumn(this, "FPPERSONALFAKTOR");
            fpMaterialfaktor = new TableColumn(this, "FPMATERIALFAKTOR");
            fpMaschinenfaktor = new TableColumn(this, "FPMASCHINENFAKTOR");
            fpFremdfaktor = new TableColumn(this, "FPFREMDFAKTOR");
            BearbeiterID = new TableColumn(this, "BearbeiterID");
            dateLetzteKalk = new TableColumn(this, "dateLetzteKalk");
            bDefault = new TableColumn(this, "bDefault");
            Nummer = new TableColumn(this, "Nummer");
            aBezeichnung = new TableColumn(this, "aBezeichnung");
            VersionHash = new TableColumn(this, "VersionHash");
            bAktuell = new TableColumn(this, "bAktuell");
            dateZuletztInWawI = new TableColumn(this, "dateZuletztInWawI");
            // The field is LosgroesseWE, but the column text starts lower case ("losgroesseWE").
            // The same pattern applies to the line above. Keep the strings unchanged when renaming
            // the fields.
            Losgroesse = new TableColumn(this, "losgroesse");
            LosgroesseWE = new TableColumn(this, "losgroesseWE");
            xDruckoption = new TableColumn(this, "xDruckoption");
            KostenOptionen = new TableColumn(this, "KostenOptionen");
            Staffelnummer = new TableColumn(this, "Staffelnummer");
            LangTextID = new TableColumn(this, "LangTextID");
            // The column string repeats the field name letter for letter, including its spelling.
            // Any change to one without the other makes the query address a column that the table
            // does not have under that name.
            bMitTechnologiePreisenKalkulkuliert = new TableColumn(this, "bMitTechnologiePreisenKalkulkuliert");
        }
    }

    /// <summary>
    /// Strukturinformationen der Datenbank-Tabelle 'kalkulationsschema'
    /// </summary>
    public sealed class KalkulationsschemaTable : Table
    {
        public readonly TableColumn KalkulationsschemaID;
        public readonly TableColumn KalkulationsartID;
        public readonly TableColumn fpPL1Wert;
        public readonly TableColumn fpPL2Wert;
        public readonly TableColumn fpPL3Wert;
        public readonly TableColumn fpPL4Wert;
        public readonly TableColumn fpPL5Wert;
        public readonly TableColumn fpPL6Wert;
        public readonly TableColumn aBezeichnung;

        /// <summary>
        /// Erstellt einen neuen Tabellenzugriff.
        /// </summary>
        /// <param name="alias">Mit dieser Option wird der standardgemäße mit tabellenname#tabellenart, in diesem Fall also kalkulationsschema#kalkulationsschema, belegte
        /// Alias-Bezeichnungsname überschrieben. Er kann beim Abfragen der Daten verwendet werden, um mehrere gleichtabellierte Ads in einer Query
        /// zu differenzieren.</param>
        public KalkulationsschemaTable(string alias) : base("kalkulationsschema", alias)
        {
            KalkulationsschemaID = new TableColumn(this, "KalkulationsschemaID");
            PrimaryKey = KalkulationsschemaID;
            AutoIncrement = true;
            KalkulationsartID = new TableColumn(this, "KalkulationsartID");
            // These six value columns share one pattern, fpPL1Wert through fpPL6Wert. Adding a
            // seventh needs both a new readonly field and a matching line here.
            fpPL1Wert = new TableColumn(this, "fpPL1Wert");
            fpPL2Wert = new TableColumn(this, "fpPL2Wert");
            fpPL3Wert = new TableColumn(this, "fpPL3Wert");
            fpPL4Wert = new TableColumn(this, "fpPL4Wert");
            fpPL5Wert = new TableColumn(this, "fpPL5Wert");
            fpPL6Wert = new TableColumn(this, "fpPL6Wert");
            aBezeichnung = new TableColumn(this, "aBezeichnung");
        }
    }

    /// <summary>
    /// Strukturinformationen der Datenbank-Tabelle 'kassenbeleg'
    /// </summary>
    public sealed class KassenbelegTable : Table
    {
        public readonly TableColumn KassenbelegID;
        public readonly TableColumn KassenblattID;
        public readonly TableColumn Nummer;
        public readonly TableColumn dateBelegDatum;
        public readonly TableColumn fpEinnahmen;
        public readonly TableColumn fpAusgaben;
        public readonly TableColumn aBuchungstext;
        public readonly TableColumn aBelegNr1;
        public readonly TableColumn aBelegNr2;
        public readonly TableColumn GegenkontoID;
        public readonly TableColumn eGegenkontoTyp;
        public readonly TableColumn aGegenkontoNr;
        public readonly TableColumn KostenstelleID;
        public readonly TableColumn KostentraegerID;
        public readonly TableColumn SteuerschluesselID;
        public readonly TableColumn fpSteuerSatz;
        public readonly TableColumn fpSteuerBetrag;
        public readonly TableColumn bDatevAusgelagert;
        public readonly TableColumn DatevSteuerschluessel;
        public readonly TableColumn BearbeiterID;
        public readonly TableColumn VersionHash;
        public readonly TableColumn fpBestand;
        public readonly TableColumn bVerbucht;

        /// <summary>
        /// Erstellt einen neuen Tabellenzugriff.
        /// </summary>
        /// <param name="alias">Mit dieser Option wird der standardgemäße mit tabellenname#tabellenart, in diesem Fall also kassenbeleg#kassenbeleg, belegte
        /// Alias-Bezeichnungsname überschrieben. Er kann beim Abfragen der Daten verwendet werden, um mehrere gleichtabellierte Ads in einer Query
        /// zu differenzieren.</param>
        public KassenbelegTable(string alias) : base("kassenbeleg", alias)
        {
            KassenbelegID = new TableColumn(this, "KassenbelegID");
            PrimaryKey = KassenbelegID;
            // AutoIncrement is set directly after the key. It describes KassenbelegID, the only
            // key column, so insert code built on this table can leave that value to the database.
            AutoIncrement = true;
            // KassenblattID names the parent sheet of a voucher. The matching key is the column of
            // the same name in kassenblatt, so a join can compare the two by that name.
            KassenblattID = new TableColumn(this, "KassenblattID");
            Nummer = new TableColumn(this, "Nummer");
            dateBelegDatum = new TableColumn(this, "dateBelegDatum");
            fpEinnahmen = new TableColumn(this, "fpEinnahmen");
            fpAusgaben = new TableColumn(this, "fpAusgaben");
            aBuchungstext = new TableColumn(this, "aBuchungstext");
            aBelegNr1 = new TableColumn(this, "aBelegNr1");
            aBelegNr2 = new TableColumn(this, "aBelegNr2");
            GegenkontoID = new TableColumn(this, "GegenkontoID");
            eGegenkontoTyp = new TableColumn(this, "eGegenkontoTyp");
            aGegenkontoNr = new TableColumn(this, "aGegenkontoNr");
            KostenstelleID = new TableColumn(this, "KostenstelleID");
            KostentraegerID = new TableColumn(this, "KostentraegerID");
            SteuerschluesselID = new TableColumn(this, "SteuerschluesselID");
            fpSteuerSatz = new TableColumn(this, "fpSteuerSatz");
            fpSteuerBetrag = new TableColumn(this, "fpSteuerBetrag");
            bDatevAusgelagert = new TableColumn(this, "bDatevAusgelagert");
            DatevSteuerschluessel = new TableColumn(this, "DatevSteuerschluessel");
            BearbeiterID = new TableColumn(this, "BearbeiterID");
            // VersionHash appears in most tables here, under the same column text each time. Code
            // that compares it can use the same name for each of these tables.
            VersionHash = new TableColumn(this, "VersionHash");
            fpBestand = new TableColumn(this, "fpBestand");
            bVerbucht = new TableColumn(this, "bVerbucht");
        }
    }

    /// <summary>
    /// Strukturinformationen der Datenbank-Tabelle 'kassenblatt'
    /// </summary>
    public sealed class KassenblattTable : Table
    {
        public readonly TableColumn KassenblattID;
        public readonly TableColumn KassenbuchID;
        public readonly TableColumn Nummer;
        public readonly TableColumn aBezeichnung;
        public readonly TableColumn KontoID;
        public readonly TableColumn aKontoNr;
        public readonly TableColumn PeriodeID;
        public readonly TableColumn fpAnfangsbestand;
        public readonly TableColumn fpEndbestand;
        public readonly TableColumn aKommentar;
        public readonly TableColumn dateEroeffnet;
        public readonly TableColumn dateVerbucht;
        public readonly TableColumn bAbgeschlossen;
        public readonly TableColumn bVerbucht;
        public readonly TableColumn fpEinnahmeBetrag;
        public readonly TableColumn fpAusgabeBetrag;
        public readonly TableColumn GeoeffnetBearbeiterID;
        public readonly TableColumn VerbuchtBearbeiterID;
        public readonly TableColumn VersionHash;

        /// <summary>
        /// Erstellt einen neuen Tabellenzugriff.
        /// </summary>
        /// <param name="alias">Mit dieser Option wird der standardgemäße mit tabellenname#tabellenart, in diesem Fall also kassenblatt#kassenblatt, belegte
        /// Alias-Bezeichnungsname überschrieben. Er kann beim Abfragen der Daten verwendet werden, um mehrere gleichtabellierte Ads in einer Query
        /// zu differenzieren.</param>
        public KassenblattTable(string alias) : base("kassenblatt", alias)
        {
            KassenblattID = new TableColumn(this, "KassenblattID");
            PrimaryKey = KassenblattID;
            AutoIncrement = true;
            // KassenbuchID links a sheet to its cash book. It uses the same column text as the
            // primary key of kassenbuch.
            KassenbuchID = new TableColumn(this, "KassenbuchID");
            Nummer = new TableColumn(this, "Nummer");
            aBezeichnung = new TableColumn(this, "aBezeichnung");
            KontoID = new TableColumn(this, "KontoID");
            aKontoNr = new TableColumn(this, "aKontoNr");
            PeriodeID = new TableColumn(this, "PeriodeID");
            fpAnfangsbestand = new TableColumn(this, "fpAnfangsbestand");
            fpEndbestand = new TableColumn(this, "fpEndbestand");
            aKommentar = new TableColumn(this, "aKommentar");
            dateEroeffnet = new TableColumn(this, "dateEroeffnet");
            dateVerbucht = new TableColumn(this, "dateVerbucht");
            bAbgeschlossen = new TableColumn(this, "bAbgeschlossen");
            bVerbucht = new TableColumn(this, "bVerbucht");
            // The database column carries an underscore ("fpEinnahme_Betrag") that the field name
            // drops. Queries built from this field use the underscored name, so the string must
            // stay as written even though it differs from every other fp column in this class.
            fpEinnahmeBetrag = new TableColumn(this, "fpEinnahme_Betrag");
            fpAusgabeBetrag = new TableColumn(this, "fpAusgabe_Betrag");
            GeoeffnetBearbeiterID = new TableColumn(this, "GeoeffnetBearbeiterID");
            VerbuchtBearbeiterID = new TableColumn(this, "VerbuchtBearbeiterID");
            VersionHash = new TableColumn(this, "VersionHash");
        }
    }

    /// <summary>
    /// Strukturinformationen der Datenbank-Tabelle 'kassenbuch'
    /// </summary>
    public sealed class KassenbuchTable : Table
    {
        public readonly TableColumn KassenbuchID;
        public readonly TableColumn Nummer;
        public readonly TableColumn aBezeichnung;
        public readonly TableColumn KontoID;
        public readonly TableColumn JahrID;
        /// <summary>
        /// In this table the column is spelled "GegenKontoID" with a capital K, while kassenbeleg
        /// uses "GegenkontoID". The database strings keep that difference, so copying a column
        /// reference between the two classes needs the right spelling.
        /// </summary>
        public readonly TableColumn GegenKontoID;
        public readonly TableColumn eEinnahmeAusgabeTyp;
        public readonly TableColumn eGegenKontoTyp;
        public readonly TableColumn fpMaxbestand;
        public readonly TableColumn fpMinbestand;
        public readonly TableColumn fpAnfangsbestand;
        public readonly TableColumn fpEndbestand;
        public readonly TableColumn dateEroeffnet;
        public readonly TableColumn dateAbgeschlossen;
        public readonly TableColumn bAbgeschlossen;
        public readonly TableColumn fpEinnahmeBetrag;
        public readonly TableColumn fpAusgabeBetrag;
        public readonly TableColumn GeoeffnetUserID;
        public readonly TableColumn AbgeschlossenUserID;
        public readonly TableColumn VorlageBelegID;
        public readonly TableColumn VersionHash;

        /// <summary>
        /// Erstellt einen neuen Tabellenzugriff.
        /// </summary>
        /// <param name="alias">Mit dieser Option wird der standardgemäße mit tabellenname#tabellenart, in diesem Fall also kassenbuch#kassenbuch, belegte
        /// Alias-Bezeichnungsname überschrieben. Er kann beim Abfragen der Daten verwendet werden, um mehrere gleichtabellierte Ads in einer Query
        /// zu differenzieren.</param>
        public KassenbuchTable(string alias) : base("kassenbuch", alias)
        {
            KassenbuchID = new TableColumn(this, "KassenbuchID");
            PrimaryKey = KassenbuchID;
            AutoIncrement = true;
            Nummer = new TableColumn(this, "Nummer");
            aBezeichnung = new TableColumn(this, "aBezeichnung");
            KontoID = new TableColumn(this, "KontoID");
            JahrID = new TableColumn(this, "JahrID");
            GegenKontoID = new TableColumn(this, "GegenKontoID");
            eEinnahmeAusgabeTyp = new TableColumn(this, "eEinnahmeAusgabeTyp");
            eGegenKontoTyp = new TableColumn(this, "eGegenKontoTyp");
            fpMaxbestand = new TableColumn(this, "fpMaxbestand");
            fpMinbestand = new TableColumn(this, "fpMinbestand");
            fpAnfangsbestand = new TableColumn(this, "fpAnfangsbestand");
            fpEndbestand = new TableColumn(this, "fpEndbestand");
            dateEroeffnet = new TableColumn(this, "dateEroeffnet");
            dateAbgeschlossen = new TableColumn(this, "dateAbgeschlossen");
            bAbgeschlossen = new TableColumn(this, "bAbgeschlossen");
            // As in kassenblatt, the stored name has an underscore that the C# field does not.
            // Both tables use the same spelling, so a query spanning them can compare these
            // columns by name.
            fpEinnahmeBetrag = new TableColumn(this, "fpEinnahme_Betrag");
            fpAusgabeBetrag = new TableColumn(this, "fpAusgabe_Betrag");
            // The kassenbuch table records who opened and closed the book through UserID columns.
            // Its child kassenblatt records the same roles through BearbeiterID columns
            // (GeoeffnetBearbeiterID, VerbuchtBearbeiterID). The two pairs are different columns
            // and cannot be swapped when moving a query between the tables.
            GeoeffnetUserID = new TableColumn(this, "GeoeffnetUserID");
            AbgeschlossenUserID = new TableColumn(this, "AbgeschlossenUserID");
            VorlageBelegID = new TableColumn(this, "VorlageBelegID");
            VersionHash = new TableColumn(this, "VersionHash");
        }
    }

    /// <summary>
    /// Strukturinformationen der Datenbank-Tabelle 'kassenbuchuser'
    /// </summary>
    public sealed class KassenbuchuserTable : Table
    {
        public readonly TableColumn KassenbuchUserID;
        public readonly TableColumn KassenbuchID;
        public readonly TableColumn UserID;
        public readonly TableColumn VersionHash;

        /// <summary>
        /// Erstellt einen neuen Tabellenzugriff.
        /// </summary>
        /// <param name="alias">Mit dieser Option wird der standardgemäße mit tabellenname#tabellenart, in diesem Fall also kassenbuchuser#kassenbuchuser, belegte
        /// Alias-Bezeichnungsname überschrieben. Er kann beim Abfragen der Daten verwendet werden, um mehrere gleichtabellierte Ads in einer Query
        /// zu differenzieren.</param>
        public KassenbuchuserTable(string alias) : base("kassenbuchuser", alias)
        {
            KassenbuchUserID = new TableColumn(this, "KassenbuchUserID");
            // kassenbuchuser has its own generated key rather than a key made of KassenbuchID and
            // UserID. Nothing in this schema object prevents the same book and user pair from
            // appearing twice.
            PrimaryKey = KassenbuchUserID;
            AutoIncrement = true;
            // The column text matches the primary key string of kassenbuch, which is what lets a
            // join between the two tables work by that name.
            KassenbuchID = new TableColumn(this, "KassenbuchID");
            UserID = new TableColumn(this, "UserID");
            VersionHash = new TableColumn(this, "VersionHash");
        }
    }

    /// <summary>
    /// Strukturinformationen der Datenbank-Tabelle 'kategorien'
    /// </summary>
    public sealed class KategorienTable : Table
    {
        public readonly TableColumn KategorienID;
        public readonly TableColumn aBez;
        public readonly TableColumn Lft;
        public readonly TableColumn Rgt;
        public readonly TableColumn Root;
        public readonly TableColumn LieferantID;
        public readonly TableColumn aFullSubPath;

        /// <summary>
        /// Erstellt einen neuen Tabellenzugriff.
        /// </summary>
        /// <param name="alias">Mit dieser Option wird der standardgemäße mit tabellenname#tabellenart, in diesem Fall also kategorien#kategorien, belegte
        /// Alias-Bezeichnungsname überschrieben. Er kann beim Abfragen der Daten verwendet werden, um mehrere gleichtabellierte Ads in einer Query
        /// zu differenzieren.</param>
        public KategorienTable(string alias) : base("kategorien", alias)
        {
            KategorienID = new TableColumn(this, "KategorienID");
            PrimaryKey = KategorienID;
            AutoIncrement = true;
            aBez = new TableColumn(this, "aBez");
            // The C# fields are capitalised (Lft, Rgt, Root), but the column strings are all lower
            // case. Only the strings reach the database, so they must match the stored names
            // exactly.
            Lft = new TableColumn(this, "lft");
            Rgt = new TableColumn(this, "rgt");
            Root = new TableColumn(this, "root");
            LieferantID = new TableColumn(this, "LieferantID");
            aFullSubPath = new TableColumn(this, "aFullSubPath");
        }
    }

    /// <summary>
    /// Strukturinformationen der Datenbank-Tabelle 'kennzahlen'
    /// </summary>
    public sealed class KennzahlenTable : Table
    {
        public readonly TableColumn KzID;
        public readonly TableColumn KZNr;
        public readonly TableColumn aBezeichnung;
        public readonly TableColumn aDetailliert;
        public readonly TableColumn aText;
        public readonly TableColumn aOperand1;
        public readonly TableColumn aOperand2;
        public readonly TableColumn aOperand3;
        public readonly TableColumn aOperand4;
        public readonly TableColumn aTextENG;
        public readonly TableColumn aTextSPA;
        public readonly TableColumn aTextFRE;
        public readonly TableColumn eBearbeitungsstatus;

        /// <summary>
        /// Erstellt einen neuen Tabellenzugriff.
        /// </summary>
        /// <param name="alias">Mit dieser Option wird der standardgemäße mit tabellenname#tabellenart, in diesem Fall also kennzahlen#kennzahlen, belegte
        /// Alias-Bezeichnungsname überschrieben. Er kann beim Abfragen der Daten verwendet werden, um mehrere gleichtabellierte Ads in einer Query
        /// zu differenzieren.</param>
        public KennzahlenTable(string alias) : base("kennzahlen", alias)
        {
            // Unlike the other tables here, this constructor never sets AutoIncrement. Code that
            // inserts into kennzahlen cannot rely on this schema object to mark KZID as generated,
            // and must treat the key as an ordinary column.
            KzID = new TableColumn(this, "KZID");
            PrimaryKey = KzID;
            // KZNr is a separate column from the key KZID. Only KZID is declared as the primary
            // key.
            KZNr = new TableColumn(this, "KZNr");
            aBezeichnung = new TableColumn(this, "aBezeichnung");
            aDetailliert = new TableColumn(this, "aDetailliert");
            aText = new TableColumn(this, "aText");
            aOperand1 = new TableColumn(this, "aOperand1");
            aOperand2 = new TableColumn(this, "aOperand2");
            aOperand3 = new TableColumn(this, "aOperand3");
            aOperand4 = new TableColumn(this, "aOperand4");
            aTextENG = new TableColumn(this, "aTextENG");
            aTextSPA = new TableColumn(this, "aTextSPA");
            aTextFRE = new TableColumn(this, "aTextFRE");
            eBearbeitungsstatus = new TableColumn(this, "eBearbeitungsstatus");
        }
    }

    /// <summary>
    /// Strukturinformationen der Datenbank-Tabelle 'kennzahlen_bilder'
    /// </summary>
    public sealed class KennzahlenBilderTable : Table
    {
        public readonly TableColumn KennzahlenBildID;
        public readonly TableColumn KzID;
        public readonly TableColumn BlobBild;
        public readonly TableColumn BlobBildENG;
        public readonly TableColumn BlobBildSPA;
        public readonly TableColumn BlobBildFRE;

        /// <summary>
        /// Erstellt einen neuen Tabellenzugriff.
        /// </summary>
        /// <param name="alias">Mit dieser Option wird der standardgemäße mit tabellenname#tabellenart, in diesem Fall also kennzahlen_bilder#kennzahlen_bilder, belegte
        /// Alias-Bezeichnungsname überschrieben. Er kann beim Abfragen der Daten verwendet werden, um mehrere gleichtabellierte Ads in einer Query
        /// zu differenzieren.</param>
        public KennzahlenBilderTable(string alias) : base("kennzahlen_bilder", alias)
        {
            KennzahlenBildID = new TableColumn(this, "KennzahlenBildID");
            PrimaryKey = KennzahlenBildID;
            AutoIncrement = true;
            // The column text "KZID" matches the primary key text of kennzahlen, so a join between
            // the two tables compares KzID on both sides. The field here is spelled KzID, not
            // KZNr, which is a separate column in kennzahlen.
            KzID = new TableColumn(this, "KZID");
            // The four picture columns are stored with a lower-case "blob" prefix, while the
            // fields start with "Blob". The ENG/SPA/FRE suffixes line up with aTextENG, aTextSPA
            // and aTextFRE in kennzahlen, one picture per text language.
            BlobBild = new TableColumn(this, "blobBild");
            BlobBildENG = new TableColumn(this, "blobBildENG");
            BlobBildSPA = new TableColumn(this, "blobBildSPA");
            BlobBildFRE = new TableColumn(this, "blobBildFRE");
        }
    }
}
