/*
 * Maps the zahlungsposition table, one row per payment line linked by ZahlungID, to public
 * readonly TableColumn fields. The constructor hands the table name and the caller's alias to the
 * base Table, assigns ZahlungspositionID as PrimaryKey with AutoIncrement switched on, and then
 * creates every other column bound to this instance. The fields are set only here, so renaming a
 * database column means changing the string literal in the matching line, not the field name.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    // ReSharper disable once InconsistentNaming
    public sealed class ZahlungspositionTable : Table
    {
        public readonly TableColumn ZahlungspositionID;
        public readonly TableColumn ZahlungID;
        public readonly TableColumn fpBetrag, aVerwZweck1, aVerwZweck2, aVerwZweck3, aVerwZweck4;
        public readonly TableColumn Kontonummer, bLz;
        public readonly TableColumn aFirmenname2;
        public readonly TableColumn aFirmenname, aKundenNummer, aOrt, fpSkonto, fpOPBetrag;
        public readonly TableColumn aIBAN, aSWIFT, aFirmenname3;

        public ZahlungspositionTable(string alias) : base("zahlungsposition", alias)
        {
            ZahlungspositionID = new TableColumn(this, "ZahlungspositionID");
            PrimaryKey = ZahlungspositionID;
            // Set right after PrimaryKey so that both settings are in place on the base Table
            // before the remaining columns are created.
            AutoIncrement = true;

            ZahlungID = new TableColumn(this, "ZahlungID");
            fpBetrag = new TableColumn(this, "fpBetrag");
            aVerwZweck1 = new TableColumn(this, "aVerwZweck1");
            aVerwZweck2 = new TableColumn(this, "aVerwZweck2");
            aVerwZweck3 = new TableColumn(this, "aVerwZweck3");
            aVerwZweck4 = new TableColumn(this, "aVerwZweck4");
            Kontonummer = new TableColumn(this, "Kontonummer");
            // The field is named bLz but the column string is "BLZ"; code that builds SQL uses
            // this string, so the field name must not be used as the column name.
            bLz = new TableColumn(this, "BLZ");
            aFirmenname2 = new TableColumn(this, "aFirmenname2");
            aFirmenname = new TableColumn(this, "aFirmenname");
            aKundenNummer = new TableColumn(this, "aKundenNummer");
            aOrt = new TableColumn(this, "aOrt");
            fpSkonto = new TableColumn(this, "fpSkonto");
            fpOPBetrag = new TableColumn(this, "fpOPBetrag");
            aIBAN = new TableColumn(this, "aIBAN");
            aSWIFT = new TableColumn(this, "aSWIFT");
            aFirmenname3 = new TableColumn(this, "aFirmenname3");
        }
    }
}
