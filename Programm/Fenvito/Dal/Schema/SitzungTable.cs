/*
 * Maps the sitzung table for the DatabaseLibrary data layer, with SitzungID as primary key and
 * nine further columns. Unlike the other tables here that have a key, the constructor never sets
 * AutoIncrement, so that flag keeps the value the base Table gives it.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class SitzungTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn SitzungID;
		public readonly DatabaseLibrary.Dal.TableColumn aBezeichnung;
		public readonly DatabaseLibrary.Dal.TableColumn dateAnfang;
		public readonly DatabaseLibrary.Dal.TableColumn dateEnde;
		public readonly DatabaseLibrary.Dal.TableColumn bAktiv;
		public readonly DatabaseLibrary.Dal.TableColumn AnfangBearbeiterID;
		public readonly DatabaseLibrary.Dal.TableColumn EndeBearbeiterID;
		public readonly DatabaseLibrary.Dal.TableColumn Nummer;
		public readonly DatabaseLibrary.Dal.TableColumn PeriodeID;
		public readonly DatabaseLibrary.Dal.TableColumn VersionHash;

		public SitzungTable(string alias)
			: base("sitzung", alias)
		{
			this.SitzungID          = new DatabaseLibrary.Dal.TableColumn(this, "SitzungID");
			// Set right after the key column is built, so PrimaryKey never receives the null the
			// readonly field holds before that assignment.
			base.PrimaryKey         = this.SitzungID;
			this.aBezeichnung       = new DatabaseLibrary.Dal.TableColumn(this, "aBezeichnung");
			this.dateAnfang         = new DatabaseLibrary.Dal.TableColumn(this, "dateAnfang");
			this.dateEnde           = new DatabaseLibrary.Dal.TableColumn(this, "dateEnde");
			this.bAktiv             = new DatabaseLibrary.Dal.TableColumn(this, "bAktiv");
			// AnfangBearbeiterID and EndeBearbeiterID are two separate columns, and PeriodeID is
			// likewise a plain column; no relation is declared for any of them in this class.
			this.AnfangBearbeiterID = new DatabaseLibrary.Dal.TableColumn(this, "AnfangBearbeiterID");
			this.EndeBearbeiterID   = new DatabaseLibrary.Dal.TableColumn(this, "EndeBearbeiterID");
			this.Nummer             = new DatabaseLibrary.Dal.TableColumn(this, "Nummer");
			this.PeriodeID          = new DatabaseLibrary.Dal.TableColumn(this, "PeriodeID");
			this.VersionHash        = new DatabaseLibrary.Dal.TableColumn(this, "VersionHash");
		}
	}
}
