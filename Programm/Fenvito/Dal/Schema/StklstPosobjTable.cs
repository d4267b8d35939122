/*
 * Describes stklst_posobj with ObjID as auto-increment PrimaryKey and seventeen further columns,
 * all built in the constructor and kept in readonly fields. It carries both StklstPosID and
 * StuecklistenID, so each row names a column value of stklst_positionen and of stuecklisten alike.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Klasse für die Tabelle Stklst_Posobj.
    /// </summary>
    public sealed class StklstPosobjTable : DatabaseLibrary.Dal.Table
    {
        public StklstPosobjTable(string alias) : base("stklst_posobj", alias)
        {
            // ObjID must exist before it is assigned to PrimaryKey on the next line.
            ObjID = new TableColumn(caller: this, aName: "ObjID");
            PrimaryKey = ObjID;
            AutoIncrement = true;
            // This column is built as StklstPosID without an underscore, whereas
            // StklstPositionenTable builds its key as Stklst_PosID; the strings must be written
            // exactly as each table has them.
            StklstPosID = new TableColumn(caller: this, aName: "StklstPosID");
            StuecklistenID = new TableColumn(caller: this, aName: "StuecklistenID");
            aSerial = new TableColumn(caller: this, aName: "aSerial");
            aCharge = new TableColumn(caller: this, aName: "aCharge");
            fpMenge = new TableColumn(caller: this, aName: "fpMenge");
            // Here the name is aZeichnungsnummer with a lower-case n, while StklstPositionenTable
            // and StuecklistenTable build aZeichnungsNummer.
            aZeichnungsnummer = new TableColumn(caller: this, aName: "aZeichnungsnummer");
            aVersion = new TableColumn(caller: this, aName: "aVersion");
            fpEKP = new TableColumn(caller: this, aName: "fpEKP");
            LagerplatzID = new TableColumn(caller: this, aName: "LagerplatzID");
            dateEinkauf = new TableColumn(caller: this, aName: "dateEinkauf");
            dateHerstellung = new TableColumn(caller: this, aName: "dateHerstellung");
            dateVerfall = new TableColumn(caller: this, aName: "dateVerfall");
            HerstellerID = new TableColumn(caller: this, aName: "HerstellerID");
            LieferantID = new TableColumn(caller: this, aName: "LieferantID");
            EKFaktorID = new TableColumn(caller: this, aName: "EKFaktorID");
            aBezeichnung = new TableColumn(caller: this, aName: "aBezeichnung");
            EtikettenProCharge = new TableColumn(caller: this, aName: "EtikettenProCharge");
        }

        /// <summary>
        /// Readonly fields: each gets its TableColumn only in the constructor.
        /// </summary>
        public readonly DatabaseLibrary.Dal.TableColumn ObjID;
        public readonly DatabaseLibrary.Dal.TableColumn StklstPosID;
        public readonly DatabaseLibrary.Dal.TableColumn StuecklistenID;
        public readonly DatabaseLibrary.Dal.TableColumn aSerial;
        public readonly DatabaseLibrary.Dal.TableColumn aCharge;
        public readonly DatabaseLibrary.Dal.TableColumn fpMenge;
        public readonly DatabaseLibrary.Dal.TableColumn aZeichnungsnummer;
        public readonly DatabaseLibrary.Dal.TableColumn aVersion;
        public readonly DatabaseLibrary.Dal.TableColumn fpEKP;
        public readonly DatabaseLibrary.Dal.TableColumn LagerplatzID;
        public readonly DatabaseLibrary.Dal.TableColumn dateEinkauf;
        public readonly DatabaseLibrary.Dal.TableColumn dateHerstellung;
        public readonly DatabaseLibrary.Dal.TableColumn dateVerfall;
        public readonly DatabaseLibrary.Dal.TableColumn HerstellerID;
        public readonly DatabaseLibrary.Dal.TableColumn LieferantID;
        public readonly DatabaseLibrary.Dal.TableColumn EKFaktorID;
        public readonly DatabaseLibrary.Dal.TableColumn aBezeichnung;
        public readonly DatabaseLibrary.Dal.TableColumn EtikettenProCharge;
    }
}
