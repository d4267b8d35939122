/*
 * Describes the finanzaemter table as readonly TableColumn fields, each built in the constructor
 * with this table as owner and the database column name as a string. Unlike in the neighbouring
 * tables, the C# field names differ from the stored names: underscores are dropped and casing
 * changes, so BUFANr stands for BUFA_Nr and Url for URL. FinanzamtID, near the end of the column
 * list, is the auto-increment primary key. Two bank-account groups exist side by side, one
 * numbered 1 and one suffixed Oertlich, each with BLZ, account number, bank name, IBAN, BIC and
 * account-holder BUFA_Nr columns.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema 
{
    public sealed class FinanzaemterTable : Table 
    {
        public readonly TableColumn BUFANr;
        public readonly TableColumn Finanzamtsname;
        public readonly TableColumn ErgaenzungFAName;
        public readonly TableColumn Strasse;
        public readonly TableColumn Plz;
        public readonly TableColumn Ort;
        public readonly TableColumn Telefon;
        public readonly TableColumn Fax;
        public readonly TableColumn PLZGrosskunden;
        public readonly TableColumn PLZPostfach;
        public readonly TableColumn PostfachNr;
        public readonly TableColumn bLz1;
        public readonly TableColumn Kontonummer1;
        public readonly TableColumn Bankbezeichnung1;
        public readonly TableColumn Iban1;
        public readonly TableColumn bIc1;
        public readonly TableColumn Kontoinhaber1BUFANr;
        public readonly TableColumn BLZOertlich;
        public readonly TableColumn KontonummerOertlich;
        public readonly TableColumn BankbezeichnungOertlich;
        public readonly TableColumn IBANOertlich;
        public readonly TableColumn BICOertlich;
        public readonly TableColumn KontoinhaberOertlichBUFANr;
        public readonly TableColumn Oeffnungszeiten;
        public readonly TableColumn EMAILAdresse;
        public readonly TableColumn EMAILAdresseNeuerDS;
        public readonly TableColumn Url;
        public readonly TableColumn URLNeuerDS;
        public readonly TableColumn Bemerkung;
        public readonly TableColumn HauptstelleBUFANr;
        public readonly TableColumn HauptstelleAussenstellen;
        public readonly TableColumn FinanzamtID;
        public readonly TableColumn LandID;
        public readonly TableColumn VersionHash;
        public readonly TableColumn bSystem;


        public FinanzaemterTable(string alias)
            : base("finanzaemter", alias) {
                // When renaming a field, keep the string unchanged; the string, not the field
                // name, is the name handed to TableColumn.
                BUFANr = new TableColumn(this, "BUFA_Nr");
                Finanzamtsname = new TableColumn(this, "Finanzamtsname");
                ErgaenzungFAName = new TableColumn(this, "Ergaenzung_FAName");
                Strasse = new TableColumn(this, "Strasse");
                Plz = new TableColumn(this, "PLZ");
                Ort = new TableColumn(this, "Ort");
                Telefon = new TableColumn(this, "Telefon");
                Fax = new TableColumn(this, "FAX");
                PLZGrosskunden = new TableColumn(this, "PLZ_Grosskunden");
                PLZPostfach = new TableColumn(this, "PLZ_Postfach");
                PostfachNr = new TableColumn(this, "Postfach_Nr");
                // Casing here differs even from the parallel Oertlich fields: bLz1 and bIc1 versus
                // BLZOertlich and BICOertlich, although all four map to upper-case BLZ and BIC
                // names.
                bLz1 = new TableColumn(this, "BLZ_1");
                Kontonummer1 = new TableColumn(this, "Kontonummer_1");
                Bankbezeichnung1 = new TableColumn(this, "Bankbezeichnung_1");
                Iban1 = new TableColumn(this, "IBAN_1");
                bIc1 = new TableColumn(this, "BIC_1");
                // Uses the same BUFA_Nr suffix as the first column, as do the Oertlich
                // account-holder and Hauptstelle columns.
                Kontoinhaber1BUFANr = new TableColumn(this, "Kontoinhaber_1_BUFA_Nr");
                BLZOertlich = new TableColumn(this, "BLZ_oertlich");
                KontonummerOertlich = new TableColumn(this, "Kontonummer_oertlich");
                BankbezeichnungOertlich = new TableColumn(this, "Bankbezeichnung_oertlich");
                IBANOertlich = new TableColumn(this, "IBAN_oertlich");
                BICOertlich = new TableColumn(this, "BIC_oertlich");
                KontoinhaberOertlichBUFANr = new TableColumn(this, "Kontoinhaber_oertlich_BUFA_Nr");
                Oeffnungszeiten = new TableColumn(this, "Oeffnungszeiten");
                EMAILAdresse = new TableColumn(this, "EMAIL_Adresse");
                EMAILAdresseNeuerDS = new TableColumn(this, "EMAIL_Adresse_neuerDS");
                Url = new TableColumn(this, "URL");
                URLNeuerDS = new TableColumn(this, "URL_neuerDS");
                Bemerkung = new TableColumn(this, "Bemerkung");
                HauptstelleBUFANr = new TableColumn(this, "Hauptstelle_BUFA_Nr");
                HauptstelleAussenstellen = new TableColumn(this, "Hauptstelle_Aussenstellen");
                FinanzamtID = new TableColumn(this, "FinanzamtID");
                // The key column is built late in the list, so PrimaryKey is set only here,
                // immediately after its construction; moving this line higher would assign null.
                PrimaryKey = FinanzamtID;
                AutoIncrement = true;
                LandID = new TableColumn(this, "LandID");
                VersionHash = new TableColumn(this, "VersionHash");
                bSystem = new TableColumn(this, "bSystem");

            }
    }
}
