/*
 * Describes the kalkresgrundlagen table. The Table base receives the name and alias, and each
 * column becomes a readonly TableColumn bound to this instance. KalkResGrundlagenID is the
 * auto-increment primary key, set after its column exists, and KalkAGGrundlagenID carries the key
 * name of kalkaggrundlagen.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class KalkresgrundlagenTable : Table
    {

        public KalkresgrundlagenTable(string alias) : base("kalkresgrundlagen", alias)
        {
            this.KalkResGrundlagenID = new TableColumn(this, "KalkResGrundlagenID");
            this.PrimaryKey = this.KalkResGrundlagenID;
            this.AutoIncrement = true;
            this.aBezeichnung = new TableColumn(this, "aBezeichnung");
            this.aNummer = new TableColumn(this, "aNummer");
            this.eTyp = new TableColumn(this, "eTyp");
            this.bRuesten = new TableColumn(this, "bRuesten");
            this.bBearbeitung = new TableColumn(this, "bBearbeitung");
            this.fpKostenTaMin = new TableColumn(this, "fpKostenTaMin");
            this.fpKostenTsMin = new TableColumn(this, "fpKostenTsMin");
            this.fpKostenFix = new TableColumn(this, "fpKostenFix");
            this.KalkAGGrundlagenID = new TableColumn(this, "KalkAGGrundlagenID");
        }


        /// <summary>
        /// All 10 fields are assigned once in the constructor and cannot be replaced afterwards.
        /// </summary>
        public readonly TableColumn KalkResGrundlagenID, aBezeichnung, aNummer, eTyp, bRuesten, bBearbeitung, fpKostenTaMin, fpKostenTsMin, fpKostenFix, KalkAGGrundlagenID;

    }
}
