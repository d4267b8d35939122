/*
 * Describes the kalkaggrundlagen table for the DatabaseLibrary data layer. The constructor passes
 * the table name and a caller-chosen alias to the Table base, then creates one TableColumn per
 * column, each bound to this instance, and stores them in readonly fields. Its KalkBgGrundlagenID
 * column names the key of kalkbggrundlagen, and that table in turn holds a KalkAGGrundlagenID
 * column, as do kalkflgrundlagen, kalkmatgrundlagen and kalkresgrundlagen.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class KalkaggrundlagenTable : Table
    {

        public KalkaggrundlagenTable(string alias) : base("kalkaggrundlagen", alias)
        {
            this.KalkAGGrundlagenID = new TableColumn(this, "KalkAGGrundlagenID");
            // This must come after the key column is created; assigning PrimaryKey earlier would
            // store null, because the field is still unassigned.
            this.PrimaryKey = this.KalkAGGrundlagenID;
            this.AutoIncrement = true;
            this.aBezeichnung = new TableColumn(this, "aBezeichnung");
            this.aNummer = new TableColumn(this, "aNummer");
            // Ta, TsLohn, TsMasch, Wartezeit, Transportzeit and Ausschuss each have a partner
            // column with a WE suffix. MengeVar and MengeFix here have none.
            this.Ta = new TableColumn(this, "Ta");
            this.TaWE = new TableColumn(this, "TaWE");
            this.TsLohn = new TableColumn(this, "TsLohn");
            this.TsLohnWE = new TableColumn(this, "TsLohnWE");
            this.TsMasch = new TableColumn(this, "TsMasch");
            this.TsMaschWE = new TableColumn(this, "TsMaschWE");
            this.MengeVar = new TableColumn(this, "MengeVar");
            this.MengeFix = new TableColumn(this, "MengeFix");
            this.KalkulationID = new TableColumn(this, "KalkulationID");
            this.KalkBgGrundlagenID = new TableColumn(this, "KalkBgGrundlagenID");
            this.fpFixeKosten = new TableColumn(this, "fpFixeKosten");
            this.fpEKP = new TableColumn(this, "fpEKP");
            this.Wartezeit = new TableColumn(this, "Wartezeit");
            this.WartezeitWE = new TableColumn(this, "WartezeitWE");
            this.Transportzeit = new TableColumn(this, "Transportzeit");
            this.TransportzeitWE = new TableColumn(this, "TransportzeitWE");
            this.Ausschuss = new TableColumn(this, "Ausschuss");
            this.AusschussWE = new TableColumn(this, "AusschussWE");
            this.AusschussQuote = new TableColumn(this, "AusschussQuote");
            this.TechPosID = new TableColumn(this, "TechPosID");
            this.Kalkulationssperre = new TableColumn(this, "Kalkulationssperre");
            this.MengeAGSoll = new TableColumn(this, "MengeAGSoll");
            this.aPositionsnummer = new TableColumn(this, "aPositionsnummer");
        }


        /// <summary>
        /// Readonly, so each column object stays fixed once the constructor has assigned it. Every
        /// one of the 26 fields gets exactly one assignment there, and each instance owns its own
        /// column objects.
        /// </summary>
        public readonly TableColumn KalkAGGrundlagenID, aBezeichnung, aNummer, Ta, TaWE, TsLohn, TsLohnWE, TsMasch, TsMaschWE, MengeVar, MengeFix, KalkulationID, KalkBgGrundlagenID, fpFixeKosten, fpEKP, Wartezeit, WartezeitWE, Transportzeit, TransportzeitWE, Ausschuss, AusschussWE, AusschussQuote, TechPosID, Kalkulationssperre, MengeAGSoll, aPositionsnummer;



    }
}
