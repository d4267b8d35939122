/*
 * Maps the sequencers table with an auto-increment ID key, a Name column and two value columns.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class SequencersTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn Id;
		public readonly DatabaseLibrary.Dal.TableColumn Name;
		public readonly DatabaseLibrary.Dal.TableColumn ValueI32;
		public readonly DatabaseLibrary.Dal.TableColumn ValueI64;

		public SequencersTable(string alias)
			: base("sequencers", alias)
		{
			// Field names and strings differ here: Id maps to ID, ValueI32 to Value_I32 and
			// ValueI64 to Value_I64, so code matching database names must use the strings.
			this.Id      = new DatabaseLibrary.Dal.TableColumn(this, "ID");
			base.PrimaryKey = this.Id;
			base.AutoIncrement = true;
			this.Name    = new DatabaseLibrary.Dal.TableColumn(this, "Name");
			this.ValueI32 = new DatabaseLibrary.Dal.TableColumn(this, "Value_I32");
			this.ValueI64 = new DatabaseLibrary.Dal.TableColumn(this, "Value_I64");
		}
	}
}
