/*
 * Maps the fahrzeugereignisse table to nine columns, with no PrimaryKey set. FahrzeugID has the
 * same name as FahrzeugTable's key, and the other eight are plain columns.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle fahrzeugereignisse.
    /// </summary>
    public sealed class FahrzeugereignisseTable : Table
    {
        public readonly TableColumn DatetimeDatum;
        public readonly TableColumn FahrzeugID;
        public readonly TableColumn aBearbeiterName;
        public readonly TableColumn aBearbeiterVorname;
        public readonly TableColumn aBelegNr;
        public readonly TableColumn aBezeichnung;
        public readonly TableColumn aTextfeld;
        /// <summary>
        /// fpKosten and fpUST are stored separately; this class computes no sum or rate from them.
        /// </summary>
        public readonly TableColumn fpKosten;
        public readonly TableColumn fpUST;

        /// <summary>
        /// No PrimaryKey or AutoIncrement is assigned here, so nothing in this constructor names a
        /// key for the table.
        /// </summary>
        public FahrzeugereignisseTable(string alias) : base("fahrzeugereignisse", alias)
        {
            DatetimeDatum = new TableColumn(this, "DatetimeDatum");
            FahrzeugID = new TableColumn(this, "FahrzeugID");
            aBearbeiterName = new TableColumn(this, "aBearbeiterName");
            aBearbeiterVorname = new TableColumn(this, "aBearbeiterVorname");
            aBelegNr = new TableColumn(this, "aBelegNr");
            aBezeichnung = new TableColumn(this, "aBezeichnung");
            aTextfeld = new TableColumn(this, "aTextfeld");
            fpKosten = new TableColumn(this, "fpKosten");
            fpUST = new TableColumn(this, "fpUST");
        }
    }
}
