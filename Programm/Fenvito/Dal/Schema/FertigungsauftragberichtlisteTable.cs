/*
 * Maps the fertigungsauftragberichtliste table with seven columns. BerichtID and AuftragID share
 * their names with columns of the fertigungsauftragbericht and fertigungsauftrag tables. The
 * constructor sets no PrimaryKey and no AutoIncrement.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Datenbankimplementierung für Fertigungsaufträge.
    /// </summary>
    public sealed class FertigungsauftragberichtlisteTable : Table
    {
        public readonly TableColumn BerichtID;
        public readonly TableColumn AuftragID;
        public readonly TableColumn BelegID;
        public readonly TableColumn dateAbgabe;
        public readonly TableColumn dateRueckgabe;
        public readonly TableColumn bFremdLeistung;
        public readonly TableColumn bTerminEingegeben;

        public FertigungsauftragberichtlisteTable(string alias) : base("fertigungsauftragberichtliste", alias)
        {
            // Every field name in this constructor matches its column string exactly, so the field
            // and the column can be read interchangeably.
            BerichtID = new TableColumn(this, "BerichtID");
            AuftragID = new TableColumn(this, "AuftragID");
            BelegID = new TableColumn(this, "BelegID");
            dateAbgabe = new TableColumn(this, "dateAbgabe");
            dateRueckgabe = new TableColumn(this, "dateRueckgabe");
            bFremdLeistung = new TableColumn(this, "bFremdLeistung");
            bTerminEingegeben = new TableColumn(this, "bTerminEingegeben");
        }
    }
}
