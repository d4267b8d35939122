/*
 * Describes the mydataexportlog table: an auto-incremented ExportLogID key and columns for
 * VariantenID, aArtikelNummer, aChargenNummer, fpMenge, dateExport, BearbeiterID and aBemerkung.
 * The constructor creates the key column first and registers it as PrimaryKey before creating the
 * rest, since PrimaryKey must receive an already assigned column.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema;


public sealed class MydataexportlogTable : Table
{
    public readonly TableColumn ExportLogID;
    public readonly TableColumn VariantenID;
    public readonly TableColumn aArtikelNummer;
    public readonly TableColumn aChargenNummer;
    public readonly TableColumn fpMenge;
    public readonly TableColumn dateExport;
    public readonly TableColumn BearbeiterID;
    public readonly TableColumn aBemerkung;

    public MydataexportlogTable(string? alias) : base("mydataexportlog", alias)
    {
        ExportLogID = new TableColumn(this, "ExportLogID");
        PrimaryKey = ExportLogID;
        AutoIncrement = true;
        
        VariantenID = new TableColumn(this, "VariantenID");
        aArtikelNummer = new TableColumn(this, "aArtikelNummer");
        aChargenNummer = new TableColumn(this, "aChargenNummer");
        fpMenge = new TableColumn(this, "fpMenge");
        dateExport = new TableColumn(this, "dateExport");
        BearbeiterID = new TableColumn(this, "BearbeiterID");
        aBemerkung = new TableColumn(this, "aBemerkung");
    }
}
