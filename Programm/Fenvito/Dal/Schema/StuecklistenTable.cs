/*
 * Describes the stuecklisten table with twenty-nine columns. The constructor hands the fixed name
 * and the alias to the Table base, builds StuecklistenID first and makes it PrimaryKey with
 * AutoIncrement on, then builds the rest in field order. StuecklistenID is also a column name in
 * stklst_positionen, stklst_posobj and stuecklistenkategorienzuordnung, and VersionHash recurs in
 * synapse.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Klasse für die Tabelle Stuecklisten.
    /// </summary>
    public sealed class StuecklistenTable : DatabaseLibrary.Dal.Table
    {
        /// <summary>
        /// Only the alias differs between instances; the table name is always stuecklisten.
        /// </summary>
        public StuecklistenTable(string alias) : base("stuecklisten", alias)
        {
            StuecklistenID = new TableColumn(caller: this, aName: "StuecklistenID");
            // Assigned after StuecklistenID is built; swapping the two lines would make PrimaryKey
            // null.
            PrimaryKey = StuecklistenID;
            AutoIncrement = true;
            aNummer = new TableColumn(caller: this, aName: "aNummer");
            aBezeichnung = new TableColumn(caller: this, aName: "aBezeichnung");
            aBemerkung = new TableColumn(caller: this, aName: "aBemerkung");
            dateDatum = new TableColumn(caller: this, aName: "dateDatum");
            bNeu = new TableColumn(caller: this, aName: "bNeu");
            // KostentraegerID, KostenstelleID and StSchl_VK are built with the same strings in
            // StklstPositionenTable.
            KostentraegerID = new TableColumn(caller: this, aName: "KostentraegerID");
            KostenstelleID = new TableColumn(caller: this, aName: "KostenstelleID");
            // The field StSchlVK drops the underscore that the column name StSchl_VK keeps.
            StSchlVK = new TableColumn(caller: this, aName: "StSchl_VK");
            PreislisteID = new TableColumn(caller: this, aName: "PreislisteID");
            fpEKpreis = new TableColumn(caller: this, aName: "fpEKpreis");
            fpNetto = new TableColumn(caller: this, aName: "fpNetto");
            fpLohnkostensatz = new TableColumn(caller: this, aName: "fpLohnkostensatz");
            // The field begins with an upper-case D while the column name deziLohnminutenSumme
            // starts in lower case.
            DeziLohnminutenSumme = new TableColumn(caller: this, aName: "deziLohnminutenSumme");
            fpGesamtlohnkosten = new TableColumn(caller: this, aName: "fpGesamtlohnkosten");
            BaseStklstID = new TableColumn(caller: this, aName: "BaseStklstID");
            ImportOptionen = new TableColumn(caller: this, aName: "ImportOptionen");
            ImportObjekte = new TableColumn(caller: this, aName: "ImportObjekte");
            TexteID = new TableColumn(caller: this, aName: "TexteID");
            GruppeID = new TableColumn(caller: this, aName: "GruppeID");
            ChargenAddon = new TableColumn(caller: this, aName: "ChargenAddon");
            SerialAddon = new TableColumn(caller: this, aName: "SerialAddon");
            eChargenVorgabe = new TableColumn(caller: this, aName: "eChargenVorgabe");
            eSerialVorgabe = new TableColumn(caller: this, aName: "eSerialVorgabe");
            // These three drawing columns are built with the same strings as in
            // StklstPositionenTable.
            aZeichnungsNummer = new TableColumn(caller: this, aName: "aZeichnungsNummer");
            aZeichnungsVersion = new TableColumn(caller: this, aName: "aZeichnungsVersion");
            dateZeichnungsDatum = new TableColumn(caller: this, aName: "dateZeichnungsDatum");
            VersionsNummer = new TableColumn(caller: this, aName: "VersionsNummer");
            // VersionHash is the last column built; SynapseTable builds a column under the same
            // name.
            VersionHash = new TableColumn(caller: this, aName: "VersionHash");
        }

        /// <summary>
        /// Readonly fields; the constructor is the only place that sets them, so a new column needs
        /// an entry in both places.
        /// </summary>
        public readonly DatabaseLibrary.Dal.TableColumn StuecklistenID;
        public readonly DatabaseLibrary.Dal.TableColumn aNummer;
        public readonly DatabaseLibrary.Dal.TableColumn aBezeichnung;
        public readonly DatabaseLibrary.Dal.TableColumn aBemerkung;
        public readonly DatabaseLibrary.Dal.TableColumn dateDatum;
        public readonly DatabaseLibrary.Dal.TableColumn bNeu;
        public readonly DatabaseLibrary.Dal.TableColumn KostentraegerID;
        public readonly DatabaseLibrary.Dal.TableColumn KostenstelleID;
        public readonly DatabaseLibrary.Dal.TableColumn StSchlVK;
        public readonly DatabaseLibrary.Dal.TableColumn PreislisteID;
        public readonly DatabaseLibrary.Dal.TableColumn fpEKpreis;
        public readonly DatabaseLibrary.Dal.TableColumn fpNetto;
        public readonly DatabaseLibrary.Dal.TableColumn fpLohnkostensatz;
        public readonly DatabaseLibrary.Dal.TableColumn DeziLohnminutenSumme;
        public readonly DatabaseLibrary.Dal.TableColumn fpGesamtlohnkosten;
        public readonly DatabaseLibrary.Dal.TableColumn BaseStklstID;
        public readonly DatabaseLibrary.Dal.TableColumn ImportOptionen;
        public readonly DatabaseLibrary.Dal.TableColumn ImportObjekte;
        public readonly DatabaseLibrary.Dal.TableColumn TexteID;
        public readonly DatabaseLibrary.Dal.TableColumn GruppeID;
        public readonly DatabaseLibrary.Dal.TableColumn ChargenAddon;
        public readonly DatabaseLibrary.Dal.TableColumn SerialAddon;
        public readonly DatabaseLibrary.Dal.TableColumn eChargenVorgabe;
        public readonly DatabaseLibrary.Dal.TableColumn eSerialVorgabe;
        public readonly DatabaseLibrary.Dal.TableColumn aZeichnungsNummer;
        public readonly DatabaseLibrary.Dal.TableColumn aZeichnungsVersion;
        public readonly DatabaseLibrary.Dal.TableColumn dateZeichnungsDatum;
        public readonly DatabaseLibrary.Dal.TableColumn VersionsNummer;
        public readonly DatabaseLibrary.Dal.TableColumn VersionHash;
    }
}
