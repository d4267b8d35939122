/*
 * Maps the zephireinrichtung table to public readonly TableColumn fields. The constructor passes
 * the table name and alias to the base Table, assigns ZephireinrichtungID as PrimaryKey with
 * AutoIncrement set, and creates one column per remaining field, all owned by this instance.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    // ReSharper disable once InconsistentNaming
    public sealed class ZephireinrichtungTable : Table
    {
        public readonly TableColumn ZephireinrichtungID;
        public readonly TableColumn Versionhash;
        public readonly TableColumn MengenangabenNKS, MengenAnzeigeMinNKS, EinzelpreiseNKS, WaehrungsangabenNKS, aFernsteuerungsExecutable, UmrechnungsfaktorMengeNKS;
        public readonly TableColumn EtikettendruckerDPI;
        public readonly TableColumn AlternativSprachID;

        public ZephireinrichtungTable(string alias) : base("zephireinrichtung", alias)
        {
            ZephireinrichtungID = new TableColumn(this, "ZephireinrichtungID");
            PrimaryKey = ZephireinrichtungID;
            AutoIncrement = true;

            // Both field and column string use the spelling Versionhash, unlike the VersionHash
            // column of ZahlungsbedingungenTable and ZahlverkehreinrichtungTable; code must refer
            // to this exact spelling.
            Versionhash = new TableColumn(this, "Versionhash");
            MengenangabenNKS = new TableColumn(this, "MengenangabenNKS");
            MengenAnzeigeMinNKS = new TableColumn(this, "MengenAnzeigeMinNKS");
            EinzelpreiseNKS = new TableColumn(this, "EinzelpreiseNKS");
            WaehrungsangabenNKS = new TableColumn(this, "WaehrungsangabenNKS");
            aFernsteuerungsExecutable = new TableColumn(this, "aFernsteuerungsExecutable");
            UmrechnungsfaktorMengeNKS = new TableColumn(this, "UmrechnungsfaktorMengeNKS");
            EtikettendruckerDPI = new TableColumn(this, "EtikettendruckerDPI");
            AlternativSprachID = new TableColumn(this, "AlternativSprachID");
        }
    }
}
