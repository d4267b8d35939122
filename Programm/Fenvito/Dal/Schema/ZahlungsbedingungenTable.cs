/*
 * Maps the zahlungsbedingungen table to public readonly TableColumn fields. The constructor passes
 * the table name and the caller's alias to the base Table, makes ZBedID the PrimaryKey, then
 * creates one column object per remaining column. Because the fields are readonly, this
 * constructor is the only place they are set, and every instance holds its own column objects tied
 * to its own alias.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    // ReSharper disable once InconsistentNaming
    public sealed class ZahlungsbedingungenTable : Table
    {
        public readonly TableColumn ZBedID;
        public readonly TableColumn bHidden;
        public readonly TableColumn aMatchcode, NettoTage, SkontoTage, fpSkonto;
        public readonly TableColumn fpSkonto2, SkontoTage2;
        public readonly TableColumn aBeschreibung, TextID, aBezeichnung;
        public readonly TableColumn VersionHash, bFixTermine, bFolgemonat;

        /// <summary>
        /// AutoIncrement is not set here, unlike ZahlungspositionTable or
        /// ZahlverkehreinrichtungTable, so whatever the base Table does by default for it applies
        /// to ZBedID.
        /// </summary>
        public ZahlungsbedingungenTable(string alias) : base("zahlungsbedingungen", alias)
        {
            ZBedID = new TableColumn(this, "ZBedID");
            PrimaryKey = ZBedID;

            bHidden = new TableColumn(this, "bHidden");
            aMatchcode = new TableColumn(this, "aMatchcode");
            NettoTage = new TableColumn(this, "NettoTage");
            SkontoTage = new TableColumn(this, "SkontoTage");
            fpSkonto = new TableColumn(this, "fpSkonto");
            fpSkonto2 = new TableColumn(this, "fpSkonto2");
            SkontoTage2 = new TableColumn(this, "SkontoTage2");
            aBeschreibung = new TableColumn(this, "aBeschreibung");
            TextID = new TableColumn(this, "TextID");
            aBezeichnung = new TableColumn(this, "aBezeichnung");
            // The field and column spelling VersionHash matches ZahlverkehreinrichtungTable but
            // not the Versionhash column in ZephireinrichtungTable.
            VersionHash = new TableColumn(this, "VersionHash");
            bFixTermine = new TableColumn(this, "bFixTermine");
            bFolgemonat = new TableColumn(this, "bFolgemonat");
        }
    }
}
