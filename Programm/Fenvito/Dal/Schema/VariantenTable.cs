/*
 * Describes the table varianten to the query layer: one readonly TableColumn per column, all
 * created in the constructor and bound to this instance. The constructor passes the fixed table
 * name and the caller's alias to Table. It then creates VariantenID and registers it as the
 * auto-increment primary key before adding the remaining columns. Each instance builds its own
 * column objects, so an aliased VariantenTable never shares columns with Tables.Varianten.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle varianten.
    /// </summary>
    public sealed class VariantenTable : Table
    {
        /// <summary>
        /// Key column of the table. The constructor assigns it to PrimaryKey with AutoIncrement
        /// switched on.
        /// </summary>
        public readonly TableColumn VariantenID;
        /// <summary>
        /// Holds the same column name as used for the BasisartikelTable field Tables.Basisartikel's
        /// rows. Joins between the two tables go through this column.
        /// </summary>
        public readonly TableColumn BasisArtikelID;
        public readonly TableColumn TechnologieID;
        public readonly TableColumn aAddon;
        public readonly TableColumn aArtikelNummer;
        public readonly TableColumn aArtikelNummer2;
        public readonly TableColumn aBarcode;
        public readonly TableColumn aBeschr;
        public readonly TableColumn aBez;
        public readonly TableColumn bGebinde;
        public readonly TableColumn bLoeschsperre;
        public readonly TableColumn dateAPGueltigBis;
        public readonly TableColumn dateAPGueltigVon;
        public readonly TableColumn fpAktionspreis;
        public readonly TableColumn fpBestand;
        public readonly TableColumn fpBreite;
        public readonly TableColumn fpBreiteWE;
        public readonly TableColumn fpEKPManuell;
        public readonly TableColumn fpGewicht;
        public readonly TableColumn fpGewichtWE;
        public readonly TableColumn fpHoehe;
        public readonly TableColumn fpHoeheWE;
        public readonly TableColumn fpLaenge;
        public readonly TableColumn fpLaengeWE;
        public readonly TableColumn fpLetzterEKP;
        public readonly TableColumn fpLetzterEKPHauptlief;
        public readonly TableColumn fpPL1;
        public readonly TableColumn fpPL2;
        public readonly TableColumn fpPL3;
        public readonly TableColumn fpPL4;
        public readonly TableColumn fpPL5;
        public readonly TableColumn fpPL6;

        /// <summary>
        /// The alias is passed through unchanged. Tables hands in null, and any other instance gets
        /// the alias its creator supplies.
        /// </summary>
        public VariantenTable(string alias) : base("varianten", alias)
        {
            // This field must be assigned before the next line. Reading VariantenID any earlier
            // would hand a null reference to PrimaryKey.
            VariantenID = new TableColumn(this, "VariantenID");
            // PrimaryKey receives the column object itself, not its name. It must therefore be the
            // instance just created for this table.
            PrimaryKey = VariantenID;
            AutoIncrement = true;
            // Every column after the key follows the same pattern: the field and the string passed
            // to TableColumn carry identical names.
            BasisArtikelID = new TableColumn(this, "BasisArtikelID");
            TechnologieID = new TableColumn(this, "TechnologieID");
            aAddon = new TableColumn(this, "aAddon");
            aArtikelNummer = new TableColumn(this, "aArtikelNummer");
            aArtikelNummer2 = new TableColumn(this, "aArtikelNummer2");
            aBarcode = new TableColumn(this, "aBarcode");
            aBeschr = new TableColumn(this, "aBeschr");
            aBez = new TableColumn(this, "aBez");
            bGebinde = new TableColumn(this, "bGebinde");
            bLoeschsperre = new TableColumn(this, "bLoeschsperre");
            dateAPGueltigBis = new TableColumn(this, "dateAPGueltigBis");
            dateAPGueltigVon = new TableColumn(this, "dateAPGueltigVon");
            fpAktionspreis = new TableColumn(this, "fpAktionspreis");
            fpBestand = new TableColumn(this, "fpBestand");
            fpBreite = new TableColumn(this, "fpBreite");
            fpBreiteWE = new TableColumn(this, "fpBreiteWE");
            fpEKPManuell = new TableColumn(this, "fpEKPManuell");
            fpGewicht = new TableColumn(this, "fpGewicht");
            fpGewichtWE = new TableColumn(this, "fpGewichtWE");
            fpHoehe = new TableColumn(this, "fpHoehe");
            fpHoeheWE = new TableColumn(this, "fpHoeheWE");
            fpLaenge = new TableColumn(this, "fpLaenge");
            fpLaengeWE = new TableColumn(this, "fpLaengeWE");
            fpLetzterEKP = new TableColumn(this, "fpLetzterEKP");
            fpLetzterEKPHauptlief = new TableColumn(this, "fpLetzterEKPHauptlief");
            fpPL1 = new TableColumn(this, "fpPL1");
            fpPL2 = new TableColumn(this, "fpPL2");
            fpPL3 = new TableColumn(this, "fpPL3");
            fpPL4 = new TableColumn(this, "fpPL4");
            fpPL5 = new TableColumn(this, "fpPL5");
            fpPL6 = new TableColumn(this, "fpPL6");
        }
    }
}
