/*
 * Maps the fahrtenbuch table to 17 readonly TableColumn fields, each owned by this instance and
 * named by its constructor string. Unlike the keyed tables in this schema, the constructor assigns
 * no PrimaryKey and leaves AutoIncrement alone, so this class names no key column for fahrtenbuch.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle fahrtenbuch.
    /// </summary>
    public sealed class FahrtenbuchTable : Table
    {
        public readonly TableColumn DatetimeAbfahrt;
        public readonly TableColumn DatetimeAnkunft;
        /// <summary>
        /// FahrzeugID has the same column name as the key of FahrzeugTable and the FahrzeugID
        /// column of FahrzeugereignisseTable.
        /// </summary>
        public readonly TableColumn FahrzeugID;
        public readonly TableColumn LeihArbID;
        public readonly TableColumn NutzungsID;
        public readonly TableColumn PersID;
        public readonly TableColumn aBemerkungen;
        public readonly TableColumn aFahrerName;
        public readonly TableColumn aFahrerVorname;
        public readonly TableColumn aNachOrt;
        public readonly TableColumn aNutzung;
        public readonly TableColumn aVonOrt;
        public readonly TableColumn bStorniert;
        public readonly TableColumn bVerbucht;
        public readonly TableColumn fpEntfernung;
        /// <summary>
        /// fpKmStandAnfang, fpKmStandEnde and fpEntfernung are three stored columns; this class
        /// derives none of them from the others.
        /// </summary>
        public readonly TableColumn fpKmStandAnfang;
        public readonly TableColumn fpKmStandEnde;

        /// <summary>
        /// Only the alias varies between instances; the table name is always "fahrtenbuch", and
        /// every column is created for this instance.
        /// </summary>
        public FahrtenbuchTable(string alias) : base("fahrtenbuch", alias)
        {
            DatetimeAbfahrt = new TableColumn(this, "DatetimeAbfahrt");
            DatetimeAnkunft = new TableColumn(this, "DatetimeAnkunft");
            FahrzeugID = new TableColumn(this, "FahrzeugID");
            LeihArbID = new TableColumn(this, "LeihArbID");
            NutzungsID = new TableColumn(this, "NutzungsID");
            PersID = new TableColumn(this, "PersID");
            aBemerkungen = new TableColumn(this, "aBemerkungen");
            aFahrerName = new TableColumn(this, "aFahrerName");
            aFahrerVorname = new TableColumn(this, "aFahrerVorname");
            aNachOrt = new TableColumn(this, "aNachOrt");
            aNutzung = new TableColumn(this, "aNutzung");
            aVonOrt = new TableColumn(this, "aVonOrt");
            // bStorniert and bVerbucht are independent columns; nothing here stops a row from
            // having both set.
            bStorniert = new TableColumn(this, "bStorniert");
            bVerbucht = new TableColumn(this, "bVerbucht");
            fpEntfernung = new TableColumn(this, "fpEntfernung");
            fpKmStandAnfang = new TableColumn(this, "fpKmStandAnfang");
            fpKmStandEnde = new TableColumn(this, "fpKmStandEnde");
        }
    }
}
