/*
 * Maps the "arbeitsgangstatus" table into readonly TableColumn fields, all created in the
 * constructor and bound to this instance and its alias. ArbeitsgangstatusID is made the
 * auto-incrementing primary key. Quantity columns come in six pairs, each base name followed by a
 * column with the same name plus "WE".
 */
using DatabaseLibrary.Dal;
using Tools;

namespace Fenvito.Dal.Schema;

public sealed class ArbeitsgangstatusTable : Table
{
    public readonly TableColumn ArbeitsgangstatusID;
    public readonly TableColumn PositionID;
    public readonly TableColumn MaschinenID;
    public readonly TableColumn ArbeitskraftID;
    public readonly TableColumn eStatus;
    public readonly TableColumn dateEintrag;
    public readonly TableColumn Positionen;
    public readonly TableColumn PositionenWE;
    public readonly TableColumn Sollmenge;
    public readonly TableColumn SollmengeWE;
    public readonly TableColumn Istmenge;
    public readonly TableColumn IstmengeWE;
    public readonly TableColumn Ausschuss;
    public readonly TableColumn AusschussWE;
    public readonly TableColumn Mehrarbeit;
    public readonly TableColumn MehrarbeitWE;
    public readonly TableColumn Nacharbeit;
    public readonly TableColumn NacharbeitWE;
    public readonly TableColumn PoolSize;
    public readonly TableColumn bBDEEingabe;
    public readonly TableColumn AusschussgrundID;

    /// <summary>
    /// Each new instance creates its own column objects, so two instances built with different
    /// aliases never share TableColumn references.
    /// </summary>
    public ArbeitsgangstatusTable(string alias): base ("arbeitsgangstatus", alias)
    {
        ArbeitsgangstatusID = new TableColumn(this, "ArbeitsgangstatusID");
        // This must follow the creation of ArbeitsgangstatusID, since that field is null until
        // then.
        PrimaryKey = ArbeitsgangstatusID;
        AutoIncrement = true;
        PositionID = new TableColumn(this, "PositionID");
        MaschinenID = new TableColumn(this, "MaschinenID");
        // Only this column string is written in upper case here. The string passed is what the
        // column is called, whatever the field is named.
        ArbeitskraftID = new TableColumn(this, "ARBEITSKRAFTID");
        eStatus = new TableColumn(this, "eStatus");
        dateEintrag = new TableColumn(this, "dateEintrag");
        Positionen = new TableColumn(this, "Positionen");
        PositionenWE = new TableColumn(this, "PositionenWE");
        Sollmenge = new TableColumn(this, "Sollmenge");
        SollmengeWE = new TableColumn(this, "SollmengeWE");
        Istmenge = new TableColumn(this, "Istmenge");
        IstmengeWE = new TableColumn(this, "IstmengeWE");
        Ausschuss = new TableColumn(this, "Ausschuss");
        AusschussWE = new TableColumn(this, "AusschussWE");
        Mehrarbeit = new TableColumn(this, "Mehrarbeit");
        MehrarbeitWE = new TableColumn(this, "MehrarbeitWE");
        Nacharbeit = new TableColumn(this, "Nacharbeit");
        NacharbeitWE = new TableColumn(this, "NacharbeitWE");
        PoolSize = new TableColumn(this, "PoolSize");
        bBDEEingabe = new TableColumn(this, "bBDEEingabe");
        AusschussgrundID = new TableColumn(this, "AusschussgrundID");
    }
}
