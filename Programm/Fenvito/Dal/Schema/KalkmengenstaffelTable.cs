/*
 * Describes the kalkmengenstaffel table. The Table base receives the name and alias, and the
 * constructor builds readonly TableColumn fields bound to this instance, with KalkMengenStaffelID
 * as the auto-increment primary key. kalkekp holds a kalkMengenStaffelID column that matches this
 * key name apart from case.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class KalkmengenstaffelTable : Table
    {

        public KalkmengenstaffelTable(string alias) : base("kalkmengenstaffel", alias)
        {
            this.KalkMengenStaffelID = new TableColumn(this, "KalkMengenStaffelID");
            this.PrimaryKey = this.KalkMengenStaffelID;
            this.AutoIncrement = true;
            // The field is KalkulationsID, but the column string is all uppercase, KALKULATIONSID.
            // kalkaggrundlagen has a column named KalkulationID, without the s.
            this.KalkulationsID = new TableColumn(this, "KALKULATIONSID");
            this.MengeAb = new TableColumn(this, "MengeAb");
            // MengeAb has a partner column with a WE suffix. None of the cost, time and factor
            // columns that follow have one.
            this.MengeAbWE = new TableColumn(this, "MengeAbWE");
            this.fpVK = new TableColumn(this, "fpVK");
            this.fpSelbstKosten = new TableColumn(this, "fpSelbstKosten");
            this.fpKalkVKFaktor = new TableColumn(this, "fpKalkVKFaktor");
            this.fpGesamtkostenMaterial = new TableColumn(this, "fpGesamtkostenMaterial");
            this.fpGesamtkostenLohn = new TableColumn(this, "fpGesamtkostenLohn");
            this.fpGesamtkostenMaschine = new TableColumn(this, "fpGesamtkostenMaschine");
            this.fpGesamtkostenFremdleistung = new TableColumn(this, "fpGesamtkostenFremdleistung");
            this.fpGesamtDurchlaufzeit = new TableColumn(this, "fpGesamtDurchlaufzeit");
            this.DurchlaufzeitNurFL = new TableColumn(this, "DurchlaufzeitNurFL");
            this.DurchlaufzeitNetto = new TableColumn(this, "DurchlaufzeitNetto");
            this.fpFaktor = new TableColumn(this, "fpFaktor");
            this.TechnologieKalkEinstellungID = new TableColumn(this, "TechnologieKalkEinstellungID");
        }


        /// <summary>
        /// All 16 fields are readonly and are assigned exactly once in the constructor.
        /// </summary>
        public readonly TableColumn KalkMengenStaffelID, KalkulationsID, MengeAb, MengeAbWE, fpVK, fpSelbstKosten, fpKalkVKFaktor, fpGesamtkostenMaterial, fpGesamtkostenLohn, fpGesamtkostenMaschine, fpGesamtkostenFremdleistung, fpGesamtDurchlaufzeit, DurchlaufzeitNurFL, DurchlaufzeitNetto, fpFaktor, TechnologieKalkEinstellungID;

    }
}
