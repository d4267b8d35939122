/*
 * Maps the schnittstellendefinition table and its four columns for the DatabaseLibrary data layer,
 * with SCHNITTSTELLENDEFINITIONID as the auto-increment primary key.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class SchnittstellendefinitionTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn SchnittstellendefinitionID;
		public readonly DatabaseLibrary.Dal.TableColumn aBezeichner;
		public readonly DatabaseLibrary.Dal.TableColumn aInternebezeichnung;
		public readonly DatabaseLibrary.Dal.TableColumn aBeschreibung;

		public SchnittstellendefinitionTable(string alias)
			: base("schnittstellendefinition", alias)
		{
			// The column strings here are upper case while the fields are mixed case; only the
			// strings are handed to TableColumn, so renaming a field leaves them untouched.
			this.SchnittstellendefinitionID = new DatabaseLibrary.Dal.TableColumn(this, "SCHNITTSTELLENDEFINITIONID");
			base.PrimaryKey = this.SchnittstellendefinitionID;
			base.AutoIncrement = true;
			this.aBezeichner = new DatabaseLibrary.Dal.TableColumn(this, "ABEZEICHNER");
			this.aInternebezeichnung = new DatabaseLibrary.Dal.TableColumn(this, "AINTERNEBEZEICHNUNG");
			this.aBeschreibung = new DatabaseLibrary.Dal.TableColumn(this, "ABESCHREIBUNG");
		}
	}
}
