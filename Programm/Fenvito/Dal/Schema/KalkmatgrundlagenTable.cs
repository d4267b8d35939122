/*
 * Describes the kalkmatgrundlagen table. The Table base gets the name and alias, and the
 * constructor creates one TableColumn per column, bound to this instance, and stores each in a
 * readonly field. KalkMatGrundlagenID becomes the auto-increment primary key once it is created.
 * KalkAGGrundlagenID carries the key name of kalkaggrundlagen, and kalkekp holds a
 * kalkMatGrundlagenID column that differs from this key only in case.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class KalkmatgrundlagenTable : Table
    {

        public KalkmatgrundlagenTable(string alias) : base("kalkmatgrundlagen", alias)
        {
            this.KalkMatGrundlagenID = new TableColumn(this, "KalkMatGrundlagenID");
            // Needs the key field already assigned, since assigning PrimaryKey first would store
            // null.
            this.PrimaryKey = this.KalkMatGrundlagenID;
            this.AutoIncrement = true;
            this.aBezeichnung = new TableColumn(this, "aBezeichnung");
            this.aNummer = new TableColumn(this, "aNummer");
            // MengeVar and MengeFix each have a partner column with a WE suffix here, as in
            // kalkbggrundlagen.
            this.MengeVar = new TableColumn(this, "MengeVar");
            this.MengeVarWE = new TableColumn(this, "MengeVarWE");
            this.MengeFix = new TableColumn(this, "MengeFix");
            this.MengeFixWE = new TableColumn(this, "MengeFixWE");
            this.KalkAGGrundlagenID = new TableColumn(this, "KalkAGGrundlagenID");
            this.VariantenID = new TableColumn(this, "VariantenID");
            this.eBezug = new TableColumn(this, "eBezug");
            this.fpEKP = new TableColumn(this, "fpEKP");
            this.fpMaterialFaktor = new TableColumn(this, "fpMaterialFaktor");
            this.LieferantID = new TableColumn(this, "LieferantID");
            this.TechPosID = new TableColumn(this, "TechPosID");
            this.RabattID = new TableColumn(this, "RabattID");
            this.KatalogartikelID = new TableColumn(this, "KatalogartikelID");
            this.PPSEinheitID = new TableColumn(this, "PPSEinheitID");
            this.KatalogartikelMenge = new TableColumn(this, "KatalogartikelMenge");
            this.KatalogartikelEinheit = new TableColumn(this, "KatalogartikelEinheit");
            this.MatPositionID = new TableColumn(this, "MatPositionID");
        }


        /// <summary>
        /// All 20 fields are readonly and are assigned once in the constructor.
        /// </summary>
        public readonly TableColumn KalkMatGrundlagenID, aBezeichnung, aNummer, MengeVar, MengeVarWE, MengeFix, MengeFixWE, KalkAGGrundlagenID, VariantenID, eBezug, fpEKP, fpMaterialFaktor, LieferantID, TechPosID, RabattID, KatalogartikelID, PPSEinheitID, KatalogartikelMenge, KatalogartikelEinheit, MatPositionID;

    }
}
