/*
 * Maps the postbuchdokumente table: the constructor creates 17 column objects on this instance and
 * makes Id the auto-increment key. The column strings for the fields from Id to dateRunto are
 * written in capitals, such as ID and DATEERSTELLT, while aZielVerzeichnis, aPcName and aUser pass
 * strings spelled exactly like their fields, so the field name alone does not show the string a
 * column carries.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class PostbuchdokumenteTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn Id; // mysql bigint(20) unsigned, PK
		public readonly DatabaseLibrary.Dal.TableColumn DokumentenID; // mysql bigint(20) unsigned
		public readonly DatabaseLibrary.Dal.TableColumn aPfad; // mysql char(75)
		public readonly DatabaseLibrary.Dal.TableColumn aDateiname; // mysql char(40)
		public readonly DatabaseLibrary.Dal.TableColumn aVerzeichnis; // mysql char(255)
		public readonly DatabaseLibrary.Dal.TableColumn aTyp; // mysql char(4)
		public readonly DatabaseLibrary.Dal.TableColumn dateErstellt; // mysql date
		public readonly DatabaseLibrary.Dal.TableColumn dateGeaendert; // mysql date
		public readonly DatabaseLibrary.Dal.TableColumn fpGroesse; // mysql bigint(10)
		public readonly DatabaseLibrary.Dal.TableColumn bMove; // mysql enum('Y','N')
		public readonly DatabaseLibrary.Dal.TableColumn aQuelle; // mysql char(255)
		public readonly DatabaseLibrary.Dal.TableColumn aBeschreibung; // mysql char(60)
		public readonly DatabaseLibrary.Dal.TableColumn dateRunat; // mysql date
		public readonly DatabaseLibrary.Dal.TableColumn dateRunto; // mysql date
		public readonly DatabaseLibrary.Dal.TableColumn aZielVerzeichnis; // mysql char(255)
		public readonly DatabaseLibrary.Dal.TableColumn aPcName; // mysql char(15)
		public readonly DatabaseLibrary.Dal.TableColumn aUser; // mysql char(15)

		public PostbuchdokumenteTable(string alias)
			: base("postbuchdokumente", alias)
		{
			// The field Id carries the string ID; from here to DATERUNTO each string is the field
			// name in capitals, for example dateErstellt becomes DATEERSTELLT.
			Id = new DatabaseLibrary.Dal.TableColumn(this, "ID");
			// Assigned after the column exists so PrimaryKey never holds null.
			PrimaryKey = Id;
			AutoIncrement = true;
			DokumentenID = new DatabaseLibrary.Dal.TableColumn(this, "DOKUMENTENID");
			aPfad = new DatabaseLibrary.Dal.TableColumn(this, "APFAD");
			aDateiname = new DatabaseLibrary.Dal.TableColumn(this, "ADATEINAME");
			aVerzeichnis = new DatabaseLibrary.Dal.TableColumn(this, "AVERZEICHNIS");
			aTyp = new DatabaseLibrary.Dal.TableColumn(this, "ATYP");
			dateErstellt = new DatabaseLibrary.Dal.TableColumn(this, "DATEERSTELLT");
			dateGeaendert = new DatabaseLibrary.Dal.TableColumn(this, "DATEGEAENDERT");
			fpGroesse = new DatabaseLibrary.Dal.TableColumn(this, "FPGROESSE");
			bMove = new DatabaseLibrary.Dal.TableColumn(this, "BMOVE");
			aQuelle = new DatabaseLibrary.Dal.TableColumn(this, "AQUELLE");
			aBeschreibung = new DatabaseLibrary.Dal.TableColumn(this, "ABESCHREIBUNG");
			dateRunat = new DatabaseLibrary.Dal.TableColumn(this, "DATERUNAT");
			dateRunto = new DatabaseLibrary.Dal.TableColumn(this, "DATERUNTO");
			// From here on the strings keep the mixed case of their fields instead of capitals.
			aZielVerzeichnis = new DatabaseLibrary.Dal.TableColumn(this, "aZielVerzeichnis");
			aPcName = new DatabaseLibrary.Dal.TableColumn(this, "aPcName");
			aUser = new DatabaseLibrary.Dal.TableColumn(this, "aUser");
		}
	}	
}
