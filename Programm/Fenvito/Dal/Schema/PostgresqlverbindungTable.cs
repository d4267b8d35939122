/*
 * Maps the postgresqlverbindung table, whose columns are named for a server, database, user,
 * password, port and network path, plus two time columns each paired with a char(1) flag column.
 * The constructor creates 13 column objects on this instance and makes PostgresqlverbindungID the
 * auto-increment key.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class PostgresqlverbindungTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn PostgresqlverbindungID; // mysql bigint(20) unsigned, PK
		public readonly DatabaseLibrary.Dal.TableColumn aServerIP; // mysql char(30)
		public readonly DatabaseLibrary.Dal.TableColumn aDatenbank; // mysql char(30)
		public readonly DatabaseLibrary.Dal.TableColumn aUser; // mysql char(30)
		public readonly DatabaseLibrary.Dal.TableColumn aPasswort; // mysql char(30)
		public readonly DatabaseLibrary.Dal.TableColumn Port; // mysql bigint(20) unsigned
		public readonly DatabaseLibrary.Dal.TableColumn aNetzwerkpfad; // mysql char(150)
		public readonly DatabaseLibrary.Dal.TableColumn VersionHash; // mysql bigint(20)
		/// <summary>
		/// One time column for import and one for export, each paired with one of the two flag
		/// columns below.
		/// </summary>
		public readonly DatabaseLibrary.Dal.TableColumn ZeitZephirImport; // mysql time
		public readonly DatabaseLibrary.Dal.TableColumn ZeitZephirExport; // mysql time
		/// <summary>
		/// Unlike the Y/N enum flags elsewhere in this namespace, these two flags are char(1), so
		/// the column type alone does not limit them to two values.
		/// </summary>
		public readonly DatabaseLibrary.Dal.TableColumn bZephirImportAutomatisch; // mysql char(1)
		public readonly DatabaseLibrary.Dal.TableColumn bZephirExportAutomatisch; // mysql char(1)
		public readonly DatabaseLibrary.Dal.TableColumn LagerplatzID; // webshop verbindungen test und echt zu einer lpID

		public PostgresqlverbindungTable(string alias)
			: base("postgresqlverbindung", alias)
		{
			PostgresqlverbindungID = new DatabaseLibrary.Dal.TableColumn(this, "PostgresqlverbindungID");
			// Set after the key column exists, then AutoIncrement, as in the other auto-increment
			// tables here.
			PrimaryKey = PostgresqlverbindungID;
			AutoIncrement = true;
			aServerIP = new DatabaseLibrary.Dal.TableColumn(this, "aServerIP");
			aDatenbank = new DatabaseLibrary.Dal.TableColumn(this, "aDatenbank");
			aUser = new DatabaseLibrary.Dal.TableColumn(this, "aUser");
			aPasswort = new DatabaseLibrary.Dal.TableColumn(this, "aPasswort");
			Port = new DatabaseLibrary.Dal.TableColumn(this, "Port");
			aNetzwerkpfad = new DatabaseLibrary.Dal.TableColumn(this, "aNetzwerkpfad");
			VersionHash = new DatabaseLibrary.Dal.TableColumn(this, "VersionHash");
			ZeitZephirImport = new DatabaseLibrary.Dal.TableColumn(this, "ZeitZephirImport");
			ZeitZephirExport = new DatabaseLibrary.Dal.TableColumn(this, "ZeitZephirExport");
			bZephirImportAutomatisch = new DatabaseLibrary.Dal.TableColumn(this, "bZephirImportAutomatisch");
			bZephirExportAutomatisch = new DatabaseLibrary.Dal.TableColumn(this, "bZephirExportAutomatisch");
            // LagerplatzID is created last; its declaration comment gives no mysql type.
            LagerplatzID = new DatabaseLibrary.Dal.TableColumn(this, "LagerplatzID");
        }
	}	
}
