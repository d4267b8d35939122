/*
 * Maps the rabatte table to 25 columns, making RabattID the PrimaryKey with AutoIncrement and
 * registering the rest as plain columns. Several ID columns sit side by side in one row, among
 * them KundenID, LieferantID, LieferantenartikelID and VariantenID. This class sets none of them
 * as a key and does not require any of them to be filled. The columns are only declared here; no
 * filtering by date, quantity or price list happens in this class.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle rabatte.
    /// </summary>
    public sealed class RabatteTable : Table
    {
        public readonly TableColumn RabattID;
        public readonly TableColumn BelegNr;
        /// <summary>
        /// BelegTyp has the same column name as in EinkaufbelegTable, and BelegNr is a separate
        /// column of its own.
        /// </summary>
        public readonly TableColumn BelegTyp;
        public readonly TableColumn KalkulationsschemaID;
        public readonly TableColumn KundenID;
        public readonly TableColumn LieferantID;
        public readonly TableColumn LieferantenartikelID;
        public readonly TableColumn Lieferzeit;
        public readonly TableColumn LieferzeitWE;
        public readonly TableColumn TechposID;
        public readonly TableColumn VariantenID;
        public readonly TableColumn aBemerkung;
        public readonly TableColumn aKundenArtikelnummer;
        /// <summary>
        /// dateBis and dateVon are two separate columns; nothing in this class checks that dateVon
        /// lies before dateBis.
        /// </summary>
        public readonly TableColumn dateBis;
        public readonly TableColumn dateVon;
        public readonly TableColumn eRabattTyp;
        public readonly TableColumn eWaWiBereich;
        public readonly TableColumn fpAbMenge;
        public readonly TableColumn fpMinBestellwert;
        /// <summary>
        /// fpPL1 to fpPL6 are six distinct numbered columns. Each one needs its own assignment in
        /// the constructor, because a readonly field that is never assigned stays null.
        /// </summary>
        public readonly TableColumn fpPL1;
        public readonly TableColumn fpPL2;
        public readonly TableColumn fpPL3;
        public readonly TableColumn fpPL4;
        public readonly TableColumn fpPL5;
        public readonly TableColumn fpPL6;

        /// <summary>
        /// RabattID is created before PrimaryKey is assigned from it; the remaining 24 columns may
        /// follow in any order.
        /// </summary>
        public RabatteTable(string alias) : base("rabatte", alias)
        {
            RabattID = new TableColumn(this, "RabattID");
            PrimaryKey = RabattID;
            AutoIncrement = true;
            BelegNr = new TableColumn(this, "BelegNr");
            BelegTyp = new TableColumn(this, "BelegTyp");
            KalkulationsschemaID = new TableColumn(this, "KalkulationsschemaID");
            KundenID = new TableColumn(this, "KundenID");
            LieferantID = new TableColumn(this, "LieferantID");
            LieferantenartikelID = new TableColumn(this, "LieferantenartikelID");
            Lieferzeit = new TableColumn(this, "Lieferzeit");
            LieferzeitWE = new TableColumn(this, "LieferzeitWE");
            TechposID = new TableColumn(this, "TechposID");
            VariantenID = new TableColumn(this, "VariantenID");
            aBemerkung = new TableColumn(this, "aBemerkung");
            aKundenArtikelnummer = new TableColumn(this, "aKundenArtikelnummer");
            dateBis = new TableColumn(this, "dateBis");
            dateVon = new TableColumn(this, "dateVon");
            eRabattTyp = new TableColumn(this, "eRabattTyp");
            eWaWiBereich = new TableColumn(this, "eWaWiBereich");
            fpAbMenge = new TableColumn(this, "fpAbMenge");
            fpMinBestellwert = new TableColumn(this, "fpMinBestellwert");
            fpPL1 = new TableColumn(this, "fpPL1");
            fpPL2 = new TableColumn(this, "fpPL2");
            fpPL3 = new TableColumn(this, "fpPL3");
            fpPL4 = new TableColumn(this, "fpPL4");
            fpPL5 = new TableColumn(this, "fpPL5");
            fpPL6 = new TableColumn(this, "fpPL6");
        }
    }
}
