/*
 * Describes the mwstumstellung table: an auto-incremented MwStID key, then eSKR, bErmaesigt,
 * dateUmstellung, an Alt/Neu pair of fpSteuersatz columns, StSchlEinkaufNeu and StSchlVerkaufNeu,
 * thirteen KontoNeu columns and a second Alt/Neu pair for Beleg. The constructor creates each
 * column bound to this instance in declaration order, registering MwStID as PrimaryKey directly
 * after creating it.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema;


public sealed class MwstumstellungTable : Table
{
    public readonly TableColumn MwStID;
    
    /// <summary>Bestmmt, welche Einstellungen übernommen werden (das gesamte Schema oder nur das alternierende Schema für die ermäßigten MwSt)</summary>
    public readonly TableColumn eSKR;

    public readonly TableColumn bErmaesigt;
    public readonly TableColumn dateUmstellung;
    public readonly TableColumn fpSteuersatzAlt;
    public readonly TableColumn fpSteuersatzNeu;
    /// <summary>
    /// StSchlEinkaufNeu and StSchlVerkaufNeu exist only in a Neu form, unlike the fpSteuersatz
    /// columns, which keep both Alt and Neu values.
    /// </summary>
    public readonly TableColumn StSchlEinkaufNeu;
    public readonly TableColumn StSchlVerkaufNeu;
    /// <summary>
    /// The thirteen KontoNeu columns split into a general group (MwSt, VSt, MwStNF, Erloes, Kosten
    /// and both Skonti) and six Inner columns, where Erwerbe and Erloese each also have a VSt and a
    /// MwSt variant.
    /// </summary>
    public readonly TableColumn KontoNeuMwSt;
    public readonly TableColumn KontoNeuVSt;
    public readonly TableColumn KontoNeuMwStNF;
    public readonly TableColumn KontoNeuErloes;
    public readonly TableColumn KontoNeuKosten;
    public readonly TableColumn KontoNeuSkontiKunden;
    public readonly TableColumn KontoNeuSkontiLieferanten;
    public readonly TableColumn KontoNeuInnerErwerbe;
    public readonly TableColumn KontoNeuInnerErloese;
    public readonly TableColumn KontoNeuInnerErwerbeVSt;
    public readonly TableColumn KontoNeuInnerErwerbeMwSt;
    public readonly TableColumn KontoNeuInnerErloeseVSt;
    public readonly TableColumn KontoNeuInnerErloeseMwSt;
    /// <summary>Hier kann im Zweischrittverfahren mit Sonderbelegen (Buchung vor dem Stichtag) genau angegeben werden, ob eine Rechnung mit den alten Steuersätzen erstellt werden soll</summary>
    public readonly TableColumn fpSteuersatzAltBeleg;
    /// <summary>
    /// Counterpart to fpSteuersatzAltBeleg, declared and created right after it.
    /// </summary>
    public readonly TableColumn fpSteuersatzNeuBeleg;

    public MwstumstellungTable(string? alias) : base("mwstumstellung", alias)
    {
        MwStID = new TableColumn(this, "MwStID");
        PrimaryKey = MwStID;
        AutoIncrement = true;
        
        // Every column string here matches its field name exactly, including case, so the field
        // names can be read as the database column names.
        eSKR = new TableColumn(this, "eSKR");
        bErmaesigt = new TableColumn(this, "bErmaesigt");
        dateUmstellung = new TableColumn(this, "dateUmstellung");
        fpSteuersatzAlt = new TableColumn(this, "fpSteuersatzAlt");
        fpSteuersatzNeu = new TableColumn(this, "fpSteuersatzNeu");
        StSchlEinkaufNeu = new TableColumn(this, "StSchlEinkaufNeu");
        StSchlVerkaufNeu = new TableColumn(this, "StSchlVerkaufNeu");
        KontoNeuMwSt = new TableColumn(this, "KontoNeuMwSt");
        KontoNeuVSt = new TableColumn(this, "KontoNeuVSt");
        KontoNeuMwStNF = new TableColumn(this, "KontoNeuMwStNF");
        KontoNeuErloes = new TableColumn(this, "KontoNeuErloes");
        KontoNeuKosten = new TableColumn(this, "KontoNeuKosten");
        KontoNeuSkontiKunden = new TableColumn(this, "KontoNeuSkontiKunden");
        KontoNeuSkontiLieferanten = new TableColumn(this, "KontoNeuSkontiLieferanten");
        KontoNeuInnerErwerbe = new TableColumn(this, "KontoNeuInnerErwerbe");
        KontoNeuInnerErloese = new TableColumn(this, "KontoNeuInnerErloese");
        KontoNeuInnerErwerbeVSt = new TableColumn(this, "KontoNeuInnerErwerbeVSt");
        KontoNeuInnerErwerbeMwSt = new TableColumn(this, "KontoNeuInnerErwerbeMwSt");
        KontoNeuInnerErloeseVSt = new TableColumn(this, "KontoNeuInnerErloeseVSt");
        KontoNeuInnerErloeseMwSt = new TableColumn(this, "KontoNeuInnerErloeseMwSt");
        fpSteuersatzAltBeleg = new TableColumn(this, "fpSteuersatzAltBeleg");
        fpSteuersatzNeuBeleg = new TableColumn(this, "fpSteuersatzNeuBeleg");
    }
}
