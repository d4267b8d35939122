/*
 * Maps the sendung table for the DatabaseLibrary data layer. SendungID is created first and
 * registered as the auto-increment primary key, followed by nine columns whose strings match their
 * field names exactly.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class SendungTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn SendungID;
		public readonly DatabaseLibrary.Dal.TableColumn SendeNummer;
		public readonly DatabaseLibrary.Dal.TableColumn aBemerkung;
		public readonly DatabaseLibrary.Dal.TableColumn dateErstelltAm;
		public readonly DatabaseLibrary.Dal.TableColumn dateUebergebenAm;
		public readonly DatabaseLibrary.Dal.TableColumn TransportdienstID;
		public readonly DatabaseLibrary.Dal.TableColumn BearbeiterID;
		public readonly DatabaseLibrary.Dal.TableColumn bVersendet;
		public readonly DatabaseLibrary.Dal.TableColumn bImportiert;
		public readonly DatabaseLibrary.Dal.TableColumn VersionHash;

		public SendungTable(string alias)
			: base("sendung", alias)
		{
			this.SendungID           = new DatabaseLibrary.Dal.TableColumn(this, "SendungID");
			// Assigned only after SendungID is constructed, since the readonly field is null until
			// the line above runs.
			base.PrimaryKey          = this.SendungID;
			base.AutoIncrement       = true;
			this.SendeNummer         = new DatabaseLibrary.Dal.TableColumn(this, "SendeNummer");
			this.aBemerkung          = new DatabaseLibrary.Dal.TableColumn(this, "aBemerkung");
			this.dateErstelltAm      = new DatabaseLibrary.Dal.TableColumn(this, "dateErstelltAm");
			this.dateUebergebenAm    = new DatabaseLibrary.Dal.TableColumn(this, "dateUebergebenAm");
			this.TransportdienstID   = new DatabaseLibrary.Dal.TableColumn(this, "TransportdienstID");
			this.BearbeiterID        = new DatabaseLibrary.Dal.TableColumn(this, "BearbeiterID");
			this.bVersendet          = new DatabaseLibrary.Dal.TableColumn(this, "bVersendet");
			this.bImportiert         = new DatabaseLibrary.Dal.TableColumn(this, "bImportiert");
			// VersionHash appears under the same string in SitzungTable; both classes only declare
			// it as a column, and nothing here computes or checks its value.
			this.VersionHash         = new DatabaseLibrary.Dal.TableColumn(this, "VersionHash");
		}
	}
}
