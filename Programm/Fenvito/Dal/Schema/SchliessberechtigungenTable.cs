/*
 * Describes the schliessberechtigungen table for the DatabaseLibrary data layer. The constructor
 * passes the table name and a caller-chosen alias to the base Table, then builds one TableColumn
 * per column, each bound to this instance. BerechtigungsID is the auto-increment primary key; the
 * other five columns get no extra settings.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class SchliessberechtigungenTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn BerechtigungsID;
		public readonly DatabaseLibrary.Dal.TableColumn aBezeichnung;
		public readonly DatabaseLibrary.Dal.TableColumn aKennzeichen;
		public readonly DatabaseLibrary.Dal.TableColumn AnlagenID;
		public readonly DatabaseLibrary.Dal.TableColumn AnlagenTyp;
		public readonly DatabaseLibrary.Dal.TableColumn bLeer;

		public SchliessberechtigungenTable(string alias)
			: base("schliessberechtigungen", alias)
		{
			this.BerechtigungsID     = new DatabaseLibrary.Dal.TableColumn(this, "BerechtigungsID");
			// The key column must already be built on the line above, because the readonly field
			// is still null before that and PrimaryKey would receive null.
			base.PrimaryKey          = this.BerechtigungsID;
			base.AutoIncrement       = true;
			this.aBezeichnung        = new DatabaseLibrary.Dal.TableColumn(this, "aBezeichnung");
			this.aKennzeichen        = new DatabaseLibrary.Dal.TableColumn(this, "aKennzeichen");
			this.AnlagenID           = new DatabaseLibrary.Dal.TableColumn(this, "AnlagenID");
			this.AnlagenTyp          = new DatabaseLibrary.Dal.TableColumn(this, "AnlagenTyp");
			this.bLeer               = new DatabaseLibrary.Dal.TableColumn(this, "bLeer");
		}
	}
}
