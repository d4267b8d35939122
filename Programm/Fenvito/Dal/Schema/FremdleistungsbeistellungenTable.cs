/*
 * Describes the fremdleistungsbeistellungen table to the DatabaseLibrary layer. The constructor
 * hands the table name and the caller's alias to the Table base, then builds one readonly
 * TableColumn per database column, each bound to this instance. PositionID is made the primary
 * key, and the table is flagged as auto-incrementing.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    public sealed class FremdleistungsbeistellungenTable : Table
    {
        /// <summary>
        /// Every column field is readonly and set only in the constructor, so a table object's set
        /// of columns is fixed once it is built.
        /// </summary>
        public readonly TableColumn PositionID;
        public readonly TableColumn ArbeitsgangID;
        public readonly TableColumn VariantenID;
        public readonly TableColumn Artikelnummer2;
        public readonly TableColumn Bezeichnung;
        public readonly TableColumn ZiellagerplatzID;
        public readonly TableColumn AusgangslagerplatzID;
        public readonly TableColumn Menge;
        public readonly TableColumn Einheit;
        public readonly TableColumn Bewertungsgrundlage;
        public readonly TableColumn Zuschlag;
        public readonly TableColumn Zuschlageinheit;
        public readonly TableColumn Etyp;
        public readonly TableColumn Emengefix;

        public FremdleistungsbeistellungenTable(string alias) : base("fremdleistungsbeistellungen", alias)
        {
            this.PositionID = new TableColumn(this, "positionID");
            // PositionID must be created before it is assigned as PrimaryKey; swapping these two
            // lines would store a null key, because the field is still unset at that point.
            this.PrimaryKey = this.PositionID;
            this.AutoIncrement = true;
            this.ArbeitsgangID = new TableColumn(this, "arbeitsgangID");
            this.VariantenID = new TableColumn(this, "variantenID");
            this.Artikelnummer2 = new TableColumn(this, "artikelnummer2");
            this.Bezeichnung = new TableColumn(this, "bezeichnung");
            this.ZiellagerplatzID = new TableColumn(this, "ziellagerplatzID");
            this.AusgangslagerplatzID = new TableColumn(this, "ausgangslagerplatzID");
            this.Menge = new TableColumn(this, "menge");
            this.Einheit = new TableColumn(this, "einheit");
            // This column string starts with a capital letter, unlike its neighbours. The string,
            // not the field name, is what is passed to TableColumn.
            this.Bewertungsgrundlage = new TableColumn(this, "Bewertungsgrundlage");
            this.Zuschlag = new TableColumn(this, "zuschlag");
            this.Zuschlageinheit = new TableColumn(this, "zuschlageinheit");
            this.Etyp = new TableColumn(this, "etyp");
            this.Emengefix = new TableColumn(this, "emengefix");
        }
    }
}
