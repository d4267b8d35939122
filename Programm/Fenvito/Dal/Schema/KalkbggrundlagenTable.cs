/*
 * Describes the kalkbggrundlagen table in the same way as the other schema classes. The base
 * receives the table name and alias, and the constructor builds one TableColumn per column, bound
 * to this instance, with KalkBgGrundlagenID as the auto-increment primary key. Its
 * KalkAGGrundlagenID column carries the key name of kalkaggrundlagen, which in turn holds a
 * KalkBgGrundlagenID column.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class KalkbggrundlagenTable : Table
    {

        public KalkbggrundlagenTable(string alias) : base("kalkbggrundlagen", alias)
        {
            this.KalkBgGrundlagenID = new TableColumn(this, "KalkBgGrundlagenID");
            // Assigned only after the key column is created, so PrimaryKey refers to a real column
            // rather than null.
            this.PrimaryKey = this.KalkBgGrundlagenID;
            this.AutoIncrement = true;
            this.aBezeichnung = new TableColumn(this, "aBezeichnung");
            this.aNummer = new TableColumn(this, "aNummer");
            this.MengeVar = new TableColumn(this, "MengeVar");
            // Unlike in kalkaggrundlagen, MengeVar and MengeFix here each have a partner column
            // with a WE suffix, and so does Losgroesse.
            this.MengeVarWE = new TableColumn(this, "MengeVarWE");
            this.MengeFix = new TableColumn(this, "MengeFix");
            this.MengeFixWE = new TableColumn(this, "MengeFixWE");
            this.KalkAGGrundlagenID = new TableColumn(this, "KalkAGGrundlagenID");
            this.eBezugsart = new TableColumn(this, "eBezugsart");
            this.VariantenID = new TableColumn(this, "VariantenID");
            // The field is Losgroesse, but the column string passed in is lowercase losgroesse.
            // Only the string reaches TableColumn.
            this.Losgroesse = new TableColumn(this, "losgroesse");
            this.LosgroesseWE = new TableColumn(this, "losgroesseWE");
            this.eBezug = new TableColumn(this, "eBezug");
            this.LieferantID = new TableColumn(this, "LieferantID");
            this.TechPosMatZuordnungID = new TableColumn(this, "TechPosMatZuordnungID");
            this.aZeichnungsnummer = new TableColumn(this, "aZeichnungsnummer");
            this.RabattID = new TableColumn(this, "RabattID");
            this.KatalogartikelID = new TableColumn(this, "KatalogartikelID");
            this.PPSEinheitID = new TableColumn(this, "PPSEinheitID");
            this.KatalogartikelMenge = new TableColumn(this, "KatalogartikelMenge");
            this.KatalogartikelEinheit = new TableColumn(this, "KatalogartikelEinheit");
        }


        /// <summary>
        /// All 21 readonly fields are assigned exactly once in the constructor.
        /// </summary>
        public readonly TableColumn KalkBgGrundlagenID, aBezeichnung, aNummer, MengeVar, MengeVarWE, MengeFix, MengeFixWE, KalkAGGrundlagenID, eBezugsart, VariantenID, Losgroesse, LosgroesseWE, eBezug, LieferantID, TechPosMatZuordnungID, aZeichnungsnummer, RabattID, KatalogartikelID, PPSEinheitID, KatalogartikelMenge, KatalogartikelEinheit;

    }
}
