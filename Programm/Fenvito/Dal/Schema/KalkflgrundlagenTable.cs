/*
 * Describes the kalkflgrundlagen table. The name and alias go to the Table base, and each column
 * becomes a readonly TableColumn tied to this instance. KalkFLGrundlagenID becomes the
 * auto-increment primary key once its column exists, and the KalkAGGrundlagenID column carries the
 * key name of kalkaggrundlagen.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class KalkflgrundlagenTable : Table
    {

        public KalkflgrundlagenTable(string alias) : base("kalkflgrundlagen", alias)
        {
            this.KalkFLGrundlagenID = new TableColumn(this, "KalkFLGrundlagenID");
            this.PrimaryKey = this.KalkFLGrundlagenID;
            this.AutoIncrement = true;
            this.aArtikelnummer = new TableColumn(this, "aArtikelnummer");
            this.aArtikelbezeichnung = new TableColumn(this, "aArtikelbezeichnung");
            this.KalkAGGrundlagenID = new TableColumn(this, "KalkAGGrundlagenID");
            this.TechPosID = new TableColumn(this, "TechPosID");
            this.LieferantenID = new TableColumn(this, "LieferantenID");
            this.RabattID = new TableColumn(this, "RabattID");
            // The field Beistellwert maps to the lowercase column string beistellwert.
            this.Beistellwert = new TableColumn(this, "beistellwert");
            this.fpFaktorZuPPSeinheit = new TableColumn(this, "fpFaktorZuPPSeinheit");
        }


        public readonly TableColumn KalkFLGrundlagenID, aArtikelnummer, aArtikelbezeichnung, KalkAGGrundlagenID, TechPosID, LieferantenID, RabattID, Beistellwert, fpFaktorZuPPSeinheit;

    }
}
