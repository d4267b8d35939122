/*
 * Describes the monatsabschluss table: an auto-incremented MonatsabschlussID key, the SachKontoID
 * and PeriodeID references, a dateLtzBuchung column and six Umsatz columns. The constructor
 * creates the key first and registers it as PrimaryKey, then creates the rest, each bound to this
 * instance under the same name as its field.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema;


public sealed class MonatsabschlussTable : Table
{
    public readonly TableColumn MonatsabschlussID;
    /// <summary>Verweis auf das summierte Sachkonto</summary>
    public readonly TableColumn SachKontoID;
    public readonly TableColumn PeriodeID;
    public readonly TableColumn dateLtzBuchung;
    public readonly TableColumn fpUmsatzHabenPlan;
    public readonly TableColumn fpUmsatzSollPlan;
    public readonly TableColumn fpUmsatzHabenFakt;
    public readonly TableColumn fpUmsatzSollFakt;
    public readonly TableColumn fpUmsatzHabenJahr;
    public readonly TableColumn fpUmsatzSollJahr;

    public MonatsabschlussTable(string? alias) : base("monatsabschluss", alias)
    {
        MonatsabschlussID = new TableColumn(this, "MonatsabschlussID");
        PrimaryKey = MonatsabschlussID;
        AutoIncrement = true;
        
        SachKontoID = new TableColumn(this, "SachKontoID");
        PeriodeID = new TableColumn(this, "PeriodeID");
        dateLtzBuchung = new TableColumn(this, "dateLtzBuchung");
        // The six Umsatz columns pair Haben with Soll for each of Plan, Fakt and Jahr.
        fpUmsatzHabenPlan = new TableColumn(this, "fpUmsatzHabenPlan");
        fpUmsatzSollPlan = new TableColumn(this, "fpUmsatzSollPlan");
        fpUmsatzHabenFakt = new TableColumn(this, "fpUmsatzHabenFakt");
        fpUmsatzSollFakt = new TableColumn(this, "fpUmsatzSollFakt");
        fpUmsatzHabenJahr = new TableColumn(this, "fpUmsatzHabenJahr");
        fpUmsatzSollJahr = new TableColumn(this, "fpUmsatzSollJahr");
    }
}
