/*
 * Describes the stklst_positionen table. The constructor passes the fixed table name and the
 * caller's alias to the Table base, then builds twenty-eight TableColumn objects and keeps them in
 * readonly fields. Stklst_PosID is built first and made PrimaryKey with AutoIncrement on. Several
 * column names match columns built in StuecklistenTable: StuecklistenID, aBezeichnung,
 * KostentraegerID, KostenstelleID, StSchl_VK and the three drawing columns.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Klasse für die Tabelle Stklst_Positionen.
    /// </summary>
    public sealed class StklstPositionenTable : DatabaseLibrary.Dal.Table
    {
        /// <summary>
        /// Every instance uses the name stklst_positionen; only alias changes, so several instances
        /// can describe this one table under different aliases.
        /// </summary>
        public StklstPositionenTable(string alias) : base("stklst_positionen", alias)
        {
            // The field is StklstPosID but the column is built with Stklst_PosID, so a text search
            // for one spelling will not find the other.
            StklstPosID = new TableColumn(caller: this, aName: "Stklst_PosID");
            // The key is assigned after its column exists; in the other order PrimaryKey would
            // receive null.
            PrimaryKey = StklstPosID;
            // AutoIncrement is set right after the key, as in most tables here; TageTable,
            // TablechangedTable and StklstbildTable leave it unset.
            AutoIncrement = true;
            StuecklistenID = new TableColumn(caller: this, aName: "StuecklistenID");
            Position = new TableColumn(caller: this, aName: "Position");
            ArtikelID = new TableColumn(caller: this, aName: "ArtikelID");
            aArtikelnummer = new TableColumn(caller: this, aName: "aArtikelnummer");
            Art = new TableColumn(caller: this, aName: "Art");
            aBezeichnung = new TableColumn(caller: this, aName: "aBezeichnung");
            aBeschreibung = new TableColumn(caller: this, aName: "aBeschreibung");
            fpMenge = new TableColumn(caller: this, aName: "fpMenge");
            fpEPMenge = new TableColumn(caller: this, aName: "fpEPMenge");
            fpEK = new TableColumn(caller: this, aName: "fpEK");
            fpEinzelpreis = new TableColumn(caller: this, aName: "fpEinzelpreis");
            fpGesamtpreis = new TableColumn(caller: this, aName: "fpGesamtpreis");
            // From here on several fields differ from their aName string in case or underscores,
            // for example DeziLohnminuten with deziLohnminuten, TRichText with tRichText, StSchlVK
            // with StSchl_VK and Dsz with DSZ; the column is built with the aName string, not the
            // field name.
            DeziLohnminuten = new TableColumn(caller: this, aName: "deziLohnminuten");
            TRichText = new TableColumn(caller: this, aName: "tRichText");
            KostentraegerID = new TableColumn(caller: this, aName: "KostentraegerID");
            KostenstelleID = new TableColumn(caller: this, aName: "KostenstelleID");
            StSchlVK = new TableColumn(caller: this, aName: "StSchl_VK");
            LagerplatzID = new TableColumn(caller: this, aName: "LagerplatzID");
            SerialChargenType = new TableColumn(caller: this, aName: "SerialChargenType");
            Dsz = new TableColumn(caller: this, aName: "DSZ");
            aZeichnungsNummer = new TableColumn(caller: this, aName: "aZeichnungsNummer");
            aZeichnungsVersion = new TableColumn(caller: this, aName: "aZeichnungsVersion");
            dateZeichnungsDatum = new TableColumn(caller: this, aName: "dateZeichnungsDatum");
            aBeschreibung2 = new TableColumn(caller: this, aName: "aBeschreibung2");
            EKFaktorID = new TableColumn(caller: this, aName: "EKFaktorID");
            EinheitID = new TableColumn(caller: this, aName: "EinheitID");
            eEinheitModus = new TableColumn(caller: this, aName: "eEinheitModus");
        }

        /// <summary>
        /// All fields are readonly, so the constructor is the only place they can be set. Adding a
        /// column needs both a field here and an assignment in the constructor, or the field stays
        /// null.
        /// </summary>
        public readonly DatabaseLibrary.Dal.TableColumn StklstPosID;
        public readonly DatabaseLibrary.Dal.TableColumn StuecklistenID;
        public readonly DatabaseLibrary.Dal.TableColumn Position;
        public readonly DatabaseLibrary.Dal.TableColumn ArtikelID;
        public readonly DatabaseLibrary.Dal.TableColumn aArtikelnummer;
        public readonly DatabaseLibrary.Dal.TableColumn Art;
        public readonly DatabaseLibrary.Dal.TableColumn aBezeichnung;
        public readonly DatabaseLibrary.Dal.TableColumn aBeschreibung;
        public readonly DatabaseLibrary.Dal.TableColumn fpMenge;
        public readonly DatabaseLibrary.Dal.TableColumn fpEPMenge;
        public readonly DatabaseLibrary.Dal.TableColumn fpEK;
        public readonly DatabaseLibrary.Dal.TableColumn fpEinzelpreis;
        public readonly DatabaseLibrary.Dal.TableColumn fpGesamtpreis;
        public readonly DatabaseLibrary.Dal.TableColumn DeziLohnminuten;
        public readonly DatabaseLibrary.Dal.TableColumn TRichText;
        public readonly DatabaseLibrary.Dal.TableColumn KostentraegerID;
        public readonly DatabaseLibrary.Dal.TableColumn KostenstelleID;
        public readonly DatabaseLibrary.Dal.TableColumn StSchlVK;
        public readonly DatabaseLibrary.Dal.TableColumn LagerplatzID;
        public readonly DatabaseLibrary.Dal.TableColumn SerialChargenType;
        public readonly DatabaseLibrary.Dal.TableColumn Dsz;
        public readonly DatabaseLibrary.Dal.TableColumn aZeichnungsNummer;
        public readonly DatabaseLibrary.Dal.TableColumn aZeichnungsVersion;
        public readonly DatabaseLibrary.Dal.TableColumn dateZeichnungsDatum;
        public readonly DatabaseLibrary.Dal.TableColumn aBeschreibung2;
        public readonly DatabaseLibrary.Dal.TableColumn EKFaktorID;
        public readonly DatabaseLibrary.Dal.TableColumn EinheitID;
        public readonly DatabaseLibrary.Dal.TableColumn eEinheitModus;
    }
}
