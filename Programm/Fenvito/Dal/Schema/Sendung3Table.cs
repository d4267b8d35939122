/*
 * Maps the sendung3 table for the DatabaseLibrary data layer. The constructor hands the table name
 * and alias to the base Table, creates the sendung3id column first and registers it as the
 * auto-increment primary key, then creates the fifteen remaining columns in declaration order.
 * Every TableColumn receives this instance, so two Sendung3Table objects built with different
 * aliases hold separate column objects.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class Sendung3Table : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn Sendung3id;
		public readonly DatabaseLibrary.Dal.TableColumn Verladungid;
		public readonly DatabaseLibrary.Dal.TableColumn Slbnummerpostfix;
		public readonly DatabaseLibrary.Dal.TableColumn Abeschreibung;
		public readonly DatabaseLibrary.Dal.TableColumn Afrachtfnr;
		public readonly DatabaseLibrary.Dal.TableColumn Dtuebergabe;
		public readonly DatabaseLibrary.Dal.TableColumn Efrankschl;
		public readonly DatabaseLibrary.Dal.TableColumn Bdfueschl;
		public readonly DatabaseLibrary.Dal.TableColumn Etranspmschl;
		public readonly DatabaseLibrary.Dal.TableColumn Dteintreffsoll;
		public readonly DatabaseLibrary.Dal.TableColumn Dtgeaendert;
		public readonly DatabaseLibrary.Dal.TableColumn Position;
		public readonly DatabaseLibrary.Dal.TableColumn Atransportmittel;
		public readonly DatabaseLibrary.Dal.TableColumn Barchiv;
		public readonly DatabaseLibrary.Dal.TableColumn Kundeid;
		public readonly DatabaseLibrary.Dal.TableColumn VersenderadresseID;

		public Sendung3Table(string alias)
			: base("sendung3", alias)
		{
			// Most field names start upper case while their strings are lower case; the strings
			// passed here, not the field names, are what TableColumn receives, so the two can be
			// changed independently.
			this.Sendung3id                = new DatabaseLibrary.Dal.TableColumn(this, "sendung3id");
			// PrimaryKey is set only after sendung3id exists; moving this line above the column
			// construction would store null, since the readonly field starts as null.
			base.PrimaryKey                = this.Sendung3id;
			base.AutoIncrement             = true;
			// verladungid and kundeid are declared as plain columns; this class sets up no link
			// from them to any other table.
			this.Verladungid               = new DatabaseLibrary.Dal.TableColumn(this, "verladungid");
			this.Slbnummerpostfix          = new DatabaseLibrary.Dal.TableColumn(this, "slbnummerpostfix");
			this.Abeschreibung             = new DatabaseLibrary.Dal.TableColumn(this, "abeschreibung");
			this.Afrachtfnr                = new DatabaseLibrary.Dal.TableColumn(this, "afrachtfnr");
			this.Dtuebergabe               = new DatabaseLibrary.Dal.TableColumn(this, "dtuebergabe");
			this.Efrankschl                = new DatabaseLibrary.Dal.TableColumn(this, "efrankschl");
			this.Bdfueschl                 = new DatabaseLibrary.Dal.TableColumn(this, "bdfueschl");
			this.Etranspmschl              = new DatabaseLibrary.Dal.TableColumn(this, "etranspmschl");
			this.Dteintreffsoll            = new DatabaseLibrary.Dal.TableColumn(this, "dteintreffsoll");
			this.Dtgeaendert               = new DatabaseLibrary.Dal.TableColumn(this, "dtgeaendert");
			this.Position                  = new DatabaseLibrary.Dal.TableColumn(this, "position");
			this.Atransportmittel          = new DatabaseLibrary.Dal.TableColumn(this, "atransportmittel");
			this.Barchiv                   = new DatabaseLibrary.Dal.TableColumn(this, "barchiv");
			this.Kundeid                   = new DatabaseLibrary.Dal.TableColumn(this, "kundeid");
			// VersenderadresseID is the only column string in this table written in mixed case,
			// and it matches its field name exactly.
			this.VersenderadresseID        = new DatabaseLibrary.Dal.TableColumn(this, "VersenderadresseID");
		}
	}
}
