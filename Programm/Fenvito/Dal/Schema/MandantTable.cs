/*
 * Maps the mandant table to 16 columns. MandID is created first and registered as the PrimaryKey
 * with AutoIncrement. AnschriftID, SprachID and WaehrungID are plain columns with no key role
 * here, and the rest are ordinary columns whose values this class never reads or checks.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle mandant (eine Zeile: die Firmendaten des Mandanten).
    /// </summary>
    public sealed class MandantTable : Table
    {
        public readonly TableColumn MandID;
        public readonly TableColumn aFirm1;
        public readonly TableColumn aFirm2;
        public readonly TableColumn aFirmenkurzbez;
        /// <summary>
        /// AnschriftID has the same column name as in EinkaufbelegTable and KundenTable; the class
        /// links none of them.
        /// </summary>
        public readonly TableColumn AnschriftID;
        public readonly TableColumn aVorwahl;
        public readonly TableColumn aTelefon;
        public readonly TableColumn aFax;
        public readonly TableColumn aEmail;
        public readonly TableColumn aWeb;
        public readonly TableColumn aSteuerNr;
        public readonly TableColumn aUmstID;
        public readonly TableColumn aHandelsregister;
        /// <summary>
        /// SprachID has the same name as a column of MandantenspracheTable, where it is not that
        /// table's key either.
        /// </summary>
        public readonly TableColumn SprachID;
        public readonly TableColumn WaehrungID;
        /// <summary>
        /// aZephirVersion is an ordinary column; this class neither reads nor compares its value.
        /// </summary>
        public readonly TableColumn aZephirVersion;

        /// <summary>
        /// The key is assigned right after MandID is created, so PrimaryKey never holds a null
        /// field.
        /// </summary>
        public MandantTable(string alias) : base("mandant", alias)
        {
            MandID = new TableColumn(this, "MandID");
            PrimaryKey = MandID;
            AutoIncrement = true;
            aFirm1 = new TableColumn(this, "aFirm1");
            aFirm2 = new TableColumn(this, "aFirm2");
            aFirmenkurzbez = new TableColumn(this, "aFirmenkurzbez");
            AnschriftID = new TableColumn(this, "AnschriftID");
            aVorwahl = new TableColumn(this, "aVorwahl");
            aTelefon = new TableColumn(this, "aTelefon");
            aFax = new TableColumn(this, "aFax");
            aEmail = new TableColumn(this, "aEmail");
            aWeb = new TableColumn(this, "aWeb");
            aSteuerNr = new TableColumn(this, "aSteuerNr");
            aUmstID = new TableColumn(this, "aUmstID");
            aHandelsregister = new TableColumn(this, "aHandelsregister");
            SprachID = new TableColumn(this, "SprachID");
            WaehrungID = new TableColumn(this, "WaehrungID");
            aZephirVersion = new TableColumn(this, "aZephirVersion");
        }
    }
}
