using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle einkaufbeleg.
    /// </summary>
    public sealed class EinkaufbelegTable : Table
    {
        public readonly TableColumn BelegID;
        public readonly TableColumn AngebotAblehnungsgrundID;
        public readonly TableColumn AnschriftID;
        public readonly TableColumn BearbeiterID;
        public readonly TableColumn BelegNummer;
        public readonly TableColumn BelegNummer2;
        public readonly TableColumn BelegTyp;
        public readonly TableColumn GeschaeftspartnerID;
        public readonly TableColumn dateAusgang;
        public readonly TableColumn dateFaellig;
        public readonly TableColumn fpGesamtwert;

        public EinkaufbelegTable(string alias) : base("einkaufbeleg", alias)
        {
            BelegID = new TableColumn(this, "BelegID");
            PrimaryKey = BelegID;
            AutoIncrement = true;
            AngebotAblehnungsgrundID = new TableColumn(this, "AngebotAblehnungsgrundID");
            AnschriftID = new TableColumn(this, "AnschriftID");
            BearbeiterID = new TableColumn(this, "BearbeiterID");
            BelegNummer = new TableColumn(this, "BelegNummer");
            BelegNummer2 = new TableColumn(this, "BelegNummer2");
            BelegTyp = new TableColumn(this, "BelegTyp");
            GeschaeftspartnerID = new TableColumn(this, "GeschaeftspartnerID");
            dateAusgang = new TableColumn(this, "dateAusgang");
            dateFaellig = new TableColumn(this, "dateFaellig");
            fpGesamtwert = new TableColumn(this, "fpGesamtwert");
        }
    }
}
