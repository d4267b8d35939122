/*
 * Maps the einkaufbeleg table to 60 readonly TableColumn fields. The constructor builds each one
 * with this instance as owner and with the exact database column name as a string. BelegID is
 * created first and is then made the PrimaryKey, with AutoIncrement switched on for the table.
 * Every other column is plain, with no key role and no computed value. Because the fields are
 * readonly and assigned only in the constructor, an instance exposes a fixed set of columns. A
 * second instance built with another alias gets its own, separate column objects.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle einkaufbeleg.
    /// </summary>
    public sealed class EinkaufbelegTable : Table
    {
        /// <summary>
        /// Key column of einkaufbeleg; the constructor creates it before any other column because
        /// PrimaryKey is assigned from it on the very next step.
        /// </summary>
        public readonly TableColumn BelegID;
        public readonly TableColumn AngebotAblehnungsgrundID;
        public readonly TableColumn AnschriftID;
        public readonly TableColumn BearbeiterID;
        /// <summary>
        /// BelegNummer and BelegNummer2 are two independent columns; nothing in this class copies,
        /// compares or derives one from the other.
        /// </summary>
        public readonly TableColumn BelegNummer;
        public readonly TableColumn BelegNummer2;
        public readonly TableColumn BelegTyp;
        public readonly TableColumn GeschaeftspartnerID;
        public readonly TableColumn dateAusgang;
        /// <summary>
        /// dateFaellig, dateFaellig2 and dateBestFaellig are three separate columns, and the class
        /// sets no rule that ties their values together.
        /// </summary>
        public readonly TableColumn dateFaellig;
        /// <summary>
        /// fpGesamtwert, fpBezahlt, fpRabatt and fpSteuerBetrag are stored columns only; this class
        /// computes no total or remainder from them.
        /// </summary>
        public readonly TableColumn fpGesamtwert;
        public readonly TableColumn Chance;
        public readonly TableColumn ChargenAddon;
        public readonly TableColumn Kundennummer;
        public readonly TableColumn Positionen;
        public readonly TableColumn PositionsnummernSchrittweite;
        public readonly TableColumn SerialAddon;
        public readonly TableColumn Version;
        public readonly TableColumn ZahlungsBedID;
        /// <summary>
        /// Each field name repeats its column string letter for letter, prefixes included, so
        /// renaming a field leaves the SQL unchanged while editing the string changes it.
        /// </summary>
        public readonly TableColumn aFakturahinweis;
        public readonly TableColumn aLieferantenAnsp;
        /// <summary>
        /// aLieferantenBez, aLieferantenBez2 and aLieferantenBez3 are three numbered columns; each
        /// needs its own assignment in the constructor.
        /// </summary>
        public readonly TableColumn aLieferantenBez;
        public readonly TableColumn aLieferantenBez2;
        public readonly TableColumn aLieferantenBez3;
        public readonly TableColumn aNotizen;
        public readonly TableColumn aObjektBez;
        public readonly TableColumn bArchiv;
        public readonly TableColumn bBestaetigt;
        public readonly TableColumn bBezahlt;
        public readonly TableColumn bDirektLieferung;
        public readonly TableColumn bGebucht;
        public readonly TableColumn bGeschuetzt;
        public readonly TableColumn bIsFremdwaehrung;
        public readonly TableColumn bKomplettlieferung;
        public readonly TableColumn bKonsignation;
        public readonly TableColumn bRechnungErhalten;
        /// <summary>
        /// bDatevAusgelagert is an ordinary column of einkaufbeleg; it is not linked in code to the
        /// bAusgelagert column of DatevbewegungsdatenTable.
        /// </summary>
        public readonly TableColumn bDatevAusgelagert;
        public readonly TableColumn bVerbucht;
        public readonly TableColumn bVertreterAbgerechnet;
        public readonly TableColumn bVorgangabgeschlossen;
        public readonly TableColumn bWareErhalten;
        public readonly TableColumn dateAUbestAm;
        public readonly TableColumn dateBestFaellig;
        public readonly TableColumn dateErstellung;
        public readonly TableColumn dateFaellig2;
        public readonly TableColumn dateKursVom;
        public readonly TableColumn dateLetzteAenderung;
        public readonly TableColumn dateLetzteZahlung;
        public readonly TableColumn eBruttoNetto;
        public readonly TableColumn eChargenVorgabe;
        public readonly TableColumn eSerialVorgabe;
        public readonly TableColumn eTypSchluessel;
        public readonly TableColumn eZahlungsart;
        public readonly TableColumn fpBezahlt;
        public readonly TableColumn fpGesamtgewicht;
        public readonly TableColumn fpGesamtgewichtWE;
        public readonly TableColumn fpKurs;
        public readonly TableColumn fpProformarechnungsbetrag;
        public readonly TableColumn fpRabatt;
        public readonly TableColumn fpSteuerBetrag;

        /// <summary>
        /// The fixed name "einkaufbeleg" and the caller's alias go unchanged to the base
        /// constructor. Because every column below is created with this instance, each column
        /// object belongs to this instance and to the alias it was built with.
        /// </summary>
        public EinkaufbelegTable(string alias) : base("einkaufbeleg", alias)
        {
            // Must run before the PrimaryKey assignment: until this line the field is still null,
            // so assigning PrimaryKey earlier would store null as the key.
            BelegID = new TableColumn(this, "BelegID");
            PrimaryKey = BelegID;
            // AutoIncrement is a setting of the table, not of the BelegID column; it is set once
            // here, right after the key.
            AutoIncrement = true;
            // From here on the order of the assignments does not matter. Each column's string must
            // match the database column exactly, because nothing in this class catches a wrong
            // name.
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
            Chance = new TableColumn(this, "Chance");
            ChargenAddon = new TableColumn(this, "ChargenAddon");
            Kundennummer = new TableColumn(this, "Kundennummer");
            Positionen = new TableColumn(this, "Positionen");
            PositionsnummernSchrittweite = new TableColumn(this, "PositionsnummernSchrittweite");
            SerialAddon = new TableColumn(this, "SerialAddon");
            Version = new TableColumn(this, "Version");
            ZahlungsBedID = new TableColumn(this, "ZahlungsBedID");
            aFakturahinweis = new TableColumn(this, "aFakturahinweis");
            aLieferantenAnsp = new TableColumn(this, "aLieferantenAnsp");
            aLieferantenBez = new TableColumn(this, "aLieferantenBez");
            aLieferantenBez2 = new TableColumn(this, "aLieferantenBez2");
            aLieferantenBez3 = new TableColumn(this, "aLieferantenBez3");
            aNotizen = new TableColumn(this, "aNotizen");
            aObjektBez = new TableColumn(this, "aObjektBez");
            bArchiv = new TableColumn(this, "bArchiv");
            bBestaetigt = new TableColumn(this, "bBestaetigt");
            bBezahlt = new TableColumn(this, "bBezahlt");
            bDirektLieferung = new TableColumn(this, "bDirektLieferung");
            bGebucht = new TableColumn(this, "bGebucht");
            bGeschuetzt = new TableColumn(this, "bGeschuetzt");
            bIsFremdwaehrung = new TableColumn(this, "bIsFremdwaehrung");
            bKomplettlieferung = new TableColumn(this, "bKomplettlieferung");
            bKonsignation = new TableColumn(this, "bKonsignation");
            bRechnungErhalten = new TableColumn(this, "bRechnungErhalten");
            bDatevAusgelagert = new TableColumn(this, "bDatevAusgelagert");
            bVerbucht = new TableColumn(this, "bVerbucht");
            bVertreterAbgerechnet = new TableColumn(this, "bVertreterAbgerechnet");
            bVorgangabgeschlossen = new TableColumn(this, "bVorgangabgeschlossen");
            bWareErhalten = new TableColumn(this, "bWareErhalten");
            dateAUbestAm = new TableColumn(this, "dateAUbestAm");
            dateBestFaellig = new TableColumn(this, "dateBestFaellig");
            dateErstellung = new TableColumn(this, "dateErstellung");
            dateFaellig2 = new TableColumn(this, "dateFaellig2");
            dateKursVom = new TableColumn(this, "dateKursVom");
            dateLetzteAenderung = new TableColumn(this, "dateLetzteAenderung");
            dateLetzteZahlung = new TableColumn(this, "dateLetzteZahlung");
            eBruttoNetto = new TableColumn(this, "eBruttoNetto");
            eChargenVorgabe = new TableColumn(this, "eChargenVorgabe");
            eSerialVorgabe = new TableColumn(this, "eSerialVorgabe");
            eTypSchluessel = new TableColumn(this, "eTypSchluessel");
            eZahlungsart = new TableColumn(this, "eZahlungsart");
            fpBezahlt = new TableColumn(this, "fpBezahlt");
            fpGesamtgewicht = new TableColumn(this, "fpGesamtgewicht");
            fpGesamtgewichtWE = new TableColumn(this, "fpGesamtgewichtWE");
            fpKurs = new TableColumn(this, "fpKurs");
            fpProformarechnungsbetrag = new TableColumn(this, "fpProformarechnungsbetrag");
            fpRabatt = new TableColumn(this, "fpRabatt");
            // Last of the 60 columns. A column added to the table needs both a field above and an
            // assignment here, because a readonly field that is never assigned stays null.
            fpSteuerBetrag = new TableColumn(this, "fpSteuerBetrag");
        }
    }
}
