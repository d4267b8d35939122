/*
 * Describes the kalkekp table. The name and alias go to the Table base, and each column becomes a
 * readonly TableColumn bound to this instance, with kalkEKPID as the auto-increment primary key.
 * Its columns kalkMengenStaffelID, kalkFLGrundlagenID and kalkMatGrundlagenID match the key names
 * of other schema tables apart from case.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class KalkekpTable : Table
    {

        public KalkekpTable(string alias) : base("kalkekp", alias)
        {
            // The field name starts with an uppercase K and the column string with a lowercase
            // one. Only the string reaches TableColumn.
            this.KalkEKPID = new TableColumn(this, "kalkEKPID");
            this.PrimaryKey = this.KalkEKPID;
            this.AutoIncrement = true;
            this.KalkMengenStaffelID = new TableColumn(this, "kalkMengenStaffelID");
            this.KalkBGGundlagenID = new TableColumn(this, "kalkBGGundlagenID");
            this.KalkFLGrundlagenID = new TableColumn(this, "kalkFLGrundlagenID");
            this.KalkMatGrundlagenID = new TableColumn(this, "kalkMatGrundlagenID");
            this.fpEK = new TableColumn(this, "fpEK");
            this.aLieferant = new TableColumn(this, "aLieferant");
            this.Lieferzeit = new TableColumn(this, "Lieferzeit");
            this.LieferzeitWE = new TableColumn(this, "LieferzeitWE");
            this.KatalogartikelID = new TableColumn(this, "KatalogartikelID");
            this.fpEKwaehr = new TableColumn(this, "fpEKwaehr");
            // Waehrungid and Fpkurs likewise map to the lowercase column strings waehrungid and
            // fpkurs.
            this.Waehrungid = new TableColumn(this, "waehrungid");
            this.Fpkurs = new TableColumn(this, "fpkurs");
            this.fpMinBestellwert = new TableColumn(this, "fpMinBestellwert");
        }


        /// <summary>
        /// All 14 fields are readonly and are assigned exactly once in the constructor.
        /// </summary>
        public readonly TableColumn KalkEKPID, KalkMengenStaffelID, KalkBGGundlagenID, KalkFLGrundlagenID, KalkMatGrundlagenID, fpEK, aLieferant, Lieferzeit, LieferzeitWE, KatalogartikelID, fpEKwaehr, Waehrungid, Fpkurs, fpMinBestellwert;

    }
}
