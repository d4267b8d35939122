/*
 * Maps the bestellungartikelpositionen table for the DatabaseLibrary data layer. Each field is a
 * readonly TableColumn created in the constructor with this instance as its owner, so it belongs
 * to the table object built with the given alias. The key column is created first and registered
 * as PrimaryKey with AutoIncrement. The remaining columns follow in the same order as the field
 * declarations.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle bestellungartikelpositionen.
    /// </summary>
    public sealed class BestellungartikelpositionenTable : Table
    {
        /// <summary>
        /// The key column, which the constructor assigns to PrimaryKey.
        /// </summary>
        public readonly TableColumn BestellungArtikelPositionenID;
        /// <summary>
        /// The columns from here through ZugeordneterGeschaeftspartnerID are the ID columns. The
        /// rest are grouped by their name prefixes a, b, date, e, fp and x, each group in
        /// alphabetical order.
        /// </summary>
        public readonly TableColumn ArtikelID;
        public readonly TableColumn AusgangslagerplatzID;
        public readonly TableColumn BelegPosition;
        public readonly TableColumn BestellungID;
        public readonly TableColumn KostenkontoID;
        public readonly TableColumn KostenstelleID;
        public readonly TableColumn KostentraegerID;
        public readonly TableColumn LagerbelegeErzeugen;
        public readonly TableColumn LagerplatzID;
        public readonly TableColumn LieferanschriftID;
        public readonly TableColumn LieferantenArtikelstammID;
        public readonly TableColumn ProjektID;
        public readonly TableColumn StuecklisteID;
        /// <summary>
        /// VertreterID1 and VertreterID2 are two separate columns; the digit belongs to the column
        /// name as written.
        /// </summary>
        public readonly TableColumn VertreterID1;
        public readonly TableColumn VertreterID2;
        public readonly TableColumn VorgaengerArtikelPositionenID;
        public readonly TableColumn ZugeordneterGeschaeftspartnerID;
        /// <summary>
        /// The a-prefixed group, from aArtikelNummer through aZeichnungsnummer, declares eleven
        /// columns, and each has its own line in the constructor.
        /// </summary>
        public readonly TableColumn aArtikelNummer;
        public readonly TableColumn aArtikelNummer2;
        public readonly TableColumn aBelegPositionsNummer;
        public readonly TableColumn aBelegPositionsNummerAlternativ;
        public readonly TableColumn aBez1;
        public readonly TableColumn aBez2;
        public readonly TableColumn aKundenpositionsnummer;
        public readonly TableColumn aKurzText;
        public readonly TableColumn aLangText;
        public readonly TableColumn aLieferantennummer;
        public readonly TableColumn aNotizen;
        public readonly TableColumn aVersion;
        public readonly TableColumn aZeichnungsnummer;
        /// <summary>
        /// The b-prefixed group holds five columns, bDirektlieferung through bSkonto.
        /// </summary>
        public readonly TableColumn bDirektlieferung;
        public readonly TableColumn bLagerbebucht;
        public readonly TableColumn bPositionReservieren;
        public readonly TableColumn bProvision;
        public readonly TableColumn bSkonto;
        public readonly TableColumn dateFaellig2;
        public readonly TableColumn dateLieferfrist;
        public readonly TableColumn eAlternativPosition;
        public readonly TableColumn eChargenNrVerw;
        public readonly TableColumn ePositionsTyp;
        public readonly TableColumn eSerienNrVerw;
        /// <summary>
        /// The fp-prefixed group runs from fpAbgerufeneMenge to fpÜberlieferungsmenge; xTeilsumme
        /// stands alone after it.
        /// </summary>
        public readonly TableColumn fpAbgerufeneMenge;
        public readonly TableColumn fpAbschlagMenge;
        public readonly TableColumn fpEKP;
        public readonly TableColumn fpEinzelPreis;
        public readonly TableColumn fpGesamtPreis;
        public readonly TableColumn fpInRechnung;
        public readonly TableColumn fpMenge;
        public readonly TableColumn fpRabatt;
        public readonly TableColumn fpRetoureMenge;
        public readonly TableColumn fpRohertrag;
        /// <summary>
        /// The field name and the name string both contain Ü, and the string is handed to
        /// TableColumn exactly as written.
        /// </summary>
        public readonly TableColumn fpÜberlieferungsmenge;
        public readonly TableColumn xTeilsumme;

        /// <summary>
        /// The fixed table name and the caller's alias go to the base. Each column receives this,
        /// so it is tied to this instance and not shared between tables created with different
        /// aliases.
        /// </summary>
        public BestellungartikelpositionenTable(string alias) : base("bestellungartikelpositionen", alias)
        {
            // The key column has to exist before it can be assigned to PrimaryKey, so it is
            // created before every other column.
            BestellungArtikelPositionenID = new TableColumn(this, "BestellungArtikelPositionenID");
            PrimaryKey = BestellungArtikelPositionenID;
            // AutoIncrement is switched on together with the key; no other column in this table is
            // marked in any way.
            AutoIncrement = true;
            // Every readonly field needs its own assignment in this constructor. A field that is
            // declared but not created here stays null, and any code that reads it would then
            // receive a null column.
            ArtikelID = new TableColumn(this, "ArtikelID");
            AusgangslagerplatzID = new TableColumn(this, "AusgangslagerplatzID");
            BelegPosition = new TableColumn(this, "BelegPosition");
            BestellungID = new TableColumn(this, "BestellungID");
            KostenkontoID = new TableColumn(this, "KostenkontoID");
            KostenstelleID = new TableColumn(this, "KostenstelleID");
            KostentraegerID = new TableColumn(this, "KostentraegerID");
            LagerbelegeErzeugen = new TableColumn(this, "LagerbelegeErzeugen");
            LagerplatzID = new TableColumn(this, "LagerplatzID");
            LieferanschriftID = new TableColumn(this, "LieferanschriftID");
            LieferantenArtikelstammID = new TableColumn(this, "LieferantenArtikelstammID");
            ProjektID = new TableColumn(this, "ProjektID");
            StuecklisteID = new TableColumn(this, "StuecklisteID");
            VertreterID1 = new TableColumn(this, "VertreterID1");
            VertreterID2 = new TableColumn(this, "VertreterID2");
            VorgaengerArtikelPositionenID = new TableColumn(this, "VorgaengerArtikelPositionenID");
            ZugeordneterGeschaeftspartnerID = new TableColumn(this, "ZugeordneterGeschaeftspartnerID");
            aArtikelNummer = new TableColumn(this, "aArtikelNummer");
            aArtikelNummer2 = new TableColumn(this, "aArtikelNummer2");
            aBelegPositionsNummer = new TableColumn(this, "aBelegPositionsNummer");
            aBelegPositionsNummerAlternativ = new TableColumn(this, "aBelegPositionsNummerAlternativ");
            aBez1 = new TableColumn(this, "aBez1");
            aBez2 = new TableColumn(this, "aBez2");
            aKundenpositionsnummer = new TableColumn(this, "aKundenpositionsnummer");
            aKurzText = new TableColumn(this, "aKurzText");
            aLangText = new TableColumn(this, "aLangText");
            aLieferantennummer = new TableColumn(this, "aLieferantennummer");
            aNotizen = new TableColumn(this, "aNotizen");
            aVersion = new TableColumn(this, "aVersion");
            aZeichnungsnummer = new TableColumn(this, "aZeichnungsnummer");
            bDirektlieferung = new TableColumn(this, "bDirektlieferung");
            bLagerbebucht = new TableColumn(this, "bLagerbebucht");
            bPositionReservieren = new TableColumn(this, "bPositionReservieren");
            bProvision = new TableColumn(this, "bProvision");
            bSkonto = new TableColumn(this, "bSkonto");
            dateFaellig2 = new TableColumn(this, "dateFaellig2");
            dateLieferfrist = new TableColumn(this, "dateLieferfrist");
            eAlternativPosition = new TableColumn(this, "eAlternativPosition");
            eChargenNrVerw = new TableColumn(this, "eChargenNrVerw");
            ePositionsTyp = new TableColumn(this, "ePositionsTyp");
            eSerienNrVerw = new TableColumn(this, "eSerienNrVerw");
            fpAbgerufeneMenge = new TableColumn(this, "fpAbgerufeneMenge");
            fpAbschlagMenge = new TableColumn(this, "fpAbschlagMenge");
            fpEKP = new TableColumn(this, "fpEKP");
            fpEinzelPreis = new TableColumn(this, "fpEinzelPreis");
            fpGesamtPreis = new TableColumn(this, "fpGesamtPreis");
            fpInRechnung = new TableColumn(this, "fpInRechnung");
            fpMenge = new TableColumn(this, "fpMenge");
            fpRabatt = new TableColumn(this, "fpRabatt");
            fpRetoureMenge = new TableColumn(this, "fpRetoureMenge");
            fpRohertrag = new TableColumn(this, "fpRohertrag");
            fpÜberlieferungsmenge = new TableColumn(this, "fpÜberlieferungsmenge");
            // xTeilsumme is the last column created; the constructor assigns all 54 declared
            // fields, the key included.
            xTeilsumme = new TableColumn(this, "xTeilsumme");
        }
    }
}
