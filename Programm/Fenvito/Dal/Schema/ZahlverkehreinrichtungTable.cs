/*
 * Maps the zahlverkehreinrichtung table to public readonly TableColumn fields. The constructor
 * passes the table name and the caller's alias to the base Table, assigns ZVEinrichtungID as
 * PrimaryKey and sets AutoIncrement, then creates the remaining columns in declaration order.
 * Every column is built with this instance as owner, so two instances with different aliases hold
 * separate column objects and can appear side by side in one query.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    // ReSharper disable once InconsistentNaming
    public sealed class ZahlverkehreinrichtungTable : Table
    {
        public readonly TableColumn ZVEinrichtungID;
        public readonly TableColumn eZahlvorschlag, bSkontoabzug, Zahlrhythmus, Vorlauftage, bOPzusammenfassen;
        public readonly TableColumn bVZwKundenNr, bVZweckAutomatisch, bVZwBelegNr, bVZwBelegDatum;
        public readonly TableColumn bVZwBetrag, bVZwSkonto, bAWVMeldung;
        public readonly TableColumn fpAWVMeldegrenze, WaehrungID, Bundeslandnummer;
        public readonly TableColumn Firmennummer;
        public readonly TableColumn VersionHash;

        public ZahlverkehreinrichtungTable(string alias) : base("zahlverkehreinrichtung", alias)
        {
            ZVEinrichtungID = new TableColumn(this, "ZVEinrichtungID");
            PrimaryKey = ZVEinrichtungID;
            // Like ZahlungspositionTable, this table sets AutoIncrement right after choosing the
            // key column, before the other columns are created.
            AutoIncrement = true;

            eZahlvorschlag = new TableColumn(this, "eZahlvorschlag");
            bSkontoabzug = new TableColumn(this, "bSkontoabzug");
            Zahlrhythmus = new TableColumn(this, "Zahlrhythmus");
            Vorlauftage = new TableColumn(this, "Vorlauftage");
            bOPzusammenfassen = new TableColumn(this, "bOPzusammenfassen");
            bVZwKundenNr = new TableColumn(this, "bVZwKundenNr");
            bVZweckAutomatisch = new TableColumn(this, "bVZweckAutomatisch");
            bVZwBelegNr = new TableColumn(this, "bVZwBelegNr");
            bVZwBelegDatum = new TableColumn(this, "bVZwBelegDatum");
            bVZwBetrag = new TableColumn(this, "bVZwBetrag");
            bVZwSkonto = new TableColumn(this, "bVZwSkonto");
            bAWVMeldung = new TableColumn(this, "bAWVMeldung");
            // fpAWVMeldegrenze is declared together with WaehrungID and Bundeslandnummer, but each
            // still gets its own TableColumn here.
            fpAWVMeldegrenze = new TableColumn(this, "fpAWVMeldegrenze");
            WaehrungID = new TableColumn(this, "WaehrungID");
            Bundeslandnummer = new TableColumn(this, "Bundeslandnummer");
            Firmennummer = new TableColumn(this, "Firmennummer");
            // VersionHash is the last column created and matches the spelling used in
            // ZahlungsbedingungenTable.
            VersionHash = new TableColumn(this, "VersionHash");
        }
    }
}
